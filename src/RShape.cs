/*
 * Builds procedural Unity meshes and shows them on a child GameObject. The generator methods fill
 * the public vertices, uv and triangles arrays and create the Mesh on first use. CreateMesh copies
 * the arrays in and recalculates normals and bounds. On its first call it also adds a child with a
 * MeshFilter and MeshRenderer under the given transform. Later calls reuse that child, so its
 * material is set only once. SlopeSectionMesh calls CreateMesh itself, while Arrow only fills the
 * arrays.
 */
using UnityEngine;
using LorriMex;

public class RShape {

    Mesh mesh;
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;
    GameObject obj;
    MeshFilter filter;

    public RShape() {

    }
    void CreateMesh(Transform transform) {
        mesh.Clear();

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        if (obj == null) {
            obj = new GameObject("Shape Mesh");
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = Vector3.zero;

            filter = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
            filter.mesh = mesh;
            obj.AddComponent(typeof(MeshRenderer));
        }
    }

    public void CreateMesh(Transform transform, Material material) {
        if (mesh == null) {
            mesh = new Mesh();
        }
        // Clearing first lets the new vertex array be shorter than the old one, since Unity
        // rejects triangle indices beyond the current vertex count.
        mesh.Clear();

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        if (obj == null) {
            obj = new GameObject("Shape Mesh");
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = Vector3.zero;

            filter = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
            filter.mesh = mesh;
            obj.AddComponent(typeof(MeshRenderer));
            obj.GetComponent<Renderer>().material = material;
        }
    }

