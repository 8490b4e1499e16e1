using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using LorriMex;

/// <summary>
/// RTab
/// Tab class that is used in the tree structure of the database used in Racer.
/// Each class inside <code>RTabs</code> inherits from <code>RTab</code>
/// </summary>
public class RTab : MonoBehaviour
{
  [HideInInspector]
  public string Name;          // name of tab
  [HideInInspector]
  public string Description;   // description of tab, used in tooltips

  [HideInInspector]
  public int tabIndex;        // index of the tab in the parent tab in the tab tree
  [HideInInspector]
  public int selectedTabI;    // index of the tab that is selected in the child tab

  [HideInInspector]
  public int newSelectedTabI = -1;  // index of tab selected next

  RTab parentTab;                   // the tab containing the current tab.  The parent tab.
  [HideInInspector]
  public bool IsParentTab;          // value is one is parentTab != null

  protected int buttonHeight = 28;            // height of tab button in pixels
  protected Rect lastRect = new Rect();       // the rect of the last gui drawn

  [HideInInspector]
  public bool isRowItem;      // isRowItem = true if tab is a row item in a REntryList structure

  protected bool canShow = true;              // flag to indicate if the tab is shown

  public RAxes Axes;          // reference to the RAxes class

  [HideInInspector]
  public List<RTab> tabs;     // reference to the child tabs.

  public static RPackage Pkg; // reference to the RPackage class

  // gameObjs: list of gameObjects used by each tab.  
  // Since only one of the gameObject are active (selected tab), the others are turned off.
  // This is necessary to allow an unlimited number for GameObjects - otherwise Unity should crash.
  protected List<GameObject> gameObjs; 

  // parallel arrays.  ie: tabTexts[5].text is the text of tab 5 (Project) and tabTexts[5].tooltip is the description
  protected GUIContent[] guiContents;

  // size and number of columns of the tabs
  protected Rect guiRect;
  protected int colN;                         // number of columns of tabs

  [HideInInspector]
  public bool mouseInTab;           // true if mouse is in the current tab

  protected Vector2 scrollPosition = new Vector2(100, 100); // position of the scroll bar if too many entries in tab to fit on the screen
  float scrollHeight = 10;                                  // height of scrollbar scroll windows.  Set in DrawGui().
  protected int buttonWidth;        // width of tab button in pixels

  bool mouseButton0Down;            // flag to show that the mouse was down last frame

  [HideInInspector]
  public bool isLoading;      // flag to indicated if data is currently loading.  Prevents recursion during data load.

  [HideInInspector]
  public bool Expanded = true;      // flag that sets if the tab is expended or not.  Useful if tab has lots of entries that need to be collapsed
                                    //                                                to find other entries in other tabs.  Click tab name to
                                    //                                                toggle the expand value

  bool wasJustSelected;              
                                    
  [HideInInspector]
  public bool CanUnExpand = true;   // flag to indicate if tab can be collapsed.  Bird tabs, for example, can not be collapsed.  All the birds
                                    //         are displayed - all the time.

  [HideInInspector]
  public bool InUndo;         // flag that is set if the data changed as a result of an Undo
  [HideInInspector]
  public bool InRedo;         // flag that is set if the data changed as a result of an Redo

  protected FieldInfo[] EntryUnitFormatFields;
  protected FieldInfo[] MethodFields;

  [HideInInspector]
  public bool InStartGui;           // flag that is set when startGui is called

  [HideInInspector]
  public float LabelW;              // max width of all the labels
  [HideInInspector]
  public float EditW;               // max width of all the entry edit controls
  [HideInInspector]
  public float UnitW;               // max width of all the unit controls

  public static BindingFlags GetBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

  Rect ScrollRect; // the scrolling canvas area
  Rect BoxRect;    // the box area

  int sliderN;
  string focusedControl;
  REntry focusedEntry;
  protected bool deleteKeyUsed;

  public virtual ERModule ModuleType { get { return ERModule.Null; } }
  public RTab ParentTab
  {
    get
    {
      return parentTab;
    }
    set
    {
      parentTab = value;
      IsParentTab = parentTab != null;
    }
  }
  /// <summary>
  /// True if this tab or any descendant component, inactive ones included, is a row item of an
  /// REntryList.
  /// </summary>
  public bool hasRowItem()
  {
    if (isRowItem)
      return true;

    // Check child tabs
    Component[] comps = this.GetComponentsInChildren(typeof(RTab), true);
    foreach (RTab tab in comps)
    {
      if (tab != this && tab.hasRowItem())
        return true;
    }
    return false;
  }

  /// <summary>
  /// CalcAxes
  /// Calculate the axes for the current tab.
  /// </summary>
  public virtual void CalcAxis() { }

  /// <summary>
  /// OnDestroy
  /// Called when object is destroyed
  /// </summary>
  public virtual void OnDestroy()
  {
    // Row items are not recursed into. They only get disabled, because their data is read back
    // after the parent is gone.
    if (tabs != null)
    {
      if (!isRowItem)
      {
        foreach (RTab tab in tabs)
          if (!tab.isRowItem)
            tab.OnDestroy();
      }
      else
      {
        // Turn off component since the parent is going to be destroyed, but the components need to be quasi usable to return back to the GUI to get the editable data.
        enabled = false;
      }
    }
  }

