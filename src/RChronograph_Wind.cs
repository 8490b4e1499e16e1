/*
 * Lets the user set wind speed and direction on a windsock. Dragging right of x 98.8 turns the
 * sock toward the pointer, and dragging elsewhere tilts it, with the tilt angle mapped linearly to
 * a speed from 0 to 50. SetWindSpeed applies the same map in reverse for typed values and presets,
 * and stores the tilt in windAngle. wind_fps combines the heading and the speed into one number.
 * Selecting the tab turns on the terrain and character controller and sets up this tab's camera
 * and rotator.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Wind"),
 RAtt(ERAtt.Description, "Wind speed and direction"),
 ]
public class RChronograph_Wind : RTab
{
    public GameObject mainCamera;
    public GameObject CameraTop;
    public GameObject CameraFront;
    public GameObject WindSock;
    public GameObject Sock;
    public GameObject ArcheryTarget;

    /// <summary>
    /// Scales WindSpeed.w by SinDeg of the sock's local y angle, which the heading drag sets, and
    /// by 3.28084; with SinDeg giving 0.5 and w at 10, the result is about 16.4.
    /// </summary>
    public float wind_fps
    {
        get
        {
            V3 angles = Sock.transform.localEulerAngles;
            float A = angles.y;
            float sinA = A.SinDeg();
            return sinA * WindSpeed.w * 3.28084f;
        }
    }

    [HideInInspector]
    [RAtt(ERAtt.Name, "Wind"),
     RAtt(ERAtt.DescriptionUS, "Wind speed in miles/hr"),
     RAtt(ERAtt.Description, "Wind speed in km/hr"),
     RAtt(ERAtt.Val, "0"),
    RAtt(ERAtt.Unit, "kph"),
     RAtt(ERAtt.Format, "0"),
    ]
    public REntryFloat WindSpeed;

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == WindSpeed)
        {
            // Typed speeds go through SetWindSpeed so the sock's tilt follows.
            SetWindSpeed(WindSpeed.v);
        }
        base.ValueChanged(entry, prevVal, save);
    }
    /// <summary>
    /// Read by ShowIf: presets 35 to 50 carry IsUS with false, and 0 to 30 have no ShowIf.
    /// </summary>
    public bool IsUS { get { return U.IsUS; } }
    [HideInInspector]
    [RAtt(ERAtt.Name, "0"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed0;
    [HideInInspector]
    [RAtt(ERAtt.Name, "5"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed5;
    [HideInInspector]
    [RAtt(ERAtt.Name, "10"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed10;
    [HideInInspector]
    [RAtt(ERAtt.Name, "15"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed15;
    [HideInInspector]
    [RAtt(ERAtt.Name, "20"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed20;
    [HideInInspector]
    [RAtt(ERAtt.Name, "25"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed25;
    [HideInInspector]
    [RAtt(ERAtt.Name, "30"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
    ]
    public REntryMethod Method_WindSpeed30;
    [HideInInspector]
    [RAtt(ERAtt.Name, "35"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_WindSpeed35;
    [HideInInspector]
    [RAtt(ERAtt.Name, "40"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_WindSpeed40;
    [HideInInspector]
    [RAtt(ERAtt.Name, "45"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_WindSpeed45;
    [HideInInspector]
    [RAtt(ERAtt.Name, "50"),
     RAtt(ERAtt.Description, "Wind speed"),
     RAtt(ERAtt.Unit, "kph"),
     RAtt(ERAtt.ShowIf, "IsUS", false),
    ]
    public REntryMethod Method_WindSpeed50;

    /// <summary>
    /// Each preset passes its literal speed to SetWindSpeed.
    /// </summary>
    public void WindSpeed0() { SetWindSpeed(0); }
    public void WindSpeed5() { SetWindSpeed(5); }
    public void WindSpeed10() { SetWindSpeed(10); }
    public void WindSpeed15() { SetWindSpeed(15); }
    public void WindSpeed20() { SetWindSpeed(20); }
    public void WindSpeed25() { SetWindSpeed(25); }
    public void WindSpeed30() { SetWindSpeed(30); }
    public void WindSpeed35() { SetWindSpeed(35); }
    public void WindSpeed40() { SetWindSpeed(40); }
    public void WindSpeed45() { SetWindSpeed(45); }
    public void WindSpeed50() { SetWindSpeed(50); }

    public void SetWindSpeed(float speed)
    {
        V3 eulrs = Sock.transform.localEulerAngles;
        // Linear map from speed to tilt: 0 gives -45, 20 gives -15, 50 gives 30; unlike the drag
        // path, speeds outside 0 to 50 are not clamped.
        windAngle = speed * 75f / 50f - 45f;
        WindSpeed.v = speed;
        eulrs.z = windAngle;
        Sock.transform.localEulerAngles = eulrs;

    }
    /// <summary>
    /// Screen y of the mouse on the previous frame, used to turn an absolute position into a
    /// per-frame delta.
    /// </summary>
    float mouseY;
    /// <summary>
    /// Last tilt in degrees, written by both SetWindSpeed and the drag.
    /// </summary>
    float windAngle;
    public override void UpdateGui()
    {
        base.UpdateGui();
        if (IsSelected())
        {
            bool allow = Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved);
            if (allow)
            {
                V3 eulrs = Sock.transform.localEulerAngles;
                // Rays come from CameraTop, not mainCamera, so the pointer is tested against the
                // top view.
                Ray ray = Input.GetMouseButton(0) ?
                    CameraTop.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition) :
                    CameraTop.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Hits with z at or beyond 111 are ignored; inside that band, x separates
                    // heading control (right of 98.8) from tilt control.
                    if (hit.point.z < 111)
                    {
                        if (hit.point.x > 98.8f)
                        {
                            // The heading is the XZ angle from the sock to the hit point, negated
                            // into the y rotation.
                            float angle = (hit.point.ToV2XZ() - Sock.transform.position.ToV2XZ()).ATanDeg();
                            Sock.transform.localEulerAngles = new V3(eulrs.x, -angle, eulrs.z);
                        }
                        else
                        {
                            // On the press frame mouseY is reset, so the first delta is zero
                            // rather than a jump from a stale position.
                            if (Input.GetMouseButtonDown(0))
                            {
                                mouseY = Input.mousePosition.y;
                            }
                            // A touch supplies its own frame delta; for the mouse, mouseY is then
                            // moved to the current y so the next frame's dy is measured from this
                            // one.
                            float dy = Input.GetMouseButton(0) ? Input.mousePosition.y - mouseY : Input.GetTouch(0).deltaPosition.y;
                            mouseY = Input.GetMouseButton(0) ? Input.mousePosition.y : 0;
                            // At 0.1 degree per pixel, a 100-pixel drag adds 10.
                            windAngle = eulrs.z + dy * 0.1f;
                            // Euler z comes back in 0 to 360, so for example 330 becomes -30
                            // before clamping to -45 to 30.
                            if (windAngle > 180) windAngle -= 360;
                            windAngle = windAngle.Clamp(-45, 30);

                            Sock.transform.localEulerAngles = new V3(eulrs.x, eulrs.y, windAngle);

                            // Inverse of SetWindSpeed's map: -45 gives 0, -30 gives 10, 30 gives
                            // 50.
                            WindSpeed.v = ((windAngle + 45f) / 75f * 50f);
                        }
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
            // Unlike the gauge tabs, this one enables the terrain and character controller, places
            // the controller at (100, 1.04, 90), and enables the walker and a camera rotator with
            // firing disabled.
            Pkg.terrain.gameObject.Active(true);
            Pkg.characterController.Active(true);

            Pkg.mainCamera.Active(false);
            mainCamera.Active(true);
            Pkg.mainCamera = mainCamera;
            Pkg.characterController.transform.position = new V3(100, 1.04f, 90);
            Pkg.cameraWalker.enabled = true;
            // The rotator is fetched from the camera just assigned to Pkg.mainCamera, so that
            // camera must carry an RSE_CameraRotator; otherwise GetComponent returns null and the
            // next line throws.
            Pkg.cameraRotator = Pkg.mainCamera.GetComponent<RSE_CameraRotator>();
            Pkg.cameraRotator.enabled = true;
            Pkg.cameraRotator.AllowFire = false;

            mainCamera.Active(false);
        }
        // The top and front cameras, the sock and the target are shown only while selected; this
        // class has no StartGui to hide them earlier.
        CameraTop.Active(selected);
        CameraFront.Active(selected);
        WindSock.Active(selected);
        ArcheryTarget.Active(selected);

    }
}
