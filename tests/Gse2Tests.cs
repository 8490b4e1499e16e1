using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// GSE's Truck, DEM, Surface and SNProof modules and SNAP3's GPU tab in the player. GSE starts at its licence
/// login (--testing, no server here): the Materials and SNProof tabs need a selected project and stay hidden, so
/// what sits behind the login is worked through its own tab's methods. Tabs are opened as the code opens them
/// (SelectTabInParent); the player's ground is flat at y = 0.
/// </summary>
public class Gse2Tests
{
	static Player P;

	static void Exec(params string[] cmds) { foreach (string c in cmds) Assert.Equal("", P.Execute(c)); }
	static void Open(RTab tab) { tab.SelectTabInParent(); P.Frame(3); }
	static T Tab<T>() where T : RTab { return P.Pkg.tabs.OfType<T>().First(); }
	static void Near(double e, double a, double tol = 2e-3) { Assert.InRange(a, e - tol, e + tol); }
	static string At(Vector3 world) { Vector3 s = P.Pkg.mainCamera.GetComponent<Camera>().WorldToScreenPoint(world); return s.x + " " + s.y; }
	static Dictionary<string, object> Shader(GameObject g) =>
		(Dictionary<string, object>)typeof(Material).GetField("props", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.GetComponent<Renderer>().material);
	static RMaterial Material()   // a row of the Materials tab (behind the login), as its + button adds one
	{
		RMaterials ms = Tab<Module_Materials>().Materials;
		var m = (RMaterial)ms.Materials.AppendNewRowItem(ms, true);
		m.ID.v = "Rock";
		return m;
	}

	// Each view button puts the camera CamDist from the truck on its side, looking at it; Drop sets the
	// truck DropHeight above the ground, again from its start on a second drop; Find draws the guide line.
	[Fact]
	public void TruckViewsDropAndFind()
	{
		P = Run.Start("GSE", true);
		Module_Truck truck = Tab<Module_Truck>();
		Module_Truck_View v = truck.Truck;
		Open(v);
		Transform t = truck.truck.transform, walker = P.Pkg.characterController.transform, cam = P.Pkg.mainCamera.transform;
		Exec("type Drop = 3", "key Return", "click Drop 2");
		Vector3 dropped = t.position;
		Exec("click Drop 2");
		Assert.Equal(dropped, t.position);
		Assert.True(Physics.Raycast(t.position, Vector3.down, out RaycastHit under));
		Near(3, t.position.y - under.point.y);   // typed in m
		float d = v.CamDist * U.ft;
		foreach (var (button, side) in new[] { ("Back", Vector3.back), ("Left", Vector3.right), ("Front", Vector3.forward), ("Right", Vector3.left) })
		{
			Exec("click " + button);
			Near(side.x * d, walker.position.x - t.position.x, 0.01);
			Near(side.z * d, walker.position.z - t.position.z, 0.01);
			Assert.True(Vector3.Dot(cam.forward, (t.position - cam.position).normalized) > 0.9f, button);
		}
		Exec("click Find");
		Transform line = truck.unitCylinder.transform;
		Assert.True((line.position - (walker.position + t.position) / 2).magnitude < 0.1f);
		Near(Vector3.Distance(walker.position, t.position) / 2, line.localScale.y, 0.1);
		Assert.Empty(Engine.Errors);
	}

	// With a material the Membrane builds its lattice and links; a Membrane surface lifts the element
	// picked with P held and the step run each frame spreads it; DEM 3D fills its range; the view takes slices.
	[Fact]
	public void DemBuildsPicksAndSteps()
	{
		P = Run.Start("GSE", true);
		Module_DEM dem = Tab<Module_DEM>();
		Module_DEM_Membrane w = dem.Wave;
		Open(w);
		Assert.Null(w.Elements);   // no material yet: Build does nothing
		Material();
		Exec("click Build");
		Assert.Equal(143, w.Elements.Count);   // 11 per row over 13 staggered rows
		Assert.All(w.Elements, e => Assert.InRange(e.Ball.Location.x, 0, 10.5f));   // odd rows sit half a step over
		Assert.True(w.Elements.Sum(e => e.Ball.Spring.Springs.Count) > 300);
		Exec("click Wavefront", "click Membrane 2", "frames 3");
		P.Pkg.characterController.transform.position = new Vector3(5, 1, -5);   // walked in front of the model
		P.Pkg.mainCamera.transform.localRotation = Quaternion.identity;
		P.Frame(5);
		RTetraElement picked = w.Elements[w.Elements.GetNearestIndex(new V3(5, 1, 0))];
		Exec("hold P", "mousedrag " + At(picked.Ball.Location) + " " + At(picked.Ball.Location), "release P");
		Assert.True(picked.Ball.Location.y > 1.2f);
		int moved = w.Elements.Count(e => Math.Abs(e.Ball.Location.y - 1) > 1e-4);
		P.Frame(30);
		Assert.True(w.Elements.Count(e => Math.Abs(e.Ball.Location.y - 1) > 1e-4) > moved);
		Assert.Equal(w.Elements.Select(e => (Vector3)e.Ball.Location), w.Elements.mesh.vertices.Take(w.Elements.ElementN));
		Assert.True(dem.Dem3D.Elements.Count > 1000);
		Assert.All(dem.Dem3D.Elements, e => Assert.InRange(e.Ball.Location.y, 0, 10));
		Open(dem.View);
		Exec("type Slices = 2~5 x 3.5", "key Return");
		Assert.Equal((new V2(2, 5), new V2(3.5f, 3.5f)), (dem.View.Slices.vx, dem.View.Slices.vy));
		Assert.Empty(Engine.Errors);
	}

