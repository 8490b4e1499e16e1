/*
 * Holds one row of creep-movement readings: a read-only load-increment label, the minutes elapsed
 * since that increment, and up to two dial-gauge readings. Each row reaches its parent SNProof tab
 * through ParentTab. The Show_Creep1 and Show_Creep2 properties, named in the ShowIf attributes of
 * the gauge fields, scan every sibling row in the parent's CreepMovement list to decide whether
 * that gauge holds any usable data.
 */
using System;
using System.Linq;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Data", ERAtt.Description, "Existing design")]
public class SNProof_CreepMovement_Data : RTab
{
    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")]
    public REntryString LI;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Time", ERAtt.Description, "Time from load increment", ERAtt.Format, "0", ERAtt.Unit, "min", ERAtt.ReadOnly)]
    public REntryFloat Time;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D1", ERAtt.Description, "Creep movement using dial gauge 1", ERAtt.Format, "0.000", ERAtt.Unit, "mm", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep1", true)]
    public REntryFloat Creep1;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D2", ERAtt.Description, "Creep movement using dial gauge 2", ERAtt.Format, "0.000", ERAtt.Unit, "mm", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep2", true)]
    public REntryFloat Creep2;

    /// <summary>
    /// Null when the parent tab is missing or is not an SNProof.
    /// </summary>
    public SNProof SNProof { get { return ParentTab as SNProof; } }
    public SNProof_CreepMovement CreepMovement { get { return SNProof == null ? null : SNProof.CreepMovement; } }

    #region ShowIf    
    public bool Show_Creep1
    {
        get
        {
            // Any missing link in the chain yields false rather than throwing.
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
            {
                return false;
            }

            // Counts only rows that can be shown, have non-empty D1 text and have Time above zero.
            // For example, if D1 is filled only on a 0-minute row, this returns false. The V2
            // projection does not change the count.
            var Data = CreepMovement.DataList.Items
                .Where(a => a.CanShow
                    && ((SNProof_CreepMovement_Data)a).Creep1.vStr.IsNotEmpty()
                    && ((SNProof_CreepMovement_Data)a).Time.v > 0)
                .Select(a => new V2(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep1.w));

            return Data.Count() > 0;
        }
    }

    public bool Show_Creep2
    {
        get
        {
            // Same test as Show_Creep1, applied to gauge 2.
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null)
            {
                return false;
            }

            var Data = CreepMovement.DataList.Items
                .Where(a => a.CanShow
                    && ((SNProof_CreepMovement_Data)a).Creep2.vStr.IsNotEmpty()
                    && ((SNProof_CreepMovement_Data)a).Time.v > 0)
                .Select(a => new V2(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep2.w));

            return Data.Count() > 0;
        }
    }
    #endregion
}
