/*
 * Holds numeric editor entries (floats, doubles and Vector3s) that keep a typed value alongside
 * its text form vStr, draw an optional Unity slider, and write themselves into plain-text and HTML
 * reports and save streams. The float and double entries store v on an internal scale and expose
 * w. When the entry's IsUS/IsSI flags differ from those of U, w divides v by the unit's conversion
 * factor, or, for "^o_C", applies a Fahrenheit–Celsius formula. StartGui must run before values
 * are set through w, because it loads conversionFactor, min and max, which the w setter uses for
 * conversion and clamping. Typed or dragged edits land in the stored value and are then passed to
 * parentTab.ValueChanged together with the previous value. The Vector3 entry applies no unit
 * conversion and clamps each component on its own.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

/// <summary> Float, enforces min and max
/// </summary>
[Serializable]
public class REntryFloat : REntryUnitFormat
{
    /// <summary>
    /// Backing value on the internal scale. MatchV, DrawSlider and ChangeValue write it directly,
    /// which bypasses the vStr refresh done by the v setter.
    /// </summary>
    private float _v;           // float value stored

    /* -----------------------------------------------------------------------
     * Editor options
     * -----------------------------------------------------------------------
     */
    [HideInInspector]
    public float min;           // attribute, minimal value
    /// <summary>
    /// min and max bound the value on the w scale, while minw and maxw rescale them to the v scale.
    /// Clamping and the slider apply only when min is strictly less than max, so leaving both at
    /// zero turns them off.
    /// </summary>
    [HideInInspector]
    public float max;           // attribute, maximal value

    /* ------------------------------------------------------------------------------------
     * Conversion factor for US/SI units
     * -----------------------------------------------------------------------------------
     */
    private float conversionFactor = 1.0f;

    /* ------------------------------------------------------------------------------------
     * Constructor
     * ------------------------------------------------------------------------------------
     */
    public REntryFloat() : base() { }

    /* ------------------------------------------------------------------------------------
     * Getters and setters
     * ------------------------------------------------------------------------------------
     */
    public float v                  // internal value
    {
        get { return _v; }
        // Each write through v also rebuilds vStr from the new number, keeping the text in step;
        // code that must leave vStr alone writes _v instead.
        set
        {
            _v = value;
            vStr = GetVString();
        }
    }
    public float w                  // external value
    {
        get
        {
            // An empty v reads as NaN. Otherwise v is converted only when the entry's unit system
            // and U's disagree. For "^o_C", an IsUS entry reads v*9/5+32 (v=100 gives 212) and an
            // IsSI entry reads (v-32)*5/9. Every other unit divides by conversionFactor, so with a
            // factor of 2 a v of 10 reads as 5.
            if (v.IsEmpty()) return float.NaN;
            // for temperature does not make sense to use conversion factor,
            // do a regular US <-> SI conversion at 0 oC = 32 oF ....
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                if (unit == "^o_C")
                    return IsUS ? v * 9.0f/5.0f + 32.0f : (v-32.0f)*5.0f/9.0f;
                    // if US: return v in oF, if SI: return v in oC ....
                else
                    return v / conversionFactor;
            // no conversion for US <-> US or SI <-> SI ......
            else
                return v;
        }

        set
        {
            // An empty input stores NaN and returns before conversion and clamping.
            if (value.IsEmpty()) 
            {
                v = float.NaN;
                return;
            }
            // for temperature (now a value in oF or oC) does not make sense to use conversion factor,
            // do a regular US <-> SI conversion at 0 oC = 32 oF ....
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                if (unit == "^o_C")
                    v = IsSI ? value * 9.0f/5.0f + 32.0f : (value-32.0f)*5.0f/9.0f;
                    // if SI: we enter a temperature value in oC that needs to be catenated in oF, if US: ...
                else
                    v = value * conversionFactor;
            // no conversion for US <-> US or SI <-> SI ......
            else
                v = value;
            // This inverts the getter: for "^o_C", an IsUS entry given 212 stores (212-32)*5/9 =
            // 100, and other units multiply by conversionFactor. The clamp runs on the v scale.
            // With factor 2, min 0 and max 4, setting w to 5 gives v 10, which is clamped to maxw
            // 8, so w then reads 4.
            if (min < max) v = v.Clamp(minw, maxw);
        }
    }
    /// <summary>
    /// Gives the position of w within min..max as a fraction: min 0, max 10 and w 2.5 give 0.25,
    /// and the setter maps 0.25 back to w 2.5. With min equal to max, the float division yields
    /// infinity or NaN rather than throwing.
    /// </summary>
    public float wNorm
    {
        get { return (w - min) / (max - min); }
        set { w = value * (max-min) + min; }
    }
    /// <summary>
    /// Bounds on the v scale, multiplied by conversionFactor only when the entry's unit system and
    /// U's differ. This is the same condition the w setter uses, so the clamp compares values on
    /// the same scale.
    /// </summary>
    public float minw
    {
        get
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                return min * conversionFactor;
            return min;
        }

        // Takes a bound on the v scale and divides it by conversionFactor to store it in min.
        set
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                min = value / conversionFactor;
            else
                min = value;
        }
    }
    public float maxw
    {
        get
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                return max * conversionFactor;
            return max;
        }

        set
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                max = value / conversionFactor;
            else
                max = value;

        }
    }
    /// <summary>
    /// Matches v to the current state of the entry tab. In this case that is interpreting the GUI information properly.
    /// </summary>
    public override void MatchV()
    {
        base.MatchV();
        // Only a nonempty value is re-read from nonempty text. It is written to _v so that vStr
        // keeps exactly what the GUI holds instead of being reformatted.
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            _v = vStr.ToFloat();
    }
    /// <summary>
    /// Converts values and units of the entry tab to US.
    /// </summary>
    public override void ConvertToUS()
    {
        base.ConvertToUS();
        // Scales v up by conversionFactor through the setter, so vStr is reformatted too; with
        // factor 2, a value of 3 becomes 6. Empty values are left as they are.
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            v *= conversionFactor;
    }
    /// <summary>
    /// Converts values and units of the entry tab to SI.
    /// </summary>
    public override void ConvertToSI()
    {
        base.ConvertToSI();
        // The inverse factor undoes ConvertToUS: 6 with factor 2 returns to 3.
        float convFactor = 1.0f/conversionFactor;
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            v *= convFactor;
    }
    /// <summary>
    /// Called by TabEntry upon entering GUI mode, common stuff for this instance.
    /// </summary>
    public override void StartGui(FieldInfo f)
    {
        base.StartGui(f);

        // Order matters here: conversionFactor, min and max are set before w is assigned, because
        // the w setter converts with the factor and clamps against minw and maxw.
        slider = att.Slider;

        /* --------------------------------------------------------------------
         * Conversion factor for the unit, see U
         * --------------------------------------------------------------------
         */
        conversionFactor = U.ConversionFactor(unit);

        /* --------------------------------------------------------------------
         * attribute and / or default value
         * --------------------------------------------------------------------
         */
        min = att.Min.ToFloat();
        max = att.Max.ToFloat();
        // Val goes through w, so it is treated as a w-scale value and clamped against att.Min and
        // att.Max before any MinUS or MaxUS override below.
        w = att.Val.ToFloat();
        /* --------------------------------------------------------------------
         * attributes for explicit US / SI min and max as well as default value
         * --------------------------------------------------------------------
         */
        if (att.MinUS != null) min = att.MinUS.ToFloat() / conversionFactor;
        // Explicit US bounds are divided by conversionFactor and replace the min and max set just
        // above.
        if (att.MaxUS != null) max = att.MaxUS.ToFloat() / conversionFactor;
        if (att.Val == null && att.ValUS != null)
        {
            // With no Val, the US default is first stored raw in v, then divided by
            // conversionFactor and assigned through w, which converts and clamps it again; with
            // factor 2 and ValUS 10, w is set to 5.
            v = att.ValUS.ToFloat();
            w = v / conversionFactor; 
        }
        // vStr is rebuilt last so the text shows the final value after all overrides.
        vStr = GetVString();
    }
    public override void SetToDefaultValue()
    {
        w = att.Val.ToFloat();
        // Without Val, the US default is stored raw when U.IsUS holds; otherwise it is divided by
        // U.ConversionFactor(unit) and set through w.
        if (att.Val == null && att.ValUS != null)
        {
            if (U.IsUS)
                v = att.ValUS.ToFloat();
            else
            {
                float convFactor = U.ConversionFactor(unit);
                w = att.ValUS.ToFloat() / convFactor;
            }
        }
    }
    public override void LoadFromReport(string[] lines, ref int i)
    {
        base.LoadFromReport(lines, ref i);
        // Takes the third tab-separated field of lines[i], the slot where ReportText writes the
        // formatted value; lines with fewer fields leave the value untouched.
        string[] shards = lines[i].Split('\t');
        if (shards != null && shards.Length > 2)
            w = shards[2].ToFloat();
    }
    public override string ReportText()
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        float  convFactor = U.ConversionFactor(unit);
        // With swapUnits set, the two unit labels trade places and the factor is inverted, so the
        // converted column stays consistent with its label.
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor;  }

        // Produces six tab-separated fields: name, description, formatted value, its unit, the
        // value times the factor, and the paired unit.
        return  Name + "\t" + Description + "\t" + GetVString() + "\t" + u1 + "\t" + (v*convFactor).ToString(format) + "\t" + u2;
    }
    public override string ReportTableHeader(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        if (swapUnits) RBase.Swap(ref u1, ref u2);
        // Gives two header columns only when both units are wanted and the units are nonempty and
        // differ. Otherwise it gives one column, with the unit appended when there is one.
        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return Name + ", " + u1 + "\t" + Name + ", " + u2;
        if (u1.IsEmpty()) return Name;
        return Name + ", " + u1;
    }
    public override string ReportHtmlTableHeader(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        if (swapUnits) RBase.Swap(ref u1, ref u2);
        // Follows the same column rules as ReportTableHeader, with each label passed through
        // GetHtml inside a th cell.
        if (u1.IsEmpty())
            return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml() + "</font></th>";
        string cell = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u1).GetHtml() + "</font></th>";
        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return cell + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u2).GetHtml() + "</font></th>";
        return cell;
    }
    public override string ReportTable(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        float  convFactor = U.ConversionFactor(unit);
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor;  }

        // Empty text gives a single space in the first column and nothing in the second, so the
        // tab layout still matches the header.
        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return (vStr.IsEmpty() ? " " : GetVString()) + "\t" + (vStr.IsEmpty() ? string.Empty : (v*convFactor).ToString(format));
        return vStr.IsEmpty() ? " " : GetVString();
    }
    public override string ReportHtmlTable(bool bothUnits, string color)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        float  convFactor = U.ConversionFactor(unit);
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor;  }

        // Tags in the description override the caller's colour. They are checked in the order
        // [Check], [Warning], [Error], and the first one present wins.
        if (Description.Contains("[Check]")) color = "#9999FF";
        else if (Description.Contains("[Warning]")) color = "#FFFF00";
        else if (Description.Contains("[Error]")) color = "#FF0000";
        // An empty value is shown as "-".
        string cell = "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (vStr.IsEmpty() ? "-" : GetVString()) + "</font></td>";
        if (bothUnits && u1 != u2 && u1.IsNotEmpty())
        {
            return cell + "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (v*convFactor).ToString(format) + "</font></td>";
        }
        return cell;
    }
    public override string ReportLine()
    {
        // Single-line form: the name, the value or a space when empty, and the entry's own unit
        // with no conversion.
        return Name + ":\t" + (vStr.IsEmpty() ? " " : GetVString()) + "\t" + unit;
    }
    public override void Save(FieldInfo f, RSaveStream b)
    {
        b += f.Name;
        // Writes the field name, then the value: NaN for a nullable entry with empty text,
        // otherwise w, so the stored number is on the w scale.
        b += att.CanBeNull && vStr.IsEmpty() ? float.NaN : w;
    }
    public override void Load(RLoadStream b, EREntryType prevType)
    {
        // Assigns through w, so a loaded value is converted and clamped against the current bounds
        // just like typed input.
        w = (float) b;
    }
    public override string GetVString()
    {
        // For an empty v, any leftover text is parsed into _v, vStr is cleared and an empty string
        // is returned; when called from the v setter, vStr thus ends up empty. Otherwise v is
        // formatted with format.
        if (v.IsEmpty()) { if (vStr.IsNotEmpty()) _v = vStr.ToFloat(); vStr = null; return string.Empty;}
        return v.ToString(format);
    }
    public override string GetWString()
    {
        return w.IsEmpty() ? string.Empty : w.ToString(format);
    }
    public override EREntryType GetEntryType()
    {
        return EREntryType.Float;
    }
    protected override void DrawSlider()
    {
        // The slider works on the v scale between minw and maxw and is drawn only when enabled
        // with a real range.
        if (slider && min < max)
        {
            float v0 = v;
            // Read-only entries draw the slider but discard its result.
            if (IsReadOnly()) GUILayout.HorizontalSlider(_v, minw, maxw);
            else
            {
                _v = GUILayout.HorizontalSlider(_v, minw, maxw);
                // GUI.changed alone is not enough; the value must also differ from v0. The entry
                // is then marked edited, takes focus, refreshes its text and reports the old value
                // with false.
                if (GUI.changed && _v != v0)
                {
                    entryTextChanged = true;
                    RPackage.focusedEntry = this;
                    vStr = GetVString();
                    parentTab.ValueChanged(this, v0, false);
                }
            }
            MouseOverControl();
        }
    }
    public override void ChangeValue()
    {
        float v0 = _v;
        try
        {
            // A nullable entry with empty text becomes NaN; other text is parsed with
            // Convert.ToSingle, which follows the current culture.
            if (att.CanBeNull && vStr.IsEmpty())
                _v = float.NaN;
            else
                _v = Convert.ToSingle(vStr);
        }
        catch (Exception)
        {
            // Text that fails to parse falls back to min.
            _v = min;
        }
        // The result is clamped only when the range is valid, and then the tab is told of the
        // change with the previous value and true.
        if (min < max) _v = _v.Clamp(minw, maxw);
        parentTab.ValueChanged(this, v0, true);
    }
    /// <summary>
    /// These wrap min and max in a V2 and delegate to it; the parameterless GetInvNormal passes w.
    /// </summary>
    public float GetInvNormal() { V2 v = new V2(min,max); return v.GetInvNormal(w); }
    public V2 MinMax()          { return new V2(min,max); }
    public float GetInvNormal(float a) { return MinMax().GetInvNormal(a); }
    public float GetNormal(float a) { return MinMax().GetNormal(a); }

    public static implicit operator float(REntryFloat f)
    {
        // Reading the entry as a float yields w, the converted external value.
        return f.w;
    }
}
/// <summary> Double, enforces min and max
/// </summary>
[Serializable]
public class REntryDouble : REntryUnitFormat
{
    /// <summary>
    /// Same value model as REntryFloat but with double precision: _v is the v-scale backing value,
    /// written directly by MatchV, DrawSlider and ChangeValue.
    /// </summary>
    private double _v;          // double value stored
    // editor options
    [HideInInspector]
    public double min;          // attribute, minimal value
    [HideInInspector]
    public double max;          // attribute, maximal value
    // conversion factor for US / SI units
    private double conversionFactor = 1.0;

