/*
 * An integer setting entry built on the unit-format base. The v property keeps the edit-field text
 * in vStr in step with the number, using the attribute's format string. Text typed by the user is
 * parsed in ChangeValue, falling back to min and clamped when min is below max, and an optional
 * slider edits the same value. Report methods show the value in its stored unit and, when two
 * units are asked for and differ, a second copy converted by U's factor and formatted with no
 * decimals.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

[Serializable]
public class REntryInt : REntryUnitFormat
{
	#region Class Members
	/// <summary>
	/// Backing value; DrawSlider and ChangeValue write it directly, bypassing the setter, so vStr
	/// must then be refreshed separately.
	/// </summary>
	private int _v = 0;
	/// <summary>
	/// A range applies only when min &lt; max, so the default 0 and 0 leaves the value unclamped
	/// and the slider hidden.
	/// </summary>
	public int min = 0;
	public int max = 0;
	#endregion
	
	

	#region Constructor
	/// <summary>
	/// Initializes a new instance of the REntryInt class
	/// </summary>
	public REntryInt () : base()
	{
	}
	#endregion
	
	
	
	#region Properties
	public int v {
		get { return _v; }
		// Setting v also rewrites vStr, so loads, defaults and report reloads update the edit text
		// too.
		set { _v = value; vStr = GetVString();}
	}
	
	public override void StartGui (FieldInfo f)
	{
		base.StartGui (f);
		slider = att.Slider;
		min = att.Min.ToInt ();
		max = att.Max.ToInt ();
		// The default is applied only when no value was held before StartGui.
		if (att != null && vStr.IsEmpty ())
			SetToDefaultValue ();
	}
	public override void SetToDefaultValue ()
	{
		v = att.Val.ToInt ();
	}
	public override void LoadFromReport (string[] lines, ref int i)
	{
		base.LoadFromReport (lines, ref i);
		string[] argv = lines [i].Split ('\t');
		if (argv != null && argv.Length > 2)
			v = argv[2].ToInt ();
	}
	public override string ReportText ()
	{
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		float conversion = U.ConversionFactor (unit);
		// When the stored unit is not in the active system, the two labels swap and the factor is
		// inverted, e.g. a factor of 2 becomes 0.5.
		if (swapUnits) {
			RBase.Swap (ref unit2, ref unitOther);
			conversion = 1 / conversion;
		}

		// Fields are name, description, formatted value, unit label, converted value with no
		// decimals, and other unit label.
		return Name.Append (
			"\t", Description,
			"\t", GetVString (),
			"\t", unit2,
			"\t", ((float)v * conversion).ToString ("0"), 
			"\t", unitOther
		);
	}

	public override string ReportTableHeader (bool bothUnits)
	{
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		if (swapUnits)
			RBase.Swap (ref unit2, ref unitOther);

		// A second column appears only when both units are asked for, they differ and a unit
		// exists; with no unit only the name is used.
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
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		float conversion = U.ConversionFactor (unit);
		if (swapUnits) {
			RBase.Swap (ref unit2, ref unitOther);
			conversion = 1 / conversion;
		}

		if (bothUnits && unit2 != unitOther && unit2.IsNotEmpty ()) {
			// The converted copy is v times the factor, e.g. v = 10 with factor 2.5 gives "25".
			return string.Empty.Append (GetVString (), "\t", ((float)v * conversion).ToString ("0"));
		} else
			return GetVString ();

	}
	public override string ReportHtmlTable (bool bothUnits, string color)
	{
		string unit2 = unit;
		string unitOther = U.SwapUnits (unit);
		float conversion = U.ConversionFactor (unit);
		if (swapUnits) {
			RBase.Swap (ref unit2, ref unitOther);
			conversion = 1 / conversion;
		}

		string s = "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + GetVString () + "</font></td>";
		if (bothUnits && unit2 != unitOther && unit2.IsNotEmpty ()) {
			return s + "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + ((float)v * conversion).ToString ("0") + "</font></td>";
		} else
			return s;
	}

	public override string ReportLine ()
	{
		return Name.Append (":\t", GetVString (), "\t", unit);
	}

	public override EREntryType GetEntryType ()
	{
		return EREntryType.Int;
	}
	
	public override void Save (FieldInfo f, RSaveStream b)
	{
		b += f.Name;
		b += v;
	}
	
	public override void Load (RLoadStream b, EREntryType prevType)
	{
		v = (int)b;
	}

	public override string GetVString ()
	{
		return v.ToString (format);
	}

	protected override void DrawSlider ()
	{
		// The slider is drawn only when enabled and min < max, so an unset range of 0 and 0 shows
		// no slider.
		if (slider && min < max) {
			int cashed = v;
			if (IsReadOnly ()) {
				GUILayout.HorizontalSlider (_v, min, max);
			} else {
				// The slider's float result is turned back into an int through Floor.
				_v = GUILayout.HorizontalSlider (_v, min, max).Floor ();
				if (v != cashed) {
					// A slider move takes the shared focus and reports the change with false as
					// the third argument, unlike the toggle and string edits, which pass true.
					entryTextChanged = true;
					RPackage.focusedEntry = this;
					vStr = GetVString ();
					parentTab.ValueChanged (this, cashed, false);
				}
			}
			MouseOverControl ();
		}
	}

	public override void ChangeValue ()
	{
		int cashed = v;
		try {
			// Convert.ToInt32 returns 0 for null and throws for non-numeric or out-of-range text
			// such as "abc" or "99999999999"; both throwing cases fall back to min.
			_v = Convert.ToInt32 (vStr);
		} catch (Exception) {
			_v = min;
		}
		// e.g. min 0, max 10 and the text "15" give 10.
		if (min < max)
			_v = _v.Clamp (min, max);
		// The old value goes to the parent tab; the draw code then rewrites vStr from the parsed
		// value, so rejected text is replaced.
		parentTab.ValueChanged (this, cashed);
	}
	#endregion
	
	
	
	#region Operators
	public static implicit operator int (REntryInt f)
	{
		return f.v;
	}
	#endregion
}
