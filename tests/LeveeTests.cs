using System;
using System.IO;
using System.Linq;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// SNAP's Levee tab (DEM mat models, lab tests, tractor) and Scene tab as a user works them in the player.
/// </summary>
public class LeveeTests
{
	static Player P;

	static void Exec(params string[] cmds) { foreach (string c in cmds) Assert.Equal("", P.Execute(c)); }
	static void Start(string package, string project, params string[] more)
	{
		P = Run.Start(package);
		Exec(project.StartsWith("open ") ? new[] { "click v", "click " + project.Substring(5) } : new[] { "type Project = " + project, "key Return" });
		Exec(more);
	}
	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().First(); }
	static int Links(RElements E, bool broken) { return E.Sum(e => e.Ball.Spring.Springs.Count(s => s.Dem.IsBroken == broken)); }
	// An ArmorMax support 2 m wide (SNAP3 offers the type; its anchors come from the default nail layout).
	static readonly string[] ArmorMax = { "click Supports", "click +", "click v", "click ArmorMax", "click ArmorMax 1", "type #2 = 2", "key Return" };

	// The package starts with no exception; each row of the Tests table gets its own test tab after
	// the table when the project opens, each saving to its own file; a deleted row's tab goes.
	[Fact]
	public void LabTestTabPerRow()
	{
		Start("SNAP_2", "LabProj", "click SNAP", "click Levee", "click Lab", "click +", "type #1 = T1", "key Return", "click +", "type #10 = T2", "key Return");
		Assert.Empty(Engine.Errors);
		Start("SNAP_2", "open LabProj", "click SNAP", "click Levee");
		Assert.Contains("[SelectionGrid] [Lab] | T1 | T2", P.Screen());
		Exec("click T1", "click +", "type #1 = M1", "key Return");
		string dir = Path.Combine(Run.Data, "SNAP_2", "LabProj") + "/";
		Assert.True(File.Exists(dir + "Pkg_SNAP_Levee_Lab_T1.settings"));
		Assert.Equal(new[] { "T1", "T2" }, One<USnap_Levee_Lab_Tests>().Measurement.Items.Select(r => ((USnap_Levee_Lab_Tests_Item)r).ID.v));
		Exec("click Lab 2", "click 2", "key Delete");
		Start("SNAP_2", "open LabProj", "click SNAP", "click Levee");
		Assert.Contains("[SelectionGrid] [Lab] | T1\n", P.Screen());
		Exec("click T1");
		Assert.Contains("[TextField] M1", P.Screen());
		Assert.Empty(Engine.Errors);
	}

	// The Mat2D model of an ArmorMax support: a lattice draped on the ground, each pair linked once
	// within the element spacing, shown or not, held at the anchor heads. Under its own weight it sags and
	// keeps every link; with a strength far below its weight links break. Reset takes the current state as rest.
	[Fact]
	public void Mat2DBuildRunAndBreak()
	{
		Start("SNAP3", "MatProj", "click USnap");
		Exec(ArmorMax);
		Exec("click Levee", "click Mat2D", "click Build", "click v", "click ArmorMax 1");
		USnap_Levee_DEM_Mat2D m = One<USnap_Levee_DEM_Mat2D>();
		RElements E = m.Elements;
		Assert.Equal(17 * 5, E.Count);
		int linked = Links(E, false);
		Assert.True(linked > E.Count);
		Exec("scroll 300");
		string showElements = "click #" + (P.Screen().Split('\n').ToList().IndexOf("[Label] Show Elements") + 2);
		Exec(showElements, "click Build");   // hidden elements are linked as shown ones are
		Assert.Equal(linked, Links(m.Elements, false));
		Exec(showElements, "scroll -300");
		Assert.All(m.Elements, e => Assert.NotNull(e.Ball.Sphere));
		Exec("type Resolution = 0.15", "key Return", "scroll 300");
		E = m.Elements;
		Assert.Equal(34 * 9, E.Count);
		Assert.Equal(0.3f, E.Resolution, 4);
		Assert.True(Links(E, false) > 2 * E.Count);
		RTetraElement[] anchors = E.Where(e => e.Ball.Dem.VelocityConstraint.x == 0).ToArray();
		Assert.NotEmpty(anchors);
		USnap_Nails nails = RPackage.LSnap.Supports.tabs.OfType<USnap_ArmorMax>().First().nails;
		foreach (RTetraElement a in anchors)
			Assert.Contains(Enumerable.Range(0, nails.NailList.Length), b => a.Ball.Location.Distance(nails.nail(b).StartPoint.w.ToV3XY) <= E.Resolution);
		V3[] held = anchors.Select(a => a.Ball.Location).ToArray();
		float y0 = E.Min(e => e.Ball.Location.y);
		Exec("frames 200");
		Assert.Equal(0, Links(E, true));
		Assert.True(E.Min(e => e.Ball.Location.y) < y0 - 0.1f);
		Assert.Equal(held, anchors.Select(a => a.Ball.Location));
		Exec("click Reset");
		Assert.Contains(E, e => e.Ball.Dem.Location1.y < e.Ball.Dem.Location0.y - 0.1f);   // the sagged state, not the built one
		Assert.All(anchors, a => Assert.Equal(a.Ball.Location, a.Ball.Dem.Location1));
		Exec("type Mat TS = 1", "key Return", "type Anchor TS = 1", "key Return", "click Build", "frames 100");
		Assert.True(Links(m.Elements, true) > 0);
		Assert.Empty(Engine.Errors);
	}

	// A Mat segment builds once its Location spans the element spacing (a zero box waits without
	// error), with the facing's mat properties; links made on the flat lattice keep their draped length at rest.
	[Fact]
	public void MatSegmentBuild()
	{
		Start("SNAP3", "SegProj", "click USnap", "click Facings", "click +", "click v", "click ArmorMax");
		Exec(ArmorMax);
		Exec("click v", "click ArmorMax 1 2", "click Levee", "click +", "frames 5");
		USnap_Levee_DEM_Mat_Segment s = One<USnap_Levee_DEM_Mat_Segment>();
		Assert.Null(s.Elements);
		Exec("type #1 = 0~2x0~2", "key Return", "frames 3");
		RElements E = s.Elements;
		Assert.Equal(7 * 9, E.Count);
		Assert.True(Links(E, false) > 2 * E.Count);
		Assert.All(E, e => Assert.All(e.Ball.Spring.Springs, l => Assert.Equal(l.Dem.Length, e.Ball.Location.Distance(l.Element.Ball.Location), 3)));
		Assert.Contains(E, e => e.Ball.Dem.VelocityConstraint.x == 0);
		Exec("frames 100");
		Assert.Equal(0, Links(E, true));
		Assert.Empty(Engine.Errors);
	}

	// Speed moves the tractor along z and rolls its wheels with it; steering turns the wheel and front tyres.
	[Fact]
	public void TractorAnimation()
	{
		Start("SNAP_2", "TractorProj", "click SNAP", "click Levee", "click Tractor", "type Speed = 2", "key Return", "type Steering = 30", "key Return");
		USnap_Levee_Tractor t = One<USnap_Levee_Tractor>();
		Transform rear = t.Tractor.transform.Find("Left Rear Tire");
		float z = t.Tractor.transform.localPosition.z, spin = rear.localEulerAngles.z;
		Exec("frames 30");
		float d = t.Tractor.transform.localPosition.z - z;
		Assert.True(d > 1);
		Assert.Equal(0, Mathf.DeltaAngle(spin + d / 0.663398f * Mathf.Rad2Deg, rear.localEulerAngles.z), 1);
		Assert.Equal(30f, t.SteeringWheelRotation.transform.localEulerAngles.y, 2);
		Assert.Equal(2f, t.Tractor.transform.Find("Left Front Tire").localEulerAngles.y, 2);
		Assert.Equal(3f, t.Tractor.transform.Find("Right Front Tire").localEulerAngles.y, 2);
		Assert.Empty(Engine.Errors);
	}

	// Entering the Scene maps the terrain heights from the slice lines (height fraction of the 150 m
	// terrain above bottomY); Save/Load keep and restore each view; the opacity slider sets the facing material.
	[Fact]
	public void SceneViewsTerrainAndOpacity()
	{
		Start("SNAP_2", "SceneProj", "click SNAP", "click Supports", "click +", "frames 5", "click Scene", "frames 5");
		USnap s = RPackage.LSnap;
		Terrain tr = RPackage.This.terrain;
		float[,] h = tr.terrainData.GetHeights(0, 0, 1025, 1025);
		foreach (int col in new[] { 480, 500, 520 }) {
			float x = col / 1025f * 500 + tr.transform.position.x;
			Assert.Equal((s.SliceLines.GetSurfaceElevation(x) - s.SliceLines.bottomY) / 150f, h[6, col], 3);
		}
		Transform walker = RPackage.This.characterController.transform;
		P.SettleFrames = 0;
		Exec("click Save");
		Vector3 closeup = walker.position;
		Exec("frames 10", "click Save 2");
		Vector3 panorama = walker.position;
		Assert.NotEqual(closeup, panorama);
		Exec("click Load");
		Assert.Equal(closeup, walker.position);
		Exec("click Load 2");
		Assert.Equal(panorama, walker.position);
		P.SettleFrames = 2;
		Exec("slide Shotcrete = 0.4");
		Assert.Equal(0.4f, UnityEngine.Object.FindObjectsOfType<USnap_SnWall>().First(w => w.wall_sc != null).wall_sc.GetComponent<Renderer>().material.color.a, 3);
		Assert.Empty(Engine.Errors);
	}
}
