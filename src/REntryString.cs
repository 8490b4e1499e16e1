/*
 * A text setting entry whose value is also its edit text. GetVString returns v unchanged, so
 * ChangeValue copies the edited text into the value and reports the old text to the parent tab.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

[Serializable]
public class REntryString : REntryUnitFormat
{
	#region Class Members
	private string _v;
	#endregion
	
	

	#region Constructor
	/// <summary>
	/// Initializes a new instance of the REntryString class
	/// </summary>
	public REntryString () : base()
	{
	}
	#endregion
	
	
	
	#region Properties
	public string v {
		get { return _v; }
		set { _v = value; vStr = GetVString();}
	}
	/// <summary>
	/// Gets whether the entry is empty.
	/// </summary>
	/// <returns>
	/// Returns whether the entry is empty.
	/// </returns>
	public bool IsEmpty ()
	{
		return v.IsEmpty ();
	}
	public override float GetEditW ()
	{
		// Width is the text width plus 10 pixels. Text areas are at least 100 and at most the
		// screen width minus 100, read-only fields are exactly the text, and others are at least
		// 100.
		if (att.TextArea)
			return Mathf.Min (Screen.width - 100, Mathf.Max ((v.TextWidth () + 10), 100));
		if (IsReadOnly ())
			return (v.TextWidth () + 10);
		return Mathf.Max ((v.TextWidth () + 10), 100);
	}
	
	public override void StartGui (FieldInfo f)
	{
		base.StartGui (f);
		if (v == null)
			SetToDefaultValue ();
	}
	public override void SetToDefaultValue ()
	{
		v = Convert.ToString (att.Val);
	}
	public override EREntryType GetEntryType ()
	{
		return EREntryType.String;
	}
	
	public override void Save (FieldInfo f, RSaveStream b)
	{
		b += f.Name;
		b += v;
	}
	
	public override void Load (RLoadStream b, EREntryType prevType)
	{
		v = (string)b;
	}

	public override string GetVString ()
	{
		return v;
	}
	public override void ChangeValue ()
	{
		string cashed = v;
		_v = vStr;
		parentTab.ValueChanged (this, cashed, true);
	}
	#endregion
	
	
	
	#region Operators
	public static implicit operator string (REntryString f)
	{
		return f.v;
	}
	#endregion
}
