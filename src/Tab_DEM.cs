/*
 * Builds a set of spring-linked ball elements over a surface mesh, displays them, and lets the
 * user interact with them on each GUI update. Editing a display entry takes effect at once through
 * ValueChanged. Changing the surface type, a saved range or a saved resolution rebuilds the model
 * through a coroutine. UpdateGui hides every visual while the tab is not selected and restores
 * them when it is selected again. While P is held with a mouse button, it maps the surface hit
 * point either to mesh colours or to element displacements, depending on SurfaceType. For Membrane
 * and Wave Propagation it then steps a damped spring simulation and writes the positions back to
 * the mesh, spheres and arrows.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable(), RAtt(ERAtt.Name, "Membrane", ERAtt.Description, "2D model development and testing module")]
public partial class Module_DEM_Membrane : RTab {
    /// <summary>
    /// The code elsewhere compares against the names before each '|' in GetSurfaceTypes, so
    /// renaming an item means changing every one of those string comparisons too.
    /// </summary>
    [RAtt(ERAtt.Name, "RSurface Type", ERAtt.Description, "Type of surface to display", ERAtt.Val, "Wavefront",
        ERAtt.DropDownListItems, "GetSurfaceTypes")]
    public REntryDropDownList SurfaceType;

    /// <summary>
    /// Must link to an RMaterial before a build, because AddNewElement reads modulus, tensile
    /// strength, unit weight and restitution from the Material property without a null check.
    /// </summary>
    [RAtt(ERAtt.Name, "Material", ERAtt.Description, "RSurface material")]
    public REntryLink MaterialLink;
    
    /// <summary>
    /// Only a saved change to this range rebuilds the model; unsaved slider moves leave the
    /// existing elements in place.
    /// </summary>
    [RAtt(ERAtt.Name, "Range", ERAtt.Description, "Range dimensions for surface size and location: [minX~maxX x minZ~maxZ]," +
        " such as [0~10 x 0~10]",
        ERAtt.Format, "0.#", ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS, ERModule.Briririx, ERModule.RSurface, 
        ERAtt.MinMax, -100, 100, ERAtt.Val, "0~10", ERAtt.SliderStyle, ERSliderStyle.Long)]
    public REntryV2Range SurfaceLocation;

    /// <summary>
    /// Changing this moves every mesh vertex, ball and sphere onto this height, keeping their x and
    /// z.
    /// </summary>
    [RAtt(ERAtt.Name, "Elevation", ERAtt.Description, "Elevation of surface", 
      ERAtt.Unit, "ft", ERAtt.Format, "###.0#",
      ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0, 10)]
    public REntryFloat SurfaceElevation;
    
    /// <summary>
    /// A saved change rebuilds the model.
    /// </summary>
    [RAtt(ERAtt.Name, "Resolution", ERAtt.Description, "Distance between Model elements", 
        ERAtt.Unit, "ft", ERAtt.Format, "###.0##",
        ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .01, 2)]
    public REntryFloat Resolution;

    /// <summary>
    /// Number of simulation substeps that RunWavePropagationStep runs per UpdateGui call; it is
    /// shown only when IsWavePropagation is true.
    /// </summary>
    [RAtt(ERAtt.Name, "Iterations", ERAtt.Description, "Number of iterations to run for each wave propagation step",
      ERAtt.Unit, "ms", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 100, ERAtt.ShowIf, "IsWavePropagation", true)]
    public REntryInt Iterations;

    /// <summary>
    /// Divides the displacement before it becomes a palette coordinate, so a smaller value gives
    /// more colour change per foot of movement.
    /// </summary>
    [RAtt(ERAtt.Name, "Palette Scale", ERAtt.Description, "Resolution of display palette",
    ERAtt.Format, "###.0###", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .0001, 1, ERAtt.ShowIf, "IsWavePropagation", true)]
    public REntryFloat PaletteScale;

    [RAtt(ERAtt.Name, "Show Links", ERAtt.Description, "Display an arrow at each element link", ERAtt.Val, true)]
    public REntryBool ShowArrows;

    [RAtt(ERAtt.Name, "Show Elements", ERAtt.Description, "Display a sphere at each element", ERAtt.Val, true)]
    public REntryBool ShowElements;

    /// <summary>
    /// Used as the uniform sphere scale in ValueChanged and as the size passed to DrawSphere when
    /// elements are created.
    /// </summary>
    [RAtt(ERAtt.Name, "Element Radius", ERAtt.Description, "Display radius of each spherical element",
    ERAtt.Unit, "ft", ERAtt.Format, "###.0#", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .01, 2, ERAtt.ShowIf, "ShowElements", true)]
    public REntryFloat ElementRadius;

    [RAtt(ERAtt.Name, "Show Mesh", ERAtt.Description, "Display surface model mesh", ERAtt.Val, true)]
    public REntryBool ShowMesh;

    public Material palette;

    /// <summary>
    /// Set when a press hits the surface and kept while the left button stays down, so dragging
    /// keeps moving clickP; it is cleared on release.
    /// </summary>
    bool leftMouseDrag;
    bool leftMouseClick;
    /// <summary>
    /// Left button state from the previous update, used to detect the frame on which the button
    /// goes down.
    /// </summary>
    bool leftMouse0;

    /// <summary>
    /// Last surface point hit by the mouse ray while P is held.
    /// </summary>
    Vector3 clickP;

    public RElements Elements;

    bool InBuildElements;
    /// <summary>
    /// RunWavePropagationStep does nothing while this is false.
    /// </summary>
    bool IsBuilt;

    [RAtt(ERAtt.Name, "Build", ERAtt.Description, "Build Model")]
    public REntryMethod Method_BuildElements;


    /// <summary>
    /// Named by the SurfaceType attribute as its item source; each item is a name and a description
    /// separated by '|'.
    /// </summary>
    public string[] GetSurfaceTypes() {
        return new string[] { "Wavefront|Eikonal wavefront propagation", 
           "Nearest Point|Highlight nearest point to mouse", 
           "Membrane|Propagate shear wave across model", 
           "Wave Propagation|Propagate compression wave across model" 
        };
    }

    /// <summary>
    /// Null when the link is empty or does not point to an RMaterial, because of the 'as' cast.
    /// </summary>
    public RMaterial Material {
        get {
            return MaterialLink.Link as RMaterial;
        }
    }

    /// <summary>
    /// Referenced by name in the ShowIf settings of Iterations and PaletteScale; it is true for
    /// both simulated surface types.
    /// </summary>
    bool IsWavePropagation {
        get {
            return (string)SurfaceType == "Wave Propagation" || (string)SurfaceType == "Membrane";
        }
    }

    /// <summary>
    /// Before any model exists it returns without calling the base. Only one branch runs per
    /// change, and the rebuild branches start an asynchronous build.
    /// </summary>
    public override void ValueChanged(REntry entry, object prevVal, bool save) {

        if (Elements == null) return;

        // Unity returns a copy of the vertex array, so it is edited and then assigned back, which
        // is what actually updates the mesh.
        if (entry == SurfaceElevation) {
            Vector3[] v = Elements.mesh.vertices;
            for (int i = 0; i < v.Length; i++)
                v[i] = new Vector3(v[i].x, SurfaceElevation, v[i].z);
            Elements.mesh.vertices = v;
            foreach (RTetraElement element in Elements) {
                element.Ball.Location = new V3(element.Ball.Location.x, SurfaceElevation,
                    element.Ball.Location.z);
                if (element.Ball.Sphere != null)
                    element.Ball.Sphere.transform.position = element.Ball.Location;
            }

            // Arrows are moved in a second pass, after every ball has its new height, so that both
            // ends of each arrow use updated locations.
            foreach (RTetraElement element in Elements)
                foreach (RSpring spring in element.Ball.Spring.Springs)
                    spring.Dem.Arrow.MoveArrowTo(element.Ball.Location, spring.Element.Ball.Location);
        }
        else if (entry == ShowArrows)
            foreach (RTetraElement element in Elements)
                foreach (RSpring spring in element.Ball.Spring.Springs) {
                    // Arrows are created lazily, only the first time links are switched on.
                    if (spring.Dem.Arrow == null && ShowArrows)
                        spring.Dem.Arrow = RPackage.DrawArrow(spring.Dem.Arrow, transform, element.Ball.Location, spring.Element.Ball.Location);
                    spring.Dem.Arrow.Active(ShowArrows);
                }
        else if (entry == ShowElements)
            foreach (RTetraElement element in Elements)
                element.Ball.Sphere.Active(ShowElements);
        else if (entry == ElementRadius) {
            foreach (RTetraElement element in Elements)
                if (element.Ball.Sphere != null)
                    element.Ball.Sphere.transform.localScale = new V3(ElementRadius);
        }
        else if (entry == ShowMesh)
            Elements.tetraMesh.Active(ShowMesh);
        else if (save && entry == Resolution)
            BuildElements();
        else if (save && entry == SurfaceLocation)
            BuildElements();
        else if (entry == SurfaceType)
            BuildElements();
        base.ValueChanged(entry, prevVal, save);
    }

    public bool LeftMouse() {
        return Input.GetMouseButton(0);
    }

    public bool RightMouse() {
        return Input.GetMouseButton(1);
    }

    /// <summary>
    /// Builds the model as soon as the tab's GUI starts.
    /// </summary>
    public override void StartGui() {
        base.StartGui();
        BuildElements();
    }

    public override void UpdateGui() {
        base.UpdateGui();

        // Starts a build whenever no model exists yet.
        if (Elements == null)
            BuildElements();
        else {
            // While another tab is selected, the mesh, spheres and arrows are hidden.
            if (!IsSelected()) {
                Elements.tetraMesh.Active(false);
                foreach (RTetraElement element in Elements) {
                    element.Ball.Sphere.Active(false);
                    foreach (RSpring spring in element.Ball.Spring.Springs)
                        spring.Dem.Arrow.Active(false);
                }
            }
            else {
                // An inactive mesh marks that the visuals were hidden, so on reselection each one
                // is restored according to its own toggle.
                if (!Elements.tetraMesh.IsActive()) {
                    Elements.tetraMesh.Active(ShowMesh);
                    foreach (RTetraElement element in Elements) {
                        element.Ball.Sphere.Active(ShowElements);
                        foreach (RSpring spring in element.Ball.Spring.Springs)
                            spring.Dem.Arrow.Active(ShowArrows);
                    }
                }

                Event e = Pkg.currentEvent;

                if (e != null) {

                    // This is true only on the press frame: with the previous state false and the
                    // button down it is true, and on the next update leftMouse0 is true so it
                    // turns false.
                    leftMouseClick = LeftMouse() && !leftMouse0;
                    leftMouse0 = LeftMouse();

                    // A hotControl of 0 means no IMGUI control owns the mouse, so dragging a
                    // slider does not also act on the model.
                    if (GUIUtility.hotControl == 0) {
                        if (LeftMouse() || RightMouse()) {
                            if (Input.GetKey(KeyCode.P)) {
                                Vector2 mousePosition = e.mousePosition;
                                Camera camera = Pkg.mainCamera.GetComponent<Camera>();
                                // IMGUI mouse positions start at the top-left, while
                                // ScreenPointToRay expects a bottom-left origin, so y is flipped.
                                mousePosition.y = camera.pixelHeight - mousePosition.y;
                                Ray ray = camera.ScreenPointToRay(mousePosition);
                                RaycastHit hit;
                                // Layer mask 1 limits the ray to Unity's Default layer; a miss
                                // leaves b false and nothing is updated.
                                bool b = Physics.Raycast(ray, out hit, Mathf.Infinity, 1);
                                Vector3 v = b ? hit.point : Vector3.zero;

                                bool update = false;

                                if (b) {
                                    // A fresh press on the surface starts a drag, and a continued
                                    // drag keeps updating the point.
                                    if (leftMouseClick) {
                                        clickP = v;
                                        update = true;
                                        leftMouseDrag = true;
                                    }
                                    else if (LeftMouse() && leftMouseDrag) {
                                        clickP = v;
                                        update = true;
                                    }
                                    if (update) {
                                        // The palette coordinate grows with distance from the
                                        // click: a vertex 3.5 ft away gets 3.5 / 7 = 0.5, and
                                        // anything past about 6.93 ft is clamped to .99.
                                        if ((string)SurfaceType == "Wavefront") {
                                            Vector2[] uv = Elements.mesh.uv;
                                            Vector3[] p = Elements.mesh.vertices;
                                            // The loop indexes vertices by uv position, so the
                                            // mesh must have as many uv entries as vertices.
                                            for (int i = 0; i < uv.Length; i++)
                                                uv[i] = new Vector2((p[i].Distance(clickP) / 7).Clamp(0, .99f), 0);
                                            Elements.mesh.uv = uv;
                                        }
                                        else if ((string)SurfaceType == "Nearest Point") {
                                            // Only the vertex at the returned index is set to the
                                            // top of the palette; every other vertex is set to 0.
                                            int nearest = Elements.GetIndexNear(clickP);
                                            Vector2[] uv = Elements.mesh.uv;
                                            for (int i = 0; i < uv.Length; i++)
                                                uv[i] = new Vector2(i == nearest ? .99f : 0, 0);
                                            Elements.mesh.uv = uv;
                                        }
                                        else if ((string)SurfaceType == "Membrane") {
                                            // Each update while dragging lifts the nearest ball
                                            // 0.25 ft, and the spring step then spreads the bump
                                            // across the model.
                                            int nearest = Elements.GetNearestIndex(clickP);
                                            RTetraElement element = Elements[nearest];
                                            element.Ball.Location.y += .25f;
                                        }
                                        else if ((string)SurfaceType == "Wave Propagation") {
                                            // Pushes every forward and back neighbour 5% further
                                            // from the picked ball along its offset; a neighbour 1
                                            // ft away moves out 0.05 ft.
                                            int nearest = Elements.GetNearestIndex(clickP);
                                            RTetraElement element = Elements[nearest];
                                            foreach (RSpring spring in element.Ball.Spring.Springs) {
                                                V3 v3 = spring.Element.Ball.Location - element.Ball.Location;
                                                spring.Element.Ball.Location += v3 * .05f;
                                            }
                                            foreach (RSpring spring in element.Ball.Spring.BackSprings) {
                                                V3 v3 = spring.BackElement.Ball.Location - element.Ball.Location;
                                                spring.BackElement.Ball.Location += v3 * .05f;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (!LeftMouse())
                        leftMouseDrag = false;
                }
                // The simulation advances on every update while the tab is selected, not only
                // while the mouse is pressed.
                if ((string)SurfaceType == "Membrane")
                    RunWavePropagationStep();
                else if ((string)SurfaceType == "Wave Propagation")
                    RunWavePropagationStep();
            }
        }
    }

    /// <summary>
    /// Each substep clears the forces, adds the spring, damping and gravity forces, and then
    /// updates velocity followed by position. Because position uses the newly updated velocity,
    /// this is semi-implicit Euler. The mesh, spheres and arrows are synchronised only once, after
    /// all substeps.
    /// </summary>
    void RunWavePropagationStep() {

        if (!IsBuilt)
            return;

        int n = Iterations;
        for (int j = 0; j < n; j++) {

            // Zero-out element forces
            foreach (RTetraElement element in Elements)
                element.Ball.Dem.Force = V3.zero;

            // Calculate spring forces
            foreach (RTetraElement element in Elements) {
                // Each spring is handled once, from the element that owns it, and equal and
                // opposite forces are applied to both of its ends.
                foreach (RSpring spring in element.Ball.Spring.Springs) {
                    RTetraElement element2 = spring.Element;
                    V3 n2 = element2.Ball.Location - element.Ball.Location;
                    float n2m = n2.Mag;
                    // Displacement is the current length minus the rest length, so it is positive
                    // when stretched; with stiffness 100, a rest length of 1 and a length of 1.02,
                    // the force is -2.
                    spring.Dem.Displacement = n2m - spring.Dem.Length;
                    float force = -spring.Dem.Stiffness * spring.Dem.Displacement;

                    // A spring breaks when its tension, -force, exceeds its strength; nothing here
                    // ever resets IsBroken.
                    if ((!spring.Dem.IsBroken) && (-force > spring.Dem.TensionStrength))
                        spring.Dem.IsBroken = true;

                    // A broken spring still resists compression (negative displacement) but
                    // carries no tension.
                    if (spring.Dem.Displacement != 0f && (!spring.Dem.IsBroken || spring.Dem.Displacement < 0.0f)) {
                        n2 /= n2m; // unit vector
                        // Damping subtracts the relative velocity along the spring axis times the
                        // damping factor. When the spring is stretched, force is negative, so vect
                        // points from element2 back toward element, and the two updates pull the
                        // ends together.
                        V3 vect = n2 * (force - (element2.Ball.Dem.Velocity - element.Ball.Dem.Velocity).Dot(n2) * spring.Dem.Damping);
                        element.Ball.Dem.Force -= vect;
                        element2.Ball.Dem.Force += vect;
                    }
                    else {
                        // Broken springs under tension and springs at exactly their rest length
                        // record zero force and displacement.
                        spring.Dem.Force = 0;
                        spring.Dem.Displacement = 0;
                    }
                }
                if (Elements.UseGravity)
                    element.Ball.Dem.Force.y -= element.Ball.Dem.Mass * Elements.Gravity;
            }

            foreach (RTetraElement element in Elements) {
                element.Ball.Dem.Velocity += element.Ball.Dem.Force * (Elements.TimeStep / element.Ball.Dem.Mass);
                element.Ball.Dem.Velocity *= element.Ball.Dem.VelocityConstraint;
                // The position step uses the velocity just updated in the line above.
                V3 vel = element.Ball.Dem.Velocity * Elements.TimeStep;
                element.Ball.Location += vel;
                // Acceleration is stored from the final force but is not used in the integration.
                element.Ball.Dem.Acceleration = element.Ball.Dem.Force / element.Ball.Dem.Mass;
            }
        }

        Vector2[] uv = Elements.mesh.uv;
        Vector3[] v = Elements.mesh.vertices;

        // The bounds check against the element count and both arrays guards against size
        // mismatches; element i is assumed to drive vertex i.
        for (int i = 0; i < Elements.ElementN && i < uv.Length && i < v.Length; i++) {
            RTetraElement element = Elements[i];
            if (element != null && element.Ball != null) {
                if ((string)SurfaceType == "Membrane") {
                    // Height offset maps around the palette middle: a ball lifted 0.25 ft with
                    // scale 1 gives 0.25 / 1 / 2 + .5 = 0.625, balls below the surface give less
                    // than .5, and the result is clamped to [0, .99].
                    uv[i] = new Vector2(((element.Ball.Location.y - SurfaceElevation) / PaletteScale / 2 + .5f).Clamp(0, .99f), 0);
                }
                else if ((string)SurfaceType == "Wave Propagation") {
                    // Colour comes from the distance between the ball and its rest position, so it
                    // starts at 0 with no offset: a ball 0.1 ft away with scale 0.1 gets 0.5.
                    uv[i] = new Vector2((element.Ball.Location.Distance(Elements.IndexToPosition(i)) / PaletteScale / 2).Clamp(0, .99f), 0);
                }
                if (element.Ball.Sphere != null && ShowElements)
                    element.Ball.Sphere.transform.position = element.Ball.Location;
                v[i] = element.Ball.Location;
                if (ShowArrows)
                    foreach (RSpring spring in element.Ball.Spring.Springs) {
                        if (spring.Dem.Arrow != null)
                            spring.Dem.Arrow.MoveArrowTo(element.Ball.Location, spring.Element.Ball.Location);
                    }
            }
        }
        // Vertices are always written back, but colours are written only while the mesh is shown.
        Elements.mesh.vertices = v;
        if (ShowMesh)
            Elements.mesh.uv = uv;
    }

    /// <summary>
    /// The build runs as a coroutine and may span frames, so Elements may not be ready when this
    /// returns.
    /// </summary>
    public void BuildElements() {
        StartCoroutine(BuildElements_Coroutine());
    }

    /// <summary>
    /// Creates one element at the given position with material-derived stiffness, tensile strength,
    /// mass and damping, indexes it by the nearest model index, and adds it to Elements. It always
    /// returns true.
    /// </summary>
    protected bool AddNewElement(V3 position) {

        float r = Elements.Resolution / 2;
        // Sphere volume scaled by 1.35: with a resolution of 1, r = 0.5 and the volume is 4 *
        // 0.125 * π / 3 * 1.35 ≈ 0.707.
        float volume = (4 * RMath.Cube(r) * Mathf.PI) / 3 * 1.35f;
        int index = Elements.GetNearestIndex(position);
        RTetraElement element = new RTetraElement() {
            Index = index,
            Ball = new RBallElement() {
                Radius = r,
                Spring = new RSpringElement() {
                    Springs = new RSprings(), BackSprings = new RSprings()
                },
                Material = Material,
                Location = position,
                Color = Color.green,
                Dem = new RDemElement() {
                    Elements = Elements,
                    Stiffness = Material.Modulus.v.Middle * (U.IsUS ? 144 : 1) * Mathf.PI * r / 4,
                    TensionStrength = Material.TensileStrength.vx.Middle * (U.IsUS ? 144 : 1) * Mathf.PI * RMath.Sqr(r),
                    Mass = Material.UnitWeight.v.Middle * volume / (U.ft * 32.174f),
                    VelocityConstraint = new V3i(1),
                    AngularVelocityConstraint = new V3i(1),
                    Restitution = (float)Material.Restitution
                }
            }
        };
        // En is -ln of restitution: a restitution of 0.5 gives En ≈ 0.693, and a restitution of 1
        // gives 0.
        element.Ball.Dem.En = -RMath.Ln(element.Ball.Dem.Restitution);

        // Damping factor 2 * En * sqrt(k * m / (π² + En²)); an En of 0 gives zero damping, so
        // collisions lose no energy.
        element.Ball.Dem.Damping = 2f * element.Ball.Dem.En * RMath.Sqrt(element.Ball.Dem.Stiffness *
         element.Ball.Dem.Mass / (RMath.Sqr(Mathf.PI) + RMath.Sqr(element.Ball.Dem.En)));

        // The ball, spring and DEM parts all point back to the owning element.
        element.Ball.Parent = element.Ball.Spring.Parent = element.Ball.Dem.Parent = element;

        // Spheres are created only if ShowElements is on at build time.
        if (ShowElements) {
            element.Ball.Sphere = Pkg.DrawSphere(element.Ball.Sphere, transform, position, ElementRadius, Color.yellow, 0);
            element.Ball.Sphere.Active(ShowElements);
        }

        Elements.Add(element);
        return true;
    }
}

[Serializable(), RAtt(ERAtt.Name, "View", ERAtt.Description, "Specify slices, contours, clipping planes, clipping polygons, etc.")]
public class Module_DEM_View : RTab {
    [RAtt(ERAtt.Name, "Slices", ERAtt.Description, "Range dimensions for surface slices: [Length x Width], such as [2~5 x 3.5]",
 ERAtt.Format, "0.#", ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS, ERModule.Briririx, ERModule.RSurface,
 ERAtt.MinMax, -100, 100, ERAtt.Val, "-20~20x0~10", ERAtt.SliderStyle, ERSliderStyle.Long)]
    public REntryV2Range Slices;
}
