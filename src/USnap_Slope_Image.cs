/*
 * Overlays a PNG cross-section image on the panel view and lets the user place it by dragging
 * handle spheres. Load only sets a flag, and DrawGui2 later starts the load. The load runs once
 * the tab is active and is neither starting nor loading. LoadTexture_Coroutine reads the file,
 * puts it on BigHolePass and replays the Scale and Offset changes. ValueChanged turns Opacity,
 * Scale and Offset into the alpha, size and position of BigHolePass and then redraws the handles.
 * DrawGui2 also picks and drags those handles, writing the results back into Offset and Scale
 * through ValueChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriMex;
using System;
using System.IO;
using System.Linq;

[RAtt(ERAtt.Name, "Image")]
[RAtt(ERAtt.Description, "Cross-section image")]
[Serializable]
public class USnap_Slope_Image : RTab
{
    /// <summary>
    /// Handle at Offset; dragging it moves the whole image.
    /// </summary>
    [HideInInspector]
    public GameObject sphereCenter;
    /// <summary>
    /// Handles at the lower-left and upper-right corners; dragging either changes Scale along X
    /// while the opposite edge stays where it was.
    /// </summary>
    [HideInInspector]
    public GameObject sphere00;
    [HideInInspector]
    public GameObject sphere11;
    bool leftMouse0;
    /// <summary>
    /// Offset from the mouse hit point to the grabbed handle, taken when the handle is picked so it
    /// keeps its place under the cursor instead of jumping onto it.
    /// </summary>
    LorriMex.V2 clickP;
    /// <summary>
    /// Handle held by the left mouse button, or null; it is drawn magenta while held.
    /// </summary>
    GameObject Point;

    public USnap_Slope_Image() : base() { }
    public USnap LSnap { get { return Slope.ParentTab as USnap; } }
    public USnap_Slope Slope { get { return ParentTab as USnap_Slope; } }

    public void UpdateSpheres()
    {
        if (RTab.Pkg == null) { return; }
        bool sel = IsSelected() && IsImageSelected;
        // Radius is zero unless both the tab and an image are selected, and the handles are also
        // deactivated then.
        float r = (sel ? .01f : 0) * RTab.Pkg.panelTextHeight;
        sphereCenter = RTab.Pkg.DrawSphere(sphereCenter, this.transform, Offset.w.ToV3XY, r,
            Point == sphereCenter ? Color.magenta : Color.yellow, 10);
        sphereCenter.Active(sel);
        if (texture2D != null)
        {
            // Corners sit half the scaled image size from Offset, width*Scale/200 per side: a
            // 400-pixel-wide image at Scale 2 reaches 4 m either side of Offset.x. The size comes
            // from the texture, so corners exist only once one is loaded.
            sphere00 = RTab.Pkg.DrawSphere(sphere00, this.transform, (Offset.w - new V2(texture2D.width, texture2D.height) / 200f * (float)Scale).ToV3XY, r,
                Point == sphere00 ? Color.magenta : Color.yellow, 10);
            sphere11 = RTab.Pkg.DrawSphere(sphere11, this.transform, (Offset.w + new V2(texture2D.width, texture2D.height) / 200f * (float)Scale).ToV3XY, r,
                Point == sphere11 ? Color.magenta : Color.yellow, 10);

            sphere00.Active(sel);
            sphere11.Active(sel);
        }
    }
    public void BuildSpheres() { 
        UpdateSpheres();
    }
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        UpdateSpheres();
    }

    public bool LeftMouse() { return RBase.LeftMouse; }
    public bool RightMouse() { return RBase.RightMouse; }

    public override void DrawGui2()
    {
        base.DrawGui2();
        // Unity cannot start a coroutine on an inactive object, so the load flagged by Load waits
        // until here. Reapplying Opacity then sets the material alpha.
        if (!RPackage.InStart && !isLoading && !InStartGui && gameObject.IsActive() && loadTexture)
        {
            LoadTexture();
            ValueChanged(Opacity);
            loadTexture = false;
        }
        ImageList.Description = "Select or enter image file (*.png).  Place image in folder: ".Append(ImagePath.v, "/");
        if (!IsSelected()) return;
        // An empty path falls back to the project folder so GetImageFiles has somewhere to look.
        if (ImagePath.v.IsEmpty()) { ImagePath.v = RFile.ProjectPath; }
        UnityEngine.Event e = RTab.Pkg.currentEvent;
        if (e != null)
        {
            Camera cam = RTab.Pkg.cameraPanelView.GetComponent<Camera>();
            Vector2 sp = e.mousePosition;
            // GUI mouse coordinates count y from the top, while ScreenPointToRay counts from the
            // bottom, so y is flipped against the camera's pixel height.
            sp.y = cam.pixelHeight - sp.y;
            Ray ray = cam.ScreenPointToRay(sp);
            RaycastHit hit;

            // The first ray finds the point on the panel, used for dragging and the status line.
            // The second is cast only when the first hits, and looks for a handle on layer 10, the
            // number also passed to DrawSphere. It overwrites hit, so later uses of hit refer to
            // the handle.
            bool rayS = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
            LorriMex.V2 p = rayS ? new LorriMex.V2(hit.point.x, hit.point.y) : LorriMex.V2.Empty;
            bool rayP = rayS ? Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 10) : false;
            LorriMex.V2 pntP = rayP ? new LorriMex.V2(hit.point.x, hit.point.y) : LorriMex.V2.Empty;
            GameObject pnt = rayP ? hit.collider.gameObject : null;

            leftMouse0 = LeftMouse();

            // Mouse handling is skipped while another GUI control owns the mouse.
            if (UnityEngine.GUIUtility.hotControl == 0)
            {
                if (LeftMouse())
                {

                    if (rayS)
                    {
                        if (Point)
                        {
                            Point.transform.localPosition = (p + clickP).ToV3XY;
                            if (Point == sphereCenter)
                            {
                                Offset.w = Point.transform.localPosition.ToV2XY();
                                ValueChanged(Offset);
                            }
                            else if (Point == sphere00)
                            {
                                // The left edge moves to x0 and the centre moves half as far, so
                                // the right edge stays fixed; Scale is recomputed from the new
                                // half width. Example: width 400, Scale 2, Offset.x 0 puts the
                                // left edge at -4. Dragging it to -6 gives Offset.x -1 and Scale
                                // (-1+6)/400*200 = 2.5, so the right edge stays at 4.
                                if (texture2D != null)
                                {
                                    float x0 = p.x;
                                    float oldX0 = Offset.w.x - (float)Scale * texture2D.width / 200f;
                                    Offset.w += (x0 - oldX0) / 2 * LorriMex.V2.XAxis;
                                    Scale.w = (Offset.w.x - x0) / texture2D.width * 200f;
                                    ValueChanged(Scale);
                                    ValueChanged(Offset);
                                }
                            }
                            else if (Point == sphere11)
                            {
                                // Mirror of the lower-left case: the left edge stays fixed while
                                // the right edge follows x0.
                                if (texture2D != null)
                                {
                                    float x0 = p.x;
                                    float oldX0 = Offset.w.x + (float)Scale * texture2D.width / 200f;
                                    Offset.w += (x0 - oldX0) / 2 * LorriMex.V2.XAxis;
                                    Scale.w = (x0 - Offset.w.x) / texture2D.width * 200f;
                                    ValueChanged(Scale);
                                    ValueChanged(Offset);
                                }
                            }
                            BuildSpheres();
                        }
                        else
                        {
                            // With no handle held, a press over a handle grabs it and records
                            // clickP, and a press over empty panel drops any grab.
                            if (rayP)
                            {
                                if (Point) { Point.GetComponent<Renderer>().material.color = Color.yellow; }
                                Point = pnt;
                                Point.GetComponent<Renderer>().material.color = Color.magenta;
                                clickP = Point.transform.localPosition.ToV2XY() - p;
                            }
                            else
                            {
                                if (Point) { Point.GetComponent<Renderer>().material.color = Color.yellow; }
                                Point = null;
                            }
                        }
                    }
                    else
                    {
                        if (Point) { Point.GetComponent<Renderer>().material.color = Color.yellow; }
                        Point = null;
                    }
                }
                else
                {
                    // Button up: every handle returns to yellow, the grab ends, and the handle
                    // under the cursor, if any, is lit magenta.
                    if (sphereCenter != null) { sphereCenter.GetComponent<Renderer>().material.color = Color.yellow; }
                    if (sphere00 != null) { sphere00.GetComponent<Renderer>().material.color = Color.yellow; }
                    if (sphere11 != null) { sphere11.GetComponent<Renderer>().material.color = Color.yellow; }
                    Point = null;
                    if (pnt) { hit.collider.gameObject.GetComponent<Renderer>().material.color = Color.magenta; }
                    else { Point = null; }
                }
            }

            if (UnityEngine.GUIUtility.hotControl == 0 && rayS)
            {
                // Shows the cursor in the snap's axis coordinates while it lies inside the axes'
                // bounds, and clears the status otherwise.
                RBase.Status(p.Inside(LSnap.Axes.minw.ToV2XY, LSnap.Axes.maxw.ToV2XY) ? LSnap.Axes.ToLocalXY(p).ToString() : string.Empty);
            }
        }

    }

    string[] imageFiles;
    /// <summary>
    /// Builds imageFiles as a leading empty entry followed by every file under path matching any of
    /// the '|'-separated patterns, with path cut from the front. Choosing the empty entry makes
    /// IsImageSelected false, which hides Opacity, Scale and Offset. With no project chosen, the
    /// list is empty.
    /// </summary>
    public void GetImages(string path, string filename)
    {
        if (RTab.Pkg.tcp.ProjectCombo.GetVString().IsEmpty())
        {
            imageFiles = new string[0];
        }
        else
        {
            string[] pnames = filename.Split('|');
            List<string> files = new List<string>();
            files.Add(string.Empty);
            foreach (string pname in pnames)
            {
                string[] l = RFile.GetFiles(path, pname);
                if (l != null)
                {
                    foreach (string s in l)
                    {
                        files.Add(s.After(path));
                    }
                }
            }
            imageFiles = files.ToArray();
        }
    }
    public string[] GetImageFiles()
    {
        // Dropdown source named in ImageList's attributes; the folder is rescanned on each call.
        if (ImagePath.v.IsEmpty()) { return new string[0]; }
        GetImages(ImagePath.v, "*.png");
        return imageFiles;
    }
    [HideInInspector]
    [LorriMex.RAtt(ERAtt.Name, "Path")]
    [RAtt(ERAtt.Description, "Enter path to image, or place image in this folder")]
    public REntryString ImagePath;
    [HideInInspector]
    [LorriMex.RAtt(ERAtt.Name, "Image")]
    [LorriMex.RAtt(ERAtt.Description, "Select or enter image file (*.png)")]
    [LorriMex.RAtt(ERAtt.DropDownListItems, "GetImageFiles")]
    public REntryDropDownList ImageList;

    public GameObject BigHolePass;
    [LorriMex.RAtt(ERAtt.Name, "Opacity")]
    [RAtt(ERAtt.MinMax, 0, 1)]
    [RAtt(ERAtt.Val, .5f)]
    [RAtt(ERAtt.Slider)]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.ShowIf, "IsImageSelected", true)]
    [HideInInspector]
    public REntryFloat Opacity;

    Texture2D texture2D;
    [LorriMex.RAtt(ERAtt.Name, "Scale")]
    [LorriMex.RAtt(ERAtt.Description, "Image scale")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.MinMax, .1f, 100f)]
    [RAtt(ERAtt.Val, 2.25)]
    [RAtt(ERAtt.Slider)]
    [RAtt(ERAtt.ShowIf, "IsImageSelected", true)]
    [HideInInspector]
    public REntryFloat Scale;

    [LorriMex.RAtt(ERAtt.Name, "Offset")]
    [LorriMex.RAtt(ERAtt.Description, "Image offset")]
    [LorriMex.RAtt(ERAtt.Format, "0.00")]
    [LorriMex.RAtt(ERAtt.Unit, "m")]
    [LorriMex.RAtt(ERAtt.Val, "-2.62,14.50")]
    [LorriMex.RAtt(ERAtt.MinMax, "-500, -500", "500, 500")]
    [LorriMex.RAtt(ERAtt.SliderStyle, ERSliderStyle.Long)]
    [LorriMex.RAtt(ERAtt.ShowIf, "IsImageSelected", true)]
    [HideInInspector]
    public REntryV2 Offset;

    public bool IsImageSelected { get { return ImageList.GetVString().IsNotEmpty(); } }

    /// <summary>
    /// Opacity becomes the material alpha, and a saved path gains a trailing '/' unless it already
    /// ends in '/' or '\' so file names append directly. A saved image choice starts a load. Scale
    /// and Offset set size and position. The handles are redrawn after every change.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == Opacity)
        {
            if (BigHolePass != null)
            {
                BigHolePass.GetComponent<Renderer>().material.color = new Color(1, 1, 1, (float)Opacity);
            }
        }
        else if (save && entry == ImagePath)
        {
            if (ImagePath.v.IsNotEmpty()) { ImagePath.v = ImagePath.vStr + (ImagePath.vStr.EndsWith("/") ? string.Empty : (ImagePath.vStr.EndsWith("\\") ? string.Empty : "/")); }
        }
        else if (save && entry == ImageList)
        {
            LoadTexture();
        }
        else if (entry == Scale)  // rescale image
        {
            if (texture2D != null)
            {
                // Local X and Z scale are the pixel width and height times Scale/1000, so the
                // overlay keeps the image's proportions; without a texture the size is left alone.
                BigHolePass.transform.localScale = new V3(texture2D.width, 1, texture2D.height) / 1000 * (float)Scale;
            }
        }
        else if (entry == Offset)
        {
            BigHolePass.transform.localPosition = (Offset.w.ToV3XY - V3.ZAxis * 1.5f);
        }
        base.ValueChanged(entry, prevVal, save);
        UpdateSpheres();

    }

    void LoadTexture()
    {
        // An empty selection hides the overlay instead of loading.
        if (ImageList.GetVString().IsEmpty())
        {
            BigHolePass.Active(false);
            return;
        }
        StartCoroutine(LoadTexture_Coroutine());
    }

    IEnumerator LoadTexture_Coroutine()
    {
        // A missing file leaves the current texture and visibility unchanged.
        string filename = ImagePath.v.Append(ImageList.GetVString());
        if (filename.Exists())
        {
            // start a download of the given URL
            string url = "file://" + filename;
            WWW www = new WWW(url);

            // Wait for download to complete
            yield return www;

            // Scale and Offset are reapplied so the overlay takes the new image's size.
            texture2D = www.texture;
            BigHolePass.GetComponent<Renderer>().material.mainTexture = texture2D;
            BigHolePass.Active(true);
            ValueChanged(Scale);
            ValueChanged(Offset);
        }
    }
    bool loadTexture;

    /// <summary>
    /// Restores the default path, fills the image list and leaves the texture load to DrawGui2.
    /// </summary>
    public override void Load()
    {
        base.Load();
        if (ImagePath.v.IsEmpty())
        {
            ImagePath.v = RFile.ProjectPath;
        }
        GetImages(ImagePath, "*.png");

        loadTexture = true;

    }
}
