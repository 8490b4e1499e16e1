/*
 * Builds the rockery wall scene for this module tab. StartGui creates the meshes, with
 * BackdrainMesh, WallMesh, SurchargeMesh and the six arrow meshes coming from GetSquareMesh. It
 * hand-builds the downslope quad and the backslope strip, sets material colours and calls
 * Input.SetMeshVertices once every mesh exists. It then parents one object per mesh under this
 * transform through CreateMeshObj. WallMeshObj and DimensionMeshes keep handles to the wall and
 * arrow objects, and Plot resets its view last.
 */
using System.Collections.Generic;
using UnityEngine;
using ERAtt = LorriMex.ERAtt;

[System.Serializable]
[LorriMex.RAtt(new object[] { ERAtt.Name, "Rockery", ERAtt.Description, "Rockery Wall Module (click tab to hide or show user interface)" })]
public class Module_Rockery : RTab {

    // Sub-tabs of the module; StartGui calls Input and Plot, so both must be assigned before it
    // runs.
    public Module_Rockery_Project Project;

    public Module_Rockery_Input Input;

    public Module_Rockery_Plot Plot;

    public Module_Rockery_Bishop Bishop;

    public Module_Rockery_Report Report;

    public override ERModule ModuleType { get { return ERModule.Rockery; } }
	
	public Material WallMaterial;
	public Material BackdrainMaterial;
    public Material DownslopeMaterial;

	public Material BackslopeMaterial;

    public Material SurchargeMaterial;
    // Filled by StartGui in the order B0, B1, D0, D1, H0, H1, and all of them share
    // UpArrowMaterial.
    public List<GameObject> DimensionMeshes = new List<GameObject>();
	public Material UpArrowMaterial;

	// Unity does not serialize auto-properties, so these meshes exist only after StartGui has
	// built them.
	public Mesh WallMesh { get; set; }
	public Mesh BackdrainMesh { get; set; }
    public Mesh DownslopeMesh { get; set; }

	public Mesh BackslopeMesh { get; set; }
    public Mesh SurchargeMesh { get; set; }
    public Mesh ArrowMesh_B0 { get; set; }
    public Mesh ArrowMesh_B1 { get; set; }
    public Mesh ArrowMesh_D0 { get; set; }
    public Mesh ArrowMesh_D1 { get; set; }
    public Mesh ArrowMesh_H0 { get; set; }
    public Mesh ArrowMesh_H1 { get; set; }

    public GameObject WallMeshObj { get; set; }

    public override void StartGui() {
        base.StartGui();

        RPackage.This.cameraRotator.AllowFire = false;
		
		BackdrainMesh = GetSquareMesh();
		
		WallMesh = GetSquareMesh();
		WallMaterial.color = Color.yellow;

        // Four zeroed vertices make two triangles, (0,1,2) and (0,2,3); the 0.02 UV inset applies
        // only on the low edges.
        DownslopeMesh = new Mesh(){
		    vertices = new Vector3[4],
		    uv=new Vector2[]{new Vector2(0.02f,0.02f), new Vector2(0.02f,1), new Vector2(1,1), new Vector2(1,0.02f)},
		    triangles = new int[]{0,1,2,0,2,3} };

		// 100 triangles need 102 vertices and 300 indices, since each quad of two triangles adds
		// two vertices.
		int dsn = 100;
		BackslopeMesh = new Mesh() {
			vertices = new Vector3[dsn+2],
			uv = new Vector2[dsn+2],
			triangles = new int[dsn*3]
		};
		BackslopeMaterial.color = new Color(1,1,0, 0.3f);
        
		int[] tris = BackslopeMesh.triangles;
		// 300/6 gives 50 quads; quad i joins vertex pairs 2i and 2i+2, so i=0 gives
		// (0,1,2),(2,1,3), and i=49 reaches vertex 101, the last one.
		for(int i=0; i<tris.Length/6; ++i) {
			int j = i * 6;
			int k = i * 2;
			tris[j] = k;
			tris[j+1] = k+1;
			tris[j+2] = k+2;
			tris[j+3] = k+2;
			tris[j+4] = k+1;
			tris[j+5] = k+3;
		}
		// Mesh.triangles returns a copy, so the filled array has to be assigned back.
		BackslopeMesh.triangles = tris;

        SurchargeMesh = GetSquareMesh();

		UpArrowMaterial.color = Color.white;
		
		ArrowMesh_B0 = GetSquareMesh();
        ArrowMesh_B1 = GetSquareMesh();
        ArrowMesh_D0 = GetSquareMesh();
        ArrowMesh_D1 = GetSquareMesh();
        ArrowMesh_H0 = GetSquareMesh();
        ArrowMesh_H1 = GetSquareMesh();
		
		// Runs after every mesh is created and before any mesh object is built.
		Input.SetMeshVertices();

        CreateMeshObj(BackdrainMesh, BackdrainMaterial, "Backdrain Mesh", transform);

        CreateMeshObj(DownslopeMesh,DownslopeMaterial, "Downslope Mesh", transform);
        CreateMeshObj(BackslopeMesh,BackslopeMaterial, "Backslope Mesh", transform);
        CreateMeshObj(SurchargeMesh, SurchargeMaterial, "Surcharge Mesh", transform);
        // Only the wall object is kept as a property; the other scene objects are not stored.
        WallMeshObj = CreateMeshObj(WallMesh, WallMaterial, "Wall Mesh", transform);
		
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_B0,UpArrowMaterial, "B0 Mesh", transform));
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_B1,UpArrowMaterial, "B1 Mesh", transform));
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_D0,UpArrowMaterial, "D0 Mesh", transform));
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_D1,UpArrowMaterial, "D1 Mesh", transform));
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_H0,UpArrowMaterial, "H0 Mesh", transform));
        DimensionMeshes.Add(CreateMeshObj(ArrowMesh_H1,UpArrowMaterial, "H1 Mesh", transform));
        // A Unity object tests false when it is null or destroyed, so a missing Plot is skipped.
        if(Plot) Plot.ResetView();
    }
	
	
}
