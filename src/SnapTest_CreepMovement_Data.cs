/*
 * One row of a creep movement table, holding a read-only load increment label, elapsed time and
 * readings from up to two dial gauges. The row finds its test base two tab levels up and, from it,
 * the creep movement table that lists the rows. Each gauge column is shown only when at least one
 * visible row in that table has a reading for that gauge.
 */
using System;
using System.Linq;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Data", ERAtt.Description, "Existing design")]
public class SnapTest_CreepMovement_Data : RTab {
    [RAtt(ERAtt.ReadOnly,ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")]
	public REntryString LI;

    [RAtt(ERAtt.CanBeNull,ERAtt.Name, "Time", ERAtt.Description, "Time from load increment",
        ERAtt.Format, "0", ERAtt.Unit, "min", ERAtt.ReadOnly)]
	public REntryFloat Time;

    [RAtt(ERAtt.CanBeNull,ERAtt.Name, "D1", ERAtt.Description, "Creep movement using dial gauge 1",
        ERAtt.Format, "0.000", ERAtt.Unit, "mm", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep1", true)]
    public REntryFloat Creep1;

    [RAtt(ERAtt.CanBeNull,ERAtt.Name, "D2", ERAtt.Description, "Creep movement using dial gauge 2",
        ERAtt.Format, "0.000", ERAtt.Unit, "mm", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep2", true)]
    public REntryFloat Creep2;

    public SnapTest_TestBase TestBase
    {
        get
        {
            // Returns null if either parent level is missing or the grandparent is not a
            // SnapTest_TestBase.
            return (ParentTab == null ? null : ParentTab.ParentTab) as SnapTest_TestBase;
        }
    }

    public SnapTest_CreepMovement CreepMovement
    {
        get
        {
            return TestBase == null ? null : TestBase.CreepMovement;
        }
    }

    public bool Show_Creep1
    {
        get
        {
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
            {
                return false;
            }
            // A row counts only if it is visible, its D1 text is non-empty and its time is
            // strictly above zero, so a reading at time 0 alone keeps the column hidden; the V2
            // projection does not change the count.
            var allDatas = CreepMovement.DataList.Items.Where(a => a.CanShow &&
                ((SnapTest_CreepMovement_Data)a).Creep1.vStr.IsNotEmpty() && 
                ((SnapTest_CreepMovement_Data)a).Time.v > 0).Select(a => new V2(((SnapTest_CreepMovement_Data)a).Time.v, ((SnapTest_CreepMovement_Data)a).Creep1.w));
            return allDatas.Count() > 0;
        }
    }
    public bool Show_Creep2
    {
        get
        {
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
            {
                return false;
            }
            // Applies the same rule as Show_Creep1 to dial gauge 2.
            var allDatas = CreepMovement.DataList.Items.Where(a => a.CanShow &&
                ((SnapTest_CreepMovement_Data)a).Creep2.vStr.IsNotEmpty() &&
                ((SnapTest_CreepMovement_Data)a).Time.v > 0).Select(a => new V2(((SnapTest_CreepMovement_Data)a).Time.v, ((SnapTest_CreepMovement_Data)a).Creep2.w));
            return allDatas.Count() > 0;
        }
    }
}