    /* ------------------------------------------------------------------------------------
     * Constructor
     * ------------------------------------------------------------------------------------
     */
    public REntryDouble() : base() {}

    /* ------------------------------------------------------------------------------------
     * Getters and setters
     * ------------------------------------------------------------------------------------
     */
    public double v                  // internal value
    {
        get { return _v; }
        set
        {
            _v = value;
            vStr = GetVString();
        }
    }
    public double w                  // external value
    {
        get
        {
            if (v.IsEmpty()) return double.NaN;
            // for temperature does not make sense to use conversion factor,
            // do a regular US <-> SI conversion at 0 oC = 32 oF ....
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                if (unit == "^o_C")
                    return IsUS ? v * 9.0/5.0 + 32.0 : (v-32.0)*5.0/9.0;
                    // if US: return v in oF, if SI: return v in oC ....
                else
                    return v / conversionFactor;
            // no conversion for US <-> US or SI <-> SI ......
            else
                return v;
        }

        set
        {
            if (value.IsEmpty())
            {
                v = double.NaN;
                return;
            }

            // for temperature (now a value in oF or oC) does not make sense to use conversion factor,
            // do a regular US <-> SI conversion at 0 oC = 32 oF ....
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                if (unit == "^o_C")
                    v = IsSI ? value * 9.0/5.0 + 32.0 : (value-32.0)*5.0/9.0;
                    // if SI: we enter a temperature value in oC that needs to be catenated in oF, if US: ...
                else
                    v = value * conversionFactor;
            // no conversion for US <-> US or SI <-> SI ......
            else
                v = value;

            // Clamps on the v scale as in the float entry: with factor 2, max 4 and input 5, v
            // becomes 8.
            if (min < max) v = v.Clamp(minw, maxw);
        }
    }
    public double wNorm
    {
        get { return (w - min) / (max - min); }
        set { w = value * (max-min) + min; }
    }
    public double minw
    {
        get
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                return min * conversionFactor;
            return min;
        }

