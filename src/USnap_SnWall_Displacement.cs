/*
 * Holds the inputs and read-only outputs of the wall displacement estimate: a displacement ratio
 * and a coefficient, plus the estimated top displacement and deformation distance. The input
 * defaults, 0.002 and 1.25, match the sandy-soil values in their descriptions.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable, RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_Displacement : RTab
{
    [RAtt(ERAtt.Name, "{d}_h / H^", ERAtt.Description, "Displacement ratio: (weathered rock/stiff soil: 0.001) (sandy soil: 0.002) (fine-grained soil: 0.003)", ERAtt.Format, "0.000", ERAtt.Val, 0.002f)]
    public REntryFloat dh_H;
    [RAtt(ERAtt.Name, "{k}", ERAtt.Description, "Damping coefficient used to estimate wall displacement: (weathered rock/stiff soil: 0.8) (sandy soil: 1.25) (fine-grained soil: 1.5)", ERAtt.Format, "0.00", ERAtt.Val, 1.25f)]
    public REntryFloat C;
    [RAtt(ERAtt.Name, "{d}", ERAtt.Description, "Estimated displacement at the top of soil nail wall", ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
    public REntryFloat d;
    [RAtt(ERAtt.Name, "{l}", ERAtt.Description, "Horizontal distance behind soil nail wall where ground deformation can be significant", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
    public REntryFloat D_DEF;

    public USnap_SnWall_TabChecks TabChecks { get { return ParentTab as USnap_SnWall_TabChecks; } }
    /// <summary>
    /// Walks two levels up, from this tab to its checks tab to the wall, returning null if either
    /// parent is not the expected type.
    /// </summary>
    public USnap_SnWall SnWall { get { return (TabChecks == null) ? null : TabChecks.ParentTab as USnap_SnWall; } }
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Only saved changes trigger a recalculation, and it runs before the base handler.
        if (SnWall != null && save) { SnWall.Calc(); }
        base.ValueChanged(entry, prevVal, save);
    }
}
