using LorriMex;
using System;

/// <summary>
/// Surface slope cross-section point
/// </summary>
[Serializable]
public class Surface_Strip_Xsect_Point
{
}

/// <summary>
/// Cross-section line
/// </summary>
[Serializable]
[RAtt(
	ERAtt.Name, "X_section",
	ERAtt.Description, "Slope cross-section",
	ERAtt.DescriptionChinese, "坡横截面",
	ERAtt.NameAssigned)]
public class Surface_Strip_Xsect
{
}
