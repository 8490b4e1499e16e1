// Stand-in for the Unity player and a package's scene: builds the GameObjects the scene held, runs the engine's
// frames (stubs/UnityEngine Engine) and turns typed commands into the user's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
  public sealed class Player
  {
    // The GameObjects that RPackage.Start finds by name, per package ("name:tab class", ';' between them).
    const string Chrono = "Chronograph_Help:RChronograph_Help;Chronograph_Wind:RChronograph_Wind;Chronograph_Temperature:RChronograph_Temperature;" +
      "Chronograph_Distance:RChronograph_Distance;Chronograph:RChronograph;Chronograph_Arrow_Tab:RChronograph_Arrow_Tab";
    const string Snap = "RProject:RProject;USnap:USnap", SnapWithTest = Snap + ";SnapTest:SnapTest";
    static readonly Dictionary<string, string> Scenes = new Dictionary<string, string>
    {
      ["Signal"] = "Signal:RSignal;Annealing:Annealing",
      ["Android_Compass"] = "Brunton:RCompass_Brunton",
      ["Android_BowSight"] = "BowSight_Sight:RBowSight_Sight;BowSight_Info:RBowSight_Info;BowSight_Wind:RBowSight_Wind;Debug:RDebug",
      ["Android_Chronograph_Free"] = Chrono, ["Android_Chronograph_Pro"] = Chrono,
      ["Android_01"] = "System:RSystem;Compass:RCompass;Acceleration:RAcceleration;Gyro:RGyro;Proximity:RProximity;GPS:RGps;Barometer:RBarometer;" +
        "Vibrate:RVibrate;Mic:RMic;Spk:RSpk;Camera:RCamera;Video:RVideo;RGB Light:RRgbLight;S Pin:RSPin;Battery:RBattery",
      ["SNAP_2"] = SnapWithTest, ["SNAP_2013"] = SnapWithTest, ["USnap"] = SnapWithTest, ["LSnap"] = Snap, ["ArmorMax_Design_Tool"] = Snap, ["SNAP3"] = Snap + ";GPU:GPU",
      ["Server"] = "RProject:RProject;Server:Server", ["Rockery"] = "Rockery:Module_Rockery", ["BookReader"] = "BookReader:Module_BookReader",
      ["Chat"] = "Chat:Module_Chat", ["StartUp"] = "StartUp:Module_StartUp",
      ["GSE"] = "RProject:RProject;Materials:Module_Materials;SlopeSection:Module_SlopeSection;Subsurface:Module_Subsurface;Briririx:Module_Briririx;" +
        "Truck:Module_Truck;DEM:Module_DEM;Surface:RSurface;SNProof:SNProof",
    };
    // Templates the code clones with owner.GetComponentInChildren<T>() (USnap_Supports/Facings/Levee_Lab_Tests, SnapTest).
    static readonly Dictionary<string, string> Templates = new Dictionary<string, string>
    {
      ["USnap"] = "USnap_SnWall USnap_Rockery USnap_Flex USnap_ArmorMax USnap_TiebackWall USnap_Facing_cip USnap_Facing_sc USnap_Facing_Flexible USnap_Facing_ArmorMax USnap_Levee_Lab_Test",
      ["SnapTest"] = "SnapTest_Verification SnapTest_Proof",
      ["RChronograph_Arrow_Tab"] = "RChronograph_Arrow_Item",   // RebuildTabs clones it per arrow (Chronograph_Arrow_Item)
    };
    // Tab fields the scene left empty (a tab there would be taken for a child tab): RebuildTabs then uses the template.
    static readonly string[] LeftNull = { "RChronograph_Arrow_Tab.ArrowItem" };
    // Row class of each REntryList whose rows the naming rule (RowType) does not find, from the code's casts of its Items.
    const string RowTable = "RAcceleration_Signal.Settings=RSignal_Signal_Settings RChronograph_Arrow_List.Arrows=RChronograph_Arrow_List_Item " +
      "Server_Accounts.ShowFilters=Server_Accounts_FilterFields Server_Apps.Apps=Server_Apps_List_Item Server_Apps_List_Item.AppVersions=Server_Apps_Item " +
      "Server_Users.ShowFilters=Server_Users_FilterFields USnap_ArmorMax.Facing=USnap_ArmorMax_Segment USnap_Facings_Settings.Props=USnap_Facings_Settings_Item " +
      "USnap_Flex.Facing=USnap_Flex_Segment USnap_Levee_Lab_Test.Measurement=USnap_Levee_Lab_Tests_Item USnap_Levee_Lab_Tests.Measurement=USnap_Levee_Lab_Tests_Item " +
      "USnap_Scene.Closeup=USnap_Scene_View USnap_Scene.Panorama=USnap_Scene_View USnap_SnWall_Design_Model.ActualParameters=USnap_SnWall_Design_Model_ParametersActual " +
      "USnap_SnWall_Design_Model.AnnealingParameters=USnap_SnWall_Design_Model_ParametersAnnealing USnap_SnWall_Design_Model.DesiredParameters=USnap_SnWall_Design_Model_ParametersDesired " +
      "USnap_SnWall_Design_Model.ParameterImportance=USnap_SnWall_Design_Model_ParametersImportance USnap_SnWall_TabVars.ExVars=USnap_SnWall_ExStability_Vars1 " +
      "USnap_SnWall_TabVars.ExVars2=USnap_SnWall_ExStability_Vars2 USnap_SnWall_TabVars.ExVars3=USnap_SnWall_ExStability_Vars3 USnap_SnWall_TabVars.ExVars4=USnap_SnWall_ExStability_Vars4 " +
      "USnap_SnWall_TabVars.LRFD_Vars_1=USnap_SnWall_LRFD_Vars1 USnap_SnWall_TabVars.LRFD_Vars_2=USnap_SnWall_LRFD_Vars2 USnap_SnWall_TabVars.LRFD_Vars_3=USnap_SnWall_LRFD_Vars3 " +
      "USnap_SnWall_TabVars.LRFD_Vars_4=USnap_SnWall_LRFD_Vars4 USnap_SnWall_TabVars.LRFD_Vars_5=USnap_SnWall_LRFD_Vars5 USnap_SnWall_TabVars.LRFD_Vars_6=USnap_SnWall_LRFD_Vars6 " +
      "USnap_Soils_Settings.SoilExcavation=USnap_Soils_Excavation USnap_Supports_Segments.Walls=USnap_Supports_Segment USnap_Supports_Settings.Walls=USnap_Supports_Support " +
      "USnap_Surcharge.Points=USnap_Surcharge_Item USnap_Tubes.GenerateTubes=USnap_Tubes_Generate Module_Rockery_Project.Projects=Module_Rockery_Project_Item " +
      "RMaterials.Materials=RMaterial Module_SlopeSection_ExistingSlope.Points=Module_SlopeSection_ExistingSlope_Item Module_SlopeSection_SoilLayers.Points=Module_SlopeSection_SoilLayerPoints " +
      "Module_SlopeSection_SoilLayerPoints.Points=Module_SlopeSection_SoilLayerPoint Module_SlopeSection_GroundWater.Points=Module_SlopeSection_GroundWater_Item " +
      "Module_Subsurface_Layers.LithologySections=Module_Subsurface_LayerProperties Module_Subsurface_LayerProperties.Properties=Module_Subsurface_LayerProperty " +
      "Module_Subsurface_Boreholes.Boreholes=Module_Subsurface_BoreholeProperties Module_Subsurface_BoreholeProperties.Points=Module_Subsurface_BoreholePoint " +
      "Module_Briririx_TR_Registers.FreqProfiles=Module_Briririx_TR_Registers_Freq_Profile Module_Briririx_TrUnits.Trs=RBriririxTr Module_Briririx_TapeMeasure.MovingAvg=Module_Briririx_TapeMeasure_Dist_Pow " +
      "Surface_Materials.Points=Surface_MaterialPoints Surface_MaterialPoints.Points=Surface_MaterialPoint Surface_Partitions.Partitions=Surface_Partition " +
      "Surface_RockZones.Rocks=Surface_RockZoneProperties Surface_SnowZones.Snows=Surface_SnowZoneProperty Surface_TreeZones.Trees=Surface_TreeZoneProperty";
    // Class each REntryLink's Link_Packet (set in the inspector) names, from the code's casts of its Link.
    const string LinkTable = "USnap_Nails.Bars=USnap_Bars_Bar USnap_Nails.Tubes=USnap_Tubes_Tube USnap_Nails_Nail.Bars=USnap_Bars_Bar " +
      "USnap_Nails_Nail.Tubes=USnap_Tubes_Tube USnap_Tubes_Tube.Bars=USnap_Bars_Bar RChronograph_Settings.ArrowLink=RChronograph_Arrow_List_Item " +
      "Module_SlopeSection_SoilLayerPoints.Material=RMaterial Module_Subsurface_LayerProperty.Material=RMaterial " +
      "Module_DEM_Membrane.MaterialLink=RMaterial Module_DEM_3D.MaterialLink=RMaterial";
    // Named parts of a model the scene held, found by transform.FindChild (the tractor's wheels and blade); for a
    // List<GameObject>, the prefabs it held (the house models, picked by index).
    static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
    {
      ["USnap_Levee_Tractor.Tractor"] = "Left Rear Tire,Right Rear Tire,Left Front Tire,Right Front Tire,Rear Tire,Blade",
      ["Surface_Structures_House.houseList"] = "House_1,House_2,House_3,House_4,House_6",
    };
    // Tabs that call GetComponent<AudioSource>() on their own GameObject (RPackage gets one below), and "Tab.field" models with a sound.
    static readonly string[] WithAudio = { "RMic_Settings", "RSpk", "RSignal_Signal_Settings", "Module_Truck.truck" };

    public RPackage Pkg { get; private set; }
    public bool QuitRequested => quit || Engine.QuitRequested;
    public int SettleFrames = 2;   // frames run after each command once its input is delivered
    public readonly List<string> Notes = new List<string>();   // what the player could not build
    readonly Dictionary<string, Type> tabTypes;
    readonly Dictionary<string, string> rows = RowTable.Split(' ').Select(s => s.Split('=')).ToDictionary(a => a[0], a => a[1]);
    readonly Dictionary<string, string> links = LinkTable.Split(' ').Select(s => s.Split('=')).ToDictionary(a => a[0], a => a[1]);
    readonly List<Component> built = new List<Component>();   // the scene's components, row prototypes left out
    readonly List<(Component, FieldInfo)> late = new List<(Component, FieldInfo)>();
    int inRow;
    readonly List<GameObject> roots = new List<GameObject>();
    GameObject assets;
    bool quit;

    /// <summary>Sets the work folder (before any project class reads it), builds the package's scene and runs its first frames.</summary>
    public static Player Start(string package, string dataDir = null, bool testing = false)
    {
      dataDir = Path.GetFullPath(string.IsNullOrEmpty(dataDir) ? "PlayerData" : dataDir);
      Directory.CreateDirectory(Path.Combine(dataDir, "Data"));
      Engine.SetDataPath(Path.Combine(dataDir, "Data"), dataDir);
      Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);   // Unity's Mono has the code-page encodings (RStream's GB2312)
      return new Player(package, testing);
    }

    Player(string package, bool testing)
    {
      var pkg = (ERPackage)Enum.Parse(typeof(ERPackage), package, true);
      if (!Scenes.TryGetValue(pkg.ToString(), out string scene)) throw new ArgumentException("RPackage.Start has no case for " + pkg);
      RPackage.testing = testing; RPackage.isFree = RPackage.isTcp = false;   // a new process: set by Start (free packages) and a project's connection only
      Engine.QuitRequested = false;
      Input.location.isEnabledByUser = true;
      if (pkg.ToString().StartsWith("Android_"))   // a phone: its sensors are there, their readings come from the commands
      {
        SystemInfo.supportsLocationService = SystemInfo.supportsAccelerometer = SystemInfo.supportsGyroscope = true;
        WebCamTexture.devices = new[] { new WebCamDevice("Back Camera", false), new WebCamDevice("Front Camera", true) };
      }
      tabTypes = typeof(RTab).Assembly.GetTypes().Where(t => typeof(RTab).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
        .GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
      foreach (string[] e in scene.Split(';').Select(s => s.Split(':')))
      {
        Type t = TabType(e[1], e[0]);
        if (t == null) continue;
        var go = new GameObject(e[0]);
        go.SetActive(false); roots.Add(go);
        Build(go, t, new List<Component>());
      }
      var pg = new GameObject("RPackage");
      pg.SetActive(false); roots.Add(pg);
      Pkg = pg.AddComponent<RPackage>(); pg.AddComponent<AudioSource>();   // PlayChirp, the chronograph's recording
      Pkg.Package = pkg;
      Pkg.UseLocalFiles = pkg != ERPackage.Rockery;   // a scene value: Rockery is a web page, its projects kept by its Server only
      // The camera rig the code reaches through RPackage: characterController.GetComponent<RSE_CameraWalker>(), whose Awake
      // finds "Main Camera"; mainCamera.GetComponent<RSE_CameraRotator/SmoothMouse>(), the rotator reads its parent's walker and Animation.
      GameObject walker = Child(pg, "First Person Controller"), cam = Child(walker, "Main Camera");
      walker.AddComponent<RSE_CameraWalker>(); walker.AddComponent<Animation>(); walker.AddComponent<AudioSource>();   // its footsteps, which 3D tabs mute
      cam.tag = "MainCamera";
      cam.AddComponent<Camera>(); cam.AddComponent<AudioSource>(); cam.AddComponent<SmoothMouse>();
      Wire(cam.AddComponent<RSE_CameraRotator>(), new List<Component>());
      Pkg.characterController = walker; Pkg.mainCamera = cam;
      // The backdrop Module_Rockery_Plot picks on (Physics.Raycast on layer 9): the z = 0 plane of its diagram.
      if (pkg == ERPackage.Rockery) { var panel = Child(pg, "Panel"); panel.layer = 9; panel.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 0); }
      if (pkg == ERPackage.GSE)   // the ground (flat, on layer 8 where Surface_Structures picks it), and the light Module_Truck_View flashes with TR1 and TR2
      {
        GameObject ground = Child(pg, "Ground"); ground.layer = 8; ground.AddComponent<BoxCollider>().size = new Vector3(1000, 0, 1000);
        Child(pg, "Point light").AddComponent<Light>();
      }
      // A prefab, not a scene tab: USnap_Soils.RebuildTabs destroys its own soilPoints tab and clones this one per soil layer.
      if (scene.Contains(":USnap")) Pkg.SoilPoints = (USnap_Soil_Points)Build(Child(pg, "SoilPoints"), typeof(USnap_Soil_Points), new List<Component>());
      Wire(Pkg, new List<Component> { Pkg });
      // References to other scene objects: RPackage's tabs by type, general MonoBehaviour fields by the class their
      // name gives (RChronograph.Wind -> RChronograph_Wind, RChronograph_Arrow_Tab.Chronograph_Arrow_Item -> RChronograph_Arrow_Item).
      foreach (var (c, f) in late)
        f.SetValue(c, built.FirstOrDefault(b => f.FieldType.IsInstanceOfType(b) &&
          (b.GetType() == f.FieldType || b.GetType().Name == c.GetType().Name + "_" + f.Name || b.GetType().Name == "R" + f.Name)));
      foreach (GameObject g in roots) g.SetActive(g != assets);   // Awake/OnEnable as the scene loads; Start in the first frame
      foreach (string n in Notes) Console.WriteLine("player: " + n);
      Frame(3);
    }

    Type TabType(string name, string where)
    {
      if (tabTypes.TryGetValue(name, out Type t) && t.Name == name) return t;
      Notes.Add("no class " + name + " for " + where);
      return null;
    }

    static GameObject Child(GameObject parent, string name)
    {
      var g = new GameObject(name);
      g.transform.SetParent(parent.transform, false);
      return g;
    }

    Component Build(GameObject go, Type type, List<Component> chain)
    {
      Component c = go.AddComponent(type);
      if (inRow == 0) built.Add(c);
      if (WithAudio.Contains(type.Name)) go.AddComponent<AudioSource>();
      Wire(c, new List<Component>(chain) { c });
      return c;
    }

    // Fills what the scene wired into a new component: child tabs, ancestor references, list row prototypes,
    // templates and blank assets.
    void Wire(Component c, List<Component> chain)
    {
      GameObject go = c.gameObject;
      foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
      {
        if (f.GetValue(c) is List<GameObject> prefabs && prefabs.Count == 0 && Parts.TryGetValue(c.GetType().Name + "." + f.Name, out string models))
        {
          if (assets == null) { assets = new GameObject("Prefabs"); assets.SetActive(false); roots.Add(assets); }   // assets, not in the scene
          foreach (string n in models.Split(',')) prefabs.Add((GameObject)Placeholder(typeof(GameObject), n, assets));
        }
        if (f.IsDefined(typeof(HideInInspector), true) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(c) != null || LeftNull.Contains(c.GetType().Name + "." + f.Name)) continue;
        Type t = f.FieldType;
        if (!typeof(MonoBehaviour).IsAssignableFrom(t))
        {
          object p = Placeholder(t, f.Name, go);
          if (p != null) f.SetValue(c, p);
          if (p is GameObject model && Parts.TryGetValue(c.GetType().Name + "." + f.Name, out string parts))
            foreach (string n in parts.Split(',')) Child(model, n);
          if (p is GameObject sounding && WithAudio.Contains(c.GetType().Name + "." + f.Name)) sounding.AddComponent<AudioSource>();
          continue;
        }
        if (c is RPackage || t.Assembly != c.GetType().Assembly) { if (inRow == 0) late.Add((c, f)); continue; }
        if (!typeof(RTab).IsAssignableFrom(t)) { if (!t.IsAbstract) f.SetValue(c, Build(Child(go, f.Name), t, chain)); continue; }   // each tab's RAxes
        // A field typed as an ancestor (or itself) refers back to it: left null, as RTab.StartGui would take it for a
        // child tab; the code finds the ancestor through ParentTab.
        if (!t.IsAbstract && !chain.Any(a => t.IsInstanceOfType(a)) && chain.Count < 24) f.SetValue(c, Build(Child(go, f.Name), t, chain));
      }
      foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
      {
        if (f.GetValue(c) is REntryLink link && link.Link_Packet == null && links.TryGetValue(c.GetType().Name + "." + f.Name, out string lt))
        {
          GameObject lg = Child(go, lt);   // a blank of the linked class, as the inspector's reference to a prefab
          lg.SetActive(false);
          inRow++;
          link.Link_Packet = (RTab)Build(lg, TabType(lt, f.Name), chain);
          inRow--;
        }
        if (!(f.GetValue(c) is REntryList list) || list.RowItem != null) continue;
        Type row = RowType(c.GetType(), f);
        if (row == null) { Notes.Add("no row class for " + c.GetType().Name + "." + f.Name); continue; }
        if (chain.Any(a => a.GetType() == row) || chain.Count >= 24) continue;
        GameObject g = Child(go, row.Name);
        g.SetActive(false);   // the prototype: CloneItem recycles it as the first row, then clones it
        inRow++;
        list.RowItem = (RTab)Build(g, row, chain);
        inRow--;
      }
      if (Templates.TryGetValue(c.GetType().Name, out string names))
        foreach (string n in names.Split(' '))
        {
          Type t = TabType(n, c.GetType().Name + " template");
          if (t != null) Build(Child(go, n), t, chain);
        }
    }

    // The row class of a list: the table, else a class named after the owner (or a prefix of its name) and the field,
    // e.g. USnap_Slope_Points.Points -> USnap_Slope_Point, USnap_Tubes.Tubes -> USnap_Tubes_Tube.
    Type RowType(Type owner, FieldInfo f)
    {
      Type[] owners = { owner, f.DeclaringType };
      foreach (Type o in owners)
        if (rows.TryGetValue(o.Name + "." + f.Name, out string r)) return TabType(r, o.Name + "." + f.Name);
      string n = f.Name;
      string[] names = { n + "_Item", n.EndsWith("List") ? n.Substring(0, n.Length - 4) : null,
        n.EndsWith("ies") ? n.Substring(0, n.Length - 3) + "y" : null, n.EndsWith("s") ? n.Substring(0, n.Length - 1) : null, n };
      foreach (Type o in owners)
      {
        string[] parts = o.Name.Split('_');
        for (int k = parts.Length; k > 0; k--)
          foreach (string s in names)
            if (s != null && tabTypes.TryGetValue(string.Join("_", parts, 0, k) + "_" + s, out Type t) && t != o) return t;
      }
      return null;
    }

    // Blank stand-ins for the prefabs, scene objects and assets the scene assigned in the inspector.
    static object Placeholder(Type t, string name, GameObject parent)
    {
      if (t == typeof(GameObject))
      {
        GameObject g = Child(parent, name);
        if (name.IndexOf("camera", StringComparison.OrdinalIgnoreCase) >= 0)
        {
          g.AddComponent<Camera>();
          if (name == "mainCamera") { g.tag = "MainCamera"; g.AddComponent<RSE_CameraRotator>().enabled = false; }   // the wind tabs make it Pkg.cameraRotator
        }
        else
        {
          g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
          g.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = name };
          if (name.EndsWith("Sphere")) g.AddComponent<SphereCollider>(); else g.AddComponent<MeshCollider>();   // Unity's sphere: radius 0.5
        }
        return g;
      }
      if (t == typeof(Material)) return new Material((Shader)null) { name = name };
      if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(16, 16, TextureFormat.RGBA32, false) { name = name };
      if (t == typeof(Font)) return new Font { name = name };
      if (t == typeof(GUISkin)) return new GUISkin();
      if (t == typeof(GUIStyle)) return new GUIStyle();
      if (t == typeof(Mesh)) return new Mesh { name = name };
      if (t == typeof(AnimationClip)) return new AnimationClip { name = name };
      if (t == typeof(Terrain)) { var tr = Child(parent, name).AddComponent<Terrain>(); tr.terrainData = new TerrainData { name = name }; return tr; }   // with its data asset
      if (typeof(Behaviour).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract) return Child(parent, name).AddComponent(t);   // Terrain, Camera, Light
      return null;
    }

    public void Frame(int n = 1)
    {
      for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
    }

    // Runs frames until the queued input has been delivered, then a few more for its effects.
    string Settle()
    {
      for (int i = 0; i < 100 && GUIRecorder.InputPending && !Engine.QuitRequested; i++) Frame();
      Frame(SettleFrames);
      return string.Empty;
    }

    public string Screen() { return GUIRecorder.ScreenText(); }

    /// <summary>Clicks the control showing text (occurrence counts from 0) and runs the frames it takes.</summary>
    public bool Click(string text, int occurrence = 0, EventModifiers mods = EventModifiers.None)
    {
      if (!GUIRecorder.Click(text, occurrence, mods)) return false;
      Settle();
      return true;
    }

    /// <summary>Types value into the text field that follows the control showing label ("#N": the N-th text field, from 1).</summary>
    public bool Type(string label, string value)
    {
      bool ok = label.StartsWith("#") && int.TryParse(label.Substring(1), out int i) ? GUIRecorder.TypeInto(i - 1, value) : GUIRecorder.TypeAfter(label, value);
      if (ok) Settle();
      return ok;
    }

    /// <summary>Presses a key by its KeyCode name, with optional "ctrl+", "shift+", "alt+", "cmd+" prefixes.</summary>
    public bool Key(string name)
    {
      var mods = EventModifiers.None;
      string[] parts = name.Split('+');
      foreach (string m in parts.Take(parts.Length - 1))
        mods |= m.ToLowerInvariant() switch { "ctrl" => EventModifiers.Control, "shift" => EventModifiers.Shift, "alt" => EventModifiers.Alt, _ => EventModifiers.Command };
      if (!Enum.TryParse(parts[parts.Length - 1], true, out KeyCode key)) return false;
      GUIRecorder.PressKey(key, mods);
      Settle();
      return true;
    }

    static float[] Floats(string s, int min)
    {
      float[] v = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
      if (v.Length < min) throw new FormatException("needs " + min + " numbers");
      return v;
    }

    void Touches(params Touch[][] steps)
    {
      foreach (Touch[] t in steps) { Input.touches = t; Frame(); }
      Input.touches = new Touch[0];
      Settle();
    }
    static Touch[] T(TouchPhase ph, float x, float y, float dx = 0, float dy = 0)
    {
      return new[] { new Touch { phase = ph, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy) } };
    }

    public const string Help = "screen | click TEXT [N] | type LABEL = VALUE (LABEL #N: N-th text field) | slide LABEL = VALUE | key [ctrl+|shift+|alt+]KEYNAME\n" +
      "hold KEYNAME | release KEYNAME | scroll PIXELS | frames N | compass DEG | gravity X Y Z | accel X Y Z | location LAT LON [ALT] | touch X Y | drag X1 Y1 X2 Y2\n" +
      "mousedrag X1 Y1 X2 Y2 (screen pixels from the bottom left, left button) | " +
      "mic FILE.wav | clipboard [TEXT with \\t \\n] | log | help | quit\n";

    /// <summary>Runs one typed command; returns what it prints.</summary>
    public string Execute(string line)
    {
      line = (line ?? string.Empty).Trim();
      if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
      int sp = line.IndexOf(' ');
      string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
      int eq = arg.IndexOf('=');
      string left = eq < 0 ? arg : arg.Substring(0, eq).Trim(), right = eq < 0 ? string.Empty : arg.Substring(eq + 1).Trim();
      try
      {
        switch (cmd)
        {
          case "screen": return Screen();
          case "click":
            if (Click(arg)) return string.Empty;
            int k = arg.LastIndexOf(' ');
            if (k > 0 && int.TryParse(arg.Substring(k + 1), out int n) && n > 0 && Click(arg.Substring(0, k), n - 1)) return string.Empty;
            return "not found: " + arg + "\n";
          case "type": return eq < 0 ? "usage: type LABEL = VALUE\n" : Type(left, right) ? string.Empty : "no text field after: " + left + "\n";
          case "slide": return eq >= 0 && GUIRecorder.SetSlider(left, Floats(right, 1)[0]) ? Settle() : "no slider after: " + left + "\n";
          case "key": return Key(arg) ? string.Empty : "unknown key: " + arg + "\n";
          case "hold": case "release":
            if (!Enum.TryParse(arg, true, out KeyCode held)) return "unknown key: " + arg + "\n";
            if (cmd == "hold") Input.Held.Add(held); else Input.Held.Remove(held);
            return Settle();
          case "scroll": return GUIRecorder.Scroll(Floats(arg, 1)[0]) ? Settle() : "no scroll view\n";
          case "frames": Frame(arg.Length == 0 ? 1 : int.Parse(arg, CultureInfo.InvariantCulture)); return string.Empty;
          case "compass":
            float deg = Floats(arg, 1)[0];
            Input.compass.trueHeading = Input.compass.magneticHeading = deg;
            Input.compass.timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;   // seconds since 1970, as Unity gives it
            return Settle();
          case "gravity": { float[] v = Floats(arg, 3); Input.gyro.gravity = new Vector3(v[0], v[1], v[2]); return Settle(); }
          case "accel":
          {
            float[] v = Floats(arg, 3);
            Input.accelerationEvents = new[] { new AccelerationEvent { acceleration = new Vector3(v[0], v[1], v[2]), deltaTime = Time.deltaTime } };
            return Settle();
          }
          case "location":
          {
            float[] v = Floats(arg, 2);
            Input.location.isEnabledByUser = true;
            Input.location.lastData = new LocationInfo { latitude = v[0], longitude = v[1], altitude = v.Length > 2 ? v[2] : 0, horizontalAccuracy = 5, verticalAccuracy = 5,
              timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 };
            return Settle();
          }
          case "touch": { float[] v = Floats(arg, 2); Touches(T(TouchPhase.Began, v[0], v[1]), T(TouchPhase.Ended, v[0], v[1])); return string.Empty; }
          case "mousedrag":
          {
            float[] v = Floats(arg, 4);
            GUIRecorder.MouseDrag(new Vector2(v[0], UnityEngine.Screen.height - v[1]), new Vector2(v[2], UnityEngine.Screen.height - v[3]));
            return Settle();
          }
          case "drag":
          {
            float[] v = Floats(arg, 4);
            var steps = new List<Touch[]> { T(TouchPhase.Began, v[0], v[1]) };
            for (int i = 1; i <= 5; i++) steps.Add(T(TouchPhase.Moved, v[0] + (v[2] - v[0]) * i / 5, v[1] + (v[3] - v[1]) * i / 5, (v[2] - v[0]) / 5, (v[3] - v[1]) / 5));
            steps.Add(T(TouchPhase.Ended, v[2], v[3]));
            Touches(steps.ToArray());
            return string.Empty;
          }
          case "mic":
            if (!File.Exists(arg)) return "no file: " + arg + "\n";
            Microphone.WavFile = Path.GetFullPath(arg);
            return string.Empty;
          case "clipboard":
            if (arg.Length == 0) return GUIRecorder.Clipboard + "\n";
            GUIRecorder.Clipboard = arg.Replace("\\t", "\t").Replace("\\n", "\r\n");   // typed \t and \n: a table as a spreadsheet copies it
            return string.Empty;
          case "log": return Engine.Errors.Count == 0 ? "(no errors)\n" : string.Join("\n", Engine.Errors) + "\n";
          case "help": return Help;
          case "quit": case "exit": quit = true; return string.Empty;
          default: return "unknown command: " + cmd + " (help lists them)\n";
        }
      }
      catch (FormatException e) { return cmd + ": " + e.Message + "\n"; }
    }

    /// <summary>Ends the program as Unity does: OnApplicationQuit, then the scene is torn down (RPackage's handler ends the process).</summary>
    public void Quit()
    {
      Console.Out.Flush();
      Engine.Quit();
    }

    /// <summary>Ends the scene without ending the process (RPackage.OnApplicationQuit would), so a test can start again:
    /// the tabs' EndGui saves them as quitting does, then every GameObject is destroyed.</summary>
    public void Close()
    {
      if (Pkg != null && Pkg.tabs != null)
        foreach (RTab t in Pkg.tabs.ToArray()) try { t.EndGui(); } catch (Exception e) { Debug.LogException(e); }
      foreach (GameObject g in roots.Concat(Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)).Distinct().ToArray())
        Object.DestroyImmediate(g);
      Engine.QuitRequested = false; Input.Held.Clear();
    }
  }
}
