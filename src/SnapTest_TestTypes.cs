using System;
using LorriMex;

/// <summary>
/// First tab of SnapTest: the list of tests, each becoming a Verification or Proof tab after it.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "Tests", ERAtt.Description, "Verification and proof tests")]
public class SnapTest_TestTypes : RTab
{
	[RAtt(ERAtt.Name, "Tests", ERAtt.Description, "Verification and proof tests, one tab each")]
	public REntryList Tests;

	public SnapTest_Test test(int i) { return Tests.Items[i] as SnapTest_Test; }
}
