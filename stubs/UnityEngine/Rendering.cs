// Stand-in for the Unity engine: rendering types as plain data holders (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
  public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
  public enum LightType { Spot = 0, Directional = 1, Point = 2 }

  public class ScriptableObject : Object { }

  public class Texture : Object
  {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
    public FilterMode filterMode = FilterMode.Bilinear;
  }

  // Keeps its pixels, row 0 at the bottom as in Unity.
  public class Texture2D : Texture
  {
    Color[] pixels;
    int w, h;
    public TextureFormat format { get; private set; }
    public override int width { get { return w; } }
    public override int height { get { return h; } }

    /// <summary>
    /// The mipmap flag is ignored here and no mip levels are kept, while Unity allocates a mip
    /// chain when it is true.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Init(width, height, format); }
    void Init(int width, int height, TextureFormat fmt)
    {
      w = Math.Max(0, width); h = Math.Max(0, height); format = fmt;
      pixels = Enumerable.Repeat(new Color(205 / 255f, 205 / 255f, 205 / 255f, 205 / 255f), w * h).ToArray();
    }
    internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.pixels = (Color[])pixels.Clone(); return t; }

    public Color[] GetPixels() { return (Color[])pixels.Clone(); }
    public void SetPixels(Color[] colors) { CheckSize(colors.Length); Array.Copy(colors, pixels, pixels.Length); }
    public void SetPixels32(Color32[] colors) { CheckSize(colors.Length); for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i]; }
    void CheckSize(int n) { if (n < pixels.Length) throw new ArgumentException("Array size must be at least width*height"); }
    /// <summary>
    /// Does nothing here, as readers take the pixel array directly; in Unity, SetPixels changes
    /// reach the GPU only through Apply.
    /// </summary>
    public void Apply(bool updateMipmaps = true) { }
    public bool Resize(int width, int height) { Init(width, height, format); return true; }
    public bool Resize(int width, int height, TextureFormat fmt, bool hasMipMap) { Init(width, height, fmt); return true; }
    // No renderer: the screen read back is blank (black).
    public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
    public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
    {
      for (int y = 0; y < (int)source.height; y++)
        for (int x = 0; x < (int)source.width; x++)
          if (destX + x >= 0 && destY + y >= 0 && destX + x < w && destY + y < h) pixels[(destY + y) * w + destX + x] = Color.black;
    }
    public byte[] EncodeToPNG() { return Png.Encode(w, h, pixels, format == TextureFormat.RGB24); }
    public bool LoadImage(byte[] data)
    {
      Color[] px = Png.Decode(data, out int pw, out int ph);
      if (px == null) { Init(8, 8, TextureFormat.RGBA32); pixels = Enumerable.Repeat(Color.red, 64).ToArray(); return false; }
      w = pw; h = ph; pixels = px; format = TextureFormat.RGBA32;
      return true;
    }
  }

  public class Font : Object { }

  public class Shader : Object
  {
    /// <summary>
    /// Always returns a new shader with the asked name, even for a name no shader has; Unity
    /// returns null when no shader of that name is found.
    /// </summary>
    public static Shader Find(string name) { return new Shader { name = name }; }
  }

  public class Material : Object
  {
    public Shader shader;
    readonly Dictionary<string, object> props = new Dictionary<string, object>();
    public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
    public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }
    internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }
    T Get<T>(string n, T def) { return props.TryGetValue(n, out object v) && v is T t ? t : def; }

    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { props["_MainTex"] = value; } }
    public Vector2 mainTextureScale { get { return Get("_MainTex_ST", Vector2.one); } set { SetTextureScale("_MainTex", value); } }
    public Vector2 mainTextureOffset { get { return Get("_MainTex_Off", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
    public Color GetColor(string n) { return Get(n, Color.white); }
    public void SetColor(string n, Color c) { props[n] = c; }
    public void SetFloat(string n, float v) { props[n] = v; }
    public void SetTexture(string n, Texture t) { props[n] = t; }
    public void SetTextureScale(string n, Vector2 s) { props[n + "_ST"] = s; }
    public void SetTextureOffset(string n, Vector2 o) { props[n + "_Off"] = o; }
  }

  public class Mesh : Object
  {
    Vector3[] verts = new Vector3[0], norms = new Vector3[0];
    Vector2[] uvs = new Vector2[0];
    int[] tris = new int[0];
    public Bounds bounds;

    // As in Unity, the getters return copies.
    public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
    public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
    public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
    public int[] triangles
    {
      get { return (int[])tris.Clone(); }
      set
      {
        int[] t = value ?? new int[0];
        if (t.Length % 3 != 0 || t.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Mesh.triangles is out of bounds or not a multiple of 3."); return; }
        tris = (int[])t.Clone(); RecalculateBounds();
      }
    }
    public void Clear() { verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; bounds = default(Bounds); }
    /// <summary>
    /// Does nothing here; Unity reorders the mesh's data for rendering.
    /// </summary>
    public void Optimize() { }
    public void RecalculateBounds()
    {
      if (verts.Length == 0) { bounds = default(Bounds); return; }
      Vector3 min = verts[0], max = verts[0];
      foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
      bounds = new Bounds((min + max) * 0.5f, max - min);
    }
    public void RecalculateNormals()
    {
      var n = new Vector3[verts.Length];
      for (int i = 0; i + 2 < tris.Length; i += 3)
      {
        Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
        n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
      }
      for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
      norms = n;
    }
  }

  public class MeshFilter : Component
  {
    public Mesh sharedMesh;
    [NonSerialized] bool owned;
    // Like Unity: the first access gives this filter its own copy of a shared mesh.
    public Mesh mesh
    {
      get
      {
        if (sharedMesh == null) { sharedMesh = new Mesh(); owned = true; }
        else if (!owned) { sharedMesh = (Mesh)sharedMesh.CloneAsset(); owned = true; }
        return sharedMesh;
      }
      set { sharedMesh = value; owned = true; }
    }
  }

  public class Renderer : Component
  {
    public bool enabled = true;
    Material[] mats = new Material[0];
    [NonSerialized] bool instanced;
    // Like Unity: the first access gives this renderer its own copies of its materials.
    public Material material
    {
      get { Instance(); return mats.Length > 0 ? mats[0] : null; }
      set { mats = new[] { value }; instanced = true; }
    }
    public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; instanced = false; } }
    public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } set { mats = (Material[])(value ?? new Material[0]).Clone(); instanced = true; } }
    void Instance()
    {
      if (instanced) return;
      instanced = true;
      for (int i = 0; i < mats.Length; i++) if (mats[i] != null) { mats[i] = new Material(mats[i]); mats[i].name += " (Instance)"; }
    }
    // World-space box around the mesh of this GameObject.
    public Bounds bounds
    {
      get
      {
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
        Bounds b = mf.sharedMesh.bounds;
        Vector3 c = b.center, e = b.extents;
        var r = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
        for (int i = 1; i < 8; i++)
          r.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
        return r;
      }
    }
  }
  public class MeshRenderer : Renderer { }

  [RequireComponent(typeof(MeshRenderer))]
  public class TextMesh : Component
  {
    public string text = "";
    public Font font;
    public int fontSize;
  }

  public class Light : Behaviour
  {
    public LightType type = LightType.Point;
    public Color color = Color.white;
    public float intensity = 1f, range = 10f;
  }

  public class Projector : Behaviour
  {
    public float fieldOfView = 60f;
  }

  public class AnimationClip : Object { }
  public class Animation : Behaviour
  {
    /// <summary>
    /// Does nothing here: no clip is played or blended, unlike Unity, which fades the named clip in
    /// over 0.3 seconds by default.
    /// </summary>
    public void CrossFade(string animation) { }
  }

  // A pinhole camera looking along its transform's +z.
  public class Camera : Behaviour
  {
    public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
    public bool orthographic;
    public Rect rect = new Rect(0, 0, 1, 1);
    public static Camera main
    {
      get { return Engine.gameObjects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
    }
    public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
    public int pixelWidth { get { return (int)pixelRect.width; } }
    public int pixelHeight { get { return (int)pixelRect.height; } }
    public float aspect { get { return pixelRect.height == 0 ? 1 : pixelRect.width / pixelRect.height; } }
    Vector2 HalfSize(float z)
    {
      float hh = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
      return new Vector2(hh * aspect, hh);
    }
    public Vector3 WorldToScreenPoint(Vector3 p)
    {
      Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
      Vector2 hs = HalfSize(v.z); Rect pr = pixelRect;
      return new Vector3(pr.x + (v.x / hs.x + 1) * 0.5f * pr.width, pr.y + (v.y / hs.y + 1) * 0.5f * pr.height, v.z);
    }
    public Vector3 ScreenToWorldPoint(Vector3 s)
    {
      Rect pr = pixelRect; Vector2 hs = HalfSize(s.z);
      var v = new Vector3(((s.x - pr.x) / pr.width * 2 - 1) * hs.x, ((s.y - pr.y) / pr.height * 2 - 1) * hs.y, s.z);
      return transform.position + transform.rotation * v;
    }
    public Ray ScreenPointToRay(Vector3 s)
    {
      Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
      return new Ray(o, orthographic ? transform.forward : (o - transform.position).normalized);
    }
  }
}
