/*
 * Builds and displays a grid of spring-linked ball elements inside a settings tab. BuildElements
 * reads the range and resolution entries and creates one element per grid index, with mass,
 * stiffness and damping taken from the linked material. It connects each element to up to six
 * forward neighbours and sizes the time step from the stiffest spring and the lightest mass.
 * ValueChanged answers entry edits either by toggling or resizing the drawn spheres, arrows and
 * mesh, or by rebuilding. UpdateGui hides or restores those visuals as tab selection changes and,
 * while P is held, turns mouse clicks on the scene into element edits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LorriMex;
using UnityEngine;

[RAtt(
	ERAtt.Name, "DEM 3D",
	ERAtt.Description, "3D model development module"
)]
[Serializable]
public class Module_DEM_3D : RTab
{
	[RAtt(
		ERAtt.Name, "RSurface Type",
		ERAtt.Description, "Type of surface to display",
		ERAtt.Val, "Wavefront",
		ERAtt.DropDownListItems, "GetSurfaceTypes"
	)]
	public REntryDropDownList SurfaceType;
	[RAtt(
		ERAtt.Name, "Material",
		ERAtt.Description, "RSurface material"
	)]
	public REntryLink MaterialLink;
	/// <summary>
	/// The as cast yields null when the link holds something other than an RMaterial, and
	/// BuildElements then returns without building.
	/// </summary>
	public RMaterial Material { get { return MaterialLink.Link as RMaterial; } }
	[RAtt(
		ERAtt.Name, "Range",
		ERAtt.Description, "Range dimensions for model size and location: [minX~maxX x minZ~maxZ], such as [0~20 x 0~20 x 0~10]",
		ERAtt.Format, "0.#",
		ERAtt.Unit, "ft",
		ERAtt.ShowIf, new [] {ERModule.RMS, ERModule.Briririx, ERModule.RSurface},
		ERAtt.MinMax, -100, 100,
		ERAtt.Val, "0~10",
		ERAtt.SliderStyle, ERSliderStyle.Long
	)]
	public REntryV3Range DemRange;
	[RAtt(
		ERAtt.Name, "Resolution",
		ERAtt.Description, "Distance between Model elements",
		ERAtt.Unit, "ft",
		ERAtt.Format, "###.0##",
		ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0.1, 2
	)]
	public REntryFloat Resolution;
	[RAtt(
		ERAtt.Name, "Iterations",
		ERAtt.Description, "Number of iterations to run for each wave propagation step",
		ERAtt.Unit, "ms",
		ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 100,
		ERAtt.ShowIf, "IsWavePropagation", true
	)]
	public REntryInt Iterations;
	[RAtt(
		ERAtt.Name, "Palette Scale",
		ERAtt.Description, "Resolution of display palette",
		ERAtt.Format, "###.0#",
		ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0.01, 1,
		ERAtt.ShowIf, "IsWavePropagation", true
	)]
	public REntryFloat PaletteScale;
	/// <summary>
	/// The ShowIf entries of Iterations and PaletteScale name this property. The text it compares
	/// against is the part before the bar in GetSurfaceTypes.
	/// </summary>
	bool IsWavePropagation { get { return (string)SurfaceType == "Wave Propagation"; } }
	[RAtt(
		ERAtt.Name, "Show Elements",
		ERAtt.Description, "Display a sphere at each element",
		ERAtt.Val, true
	)]
	public REntryBool ShowElements;
	[RAtt(
		ERAtt.Name, "Show Links",
		ERAtt.Description, "Display an arrow at each element link",
		ERAtt.Val, true
	)]
	public REntryBool ShowArrows;
	[RAtt(
		ERAtt.Name, "Element Radius",
		ERAtt.Description, "Display radius of each spherical element",
		ERAtt.Unit, "ft",
		ERAtt.Format, "###.0#",
		ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0f, 1.35f,
		ERAtt.ShowIf, "ShowElements", true
	)]
	public REntryFloat ElementRadius;
	[RAtt(
		ERAtt.Name, "Show Mesh",
		ERAtt.Description, "Display surface model mesh",
		ERAtt.Val, true
	)]
	public REntryBool ShowMesh;

	public UnityEngine.Material palette;

	/// <summary>
	/// SurfaceType's DropDownListItems names this method. Each item is "value|description", and the
	/// value part is what the code compares SurfaceType against, e.g. "Wave Propagation".
	/// </summary>
	public string[] GetSurfaceTypes()
	{
		return new string[] {
			"Wavefront|Eikonal wavefront propagation",
			"Nearest Point|Highlight nearest point to mouse",
			"Wave Propagation|Finite difference approximation to wave equation"
		};
	}
	/// <summary>
	/// Nothing happens before elements exist. Display toggles change the existing visuals in place.
	/// Resolution and DemRange rebuild only when save is true, while SurfaceType rebuilds on every
	/// change. Every case then falls through to the base handler.
	/// </summary>
	public override void ValueChanged(REntry entry, object prevVal, bool save)
	{
		if (Elements == null)
			return;
		if (entry==ShowArrows)
		{
			foreach (var element in Elements)
				foreach (var spring in element.Ball.Spring.Springs)
				{
					// Arrows skipped at build time because ShowArrows was off are created here the
					// first time it is switched on.
					if (spring.Dem.Arrow == null && ShowArrows)
					{
						spring.Dem.Arrow = RPackage.DrawArrow(spring.Dem.Arrow, transform, element.Ball.Location.dUnity(), spring.Element.Ball.Location.dUnity());
						spring.Dem.Arrow.name = "Arrow " + spring.Element.Index + " to " + spring.Element;
					}
					if (spring.Dem.Arrow != null)
						spring.Dem.Arrow.Active(ShowArrows);
				}
		}
		else if (entry == ShowElements)
		{
			foreach (var element in Elements)
				element.Ball.Sphere.Active(ShowElements);
		}
		else if (entry == ElementRadius)
		{
			foreach (var element in Elements)
				element.Ball.Sphere.transform.localScale = new V3(ElementRadius);
		}
		else if (entry == ShowMesh)
		{
			Elements.tetraMesh.Active(ShowMesh);
		}
		else if (entry == Resolution)
		{
			if (save)
				BuildElements();
		}
		else if (entry == DemRange)
		{
			if (save)
				BuildElements();
		}
		else if (entry == SurfaceType)
		{
			BuildElements();
		}
		base.ValueChanged(entry, prevVal, save);
	}
	bool leftMouseDrag;
	bool leftMouseClick;
	/// <summary>
	/// Left-button state from the previous UpdateGui pass, used to detect the press edge.
	/// </summary>
	bool leftMouse0;
	public bool LeftMouse() { return Input.GetMouseButton(0); } //0 is left mouse
	public bool RightMouse() { return Input.GetMouseButton(1); } //1 is right mouse

	public override void StartGui()
	{
		base.StartGui();
		BuildElements();
	}
	/// <summary>
	/// Last raycast hit on the scene while clicking or dragging.
	/// </summary>
	Vector3 clickP;
	public RElements Elements;

	public override void UpdateGui()
	{
		base.UpdateGui();
		// If the build bailed out (no material, or resolution below 0.1), Elements stays null and
		// the build is tried again on the next call.
		if (Elements == null)
		{
			BuildElements();
			return;
		}
		if (!IsSelected())
		{
			Elements.tetraMesh.Active(false);
			foreach (var element in Elements)
			{
				element.Ball.Sphere.Active(false);
				foreach (var spring in element.Ball.Spring.Springs)
				{
					spring.Dem.Arrow.Active(false);
				}
			}
			return;
		}
		// An inactive mesh means the visuals were hidden while the tab was unselected, so they are
		// restored from the display toggles.
		if (!Elements.tetraMesh.IsActive())
		{
			Elements.tetraMesh.Active(ShowMesh);
			foreach (var element in Elements)
			{
				element.Ball.Sphere.Active(ShowElements);
				foreach (var spring in element.Ball.Spring.Springs)
				{
					spring.Dem.Arrow.Active(ShowArrows);
				}
			}
		}
		var currentEvent = Pkg.currentEvent;
		if (currentEvent != null)
		{
			// True only on the pass where the button goes from up to down. For example, up then
			// down gives true, and down again on the next pass gives false.
			leftMouseClick = LeftMouse() && !leftMouse0;
			leftMouse0 = LeftMouse();
			// A hotControl of 0 means no IMGUI control holds the mouse, so clicks on the GUI do
			// not reach the scene. P must also be held.
			if (GUIUtility.hotControl == 0 && (LeftMouse() || RightMouse()))
			{
				if (Input.GetKey(KeyCode.P))
				{
					var mousePosition = currentEvent.mousePosition;
					var cam = Pkg.mainCamera.GetComponent<Camera>();
					// Event coordinates count y from the top, while ScreenPointToRay counts from
					// the bottom, so y is flipped against the camera's pixel height.
					mousePosition.y = cam.pixelHeight - mousePosition.y;
					var ray = cam.ScreenPointToRay(mousePosition);

					RaycastHit hit;
					// The layer mask 1 << 0 limits the hit test to layer 0.
					var foundRayTerrainIntersection = Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 0);
					Vector3 v = foundRayTerrainIntersection ? hit.point : Vector3.zero;
					bool found = false;
					if (foundRayTerrainIntersection)
					{
						if (leftMouseClick)
						{
							clickP = v;
							found = true;
							leftMouseDrag = true;
						}
						else if (LeftMouse() && leftMouseDrag)
						{
							clickP = v;
							found = true;
						}
						if (found)
						{
							switch ((string)SurfaceType)
							{
								case "Wavefront":
									break;
								case "Nearest Point":
									break;
								case "Wave Propagation":
									// While dragging with P held, each pass lifts the nearest
									// element by another 0.25.
									var index = Elements.GetNearestIndex(clickP);
									var element = Elements[index];
									element.Ball.Location.y += 0.25f;
									break;
							}
						}
					}
				}
			}
			// Releasing the left button ends the drag, so later movement with the button up edits
			// nothing.
			if (!LeftMouse())
				leftMouseDrag = false;
		}
		if ((string)SurfaceType == "Wave Propagation")
		{
			RunWavePropagationStep();
		}
	}
	void RunWavePropagationStep()
	{
	}
	/// <summary>
	/// A call made while a build is running returns at once rather than rebuilding into the list
	/// being filled.
	/// </summary>
	bool InBuildElements = false;
	public void BuildElements()
	{
		if (Material == null)
			return;
		if (Resolution < 0.1f)
			return;
		if (InBuildElements)
			return;
		InBuildElements = true;
		if (Elements == null)
			Elements = new RElements();
		else
		{
			// The old spheres, arrows and mesh are destroyed before the list is cleared; otherwise
			// their objects would remain in the scene.
			foreach (var element in Elements)
			{
				Destroy(element.Ball.Sphere);
				foreach (var spring in element.Ball.Spring.Springs)
					Destroy(spring.Dem.Arrow);
			}
			Destroy(Elements.tetraMesh);
			Elements.Clear();
		}
		// Each range entry holds its minimum in x and its maximum in y. So min is (vx.x, vy.x,
		// vz.x) and max is (vx.y, vy.y, vz.y).
		V3 min = new V3(DemRange.vx.x, DemRange.vy.x, DemRange.vz.x);
		V3 max = new V3(DemRange.vx.y, DemRange.vy.y, DemRange.vz.y);
		Elements.SetMinMaxResolution(min, max, Resolution);
		for (int index = 0; index < Elements.ElementN; index++)
		{
			AddNewElement(Elements.IndexToPosition(index));
		}
		foreach (var element in Elements)
		{
			var forwardIndexes = Elements.GetForwardLinkIndexes(element.Index);
			// Each element has six forward link slots. A negative index means no neighbour in that
			// slot, and a null from ConnectTo means no spring was made.
			for (int i = 0; i < 6; i++)
			{
				var sprIndex = forwardIndexes[i];
				if (sprIndex >= 0)
				{
					var otherElement = Elements.GetElementAt(sprIndex);
					var spring = element.Ball.Spring.ConnectTo(otherElement);
					if (spring != null)
					{
						// Arrows are created only when shown at build time; the ShowArrows branch
						// of ValueChanged creates any that are missing.
						if (ShowArrows)
						{
							spring.Dem.Arrow = RPackage.DrawArrow(spring.Dem.Arrow, transform, element.Ball.Location.dUnity(), spring.Element.Ball.Location.dUnity());
							spring.Dem.Arrow.name = "Arrow " + sprIndex + " to " + otherElement;
							spring.Dem.Arrow.Active(ShowArrows);
						}
					}
				}
			}
		}
		// The time step is 1/32 of 1/sqrt(k/m), using the largest stiffness and the smallest mass.
		// For example, k/m = 1024 gives 1/32/32 = 1/1024.
		Elements.TimeStep = 1 / (Elements.GetMaxStiffness() / Elements.GetMinMass()).Sqrt() / 32;
		Elements.Gravity = 32.174f * U.ft;
		Elements.UseGravity = false;
		foreach (var element in Elements)
		{
			// Each element's starting location is recorded as both its rest position and its
			// collision position.
			element.Ball.Dem.Location0 = element.Ball.Location;
			element.Ball.Dem.CollisionPosition = element.Ball.Location;
		}
		// UpdateTime is kept no smaller than the new time step.
		Elements.UpdateTime = Math.Max(Elements.UpdateTime, Elements.TimeStep);
		InBuildElements = false;
	}
	protected bool AddNewElement(V3 position)
	{
		var R = Elements.Resolution / 2;
		// Ball volume is 4/3·π·R³ scaled by 1.35. Resolution 1 gives R = 0.5, a sphere of about
		// 0.5236 and a volume of about 0.707.
		var volume = 4 * R.Cube() * Mathf.PI / 3 * 1.35f;
		// The position came from IndexToPosition, so the nearest index maps back to the grid
		// index.
		var index = Elements.GetNearestIndex(position);
		// Modulus and tensile strength are scaled by 144 when U.IsUS is true. Mass is unit weight
		// times volume divided by the same constant that BuildElements assigns to Gravity.
		var element = new RTetraElement()
		{
			Index = index,
			Ball = new RBallElement()
			{
				Radius = R,
				Spring = new RSpringElement()
				{
					Springs = new RSprings(),
					BackSprings = new RSprings()
				},
				Material = Material,
				Location = position,
				Color = Color.green,
				Dem = new RDemElement()
				{
					Elements = this.Elements,
					Stiffness = (Material.Modulus.v.Middle) * (U.IsUS ? 144 : 1) * Mathf.PI * R / 4,
					TensionStrength = Material.TensileStrength.vx.Middle * (U.IsUS ? 144 : 1) * Mathf.PI * R.Sqr(),
					Mass = (Material.UnitWeight.v.Middle) * volume / (32.174f * U.ft),
					VelocityConstraint = new V3i(1),
					AngularVelocityConstraint = new V3i(1),
					Restitution = (float)Material.Restitution
				}
			}
		};
		// En = -ln(restitution); for example, 0.5 gives about 0.693. Damping is
		// 2·En·sqrt(k·m/(π²+En²)), so a restitution of 1 gives En = 0 and no damping.
		element.Ball.Dem.En = -element.Ball.Dem.Restitution.Ln();
		element.Ball.Dem.Damping = 2 * element.Ball.Dem.En * (element.Ball.Dem.Stiffness * element.Ball.Dem.Mass / (Mathf.PI.Sqr() + element.Ball.Dem.En.Sqr())).Sqrt();
		// The sphere is drawn at ElementRadius, not at R, and its visibility follows ShowElements.
		element.Ball.Sphere = Pkg.DrawSphere(element.Ball.Sphere, transform, position.dUnity(),
			ElementRadius, Color.yellow, 0);
		element.Ball.Sphere.Active(ShowElements);
		// Parents are set after construction because the initializer cannot refer to the element
		// it is building.
		element.Ball.Dem.Parent = element.Ball.Spring.Parent = element.Ball.Parent = element;
		Elements.Add(element);
		return true;
	}
}