	// RSurface shows its child tabs; trees per acre and spacing convert (43560 ft^2 an acre); a house is
	// placed where the mouse meets the ground with '.' held, then dragged by its marker; points give Min/Max.
	[Fact]
	public void SurfaceTabsTreesHousesAndPoints()
	{
		P = Run.Start("GSE", true);
		RSurface s = P.Pkg.surface;
		Open(s.Trees);
		Assert.Contains("[SelectionGrid] Elevations | Lidar | Map Data | Materials | Partitions | Points | Structures | Rocks | Snow | [Trees] | View", P.Screen());
		Exec("click +", "type #3 = 100~400", "key Return");
		var tz = (Surface_TreeZoneProperty)s.Trees.Trees.Items[0];
		Near(10.436, tz.Spacing.v.x); Near(20.871, tz.Spacing.v.y);
		Exec("type #4 = 10~20", "key Return");
		Near(108.9, tz.StandingTreesPerAcre.v.x); Near(435.6, tz.StandingTreesPerAcre.v.y);
		Exec("type #3 = 0~110", "key Return");   // no trees at the low end: the spacing's upper limit, and the count that gives it
		Near(19.9, tz.Spacing.v.x, 0.01); Near(250, tz.Spacing.v.y);
		Near(0.697, tz.StandingTreesPerAcre.v.x); Near(110, tz.StandingTreesPerAcre.v.y);

		Open(s.Structures);
		P.Pkg.characterController.transform.position = new Vector3(0, 1, -10);   // walked there; the tab's third-person view follows
		P.Frame(300);
		Transform cam = P.Pkg.mainCamera.transform;
		var look = cam.GetComponent<SmoothMouse>();   // the mouse look holds that view while the button is down
		(look.YRot, look.height) = (cam.localEulerAngles.x, cam.localPosition.y);
		Exec("hold Period", "mousedrag " + At(new Vector3(0, 0, -6)) + " " + At(new Vector3(0, 0, -6)));
		var house = (Surface_Structures_House)s.Structures.Houses.house(0);
		Assert.Equal(1, s.Structures.Houses.Houses.Length);
		Assert.True(((Vector3)house.V3 - new Vector3(0, 0, -6)).magnitude < 0.05f);
		Assert.Equal("House_1(Clone)", house.transform.GetChild(house.transform.childCount - 1).name);
		Exec("mousedrag " + At(house.V3) + " " + At(new Vector3(1, 0, -5)), "release Period");
		Assert.True(((Vector3)house.V3 - new Vector3(1, 0, -5)).magnitude < 0.05f);

		Open(s.Points);
		Exec("click +", "click +", "type #4 = 1,2,3", "key Return", "type #5 = 4,-5,6", "key Return", "click Calc Min Max");
		Assert.Equal((new V3(1, -5, 3), new V3(4, 2, 6)), (s.Points.Min.v, s.Points.Max.v));
		Assert.Empty(Engine.Errors);
	}

