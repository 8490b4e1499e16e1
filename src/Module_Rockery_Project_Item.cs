/*
 * Serializable tab item that reaches its owning Module_Rockery through ParentTab and exposes that
 * module's input and project, plus open, delete and folder-path entries.
 */
using System;
using UnityEngine;
using System.IO;
using LorriMex;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class Module_Rockery_Project_Item : RTab
{
    public Texture2D folderTexture;
    public Texture2D briririxTexture;

    public Module_Rockery_Project_Item()
    {
    }
    public Module_Rockery Rockery
    {
        // The as-cast yields null when there is no parent tab or it is another type, so Input and
        // Project then return null too.
        get { return ParentTab as Module_Rockery; }
    }
    public Module_Rockery_Input Input
    {
        get { return Rockery == null ? null : Rockery.Input; }
    }
    public Module_Rockery_Project Project
    {
        get { return Rockery != null ? Rockery.Project : null; }
    }
    [RAtt(ERAtt.Name, "Open", ERAtt.Description, "Open Project")]
    public REntryMethod Method_Open;
    public void Open()
    {
    }

    [RAtt(ERAtt.Name, "Del", ERAtt.Description, "Delete Project")]
    public REntryMethod Method_Delete;
    public void Delete()
    {
    }

    [RAtt(ERAtt.Name, "Path", ERAtt.Description, "Project folder")]
    public REntryString Path;
}
