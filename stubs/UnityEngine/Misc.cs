// Stand-in for the Unity engine: attributes, physics stand-ins (ray tests, no physics engine), terrain, WWW, Resources, legacy networking.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
  [AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public Type m_Type0;
    /// <summary>
    /// Takes a single required type here; Unity also has constructors for two and three types, kept
    /// in m_Type1 and m_Type2.
    /// </summary>
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
  }

  public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

  public struct RaycastHit
  {
    public Vector3 point;
    public Collider collider;
    public Transform transform { get { return collider == null ? null : collider.transform; } }
  }

  // No physics engine: a ray meets the enabled sphere and box colliders of active objects on the mask's layers, the
  // nearest first (as in Unity, a ray starting inside a collider does not hit it; mesh colliders are not tested).
  public static class Physics
  {
    public const int DefaultRaycastLayers = -5;
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
      hitInfo = default(RaycastHit);
      Vector3 d = direction.normalized;
      foreach (GameObject g in Engine.gameObjects.ToArray())
        if (!g.destroyed && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
          foreach (Collider c in g.GetComponents<Collider>())
          {
            float t = c.enabled ? c.Hit(origin, d) : -1;
            if (t >= 0 && t <= maxDistance) { maxDistance = t; hitInfo = new RaycastHit { point = origin + d * t, collider = c }; }
          }
      return hitInfo.collider != null;
    }
    /// <summary>
    /// Has no effect here, as nothing simulates collisions; in Unity it makes the two colliders
    /// pass through each other.
    /// </summary>
    public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
  }

  public class Collider : Component
  {
    public bool enabled = true;
    internal virtual float Hit(Vector3 o, Vector3 d) { return -1; }   // distance along the unit ray d, or -1
  }
  public class SphereCollider : Collider
  {
    public Vector3 center; public float radius = 0.5f;
    internal override float Hit(Vector3 o, Vector3 d)
    {
      Vector3 s = transform.lossyScale, m = transform.TransformPoint(center) - o;
      float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)), b = Vector3.Dot(m, d), q = b * b - m.sqrMagnitude + r * r;
      return q < 0 || b - Mathf.Sqrt(q) < 0 ? -1 : b - Mathf.Sqrt(q);
    }
  }
  public class BoxCollider : Collider
  {
    public Vector3 center, size = Vector3.one;
    internal override float Hit(Vector3 o, Vector3 d)
    {
      // Slabs in the box's own space; the ray keeps its parameter through the affine map.
      Vector3 a = transform.InverseTransformPoint(o) - center, v = transform.InverseTransformPoint(o + d) - center - a;
      float t0 = 0, t1 = float.PositiveInfinity;
      for (int i = 0; i < 3; i++)
      {
        float h = size[i] / 2;
        if (Mathf.Abs(v[i]) < 1e-9f) { if (Mathf.Abs(a[i]) > h) return -1; continue; }
        float u0 = (-h - a[i]) / v[i], u1 = (h - a[i]) / v[i];
        t0 = Mathf.Max(t0, Mathf.Min(u0, u1)); t1 = Mathf.Min(t1, Mathf.Max(u0, u1));
      }
      return t0 > 0 && t0 <= t1 ? t0 : -1;
    }
  }
  public class MeshCollider : Collider { public Mesh sharedMesh; }

  public class Rigidbody : Component
  {
    public bool freezeRotation;
    public Vector3 velocity;
  }

  [Flags] public enum CollisionFlags { None = 0, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
  // Move stops on the first collider under the capsule (its feet rest there, as Unity's does); nothing else is met.
  public class CharacterController : Collider
  {
    public float height = 2f;
    public Vector3 center;
    public Vector3 velocity { get; private set; }
    public CollisionFlags Move(Vector3 motion)
    {
      var flags = CollisionFlags.None;
      if (motion.y <= 0 && Physics.Raycast(transform.position + center, Vector3.down, out RaycastHit hit, height / 2 - motion.y))
      {
        motion.y = hit.point.y + height / 2 - center.y - transform.position.y;
        flags = CollisionFlags.CollidedBelow;
      }
      transform.position += motion;
      velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
      return flags;
    }
  }

  // Heights are kept as fractions of size.y, indexed [y, x] as in Unity.
  public class TerrainData : Object
  {
    float[,] heights = new float[33, 33];
    float[,,] alphas = new float[512, 512, 1];
    public Vector3 size = new Vector3(1000, 600, 1000);
    public int heightmapResolution
    {
      get { return heights.GetLength(0); }
      set { int r = 33; while (r - 1 < Mathf.Clamp(value, 33, 4097) - 1) r = (r - 1) * 2 + 1; heights = new float[r, r]; }
    }
    public int heightmapWidth { get { return heightmapResolution; } }
    public int heightmapHeight { get { return heightmapResolution; } }
    public int alphamapWidth { get { return alphas.GetLength(1); } }
    public int alphamapHeight { get { return alphas.GetLength(0); } }
    public int alphamapLayers { get { return alphas.GetLength(2); } }
    public float[,] GetHeights(int xBase, int yBase, int width, int height)
    {
      if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > heightmapWidth || yBase + height > heightmapHeight)
        throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
      var r = new float[height, width];
      for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = heights[yBase + y, xBase + x];
      return r;
    }
    /// <summary>
    /// Cells past the heightmap edge are dropped silently here; Unity throws an ArgumentException
    /// when the array runs out of the heightmap's bounds.
    /// </summary>
    public void SetHeights(int xBase, int yBase, float[,] h)
    {
      for (int y = 0; y < h.GetLength(0); y++)
        for (int x = 0; x < h.GetLength(1); x++)
          if (yBase + y < heightmapHeight && xBase + x < heightmapWidth) heights[yBase + y, xBase + x] = Mathf.Clamp01(h[y, x]);
    }
    /// <summary>
    /// Cells past the alphamap edge and layers beyond alphamapLayers are dropped silently here;
    /// Unity throws when the region runs out of bounds or the layer count differs from
    /// alphamapLayers.
    /// </summary>
    public void SetAlphamaps(int x, int y, float[,,] map)
    {
      for (int i = 0; i < map.GetLength(0); i++)
        for (int j = 0; j < map.GetLength(1); j++)
          for (int k = 0; k < map.GetLength(2) && k < alphamapLayers; k++)
            if (y + i < alphamapHeight && x + j < alphamapWidth) alphas[y + i, x + j, k] = map[i, j, k];
    }
    internal float Height(float fx, float fz)
    {
      int n = heightmapResolution - 1;
      float gx = Mathf.Clamp01(fx) * n, gz = Mathf.Clamp01(fz) * n;
      int x0 = Math.Min((int)gx, n - 1), z0 = Math.Min((int)gz, n - 1);
      float tx = gx - x0, tz = gz - z0;
      float a = heights[z0, x0] + (heights[z0, x0 + 1] - heights[z0, x0]) * tx;
      float b = heights[z0 + 1, x0] + (heights[z0 + 1, x0 + 1] - heights[z0 + 1, x0]) * tx;
      return (a + (b - a) * tz) * size.y;
    }
  }
  public class Terrain : Behaviour
  {
    public TerrainData terrainData;
    public void Flush() { }
    public float SampleHeight(Vector3 worldPosition)
    {
      if (terrainData == null) return 0;
      Vector3 p = worldPosition - transform.position;
      return terrainData.Height(p.x / terrainData.size.x, p.z / terrainData.size.z);
    }
  }

  // Reads file:// addresses at once; other addresses are fetched in the background (isDone when finished).
  public class WWW
  {
    static readonly HttpClient client = new HttpClient();
    byte[] data;
    string err;
    volatile bool done;
    public readonly string url;
    public WWW(string url)
    {
      this.url = url;
      if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
      {
        string path = url.Substring(7);
        if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
        try { data = File.ReadAllBytes(path); } catch (Exception e) { err = e.Message; }
        done = true;
      }
      else Task.Run(async () =>
      {
        try { data = await client.GetByteArrayAsync(url); } catch (Exception e) { err = e.Message; }
        done = true;
      });
    }
    public bool isDone { get { return done; } }
    public string error { get { return err; } }
    public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
    public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    public Texture2D texture { get { var t = new Texture2D(2, 2, TextureFormat.RGBA32, false); t.LoadImage(bytes); return t; } }
    // No audio decoder: the clip has no samples.
    public AudioClip audioClip { get { return AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, false); } }
  }

  // Legacy networking: no network; an RPC sent to All runs locally.
  public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
  public sealed class NetworkView : Behaviour
  {
    public void RPC(string name, RPCMode mode, params object[] args)
    {
      if (mode != RPCMode.All && mode != RPCMode.AllBuffered) return;
      foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
      {
        MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m != null && m.IsDefined(typeof(RPC), true)) Engine.Invoke(b, m, args);
      }
    }
  }

  public static class RenderSettings
  {
    public static bool fog;
    public static float fogDensity;
  }

  public static class Resources
  {
    /// <summary>
    /// Always gives null here, whatever the path, unlike Unity, which loads the asset stored at
    /// that path under a Resources folder and gives null only when none matches.
    /// </summary>
    public static Object Load(string path, Type systemTypeInstance) { return null; }
  }
}