	// Behind the login: the design gives the test load; a proof test on the Sample readings gets the
	// creep SnapTest gets, 6 min - 2 min = 0.127 mm, and the creep rate from the next reading after a loading
	// step; Copy, Clear, Paste round-trip the readings; the HTML report is written;
	// TMA and the plot are in inches in US units; the creep plot keeps only its last legend.
	[Fact]
	public void SNProofDesignSampleCreepAndReport()
	{
		P = Run.Start("SNAP_2");
		Exec("type Project = Gse2Proof", "key Return", "click SnTest", "click +", "click Proof 1", "click Test");
		SnapTest_TestData snapData = P.Pkg.tabs.OfType<SnapTest>().First().tabs.OfType<SnapTest_TestBase>().First().TestData;
		float snapTest = snapData.Creep.w, snapTma = snapData.TMA.w;
		P = Run.Start("GSE", true);
		SNProof sp = Tab<SNProof>();
		Assert.DoesNotContain("Testing", P.Screen());
		SNProof_Design d = sp.Design;
		d.Calc();
		Near(0.9, d.C.w); Near(43326.4, d.Qu.w, 0.5); Near(66.03, d.DTL.w, 0.01); Near(5.478, d.L_BV_calc.w);
		d.testType.TestType.SetVString("Proof");
		d.testType.ValueChanged(d.testType.TestType, null, true);
		var sample = (SNProof_Test_Sample)sp.Test.Sample.Items[0];
		sample.SampleB();
		Near(snapTest, sp.Test.Creep.w, 1e-4);
		Near(0.127, sp.Test.Creep.w);
		Near(snapTma, sp.Test.TMA.w, 1e-4);   // 0.8 P L / (A E) in mm, as SnapTest
		Assert.EndsWith("6 min - 2 min reading, Creep acceptance must be less than 1 mm - OK", sp.Test.Creep.Description);
		Near(0.033 * 25.4, ((SNProof_CreepRate_Data)sp.CreepRate.DataList.Items[0]).Creep1.w);
		Func<string> rates = () => string.Join(";", sp.CreepRate.DataList.Items.Cast<SNProof_CreepRate_Data>().Select(r => r.LI.v + "@" + r.Time.w));
		string sampled = rates();
		Assert.Contains("@6", sampled);
		sample.CopyReadings();
		string copied = RPackage.Clipboard;
		sample.SampleClear();
		Assert.True(sp.Test.DataList.Items.Cast<SNProof_Test_Data>().All(r => r.Dial1.vStr.IsEmpty()));
		sample.PasteReadings();
		sample.CopyReadings();
		Assert.Equal(copied, RPackage.Clipboard);
		Assert.Equal(sampled, rates());   // the creep rate rows keep their load steps and hold times
		Near(0.127, sp.Test.Creep.w);
		foreach (SNProof_Test_Data r in sp.Test.DataList.Items) { r.Dial2.v = r.Dial1.v; r.Dial2.vStr = r.Dial1.vStr; }   // gauge 2 reads as gauge 1
		sp.Test.Calc();
		Assert.All(sp.CreepRate.DataList.Items.Cast<SNProof_CreepRate_Data>(), r => Assert.Equal(r.Creep1.w, r.Creep2.w));
		sp.Report.HtmlReport();
		P.Frame(20);
		Assert.Contains("Creep Rate", File.ReadAllText(RFile.ProjectPath + "SNProof_Report.html"));
		P.Pkg.ConvertToUS();   // as the project's Units button
		sp.Test.Calc();
		Near(sp.Test.PL_AE.Last().y, sp.Test.TMA.v, 1e-5);   // shown in inches
		Near(snapTma, sp.Test.TMA.w, 1e-3);
		Open(sp.Test);
		Assert.Equal(("kip", "in"), (sp.Axes.xUnit, sp.Axes.yUnit));
		P.Pkg.ConvertToSI();
		sp.selectedTabI = sp.CreepMovement.tabIndex;   // as the report selects it
		var legend = (List<RText3D>)typeof(SNProof_CreepMovement).GetField("legendTexts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sp.CreepMovement);
		sp.CreepMovement.CalcGraph();
		int texts = legend.Count;
		sp.CreepMovement.CalcGraph();
		Assert.True(texts > 0 && legend.Count == texts, texts + " then " + legend.Count);   // only the last drawing's legend
	}

	// SNAP3's GPU tab; Mandelbrot's range (typed, or a rectangle dragged on the view) goes to its shader;
	// Blur loads the PNG picked from its folder through WWW and sets its filter; Run iterates, then stops.
	[Fact]
	public void GpuMandelbrotAndBlurSetTheirShaders()
	{
		string dir = Path.Combine(Run.Data, "images");
		Directory.CreateDirectory(dir);
		var png = new Texture2D(4, 2, TextureFormat.RGBA32, false);
		png.SetPixels(Enumerable.Range(0, 8).Select(i => new Color(i / 8f, 0, 1, 1)).ToArray());
		File.WriteAllBytes(Path.Combine(dir, "img.png"), png.EncodeToPNG());
		P = Run.Start("SNAP3");
		Exec("type Project = Gse2Gpu", "key Return", "click GPU", "type Range = -1~0, -0.5~0.5", "key Return");
		GPU g = P.Pkg.gpu;
		Assert.Equal(new object[] { -1f, 0f, -0.5f, 0.5f }, new[] { "_aX0", "_aX1", "_aY0", "_aY1" }.Select(k => Shader(g.gpu_plane)[k]));
		Exec("mousedrag 384 216 1152 648");   // the middle half of the 1536 x 864 screen
		Assert.Equal(new object[] { -0.75f, -0.25f, -0.25f, 0.25f }, new[] { "_aX0", "_aX1", "_aY0", "_aY1" }.Select(k => Shader(g.gpu_plane)[k]));
		Exec("click Blur", "type Path = " + dir, "key Return", "click v", "click img.png", "type Filter = 0.25,0.125,0.0625", "key Return");
		Assert.Equal((4, 2), (g.gpu_texture.width, g.gpu_texture.height));
		Near(0.5, g.gpu_texture.GetPixels()[4].r, 0.005);
		Assert.Same(g.gpu_texture, Shader(g.gpu_plane)["_MainTex"]);
		Assert.Equal(new object[] { 0.25f, 0.125f, 0.0625f }, new[] { "_Filter_Center", "_Filter_Neighbor", "_Filter_Diagonal" }.Select(k => Shader(g.gpu_plane)[k]));
		Exec("type Iterations = 5", "key Return", "click Run");
		Assert.True(g.gpu_IsRunning);
		P.Frame(10);
		Assert.False(g.gpu_IsRunning);
		Assert.Empty(Engine.Errors);
	}
}
