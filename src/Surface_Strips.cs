using LorriMex;
using System;
using UnityEngine;

/// <summary>
/// Strips
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Strips", ERAtt.Description, "RSurface strips", 
	ERAtt.NameChinese, "条",ERAtt.DescriptionChinese, "表面带")]
public class Surface_Strips : RTab
{
}
