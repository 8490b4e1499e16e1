/*
 * Holds a collection of ball elements joined by springs on an index grid, builds Unity triangle
 * meshes from it, and steps it through a discrete-element simulation. The mesh builders share one
 * triangulation in which even and odd rows are joined by different patterns, plus two extra corner
 * vertices. The parameterless BuildMesh2D can fill the vertices, uv and triangles fields, which
 * BuildMesh2D_GameObject later uploads. For simulation, Build derives the time step and update
 * interval, Consolidate can let the assembly settle, and Run loops CalcStep, CheckCollisions and
 * periodic model updates until the simulated time runs out or the model cancels.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;
/// <summary>
/// List order matters: the lookups binary-search the elements by Index, and CheckCollisions
/// restores that order as elements move between grid cells.
/// </summary>
public class RElements : RTetra<RTetraElement> {
    /// <summary>
    /// Run calls CheckCollisions after each step only while this is true; Consolidate sets it back
    /// to true.
    /// </summary>
    public bool AllowCollisions = true;
    /// <summary>
    /// When true, CalcStep adds a force of Mass * Gravity along -Z to each element.
    /// </summary>
    public bool UseGravity      = true;
    /// <summary>
    /// When false, Consolidate returns at once without touching any state.
    /// </summary>
    public bool UseConsolidation = true;
    /// <summary>
    /// Material from the last mesh build; BuildMesh2D also assigns it to the renderer.
    /// </summary>
    public Material palette;
    /// <summary>
    /// Created on the first build and cleared and refilled on later ones, so every builder writes
    /// into the same Mesh instance.
    /// </summary>
    public Mesh mesh;
    /// <summary>
    /// GameObject that shows mesh. BuildMesh2D reuses it when present; the other builders replace
    /// the reference with a new object on each call.
    /// </summary>
    public GameObject tetraMesh;
    /// <summary>
    /// Filled by the parameterless BuildMesh2D and uploaded by BuildMesh2D_GameObject: ElementN
    /// grid positions followed by two corner vertices.
    /// </summary>
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;
    /// <summary>
    /// Integration step in simulated time, set by Build; Run advances only while it is positive.
    /// </summary>
    public float TimeStep;
    public float Gravity;
    /// <summary>
    /// Simulated time between ModelUpdate calls in Run, set by Build from TotalRunTime / SlideN.
    /// </summary>
    public float UpdateTime;
    /// <summary>
    /// Simulated time, advanced by TimeStep in each CalcStep and reset to zero by Consolidate and
    /// Run.
    /// </summary>
    public float CurrentRunTime;
    public float LastUpdateTime;
    /// <summary>
    /// Counts ModelUpdate calls since the last reset in Run or Consolidate.
    /// </summary>
    public int ImageI;
    /// <summary>
    /// True only while the settling loop inside Consolidate runs.
    /// </summary>
    public bool Consolidating;
    /// <summary>
    /// Upper limit on settling steps; zero or less skips the settling loop.
    /// </summary>
    public int ConsolidateN;
    public float TotalRunTime;
    /// <summary>
    /// Estimated step count for TotalRunTime from Build; Run stops on simulated time, not on this
    /// count.
    /// </summary>
    public long IterationN;
    public int SlideN;
    public long IterPerSlide;
    public long IterationI;
    /// <summary>
    /// Contact-point pairs per beam connection; CalcStep reads beam contact points 2*ib and 2*ib+1,
    /// so each ball's beam lists need at least 2 * BeamSpringN entries.
    /// </summary>
    public int BeamSpringN    = 3;
    public bool UseBeamConnection;
    /// <summary>
    /// Filled by GetContactPoints with three points per neighbor-direction group, 36 in all.
    /// </summary>
    public V3s ContactPoints;
    /// <summary>
    /// Copy of ContactPoints in which the second triple of every six is turned 60 degrees about the
    /// Y axis.
    /// </summary>
    public V3s ContactPoints2;
    /// <summary>
    /// Triangulates the 2D element grid in the plane chosen by Dimension and shows it on a child
    /// GameObject. Vertex k is element k's grid position. Every vertex is offset by Max, and the
    /// child is placed at Max, so the two offsets cancel and the mesh lands at the elements' own
    /// coordinates in the parent's space.
    /// </summary>
    public void BuildMesh2D(Transform transform, Material palette, bool addCollider = false) {
        this.palette = palette;
        V3i size = Size;
        int x, z;
        // x is the index stride from one row to the next and z the row count: DimXY uses Size.x by
        // Size.y, DimXZ Size.x by Size.z, and any other Dimension Size.y by Size.z.
        switch (Dimension) {
            case ERMtDimension.DimXY: x = size.x; z = size.y; break;
            case ERMtDimension.DimXZ: x = size.x; z = size.z; break;
            default : x = size.y; z = size.z; break;
        }
        // The mesh is reused across builds; Clear drops the old vertex and index data before new
        // arrays are assigned.
        if  (mesh == null) {
            mesh = new Mesh();
        } else {
            mesh.Clear();
        }
        int i, dim;
        // The two slots past ElementN hold the corner vertices added below.
        Vector3[] vertices = new Vector3[ElementN+2];
        V3 mid = Max;
        for (int i0 = 0; i0 < ElementN; i0++) {
            vertices[i0] = (Vector3)(IndexToPosition(i0) - mid);
        }
        // Corner ElementN sits one Resolution step along X past element x - 1, the last element of
        // row 0; the final triangle uses it.
        vertices[ElementN] = (Vector3)(IndexToPosition(x - 1) + Resolution * V3.XAxis - mid);
        // The second corner depends on the parity of z: for even z it sits one step before this[0,
        // z - 1] along X, and for odd z one step past element ElementN - 1.
        if (RMathExtensions.IsEven(z)) {
            vertices[ElementN + 1] = (Vector3)(this[0, z - 1] - Resolution * V3.XAxis - mid);
        } else {
            vertices[ElementN+1] = (Vector3)(IndexToPosition(ElementN - 1) + Resolution * V3.XAxis - mid);
        }
        // U is the distance to vertex ElementN / 2 divided by 7 and clamped to [0, 0.99], with V
        // fixed at 0, so the palette is sampled along one row by distance: 3.5 gives U = 0.5, and
        // 7 or more gives 0.99.
        Vector2[] uv = new Vector2[vertices.Length];
        for (int i0 = 0; i0 < vertices.Length; i0++) {
            float dist = vertices[i0].Distance(vertices[ElementN / 2]) / 7;
            dist = RMathExtensions.Clamp(dist, 0, 0.99f);
            uv[i0] = new Vector2(dist, 0);
        }
        // num counts triangle indices. z * 3 is exactly the border part written after the main
        // loop: for z = 4 the edge loop writes 6 and the two closing triangles 6, so 12; for z = 5
        // it is 9 + 6 = 15.
        int num = z * 3;
        // This counting pass mirrors the filling pass case by case, so the two must change
        // together. For x = 3, z = 3 it adds 3 + 6 + 3 for row 0 and 6 + 6 for row 1, giving 9 +
        // 24 = 33 indices.
        foreach (V3i index in V3i.Iterate(size)) {
            switch (Dimension) {
                case ERMtDimension.DimXY: i = index.x; dim = index.y; break;
                case ERMtDimension.DimXZ: i = index.x; dim = index.z; break;
                default : i = index.y; dim = index.z; break;
            }
            // The last row has no row beyond it to join. Stopping here relies on Iterate visiting
            // the row coordinate slowest, so that every later index is in the last row.
            if (dim == z - 1) {
                break;
            }
            // Even rows give each element one triangle with element + 1 and element + x, skipped
            // for the last element of the row, and one with element + x - 1 and element + x,
            // skipped for the first.
            if (RMathExtensions.IsEven(dim)) {
                if (i < x - 1) {
                    num += 3;
                }
                if (i > 0) {
                    num += 3;
                }
            } else if (i < x - 1) {
                num += 6;
            }
        }
        int[] triangles = new int[num];
        int j = 0;
        // Vertex index of the current cell. It grows once per visited cell, so Iterate must visit
        // cells in element-index order.
        int element = 0;
        foreach (V3i index in V3i.Iterate(size)) {
            switch (Dimension) {
                case ERMtDimension.DimXY: i = index.x; dim = index.y; break;
                case ERMtDimension.DimXZ: i = index.x; dim = index.z; break;
                default : i = index.y; dim = index.z; break;
            }
            if (dim == z - 1) {
                break;
            }
            if (RMathExtensions.IsEven(dim)) {
                if (i < x - 1) {
                    triangles[j++] = element;
                    triangles[j++] = element + x;
                    triangles[j++] = element + 1;
                }
                if (i > 0) {
                    triangles[j++] = element;
                    triangles[j++] = element + x - 1;
                    triangles[j++] = element + x;
                }
            } else if (i < x - 1) {
                // Two triangles that fill the quad element, element + x, element + x + 1, element
                // + 1.
                triangles[j++] = element;
                triangles[j++] = element + x;
                triangles[j++] = element + x + 1;
                triangles[j++] = element;
                triangles[j++] = element + x + 1;
                triangles[j++] = element + 1;
            }
            element++;
        }
        // Border triangles that the row patterns leave open. Each pass joins the first elements of
        // rows l, l + 1 and l + 2. When row l + 3 exists, it also joins the last elements of rows
        // l + 1, l + 2 and l + 3, since (l + 2) * x - 1 is the last element of row l + 1.
        for (int l = 0; l < z - 2; l += 2) {
            triangles[j++] = l * x;
            triangles[j++] = (l + 2) * x;
            triangles[j++] = (l + 1) * x;
            if (l < z - 3) {
                triangles[j++] = (l + 2) * x - 1;
                triangles[j++] = (l + 3) * x - 1;
                triangles[j++] = (l + 4) * x - 1;
            }
        }
        // Closing triangle at the last row: for even z it joins the first elements of rows z - 2
        // and z - 1 with corner ElementN + 1. For odd z it joins the last element of row z - 2,
        // element ElementN - 1 and that corner.
        if (RMathExtensions.IsEven(z)) {
            triangles[j++] = (z - 2) * x;
            triangles[j++] = ElementN + 1;
            triangles[j++] = (z - 1) * x;
        } else {
            triangles[j++] = (z - 1) * x - 1;
            triangles[j++] = ElementN - 1;
            triangles[j++] = ElementN + 1;
        }
        // Joins the last elements of rows 0 and 1 with corner ElementN.
        triangles[j++] = x - 1;
        triangles[j++] = 2 * x - 1;
        triangles[j++] = ElementN;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        // Created only when missing, so repeated calls reuse one child object along with the same
        // mesh.
        if (tetraMesh == null) {
            tetraMesh = new GameObject("Tetra Mesh");
        }
        // The transform is reset on each build; localPosition = Max puts back the offset taken off
        // the vertices.
        tetraMesh.transform.parent = transform;
        tetraMesh.transform.localScale = Vector3.one;
        tetraMesh.transform.localRotation = Quaternion.identity;
        tetraMesh.transform.localPosition = (Vector3)mid;
        // An existing MeshFilter is reused; AddComponent is called every time for the other
        // components, so rebuilding an existing tetraMesh may add more components to it.
        MeshFilter meshFilter = tetraMesh.GetComponent<MeshFilter>();
        if (meshFilter == null) {
            meshFilter = (MeshFilter)tetraMesh.AddComponent(typeof(MeshFilter));
        }
        meshFilter.mesh = mesh;
        tetraMesh.AddComponent(typeof(MeshRenderer));
        tetraMesh.GetComponent<Renderer>().material = palette;
        // The collider gets the same Mesh instance as the renderer through sharedMesh.
        if (addCollider) {
            tetraMesh.AddComponent(typeof(MeshCollider));
            tetraMesh.GetComponent<Collider>().As<MeshCollider>().sharedMesh = mesh;
        }
        tetraMesh.Active(true);
    }
    /// <summary>
    /// Computes the same triangulation as the overload above into the vertices, uv and triangles
    /// fields, without creating a Mesh and without the Max offset. BuildMesh2D_GameObject uploads
    /// the result, so this must run first.
    /// </summary>
    public void BuildMesh2D() {
        V3i size = Size;
        int x, z;
        switch (Dimension) {
            case ERMtDimension.DimXY: x = size.x; z = size.y; break;
            case ERMtDimension.DimXZ: x = size.x; z = size.z; break;
            default : x = size.y; z = size.z; break;
        }
        vertices = new Vector3[ElementN + 2];
        int i, dim;
        for (int i0 = 0; i0 < ElementN; i0++) {
            vertices[i0] = (Vector3)IndexToPosition(i0);
        }
        vertices[ElementN] = (Vector3)(IndexToPosition(x - 1) + Resolution * V3.XAxis);
        if (RMathExtensions.IsEven(z)) {
            vertices[ElementN + 1] = (Vector3)(this[0, z - 1] - Resolution * V3.XAxis);
        } else {
            vertices[ElementN + 1] = (Vector3)(IndexToPosition(ElementN - 1) + Resolution * V3.XAxis);
        }
        // Same distance ramp as above; BuildMesh2D_GameObject later overwrites the two corner
        // entries.
        uv = new Vector2[vertices.Length];
        for (int i0 = 0; i0 < vertices.Length; i0++) {
            float dist = vertices[i0].Distance(vertices[ElementN / 2]) / 7;
            dist = RMathExtensions.Clamp(dist, 0, 0.99f);
            uv[i0] = new Vector2(dist, 0);
        }
        // Same border-inclusive index count as in the other builders.
        int num = z * 3;
        foreach (V3i index in V3i.Iterate(size)) {
            switch (Dimension) {
                case ERMtDimension.DimXY: i = index.x; dim = index.y; break;
                case ERMtDimension.DimXZ: i = index.x; dim = index.z; break;
                default : i = index.y; dim = index.z; break;
            }
            if (dim == z - 1) {
                break;
            }
            if (RMathExtensions.IsEven(dim)) {
                if (i < x - 1) {
                    num += 3;
                }
                if (i > 0) {
                    num += 3;
                }
            } else if (i < x - 1) {
                num += 6;
            }
        }
        // Kept in the field so BuildMesh2D_GameObject can upload it later.
        triangles = new int[num];
        int j = 0;
        int element = 0;
        foreach (V3i index in V3i.Iterate(size)) {
            switch (Dimension) {
                case ERMtDimension.DimXY: i = index.x; dim = index.y; break;
                case ERMtDimension.DimXZ: i = index.x; dim = index.z; break;
                default : i = index.y; dim = index.z; break;
            }
            if (dim == z - 1) {
                break;
            }
            if (RMathExtensions.IsEven(dim)) {
                if (i < x - 1) {
                    triangles[j++] = element;
                    triangles[j++] = element + x;
                    triangles[j++] = element + 1;
                }
                if (i > 0) {
                    triangles[j++] = element;
                    triangles[j++] = element + x - 1;
                    triangles[j++] = element + x;
                }
            } else if (i < x - 1) {
                triangles[j++] = element;
                triangles[j++] = element + x;
                triangles[j++] = element + x + 1;
                triangles[j++] = element;
                triangles[j++] = element + x + 1;
                triangles[j++] = element + 1;
            }
            element++;
        }
        for (int l = 0; l < z - 2; l += 2) {
            triangles[j++] = l * x;
            triangles[j++] = (l + 2) * x;
            triangles[j++] = (l + 1) * x;
            if (l < z - 3) {
                triangles[j++] = (l + 2) * x - 1;
                triangles[j++] = (l + 3) * x - 1;
                triangles[j++] = (l + 4) * x - 1;
            }
        }
        if (RMathExtensions.IsEven(z)) {
            triangles[j++] = (z - 2) * x;
            triangles[j++] = ElementN + 1;
            triangles[j++] = (z - 1) * x;
        } else {
            triangles[j++] = (z - 1) * x - 1;
            triangles[j++] = ElementN - 1;
            triangles[j++] = ElementN + 1;
        }
        triangles[j++] = x - 1;
        triangles[j++] = 2 * x - 1;
        triangles[j++] = ElementN;
    }
    /// <summary>
    /// Uploads the arrays left by the parameterless BuildMesh2D to the shared mesh and shows them
    /// on a new child object. It does nothing until uv has been filled.
    /// </summary>
    public void BuildMesh2D_GameObject(Transform transform, Material palette, bool addCollider = false) {
        if (uv == null) {
            return;
        }
        this.palette = palette;
        if  (mesh == null) {
            mesh = new Mesh();
        } else {
            mesh.Clear();
        }
        // The corner vertices take the U values of existing entries: the first copies uv[Size.x],
        // and the second copies uv[ElementN - Size.x], since uv.Length is ElementN + 2. Both
        // writes change the stored uv field.
        uv[uv.Length - 2] = uv[Size.x];
        uv[uv.Length - 1] = uv[uv.Length - Size.x - 2];
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        // A new GameObject is created on every call, and tetraMesh then refers to it.
        tetraMesh = new GameObject("Tetra Mesh");
        tetraMesh.transform.parent = transform;
        tetraMesh.transform.localScale = Vector3.one;
        tetraMesh.transform.localRotation = Quaternion.identity;
        // The vertices were stored without offset, so the child stays at the parent's origin.
        tetraMesh.transform.localPosition = Vector3.zero;
        MeshFilter meshFilter = (MeshFilter)tetraMesh.AddComponent(typeof(MeshFilter));
        meshFilter.mesh = mesh;
        tetraMesh.AddComponent(typeof(MeshRenderer));
        tetraMesh.GetComponent<Renderer>().material = palette;
        if (addCollider) {
            tetraMesh.AddComponent(typeof(MeshCollider));
            tetraMesh.GetComponent<Collider>().As<MeshCollider>().sharedMesh = mesh;
        }
        tetraMesh.Active(true);
    }
    /// <summary>
    /// Triangulates the grid in the XZ plane using each ball's current Location, so the mesh
    /// follows simulated positions, and maps a texture by position. Rows run along X with Size.x
    /// elements and there are Size.z rows; the two corner vertices still use grid positions.
    /// </summary>
    public void BuildTextureXZ(Transform transform, Material material, bool addCollider = false) {
        palette = material;
        V3i size = Size;
        if  (mesh == null) {
            mesh = new Mesh();
        } else {
            mesh.Clear();
        }
        Vector3[] vertices = new Vector3[ElementN + 2];
        for (int i = 0; i < ElementN; i++) {
            vertices[i] = (Vector3)this[i].Ball.Location;
        }
        vertices[ElementN] = (Vector3)(IndexToPosition(size.x - 1) + Resolution * V3.XAxis);
        if (RMathExtensions.IsEven(size.z)) {
            vertices[ElementN + 1] = (Vector3)(this[0, size.z - 1] - Resolution * V3.XAxis);
        } else {
            vertices[ElementN + 1] = (Vector3)(IndexToPosition(ElementN - 1) + Resolution * V3.XAxis);
        }
        Vector2[] uv = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++) {
            // U and V are the X and Z offsets from Min, both divided by the X extent plus one
            // Resolution, so the texture has the same scale on both axes. With Min.x = 0, Min.z =
            // 0, Max.x = 9 and Resolution = 1, a vertex at x = 5, z = 2 gets (0.5, 0.2).
            uv[i] = (Vector2)new V2((vertices[i].x - Min.x) / (Max.x - Min.x + Resolution), (vertices[i].z - Min.z) / (Max.x - Min.x + Resolution));
        }
        // Same count as in BuildMesh2D, with x = Size.x and z = Size.z.
        int num = size.z * 3;
        foreach (V3i index in V3i.Iterate(size)) {
            if (index.z == size.z - 1) {
                break;
            }
            if (RMathExtensions.IsEven(index.z)) {
                if (index.x < size.x - 1) {
                    num += 3;
                }
                if (index.x > 0) {
                    num += 3;
                }
            } else if (index.x < size.x - 1) {
                num += 6;
            }
        }
        int[] triangles = new int[num];
        int j = 0;
        int element = 0;
        foreach (V3i index in V3i.Iterate(size)) {
            if (index.z == size.z - 1) {
                break;
            }
            if (RMathExtensions.IsEven(index.z)) {
                if (index.x < size.x - 1) {
                    triangles[j++] = element;
                    triangles[j++] = element + size.x;
                    triangles[j++] = element + 1;
                }
                if (index.x > 0) {
                    triangles[j++] = element;
                    triangles[j++] = element + size.x - 1;
                    triangles[j++] = element + size.x;
                }
            } else if (index.x < size.x - 1) {
                triangles[j++] = element;
                triangles[j++] = element + size.x;
                triangles[j++] = element + size.x + 1;
                triangles[j++] = element;
                triangles[j++] = element + size.x + 1;
                triangles[j++] = element + 1;
            }
            element++;
        }
        for (int k = 0; k < size.z - 2; k += 2) {
            triangles[j++] = k * size.x;
            triangles[j++] = (k + 2) * size.x;
            triangles[j++] = (k + 1) * size.x;
            if (k < size.z - 3) {
                triangles[j++] = (k + 2) * size.x - 1;
                triangles[j++] = (k + 3) * size.x - 1;
                triangles[j++] = (k + 4) * size.x - 1;
            }
        }
        if (RMathExtensions.IsEven(size.z)) {
            triangles[j++] = (size.z - 2) * size.x;
            triangles[j++] = ElementN + 1;
            triangles[j++] = (size.z - 1) * size.x;
        } else {
            triangles[j++] = (size.z - 1) * size.x - 1;
            triangles[j++] = ElementN - 1;
            triangles[j++] = ElementN + 1;
        }
        triangles[j++] = size.x - 1;
        triangles[j++] = 2 * size.x - 1;
        triangles[j++] = ElementN;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        // Always a new child GameObject, placed at the parent's origin because the vertices carry
        // no offset.
        tetraMesh = new GameObject("Tetra Mesh");
        tetraMesh.transform.parent = transform;
        tetraMesh.transform.localScale = Vector3.one;
        tetraMesh.transform.localRotation = Quaternion.identity;
        tetraMesh.transform.localPosition = Vector3.zero;
        MeshFilter meshFilter = (MeshFilter)tetraMesh.AddComponent(typeof(MeshFilter));
        meshFilter.mesh = mesh;
        tetraMesh.AddComponent(typeof(MeshRenderer));
        tetraMesh.GetComponent<Renderer>().material = material;
        if (addCollider) {
            tetraMesh.AddComponent(typeof(MeshCollider));
            tetraMesh.GetComponent<Collider>().As<MeshCollider>().sharedMesh = mesh;
        }
        tetraMesh.Active(true);
    }
    /// <summary>
    /// Same triangulation in the XY plane from grid positions, with rows along X and Size.y rows,
    /// plus a texture mapping by position.
    /// </summary>
    public void BuildTextureXY(Transform transform, Material material, bool addCollider = false) {
        palette = material;
        V3i size = Size;
        if  (mesh == null) {
            mesh = new Mesh();
        } else {
            mesh.Clear();
        }
        Vector3[] vertices = new Vector3[ElementN + 2];
        for (int i = 0; i < ElementN; i++) {
            vertices[i] = (Vector3)IndexToPosition(i);
        }
        vertices[ElementN] = (Vector3)(IndexToPosition(size.x - 1) + Resolution * V3.XAxis);
        if (RMathExtensions.IsEven(size.y)) {
            vertices[ElementN + 1] = (Vector3)(this[0, size.y - 1] - Resolution * V3.XAxis);
        } else {
            vertices[ElementN + 1] = (Vector3)(IndexToPosition(ElementN - 1) + Resolution * V3.XAxis);
        }
        // Each vertex, corners included, is marked by a blue sphere through
        // RPackage.This.DrawSphere, with 1.35 passed as its size.
        for (int i = 0; i < vertices.Length; i++) {
            RPackage.This.DrawSphere(null, transform, (V3)vertices[i], 1.35f, Color.blue, 0);
        }
        Vector2[] uv = new Vector2[vertices.Length];
        // U = x / Max.x and V = y / Max.y, measured from the origin rather than from Min: with Max
        // = (10, 5), a vertex at (5, 5) maps to (0.5, 1).
        for (int i = 0; i < vertices.Length; i++) {
            uv[i] = new Vector2(vertices[i].x / Max.x, vertices[i].y / Max.y);
        }
        // The row count is Size.y here, so the border reservation is Size.y * 3.
        int num = size.y * 3;
        foreach (V3i index in V3i.Iterate(size)) {
            if (index.y == size.y - 1) {
                break;
            }
            if (RMathExtensions.IsEven(index.y)) {
                if (index.x < size.x - 1) {
                    num += 3;
                }
                if (index.x > 0) {
                    num += 3;
                }
            } else if (index.x < size.x - 1) {
                num += 6;
            }
        }
        int[] triangles = new int[num];
        int j = 0;
        int element = 0;
        foreach (V3i index in V3i.Iterate(size)) {
            if (index.y == size.y - 1) {
                break;
            }
            if (RMathExtensions.IsEven(index.y)) {
                if (index.x < size.x - 1) {
                    triangles[j++] = element;
                    triangles[j++] = element + size.x;
                    triangles[j++] = element + 1;
                }
                if (index.x > 0) {
                    triangles[j++] = element;
                    triangles[j++] = element + size.x - 1;
                    triangles[j++] = element + size.x;
                }
            } else if (index.x < size.x - 1) {
                triangles[j++] = element;
                triangles[j++] = element + size.x;
                triangles[j++] = element + size.x + 1;
                triangles[j++] = element;
                triangles[j++] = element + size.x + 1;
                triangles[j++] = element + 1;
            }
            element++;
        }
        for (int k = 0; k < size.y - 2; k += 2) {
            triangles[j++] = k * size.x;
            triangles[j++] = (k + 2) * size.x;
            triangles[j++] = (k + 1) * size.x;
            if (k < size.y - 3) {
                triangles[j++] = (k + 2) * size.x - 1;
                triangles[j++] = (k + 3) * size.x - 1;
                triangles[j++] = (k + 4) * size.x - 1;
            }
        }
        if (RMathExtensions.IsEven(size.y)) {
            triangles[j++] = (size.y - 2) * size.x;
            triangles[j++] = ElementN + 1;
            triangles[j++] = (size.y - 1) * size.x;
        } else {
            triangles[j++] = (size.y - 1) * size.x - 1;
            triangles[j++] = ElementN - 1;
            triangles[j++] = ElementN + 1;
        }
        triangles[j++] = size.x - 1;
        triangles[j++] = 2 * size.x - 1;
        triangles[j++] = ElementN;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        tetraMesh = new GameObject("Tetra Mesh");
        tetraMesh.transform.parent = transform;
        tetraMesh.transform.localScale = Vector3.one;
        tetraMesh.transform.localRotation = Quaternion.identity;
        tetraMesh.transform.localPosition = Vector3.zero;
        MeshFilter meshFilter = (MeshFilter)tetraMesh.AddComponent(typeof(MeshFilter));
        meshFilter.mesh = mesh;
        tetraMesh.AddComponent(typeof(MeshRenderer));
        tetraMesh.GetComponent<Renderer>().material = material;
        if (addCollider) {
            tetraMesh.AddComponent(typeof(MeshCollider));
            tetraMesh.GetComponent<Collider>().As<MeshCollider>().sharedMesh = mesh;
        }
        tetraMesh.Active(true);
    }
    /// <summary>
    /// Maps p to the nearest grid index, then looks for an element holding that index.
    /// </summary>
    public RTetraElement GetNearestElementAt(V3 p) {
        return GetElementAt(GetNearestIndex(p));
    }
    /// <summary>
    /// Looks up by IndexAt(p) rather than the nearest index; returns null when no element has that
    /// index.
    /// </summary>
    public RTetraElement GetElementAt(V3 p) {
        return GetElementAt(IndexAt(p));
    }
    public RTetraElement GetElementAt(int elementIndex) {
        // Binary search on Index, so the list must be sorted by Index, as CheckCollisions keeps
        // it. If several elements share the index, any one of them may be returned; a negative
        // result gives null.
        int index = this.BinarySearch<RTetraElement, int>(w => w.Index, elementIndex);
        return index < 0 ? null : this[index];
    }
    /// <summary>
    /// Gathers every element whose Index equals elementIndex into a new RElements. The first loop
    /// takes the search hit and the matches after it; the second takes the matches before it in
    /// reverse order. No match gives an empty collection.
    /// </summary>
    public RElements GetElementsAt(int elementIndex) {
        int index = this.BinarySearch<RTetraElement, int>(w => w.Index, elementIndex);
        RElements results = new RElements();
        if (index >= 0) {
            for (int i = index; i < Count && this[i].Index == elementIndex; i++) {
                results.Add(this[i]);
            }
            for (int i = index - 1; i >= 0 && this[i].Index == elementIndex; i--) {
                results.Add(this[i]);
            }
        }
        return results;
    }
    /// <summary>
    /// Sets each element's per-axis velocity multiplier, which CalcStep applies after every
    /// velocity update, so a 0 stops motion on that axis. Elements within 1.5 radii of Min on a
    /// checked axis are locked on it; near Max, only X and Y are checked. Dimensions other than the
    /// three listed leave the constraints unchanged.
    /// </summary>
    public virtual void SetCubeVelocityContraints() {
        switch (Dimension) {
            // All three axes start free. Z is locked only near Min.z, because the Max test applies
            // only for i < 2.
            case ERMtDimension.DimXYZ:
                foreach (RTetraElement element in this) {
                    element.Ball.Dem.VelocityConstraint = new V3i(1);
                    for (int i = 0; i < 3; i++) {
                        if (Math.Abs(element.Ball.Location[i] - Min[i]) <= element.Ball.Radius * 1.5
                                || (i < 2 && Math.Abs(Max[i] - element.Ball.Location[i]) <= element.Ball.Radius * 1.5)) {
                            element.Ball.Dem.VelocityConstraint[i] = 0;
                        }
                    }
                }
                break;
            // Only X and Z are checked (i = 0, 2); Y stays free, and only X is also tested against
            // Max.
            case ERMtDimension.DimXZ:
                foreach (RTetraElement element in this) {
                    element.Ball.Dem.VelocityConstraint = new V3i(1);
                    for (int i = 0; i < 3; i += 2) {
                        if (Math.Abs(element.Ball.Location[i] - Min[i]) <= element.Ball.Radius * 1.5
                                || (i < 2 && Math.Abs(element.Ball.Location[i] - Max[i]) <= element.Ball.Radius * 1.5)) {
                            element.Ball.Dem.VelocityConstraint[i] = 0;
                        }
                    }
                }
                break;
            // Only Z motion is allowed, and it is locked within 1.5 radii of Min.z. The Max test
            // never applies because i is 2.
            case ERMtDimension.DimZ:
                foreach (RTetraElement element in this) {
                    element.Ball.Dem.VelocityConstraint = new V3i(0, 0, 1);
                    int i = 2;
                    if (Math.Abs(element.Ball.Location[i] - Min[i]) <= element.Ball.Radius * 1.5
                            || (i < 2 && Math.Abs(element.Ball.Location[i] - Max[i]) <= element.Ball.Radius * 1.5)) {
                        element.Ball.Dem.VelocityConstraint[i] = 0;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Tests the position against Min and Max only on the axes of Dimension; any Dimension other
    /// than XYZ, YZ and XZ uses the XY test.
    /// </summary>
    public bool IsOutsideMinMax(V3 position) {
        switch (Dimension) {
            case ERMtDimension.DimXYZ: return position.Outside(Min, Max);
            case ERMtDimension.DimYZ: return position.OutsideYZ(Min, Max);
            case ERMtDimension.DimXZ: return position.OutsideXZ(Min, Max);
            default: return position.OutsideXY(Min, Max);
        }
    }
    /// <summary>
    /// Locks axes only for elements already outside the box: near Min within 1.5 radii on any axis,
    /// and near Max within 2 radii on X or Y. It only writes zeros, so no axis is released here.
    /// </summary>
    public void FreezeBorderElements() {
        foreach (RTetraElement element in this) {
            if (IsOutsideMinMax(element.Ball.Location)) {
                for (int i = 0; i < 3; i++) {
                    if (Math.Abs(element.Ball.Location[i] - Min[i]) <= element.Ball.Radius * 1.5
                            || (i < 2 && Math.Abs(Max[i] - element.Ball.Location[i]) <= element.Ball.Radius * 2)) {
                        element.Ball.Dem.VelocityConstraint[i] = 0;
                    }
                }
            }
        }
    }
    /// <summary>
    /// LINQ Max throws InvalidOperationException on an empty sequence, so Build needs at least one
    /// element.
    /// </summary>
    public virtual float GetMaxStiffness() {
        return this.Max(a => a.Ball.Dem.Stiffness);
    }
    public virtual float GetMinMass() {
        return this.Min(a => a.Ball.Dem.Mass);
    }
    /// <summary>
    /// Must run before Consolidate and Run. The step is 1/32 of 1 / sqrt(k / m) for the largest
    /// stiffness and smallest mass: k = 64, m = 1 gives sqrt = 8 and TimeStep = 1/256. With
    /// TotalRunTime = 1 and SlideN = 4, UpdateTime = 0.25, IterationN = 256 + 1 = 257 and
    /// IterPerSlide = 64.
    /// </summary>
    public void Build() {
        TimeStep = 1 / (float)Math.Sqrt(GetMaxStiffness() / GetMinMass()) / 32;
        Gravity = 32.174f * U.ft;
        UpdateTime = TotalRunTime / SlideN;
        IterationN = (long)(TotalRunTime / TimeStep) + 1L;
        IterPerSlide  = (long)(UpdateTime / TimeStep);
    }
    /// <summary>
    /// Settles the assembly before Run with a kinetic-damping rule: an element's velocity is zeroed
    /// whenever its acceleration turns against the direction first recorded for it. Collisions are
    /// not checked during these steps, and Location1 keeps the positions from before settling.
    /// </summary>
    public void Consolidate(IRModel model) {
        if (!UseConsolidation) {
            return;
        }
        AllowCollisions = true;
        LastUpdateTime = 0;
        CurrentRunTime = 0;
        ImageI = 0;
        foreach (RTetraElement element in this) {
            element.Ball.Dem.Location1 = element.Ball.Location;
        }
        model.ModelStart();
        if (ConsolidateN > 0) {
            Consolidating = true;
            foreach (RTetraElement element in this) {
                // Acceleration1 holds the reference direction; zero means none has been recorded
                // yet.
                element.Ball.Dem.Acceleration1 = V3.zero;
            }
            RBase.Status("Consolidating", ConsolidateN);
            for (int i = 0; i < ConsolidateN; i++) {
                RBase.UpdateStatus();
                CalcStep(model);
                // A negative dot product means the element has overshot. Zeroing its velocity and
                // clearing the reference removes kinetic energy step by step, and the next step
                // records a new reference; otherwise the reference stays fixed.
                foreach (RTetraElement element in this) {
                    if (element.Ball.Dem.Acceleration1.Equals(V3.zero)) {
                        element.Ball.Dem.Acceleration1 = element.Ball.Dem.Acceleration;
                    } else if (element.Ball.Dem.Acceleration.Dot(element.Ball.Dem.Acceleration1) < 0) {
                        element.Ball.Dem.Velocity = element.Ball.Dem.Acceleration = element.Ball.Dem.Acceleration1 = V3.zero;
                    }
                }
                // Cancel is checked after every step, so a long settling can be stopped.
                if (model.ModelCancel()) {
                    break;
                }
            }
            // Settling time is not counted toward the run.
            CurrentRunTime = 0;
            Consolidating = false;
        }
        // Cleared so no reference direction is left behind after consolidation.
        foreach (RTetraElement element in this) {
            element.Ball.Dem.Acceleration1 = V3.zero;
        }
    }
    /// <summary>
    /// Advances the system one TimeStep. It clears all forces, sums spring, beam and gravity
    /// forces, then moves each element with semi-implicit Euler: velocity first, then position from
    /// the new velocity. Forces must be complete for every element before any element moves, which
    /// is why accumulation and integration are separate loops.
    /// </summary>
    public void CalcStep(IRModel model) {
        model.ModelCalc();
        foreach (RTetraElement element in this) {
            element.Ball.Dem.Force = V3.zero;
        }
        foreach (RTetraElement element in this) {
            // Moment of inertia of a solid sphere, 2/5 m r², with the radius scaled by 1.35; it
            // turns beam torques into angular-velocity changes.
            float Ia = element.Ball.Dem.Mass * RMath.Sqr(element.Ball.Radius * 1.35f) * 2.0f / 5.0f;
            foreach (RSpring s in element.Ball.Spring.Springs) {
                RTetraElement other = s.Element;
                bool isSpring = true;
                V3 relativeLocation = other.Ball.Location - element.Ball.Location;
                float distance = relativeLocation.Mag;
                //-----------------------------------------------------------------
                //                   Spring & Damper Model
                //-----------------------------------------------------------------
                if (UseBeamConnection && !s.Dem.IsBroken) {
                    // Beam model: BeamSpringN zero-length springs join contact point 2*ib of this
                    // ball to contact point 2*ib+1 of the other. Each pulls with Stiffness /
                    // BeamSpringN times the gap, plus damping on the points' closing speed, with
                    // velocities taken from their previous positions in ContactPoints2.
                    for (int ib = 0; ib < BeamSpringN; ib++) {
                        V3 P0a = element.Ball.Dem.Beam.ContactPoints[ib * 2];
                        V3 Q0b = other.Ball.Dem.Beam.ContactPoints[ib * 2 + 1];
                        V3 R0ab  = Q0b - P0a;
                        V3 ddab = R0ab.Normalize;
                        float   Fd   = s.Dem.Stiffness / BeamSpringN * Q0b.Distance(P0a);
                        V3 Va = (P0a - element.Ball.Dem.Beam.ContactPoints2[ib * 2]) / TimeStep;
                        V3 Vb = (Q0b - other.Ball.Dem.Beam.ContactPoints2[ib * 2 + 1]) / TimeStep;
                        V3 Vd = ddab * Fd + ddab * ((Vb - Va).Dot(ddab) * (s.Dem.Damping / 3f));
                        element.Ball.Dem.Beam.ContactForces[ib * 2] = Vd;
                        other.Ball.Dem.Beam.ContactForces[ib * 2 + 1] = -Vd;
                        element.Ball.Dem.Force += Vd;
                        other.Ball.Dem.Force -= Vd;
                        // The lever arm from each ball center to its contact point gives the
                        // torque, and angular velocity changes by torque * TimeStep / Ia. Since Vd
                        // × X = -(X × Vd), subtracting here and adding on the other ball applies X
                        // × F with F = Vd and F = -Vd.
                        V3 X = P0a - element.Ball.Location;
                        V3 X2 = Vd.Cross(X);
                        element.Ball.Dem.Beam.AngularVelocity -= X2 * (TimeStep / Ia);
                        X = Q0b - other.Ball.Location;
                        X2 = Vd.Cross(X);
                        other.Ball.Dem.Beam.AngularVelocity += X2 * (TimeStep / Ia);
                    }
                }
                // Axial spring: elasticForce is negative when stretched. The spring breaks for
                // good once k * displacement exceeds TensionStrength: k = 100, displacement 0.2
                // and strength 15 give 20 > 15.
                s.Dem.Displacement = distance - s.Dem.Length;
                float elasticForce = -s.Dem.Stiffness * s.Dem.Displacement;
                if (isSpring && !s.Dem.IsBroken && -elasticForce > s.Dem.TensionStrength) {
                    s.Dem.IsBroken = true;
                }
                // Broken springs still push when compressed, so they act as contact repulsion but
                // never pull. relativeLocation becomes the unit vector toward the other element; a
                // stretched spring pulls the pair together, and damping opposes the rate at which
                // they separate.
                if (!s.Dem.IsBroken || s.Dem.Displacement < 0) {
                    relativeLocation /= distance;
                    V3 accelerationForce = relativeLocation * (elasticForce - (other.Ball.Dem.Velocity - element.Ball.Dem.Velocity).Dot(relativeLocation) * s.Dem.Damping);
                        element.Ball.Dem.Force -= accelerationForce;
                        other.Ball.Dem.Force += accelerationForce;
                } else {
                    // Broken and stretched: no force is applied, and the stored Force and
                    // Displacement are zeroed.
                    s.Dem.Force = 0;
                    s.Dem.Displacement = 0;
                }
            }
            if (UseGravity) {
                    // Gravity acts along -Z.
                    element.Ball.Dem.Force.z -= element.Ball.Dem.Mass * Gravity;
            }
        }
        foreach (RTetraElement element in this) {
            // VelocityConstraint multiplies the velocity per axis after the force update, so a
            // locked axis keeps zero velocity and the ball does not move along it.
            element.Ball.Dem.Velocity += element.Ball.Dem.Force * (TimeStep / element.Ball.Dem.Mass);
            element.Ball.Dem.Velocity *= element.Ball.Dem.VelocityConstraint;
            V3 dl = element.Ball.Dem.Velocity * TimeStep;
            element.Ball.Location += dl;
            // Recorded for Consolidate, which compares it with its stored direction.
            element.Ball.Dem.Acceleration = element.Ball.Dem.Force / element.Ball.Dem.Mass;
            if (UseBeamConnection) {
                // Previous contact points are saved first, so the next CalcStep can derive their
                // velocities. The points then follow the translation dl and are rotated about the
                // new center by |ω| * TimeStep about ω's axis, with ω masked by
                // AngularVelocityConstraint.
                for (int i = 0; i < element.Ball.Dem.Beam.ContactPoints.Count; i++) {
                    element.Ball.Dem.Beam.ContactPoints2[i] = element.Ball.Dem.Beam.ContactPoints[i];
                }
                for (int i = 0; i < element.Ball.Dem.Beam.ContactPoints.Count; i++) {
                    element.Ball.Dem.Beam.ContactPoints[i] = element.Ball.Dem.Beam.ContactPoints[i] + dl;
                }
                V3 av = element.Ball.Dem.Beam.AngularVelocity * element.Ball.Dem.AngularVelocityConstraint * TimeStep;
                float angular = av.Mag;
                V3 d = av.Normalize;
                for (int i = 0; i < element.Ball.Dem.Beam.ContactPoints.Count; i++) {
                    element.Ball.Dem.Beam.ContactPoints[i] = (element.Ball.Dem.Beam.ContactPoints[i] - element.Ball.Location).Rotate(angular, d) + element.Ball.Location;
                }
            }
        }
        CurrentRunTime += TimeStep;
    }
    /// <summary>
    /// Cheap pre-check: returns true as soon as any element is farther than one radius from where
    /// it stood at the last full check. Comparing squared distances avoids a square root.
    /// </summary>
    protected virtual bool IsPossibleCollision() {
        foreach (RTetraElement element in this) {
            if (element.Ball.Location.Distance2(element.Ball.Dem.CollisionPosition) > RMath.Sqr(element.Ball.Radius)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs only after some element has moved a radius. It freezes border elements, drops broken
    /// springs whose partner is more than 4 radii away, and moves each element whose nearest grid
    /// index changed to its sorted place, reconnecting it there. Finally it records positions for
    /// the next pre-check.
    /// </summary>
    public void CheckCollisions() {
        if (!IsPossibleCollision()) {
            return;
        }
        FreezeBorderElements();
        float maxDistance;
        foreach (RTetraElement element in this) {
            // Squared limit of 4 radii: radius 0.5 gives 4, a distance of 2.
            maxDistance = RMath.Sqr(element.Ball.Radius * 4);
            // Walks backward so RemoveSpring does not shift springs still to be visited.
            for (int i = element.Ball.Spring.Springs.Count - 1; i >= 0; i--) {
                RSpring spring = element.Ball.Spring.Springs[i];
                if (spring.Dem.IsBroken && spring.Element.Ball.Location.Distance2(element.Ball.Location) > maxDistance) {
                    element.Ball.Spring.RemoveSpring(i);
                }
            }
        }
        // Keeps the list sorted by Index for the binary searches here and in the lookup methods.
        for (int i = 0; i < Count; i++) {
            RTetraElement element = this[i];
            int oldIndex = element.Index;
            element.Index = GetNearestIndex(element.Ball.Location);
            if (oldIndex != element.Index) {
                // The element is removed first, so the search runs over a sorted list and the
                // insertion point needs no adjustment.
                RemoveAt(i);
                int index = this.BinarySearch<RTetraElement, int>(w => w.Index, element.Index);
                if (index < 0) {
                    // A negative search result is complemented to get the insertion point.
                    index = ~index;
                }
                if (index < Count) {
                    Insert(index, element);
                } else {
                    Add(element);
                }
                element.Ball.Spring.ConnectToAllSurrounding(this, element.Index, 4);
                // If the element went to a later slot, its follower has slid into slot i, so i
                // steps back to visit it. An insertion at or before i shifts only elements already
                // visited.
                if (index > i) {
                    i--;
                }
            }
        }
        // Reference positions for the next IsPossibleCollision call.
        foreach (RTetraElement element in this) {
            element.Ball.Dem.CollisionPosition = element.Ball.Location;
        }
    }
    /// <summary>
    /// Main loop. Build must run first: with TimeStep zero, CurrentRunTime never grows and only a
    /// cancel ends the loop. ModelEnd runs after the loop whether it finished or was cancelled.
    /// </summary>
    public void Run(IRModel model) {
        IterationI = 0L;
        LastUpdateTime = 0;
        CurrentRunTime = 0;
        ImageI = 0;
        model.ModelStart();
        foreach (RTetraElement element in this) {
            // Location0 keeps the start positions. CollisionPosition starts equal to them, so the
            // first full collision check waits for real motion.
            element.Ball.Dem.Location0 = element.Ball.Location;
            element.Ball.Dem.CollisionPosition = element.Ball.Location;
        }
        // Keeps updates at least one step apart; with UpdateTime zero, ModelUpdate would fire on
        // every step.
        UpdateTime = Math.Max(UpdateTime, TimeStep);
        IterationI = 0L;
        while (CurrentRunTime < TotalRunTime) {
            CalcStep(model);
            if (AllowCollisions) {
                CheckCollisions();
            }
            // LastUpdateTime moves by a fixed UpdateTime, not to CurrentRunTime, so updates stay
            // on a regular grid: with UpdateTime 0.25 they fire once elapsed time passes 0.25, 0.5
            // and 0.75.
            if (CurrentRunTime - LastUpdateTime > UpdateTime) {
                if (model.ModelCancel()) {
                    break;
                }
                LastUpdateTime += UpdateTime;
                ModelUpdate(model);
            }
            // Progress as a percentage of TotalRunTime, with two decimals.
            RBase.Status("Running " + (CurrentRunTime / TotalRunTime * 100).ToString("0.00") + "%", 0);
            if (model.ModelCancel()) {
                break;
            }
            IterationI++;
        }
        model.ModelEnd();
    }
    public void ModelUpdate(IRModel model) {
        // Incremented before the model runs, so the first update sees ImageI = 1.
        ImageI++;
        model.ModelUpdate();
    }
    /// <summary>
    /// Finds unit directions to a node's grid neighbors in a throwaway RElements spanning -10 to 10
    /// at resolution 1, then places contact points around them at this collection's Resolution.
    /// Indices up to 11 are read, so at least 12 neighbors are needed; each AddContactPoints call
    /// adds three points, 36 in all.
    /// </summary>
    public void GetContactPoints() {
        ContactPoints = new V3s();
        RElements ree = new RElements();
        ree.SetMinMaxResolution(new V3(-10), new V3(10), 1);
        int i = ree.IndexAt(V3.zero);
        int[] indexes = ree.GetLinkIndexes(i);
        V3 center = ree.IndexToPosition(i);
        V3s list = new V3s();
        foreach (int i2 in indexes) {
            list.Add((ree.IndexToPosition(i2) - center).Normalize);
        }
        // r is 120 degrees, the spacing of each group's three points around their axis.
        float r = 2 * (float)Math.PI / 3;
        // Each call places points around neighbor direction i0, tilted by its sum with directions
        // i1 and i3.
        AddContactPoints(r, list, 0, 1, 3);
        AddContactPoints(r, list, 1, 3, 0);
        AddContactPoints(r, list, 2, 6, 4);
        AddContactPoints(r, list, 3, 4, 5);
        AddContactPoints(r, list, 4, 5, 3);
        AddContactPoints(r, list, 5, 3, 4);
        AddContactPoints(r, list, 6, 4, 2);
        AddContactPoints(r, list, 7, 8, 5);
        AddContactPoints(r, list, 8, 5, 7);
        AddContactPoints(r, list, 9, 10, 11);
        AddContactPoints(r, list, 10, 11, 9);
        AddContactPoints(r, list, 11, 9, 10);
        // Entries with i0 % 6 of 3, 4 or 5, the points from every second call, are turned r / 2 =
        // 60 degrees about Y. For example, i0 = 9 is rotated and i0 = 6 is copied.
        ContactPoints2 = new V3s();
        for (int i0 = 0; i0 < ContactPoints.Count; i0++) {
            ContactPoints2.Add(i0 % 6 > 2 ? ContactPoints[i0].Rotate(r / 2, V3.YAxis) : ContactPoints[i0]);
        }
    }
    /// <summary>
    /// Places three points on the plane perpendicular to the unit direction p0, at distance R =
    /// Resolution / 2 from the origin. m is the normalized sum of three directions, and h = R / (p0
    /// · m) stretches it until its component along p0 is exactly R. The other two points are that
    /// point rotated once and twice by angle about p0, so all three share the plane.
    /// </summary>
    private void AddContactPoints(float angle, V3s qs, int i0, int i1, int i3) {
        V3 p0 = qs[i0];
        float R = Resolution / 2;
        V3 m = (p0 + qs[i1] + qs[i3]).Normalize;
        float h = R / p0.Dot(m);
        V3 p2 = m * h;
        ContactPoints.Add(p2);
        p2 = p2.Rotate(angle, p0);
        ContactPoints.Add(p2);
        ContactPoints.Add(p2.Rotate(angle, p0));
    }
}
