using LorriMex;
using System;

/// <summary>
/// SnWall strip point
/// </summary>
[Serializable]
public class Surface_Strip_SnWall_Point
{
}

/// <summary>
/// SnWall strip
/// </summary>
[Serializable]
[RAtt(
	ERAtt.Name, "SnWall Strip",
	ERAtt.Description, "Location of base of soil nail wall",
	ERAtt.NameChinese, "SnWall地带",
	ERAtt.DescriptionChinese, "基地的土钉墙的位置",
	ERAtt.NameAssigned)]
public class Surface_Strip_SnWall
{
}
