/*
 * DEM module tab that groups the View, Wave membrane and Dem3D sub-entries and reports its module
 * type as DEM.
 */
using System;

using LorriMex;

using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "DEM", ERAtt.Description, "Distinct Element Model Module")]
public class Module_DEM : RTab
{
    public Module_DEM_View View;
    public Module_DEM_Membrane Wave;
    public Module_DEM_3D Dem3D;

    public Module_DEM()
    {
    }

    public override ERModule ModuleType { get { return ERModule.DEM; } }
}
