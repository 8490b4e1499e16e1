/*
 * Lays out and draws a one-line label whose text mixes Arial and Greek runs and superscript or
 * subscript levels, marked inline with braces, carets and underscores. The constructor splits the
 * text into runs at each marker. Each run then picks its font and size, measures itself and is
 * placed right after the previous run. For right and center anchors the whole line is then
 * shifted. The draw methods show every run either where it was laid out or moved to another rect,
 * and runs holding a status tag get an icon instead of the tag.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorriMex;
using UnityEngine;

public class RSymbolText
{
    /// <summary>
    /// Runs in left-to-right drawing order, filled by BuildText.
    /// </summary>
    private List<RInnerSymbolText> ts;
    /// <summary>
    /// Rect the layout was built for; the rect-taking DrawGui overloads move every run by the
    /// difference between their rect and this one.
    /// </summary>
    private Rect Rect;
    private float textWidth;

    public RSymbolText()
    {
    }

    public RSymbolText(Rect rect, string text, TextAnchor anchor)
    {
        Rect = rect;
        BuildText(rect, text, anchor);
    }

    public void DrawGui(string description)
    {
        foreach (var t in ts)
        {
            t.DrawGui(description);
        }
    }

    public void DrawGui()
    {
        foreach (var t in ts)
        {
            t.DrawGui(string.Empty);
        }
    }

    public void DrawGui(Rect rect, string description)
    {
        foreach (var t in ts)
        {
            t.DrawGui(rect, Rect, description);
        }
    }

    public void DrawGui(Rect rect)
    {
        foreach (var t in ts)
        {
            t.DrawGui(rect, Rect, string.Empty);
        }
    }

    /// <summary>
    /// One run of text sharing a font, size and superscript level, with its own screen rect.
    /// </summary>
    class RInnerSymbolText
    {
        public string text;
        public Font font;
        public string fontName;
        public int fontSize;
        /// <summary>
        /// Nesting level: positive raises the run, negative lowers it, zero is the baseline.
        /// </summary>
        public int superScript;
        public Rect rect = new Rect();
        /// <summary>
        /// Vertical nudge for Greek runs; BuildText later subtracts 1, so they sit 3 pixels below
        /// Arial runs.
        /// </summary>
        public int greekOffset = 4;

        public void SetFont()
        {
            // Resets y so offsets are not added on top of a previous call; BuildText adds the
            // final origin afterwards.
            rect.y = 0;
            if (fontName == "arial")
            {
                // Sizes 10 and 12 share the small font and 30 the large one; any other size, such
                // as the 14 used after returning to baseline, takes the 16 font.
                switch (fontSize)
                {
                    case 10:
                    case 12:
                        font = RPackage.This.ArialFont_12;
                        break;
                    case 30:
                        font = RPackage.This.ArialFont_30;
                        break;
                    default:
                        font = RPackage.This.ArialFont_16;
                        break;
                }
            }
            else
            {
                switch (fontSize)
                {
                    case 10:
                    case 12:
                        font = RPackage.This.GreekFont_12;
                        break;
                    case 30:
                        font = RPackage.This.GreekFont_30;
                        break;
                    default:
                        font = RPackage.This.GreekFont_16;
                        break;
                }
                rect.y = greekOffset;
            }
            GUI.skin.label.font = font;
            rect.height = 26;
            // Greek runs get one extra pixel of width.
            rect.width = text.TextWidth() + (fontName == "arial" ? 0 : 1);
            // Superscript runs move up 4 pixels and subscript runs down 8; a Greek superscript run
            // ends at 4 - 4 = 0 before layout.
            rect.y += superScript > 0 ? -4 : superScript < 0 ? 8 : 0;
        }

        public void DrawGui(string description = "")
        {
            GUI.skin.label.font = font;
            // Only the first tag found, in the order [Check], [Warning], [Error], is handled: it
            // is stripped from the text and its icon is shown, with description as the tooltip.
            if (text.Contains("[Check]"))
            {
                GUI.Label(rect, new GUIContent(text.Replace("[Check]", string.Empty), RPackage.This.Info, description), GUI.skin.label);
            }
            else if (text.Contains("[Warning]"))
            {
                GUI.Label(rect, new GUIContent(text.Replace("[Warning]", string.Empty), RPackage.This.Warning, description), GUI.skin.label);
            }
            else if (text.Contains("[Error]"))
            {
                GUI.Label(rect, new GUIContent(text.Replace("[Error]", string.Empty), RPackage.This.Error, description), GUI.skin.label);
            }
            else
            {
                GUI.Label(rect, new GUIContent(text, description), GUI.skin.label);
            }
            // Restores the shared skin font to 16-size Arial so later labels are unaffected.
            GUI.skin.label.font = RPackage.This.ArialFont_16;
        }

        public void DrawGui(Rect rect, Rect Rect, string description = "")
        {
            GUI.skin.label.font = font;
            if (text.Contains("[Check]"))
            {
                // Moves the stored rect by how far the given rect lies from the build-time rect,
                // so one layout can be drawn somewhere else.
                GUI.Label(this.rect.Move(rect.x - Rect.x, rect.y - Rect.y), new GUIContent(text.Replace("[Check]", string.Empty), RPackage.This.Info, description), GUI.skin.label);
            }
            else if (text.Contains("[Warning]"))
            {
                GUI.Label(this.rect.Move(rect.x - Rect.x, rect.y - Rect.y), new GUIContent(text.Replace("[Warning]", string.Empty), RPackage.This.Warning, description), GUI.skin.label);
            }
            else if (text.Contains("[Error]"))
            {
                GUI.Label(this.rect.Move(rect.x - Rect.x, rect.y - Rect.y), new GUIContent(text.Replace("[Error]", string.Empty), RPackage.This.Error, description), GUI.skin.label);
            }
            else
            {
                GUI.Label(this.rect.Move(rect.x - Rect.x, rect.y - Rect.y), new GUIContent(text, description), GUI.skin.label);
            }
            GUI.skin.label.font = RPackage.This.ArialFont_16;
        }
    }

    public float TextWidth { get { return textWidth; } }

    private void BuildText(Rect rect, string text, TextAnchor anchor)
    {
        var superChar = "^";
        var superEnd = "_";
        var font = "arial";
        // Text starts at size 12; after any level change the size is 10 when nested and 14 at
        // baseline.
        var size = 12;
        var superscript = 0;

        ts = new List<RInnerSymbolText>();

        while (text.IsNotEmpty())
        {
            var greekIndex = text.IndexOf("{");
            var greekEndIndex = text.IndexOf("}");
            var superEndIndex = text.IndexOf(superEnd);
            var superScriptIndex = text.IndexOf(superChar);

            // A missing marker counts as the end of the text, so the minimum below is the first
            // marker present.
            if (greekIndex == -1) greekIndex = text.Length;
            if (greekEndIndex == -1) greekEndIndex = text.Length;
            if (superEndIndex == -1) superEndIndex = text.Length;
            if (superScriptIndex == -1) superScriptIndex = text.Length;

            // For "x^2_ab": run "x" at size 12; "^" sets level 1, size 10; run "2"; "_" returns to
            // level 0, size 14; run "ab" ends the loop.
            var i = RMath.Min(greekIndex, greekEndIndex, superEndIndex, superScriptIndex);
            
            if (i == text.Length)
            {
                ts.Add(new RInnerSymbolText{text = text, fontName = font, fontSize = size, superScript = superscript});
                text = null;
            }
            else if (i > 0)
            {
                // Text before the next marker becomes a run, and parsing resumes at that marker.
                ts.Add(new RInnerSymbolText { text = text.Substring(0, i), fontName = font, fontSize = size, superScript = superscript });
                text = text.Substring(i);
            }
            else if (greekIndex == 0)
            {
                font = "greek";
                text = text.After("{");
            }
            else if (greekEndIndex == 0)
            {
                font = "arial";
                text = text.After("}");
            }
            else if (superEndIndex == 0)
            {
                superscript--;
                text = text.After(superEnd);
                size = superscript == 0 ? 14 : 10;
            }
            else if (superScriptIndex == 0)
            {
                superscript++;
                text = text.After(superChar);
                size = superscript == 0 ? 14 : 10;
            }
        }
        // Fonts and widths must be set before layout, because each run's x is the previous run's
        // xMax.
        foreach (var rInnerSymbolText in ts)
        {
            rInnerSymbolText.SetFont();
        }
        if (ts.Count > 0)
        {
            for (int i = 0; i < ts.Count; i++)
            {
                var t = ts[i];
                if (i == 0)
                {
                    t.rect.x = rect.x;
                }
                else
                {
                    t.rect.x = ts[i-1].rect.xMax;
                }
                t.rect.y += rect.y;
                // Lifts Greek runs by one pixel.
                if (t.fontName == "greek") t.rect.y--;
            }
            // Width spans from the first run's left edge to the last run's right edge.
            textWidth = ts[ts.Count - 1].rect.xMax - ts[0].rect.x;
            // Left anchors leave the line starting at rect.x; with a rect width of 200 and a text
            // width of 120, right anchors shift every run by 80 and center anchors by 40.
            switch (anchor)
            {
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                case TextAnchor.UpperRight:
                    var xDif = rect.width - textWidth;
                    foreach (var t in ts)
                    {
                        t.rect.x += xDif;
                    }
                    break;
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                case TextAnchor.UpperCenter:
                    var xDif2 = (rect.width - textWidth) / 2;
                    foreach (var t in ts)
                    {
                        t.rect.x += xDif2;
                    }
                    break;
            }
        }
    }
}