  /// <summary>
  /// tabName
  /// Full path name of the tab
  /// </summary>
  public string tabName
  {
    // Builds the path from the root down, joined with "_", e.g. root "Pkg", child "Project",
    // grandchild "Settings" gives "Pkg_Project_Settings". It is used as the settings file name, so
    // renaming a tab or class moves where its settings are stored.
    get
    {
      RStrings names = new RStrings();

      RTab parent = this;
      while (parent != null)
      {
        if(Pkg.Package == ERPackage.SNAP_2 && parent.IsType(typeof(USnap)))
          names.Add("SNAP");
        else if (Pkg.Package == ERPackage.SNAP_2013 && parent.IsType(typeof(USnap)))
          names.Add("SNAP_2013");
        else
          names.Add(parent.GetEnglishName().Trim());
          
        parent = parent.parentTab;
      }
      names.Reverse();

      string fullName = string.Empty;
      for (int i = 0; i < names.Count; i++)
        fullName += names[i] + (i < names.Count - 1 ? "_" : string.Empty);

      return fullName;
    }
  }
  protected string tabSettingsFilename
  {
    get
    {
      return RFile.ProjectPath + tabName + ".settings";
    }
  }
  public string GetEnglishName()
  {
    RAtt att = this.GetType().Att();

    // If the tab has been annotated with [R] or one of [RDesign], then find the preferred (Chinese or English) name
    if (att != null)
    {
      if (att.NameAssigned)
        return this.Name;
      else
      {
        return att.Name.IsEmpty()? this.name : att.Name;
      }
    }
    else
    {
      if (Name.IsEmpty())
        return this.GetType().Name;
      else
        return this.name;
    }
  }
  /// <summary>
  /// Fills Name and Description only where they are still empty, so values set earlier are kept.
  /// When both languages are on, the English and Chinese text are joined with a space.
  /// </summary>
  public void GetNameAndDescription()
  {
    RAtt att = this.GetType().Att();

    if(att != null && Pkg != null)
    {
      // Load tab name
      if (Name.IsEmpty())
      {
        if (Pkg.English && Pkg.Chinese)
          Name = (att.Name.IsEmpty() ? this.name : att.Name) + (att.NameChinese.IsEmpty() ? string.Empty : " " + att.NameChinese);
        
        // If not English speaking, use the Chinese name
        else if (Pkg.Chinese && att.NameChinese.IsNotEmpty())
          Name = att.NameChinese;

        else
          Name = att.Name.IsEmpty() ? this.name : att.Name;
      }

      // Load tab description
      if (Description.IsEmpty())
      {
        if (Pkg.English && Pkg.Chinese)
          Description = att.Description + " " + att.DescriptionChinese;

        // If not English speaking, use the Chinese name
        else if (Pkg.Chinese && att.DescriptionChinese.IsNotEmpty())
          Description = att.DescriptionChinese;

        else
          Description = att.Description;
      }
    }

    // If the tab isn't annotated with [R] or one of [RDesign], just set to class name
    else
    {
      if (Name.IsEmpty())
      {
        // Everthing not annotated with [R] or one of [RDesign] is not for production and only for English
        Name = this.GetType().Name;
      }
    }
  }
  /// <summary>
  /// Unlike GetNameAndDescription, this overwrites Name and Description, then recurses into child
  /// tabs and entries and clears guiContents so the tab buttons pick up the new text. It needs
  /// tabs, EntryFields and MethodFields, so it can run only after StartGui.
  /// </summary>
  public void SetNameDescription()
  {
    RAtt att = this.GetType().Att();

    if (att != null)
    {
      RPackage pkg = RPackage.This;

      if (pkg != null && pkg.English && pkg.Chinese)
        Name = (att.Name.IsEmpty() ? this.name : att.Name) + (att.NameChinese.IsEmpty() ? string.Empty : " " + att.NameChinese);

      // If not English speaking, use the Chinese name
      else if (pkg != null && pkg.Chinese && att.NameChinese.IsNotEmpty())
        Name = att.NameChinese;

      else
        Name = att.Name.IsEmpty() ? this.name : att.Name;

      if (pkg != null && pkg.English && pkg.Chinese)
        Description = att.Description + " " + att.DescriptionChinese;

      // If not Engish speaking, use the Chinese name
      else if (pkg != null && pkg.Chinese && att.DescriptionChinese.IsNotEmpty())
        Description = att.DescriptionChinese;

      else
        Description = att.Description;

      // Everything annotated with [R] or one of [RDesign] should have English and Chinese.  If missing
      // one of them, set the missing value.
      if (Name.IsEmpty())
        Name = att.Name.IsEmpty() ? this.name : att.Name;
      if (Description.IsEmpty())
        Description = att.Description;
    }

    // Set the children names.
    for (int i = 0; i < tabs.Count; i++)
    {
      RTab child = tabs[i];
      if (child != null)
        child.SetNameDescription();
    }

    // REntries
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      if (fieldInfo != null)
      {
        object v = fieldInfo.GetValue(this);
        REntry entry = v as REntry;

        if (entry != null)
          entry.SetNameDescription(fieldInfo.Name);
      }
    }
    foreach (FieldInfo fieldInfo in MethodFields)
    {
      REntryMethod en = (REntryMethod)fieldInfo.GetValue(this);
      en.SetNameDescription(fieldInfo.Name);
    }
    ResetTabMenu();
  }
  /// <summary>
  /// Children load first, then this tab's entries. Each REntryMethod is bound again to the tab
  /// method named after the part of its field name following "Method_".
  /// </summary>
  public virtual void Loaded()
  {
    // Load children tabs
    foreach (RTab tab in tabs)
      if (tab != null)
        tab.Loaded();

    // Load the REntries
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      if (fieldInfo != null)
      {
        object v = fieldInfo.GetValue(this);
        REntry entry = v as REntry;

        if (entry != null)
          entry.Loaded();
      }
    }

    // Load the MethodFields
    foreach (FieldInfo fieldInfo in MethodFields)
    {
      REntryMethod en = (REntryMethod)fieldInfo.GetValue(this);

      // Find the function based on the name of the REntryMethod
      try { en.Method = this.GetType().GetMethod(fieldInfo.Name.After("Method_")); }
      catch (Exception ex) { Debug.LogError("Duplicate name: " + fieldInfo.Name); }

      en.Loaded();
    }
  }
  /// <summary>
  /// Runs once per tab; InStartGui stops re-entry while the tree is being built.
  /// </summary>
  public virtual void StartGui()
  {
    Pkg = RPackage.This;

    if (InStartGui)
      return;

    // Create the list of tabs which are the fields that are assigned
    tabs = new List<RTab>();
    // Only public instance fields of type RTab become child tabs, and only the ones that can be
    // shown. Their order in the class gives their tabIndex.
    foreach (RTab tab in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(a => a.FieldType.IsType(typeof(RTab))).Select(a => a.GetValue(this) as RTab))
      if (tab != null  && tab.CanShow)
      {
        tabs.Add(tab);
        tab.ParentTab = this;
      }

    // Get the name and description of the tab
    GetNameAndDescription();

    // For each subtab, set the parent to this object. 
    int tabIndex = 0;
    for (int i = 0; i < tabs.Count; i++)
    {
      RTab tab = tabs[i];

      if (tab != null)
      {
        tab.parentTab = this;
        tab.enabled = true;
        tab.tabIndex = tabIndex++;

        // Load the sub tabs too.
        tab.StartGui();
      }
    }

    // Set only after the children have started, because SelectionChanged and Save check it and
    // must be suppressed from here until the end of this method.
    InStartGui = true;
    RebuildGui = true;
    scrollPosition = new Vector2();

    // Find all the FieldInfo fields whose type is a REntry subclass
    EntryFields = this.GetType().GetFields(GetBindingFlags).Where(a => a.FieldType.IsType(typeof(REntry))).ToArray();

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      if (fieldInfo != null)
      {
        // Load the value
        object v = fieldInfo.GetValue(this);
        REntry entry = v as REntry;

        if (entry != null)
        {
          entry.parentTab = this;
          entry.StartGui(fieldInfo);
        }
      }
    }
    EntryUnitFormatFields = EntryFields.Where(a => a.FieldType.IsType(typeof(REntryUnitFormat))).ToArray();
    MethodFields = EntryFields.Where(a => a.FieldType.IsType(typeof(REntryMethod))).ToArray();

    // StartGui the REntryMethod fields
    foreach (FieldInfo fi in MethodFields)
    {
      REntryMethod en = (REntryMethod)fi.GetValue(this);

      // Find the function based on the name of the REntryMethod
      try { en.Method = this.GetType().GetMethod(fi.Name.After("Method_")); }
      catch (Exception ex) { Debug.LogError("Duplicate name: " + fi.Name); }

      en.parentTab = this;
      en.StartGui(fi);
    }

    // The root tab is never loaded here. A child loads its own settings only when a project is
    // selected, or when the package has no project.
    if (parentTab != null && Pkg != null && (Pkg.tcp == null || Pkg.tcp.ProjectSelected))
      Load();

    // Add a rowitem with blank data to replace the rowitem prefab which is used to set the type of row item in the REntryList
    //  Otherwise too much data is loaded with a prefab when the data is saved and stored in memory.
    foreach (REntryList list in EntryFields.Where(a => a.FieldType == typeof(REntryList)).Select(a => a.GetValue(this) as REntryList))
      if (list != null && list.att != null && list.Items != null && !list.att.CanAddItems && list.Items.Count == 0)
        list.AppendNewRowItem(this, true);

    // Update the children.parentTab of any REntryList entries
    foreach (REntryList list in EntryFields.Where(a => a.FieldType == typeof(REntryList)).Select(a => a.GetValue(this) as REntryList))
    {
      if(list != null)
        foreach(RTab tab in list.Items)
        {
          tab.ParentEntryList = list;
          tab.parentTab = this;
        }
    }

    // Calculate any entries that are tied to another entry.  For example, cut angle clearance depends on angle of the cut
    foreach (REntry entry in EntryFields.Select(f => f.GetValue(this) as REntry))
      ValueChanged(entry);

    OnListChange();

    InStartGui = false;
  }
  /// <summary>
  /// EndGui
  /// Called after StartGui
  /// </summary>
  public virtual void EndGui()
  {
    if (tabs != null)
      foreach (RTab tab in tabs)
        tab.EndGui();

    // Only needed when playing locally
    if(Pkg.UseLocalFiles)
      Save();
  }

  /// <summary>
  /// ActivateGameObjects
  /// This is necessary since we have so many game objects and Unity crashes with more than a thousand or so.
  /// Here, when a tab is selected, the game objects that are used in that tab get activated and all the
  /// ones that aren't selected get turned off.  This allows an unlimited number of game objects.
  /// 
  /// We call this method every time Update is called.  Might be slow, but it works.  Maybe better for the children
  /// tabs to call this.  They are called in a tree structure.  Another possibility is to create this
  /// as a recursive function, starting at the root tab.  Its slow.  Fine tune later when we have more
  /// game objects.
  /// </summary>
  protected virtual void ActivateGameObjects()
  {
    // gameObjs holds every object found by FindGameObject. When this tab is not selected they are
    // all turned off, and the selected child turns its own back on.
    if (gameObjs == null)
      gameObjs = new List<GameObject>();

    // Deactivate GameObjects of this tab if not tab not selected.
    //  If the tab is selected, its children tabs will be selected and would activate their game objects.
    if (!IsSelected())
    {
      foreach (GameObject gameObj in gameObjs)
        gameObj.Active(false);
    }
  }
  protected void FindGameObject(ref GameObject gameObject, string gameObjectName)
  {
    if (gameObjs == null)
      gameObjs = new List<GameObject>();

    // Find GameObject if not already found.
    if (gameObject == null && this.transform != null)
    {
      var trans = this.transform.Find(gameObjectName);
      if (trans != null && trans.gameObject != null)
        gameObjs.Add(gameObject = trans.gameObject);
    }
    gameObject.Active(IsSelected());
  }
  public virtual void ResetTabMenu()
  {
    guiContents = null;
  }

  #region DrawGui
  /// <summary>
  /// Second drawing pass, for children and for the rows of every REntryList in this tab.
  /// </summary>
  public virtual void DrawGui2()
  {
    // Do not show tab
    if (!CanShow)
      return;

    // Draw Children
    if (tabs != null)
      for (int i = 0; i < tabs.Count; i++)
        tabs[i].DrawGui2();

    // Draw Entries
    if (EntryFields != null)
    {
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        var rEntryList = fieldInfo.GetValue(this) as REntryList;
        if (rEntryList != null && rEntryList.Items != null)
          for (int i = 0; i < rEntryList.Items.Count; i++)
            rEntryList.Items[i].DrawGui2();
      }
    }
  }
  /// <summary>
  /// Returns false when the tab is hidden or not selected. The first frame after losing selection
  /// still draws, so that focus is released.
  /// </summary>
  public virtual bool DrawGui()
  {
    // Check if just selected
    bool sel = false;
    // Detects a change in selection across frames and calls SelectionChanged exactly once for each
    // change.
    if (!wasJustSelected && IsSelected())
      sel = wasJustSelected = true;
    else if (wasJustSelected && !IsSelected())
    {
      sel = true; wasJustSelected = false;
    }
    if (sel)
      SelectionChanged(wasJustSelected);

    // Do not show tab
    if (!IsSelected())
    {
      if (hasFocus)
        hasFocus = false;
      else
        return false;
    }
    else
      hasFocus = true;

    // Do not show tab
    if (!CanShow)
      return false;

    // newSelectedTabI lets code outside the GUI pass, such as SelectTabInParent, request a tab. It
    // is applied here, at the start of the draw.
    if (newSelectedTabI != -1)
    {
      selectedTabI = newSelectedTabI;
      newSelectedTabI = -1;
    }

    // Draw tabs
    List<RTab> showTabs = tabs.Where(a => a.CanShow).ToList();

    if (showTabs != null && showTabs.Count > 0)
    {
      // The tab menu is rebuilt only after ResetTabMenu or a CanShow change has cleared
      // guiContents.
      if (guiContents == null)
      {
        try
        {
          // Create GUIContents
          guiContents = showTabs.Select(tab => new GUIContent(tab.Name, tab.Description)).ToArray();
        }
        catch (Exception x)
        {
          RBase.Write("A sub-tab is not defined in tab " + Name);
        }

        // Calculate text rect based on number of tabs and width of text in each tab
        float padding = 10;
        // Width is the widest tab name plus 10 px on each side. For example, widest name 80 px
        // gives 100 px buttons, and a 1000 px screen fits 10 per row. With 23 tabs that makes 3
        // rows.
        buttonWidth = Mathf.CeilToInt(showTabs.Select(a => a.Name.TextWidth()).Max() + padding * 2);
        buttonHeight = 28;
        int colN = Screen.width / buttonWidth;
        this.colN = Mathf.Min(colN, showTabs.Count);
        int rowN = RMath.Ceil((float)showTabs.Count / (float)colN);
        
        // A child menu sits 4 px below its parent's menu rect, so the parent must have laid out
        // first.
        if (parentTab != null)
          guiRect = new Rect(0, parentTab.guiRect.y + parentTab.guiRect.height + 4, buttonWidth * this.colN, buttonHeight * rowN);
        else
          guiRect = new Rect(0, 0, buttonWidth * this.colN, buttonHeight * rowN);

        // Call the second time after guirect is set
        if (IsSelected())
          SelectionChanged(true);
      }

      GUILayout.BeginVertical();
      {
        int oldTabI = selectedTabI;

        // Give the SelectionGrid a name to put focus so no text field in the entries get focus effectively deselecting the text field
        GUI.SetNextControlName("Tab_" + Name + "_SelectionGrid");
        GUI.skin = Pkg.TabGuiSkin;		// apply the skin

        // TabGrid
        selectedTabI = GUILayout.SelectionGrid(selectedTabI, guiContents, colN, GUILayout.Width(guiRect.width), GUILayout.Height(guiRect.height));

        // Check to see if mouse is in tab
        Event e = Pkg.currentEvent;
        mouseInTab = false;
        int tabId = -1;
        for (int i = 0; i < showTabs.Count; i++)
        {
          // Mirrors the SelectionGrid layout to find which button is under the mouse. Column i %
          // colN, row i / colN, columns stepped by buttonWidth + 0.5.
          Rect r = new Rect(guiRect.x + (i % colN) * (buttonWidth + 0.5f), guiRect.y + (i / colN) * buttonHeight, buttonWidth, buttonHeight);

          if (r.Contains(e.mousePosition))
          {
            GUI.tooltip = showTabs[i].Description;
            mouseInTab = true;
            tabId = i;
            Pkg.mouseOverControl = true;
            break;
          }
        }
        if (!Pkg.mouseOverControl)
          Pkg.mouseOverControl = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);

        GUI.skin = Pkg.TabGuiSkin;
        // On a click the old index is restored while the children draw. The child that was
        // selected then sees itself deselected and commits and saves its data before the new index
        // takes effect.
        if (GUI.changed && selectedTabI != oldTabI)
        {
          int newSelectedTabI = selectedTabI;
          selectedTabI = oldTabI;

          GUI.FocusControl("Tab_" + Name + "_SelectionGrid");

          foreach (RTab tab in showTabs)
            tab.DrawGui();

          selectedTabI = newSelectedTabI;
        }
        else if (selectedTabI == oldTabI)
        {
          // Clicking the tab that is already selected toggles its Expanded state. mouseButton0Down
          // makes sure a held button toggles only once.
          if (Input.GetMouseButtonDown(0))
          {
            if (!mouseButton0Down)
            {
              mouseButton0Down = true;

              if (mouseInTab && tabId == selectedTabI)
              {
                RTab tab = showTabs[selectedTabI];

                // Collapse or Expand tab
                if (CanUnExpand)
                  tab.Expanded = !tab.Expanded;

                GUIUtility.hotControl = selectedTabI + 1;
              }
              else
                GUIUtility.hotControl = 0;
            }
          }
          else
            mouseButton0Down = false;
        }

        if (Expanded)
        {
          foreach (RTab tab in showTabs)
            if (tab.Expanded)
              tab.DrawGui();

          {
            if (lastRect.width == 1)
              foreach (RTab tab in showTabs)
                if (tab.Expanded)
                  tab.DrawGui2();
          }
        }
      }
      GUILayout.EndVertical();
      lastRect = GUILayoutUtility.GetLastRect();

      ActivateGameObjects();
    }

    // Draw Entries
    if (EntryFields != null && EntryFields.Length > 0)
    {
      // LabelW and UnitW are recomputed only on RebuildGui, but EditW is recomputed every frame.
      EditW = GetEditW();

      // Show the loose REntries of tabs
      if (RebuildGui)
      {
        LabelW = GetLabelW();
        UnitW = GetUnitW();

        foreach (REntry entry in EntryFields.Select(a => a.GetValue(this) as REntry))
          entry.RebuildGui();

        RebuildGui = false;
      }

      float padding = RPackage.ControlPadding;

      // Only leaf tabs, those with no children, draw their entries, inside a scroll view.
      if (EntryFields.Length > 0 && Expanded && tabs.Count == 0)
      {
        Rect r = GUILayoutUtility.GetLastRect();

        // If a tab has children, then the parents tab parameters need to be shown too.
        //  So lets use some of the vertical space to show the parent tab parameters too.
        int prevTabCount = 0;
        for (RTab t = ParentTab; t != null; t = t.ParentTab)
          prevTabCount++;
        // Subtract number of tabs to show their parent tab parameters too.
        int tabHeight = 32;

        // The scroll view fills the screen below the menu, minus 30 px and 32 px for each ancestor
        // tab. For example, 800 - 200 - 30 - 2 * 32 = 506 px.
        scrollHeight = Screen.height - r.yMax - 30.0f - (tabHeight * prevTabCount);
        float scrollWidth = Screen.width - padding * 2;

        // Check if swiping with finger
        if (Input.touchCount > 0)
        {
          var touch = Input.GetTouch(0);
          if (touch.phase == TouchPhase.Moved)
          {
            scrollPosition.x -= touch.deltaPosition.x;
            scrollPosition.y += touch.deltaPosition.y;
          }
        }

        try
        {
          scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false, GUILayout.Width(scrollWidth), GUILayout.Height(scrollHeight));
          foreach (REntry entry in EntryFields.Select(a => a.GetValue(this) as REntry))
            if (entry.CanShow())
              entry.DrawGui(LabelW, EditW, UnitW);
          GUILayout.EndScrollView();
        }
        catch (Exception x)
        {
        }
      }
    }
    return true;
  }
  #endregion

  #region Save and Load
  /// <summary>
  /// Save
  /// Save the tab to an attachment to the database.
  /// </summary>
  public virtual void Save(RSaveStream b)
  {
    // Add the version date.  Necessary for REntry.PreviousChanges (REntryPreviousChange), which records previous names of a variable.  Want to load
    // the previous changes only up to the time of the original save.
    DateTime version = DateTime.Now;
    b += version;

    // Write the selected tab index as an int
    b += selectedTabI;

    // Write the entries as bytes
    if (EntryFields != null)
    {
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        REntry o = fieldInfo.GetValue(this) as REntry;
        // Only entries whose attribute has Save set are written.
        if (o != null && o.att != null && o.att.Save)
          o.Save(fieldInfo, b);
      }
    }

    // Add null terminator to tell the reader, when reading, to stop looking for more entries.
    b += (String)null;
  }
  /// <summary>
  /// Saves only when a project is selected (or the package has no project), no support design search is running, and the tab's path
  /// name begins with "Pkg_".
  /// </summary>
  public virtual void Save()
  {
    // Don't save if not savable
    if (Pkg == null || (Pkg.tcp != null && !Pkg.tcp.ProjectSelected) || Pkg.isRunningSupportDesignSearch)
      return;
    if (!tabName.StartsWith("Pkg_"))
      return;

    // If entrylist, call parent save
    if (ParentEntryList != null)
    {
      if (ParentEntryList.parentTab != null)
        ParentEntryList.parentTab.Save();
    }
    else
    {
      if (RFile.ProjectName.IsEmpty())
        return;

      if (Pkg.UseLocalFiles)
      {
        RSaveStream RS = new RSaveStream(tabSettingsFilename);

        Save(RS);

        RS.Close();
        RS = null;
      }
      else if (Pkg.tcp != null && Pkg.tcp.login.Email.v.IsNotEmpty())
      {
        RSaveStream RS = new RSaveStream(tabSettingsFilename);

        Save(RS);

        RS.Close();
        RS = null;
      }
    }
  }

  /// <summary>
  /// Load
  /// Load the tab from an attachment to the database.
  /// </summary>
  /// <param name="b"></param>
  public virtual void Load(RLoadStream b)
  {
    // Done loading
    if (b.IsEof)
      return;

    // Get the date the entry was saved
    DateTime version = (DateTime)b;

    // If the current version date is greater than the saved file, skip.  See Save(..) above.
    int savedTabI = (int)b;
    if (version < DateTime.Now)
      selectedTabI = savedTabI;

    REntry entry;
    EREntryType previousEntryType;
    string s = (string)b;
    while (s.IsNotEmpty())
    {
      if (GetEntry(s, version, out entry, out previousEntryType))
        entry.Load(b, previousEntryType);

      // Read next entry label or null
      s = (string)b;
    }

    // Doing a selection changed so finish loading the children
    if (tabs.Count > 0 && selectedTabI >= 0 && selectedTabI < tabs.Count)
    {
      bool wasLoading = tabs[selectedTabI].isLoading;
      tabs[selectedTabI].isLoading = true;
      tabs[selectedTabI].SelectionChanged(true);
      tabs[selectedTabI].isLoading = wasLoading;
    }
  }
  public void CheckTcp()
  {
    RBase.Write((Pkg.Project.Settings.SettingsList.RowItem == null ? "ERROR**********************" : "OK") + ", tab = " + tabName);
  }
  /// <summary>
  /// Reads this tab's settings file. Sub-tabs are loaded as well only in the local-files case.
  /// </summary>
  public virtual void Load()
  {
    // Connection to server is not initialized.
    if (Pkg.tcp != null && !Pkg.tcp.ProjectSelected)
      return;

    isLoading = true;

    if (Pkg.UseLocalFiles)
    {
      if (RFile.Exists(tabSettingsFilename))
      {
        RLoadStream RL = new RLoadStream(tabSettingsFilename);

        Load(RL);

        RL.Close();
        RL = null;

        // Load the tabs and subtabs
        foreach (RTab tab in tabs)
          tab.Load();
      }
      isLoading = false;
    }
    else if (RPackage.isTcp && Pkg.tcp.IsValidKey && Pkg.tcp.ProjectCombo.v.IsNotEmpty())
    {
      if (RFile.Exists(tabSettingsFilename))
      {
        RLoadStream RL = new RLoadStream(tabSettingsFilename);

        Load(RL);

        RL.Close();
        RL = null;
      }
      isLoading = false;
    }
  }
  public virtual void DownloadFile_Callback(string filename, byte[] bytes)
  {
    RLoadStream RL = new RLoadStream(bytes);
    Load(RL);
    RL.Close();
    RL = null;
    isLoading = false;
    RBase.Write("DownloadFile_Callback, filename = " + filename);
  }
  #endregion

  #region Called Methods
  /// <summary>
  /// The save is requested before the entry's own ValueChanged runs.
  /// </summary>
  public virtual void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    if (save)
      Save();

    OnListChange();

    if(entry != null)
      entry.ValueChanged(prevVal, save);
  }
  /// <summary>
  /// A row item is selected when the tab owning its list is the selected child of that tab's
  /// parent. Any other tab is selected when every ancestor up to the root is selected at its index;
  /// the root always is.
  /// </summary>
  public virtual bool IsSelected()
  {
    if (ParentEntryList != null && ParentEntryList.parentTab != null && ParentEntryList.parentTab.parentTab != null)
      return ParentEntryList.parentTab.parentTab.IsSelected() && ParentEntryList.parentTab.tabIndex == ParentEntryList.parentTab.parentTab.selectedTabI;


    return parentTab == null ? true : parentTab.IsSelected() && tabIndex == parentTab.selectedTabI;
  }
  public bool IsNotSelected()
  {
    return !IsSelected();
  }
  public void Attach(int moduleIndex)
  {
    this.enabled = true;
    tabIndex = moduleIndex;
  }
  public virtual void UpdateGui()
  {
    if (IsSelected() && this.gameObject.IsActive())
    {
      if (Pkg.cameraWalker != null)
        Pkg.cameraWalker.enabled = false;
      if (Pkg.cameraRotator != null)
      {
        Pkg.cameraRotator.enabled = false;
        Pkg.cameraRotator.AllowFire = false;
      }
    }
    if (tabs != null)
    {
      for (int i = 0; i < tabs.Count; i++)
        tabs[i].UpdateGui();

      ActivateGameObjects();
    }
    if (EntryFields != null)
    {
      foreach (REntryList rEntryList in EntryFields.Where(a => a.FieldType == typeof(REntryList)).Select(a => a.GetValue(this) as REntryList))
      {
        if (rEntryList != null && rEntryList.Items != null)
          for(int i = 0; i < rEntryList.Items.Count; i++)
            rEntryList.Items[i].UpdateGui();
      }
    }
  }
  public virtual void SelectionChanged(bool selected)
  {
    // Don't call selection changed while initializing GUI or opening existing database
    if (InStartGui || Pkg == null || Pkg.InStartGui || Pkg.isLoading)
      return;

    // Check to see if previous entry has focus
    if (!selected && EntryFields != null)
    {
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        if (fieldInfo != null)
        {
          var unitEntry = fieldInfo.GetValue(this) as REntryUnitFormat;
          if (unitEntry != null)
          {
            if (unitEntry.entryTextChanged)
            {
              unitEntry.ChangeValue();
              unitEntry.vStr = unitEntry.GetVString();
              unitEntry.entryTextChanged = false;
              unitEntry.hasFocus = false;
            }
          }
        }
      }
    }

    if (tabs != null && !selected)
      for (int i = 0; i < tabs.Count; i++)
        tabs[i].SelectionChanged(selected);

    // Child class.  Save it if tab was changed.
    // Called from SelectionGrid in DrawGUI()
    if (tabs != null && tabs.Count == 0 && selected == true && !Pkg.InStartGui && !InStartGui && !Pkg.isLoading && !isLoading && !Pkg.InRedo && !Pkg.InUndo && parentTab != null && !parentTab.isLoading)
    {
      // Ignore if changed on undo or redo
      if (InUndo)
        InUndo = false;
      else if (InRedo)
        InRedo = false;
      else
        Save();
    }
  }
  #endregion

  #region What to show
  public virtual bool CanShow
  {
    get { return canShow; }
    set
    {
      // Showing or hiding a tab clears the parent's cached menu, so the buttons and column count
      // are rebuilt on the next draw.
      if (canShow != value)
      {
        canShow = value;
        if (ParentTab != null)
          ParentTab.ResetTabMenu();
      }
    }
  }
  #endregion

  #region Conversions
  public virtual void ConvertToUS()
  {
    // Only the root, which has no parent, switches the global unit system. Children and entries
    // then convert their own values.
    if (!IsParentTab)
      U.SetToUS();

    if (tabs != null)
      foreach (RTab tab in tabs)
        if (tab != null)
          tab.ConvertToUS();

    if (EntryFields != null)
      foreach (FieldInfo fieldInfo in EntryFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).ConvertToUS();

    if (MethodFields != null)
      foreach (FieldInfo fieldInfo in MethodFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).ConvertToUS();
  }
  public void MatchV()
  {
    if (!IsParentTab)
      U.SetToUS();

    if (tabs != null)
      foreach (RTab tab in tabs)
        if (tab != null)
          tab.MatchV();

    if (EntryFields != null)
      foreach (FieldInfo fieldInfo in EntryFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).MatchV();
  }
  public virtual void ConvertToSI()
  {
    if (!IsParentTab)
      U.SetToSI();

    if (tabs != null)
      foreach (RTab tab in tabs)
        if (tab != null)
          tab.ConvertToSI();

    if (EntryFields != null)
      foreach (FieldInfo fieldInfo in EntryFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).ConvertToSI();

    if (MethodFields != null)
      foreach (FieldInfo fieldInfo in MethodFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).ConvertToSI();
  }
  public virtual void SetToUS()
  {
    if (!IsParentTab)
      U.SetToUS();

    if (tabs != null)
      foreach (RTab tab in tabs)
        if (tab != null)
          tab.SetToUS();

    if (EntryFields != null)
      foreach (FieldInfo fieldInfo in EntryFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).SetToUS();

    if (MethodFields != null)
      foreach (FieldInfo fieldInfo in MethodFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).SetToUS();
  }
  public virtual void SetToSI()
  {
    if (!IsParentTab)
      U.SetToSI();

    if (tabs != null)
      foreach (RTab tab in tabs)
        if (tab != null)
          tab.SetToSI();

    if (EntryFields != null)
      foreach (FieldInfo fieldInfo in EntryFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).SetToSI();

    if (MethodFields != null)
      foreach (FieldInfo fieldInfo in MethodFields)
        if (fieldInfo != null)
          ((REntry)fieldInfo.GetValue(this)).SetToSI();
  }
  #endregion

  #region Square GameObject 
  /// <summary>
  /// GetSquareMesh
  /// Get a mesh with a square on the X / Z plane.
  /// </summary>
  /// <returns></returns>
  public Mesh GetSquareMesh()
  {
    Mesh mesh = new Mesh();

    mesh.vertices = new Vector3[4];
    mesh.uv = new Vector2[]
    {
      new Vector2(0.01f, 0.01f),
      new Vector2(0.01f, 1.0f),
      new Vector2(1.0f, 1.0f),
      new Vector2(1.0f, 0.01f)
    };
    mesh.triangles = new int[]
    {
      0, 1, 2,
      0, 2, 3
    };
    mesh.RecalculateBounds();

    return mesh;
  }
  public Mesh GetSquareMesh(float x, float y, float z, float w, float h)
  {
    Mesh mesh = new Mesh();

    // Set the anchor at the bottom, left, front corner
    mesh.vertices = new Vector3[]
    {
      new Vector3(x,     y,   z),      // left bottom
      new Vector3(x + w, y,   z),      // right bottom 
      new Vector3(x + w, y + h, z),      // right top
      new Vector3(x,     y + h, z)
    }; // left top
    mesh.uv = new Vector2[]
    {
      new Vector2(0.01f, 0.01f),  
      new Vector2(0.01f, 1.0f),
      new Vector2(1.0f, 1.0f),
      new Vector2(1.0f, 0.01f)
    };
    mesh.triangles = new int[]
    {
      0, 2, 1,
      0, 3, 2
    };
    mesh.RecalculateBounds();

    return mesh;
  }
  /// <summary>
  /// Builds a strip of sliceN quads: 2n + 2 vertices and 6n triangle indices. For n = 1, the
  /// vertices are 0..3 and the triangles are (0,1,2) and (2,1,3). Vertex positions are left at zero
  /// for the caller to fill.
  /// </summary>
  public GameObject CreateSliceMesh(ref Mesh mesh, Material material, string name, Transform parentTransform, int sliceN)
  {
    int n = sliceN;        // number of cut vertices when finished

    // Create the mesh
    mesh = new Mesh();
    mesh.vertices = new Vector3[n * 2 + 2];
    mesh.uv = new Vector2[n * 2 + 2];
    mesh.triangles = new int[n * 6];

    int[] triangles = mesh.triangles;
    for (int i = 0; i < triangles.Length / 6; i++)
    {
      int ti = i * 6;
      int j = i * 2;

      // Set the triangles
      triangles[ti] = j;
      triangles[ti + 1] = j + 1;
      triangles[ti + 2] = j + 2;
      triangles[ti + 3] = j + 2;
      triangles[ti + 4] = j + 1;
      triangles[ti + 5] = j + 3;
    }
    mesh.triangles = triangles;

    GameObject gameObj = CreateMeshObj(mesh, material, name, parentTransform);

    return gameObj;
  }
  public GameObject CreateMeshObj(Mesh mesh, Material material, string name, Transform parentTransform)
  {
    // Assigning uv and triangles back to themselves pushes the arrays into the mesh before the
    // normals and bounds are recalculated.
    mesh.uv = mesh.uv;
    mesh.triangles = mesh.triangles;
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();

    // Must call Mesh.Optimize() or you'll anger the DX11 device (DX11 SDK help states that on pg 461).
    // If you do not optimize the mesh (i.e. reorder its vertices to better match how the hardware works),
    // when the mesh is rendered with a compute shader views it first as a Raw Buffer and then creates a
    // Buffer Resource View and Unordered Access View.  Then DX11 flags your mesh as incompatible with
    // Vertex Buffers Views.  So when you call Graphics.DrawMeshNow or MeshRenderer, the DX11 device complains.
    // >>>  When you call Optimize it will call D3DXOptimizeVertices under the hood which optimizes your mesh
    // so that Compute Shaders think it is a Vertex Buffer.  <<<
    //http://forum.unity3d.com/threads/dynamic-mesh-with-compute-shader.124624/
    mesh.Optimize();

    GameObject gameObj = new GameObject(name);
    gameObj.transform.parent = parentTransform.transform;
    gameObj.transform.localScale = Vector3.one;
    gameObj.transform.localRotation = Quaternion.identity;
    gameObj.transform.localPosition = Vector3.zero;

    MeshFilter filter = (MeshFilter)gameObj.AddComponent(typeof(MeshFilter));
    filter.mesh = mesh;
    gameObj.AddComponent(typeof(MeshRenderer));
    gameObj.GetComponent<Renderer>().material = material;

    return gameObj;
  }
  #endregion

  public virtual void Calc()
  {
    
  }

  public void UploadScreenshot(string filename, int size = 2)
  {
    StartCoroutine(UploadScreenshot_Coroutine(filename, size));
  }
  protected virtual IEnumerator UploadScreenshot_Coroutine(string filename, int size)
  {
    // Unity allows the screen to be read with ReadPixels only once the frame has finished
    // rendering.
    yield return new WaitForEndOfFrame();

    // Create a texture the size of the screen, an RGB24 texture, without mip-maps
    var width = Screen.width;
    var height = Screen.height;
    var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

    // Read screen contents into the texture
    tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    tex.Apply();

    if (size > 1)
    {
      // Downsamples by an integer factor. For example, size 2 on a 1920x1080 screen gives a
      // 960x540 image.
      int w2 = width / size;
      int h2 = height / size;
      Color[] tex_colors = tex.GetPixels();
      Color[] tex2_colors = new Color[w2 * h2];

      tex.Resize(w2, h2);
      for (int j = 0, k = 0; j < h2; j++)
        for (int i = 0; i < w2; i++, k++)
          tex2_colors[k] =  tex_colors[(i + j * width) * size];
      tex.SetPixels(tex2_colors);
    }

    // Encode texture into PNG
    var bytes = tex.EncodeToPNG();
    Destroy(tex);

    RPackage.Upload(RFile.ProjectPath + filename, bytes);
  }
  public FieldInfo[] EntryFields { get; set; }
  public FieldInfo GetEntry_FieldInfo(string name)
  {
    return EntryFields.FirstOrDefault(f => f.Name == name);
  }
  public REntry GetEntry(string name)
  {
    FieldInfo field_info = GetEntry_FieldInfo(name);
    return field_info == null ? null : field_info.GetValue(this) as REntry;
  }
  public REntry GetEntryWithName(string name)
  {
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var entry = fieldInfo.GetValue(this) as REntry;

      if (entry != null && entry.Name == name)
        return entry;
    }
    return null;
  }

  // Used in PinBirds
  public virtual void LateUpdate() { }

  public bool RebuildGui { get; set; }
  public float GetLabelW()
  {
    try
    {
      return EntryFields.Select(f => f.GetValue(this) as REntry)
                        .Where(e => e != null).Select(e => e.GetLabelW()).Max();
    }
    catch (Exception x)
    {
      Debug.LogError("Entry " + this.name + " is null.  Check if Entry is declared public.\n Error = " + x);
      return 100.0f;
    }
  }
  public float GetEditW()
  {
    return EntryFields == null || EntryFields.Length == 0? 0 : EntryFields.Select(f => (f.GetValue(this) as REntry).GetEditW()).Max();
  }
  public float GetUnitW()
  {
    return EntryFields == null || EntryFields.Length == 0 ? 0 : EntryFields.Select(f => (f.GetValue(this) as REntry).GetUnitW()).Max();
  }
  public float GetMethodW()
  {
    return MethodFields == null || MethodFields.Length == 0 ? 0 : MethodFields.Select(f => (f.GetValue(this) as REntryMethod).GetMethodW()).Max();
  }
  public float GetEntryW()
  {
    return LabelW + EditW + UnitW + RPackage.ControlPadding * 8;
  }

  /// <summary>
  /// RowSelected
  /// True if the selected row is this tab.
  /// </summary>
  bool rowSelected;
  public bool RowSelected
  {
    get
    {
      return rowSelected;
    }
    set
    {
      if (rowSelected != value)
      {
        rowSelected = value;
        OnRowSelectionChange();
      }
    }
  }
  public virtual void OnRowSelectionChange()
  {
    OnListChange();
  }
  public virtual void OnListChange() { }
  public virtual byte[] Bytes
  {
    get
    {
      // Same layout as Save(RSaveStream) but without selectedTabI, and every non-null entry is
      // written whatever its Save attribute says. The setter reads back in this exact layout.
      RSaveStream RS = new RSaveStream();

      if (EntryFields == null)
        return RS.Bytes;

      // Add the version date.  Necessary for REntry.PreviousChanges (REntryPreviousChange), which records previous names of a variable.  Want to load
      // the previous changes only up to the time of the original save.
      DateTime version = DateTime.Now;
      RS += version;

      // Write the entries as bytes
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        REntry o = fieldInfo.GetValue(this) as REntry;
        if (o != null)
          o.Save(fieldInfo, RS);
      }

      // Add null terminator to tell the reader, when reading, to stop looking for more entries.
      RS += (String)null;

      byte[] bytes = RS.Bytes;
      RS.Close();
      RS = null;

      return bytes;
    }
    set
    {
      RLoadStream RL = new RLoadStream(value);
      if (RL.IsEof)
        return;

      // Get the date the entry was saved
      DateTime version = (DateTime)RL;

      REntry entry;
      EREntryType previousEntryType;
      string s = (string)RL;
      while (s.IsNotEmpty())
      {
        if (GetEntry(s, version, out entry, out previousEntryType))
          entry.Load(RL, previousEntryType);

        s = (string)RL;
      }

      RL.Close();
      RL = null;
    }
  }
  /// <summary>
  /// Finds the entry stored under name. If no field has that name now, it looks for an entry whose
  /// PreviousChanges record that old name with a change dated after the data was saved, so renamed
  /// fields still load. The type recorded for the change, if known, tells the reader how the old
  /// data was stored.
  /// </summary>
  public bool GetEntry(string name, DateTime version, out REntry entry, out EREntryType previousEntryType)
  {
    entry = null;
    previousEntryType = EREntryType.Unknown;

    // Find the previous name and previous type associated with the entry
    FieldInfo entry_field = EntryFields.FirstOrDefault(a => a.Name == name);
    if (entry_field != null)
    {
      entry = entry_field.GetValue(this) as REntry;
      try { previousEntryType = entry.GetEntryType(); }
      catch(Exception ex) {  Debug.LogError("Entry " + name + " is null.  Check if Entry is declared public.\n Error = " + ex); return false; }
      return true;
    }

    // No current entry with this name, find a previous change
    var found = EntryFields.Select(f => new { f, e = f.GetValue(this) as REntry })
                           .Where(a => a.e.PreviousChanges != null)
                           .Select(a => new { a, change = a.e.PreviousChanges.LastOrDefault(c => c.PreviousName == name && version < c.DateChanged.ParseDate(c.DateFormat, c.TimeFormat)) })
                           .Where(a => a.change != null)
                           .Select(a => new { a.a.e, a.change }).FirstOrDefault();

    // Found a previous change
    if (found != null)
    {
      entry = found.e;
      previousEntryType = found.change.PreviousType == EREntryType.Unknown ? entry.GetEntryType() : found.change.PreviousType;
      return true;
    }
    return false;
  }
  public virtual void DeleteItem(REntryList list) { OnListChange(); if (ParentEntryList != null) ParentTab.Save(); }
  public virtual void PasteItemBefore(REntryList list, int index) { OnListChange(); }
  public virtual void PasteItemAfter(REntryList list, int index) { }
  public virtual void NewItem(REntryList list) { OnListChange(); }
  /// <summary>
  /// Saves the owning tab only for a selected row item outside start-up and loading, and only when
  /// save is requested.
  /// </summary>
  public virtual void AddedNewItem(REntryList list, bool save = true) { if (ParentEntryList != null && IsSelected() && !Pkg.InStartGui && !InStartGui && !Pkg.isLoading && !isLoading && parentTab != null && !parentTab.isLoading && save) parentTab.Save(); }
  public virtual void CutItem(REntryList rEntryList) { OnListChange(); }
  public REntryList ParentEntryList { get; set; }
  public virtual string ReportText()
  {
    StringBuilder s = new StringBuilder();

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow())
      {
        string t = e.ReportText();
        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\r\n");
        }
      }
    }

    return s.ToString();
  }
  public virtual string ReportTableHeader(bool bothUnits)
  {
    StringBuilder s = new StringBuilder();

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow())
      {
        string t = e.ReportTableHeader(bothUnits);
        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\t");
        }
      }
    }

    return s.ToString().BeforeLast("\t");
  }
  public virtual string ReportTable(bool bothUnits)
  {
    StringBuilder s = new StringBuilder();

    // Skip entry lists
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow() && !(e is REntryList))
      {
        string t = e.ReportTable(bothUnits);

        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\t");
        }
      }
    }

    return s.ToString().BeforeLast("\t");
  }
  public virtual string ReportHtmlTable(bool bothUnits, string color)
  {
    StringBuilder s = new StringBuilder();

    // Skip entry lists
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow() && !(e is REntryList))
      {
        string t = e.ReportHtmlTable(bothUnits, color);

        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\t");
        }
      }
    }

    return s.ToString().BeforeLast("\t");
  }
  public virtual string ReportTableLine(bool bothUnits)
  {
    StringBuilder s = new StringBuilder();

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow())
      {
        s.Append(e is REntryList ? e.ReportTable(bothUnits) + "<BR>" : "<BR>" + e.ReportLine());
      }
    }
    return s.ToString();
  }
  public virtual string ReportTableFooter(bool bothUnits)
  {
    StringBuilder s = new StringBuilder();

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow() && !(e is REntryList))
      {
        string t = e.ReportTableFooter(bothUnits);
        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\r\n");
        }
      }
    }

    return s.ToString();
  }
  public virtual string ReportEntryTable(bool bothUnits)
  {
    string title = Name + " (" + Description + ")" + "\r\n";
    string header = ReportTableHeader(bothUnits) + "\r\n" + ReportTable(bothUnits);
    string footer = ReportTableFooter(bothUnits);
    return title.GetHtml() + header.GetHtmlTable() + footer.GetHtml();
  }

  /// <summary>
  /// ReportHtmlTable_EntryString
  /// Build an html table of the string entries and append it to the page.
  /// </summary>
  /// <returns></returns>
  public void ReportHtmlTable_EntryString(string[] ss)
  {
    string tab = "<TABLE border=\"1\" cellpadding=\"3\" cellspacing=\"0\"><tr>";

    // Show string names
    int cnt = 0;
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntryString;

      if (e != null && e.CanShow() && e.vStr.IsNotEmpty())
      {
        tab += "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + e.Name.GetHtml() + "</font></th>";
        ++cnt;
      }
    }

    // If none are shown, skip table
    if (cnt == 0)
      return;

    // Show the row data
    tab += "</tr><tr>";
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntryString;

      // Don't show if either not shown or has an empty string
      if (e != null && e.CanShow() && e.vStr.IsNotEmpty())
      {
        tab += "<td align=\"center\" bgcolor=\"white\"><font size = \"2\">" + e.vStr + "</font></td>";
      }
    }

    // Finish the table
    tab += "</tr></table>";

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntryString;

      if (e != null && e.CanShow() && e.vStr.IsNotEmpty())
      {
        // Create header
        tab += "<font size = \"1\">" + e.Name.GetHtml() + ": " + e.Description.GetHtml() + "</font><BR>";
      }
    }

    tab += "\r\n      <P>\r\n      ";

    // Add the html for the table to the page.
    ss[0] += tab;
  }
  public void ReportHtmlTable_Entry(string[] ss, bool bothUnits)
  {
    string tab = "<TABLE border=\"1\" cellpadding=\"3\" cellspacing=\"0\"><tr>";

    // Show the header for the table
    int cnt = 0;
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;

      if (e != null && e.CanShow())
      {
        tab += e.ReportHtmlTableHeader(bothUnits);

        ++cnt;
      }
    }

    // If no columns, skip the table
    if (cnt == 0)
      return;

    // Show the row data
    tab += "</tr><tr>";
    cnt = 0;
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;

      if (e != null && e.CanShow())
      {
        tab += e.ReportHtmlTable(bothUnits, "white");

        ++cnt;
      }
    }

    // Finish the table
    tab += "</tr></table>";

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;

      if (e != null && e.CanShow() && e.ReportHtmlTableHeader(bothUnits).IsNotEmpty())
      {
        // Create header
        tab += "<font size = \"1\">" + e.Name.GetHtml() + ": " + e.Description.GetHtml() + "</font><BR>";
      }
    }

    tab += "\r\n      <P>\r\n      ";

    // Add the html for the table to the page.
    ss[0] += tab;

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var etab = fieldInfo.GetValue(this) as REntryList;

      if (etab != null && etab.CanShow())
      {
        etab.ReportHtmlTable(ss, etab.Name + ": " + etab.Description, bothUnits);
      }
    }
  }
  public string ReportHtmlTableHeader(bool bothUnits)
  {
    string s = string.Empty;

    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow())
        s += e.ReportHtmlTableHeader(bothUnits);
    }
    return s;
  }

  /// <summary>
  /// ReportHeader - Simple header for report
  /// </summary>
  protected void ReportHeaderText(string[] s, string t)
  {
    s[0] += "<BR><BR><b><u>" + t + "</u></b>";
  }
  /// <summary>
  /// Every two leading spaces add one nesting level. For example, "    x" has 4 spaces, which gives
  /// level 2, so two extra &lt;ul&gt; are opened before its &lt;li&gt;. The last loop closes those
  /// levels plus the outer list.
  /// </summary>
  public void ReportBulletText(string[] s, params string[] ts)
  {
    s[0] += "<font size = \"2\"><ul>";
    int i = 0, off;
    foreach (string t in ts)
    {
      for (off = 0; off < t.Length && t[off] == ' '; off++)
      { }
      off /= 2;
      while (off > i)
      {
        s[0] += "<ul>";
        i++;
      }
      while (off < i)
      {
        s[0] += "</ul>";
        i--;
      }
      s[0] += "<li>" + t.GetHtml() + "</li>";
    }
    for (int j = 0; j < i + 1; j++)
      s[0] += "</ul>";
    s[0] += "</font>";
  }
  protected string[] ReportTitle(string title)
  {
    string[] s = { string.Empty };
    s[0] = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2//EN\">\r\n" +
          "<HTML>\r\n" +
          "<TITLE> " + title + " </TITLE>\r\n" +
          "<META HTTP-EQUIV=\"PRAGMA\" CONTENT=\"NO-CACHE\"> \r\n" +
          "<BODY>\r\n" +
          "<H1><font size = \"4\">" + title + "</font></H1>\r\n";
    return s;
  }
  public virtual string ReportLine()
  {
    StringBuilder s = new StringBuilder();
    foreach (FieldInfo fieldInfo in EntryFields)
    {
      var e = fieldInfo.GetValue(this) as REntry;
      if (e.CanShow())
      {
        string t = e.ReportLine();
        if (t.IsNotEmpty())
        {
          s.Append(t);
          s.Append("\r\n");
        }
      }
    }
    return s.ToString();
  }
  /// <summary>
  /// Scans lines from i, and a line whose first tab-separated field matches an entry's Name is
  /// handed to that entry. The entry may advance i past the lines it consumes.
  /// </summary>
  public void LoadFromReport(string[] lines, ref int i)
  {
    while (i < lines.Length)
    {
      var fields = lines[i].Split('\t');
      if (fields.Length > 0 && fields[0].IsNotEmpty())
      {
        // Search for the corresponding REntry based on the first field (Name)
        foreach (FieldInfo fieldInfo in EntryFields)
        {
          var e = fieldInfo.GetValue(this) as REntry;
          if (e.Name == fields[0])
          {
            e.LoadFromReport(lines, ref i);
            break;
          }
        }
      }
      ++i;
    }
  }

  // Virtual - MyTab will override these functions
  public virtual bool ComboRemoveItem(REntryComboString combo, int atIndex) { return true; }
  public virtual void ComboTextChanged(REntryComboString combo, string oldV, string newV) { }
  public virtual void ComboItemSelected(REntryComboString combo, int atIndex) { }
  public virtual void ShowListChanged(REntryList rEntryList) { }

  /// <summary>
  /// Selects each ancestor in turn, from this tab up, and prefixes each tab's name to the file
  /// name. The picture is named after its tab path, with spaces turned into "_" and parentheses
  /// removed.
  /// </summary>
  public IEnumerator SaveScreenshot_Coroutine(string[] s, string path, string filename, bool expand)
  {
    Pkg.Expanded = true;

    // Select each tab up the breadcrumbs and formulate the filename from the tab names
    if (expand)
    {
      for (RTab tab = this; tab.parentTab != null; tab = tab.parentTab)
      {
        if (tab.parentTab != Pkg)
          yield return StartCoroutine(tab.parentTab.SelectTab_Coroutine(tab));
        else
        {
          for (int i = 0; i < tab.parentTab.tabs.Count; i++)
            if (tab.parentTab.tabs[i] == tab)
            {
              tab.parentTab.selectedTabI = i;
              break;
            }
          yield return new WaitForEndOfFrame();
        }
        filename = tab.Name + "_" + filename;
      }
    }
    else
    {
      for (RTab tab = this; tab.parentTab != null; tab = tab.parentTab)
      {
        yield return StartCoroutine(tab.parentTab.SelectTab_Coroutine(tab));
        tab.Expanded = false;
        filename = tab.Name + "_" + filename;
      }
    }
    filename = filename.ReplaceAll(" ", "_", "(", string.Empty, ")", string.Empty);

    // Give the GUI a few frames to update
    if (expand)
      for (int i = 0; i < 10; i++)
        yield return new WaitForEndOfFrame();

    // Create a screenshot of the current tab
    yield return StartCoroutine(SaveScreenshot_Coroutine(path + filename + ".png", expand, 1f));

    // Expand the tabs again
    if (!expand)
    {
      for (RTab tab = this; tab.parentTab != null; tab = tab.parentTab)
        tab.Expanded = true;
    }

    // Create html for indent and display of the image just taken.
    string a = " width=\"" + Screen.width / 3 + "\" height=\"" + Screen.height / 3 + "\" ";
    s[0] += "\r\n          <P align=\"center\" >\r\n          <img src=\"" + filename + ".png\"" + a + "alt=\"" + filename + "\" />\r\n          <P align=\"left\" >\r\n          ";
  }
  /// <summary>
  /// size scales the picture. For example, 0.5 on 1920x1080 gives floor values 960x540. Collapsing
  /// Pkg.Expanded for one frame before capture and restoring it after is why the extra frame waits
  /// are there.
  /// </summary>
  public IEnumerator SaveScreenshot_Coroutine(string filename, bool expand = false, float size = 1)
  {
    yield return new WaitForEndOfFrame();

    if (!expand)
      Pkg.Expanded = false;

    // Necessary to update GUI this frame
    yield return new WaitForEndOfFrame();

    // Create a texture the size of the screen, an RGB24 texture, without mip-maps
    var width = Screen.width;
    var height = Screen.height;
    var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

    // Read screen contents into the texture
    tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    tex.Apply();

    if (size != 1)
    {
      int w2 = (width * size).Floor();
      int h2 = (height * size).Floor();

      Color[] tex_colors = tex.GetPixels();
      Color[] tex_colors_reduced = new Color[w2 * h2];

      tex.Resize(w2, h2);
      for (int j = 0, k = 0; j < h2; j++)
        for (int i = 0; i < w2; i++, k++)
          tex_colors_reduced[k] = tex_colors[((i + j * width) / size).Floor()];

      tex.SetPixels(tex_colors_reduced);
    }

    // Encode texture into PNG

    var bytes = tex.EncodeToPNG();
    UnityEngine.Object.Destroy(tex);
    // Write the screenshot to the file
    RSaveStream RS = new RSaveStream(filename);
    RS.WriteBytes(bytes);
    RS.Close();

    yield return new WaitForEndOfFrame();

    if (!expand)
      Pkg.Expanded = true;

    // Necessary to update GUI next frame
    yield return new WaitForEndOfFrame();
  }
  public IEnumerator SelectTab_Coroutine(RTab tab)
  {
    for (int i = 0; i < tabs.Count; i++)
      if (tabs[i] == tab)
      {
        selectedTabI = i;
        break;
      }
    yield return new WaitForEndOfFrame();
  }
  public IEnumerator SelectTab_Coroutine(string name)
  {
    for (int i = 0; i < tabs.Count; i++)
      if (tabs[i].Name == name)
      {
        selectedTabI = i;
        break;
      }
    yield return new WaitForEndOfFrame();
  }
  public IEnumerator SelectTab_Coroutine(int tabI)
  {
    selectedTabI = tabI;
    yield return new WaitForEndOfFrame();
  }
  public int GetTabI(string name)
  {
    // Returns 0 when no sibling has that name, which is the same as the first tab.
    for (int i = 0; i < parentTab.tabs.Count; i++)
      if (parentTab.tabs[i].Name == name)
        return i;
    return 0;
  }

  // ---------- visited flagging --------------

  public static int visited_ID = 0;
  [HideInInspector]
  public int visited = 0;
  bool hasFocus;
  public bool wasVisited { get { return visited == visited_ID; } }
  public bool notVisited { get { return visited != visited_ID; } }
  public RTab FindLinkTab(Type linkTabType, string str)
  {
    // A fresh visit ID marks tabs already searched. The search walks both down to children and up
    // to parents, so without the marks it would loop. The modulo keeps the counter from
    // overflowing.
    visited_ID = (visited_ID + 1) % int.MaxValue;
    return FindLinkTab2(linkTabType, str);
  }
  public RTab FindLinkTab2(Type linkTabType, string str)
  {
    visited = visited_ID;

    // Search in Entries
    if (EntryFields != null)
    {
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        var et = fieldInfo.GetValue(this) as REntryList;
        if (et != null && et.RowItem != null && et.RowItem.GetType() == linkTabType)
        {
          foreach (RTab tab in et.Items)
          {
            // A linked row is matched by the string value of its first entry field.
            var e = tab.EntryFields[0].GetValue(tab) as REntryString;
            if ((string)e == str)
              return tab;
          }
        }
      }
    }
    // Search in sub tabs
    foreach (RTab tab in tabs)
      if (tab != null && tab.notVisited)
      {
        RTab ltab = tab.FindLinkTab2(linkTabType, str);
        if (ltab != null) return ltab;
      }
    // Search parent tab - if root, return null
    if (parentTab != null)
      return parentTab.FindLinkTab2(linkTabType, str);
    else
      return null;
  }

  public REntryList FindLinkEntryList(Type linkTabType)
  {
    visited_ID = (visited_ID + 1) % int.MaxValue;
    return FindLinkEntryList2(linkTabType);
  }
  public REntryList FindLinkEntryList2(Type linkTabType)
  {
    visited = visited_ID;

    // Search in Entries
    if (EntryFields != null)
    {
      foreach (FieldInfo fieldInfo in EntryFields)
      {
        var et = fieldInfo.GetValue(this) as REntryList;
        if (et != null && et.RowItem != null && et.RowItem.GetType() == linkTabType)
          return et;
      }
    }
    // Search in sub tabs
    foreach (RTab tab in tabs)
      if (tab != null && tab.notVisited)
      {
        REntryList lentry = tab.FindLinkEntryList2(linkTabType);
        if (lentry != null) return lentry;
      }
    // Search parent tab - if root, return null
    if (parentTab != null)
      return parentTab.FindLinkEntryList2(linkTabType);
    else
      return null;
  }

  public void SelectTabInParent()
  {
    // Requests, at every level up to the root, the index of the tab on the path, so this tab
    // becomes visible at the next DrawGui.
    for (RTab tab = this; tab.ParentTab != null; tab = tab.ParentTab)
      for (int i = 0; i < tab.ParentTab.tabs.Count; i++)
        if (tab.ParentTab.tabs[i] == tab)
        {
          tab.ParentTab.newSelectedTabI = i;
          break;
        }
  }
}
