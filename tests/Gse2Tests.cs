using System;
using System.Linq;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

public class Gse2Tests
{
	readonly ITestOutputHelper o;
	public Gse2Tests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		Player p = Run.Start("GSE", true);
		var s = p.Pkg.surface;
		s.Structures.SelectTabInParent();
		p.Pkg.characterController.transform.position = new Vector3(0, 1, -10);
		p.Frame(30);
		o.WriteLine(" cam " + p.Pkg.mainCamera.transform.position + " " + p.Pkg.mainCamera.transform.forward + " walker " + p.Pkg.characterController.transform.position);
		foreach (string c in new[] { "hold Period", "mousedrag 1000 150 1100 150", "release Period", "screen", "log" })
			o.WriteLine("> " + c + "\n" + p.Execute(c));
		o.WriteLine(" cam " + p.Pkg.mainCamera.transform.position + " " + p.Pkg.mainCamera.transform.forward + " walker " + p.Pkg.characterController.transform.position);
		foreach (var h in s.Structures.Houses.Houses.Items.Cast<Surface_Structures_House>()) o.WriteLine(h.V.w + " " + h.sphere?.transform.position);
	}
}
