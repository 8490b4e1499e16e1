/*
 * Extension helpers that treat a Vector2 either as a point or as a numeric range whose x is the
 * lower bound and y the upper bound, plus parsers that turn text into such vectors. A NaN in x
 * marks an empty vector: Empty produces it, IsEmpty tests for it, and the range parsers return it
 * for null text. GetFloatRange is the central parser. ToMinFloat, ToMaxFloat, ToMidFloat, ToMidInt
 * and ToRandomFloat each read one bound, or a blend of both, from its result. GetFloatRange in
 * turn calls ToMinFloat and ToMaxFloat on the pieces of a '+-' expression.
 */
using UnityEngine;

namespace LorriMex
{
  public static class RVector2Extensions
  {
    public static bool IsEmpty(this Vector2 v)
    {
      // Only x is tested, so (NaN, 5) also counts as empty.
      return float.IsNaN(v.x);
    }

    public static bool IsNotEmpty(this Vector2 v)
    {
      return !v.IsEmpty();
    }

    public static bool IsZero(this Vector2 v)
    {
      return (0 == v.x && 0 == v.y);
    }
    public static bool IsNotZero(this Vector2 v)
    {
      return (0 != v.x || 0 != v.y);
    }

    /// <summary>
    /// The receiver is ignored; the result is always the all-NaN vector, so it is usually called as
    /// Vector2.zero.Empty().
    /// </summary>
    public static Vector2 Empty(this Vector2 v)
    {
      return new Vector2(float.NaN, float.NaN);
    }

    public static float Extent(this Vector2 v)
    {
      return (v.y - v.x);
    }

    public static float Middle(this Vector2 v)
    {
      return (v.x + v.y) / 2;
    }

    public static Vector2 Round(this Vector2 v)
    {
      return new Vector2(RMathExtensions.Round(v.x), RMathExtensions.Round(v.y));
    }

    /// <summary>
    /// Linear interpolation inside the range: for the range (2,6), t=0.25 gives 0.25*4+2 = 3; t
    /// outside 0..1 extrapolates beyond the bounds.
    /// </summary>
    public static float GetInvNormal(this Vector2 v, float t)
    {
      return t * (v.y - v.x) + v.x;
    }

    public static Vector2 ToVector2(this object o)
    {
      if (o is string)
      {
        string s = (string)o;
        s = s.ToLower();
        // A comma separator is preferred; only text without a comma is split at 'x', so "3x4"
        // gives (3,4), and the earlier ToLower also accepts "3X4".
        string c = s.Contains(",") ? "," : "x";
        if (s.Contains(c))
        {
          string sx = RStringExtensions.Before(s, c);
          string sr = RStringExtensions.After(s, c);
          return new Vector2(sx.ToFloat(), sr.ToFloat());
        }
        else
        {
          // Text with no separator fills both components, so "5" gives (5,5).
          return Vector2.zero.Set(s.ToFloat());
        }
      }
      if (o is Vector2)
        return (Vector2)o;
      return Vector2.zero;
    }

    public static V2i ToV2i(this object o)
    {
      if (o is string)
      {
        string s = (string)o;
        s = s.ToLower();
        string c = s.Contains(",") ? "," : "x";
        if (s.Contains(c))
        {
          string sx = RStringExtensions.Before(s, c);
          string sr = RStringExtensions.After(s, c);
          return new V2i(sx.ToFloat(), sr.ToFloat());
        }
        return new V2i(s.ToFloat(), s.ToFloat());
      }
      if (o is V2i)
        return (V2i)o;
      return V2i.zero;
    }

    public static Vector2 Set(this Vector2 p, string sx, string sy)
    {
      // Convert.ToSingle throws on text that is not a number instead of yielding a default.
      p.x = System.Convert.ToSingle(sx);
      p.y = System.Convert.ToSingle(sy);
      return p;
    }


    public static Vector2 Set(this Vector2 p, float v)
    {
      // Vector2 is a struct passed by value, so only the returned copy changes; the caller's
      // vector is left as it was.
      p.x = p.y = v;
      return p;
    }

    public static string ToTabString(this Vector2 p, string format)
    {
      return p.ToString(format, "\t");
    }
    public static string ToString(this Vector2 p, string format, string separator)
    {
      return RStringExtensions.Append(p.x.ToString(format), separator, p.y.ToString(format));
    }

