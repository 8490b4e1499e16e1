/*
 * A selectable list whose value v is an index into itemNames, kept parallel with itemDescriptions
 * and optional textures. Reading ItemNames re-gathers the items each time, starting from
 * placeholders. It then takes the recent-items file when att.DropDownSaveRecent is set, and a tab
 * method or field named by att.DropDownListItemsMethodName; each later source replaces the earlier
 * one. Entries may carry "name|description". DrawGui and DrawGridItem draw the current item as a
 * button with a toggle; when open, a one-column SelectionGrid appears below, with empty labels
 * reserving its height. Save and Load store the item name then the index, and reports print the
 * selected name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryDropDownList : REntry {
  /// <summary>
  /// Optional per-item images, indexed like itemNames. When present they are drawn in the buttons
  /// and add 2 to the width.
  /// </summary>
  public List<Texture2D> textures;

  public REntryDropDownList() { }

  public void AddItem(string name, string description = "") {
    // Null arrays start empty so the first item lands at index 0. Names and descriptions always
    // grow together, which keeps them parallel.
    if (itemNames == null) itemNames = new string[0];
    if (itemDescriptions == null) itemDescriptions = new string[0];
    var n = new RStrings(itemNames);
    var d = new RStrings(itemDescriptions);
    n.Add(name);
    d.Add(description);
    itemNames = n.ToArray();
    itemDescriptions = d.ToArray();
  }

  /// <summary>
  /// Cached width; 0 means not yet computed. It is the widest item text plus 28 (30 with textures),
  /// or 120 with no items. Example: widest text 90 gives 118.
  /// </summary>
  float editW = 0;

  public override float GetEditW() {
    if (editW == 0) {
      if (itemNames != null && itemNames.Length > 0)
        editW = itemNames.Select(a => a.TextWidth()).Max() + (textures == null || textures.Count == 0 ? 28 : 30);
      else editW = 120;
    }
    return editW;
  }

  /// <summary>
  /// The third tab-separated column is the value text written by ReportText. SetValue leaves v
  /// unchanged when no item has that name.
  /// </summary>
  public override void LoadFromReport(string[] lines, ref int i) {
    base.LoadFromReport(lines, ref i);
    var w = lines[i].Split('\t');
    if (w != null && w.Length > 2) SetValue(w[2]);
  }

  public override string ReportText() { return Name.Append("\t", Description, "\t", GetVString()); }

  public override string ReportTableHeader(bool bothUnits) { return Name; }

  public override string ReportTable(bool bothUnits) { return GetVString(); }

  public override string ReportHtmlTable(bool bothUnits, string color) {
    return "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + GetVString() + "</font></td>";
  }

  public override string ReportLine() { return Name.Append(":\t", GetVString()); }

  public override EREntryType GetEntryType() { return EREntryType.String; }

  string recentItemsFilename = null;

  /// <summary>
  /// The default path is built lazily from the project path, the outer tab, the tab and this
  /// entry's name. An empty or null value counts as unset and is rebuilt.
  /// </summary>
  public string RecentItemsFilename {
    get {
      if (recentItemsFilename.IsEmpty())
        recentItemsFilename = RFile.ProjectPath + parentTab.ParentTab.Name + "/" + parentTab.Name + "_" + Name + ".Recent";
      return recentItemsFilename;
    }
    set { recentItemsFilename = value; }
  }

  [HideInInspector]
  public string[] recentItems;

  /// <summary>
  /// Cached until a caller sets recentItems to null. The file holds an int count followed by that
  /// many strings. A missing file yields one empty item.
  /// </summary>
  public string[] GetRecentItems() {
    if (recentItems == null) {
      var f = RecentItemsFilename;
      if (RFile.Exists(f)) {
        var s = new RLoadStream(f);
        int n = s;
        var l = new List<string>();
        for (int i = 0; i < n; i++) l.Add(s);
        s.Close();
        recentItems = l.ToArray();
      } else recentItems = new string[] { "" };
    }
    return recentItems;
  }

  [HideInInspector]
  public string[] itemNames;
  [HideInInspector]
  public string[] itemDescriptions;

  /// <summary>
  /// Placeholders apply only while itemNames is null. Without att, nothing else runs and v is not
  /// clamped. The method is looked up with GetMethod's default (public instance) and must return
  /// string[]. The field uses RTab.GetBindingFlags. Example: v=5 after three items load resets v to
  /// 0.
  /// </summary>
  protected virtual void GetItemNamesAndDescriptions() {
    if (itemNames == null) {
      itemNames = new string[] { "UnAssigned", "Not", "Yet", "Assigned" };
      itemDescriptions = new string[] { "UnAssigned", "Not", "Yet", "Assigned" };
    }
    if (att == null) return;
    if (att.DropDownSaveRecent) {
      var l = GetRecentItems();
      LoadItemNames_Descriptions(l);
    }
    if (att.DropDownListItemsMethodName.IsNotEmpty()) {
      var mi = parentTab.GetType().GetMethod(att.DropDownListItemsMethodName);
      if (mi != null) {
        var l = (string[])mi.Invoke(parentTab, null);
        LoadItemNames_Descriptions(l);
      } else {
        var fi = parentTab.GetType().GetField(att.DropDownListItemsMethodName, RTab.GetBindingFlags);
        if (fi != null) {
          var l = (string[])fi.GetValue(parentTab);
          LoadItemNames_Descriptions(l);
        }
      }
    }
    if (v < 0 || v >= itemNames.Length) v = 0;
  }

  /// <summary>
  /// A null source leaves the arrays untouched. An entry containing "|" is split with Before/After
  /// into name and description; others get an empty description.
  /// </summary>
  void LoadItemNames_Descriptions(string[] items) {
    if (items == null) return;
    itemNames = new string[items.Length];
    itemDescriptions = new string[items.Length];
    for (int i = 0; i < items.Length; i++) {
      if (items[i].Contains("|")) {
        itemNames[i] = items[i].Before("|");
        itemDescriptions[i] = items[i].After("|");
      } else {
        itemNames[i] = items[i];
        itemDescriptions[i] = string.Empty;
      }
    }
  }

  /// <summary>
  /// Every read re-runs the gathering, so it may reread the file or reinvoke the tab method.
  /// </summary>
  public virtual string[] ItemNames {
    get {
      GetItemNamesAndDescriptions();
      return itemNames;
    }
  }

  /// <summary>
  /// Descriptions are only re-gathered when missing or empty.
  /// </summary>
  public virtual string[] ItemDescriptions {
    get {
      if (itemDescriptions == null || itemDescriptions.Length == 0) GetItemNamesAndDescriptions();
      return itemDescriptions;
    }
  }

  [HideInInspector]
  public int v = -1;

  /// <summary>
  /// Sets v from att.Val only while v is still -1. Enum and int values are cast; a string is looked
  /// up by name and gives -1 when absent. CanBeNull turns a leftover -1 into 0.
  /// </summary>
  public override void StartGui(FieldInfo f) {
    base.StartGui(f);
    if (att != null && att.Val != null && v == -1) {
      if (att.Val.GetType().IsEnum)
        v = (int)att.Val;
      else if (att.Val is int)
        v = (int)att.Val;
      else if (att.Val is string)
        v = ItemNames.IndexOf((string)att.Val);
      if (att.CanBeNull && v == -1) v = 0;
    }
  }

  /// <summary>
  /// Unlike StartGui, this overwrites v whatever its current value; an unknown string gives -1.
  /// </summary>
  public override void SetToDefaultValue() {
    if (att.Val != null) {
      if (att.Val.GetType().IsEnum)
        v = (int)att.Val;
      else if (att.Val is int)
        v = (int)att.Val;
      else if (att.Val is string)
        v = ItemNames.IndexOf((string)att.Val);
    }
  }

  /// <summary>
  /// Writes field name, item name, then index. The name is empty when the index is out of range.
  /// </summary>
  public override void Save(FieldInfo f, RSaveStream b) {
    b += f.Name;
    if (att.CanBeNull) {
      if (v >= 0 && v < ItemNames.Length) b += ItemNames[v];
      else b += string.Empty;
    } else b += (string)this;
    b += v;
  }

  /// <summary>
  /// Reads the name; if it matches an item, that index wins and the stored int is read only to
  /// consume it. Otherwise the name is parsed as an integer. Example: "3" gives v=3, "abc" throws
  /// and the stored index is used, and an empty name gives 0.
  /// </summary>
  public override void Load(RLoadStream b, EREntryType prevType) {
    var s = (string)b;
    var index = ItemNames.IndexOf(s);
    if (index >= 0) {
      v = index;
      index = b;
    } else {
      int idx = b;
      try {
        this.v = s.IsNotEmpty() ? Convert.ToInt32(s) : 0;
      } catch (Exception) {
        this.v = idx;
      }
    }
  }

  public string vStr { get; set; }

  /// <summary>
  /// A negative v is reset to 0 as a side effect. An index past the end yields an empty string.
  /// </summary>
  public virtual string GetVString() {
    if (v < 0) v = 0;
    if (v >= ItemNames.Length) vStr = string.Empty;
    else vStr = ItemNames[v];
    return vStr;
  }

  public bool Is(string val) { return (string)this == val; }

  /// <summary>
  /// Resets to index 0 first, so a miss returns false and leaves the first item selected.
  /// </summary>
  public bool SetVString(string s) {
    vStr = string.Empty;
    v = 0;
    for (int i = 0; i < ItemNames.Length; i++) {
      if (ItemNames[i] == s) {
        v = i;
        vStr = s;
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Rebuilt on every read. It reads ItemNames each time and pairs textures by item position.
  /// </summary>
  public GUIContent[] ListContent {
    get {
      var gca = new GUIContent[ItemNames.Length];
      if (textures == null || textures.Count == 0) {
        for (int i = 0; i < gca.Length; i++) gca[i] = new GUIContent(ItemNames[i], ItemDescriptions[i]);
      } else {
        for (int i = 0; i < gca.Length; i++) gca[i] = new GUIContent(ItemNames[i], textures[i], ItemDescriptions[i]);
      }
      return gca;
    }
  }

  /// <summary>
  /// Rect of the last button row, used to anchor the pop-up list below it.
  /// </summary>
  [HideInInspector]
  public Rect comboBoxRect;
  [HideInInspector]
  public bool showList = false;
  protected RSymbolText SymbolText;
  protected string SymbolString;

  /// <summary>
  /// A zero editW is replaced by GetEditW and stored as the grid column width. The texture button
  /// is drawn only when v indexes both textures and descriptions. A changed selection closes the
  /// list, then notifies the parent tab and this entry's ValueChanged with the old index.
  /// </summary>
  public override void DrawGui(float labelW, float editW, float unitW) {
    if (v == -1 && att.CanBeNull) v = 0;
    GUILayout.BeginHorizontal(GUI.skin.box, GUILayout.Width(parentTab.GetEntryW()));
    DrawLabel(labelW, TextAnchor.MiddleRight);
    if (editW == 0) {
      editW = GetEditW();
      ColW = editW;
    }
    int h = 22;
    if (textures == null || textures.Count == 0 || v == -1) {
      if (v >= 0 && v < ItemDescriptions.Length) {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(new GUIContent(GetVString(), ItemDescriptions[v]), GUI.skin.button, GUILayout.Height(h), GUILayout.Width(editW - 28))) {
          showList = !showList;
          RPackage.focusedEntry = null;
        }
        MouseOverControl();
        var alignment = GUI.skin.button.alignment;
        GUI.skin.button.alignment = TextAnchor.MiddleLeft;
        if (GUILayout.Button(new GUIContent(showList ? "^" : "v", showList ? "Hide selection list" : "View selection list"), GUILayout.Width(25))) {
          showList = !showList;
          RPackage.focusedEntry = null;
        }
        MouseOverControl();
        GUI.skin.button.alignment = alignment;
        GUILayout.EndHorizontal();
      }
    } else if (textures != null && itemDescriptions != null && v >= 0 && v < textures.Count && v < ItemDescriptions.Length) {
      GUILayout.BeginHorizontal();
      if (GUILayout.Button(new GUIContent(GetVString(), textures[v], ItemDescriptions[v]), GUI.skin.button, GUILayout.Height(h), GUILayout.Width(editW - 28))) {
        showList = !showList;
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
      var alignment = GUI.skin.button.alignment;
      GUI.skin.button.alignment = TextAnchor.MiddleLeft;
      if (GUILayout.Button(new GUIContent(showList ? "^" : "v", showList ? "Hide selection list" : "View selection list"), GUILayout.Width(25))) {
        showList = !showList;
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
      GUI.skin.button.alignment = alignment;
      GUILayout.EndHorizontal();
    }
    comboBoxRect = GUILayoutUtility.GetLastRect();
    GUILayout.BeginVertical();
    if (showList) {
      // Absolute rect, 22 per item. Example: 4 items make it 88 high, starting 22 below the button
      // row.
      var r = new Rect(comboBoxRect.x, comboBoxRect.y + h, editW, h * ListContent.Length);
      var alignment = GUI.skin.button.alignment;
      GUI.skin.button.alignment = TextAnchor.MiddleLeft;
      int v0 = v;
      v = GUI.SelectionGrid(r, v, ListContent, 1, GUI.skin.button);
      Event evt = RPackage.This.currentEvent;
      for (int j = 0; j < ListContent.Length; j++) {
        var itemRect = new Rect(r.x, r.y + j * h, r.width, h);
        if (itemRect.Contains(evt.mousePosition)) {
          // Tooltip of the item under the mouse. The loop stops at the first hit.
          if (j >= 0 && j < itemDescriptions.Length) GUI.tooltip = itemDescriptions[j];
          break;
        }
      }
      if (r.Contains(Event.current.mousePosition)) {
        RPackage.This.mouseOverControl = true;
      }
      if (GUI.changed && v0 != v) {
        showList = false;
        parentTab.ValueChanged(this, v0, true);
        ValueChanged(v0, true);
      }
      GUI.skin.button.alignment = alignment;
      // Length+1 empty labels reserve layout height so later entries are not drawn under the
      // pop-up.
      for (int i = 0; i < ListContent.Length + 1; i++) GUILayout.Label(string.Empty, GUILayout.Height(h));
    }
    GUILayout.EndVertical();
    MouseOverControl();
    GUILayout.EndHorizontal();
    MouseOverControl();
  }

  /// <summary>
  /// Same as DrawGui but sized to the grid column ColW, which narrows by 4 while the list is open.
  /// With no valid index and no textures, a single full-width button without a toggle is drawn. A
  /// change notifies only the parent tab.
  /// </summary>
  public override void DrawGridItem() {
    int h = 22;
    if (textures == null || textures.Count == 0 || v == -1) {
      if (v >= 0 && v < ItemDescriptions.Length) {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(new GUIContent(GetVString(), ItemDescriptions[v]), GUI.skin.button, GUILayout.Height(h), GUILayout.Width(ColW - (showList ? 4 : 0) - 28))) {
          showList = !showList;
          RPackage.focusedEntry = null;
        }
        MouseOverControl();
        var alignment = GUI.skin.button.alignment;
        GUI.skin.button.alignment = TextAnchor.MiddleLeft;
        if (GUILayout.Button(new GUIContent(showList ? "^" : "v", showList ? "Hide selection list" : "View selection list"), GUILayout.Width(25))) {
          showList = !showList;
          RPackage.focusedEntry = null;
        }
        MouseOverControl();
        GUI.skin.button.alignment = alignment;
        GUILayout.EndHorizontal();
      } else {
        if (GUILayout.Button(new GUIContent(GetVString(), string.Empty), GUI.skin.button, GUILayout.Height(h), GUILayout.Width(ColW - (showList ? 4 : 0)))) {
          showList = !showList;
          RPackage.focusedEntry = null;
        }
        MouseOverControl();
      }
    } else {
      GUILayout.BeginHorizontal();
      if (GUILayout.Button(new GUIContent(GetVString(), textures[v], ItemDescriptions[v]), GUI.skin.button, GUILayout.Height(h), GUILayout.Width(ColW - (showList ? 4 : 0) - 28))) {
        showList = !showList;
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
      var alignment = GUI.skin.button.alignment;
      GUI.skin.button.alignment = TextAnchor.MiddleLeft;
      if (GUILayout.Button(new GUIContent(showList ? "^" : "v", showList ? "Hide selection list" : "View selection list"), GUILayout.Width(25))) {
        showList = !showList;
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
      GUI.skin.button.alignment = alignment;
      GUILayout.EndHorizontal();
    }
    comboBoxRect = GUILayoutUtility.GetLastRect();
    if (showList) {
      var r = new Rect(comboBoxRect.x, comboBoxRect.y + h, ColW, h * ListContent.Length);
      var alignment = GUI.skin.button.alignment;
      GUI.skin.button.alignment = TextAnchor.MiddleLeft;
      int v0 = v;
      v = GUI.SelectionGrid(r, v, ListContent, 1, GUI.skin.button);
      Event evt = RPackage.This.currentEvent;
      for (int j = 0; j < ListContent.Length; j++) {
        var itemRect = new Rect(r.x, r.y + j * h, r.width, h);
        if (itemRect.Contains(evt.mousePosition)) {
          if (j >= 0 && j < itemDescriptions.Length) GUI.tooltip = itemDescriptions[j];
          break;
        }
      }
      if (r.Contains(Event.current.mousePosition)) {
        RPackage.This.mouseOverControl = true;
      }
      if (GUI.changed && v0 != v) {
        showList = false;
        parentTab.ValueChanged(this, v0, true);
      }
      GUI.skin.button.alignment = alignment;
      GUILayout.BeginVertical();
      // Zero-width labels reserve height without widening the cell.
      for (int i = 0; i < ListContent.Length + 1; i++) GUILayout.Label(string.Empty, GUILayout.Height(h), GUILayout.Width(0));
      GUILayout.EndVertical();
      MouseOverControl();
    }
  }

  protected virtual void DrawSymbolText(Rect rect, string txt, TextAnchor alignment) {
    SymbolText = new RSymbolText(rect, txt, alignment);
    SymbolString = txt;
    SymbolText.DrawGui(Description);
  }

  /// <summary>
  /// The first matching name wins. ItemNames is read once in the initializer, refreshing the
  /// arrays, and the loop is bounded by both lengths.
  /// </summary>
  public void SetValue(string value) {
    for (int n = ItemNames.Length, i = 0; i < n && i < itemNames.Length; i++) {
      if (itemNames[i] == value) {
        v = i;
        vStr = itemNames[i];
        break;
      }
    }
  }

  /// <summary>
  /// Leaves v unchanged. The arrays are not null afterwards, so the placeholders are not restored.
  /// </summary>
  public void Clear() {
    itemNames = new string[0];
    itemDescriptions = new string[0];
  }

  public static implicit operator int(REntryDropDownList f) { return f.v; }
  /// <summary>
  /// Reads itemNames directly without re-gathering. It returns an empty string for a null entry or
  /// an out-of-range index.
  /// </summary>
  public static implicit operator string(REntryDropDownList f) {
    if (f != null && f.itemNames != null && f.v >= 0 && f.v < f.itemNames.Length)
      return f.itemNames[f.v];
    return string.Empty;
  }
}
