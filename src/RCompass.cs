/*
 * Groups the digital compass data view and the Brunton compass view as child tabs, and moves the
 * main camera to (0, 0, -100) each time this tab becomes selected, after the base selection
 * handling.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Compass", ERAtt.Description, "Digital Compass")]
public class RCompass : RTab
{
  public RCompass_Data CompassData;  // + Data for digital compass
  public RCompass_Brunton CompassBrunton;  // + Brunton Compass

  //- Const

  public RCompass()
  {
  }

  //- Base

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);
      
    if(selected)
    {
      Pkg.mainCamera.transform.position = new V3(0, 0, -100);
    }
  }
}
