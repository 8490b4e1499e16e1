/*
 * Project tab module that, when its GUI starts, registers itself as the package's current project
 * and stops the camera rotator from firing when one exists. Selecting the tab hides the terrain;
 * deselecting leaves it as is.
 */
using System;
using System.ComponentModel;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Project", ERAtt.NameChinese, "项目", ERAtt.Description, "Project tab for loading and saving projects (click tab to hide or show user interface)", ERAtt.DescriptionChinese, "用于加载和保存项目的项目选项卡（单击标签来隐藏或显示用户界面)")]
public class RProject : RTab
{
    public RProject_Select Tcp;
    public RProject_Settings Settings;
    public override ERModule ModuleType { get { return ERModule.WebProject; } }
    public override void StartGui()
    {
        // Set before base.StartGui runs, so the registration already holds during base startup.
        RPackage.This.Project = this;
        base.StartGui();
        if (RPackage.This.cameraRotator != null)
        {
            RPackage.This.cameraRotator.AllowFire = false;
        }
    }
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected)
        {
            Pkg.terrain.gameObject.Active(false);
        }
    }
}
