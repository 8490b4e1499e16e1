/*
 * Simulates a mat as balls joined by springs, using a distinct element method, and draws the
 * result as spheres, link arrows and a coloured mesh. The elements are built by a coroutine the
 * first time the tab is drawn unbuilt. Each UpdateGui call first derives the Location range from
 * the support walls. It then handles P plus mouse picking, which pulls the nearest element, and
 * starts one step coroutine. That coroutine runs Iterations explicit integration steps, breaking
 * over-stretched springs, and then pushes positions, colours and tension UVs into the visuals. The
 * flag inRunDemStep keeps a second step from starting while one is still spread over frames.
 */
using UnityEngine;
using System;
using System.Collections;
using LorriMex;

[Serializable]
[RAtt( ERAtt.Name, "Mat", ERAtt.Description, "Module for distinct element method simulation of ArmorMax mat" )]
public partial class USnap_Levee_DEM_Mat_Segment : RTab {

    /// <summary>
    /// Each entry below is exposed to the tab UI through its attribute; entries that hold values
    /// can be read directly as bool, int or float because of the casts used elsewhere.
    /// </summary>
    [RAtt( ERAtt.Name, "A", ERAtt.Description, "Simulation active", ERAtt.Val, true )]
    [HideInInspector]
    public REntryBool MeshActive;

