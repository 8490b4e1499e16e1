/*
 * Builds a line of 3D text under a parent GameObject from a small markup: '{' and '}' switch
 * between a Greek and an Arial font, '^' raises the superscript level and '_' lowers it. BuildText
 * splits the text into runs and gives each RInnerText3D run its own TextMesh child. It then lays
 * the runs left to right by measured width and shifts them to suit the anchor. Each BuildText call
 * destroys the previous object and starts over.
 */
using LorriMex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class RText3D
{
    List<RInnerText3D> ts;
    V3 Position;
    TextAnchor Anchor;
    GameObject ParentGameObject;
    /// <summary>
    /// These keep their values from the previous build when new text yields no runs.
    /// </summary>
    float textWidth, textHeight;
    public GameObject gameObject;
    public RText3D() { }
    public RText3D(GameObject parentGameObject, V3 location, String text, float fontSize, TextAnchor anchor)
    {
        Anchor = anchor;
        ParentGameObject = parentGameObject;
        BuildText(location, text, fontSize);
    }
    public RText3D(GameObject parentGameObject, TextAnchor anchor)
    {
        Anchor = anchor;
        ParentGameObject = parentGameObject;
    }
    public float TextWidth
    {
        get
        {
            return textWidth;
        }
    }
    public void BuildText(V3 location, string text, float fontSize = 16)
    {
        // A rebuild discards the old object together with its run children.
        if (gameObject != null)
            GameObject.Destroy(gameObject);

        Position = location;

        gameObject = new GameObject(text);
        gameObject.transform.parent = ParentGameObject.transform;
        gameObject.transform.localPosition = Position;
        gameObject.transform.localScale = new V3(1);

        string superUp = "^";
        string superDown = "_";
        string font = "arial";

        // Positive levels sit above the baseline and negative levels below it.
        int superScript = 0;

        ts = new List<RInnerText3D>();

        // Each pass either emits the text before the nearest marker as a run or consumes one
        // marker at the front. For "a^2" this gives run "a", then '^' raises the level and shrinks
        // the size, then run "2".
        while (text.IsNotEmpty())
        {
            int iOpen = text.IndexOf("{");
            int iClose = text.IndexOf("}");
            int iSuperDown = text.IndexOf(superDown);
            int iSuperUp = text.IndexOf(superUp);

            // Absent markers count as text.Length, so minIndex reaches the length only when none
            // remain.
            if (iOpen == -1)
                iOpen = text.Length;
            if (iClose == -1)
                iClose = text.Length;
            if (iSuperDown == -1)
                iSuperDown = text.Length;
            if (iSuperUp == -1)
                iSuperUp = text.Length;

            int minIndex = RMath.Min(iOpen, iClose, iSuperDown, iSuperUp);

            if (minIndex == text.Length)
            {
                ts.Add(new RInnerText3D
                {
                    text = text,
                    fontName = font,
                    fontSize = fontSize,
                    superScript = superScript
                });
                text = null;
            }
            else if (minIndex > 0)
            {
                ts.Add(new RInnerText3D
                {
                    text = text.Substring(0, minIndex),
                    fontName = font,
                    fontSize = fontSize,
                    superScript = superScript
                });
                text = text.Substring(minIndex);
            }
            else if (iOpen == 0)
            {
                font = "greek";
                text = text.After("{");
            }
            else if (iClose == 0)
            {
                font = "arial";
                text = text.After("}");
            }
            else if (iSuperDown == 0)
            {
                superScript--;
                text = text.After(superDown);
                // Returning to level 0 keeps the current size instead of restoring the original,
                // so in "a^2_b" the b stays at the reduced size. Each '^' or '_' that moves away
                // from 0 shrinks the size to 80 percent, rounded.
                fontSize = superScript == 0 ? fontSize : (fontSize * 0.8f).Round();
            }
            else if (iSuperUp == 0)
            {
                superScript++;
                text = text.After(superUp);
                fontSize = superScript == 0 ? fontSize : (fontSize * 0.8f).Round();
            }
        }

        foreach (var t in ts)
        {
            t.SetFont(gameObject);
            t.p += Position;
        }
        // Runs sit end to end: widths 0.3 and 0.2 put the second run 0.3 further right and make
        // the total width 0.5. The height is that of the tallest run.
        if (ts.Count > 0)
        {
            textWidth = 0;
            textHeight = 0;

            for (int i = 0; i < ts.Count; i++)
            {
                var t = ts[i];
                t.p.x += textWidth;
                textWidth += t.TextWidth();
                textHeight = RMath.Max(textHeight, t.TextHeight());
            }

            // Right anchors shift all runs left by the full width and centre anchors by half; left
            // anchors leave x as it is.
            switch (Anchor)
            {
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    var h0 = -TextWidth;
                    foreach (var t in ts)
                        t.p.x += h0;
                    break;
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    var h1 = -TextWidth / 2;
                    foreach (var t in ts)
                        t.p.x += h1;
                    break;
            }

            // Lower anchors raise runs by the full height, middle anchors by half, and upper
            // anchors not at all.
            switch (Anchor)
            {
                case TextAnchor.LowerRight:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerLeft:
                    var v0 = textHeight;
                    foreach (var t in ts)
                        t.p.y += v0;
                    break;
                case TextAnchor.MiddleRight:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleLeft:
                    var v1 = textHeight / 2;
                    foreach (var t in ts)
                        t.p.y += v1;
                    break;
            }

            foreach (var t in ts)
            {
                // p holds offsets in the parent's space and is converted to a world position here.
                t.gameObject.transform.position = ParentGameObject.transform.TransformPoint(t.p);
            }
        }
    }
    /// <summary>
    /// One run of text with its own font, size and superscript level; p is its offset from the
    /// text's origin.
    /// </summary>
    private class RInnerText3D
    {
        public V3 p;
        public string text;
        public string fontName;
        public float fontSize;
        public int superScript;
        public GameObject gameObject;
        /// <summary>
        /// -1 means not yet measured; TextWidth caches the first measurement, which needs SetFont
        /// to have run.
        /// </summary>
        public float textWidth = -1;
        bool IsGreek { get { return fontName == "greek"; } }
        /// <summary>
        /// Adds 0.06 to the renderer bounds for each trailing space trimmed, so "ab  " measures
        /// 0.12 wider.
        /// </summary>
        public float TextWidth()
        {
            if (textWidth == -1)
            {
                textWidth = gameObject.GetComponent<Renderer>().bounds.size.x;
                var t = text;
                while (t.EndsWith(" "))
                {
                    textWidth += 0.06f;
                    t = t.BeforeLast(" ");
                }
            }
            return textWidth;
        }
        public float TextHeight()
        {
            return gameObject.GetComponent<Renderer>().bounds.size.y;
        }
        public void SetFont(GameObject parentGameObject)
        {
            // Greek runs sit 0.02 higher, superscripts add 0.02 and subscripts drop 0.12, so a
            // Greek subscript ends at -0.10.
            p.y = IsGreek ? 0.02f : 0;
            p.y += superScript > 0 ? 0.02f : superScript < 0 ? -0.12f : 0;

            gameObject = new GameObject(text);
            gameObject.transform.parent = parentGameObject.transform;
            // The mesh font size stays at 100 and fontSize only sets the scale, so 16 gives a
            // scale of 0.02.
            gameObject.transform.localScale = new V3(fontSize / 800);
            TextMesh textMesh = gameObject.AddComponent<TextMesh>();
            MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
            textMesh.font = IsGreek ? RPackage.This.GreekFont_16 : RPackage.This.ArialFont_16;
            meshRenderer.materials = new Material[] { IsGreek ? RPackage.This.Greek3DFontMaterial : RPackage.This.Arial3DFontMaterial };
            textMesh.text = text;
            textMesh.fontSize = 100;
            gameObject.GetComponent<Renderer>().material = meshRenderer.materials[0];
        }
    }
}