        set
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                min = value / conversionFactor;
            else
                min = value;
        }
    }
    public double maxw
    {
        get
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                return max * conversionFactor;
            return max;
        }

        set
        {
            if ((IsUS && U.IsSI) || (IsSI && U.IsUS))
                max = value / conversionFactor;
            else
                max = value;

        }
    }
    /// <summary>
    /// Matches v to the current state of the entry tab. In this case that is interpreting the GUI information properly.
    /// </summary>
    public override void MatchV()
    {
        base.MatchV();
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            _v = vStr.ToDouble();
    }
    /// <summary>
    /// Converts values and units of the entry tab to US.
    /// </summary>
    public override void ConvertToUS()
    {
        base.ConvertToUS();
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            v *= conversionFactor;
    }
    /// <summary>
    /// Converts values and units of the entry tab to SI.
    /// </summary>
    public override void ConvertToSI()
    {
        base.ConvertToSI();
        double convFactor = 1.0/conversionFactor;
        if (v.IsNotEmpty() && vStr.IsNotEmpty())
            v *= convFactor;
    }
    /// <summary>
    /// Called by TabEntry upon entering GUI mode, common stuff for this instance.
    /// </summary>
    public override void StartGui(FieldInfo f)
    {
        base.StartGui(f);

        slider = att.Slider;

        /* --------------------------------------------------------------------
         * Conversion factor for the unit, see U
         * --------------------------------------------------------------------
         */
        conversionFactor = U.ConversionFactor(unit);

        /* --------------------------------------------------------------------
         * attribute and / or default value
         * --------------------------------------------------------------------
         */
        min = att.Min.ToDouble();
        max = att.Max.ToDouble();
        // Same order as in the float entry: the factor and bounds come first, then the default
        // through w.
        w   = att.Val.ToDouble();
        /* --------------------------------------------------------------------
         * attributes for explicit US / SI min and max as well as default value
         * --------------------------------------------------------------------
         */
        if (att.MinUS != null) min = att.MinUS.ToDouble() / conversionFactor;
        if (att.MaxUS != null) max = att.MaxUS.ToDouble() / conversionFactor;
        if (att.Val == null && att.ValUS != null)
        {
            v = att.ValUS.ToDouble();
            w = v / conversionFactor; 
        }
        vStr = GetVString();
    }
    public override void SetToDefaultValue()
    {
        w = att.Val.ToDouble();
        if (att.Val == null && att.ValUS != null)
        {
            if (U.IsUS)
                v = att.ValUS.ToDouble();
            else
            {
                double convFactor = U.ConversionFactor(unit);
                w = att.ValUS.ToDouble() / convFactor;
            }
        }
    }
    public override void LoadFromReport(string[] lines, ref int i)
    {
        base.LoadFromReport(lines, ref i);
        string[] shards = lines[i].Split('\t');
        if (shards != null && shards.Length > 2)
            w = shards[2].ToDouble();
    }
    public override string ReportText()
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        double convFactor = U.ConversionFactor(unit);
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor; }

        return Name + "\t" + Description + "\t" + GetVString() + "\t" + u1 + "\t" + (v*convFactor).ToString(format) + "\t" + u2;
    }
    public override string ReportTableHeader(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        if (swapUnits) RBase.Swap(ref u1, ref u2);
        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return Name + ", " + u1 + "\t" + Name + ", " + u2;
        if (u1.IsEmpty()) return Name;
        return Name + ", " + u1;
    }
    public override string ReportHtmlTableHeader(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        if (swapUnits) RBase.Swap(ref u1, ref u2);
        if (u1.IsEmpty())
            return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml() + "</font></th>";
        string cell = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u1).GetHtml() + "</font></th>";
        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return cell + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u2).GetHtml() + "</font></th>";
        return cell;
    }
    public override string ReportTable(bool bothUnits)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        double convFactor = U.ConversionFactor(unit);
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor; }

        if (bothUnits && u1 != u2 && u1.IsNotEmpty()) return (vStr.IsEmpty() ? " " : GetVString()) + "\t" + (vStr.IsEmpty() ? string.Empty : (v*convFactor).ToString(format));
        return vStr.IsEmpty() ? " " : GetVString();
    }
    public override string ReportHtmlTable(bool bothUnits, string color)
    {
        string u1 = unit;
        string u2 = U.SwapUnits(unit);
        double convFactor = U.ConversionFactor(unit);
        if (swapUnits) { RBase.Swap(ref u1, ref u2); convFactor = 1/convFactor; }

        if (Description.Contains("[Check]")) color = "#9999FF";
        else if (Description.Contains("[Warning]")) color = "#FFFF00";
        else if (Description.Contains("[Error]")) color = "#FF0000";
        string cell = "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (vStr.IsEmpty() ? "-" : GetVString()) + "</font></td>";
        if (bothUnits && u1 != u2 && u1.IsNotEmpty())
        {
            return cell + "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (v*convFactor).ToString(format) + "</font></td>";
        }
        return cell;
    }
    public override string ReportLine()
    {
        return Name + ":\t" + (vStr.IsEmpty() ? " " : GetVString()) + "\t" + unit;
    }
    public override void Save(FieldInfo f, RSaveStream b)
    {
        b += f.Name;
        b += att.CanBeNull && vStr.IsEmpty() ? double.NaN : w;
    }
    public override void Load(RLoadStream b, EREntryType prevType)
    {
        w = (double) b;
    }
    public override string GetVString()
    {
        if (v.IsEmpty()) { if (vStr.IsNotEmpty()) _v = vStr.ToDouble(); vStr = null; return string.Empty;}
        return v.ToString(format);
    }
    public override string GetWString()
    {
        return w.IsEmpty() ? string.Empty : w.ToString(format);
    }
    public override EREntryType GetEntryType()
    {
        return EREntryType.Double;
    }
    protected override void DrawSlider()
    {
        if (slider && min < max)
        {
            double v0 = v;
            // GUILayout.HorizontalSlider takes floats, so the value and bounds are narrowed for
            // drawing.
            if (IsReadOnly()) GUILayout.HorizontalSlider((float)_v, (float)minw, (float)maxw);
            else
            {
                float f0 = (float)_v;
                float f1 = GUILayout.HorizontalSlider(f0, (float)minw, (float)maxw);
                // _v is replaced only when the slider returned a different float; otherwise every
                // frame would round the stored double to float precision.
                if (f1 != f0) _v = f1;
                if (GUI.changed && _v != v0)
                {
                    entryTextChanged = true;
                    RPackage.focusedEntry = this;
                    vStr = GetVString();
                    parentTab.ValueChanged(this, v0, false);
                }
            }
            MouseOverControl();
        }
    }
    public override void ChangeValue()
    {
        double v0 = _v;
        try
        {
            if (att.CanBeNull && vStr.IsEmpty())
                _v = double.NaN;
            else
                _v = Convert.ToDouble(vStr);
        }
        catch (Exception)
        {
            // Text that fails to parse falls back to min, as in the float entry.
            _v = min;
        }
        if (min < max) _v = _v.Clamp(minw, maxw);
        parentTab.ValueChanged(this, v0, true);
    }
    /// <summary>
    /// min, max and the argument are narrowed to float for V2, so results carry float precision.
    /// </summary>
    public double GetInvNormal() { V2 v = new V2((float) min,(float) max); return v.GetInvNormal((float)w); }
    public V2 MinMax()          { return new V2((float) min,(float) max); }
    public double GetInvNormal(double a) { return MinMax().GetInvNormal((float)a); }
    public double GetNormal(double a) { return MinMax().GetNormal((float)a); }

    public static implicit operator double(REntryDouble f)
    {
        // Reading the entry as a double yields w.
        return f.w;
    }
}
/// <summary> Vector3, not converted
/// </summary>
[Serializable]
public class REntryVector3 : REntryUnitFormat
{
    /// <summary>
    /// The value, per-component bounds and slider layout are public serialized fields, and no unit
    /// conversion is applied to any of them.
    /// </summary>
    [HideInInspector]
    public Vector3 v;
    [HideInInspector]
    public Vector3 min;
    [HideInInspector]
    public Vector3 max;
    [HideInInspector]
    public ERSliderStyle sliderStyle;

