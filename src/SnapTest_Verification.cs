using System;
using LorriMex;

/// <summary>
/// Declares no members; all behaviour comes from SnapTest_TestBase, and Design tells the test type
/// apart by this class. NameAssigned: each test tab keeps its settings under its own test ID.
/// </summary>
[RAtt(ERAtt.Name, "Verification", ERAtt.Description, "Verification test", ERAtt.NameAssigned)]
[Serializable]
public class SnapTest_Verification : SnapTest_TestBase
{
}
