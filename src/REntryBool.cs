/*
 * A boolean setting entry. It writes its field name and value to a save stream, reads the value
 * back, and resets it from the attribute default. It also renders itself as report line, table and
 * HTML text, and draws a toggle either as a labelled row or as a grid cell. Both draw paths
 * compare the toggle's result with the value held before the call and report only real changes to
 * the parent tab. Read-only entries draw the toggle greyed and discard its result.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

[Serializable]
public class REntryBool : REntry
{
	#region Class Members
	/// <summary>
	/// Current value, hidden from the Unity Inspector; it is shown and edited through DrawGui and
	/// DrawGridItem instead.
	/// </summary>
	[HideInInspector]
	public bool v = false;
	#endregion
	

	#region Constructor
	/// <summary>
	/// Initializes a new instance of the REntryBool class
	/// </summary>
	public REntryBool () : base()
	{
	}
	#endregion

	
	
	#region Methods
	public override EREntryType GetEntryType ()
	{
		return EREntryType.Bool;
	}
	
	public override void Save (FieldInfo f, RSaveStream b)
	{
		// The field name is written before the value, while Load reads only the value back.
		b += f.Name;
		b += v;
	}
	
	public override void Load (RLoadStream b, EREntryType prevType)
	{
		v = (bool)b;
	}
	
	public override void StartGui (FieldInfo f)
	{
		base.StartGui (f);
		v = att.Val.ToBool();
	}
	public override void SetToDefaultValue ()
	{
		v = att.Val.ToBool();
	}

	public override void LoadFromReport (string[] lines, ref int i)
	{
		base.LoadFromReport (lines, ref i);
		// The value is read from the third tab-separated field; a line with fewer than three
		// fields leaves v unchanged.
		string[] argv = lines [i].Split ('\t');
		if (argv != null && argv.Length > 2)
			v = argv[2].ToBool();
	}
	public override string ReportText ()
	{
		string vStr = (v ? "true" : "false");
		// The value is written twice with an empty field between the copies, e.g. base text
		// followed by "\ttrue\t\ttrue".
		return base.ReportText () + "\t" + vStr + "\t\t" + vStr;
	}

	public override string ReportTableHeader (bool bothUnits)
	{
		return Name;
	}
	public override string ReportTable (bool bothUnits)
	{
		return v ? "true" : "false";
	}
	public override string ReportHtmlTable (bool bothUnits, string color)
	{
		return "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (v ? "true" : "false") + "</font></td>";
	}

	public override string ReportLine ()
	{
		string vStr = (v ? "true" : "false");
		return base.ReportLine () + "\t" + vStr;
	}

	public override void DrawGui (float labelW, float editW, float unitW)
	{
		GUILayout.BeginHorizontal (GUI.skin.box, new GUILayoutOption[]{
			GUILayout.Width (Mathf.Max (labelW + editW + unitW, parentTab.GetMethodW()))
		});
		if (att != null && IsReadOnly ()) {
			// The text colour belongs to the shared skin, so it is saved and restored to keep
			// later controls from being drawn grey.
			Color c = GUI.skin.textField.normal.textColor;
			GUI.skin.textField.normal.textColor = Color.gray;
			DrawLabel (labelW, TextAnchor.MiddleRight);
			// The toggle's result is discarded, so a click cannot change a read-only value.
			GUILayout.Toggle (v, string.Empty);
			
			MouseOverControl ();
			GUI.skin.textField.normal.textColor = c;
		} else {
			DrawLabel (labelW, TextAnchor.MiddleRight);
			bool cashed = v;
			v = GUILayout.Toggle (v, string.Empty);
			MouseOverControl ();
			// The old value is passed on so the parent tab can record the change; a click is a
			// finished change, so it is saved. It is not reported when the value did not change.
			if (GUI.changed && v != cashed)
				parentTab.ValueChanged (this, cashed, true);
		}
		GUILayout.EndHorizontal ();
		// The tooltip uses the rect of the whole horizontal group, so hovering the label also
		// shows the description.
		if (GUILayoutUtility.GetLastRect ().Contains (Event.current.mousePosition))
			GUI.tooltip = Description;
	}

	public override void DrawGridItem ()
	{
		GUILayout.BeginVertical (new GUILayoutOption[]{
			GUILayout.Width (ColW)
		});
		if (att != null && IsReadOnly ()) {
			Color c = GUI.skin.textField.normal.textColor;
			GUI.skin.textField.normal.textColor = Color.gray;
			GUILayout.Toggle (v, string.Empty);
			
			MouseOverControl ();
			GUI.skin.textField.normal.textColor = c;
		} else {
			bool cashed = v;
			v = GUILayout.Toggle (v, string.Empty);
			MouseOverControl ();
			if (GUI.changed && v != cashed)
				parentTab.ValueChanged (this, cashed, true);
		}
		GUILayout.EndVertical ();
		if (GUILayoutUtility.GetLastRect ().Contains (Event.current.mousePosition))
			GUI.tooltip = Description;
	}
	#endregion



	#region Operators
	/// <summary>
	/// Lets the entry be used directly where a bool is expected; a null entry throws when f.v is
	/// read.
	/// </summary>
	public static implicit operator bool (REntryBool f)
	{
		return f.v;
	}
	#endregion
}