    public static Vector2 GetIntRange(this string s)
    {
      if (s == null) return Vector2.zero.Empty();

      if (s.Contains("+-"))
      {
        string a = RStringExtensions.Before(s, "+-");
        string b = RStringExtensions.After(s, "+-");
        int m = LorriMexExtensions.ToInt(a);
        int c = LorriMexExtensions.ToInt(b);
        // Centre plus or minus a spread: "5+-2" gives m=5, c=2 and the range (3,7).
        return new Vector2(m - c, m + c);
      }
      if (s.Contains("-"))
      {
        string a = RStringExtensions.Before(s, "-");
        string b = RStringExtensions.After(s, "-");
        // A leading minus with nothing before it means a single negative number, so "-4" gives
        // (-4,-4).
        if (a.IsEmpty())
          return new Vector2(-LorriMexExtensions.ToInt(b), -LorriMexExtensions.ToInt(b));
        else
          return new Vector2(LorriMexExtensions.ToInt(a), LorriMexExtensions.ToInt(b));
      }
      return new Vector2(LorriMexExtensions.ToInt(s), LorriMexExtensions.ToInt(s));
    }

    public static int ToMidInt(this string s)
    {
      // The midpoint is taken from GetFloatRange rather than GetIntRange and then rounded, so
      // "1-2" gives 1.5 rounded by Mathf.RoundToInt.
      return Mathf.RoundToInt(s.GetFloatRange().Middle());
    }
    public static float ToRandomFloat(this string s)
    {
      Vector2 v = s.GetFloatRange();
      // A single-valued range returns its value directly, without drawing a random number.
      if (v.x == v.y) return v.x;
      return RRandom.Float(v.x, v.y);
    }

    public static float ToMinFloat(this string s)
    {
      return s.GetFloatRange().x;
    }
    public static float ToMaxFloat(this string s)
    {
      return s.GetFloatRange().y;
    }
    public static float ToMidFloat(this string s)
    {
      Vector2 v = s.GetFloatRange();
      return (v.x + v.y) / 2;

    }
    public static Vector2 GetFloatRange(this string s)
    {
      if (s == null) return Vector2.zero.Empty();

      // The checks run from "+-" to "--" to "-" because each later pattern also matches the
      // earlier texts; reordering would split "+-" or "--" at the wrong place.
      if (s.Contains("+-"))
      {
        string a = RStringExtensions.Before(s, "+-");
        string b = RStringExtensions.After(s, "+-");
        float m = b.ToMaxFloat();
        // The left side may itself be a range and the right side's upper bound is the spread:
        // "10+-2" gives (8,12), and "1-3+-1" gives (0,4).
        return new Vector2(a.ToMinFloat() - m, a.ToMaxFloat() + m);
      }
      if (s.Contains("--"))
      {
        string a = RStringExtensions.Before(s, "--");
        string b = RStringExtensions.After(s, "--");
        // the same, but sorted
        float x = System.Convert.ToSingle(a);
        float y = -System.Convert.ToSingle(b);
        // The right side of "--" is negated and the pair is sorted, so "5--3" gives x=5, y=-3 and
        // returns (-3,5).
        if (x < y) return new Vector2(x, y);
        else return new Vector2(y, x);
      }
      if (s.Contains("-"))
      {
        // Splitting at the last minus keeps a negative lower bound whole, so "-5-3" gives (-5,3)
        // and "2-6" gives (2,6).
        string a = RStringExtensions.BeforeLast(s, "-");
        string b = RStringExtensions.AfterLast(s, "-");
        if (a.IsEmpty())
        {
          float x = -System.Convert.ToSingle(b);
          return new Vector2(x, x);
        }
        else
        {
          float x = System.Convert.ToSingle(a);
          float y = System.Convert.ToSingle(b);
          return new Vector2(x, y);
        }
      }
      // Only this plain-number case catches parse errors, returning zero; malformed text in the
      // range branches throws instead.
      try
      {
        float x = System.Convert.ToSingle(s);
        return new Vector2(x, x);
      }
      catch (System.Exception)
      {
        return Vector2.zero;
      }
    }

  }
}
