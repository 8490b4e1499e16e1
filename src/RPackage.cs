/*
 * Serves as the root tab of the program. Start records the instance in the static This, sizes the
 * window, and picks which scene tabs to attach from the Package value. It then calls StartGui,
 * which indexes the tabs, starts them and afterwards calls Loaded on each. Every frame, OnGUI
 * draws the package, each child tab and the status bar, while Update records the mouse button;
 * both return early while the GPU tab reports it is busy. Static helpers reach the live instance
 * through This or RTab.Pkg, so they depend on Start having run. The class also holds helpers that
 * stretch prefabs into lines, arrows and spheres, file upload to disk or over the project TCP
 * link, clipboard access, a generated chirp sound, and developer routines that scan or rewrite
 * RAtt attributes in source files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LorriMex;
using UnityEngine;
using U = LorriMex.U;

/// <summary>
/// The Name value here matches the Name that Start assigns at run time.
/// </summary>
[RAtt(ERAtt.Name, "Pkg")]
[Serializable]
public class RPackage : RTab
{
  /// <summary>
  /// Unity layer indices. 0, 1, 2 and 4 are the engine's built-in layers and 8 to 13 are project
  /// layers; DrawLine, DrawLinePrefab and DrawSphere take one of these as their layer argument.
  /// </summary>
  public const int defaultLayer = 0;
  public const int transparentFX_Layer = 1;
  public const int ignoreRaycastLayer = 2;
  public const int WaterLayer = 4;
  public const int terrainLayer = 8;
  public const int panelLayer = 9;
  public const int pointLayer = 10;
  public const int lineLayer = 11;
  public const int personLayer = 12;
  public const int vehicleLayer = 13;
  public ERUpgrade Upgrade;
  [HideInInspector]
  public bool UseLocalFiles = true;
  public ERPackage  Package;
  [HideInInspector]
  public string  currentVersion;
  /// <summary>
  /// Cache for IsGenuine: -1 means not yet checked, after which it holds 1 or 0.
  /// </summary>
  public int    genuine = -1;
  public Texture2D Info, Warning, Error;
  /// <summary>
  /// Assigned in Start only for the soil nail packages, from the object named USnap.
  /// </summary>
  public static USnap LSnap;
  public RSurface  surface;
  public GPU       gpu;
  public Terrain   terrain, terrain2;
  public GameObject DaylightSimpleWater;
  public GameObject SoilNail;
  public GameObject DrillHole;
  public GameObject Rebar;
  public GameObject Nut;
  public USnap_Soil_Points SoilPoints;
  public bool isRunningSupportDesignSearch = false;
  [HideInInspector]
  public RChronograph      chronograph;
  [HideInInspector]
  public bool mouseOverControl=false;

  public static GameObject Briririx;
  public static GameObject Materials;
  public static GameObject SlopeSection;
  public static GameObject Snap;
  public static GameObject Subsurface;
  public static GameObject Truck;
  public GUISkin TabGuiSkin;
  public GUIStyle guiStyle;
  public static GUIStyle GuiStyle;
  /// <summary>
  /// Set as the first step of Start. DrawArrow, DrawSphere and DrawLine read their prefabs through
  /// it, so these helpers need Start to have run.
  /// </summary>
  public static RPackage This;
  public static float ControlPadding;
  public static float ControlHeight;
  public float controlPadding = 5;
  public float controlHeight  = 22;

  public Material Arial3DFontMaterial;
  public Material Greek3DFontMaterial;
  public Font ArialFont_12;
  public Font ArialFont_16;
  public Font ArialFont_30;
  public Font GreekFont_12;
  public Font GreekFont_16;
  public Font GreekFont_30;
  public static List<GameObject> GameObjects;
  public GameObject characterController;
  public GameObject  mainCamera;
  public GameObject  cameraPlanView;
  public GameObject  cameraPanelView;
  [HideInInspector]
  public bool enable_cameraPanelView = true;
  [HideInInspector]
  public RSE_CameraRotator cameraRotator;
  [HideInInspector]
  public RSE_CameraWalker  cameraWalker;

  public GameObject Cylinder;
  public GameObject Arrow2;
  public GameObject Sphere;
  public GameObject SelectedSphere;
  public static bool isFree=false;
  public static bool IsLoading =false;
  public static bool testing=false;
  /// <summary>
  /// Chunk size in bytes that Upload uses for both the disk and the network path.
  /// </summary>
  public static int  maxPacketSize=1000;
  /// <summary>
  /// 1048576 bytes is 1 MiB.
  /// </summary>
  public static int  TcpBufferSize=1048576;

  private int toolbarInt = 0;
  [HideInInspector]
  public Event currentEvent;
  [HideInInspector]
  public bool ApplicationQuit = false;
  public bool useUndoRedo=false;
  private bool leftMouseClick, leftMouse0;
  private Vector3 clickP;
  public RDebug debug;
  [HideInInspector]
  public RProject_Select tcp;
  public static System.Reflection.PropertyInfo ClipboardPropertyInfo;
  private static REntry _focusedEntry = null;
  [HideInInspector]
  public RProject        Project;
  [HideInInspector]
  public string          updateUrl;
  public GameObject      PlaneScreen, PlaneScreenBack;
  /// <summary>
  /// Read index into chirpSignal for OnAudioRead; OnAudioSetPosition replaces it on a seek.
  /// </summary>
  public int             position = 0;
  /// <summary>
  /// Built lazily by the first PlayChirp call and reused afterwards.
  /// </summary>
  private float[]        chirpSignal;
  [HideInInspector]
  public List<string>    undoFiles = new List<string>();
  [HideInInspector]
  public int             UndoI = 1;
  /// <summary>
  /// True from the start of Start until after StartGui has run for every tab.
  /// </summary>
  public static bool InStart = false;
  public static Vector2 GuiPnt = Vector2.zero;
  /// <summary>
  /// Volatile, so reads and writes from other threads are not cached.
  /// </summary>
  public static volatile bool isTcp = false;
  /// <summary>
  /// Set for the duration of an Upload; a second call during an upload only logs a warning and
  /// still proceeds.
  /// </summary>
  public static bool Uploading = false;
  /// <summary>
  /// Fallback values for the English and Chinese properties, used when no project language object
  /// is reachable.
  /// </summary>
  private bool english=true;
  private bool chinese = false;

  /// <summary>
  /// Deletes backup folders in order: first the one with no number, then 1 to 20. The scan stops at
  /// the first missing folder, so a gap ends it; for example, if Backup and Backup1 exist but
  /// Backup2 does not, Backup3 is left in place. Upgrade log XML files are then deleted by pattern.
  /// </summary>
  private void DeleteBackups() {
    for (int i = 0; i <= 20; i++) {
      // For i = 0 both branches give an empty suffix, so the first folder has no number.
      string path = "C:\\Users\\dorritia\\Documents\\Unity\\RSE\\Backup" + (i == 0 ? string.Empty : string.Empty + i) + "\\";
      if (path.Exists()) {
        LorriMex.RFile.DeleteDirectory(path);
      }
      else {
        break;
      }
    }
    LorriMex.RFile.Delete("C:\\Users\\dorritia\\Documents\\Unity\\RSE\\", "UpgradeLog*.XML");
  }

  /// <summary>
  /// Links an existing tab. Unlike the overload that takes a name, it neither sets RTab.Pkg nor
  /// calls GetNameAndDescription.
  /// </summary>
  public void AddTab(RTab tab) {
    tabs.Add(tab);
    tab.ParentTab = this;
  }

  /// <summary>
  /// Quits when Escape is released. Inside the Unity editor Application.Quit does nothing; in a
  /// build, OnApplicationQuit then runs its cleanup.
  /// </summary>
  public override void LateUpdate() {
    base.LateUpdate();
    if (Input.GetKeyUp(KeyCode.Escape)) {
      Application.Quit();
    }
  }
  /// <summary>
  /// Requires an active scene object with this name. GameObject.Find returns null otherwise, and
  /// dereferencing that result throws. RTab.Pkg is set before the tab reads its name and
  /// description, and the tab is appended last so its index is tabs.Count - 1.
  /// </summary>
  public RTab AddTab(string name, Type type) {
    RTab tab = GameObject.Find(name).GetComponentInChildren(type) as RTab;
    RTab.Pkg = This;
    tab.GetNameAndDescription();
    tabs.Add(tab);
    tab.ParentTab=this;
    return tab;
  }
  /// <summary>
  /// Fills the map with a 5 x 5 grid of heights. x = (i - 2) * 20 spans -40 to 40 and y = (j + 10)
  /// * 20 spans 200 to 280, so Z[0][0] is stored at (-40, 200). The map is then sampled on a
  /// half-cell lattice, and both the per-point log and the tab-separated table are written.
  /// </summary>
  public RMap GetTestMap() {
    RMap map=new RMap();
    float[][] Z = new float[][] { new float[5] {1940.51f, 1938.305f, 1936.587f, 1934.729f, 1933.054f},
                                  new float[5] {1940.396f, 1937.973f, 1935.436f, 1933.221f, 1931.506f},
                                  new float[5] {1940.335f, 1937.866f, 1934.778f, 1932.397f, 1930.47f},
                                  new float[5] {1939.963f, 1937.646f, 1934.584f, 1932.146f, 1929.879f},
                                  new float[5] {1938.005f, 1936.992f, 1934.466f, 1931.987f, 1929.329f}};
    for(int i=0; i<5; i++) {
      for (int j = 0; j < 5; j++) {
        float x = (i - 2) * 20f;
        float y = (j + 10) * 20f;
        map.SetInput(new float[] {x, y}).WithOutput(new float[] {Z[i][j]});
      }
    }
    string s = "\r\n";
    float inc = 0.5f;
    // Steps of 0.5 from 0 to 4 are exact in float, so each axis gives 9 values and 81 points in
    // total; these are mapped back into grid coordinates below.
    for (float x = 0; x <= 4f; x += inc) {
      for (float y = 0; y <= 4f; y += inc) {
        float x1 = (x - 2f) * 20f;
        float y1 = (y + 10f) * 20f;
        s += "\t" + map.SetInput(new float[] {x1, y1}).Outputs[0];
        RBase.Write("x1 = ", x1, ", y1 = ", y1, ", z = ", map.SetInput(new float[] { x1, y1 }).Outputs[0]);
      }
      s += "\r\n";
    }
    RBase.Write(s);
    return map;
  }
  /// <summary>
  /// Starts the annealing search at (0, 0) with a step of 1 per value, 10000 iterations,
  /// temperature 1 and a change factor of 0.9, scores candidates with Anneal, and then logs the
  /// best score, values and settings that were found.
  /// </summary>
  public void TestAnneal() {
    RAnnealIterationSearch search = new RAnnealIterationSearch();
    float[] startVals = new float[2];
    float[] valueChanges = new float[2] { 1f, 1f };
    int iterations = 10000;
    float startTemperature = 1;
    float startTemperatureChange = 0.9f;
    search.Search(startVals, valueChanges, iterations, startTemperature, startTemperatureChange, Anneal);
    RBase.W(new { search.BestScore }, ", vals = ", search.BestVals);
    RBase.W(new { search.BestTemperature });
    RBase.W(new { search.BestTemperatureChange });
    RBase.W(new { search.BestIterationCount });
  }
  /// <summary>
  /// The score is a product, so it reaches zero when either value hits its target, not only when
  /// both do. At the start point (0, 0) it is 0.67 * 0.89 * 100000 = 59630.
  /// </summary>
  public float Anneal(float[] x) {
    return (x[0] - 0.67f).Abs() * (x[1] - 0.89f).Abs() * 100000f;
  }

  public bool IsGenuine {
    get {
      // 1=Genuine, 0=Not
      if (genuine == -1) {
        // The value is 0 only when the check is available and it reports not genuine; a platform
        // with no check counts as genuine.
        genuine = !(Application.genuineCheckAvailable && !Application.genuine) ? 1 : 0;
      }
      return genuine == 1;
    }
  }
  /// <summary>
  /// Builds a tab-separated table with one row per RAtt attribute found in the .cs files of three
  /// source folders. Each row holds a running number, the relative file, the class or entry name,
  /// the English and Chinese names and the English and Chinese descriptions, and the table is
  /// written to Translation.txt beside the executable. TestApplyTranslation reads the edited copy
  /// of this layout back.
  /// </summary>
  private void TestTranslate() {
    string dir = "C:\\Users\\dorritia\\Documents\\Unity4\\RSE\\Assets\\Standard Assets\\RPackage\\";
    string[] fs = {"RProject", "Surface", "USnap"};
    StringBuilder sb = new StringBuilder();
    sb.AppendTabLine("#", "file", "var", "Name", "名字", "Description", "描述");
    int I = 1;
    foreach (string str in fs) {
      string dir1 = dir + str + "\\";
      string[] files = RFile.GetFiles(dir1, "*.cs");
      foreach (string file in files) {
        string s = System.IO.File.ReadAllText(file);
        while (s.Contains("RAtt(")) {
          // The text from the start of the line to the '[' before RAtt; a // there means the
          // attribute is commented out and produces no row.
          string str1 = s.Before("RAtt(").BeforeLast("[").AfterLast("\r\n");
          bool comment = str1.Contains("//");
          string z = s.Between("RAtt(", ")]");
          // Moves s past this attribute so the next iteration finds the next one, and the loop
          // ends once no RAtt remains.
          s = s.After("RAtt(").After(")]");
          if (!comment) {
            string str2 = z.Contains("ERAtt.Name, \"") ? z.Between("ERAtt.Name, \"", "\"") : null;
            string str3 = z.Contains("ERAtt.NameChinese, \"") ? z.Between("ERAtt.NameChinese, \"", "\"") : null;
            string str4 = z.Contains("ERAtt.Description, \"") ? z.After("ERAtt.Description, \"").BeforeExcluding("\"", "\\\"") : null;
            string str5 = z.Contains("ERAtt.DescriptionChinese, \"") ? z.After("ERAtt.DescriptionChinese, \"").BeforeExcluding("\"", "\"") : null;
            // The attribute belongs to whichever of "class" or "REntry" appears first after it.
            // Only one of the two blocks below can match, and neither matches when both words are
            // absent.
            int iClass = s.IndexOf("class"); bool hasClass = iClass >= 0;
            int iEntry = s.IndexOf("REntry"); bool hasEntry = iEntry >= 0;
            if ((hasClass && hasEntry && iClass < iEntry) || (hasClass && (!hasEntry))) {
              // The class name is the text between "class " and the next space.
              string s1 = s.Between("class ", " ");
              if (str2 == null) {
                str2 = s1;
              }
              sb.AppendTabLine(I, file.After(dir), s1, str2, str3, str4, str5);
              I++;
            }
            if ((hasClass && hasEntry && iEntry < iClass) || (!hasClass && hasEntry)) {
              // The entry name is taken from after REntry and the following space up to the
              // semicolon, so "REntry Width;" gives Width.
              string s1 = s.After("REntry").After(" ").Before(";");
              if (str2 == null) {
                str2 = s1;
              }
              sb.AppendTabLine(I, file.After(dir), s1, str2, str3, str4, str5);
              I++;
            }
          }
        }
      }
    }
    System.IO.File.WriteAllText(RFile.ExePath + "Translation.txt", sb.ToString());
  }
  /// <summary>
  /// Reads Translated.txt, whose columns are: 0 number, 1 relative file, 2 name, 3 English name, 4
  /// Chinese name, 5 English description, 6 optional Chinese description. Each source file is
  /// rebuilt with each attribute's arguments replaced by the translated ones, and the result is
  /// written under a separate translation folder as UTF-32.
  /// </summary>
  private void TestApplyTranslation() {
    string dir = "C:\\Users\\dorritia\\Documents\\Unity4\\RSE\\Assets\\Standard Assets\\RPackage\\";
    string[] fs = new string[]{"RProject", "Surface", "USnap"};
    string[] transLines = System.IO.File.ReadAllLines(RFile.ExePath + "Translated.txt");
    string[][] trans = new string[transLines.Length - 1][];
    for (int i = 1; i < transLines.Length; i++) {
      trans[i - 1] = transLines[i].Split("\t");
    }
    foreach (string str in fs) {
      string dir1 = dir + str + "\\";
      string[] files = RFile.GetFiles(dir1, "*.cs");
      foreach (string file in files) {
        string filename = file.After(dir);
        // Lazy query, so it is re-evaluated each time the name lookups below run it.
        IEnumerable<string[]> trans1 = from e in trans where e[1] == filename select e;
        string s = System.IO.File.ReadAllText(file);
        StringBuilder sb = new StringBuilder();
        // The for-loop increment appends ")]" after each attribute, restoring the closing text
        // that s.After(")]") consumed.
        for (; s.Contains("RAtt("); sb = sb.Append(")]")) {
          string str1 = s.Before("RAtt(").BeforeLast("[").AfterLast("\r\n");
          bool comment = str1.Contains("//");
          sb = sb.Append(s.BeforeIncluding("RAtt("));
          string z = s.Between("RAtt(", ")]");
          // Removes // comments from the argument text, each up to its line end, so they do not
          // end up in the leftover arguments.
          while (z.Contains("//")) {
            z = z.Before("//") + z.After("//").After("\r\n");
          }
          s = s.After("RAtt(");
          bool done = false;
          // Strips comments from s as well, but only those that come before the attribute's
          // closing ")]", so that the After(")]") below lands on the real closing.
          while (!done) {
            int i1 = s.IndexOf("//");
            int i2 = s.IndexOf(")]");
            if ((i1 > 0) && (i2 > 0) && (i1 < i2)) {
              s = s.Before("//") + s.After("//").After("\r\n");
            }
            else {
              done = true;
            }
          }
          s = s.After(")]");
          if (!comment) {
            string str2 = z.Contains("ERAtt.Name, \"") ? z.Between("ERAtt.Name, \"", "\"") : null;
            string str3 = z.Contains("ERAtt.NameChinese, \"") ? z.Between("ERAtt.NameChinese, \"", "\"") : null;
            string str4 = z.Contains("ERAtt.Description, \"") ? z.BetweenExcluding("ERAtt.Description, \"", "\"", "\\\"") : null;
            string str5 = z.Contains("ERAtt.DescriptionChinese, \"") ? z.BetweenExcluding("ERAtt.DescriptionChinese, \"", "\"", "\"") : null;
            int iClass = s.IndexOf("class"); bool hasClass = iClass >= 0;
            int iEntry = s.IndexOf("REntry"); bool hasEntry = iEntry >= 0;
            if ((hasClass && hasEntry && iClass < iEntry) || (hasClass && (!hasEntry))) {
              string className = s.Between("class ", " ");
              string[] t1 = trans1.Where(e=>e[2] == className).FirstOrDefault();
              if (t1 != null) {
                string enName = t1[3];
                string chName = t1[4];
                string enDescription = t1[5];
                string chDescription = t1.Length > 6 ? t1[6] : null;
                if (str2 == null) {
                  str2 = className;
                }
                string sRAtt = "ERAtt.Name, \"" + enName + "\", ERAtt.Description, \"" + enDescription + "\"\r\n  ";
                // Chinese name and description are written only when they differ from the English
                // ones, which keeps attributes short when a text was left untranslated.
                if (chName != enName) {
                  sRAtt += ", ERAtt.NameChinese, \"" + chName + "\"";
                }
                if (chDescription != enDescription) {
                  sRAtt += ", ERAtt.DescriptionChinese, \"" + chDescription + "\"";
                }
                // Drops the four name and description pairs so that only the other arguments
                // remain; any that remain are appended after the new ones.
                z = RemoveEntries(z, "ERAtt.Name, ", "ERAtt.Description, ", "ERAtt.NameChinese, ", "ERAtt.DescriptionChinese, ");
                if (z.IsNotEmpty()) {
                  sRAtt += "\r\n  ," + z;
                }
                sb = sb.Append(sRAtt);
              }
            }
            if ((hasClass && hasEntry && iEntry < iClass) || ((!hasClass) && hasEntry)) {
              string entryName = s.After("REntry").After(" ").Before(";");
              string[] t1 = trans1.Where(e=>e[2] == entryName).FirstOrDefault();
              // continue still runs the for-loop increment, so the closing ")]" is appended even
              // when no translation row matches.
              if (t1 == null) { continue; }
              string enName = t1[3];
              string chName = t1[4];
              string enDescription = t1[5];
              string chDescription = t1.Length > 6 ? t1[6] : null;
              if (str2 == null) {
                str2 = entryName;
              }
              string sRAtt = "ERAtt.Name, \"" + enName + "\", ERAtt.Description, \"" + enDescription + "\"\r\n    ";
              if (chName != enName) {
                sRAtt += ", ERAtt.NameChinese, \"" + chName + "\"";
              }
              if (chDescription != enDescription) {
                sRAtt += ", ERAtt.DescriptionChinese, \"" + chDescription + "\"";
              }
              z = RemoveEntries(z, "ERAtt.Name, ", "ERAtt.Description, ", "ERAtt.NameChinese, ", "ERAtt.DescriptionChinese, ").Trim();
              if (z.IsNotEmpty()) {
                sRAtt += "\r\n    , " + z;
              }
              sb = sb.Append(sRAtt);
            }
          }
        }
        sb = sb.Append(s);
        string enDir = "C:\\Users\\dorritia\\Documents\\Translation\\RPackage\\";
        string file1 = enDir + filename;
        RFile.CreateDirectory(file1.BeforeLastIncluding("\\"));
        // Written as UTF-32 so that the Chinese text survives regardless of the default encoding.
        System.IO.File.WriteAllText(file1, sb.ToString(), Encoding.UTF32);
      }
    }
  }
  /// <summary>
  /// Removes one key and its quoted value plus the comma after it; escaped \" quotes inside the
  /// value are skipped. For example, with entry "ERAtt.Name, " the text ERAtt.Name, "W", ERAtt.Min,
  /// 0 becomes ERAtt.Min, 0. Text without the entry is returned unchanged.
  /// </summary>
  private string RemoveEntry(string str, string entry) {
    if (str.Contains(entry)) {
      string before = str.Before(entry);
      string after  = str.After(entry);
      after = after.After("\"").AfterExcluding("\"", "\\\"");
      if (after.Contains(",")) {
        after = after.After(",");
      }
      str = before.Trim() + after.Trim();
    }
    return str;
  }
  /// <summary>
  /// Applies RemoveEntry once per key, in the order given.
  /// </summary>
  private string RemoveEntries(string str, params string[] entries) {
    foreach (string entry in entries) {
      str = RemoveEntry(str, entry);
    }
    return str;
  }
  /// <summary>
  /// -1 for either side means the full current screen resolution. The desktop is copied from its
  /// top-left corner through System.Drawing, so the image covers the screen, not just the game
  /// window.
  /// </summary>
  private static System.Drawing.Bitmap GetScreenShot(int w=-1, int h=-1) {
    if (w == -1) {
      w = Screen.currentResolution.width;
    }
    if (h == -1) {
      h = Screen.currentResolution.height;
    }
    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(w, h);
    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap)) {
      graphics.CopyFromScreen(0, 0, 0, 0, bitmap.Size);
    }
    return bitmap;
  }
  /// <summary>
  /// The format is chosen from the lowercased extension after the last dot; any extension other
  /// than png, jpg, tif or bmp saves nothing.
  /// </summary>
  private static void SaveScreenShot(string filename) {
    System.Drawing.Bitmap bitmap = GetScreenShot();
    string extension = filename.AfterLast(".").ToLower();
    switch (extension) {
      case "png":
        bitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
        break;
      case "jpg":
        bitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
        break;
      case "tif":
        bitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Tiff);
        break;
      case "bmp":
        bitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);
        break;
    }
  }
  public void GoogleMap() {
    StartCoroutine(GoogleMap_Coroutine());
  }
  /// <summary>
  /// Opens a fixed map page in the browser, waits one second for it to appear, logs the screen and
  /// window sizes, and then saves a full-screen JPEG into a fixed folder.
  /// </summary>
  public IEnumerator GoogleMap_Coroutine() {
    string url = "https://maps.google.com/maps?ll=45.123456,-100.654321&t=h&z=21&output=embed";
    Application.OpenURL(url);
    yield return new WaitForSeconds(1f);
    RBase.W("Screen resolution: w = ", Screen.currentResolution.width, ", h = ", Screen.currentResolution.height);
    RBase.W("Window resolution: w = ", Screen.width, ", h = ", Screen.height);
    string path = "D:\\Digital Elevation Models\\";
    SaveScreenShot(path + "screenshot.jpg");
  }
  /// <summary>
  /// Writes "Hello" to test.txt under Application.persistentDataPath, which is the per-app writable
  /// folder on Android.
  /// </summary>
  public void TestAndroidFileIO() {
    string fileName = Application.persistentDataPath + "/test.txt";
    RBase.W(new { fileName });
    RSaveStream saveStream = new RSaveStream(fileName);
    saveStream += "Hello";
    saveStream.Close();
    saveStream = null;
  }
  public void TestTetra() {
  }

  /// <summary>
  /// The order of steps matters. This and RTab.Pkg must be set before tabs are added, tabs must be
  /// added before StartGui indexes them, and InStart stays true until StartGui has finished.
  /// </summary>
  public void Start() {
    This = this; U.SetToSI(); Name = "Pkg"; InStart = true;
    if (Package == ERPackage.SNAP_2013) {
      // The window size is fixed for SNAP_2013; other packages get 80 percent of the screen, so
      // 1920 x 1080 gives 1536 x 864.
      Screen.SetResolution(1255, 670, false);
    }
    else {
      Screen.SetResolution((Screen.currentResolution.width * .8f).Round(), (Screen.currentResolution.height * .8f).Round(), false);
    }
    if (Package == ERPackage.LSnap || Package == ERPackage.SNAP_2 || Package == ERPackage.SNAP3
        || Package == ERPackage.Signal || Package == ERPackage.Server) {
      isFree = true;
    }
    DeleteBackups();
    ResetTabMenu();
    GameObject obj = GameObject.Find("RProject");
    // tcp stays null when the scene has no RProject object, and Upload and OnApplicationQuit check
    // for that.
    tcp = (obj == null) ? null : obj.GetComponentInChildren<RProject_Select>();
    if (tabs == null) { tabs = new List<RTab>(); }
    cameraPlanView.Active(false);

    // Only these two packages set a version here; the others keep whatever value was serialized.
    switch (Package) {
      case ERPackage.SNAP_2013:
        currentVersion = "1.032 2016/11/30";
        break;
      case ERPackage.SNAP3: currentVersion = "1.000 2013/03/06"; break;
    }

    switch (Package) {
      case ERPackage.Signal:
        AddTab("Signal", typeof(RSignal));
        AddTab("Annealing", typeof(Annealing));
        break;
      case ERPackage.Android_Compass:
        AddTab("Brunton", typeof(RCompass_Brunton));
        break;
      case ERPackage.Android_BowSight:
        AddTab("BowSight_Sight",   typeof(RBowSight_Sight));
        AddTab("BowSight_Info",    typeof(RBowSight_Info));
        AddTab("BowSight_Wind",    typeof(RBowSight_Wind));
        AddTab("Debug",            typeof(RDebug));
        break;
      case ERPackage.Android_Chronograph_Free:
      case ERPackage.Android_Chronograph_Pro:
        AddTab("Chronograph_Help",          typeof(RChronograph_Help));
        AddTab("Chronograph_Wind",          typeof(RChronograph_Wind));
        AddTab("Chronograph_Temperature",   typeof(RChronograph_Temperature));
        AddTab("Chronograph_Distance",      typeof(RChronograph_Distance));
        chronograph = AddTab("Chronograph", typeof(RChronograph)) as RChronograph;
        AddTab("Chronograph_Arrow_Tab",     typeof(RChronograph_Arrow_Tab));
        break;
      case ERPackage.Android_01:
        AddTab("System", typeof(RSystem));
        AddTab("Compass", typeof(RCompass));
        AddTab("Acceleration", typeof(RAcceleration));
        AddTab("Gyro", typeof(RGyro));
        // Applies to the Gyro tab, since it is the last one added at this point.
        tabs[tabs.Count - 1].SelectionChanged(false);
        AddTab("Proximity", typeof(RProximity));
        AddTab("GPS", typeof(RGps));
        AddTab("Barometer", typeof(RBarometer));
        AddTab("Vibrate", typeof(RVibrate));
        AddTab("Mic", typeof(RMic));
        AddTab("Spk", typeof(RSpk));
        AddTab("Camera", typeof(RCamera));
        AddTab("Video", typeof(RVideo));
        AddTab("RGB Light", typeof(RRgbLight));
        AddTab("S Pin", typeof(RSPin));
        AddTab("Battery", typeof(RBattery));
        break;
      case ERPackage.SNAP_2:
      case ERPackage.LSnap:
      case ERPackage.USnap:
      case ERPackage.ArmorMax_Design_Tool:
      case ERPackage.SNAP_2013:
      case ERPackage.SNAP3:
        if (tabs == null) { tabs = new List<RTab>(); }
        // These packages require the RProject object found above, because obj is used here without
        // a null check.
        AddTab(obj.GetComponentInChildren<RProject>());
        LSnap = GameObject.Find("USnap").GetComponentInChildren<USnap>();
        LSnap.Name = "USnap";
        // The default name and description stay in place for USnap and SNAP3; the branches below
        // replace them for the other packages.
        LSnap.Description = "Ultimate Soil Nail Analysis Program (click tab to hide or show user interface)";
        if (Package == ERPackage.ArmorMax_Design_Tool) {
          LSnap.Name = "ArmorMax";
          LSnap.Description = "ArmorMax Design Tool (click tab to hide or show user interface)";
        }
        else if (Package == ERPackage.SNAP_2) {
          LSnap.Name = "SNAP";
          LSnap.Description = "Soil Nail Analysis Program (click tab to hide or show user interface)";
        }
        else if (Package == ERPackage.SNAP_2013) {
          LSnap.Name = "SNAP_2013";
          LSnap.Description = "Soil Nail Analysis Program 2013";
        }
        else if (Package == ERPackage.LSnap) {
          LSnap.Name = "LSNAP";
          LSnap.Description = "Launched Soil Nail Analysis Program";
        }
        AddTab(LSnap);
        if (Package == ERPackage.SNAP_2 || Package == ERPackage.SNAP_2013 || Package == ERPackage.USnap) {
          AddTab(GameObject.Find("SnapTest").GetComponentInChildren<SnapTest>());
        }
        if (Package == ERPackage.SNAP3) { gpu = AddTab("GPU", typeof(GPU)) as GPU; }
        break;
      case ERPackage.GSE:
        AddTab(obj.GetComponentInChildren<RProject>());
        AddTab("SlopeSection", typeof(Module_SlopeSection));
        AddTab("Subsurface", typeof(Module_Subsurface));
        AddTab("Briririx", typeof(Module_Briririx));
        AddTab("Truck", typeof(Module_Truck));
        AddTab("DEM", typeof(Module_DEM));
        surface = AddTab("Surface", typeof(RSurface)) as RSurface;
        AddTab("Materials", typeof(Module_Materials));
        AddTab("SNProof", typeof(SNProof));
        break;
      case ERPackage.Rockery:
        AddTab("Rockery", typeof(Module_Rockery));
        break;
      case ERPackage.BookReader:
        AddTab("BookReader", typeof(Module_BookReader));
        break;
      case ERPackage.Chat:
        AddTab("Chat", typeof(Module_Chat));
        break;
      case ERPackage.StartUp:
        AddTab("StartUp", typeof(Module_StartUp));
        break;
      case ERPackage.Server:
        if (tabs == null) { tabs = new List<RTab>(); }
        AddTab(obj.GetComponentInChildren<RProject>());
        AddTab(GameObject.Find("Server").GetComponentInChildren<Server>());
        break;
    }
    if (mainCamera != null) {
      cameraRotator = mainCamera.GetComponent<RSE_CameraRotator>();
    }
    if (characterController != null) {
      cameraWalker = characterController.GetComponent<RSE_CameraWalker>();
    }
    // Project files live in a folder named after the package, under the work path.
    RFile.ProjectPath = RFile.WorkPath + This.Package.Name() + "/";

    StartGui();
    InStart = false;
    // Runs after SI units were set at the top of Start and after the GUI has started, so
    // conversion to US units happens last.
    if (U.LoadUS) { RTab.Pkg.ConvertToUS(); }
  }

  /// <summary>
  /// Every tab receives its index and StartGui before any tab receives Loaded, so Loaded can rely
  /// on all tabs having started. RebuildGui is then set to request a fresh layout.
  /// </summary>
  public override void StartGui() {
    GetNameAndDescription();
    for(int i = 0; i < tabs.Count; i++) {
      RTab tab = tabs[i];
      if (tab != null) {
        tab.enabled = true;
        tab.tabIndex = i;
        tab.StartGui();
      }
    }
    foreach (RTab tab in tabs) {
      tab.Loaded();
    }
    RebuildGui = true;
  }

  private void OnGUI() {
    // While the GPU tab is running, no GUI is drawn at all.
    if (gpu != null && gpu.gpu_IsRunning) { return; }
    mouseOverControl = false;
    currentEvent = Event.current;
    DrawGui();
    if (tabs != null) {
      foreach (RTab tab in tabs) {
        tab.UpdateGui();
      }
    }
    // A named 1 x 1 text field drawn off screen gives focusedEntry a control to move focus to.
    // When that field holds focus and the event was already used, the event's type is set back to
    // KeyDown.
    GUI.SetNextControlName("unfocus");
    GUI.TextField(new Rect(-100, -100, 1, 1), " ");
    if ((GUI.GetNameOfFocusedControl() == "unfocus") && currentEvent.type == EventType.Used) {
      currentEvent.type = EventType.KeyDown;
    }
    ShowStatusBar();
  }
  public UnityEngine.Object RInstantiate(UnityEngine.Object obj) {
    return UnityEngine.Object.Instantiate(obj);
  }
  public float panelTextHeight {
    // Panel text height is the panel camera's distance in front of z = 0; a camera at z = -10
    // gives 10.
    get { return -cameraPanelView.transform.position.z; }
  }
  /// <summary>
  /// Stretches a cylinder between p1 and p2. The object passed in is reused, or a new one is
  /// created when it is null. The y scale is half the distance, so a mesh two units long along its
  /// local up spans exactly from p1 to p2; for example, p1 = (0, 0, 0) and p2 = (0, 4, 0) give a y
  /// scale of 2 at local position (0, 2, 0).
  /// </summary>
  public GameObject DrawLine(GameObject gameObject, Transform parent, V3 p1, V3 p2, float thickness, Color color, int layer) {
    // When the points are equal or the thickness is zero, the object is returned untouched, which
    // may be null.
    if (p1.Equals(p2) || thickness == 0f) {
      return gameObject;
    }
    V3 v = (p2 + p1) / 2f;
    if (gameObject == null) {
      gameObject = UnityEngine.Object.Instantiate(This.Cylinder);
      gameObject.name = "Line";
    }
    gameObject.transform.parent = parent;
    float distance = p1.Distance(p2);
    gameObject.transform.localScale = (new V3(thickness, distance, thickness) / 2f);
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, p2 - p1);
    gameObject.transform.localPosition = v;
    // Reading Renderer.material gives each line its own material copy, so the color change affects
    // only this line.
    gameObject.GetComponent<Renderer>().material.color = color;
    gameObject.layer = layer;
    return gameObject;
  }
  public static GameObject DrawLinePrefab(GameObject gameObject, GameObject prefab, string name, Transform parent, V3 p1, V3 p2, float thickness, Color color, int layer) {
    if (p1.Equals(p2) || thickness == 0f) {
      return gameObject;
    }
    V3 v = (p2 + p1) / 2f;
    if (gameObject == null) {
      gameObject = UnityEngine.Object.Instantiate(prefab);
    }
    gameObject.transform.parent = parent;
    float distance = p1.Distance(p2);
    gameObject.transform.localScale = (new V3(thickness, distance, thickness) / 2f);
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, p2 - p1);
    gameObject.transform.localPosition = v;
    gameObject.GetComponent<Renderer>().material.color = color;
    gameObject.layer = layer;
    gameObject.name = name;
    gameObject.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, distance / thickness));
    return gameObject;
  }
  /// <summary>
  /// Reuses or creates an Arrow2 instance, parents it, places it between the two points with
  /// MoveArrowTo and makes it active.
  /// </summary>
  public static GameObject DrawArrow(GameObject gameObject, Transform parent, V3 p0, V3 p1) {
    if (gameObject == null) {
      gameObject = UnityEngine.Object.Instantiate(This.Arrow2);
    }
    gameObject.transform.parent = parent;
    gameObject = gameObject.MoveArrowTo(p0, p1).Active(true);
    return gameObject;
  }
  public GameObject DrawSphere(GameObject gameObject, Transform parent, V3 c, float r, Color color, int layer) {
    if (gameObject == null) {
      gameObject = UnityEngine.Object.Instantiate(This.Sphere);
      gameObject.name = "Sphere";
    }
    gameObject.transform.parent = parent;
    gameObject.transform.localScale = new V3(r.Max(new float[1]));
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.localPosition = c;
    gameObject.GetComponent<Renderer>().material.color = color;
    gameObject.layer = layer;
    // The collider is switched on only for layers other than Default; on layer 0 it keeps the
    // prefab's setting.
    if (layer != 0) {
      gameObject.GetComponent<Collider>().enabled = true;
    }
    return gameObject;
  }
  private void OnApplicationQuit() {
    // Guards against running twice, so the cleanup and the Disconnect message happen once.
    if (ApplicationQuit) return;
    ApplicationQuit = true;
    // Deletes temporary settings files, calls EndGui on each tab and sends Disconnect over a live
    // connection. Any exception is swallowed so that the process kill below always runs.
    try {
      LorriMex.RFile.Delete(LorriMex.RFile.ProjectPath, "##*.settings");
      if (tabs != null) {
        foreach (RTab tab in tabs) {
          tab.EndGui();
        }
      }
      if (tcp != null) {
        if (tcp.IsConnected) {
          tcp.Connect();
          tcp.w += "Disconnect";
          tcp.w.Flush();
          tcp.UpdateGui();
        }
      }
    }
    catch (Exception) {
    }
    // Kill ends the process at once, without waiting for the engine's normal shutdown.
    System.Diagnostics.Process.GetCurrentProcess().Kill();
  }
  public bool LeftMouse() {
    return Input.GetMouseButton(0);
  }
  public bool RightMouse() {
    return Input.GetMouseButton(1);
  }
  public void Update() {
    if (gpu != null && gpu.gpu_RunUpdate()) { return; }
    // Records the button as 0 for left, 1 for right or 2 for middle, in that priority, or -1 when
    // none is held.
    RBase.mouseButton = Input.GetMouseButton(0) ? 0 : Input.GetMouseButton(1) ? 1 : Input.GetMouseButton(2) ? 2 : -1;
  }

  /// <summary>
  /// Looks up a tab by its tabName. An exact match among the children returns at once. A child
  /// whose name is a prefix of tabStr is searched instead, and its result is returned even when it
  /// is null, so no later sibling is tried. Tabs held in REntryList fields are searched the same
  /// way afterwards.
  /// </summary>
  private RTab FindTab(RTab thisTab, string tabStr) {
    foreach (RTab tab2 in thisTab.tabs) {
      if (tabStr == tab2.tabName) {
        return tab2;
      }
      if (tabStr.StartsWith(tab2.tabName)) {
        return FindTab(tab2, tabStr);
      }
    }
    if (thisTab.EntryFields != null) {
      foreach (REntryList list in from a in thisTab.EntryFields
                                  where a.FieldType == typeof(REntryList)
                                  select a.GetValue(thisTab) as REntryList) {
        if (list != null) {
          foreach (RTab tab2 in list.Items) {
            if (tabStr == tab2.tabName) {
              return tab2;
            }
            if (tabStr.StartsWith(tab2.tabName)) {
              return FindTab(tab2, tabStr);
            }
          }
        }
      }
    }
    return null;
  }
  public string Debug {
    // Each value is appended to the debug tab's text followed by a space; without a debug tab, the
    // value is dropped.
    set {
      if (debug != null) {
        debug.Text.v += value + " ";
      }
    }
  }
  public void ClearDebug() {
    if (debug != null) {
      debug.Text.v = string.Empty;
    }
  }
  /// <summary>
  /// Serializes the string with RSaveStream and sends the resulting bytes through the byte
  /// overload.
  /// </summary>
  public static void Upload(string filename, string s) {
    RSaveStream save = new RSaveStream(); save.WriteString(s); byte[] bytes = save.Bytes; save.Close(); save = null;
    Upload(filename, bytes);
  }
  /// <summary>
  /// Sends the bytes in chunks of maxPacketSize with a flush after each, so 2500 bytes go out as
  /// 1000, 1000 and 500. The disk path needs a non-empty filename. The network path needs a
  /// connected tcp, a valid key and a selected project, and otherwise sends nothing.
  /// </summary>
  public static void Upload(string filename, byte[] bytes) {
    if (Uploading) {
      RBase.Write("Warning!  Already uploading a file! ********************************************");
    }
    Uploading = true;
    if (RTab.Pkg.UseLocalFiles) {
      if (filename.IsNotEmpty()) {
        RSaveStream saveStream = new RSaveStream(filename);
        int packetSize = maxPacketSize;
        long length = bytes.Length;
        byte[] packet = new byte[packetSize];
        long offset = (long)0;
        while (offset < length) {
          int count = (int)(length - offset < (long)packetSize ? length - offset : (long)packetSize);
          Array.Copy(bytes, offset, packet, (long)0, (long)count);
          saveStream.stream.Write(packet, 0, count);
          saveStream.stream.Flush();
          offset += (long)packetSize;
        }
        saveStream.Close();
      }
    }
    else {
      if (RTab.Pkg.tcp != null) {
        if (RTab.Pkg.tcp.IsConnected) {
          if (RTab.Pkg.tcp.IsValidKey) {
            if (RTab.Pkg.tcp.ProjectCombo.v.IsNotEmpty()) {
              int packetSize = maxPacketSize;
              long length = bytes.Length;
              // Header sent before the raw bytes: the command, then the file name, then the
              // length, so the receiver knows how many bytes follow.
              RTab.Pkg.tcp.w += "SendFile";
              RTab.Pkg.tcp.w += filename;
              RTab.Pkg.tcp.w += length;
              RTab.Pkg.tcp.w.stream.Flush();
              byte[] packet = new byte[packetSize];
              long offset = (long)0;
              while (offset < length) {
                int count = (int)(length - offset < (long)packetSize ? length - offset : (long)packetSize);
                Array.Copy(bytes, offset, packet, (long)0, (long)count);
                RTab.Pkg.tcp.w.stream.Write(packet, 0, count);
                RTab.Pkg.tcp.w.stream.Flush();
                offset += (long)packetSize;
              }
            }
          }
        }
      }
    }
    Uploading = false;
  }
  public static void ShowStatusBar() {
    // The tooltip takes priority over RBase.StatusText; when both are empty, no bar is drawn.
    if (GUI.tooltip.IsNotEmpty() || RBase.StatusText.IsNotEmpty()) {
      const int stBarHeight = 26;
      Color c = GUI.skin.button.normal.textColor;
      // The button text color is changed in the shared skin, so the original is saved first and
      // restored at the end.
      GUI.skin.button.normal.textColor = Color.white;
      Rect r = new Rect(0, Screen.height - stBarHeight, Screen.width, stBarHeight);
      GUI.Button(r, string.Empty);
      RSymbolText t = new RSymbolText(r,
          GUI.tooltip.IsNotEmpty() ? GUI.tooltip :
          RBase.StatusText.IsNotEmpty() ? RBase.StatusText : string.Empty, TextAnchor.MiddleCenter);
      t.DrawGui();
      GUI.skin.button.normal.textColor = c;
    }
  }

/// <summary>
/// Applies yaw to the character controller and pitch to the camera. The SmoothMouse angles are set
/// to match, with XRot taking y and YRot taking x, so that its own rotation continues from the new
/// pose.
/// </summary>
public static void RotateMainCamera(float x, float y, float a) {
  RTab.Pkg.characterController.transform.EulerAnglesInDegrees(0, y, 0);
  RTab.Pkg.mainCamera.transform.EulerAnglesInDegrees(x, 0, 0);
  SmoothMouse sm = RTab.Pkg.mainCamera.GetComponent<SmoothMouse>();
  sm.XRot = y; sm.YRot = x;
}
/// <summary>
/// Decodes the string into bytes, reads a count N and then N objects, and logs the objects that are
/// not null, joined by newlines.
/// </summary>
[RPC] public void RPC_Test(string s) {
  RBase.Write("RPC_Test in Package_Base, s[" + (s.IsEmpty() ? 0 : s.Length) + "] = " + s);
  if (s.IsNotEmpty()) {
    RLoadStream ls = new RLoadStream(s.Decode());
    int N = (int)ls;
    StringBuilder sb = new StringBuilder();
    for (int i = 0; i < N; i++) {
      object o = ls.obj;
      if (o != null) {
        sb.Append(o.ToString() + (i < (N - 1) ? "\n" : string.Empty));
      }
    }
    RBase.Write(sb.ToString());
  }
}
[RPC] public void RPC_RunMethod(string s) {
  RBase.Write("RPC_Test in Package_Base, s[" + (s.IsEmpty() ? 0 : s.Length) + "] = " + s);
  if (s.IsNotEmpty()) {
    RLoadStream ls = new RLoadStream(s.Decode());
    int N = (int)ls;
    StringBuilder sb = new StringBuilder();
    for (int i = 0; i < N; i++) {
      object o = ls.obj;
      if (o != null) {
        sb.Append(o.ToString() + (i < (N - 1) ? "\n" : string.Empty));
      }
    }
    RBase.Write(sb.ToString());
  }
}
  /// <summary>
  /// Writes each item in order into one stream and sends the encoded bytes as the single string
  /// argument of the named RPC.
  /// </summary>
  public void RunRPC(string RPC_MethodName, RPCMode rpcMode, params object[] items) {
    RSaveStream ss = new RSaveStream();
    foreach (object item in items) {
      ss.obj = item;
    }
    GetComponent<NetworkView>().RPC(RPC_MethodName, rpcMode, ss.Bytes.Encode());
    ss.Close();
  }
  /// <summary>
  /// Null arguments are treated as empty. The hash is taken as uint and reduced modulo 9000, then
  /// 1000 is added, so the key always has four digits from 1000 to 9999; a hash of 123456 gives
  /// 6456 + 1000 = 7456.
  /// </summary>
  public static string GetAccessKey(string email, string app) {
    if (email == null) { email = string.Empty; }
    if (app == null) { app = string.Empty; }
    string key = ((uint)((email + app).ToBytes().Encode().GetHashCode()) % 9000 + 1000).ToString();
    return key;
  }
  public static void OpenWebPage(string url, bool useWebPopup=true) {
    Application.OpenURL(url);
  }
  /// <summary>
  /// Reads and writes GUIUtility.systemCopyBuffer through reflection. The PropertyInfo is looked up
  /// once and cached in ClipboardPropertyInfo.
  /// </summary>
  public static string Clipboard {
    get {
      if (ClipboardPropertyInfo == null) { ClipboardPropertyInfo = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic); }
      return (string)ClipboardPropertyInfo.GetValue(null, null);
    }
    set {
      if (ClipboardPropertyInfo == null) { ClipboardPropertyInfo = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic); }
      ClipboardPropertyInfo.SetValue(null, value, null);
    }
  }
  public static REntry focusedEntry {
    get { return _focusedEntry; }
    // Setting null moves keyboard focus to the hidden "unfocus" field that OnGUI draws every
    // frame.
    set {
      _focusedEntry = value;
      if (_focusedEntry == null) {
        GUI.FocusControl("unfocus");
      }
    }
  }
  /// <summary>
  /// Audio read callback. It fills the buffer from chirpSignal, wrapping with a modulo, so the
  /// signal repeats while position keeps growing.
  /// </summary>
  private void OnAudioRead(float[] data) {
    for (int i = 0; i < data.Length; i++) {
      data[i] = chirpSignal[position++ % chirpSignal.Length];
    }
  }
  private void OnAudioSetPosition(int newPosition) {
    position = newPosition;
  }
  /// <summary>
  /// The phase grows with i squared, so the pitch rises along the signal; the instantaneous rate is
  /// i / (2 * divider * sampleN) cycles per sample. With 4410 samples and divider 8, the last
  /// sample is at 1/16 cycle per sample, about 2756 Hz at 44100 Hz, and the whole signal lasts 0.1
  /// s.
  /// </summary>
  public float[] Chirp(int sampleN, float divider=1) {
    float[] sig = new float[sampleN];
    for (int i = 0; i < sampleN; i++) {
      sig[i] = (i / 4f / divider * ((float)i / sampleN) * 2 * Mathf.PI).Sin();
    }
    return sig;
  }
  public void PlayChirp(int volume=100) {
    if (chirpSignal == null) {
      // Reversed, so the sound sweeps from high to low.
      chirpSignal = RArrayExtensions.Reverse(Chirp(4410, 8f));
    }
    // A streamed mono clip at 44100 Hz that pulls its samples through OnAudioRead. Volume is given
    // as a percentage, so 20 becomes 0.2.
    GetComponent<AudioSource>().clip = AudioClip.Create("Chirp", chirpSignal.Length, 1, 44100, false, true, OnAudioRead, OnAudioSetPosition);
    GetComponent<AudioSource>().volume = volume / 100f;
    GetComponent<AudioSource>().Play();
  }
  /// <summary>
  /// Plays the chirp at 20 percent, then puts the source volume back to full after 0.2 s.
  /// </summary>
  public IEnumerator PlayChirp_Coroutine() {
    PlayChirp(20);
    yield return new WaitForSeconds(.2f);
    GetComponent<AudioSource>().volume = 1f;
  }
  public bool English {
    // Uses the project language setting when the project, its Tcp and its language all exist. The
    // setter only changes the fallback field, so it has no effect while a language object is
    // reachable.
    get { return
      Project == null ? english :
      Project.Tcp == null ? english :
      Project.Tcp.language == null ? english :
      Project.Tcp.language.English;    }
    set { english = value; }
  }
  public bool Chinese {
    get { return
      Project == null ? chinese :
      Project.Tcp == null ? chinese :
      Project.Tcp.language == null ? chinese :
      Project.Tcp.language.Chinese;    }
    set { chinese = value; }
  }
}