    [RAtt( ERAtt.Name, "Location", ERAtt.Description, "Location of mat segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.MinMaxUS, -100, -100, 100, 100, ERAtt.ValUS, "-20~20x0~10", ERAtt.SliderStyle, ERSliderStyle.Long )]
    [HideInInspector]
    public REntryV2Range Location;

    [RAtt( ERAtt.Name, "Resolution", ERAtt.Description, "Distance between method elements", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Slider, ERAtt.ValUS, 1, ERAtt.MinMaxUS, 0.01, 2 )]
    [HideInInspector]
    public REntryFloat Resolution;

    [RAtt( ERAtt.Name, "Iterations", ERAtt.Description, "Number of iterations run for each method update", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 1000 )]
    [HideInInspector]
    public REntryInt Iterations;

    /// <summary>
    /// Shown in microseconds: ValueChanged keeps it equal to TimeStep × Iterations × 1,000,000.
    /// </summary>
    [HideInInspector]
    [RAtt( ERAtt.Name, "Update Time", ERAtt.Description, "Time between method updates", ERAtt.Unit, "{m}s", ERAtt.Format, "0.0", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 1000 )]
    public REntryFloat UpdateTime;

    [RAtt( ERAtt.Name, "Run Time", ERAtt.Description, "Run time of method simulation since last build", ERAtt.Unit, "s", ERAtt.ReadOnly, ERAtt.Format, "0.000" )]
    [HideInInspector]
    public REntryFloat TotalRunTime;

    [RAtt( ERAtt.Name, "Hit Time", ERAtt.Description, "Run time of method simulation since last displacement was applied", ERAtt.Unit, "ms", ERAtt.ReadOnly, ERAtt.Format, "0.000" )]
    [HideInInspector]
    public REntryFloat CurrentRunTime;

    [RAtt( ERAtt.Name, "Build", ERAtt.Description, "Build 2D distinct element model" )]
    [HideInInspector]
    public REntryMethod Method_BuildElements;

    [RAtt( ERAtt.Name, "Elements", ERAtt.Description, "Display a sphere at each element", ERAtt.Val, true )]
    [HideInInspector]
    public REntryBool ShowElements;

    [RAtt( ERAtt.Name, "Radius", ERAtt.Description, "Display radius of each spherical element", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Slider, ERAtt.ValUS, 1, ERAtt.MinMaxUS, 0.01, 2, ERAtt.ShowIf, "ShowElements", true )]
    [HideInInspector]
    public REntryFloat ElementRadius;

    [HideInInspector]
    [RAtt( ERAtt.Name, "Palette", ERAtt.Description, "Resolution of display palette", ERAtt.Format, "0.0000", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0.0001, 0.1 )]
    public REntryFloat PaletteScale;

    [RAtt( ERAtt.Name, "Links", ERAtt.Description, "Display an arrow at each element link", ERAtt.Val, true )]
    [HideInInspector]
    public REntryBool ShowArrows;

    [HideInInspector]
    [RAtt( ERAtt.Name, "Mesh", ERAtt.Description, "Display surface model mesh", ERAtt.Val, true )]
    public REntryBool ShowMesh;

    /// <summary>
    /// Set true while a build is running.
    /// </summary>
    private bool InBuildElements;
    /// <summary>
    /// While false, DrawGui2 starts a build on every draw, and RunDemStep_Coroutine does nothing.
    /// </summary>
    private bool IsBuilt;

    public RElements Elements;

    public Material palette;
    float tilt;

    /// <summary>
    /// Simulated seconds since the last mouse pull; it is shown in milliseconds through
    /// CurrentRunTime.
    /// </summary>
    float currentRunTime;
    float totalRunTime;

    System.Collections.Generic.List<USnap_Nails_Nail> nails;
    bool leftMouseDrag;
    bool leftMouseClick;
    /// <summary>
    /// Left button state from the previous event, used to detect the frame the button goes down.
    /// </summary>
    bool leftMouse0;
    V3 clickP;
    /// <summary>
    /// Element pulled by the mouse; every iteration re-applies its offset until it is cleared.
    /// </summary>
    RTetraElement clickedElement;

    /// <summary>
    /// Walks up the parent tabs; each accessor yields null if any ancestor is missing or of another
    /// type.
    /// </summary>
    public USnap_Levee_DEM_Mat Levee_DEM_Mat { get { return ParentTab as USnap_Levee_DEM_Mat; } }
    public USnap_Levee_DEM Levee_DEM { get { return Levee_DEM_Mat == null ? null : Levee_DEM_Mat.ParentTab as USnap_Levee_DEM; } }
    public USnap_Levee Levee { get { return Levee_DEM == null ? null : Levee_DEM.ParentTab as USnap_Levee; } }
    public USnap LSnap { get { return Levee == null ? null : Levee.ParentTab as USnap; } }
    public USnap_Supports Supports { get { return LSnap == null ? null : LSnap.Supports; } }

    public override void DrawGui2() {
        base.DrawGui2();
        if ( !IsBuilt ) {
            BuildElements();
        }
    }

    public void BuildElements() {
        StartCoroutine( BuildElements_Coroutine() );
    }

    /// <summary>
    /// Resets the tilt value whenever the GUI starts.
    /// </summary>
    public override void StartGui() {
        base.StartGui();
        tilt = 0;
    }

    /// <summary>
    /// Adds one element at position, sized from Elements.Resolution, and always returns true. The
    /// mass is a sphere volume times 1.35 times weight: Resolution 1 gives Radius 0.5 and Mass ≈
    /// 0.5236 × 1.35 ≈ 0.707. Stiffness scales with modulus × π × R / 4, and tension strength with
    /// strength × π × R².
    /// </summary>
    protected bool AddNewElement( V3 position, float modulus, float strength, float weight, float cor ) {

        var Radius = Elements.Resolution / 2;
        var Mass = Radius * Radius * Radius * 4 * Mathf.PI / 3 * 1.35f;
        var index = Elements.GetNearestIndex( position );

        var e = new RTetraElement() {
            Index = index,
            Ball = new RBallElement() {
                Radius = Radius,
                Spring = new RSpringElement() {
                    Springs = new RSprings(),
                    BackSprings = new RSprings(),
                },
                Location = position,
                Color = Color.green,
                Dem = new RDemElement() {
                    Elements = Elements,
                    Stiffness = modulus * Mathf.PI * Radius / 4,
                    TensionStrength = strength * Mathf.PI * Radius.Sqr(),
                    Mass = weight * Mass,
                    VelocityConstraint = new V3i( 1 ),
                    AngularVelocityConstraint = new V3i( 1 ),
                    Restitution = cor,
                },
            },
        };

        // En is minus the log of the restitution, and the damping is derived from it for a linear
        // spring-dashpot. With cor = 1, En is 0, so there is no damping; a smaller cor gives
        // heavier damping.
        e.Ball.Dem.En = -e.Ball.Dem.Restitution.Ln();
        e.Ball.Dem.Damping = 2 * e.Ball.Dem.En * ( e.Ball.Dem.Stiffness * e.Ball.Dem.Mass / ( Mathf.PI.Sqr() + e.Ball.Dem.En.Sqr() ) ).Sqrt();

        // Back references let the ball, spring and DEM parts reach their owning element.
        e.Ball.Dem.Parent = e.Ball.Spring.Parent = e.Ball.Parent = e;

        if ( ShowElements ) {
            e.Ball.Sphere = Pkg.DrawSphere( e.Ball.Sphere, transform, position, ElementRadius, Color.yellow, 0 );
            e.Ball.Sphere.Active( ShowElements );
        }

        Elements.Add( e );
        return true;
    }

    /// <summary>
    /// Returns before the base handler while nothing is built. Iterations and UpdateTime are kept
    /// consistent through TimeStep. For example, with TimeStep 1e-5 a change to UpdateTime 250
    /// gives round(250 / 10) = 25 iterations, and UpdateTime is then snapped back to the exact 250.
    /// </summary>
    public override void ValueChanged( REntry entry = null, object prevVal = null, bool save = false ) {
        if ( Elements == null ) {
            return;
        } else if ( entry == ShowArrows ) {
            foreach ( var e in Elements ) {
                foreach ( var m in e.Ball.Spring.Springs ) {
                    m.Dem.Arrow.Active( ShowArrows );
                }
            }
        } else if ( entry == ShowElements ) {
            foreach ( var e in Elements ) {
                if ( e.Ball.Sphere != null ) e.Ball.Sphere.Active( ShowElements );
            }
        } else if ( entry == ElementRadius ) {
            foreach ( var e in Elements ) {
                if ( e.Ball.Sphere != null ) e.Ball.Sphere.transform.localScale = new V3( ElementRadius );
            }
        } else if ( entry == ShowMesh ) {
            Elements.tetraMesh.Active( ShowMesh );
        } else if ( save && entry == Resolution ) {
            BuildElements();
        } else if ( entry == Iterations && Elements != null ) {
            UpdateTime.w = Elements.TimeStep * (int)Iterations * 1000000;
        } else if ( entry == UpdateTime && Elements != null ) {
            Iterations.v = Mathf.Max( 1, ( (float)UpdateTime / ( Elements.TimeStep * 1000000 ) ).Round() );
            UpdateTime.w = Elements.TimeStep * (int)Iterations * 1000000;
        }

        base.ValueChanged( entry, prevVal, save );
    }

    /// <summary>
    /// Visuals are visible only when their toggle is on and the tab is selected.
    /// </summary>
    public override void SelectionChanged( bool selected ) {

        base.SelectionChanged( selected );

        if ( Elements != null ) {
            Elements.tetraMesh.Active( ShowMesh && selected );
            foreach ( var e in Elements ) {
                if ( e.Ball.Sphere != null ) e.Ball.Sphere.Active( ShowElements && selected );
                foreach ( var m in e.Ball.Spring.Springs ) {
                    m.Dem.Arrow.Active( ShowArrows && selected );
                }
            }
        }
    }

    System.Collections.Generic.List<USnap_ArmorMax> supports;
    public override void UpdateGui() {
        base.UpdateGui();

        if ( IsNotSelected() ) {
            return;
        }

        // Runs once, when the support tab count is one more than the wall count. x spans each
        // matching wall's X range, y runs from 0 to the largest wall Width.
        if ( supports == null && Supports != null && Supports.tabs.Count - 1 == Supports.Settings.Walls.Length ) {

            supports = new System.Collections.Generic.List<USnap_ArmorMax>();
            Location.min = new V2( float.PositiveInfinity );
            Location.max = new V2( float.NegativeInfinity );

            for ( int i = 0; i < Supports.Settings.Walls.Length; i++ ) {
                USnap_Supports_Support wall = Supports.Settings.Wall( i );
                USnap_ArmorMax support = Supports.tabs.Find( ( RTab a ) => a.Name == wall.ID.v ) as USnap_ArmorMax;
                if ( support != null ) {
                    supports.Add( support );
                    RMath.SetMin( ref Location.min.v.x, support.wall.X.v.x );
                    RMath.SetMax( ref Location.max.v.x, support.wall.X.v.y );
                    Location.min.y = 0;
                    RMath.SetMax( ref Location.max.v.y, support.wall.Width.v );
                }
            }

            // If no wall matched, min stays at +∞ and max at −∞, so supports is reset and the scan
            // retries next frame.
            if ( Location.min.x > Location.max.x ) {
                supports = null;
            } else {
                Write( "Location = ", Location.min, " -> ", Location.max );
            }
        }

        if ( Elements == null ) {
            return;
        }

        // A step still spread over frames blocks input handling and a new step.
        if ( inRunDemStep ) {
            return;
        }

        var E = Pkg.currentEvent;
        if ( E != null ) {
            // True only on the event where the left button goes from up to down.
            leftMouseClick = LeftMouse && !leftMouse0;
            leftMouse0 = LeftMouse;
            // Picking requires no active GUI control, a mouse button and the P key; only the left
            // button actually selects.
            if ( GUIUtility.hotControl == 0 && ( LeftMouse || RightMouse ) ) {
                if ( Input.GetKey( KeyCode.P ) ) {
                    Vector2 mousepos = E.mousePosition;
                    Camera camera = Pkg.mainCamera.GetComponent<Camera>();
                    // Event mouse y counts from the top, while ScreenPointToRay expects y from the
                    // bottom.
                    mousepos.y = camera.pixelHeight - mousepos.y;
                    Ray mouseray = camera.ScreenPointToRay( mousepos );
                    RaycastHit hit;
                    // Layer mask 1 restricts the ray to Unity's Default layer.
                    var col = Physics.Raycast( mouseray, out hit, float.PositiveInfinity, 1 );
                    V3 p = col ? (V3)hit.point : V3.zero;
                    bool found = false;

                    if ( col ) {
                        if ( leftMouseClick ) {
                            clickP = p;
                            found = true;
                            leftMouseDrag = true;
                        } else if ( LeftMouse && leftMouseDrag ) {
                            clickP = p;
                            found = true;
                        }

                        if ( found ) {

                            found = false;
                            var id = Elements.GetNearestIndex( clickP );
                            var p0 = Elements[id];

                            // Offsets the nearest element by 0.1 in y and z from Location1, and
                            // restarts the hit timer.
                            p0.Ball.Location = p0.Ball.Dem.Location1 + new V3( 0f, 1, 1 ) * 0.1f;

                            CurrentRunTime.w = 0f;
                            currentRunTime = 0;
                            clickedElement = p0;
                        }
                    }
                }

            } else {
                // Releases the pulled element when no button is down or a GUI control is active.
                clickedElement = null;
            }

            if ( !LeftMouse ) {
                leftMouseDrag = false;
            }
        }

        RunDemStep();
    }

    void RunDemStep() {
        StartCoroutine( RunDemStep_Coroutine() );
    }

    bool inRunDemStep;
    float maxForce;
    /// <summary>
    /// Each iteration clears forces, re-pins the pulled element, accumulates spring and gravity
    /// forces, and then integrates. Velocity is updated before position, so the position uses the
    /// new velocity.
    /// </summary>
    IEnumerator RunDemStep_Coroutine() {
        if ( IsBuilt && !inRunDemStep ) {
            inRunDemStep = true;
            for ( int i = 0, I = Iterations; i < I; i++ ) {
                foreach ( var e in Elements ) {
                    e.Ball.Dem.Force = V3.zero;
                }

                if ( clickedElement != null ) {
                    clickedElement.Ball.Location = clickedElement.Ball.Dem.Location1 + new V3( 0f, 1, 1 ) * 0.1f;
                }

                foreach ( var e in Elements ) {
                    foreach ( var m in e.Ball.Spring.Springs ) {
                        var element = m.Element;
                        // Each link is visited once from its owning element and applies equal and
                        // opposite forces to both ends.
                        var Distance = element.Ball.Location - e.Ball.Location;
                        var linkLength = Distance.Mag;
                        m.Dem.Displacement = linkLength - m.Dem.Length;
                        var Force = -m.Dem.Stiffness * m.Dem.Displacement;

                        // A spring breaks once its tension, Stiffness × Displacement, exceeds
                        // TensionStrength; breaking is permanent and hides its arrow.
                        if ( !m.Dem.IsBroken && -Force > m.Dem.TensionStrength ) {
                            m.Dem.IsBroken = true;
                            m.Dem.Arrow.Active( false );
                        }

                        // maxForce keeps the largest tension seen across steps; it normalises the
                        // mesh UVs below.
                        RMath.SetMax( ref maxForce, -Force );

                        // A broken spring still pushes in compression but carries no force when
                        // stretched.
                        if ( m.Dem.Displacement == 0f || m.Dem.IsBroken && m.Dem.Displacement > 0 ) {
                            m.Dem.Force = 0f;
                            m.Dem.Displacement = 0;
                            continue;
                        }

                        Distance /= linkLength;
                        // Along the unit direction, the spring force is reduced by the relative
                        // velocity times the link damping.
                        var ForceArrow = Distance * ( Force - ( element.Ball.Dem.Velocity - e.Ball.Dem.Velocity ).Dot( Distance ) * m.Dem.Damping );
                        e.Ball.Dem.Force -= ForceArrow;
                        element.Ball.Dem.Force += ForceArrow;
                    }
                    if ( Elements.UseGravity ) {
                        e.Ball.Dem.Force.y -= e.Ball.Dem.Mass * Elements.Gravity;
                    }
                }

                foreach ( var e in Elements ) {
                    e.Ball.Dem.Velocity += e.Ball.Dem.Force * ( Elements.TimeStep / e.Ball.Dem.Mass );
                    // Velocity is scaled by the constraint vector, which AddNewElement sets to all
                    // ones.
                    e.Ball.Dem.Velocity *= e.Ball.Dem.VelocityConstraint;
                    e.Ball.Location += e.Ball.Dem.Velocity * Elements.TimeStep;
                    e.Ball.Dem.Acceleration = e.Ball.Dem.Force / e.Ball.Dem.Mass;
                }

                currentRunTime += Elements.TimeStep;
                totalRunTime += Elements.TimeStep;

                // With one iteration every pass yields; otherwise it yields at i = 0, 10, 20…. For
                // example, I = 25 spreads over four frames, and the percent shown uses integer
                // division.
                if ( I == 1 || I > 1 && i % 10 == 0 ) {
                    UpdateStatus( 0, "Iteration ", i, " / ", I, ", ", i * 100 / I, "%" );
                    CurrentRunTime.w = currentRunTime * 1000;
                    TotalRunTime.w = totalRunTime;
                    yield return null;
                }
            }

            if ( ShowArrows ) {
                foreach ( var e in Elements ) {
                    foreach ( var m in e.Ball.Spring.Springs ) {
                        if ( m.Dem.Arrow != null ) {
                            m.Dem.Arrow.MoveArrowTo( e.Ball.Location, m.Element.Ball.Location );
                        }
                    }
                }
            }

            if ( ShowElements ) {
                foreach ( var e in Elements ) {
                    if ( e.Ball.Sphere ) {
                        // The colour moves along the palette by a quarter per broken link.
                        e.Ball.Sphere.SetColor( RColor.PaletteColor( ERPalette.WhiteRainbow, e.Ball.Spring.GetBrokenSpringCount() / 4f, 1f ) );
                    }
                }
            }

            // Mesh arrays are copies in Unity, so they are edited here and assigned back below.
            var uvs = Elements.mesh.uv;
            var verts = Elements.mesh.vertices;
            if ( Elements.Count > 0 ) {
                var zero = Elements[ 0 ].Ball.Location.y;
                // Vertex i is paired with element i, bounded by every array length.
                for ( int i = 0; i < Elements.ElementN && i < Elements.Count && i < uvs.Length && i < verts.Length; i++ ) {

                    var e = Elements[i];
                    if ( e != null && e.Ball != null ) {
                        var sum = 0f;

                        foreach ( var l in e.Ball.Spring.Springs ) {
                            var f = l.Dem.Stiffness * l.Dem.Displacement;
                            if ( f > 0 ) {
                                sum += f;
                            }
                        }
                        foreach ( var l in e.Ball.Spring.BackSprings ) {
                            var f = l.Dem.Stiffness * l.Dem.Displacement;
                            if ( f > 0 ) {
                                sum += f;
                            }
                        }
                        // The UV u value is total tension / maxForce / PaletteScale / 2, clamped
                        // to 0–0.99. For example, sum 50, maxForce 100 and scale 1 gives 0.25,
                        // while scale 0.1 clamps to 0.99. Below maxForce 10 every u value is 0.
                        if ( maxForce > 10 ) {
                            uvs[i] = new Vector2( ( sum / maxForce / (float)PaletteScale / 2f ).Clamp( 0, 0.99f ), 0 );
                        } else {
                            uvs[i] = Vector2.zero;
                        }

                        if ( e.Ball.Sphere != null && ShowElements ) {
                            e.Ball.Sphere.transform.position = e.Ball.Location;
                        }

                        // Vertices are stored relative to Elements.Max.
                        verts[i] = e.Ball.Location - Elements.Max;
                    }
                }

                if ( Elements.tetraMesh != null ) {
                    Elements.tetraMesh.transform.localEulerAngles = new V3( 0, 0, 0 );

                    if ( ShowMesh ) {
                        // UVs are only refreshed while the mesh is shown; vertices are always
                        // updated.
                        Elements.mesh.uv = uvs;
                    }

                    Elements.mesh.vertices = verts;

                }
            }

            // Clears the guard so the next UpdateGui can start another step.
            inRunDemStep = false;
        }
    }
}
