/*
 * An unsigned integer setting entry that mirrors the integer entry. v keeps vStr in step, and
 * typed text is parsed in ChangeValue with a fallback to min and clamping when min is below max. A
 * slider edits the same value. Reports use the base class output: the formatted value and the
 * unit, without a converted copy.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

[Serializable]
public class REntryUInt : REntryUnitFormat
{
	#region Class Members
	private uint _v = 0;
	public uint min = 0;
	public uint max = 0;
	#endregion
	
	

	#region Constructor
	/// <summary>
	/// Initializes a new instance of the REntryUInt class
	/// </summary>
	public REntryUInt () : base()
	{
	}
	#endregion
	
	
	
	#region Properties
	public uint v {
		get { return _v; }
		set { _v = value; vStr = GetVString();}
	}
	
	public override void StartGui (FieldInfo f)
	{
		base.StartGui (f);
		slider = att.Slider;
		min = att.Min.ToUInt ();
		max = att.Max.ToUInt ();
		if (vStr.IsEmpty ())
			v = att.Val.ToUInt ();
		if (att != null && vStr.IsEmpty ())
			SetToDefaultValue ();
	}
	public override void SetToDefaultValue ()
	{
		v = att.Val.ToUInt ();
	}

	public override EREntryType GetEntryType ()
	{
		return EREntryType.UInt;
	}
	
	public override void Save (FieldInfo f, RSaveStream b)
	{
		b += f.Name;
		b += v;
	}
	
	public override void Load (RLoadStream b, EREntryType prevType)
	{
		v = (uint)b;
	}

	public override string GetVString ()
	{
		return v.ToString (format);
	}

	protected override void DrawSlider ()
	{
		if (slider && min < max) {
			uint cashed = v;
			if (IsReadOnly ()) {
				GUILayout.HorizontalSlider (_v, min, max);
			} else {
				_v = (uint)GUILayout.HorizontalSlider (_v, min, max).Floor ();
				// The change is reported only when the GUI signalled a change and the floored
				// value differs from the old one.
				if (GUI.changed && v != cashed) {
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
		uint cashed = v;
		try {
			// Text that ToUInt throws on falls back to min, which is 0 with the default range.
			_v = vStr.ToUInt ();
		} catch (Exception) {
			_v = min;
		}
		if (min < max)
			_v = _v.Clamp (min, max);
		parentTab.ValueChanged (this, cashed);		
	}
	#endregion
	
	
	
	#region Operators
	public static implicit operator uint (REntryUInt f)
	{
		return f.v;
	}
	#endregion
}
