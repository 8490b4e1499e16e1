/*
 * Defines the soil nail testing tab, which owns the design, test, creep movement, creep rate and
 * report parts. It can show only while a project is selected, and both unit conversions call
 * CalcAxis after the base conversion. Selecting the tab redraws its parts.
 */
using LorriMex;
using System;
using UnityEngine;
using ZaldeZa.Demo;
[Serializable]
[RAtt(ERAtt.Name, "Testing", 
      ERAtt.Description, "Soil nail verification and proof testing tab (click tab to hide or show user interface)")]
public class SNProof : RTab
{
    public SNProof_Design Design;
    public SNProof_Test Test;
    public SNProof_CreepMovement CreepMovement;
    public SNProof_CreepRate CreepRate;
    public SNProof_Report Report;

    public GameObject ScreenPlane, FloorPlane;
    public RMinMax minMax;
    public Material palette;

    public override bool CanShow
    {
        get
        {
            return Pkg.tcp.ProjectSelected;
        }
    }

    public override ERModule ModuleType
    {
        get
        {
            return ERModule.SNProof;
        }
    }    

    public override void ConvertToSI()
    {
        base.ConvertToSI();
        CalcAxis();
    }

    public override void ConvertToUS()
    {
        base.ConvertToUS();
        CalcAxis();
    }

    public override void Load()
    {       
        OnDestroy();
        base.Load();
    }

    public override void SelectionChanged(bool selected)
    {        
        base.SelectionChanged(selected);
        // On selection the drawing is centred first, then every child transform is switched to
        // match the selection state.
        if (selected)
			Test.CenterDrawing ();
        foreach (Transform t in transform)
            t.gameObject.Active(selected);
        // Recalculation runs only on selection, in this order: the test results, then the test
        // axis and graph, then the creep movement and creep rate graphs.
        if (selected)
        {
            Test.Calc();
            Test.CalcAxis();
            Test.CalcGraph();
            CreepMovement.CalcGraph();
            CreepRate.CalcGraph();
        }
           
    }
}
