/*
 * Shows one gauge whose fluid plane both displays and sets the Temperature entry. SetTemperature
 * maps a value onto the plane's top, and UpdateGui does the inverse when a mouse or touch drag
 * hits near the plane, so the two formulas must stay matched. The preset methods and the
 * ValueChanged hook all go through SetTemperature, and the preset entries are shown or hidden
 * through IsUS. As in the other gauge tabs, selecting swaps in this tab's camera and shows the
 * planes.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Temp"),
 RAtt(ERAtt.Description, "Air Temperature"),
 ]
public class RChronograph_Temperature : RTab
{
    public GameObject mainCamera;
    public GameObject TempPlane;
    public GameObject TempFluidPlane;
    public float temperature_F
    {
        get { return (Temperature.w * 1.8f + 32); }
    }
    public float temperature_C
    {
        // Treats the entry's w as Fahrenheit: 68 gives 20.
        get { return (Temperature.w - 32) / 1.8f; }
    }

    [HideInInspector]
    [RAtt(ERAtt.Name, "T"),
     RAtt(ERAtt.Description, "Air temperature"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.Val, "15.5"),
     RAtt(ERAtt.Format, "0"),
    ]
    public REntryFloat Temperature;

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Typed edits reposition the fluid plane before the base handler runs.
        if (entry == Temperature)
        {
            SetTemperature(Temperature.v);
        }
        base.ValueChanged(entry, prevVal, save);
    }
    /// <summary>
    /// Presets 50 to 100 carry ShowIf on IsUS with true; 35, 25, 15, 10, 5 and 0 carry it with
    /// false; 40, 30 and 20 have none, so they appear in both unit modes.
    /// </summary>
    [HideInInspector]
    [RAtt(ERAtt.Name, "100"),
     RAtt(ERAtt.DescriptionUS, "100^o_ F"),
     RAtt(ERAtt.Description, "100^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp100;
    [HideInInspector]
    [RAtt(ERAtt.Name, "90"),
     RAtt(ERAtt.DescriptionUS, "90^o_ F"),
     RAtt(ERAtt.Description, "90^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp90;
    [HideInInspector]
    [RAtt(ERAtt.Name, "80"),
     RAtt(ERAtt.DescriptionUS, "80^o_ F"),
     RAtt(ERAtt.Description, "80^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp80;
    [HideInInspector]
    [RAtt(ERAtt.Name, "70"),
     RAtt(ERAtt.DescriptionUS, "70^o_ F"),
     RAtt(ERAtt.Description, "70^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp70;
    [HideInInspector]
    [RAtt(ERAtt.Name, "60"),
     RAtt(ERAtt.DescriptionUS, "60^o_ F"),
     RAtt(ERAtt.Description, "60^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp60;
    [HideInInspector]
    [RAtt(ERAtt.Name, "50"),
     RAtt(ERAtt.DescriptionUS, "50^o_ F"),
     RAtt(ERAtt.Description, "50^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", true),
    ]
    public REntryMethod Method_Temp50;
    [HideInInspector]
    [RAtt(ERAtt.Name, "40"),
     RAtt(ERAtt.DescriptionUS, "40^o_ F"),
     RAtt(ERAtt.Description, "40^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
    ]
    public REntryMethod Method_Temp40;
    [HideInInspector]
    [RAtt(ERAtt.Name, "35"),
     RAtt(ERAtt.DescriptionUS, "35^o_ F"),
     RAtt(ERAtt.Description, "35^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp35;
    [HideInInspector]
    [RAtt(ERAtt.Name, "30"),
     RAtt(ERAtt.DescriptionUS, "30^o_ F"),
     RAtt(ERAtt.Description, "30^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
    ]
    public REntryMethod Method_Temp30;
    [HideInInspector]
    [RAtt(ERAtt.Name, "25"),
     RAtt(ERAtt.DescriptionUS, "25^o_ F"),
     RAtt(ERAtt.Description, "25^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp25;
    [HideInInspector]
    [RAtt(ERAtt.Name, "20"),
     RAtt(ERAtt.DescriptionUS, "20^o_ F"),
     RAtt(ERAtt.Description, "20^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
    ]
    public REntryMethod Method_Temp20;
    [HideInInspector]
    [RAtt(ERAtt.Name, "15"),
     RAtt(ERAtt.DescriptionUS, "15^o_ F"),
     RAtt(ERAtt.Description, "15^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp15;
    [HideInInspector]
    [RAtt(ERAtt.Name, "10"),
     RAtt(ERAtt.DescriptionUS, "10^o_ F"),
     RAtt(ERAtt.Description, "10^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp10;
    [HideInInspector]
    [RAtt(ERAtt.Name, "5"),
     RAtt(ERAtt.DescriptionUS, "5^o_ F"),
     RAtt(ERAtt.Description, "5^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp5;
    [HideInInspector]
    [RAtt(ERAtt.Name, "0"),
     RAtt(ERAtt.DescriptionUS, "0^o_ F"),
     RAtt(ERAtt.Description, "0^o_ C"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_Temp0;
    /// <summary>
    /// Read by the ShowIf attributes of the preset entries.
    /// </summary>
    public bool IsUS { get { return U.IsUS; } }
    /// <summary>
    /// Each preset passes its literal number unchanged to SetTemperature.
    /// </summary>
    public void Temp100() { SetTemperature(100); }
    public void Temp90() { SetTemperature(90); }
    public void Temp80() { SetTemperature(80); }
    public void Temp70() { SetTemperature(70); }
    public void Temp60() { SetTemperature(60); }
    public void Temp50() { SetTemperature(50); }
    public void Temp40() { SetTemperature(40); }
    public void Temp35() { SetTemperature(35); }
    public void Temp30() { SetTemperature(30); }
    public void Temp25() { SetTemperature(25); }
    public void Temp20() { SetTemperature(20); }
    public void Temp15() { SetTemperature(15); }
    public void Temp10() { SetTemperature(10); }
    public void Temp5() { SetTemperature(5); }
    public void Temp0() { SetTemperature(0); }

    /// <summary>
    /// Inverse of the drag formula in UpdateGui: t = 16 puts the top at 0.8423741 with the full
    /// z-scale 0.4620817, t = -40 collapses the plane to zero height at the base, and t = -12 gives
    /// a top of about -1.46 and half scale.
    /// </summary>
    public void SetTemperature(float temp)
    {
        Vector3 tfpos = TempFluidPlane.transform.position;
        float min = -3.762395f;

        // v is assigned before w is read, so the gauge is drawn from w as it stands after this
        // assignment.
        Temperature.v = temp;
        float t = Temperature.w;
        // There is no clamping here, so t outside -40 to 16 puts the top beyond the gauge range.
        float max = (t + 40f) * (0.8423741f - min) / 56f + min;
        TempFluidPlane.transform.position = new V3(tfpos.x, (min + max) / 2, tfpos.z);
        TempFluidPlane.transform.localScale = new V3(TempFluidPlane.transform.localScale.x,
                                                    TempFluidPlane.transform.localScale.y,
                                                    (max - min) / (0.8423741f - min) * 0.4620817f);
    }
    
    public override void StartGui()
    {
        base.StartGui();

        // The gauge planes stay hidden until SelectionChanged shows them.
        TempPlane.Active(false);
        TempFluidPlane.Active(false);
    }
    
    public override void UpdateGui()
    {
        base.UpdateGui();
        if (IsSelected())
        {
            // Either a held mouse button or a moving first touch drags; the mouse wins when both
            // are present.
            bool allow = Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved);
            if (allow)
            {
                Ray ray = Input.GetMouseButton(0) ?
                    mainCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition) :
                    mainCamera.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if ((hit.point.x - TempFluidPlane.transform.position.x).Abs() < 1f)
                    {
                        Vector3 tfpos = TempFluidPlane.transform.position;
                        float min = -3.762395f;
                        // Floored only at the base, as in the TempDist gauge, and mapped onto the
                        // same -40 to 16 span that SetTemperature inverts.
                        float max = Mathf.Max(hit.point.y, min);
                        TempFluidPlane.transform.position = new V3(tfpos.x, (min + max) / 2, tfpos.z);
                        TempFluidPlane.transform.localScale = new V3(TempFluidPlane.transform.localScale.x,
                                                                    TempFluidPlane.transform.localScale.y,
                                                                    (max - min) / (0.8423741f - min) * 0.4620817f);
                        Temperature.w = (max - min) / (0.8423741f - min) * 56f - 40f;
                    }
                }
            }
        }
    }

   public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        // Same camera swap as the TempDist tab: the terrain and character controller are hidden
        // and this tab's camera is placed at (0, 0, -30).
        if (selected)
        {
            Pkg.terrain.gameObject.Active(false);
            Pkg.characterController.Active(false);
            Pkg.mainCamera.Active(false);
            mainCamera.Active(true);
            Pkg.mainCamera = mainCamera;
            Pkg.mainCamera.transform.position = new V3(0, 0, -30);
        }
        TempPlane.Active(selected);
        TempFluidPlane.Active(selected);
    }
}
