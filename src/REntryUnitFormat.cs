/*
 * Base for entries edited as text with an optional unit label and slider. Subclasses supply
 * GetVString to format the value and ChangeValue to parse vStr back into it. DrawGui and
 * DrawGridItem keep the user's text in vStr across frames and commit it through ChangeValue when
 * editing ends. Focus is shared through RPackage.focusedEntry: clicking the field takes focus and
 * selects its text, and Return or Tab releases it. A pending edit is also committed on a later
 * draw once this entry is no longer focused. The unit properties compare the entry's unit with the
 * active US or SI system.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

/// <summary>
/// Entry with support for SI/US unit formats.
/// </summary>
[Serializable]
public class REntryUnitFormat : REntry
{
	[HideInInspector]
	public string unit = null;
	[HideInInspector]
	public bool slider = false;
	protected RSymbolText UnitText;
	protected string swapUnit = null;

	[HideInInspector]
	public bool hasFocus = false;
	[HideInInspector]
	public bool entryTextChanged = false;
	/// <summary>
	/// Cached result of UnitType: -1 means not yet computed, 1 a US unit, 2 an SI unit and 0
	/// neither.
	/// </summary>
	protected int unitType = -1;
	protected bool sliderChanged = false;
	protected bool isUS = U.IsUS;

	#region Constructor
	/// <summary>
	/// Initializes a new instance of the REntryUnitFormat class
	/// </summary>
	public REntryUnitFormat ()
	{

	}
	#endregion


	#region Properties
	/// <summary>
	/// Gets the format string attribute to use for the current unit system.
	/// </summary>
	public string format {
		get {
			// Without an attribute, subclasses format with a null format string; the US format is
			// used only when the US system is active and that format is set.
			if (att == null) return null;
			if (U.IsUS && att.FormatUS.IsNotEmpty ())
				return att.FormatUS;
			else
				return att.Format;
		}
	}
	protected int UnitType {
		get { 
			// With no attribute the entry counts as SI.
			if (att == null)
				return 2;
			if (unitType == -1)
				unitType = U.IsUSUnit (att.Unit) ? 1 : (U.IsSIUnit (att.Unit) ? 2 : 0);
			return unitType;
		}
	}
	protected bool IsUS {
		get { return UnitType == 1; }
	}
	protected bool IsSI {
		get { return UnitType == 2; }
	}
	/// <summary>
	/// Gets the unit for the current unit system.
	/// </summary>
	public string Unit {
		get { 
			if (swapUnit == null)
				swapUnit = U.SwapUnits (att.Unit);
			// The swapped label is used when the declared unit belongs to the other system; a unit
			// of neither system is shown as declared.
			return ((IsUS && U.IsSI) || (IsSI && U.IsUS)) ? swapUnit : att.Unit; 
		}
	}
	protected bool swapUnits {
		get {
			// True unless unit belongs to the active system, so a unit of neither system also
			// counts as swapped in reports.
			return !((U.IsSIUnit (unit) && U.IsSI) || (U.IsUSUnit (unit) && U.IsUS));
		}
	}
	#endregion



	#region Virtual Methods
	public override void StartGui (FieldInfo f)
	{
		base.StartGui (f);
		if (att != null && unit.IsEmpty ())
			unit = att.Unit;
	}
	/// <summary>
	/// Text in the edit field; the subclasses' v setters refresh it, and the draw methods replace
	/// it with the user's typing until it is committed.
	/// </summary>
	public string vStr {
		get;
		set;
	}
	public virtual string GetVString ()
	{
		return null;
	}
	public virtual string GetWString ()
	{
		return null;
	}
	protected void DrawUnit (float unitW)
	{
		if (unit.IsNotEmpty ()) {
			GUILayout.Label (new GUIContent (string.Empty, Description), new GUILayoutOption[]{ GUILayout.Width (unitW) });
			Rect r = GUILayoutUtility.GetLastRect ();
			string anotherUnit = unit;
			// The label shows the unit converted to the active system when the stored unit belongs
			// to the other one.
			if ((U.IsUSUnit (unit) && U.IsSI) || (U.IsSIUnit (unit) && U.IsUS))
				anotherUnit = U.SwapUnits (unit);
			UnitText = new RSymbolText (r, anotherUnit, TextAnchor.MiddleLeft);
			if (UnitText != null)
				UnitText.DrawGui (Description);
		}
	}
	protected virtual void DrawSlider ()
	{
	}

	public override string ReportText ()
	{
		string s = base.ReportText ();

		s = s.Append ("\t", GetVString (), "\t", unit);

		return s;
	}

	public override string ReportTableHeader (bool bothUnits)
	{
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		if (swapUnits)
			RBase.Swap (ref unit2, ref unitOther);

		if (bothUnits && unit2 != unitOther && unit2.IsNotEmpty ()) {
			return Name.Append (", ", unit2, 
				"\t", Name.Append (", ", unitOther));
		} else if (unit2.IsEmpty ()) {
			return Name;
		} else {
			return Name.Append (", ", unit2);
		}
	}
	public override string ReportHtmlTableHeader (bool bothUnits)
	{
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		if (swapUnits)
			RBase.Swap (ref unit2, ref unitOther);

		if (unit2.IsEmpty ()) {
			return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">".Append (Name.GetHtml (), "</font></th>");
		} else {
			string s = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">".Append ((Name + ", " + unit2).GetHtml (), "</font></th>");
			if (bothUnits && unit2 != unitOther && unit2.IsNotEmpty ())
				return s + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">".Append ((Name + ", " + unitOther).GetHtml (), "</font></th>");
			else
				return s;
		}
	}

	public override string ReportTable (bool bothUnits)
	{
		string s = GetVString ();
		// An empty value is shown as "-" so the table cell is not blank.
		return s.IsEmpty () ? "-" : s;
	}
	public override string ReportHtmlTable (bool bothUnits, string color)
	{
		string s = GetVString ();
		if (s.IsEmpty ()) {
			return "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">-</font></td>";
		} else {
			// Real values are left-aligned, while the "-" placeholder is centred.
			return "<td align=\"left\" bgcolor=\"" + color + "\"><font size = \"2\">" + s + "</font></td>";
		}
	}

	public override string ReportLine ()
	{
		return base.ReportLine ().Append ("\t", GetVString (), "\t", unit);
	}

	public bool ClickedOnLastControl ()
	{
		return MouseOverControl () && RBase.LeftMouse;
	}

	public bool Key (KeyCode key)
	{
		return RPackage.This.currentEvent.keyCode == key;
	}

	public override void DrawGui (float labelW, float editW, float unitW)
	{
		// Any exception while drawing is caught and ignored, so the rest of the GUI keeps drawing.
		try {
			GUILayout.BeginVertical (GUI.skin.box, new GUILayoutOption[]{ 
				GUILayout.Width (parentTab.GetEntryW ()), 
			});
			GUILayout.BeginHorizontal ();
			DrawLabel (labelW, TextAnchor.MiddleRight);
			if (att != null && IsReadOnly ()) {
				Color c = GUI.skin.textField.normal.textColor;
				GUI.skin.textField.normal.textColor = Color.gray;
				if (att.Password)
					GUILayout.PasswordField (vStr, '*', new GUILayoutOption[] {	
						GUILayout.Width (editW) 
					});
				else {
					GUI.skin.textField.wordWrap = true;
					GUILayout.Label (GetVString (), GUI.skin.textField, new GUILayoutOption[] {	
						GUILayout.Width (editW) 
					});
				}
					
				MouseOverControl ();
				GUI.skin.textField.normal.textColor = c;
			} else {
				// vStr is filled from the value the first time an editable field is drawn.
				if (vStr == null)
					vStr = GetVString ();
				string cashed = vStr;
				if (att.Password)
					vStr = GUILayout.PasswordField (vStr, '*', new GUILayoutOption[] {	
						GUILayout.Width (editW) 
					});
				else if (att.TextArea)
					vStr = GUILayout.TextArea (vStr, new GUILayoutOption[] {	
						GUILayout.Width (editW) 
					});
				else
					vStr = GUILayout.TextField (vStr, new GUILayoutOption[] {	
						GUILayout.Width (editW) 
					});
				// The flag stays set across frames until a commit clears it, so typing and then
				// moving away still commits.
				entryTextChanged |= cashed != vStr;
                if (RPackage.focusedEntry != this)
				{
					// The first click takes the shared focus and selects all text in the
					// keyboard-focused TextEditor, so typing replaces the old text.
					if (ClickedOnLastControl ()) {
						int keyboardId = GUIUtility.keyboardControl;
						TextEditor sobj = GUIUtility.GetStateObject(typeof(TextEditor), keyboardId) as TextEditor;
						if (sobj != null)
						    sobj.SelectAll();
						RPackage.focusedEntry = this;
						hasFocus = true;
					} else if (hasFocus) {
						hasFocus = false;
						if (entryTextChanged) {
							ChangeValue ();
							vStr = GetVString ();
							entryTextChanged = false;
						}
					} else if (entryTextChanged) {
						ChangeValue ();
						vStr = GetVString ();
						entryTextChanged = false;
						hasFocus = false;
					}
				} else {
					// Return or Tab ends editing and releases the shared focus, committing any
					// change first.
					if (Key (KeyCode.Return) || Key (KeyCode.Tab)) {
						RPackage.focusedEntry = null;
						if (entryTextChanged) {
							ChangeValue ();
							vStr = GetVString ();
							entryTextChanged = false;
						}
						hasFocus = false;
					} else if (!hasFocus)
						hasFocus = true;
				}
			}
			DrawUnit (unitW);
			GUILayout.EndHorizontal ();
			// The slider goes below the text row, inside the same vertical box.
			DrawSlider ();
			GUILayout.EndVertical ();
			if (GUILayoutUtility.GetLastRect ().Contains (Event.current.mousePosition))
				GUI.tooltip = Description;
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Same editing and focus rules as DrawGui, in a column of width ColW without a label or unit;
	/// read-only cells show vStr instead of calling GetVString.
	/// </summary>
	public override void DrawGridItem ()
	{
		GUILayout.BeginVertical (new GUILayoutOption[]{ 
			GUILayout.Width (ColW), 
		});
		if (vStr == null)
			vStr = GetVString ();
		string cashed = vStr;
		if (att != null && IsReadOnly ()) {
			Color c = GUI.skin.textField.normal.textColor;
			GUI.skin.textField.normal.textColor = Color.gray;
			if (att.Password)
				GUILayout.PasswordField (vStr, '*', new GUILayoutOption[] {	
					GUILayout.Width (ColW)
				});
			else {
				GUI.skin.textField.wordWrap = true;
				GUILayout.Label (vStr, GUI.skin.textField, new GUILayoutOption[] {	
					GUILayout.Width (ColW) 
				});
			}
			
			MouseOverControl ();
			GUI.skin.textField.normal.textColor = c;
		} else {
			if (att.Password)
				vStr = GUILayout.PasswordField (vStr, '*', new GUILayoutOption[] {	
					GUILayout.Width (ColW) 
				});
			else if (att.TextArea)
				vStr = GUILayout.TextArea (vStr, new GUILayoutOption[] {	
					GUILayout.Width (ColW) 
				});
			else
				vStr = GUILayout.TextField (vStr, new GUILayoutOption[] {	
					GUILayout.Width (ColW) 
				});
			entryTextChanged |= cashed != vStr;
            if (RPackage.focusedEntry != this)
			{
				if (ClickedOnLastControl ()) {
					int keyboardId = GUIUtility.keyboardControl;
					TextEditor sobj = GUIUtility.GetStateObject(typeof(TextEditor), keyboardId) as TextEditor;
					if (sobj != null)
					    sobj.SelectAll();
					RPackage.focusedEntry = this;
					hasFocus = true;
				} else if (hasFocus) {
					hasFocus = false;
					if (entryTextChanged) {
						ChangeValue ();
						vStr = GetVString ();
						entryTextChanged = false;
					}
				} else if (entryTextChanged) {
					ChangeValue ();
					vStr = GetVString ();
					entryTextChanged = false;
					hasFocus = false;
				}
			} else {
				if (Key (KeyCode.Return) || Key (KeyCode.Tab)) {
					RPackage.focusedEntry = null;
					if (entryTextChanged) {
						ChangeValue ();
						vStr = GetVString ();
						entryTextChanged = false;
					}
					hasFocus = false;
				} else if (!hasFocus)
					hasFocus = true;
			}
		}
		DrawSlider ();
		GUILayout.EndVertical ();
		if (GUILayoutUtility.GetLastRect ().Contains (Event.current.mousePosition))
			GUI.tooltip = Description;
	}

	public virtual void ChangeValue ()
	{
	}

	public override float GetEditW ()
	{
		if (att.TextArea)
			return 200;
		// Width fits the widest of a four-digit sample, the format string and the current text.
		return Mathf.Max (new float[]{
			"1234".TextWidth (), 
			format.TextWidth (), 
			GetVString ().TextWidth ()
		});
	}

	public override float GetUnitW ()
	{
		return unit.TextWidth ();
	}
	#endregion
}
