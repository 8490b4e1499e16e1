using System;
using LorriMex;

/// <summary>
/// Rockery wall template cloned by USnap_Supports.RebuildTabs; geometry and forces come from the
/// wall base, like USnap_TiebackWall.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Rockery", ERAtt.Description, "Rockery wall")]
public class USnap_Rockery : USnap_WallBase
{
}
