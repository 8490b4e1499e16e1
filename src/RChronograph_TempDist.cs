/*
 * Drives the temperature and distance gauges shown in a 3D scene: dragging a touch over either
 * fluid plane resizes that plane and writes the matching entry. Each gauge maps the fluid's top y
 * linearly onto its value, using a fixed base and a full-scale height. The planes are hidden at
 * start and shown only while the tab is selected. At that point this tab's camera replaces the
 * package main camera.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Air"),
 RAtt(ERAtt.Description, "Air Temperature and shooting distance"),
 ]
public class RChronograph_TempDist : RTab
{
    public GameObject mainCamera;
    public GameObject TempPlane;
    public GameObject TempFluidPlane;
    public GameObject DistPlane;
    public GameObject DistFluidPlane;
    public float temperature_F
    {
        // Fahrenheit from the Celsius-labelled entry: the default 15.5 gives 59.9.
        get { return (Temperature.w * 1.8f + 32); }
    }
    [HideInInspector]
    [RAtt(ERAtt.Name, "T"),
     RAtt(ERAtt.Description, "Air temperature"),
     RAtt(ERAtt.Unit, "^o_C"),
     RAtt(ERAtt.Val, "15.5"),
     RAtt(ERAtt.Format, "0"),
    ]
    public REntryFloat Temperature;
    [HideInInspector]
    [RAtt(ERAtt.Name, "Dist"),
     RAtt(ERAtt.Description, "Distance to target"),
     RAtt(ERAtt.Val, "18"),
     RAtt(ERAtt.Format, "0"),
     RAtt(ERAtt.Unit, "m "),
    ]
    public REntryFloat Distance;
    public float distance_ft
    {
        // Uses the entry's implicit float value; the default 18 gives about 59.06.
        get { return Distance * 3.28084f; }
    }
    public override void StartGui()
    {
        base.StartGui();

        DistPlane.Active(false);
        DistFluidPlane.Active(false);

        TempPlane.Active(false);
        TempFluidPlane.Active(false);
    }

    public override void UpdateGui()
    {
        base.UpdateGui();
        if (IsSelected())
        {
            // Only a moving first touch drags; mouse input is ignored in this tab.
            bool allow = (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved);
            if (allow)
            {
                Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // The temperature gauge is tested first, so a hit within 1 unit of both
                    // planes' x only moves the temperature.
                    if ((hit.point.x - TempFluidPlane.transform.position.x).Abs() < 1f)
                    {
                        Vector3 tfpos = TempFluidPlane.transform.position;
                        float min = -3.762395f;
                        // The fluid top is floored at the base -3.762395 but not capped; the
                        // plane's centre sits halfway between base and top.
                        float max = Mathf.Max(hit.point.y, min);
                        TempFluidPlane.transform.position = new V3(tfpos.x, (min + max) / 2, tfpos.z);
                        TempFluidPlane.transform.localScale = new V3(TempFluidPlane.transform.localScale.x,
                                                                    TempFluidPlane.transform.localScale.y,
                                                                    (max - min) / (0.8423741f - min) * 0.4620817f);
                        // A top at the base gives -40 and a top at 0.8423741 gives 16, a span of
                        // 56; a top halfway, at about -1.46, gives -12.
                        Temperature.w = (max - min) / (0.8423741f - min) * 56f - 40f;
                    }
                    else if ((hit.point.x - DistFluidPlane.transform.position.x).Abs() < 1f)
                    {
                        Vector3 tfpos = DistFluidPlane.transform.position;
                        float min = 4.107677f;
                        // Here the base 4.107677 lies above the clamped range, so the fluid
                        // extends downward from it.
                        float max = hit.point.y.Clamp(-4.085375f, 2.461576f);
                        DistFluidPlane.transform.position = new V3(tfpos.x, (min + max) / 2, tfpos.z);
                        DistFluidPlane.transform.localScale = new V3(DistFluidPlane.transform.localScale.x,
                                                                    DistFluidPlane.transform.localScale.y,
                                                                    (max - min) / (2.461576f - min) * 0.163525f);
                        // The fraction grows as the top moves down: at 2.461576 it is 1 (distance
                        // 20), and at -4.085375 it is about 4.977 (distance about 99.5).
                        Distance.v = (max - min) / (2.461576f - min) * 20f;
                    }
                }
            }
        }
    }

    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected)
        {
            // Selecting hides the terrain, the character controller and the old main camera, then
            // makes this tab's camera the package main camera at (0, 0, -30); deselecting only
            // hides the gauges.
            Pkg.terrain.gameObject.Active(false);
            Pkg.characterController.Active(false);
            Pkg.mainCamera.Active(false);
            mainCamera.Active(true);
            Pkg.mainCamera = mainCamera;
            Pkg.mainCamera.transform.position = new V3(0, 0, -30);
        }
        DistPlane.Active(selected);
        DistFluidPlane.Active(selected);
        TempPlane.Active(selected);
        TempFluidPlane.Active(selected);
    }
}