    /* ------------------------------------------------------------------------
     * Constructor
     * ------------------------------------------------------------------------
     */
    public REntryVector3() : base() { }

    public override void StartGui(FieldInfo f)
    {
        base.StartGui(f);

        if (att != null)
        {
            Vector3 amin = att.Min.ToVector3();
            Vector3 amax = att.Max.ToVector3();
            for (int j = 0; j < 3; j++)
            {
                // A component takes the attribute's bounds only when both of its serialized bounds
                // are zero, so bounds already set on the object survive.
                if (min[j] == 0f && max[j] == 0f)
                {
                    min[j] = amin[j];
                    max[j] = amax[j];
                }
            }
            slider = att.Slider;
            // The value is reset from att.Val every time the GUI starts.
            v = att.Val.ToVector3();
            // When the slider is off or has no style, the style comes from the attribute and the
            // slider is on exactly when that style is not None; this runs after att.Slider, so it
            // can override it.
            if (!slider || sliderStyle == ERSliderStyle.None)
            {
                sliderStyle = att.SliderStyle;
                slider = sliderStyle != ERSliderStyle.None;
            }
        }
    }
    public override void SetToDefaultValue()
    {
        v = att.Val.ToVector3();
    }

    public override void Save(FieldInfo f, RSaveStream b)
    {
        b += f.Name;
        b += v; 
    }
    public override void Load(RLoadStream b, EREntryType prevType)
    {
        v = (Vector3) b;
    }
    public override string GetVString()
    {
        string x = v.x.ToString(format);
        string y = v.y.ToString(format);
        string z = v.z.ToString(format);
        return x + "," + y + "," + z;
    }
    public override EREntryType GetEntryType()
    {
        return EREntryType.Vector3;
    }
    protected override void DrawSlider()
    {

        if (!slider) return;
        // The Short style lays all component sliders in one horizontal row, which is closed after
        // the loop.
        if (sliderStyle == ERSliderStyle.Short) GUILayout.BeginHorizontal();

        for (int i = 0; i < 3; i++)
        {
            // Components whose min is not below max get no slider.
            if (min[i] < max[i])
            {
                Vector3 v0 = v;
                if (IsReadOnly()) GUILayout.HorizontalSlider(v[i], min[i], max[i]);
                else
                {
                    // v is a field, so the indexer writes the component in place.
                    v[i] = GUILayout.HorizontalSlider(v[i], min[i], max[i]);
                    // Unity's Vector3 inequality uses a small tolerance, so a change too tiny to
                    // pass it is not reported.
                    if (GUI.changed && v != v0)
                    {
                        entryTextChanged = true;
                        RPackage.focusedEntry = this;
                        vStr = GetVString();
                        parentTab.ValueChanged(this, v0, false);
                    }
                }
                MouseOverControl();
            }
        }
        if (sliderStyle == ERSliderStyle.Short) GUILayout.EndHorizontal();
    }
    public override void ChangeValue()
    {
        Vector3 v0 = v;
        try
        {
            v = vStr.ToVector3();
        }
        catch (Exception)
        {
            // If parsing throws, the value falls back to the min vector.
            v = min;
        }
        for (int i = 0; i < 3; i++)
        {
            // Each component is clamped only within its own valid range, and the tab then gets the
            // previous vector and true.
            if (min[i] < max[i]) v[i] = v[i].Clamp(min[i], max[i]);
        }
        parentTab.ValueChanged(this, v0, true);
    }


    public static implicit operator Vector3(REntryVector3 f)
    {
        // Returns v as stored, with no conversion.
        return f.v;
    }
}
