/*
 * Maps plot values to a world rectangle and draws the frame, ticks, labels and titles of a plot
 * there. ToGlobalXY and ToLocalXY convert points between the two spaces through Norm and Denorm,
 * which work on log10 values for a log axis. Calc_XYAxis redraws everything. It destroys the
 * previous labels and resets lineN first, then draws each line through Line, which hands the
 * object stored at the same slot in the previous call to RTab.Pkg.DrawLine. At the end it destroys
 * and crops the slots that were not drawn this time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorriMex
{
    /// <summary>
    /// Plot axes of a tab: values in minv..maxv (x and y) are drawn in the world rectangle
    /// minw..maxw. A reversed range (minv.y > maxv.y) flips the axis. The second axes, with
    /// their own range minv2..maxv2 and titles, run along the top and right when titled.
    /// </summary>
    public class RAxes : MonoBehaviour
    {
        /// <summary>
        /// A switch set from a bool or from 0 and 1.
        /// </summary>
        public struct Flag
        {
            /// <summary>
            /// Defaults to false, so an unset axis is linear.
            /// </summary>
            bool on;
            public static implicit operator Flag(bool b) { return new Flag { on = b }; }
            public static implicit operator Flag(int i) { return new Flag { on = i != 0 }; }
            public static implicit operator bool(Flag f) { return f.on; }
        }
        [Serializable]
        public struct B2 { public Flag x, y; }

        /// <summary>
        /// minw and maxw are opposite world corners; only minw.z is used as depth, for every line
        /// and label.
        /// </summary>
        public V3 minw, maxw, minv, maxv, minv2, maxv2;
        public string xTitle, yTitle, xUnit, yUnit, xTitle2, yTitle2;
        public B2 IsLog10;
        /// <summary>
        /// Kept between calls and indexed by lineN so that line objects can be handed back to
        /// DrawLine; texts are rebuilt each call.
        /// </summary>
        readonly List<GameObject> lines = new List<GameObject>();
        readonly List<RText3D> texts = new List<RText3D>();
        int lineN;

        /// <summary>
        /// Gives the fraction of the way from a to b, such as v = 10, a = 1, b = 100 on a log axis
        /// giving 0.5; equal ends give 0 rather than a division by zero.
        /// </summary>
        static float Norm(float v, float a, float b, bool log)
        {
            if (log) { v = Mathf.Log10(v); a = Mathf.Log10(a); b = Mathf.Log10(b); }
            return b == a ? 0 : (v - a) / (b - a);
        }
        /// <summary>
        /// Inverse of Norm: t = 0.5, a = 1, b = 100 on a log axis gives 10.
        /// </summary>
        static float Denorm(float t, float a, float b, bool log)
        {
            return log ? Mathf.Pow(10, Mathf.Log10(a) + t * (Mathf.Log10(b) - Mathf.Log10(a))) : a + t * (b - a);
        }

        public V2 ToGlobalXY(V2 v)
        {
            return new V2(minw.x + Norm(v.x, minv.x, maxv.x, IsLog10.x) * (maxw.x - minw.x),
                          minw.y + Norm(v.y, minv.y, maxv.y, IsLog10.y) * (maxw.y - minw.y));
        }
        /// <summary>
        /// Divides by the world width and height, so it needs maxw and minw to differ on both axes.
        /// </summary>
        public V2 ToLocalXY(V2 w)
        {
            return new V2(Denorm((w.x - minw.x) / (maxw.x - minw.x), minv.x, maxv.x, IsLog10.x),
                          Denorm((w.y - minw.y) / (maxw.y - minw.y), minv.y, maxv.y, IsLog10.y));
        }

        /// <summary>
        /// Tick values on a 1-2-5 step giving about five intervals, or the decades of a log axis.
        /// </summary>
        static List<float> Ticks(float a, float b, bool log, out string format)
        {
            var ticks = new List<float>();
            float lo = Mathf.Min(a, b), hi = Mathf.Max(a, b);
            format = "0";
            if (log && lo > 0)
            {
                // Decades from the ceiling of log10(lo) to the floor of log10(hi), so lo = 0.5 and
                // hi = 200 give 1, 10 and 100; the 1e-4 margin keeps exact powers of ten that sit
                // just off in float.
                for (int e = Mathf.CeilToInt(Mathf.Log10(lo) - 1e-4f); e <= Mathf.FloorToInt(Mathf.Log10(hi) + 1e-4f); e++)
                    ticks.Add(Mathf.Pow(10, e));
                format = "G6";
                return ticks;
            }
            // A zero, NaN or overflowing span gives no ticks.
            if (!(hi > lo) || float.IsInfinity(hi - lo)) return ticks;
            // Span 0.3 gives 0.06, so step 0.01 and r = 6; r > 5 raises the step to 0.1, which
            // gives format F1. Span 7 gives step 1 and r = 1.4, so the step is 2 and the format
            // F0.
            float step = Mathf.Pow(10, Mathf.Floor(Mathf.Log10((hi - lo) / 5)));
            float r = (hi - lo) / 5 / step;
            step *= r > 5 ? 10 : r > 2 ? 5 : r > 1 ? 2 : 1;
            int decimals = Math.Max(0, -Mathf.FloorToInt(Mathf.Log10(step) + 1e-4f));
            format = "F" + decimals;
            // Starts at the first multiple of the step at or above lo; the margin lets hi itself
            // be reached despite accumulated addition error.
            for (float v = Mathf.Ceil(lo / step - 1e-4f) * step; v <= hi + step * 1e-4f; v += step)
                ticks.Add(Mathf.Abs(v) < step * 1e-4f ? 0 : v);
            return ticks;
        }

        static string Title(string title, string unit)
        {
            return unit.IsEmpty() ? title : title + " (" + unit + ")";
        }

        void Line(float x0, float y0, float x1, float y1, float thickness)
        {
            if (RTab.Pkg == null) return;
            // Grows the list by one empty slot when this call draws more lines than any earlier
            // call.
            if (lineN == lines.Count) lines.Add(null);
            lines[lineN] = RTab.Pkg.DrawLine(lines[lineN], transform, new V3(x0, y0, minw.z), new V3(x1, y1, minw.z), thickness, Color.black, gameObject.layer);
            lineN++;
        }

        void Text(float x, float y, string text, float size, TextAnchor anchor)
        {
            // Null or empty text adds no label.
            if (text.IsNotEmpty()) texts.Add(new RText3D(gameObject, new V3(x, y, minw.z), text, size, anchor));
        }

        /// <summary>
        /// Redraws the frame, ticks, tick labels and titles from the current ranges, reusing the
        /// line objects of the previous call.
        /// </summary>
        public void Calc_XYAxis(RTab tab)
        {
            foreach (RText3D t in texts) if (t != null && t.gameObject != null) Destroy(t.gameObject);
            texts.Clear();
            lineN = 0;

            float w = maxw.x - minw.x, h = maxw.y - minw.y, size = Mathf.Max(Mathf.Abs(w), Mathf.Abs(h));
            // Label size follows the panel text height when a panel camera exists, otherwise 1/40
            // of the larger world side.
            float fo = RTab.Pkg != null && RTab.Pkg.cameraPanelView != null ? RTab.Pkg.panelTextHeight * 0.75f : size / 40;
            float th = size / 500, tick = size / 80;
            // A second axis is drawn only when it has a title and a non-empty range.
            bool top = xTitle2 != null && minv2.x != maxv2.x, right = yTitle2 != null && minv2.y != maxv2.y;

            Line(minw.x, minw.y, maxw.x, minw.y, th);
            Line(minw.x, minw.y, minw.x, maxw.y, th);
            Line(minw.x, maxw.y, maxw.x, maxw.y, th);
            Line(maxw.x, minw.y, maxw.x, maxw.y, th);

            string format;
            foreach (float v in Ticks(minv.x, maxv.x, IsLog10.x, out format))
            {
                float x = minw.x + Norm(v, minv.x, maxv.x, IsLog10.x) * w;
                Line(x, minw.y, x, minw.y - tick, th);
                Text(x, minw.y - tick * 1.5f, v.ToString(format), fo, TextAnchor.UpperCenter);
            }
            foreach (float v in Ticks(minv.y, maxv.y, IsLog10.y, out format))
            {
                float y = minw.y + Norm(v, minv.y, maxv.y, IsLog10.y) * h;
                Line(minw.x, y, minw.x - tick, y, th);
                Text(minw.x - tick * 1.5f, y, v.ToString(format), fo, TextAnchor.MiddleRight);
            }
            if (top)
                foreach (float v in Ticks(minv2.x, maxv2.x, false, out format))
                {
                    float x = minw.x + Norm(v, minv2.x, maxv2.x, false) * w;
                    Line(x, maxw.y, x, maxw.y + tick, th);
                    Text(x, maxw.y + tick * 1.5f, v.ToString(format), fo, TextAnchor.LowerCenter);
                }
            if (right)
                foreach (float v in Ticks(minv2.y, maxv2.y, false, out format))
                {
                    float y = minw.y + Norm(v, minv2.y, maxv2.y, false) * h;
                    Line(maxw.x, y, maxw.x + tick, y, th);
                    Text(maxw.x + tick * 1.5f, y, v.ToString(format), fo, TextAnchor.MiddleLeft);
                }

            Text((minw.x + maxw.x) / 2, minw.y - tick * 2 - fo * 2, Title(xTitle, xUnit), fo, TextAnchor.UpperCenter);
            // The y title sits above the top-left corner and is raised further when top tick
            // labels occupy that space.
            Text(minw.x, maxw.y + tick + (top ? fo * 2 : fo / 2), Title(yTitle, yUnit), fo, TextAnchor.LowerCenter);
            if (top) Text((minw.x + maxw.x) / 2, maxw.y + tick * 2 + fo * 3, xTitle2, fo, TextAnchor.LowerCenter);
            if (right) Text(maxw.x, maxw.y + tick + fo * 2, yTitle2, fo, TextAnchor.LowerCenter);

            // Slots past lineN hold lines from an earlier call that drew more; removing them keeps
            // the next call's slots aligned.
            for (int i = lineN; i < lines.Count; i++) if (lines[i] != null) Destroy(lines[i]);
            lines.CropLength(lineN);
        }
    }
}
