/*
 * Declares a table type holding one attributed list of points, with no methods.
 */
using UnityEngine;
using LorriMex;

public class Module_Packet_Base_V3 : RTab {
    [RAtt(ERAtt.Name, "Points", ERAtt.Description, "Points")]
    public REntryList Points;

    public Module_Packet_Base_V3() { }
}
