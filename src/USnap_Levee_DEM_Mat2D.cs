/*
 * Builds and runs a two-dimensional discrete element model of a mat lying on a levee surface.
 * BuildElements lays a lattice of spherical elements over the segments of the chosen support and
 * drapes them onto the ground elevation. It then pins the element nearest each nail as an anchor
 * and joins close neighbours with springs, and Reset puts the model at rest and derives the time
 * step. While the tab is selected, UpdateGui lets the P key with the mouse displace an element,
 * then starts RunDemStep_Coroutine. That coroutine integrates spring and gravity forces for
 * Iterations steps and redraws spheres, arrows and mesh. The model is shared through Elements, and
 * the inRunDemStep flag keeps a single run going at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using LorriMex;

/// <summary>
/// The entries below are the tab's user settings; material values are entered as moduli and
/// strengths and turned into per-element stiffness and strength when elements are made.
/// </summary>
[Serializable] [RAtt(ERAtt.Name, "Mat2D", ERAtt.Description, "Module for 2D distinct element model of ArmorMax mat")]
public class USnap_Levee_DEM_Mat2D :	RTab // DEM - Discrete Element Model
{
	/// <summary>
	/// The chosen name is matched against Supports.tabs in armorMaxSupport, so only walls whose
	/// segment belongs to that tab take part in a build.
	/// </summary>
	[RAtt(ERAtt.Name, "Support", ERAtt.Description, "ArmorMax support",
		ERAtt.DropDownListItems, "GetArmorMaxSupports")]	public REntryDropDownList ArmorMaxSupport;
	/// <summary>
	/// Upper bound on half the element spacing; BuildElements also caps it at a quarter of the mean
	/// anchor spacing.
	/// </summary>
	[RAtt(ERAtt.Name, "Resolution", ERAtt.Description, "Distance between model elements", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Slider, ERAtt.ValUS,1, ERAtt.MinMaxUS, 0.01, 2)]	public REntryFloat Resolution;
	/// <summary>
	/// Kept in step with UpdateTime: UpdateTime = TimeStep * Iterations * 1e6, so changing either
	/// one rewrites the other in ValueChanged.
	/// </summary>
	[RAtt(ERAtt.Name, "Iterations", ERAtt.Description, "Number of iterations run for each method update", ERAtt.Slider, ERAtt.Val,1, ERAtt.MinMax, 1, 1000)]	public REntryInt Iterations;
	[RAtt(ERAtt.Name, "Update Time", ERAtt.Description, "Time between method updates", ERAtt.Unit, "{m}s", ERAtt.Format, "0.0", ERAtt.Slider, ERAtt.Val,1, ERAtt.MinMax, 1, 1000)]	public REntryFloat UpdateTime;
	/// <summary>
	/// Accumulates simulated seconds since the last Reset.
	/// </summary>
	[RAtt(ERAtt.Name, "Total Run Time", ERAtt.Description, "Run time of method simulation since last build", ERAtt.Unit, "s", ERAtt.ReadOnly, ERAtt.Format, "0.000")]	public REntryFloat TotalRunTime;
	/// <summary>
	/// Simulated time since the last mouse displacement, shown as currentRunTime * 1e3.
	/// </summary>
	[RAtt(ERAtt.Name, "Current Run Time", ERAtt.Description, "Run time of method simulation since last displacement was applied", ERAtt.Unit, "ms", ERAtt.ReadOnly, ERAtt.Format, "0.000")]	public REntryFloat CurrentRunTime;
	/// <summary>
	/// Turned into stiffness as E * PI * r / 4 and strength as TS * PI * r^2, using the element
	/// radius r; only anchored elements get these two values.
	/// </summary>
	[RAtt(ERAtt.Name, "Anchor E", ERAtt.Description, "Young's modulus of mat/anchor connection", ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000,	ERAtt.Format, "0")]	public REntryFloat AnchorModulus;
	[RAtt(ERAtt.Name, "Anchor TS", ERAtt.Description, "Ultimate tensile strength of mat/anchor connection", ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0")]	public REntryFloat AnchorTensileStrength;
	[RAtt(ERAtt.Name, "Mat E", ERAtt.Description, "Young's modulus of mat", ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000,	ERAtt.Format, "0")]	public REntryFloat MatModulus;
	[RAtt(ERAtt.Name, "Mat TS", ERAtt.Description, "Ultimate tensile strength of mat", ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0")]	public REntryFloat MatTensileStrength;
	/// <summary>
	/// Multiplied by the element's sphere volume (times 1.35) to give its Mass.
	/// </summary>
	[RAtt(ERAtt.Name, "{g}", ERAtt.Description, "Total unit weight", ERAtt.Format, "0.#", ERAtt.ValUS, 165, ERAtt.Unit, "kN/m^3")]	public REntryFloat UnitWeight;
	/// <summary>
	/// Turned into a log decrement En = -ln(COR) for damping; a value of 1 gives zero damping.
	/// </summary>
	[RAtt(ERAtt.Name, "COR", ERAtt.Description, "Coefficient of restitution, specifies energy loss during collisions", ERAtt.Format, "0.00", ERAtt.Val, 0.2f)] public REntryFloat Restitution;
	/// <summary>
	/// When set, each finished run writes a numbered PNG slide to the project path.
	/// </summary>
	[RAtt(ERAtt.Name, "Save Slides", ERAtt.Description, "Save slides of model", ERAtt.Val, false)]	public REntryBool SaveSlides; // save screenshots, convert to video
	[RAtt(ERAtt.Name, "Build", ERAtt.Description, "Build 2D distinct element model")] public REntryMethod Method_BuildElements;
	[RAtt(ERAtt.Name, "Reset", ERAtt.Description, "Reset 2D distinct element model")] public REntryMethod Method_ResetElements;
	[RAtt(ERAtt.Name, "Show Elements", ERAtt.Description, "Display a sphere at each element", ERAtt.Val, true)]	public REntryBool ShowElements;
	/// <summary>
	/// Display size of the spheres only; the physical radius comes from the element spacing.
	/// </summary>
	[RAtt(ERAtt.Name, "Element Radius", ERAtt.Description, "Display radius of each spherical element", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Slider, ERAtt.ValUS,1, ERAtt.MinMaxUS, 0.01, 2, ERAtt.ShowIf, "ShowElements", true)]	public REntryFloat ElementRadius;
	/// <summary>
	/// Divides the normalised tension before it becomes a mesh UV, so smaller values saturate the
	/// palette sooner.
	/// </summary>
	[RAtt(ERAtt.Name, "Palette Scale", ERAtt.Description, "Resolution of display palette", ERAtt.Format, "0.0000", ERAtt.Slider, ERAtt.Val,1, ERAtt.MinMax, 0.0001, 1)] public REntryFloat PaletteScale;
	[RAtt(ERAtt.Name, "Show Links", ERAtt.Description, "Display an arrow at each element link", ERAtt.Val, true)] public REntryBool ShowArrows;
	[RAtt(ERAtt.Name, "Show Mesh", ERAtt.Description, "Display surface model mesh", ERAtt.Val, true)]	public REntryBool ShowMesh; // show mesh
	
	private bool InBuildElements = false;
	/// <summary>
	/// Set at the end of a build; DrawGui2 builds while it is false and RunDemStep_Coroutine does
	/// nothing until it is true.
	/// </summary>
	private bool IsBuilt = false;
	/// <summary>
	/// The lattice, its elements, mesh and time step; replaced on each build.
	/// </summary>
	public RElements Elements = null;
	public Material palette;

	/// <summary>
	/// Parent chain of tabs; each level is null when the one above is missing or not of the
	/// expected type.
	/// </summary>
	public USnap_Levee_DEM Levee_DEM { get { return ParentTab as USnap_Levee_DEM; } }
	public USnap_Levee Levee { get { return (Levee_DEM == null) ? null : Levee_DEM.ParentTab as USnap_Levee; } }
	public USnap LSnap { get { return (Levee == null) ? null : Levee.ParentTab as USnap; } }
	
	public USnap_Supports Supports { get { return (LSnap == null) ? null : LSnap.Supports; } }
	
	/// <summary>
	/// The dropdown starts with an empty item, then lists one ID per wall row, including walls that
	/// are not ArmorMax.
	/// </summary>
	public string [] GetArmorMaxSupports() {
		List<string> r = new List<string>();
		r.Add(string.Empty);
		if (Supports != null) {
			for (int i = 0; i < Supports.Settings.Walls.Length; i++) {
				USnap_Supports_Support w = Supports.Settings.Wall(i);
				r.Add(w.ID.v);
			}
		} else {
			RBase.Write(new object[]{"Supports == null"});
		}
		return r.ToArray();
	}
	/// <summary>
	/// Looked up again on each access, so it follows the current dropdown value; null when no tab
	/// has that name or the tab is not a USnap_ArmorMax.
	/// </summary>
	public USnap_ArmorMax armorMaxSupport { get { return Supports.tabs.Find(a=>a.Name==ArmorMaxSupport.GetVString()) as USnap_ArmorMax; } }
	// The segment of a support row's wall tab (GetPacket) when that wall is an ArmorMax support: the first row of its Facing list.
	static USnap_ArmorMax_Segment ArmorMaxSegment(USnap_Supports_Support w) { USnap_ArmorMax a = w.GetPacket() as USnap_ArmorMax; return a == null ? null : a.wall; }

    /// <summary>
    /// The first draw of the tab triggers a build.
    /// </summary>
    public override void DrawGui2()
	{
		base.DrawGui2();
		if (!IsBuilt) {
			BuildElements();
		}
    }

	public void BuildElements()
	{
		// The coroutine never yields before its end, so StartCoroutine runs the whole build before
		// returning.
		StartCoroutine(BuildElements_Coroutine());
	}

	[DebuggerHidden]
	private IEnumerator BuildElements_Coroutine()
	{
		// Remove the previous build's spheres, arrows and mesh from the scene before replacing the
		// lattice.
		if (Elements != null) {
			foreach (RTetraElement e in Elements) {
				Destroy(e.Ball.Sphere);
				foreach (RSpring s in e.Ball.Spring.Springs) Destroy(s.Dem.Arrow);
			}
			Destroy(Elements.tetraMesh);
		}
		Elements = new RElements(); // a fresh lattice: the last build's size must not outlive its elements
		if (Elements.Count > 0) Elements.Clear();
		
		// dr becomes the summed horizontal nail spacing of matching walls divided by the count of
		// all wall rows; for example, 4 rows with 2 matching at S_H = 2 gives dr = 1.
		float dr = 0f;
		{
			foreach (USnap_Supports_Support w in Supports.Settings.Walls) // Supports.Settings.Walls may change inside for(i)
			{
				if (w == null) continue;
				USnap_ArmorMax_Segment armorMaxSeg = ArmorMaxSegment(w);
				if (armorMaxSeg == null) continue;
				if (armorMaxSupport == null) continue;
				if (armorMaxSeg.ArmorMax != armorMaxSupport) continue;
				dr += (float)armorMaxSeg.ArmorMax.nails.S_H; // horizontal anchor spacing
			}
			dr /= (float)Supports.Settings.Walls.Length;
		}
		// With dr = 1 and Resolution = 2 this gives dr = 0.5, so elements sit 1.0 apart.
		dr = RMath.Min((float)Resolution, dr / 2f); // dr is distance between anchors, make sure distance between elements is less distance than anchors
		Elements.Resolution = 2f * dr;
		V3 distribution = new V3(dr,dr,dr);
		if (RMath.SetMax(ref distribution.v.x, 0.1f)) distribution.z = distribution.y = distribution.x;
		
		// Bounds start inverted so the first segment's extent replaces them.
		Elements.Min = new V3(+1e6f, +1e6f, +1e6f);
		Elements.Max = new V3(-1e6f, -1e6f, -1e6f);

		List<USnap_ArmorMax_Segment> segments = new List<USnap_ArmorMax_Segment>();
		
		// Collects the segments of the chosen support whose wall packet exists.
		foreach (USnap_Supports_Support w in Supports.Settings.Walls) {
			if (w == null || !w.GetPacket()) continue;
			USnap_ArmorMax_Segment armorMaxSeg = ArmorMaxSegment(w);
			if (armorMaxSeg == null) continue;
			if (armorMaxSupport == null) continue;
			if (armorMaxSeg.ArmorMax != armorMaxSupport) continue;
			segments.Add(armorMaxSeg);
		}
		// The mat: a lattice over the segments, x along their X range and z across their Width, each element
		// draped onto the ground surface and owned by the segment whose X range holds it.
		foreach (USnap_ArmorMax_Segment seg in segments) {
			Elements.Min = Elements.Min.ClampMin(new V3(seg.X.w.x, 0, 0));
			Elements.Max = Elements.Max.ClampMax(new V3(seg.X.w.y, 0, (float)seg.Width));
		}
		if (segments.Count > 0) {
			// Sets up ElementN lattice positions covering the bounds at the element spacing.
			Elements.SetMinMaxResolution(Elements.Min, Elements.Max, Elements.Resolution);
			for (int i = 0; i < Elements.ElementN; i++) {
				V3 p = Elements.IndexToPosition(i);
				p.y = LSnap.SliceLines.GetSurfaceElevation(p.x);
				// AddNewElement appends to the freshly made list, so the element just made is
				// Elements[i]; Location0 is the rest position Reset returns it to.
				AddNewElement(p);
				Elements[i].Ball.Dem.Location0 = p;
				// The first segment whose inclusive X range holds the element owns it; elements in
				// gaps keep a null SegmentTab and get neither anchors nor links.
				Elements[i].SegmentTab = segments.Find(a => p.x >= a.X.w.x && p.x <= a.X.w.y);
			}
		}
		if (Supports != null)
		for (int z = 0; z < Supports.Settings.Walls.Length; z++) // ref any outside influences to walls
		{
			if (z >= Supports.Settings.Walls.Length) break;
			USnap_Supports_Support wall = Supports.Settings.Wall(z);
			if (!(wall is USnap_Supports_Support)) continue;
			// Only active walls belonging to the chosen support receive anchors.
			if (!wall.GetPacket() || !wall.GetPacket().isWallActive) continue;
			
			if (wall == null || !wall.GetPacket()) continue;
			USnap_ArmorMax_Segment armorMaxSeg = ArmorMaxSegment(wall);
			if (armorMaxSeg == null) continue;
			if (armorMaxSupport == null) continue;
			if (armorMaxSeg.ArmorMax != armorMaxSupport) continue;
			USnap_Nails nails = armorMaxSupport.nails;
			for (int b = 0; b < nails.NailList.Length; b++) {
				USnap_Nails_Nail nail = nails.nail(b);
				if (nail == null) continue; // error

				// Nail azimuth converted from degrees to radians.
				float Azimuth1 = (float)nail.delta / 180f * RMath.PI;
				V3 v = nail.StartPoint.w.ToV3XY; // the anchor head, on the back edge (z = 0) of the mat
				bool found = false;
				// Search this segment's elements for one within one element spacing of the anchor
				// head.
				for (int a = 0; !found && a < Elements.Count; a++) {
					RTetraElement e = Elements[a];
					if (e == null) continue;
					if (e.SegmentTab == null) continue;
					if (!(e.SegmentTab is USnap_ArmorMax_Segment)) continue;
					USnap_ArmorMax_Segment eSeg = (USnap_ArmorMax_Segment)e.SegmentTab;
					if (eSeg != armorMaxSeg) continue;
					V3 ev = e.Ball.Location - v;
					float m1 = ev.Mag;
					float m0 = Elements.Resolution; // typical closest element to nail no farther than x: the element spacing
					if (m1 > m0) continue;
					float Rotation0 = RMath.Atan2F(ev.z, ev.x);
					// Direction angle in degrees derived from the offset's bearing, shifted by the
					// azimuth when m0 * HeightMiddle / m1 is 0.5 or less; for Rotation0 = 0 with
					// no shift, |0 - PI| = PI gives 180, then |360 - 180| = 180.
					float angle = RMath.Abs(360f - RMath.Abs(((m0 * armorMaxSeg.HeightMiddle / m1 > 0.5f) ? Rotation0 : Rotation0 - Azimuth1) - RMath.PI) / RMath.PI * 180f);
					// Angles above 120 allow m0 * HeightMiddle; between 30 and 120 the reach
					// shrinks with HeightMiddle (angle 60, HeightMiddle 1 gives m0 / 1.05); at 30
					// or less it is m0 / 0.05, looser than the m1 <= m0 test already applied.
					if (m1 > ((angle > 120f) ? m0 * armorMaxSeg.HeightMiddle : (angle > 30f) ? m0 / ((angle - 30f) / 30f * armorMaxSeg.HeightMiddle + 0.05f) : m0 / 0.05f)) continue;
					bool badAzimuth = false;
					// The bank-direction filter only runs when a positive limit is set.
					if (armorMaxSupport.badAnchorAngleMax > 0) {
						V2[] bank = armorMaxSupport.wallPs; // the ground line under the mat, top end first
						// Bearing of the bank line, from its last point to its first.
						V3 t = bank[0].ToV3XY - bank[bank.Length - 1].ToV3XY;
						float At1 = RMath.Atan2F(t.z, t.x);
						// Angle between the element's offset and the bank line, in degrees, folded
						// into 0..180 below.
						float angle1 = (Rotation0 - At1) / 2f / RMath.PI * 360f;
						// Elements whose direction is within badAnchorAngleMax degrees of
						// perpendicular to the bank line are rejected as anchor points.
						if (RMath.Abs(((angle1 %= 180f) - 90f)) < armorMaxSupport.badAnchorAngleMax) badAzimuth = true;
					}
					if (badAzimuth) continue;
					// The first element that passes every test takes the anchor: it is held in place and
					// takes the mat/anchor connection's modulus and strength. found then stops the search for this nail.
					e.Ball.Dem.VelocityConstraint = new V3i(0);
					// VelocityConstraint of zero stops all motion in the integrator, pinning the
					// element.
					e.Ball.Dem.Stiffness = (float)AnchorModulus * Mathf.PI * e.Ball.Radius / 4f;
					e.Ball.Dem.TensionStrength = (float)AnchorTensileStrength * Mathf.PI * RMathExtensions.Sqr(e.Ball.Radius);
					e.Ball.Color = Color.red;
					found = true;
				}
			}
		}
		
		// Every pair of elements is tested once, so this grows with the square of the element
		// count.
		for (int i = 0; i < Elements.ElementN; i++) { // connect tetraelements to other tetraelements
			RTetraElement ei = Elements[i];
			if (ei == null) continue;
			if (ei.SegmentTab == null) continue;
			if (!(ei.SegmentTab is USnap_ArmorMax_Segment)) continue;
			USnap_ArmorMax_Segment iseg = (USnap_ArmorMax_Segment)ei.SegmentTab;
			for (int j = i + 1; j < Elements.ElementN; j++) {
				if (i == j) continue;
				RTetraElement ej = Elements[j];
				if (ej == null) continue;
				if (ej.SegmentTab == null) continue;
				if (!(ej.SegmentTab is USnap_ArmorMax_Segment)) continue;
				USnap_ArmorMax_Segment jseg = (USnap_ArmorMax_Segment)ej.SegmentTab;
				float mag = (ej.Ball.Location - ei.Ball.Location).Mag;
				// The link reach is the element spacing, two physical radii: 0.02 m extra inside one
				// segment and 0.2 m across segments.
				float smag = Elements.Resolution + (jseg == iseg ? 0.02f : 0.2f);
				if (mag > smag) continue;

				RSpring st = new RSpring();
				st.Element = ej;
				// Rest length is the built distance, so the lattice starts with no spring force.
				st.Dem.Length = mag;

				RSpring stb = new RSpring();
				stb.Element = ei;
				stb.Dem.Length = mag;
				
				RSpringElement spring = ei.Ball.Spring;
				// Each pair (i, j) is visited once, so every neighbour pair gets one forward
				// spring and one back spring.
				spring.Springs.Add(st);
				spring.BackSprings.Add(stb);
			}
		}

		// Reset computes spring properties and the time step, so it must follow element and link
		// creation.
		Reset();
		IsBuilt = true;
		yield break;
	}

	/// <summary>
	/// Puts the built model at rest: each element at its built location with no velocity, each link whole with
	/// the mean stiffness, damping and strength of its two elements, the links' arrows and the mesh drawn, and
	/// the time step set to 1/32 of the shortest natural period.
	/// </summary>
	void Reset()
	{
		foreach (RTetraElement e in Elements) {
			// Location1 and CollisionPosition also go back to the built rest position.
			e.Ball.Location = e.Ball.Dem.Location1 = e.Ball.Dem.CollisionPosition = e.Ball.Dem.Location0;
			e.Ball.Dem.Velocity = e.Ball.Dem.Force = e.Ball.Dem.Acceleration = V3.zero;
			foreach (RSprings springs in new RSprings[] { e.Ball.Spring.Springs, e.Ball.Spring.BackSprings })
				foreach (RSpring s in springs) {
					RDemElement a = e.Ball.Dem, b = s.Element.Ball.Dem;
					s.Dem.IsBroken = false;
					s.Dem.Force = s.Dem.Displacement = 0f;
					// Links touching an anchor get half the anchor stiffness plus half the mat
					// stiffness.
					s.Dem.Stiffness = (a.Stiffness + b.Stiffness) / 2f;
					s.Dem.Damping = (a.Damping + b.Damping) / 2f;
					s.Dem.TensionStrength = (a.TensionStrength + b.TensionStrength) / 2f;
				}
			if ((bool)ShowArrows)
				foreach (RSpring s in e.Ball.Spring.Springs) {
					// DrawArrow is passed the existing arrow so a rebuild can reuse it.
					s.Dem.Arrow = RPackage.DrawArrow(s.Dem.Arrow, transform, e.Ball.Location, s.Element.Ball.Location);
					s.Dem.Arrow.Active(ShowArrows && IsSelected());
				}
		}
		if (Elements.Count > 0) {
			// Mesh vertices are kept relative to Elements.Max, as RunDemStep_Coroutine writes them.
			Elements.BuildMesh2D(transform, palette, true);
			Vector3[] v3s = Elements.mesh.vertices;
			for (int i = 0; i < Elements.Count && i < v3s.Length; i++) v3s[i] = Elements[i].Ball.Location - Elements.Max;
			Elements.mesh.vertices = v3s;
			Elements.tetraMesh.Active(ShowMesh && IsSelected());
			// Example: max stiffness 1000 and min mass 10 give sqrt(100) = 10, so TimeStep = 1 /
			// 10 / 32 = 0.003125 s.
			Elements.TimeStep = 1f / RMath.Sqrt(Elements.GetMaxStiffness() / Elements.GetMinMass()) / 32f;
		} else {
			// With no elements an empty mesh stands in so later mesh reads find one.
			Elements.mesh = new Mesh();
		}
		Elements.Gravity = 9.81f;
		Elements.UseGravity = true;
		// Keeps UpdateTime consistent with the new time step.
		UpdateTime.w = Elements.TimeStep * (int)Iterations * 1e6f;
		// maxForce is the largest spring tension since this reset; clearing it restarts the
		// palette scaling.
		currentRunTime = totalRunTime = maxForce = 0f;
		CurrentRunTime.w = TotalRunTime.w = 0f;
	}

	/// <summary>
	/// Makes the current positions the reference Location1 that mouse displacements are offset
	/// from.
	/// </summary>
	public void ResetElements()
	{
		// Builds first when no model exists; the build completes before this call returns.
		if (Elements == null) BuildElements();
		if (Elements == null) return;
		foreach (RTetraElement e in Elements) {
			e.Ball.Dem.Location1 = e.Ball.Location;
		}
	}
	
	protected bool AddNewElement(V3 position, bool isAnchor = false)
	{
		// Radius is half the element spacing, so neighbouring spheres touch; spacing 1.0 gives rad
		// = 0.5.
		float rad = Elements.Resolution / 2f * 1f;
		// Sphere volume times 1.35; rad = 0.5 gives 0.5236 * 1.35 = 0.707.
		float m = 4f * RMath.Cube(rad) * Mathf.PI / 3f * 1.35f;
		
		int index = Elements.GetNearestIndex(position);
		RTetraElement ne = new RTetraElement{
			Index = index,
			Ball = new RBallElement{
				Radius = rad,
				Spring = new RSpringElement{
					Springs = new RSprings(),
					BackSprings = new RSprings(),
				},
				Location = position,
				Color = isAnchor ? Color.green : Color.green,
				Dem = new RDemElement {
					Elements = Elements,
					Stiffness = (float)(isAnchor ? AnchorModulus : MatModulus) * Mathf.PI * rad / 4f,
					TensionStrength = (float)(isAnchor ? AnchorTensileStrength : MatTensileStrength) * Mathf.PI * RMathExtensions.Sqr(rad),
					Mass = (float)UnitWeight * m,
					VelocityConstraint = new V3i(1),
					AngularVelocityConstraint = new V3i(1),
					Restitution = (float)Restitution,
				},
			},
		};
		
		// COR 0.2 gives En = 1.609, so damping = 2 * 1.609 * sqrt(k * m / (9.87 + 2.59)).
		ne.Ball.Dem.En = -RMath.Ln(ne.Ball.Dem.Restitution);
		ne.Ball.Dem.Damping = 2f*(ne.Ball.Dem.En)*RMath.Sqrt(ne.Ball.Dem.Stiffness*ne.Ball.Dem.Mass/(RMath.Sqr(Mathf.PI)+RMath.Sqr(ne.Ball.Dem.En)));
		// Ball, spring set and DEM data all point back to the owning element.
		ne.Ball.Parent = ne.Ball.Spring.Parent = ne.Ball.Dem.Parent = ne;

		if ((bool)ShowElements) {
			// Spheres are drawn at ElementRadius, independent of the physical radius.
			ne.Ball.Sphere = Pkg.DrawSphere(ne.Ball.Sphere, transform, position, (float)ElementRadius, Color.yellow, 0);
			ne.Ball.Sphere.Active(ShowElements);
		}
		Elements.Add(ne);
		
		return true;
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// With no model nothing is updated, and the base handler is not called either.
		if (Elements == null) return;
		if (entry == ShowArrows) {
			foreach (RTetraElement e in Elements) {
				foreach (RSpring s in e.Ball.Spring.Springs) {
					s.Dem.Arrow.Active(ShowArrows);
				}
			}
		} else if (entry == ShowElements) {
			foreach (RTetraElement e in Elements) {
				if (e.Ball.Sphere == null && (bool)ShowElements) e.Ball.Sphere = Pkg.DrawSphere(e.Ball.Sphere, transform, e.Ball.Location, (float)ElementRadius, Color.yellow, 0);
				if (e.Ball.Sphere != null) e.Ball.Sphere.Active(ShowElements);
			}
		} else if (entry == ElementRadius) {
			foreach (RTetraElement e in Elements) {
				if (e.Ball.Sphere != null) e.Ball.Sphere.transform.localScale = (Vector3)new V3((float)ElementRadius);
			}
		} else if (entry == ShowMesh) {
			Elements.tetraMesh.Active(ShowMesh);
		} else if (save && entry == Resolution) {
			BuildElements();
		} else if (save && entry == ArmorMaxSupport) {
			BuildElements();
		} else if (entry == Iterations && Elements != null) {
			UpdateTime.w = Elements.TimeStep * (int)Iterations * 1e6f;
		} else if (entry == UpdateTime && Elements != null) {
			// Iterations is rounded from UpdateTime and kept at least 1, then UpdateTime is
			// snapped; with 10 per iteration, 94 gives 9 iterations and UpdateTime 90.
			Iterations.v = Mathf.Max(1, RMathExtensions.Round((float)UpdateTime / (Elements.TimeStep * 1e6f)));
			UpdateTime.w = Elements.TimeStep * (int)Iterations * 1e6f;
		}
		base.ValueChanged(entry, prevVal, save);
	}
	
	/// <summary>
	/// Spheres, arrows and mesh are shown only while the tab is selected and their toggle is on.
	/// </summary>
	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (Elements != null) {
			Elements.tetraMesh.Active(ShowMesh && selected);
			foreach (RTetraElement e in Elements) {
				e.Ball.Sphere.Active(ShowElements && selected);
				foreach (RSpring s in e.Ball.Spring.Springs) {
					s.Dem.Arrow.Active(ShowArrows && selected);
				}
			}
		}
	}
	
	private float tilt;

	/// <summary>
	/// Seconds of simulation since the last mouse displacement; totalRunTime counts since Reset.
	/// </summary>
	private float currentRunTime = 0;
	private float totalRunTime = 0;

	private bool leftMouseDrag = false;
	private bool leftMouseClick = false;
	private bool leftMouse0 = false;
	private Vector3 clickP;
	private RTetraElement clickedElement;

	public override void UpdateGui()
	{
		base.UpdateGui();
		if (Elements == null) return;

		// While a run is in progress mouse input is ignored and no new run starts.
		if (inRunDemStep) return;
		if (IsNotSelected()) { inRunDemStep = false; return; }

		UnityEngine.Event e;
		{
			e = Pkg.currentEvent;
		}
		if (e != null) {
			// True only on the frame the left button goes down.
			leftMouseClick = RBase.LeftMouse && !leftMouse0;
			leftMouse0 = RBase.LeftMouse;
			// hotControl 0 means no GUI control owns the mouse.
			if (GUIUtility.hotControl == 0 && (RBase.LeftMouse || RBase.RightMouse)) {
				if (Input.GetKey(KeyCode.P)) {
					Vector2 mp = e.mousePosition;
					Camera cam = Pkg.mainCamera.GetComponent<Camera>();
					// GUI y runs from the top; the camera ray needs y from the bottom.
					mp.y = cam.pixelHeight - mp.y;
					Ray r = cam.ScreenPointToRay(mp);
					RaycastHit h; 
					// Layer mask 1 limits hits to Unity's default layer.
					bool found =Physics.Raycast(r, out h, float.PositiveInfinity, 1);
					Vector3 c = found ? h.point : Vector3.zero;
					bool create = false;
					if (found) {
						if (leftMouseClick) {
							clickP = c;
							create = true;
							leftMouseDrag = true;
						} else if (RBase.LeftMouse && leftMouseDrag) {
							clickP = c;
							create = true;
						}
						if (create) {
							create = false;
							// The lattice element nearest the hit point is the one displaced.
							int index0 = Elements.GetNearestIndex((V3)clickP);
							RTetraElement v = Elements[index0];
							// Offsets the element 0.1 in y and z from its reference position and
							// restarts the current run time.
							v.Ball.Location = v.Ball.Dem.Location1 + (new V3(0f,1f,1f) * 0.1f);
							CurrentRunTime.w = 0f;
							currentRunTime = 0f;
							clickedElement = v;
						}
					}
				}
			} else {
				// Releasing the mouse, or the GUI owning it, stops holding the element.
				clickedElement = null;
			}
			if (!RBase.LeftMouse) {
				leftMouseDrag = false;
			}
		}
		
		// A run starts on every UpdateGui that reaches here.
		RunDemStep();
	}

	private bool inRunDemStep = false;
	private float maxForce = 0;
	
	private void RunDemStep()
	{
		StartCoroutine(RunDemStep_Coroutine());
	}

	private int slideI = 0; // index for slide animation
	[DebuggerHidden]
	private IEnumerator RunDemStep_Coroutine()
	{
		if (IsBuilt && !inRunDemStep) {
			// Set before the first yield, so UpdateGui skips until this run finishes.
			inRunDemStep = true;

			int iterations = (int)Iterations;
			for (int j = 0; j < iterations; j++) {
				foreach (RTetraElement e in Elements) {
					// Forces are rebuilt from scratch each iteration.
					e.Ball.Dem.Force = V3.zero;
				}
				
				if (clickedElement != null) {
					// The held element is forced back to its offset position each iteration.
					clickedElement.Ball.Location = clickedElement.Ball.Dem.Location1 + (new V3(0f,1f,1f) * 0.1f);
				}

	
				foreach (RTetraElement e in Elements) {
					foreach (RSpring s in e.Ball.Spring.Springs) {
						RTetraElement oe = s.Element;
						
						V3 nv = oe.Ball.Location - e.Ball.Location;
						float nvmag = nv.Mag;
						// Positive displacement means the spring is stretched, making
						// hookeTensionForce negative.
						s.Dem.Displacement = nvmag - s.Dem.Length;
	
						float hookeTensionForce = -s.Dem.Stiffness * s.Dem.Displacement;
	
						// cut tension bonds on spring elements
						if (!s.Dem.IsBroken && -hookeTensionForce > s.Dem.TensionStrength) {
							s.Dem.IsBroken = true;
							s.Dem.Arrow.Active(false);
						}
						
						if (RMath.SetMax(ref maxForce, -hookeTensionForce)) {
						}
	
						// A broken spring still pushes in compression but carries no tension.
						if (s.Dem.Displacement != 0 && 
						    (!s.Dem.IsBroken || s.Dem.Displacement < 0f)) 
						{
							nv /= nvmag;
							// Spring force minus damping of the relative velocity along the link,
							// applied equally and oppositely to both ends.
							V3 R = nv * (hookeTensionForce - 
								(oe.Ball.Dem.Velocity - e.Ball.Dem.Velocity).Dot(nv) * 
								s.Dem.Damping);
							
							e.Ball.Dem.Force -= R;
							oe.Ball.Dem.Force += R;
						} else {
							s.Dem.Force = 0f;
							s.Dem.Displacement = 0f;
						}
					}
					
					if (Elements.UseGravity) e.Ball.Dem.Force.y -= e.Ball.Dem.Mass * Elements.Gravity;
				}
	
				foreach (RTetraElement e in Elements) {
					// Velocity is updated before position, so the new velocity moves the element
					// this step.
					e.Ball.Dem.Velocity += (e.Ball.Dem.Force / e.Ball.Dem.Mass) * Elements.TimeStep;
					// Component-wise mask: anchors have zero and never move.
					e.Ball.Dem.Velocity *= e.Ball.Dem.VelocityConstraint;
	
					e.Ball.Location += e.Ball.Dem.Velocity*Elements.TimeStep;
	
					e.Ball.Dem.Acceleration = (e.Ball.Dem.Force / e.Ball.Dem.Mass);
				}
				
				currentRunTime += Elements.TimeStep;
				totalRunTime += Elements.TimeStep;
				
				// Yielding every tenth iteration spreads a run over several frames and refreshes
				// the status and times.
				if (iterations > 1 && j % 10 == 0) { // update gui only every tenth iteration
					LorriMex.RBase.UpdateStatus(0, new object[]{"Iteration ", j, " / ", iterations, ", ", j * 100 / iterations, "%"});
					CurrentRunTime.w = currentRunTime * 1e3f;
					TotalRunTime.w = totalRunTime;
					yield return null;
				}
			}

			if ((bool)ShowArrows) {
				foreach (RTetraElement e in Elements) {
					foreach (RSpring s in e.Ball.Spring.Springs) {
						if (s.Dem.Arrow != null) {
							s.Dem.Arrow.MoveArrowTo(e.Ball.Location, s.Element.Ball.Location);
						}
					}
				}
			}
			
			if ((bool)ShowElements) {
				foreach (RTetraElement e in Elements) {
					// Colour moves along the palette with broken springs, a quarter per broken
					// spring.
					if (e.Ball.Sphere) e.Ball.Sphere.SetColor(RColor.PaletteColor(ERPalette.WhiteRainbow, e.Ball.Spring.GetBrokenSpringCount() / 4f, 1f));
				}
			}
			
			Vector2[] uvs = Elements.mesh.uv;
			Vector3[] v3s = Elements.mesh.vertices;
			
			if (Elements.Count > 0) {
				float thalwegFloor = Elements[0].Ball.Location.y;
				
				for (int i=0; i < Elements.ElementN && i < Elements.Count && i < uvs.Length && i < v3s.Length; i++) {
					RTetraElement e = Elements[i];
					if (e == null) continue;
					if (e.Ball == null) continue;

					float el = 0;
					foreach (RSpring s in e.Ball.Spring.Springs) {
						// Only stretched springs add to the element's tension sum.
						float elf = s.Dem.Stiffness * s.Dem.Displacement; // element linear force
						if (elf > 0) el += elf; // yield - sum force, tension
					}
					foreach (RSpring bs in e.Ball.Spring.BackSprings) {
						float belf = bs.Dem.Stiffness * bs.Dem.Displacement; // element linear force
						if (belf > 0) el += belf;
					}
					if (maxForce > 10) {
						// Example: tension 50, maxForce 100 and PaletteScale 1 give u = 0.25; the
						// result is kept within 0..0.99.
						uvs[i] = new Vector2(RMathExtensions.Clamp(el / maxForce / (float)PaletteScale / 2f, 0,0.99f), 0);
					} else {
						uvs[i] = Vector2.zero;
					}
					if (e.Ball.Sphere != null) if (ShowElements) e.Ball.Sphere.transform.position = e.Ball.Location;
					
					// Vertices are stored relative to Elements.Max, matching Reset.
					v3s[i] = e.Ball.Location - Elements.Max;
				}
	
				if (Elements.tetraMesh != null) {
					Elements.tetraMesh.transform.localEulerAngles = new Vector3(0,0,0);
					Elements.mesh.vertices = v3s;
					if ((bool)ShowMesh) Elements.mesh.uv = uvs;
				
					if ((bool)SaveSlides) {
						yield return new WaitForEndOfFrame();
						slideI ++;
						// Waits for the frame to render, then saves a numbered slide before the
						// run ends.
						yield return StartCoroutine(SaveScreenshot_Coroutine(RFile.ProjectPath + "Slide" + slideI.ToString("0000") + ".png", false, 1f));
						yield return new WaitForEndOfFrame();
					}
				}
			}
			inRunDemStep = false;
		}
	}

}
