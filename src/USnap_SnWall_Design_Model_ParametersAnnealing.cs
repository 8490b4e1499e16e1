/*
 * Holds the annealing settings as editable entries: a temperature T starting at 8900, a
 * temperature change dT of 0.94 and an iteration count of 450. It has no logic of its own.
 */
using LorriMex;
using System;
using E = LorriMex.ERAtt;

[Serializable, RAtt(E.Name, "Options", E.Description, "Wall options")]
public class USnap_SnWall_Design_Model_ParametersAnnealing : RTab
{
    #region Annealing Definitions

    [RAtt(E.Name, "T", E.Description, "Annealing temperature", E.Format, "0.00", E.Val, 8900)]
    public REntryFloat T;
    [RAtt(E.Name, "{D}T", E.Description, "Annealing temperature change", E.Format, "0.00", E.Val, 0.94f)]
    public REntryFloat dT;
    [RAtt(E.Name, "I", E.Description, "Annealing iterations", E.Val, 450)]
    public REntryInt Iterations;

    #endregion Annealing Definitions

}
