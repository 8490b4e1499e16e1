/*
 * Lets the user pan and zoom a rectangular window whose bounds feed a shader drawn on a
 * screen-sized plane. Update turns mouse input into new corner points. SetRange orders them and
 * stores them in Range, and SetShaderVars copies Range into the material. A history of earlier
 * corner pairs lets a right click step back through box zooms, or reset when it is empty.
 */
using System;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, "Mandelbrot", ERAtt.Description, "Mandelbrot fractal implemented on the GPU (left-drag/right click to zoom, middle-drag to move, middle-scroll to zoom)")]
public class GPU_Mandelbrot : GPU_Base
{
	[HideInInspector]
	[RAtt(ERAtt.Name, "Range", ERAtt.Description, "Viewing range", ERAtt.Val, "0~1,0~1",
		 ERAtt.Format, "0.000000", ERAtt.MinMax, "-2.1,-1.3", "0.6,1.3", ERAtt.Slider, ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryV2Range Range;
	[RAtt(ERAtt.Name, "Reset", ERAtt.Description, "Reset Range")]
	[HideInInspector]
	public REntryMethod Method_ResetRange;

	public Material material;

	V2 center0 = V2.Empty, center1 = V2.Empty;
    float distance = 1;
	V2 pnt0 = V2.Empty, pnt1 = V2.Empty;

	V2s points = new V2s();

	public GPU_Mandelbrot()
	{
	}

	public GPU gpu
	{
		get { return ParentTab as GPU; }
	}

	public override void StartGui()
	{
		base.StartGui();
		points.Clear();
		pnt0 = Range.min;
		pnt1 = Range.max;
		SetRange(Range.min, Range.max);
	}

	public void ResetRange()
	{
		points.Clear();
		pnt0 = Range.min;
		pnt1 = Range.max;
		SetRange(Range.min, Range.max);
	}

	/// <summary>
	/// Orders the corners so each axis runs low to high, so a box dragged in any direction gives
	/// the same range. For example, p0 (1, -1) and p1 (-1, 1) become x -1..1 and y -1..1. Every
	/// view change ends here and reaches the shader.
	/// </summary>
	void SetRange(V2 p0, V2 p1)
	{
		// swap x min/max if needed
		if (p0.x > p1.x)
		{
			var t = p0.x;
			p0.x = p1.x;
			p1.x = t;
		}

		// swap y min/max if needed
		if (p0.y > p1.y)
		{
			var t = p0.y;
			p0.y = p1.y;
			p1.y = t;
		}

		Range.vx = new V2(p0.x, p1.x);
		Range.vy = new V2(p0.y, p1.y);
		Range.vStr = Range.GetVString();

		SetShaderVars();
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (selected)
		{
			SetShaderVars();

			gpu.gpu_plane.Active(true);
			int w = Screen.width;
			int h = Screen.height;
			// An orthographic size of h/2 makes the view h world units tall, so one unit matches
			// one pixel, the units of the centered mouse offsets used for the drag box.
			gpu.gpu_camera.orthographicSize = h / 2;
			gpu.gpu_plane.transform.localScale = new V3(w / 10f, 1, h / 10f);
		}
	}

	public void SetShaderVars()
	{
		int w = Screen.width;
		int h = Screen.height;

		var m = PlaneMaterial(gpu.gpu_plane, material);

		m.SetFloat("_aX0", Range.wx.x);
		m.SetFloat("_aX1", Range.wx.y);
		m.SetFloat("_aY0", Range.wy.x);
		m.SetFloat("_aY1", Range.wy.y);

		m.mainTexture = gpu.gpu_texture;
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		SetShaderVars();
		base.ValueChanged(entry, prevVal, save);
	}

	public bool LeftMouse() { return Input.GetMouseButton((int)ERMouse.Left); }
	public bool LeftMouseClick() { return Input.GetMouseButtonDown((int)ERMouse.Left); }
	public bool MiddleMouse() { return Input.GetMouseButton((int)ERMouse.Middle); }
	public bool MiddleMouseClick() { return Input.GetMouseButtonDown((int)ERMouse.Middle); }
	public bool RightMouse() { return Input.GetMouseButton((int)ERMouse.Right); }
	public bool RightMouseClick() { return Input.GetMouseButtonDown((int)ERMouse.Right); }

	public void Update()
	{
		if (!IsSelected()) return;
		var c = gpu.gpu_camera;
		var mp = ((V3)Input.mousePosition).ToV2XY;
		var sc = new V2i(Screen.width, Screen.height);

		var scroll = Input.GetAxis("Mouse ScrollWheel");

		// Mouse input is skipped while an IMGUI control owns the mouse, and only one branch runs
		// per frame.
		if (GUIUtility.hotControl == 0)
		{
			if (LeftMouse())
			{
				if (LeftMouseClick())
				{
					q0 = (mp - (sc / 2)).ToV3XY;
				}
				else
				{
					q2 = (mp - (sc / 2)).ToV3XY;
					q1 = new V2(q0.x, q2.y).ToV3XY;
					q3 = new V2(q2.x, q0.y).ToV3XY;
					line0 = RTab.Pkg.DrawLine(line0, gpu.transform, q0, q1, 5, Color.black, 0);
					line1 = RTab.Pkg.DrawLine(line1, gpu.transform, q1, q2, 5, Color.black, 0);
					line2 = RTab.Pkg.DrawLine(line2, gpu.transform, q2, q3, 5, Color.black, 0);
					line3 = RTab.Pkg.DrawLine(line3, gpu.transform, q3, q0, 5, Color.black, 0);
				}
			}
			else if (RightMouse())
			{
				if (RightMouseClick())
				{
					if (points.Count >= 2)
					{
						pnt0 = points[points.Count-2];
						pnt1 = points[points.Count-1];
						points.RemoveAt(points.Count-1);
						points.RemoveAt(points.Count-1);
						if (pnt0.IsNotEmpty)
						{
							SetRange(pnt0, pnt1);
						}
					}
					else
					{
						ResetRange();
					}
				}
			}
			else if (MiddleMouse())
			{
				// Each frame the middle button is held, the window shifts 5% of the way from its
				// center toward the cursor's point. Center (0, 0) and cursor point (1, 0.5) move
				// both corners by (0.05, 0.025).
				var org = pnt1.Avg(pnt0);
				var pos = Range.GetInvNormal(mp/sc);
				var ctr = 0.05f*(pos-org);
				pnt0 += ctr;
				pnt1 += ctr;
				SetRange(pnt0, pnt1);
			}
			else if (Input.GetAxis("Mouse ScrollWheel") != 0)
			{
				var ctr = pnt1.Avg(pnt0);
				// Corners (-2, -1) and (2, 1) with scroll 0.1 become (-1.8, -0.9) and (1.8, 0.9),
				// zooming in 10%. Negative scroll zooms out.
				pnt0 += (ctr - pnt0) * Input.GetAxis("Mouse ScrollWheel");
				pnt1 += (ctr - pnt1) * Input.GetAxis("Mouse ScrollWheel");
				SetRange(pnt0, pnt1);
			}
			else if (line0 != null)
			{
				// Reached on the first idle frame after a left drag while the box lines exist. The
				// current view is saved unless it was never set.
				if (pnt0.IsNotEmpty)
				{
					points.Add(pnt0);
					points.Add(pnt1);
				}

				// Adding half the screen and dividing by its size turns a centered corner back
				// into a 0..1 fraction. Offset (-480, 0) on a 1920x1080 screen gives (0.25, 0.5).
				pnt0 = Range.GetInvNormal((q0.ToV2XY + sc/2)/sc);
				pnt1 = Range.GetInvNormal((q2.ToV2XY + sc/2)/sc);

				SetRange(pnt0, pnt1);

				GameObject.Destroy(line0);
				line0 = null;
				GameObject.Destroy(line1);
				line1 = null;
				GameObject.Destroy(line2);
				line2 = null;
				GameObject.Destroy(line3);
				line3 = null;
			}
		}
	}

	/// <summary>
	/// q0 is the press corner, q2 the current one, and q1 and q3 the other two. A non-null line0
	/// marks a drag not yet applied.
	/// </summary>
	V3 q0, q1, q2, q3;
	GameObject line0, line1, line2, line3;
}
