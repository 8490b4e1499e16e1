/*
 * Shows AM transmitter rows as labeled, lit spheres over a shader-drawn plane, with the same pan,
 * zoom and box-zoom handling of Range as the Mandelbrot view. GenerateStations replaces the rows
 * in AM_Stations with a fixed list. Load, GenerateStations and any station edit call
 * UpdateSpheres. UpdateSpheres takes the stations not marked Daytime and finds their shared
 * latitude and longitude bounds. Each of those stations then places its sphere, label and light
 * from these bounds.
 */
using System;
using System.Linq;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, "RPS", ERAtt.Description, "Radio Positioning System")]
public class GPU_RPS : GPU_Base
{
	[RAtt(ERAtt.Name, "AM", ERAtt.Description, "AM radio stations")]
	public REntryList AM_Stations;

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
	/// <summary>
	/// Template light; each station instantiates its own copy in UpdateSphere.
	/// </summary>
	public Light pointLight;

	V2s points = new V2s();

	public GPU_RPS()
	{
	}

	public GPU gpu
	{
		get { return ParentTab as GPU; }
	}

	public GPU_RPS_AM_Station AM_Station(int i)
	{
		// A direct cast, so an item of another type throws InvalidCastException rather than
		// yielding null.
		return (GPU_RPS_AM_Station)AM_Stations[i];
	}

	public override void StartGui()
	{
		base.StartGui();
		points.Clear();
		pnt0 = Range.min;
		pnt1 = Range.max;
		SetRange(Range.min, Range.max);
	}

	public override void Load()
	{
		base.Load();
		// Redraws after loading so stored stations appear without needing an edit.
		UpdateSpheres();
	}

	public void ResetRange()
	{
		points.Clear();
		pnt0 = Range.min;
		pnt1 = Range.max;
		SetRange(Range.min, Range.max);
	}

	/// <summary>
	/// Whichever corner is lower on each axis becomes the minimum before Range and the shader are
	/// updated.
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

		// Input is ignored while an IMGUI control owns the mouse; left, right, middle and scroll
		// are tried in that order.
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
				var org = pnt1.Avg(pnt0);
				var pos = Range.GetInvNormal(mp/sc);
				// Pans 5% of the way from the window center toward the cursor's point on each
				// frame the middle button is held.
				var ctr = 0.05f*(pos-org);
				pnt0 += ctr;
				pnt1 += ctr;
				SetRange(pnt0, pnt1);
			}
			else if (Input.GetAxis("Mouse ScrollWheel") != 0)
			{
				var ctr = pnt1.Avg(pnt0);
				// Each corner moves toward the center by the scroll fraction, so positive scroll
				// narrows the window and negative widens it.
				pnt0 += (ctr - pnt0) * Input.GetAxis("Mouse ScrollWheel");
				pnt1 += (ctr - pnt1) * Input.GetAxis("Mouse ScrollWheel");
				SetRange(pnt0, pnt1);
			}
			else if (line0 != null)
			{
				if (pnt0.IsNotEmpty)
				{
					points.Add(pnt0);
					points.Add(pnt1);
				}

				// Converts centered pixel corners back to 0..1 screen fractions. Offset (0, 270)
				// on a 1920x1080 screen gives (0.5, 0.75).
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

	V3 q0, q1, q2, q3;
	GameObject line0, line1, line2, line3;

	[RAtt(ERAtt.Name, "Stations", ERAtt.Description, "Generate AM Stations near Denver, CO")]
	[HideInInspector]
	public REntryMethod Method_GenerateStations;

	public void newStation(string callSign, int freq, ERStationTime time, string city, string state, float power, double lat, double lon)
	{
		// Appends a new row to AM_Stations and fills its entries. The time enum is stored as its
		// int value.
		var o = AM_Stations.AppendNewRowItem(this) as GPU_RPS_AM_Station;

		o.CallSign.v = callSign;
		o.TxFreqency.v = freq;
		o.TxTime.v = (int)time;
		o.City.v = city;
		o.State.v = state;
		o.TxPower.v = power;
		o.Latitude.v = lat;
		o.Longitude.v = lon;
	}

	public void GenerateStations()
	{
		// Each old station's GameObject is destroyed before the list is cleared, so the sphere,
		// label and light parented to it go too.
		foreach (GPU_RPS_AM_Station s in AM_Stations.Items)
		{
			Destroy(s.gameObject);
		}
		AM_Stations.Items.Clear();

		// Rows that share a call sign are separate Daytime and Nighttime entries. Of these ten
		// rows, three are Daytime and UpdateSpheres leaves them out, so seven are drawn.
		newStation("KLZ", 560, ERStationTime.Unlimited, "DENVER", "CO", 5, 39.8433333333333, 104.953888888889);
		newStation("KHOW", 630, ERStationTime.Unlimited, "DENVER", "CO", 5, 39.91, 104.913888888889);
		newStation("KGAB", 650, ERStationTime.Daytime, "ORCHARD VALLEY", "WY", 8.5F, 41.0530555555556, 104.8325);
		newStation("KGAB", 650, ERStationTime.Nighttime, "ORCHARD VALLEY", "WY", 0.5F, 41.0530555555556, 104.8325);
		newStation("KNUS", 710, ERStationTime.Unlimited, "DENVER", "CO", 5F, 39.9552777777778, 104.850277777778);
		newStation("KOA", 850, ERStationTime.Unlimited, "DENVER", "CO", 50, 39.5061111111111, 104.765833333333);
		newStation("KPOF", 910, ERStationTime.Daytime, "DENVER", "CO", 5F, 39.8463888888889, 105.033055555556);
		newStation("KPOF", 910, ERStationTime.Nighttime, "DENVER", "CO", 1, 39.8463888888889, 105.033055555556);
		newStation("KRKS", 990, ERStationTime.Daytime, "DENVER", "CO", 6.5F, 39.7991666666667, 104.97);
		newStation("KRKS", 990, ERStationTime.Nighttime, "DENVER", "CO", 0.39F, 39.7991666666667, 104.97);

		UpdateSpheres();
	}

	public void UpdateSpheres()
	{
		// With no list or no rows there is nothing to place.
		if (AM_Stations == null || AM_Stations.Items.Count == 0)
		{
			return;
		}

		// Keeps the stations whose time is not Daytime. The query is deferred, so Any, each Min
		// and Max, and the loop below re-run it over Items.
		var ss = AM_Stations.Items.Select(s => new { s, s1 = s as GPU_RPS_AM_Station })
								.Where(a => a.s1.TxTime.v != (int)ERStationTime.Daytime)
								.Select(a => a.s1);

		// If every station is Daytime the sequence is empty and there is nothing to draw.
		if (!ss.Any())
		{
			return;
		}

		// The bounds cover only the kept stations and are shared, so every sphere is placed in the
		// same frame.
		double minLat = ss.Min(a => a.Latitude.v);
		double minLon = ss.Min(a => a.Longitude.v);
		double maxLat = ss.Max(a => a.Latitude.v);
		double maxLon = ss.Max(a => a.Longitude.v);

		foreach (var s in ss)
		{
			s.UpdateSphere(minLon, maxLon, minLat, maxLat);
		}
	}
}

