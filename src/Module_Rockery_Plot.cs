/*
 * Draws an editable side view of a rockery wall: seven hidden handle spheres sit at points worked
 * out from the wall geometry, each paired by list index with a small arrow quad, and 3D text
 * labels show current values. StartGui builds the spheres, quads, arrow objects and labels in that
 * order, then runs the wall calculation. While the tab is selected, UpdateGui raycasts the mouse.
 * Hovering highlights a handle and shows its value in the status line; holding a button drags it
 * over a panel layer, turning its new position back into one geometry value and recalculating.
 * DrawGui shows handles only while selected.
 */
using System.Collections.Generic;
using LorriMex;
using UnityEngine;

using Material = UnityEngine.Material;

[System.Serializable]
[RAtt(ERAtt.Name, "Plot", ERAtt.Description, "Rockery Wall Diagram")]
public class Module_Rockery_Plot : RTab
{
    /// <summary>
    /// Null when the parent tab is not a Module_Rockery; Project and Wall below chain off it and
    /// also yield null then.
    /// </summary>
    public Module_Rockery Rockery { get { return ParentTab as Module_Rockery; } }
    public Module_Rockery_Project Project { get { return Rockery != null ? Rockery.Project : null; } }
    public Module_Rockery_Input Wall { get { return Rockery != null ? Rockery.Input : null; } }
	public bool IsValidKey { get { return Project != null && Project.IsValidKey; } }

    #region Mesh

    /// <summary>
    /// Every label is added here as it is created in StartGui; the named fields below point at the
    /// same objects.
    /// </summary>
    public List<RText3D> texts = new List<RText3D>();
    public RText3D BaseText3D;
    public RText3D DText3D;
    public RText3D HrText3D;
    public RText3D Gamma_r_Text3D;
    public RText3D RetainedSoil_Text3D;
    public RText3D Gamma_s_Text3D;
    public RText3D Psi_Text3D;
    public RText3D c_Text3D;
    public RText3D OtherParameters_Text3D;
    public RText3D A_Text3D;
    public RText3D qs_Text3D;

    /// <summary>
    /// Points, ArrowMeshes and Arrows are filled in the same order, so index i in each refers to
    /// the same handle; SetArrows and the highlight code depend on this pairing.
    /// </summary>
    private List<Mesh> ArrowMeshes = new List<Mesh>();
    public Material RightLeftArrowMaterial;
    public Mesh BaseArrowMesh { get; set; } private GameObject BaseSphere;
    public Mesh FaceArrowMesh { get; set; } private GameObject FaceSphere;
    public Mesh HeightArrowMesh { get; set; } private GameObject HeightSphere;
    public Mesh BackcutArrowMesh { get; set; } private GameObject BackcutSphere;
    public Mesh DArrowMesh { get;set; } private GameObject DSphere;
    public Mesh BetaArrowMesh { get; set; } private GameObject BetaSphere;
    public Mesh qsArrowMesh { get; set; } private GameObject qsSphere;

    /// <summary>
    /// Vertical offset added to every label position; DrawGui replaces it with the parent tab's
    /// world y each frame, so 5 only applies before the first DrawGui.
    /// </summary>
    private float dy = 5;
    /// <summary>
    /// Used as raycast bitmasks (1 &lt;&lt; 9 and 1 &lt;&lt; 10): the panel layer gives the drag
    /// plane and the point layer gives the handles.
    /// </summary>
    private int PanelLayer = 9;
    private int PointLayer = 10;
    private List<GameObject> Points = new List<GameObject>();
    private List<GameObject> Arrows = new List<GameObject>();
    /// <summary>
    /// clickP is the offset from the grabbed handle to the first hit point, so a drag keeps that
    /// gap instead of snapping the centre to the cursor; Point is the handle being dragged, or
    /// null.
    /// </summary>
    private V2 clickP; private GameObject Point;
    [RAtt(ERAtt.Name, "Reset", ERAtt.Description, "Reset plot to default view settings")]
    public REntryMethod Method_ResetView;
    public void ResetView()
    {
        // Moves the character controller and zeroes both its rotation and the rotator's tilt and
        // spin.
        RTab.Pkg.characterController.transform.position = new V3(2.5f, -7, -12);
        RTab.Pkg.characterController.transform.rotation = Quaternion.Euler(0, 0, 0);
        RPackage.This.cameraRotator.Tilt = 0;
        RPackage.This.cameraRotator.Spin = 0;
        // Runs the rotator's UpdateCamera 100 times back to back within this one call instead of
        // across later frames.
        for (int i = 0; i < 100; i++)
            RPackage.This.cameraRotator.UpdateCamera();
    }

