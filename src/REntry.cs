/*
 * Base class for one editable setting bound by reflection to a tab's field or method, supplying
 * the shared label, visibility, read-only and report behaviour that typed entries override.
 * StartGui reads the member's RAtt, and SetNameDescription turns it into the displayed Name and
 * Description in the active language. CanShow and IsReadOnly evaluate condition lists against
 * sibling fields or properties of parentTab, copying the conditions from the attribute on first
 * use. DrawLabel and DrawGridHeader render the text plus a status icon chosen by markers that
 * Warning writes into Description. REntryCondition holds one such condition, and
 * REntryPreviousChange records an earlier name and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using LorriMex;

[Serializable]
public class REntry {
	[HideInInspector]
	public string Name;
	[HideInInspector]
	public string Description;
	[HideInInspector]
	public string OriginalDescription;
	[HideInInspector]
	public RSymbolText LabelText;
	/// <summary>
	/// Tab whose fields and properties CanShow and IsReadOnly look up by condition name; it must be
	/// set whenever a field-based condition exists, and those checks set its RebuildGui flag.
	/// </summary>
	[HideInInspector]
	public RTab parentTab;
	[HideInInspector]
	public bool Visible;
	[HideInInspector]
	public List<REntryPreviousChange> PreviousChanges;
	[HideInInspector]
	public List<REntryCondition> ShowIf;
	[HideInInspector]
	public List<REntryCondition> HideIf;
	[HideInInspector]
	public List<REntryCondition> ReadOnlyIf;
	[HideInInspector]
	public RAtt att;
	/// <summary>
	/// Set by the StartGui overload for fields; the method overload sets methodInfo instead.
	/// </summary>
	protected FieldInfo field;
	protected MethodInfo methodInfo;
	[HideInInspector]
	public bool Hide;
	/// <summary>
	/// Cached column header text written by GetColName and cleared by RebuildGui.
	/// </summary>
	string colName;
	
	public virtual void Save(FieldInfo f, RSaveStream b) {

	}
	
	public virtual void Load(RLoadStream b, EREntryType prevType) {

	}
	
	public virtual EREntryType GetEntryType() { return EREntryType.Unknown; }
	
	
	/// <summary>
	/// Returns true when the attribute is flagged read-only or when any ReadOnlyIf condition holds;
	/// conditions combine with OR and the first that holds ends the search, so an entry with no
	/// conditions stays editable.
	/// </summary>
	public bool IsReadOnly() {
		if(att != null && att.ReadOnly) 
			return true;
		
		// Conditions are copied from the attribute only while the list is null or empty, so after
		// the first copy later attribute conditions are not merged in.
		if(ReadOnlyIf == null || ReadOnlyIf.Count == 0) {
			if(att != null && att.ReadOnlyIfs != null) {
				foreach(REntryCondition condition in att.ReadOnlyIfs) {
					if(ReadOnlyIf == null)
						ReadOnlyIf = new List<REntryCondition>();
					
					ReadOnlyIf.Add(condition);
				}
			}
		}
		
		if(ReadOnlyIf != null && ReadOnlyIf.Count > 0) {
			bool matches = false;
			foreach(REntryCondition condition in ReadOnlyIf) {
				if(condition.FieldName.IsNotEmpty()) {
					// The name resolves to a field first and to a property only if no field has
					// it; the expected value is converted to the member's type before comparing.
					FieldInfo f = parentTab.GetType().GetField(condition.FieldName, RTab.GetBindingFlags);
					if(f != null) {
						object val = f.GetValue(parentTab);
						object condVal = condition.FieldVal.ToType(f.FieldType);
					
						// Supported member types are bool, REntryBool and REntryEnum, which are
						// compared through v, and plain enums, which are compared as ints; any
						// other type leaves matches unchanged.
						if(f.FieldType == typeof(bool)) {
							parentTab.RebuildGui = true;
							matches |= ((bool)val) == ((bool)condVal);
						}
						else if(f.FieldType == typeof(REntryBool)) {
							parentTab.RebuildGui = true;
							matches |= ((REntryBool)val).v == ((bool)condVal);
						}
						else if(f.FieldType == typeof(REntryEnum)) {
							parentTab.RebuildGui = true;
							matches |= val != null && condVal != null && ((REntryEnum)val).v == ((int)condVal);
						}
						else if(f.FieldType.IsEnum) {
							parentTab.RebuildGui = true;
							matches |= val != null && condVal != null && ((int)val) == ((int)condVal);
						}
					}
					else {
						PropertyInfo p = parentTab.GetType().GetProperty(condition.FieldName, RTab.GetBindingFlags);
						if(p != null) {
							object val = p.GetValue(parentTab, null);
							object condVal = condition.FieldVal.ToType(p.PropertyType);
					
							if(p.PropertyType == typeof(bool)) {
								parentTab.RebuildGui = true;
								if(val != null && condVal != null) {
									matches |= ((bool)val) == ((bool)condVal);
								}
							}
							else if(p.PropertyType == typeof(REntryBool)) {
								parentTab.RebuildGui = true;
								matches |= ((REntryBool)val).v == ((bool)condVal);
							}
							else if(p.PropertyType == typeof(REntryEnum)) {
								parentTab.RebuildGui = true;
								matches |= val != null && condVal != null && ((REntryEnum)val).v == ((int)condVal);
							}
							else if(p.PropertyType.IsEnum) {
								parentTab.RebuildGui = true;
								matches |= val != null && condVal != null && ((int)val) == ((int)condVal);
							}
						}
					}
				}
				
				// A module condition makes the entry read-only when any tab of that module type
				// exists and the package upgrade level is in the condition's list, even if no
				// field comparison matched.
				if(condition.Module != ERModule.Null) {
					// legacy method - check module level
					if(RPackage.This.tabs != null) {
						foreach(RTab tab in RPackage.This.tabs) {
							if(tab != null) {
								if(tab.ModuleType == condition.Module) {
									// The level list is parsed once and cached on the condition;
									// an empty UpgradeLevels string means levels 0 through 4.
									if(condition.UpgradeInts == null) {
										if(condition.UpgradeLevels.IsNotEmpty()) {
											condition.UpgradeInts = condition.UpgradeLevels.ToInts();
										}
										else {
											condition.UpgradeInts = new int[] { 0, 1, 2, 3, 4 };
										}
									}
									
									if(condition.UpgradeInts.Contains((int)RPackage.This.Upgrade))
										return true;
								}
							}
						}
					}
				}
				
				if(matches)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns false when Hide is set and true when there are no ShowIf conditions; otherwise it
	/// returns true as soon as one condition holds, and false if none does.
	/// </summary>
	public bool CanShow() {
		if(Hide)
			return false;
		
		if(ShowIf == null || ShowIf.Count == 0) {
			if(att != null && att.ShowIfs != null) {
				foreach(REntryCondition condition in att.ShowIfs) {
					if(ShowIf == null)
						ShowIf = new List<REntryCondition>();
					
					ShowIf.Add(condition);
				}
			}
		}
		
		if(ShowIf != null && ShowIf.Count > 0) {
			bool showIf = false;
			foreach(REntryCondition condition in ShowIf) {
				// Any Condition other than -1 is a constant for which only 1 shows; its result
				// replaces the accumulated value instead of OR-ing into it, and the field lookup
				// is skipped.
				if(condition.Condition != -1) {
					// constant
					parentTab.RebuildGui = true;
					showIf = condition.Condition == 1;
				}
				else if(condition.FieldName.IsNotEmpty()) {
					// Uses the same field-then-property lookup and type comparisons as IsReadOnly;
					// for example, a condition naming an REntryEnum field with value Material
					// shows the entry only while that field's v equals Material's int value.
					FieldInfo f = parentTab.GetType().GetField(condition.FieldName, RTab.GetBindingFlags);
					if(f != null) {
						object val = f.GetValue(parentTab);
						object condVal = condition.FieldVal.ToType(f.FieldType);
					
						if(f.FieldType == typeof(bool)) {
							parentTab.RebuildGui = true;
							showIf |= ((bool)val) == ((bool)condVal);
						}
						else if(f.FieldType == typeof(REntryBool)) {
							parentTab.RebuildGui = true;
							showIf |= ((REntryBool)val).v == ((bool)condVal);
						}
						else if(f.FieldType == typeof(REntryEnum)) {
							parentTab.RebuildGui = true;
							showIf |= val != null && condVal != null && ((REntryEnum)val).v == ((int)condVal);
						}
						else if(f.FieldType.IsEnum) {
							parentTab.RebuildGui = true;
							showIf |= val != null && condVal != null && ((int)val) == ((int)condVal);
						}
					}
					else {
						PropertyInfo p = parentTab.GetType().GetProperty(condition.FieldName, RTab.GetBindingFlags);
						if(p != null) {
							object val = p.GetValue(parentTab, null);
							object condVal = condition.FieldVal.ToType(p.PropertyType);
					
							if(p.PropertyType == typeof(bool)) {
								parentTab.RebuildGui = true;
								if(val != null && condVal != null) {
									showIf |= ((bool)val) == ((bool)condVal);
								}
							}
							else if(p.PropertyType == typeof(REntryBool)) {
								parentTab.RebuildGui = true;
								showIf |= ((REntryBool)val).v == ((bool)condVal);
							}
							else if(p.PropertyType == typeof(REntryEnum)) {
								parentTab.RebuildGui = true;
								showIf |= val != null && condVal != null && ((REntryEnum)val).v == ((int)condVal);
							}
							else if(p.PropertyType.IsEnum) {
								parentTab.RebuildGui = true;
								showIf |= val != null && condVal != null && ((int)val) == ((int)condVal);
							}
						}
					}
				}
				
				// Here a module condition can show the entry even when the field comparisons
				// failed.
				if(condition.Module != ERModule.Null) {
					// legacy method - check module level
					if(RPackage.This.tabs != null) {
						foreach(RTab tab in RPackage.This.tabs) {
							if(tab != null) {
								if(tab.ModuleType == condition.Module) {
									if(condition.UpgradeInts == null) {
										if(condition.UpgradeLevels.IsNotEmpty()) {
											condition.UpgradeInts = condition.UpgradeLevels.ToInts();
										}
										else {
											condition.UpgradeInts = new int[] { 0, 1, 2, 3, 4 };
										}
									}
									
									if(condition.UpgradeInts.Contains((int)RPackage.This.Upgrade))
										return true;
								}
							}
						}
					}
				}
				
				if(showIf)
					return true;
			}
		}
		else
			return true;
		
		return false;
	}
	
	public virtual void DrawGui(float labelW, float editW, float unitW) {
		
	}
	
	/// <summary>
	/// Drops the cached label and column text so both are rebuilt on the next draw.
	/// </summary>
	public virtual void RebuildGui() {
		LabelText = null;
		colName = null;
	}
	
	/// <summary>
	/// The empty label reserves labelW and carries Description as its tooltip; its rect is then
	/// reused to overlay the status icon and the symbol text.
	/// </summary>
	public virtual void DrawLabel(float labelW, TextAnchor alignment) {
		GUILayout.Label(new GUIContent(string.Empty, Description), GUILayout.Width(labelW));
		Rect r = GUILayoutUtility.GetLastRect();
		
		// Only one icon is drawn, with markers checked in the order Check, Warning, Error;
		// Warning() writes the first two.
		if(Description.IsNotEmpty() && Description.Contains("[Check]")) {
			GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Info);
		}
		else if(Description.IsNotEmpty() && Description.Contains("[Warning]")) {
			GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Warning);
		}
		else if(Description.IsNotEmpty() && Description.Contains("[Error]")) {
			GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Error);
		}
		
		LabelText = new RSymbolText(r, Name, alignment);
		
		if(LabelText != null)
			LabelText.DrawGui(Description);
	}
	
	public virtual void Loaded() {
		
	}
	
	/// <summary>
	/// Must run before the entry is drawn so that att, Name and Description are set;
	/// StartGui(MethodInfo) does the same for a method-backed entry.
	/// </summary>
	public virtual void StartGui(FieldInfo f) {
		Visible = true;
		field = f;
		att = f.Att();
		SetNameDescription(f.Name);
	}
	
	/// <summary>
	/// Does nothing when the member has no attribute, leaving Name and Description as they were.
	/// </summary>
	public virtual void SetNameDescription(string name) {
		if(att != null) {
			RPackage p = RPackage.This;
			
			// With both languages, the English name (or the member name if there is none) is
			// followed by the Chinese name. With Chinese alone, the Chinese name is used only when
			// one exists. For example, an empty att.Name on member WaterDepth gives WaterDepth.
			if(p != null && p.English && p.Chinese) {
				Name = (att.Name.IsEmpty() ? name : att.Name) + (att.NameChinese.IsEmpty() ? string.Empty : " " + att.NameChinese);
			}
			else if(p != null && p.Chinese && att.NameChinese.IsNotEmpty()) {
				Name = att.NameChinese;
			}
			else {
				Name = att.Name.IsEmpty() ? name : att.Name;
			}
			
			if(p != null && p.English && p.Chinese) {
				Description = att.Description + " " + att.DescriptionChinese;
			}
			else if(p != null && p.Chinese && att.DescriptionChinese.IsNotEmpty()) {
				Description = att.DescriptionChinese;
			}
			else {
				Description = att.Description;
			}
			
			if(Name.IsEmpty()) {
				Name = att.Name.IsEmpty() ? name : att.Name;
			}
			if(Description.IsEmpty()) {
				Description = att.Description;
			}
			
			// OriginalDescription keeps the plain text so Warning can rebuild Description with a
			// fresh status each time.
			OriginalDescription = Description;
		}
	}
	
	public virtual void StartGui(MethodInfo m) {
		Visible = true;
		methodInfo = m;
		att = m.Att();
		SetNameDescription(m.Name);
	}
	
	public virtual void SetToDefaultValue() {
		
	}
	
	/// <summary>
	/// Default widths: the label and method columns fit the Name text, and entries without an
	/// editor or unit take no width.
	/// </summary>
	public virtual float GetLabelW() {
		return LorriMexExtensions.TextWidth(Name);
	}
	
	public virtual float GetEditW() {
		return 0;
	}
	
	public virtual float GetUnitW() {
		return 0;
	}
	
	public virtual float GetMethodW() {
		return LorriMexExtensions.TextWidth(Name);
	}
	
	/// <summary>
	/// Builds the grid header as Name plus the unit in the active unit system; a US unit in SI
	/// mode, or an SI unit in US mode, is swapped first.
	/// </summary>
	public string GetColName() {
		string unit = (this is REntryUnitFormat) ? ((REntryUnitFormat)this).unit : string.Empty;
		
		if(U.IsUSUnit(unit) && U.IsSI || U.IsSIUnit(unit) && U.IsUS) {
			unit = U.SwapUnits(unit);
		}
		
		if(unit.IsEmpty()) {
			colName = Name;
		}
		else {
			// When the name has unequal counts of '^' and '_', the smaller count is padded at the
			// end, so V^2 with unit ft becomes V^2_, ft.
			string name = Name;
			
			// offset superscript
			int downOffset = name.Count(f => f == '^');
			int upOffset = name.Count(f => f == '_');
			
			// offset subscript
			for(int i=0; i<downOffset - upOffset; i++) {
				name += "_";
			}
			
			for(int i=0; i<upOffset - downOffset; i++) {
				name += "^";
			}
			
			if(unit.IsNotEmpty()) {
				colName = name + ", " + unit;
			}
			else {
				colName = name;
			}
		}
		
		return colName;
	}
	
	public float ColW { get; set; }
	
	/// <summary>
	/// Draws the header as a tooltip button sized ColW by buttonHeight and returns whether it was
	/// clicked; a click also clears the package's focused entry.
	/// </summary>
	public virtual bool DrawGridHeader() {
		bool clickedOn = false;
		string buttonText = GetColName();
		
		if (GUILayout.Button(new GUIContent(string.Empty, Description) ,GUILayout.Width(ColW), GUILayout.Height(buttonHeight))) {
			clickedOn = true;
			RPackage.focusedEntry = null;
		}
		
		MouseOverControl();
		
		Rect r = GUILayoutUtility.GetLastRect();
		
		// During IMGUI's layout pass, GetLastRect returns a 1 by 1 placeholder rect, so drawing
		// waits for the pass where the real rect is known.
		if(r.width > 1) {
			if(Description.IsNotEmpty() && Description.Contains("[Check]")) {
				GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Info);
			}
			else if(Description.IsNotEmpty() && Description.Contains("[Warning]")) {
				GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Warning);
			}
			else if(Description.IsNotEmpty() && Description.Contains("[Error]")) {
				GUI.Label(new Rect(r.xMin, r.yMin, 24, 24), RPackage.This.Error);
			}

			LabelText = new RSymbolText(r, buttonText, TextAnchor.MiddleCenter);
			
			if(LabelText != null)
				LabelText.DrawGui(r, Description);
		}
		
		return clickedOn;
	}
	
	/// <summary>
	/// Header button height in pixels, used by DrawGridHeader.
	/// </summary>
	protected int buttonHeight = 26;
	
	public virtual void DrawGridItem() {
		
	}
	
	/// <summary>
	/// Fields are paired by position, not by name, so oldEntry's type must list at least as many
	/// fields in the same order with assignable types; otherwise an index or argument exception is
	/// thrown.
	/// </summary>
	public virtual void CopyFrom(REntry oldEntry) {
		FieldInfo[] f1s = GetType().GetFields(RTab.GetBindingFlags);
		FieldInfo[] f2s = oldEntry.GetType().GetFields(RTab.GetBindingFlags);
		
		for(int i=0; i<f1s.Length; i++) {
			FieldInfo f1 = f1s[i];
			FieldInfo f2 = f2s[i];
			object o = f2.GetValue(oldEntry);
			f1.SetValue(this, o);
		}
	}
	
	public virtual void ValueChanged(object prevVal = null, bool save = false) {
		
	}
	
	/// <summary>
	/// Report defaults: plain text is the name and description separated by a tab, the HTML header
	/// escapes Name through GetHtml, and entries with no value write empty table cells.
	/// </summary>
	public virtual string ReportText() {
		return Name + "\t" + Description;
	}
	
	public virtual string ReportTableHeader(bool bothUnits) {
		return Name;
	}
	
	public virtual string ReportHtmlTableHeader(bool bothUnits) {
		return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml() + "</font></th>";
	}
	
	public virtual string ReportTable(bool bothUnits) {
		return string.Empty;
	}
	
	public virtual string ReportHtmlTable(bool bothUnits, string color) {
		return string.Empty;
	}
	
	public virtual string ReportTableFooter(bool bothUnits) {
		return Name + " (" + Description + ")";
	}
	
	public virtual string ReportLine() {
		return Name + ":";
	}
	
	/// <summary>
	/// Unlike ConvertToUS, this resets the description even for unitless entries, preferring the US
	/// wording when one exists.
	/// </summary>
	public virtual void MatchV() {
		if(att != null) {
			OriginalDescription = Description = att.DescriptionUS.IsNotEmpty() ? att.DescriptionUS : att.Description;
		}
	}
	
	/// <summary>
	/// Only entries with an SI or US unit change; the Convert and Set variants have the same
	/// effect, and each overwrites OriginalDescription, dropping any status text added by Warning.
	/// </summary>
	public virtual void ConvertToUS() {
		if(att != null) {
			if(att.Unit.IsNotEmpty() || att.UnitUS.IsNotEmpty()) {
				OriginalDescription = Description = att.DescriptionUS.IsNotEmpty() ? att.DescriptionUS : att.Description;
			}
		}
	}
	
	public virtual void ConvertToSI() {
		if(att != null) {
			if(att.Unit.IsNotEmpty() || att.UnitUS.IsNotEmpty()) {
				OriginalDescription = Description = att.Description;
			}
		}
	}
	
	public virtual void SetToUS() {
		if(att != null) {
			if(att.Unit.IsNotEmpty() || att.UnitUS.IsNotEmpty()) {
				OriginalDescription = Description = att.DescriptionUS.IsNotEmpty() ? att.DescriptionUS : att.Description;
			}
		}
	}
	
	public virtual void SetToSI() {
		if(att != null) {
			if(att.Unit.IsNotEmpty() || att.UnitUS.IsNotEmpty()) {
				OriginalDescription = Description = att.Description;
			}
		}
	}
	
	public virtual void LoadFromReport(string[] lines, ref int i) {
		
	}
	
	/// <summary>
	/// Rebuilds Description from OriginalDescription, so repeated calls replace the status rather
	/// than stacking it; OriginalDescription Depth with ok true and ok_str in range gives [Check]
	/// Depth, in range.
	/// </summary>
	public void Warning(bool ok, string ok_str, string warning_str) {
		if(ok) {
			Description = "[Check] " + OriginalDescription + ", " + ok_str;
		}
		else {
			Description = "[Warning] " + OriginalDescription + ", " + warning_str;
		}
	}
	
	/// <summary>
	/// Only ever sets the package's mouseOverControl flag to true; it is never reset here.
	/// </summary>
	public bool MouseOverControl() {
		bool b = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);
		
		if(b) {
			RPackage.This.mouseOverControl = true;
		}
		
		return b;
	}
}

[Serializable]
public class REntryCondition {
	public bool Matches = true;
	/// <summary>
	/// Parsed upgrade levels, cached by IsReadOnly and CanShow on first use; as a property it is
	/// not part of Unity's field serialization.
	/// </summary>
	public int[] UpgradeInts { get; set; }
	public string FieldName;
	public string FieldValue;
	/// <summary>
	/// When not ERModule.Null, ties the condition to the presence of a tab of this module type and
	/// to the upgrade level.
	/// </summary>
	public ERModule Module;
	public string UpgradeLevels;
	/// <summary>
	/// Expected value, converted by ToType to the tested member's type; as a property it is not
	/// serialized by Unity.
	/// </summary>
	public object FieldVal { get; set; }
	/// <summary>
	/// -1 means FieldName is evaluated; any other value is a constant for CanShow, where only 1
	/// shows.
	/// </summary>
	public int Condition = -1;
}

[Serializable]
public class REntryPreviousChange {
	public string PreviousName;
	public string DateChanged;
	public EREntryType PreviousType;
	/// <summary>
	/// .NET custom format strings: two-digit month, day and year, and 12-hour time with an AM/PM
	/// designator.
	/// </summary>
	public string DateFormat = "MM/dd/yy";
	public string TimeFormat = "hh:mm tt";
}
