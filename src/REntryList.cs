/*
 * Keeps an editable list of RTab rows, each cloned from the prototype RowItem, and draws it as an
 * IMGUI grid. Items and CutItems are created in StartGui, so that call must come before loading,
 * drawing or editing. Rows are created by AppendNewRowItem or InsertNewRowItemBefore through
 * CloneItem, and removed by DeleteItem or RemoveAt; each of these paths renumbers tabIndex to
 * match list position, except InsertNewRowItemBefore, whose caller renumbers. Save writes the row
 * count and each row, and Load replaces the current rows with that many fresh clones before each
 * one reads its data. DrawGui adds selection, scrolling, sorting and keyboard insert, delete, cut,
 * copy and paste through the CutItems clipboard, while unit, naming and report calls are forwarded
 * to every row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using LorriMex;

[System.Serializable]
public class REntryList : REntry
{
  /// <summary>
  /// Overwritten from att.CanAddItems in StartGui; when false, LoadFromReport feeds report lines
  /// into the first row instead of skipping them.
  /// </summary>
  [HideInInspector]
  public bool canAddItems = true;
	/// <summary>
	/// Template row that every new row is cloned from; DrawGui logs an error and draws nothing
	/// while it is null.
	/// </summary>
	public RTab RowItem;
	/// <summary>
	/// Null until StartGui runs; after any structural edit, each row's tabIndex equals its index
	/// here, which the shift-selection and paste code rely on.
	/// </summary>
	public List<RTab> Items { get; set; }
	/// <summary>
	/// Clipboard kept in list order; filled by Ctrl+X with the removed rows or by Ctrl+C with
	/// clones, and emptied after each paste.
	/// </summary>
	public List<RTab> CutItems { get; set; }

  /// <summary>
  /// Size of the visible row window; replaced by att.MaxDisplayN on every DrawGui when an attribute
  /// is present.
  /// </summary>
  public int maxDisplayItemN = 20;
  /// <summary>
  /// Index of the first visible row, driven by the scrollbar and reset to 0 whenever every row fits
  /// in the window.
  /// </summary>
  public int displayItemI0;

  /// <summary>
  /// When false, the grid cell is a blank button that never opens the nested list.
  /// </summary>
  [HideInInspector]
  public bool canShowList = true;

  public override EREntryType GetEntryType() { return EREntryType.List; }

	public RTab this[int i]
	{
		// Returns null when Items is null or i is at least Count; the setter writes without any
		// range check.
		get { return Items == null || i >= Items.Count ? null : Items[i]; }
		set { Items[i] = value; }
	}

	//------------------------------------------------------------------------------------------
	// Save
	//
	public override void Save(FieldInfo f, RSaveStream b)
	{
    // FORMAT: entry-name, entry-count, tab-object ...
		if (Items != null && Items.Count > 0)
		{
      {
        // Nothing is written for a null or empty list, so a missing name means no rows; with 3
        // rows the stream gets the name, 3, then three row records.
        b += f.Name;
        b += Items.Count;
        foreach (RTab t in Items) t.Save(b);
      }
		}
	}

  /// <summary>
  /// Forwards the post-load notification to each row.
  /// </summary>
  public override void Loaded()
  {
    if (Items != null)
      foreach (var item in Items) item.Loaded();
  }

	//------------------------------------------------------------------------------------------
	// Load 
	//
	public override void Load(RLoadStream b, EREntryType prevType)
	{
    // FORMAT: entry-name, entry-count, tab-object ...
		foreach (RTab original in Items)
    {
      // Deactivate the prototypes...
      if (original.isRowItem)
      {
        // A row flagged isRowItem is the recycled prototype object, so it is only deactivated;
        // every other row object is destroyed.
        if (RowItem != null)
        {
          RowItem.gameObject.Active(false);
          RowItem.enabled = false;
        }
      } else {
        // ...or destroy anything that is not a prototype
        Object.Destroy(original);
      }
    }
    Items.Clear();

		// The stored count decides how many rows are rebuilt; Items must already exist from
		// StartGui, because the loop above walks it.
		int CountN = (int)b;
		for (int i = 0; i < CountN; i++)
		{
			// Appending also sets this entry's parentTab and reparents the transform; the row then
			// overwrites its cloned values from the stream.
			RTab item = AppendNewRowItem(parentTab, true);
			item.Load(b);
      item.ParentTab = parentTab;
		}
	}

  //------------------------------------------------------------------------------------------
  // CopyFrom
  //
  public override void CopyFrom(REntry oldEntry)
  {
    // Does nothing unless the source is also a list; otherwise the prototype is cloned when the
    // source has one, and the rows are replaced by clones of the source rows.
    REntryList oldList = oldEntry as REntryList;
    if (oldList == null) return;
    if (oldList.RowItem != null)
      RowItem = CloneItem(oldList.RowItem);

    Items.Clear();
    foreach (RTab tab in oldList.Items) Items.Add(CloneItem(tab));
  }

	//------------------------------------------------------------------------------------------
	// Length  
	//
	public int Length
	{
		get { return Items == null ? 0 : Items.Count; }
		set
		{
      // Shrinking deletes from index Count down to value, and DeleteItem ignores the out-of-range
      // first index: with 5 rows and value 3, indexes 4 and 3 are removed. Growing appends one
      // clone per missing row.
      for (int i = Items.Count; i >= value; i--) DeleteItem(i);
      for (int i = Items.Count; i < value; i++) AppendNewRowItem(parentTab, true);
		}
	}

	//------------------------------------------------------------------------------------------
	// StartGui
	//
	public override void StartGui(FieldInfo f)
	{
		// Base setup runs first; the two lists are then replaced by new empty ones, so rows held
		// before this call are dropped from the list but not destroyed.
		base.StartGui(f);

		if (RowItem != null) RowItem.StartGui();

    Items = new List<RTab>();
    CutItems = new List<RTab>();

    if (att != null) canAddItems = att.CanAddItems;
	}

	//------------------------------------------------------------------------------------------
	// GetRowW
	//
	public float GetRowW()
	{
		// The list's width is the prototype row's width, so RowItem must be set.
		return RowItem.GetEntryW();
	}

  //*******************************************************************************************
  // Import/Export
  //
  #region Import/Export
  public override void LoadFromReport(string[] lines, ref int i)
  {
    // The base consumes the entry's own line; the loop then reads tab-separated lines until one
    // starts with an empty field.
    base.LoadFromReport(lines, ref i);
    i++;
    while (i < lines.Length)
    {
      string[] a = lines[i].Split('\t');
      if (a != null && a.Length > 0)
      {
        if (a[0].IsEmpty()) break;
        // Only a fixed-size list maps lines onto the first row's entries by name, and that entry
        // advances i past what it reads; with adding allowed, lines are skipped up to the blank
        // one.
        if (!canAddItems)
        {
          REntry entry = Items[0].GetEntryWithName(a[0]);
          if (entry != null) entry.LoadFromReport(lines, ref i);
        }
      }
      i++;
    }
  }

  //-----------------------------------------------------
  // ReportText
  //
  public override string ReportText()
  {
    // Base text first, then each row's non-empty text, each followed by a line break.
    string s = base.ReportText() + "\r\n";

    foreach (var b in Items)
    {
      var ss = b.ReportText();
      if (ss.IsNotEmpty()) s = s.Append(ss, "\r\n");
    }
    return s;
  }

  //-----------------------------------------------------
  // ReportTableHeader
  //
  public override string ReportTableHeader(bool bothUnits)
  {
    // The list has no header of its own; ReportTable and ReportHtmlTable take headers from the
    // rows.
    return string.Empty;
  }

  public override string ReportHtmlTableHeader(bool bothUnits)
  {
    return string.Empty;
  }

  //-----------------------------------------------------
  // ReportTableFooter
  //
  public override string ReportTableFooter(bool bothUnits)
  {
    var s = string.Empty;
    // Only the first row supplies the footer, and only when it is visible; the result is converted
    // with GetHtml.
    if (Items.Count == 0) return s;
    
    RTab Item0 = Items[0];
    if (!Item0.CanShow) return s;
    
    string ss = Item0.ReportTableFooter(bothUnits);
    if (ss.IsNotEmpty())
      s = s.Append(ss, "\r\n");

    return s.GetHtml();
  }

  public void ReportHtmlTable(string[] ss, string title, bool bothUnits)
  {
    // Only visible rows appear; nothing is appended when none are visible.
    RTab[] array = (from RTab a in Items where a.CanShow select a).ToArray();
    int c = array.Length;
    if (c == 0) return;

    string s = "<BR><b>" + title + "</b>";
    s += "<TABLE border=\"1\" cellpadding=\"3\" cellspacing=\"0\"><tr>";
    // The number column exists only with two or more visible rows; numbering starts at 1.
    if (c > 1) s += "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">#</font></th>";
    s += array[0].ReportHtmlTableHeader(bothUnits);
    s += "</tr>";
    int j = 1;
    foreach (RTab item in array)
    {
      s += "<tr>";
      // Odd rows get a #F0F0F0 number cell and white row background, even rows #E0E0E0 and
      // #F0F0F0, so rows alternate.
      if (c > 1) s += "<td align=\"center\" bgcolor=\"" + (j % 2 == 1 ? "#F0F0F0" : "#E0E0E0") + "\"><font size = \"2\">" + (j) + "</font></td>";
      s += item.ReportHtmlTable(bothUnits, j % 2 == 1 ? "#FFFFFF" : "#F0F0F0");
      s += "</tr>";
      j++;
    }

    s += "</tr></table>";
    // Adds a legend line with name and description for each visible entry of the first visible
    // row.
    foreach (var field in array[0].EntryFields)
    {
      REntry entry = field.GetValue(array[0]) as REntry;
      if (entry != null && entry.CanShow())
        s += string.Empty.Append("<font size = \"1\">", entry.Name.GetHtml(), ": ", entry.Description.GetHtml(), "</font><BR>");
    }
    s += "\r\n      <P>\r\n      ";

    // The caller's buffer must have at least one element; the table is appended to its first
    // string.
    ss[0] += s;
  }

  public override string ReportTable(bool bothUnits)
  {
    RTab[] array = (from RTab a in Items where a.CanShow select a).ToArray();
    int c = array.Length;
    if (c == 0) return string.Empty;

    // Title line built from Name and Description.
    var s = "<BR><BR><b><u>".Append(Name, " (", Description, ")", "</b></u>\r\n");

    // This is a 2D table
    if (ItemsHaveList())
    {
      // When a visible row holds a visible nested list, each row gets its own header and table,
      // because nested rows need not share columns.
      int j = 1;
      var sss = s;
      foreach (RTab item in array)
      {
        string hdr = (c == 1 ? string.Empty : "#\t") + item.ReportTableHeader(bothUnits) + "\r\n";
        string ss = item.ReportTable(bothUnits);
        // The post-increment numbers rows 1, 2, 3, and the number is left out when there is only
        // one visible row.
        hdr = hdr + (c == 1 ? string.Empty : string.Empty + j++ + "\t") + ss;
        hdr = hdr.GetHtmlTable();
        sss += hdr;
      }

      string footer = "\r\n" + ReportTableFooter(bothUnits);
      // When the parent tab itself sits inside a list, the footer is dropped.
      if (parentTab.ParentEntryList != null) s = footer = string.Empty;
      sss += footer;
      return sss;

    } else {

      // This is a 3D table
      string sx = (c == 1 ? string.Empty : "#\t") + array[0].ReportTableHeader(bothUnits) + "\r\n";

      // Otherwise a single table is built: the header from the first visible row, then one line
      // per row.
      int j = 1;
      foreach (RTab item in array)
      {
        string w = item.ReportTable(bothUnits);
        sx = sx + (c == 1 ? string.Empty : string.Empty + j++ + "\t") + w + "\r\n";
      }

      string footer2 = "\r\n" + ReportTableFooter(bothUnits);
      // Inside another list, both the title and the footer are dropped.
      if (parentTab.ParentEntryList != null) s = footer2 = string.Empty;
      // BeforeLast removes the last line break before the text becomes an HTML table.
      s = s + sx.BeforeLast("\r\n").GetHtmlTable() + footer2;
      return s;
    }
  }

  /// <summary>
  /// True as soon as a visible row has a visible entry that is itself an REntryList.
  /// </summary>
  private bool ItemsHaveList()
  {
    foreach (RTab item in Items)
    {
      if (item.CanShow)
      foreach (FieldInfo field in item.EntryFields)
      {
        REntry entry = field.GetValue(item) as REntry;
        if (entry.CanShow() && entry is REntryList)
        {
          return true;
        }
      }
    }
    return false;
  }

  public override string ReportLine()
  {
    // Same shape as ReportText, using the line format.
    string s = base.ReportLine() + "\r\n";

    foreach (var b in Items)
    {
      var ss = b.ReportLine();
      if (ss.IsNotEmpty()) s = s.Append(ss, "\r\n");
    }
    return s;
  }
  #endregion

  //------------------------------------------------------------------------------------------
  // RebuildGui
  //
  public override void RebuildGui()
  {
    base.RebuildGui();
    // Marks every row to rebuild its GUI; the rebuild itself is done by the rows.
    foreach (RTab item in Items) item.RebuildGui = true;
  }

	//------------------------------------------------------------------------------------------
	// MatchV
	//
	public override void MatchV()
	{
		// The list's own state is handled by the base first, then each row gets the same call; the
		// unit methods below follow this order.
		base.MatchV();
    foreach (RTab item in Items) item.MatchV();
	}

	//------------------------------------------------------------------------------------------
	// ConvertToUS
	//
	public override void ConvertToUS()
	{
		base.ConvertToUS();
    foreach (RTab item in Items) item.ConvertToUS();
	}

	//------------------------------------------------------------------------------------------
	// ConvertToSI
	//
	public override void ConvertToSI()
	{
		base.ConvertToSI();
    foreach (RTab item in Items) item.ConvertToSI();
	}

  //------------------------------------------------------------------------------------------
  // SetToUS
  //
  public override void SetToUS()
  {
    base.SetToUS();
    foreach (RTab item in Items) item.SetToUS();
  }

  //------------------------------------------------------------------------------------------
  // SetToSI
  //
  public override void SetToSI()
  {
    base.SetToSI();
    foreach (RTab item in Items) item.SetToSI();
  }

  //------------------------------------------------------------------------------------------
  // SetNameDescription
  //
  public override void SetNameDescription(string name)
  {
    base.SetNameDescription(name);

    // Each row's name and description are set without an argument; null rows are skipped.
    if (Items != null)
      foreach (RTab item in Items)
        if (item != null)
          item.SetNameDescription();
  }

  //------------------------------------------------------------------------------------------
  // DrawGui
  //
  float numberW;
  /// <summary>
  /// Computed once on the first draw and kept afterwards; numberW is recomputed on every draw.
  /// </summary>
  float RowW = 0;

	public override void DrawGui(float labelW, float editW, float unitW)
	{
		if (RowItem == null)
		{
      Debug.LogError("RowItem == null" + (parentTab == null ? string.Empty : " in " + parentTab.tabName + "." + Name));
			return;
		}

		// Taken from the parent tab's wider label or edit width.
		if (RowW == 0) RowW = Mathf.Max(parentTab.LabelW, parentTab.EditW);
    if (att != null) maxDisplayItemN = att.MaxDisplayN;
    // Exclusive end of the visible window: with 50 rows, start 10 and size 20 it is 30; with 25
    // rows it is 25.
    int endItem = Items.Count.Min(displayItemI0 + maxDisplayItemN);

    Event e = Event.current;
    GUILayout.BeginVertical(GUI.skin.box, GUILayout.Width(RowW));
    // 2nd row
    if (Name != " ") DrawNameText(Name, TextAnchor.MiddleLeft);

    // 3rd row
    GUILayout.BeginHorizontal();
    {
      // Digit count of the row count times the width of "8", plus 20: 150 rows gives floor(2.18 +
      // 1) = 3 digits; an empty list uses 30.
      numberW = Items.Count() == 0 ? 30f : (Mathf.Log10(Items.Count()) + 1f).Floor() * "8".TextWidth() + 20f;
      if (canAddItems || Length > 1) GUILayout.Label(new GUIContent(string.Empty, Description), GUILayout.Width(numberW));
      for (int i = 0; i < RowItem.EntryFields.Length; i++)
      {
        REntry entry = RowItem.EntryFields[i].GetValue(RowItem) as REntry;
        // A column starts at 20 plus the wider of its header text and edit width, grows to the
        // widest visible cell, and the result is copied to every visible row so the columns line
        // up; rows must list their fields in the prototype's order.
        if (entry.ColW == 0) entry.ColW = 20 + Mathf.Max(entry.GetColName().TextWidth(), entry.GetEditW());

        for (int j = displayItemI0; j < endItem; j++)
        {
          RTab item = Items[j];
          REntry entry2 = item.EntryFields[i].GetValue(item) as REntry;
          entry.ColW = Mathf.Max(entry.ColW, entry2.GetEditW());
        }
        for (int j = displayItemI0; j < endItem; j++)
        {
          RTab item = Items[j];
          REntry entry2 = item.EntryFields[i].GetValue(item) as REntry;
          entry2.ColW = entry.ColW;
        }
      }
      // Headers come from the first row, or from the prototype when the list is empty.
      RTab Item0 = Items.Count == 0 ? RowItem : Items[0];

      // HideHeaders suppresses them; a pressed header sorts the rows by that column.
      if (att == null || !att.HideHeaders)
        foreach (var fldEntry in Item0.EntryFields.Select(fld => new { fld, val = fld.GetValue(Item0) as REntry }))
          if (fldEntry.val.CanShow() && fldEntry.val.DrawGridHeader())
            GridHeaderButtonPressed(fldEntry.val);
    }
    GUILayout.EndHorizontal();

    Rect slideRect = new Rect();
    // Only rows in the window are drawn; hidden rows are skipped but still use a window slot.
    for (int rowIndex = displayItemI0; rowIndex < endItem; rowIndex++)
    {
      RTab item = Items[rowIndex];
      if (item.CanShow)
      {
        int rowControlCounter = 0;
        GUILayout.BeginHorizontal();
        bool oldRowSelected = item.RowSelected;
        // This sets the top margin on the shared skin's button style, so later buttons drawn with
        // that style lose theirs too.
        GUI.skin.button.margin.top = 0;
        // Shown numbers are 1-based.
        int tabIndex = item.tabIndex + 1;
        // && binds before ||, so the numbered toggle appears when an attribute allows adding or
        // there are at least two rows; the blank toggle below is otherwise used when adding is
        // allowed.
        if (att != null && canAddItems || Items != null && Items.Count > 1)
        {
          item.RowSelected = GUILayout.Toggle(item.RowSelected,
            new GUIContent(tabIndex.ToString(), Description + ", Item " + (item.tabIndex + 1)),
            GUI.skin.button, 
            GUILayout.Width(numberW));
          MouseOverControl();
          rowControlCounter++;
        }
        else if (canAddItems || Length > 1)
        {
          item.RowSelected = GUILayout.Toggle(item.RowSelected,
            new GUIContent(" ", Description),
            GUI.skin.button, 
            GUILayout.Width(numberW));
          MouseOverControl();
          rowControlCounter++;
        }

        // On a selection change, Shift also selects visible rows upward until an already selected
        // row is reached: with row 2 selected, shift-clicking row 5 selects rows 4 and 3. Without
        // Shift or Control, all other rows are deselected, and Control toggles only this row.
        if (oldRowSelected != item.RowSelected)
        {
          RPackage.focusedEntry = null;
          if (e.shift)
          {
            for (int i = item.tabIndex - 1; i >= 0 && !Items[i].RowSelected; i--)
            {
              if (Items[i].CanShow) Items[i].RowSelected = true;
            }
          }
          else if (!e.control) for (int i = 0; i < Items.Count; i++) if (i != item.tabIndex) Items[i].RowSelected = false;
        }

        // Each visible entry draws its own grid cell.
        foreach (var fldEntry in item.EntryFields.Select(fld => new { fld, val = fld.GetValue(item) as REntry }))
        {
          if (fldEntry.val.CanShow())
          {
            fldEntry.val.DrawGridItem();
            rowControlCounter++;
          }
        }

        GUILayout.EndHorizontal();
        // The first drawn row's rect anchors the top of the scrollbar.
        if (rowIndex == displayItemI0) slideRect = GUILayoutUtility.GetLastRect();
      }
    }

    // The scrollbar appears only when rows exceed the window; it is 10 wide, placed 20 right of
    // the row and spans from the first row to the last drawn control. With 30 rows and a window of
    // 20, the range runs to 11 with size 1, so the start index reaches 10.
    if (Items.Count > maxDisplayItemN)
    {
      Rect r1 = GUILayoutUtility.GetLastRect();
      slideRect.x = slideRect.width + 20;
      slideRect.height = r1.y + r1.height - slideRect.y;
      slideRect.width = 10;
      displayItemI0 = (int)GUI.VerticalScrollbar(slideRect, displayItemI0, 1.0f, 0.0f, Items.Count - maxDisplayItemN + 1);
    }
    else displayItemI0 = 0;

    // The add button appends a prototype clone when there is no attribute or adding is allowed.
    if (att == null || canAddItems)
    {
      if (GUILayout.Button(new GUIContent("+", "Add new item to list"), GUILayout.Width(numberW)))
      {
        RPackage.focusedEntry = null;
        AppendNewRowItem(parentTab, true);
      }
      MouseOverControl();
    }

    GUILayout.EndVertical();

    lastRect = GUILayoutUtility.GetLastRect();

		if (att == null || canAddItems)
		{
			// Keys are handled only on KeyDown while no control holds the mouse capture.
			if (e.type == EventType.KeyDown && GUIUtility.hotControl == 0)
			{
				// Insert
				bool update = false;
				// Insert puts one new row before the first selected row in the window; the new
				// row's tabIndex is renumbered at the end through update.
				if (e.keyCode == KeyCode.Insert)
				{
					for (int i = displayItemI0; i < endItem; i++)
					{
            RTab item = Items[i];
            if (item.RowSelected)
            {
              InsertNewRowItemBefore(item.tabIndex);
              update = true;
              break;
            }
          }
				}
				// Delete
				else if (e.keyCode == KeyCode.Delete) DeleteSelectedRows();
				// Cut, copy, paste
				else if (e.control)
				{
					// Cut first drops the old clipboard: a prototype entry deactivates RowItem and
					// any other entry is destroyed.
					if (e.keyCode == KeyCode.X)
					{
						int N = Items.Where(a => a.RowSelected).Count();

            if (N > 0)
            {
              for (int i = CutItems.Count - 1; i >= 0; i--)
              {
                {
                  if (CutItems[i].isRowItem) { RowItem.gameObject.SetActive(RowItem.enabled = false); }
                  else GameObject.Destroy(CutItems[i]);
                }
              }
              CutItems.Clear();

              // Rows are removed back to front so indexes stay valid; they are collected in
              // reverse order and Reverse restores list order, so rows 1 and 3 are added as 3, 1
              // and end up 1, 3.
              for (int i = Items.Count - 1; i >= 0; i--)
              {
                RTab item = Items[i];
                if (item.RowSelected)
                {
                  item.CutItem(this);
                  Items.RemoveAt(i);
                  CutItems.Add(item);
                  update = true;
                }
              }
              CutItems.Reverse();
            }

          }
					else if (e.keyCode == KeyCode.C)
					{
            // Copy clears the clipboard the same way but keeps the rows and fills it with clones,
            // so the list is not renumbered.
            int N = Items.Where(a => a.RowSelected).Count();

            if (N > 0)
            {
              for (int i = CutItems.Count - 1; i >= 0; i--)
              {
                {
                  if (CutItems[i].isRowItem) { RowItem.gameObject.SetActive(RowItem.enabled = false); }
                  else GameObject.Destroy(CutItems[i]);
                }
              }
              CutItems.Clear();

              for (int i = Items.Count - 1; i >= 0; i--)
              {
                RTab item = Items[i];
                if (item.RowSelected)
                {
                  RTab newItem = CloneItem(item);
                  CutItems.Add(newItem);
                }
              }
              CutItems.Reverse();
            }
          }
					else if (e.keyCode == KeyCode.V)
					{
						RTab selected = Items.FirstOrDefault(a => a.RowSelected);
						if (selected == null)
						{
							// With no selection, the clipboard rows are appended.
							for (int i = 0; i < CutItems.Count; i++)
							{
								// Have to call PasteItem before the tabInded has been defined!
								CutItems[i].PasteItemBefore(this, Items.Count); 
								Items.Add(CutItems[i]);
                update = true;
              }
						} else
            {
              for (int i = 0; i < CutItems.Count; i++)
              {
                RTab item = CutItems[i];
                // Have to call PasteItem before the tabInded has been defined!
                item.PasteItemBefore(this, selected.tabIndex + i); 
                // Otherwise the i-th clipboard row goes to the first selected row's index plus i,
                // which keeps clipboard order: with the selection at 4 and two rows, they land at
                // 4 and 5. selected.tabIndex stays unchanged until the renumbering below.
                Items.Insert(selected.tabIndex + i, item);
                item.PasteItemAfter(this, selected.tabIndex + i);
                update = true;
              }
            }
            // The pasted objects are the clipboard objects themselves, so the clipboard is emptied
            // and each cut or copy pastes once.
            CutItems.Clear();
          }
				}

				// Restores tabIndex equal to list position after any structural change.
				if (update)
					for (int i = 0; i < Items.Count; i++) Items[i].tabIndex = i;
			}
		}
	}

  public void GridHeaderButtonPressed(REntry entry)
  {
    if (entry is REntryString)
    {
      // String columns toggle order: if the visible rows' values are already sorted, all rows are
      // sorted descending, otherwise ascending.
      var items_ = Items.Where(a => a.CanShow).Select(a => ((REntryString)a.GetEntryWithName(entry.Name)).v).ToList();
      if (items_.IsSorted())
      {
        Items = Items.OrderByDescending(a => ((REntryString)a.GetEntryWithName(entry.Name)).v).ToList();
      } else {
        Items = Items.OrderBy(a => ((REntryString)a.GetEntryWithName(entry.Name)).v).ToList();

      }
    } else if (entry is REntryFloat) {
      // Float, int and bool columns always sort ascending, and other entry types leave the order
      // unchanged; every row needs an entry with that name and type.
      Items = Items.OrderBy(a => ((REntryFloat)a.GetEntryWithName(entry.Name)).v).ToList();
    } else if (entry is REntryInt) {
      Items = Items.OrderBy(a => ((REntryInt)a.GetEntryWithName(entry.Name)).v).ToList();
    } else if (entry is REntryBool) {
      Items = Items.OrderBy(a => ((REntryBool)a.GetEntryWithName(entry.Name)).v).ToList();
    }
    // Sorting builds a new list, so the indexes are renumbered afterwards.
    for (int i = 0; i < Items.Count; i++) Items[i].tabIndex = i;
  }

  //------------------------------------------------------------------------------------------
  // DeleteSelectedRows
  //
  public void DeleteSelectedRows()
  {
		// Walks back to front so removals do not shift rows not yet visited.
		for (int i = Items.Count - 1; i >= 0; i--)
		{
			if (Items[i].RowSelected)
			{
        // A prototype row is deactivated and removed through RemoveAt, without the row's
        // DeleteItem notification.
        if (Items[i].isRowItem)
        {
          Items[i].gameObject.Active(false);
          RemoveAt(i);
        } else {
          DeleteItem(i);
        }
			}
		}
	}

	public void Clear()
	{
		// Removes every row through DeleteItem, last first.
		for (int i = Items.Count - 1; i >= 0; i--)
    {
       DeleteItem(i);
    }
	}

  //------------------------------------------------------------------------------------------
	// DeleteItem
	//
	public void DeleteItem(int index)
	{
    // Out-of-range indexes are ignored.
    if (index < 0 || index >= Items.Count) return;

    RTab item = Items[index];
    // The row leaves the list before it is notified, then the prototype object is deactivated or
    // any other object is destroyed, and the rest are renumbered.
    Items.RemoveAt(index);
    item.DeleteItem(this);
    if (item.isRowItem)
    {
      RowItem.gameObject.SetActive(RowItem.enabled = false);
    } else {
      Object.Destroy(item);
    }

    for (int i = 0; i < Items.Count; i++) Items[i].tabIndex = i;
	}

	//------------------------------------------------------------------------------------------
	// AppendNewRowItem
	//
	public RTab AppendNewRowItem(Transform transform, bool save = true)
	{
    // The clone is notified with NewItem before it joins the list and with AddedNewItem after it
    // is placed, renumbered and, in US mode, unit-matched.
    RTab item = CloneItem(RowItem);
    item.ParentTab = parentTab;
    item.NewItem(this);
		if (Items != null) Items.Add(item);

    if (transform != null) item.transform.parent = transform;
    for (int i = 0; i < Items.Count; i++) Items[i].tabIndex = i;

    if (U.IsUS) item.MatchV();
    item.AddedNewItem(this, save);
		return item;
	}

	//------------------------------------------------------------------------------------------
	// AppendNewRowItem
	//
	public RTab AppendNewRowItem(RTab parent, bool save = true)
	{
    // This entry's parentTab is set to the given parent as a side effect; the row is parented
    // under that tab's transform, or left unparented when it is null.
    parentTab = parent;
    RTab thisItem = AppendNewRowItem(parent == null ? (Transform) null : parent.transform, save);
		if (thisItem != null) thisItem.ParentTab = parent;
    return thisItem;
	}

  //------------------------------------------------------------------------------------------
  // DrawGridHeader
  //
  public bool showList { get; set; }
  protected Vector2 scrollPosition = new Vector2();

  public override bool DrawGridHeader()
  {
    bool pressed = false;

    string caption = GetColName();
    // An empty button sized to the column; the caption and any icon are drawn over its rect.
    if (GUILayout.Button(new GUIContent(string.Empty, Description), GUILayout.Width(ColW), GUILayout.Height(buttonHeight)))
    {
      pressed = true;
      RPackage.focusedEntry = null;
    }
    MouseOverControl();

    Rect rect = GUILayoutUtility.GetLastRect();

    // Skips the layout pass, where GetLastRect returns only a placeholder rect.
    if (rect.width > 1)
    {
      // A [Check], [Warning] or [Error] marker in the description picks the icon, and the first
      // match wins.
      if (Description.IsNotEmpty() && Description.Contains("[Check]")) GUI.Label(new Rect(rect.xMin, rect.yMin, 24, 24), RPackage.This.Info);
      else if (Description.IsNotEmpty() && Description.Contains("[Warning]")) GUI.Label(new Rect(rect.xMin, rect.yMin, 24, 24), RPackage.This.Warning);
      else if (Description.IsNotEmpty() && Description.Contains("[Error]")) GUI.Label(new Rect(rect.xMin, rect.yMin, 24, 24), RPackage.This.Error);
      LabelText = new RSymbolText(rect, caption, TextAnchor.MiddleCenter);
      LabelText.DrawGui(rect, Description);
    }
    // True only in the frame the header was clicked.
    return pressed;
  }

  Rect comboBoxRect;
  Rect lastRect;
  
  public override void DrawGridItem()
  {
    int buttonH = 22;
    GUILayout.BeginVertical();
    if (canShowList)
    {
      // The cell shows the row count; clicking toggles the nested grid and tells the parent tab.
      if (GUILayout.Button(new GUIContent("...[" + Items.Count + "]...", "Click to view items"),
        GUI.skin.button, GUILayout.Height(buttonH), GUILayout.Width(ColW)))
      {
        showList = !showList;
        parentTab.ShowListChanged(this);
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
    } else
    {
      if (GUILayout.Button(new GUIContent("         ", "Deactive"),
        GUI.skin.button, GUILayout.Height(buttonH), GUILayout.Width(ColW)))
      {
        RPackage.focusedEntry = null;
      }
      MouseOverControl();
    }
    comboBoxRect = GUILayoutUtility.GetLastRect();

    if (showList)
    {

      // When open, the full list grid is drawn inside the cell, and the empty label below adds
      // spacing.
      if (RowItem != null) DrawGui(RowItem.LabelW, RowItem.EditW, RowItem.UnitW);

      // 4th row
      GUILayout.Label(string.Empty);
    }
    GUILayout.EndVertical();
  }

	protected virtual void DrawNameText(string txt, TextAnchor alignment = TextAnchor.MiddleLeft)
	{
    // Nothing is drawn for an empty name; an empty label reserves the space and carries the
    // tooltip, and the text is drawn over its rect.
    if (Name.IsEmpty()) return;
    GUILayout.Label(new GUIContent(string.Empty, Description));
    Rect rect = GUILayoutUtility.GetLastRect();
    DrawNameText(rect, txt, alignment);
	}

  //------------------------------------------------------------------------------------------
  // SetName
  //
  public void SetName(string name)
  {
    Name = name;
    // Clearing the cached text makes the next draw rebuild it with the new name.
    NameText = null;
  }

  protected RSymbolText NameText;
  protected virtual void DrawNameText(Rect rect, string txt, TextAnchor alignment)
  {
    if (rect.width > 1)
    {
      // Built once from the first real rect; later draws pass the current rect.
      if (NameText == null) NameText = new RSymbolText(rect, txt, alignment);
      if (NameText != null) NameText.DrawGui(rect, Description);
    }
  }

  //------------------------------------------------------------------------------------------
  // CloneItem
  //
  public RTab CloneItem(RTab oldItem)
  {
    // An inactive or disabled source is reused as the row itself and flagged as the prototype;
    // otherwise a copy is instantiated, flagged as a normal row and given its own StartGui.
    RTab newItem = oldItem;
    try
    {
      // If the new item is empty and doesn't have a transform then recycle it; Activate it
      if (newItem != null && !newItem.gameObject.IsActive() || !newItem.enabled)
      {
        newItem.isRowItem = true;
      }
      // If we need a new item, either because the new gameobject was already taken 
      // or because we need several specific instances of a list object
      else if (oldItem != null)
      {
        newItem = GameObject.Instantiate(oldItem);
        newItem.isRowItem = false;
        newItem.StartGui();
      }
    }
    catch (System.Exception e)
    {
      // Errors are logged and the code continues with whatever newItem holds.
      RBase.W("Error ", new { newItem }, new { e });
    }

    // Both paths then attach the row to this list and to the source's parent tab and transform,
    // activate it, and give it the index it would have if appended.
    newItem.ParentEntryList = this;
    newItem.ParentTab = oldItem.ParentTab;
    newItem.transform.parent = oldItem.transform.parent;
    newItem.enabled = true;
    newItem.gameObject.SetActive(true);
    newItem.tabIndex = (Items == null ? 0 : Items.Count);
    // Entry values are copied from the source by field position, and each entry's parentTab is
    // pointed at the new row.
    for (int i = 0; i < newItem.EntryFields.Length; i++)
    {
      REntry newEntry = newItem.EntryFields[i].GetValue(newItem) as REntry;
      if (oldItem != null)
      if (oldItem.EntryFields != null && i < oldItem.EntryFields.Length && oldItem.EntryFields[i] != null)
      {
        REntry oldEntry = oldItem.EntryFields[i].GetValue(oldItem) as REntry;
        newEntry.CopyFrom(oldEntry);
      }
      newEntry.parentTab = newItem;
    }
    // The object name gets the current row count as a suffix, such as " 2" when two rows exist,
    // and none for the first.
    newItem.name = newItem.Name + (Items.Count > 0 ? " " + Items.Count : string.Empty);
    return newItem;
  }

  //------------------------------------------------------------------------------------------
  // InsertNewRowItemBefore
  //
  public RTab InsertNewRowItemBefore(int index)
  {
    // Unlike appending, the new row gets no NewItem or AddedNewItem calls and is not renumbered,
    // so the caller must fix tabIndex.
    RTab newItem = CloneItem(RowItem);

    Items.Insert(index, newItem);
    return newItem;
  }

  //------------------------------------------------------------------------------------------
  // RemoveAt
  //
  public void RemoveAt(int index)
  {
    // Like DeleteItem, but without the row's DeleteItem notification, and the object is destroyed
    // or deactivated before it leaves the list.
    if (index < 0 || index >= Items.Count) return;

    if (Items[index].isRowItem)
    {
      RowItem.gameObject.SetActive(RowItem.enabled = false);
    } else {
      Object.Destroy(Items[index]);
    }
    Items.RemoveAt(index);

    for (int i = 0; i < Items.Count; i++) Items[i].tabIndex = i;
  }

  //------------------------------------------------------------------------------------------
  // GetEnumerator
  //
  public System.Collections.IEnumerator GetEnumerator()
  {
    // Lets foreach walk the rows directly; changing Items during that walk makes the List
    // enumerator throw.
    return Items.GetEnumerator();
  }
}
