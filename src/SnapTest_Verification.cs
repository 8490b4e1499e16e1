using System;
using LorriMex;

/// <summary>
/// Declares no members; all behaviour comes from SnapTest_TestBase, and Design tells the test type
/// apart by this class.
/// </summary>
[RAtt(ERAtt.Name, "Verification", ERAtt.Description, "Verification test")]
[Serializable]
public class SnapTest_Verification : SnapTest_TestBase
{
}
