/*
 * Holds the chronograph's settings as framework entries: the unit system, plus signal delay and
 * duration picked from drop-down lists filled by the Get methods. It also has a toggle that
 * reveals an arrow link and three display flags. ValueChanged reacts only to saved edits. A unit
 * switch calls the package conversion, rounds the values held by the chronograph's temperature,
 * wind and distance members, and rescales the arrow speed, while the display flags are kept
 * exclusive. Loaded repeats the US branch, so a saved US choice is applied again after loading.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Settings"),
 RAtt(ERAtt.Description, "Chronograph settings")]
public class RChronograph_Settings : RTab
{
    [HideInInspector]
    [RAtt(ERAtt.Name, "Units"),
     RAtt(ERAtt.Description, "Type of units"),
     RAtt(ERAtt.Val, "US"),
     RAtt(ERAtt.DropDownListItems, "GetUnits")]
    public REntryDropDownList UnitType;
    [HideInInspector]
    [RAtt(ERAtt.Name, "Delay, s"),
     RAtt(ERAtt.Description, "Signal Delay in seconds"),
     RAtt(ERAtt.Val, "10"),
     RAtt(ERAtt.DropDownListItems, "GetDelayVals"),
     RAtt(ERAtt.Unit, "s")]
    public REntryDropDownList Delay;
    /// <summary>
    /// Parses the selected drop-down string, so the default "10" gives 10f.
    /// </summary>
    public float delay { get { return Delay.GetVString().ToFloat(); } }

    [HideInInspector]
    [RAtt(ERAtt.Name, "Duration, s"),
     RAtt(ERAtt.Description, "Signal duration in seconds"),
     RAtt(ERAtt.Val, "2"),
     RAtt(ERAtt.DropDownListItems, "GetDurationVals"),
     RAtt(ERAtt.Unit, "s")]
    public REntryDropDownList Duration;

    /// <summary>
    /// Each item is "code|text"; the part before the bar matches the "US" default and the "US"
    /// comparisons in ValueChanged and Loaded, so these must change together.
    /// </summary>
    public string[] GetUnits()
    {
        return new string[] { 
            "US|English units, such as yds, ft/s, mph, ^o_F", 
            "SI|Metric units, such as m, m/s, ^o_C"
        }; 
    }
    public string[] GetDelayVals()
    {
        return new string[]
        {
            "0", "1", "2","4", "6", "8", "10", "15", "20"
        };
    }

    public string[] GetDurationVals()
    {
        return new string[]
        {
            "1", "2", "3","4"
        };
    }
    
    /// <summary>
    /// Integer parse of the selected duration item, which feeds SmpN below.
    /// </summary>
    public int duration { get { return Duration.GetVString().ToInt(); } }
    /// <summary>
    /// With "2" selected this is 44100 × 2 = 88200.
    /// </summary>
    public int SmpN { get { return 44100 * duration; } }
    public int WindowSize = 64;

    [HideInInspector]
    [RAtt(ERAtt.Name, "Arrows"),
     RAtt(ERAtt.Description, "Advanced settings for arrows")]
    public REntryBool AdvancedSettings;

    [RAtt(ERAtt.Name, "Arrow"),
     RAtt(ERAtt.Description, "Current Arrow"),
      RAtt(ERAtt.ShowIf, "Show_ArrowLink", true)]
    public REntryLink ArrowLink;

    /// <summary>
    /// ArrowLink's ShowIf reads this, so the link is only offered while AdvancedSettings is ticked.
    /// </summary>
    public bool Show_ArrowLink { get { return AdvancedSettings.v; } }
    /// <summary>
    /// The as cast yields null when the link is empty or points at another type, so callers must
    /// check for null.
    /// </summary>
    public RChronograph_Arrow_List_Item Arrow_List_Item { get { return ArrowLink.Link as RChronograph_Arrow_List_Item; } }

    [HideInInspector]
    [RAtt(ERAtt.Name, "f'(x)"),
     RAtt(ERAtt.Description, "Use second derivative"),
     RAtt(ERAtt.ShowIf, false)]
    public REntryBool UseSecondDerivative;

    [HideInInspector]
    [RAtt(ERAtt.Name, "Shot"),
     RAtt(ERAtt.Description, "Display shot signal"),
     RAtt(ERAtt.Val, true),
     RAtt(ERAtt.ShowIf, false)]
    public REntryBool DisplayShot;
    [HideInInspector]
    [RAtt(ERAtt.Name, "Bow"),
     RAtt(ERAtt.Description, "Display bow signal"),
     RAtt(ERAtt.Val, false),
     RAtt(ERAtt.ShowIf, false)]
    public REntryBool DisplayBow;
    [HideInInspector]
    [RAtt(ERAtt.Name, "Arrow"),
     RAtt(ERAtt.Description, "Display arrow signal"),
     RAtt(ERAtt.Val, false),
     RAtt(ERAtt.ShowIf, false)]
    public REntryBool DisplayArrow;

    /// <summary>
    /// Null when the parent tab is not an RChronograph; actions guards against that, but
    /// ValueChanged and Loaded assume a chronograph parent.
    /// </summary>
    private RChronograph Chronograph { get { return ParentTab as RChronograph; } }
    private RChronograph_Actions actions { get { return Chronograph == null ? null : Chronograph.actions; } }
    public override void StartGui()
    {
        base.StartGui();
    }
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Only saved changes are handled here; other edits go straight to the base handler.
        if (save)
        {
            if (entry == UnitType)
            {
                if ((string)UnitType == "US")
                {
                    Pkg.ConvertToUS();
                    // Temperature is converted explicitly from the stored value: 20 becomes 1.8 ×
                    // 20 + 32 = 68 before Round(10).
                    Chronograph.temperature.SetTemperature((Chronograph.temperature.Temperature.v * 1.8f + 32f).Round(10));
                    Chronograph.wind.SetWindSpeed(Chronograph.wind.WindSpeed.v.Round(5));
                    Chronograph.distance.SetDistance(Chronograph.distance.Distance.v.Round(10));
                    // Dividing by 0.3048 turns metres into feet: 60 m/s becomes about 196.85 ft/s.
                    actions.arrowSpeed /= 0.3048f;
                }
                else
                {
                    Pkg.ConvertToSI();
                    // temperature_C reverses the Fahrenheit formula, so 68 returns to 20 before
                    // rounding.
                    Chronograph.temperature.SetTemperature(Chronograph.temperature.temperature_C.Round(5));
                    // ConvertToSI has turned miles per hour into kilometres per hour (10 becomes
                    // 16.09) and yards into metres (20 becomes 18.288); both are only rounded here.
                    Chronograph.wind.SetWindSpeed(Chronograph.wind.WindSpeed.v.Round(5));
                    Chronograph.distance.SetDistance(Chronograph.distance.Distance.v.Round(10));
                    // Inverse of the US branch: 196.85 × 0.3048 gives about 60 again.
                    actions.arrowSpeed *= 0.3048f;
                }
            }
            else if (entry == DisplayShot || entry == DisplayBow || entry == DisplayArrow)
            {
                // All three flags are cleared and the edited one forced on, so exactly one stays
                // set, even when the user tries to untick the current one.
                DisplayShot.v = false;
                DisplayBow.v = false;
                DisplayArrow.v = false;
                ((REntryBool)entry).v = true;
            }
            else if (entry == AdvancedSettings)
            {
                // AdvancedSettings drives ArrowLink's visibility through Show_ArrowLink, and the
                // tab menu is reset after it changes.
                Pkg.ResetTabMenu();
            }
        }
        // Runs for every change, after the unit and flag handling above.
        base.ValueChanged(entry, prevVal, save);
    }
    public override void Loaded()
    {
        base.Loaded();
        // After loading, US mode applies the same scaling as switching to US. This means the
        // loaded values are treated as metric; the arrow speed is kept with its unit ("fps").
        if ((string)UnitType == "US")
        {
            Pkg.ConvertToUS();
            Chronograph.temperature.SetTemperature((Chronograph.temperature.Temperature.v * 1.8f + 32f).Round(10));
            Chronograph.wind.SetWindSpeed(Chronograph.wind.WindSpeed.v.Round(5));
            Chronograph.distance.SetDistance(Chronograph.distance.Distance.v.Round(10));
        }
    }
}
