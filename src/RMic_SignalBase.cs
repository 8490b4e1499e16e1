/*
 * Base for microphone signal tabs that draw onto the shared plane held by RMic_Settings. CalcAxis
 * sets a fixed axis world box, then calls DrawSignal and only afterwards Calc_XYAxis. The base
 * DrawSignal sizes the plane, recreates the texture and fills the pixel buffer with transparent
 * white. It does not upload the pixels, so an override can call it first and then paint into
 * pixels and apply them itself. The box and settings properties reach the options through
 * Mic.Settings.
 */
using LorriMex;
using UnityEngine;

public class RMic_SignalBase : RTab
{
  protected Texture2D tex;
  protected Color32[] pixels;
  /// <summary>
  /// texWH is the pixel count of the buffer, texW * texH.
  /// </summary>
  protected int texW, texH, texWH;

  public RMic Mic { get { return ParentTab as RMic; } }
  public RMic_Settings settings { get { return Mic.Settings; } }
  public RMic_Settings_Box box { get { return settings.box; } }

  public override void SelectionChanged(bool selected) {
    if (selected) {
      Axes.gameObject.Active(selected);
      CalcAxis();
    }
    base.SelectionChanged(selected);
  }

  public override void CalcAxis() {
    // Skipped while loading, during package start, or when this tab is not selected.
    if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected()) return;

    Axes.minw = new V3(-21, -11, -0.2f);
    Axes.maxw = new V3(24, 5, -0.2f);
    Axes.minv2 = Axes.maxv2 = V3.zero;
    Axes.xTitle2 = Axes.yTitle2 = null;
    DrawSignal();
    Axes.Calc_XYAxis(this);
  }

  protected virtual void DrawSignal() {
    var plane = settings.SignalPlane;
    plane.transform.localScale = new V3(Axes.maxw.x - Axes.minw.x, 10, Axes.maxw.y - Axes.minw.y) / 10;
    plane.transform.position = (Axes.maxw + Axes.minw) / 2;
    var scale = plane.transform.localScale;

    texW = 1000;
    // For the world box above, scale.x is 4.5 and scale.z is 1.6, so texH = round(1000 * 1.6 /
    // 4.5) = 356.
    texH = (texW * scale.z / scale.x).Round();
    // The previous texture is destroyed before a new one is made on each redraw.
    if (tex != null) UnityEngine.Object.Destroy(tex);
    tex = new Texture2D(texW, texH, TextureFormat.ARGB32, false);
    texWH = texW * texH;
    pixels = new Color32[texWH];
    var clear = new Color32(255, 255, 255, 0);
    for (int i = 0; i < texWH; i++)
      pixels[i] = clear;
  }

  public override void DrawGui2() {
    base.DrawGui2();
    if (!IsSelected()) return;

    Event e = RTab.Pkg.currentEvent;
    if (e != null) {
      var camera = RTab.Pkg.mainCamera.GetComponent<Camera>();
      // The y coordinate is flipped from the GUI top-left origin to the screen bottom-left origin
      // before the raycast onto the panel layer.
      var pos = e.mousePosition; pos.y = camera.pixelHeight - pos.y;
      var ray = camera.ScreenPointToRay(pos);
      RaycastHit hit;
      bool bHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
      V2 v = bHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;
      if (GUIUtility.hotControl == 0 && bHit) RBase.Status(v.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY) ? Axes.ToLocalXY(v).ToString() : string.Empty);
    }
  }
}