    #endregion

    #region Gui

    public override void StartGui()
    {
        // Nothing here checks Wall for null, so StartGui needs a Rockery parent with Input set.
        base.StartGui();
        float r = .2f;
        // Handle positions in diagram units: base at (B, 0), face at (H / FaceRatio, H), height at
        // (B, H), backcut 0.3 past B plus H / BackcutRatio, D on the left edge, beta at (B + H,
        // H), and qs above the road corner by qs / 25.
        Points.Add(BaseSphere = DrawSphere(Wall.Geometry.B, 0, r, Color.yellow) );
        Points.Add(FaceSphere = DrawSphere(Wall.Geometry.H / Wall.Geometry.FaceRatio, Wall.Geometry.H, r, Color.yellow) );
        Points.Add(HeightSphere = DrawSphere(Wall.Geometry.B, Wall.Geometry.H, r, Color.yellow) );
        Points.Add(BackcutSphere = DrawSphere(Wall.Geometry.B + .3f + Wall.Geometry.H / Wall.Geometry.BackcutRatio, Wall.Geometry.H, r, Color.yellow) );
        Points.Add(DSphere = DrawSphere(0, Wall.Geometry.D, r, Color.yellow) );
        Points.Add(BetaSphere = DrawSphere(Wall.Geometry.B + Wall.Geometry.H, Wall.Geometry.H, r, Color.yellow) );
        V2 p = Wall.RoadCorner;
        // qs is drawn at 1/25 scale, e.g. qs = 10 puts the handle 0.4 above the road corner.
        Points.Add(qsSphere = DrawSphere(p.x, p.y + Wall.Geometry.qs / 25, r, Color.yellow));
        for (int i = 0; i < Points.Count; i++)
        {
            // The spheres are not drawn; only their colliders are needed for picking, and the
            // arrow quads are what the user sees. The final 10 passed to Pkg.DrawSphere equals
            // PointLayer.
            Points[i].GetComponent<Renderer>().enabled = false;
        }

        BaseSphere.name = "BaseSphere";
        FaceSphere.name = "FaceSphere";
        HeightSphere.name = "HeightSphere";
        BackcutSphere.name = "BackcutSphere";
        DSphere.name = "DSphere";
        BetaSphere.name = "BetaSphere";
       	qsSphere.name = "qsSphere";

        // One square mesh per handle, added in the same order as Points so SetArrows can pair them
        // by index.
        ArrowMeshes.Add(BaseArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(FaceArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(HeightArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(BackcutArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(DArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(BetaArrowMesh = Rockery.GetSquareMesh());
        ArrowMeshes.Add(qsArrowMesh = Rockery.GetSquareMesh());
        // Must run after both Points and ArrowMeshes are filled, and before the meshes are wrapped
        // in objects below.
        SetArrows();

        Arrows.Add(Rockery.CreateMeshObj(BaseArrowMesh, RightLeftArrowMaterial, "BaseArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(FaceArrowMesh, RightLeftArrowMaterial, "FaceArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(HeightArrowMesh, RightLeftArrowMaterial, "HeightArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(BackcutArrowMesh, RightLeftArrowMaterial, "BackcutArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(DArrowMesh, RightLeftArrowMaterial, "DArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(BetaArrowMesh, RightLeftArrowMaterial, "BetaArrowMesh", transform));
        Arrows.Add(Rockery.CreateMeshObj(qsArrowMesh, RightLeftArrowMaterial, "qsArrowMesh", transform));
        // Yellow marks an idle handle; magenta marks the hovered or grabbed one.
        for (int i = 0; i < Arrows.Count; i++)
            Arrows[i].GetComponent<Renderer>().material.color = Color.yellow;

        texts.Add(BaseText3D = new RText3D(gameObject, TextAnchor.MiddleCenter));
        texts.Add(DText3D = new RText3D(gameObject, TextAnchor.MiddleCenter));
        texts.Add(HrText3D = new RText3D(gameObject, TextAnchor.MiddleCenter));
        texts.Add(Gamma_r_Text3D = new RText3D(gameObject, TextAnchor.UpperCenter));
        texts.Add(RetainedSoil_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(Gamma_s_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(Psi_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(c_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(OtherParameters_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(A_Text3D = new RText3D(gameObject, TextAnchor.MiddleLeft));
        texts.Add(qs_Text3D = new RText3D(gameObject, TextAnchor.LowerLeft));
        // Labels need the text objects to exist, so UpdateText only does work once the lines above
        // have run.
        UpdateText();
        Wall.Calc();
    }
    private void SetArrows()
    {
        // Reshapes each square mesh into a small quad around its handle, e.g. a horizontal handle
        // at (2, 3) gives corners x 1.8 to 2.2, y 2.9 to 3.1, at z -0.25.
        for (int i = 0; i < Points.Count; i++)
        {
            GameObject point = Points[i]; Vector3 p = point.transform.localPosition + new Vector3(0, 0, 0);
            Mesh m = ArrowMeshes[i];
            // Height, D, beta and qs handles move up or down, so their quads are tall (0.2 by
            // 0.4); the others move sideways and are wide (0.4 by 0.2). The mesh must already have
            // at least four vertices.
            bool v = m == HeightArrowMesh || m == DArrowMesh || m == BetaArrowMesh || m == qsArrowMesh; Vector3[] vertices = m.vertices;
            float w = v ? .1f : .2f, h = v ? .2f : .1f, z = -.25f;
            // The vertical case puts each vertex index one corner further round than the
            // horizontal case, so anything mapped onto the quad by vertex index turns a quarter
            // turn.
            if (v)
            {
                vertices[3] = (p + new V3(-w, -h, z));
                vertices[0] = (p + new V3(-w, h, z));
                vertices[1] = (p + new V3(w, h, z));
                vertices[2] = (p + new V3(w, -h, z));
            }
            else
            {
                vertices[0] = (p + new V3(-w, -h, z));
                vertices[1] = (p + new V3(-w, h, z));
                vertices[2] = (p + new V3(w, h, z));
                vertices[3] = (p + new V3(w, -h, z));
            }
            m.vertices = vertices;
            // Bounds are recomputed because the vertices moved; without it the quad can be culled
            // or picked by its old extent.
            m.RecalculateBounds();
        }
    }
	public void SetSphereLocations()
	{
		// Quietly does nothing before StartGui has created the handles.
		if ( Wall == null || BaseSphere == null )
			return;

		BaseSphere.transform.localPosition = new V3(Wall.Geometry.B, 0, 0);
		HeightSphere.transform.localPosition = new V3(Wall.Geometry.B, Wall.Geometry.H, 0);
		FaceSphere.transform.localPosition = new V3(Wall.Geometry.H / Wall.Geometry.FaceRatio, Wall.Geometry.H, 0);
		BackcutSphere.transform.localPosition = new V3(Wall.Geometry.B + .3f + Wall.Geometry.H / Wall.Geometry.BackcutRatio, Wall.Geometry.H, 0);
		DSphere.transform.localPosition = new V3(0,Wall.Geometry.D,0);
		// The beta handle rises tan(Beta) * H above the wall top, e.g. Beta = 45 and H = 2 gives y
		// = 4.
		BetaSphere.transform.localPosition = new V3(Wall.Geometry.B + Wall.Geometry.H, Wall.Geometry.H + RMath.TanDeg(Wall.Geometry.Beta) * Wall.Geometry.H, 0);
		V2 p = Wall.RoadCorner;
		qsSphere.transform.localPosition = new Vector3(p.x, p.y + Wall.Geometry.qs/25, 0);
		// Arrow quads are rebuilt from the new handle positions so they follow the spheres.
		SetArrows();
	}
    public GameObject DrawSphere(float x, float y, float r, Color color)
    {
        // The handle is parented to this tab's transform, so x and y are local diagram
        // coordinates.
        return Pkg.DrawSphere(null, transform, new V3(x, y, 0), r, color, 10);
    }
    public bool LeftMouse()
    {
        // True on every frame the button is held, not just the frame it is pressed.
        return Input.GetMouseButton(0);
    }
    public bool RightMouse()
    {
        return Input.GetMouseButton(1);
    }
    public override void UpdateGui()
    {
        base.UpdateGui();
        // While selected, the camera rotator is turned off so mouse drags move handles instead of
        // the view.
        if (IsSelected())
            RPackage.This.cameraRotator.enabled = false;
        if (!IsSelected())
            return;

        Event guiEvent = Pkg.currentEvent;
        if (guiEvent != null)
        {
            Camera c = Pkg.mainCamera.GetComponent<Camera>();
            Vector2 mousePosition = guiEvent.mousePosition;
            // GUI event coordinates start at the top of the screen and ScreenPointToRay counts
            // from the bottom, so y is flipped.
            mousePosition.y = c.pixelHeight - mousePosition.y;
            Ray r = c.ScreenPointToRay(mousePosition); RaycastHit hit;
            // A nonzero hotControl means an IMGUI control owns the mouse; then the button branch
            // is skipped and only the hover code below runs.
            if (GUIUtility.hotControl == 0)
            {
                if (LeftMouse() || RightMouse())
                {
                    // Hits on the panel layer give the plane point under the cursor; missing the
                    // panel drops any selection.
                    bool rCast = Physics.Raycast(r, out hit, float.PositiveInfinity, 1 << PanelLayer);
                    if (rCast)
                    {
                        V2 hP = rCast ? new V2(hit.point.x, hit.point.y) : V2.Empty;
                        if (Point)
                        {
                            // The handle moves freely in x and y, but each case below reads only
                            // the one coordinate its value depends on.
                            Point.transform.localPosition = (hP + clickP).ToV3XY;
                            if (Point == BaseSphere)
                            {
                                Wall.Geometry.B.w = Point.transform.localPosition.x;
                            }
                            else if (Point == HeightSphere)
                            {
                                Wall.Geometry.H.w = Point.transform.localPosition.y;
								Wall.Geometry.ValueChanged(Wall.Geometry.H, null, false);
                            }
                            else if (Point == FaceSphere)
                            {
                                // Inverse of the face handle's x = H / FaceRatio, e.g. H = 2 at x
                                // = 0.5 gives FaceRatio = 4.
                                Wall.Geometry.FaceRatio.w = Wall.Geometry.H / Point.transform.localPosition.x;
                            }
                            else if (Point == BackcutSphere)
                            {
                                // Inverse of the backcut handle position, taking away the 0.3 gap
                                // and B before dividing H by the rest.
                                Wall.Geometry.BackcutRatio.w = Wall.Geometry.H / (Point.transform.localPosition.x - .3f - Wall.Geometry.B);
                            }
                            else if (Point == DSphere)
                            {
                                Wall.Geometry.D.w = Point.transform.localPosition.y;
                            }
                            else if (Point == BetaSphere)
                            {
                                // Inverse of SetSphereLocations, e.g. H = 2 and the handle at y =
                                // 3 gives atan(0.5), about 26.6 degrees.
                                Wall.Geometry.Beta.w = RMath.ATanDeg((Point.transform.localPosition.y - Wall.Geometry.H) / Wall.Geometry.H);
                            }
                            else if (Point == qsSphere)
							{
                                // Undoes the 1/25 scale, e.g. 0.4 above the road corner gives qs =
                                // 10.
                                Wall.Geometry.qs.w = (Point.transform.localPosition.y - Wall.RoadCorner.y) * 25;
                            }
                            // Recalculates the wall with the new value, then refreshes the status
                            // line and, through UpdateStatus, the labels.
                            Wall.Calc();
							UpdateStatus(Point);
                        }
                        else
                        {
                            // No handle is held yet, so this press tries to pick one on the point
                            // layer.
                            bool pCast = Physics.Raycast(r, out hit, float.PositiveInfinity, 1 << PointLayer);
                            if (pCast)
                            {
                                if (Point)
                                {
                                    Point.GetComponent<Renderer>().material.color = Color.yellow;
                                    Arrows[Points.IndexOf(Point)].GetComponent<Renderer>().material.color = Color.yellow;
                                }

                                Point = hit.collider.gameObject;
                                Point.GetComponent<Renderer>().material.color = Color.magenta;
                                Arrows[Points.IndexOf(Point)].GetComponent<Renderer>().material.color = Color.magenta;
                                // Records the offset so later frames keep the handle at the same
                                // distance from the cursor.
                                clickP = Point.transform.localPosition.ToV2XY() - hP;
                            }
                            else
                            {
                                if (Point)
                                {
                                    Point.GetComponent<Renderer>().material.color = Color.yellow;
                                    Arrows[Points.IndexOf(Point)].GetComponent<Renderer>().material.color = Color.yellow;
                                }
                                Point = null;
                                RBase.Status(string.Empty, 0);
                            }
                        }
                    }
                    else
                    {
                        if (Point)
                        {
                            Point.GetComponent<Renderer>().material.color = Color.yellow;
                            Arrows[Points.IndexOf(Point)].GetComponent<Renderer>().material.color = Color.yellow;
                        }
                        Point = null;
                        RBase.Status(string.Empty, 0);
                    }
                    // Returns while a button is held so the hover reset below cannot clear the
                    // grabbed handle.
                    return;
                }
            }
            // Reached when no button is held or an IMGUI control is hot: every handle goes back to
            // yellow and the grab is released.
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i].GetComponent<Renderer>().material.color = Color.yellow;
                Arrows[i].GetComponent<Renderer>().material.color = Color.yellow;
            }
            Point = null;
            bool pCast1 = Physics.Raycast(r, out hit, float.PositiveInfinity, 1 << PointLayer);
            if (pCast1)
            {
                // The hovered collider is looked up in Points to find its matching arrow.
                int i= Points.IndexOf(hit.collider.gameObject);
                Points[i].GetComponent<Renderer>().material.color = Color.magenta;
                Arrows[i].GetComponent<Renderer>().material.color = Color.magenta;
                UpdateStatus(Points[i]);
            }
            else
            {
                Point = null;
                RBase.Status(string.Empty, 0);
            }
        }
    }
    public void UpdateText()
    {
        if ( Wall == null || Wall.Geometry == null || BaseText3D == null )
            return;

		// Labels read from the geometry, soil and seismic settings and are placed in diagram units
		// plus dy.
		string text = Wall.Geometry.B.Name + " = " + Wall.Geometry.B.GetVString() + " " + Wall.Geometry.B.Unit;
        BaseText3D.BuildText(new V3(Wall.Geometry.B / 2, -.3f + dy, -.05f), text, 16);
		text = Wall.Geometry.Hr.Name + " = " + Wall.Geometry.Hr.GetVString() + " " + Wall.Geometry.Hr.Unit;
        // The Hr label sits left of the wall, half way up the span from D to D + Hr.
        HrText3D.BuildText(new V3(-1.2f, Wall.Geometry.D + Wall.Geometry.Hr/2 + dy, -.05f), text, 16);
        Gamma_r_Text3D.BuildText(new V3(Wall.Geometry.B / 2, Wall.Geometry.H / 2 + dy, -.25f), Wall.Geometry.GammaR.Name, 16);
        RetainedSoil_Text3D.BuildText(new V3(Wall.Geometry.B + 1, Wall.Geometry.H / 2 + .6f + dy, -.4f), "Retained Soil:", 16);
        text = Wall.Soil.GammaS.Name + " = " + Wall.Soil.GammaS.GetVString() + " " + Wall.Soil.GammaS.Unit;
        Gamma_s_Text3D.BuildText(new V3(Wall.Geometry.B + 1.5f, Wall.Geometry.H / 2 + .4f + dy, -.4f), text, 16);
        text = Wall.Soil.Phi.Name + " = " + Wall.Soil.Phi.GetVString() + " " + Wall.Soil.Phi.Unit;
        Psi_Text3D.BuildText(new V3(Wall.Geometry.B + 1.5f, Wall.Geometry.H / 2 + .2f + dy, -.4f), text, 16);
        text = Wall.Soil.C.Name + " = " + Wall.Soil.C.GetVString() + " " + Wall.Soil.C.Unit;
        c_Text3D.BuildText(new V3(Wall.Geometry.B + 1.5f, Wall.Geometry.H / 2 + dy, -.4f), text, 16);
        OtherParameters_Text3D.BuildText(new V3(Wall.Geometry.B + 1, Wall.Geometry.H / 2 - .4f + dy, -.4f), "Other Parameters:", 16);
        text = Wall.Seismics.A.Name + " = " + Wall.Seismics.A.GetVString() +" " + Wall.Seismics.A.Unit;
        A_Text3D.BuildText(new V3(Wall.Geometry.B + 1.5f, Wall.Geometry.H / 2 - .6f + dy, -.4f), text, 16);
		text = Wall.Geometry.D.Name + " = " + Wall.Geometry.D.GetVString() + " " + Wall.Geometry.D.Unit;
        DText3D.BuildText(new V3(-1.2f, Wall.Geometry.D/2 + dy, -0.05f), text, 16);
		text = Wall.Geometry.qs.Name + " = " + Wall.Geometry.qs.GetVString() + " " + Wall.Geometry.qs.Unit;
        V2 p = Wall.RoadCorner;
        // Kept 0.1 up and right of the qs handle, using the same 1/25 scale.
        qs_Text3D.BuildText(new V3(p.x + .1f, p.y + Wall.Geometry.qs / 25 + .1f + dy, -.05f), text, 16);
    }

    private void UpdateStatus(GameObject point)
    {
        if (point == BaseSphere)
        {
			string text = Wall.Geometry.B.Name + " = " + Wall.Geometry.B.GetVString() + " " + Wall.Geometry.B.Unit;
            RBase.Status(text+", "+Wall.Geometry.B.Description+", Move right or left to change", 0);
        }
        else if (point == HeightSphere)
        {
			string text = Wall.Geometry.Hr.Name + " = " + Wall.Geometry.Hr.GetVString() + " " + Wall.Geometry.Hr.Unit;
            RBase.Status(text+", "+Wall.Geometry.Hr.Description+", Move up or down to change", 0);
        }
        else if (point == FaceSphere)
            RBase.Status(Wall.Geometry.FaceRatio.Name + " = "+Wall.Geometry.FaceRatio.GetVString() + ", "+Wall.Geometry.FaceRatio.Description+", Move right or left to change", 0);
        else if (point == BackcutSphere)
            RBase.Status(Wall.Geometry.BackcutRatio.Name + " = "+Wall.Geometry.BackcutRatio.GetVString() + ", "+Wall.Geometry.BackcutRatio.Description+", Move right or left to change", 0);
        else if (point == DSphere)
        {
            // The D case first runs the height case, whose status this then replaces; the net
            // effect is an extra UpdateText.
            UpdateStatus(HeightSphere);
			string text = Wall.Geometry.D.Name + " = " + Wall.Geometry.D.GetVString() + " " + Wall.Geometry.D.Unit;
            RBase.Status(text+", Move up and down to change", 0);
        }
        else if (point == BetaSphere)
            RBase.Status(Wall.Geometry.Beta.Name + " = "+Wall.Geometry.Beta.GetVString()+" " + Wall.Geometry.Beta.Unit + ", " + Wall.Geometry.Beta.Description+", Move up or down to change", 0);
        else if (point == qsSphere)
            RBase.Status(Wall.Geometry.qs.Name+" = "+Wall.Geometry.qs.GetVString() + " "+ Wall.Geometry.qs.Unit+(U.IsUS?string.Empty:"_")+", "+ Wall.Geometry.qs.Description+", Move up or down to change", 0);
        else RBase.Status(string.Empty, 0);
        // Refreshing labels here keeps them in step with every drag, since the drag code calls
        // this after each Calc.
        UpdateText();
    }

    public override bool DrawGui()
    {
        bool ret = base.DrawGui();
        // Labels are offset by the parent tab's world height, read again each frame.
        dy = ParentTab.transform.position.y;

        // Handles and arrows exist only while this tab is selected, so an unselected plot cannot
        // be picked or dragged.
        foreach ( GameObject pt in Points )
			pt.Active(IsSelected());

		foreach (GameObject gamo in Arrows)
			gamo.Active(IsSelected());


        return ret;
    }
    #endregion
}
