using LorriMex;
using System;

/// <summary>
/// Rock zone properties
/// </summary>
[Serializable]
public class Surface_RockZoneProperties : RTab
{
}
