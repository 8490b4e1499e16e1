/*
 * Holds the settings and readouts of a range-finding tab for two transceivers, and keeps dependent
 * settings consistent while the user edits them. ValueChanged is the hub. Each edited entry
 * recomputes its partner: step and count over the MinFreq–MaxFreq span, phase shift and count over
 * the distance light covers in one time bin, and the minimum and maximum distances. It also
 * rewrites descriptions with a feet-and-inches rendering before passing the change to the base
 * class. StartGui seeds the frequency span when it is unset, and SetIP with the three methods
 * after it reconfigures the local adapter through netsh, then starts IEXPLORE.EXE.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using LorriMex;

[RAtt(ERAtt.Name, "Range Finder", ERAtt.Description, "Test for direct transmissions between two TRs")]
[Serializable]
public class Module_Briririx_RangeFinder : RTab
{
    /// <summary>
    /// Plain floats, not editor entries, that bound the sweep span the step and count handlers
    /// divide; StartGui fills them with 911 and 921 when both are still zero.
    /// </summary>
    public float MinFreq;
    public float MaxFreq;

    [RAtt(ERAtt.Name, "{D}Freq", ERAtt.Description, "Frequency step size", ERAtt.Unit, "MHz", ERAtt.Format, "##.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .002, 10)]
    public REntryFloat FreqStep;

    [RAtt(ERAtt.Name, "#Freqs", ERAtt.Description, "Number of Frequencies", ERAtt.Unit, "", ERAtt.Format, "###0", ERAtt.Slider, ERAtt.Val, 5, ERAtt.MinMax, 1, 5000)]
    public REntryInt FreqN;

    /// <summary>
    /// The slider limits equal 9.832761 ft divided by 450 and by 1, which are the shifts that the
    /// PhaseN range of 1 to 450 produces in the PhaseN handler.
    /// </summary>
    [RAtt(ERAtt.Name, "{D}Phase", ERAtt.Description, "Range Bin Phase Shift", ERAtt.Unit, "ft", ERAtt.Format, "##.0##", ERAtt.Slider, ERAtt.MinMax, 0.021851f, 9.832761f, ERAtt.Val, 0.021851f)]
    public REntryFloat PhaseShift;

    [RAtt(ERAtt.Name, "#Phases", ERAtt.Description, "Number of phase shifts per range bin", ERAtt.Unit, "", ERAtt.Format, "##0", ERAtt.Slider, ERAtt.MinMax, 1, 450, ERAtt.Val, 450)]
    public REntryInt PhaseN;


    [RAtt(ERAtt.Name, "TR Dist", ERAtt.Description, "Distance between 2 transceivers", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 3f / 4f, ERAtt.MinMax, 0, 100)]
    public REntryFloat TrSeparation;

    [RAtt(ERAtt.Name, "Dist_0", ERAtt.Description, "Minimum Range Distance", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 0, 100)]
    public REntryFloat MinDist;

    [RAtt(ERAtt.Name, "Dist_1", ERAtt.Description, "Maximum Range Distance", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 100, ERAtt.MinMax, 0, 100)]
    public REntryFloat MaxDist;

    [RAtt(ERAtt.Name, "#Scans", ERAtt.Description, "Number of Scans", ERAtt.Format, "0", ERAtt.Slider)]
    public REntryInt ScanN;

    [RAtt(ERAtt.Name, "Doppler", ERAtt.Description, "Use Doppler Radar Mode")]
    public REntryBool Doppler;

    [RAtt(ERAtt.Name, "Active", ERAtt.Description, "Perform real radar scan, as opposed to simulated scan")]
    public REntryBool Active;

    [RAtt(ERAtt.Name, "Path Loss", ERAtt.Description, "L = 10 * n * Log_10^(d), where d is 1000 m, of a 1-GHz radar signal traveling through current air conditions", ERAtt.Unit, "dB", ERAtt.Format, "###.", ERAtt.Slider, ERAtt.Val, 100, ERAtt.MinMax, 0, 200, ERAtt.ShowIf, "Active", false)]
    public REntryFloat PathLoss;

    [RAtt(ERAtt.Name, "Scan", ERAtt.Description, "Turn on radar unit to start range scanning", ERAtt.Val, true)]
    public REntryBool Scan;

    [RAtt(ERAtt.Name, "Tx Pow", ERAtt.Description, "Transmission Power", ERAtt.Unit, "{m}W", ERAtt.Format, "####", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 1000)]
    public REntryFloat TxPower;

    [RAtt(ERAtt.Name, "#Surveys", ERAtt.Description, "Number of survey scans")]
    public REntryInt SurveyN;

    /// <summary>
    /// These distance averages and the power averages below are readouts: their attributes carry no
    /// slider, value or range.
    /// </summary>
    [RAtt(ERAtt.Name, "Dist 10^0", ERAtt.Description, "Scan distance, 1 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000")]
    public REntryFloat AvgDist_1;
    [RAtt(ERAtt.Name, "Dist 10^1", ERAtt.Description, "Scan distance, 10 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000")]
    public REntryFloat AvgDist_10;
    [RAtt(ERAtt.Name, "Dist 10^2", ERAtt.Description, "Scan distance, 100 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000")]
    public REntryFloat AvgDist_100;
    [RAtt(ERAtt.Name, "Dist 10^3", ERAtt.Description, "Scan distance, 1000 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000")]
    public REntryFloat AvgDist_1000;
    [RAtt(ERAtt.Name, "Dist 10^4", ERAtt.Description, "Scan distance, 10000 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000")]
    public REntryFloat AvgDist_10000;

    [RAtt(ERAtt.Name, "Pow 10^0", ERAtt.Description, "Scan power, 1 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000")]
    public REntryFloat AvgPower_1;
    [RAtt(ERAtt.Name, "Pow 10^1", ERAtt.Description, "Scan power, 10 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000")]
    public REntryFloat AvgPower_10;
    [RAtt(ERAtt.Name, "Pow 10^2", ERAtt.Description, "Scan power, 100 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000")]
    public REntryFloat AvgPower_100;
    [RAtt(ERAtt.Name, "Pow 10^3", ERAtt.Description, "Scan power, 1000 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000")]
    public REntryFloat AvgPower_1000;
    [RAtt(ERAtt.Name, "Pow 10^4", ERAtt.Description, "Scan power, 10000 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000")]
    public REntryFloat AvgPower_10000;

    [RAtt(ERAtt.Name, "Hampden", ERAtt.Description, "Set IP settings for Hampden office")]
    public REntryMethod Method_HampdenIP;
    [RAtt(ERAtt.Name, "Shea", ERAtt.Description, "Set IP settings for Shea Center in Highlands Ranch office")]
    public REntryMethod Method_HighlandsRanchIP;
    [RAtt(ERAtt.Name, "Parker", ERAtt.Description, "Set IP settings for Parker office")]
    public REntryMethod Method_ParkerIP;

    //==========================================================================
    protected float TimeBin_ns = 10;
    //--------------------------------------------------------------------------
    public override void ValueChanged(REntry entry, object prevVal, bool save)
    {
        // Step drives here: the count is the whole number of steps that fit the span, then the
        // step is widened so exactly that many fill it; with a span of 911 to 921 and a step of 3,
        // FreqN becomes floor(10 / 3) = 3 and the step 10 / 3 ≈ 3.333.
        if (entry == FreqStep)
        {
            FreqN.v = ((MaxFreq - MinFreq) / (float)FreqStep).Floor();
            FreqStep.v = (MaxFreq - MinFreq) / FreqN;
        }
        else if (entry == FreqN)
        {
            // Here the count drives and the step follows.
            FreqStep.v = (MaxFreq - MinFreq) / FreqN;
            // Rounding, not flooring, absorbs float error in span / step; for example FreqN 4
            // gives a step of 2.5 and the count comes back as 4.
            FreqN.v = ((MaxFreq - MinFreq) / (float)FreqStep).Round();
        }
        else if (entry == PhaseShift)
        {
            // A 10 ns time bin in seconds; times the in-air light speed it gives 9.832761 ft, the
            // distance one bin spans, which the phase shift slices into equal parts.
            float c = TimeBin_ns / 1e9f;
            // A 1 ft request gives floor(9.832761 / 1) = 9 slices, and the next line snaps the
            // shift to 9.832761 / 9 ≈ 1.0925 ft.
            PhaseN.v = (c * AirLightSpeed_ft_per_sec / (float)PhaseShift).Floor();
            PhaseShift.w = (c * AirLightSpeed_ft_per_sec / PhaseN);

            // The text is built once and put on both entries, so each description shows the shift,
            // e.g. 1',1.11" for 1.0925 ft.
            string ft_in = ToFtInch(PhaseShift);
            AppendFtInch(PhaseN, ",  {D}Phase = ", ft_in);
            AppendFtInch(PhaseShift, " = ", ft_in);
        }
        else if (entry == PhaseN)
        {
            float c = TimeBin_ns / 1e9f;
            // Count drives here: the shift is the bin distance split into PhaseN parts.
            PhaseShift.w = c * AirLightSpeed_ft_per_sec / PhaseN;

            string ft_in = ToFtInch(PhaseShift);
            AppendFtInch(PhaseN, ",  {D}Phase = ", ft_in);
            AppendFtInch(PhaseShift, " = ", ft_in);

            // Rederives the count from the snapped shift to keep the pair consistent.
            PhaseN.v = (c * AirLightSpeed_ft_per_sec / (float)PhaseShift).Round();
        }
        else if (entry == TrSeparation)
        {
            AppendFtInch(TrSeparation, " = ");
        }
        else if (entry == MinDist)
        {
            // Keeps MinDist no greater than MaxDist by pulling the other bound along instead of
            // rejecting the edit; the MaxDist branch mirrors this.
            if ((float)MinDist > (float)MaxDist)
            {
                MaxDist.w = (float)MinDist;
            }
            AppendFtInch(MinDist, " = ");
        }
        else if (entry == MaxDist)
        {
            if ((float)MinDist > (float)MaxDist)
            {
                MinDist.w = (float)MaxDist;
            }
            AppendFtInch(MaxDist, " = ");
        }

        // Runs after every partner value is adjusted, so the base class sees the settled state.
        base.ValueChanged(entry, prevVal, save);
    }
    protected string ToFtInch(REntryFloat f)
    {
        // Returns empty for a non-float entry, which AppendFtInch produces when its as-cast is
        // applied to an REntryInt.
        if (f == null) return string.Empty;
        // Whole feet first, then the fractional foot times 12 as inches with up to three decimals;
        // 1.0925 gives 1',1.11".
        return string.Empty.Append(f.w.Floor().ToString("#0"), "',", (f.w.Frac() * 12).ToString("#0.0##"), "\"");
    }
    protected void AppendFtInch(REntry f, string separationStr = " = ", string ft_in = "")
    {
        // Callers for integer entries pass the text in, because the cast yields null for them and
        // the result would be empty.
        if (ft_in.IsEmpty()) ft_in = ToFtInch(f as REntryFloat);

        // The first call stores the untouched description, so later calls rebuild from it and the
        // suffix is replaced rather than stacked.
        if (f.OriginalDescription.IsEmpty())
        {
            f.OriginalDescription = f.Description;
        }

        if (f.OriginalDescription.IsNotEmpty())
        {
            f.Description = f.OriginalDescription.Append(separationStr, ft_in);
        }
    }
    //--------------------------------------------------------------------------
    public float AirLightSpeed_ft_per_sec { get { return 9.832761e8f; } }
    //--------------------------------------------------------------------------
    public override void StartGui()
    {
        // Both zero means the span was never set, as on a fresh instance; a saved span is left
        // alone.
        if (MinFreq == 0 && MaxFreq == 0)
        {
            MinFreq = 911;
            MaxFreq = 921;
        }

        base.StartGui();
    }
    //==========================================================================
    public static void SetIP(string args)
    {
        // Runs netsh hidden and without the shell, blocking until it exits; the exit code is not
        // read.
        Process process = new Process();
        process.StartInfo.FileName = "netsh.exe";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.Arguments = args;
        process.Start();
        process.WaitForExit();
        process.Dispose();
    }
    public void HampdenIP()
    {
        // Switches the adapter's address and DNS to DHCP, waits one second, then starts
        // IEXPLORE.EXE.
        SetIP("interface ip set address \"Local Area Connection\" dhcp");
        SetIP("interface ip set dns \"Local Area Connection\" dhcp");
        Thread.Sleep(1000);
        Process.Start("IEXPLORE.EXE");
    }
    public void HighlandsRanchIP()
    {
        // Sets a static address, mask and gateway, then one static DNS server; the add commands
        // append further entries after it.
        SetIP("interface ip set address name=\"Local Area Connection\" static 203.0.113.138 255.255.255.0 203.0.113.1");
        SetIP("interface ip set dns \"Local Area Connection\" static 205.171.2.65");
        SetIP("interface ip add dns \"Local Area Connection\" addr =  205.171.2.65");
        SetIP("interface ip add dns \"Local Area Connection\" addr =  205.171.3.65");
        Thread.Sleep(1000);
        Process.Start("IEXPLORE.EXE");
    }
    public void ParkerIP()
    {
        // Takes the address from DHCP but sets a static DNS server plus one added entry.
        SetIP("interface ip set address \"Local Area Connection\" dhcp");
        SetIP("interface ip set dns \"Local Area Connection\" static 216.146.35.35");
        SetIP("interface ip add dns \"Local Area Connection\" addr =  216.146.36.36");
        Thread.Sleep(1000);
        Process.Start("IEXPLORE.EXE");
    }

}
