/*
 * A named tab holding the measurement list of one lab test.
 */
using UnityEngine;
using System;
using LorriMex;

[Serializable]
[RAtt( ERAtt.Name, "Lab", ERAtt.Description, "Lab test results", ERAtt.NameAssigned )]
public class USnap_Levee_Lab_Test : RTab {

    [RAtt( ERAtt.Name, "Measurement", ERAtt.Description, "Lab test measurement" )]
    public REntryList Measurement;
}
