/*
 * Turns a value from 0 to 1 into a colour for the chosen palette, next to a few fixed named
 * colours. PaletteColor clamps the value, picks a palette and calls the helpers below it. Step
 * rounds the value to a fixed number of bands, and Band gives the position inside the current
 * band. Shade, Rainbow and Heat build the colours, and the caller's alpha is applied last.
 */
using UnityEngine;

namespace LorriMex
{
    /// <summary>
    /// Named colours and palettes. PaletteColor maps v in 0..1 onto a palette: the rainbow runs
    /// from blue at 0 to red at 1, and the stepped palettes round v to their number of bands.
    /// </summary>
    public static class RColor
    {
        public static readonly Color Empty = new Color(0, 0, 0, 0);
        public static readonly Color Brown = new Color(0.6f, 0.4f, 0.2f, 1);
        public static readonly Color LightBlue = new Color(0.5f, 0.75f, 1, 1);

        public static Color PaletteColor(ERPalette palette, float v, float alpha = 1)
        {
            // NaN becomes 0 and values outside 0..1 are clamped, so the helpers never see
            // out-of-range input; 1.3 gives 1, which is red on the rainbow.
            v = float.IsNaN(v) ? 0 : Mathf.Clamp01(v);
            Color c;
            switch (palette)
            {
                case ERPalette.Magenta: c = Shade(new Color(1, 0, 1), v); break;
                case ERPalette.Blue: c = Shade(new Color(0, 0, 1), v); break;
                case ERPalette.Cyan: c = Shade(new Color(0, 1, 1), v); break;
                case ERPalette.Green: c = Shade(new Color(0, 1, 0), v); break;
                case ERPalette.Yellow: c = Shade(new Color(1, 1, 0), v); break;
                case ERPalette.Red: c = Shade(new Color(1, 0, 0), v); break;
                case ERPalette.Gray: c = new Color(v, v, v); break;
                case ERPalette.DarkGray: c = new Color(v / 2, v / 2, v / 2); break;
                case ERPalette.Rainbow: c = Rainbow(v); break;
                // Brightness climbs through each tenth of the range and drops back at its end; at
                // v = 0.25, Band gives 0.5, so the colour is 75% of the rainbow.
                case ERPalette.GradientRainbow: c = Rainbow(v) * (0.5f + 0.5f * Band(v, 10)); break;
                case ERPalette.GradientRainbow10: c = Rainbow(Step(v, 10)); break;
                case ERPalette.GradientRainbow20: c = Rainbow(Step(v, 20)); break;
                case ERPalette.Heat: c = Heat(v); break;
                case ERPalette.GradientHeat: c = Heat(Step(v, 10)); break;
                // Color.Lerp clamps its weight, so the blend from white finishes by v = 0.1; at v
                // = 0.05 the colour is halfway between white and the rainbow.
                case ERPalette.WhiteRainbow: c = Color.Lerp(Color.white, Rainbow(v), v * 10); break;
                case ERPalette.WhiteRainbow10: c = v == 0 ? Color.white : Rainbow(Step(v, 10)); break;
                case ERPalette.WhiteRainbow12: c = v == 0 ? Color.white : Rainbow(Step(v, 12)); break;
                case ERPalette.BlackRainbow: c = Color.Lerp(Color.black, Rainbow(v), v * 10); break;
                default: c = Color.white; break;
            }
            // Set after the switch so that every palette, and the white default, takes the
            // caller's alpha.
            c.a = alpha;
            return c;
        }

        /// <summary>
        /// Step(0.34, 10) gives Mathf.Round(3.4) / 10 = 0.3.
        /// </summary>
        static float Step(float v, int n) { return Mathf.Round(v * n) / n; }
        static float Band(float v, int n) { return v * n - Mathf.Floor(v * n); }
        /// <summary>
        /// From dark (v = 0) through the full colour (0.5) to white (1).
        /// </summary>
        static Color Shade(Color c, float v) { return v < 0.5f ? c * (v * 2) : Color.Lerp(c, Color.white, v * 2 - 1); }
        /// <summary>
        /// Hue 240 degrees (blue) at 0 down to 0 (red) at 1, full saturation and value.
        /// </summary>
        static Color Rainbow(float v)
        {
            // v = 0.25 gives h = 3, i = 3, f = 0 and so cyan (0, 1, 1); v = 0 gives h = 4, which
            // falls to the blue default.
            float h = (1 - v) * 4;
            int i = Mathf.FloorToInt(h);
            float f = h - i;
            switch (i)
            {
                case 0: return new Color(1, f, 0);
                case 1: return new Color(1 - f, 1, 0);
                case 2: return new Color(0, 1, f);
                case 3: return new Color(0, 1 - f, 1);
                default: return new Color(0, 0, 1);
            }
        }
        /// <summary>
        /// Black, red, yellow, white.
        /// </summary>
        static Color Heat(float v) { return new Color(Mathf.Clamp01(v * 3), Mathf.Clamp01(v * 3 - 1), Mathf.Clamp01(v * 3 - 2)); }
    }
}