[System.Serializable]
[RAtt(ERAtt.Name, "AM Station", ERAtt.Description, "AM radio station transmitter")]
public class GPU_RPS_AM_Station : RTab
{
	[RAtt(ERAtt.Name, "Sign", ERAtt.Description, "Call sign")]
	public REntryString CallSign;
	[RAtt(ERAtt.Name, "Freq", ERAtt.Description, "Transmission frequency", ERAtt.Unit, "kHz")]
	public REntryInt TxFreqency;
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Transmission time", ERAtt.EnumType, typeof(ERStationTime))]
	public REntryEnum TxTime;
	[RAtt(ERAtt.Name, "City", ERAtt.Description, "City location")]
	public REntryString City;
	[RAtt(ERAtt.Name, "State", ERAtt.Description, "State location")]
	public REntryString State;
	[RAtt(ERAtt.Name, "Power", ERAtt.Description, "Transmission power", ERAtt.Unit, "kW", ERAtt.Format, "0.000")]
	public REntryFloat TxPower;
	[RAtt(ERAtt.Name, "Lat", ERAtt.Description, "Latitude", ERAtt.Format, "0.0000000000000")]
	public REntryDouble Latitude;
	[RAtt(ERAtt.Name, "Long", ERAtt.Description, "Longitude", ERAtt.Format, "0.0000000000000")]
	public REntryDouble Longitude;

	GameObject sphere;
	RText3D vText3D;
	Light pointLight;

	public GPU_RPS_AM_Station()
	{
	}

	public GPU_RPS gpu_rps
	{
		get { return ParentTab as GPU_RPS; }
	}

	public override void DrawGui2()
	{
		base.DrawGui2();
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged(entry, prevVal, save);

		// An edit to one station can move the shared bounds, so every station is placed again.
		// This is skipped when the parent is not a GPU_RPS.
		if (gpu_rps != null)
		{
			gpu_rps.UpdateSpheres();
		}
	}

	public void UpdateSphere(double minLon, double maxLon, double minLat, double maxLat)
	{
		// Centers on the middle of the bounds and divides by the larger span plus 10%. With
		// longitudes 100..102 and latitudes 40..41, ctr is (101, 40.5) and dx is 2.2. Each offset
		// then stays within 0.5/1.1, about 45%, of the screen size.
		V2 ctr = new V2((float)(minLon+maxLon), (float)(minLat+maxLat))/2;
		float dx = (float)Math.Max(maxLon - minLon, maxLat - minLat)*1.1f;
		V2 ll = new V2((float)Longitude.v, (float)Latitude.v);
		// The offset is center minus position, so a larger longitude lands further left, and after
		// the y flip a larger latitude lands higher. A station at (102, 41) gives (-0.455,
		// -0.227), which on a 1920x1080 screen becomes about (-873, 245).
		ll = (ctr - ll)/dx;
		V2i sc = new V2i(Screen.width, Screen.height);
		ll *= sc;
		ll.y = -ll.y;
		sphere = RTab.Pkg.DrawSphere(sphere, transform, ll.ToV3XY, 10, Color.yellow, 10);
		// The label is rebuilt on every call, so the previous one is destroyed first to avoid
		// stacking copies.
		if (vText3D != null)
		{
			Destroy(vText3D.gameObject);
		}
		vText3D = new RText3D(gameObject, TextAnchor.UpperRight);
		V3 loc = new V3(ll.x, ll.y, -0.2f);
		vText3D.BuildText(loc, CallSign.v, 1000);

		// Each call replaces this station's light with a fresh copy of the parent's template.
		if (pointLight != null) Destroy(pointLight.gameObject);
		pointLight = Instantiate(gpu_rps.pointLight);
		pointLight.type = LightType.Point;
		pointLight.color = Color.red;
		pointLight.intensity = 8;
		pointLight.range = 1000;
		pointLight.transform.position = new V3(ll.x, ll.y, -3);
		pointLight.transform.parent = transform;
		pointLight.name = "point light " + name;
	}
}
