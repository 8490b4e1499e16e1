/*
 * Groups levee lab test results, holding the test collection under its parent levee tab.
 */
using UnityEngine;
using System;
using LorriMex;

[Serializable]
[RAtt( ERAtt.Name, "Lab", ERAtt.Description, "Lab test results" )]
public class USnap_Levee_Lab : RTab {
    public USnap_Levee_Lab_Tests Tests;
    public USnap_Levee Levee { get { return ParentTab as USnap_Levee; } }
}
