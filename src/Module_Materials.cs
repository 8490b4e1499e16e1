/*
 * Defines a materials tab that holds an RMaterials collection, reports its module type as
 * Materials, and appears only while a project is selected.
 */
using System;
using LorriMex;

[Serializable(), RAtt(ERAtt.Name, "Materials", ERAtt.Description, "Module for material specification")]
public class Module_Materials : RTab {

    public RMaterials Materials;

    public override bool CanShow {
        get {
            return Pkg.tcp.ProjectSelected;
        }
    }

    public override ERModule ModuleType {
        get {
            return ERModule.Materials;
        }
    }
}
