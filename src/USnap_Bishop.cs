/*
 * Runs a circular-slip stability search over the slice lines of the parent USnap tab and draws the
 * results. Soil weight, soil strength, pore pressure and nail tension, plus optional nail shear
 * and seismic loads, give each trial circle a factor of safety. CalcPrepare checks its guards,
 * resets every nail's result entries, calls CleanUp and then starts Calc_Coroutine.
 * CalcSafetyFactor evaluates one circle by writing failure points, validity flags and force terms
 * into the shared SliceLines entries, and it carries its converged result to the next circle
 * through startFs. UpdateGui later turns the Elements_BuildMesh2D and fsMeshObj_BuildMesh2D flags
 * into meshes, circle lines and labels, then rebuilds the factor-of-safety colour scale each time
 * it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;

/// <summary>
/// Unsaturated bishop
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Bishop",
      ERAtt.Description, "Modified Bishop global stability",
      ERAtt.NameAssigned)]
public partial class USnap_Bishop : RTab
{
    /// <summary>
    /// HideInInspector keeps this out of Unity's own inspector; the tab's ShowIf shows it only
    /// while IsTrial is true.
    /// </summary>
    [HideInInspector]
    [RAtt(ERAtt.Name, "Upgrade",
          ERAtt.TextArea,
          ERAtt.Val, "Upgrade to access global stability",
          ERAtt.ShowIf, "IsTrial", true
        )]
    public REntryString UpgradeMessage;

    /// <summary>
    /// Slider from 0 to 40, default 40. ValueChanged copies it into Walls.ConstructionNumber and
    /// recalculates.
    /// </summary>
    [RAtt(ERAtt.Name, "Construction #", ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences",
          ERAtt.MinMax, 0, 40, ERAtt.Val, 40, ERAtt.Slider)]
    public REntryInt ConstructionNumber;

    /// <summary>
    /// CalcSafetyFactor compares this with the straight chord between the first and last failure
    /// points. Default 0 rejects nothing. ShowMinFailLength always returns false, so the entry
    /// stays hidden.
    /// </summary>
    [RAtt(ERAtt.Name, "Min_Arc^",
          ERAtt.Description, "Minimum length of failure circle arc.  Use this to remove small failure circles.",
          ERAtt.Unit, "m",
          ERAtt.Format, "0.00",
          ERAtt.FormatUS, "0.0",
          ERAtt.Val, 0,
          ERAtt.ShowIf, "ShowMinFailLength", true
        )]
    public REntryFloat MinFailLength;

    /// <summary>
    /// Range and default are feet converted to metres: 0.1524 to 1.524, default 0.3048. CalcPrepare
    /// divides by 0.3048, so the default gives contourSpacing 1.
    /// </summary>
    [RAtt(ERAtt.Name, "Resolution",
      ERAtt.Description, "Resolution for Bishop Method (smaller values require longer computation time)",
      ERAtt.Unit, "m",
      ERAtt.Format, "0.00",
      ERAtt.FormatUS, "0.0",
      ERAtt.MinMax, .5f * .3048f, 5f * .3048f,  //6" to 5'
      ERAtt.Val, 1f * .3048f,            // 1' presently
      ERAtt.Slider)]
    public REntryFloat BishopResolution;

    /// <summary>
    /// Default is 2 ft = 0.6096 m. It is compared with the arc's sagitta, which CalcSafetyFactor
    /// derives from radius and chord.
    /// </summary>
    [RAtt(ERAtt.Name, "Min_Depth^",
          ERAtt.Description, "Minimum height of failure circle arc.  Use this to remove small failure circles.",
          ERAtt.Unit, "m",
          ERAtt.Format, "0.00",
          ERAtt.FormatUS, "0.0",
          ERAtt.Val, 2f * .3048f
          )]
    public REntryFloat MinFailDepth;


    /// <summary>
    /// Shown for every package except SNAP_2.
    /// </summary>
    [RAtt(ERAtt.Name, "Layers",
          ERAtt.Description, "Check failures along soil layer boundaries",
          ERAtt.Val, false,
          ERAtt.ShowIf, "ShowCheckSoilLayerFailures", true)]
    public REntryBool CheckSoilLayerFailures;

    /// <summary>
    /// Selects the seismic branches for driving and normal forces and the 1.1 threshold in
    /// Set_FoS_Checks. On save, ValueChanged copies it to LSnap.Seismics.UseSeismics, which is the
    /// flag the nail bar yield factor reads.
    /// </summary>
    [RAtt(ERAtt.Name, "Seismics",
          ERAtt.Description, "Select to use seismic case, unselect for static case",
          ERAtt.Val, false)]
    public REntryBool UseSeismics;

    /// <summary>
    /// When set, nail shear is subtracted from each slice's drive (SSin) and from its normal force
    /// (SCos).
    /// </summary>
    [RAtt(ERAtt.Name, "Shear",
          ERAtt.Description, "Select to include shearing",
          ERAtt.Val, false,
          ERAtt.ShowIf, "ShowIncludeShear", true
        )]
    public REntryBool IncludeShear;

    /// <summary>
    /// When false, CalcSafetyFactor rejects circles whose end slice points rise above the circle
    /// centre or whose failing run reaches the last two slice lines.
    /// </summary>
    [RAtt(ERAtt.Name, "Tension Cracks",
          ERAtt.Description, "Select to include vertical tension cracks in soil",
          ERAtt.Val, false,
          ERAtt.ShowIf, "ShowAllowTensionCracks", true
        )]
    public REntryBool AllowTensionCracks;

    [RAtt(ERAtt.Name, "Show Plot",
          ERAtt.Description, "Show factor of safety plot",
          ERAtt.Val, false,
          ERAtt.ShowIf, "ShowShowPlot", true)]
    public REntryBool ShowPlot;

    /// <summary>
    /// Text "0,5" gives the range 0 to 5. UpdateScale draws one labelled tick for each integer from
    /// ceil(x) to floor(y).
    /// </summary>
    [RAtt(ERAtt.Name, "Scale",
          ERAtt.Description, "Range for factor of safety color scale",
          ERAtt.Format, "0.0",
          ERAtt.Val, "0,5",
          ERAtt.ShowIf, "ShowPlot", true)]
    public REntryV2 fsColorScale;

    /// <summary>
    /// Read-only result, hidden while the package is a trial.
    /// </summary>
    [RAtt(ERAtt.Name, "Center",
          ERAtt.Description, "Center of minimum factor of safety failure circle",
          ERAtt.Unit, "m",
          ERAtt.Format, "0.00",
          ERAtt.FormatUS, "0.0",
          ERAtt.ReadOnly,
          ERAtt.ShowIf, "IsTrial", false
        )]
    public REntryV2 fs_center;
    [RAtt(ERAtt.Name, "Radius",
          ERAtt.Description, "Radius of minimum factor of safety failure circle",
          ERAtt.Unit, "m",
          ERAtt.Format, "0.00",
          ERAtt.FormatUS, "0.0",
          ERAtt.ReadOnly,
          ERAtt.ShowIf, "IsTrial", false
        )]
    public REntryFloat fs_radius;


    /// <summary>
    /// Set_FoS_Checks grades this value by writing a prefix and advice into its Description.
    /// </summary>
    [RAtt(ERAtt.Name, "FoS",
          ERAtt.Description, "Minimum factor of safety",
          ERAtt.Format, "0.00",
          ERAtt.ReadOnly,
          ERAtt.ShowIf, "IsTrial", false)]
    public REntryFloat FoS;
    /// <summary>
    /// Label for the extra list index that belongs to this tab rather than to a wall. CircleText
    /// returns it when the index equals the active wall count.
    /// </summary>
    RText3D circleText;

    /// <summary>
    /// Its tetraMesh is built in UpdateGui and destroyed by CleanUp. P-clicks in UpdateGui and
    /// AddNewElement add elements to it.
    /// </summary>
    public RElements Elements;
    /// <summary>
    /// UpdateGui and CleanUp destroy its tetraMesh whenever it is present and then drop the
    /// reference.
    /// </summary>
    public RElements oldElements;

    [RAtt(ERAtt.Name, "Calc",
          ERAtt.Description, "Calc Modified Bishop factor of safety for external stability")]
    public REntryMethod Method_Calc;

    /// <summary>
    /// Re-entry guard for CalcPrepare. It is cleared right after StartCoroutine returns, so it only
    /// covers the setup and the coroutine's run up to its first yield.
    /// </summary>
    public bool InCalcUseThread;
    /// <summary>
    /// Request flag that UpdateGui consumes: it builds the element mesh once and then clears the
    /// flag.
    /// </summary>
    bool Elements_BuildMesh2D;
    /// <summary>
    /// Request flag that UpdateGui consumes to redraw every circle list and label, after which it
    /// is cleared.
    /// </summary>
    bool fsMeshObj_BuildMesh2D;
    bool showSliceLines;
    GameObject fsMeshObj;
    public Material palette;
    GameObject fsScaleMeshObj;
    RText3D fsScaleTitle;
    /// <summary>
    /// Scale bar height, width and top are set by Draw_fsScale. UpdateScale reuses them to place
    /// the tick labels.
    /// </summary>
    float fsScaleH;
    float fsScaleW;
    float fsScaleTop;
    /// <summary>
    /// Created the first time P+click hits a collider, then parented under this tab.
    /// </summary>
    GameObject Point;
    bool leftMouseDrag;
    bool leftMouseClick;
    /// <summary>
    /// Button state from the previous UpdateGui call. leftMouseClick is true only on the call where
    /// the button first goes down.
    /// </summary>
    bool leftMouse0;
    List<RLine> lines = new List<RLine>();
    List<RLine> circles = new List<RLine>();
    /// <summary>
    /// This list and circles back the extra non-wall index of OldCircles and Circles.
    /// </summary>
    List<RLine> oldCircles = new List<RLine>();
    float contourSpacing = .2f;
    /// <summary>
    /// Seed for the factor-of-safety iteration. It is overwritten only by a converged result, so
    /// each circle starts from the last converged value.
    /// </summary>
    float startFs = 5f;
    /// <summary>
    /// UpdateGui replaces this with 0.3% (0.002 × 1.5) of the slope extent's magnitude.
    /// </summary>
    float lineRadius = .06f;
    /// <summary>
    /// Kept index-parallel with fsScaleLines: UpdateScale adds one of each per tick and destroys
    /// them in pairs.
    /// </summary>
    public List<RText3D> texts = new List<RText3D>();
    public List<GameObject> fsScaleLines = new List<GameObject>();

    public bool IsTrial
    {
        get { return Pkg.Upgrade == ERUpgrade.Trial; }
    }

    /// <summary>
    /// Null when the parent tab is not a USnap.
    /// </summary>
    public RSliceLines SliceLines
    {
        get { return LSnap != null ? LSnap.SliceLines : null; }
    }

    /// <summary>
    /// Always false, so MinFailLength is never shown.
    /// </summary>
    public bool ShowMinFailLength
    {
        get { return false; }
    }

    public bool ShowCheckSoilLayerFailures
    {
        get { return Pkg.Package != ERPackage.SNAP_2; }
    }
    public bool ShowIncludeShear
    {
        get { return Pkg.Package == ERPackage.LSnap || Pkg.Package == ERPackage.USnap; }
    }

    public bool ShowAllowTensionCracks
    {
        get { return Pkg.Package != ERPackage.SNAP_2; }
    }

    public bool ShowShowPlot
    {
        get { return Pkg.Package != ERPackage.SNAP_2; }
    }

    /// <summary>
    /// Feeds each point's x as an input and its y as the matching output into the map.
    /// </summary>
    void SetMapPoint(LorriMex.RMap map, params LorriMex.V2[] ps)
    {
        foreach (LorriMex.V2 p in ps)
        {
            map.SetInput(p.x).WithOutput(p.y);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CleanUp();
    }

    /// <summary>
    /// While a calculation runs, the only effect is clearing IsCalculating and returning; nothing
    /// is destroyed in that call.
    /// </summary>
    public void CleanUp()
    {
        if (IsCalculating)
        {
            IsCalculating = false;
            return;
        }

        // this != null uses Unity's overloaded equality, which also reports destroyed objects as
        // null.
        if (this != null && this.transform != null)
        {
            // Unity's Destroy is deferred to the end of the frame, so destroying children while
            // walking the transform does not disturb the loop.
            foreach (Transform child in this.transform)
            {
                if (child != null) Destroy(child.gameObject);
            }
        }

        if (oldElements != null && oldElements.tetraMesh != null)
        {
            Destroy(oldElements.tetraMesh);
            oldElements = null;
        }
        if (Elements != null && Elements.tetraMesh != null)
        {
            Destroy(Elements.tetraMesh);
            Elements = null;
        }

        if (LSnap != null && LSnap.Walls_Active != null)
        {
            // The bound Count() + 1 visits every active wall and then one more index, which maps
            // to this tab's own circle lists and label.
            for (int i_wall = 0; i_wall < LSnap.Walls_Active.Count() + 1; i_wall++)
            {
                // These locals shadow the fields of the same names and hold the list for the
                // current index.
                List<RLine> circles = this.Circles(i_wall);
                List<RLine> oldCircles = this.OldCircles(i_wall);
                RText3D circleText = this.CircleText(i_wall);

                for (int i = 0; i < oldCircles.Count; i++)
                {
                    RLine circle = oldCircles[i];
                    if (circle != null && circle.gameObject != null)
                    {
                        Destroy(circle.gameObject);
                    }
                }
                oldCircles.Clear();

                for (int i = 0; i < circles.Count; i++)
                {
                    RLine circle = circles[i];
                    if (circle != null && circle.gameObject != null)
                    {
                        Destroy(circle.gameObject);
                    }
                }
                circles.Clear();

                if (circleText != null && circleText.gameObject != null)
                {
                    Destroy(circleText.gameObject);
                }
            }
        }
    }


    public override void Calc()
    {
        // Without a USnap parent there are no slice lines or walls to use.
        if (LSnap == null)
        {
            return;
        }

        CalcPrepare();
    }

    /// <summary>
    /// All guards return quietly: a calculation already running, setup already in progress, no
    /// slice lines, a package still loading, a trial licence, any active wall or its nails missing,
    /// or StartGui in progress.
    /// </summary>
    public void CalcPrepare()
    {
        if (IsCalculating)
        {
            return;
        }

        if (InCalcUseThread) return;

        if (SliceLines.Count == 0)
        {
            return;
        }

        if (RPackage.IsLoading)
        {
            return;
        }

        if (Pkg.Upgrade == ERUpgrade.Trial) return;

        foreach (USnap_WallBase wall in LSnap.Walls_Active)
        {
            // One unready wall cancels the whole calculation, not only that wall.
            if (wall == null || wall.nails == null) return;
        }

        if (InStartGui) return;

        this.InCalcUseThread = true;
        // Support tension forces are computed before CleanUp and the nail reset, ahead of the
        // coroutine that uses them.
        this.LSnap.Supports.CalcTForces();

        CleanUp();

        // Metres to feet, e.g. resolution 0.6096 m gives contourSpacing 2.
        contourSpacing = this.BishopResolution.w / .3048f;

        //reset nail tForce and length to zero for all nails
        foreach (USnap_WallBase wall in LSnap.Walls_All)
        {
            foreach (USnap_Nails_Nail nail in wall.nails.NailList.Items)
            {
                nail.Failure.v = string.Empty;
                nail.TForce.w = 0;
                nail.L_fail.w = 0;
                nail.S.w = 0;
                nail.phi_PO.w = float.NaN;
                nail.R_PO.w = float.NaN;
                nail.phi_T.w = float.NaN;
                nail.R_T.w = float.NaN;
            }
        }

        StartCoroutine(Calc_Coroutine());
        this.InCalcUseThread = false;
    }

    /// <summary>
    /// Does nothing unless the tab is selected. It always destroys the old bar and title first, so
    /// calling it repeatedly never stacks copies.
    /// </summary>
    void Draw_fsScale()
    {
        if (!IsSelected())
        {
            return;
        }

        if (fsScaleMeshObj != null) Destroy(fsScaleMeshObj);
        if (fsScaleTitle != null) Destroy(fsScaleTitle.gameObject);

        if (ShowPlot)
        {
            // Example: panelTextHeight 1 gives a bar 0.2 high and 0.01 wide, placed 4 units left
            // of the first slice line, starting 1 above bottomY.
            fsScaleH = 0.2f * Pkg.panelTextHeight;
            fsScaleW = 0.05f * fsScaleH;
            fsScaleTop = LSnap.SliceLines.bottomY;

            Mesh mesh = LSnap.GetSquareMesh(LSnap.SliceLines.x0 - 4f - fsScaleW, fsScaleTop + 1f, -0.2f, fsScaleW, fsScaleH);
            fsScaleMeshObj = LSnap.CreateMeshObj(mesh, palette, "fsScaleMesh", this.transform);
            fsScaleMeshObj.transform.parent = this.transform;
            fsScaleMeshObj.name = "fs Scale Mesh";


            fsScaleTitle = new RText3D(base.gameObject, TextAnchor.LowerLeft);
            string titleString = "F_S";
            LorriMex.V3 titlePosition = new LorriMex.V3(LSnap.SliceLines.x0 - 4f - fsScaleW, fsScaleTop + 1f + fsScaleH + .1f, -.2f);
            fsScaleTitle.BuildText(titlePosition, titleString, Pkg.panelTextHeight);
        }

        // Always called, so tick labels are cleared even when ShowPlot is off.
        UpdateScale();
    }

    public bool IsCalculating { get; set; }

    /// <summary>
    /// Indices below the active wall count return that wall's list; the index equal to the count
    /// returns this tab's list.
    /// </summary>
    List<RLine> Circles(int i)
    {
        int num_wall = LSnap.Walls_Active.Count();
        if (i < num_wall)
        {
            return LSnap.Walls_Active.ElementAt<USnap_WallBase>(i).circles;
        }
        return circles;
    }
    List<RLine> OldCircles(int i)
    {
        int num_wall = LSnap.Walls_Active.Count();
        if (i < num_wall)
        {
            return LSnap.Walls_Active.ElementAt<USnap_WallBase>(i).oldCircles;
        }
        return oldCircles;
    }

    RText3D CircleText(int i)
    {
        int num_wall = LSnap.Walls_Active.Count();
        if (i < num_wall)
        {
            return LSnap.Walls_Active.ElementAt<USnap_WallBase>(i).circleText;
        }
        return circleText;
    }
    public static bool testing = false;

    /// <summary>
    /// Static example: FoS 1.4 is at least 1.3 but under 1.5, so it gets the Warning prefix.
    /// Seismic cases use only the 1.1 threshold.
    /// </summary>
    public void Set_FoS_Checks()
    {
        if (UseSeismics)
        {
            if (FoS.v < 1.1f)
            {
                FoS.Description = "[Error] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.1 should be used for seismic conditions (p 75).";
            }
            else
            {
                FoS.Description = "[Check] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.1 should be used for seismic conditions (p 75), OK.";
            }
        }
        else
        {
            if (FoS.v < 1.3f)
            {
                FoS.Description = "[Error] " + FoS.OriginalDescription + ", Factor of safety below minimum of 1.3, unacceptable even for highway projects (p 70).";
            }
            else if (FoS.v < 1.5f)
            {
                FoS.Description = "[Warning] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.5 is typically considered, except 1.3 may be acceptable for highway projects (p 70).";
            }
            else
            {
                FoS.Description = "[Check] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.5 is typically considered (p 70), OK.";
            }
        }
    }

    /// <summary>
    /// Redraws on every call: visibility, pending element mesh, pending circles and labels, the
    /// scale, and then P-key mouse editing.
    /// </summary>
    public override void UpdateGui()
    {
        base.UpdateGui();

        //set line radius
        if (LSnap != null && LSnap.Slope != null && LSnap.Slope.SlopePntsMinMax != null)
        {
            // Example: an extent magnitude of 50 gives a line radius of 0.15.
            lineRadius = .002f * LSnap.Slope.SlopePntsMinMax.Extent().Mag * 1.5f;
        }

        bool selected = IsSelected();


        foreach (RText3D rText in this.texts)
        {
            rText.gameObject.Active(selected);
        }

        foreach (GameObject line in this.fsScaleLines)
        {
            line.gameObject.Active(selected);
        }

        if (fsScaleMeshObj != null)
        {
            fsScaleMeshObj.gameObject.Active(selected);
        }

        if (fsScaleTitle != null)
        {
            fsScaleTitle.gameObject.Active(selected);
        }


        if (showSliceLines)
        {
            foreach (RLine line in lines)
            {
                line.gameObject = Pkg.DrawLine(line.gameObject, this.transform, line.p0, line.p1, line.r, line.color, 0);
                line.gameObject.Active(selected);
            }
        }
        // Any old element mesh is removed here on every call, not only when a rebuild is pending.
        if (oldElements != null && oldElements.tetraMesh != null)
        {
            Destroy(oldElements.tetraMesh);
            oldElements = null;
        }
        if (Elements_BuildMesh2D)
        {
            // Elements is dereferenced without a check, so whoever sets Elements_BuildMesh2D must
            // have assigned Elements.
            Elements.BuildMesh2D_GameObject(this.transform, palette, true);

            Elements.tetraMesh.Active(ShowPlot && IsSelected());
            Elements_BuildMesh2D = false;
        }

        if (fsMeshObj_BuildMesh2D)
        {
            for (int i_wall = 0; i_wall < LSnap.Walls_Active.Count() + 1; i_wall++)
            {
                List<RLine> oldCircles = this.OldCircles(i_wall);
                List<RLine> circles = this.Circles(i_wall);
                RText3D circleText = this.CircleText(i_wall);
                //old circle
                foreach (RLine circle in oldCircles)
                {
                    if (circle.gameObject != null)
                    {
                        GameObject.Destroy(circle.gameObject);
                    }
                }
                oldCircles.Clear();
                //new circle
                for (int i = 0; i < circles.Count; i++)
                {
                    RLine circle = circles[i];
                    circle.gameObject = Pkg.DrawLine(circle.gameObject, this.transform, circle.p0, circle.p1, circle.r, circle.color, 0);
                    circle.gameObject.Active(selected);
                }
                // The previous label is destroyed before the new one is built, so each circle list
                // carries at most one label.
                if (circleText != null) GameObject.Destroy(circleText.gameObject);
                if (circles.Count > 0)
                {
                    if (i_wall < LSnap.Walls_Active.Count())
                    {
                        USnap_WallBase wall = LSnap.Walls_Active.ElementAt<USnap_WallBase>(i_wall);
                        // Wall labels show the wall's own circle_fs. The extra index shows FoS
                        // instead. Both anchor at the first point of the list's last segment.
                        wall.circleText = new RText3D(base.gameObject, TextAnchor.MiddleRight);
                        string textString = wall.circle_fs.ToString("0.00");
                        LorriMex.V3 location = wall.circles[wall.circles.Count - 1].p0;
                        wall.circleText.BuildText(location, textString, Pkg.panelTextHeight * .75f);
                        wall.circleText.gameObject.Active(selected);
                    }
                    else
                    {
                        this.circleText = new RText3D(base.gameObject, TextAnchor.MiddleRight);
                        string textString = this.FoS.GetVString();
                        LorriMex.V3 location = circles[circles.Count - 1].p0;
                        this.circleText.BuildText(location, textString, Pkg.panelTextHeight * .75f);
                        this.circleText.gameObject.Active(selected);
                    }
                }
            }
            fsMeshObj_BuildMesh2D = false;
        }

        // Runs on every call while selected, so the scale bar and ticks are rebuilt each time.
        Draw_fsScale();

        if (Pkg.currentEvent != null)
        {
            Event thisEvent = Pkg.currentEvent;

            leftMouseClick = LeftMouse() && !leftMouse0;
            leftMouse0 = LeftMouse();

            // hotControl 0 means no IMGUI control owns the mouse, so clicks on GUI widgets do not
            // place elements.
            if (UnityEngine.GUIUtility.hotControl == 0)
            {
                if (LeftMouse() || RightMouse())
                {
                    // Holding P with either button enters this block, but only left-button
                    // conditions set drawCircle.
                    if (Input.GetKey(KeyCode.P))
                    {
                        Vector2 mousePos = thisEvent.mousePosition;
                        var cam = Pkg.cameraPanelView.GetComponent<UnityEngine.Camera>();
                        // IMGUI mouse positions count y from the top while ScreenPointToRay counts
                        // from the bottom, so y is flipped against the camera's pixel height.
                        mousePos.y = cam.pixelHeight - mousePos.y;

                        Ray ray = cam.ScreenPointToRay(mousePos);
                        RaycastHit hit;

                        // Mask 1 limits the ray to Unity's Default layer.
                        bool isCollider = Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask: 1);

                        // A new left press starts a drag. Later calls with the button still held
                        // add an element at each hit point until release clears leftMouseDrag.
                        bool drawCircle = false;
                        if (isCollider)
                        {
                            if (leftMouseClick)
                            {
                                drawCircle = true;
                                leftMouseDrag = true;
                            }
                            else if (LeftMouse() && leftMouseDrag)
                            {
                                drawCircle = true;
                            }

                            if (drawCircle)
                            {
                                // The hit point is converted into the hit object's local space
                                // before it becomes the element's location.
                                LorriMex.V3 center3 = hit.transform.InverseTransformPoint(hit.point);

                                if (Point == null)
                                {
                                    Point = new GameObject();
                                    Point.AddComponent<MeshFilter>();
                                    Point.AddComponent<MeshRenderer>();
                                    // This overwrites the shared palette field, which the scale
                                    // mesh and element mesh also use when they are built.
                                    palette = Resources.Load("Materials/MPreview_SolidYellow", typeof(Material)) as Material;
                                    Point.GetComponent<MeshRenderer>().material = palette;
                                    Point.transform.parent = this.transform;
                                }

                                // Same construction as AddNewElement: a ball of half the element
                                // resolution at the nearest grid index.
                                float r = Elements.Resolution / 2;
                                int index = Elements.GetNearestIndex(center3);

                                //create element
                                RTetraElement tetraElem = new RTetraElement();
                                tetraElem.Index = index;
                                tetraElem.Ball = new RBallElement()
                                {
                                    Radius = r,
                                    Location = center3
                                };
                                Elements.Add(tetraElem);
                            }
                        }
                    }
                }

            }

            if (!LeftMouse())
            {
                leftMouseDrag = false;
            }
        }
    }


    /// <summary>
    /// Check if circle radius intercepts x position
    /// </summary>
    /// <returns></returns>
    public float GetFailureRadiusY(LorriMex.V2 center, float radius, float x)
    {
        float r2 = radius * radius;
        float x2 = LorriMex.RMath.Sqr(x - center.x);
        if (r2 > x2)
        {
            return center.y - LorriMex.RMath.Sqrt(r2 - x2);
        }
        else
        {
            return float.PositiveInfinity;
        }
    }

    /// <summary>
    /// Returns where the circle crosses the horizontal line at y, on the side of the centre where x
    /// lies, or +∞ when the line misses or only touches. Example: centre (0,10), radius 5, y 6, x
    /// &gt; 0 gives 3.
    /// </summary>
    public float GetFailureRadiusX(LorriMex.V2 center, float radius, float x, float y)
    {
        float r2 = radius * radius;
        float y2 = LorriMex.RMath.Sqr(center.y - y);
        if (r2 > y2)
        {
            float dx = LorriMex.RMath.Sqrt(r2 - y2);
            if (x > center.x)
            {
                return center.x + dx;
            }
            else
            {
                return center.x - dx;
            }
        }
        else
        {
            return float.PositiveInfinity;
        }
    }


    /// <summary>
    /// Solves the segment p1 + t·d against the circle and keeps roots with t in [0,1]. A tangent
    /// can count twice. When only t2 qualifies, its point is swapped into q1. A zero-length segment
    /// returns 0. Example: p1 (0,0), p2 (2,0), centre (1,0), r 0.5 gives t 0.75 and 0.25, so q1 is
    /// (1.5,0) and q2 is (0.5,0).
    /// </summary>
    public int LineSegment_Circle_Intersection(LorriMex.V2 p1, LorriMex.V2 p2, LorriMex.V2 sc, float r, out LorriMex.V2 q1, out LorriMex.V2 q2)
    {
        q2 = q1 = LorriMex.V2.Empty;
        LorriMex.V2 d = p2 - p1;
        float d2 = d.Mag2;
        float twoA = d2 + d2;
        LorriMex.V2 f = d * (p1 - sc);
        float b = 2f * f.SumXY;
        // c expands |p1 − sc|² − r² as |sc|² + |p1|² − 2·sc·p1.
        float c = sc.Mag2 + p1.Mag2 - 2 * sc.Dot(p1) - r * r;
        // Quadratic a*t^2 + b*t + c with a = |d|^2. twoA holds 2a, so b^2 - 2*twoA*c
        // equals b^2 - 4ac.
        float discriminant = b * b - 2 * twoA * c;

        if (LorriMex.RMathExtensions.Abs(d2) < Mathf.Epsilon || discriminant < 0)
        {
            return 0;
        }
        float discriminantSqrt = LorriMex.RMathExtensions.Sqrt(discriminant);

        float t1 = (-b + discriminantSqrt) / twoA;
        float t2 = (-b - discriminantSqrt) / twoA;

        int numQ = 0;
        if (t1 >= 0 && t1 <= 1)
        {
            q1 = p1 + t1 * d;
            numQ++;
        }

        if (t2 >= 0 && t2 <= 1)
        {
            q2 = p1 + t2 * d;
            numQ++;
        }

        if (numQ == 1 && q1.IsEmpty)
        {
            LorriMex.RBase.Swap(ref q1, ref q2);
        }
        return numQ;
    }

    /// <summary>
    /// Returns false when the circle is rejected or drives nothing. Results are written into the
    /// shared SliceLines entries, which later passes and callers read.
    /// </summary>
    bool CalcSafetyFactor(LorriMex.V2 o, float r, int soilLayerI, out float fs, out int sliceLineI0, out int sliceLineI1, bool debug = false)
    {
        fs = startFs;
        sliceLineI0 = 0;
        sliceLineI1 = SliceLines.Count - 1;
        //calc Failure based on on circle intersecting each slice line's x
        for (int j = 0; j < this.SliceLines.Count; j++)
        {
            RSliceLine sliceLine = this.SliceLines[j];
            sliceLine.Failure = new LorriMex.V2(sliceLine.Top.x, GetFailureRadiusY(o, r, sliceLine.Top.x));
            if (float.IsPositiveInfinity(sliceLine.Failure.y))
            {
                sliceLine.Failure.y = sliceLine.Top.y;
            }
            else
            {
                //adjust if below a soil boundary
                if (soilLayerI < sliceLine.SoilElevations.Length - 1)
                {
                    float soil_y = sliceLine.SoilElevations[soilLayerI + 1];
                    if (soil_y == sliceLine.Top.y)
                    {
                        return false;
                    }
                    sliceLine.Failure.y = Mathf.Max(sliceLine.Failure.y, soil_y);
                }
            }
        }

        for (int i = 0; i < this.SliceLines.Count; i++)
        {
            SliceLines[i].IsValid = false;
        }
        //find slices failing
        //flag for intersected
        for (int i = 0; i < this.SliceLines.Count - 1; i++)
        {
            RSliceLine sliceLine0 = this.SliceLines[i];
            RSliceLine sliceLine1 = this.SliceLines[i + 1];

            if (sliceLine0.Failure.y < sliceLine0.Top.y) //if failure is below Y=0 (above top surface)
            {
                sliceLine0.IsValid = true;
            }
            else
            {
                //do not plot end point
                sliceLine0.IsValid = false;
                //detect midpoints of first and last slice lines that dont contain end points of the circle
                if (sliceLine1.Failure.y < sliceLine1.Top.y)
                {
                    //try i+1
                    LorriMex.V2 front;
                    LorriMex.V2 back;
                    int ints = LineSegment_Circle_Intersection(sliceLine0.Top, sliceLine1.Top, o, r, out front, out back);
                    if (ints == 1)
                    {
                        sliceLine0.IsValid = true;
                        sliceLine0.SliceFailure = sliceLine0.Failure = front;
                    }
                }
                else if (i > 0)
                {
                    //try i-1
                    sliceLine1 = this.SliceLines[i - 1];
                    if (sliceLine1.Failure.y < sliceLine1.Top.y)
                    {
                        LorriMex.V2 front;
                        LorriMex.V2 back;
                        int ints = LineSegment_Circle_Intersection(sliceLine0.Top, sliceLine1.Top, o, r, out front, out back);
                        if (ints == 1)
                        {
                            sliceLine0.IsValid = true;
                            sliceLine0.Failure = front;
                        }
                    }
                }
            }

        }

        //find slices failing
        //using flags
        for (int i = 0; i < this.SliceLines.Count - 1; i++)
        {
            RSliceLine sliceLine0 = this.SliceLines[i];
            RSliceLine sliceLine1 = this.SliceLines[i + 1];
            if (!sliceLine0.IsValid && sliceLine1.IsValid)
            {
                sliceLineI0 = i + 1;
            }
            if (sliceLine0.IsValid && !sliceLine1.IsValid)
            {
                sliceLineI1 = i;
            }
        }

        //center line method
        for (int i = 0; i < this.SliceLines.Count - 1; i++)
        {
            RSliceLine sliceLine0 = this.SliceLines[i];
            RSliceLine sliceLine1 = this.SliceLines[i + 1];
            // The slice base point is the midpoint of adjacent failure points, and SliceDx is the
            // slice width.
            sliceLine0.SliceFailure = (sliceLine0.Failure + sliceLine1.Failure) / 2f;
            sliceLine0.SliceDx = sliceLine1.Failure.x - sliceLine0.Failure.x;
        }

        if (!AllowTensionCracks)
        {
            if (SliceLines[sliceLineI0].SliceFailure.y > o.y || SliceLines[sliceLineI1].SliceFailure.y > o.y || sliceLineI1 >= SliceLines.Count - 2)
            {
                return false; //don't allow slices above origin
            }
        }

        float chord = SliceLines[sliceLineI0].SliceFailure.Distance(SliceLines[sliceLineI1].SliceFailure);
        if (chord < MinFailLength)
        {
            return false; //don't allow arc length to be too small
        }

        //compute failure height
        float dy = r - (Mathf.Sqrt(4 * r * r - (chord * chord))) / 2;
        if (dy < MinFailDepth)
        {
            return false; //don't allow arc heigth to be too small
        }


        float bottomDrive = 0f;
        //PART 1: Calculate Slice Forces
        for (int i = sliceLineI0; i < sliceLineI1; i++)
        {
            RSliceLine sliceLine0 = this.SliceLines[i];
            RSliceLine sliceLine1 = this.SliceLines[i + 1];
            sliceLine0.TCos = sliceLine0.TSin = 0f;
            sliceLine0.SCos = sliceLine0.SSin = 0f;
            // Base inclination in degrees from the rise between adjacent slice base points over
            // SliceDx. TCos, TSin, SCos and SSin are zeroed for the nail pass that follows.
            sliceLine0.SliceFailureAngle = LorriMex.RMath.ATanDeg(sliceLine1.SliceFailure.y - sliceLine0.SliceFailure.y, sliceLine0.SliceDx);
            sliceLine0.SliceFailureAngleSin = LorriMex.RMath.SinDeg(sliceLine0.SliceFailureAngle);
            sliceLine0.SliceFailureAngleCos = LorriMex.RMath.CosDeg(sliceLine0.SliceFailureAngle);
        }
        //STEP 1 - calc variables
        for (int i = sliceLineI0; i <= sliceLineI1; i++)
        {
            RSliceLine sliceLine = this.SliceLines[i];
            float failureY = sliceLine.SliceFailure.y;

            //set slice weight
            sliceLine.SliceWeight = sliceLine.wPoly.GetY(failureY);

            //find soil at failureY
            sliceLine.FailureSoil = null;
            bool foundSoil = false;
            // Scanning from the last index down, the first layer whose elevation lies above the
            // failure point is taken. Without a match, the last layer is used.
            for (int j = sliceLine.SoilElevations.Length - 1; j >= 0; j--)
            {
                if (sliceLine.Failure.y < sliceLine.SoilElevations[j])
                {
                    sliceLine.FailureSoil = this.LSnap.Soils.Settings.Soil(j);
                    foundSoil = true;
                    break;
                }
            }
            if (!foundSoil)
            {
                sliceLine.FailureSoil = this.LSnap.Soils.Settings.Soil(sliceLine.SoilElevations.Length - 1);
            }
            sliceLine.failureSoilC = (float)sliceLine.FailureSoil.cohesion;
            sliceLine.failureSoilTanPhi = LorriMex.RMath.TanDeg((float)sliceLine.FailureSoil.Phi);
        }
        foreach (USnap_WallBase wall in this.LSnap.Walls_Active)
        { //per (p. 430) If nails are located at different depths, use the equation Fb=(Tulti/Sz)*cos(deltaRad) [moment?] where Sz is the greatest horizontal spacing of nail rows
            USnap_SnWall wall_sn = wall as USnap_SnWall;
            float S_maxH = (float)wall.nails.S_H; //if Sz is in meters then Fb/t/m
            // Tension per unit wall length divides each nail's force by the wall's horizontal nail
            // spacing.
            for (int i = 0; i < wall.nails.NailList.Length; i++)
            {
                USnap_Nails_Nail nail_temp = wall.nails.nail(i);
                nail_temp._tForce = 0;//reset
                nail_temp._L_Fail = 0;
            }

            // Only installed nails contribute. Each adds to at most one slice, the first crossing
            // found, after which the break below ends its search.
            for (int i = 0; i < wall.nails.NailList.Length; i++)
            {
                USnap_Nails_Nail nail = wall.nails.nail(i);
                if (nail.isInstalled)
                {
                    // Only slices inside the sliding mass (those summed below, i < sliceLineI1)
                    // and within the nail's horizontal extent are tested.
                    int firstNailIndex = Mathf.Max(sliceLineI0, this.SliceLines.GetSegmentIndex(nail.StartPoint.w.x));
                    int lastNailIndex = Mathf.Min(sliceLineI1 - 1, this.SliceLines.GetSegmentIndex(nail.EndPoint.w.x));
                    for (int j = firstNailIndex; j <= lastNailIndex; j++)
                    {
                        RSliceLine sliceLine0 = this.SliceLines[j];
                        RSliceLine sliceLine1 = this.SliceLines[j + 1];
                        LorriMex.V2 pointC = sliceLine0.SliceFailure;
                        LorriMex.V2 pointD = sliceLine1.SliceFailure;
                        LorriMex.V2 pointIntersectingNail = LorriMex.V2.Intersection(pointC, pointD, nail.StartPoint.w, nail.EndPoint.w, debug);
                        if (!pointIntersectingNail.IsEmpty) //dont know why, but RV2 == RV2 is sometimes "false" when its not.
                        {
                            // The failure length runs from the nail start to the slip crossing.
                            // Tension is read off the nail's tForcePs curve at that length, or 0
                            // without a curve.
                            nail._L_Fail = nail.StartPoint.w.Distance(pointIntersectingNail);
                            nail._tForce = nail.tForcePs != null ? nail.tForcePs.GetY(nail._L_Fail) : 0f;
                            nail._soil = LSnap.Soils.Settings.Soil(0);
                            for (int k = sliceLine0.SliceSoilElevations.Length - 1; k >= 0; k--)
                            {
                                if (pointIntersectingNail.y < sliceLine0.SliceSoilElevations[k])
                                {
                                    nail._soil = LSnap.Soils.Settings.Soil(k);
                                    break;
                                }
                            }
                            float nailTForcePerUnitLength = nail._tForce / S_maxH; //from the p 430 note above it seems likely that tForces are defined per past practice.
                            float delta = nail.delta.w;
                            float deltaSin = LorriMex.RMathExtensions.SinDeg(delta);
                            // Tension splits into a driving-side term cos(base angle + δ) and a
                            // normal term sin(δ).
                            sliceLine0.TCos += nailTForcePerUnitLength * LorriMex.RMathExtensions.CosDeg(sliceLine0.SliceFailureAngle + delta);
                            sliceLine0.TSin += nailTForcePerUnitLength * deltaSin;

                            float sForce = 0;
                            if (nail.hasBar && nail.hasTube)
                            {
                                float DT_out = (float)nail._tube.D_out / 1000f;
                                float DT_in = (float)nail._tube.D_in / 1000f;
                                float DB_out = (float)nail._bar.D_out / 1000f;

                                float I = Mathf.PI * (LorriMex.RMathExtensions.Pow(DT_out, 4) - LorriMex.RMathExtensions.Pow(DT_in, 4)) / 64;
                                float S1 = 2f * I / DT_out;
                                float S2 = Mathf.PI * LorriMex.RMathExtensions.Pow(DB_out, 3) / 32;
                                float FyTubeWAFoS = (float)nail._tube.Tube_Fy * 1000000f / (float)nail._tube.Tube_Fy_FoS;

                                // The bar factor follows LSnap.Seismics.UseSeismics, not this
                                // tab's UseSeismics entry.
                                bool seismic = (bool)this.LSnap.Seismics.UseSeismics;
                                float FyBarWAFoS = (float)nail._bar.Bar_Fy * 1000000f / (float)(seismic ? nail._bar.Bar_Fys_FoS : nail._bar.Bar_Fy_FoS);

                                float K = FyTubeWAFoS * S1 + FyBarWAFoS * S2;

                                // Q is soil unit weight (kN/m³ × 1000 → N/m³) times the slice
                                // height at the base, scaled by cos δ. Nq comes from the
                                // minimum-phi soil of layer 0.
                                float Z = sliceLine0.SliceTop.y - sliceLine0.SliceFailure.y;

                                float gammaS = (float)sliceLine0.FailureSoil.GammaS * 1000;
                                float Q = gammaS * Z * LorriMex.RMathExtensions.CosDeg(delta);
                                var soilMinPhi = this.LSnap.Soils.Settings.GetMinPhiSoil(0);
                                float Nq = (float)soilMinPhi.Nq;
                                float L = Mathf.Sqrt(2 * K / (Nq * Q * DT_out));

                                float tubeShearFoS = (float)nail._tube.Tube_S_FoS;

                                float PU = pointIntersectingNail.Distance((LorriMex.V2)nail.EndPoint);

                                // No shear is counted when the length L exceeds the nail's
                                // remaining length PU beyond the slip surface. Otherwise the shear
                                // capacity is divided by the tube shear factor, then converted
                                // back to kN by dividing by 1000.
                                if (L > PU)
                                {
                                    sForce = 0f;
                                }
                                else
                                {
                                    sForce = Mathf.Sqrt(2 * K * Nq * Q * DT_out) / tubeShearFoS;
                                }

                                nail._sForce = sForce / 1000;
                            }
                            else
                            {
                                nail._sForce = 0;
                            }

                            sliceLine0.SCos += nail._sForce / S_maxH * LorriMex.RMathExtensions.CosDeg(sliceLine0.SliceFailureAngle + delta);
                            sliceLine0.SSin += nail._sForce / S_maxH * deltaSin;

                            break;
                        }
                        else
                        {
                            nail._tForce = 0;
                            nail._L_Fail = 0;
                            nail._sForce = 0;
                        }
                    }

                }
            }
        }
        bottomDrive = 0f;
        float sumW = 0f;
        float Fs0Sum = 0f;
        // Drive sums over slices I0 to I1 − 1. Seismic drive reduces weight by (1 − kv) and adds
        // W·kh·α, with α = cos θ − Y/r and Y half the slice height. sumW only feeds the testing
        // log.
        for (int i = sliceLineI0; i < sliceLineI1; i++)
        {
            RSliceLine sliceLine = this.SliceLines[i];
            float W = sliceLine.SliceWeight; //(polynomial) kN/m
            float Q = sliceLine.Q;
            float Math_sin_Theta = sliceLine.SliceFailureAngleSin;
            float TForceCos = sliceLine.TCos; //kN/m
            if (UseSeismics) //Static versus Seismic Inputs
            {
                float kv = (float)this.LSnap.Seismics.Kv;
                float kh = (float)this.LSnap.Seismics.Kh;
                float Y = (sliceLine.SliceTop.y - sliceLine.SliceFailure.y) / 2; //midpoint of sliceline
                float alpha = LorriMex.RMath.CosDeg(sliceLine.SliceFailureAngle) - Y / r;
                float seismicDrive;
                if (IncludeShear)
                {
                    seismicDrive = (W * (1 - kv) + Q) * Math_sin_Theta - TForceCos + W * kh * alpha - sliceLine.SSin;
                }
                else
                {
                    seismicDrive = (W * (1 - kv) + Q) * Math_sin_Theta - TForceCos + W * kh * alpha;
                }
                bottomDrive += seismicDrive;
            }
            else
            {
                float horizontalDrive;
                if (IncludeShear)
                {
                    horizontalDrive = (W + Q) * Math_sin_Theta - TForceCos - sliceLine.SSin;
                }
                else
                {
                    horizontalDrive = (W + Q) * Math_sin_Theta - TForceCos;
                }
                sumW += W;
                bottomDrive += horizontalDrive;
            }

        }
        if (testing) LorriMex.RBase.Write("BottomDrive = ", bottomDrive, " N, sumW = ", sumW, " N");

        //iteratte to find factor of safety where stability produces unbalanced bottom drive for circle o coordinate and r radius
        const float fsMin = .25f;
        const float maxFS = 10f;
        // A circle with no positive drive is rejected before any iteration.
        if (bottomDrive > 0)
        {
            //resisting force on each slice
            for (int i = sliceLineI0; i < sliceLineI1; i++)
            {
                RSliceLine sliceLine = this.SliceLines[i];
                float c = sliceLine.failureSoilC; //kN/m
                float dx = sliceLine.SliceDx;
                float W = sliceLine.SliceWeight; //(polynomial) kN/m
                float Q = sliceLine.Q;
                float Math_tan_phi = sliceLine.failureSoilTanPhi;
                float porePressure = 0f;
                float TForceSin = sliceLine.TSin; //kN/m
                float waterY = sliceLine.SliceWaterElevation;
                float failureY = sliceLine.Failure.y;
                // Pore pressure is the water head above the failure point times 9.81, applied over
                // the slice width, and only for soils with friction.
                if (waterY > failureY && (float)sliceLine.FailureSoil.Phi > 0f)
                {
                    porePressure = (waterY - failureY) * 9.81f;
                }

                float normalForce;
                if (UseSeismics) //Static versus Seismic Inputs Part 2
                {
                    float kv = (float)this.LSnap.Seismics.Kv;
                    normalForce = W * (1 - kv) + Q - porePressure * dx + TForceSin;
                }
                else
                {
                    normalForce = W + Q - porePressure * dx + TForceSin;
                }
                if (IncludeShear)
                {
                    normalForce -= sliceLine.SCos;
                }
                // Resistance is cohesion over the slice width plus normal force times tan φ. It is
                // fixed here and divided by the fs-dependent m term on each iteration.
                sliceLine.TopResist = c * dx + normalForce * Math_tan_phi;
            }

            float fsPrevious = maxFS;
            const int maxIterations = 20;
            int iteration = 0;
            // Iterates with Bishop's m = cos θ + tan φ·sin θ / fs until the result settles within
            // 0.03, 20 passes run, or fs leaves (0.25, 10]. The first pass compares against 10, so
            // a seed of 5 always iterates.
            for (; iteration < maxIterations && !float.IsInfinity(fs) && !LorriMex.RMath.AboutEqual(fsPrevious, fs, 0.03f) && fs > fsMin && fs <= maxFS; iteration++)
            {
                Fs0Sum = 0f;
                for (int i = sliceLineI0; i < sliceLineI1; i++)
                {
                    RSliceLine sliceLine = this.SliceLines[i];
                    float m = sliceLine.SliceFailureAngleCos + sliceLine.failureSoilTanPhi * sliceLine.SliceFailureAngleSin / fs;
                    if (m != 0f)
                    {
                        sliceLine.Fs0 = sliceLine.TopResist / m;
                        Fs0Sum += sliceLine.Fs0;
                    }
                    else
                    {
                        sliceLine.Fs0 = 0f;
                    }
                }
                fsPrevious = fs;
                fs = Fs0Sum / bottomDrive;
                // Damped update: one third raw value, two thirds previous. Example: previous 1.5
                // and raw 1.2 give 1.4.
                fs = (fs + 2f * fsPrevious) / 3f;

                if (fs < fsMin) break;
            }
            // Only a run that converged before the iteration cap, within (fsMin, maxFS], is stored
            // in startFs and seeds the next circle (a seed above maxFS would stop every later
            // iteration at once). Other runs still return true if fs stayed above fsMin.
            if (iteration < maxIterations && fs > fsMin && fs <= maxFS)
            {
                startFs = fs;
                return true;
            }
        }
        else
        {
            return false;
        }
        return fs > fsMin;
    }

    /// <summary>
    /// Adds one ball element at the given position and always returns true.
    /// </summary>
    protected bool AddNewElement(LorriMex.V3 position)
    {
        float r = this.Elements.Resolution / 2f;
        int index = this.Elements.GetNearestIndex(position);
        RTetraElement tetra = new RTetraElement()
        {
            Index = index,
            Ball = new RBallElement()
            {
                Radius = r,
                Location = position
            }
        };
        Elements.Add(tetra);
        return true;
    }

    /// <summary>
    /// x.x is the center of all lines, x.y is radius
    /// </summary>
    public LorriMex.V2 GetRadiusRange(LorriMex.V2 o)
    {
        float left = this.SliceLines[0].Top.x, right = this.SliceLines[this.SliceLines.Count - 1].Top.x;
        float left_y = this.SliceLines.topPnts.GetXLocation(left).y, right_y = this.SliceLines.topPnts.GetXLocation(right).y;
        return new LorriMex.V2(this.SliceLines.topPnts.Distance(o), LorriMex.RMathExtensions.Sqrt(LorriMex.RMath.Min(o.Distance2(new LorriMex.V2(left, left_y)), o.Distance2(new LorriMex.V2(right, right_y)))));
    }

    public void UpdateScale()
    {
        // Ticks and labels are destroyed in index pairs, relying on the two lists staying the same
        // length.
        for(int i = 0; i < fsScaleLines.Count; i++)
        {
            Destroy(fsScaleLines[i]);
            Destroy(texts[i].gameObject);            
        }

        fsScaleLines.Clear();
        texts.Clear();

        if (ShowPlot)
        {
            for (int i = LorriMex.RMathExtensions.Ceil(this.fsColorScale.v.x); i <= LorriMex.RMathExtensions.Floor(this.fsColorScale.v.y); i++)
            {
                RText3D text = new RText3D(base.gameObject, TextAnchor.MiddleRight);
                texts.Add(text);
                string textString = string.Empty + i;
                // Each label sits 0.5 left of the bar at a height from the range's GetNormal(i),
                // and its tick runs from 0.25 to 0.5 along x from the label.
                LorriMex.V3 location = new LorriMex.V3(LSnap.SliceLines.x0 - 4f - fsScaleW - .5f, fsScaleTop + 1f + fsScaleH - fsScaleH * this.fsColorScale.v.GetNormal(i), -.2f);
                text.BuildText(location, textString, Pkg.panelTextHeight);
                text.gameObject.transform.parent = this.transform;


                fsScaleLines.Add(Pkg.DrawLine(null, this.transform, location + LorriMex.V3.XAxis * .25f, location + LorriMex.V3.XAxis * .5f, fsScaleW / 4f, Color.gray, 0));
            }
        }
    }

    public void OnSliceLinesChanged()
    {
        // Skipped during loading, so neither a recalculation nor a scale rebuild happens then.
        if (!RPackage.IsLoading)
        {
            Calc();
            Draw_fsScale();
        }
    }

    public override void StartGui()
    {
        base.StartGui();
        Calc();
    }

    /// <summary>
    /// Slope Analysis Tab
    /// </summary>
    public USnap LSnap
    {
        get
        {
            return this.ParentTab as USnap;
        }
    }
    /// <summary>
    /// Dereferences LSnap without a check, so ValueChanged tests LSnap before using it.
    /// </summary>
    public USnap_Supports_Settings Walls
    {
        get
        {
            return LSnap.Supports.Settings;
        }
    }

    /// <summary>
    /// Unity button 0 is the left mouse button and 1 is the right.
    /// </summary>
    public bool LeftMouse()
    {
        return Input.GetMouseButton(0);
    }
    public bool RightMouse()
    {
        return Input.GetMouseButton(1);
    }


    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);

        // Selecting the tab recalculates; deselecting only hides the graphics.
        if (selected)
        {
            Calc();
        }

        if (lines != null)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                RLine line = lines[i];
                if (line != null && line.gameObject != null)
                {
                    line.gameObject.Active(selected);
                }
            }
        }
        foreach (RLine circle in circles)
        {
            if (circle.gameObject != null)
            {
                circle.gameObject.Active(selected);
            }
        }
        foreach (RText3D circleText in texts)
        {
            if (circleText.gameObject != null)
            {
                circleText.gameObject.Active(selected);
            }
        }
        // Same index scheme as Circles and CircleText: each active wall, then this tab's own
        // lists.
        for (int i_wall = 0; i_wall < LSnap.Walls_Active.Count() + 1; i_wall++)
        {
            List<RLine> circles = this.Circles(i_wall);
            RText3D circleText = this.CircleText(i_wall);
            //new circle
            for (int i = 0; i < circles.Count; i++)
            {
                circles[i].gameObject.Active(selected);
            }
            if (circles.Count > 0)
            {
                if (i_wall < LSnap.Walls_Active.Count())
                {
                    USnap_WallBase wall = LSnap.Walls_Active.ElementAt<USnap_WallBase>(i_wall);
                    if (wall != null && wall.circleText != null) wall.circleText.gameObject.Active(selected);
                }
                else
                {
                    if (circleText != null) circleText.gameObject.Active(selected);
                }
            }
        }

        if (Elements != null && Elements.tetraMesh != null)
        {
            Elements.tetraMesh.Active(selected);
        }
        fsMeshObj.Active(selected);

        // Switches the parent view to 2D while this tab is selected.
        this.LSnap.Set_2D(selected);
    }

    /// <summary>
    /// Check entry
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="save"></param>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // A new colour range recalculates and redraws the scale even without save. When saving
        // with elements present, Calc is called again.
        if (entry == this.fsColorScale)
        {
            OnSliceLinesChanged();

            if (this.Elements != null && this.Elements.Count > 0 && save)
            {
                Calc();
            }
        }
        else if (entry == ConstructionNumber)
        {
            if (LSnap != null)
            {
                if (Walls != null)
                {
                    // Construction number changes reach the walls with save forced to true and
                    // recalculate regardless of this call's save flag.
                    Walls.ConstructionNumber.v = ConstructionNumber;
                    Walls.ValueChanged(Walls.ConstructionNumber, save: true);
                }
            }
            OnSliceLinesChanged();
        }
        else if (entry == ShowPlot)
        {
            if (save) OnSliceLinesChanged();
        }
        else if (entry == UseSeismics)
        {
            // Calc starts before the shared seismic flag is synced, so code reading LSnap.Seismics
            // during that call still sees the old value.
            if (save)
            {
                Calc();

                if (this.LSnap.Seismics.UseSeismics.v != UseSeismics.v)
                {
                    this.LSnap.Seismics.UseSeismics.v = UseSeismics;
                    this.LSnap.Seismics.ValueChanged(this.LSnap.Seismics.UseSeismics, save: true);
                }
            }
        }
        else if (save)
        {
            Calc();
        }

        // Base handling runs last, after every branch above.
        base.ValueChanged(entry, prevVal, save);
    }
}
