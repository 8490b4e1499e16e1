using LorriMex;
using System;

/// <summary>
/// Road point
/// </summary>
[Serializable]
public class Surface_Strip_Road_Point
{
}

/// <summary>
/// Road centeline
/// </summary>
[Serializable]
[RAtt(
	ERAtt.Name, "Road",
	ERAtt.Description, "Road centerline",
	ERAtt.NameChinese, "道路",
	ERAtt.DescriptionChinese, "路中心线",
	ERAtt.NameAssigned)]
	public class Surface_Strip_Road
{
}
