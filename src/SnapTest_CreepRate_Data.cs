/*
 * One read-only row of the creep rate table, holding a load increment, a time and the creep rate
 * from each of two dial gauges. The D1 and D2 columns show only when the creep movement tab,
 * reached through the parent test, has at least one visible row with a reading for that gauge at a
 * positive time. A gauge left blank in every row therefore hides its rate column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

[RAtt(ERAtt.Name, "Data", ERAtt.Description, "Existing design")]
[Serializable]
public class SnapTest_CreepRate_Data : RTab
{
    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")]
    public REntryString LI;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Time", ERAtt.Description, "Time from load increment", ERAtt.Format, "0", ERAtt.Unit, "min", ERAtt.ReadOnly)]
    public REntryFloat Time;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D1", ERAtt.Description, "Creep movement rate using dial gauge 1", ERAtt.Format, "0.000000", ERAtt.Unit, "mm/min", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep1", true)]
    public REntryFloat Creep1;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D2", ERAtt.Description, "Creep movement rate using dial gauge 2", ERAtt.Format, "0.000000", ERAtt.Unit, "mm/min", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep2", true)]
    public REntryFloat Creep2;

    /// <summary>
    /// The row's parent is the Creep Rate tab; resolves when that tab sits under a
    /// SnapTest_TestBase, otherwise it and the two properties below are null.
    /// </summary>
    public SnapTest_TestBase TestBase { get { return (ParentTab == null ? null : ParentTab.ParentTab) as SnapTest_TestBase; } }
    public SnapTest_CreepMovement CreepMovement { get { return TestBase == null ? null : TestBase.CreepMovement; } }
    public SnapTest_CreepRate CreepRate { get { return TestBase == null ? null : TestBase.CreepRate; } }

    #region Show_Creep1
    public bool Show_Creep1
    {
        get
        {
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
                return false;
            // Every row that passes CanShow is cast to SnapTest_CreepMovement_Data, so the list
            // must hold only that type. A row with Creep1 text "0.012" at Time 0 does not count,
            // while the same row at Time 5 makes this true.
            IEnumerable<V2> tv = CreepMovement.DataList.Items.Where(a => a.CanShow && ((SnapTest_CreepMovement_Data)a).Creep1.vStr.IsNotEmpty() && ((SnapTest_CreepMovement_Data)a).Time.v > 0).Select(a => new V2(((SnapTest_CreepMovement_Data)a).Time.v, ((SnapTest_CreepMovement_Data)a).Creep1.w));
            return tv.Count() > 0;
        }
    }
    #endregion Show_Creep1
    #region Show_Creep2
    public bool Show_Creep2
    {
        get
        {
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
                return false;
            // Same test as Show_Creep1 but on the gauge 2 reading, so each gauge column is shown
            // or hidden on its own.
            IEnumerable<V2> tv = CreepMovement.DataList.Items.Where(a => a.CanShow && ((SnapTest_CreepMovement_Data)a).Creep2.vStr.IsNotEmpty() && ((SnapTest_CreepMovement_Data)a).Time.v > 0).Select(a => new V2(((SnapTest_CreepMovement_Data)a).Time.v, ((SnapTest_CreepMovement_Data)a).Creep2.w));
            return tv.Count() > 0;
        }
    }
    #endregion Show_Creep2
}
