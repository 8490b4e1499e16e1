using System;
using LorriMex;

/// <summary>
/// Container tab of the levee modules: distinct element models, lab tests and the tractor.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Levee", ERAtt.Description, "Levee modules: distinct element models, lab tests and tractor")]
public class USnap_Levee : RTab
{
	public USnap_Levee_DEM DEM;
	public USnap_Levee_Lab Lab;
	public USnap_Levee_Tractor Tractor;

	public USnap LSnap { get { return ParentTab as USnap; } }
}
