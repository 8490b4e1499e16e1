/*
 * Holds the nail cost entries: drilling and installing time per nail, read-only total time, and an
 * hourly labor and equipment rate that defaults to 500 and is also marked read-only. A saved
 * change recomputes the grandparent design tab after the base handler runs.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Nail", ERAtt.Description, "Wall cost")]
public class USnap_SnWall_Design_Cost_Nail : RTab {
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time required to drill and install a nail", ERAtt.Val, 8, ERAtt.Unit, "hr/nail", ERAtt.Format, "0.00")]			public REntryFloat Time;
	[RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time required for installation of all nails", ERAtt.Val, 8, ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]public REntryFloat TotalTime;
	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Labor and equipment cost per hour for drilling and installing nail", ERAtt.Val, 500d, ERAtt.Unit, "$/hr", ERAtt.ReadOnly, ERAtt.Format, "0.00")]public REntryFloat LaborCost;
	
	public USnap_SnWall_Design Design { get { return ParentTab.ParentTab as USnap_SnWall_Design; } }
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged(entry, prevVal, save);
		if(save)
			Design.Compute();
	}
}
