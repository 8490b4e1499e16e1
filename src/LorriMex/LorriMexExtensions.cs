using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace LorriMex
{
    /// <summary>
    /// Conversions and helpers used across the project. The number conversions read null and
    /// empty text as 0, and all of them throw on text they cannot parse.
    /// </summary>
    public static partial class LorriMexExtensions
    {
        static string Text(object o) { return o == null ? null : Convert.ToString(o).Trim(); }

        /// <summary>
        /// Converts o to type t. An REntry type stands for the type of its v field, so a condition
        /// value for an REntryBool gives a bool and one for an REntryEnum an int. An enum is made
        /// from its name or number. Null, or a value that does not convert, gives null.
        /// </summary>
        public static object ToType(this object o, Type t)
        {
            if (o == null || t == null) return o;
            if (typeof(REntry).IsAssignableFrom(t))
            {
                var f = t.GetField("v");
                var p = f == null ? t.GetProperty("v") : null;
                if (f == null && p == null) return o;
                t = f != null ? f.FieldType : p.PropertyType;
            }
            if (t.IsInstanceOfType(o)) return o;
            try
            {
                if (t.IsEnum)
                    return o is string ? Enum.Parse(t, (string)o, true) : Enum.ToObject(t, Convert.ToInt64(o));
                if (t == typeof(string)) return Convert.ToString(o);
                if (t == typeof(bool)) return o.ToBool();
                return Convert.ChangeType(o, t);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static float ToFloat(this object o)
        {
            if (o is float) return (float)o;
            if (!(o is string)) return o == null ? 0 : Convert.ToSingle(o);
            string s = Text(o);
            return s.Length == 0 ? 0 : float.Parse(s, NumberStyles.Float);
        }
        public static double ToDouble(this object o)
        {
            if (!(o is string)) return o == null ? 0 : Convert.ToDouble(o);
            string s = Text(o);
            return s.Length == 0 ? 0 : double.Parse(s, NumberStyles.Float);
        }
        /// <summary>
        /// Text with a fraction, such as "2.6", is rounded.
        /// </summary>
        public static int ToInt(this object o)
        {
            if (o is int) return (int)o;
            if (!(o is string)) return o == null ? 0 : Convert.ToInt32(o);
            string s = Text(o);
            int i;
            if (s.Length == 0) return 0;
            return int.TryParse(s, out i) ? i : (int)Math.Round(double.Parse(s));
        }
        /// <summary>
        /// A negative int keeps its bits, so -1 gives 0xFFFFFFFF; text may be hexadecimal ("0x3FFF").
        /// </summary>
        public static uint ToUInt(this object o)
        {
            if (o is uint) return (uint)o;
            if (o is int) return unchecked((uint)(int)o);
            if (o is long) return unchecked((uint)(long)o);
            if (!(o is string)) return o == null ? 0 : Convert.ToUInt32(o);
            string s = Text(o);
            if (s.Length == 0) return 0;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return uint.Parse(s.Substring(2), NumberStyles.HexNumber);
            uint u;
            return uint.TryParse(s, out u) ? u : (uint)Math.Round(double.Parse(s));
        }
        public static long ToLong(this object o)
        {
            if (!(o is string)) return o == null ? 0 : Convert.ToInt64(o);
            string s = Text(o);
            return s.Length == 0 ? 0 : long.Parse(s);
        }
        /// <summary>
        /// Text is true for "true", "yes", "on" or a non-zero number, in any case.
        /// </summary>
        public static bool ToBool(this object o)
        {
            if (o is bool) return (bool)o;
            if (!(o is string)) return o != null && Convert.ToDouble(o) != 0;
            string s = Text(o).ToLowerInvariant();
            double d;
            if (s == "true" || s == "yes" || s == "on") return true;
            if (s.Length == 0 || s == "false" || s == "no" || s == "off") return false;
            if (double.TryParse(s, out d)) return d != 0;
            throw new FormatException("Not a bool: " + s);
        }

        /// <summary>
        /// "1-5,7" gives 1, 2, 3, 4, 5, 7. Parts are separated by commas, semicolons or spaces;
        /// a leading minus sign is a negative number, as in "-3--1".
        /// </summary>
        public static int[] ToInts(this object o)
        {
            var ints = new List<int>();
            string s = Text(o);
            if (s == null) return ints.ToArray();
            s = Regex.Replace(s, @"(\d)\s*-\s*", "$1-");
            foreach (string part in s.Split(new[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int dash = part.IndexOf('-', 1);
                if (dash < 0)
                {
                    ints.Add(part.ToInt());
                    continue;
                }
                int a = part.Substring(0, dash).ToInt(), b = part.Substring(dash + 1).ToInt();
                for (int i = a; a <= b ? i <= b : i >= b; i += a <= b ? 1 : -1) ints.Add(i);
            }
            return ints.ToArray();
        }

        /// <summary>
        /// "a~b" is the range a to b and "a" the range a to a.
        /// </summary>
        static V2 ToRange(string s)
        {
            int i = s.IndexOf('~');
            return i < 0 ? new V2(s.ToFloat(), s.ToFloat()) : new V2(s.Substring(0, i).ToFloat(), s.Substring(i + 1).ToFloat());
        }
        static V2[] ToRanges(object o, int n)
        {
            var r = new V2[n];
            string s = Text(o);
            if (s == null) return r;
            string[] parts = s.Trim('[', ']', ' ').ToLowerInvariant().Split(new[] { 'x', ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < n; i++)
                r[i] = parts.Length == 0 ? V2.zero : ToRange(parts[Math.Min(i, parts.Length - 1)].Trim());
            return r;
        }
        /// <summary>
        /// "0~10, 5~15" or "0~10 x 5~15" gives x = (0, 10) and y = (5, 15); one range is used for
        /// both, as REntryV2Range.GetVString writes equal ranges once.
        /// </summary>
        public static void ToV2Range(this object o, out V2 x, out V2 y)
        {
            V2[] r = ToRanges(o, 2);
            x = r[0]; y = r[1];
        }
        /// <summary>
        /// "-20~20x0~10x0~5" gives three ranges; fewer repeat the last one.
        /// </summary>
        public static void ToV3Range(this object o, out V2 x, out V2 y, out V2 z)
        {
            V2[] r = ToRanges(o, 3);
            x = r[0]; y = r[1]; z = r[2];
        }

        /// <summary>
        /// Parses a date such as "2012/5/21 2:09:00 PM"; with a format, such as "yyyy/MM/dd", that
        /// format is tried first.
        /// </summary>
        public static DateTime ToDate(this object o, string format = null)
        {
            if (o is DateTime) return (DateTime)o;
            string s = Text(o);
            DateTime d;
            if (string.IsNullOrEmpty(s)) return DateTime.MinValue;   // no date yet, as ToFloat reads "" as 0
            if (format != null && DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Reads an entry's text, such as a time stored by DateTime.Now.ToString().
        /// </summary>
        public static DateTime ToDateTime(this object o)
        {
            var e = o as REntryString;
            return e != null ? e.v.ToDate() : o.ToDate();
        }

        /// <summary>
        /// Parses text written with the given date and time formats, separated by a space.
        /// </summary>
        public static DateTime ToDateTime(this string s, string dateFormat, string timeFormat)
        {
            return DateTime.ParseExact(s.Trim(), dateFormat + " " + timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
        }

        // Numbers and units
        public static float ToRadians(this float degrees) { return RMath.ToRadians(degrees); }
        public static float Distance(this float dx, float dy) { return RMath.Distance(dx, dy); }
        public static float Distance2(this float dx, float dy) { return RMath.Distance2(dx, dy); }
        public static float ATanDeg(this float y, float x) { return RMath.ATanDeg(y, x); }
        public static void Swap(ref this float a, ref float b) { float t = a; a = b; b = t; }
        public static string SwapUnits(this string unit) { return U.SwapUnits(unit); }
        public static float ConversionFactor(this string unit) { return U.ConversionFactor(unit); }
        public static void SetValuesTo<T>(this List<T> list, T v) { for (int i = 0; i < list.Count; i++) list[i] = v; }

        public static float TextWidth(this string s) { return GUI.skin.label.CalcSize(new GUIContent(s ?? string.Empty)).x; }
        public static float TextHeight(this string s) { return GUI.skin.label.CalcSize(new GUIContent(s ?? string.Empty)).y; }

        /// <summary>
        /// Drops the items past n.
        /// </summary>
        public static void CropLength<T>(this List<T> list, int n)
        {
            n = Math.Max(n, 0);
            if (list.Count > n) list.RemoveRange(n, list.Count - n);
        }

        /// <summary>
        /// Takes out the first item under the list's lock, or gives null when the list is empty; for
        /// lists that a listen thread fills.
        /// </summary>
        public static T Dequeue<T>(this List<T> list) where T : class
        {
            lock (list)
            {
                if (list.Count == 0) return null;
                T item = list[0];
                list.RemoveAt(0);
                return item;
            }
        }

        public static bool IsEmpty<T>(this T[] a) { return a == null || a.Length == 0; }

        /// <summary>
        /// Index of the item whose key equals key in a list sorted by key, or the bitwise
        /// complement of the index where it would be inserted, as List.BinarySearch returns.
        /// </summary>
        public static int BinarySearch<T, TKey>(this List<T> list, Func<T, TKey> keyOf, TKey key) where TKey : IComparable<TKey>
        {
            int lo = 0, hi = list.Count - 1;
            while (lo <= hi)
            {
                int mid = lo + (hi - lo) / 2;
                int c = keyOf(list[mid]).CompareTo(key);
                if (c == 0) return mid;
                if (c < 0) lo = mid + 1; else hi = mid - 1;
            }
            return ~lo;
        }

        /// <summary>
        /// Destroys the row tabs and empties the list; a row prototype is only hidden, as
        /// REntryList does.
        /// </summary>
        public static void ClearObjects(this List<RTab> tabs)
        {
            foreach (RTab t in tabs)
            {
                if (t == null) continue;
                if (t.isRowItem)
                {
                    t.gameObject.SetActive(false);
                    t.enabled = false;
                }
                else UnityEngine.Object.Destroy(t);
            }
            tabs.Clear();
        }

        /// <summary>
        /// Converts a length in metres to the display unit (feet when U is set to US).
        /// </summary>
        public static float _m(this float v) { return v * U.m; }

        // Time spans
        static string HMS(TimeSpan t) { return ((int)Math.Abs(t.TotalHours)).ToString("00") + t.ToString(@"\:mm\:ss"); }
        public static string ToString(this TimeSpan t, bool milliseconds)
        {
            return (t < TimeSpan.Zero ? "-" : string.Empty) + HMS(t) + (milliseconds ? t.ToString(@"\.fff") : string.Empty);
        }
        public static string ToString_ms(this TimeSpan t) { return t.ToString(true); }
        public static string ToString_s(this TimeSpan t) { return t.ToString(false); }
        public static string ToString_days(this TimeSpan t)
        {
            return (t.Days != 0 ? t.Days + (Math.Abs(t.Days) == 1 ? " day " : " days ") : string.Empty) + t.ToString(@"hh\:mm\:ss");
        }
        /// <summary>
        /// Such as "2 hr 5 min 3.250 s"; leading zero parts are left out.
        /// </summary>
        public static string ToLongString(this TimeSpan t)
        {
            string s = string.Empty;
            if (t.Days != 0) s += t.Days + (Math.Abs(t.Days) == 1 ? " day " : " days ");
            if (t.Days != 0 || t.Hours != 0) s += t.Hours + " hr ";
            if (t.Days != 0 || t.Hours != 0 || t.Minutes != 0) s += t.Minutes + " min ";
            return s + (t.Seconds + t.Milliseconds / 1000.0).ToString("0.000") + " s";
        }

        // Enums
        /// <summary>
        /// The RAtt name of the enum value, or its identifier.
        /// </summary>
        public static string Name(this Enum e)
        {
            var f = e.GetType().GetField(e.ToString());
            RAtt a = f == null ? null : f.Att();
            return a != null && a.Name.IsNotEmpty() ? a.Name : e.ToString();
        }
        /// <summary>
        /// The RAtt or [Description] text of the enum value, or its name.
        /// </summary>
        public static string Description(this Enum e)
        {
            var f = e.GetType().GetField(e.ToString());
            if (f == null) return e.ToString();
            RAtt a = f.Att();
            if (a != null && a.Description.IsNotEmpty()) return a.Description;
            var d = (System.ComponentModel.DescriptionAttribute[])f.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return d.Length > 0 ? d[0].Description : e.Name();
        }

        public static bool IsType(this Type t, Type type) { return t != null && type.IsAssignableFrom(t); }
        public static bool IsType(this object o, Type type) { return o != null && type.IsInstanceOfType(o); }

        // Scene objects
        public static GameObject Active(this GameObject g, bool active = true)
        {
            if (g != null) g.SetActive(active);
            return g;
        }
        public static T Active<T>(this T c, bool active = true) where T : Component
        {
            if (c != null) c.gameObject.SetActive(active);
            return c;
        }
        public static bool IsActive(this GameObject g) { return g != null && g.activeSelf; }

        public static Color Opacity(this Color c, float alpha) { return new Color(c.r, c.g, c.b, alpha); }

        public static T As<T>(this Component c) where T : Component { return c as T; }

        public static void SetColor(this GameObject g, Color c)
        {
            var r = g.GetComponent<Renderer>();
            if (r != null) r.material.color = c;
        }

        /// <summary>
        /// Stands an arrow on p0 pointing at p1: its up axis along p1 - p0 and its height scaled to
        /// the distance.
        /// </summary>
        public static GameObject MoveArrowTo(this GameObject g, V3 p0, V3 p1)
        {
            Vector3 d = p1 - p0;
            Transform t = g.transform;
            t.localPosition = p0;
            t.localRotation = Quaternion.FromToRotation(Vector3.up, d);
            t.localScale = new Vector3(t.localScale.x, d.magnitude, t.localScale.z);
            return g;
        }

        /// <summary>
        /// Centres a plane on the segment a-b with its x axis along it; the caller scales it.
        /// </summary>
        public static void TransformPlaneToLine(GameObject plane, V3 a, V3 b)
        {
            Transform t = plane.transform;
            t.localPosition = (Vector3)((a + b) / 2f);
            t.localRotation = Quaternion.FromToRotation(Vector3.right, b - a);
        }
    }
}
