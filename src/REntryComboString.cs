/*
 * Combines a free-text field with a drop-down list. The typed string is the inherited string
 * value, and the embedded REntryDropDownList supplies the items shown below it. DrawGui draws the
 * text row and, when the list is open, one row per item with a select button and a delete button.
 * Typed text is committed through EntryTextChanged, which reports the change to the parent tab and
 * appends new text as a list item. When the attribute asks for recent items, ValueChanged and
 * RemoveItem rewrite the recent-items file as a count followed by "name|description" strings, then
 * null the cached recentItems so the next ItemNames read reloads from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryComboString : REntryString {
  /// <summary>
  /// List that holds the items and the recent-items file. It has its own att and parentTab, which
  /// this entry copies into it before use.
  /// </summary>
  public REntryDropDownList List = new REntryDropDownList();
  /// <summary>
  /// Prefix and suffix wrap an item's text to form the tooltip of that item's delete button.
  /// </summary>
  public string DeleteBoxMessagePrefix = "Remove ";
  public string DeleteBoxMessageSuffix = " from list";

  public REntryComboString() { }

  public void AddItem(string name, string description = "") {
    List.AddItem(name, description);
  }

  public override float GetEditW() {
    // Takes the wider of the text field and the list, plus 25 for the toggle button drawn beside
    // the text field.
    return RMath.Max(base.GetEditW(), List.GetEditW()) + 25;
  }

  public override EREntryType GetEntryType() { return EREntryType.Combo; }

  /// <summary>
  /// Both entries start from the same field. The parent tab is shared so the list can build its
  /// recent-items filename and find its item method.
  /// </summary>
  public override void StartGui(FieldInfo f) {
    base.StartGui(f);
    List.StartGui(f);
    if (v == null) SetToDefaultValue();
    List.parentTab = parentTab;
    if (att.DropDownSaveRecent) {
      List.recentItems = null;
      string[] ln = List.ItemNames;
      if (ln != null) ln = null;
    }
  }

  public override void SetToDefaultValue() {
    base.SetToDefaultValue();
    // The list reads att.Val for its default, so att must be copied first.
    List.att = att;
    List.SetToDefaultValue();
  }

  // set value, and save if indicated
  public override void ValueChanged(object prevVal = null, bool save = false) {
    if (att.DropDownSaveRecent) {
      var names = new List<string>(List.ItemNames);
      if (names.Count() == 0) names.Add(string.Empty);
      // Index of the current value among the plain names, taken before descriptions are appended.
      int ci = names.IndexOf(v);
      var ds = new List<string>(List.ItemDescriptions);
      if (ds.Count() == 0) ds.Add(string.Empty);
      // Each name becomes "name|description", the form LoadItemNames_Descriptions splits back
      // apart.
      for (int i = 0; i < names.Count; i++) {
        if (ds[i].IsNotEmpty())
          names[i] += "|" + ds[i];
      }
      // Slot 0 is never moved. Example: names [a,b,c] with v="c" gives ci=2, so c is removed and
      // reinserted at 1 with a timestamp, giving [a, c|Last date selected..., b]. A new value
      // (ci=-1) is only inserted. A value already at 0 is left where it is.
      if (v.IsNotEmpty() && ci > 0) names.RemoveAt(ci);
      if (v.IsNotEmpty() && ci != 0) names.Insert(1, v + "|Last date selected: " + DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString());
      List.recentItems = names.ToArray();
      // Writes the count followed by each string, the format GetRecentItems reads.
      var s = new RSaveStream(List.RecentItemsFilename);
      int n = names.Count();
      s += n;
      for (int i = 0; i < n; i++) s += names[i];
      s.Close();
      // Clearing the cache makes the next item read reload the file just written.
      List.recentItems = null;
    }
    base.ValueChanged(prevVal, save);
  }

  public override void DrawGui(float labelW, float editW, float unitW) {
    string fstr = null;
    GUILayout.BeginVertical(GUI.skin.box, GUILayout.Width(parentTab.GetEntryW()));
    List.att = att;
    // Pass 0 draws the text row. Pass i (from 1) draws list item i-1, so there are Length+1
    // passes.
    for (int i = 0; i < List.ListContent.Length + 1; i++) {
      if (vStr == null) vStr = GetVString();
      string t0 = vStr;
      if (i == 0) {
        GUILayout.BeginHorizontal();
        DrawLabel(labelW, TextAnchor.MiddleRight);
        vStr = GUILayout.TextField(vStr, GUILayout.Width(editW));
        if (att.IsFilename) vStr = vStr.RemoveInvalidPathChars();
        if (t0 != vStr) entryTextChanged = true;
        // When another entry has focus, a click on the field selects all its text and takes focus.
        // Leaving the field with edited text commits it. While this entry has focus, Return or Tab
        // releases focus and commits.
        if (RPackage.focusedEntry != this) {
          if (ClickedOnLastControl()) {
            int kbc = GUIUtility.keyboardControl;
            var te = (GUIUtility.GetStateObject(typeof(TextEditor), kbc) as TextEditor);
            if (te != null) te.SelectAll();
            RPackage.focusedEntry = this;
            hasFocus = true;
          } else if (hasFocus) {
            hasFocus = false;
            if (entryTextChanged) EntryTextChanged(t0);
          } else if (entryTextChanged) {
            EntryTextChanged(t0);
            hasFocus = false;
          }
        } else if (Key(KeyCode.Return) || Key(KeyCode.Tab)) {
          RPackage.focusedEntry = null;
          if (entryTextChanged) EntryTextChanged(t0);
          hasFocus = false;
        } else if (!hasFocus) hasFocus = true;
        var alignment = GUI.skin.button.alignment;
        GUI.skin.button.alignment = TextAnchor.MiddleLeft;
        if (GUILayout.Button(new GUIContent(List.showList ? "^" : "v", "View Drop-Down List"), GUILayout.Width(25)))
          List.showList = !List.showList;
        MouseOverControl();
        GUI.skin.button.alignment = alignment;
        DrawUnit(unitW);
        GUILayout.EndHorizontal();
      } else if (List.showList) {
        // A failure while drawing one item row is logged, so the rest of the list still draws.
        try {
          GUILayout.BeginHorizontal();
          GUILayout.Label(new GUIContent(string.Empty, Description), GUILayout.Width(labelW));
          var alignment = GUI.skin.button.alignment;
          GUI.skin.button.alignment = TextAnchor.MiddleLeft;
          List.att = att;
          // Picking an item copies its text into vStr, commits it, then tells the tab which index
          // was chosen.
          if (GUILayout.Button(List.ListContent[i - 1], GUILayout.Width(editW))) {
            RPackage.focusedEntry = null;
            List.showList = false;
            vStr = List.ListContent[i - 1].text;
            ChangeValue();
            vStr = GetVString();
            parentTab.ComboItemSelected(this, i - 1);
            selectedIndex = i - 1;
          }
          MouseOverControl();
          // fstr lets only the first hovered control in this frame set the tooltip.
          if (fstr == null && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
            string str = List.ListContent[i - 1].tooltip;
            GUI.tooltip = str;
            fstr = str;
          }
          if (GUILayout.Button(new GUIContent("x", "Delete Drop-Down Item"), GUILayout.Width(25))) {
            RPackage.focusedEntry = null;
            // Index 0 is ignored by RemoveItem.
            RemoveItem(i - 1);
          }
          MouseOverControl();
          if (fstr == null && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
            string str = DeleteBoxMessagePrefix + List.ListContent[i - 1].text + DeleteBoxMessageSuffix;
            GUI.tooltip = str;
            fstr = str;
          }
          GUI.skin.button.alignment = alignment;
          GUILayout.EndHorizontal();
          if (fstr == null && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
            string str = List.ListContent[i - 1].tooltip;
            GUI.tooltip = str;
            fstr = str;
          }
        } catch (Exception e) { RBase.Write("e = ", e); }
      }
    }
    DrawSlider();
    GUILayout.EndVertical();
    // Falls back to the entry's description when no row claimed the tooltip.
    if (fstr == null && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
      string str = Description;
      GUI.tooltip = str;
      fstr = str;
    }
  }
  /// <summary>
  /// Item that the text last matched. It lets the tab learn which item's text was replaced.
  /// </summary>
  int selectedIndex = 0;

  /// <summary>
  /// Example: itemNames [a,b], selectedIndex 1, user types "x". The tab gets
  /// ComboTextChanged(this,"b","x"); "x" is not in the list, so it is appended with an empty
  /// description and selectedIndex becomes 2.
  /// </summary>
  void EntryTextChanged(string vStr0) {
    ChangeValue();
    vStr = GetVString();
    entryTextChanged = false;
    if (selectedIndex >= 0 && List.itemNames != null && selectedIndex < List.itemNames.Length) {
      parentTab.ComboTextChanged(this, List.itemNames[selectedIndex], vStr);
    } else {
      parentTab.ComboTextChanged(this, vStr0, vStr);
    }
    if (List.itemNames.Contains(vStr)) {
      selectedIndex = List.itemNames.IndexOf(vStr);
    } else {
      var sl = List.itemNames.ToList();
      sl.Add(vStr);
      List.itemNames = sl.ToArray();
      var sd = List.itemDescriptions.ToList();
      sd.Add("");
      List.itemDescriptions = sd.ToArray();
      selectedIndex = List.itemNames.Length - 1;
    }
  }

  /// <summary>
  /// Slot 0 is never removed. Nothing changes unless the tab's ComboRemoveItem returns true. The
  /// value is cleared when the removed item was the current value or was the last item.
  /// </summary>
  void RemoveItem(int atIndex) {
    if (atIndex == 0) return;
    var names = new List<string>(List.ItemNames);
    if (names.Count() == 0) names.Add(string.Empty);
    int ci = names.IndexOf(v);
    var ds = new List<string>(List.ItemDescriptions);
    if (ds.Count() == 0) ds.Add(string.Empty);
    for (int i = 0; i < names.Count; i++) {
      if (ds[i].IsNotEmpty())
        names[i] += "|" + ds[i];
    }
    if (parentTab.ComboRemoveItem(this, atIndex)) {
      names.RemoveAt(atIndex);
      List.itemNames = List.itemNames.RemoveAt(atIndex);
      List.itemDescriptions = List.itemDescriptions.RemoveAt(atIndex);
      if (atIndex == ci || atIndex == List.itemNames.Length) {
        vStr = v = string.Empty;
        selectedIndex = 0;
      }
      List.recentItems = names.ToArray();
      if (att.DropDownSaveRecent) {
        var s = new RSaveStream(List.RecentItemsFilename);
        int n = names.Count();
        s += n;
        for (int i = 0; i < n; i++) s += names[i];
        s.Close();
        List.recentItems = null;
      }
    }
  }

  public void Clear() {
    List.Clear();
    v = string.Empty;
  }

  /// <summary>
  /// As a string the combo yields its typed text; as an int it yields the list's selected index.
  /// </summary>
  public static implicit operator string(REntryComboString f) { return f.v; }

  public static implicit operator int(REntryComboString f) { return f.List.v; }

}
