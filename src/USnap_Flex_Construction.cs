/*
 * Tab for the construction stage of a flexible facing; it reaches the parent USnap through a chain
 * of parent tabs and forwards edits there. A changed construction number is copied into the
 * supports settings, while a saved sequence string triggers recalculation of slice lines.
 */
using System;
using UnityEngine;
using LorriMex;

[RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Wall construction specification")]
[Serializable]
public class USnap_Flex_Construction : RTab {
    [RAtt(ERAtt.Name, "Construction #", ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences", ERAtt.MinMax, 0, 40, ERAtt.Val, 40, ERAtt.Slider)]
    public REntryInt ConstructionNumber;
    [RAtt(ERAtt.Name, "Con_seq^", ERAtt.Description, "Construction (stage cut) sequence, ie. \"1-5\" or \"2,4-6\"", ERAtt.Val, "7", ERAtt.ReadOnly, "ShowConstructionSequence", false)]
    public REntryString ConstructionSequence;
    
    public USnap_Supports_Settings Walls { get { return Supports == null ? null : Supports.Settings; } }
    public USnap LSnap { get { return Supports == null ? null : Supports.ParentTab as USnap; } }
    public USnap_Supports Supports { get { return Flex == null ? null : Flex.ParentTab as USnap_Supports; } }
    /// <summary>
    /// Each accessor returns null when any link in the chain is missing or of another type, because
    /// of the as casts.
    /// </summary>
    public USnap_Flex Flex { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Flex; } }
    public bool ShowConstructionSequence { get { return LSnap != null && Walls.Options.Length == 0; } }

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Slice lines are recalculated only on save, not on each edit of the sequence.
        if (save && entry == ConstructionSequence) {
            if (LSnap != null)
                LSnap.CalcSliceLines(true);
        }
        else if (entry == ConstructionNumber && LSnap != null) {
            Walls.ConstructionNumber.v = ConstructionNumber;
            Walls.ValueChanged(Walls.ConstructionNumber, null, save);
        }
        base.ValueChanged(entry, prevVal, save);
    }
}