    /// <summary>
    /// Builds a flat strip at z = -0.1 under a polyline. Each point gets one vertex at y=0 and one
    /// at its height, and columns at x=-50 and x=50 bracket the strip.
    /// </summary>
    public void SlopeSectionMesh(Transform transform, V2s v2s) {
        if (mesh == null) {
            mesh = new Mesh();
        }

        int n = v2s.Count;
        vertices = new Vector3[n * 2 + 4];
        V2 min = new V2(-50, 0);
        V2 max = new V2(50, 50);

        int j = 0;
        vertices[j++] = new Vector3(min.x, min.y, -0.1f);
        vertices[j++] = new Vector3(min.x, n > 0 ? v2s[0].y : 0, -0.1f);
        for (int i = 0; i < n; i++) {
            V2 p = v2s[i];
            vertices[j++] = new Vector3(p.x, min.y, -0.1f);
            vertices[j++] = new Vector3(p.x, p.y, -0.1f);
        }
        vertices[j++] = new Vector3(max.x, min.y, -0.1f);
        // The left-side j++ runs first, so j - 3 is the last point's top vertex, or the left
        // column's top when there are no points.
        vertices[j++] = new Vector3(max.x, vertices[j - 3].y, -0.1f);

        uv = new Vector2[vertices.Length];
        // xy is the width-to-height ratio, 100/50 = 2, so one unit in x or in y moves u or v by
        // the same 0.002 and the texture stays square.
        float xy = (max.x - min.x) / (max.y - min.y);
        float r = 0.1f;
        for (int i = 0; i < vertices.Length; i++) {
            uv[i] = new Vector2((vertices[i].x - min.x) / (max.x - min.x) * xy * r,
                                (vertices[i].y - min.y) / (max.y - min.y) * r);
        }

        triangles = new int[(vertices.Length - 2) * 6];
        j = 0;
        // Each step joins column i (bottom i, top i+1) to the next column (i+2, i+3) with two
        // triangles, both clockwise when seen from the -z side.
        for (int i = 0; i < vertices.Length - 2; i += 2) {
            triangles[j] = i;
            triangles[j + 1] = i + 3;
            triangles[j + 2] = i + 2;

            triangles[j + 3] = i;
            triangles[j + 4] = i + 1;
            triangles[j + 5] = i + 3;
            j += 6;
        }

        // The material comes from a scene object named Ground_Plane; without it the arrays and
        // mesh are filled but CreateMesh is not called.
        GameObject groundPlane = GameObject.Find("Ground_Plane");
        if (groundPlane != null) {
            Material material = groundPlane.GetComponent<Renderer>().material;
            if (material != null) {
                CreateMesh(transform, material);
            }
        }
    }
    /// <summary>
    /// Builds an open prism of half-width r standing on p0 and rising along +y by the distance to
    /// p1; only that distance is taken from p1. The bottom and four sides get four vertices each,
    /// so every face has its own uvs.
    /// </summary>
    public void Arrow(Transform transform, V3 p0, V3 p1, float r) {
        if (mesh == null) {
            mesh = new Mesh();
        }

        vertices = new Vector3[20];
        int i = 0;
        float len = p1.Distance(p0);

        vertices[i++] = new Vector3(-r, 0, r);
        vertices[i++] = new Vector3(r, 0, r);
        vertices[i++] = new Vector3(r, 0, -r);
        vertices[i++] = new Vector3(-r, 0, -r);

        vertices[i++] = new Vector3(-r, 0, -r);
        vertices[i++] = new Vector3(r, 0, -r);
        vertices[i++] = new Vector3(r, len, -r);
        vertices[i++] = new Vector3(-r, len, -r);

        vertices[i++] = new Vector3(r, 0, -r);
        vertices[i++] = new Vector3(r, 0, r);
        vertices[i++] = new Vector3(r, len, r);
        vertices[i++] = new Vector3(r, len, -r);

        vertices[i++] = new Vector3(r, 0, r);
        vertices[i++] = new Vector3(-r, 0, r);
        vertices[i++] = new Vector3(-r, len, r);
        vertices[i++] = new Vector3(r, len, r);

        vertices[i++] = new Vector3(-r, 0, r);
        vertices[i++] = new Vector3(-r, 0, -r);
        vertices[i++] = new Vector3(-r, len, -r);
        vertices[i++] = new Vector3(-r, len, r);

        for (int j = 0; j < vertices.Length; j++) {
            vertices[j] = new Vector3(vertices[j].x + p0.x, vertices[j].y + p0.y, vertices[j].z + p0.z);
        }
        // Faces are laid out along u in strips 0.02·r wide. The bottom and first side share 0 to
        // 0.02·r and the other sides follow up to 0.08·r. v reaches 0.01·len on the sides and
        // 0.01·r on the bottom.
        uv = new Vector2[vertices.Length];
        i = 0;
        uv[i++] = new Vector2(r * 0, 0);
        uv[i++] = new Vector2(r * .02f, 0);
        uv[i++] = new Vector2(r * .02f, r * .01f);
        uv[i++] = new Vector2(r * 0, r * .01f);

        uv[i++] = new Vector2(r * 0, 0);
        uv[i++] = new Vector2(r * .02f, 0);
        uv[i++] = new Vector2(r * .02f, len * .01f);
        uv[i++] = new Vector2(r * 0, len * .01f);

        uv[i++] = new Vector2(r * .02f, 0);
        uv[i++] = new Vector2(r * .04f, 0);
        uv[i++] = new Vector2(r * .04f, len * .01f);
        uv[i++] = new Vector2(r * .02f, len * .01f);

        uv[i++] = new Vector2(r * .04f, 0);
        uv[i++] = new Vector2(r * .06f, 0);
        uv[i++] = new Vector2(r * .06f, len * .01f);
        uv[i++] = new Vector2(r * .04f, len * .01f);

        uv[i++] = new Vector2(r * .06f, 0);
        uv[i++] = new Vector2(r * .08f, 0);
        uv[i++] = new Vector2(r * .08f, len * .01f);
        uv[i++] = new Vector2(r * .06f, len * .01f);

        // Face corners 0,1,2,3 become triangles (0,2,1) and (0,3,2); 5 faces × 6 = 30 indices.
        triangles = new int[5 * 6];
        i = 0;
        for (int j = 0; j < 5; j++) {
            triangles[i++] = j * 4;
            triangles[i++] = j * 4 + 2;
            triangles[i++] = j * 4 + 1;
            triangles[i++] = j * 4;
            triangles[i++] = j * 4 + 3;
            triangles[i++] = j * 4 + 2;
        }
    }
}
