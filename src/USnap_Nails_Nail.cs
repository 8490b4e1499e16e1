/*
 * Holds one soil nail's geometry, its bar or tube, and the tension (T-force) profile along its
 * length, which CalcTForces computes for the kind of wall tab that owns the parent nail list. On a
 * nailed wall with a bar, and on a flexible facing, CalcTForces builds one rising curve from the
 * head and one from the tail. It does this by stepping 100 segments and sampling each soil's qu,
 * then joins the two curves where they meet. An ArmorMax anchor gets one constant tension instead.
 * Each branch rewrites the TForces rows and fills tForcePnts and tForcePs from them. ValueChanged
 * re-derives EndPoint (and, on nailed walls, StartPoint from C_dH), recomputes, then asks the
 * parent Nails tab and the slice lines to update.
 */
using System.Collections.Generic;
using LorriMex;
using UnityEngine;

/// <summary>
/// The strings after ShowIf and ReadOnly name bool properties declared in the PROPERTIES region
/// below, paired with the value they are matched against.
/// </summary>
[System.Serializable]
[RAtt(ERAtt.Name, "Nail", ERAtt.Description, "Soil nail specification")]
public class USnap_Nails_Nail : RTab
{
    #region VARIABLE DECLARATIONS

    /// <summary>
    /// Not typed in directly: ValueChanged moves it onto the wall face when C_dH changes on a
    /// nailed wall.
    /// </summary>
    [RAtt (ERAtt.Name, "Head", ERAtt.Description, "Start location of nail", 
        ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "IsUniform", false)]
    public REntryV2 StartPoint;
    /// <summary>
    /// Always derived in ValueChanged as StartPoint plus L along the x axis rotated by -delta, so
    /// editing L or delta moves the tail, not the head.
    /// </summary>
    [RAtt (ERAtt.Name, "Tail", ERAtt.Description, "End location of nail", 
        ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "IsUniform", false)]
    public REntryV2 EndPoint;
    /// <summary>
    /// Read through the bar property; the nailed-wall branch of CalcTForces returns early while
    /// this link does not resolve to a USnap_Bars_Bar.
    /// </summary>
    [RAtt (ERAtt.Name, "Nail", ERAtt.Description, "Bar used for this nail", ERAtt.ShowIf, "ShowBars", true, ERAtt.CanBeNull)]
    public REntryLink Bars;
    /// <summary>
    /// The flexible-facing branch of CalcTForces takes its capacity from Nails.tube.bar and its
    /// diameter from _tube or that bar, not from this link.
    /// </summary>
    [RAtt (ERAtt.Name, "Launched Nail", ERAtt.Description, "Tube and inner bar used for this nail", ERAtt.ShowIf, "ShowTubes", true, ERAtt.CanBeNull)]
    public REntryLink Tubes;
    /// <summary>
    /// Default 3 m; read-only in uniform mode. The nailed-wall and flexible branches of CalcTForces
    /// take their length from the parent's first nail, not from this field.
    /// </summary>
    [RAtt (ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 3f, ERAtt.ShowIf, "Show_L", true, ERAtt.ReadOnly, "ReadOnly_L", true)]
    public REntryFloat L;
    /// <summary>
    /// Degrees; ValueChanged and the drawing code rotate by -delta, so this sign convention ties
    /// EndPoint and tForcePnts together.
    /// </summary>
    [RAtt (ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.Val, 15f, ERAtt.ShowIf, "Show_delta", true, ERAtt.ReadOnly, "ReadOnly_delta", true)]
    public REntryFloat delta;
    /// <summary>
    /// Default 0.3 m below the wall top; editable only while the parent list is uniform.
    /// </summary>
    [RAtt(ERAtt.Name, "C_dH^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to this nail", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 0.3f, ERAtt.ReadOnly, "IsUniform", true)]
    public REntryFloat C_dH;
    [RAtt (ERAtt.Name, "Failure", ERAtt.Description, "Failure mode for wall slip surface", ERAtt.ReadOnly)]
    public REntryString Failure;
    [RAtt(ERAtt.Name, "L_fail^", ERAtt.Description, "Distance from nail head to failure surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
    public REntryFloat L_fail;
    [RAtt(ERAtt.Name, "T_Force^", ERAtt.Description, "Nail T-force", ERAtt.Unit, "kN", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
    public REntryFloat TForce;
    [RAtt(ERAtt.Name, "{f}_PO^", ERAtt.Description, "Resistance factor for soil nail pullout", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "isASD", false)]
    public REntryFloat phi_PO;
    [RAtt(ERAtt.Name, "R_PO^", ERAtt.Description, "Nominal pullout resistance", ERAtt.Unit, "kN", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "isASD", false)]
    public REntryFloat R_PO;
    [RAtt(ERAtt.Name, "{f}_T^", ERAtt.Description, "Resistance factor for soil nail in tension", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "isASD", false)]
    public REntryFloat phi_T;
    [RAtt(ERAtt.Name, "R_T^", ERAtt.Description, "Nominal tensile resistance of a soil nail", ERAtt.Unit, "kN", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "isASD", false)]
    public REntryFloat R_T;
    [RAtt(ERAtt.Name, "S_Force^", ERAtt.Description, "Nail shear-resistance at failure surface", ERAtt.Unit, "kN", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "ShowS", true)]
    public REntryFloat S;
    /// <summary>
    /// Owned by this nail and destroyed in OnDestroy.
    /// </summary>
    public GameObject nailLine;
    /// <summary>
    /// Cleared and refilled on every CalcTForces run; rows are ordered by distance from the head
    /// and each carries force, distance, soil and failure mode.
    /// </summary>
    [RAtt(ERAtt.Name, "T-Forces", ERAtt.Description, "Nail T-forces", ERAtt.CanAddItems, false)]
    public REntryList TForces;
    /// <summary>
    /// Drawing points: index 0 is the nail head, then one point per TForces row, offset from the
    /// nail axis by the row's force times a scale factor.
    /// </summary>
    public V2[] tForcePnts;
    /// <summary>
    /// One (distance, force) pair per TForces row, plus a final point 0.1 further along x than the
    /// last so the array is one longer than the rows.
    /// </summary>
    public V2[] tForcePs;
    /// <summary>
    /// Destroyed together with nailLine in OnDestroy.
    /// </summary>
    public List<GameObject> tForceLines = new List<GameObject>();

    // temp
    public bool isInstalled;
    public float _L_Fail; // for LSnap
    public float _tForce;
    public float _sForce; // for LSnap
    public bool hasTube;
    public bool hasBar;

    // CALCS
    public float qu;
    /// <summary>
    /// Set by the nailed-wall branch to the head soil's qu times the bar perimeter.
    /// </summary>
    public float r_PO;
    /// <summary>
    /// Converted from the bar's diameter in mm to metres before use.
    /// </summary>
    public float D; // m
    /// <summary>
    /// Set to the facing's tension limit T_by in the nailed-wall branch.
    /// </summary>
    public float T_max; // kN

    #endregion

    #region PROPERTIES

    /// <summary>
    /// These accessors chain through the parent USnap_Nails tab, so they need ParentTab to be one;
    /// the wall lookups below check Nails for null first.
    /// </summary>
    public USnap_Slope Slope { get { return LSnap.Slope; } }
    public USnap_Soils Soils { get { return LSnap.Soils; } }
    public USnap_Nails Nails { get { return ParentTab as USnap_Nails; } }
    public USnap LSnap { get { return Nails.LSnap; } }
    public USnap_Seismics seismics { get { return LSnap.Seismics; } }

    /// <summary>
    /// The parent list's owner is either the wall tab itself or a tab one level beneath it, so both
    /// are tried before giving up with null.
    /// </summary>
    public USnap_SnWall SnWall
    {
        get
        {
            if (ParentEntryList == null || Nails == null || Nails.ParentEntryList == null)
                return null;
            else if (Nails.ParentEntryList.parentTab is USnap_SnWall)
                return Nails.ParentEntryList.parentTab as USnap_SnWall;
            else
                return Nails.ParentEntryList.parentTab.ParentTab as USnap_SnWall;
        }
    }

    public USnap_Flex FlexWall
    {
        get
        {
            if (Nails == null || Nails.ParentEntryList == null)
                return null;
            else
                return Nails.ParentEntryList.parentTab as USnap_Flex;
        }
    }

    /// <summary>
    /// Same lookup as FlexWall; at most one of SnWall, FlexWall and ArmorMax matches, and
    /// CalcTForces tests them in that order.
    /// </summary>
    public USnap_ArmorMax ArmorMax { get { return Nails == null || Nails.ParentEntryList == null ? null : Nails.ParentEntryList.parentTab as USnap_ArmorMax; } }

    /// <summary>
    /// The bar picker appears only for nailed walls whose nails are set individually.
    /// </summary>
    public bool ShowBars { get { return SnWall != null && !IsUniform; } }
    /// <summary>
    /// Null when the link is empty or points at something other than a bar.
    /// </summary>
    public USnap_Bars_Bar bar { get { return Bars.Link as USnap_Bars_Bar; } }
    public USnap_Bars_Bar _bar { get; set; }

    public bool ShowTubes { get { return FlexWall != null && !IsUniform; } }
    public USnap_Tubes_Tube tube { get { return Tubes.Link as USnap_Tubes_Tube; } }
    public USnap_Tubes_Tube _tube { get; set; }

    public bool IsUniform { get { return Nails == null ? false : Nails.IsUniform; } }
    /// <summary>
    /// In uniform mode L is shown, read-only, only when the parent crops nails, since cropping
    /// makes lengths differ per nail.
    /// </summary>
    public bool Show_L { get { return Nails == null ? false : !IsUniform || (Nails.Show_crop && Nails.crop > 0); } }
    public bool ReadOnly_L { get { return IsUniform; } }
    /// <summary>
    /// In uniform mode delta is shown only when the parent fans its nails to a different end angle.
    /// </summary>
    public bool Show_delta { get { return Nails == null ? false : !IsUniform || (Nails.Show_deltaFan && Nails.delta.w != Nails.deltaFan.w); } }
    public bool ReadOnly_delta { get { return IsUniform; } }
    public bool isASD { get { return Pkg.Project.Settings.isASD; } }
    public bool ShowS { get { return RPackage.This.Package == ERPackage.LSnap || RPackage.This.Package == ERPackage.USnap; } }

    #endregion

    #region FUNCTIONS

    /// <summary>
    /// The base teardown runs first, then the GameObjects this nail created for its drawn lines are
    /// destroyed.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        if (nailLine != null)
            GameObject.Destroy(nailLine.gameObject);
        nailLine = null;
        if (tForceLines != null)
            foreach (GameObject go in tForceLines)
                GameObject.Destroy(go);
    }

    /// <summary>
    /// The index wraps, so with 3 rows tForce(4) returns row 1; an empty list returns null instead
    /// of throwing.
    /// </summary>
    public USnap_Nails_Nail_TForce tForce(int i) { return TForces.Length == 0 ? null : (TForces[i % TForces.Length] as USnap_Nails_Nail_TForce); }

    public USnap_Soils_Settings_Soil _soil { get; set; } // temp soil layers when check slope stability

    /// <summary>
    /// Each branch returns early without touching TForces when a required facing, bar, tube or soil
    /// is missing, so the previous rows stay in place.
    /// </summary>
    public void CalcTForces()
    {
        // Nails outside a list, or without a USnap owner, are skipped here.
        if (ParentEntryList == null)
            return;

        if (LSnap == null) // probably interpolated Nails for USnap
            return;

        if (Nails.NailList.Length == 0) // must not be part of USnap.Nails but part of interpolated nails
            return;

        V2 nailHead = StartPoint;
        V2 nailTail = EndPoint;
        // nailDelta steps the world position by 1/100 of the head-to-tail vector, while dPos later
        // steps the distance by 1/100 of the length used for the forces.
        int nParts = 100;
        V2 nailDelta = (nailTail - nailHead) / (float)nParts;
        float nailLen = nailTail.Distance(nailHead);

        USnap_Facing_sc scFacing;
        USnap_Facing_cip cipFacing;
        float S_H, S_V, T_by, out_TF, out_All, out_F;
        USnap_Soils_Settings_Soil soil;
        List<RNailTForce> TForce1, TForce2;
        float all, plateWidth, l1, new_qu, qu1, force;
        float _Fys;
        float _Fps;
        float R_Tg;
        float checkLen, sFactor, dPos;
        RNailTForce TF;
        V2 checkPos;
        float _r_PO;

        // Nailed wall with a bar: the force at the head is limited by the facing, and pullout adds
        // to it along the bar.
        if (SnWall != null && bar != null)
        {
            scFacing = SnWall.wall.facingBase as USnap_Facing_sc;
            cipFacing = SnWall.wall.facingBase as USnap_Facing_cip;
            // Only shotcrete and cast-in-place facings are handled; with any other facing, or
            // before their result variables exist, nothing is computed.
            if (scFacing == null && cipFacing == null) // could be soldier-pile
                return;
            if (SnWall.IsSC && SnWall.sc_vars3 == null) // no gui yet
                return;
            if (SnWall.IsCIP && SnWall.cip_vars3 == null) // no gui yet
                return;

            S_H = Nails.S_H;
            S_V = Nails.S_V;
            D = bar.D / 1000f;
            // T_by is the facing's tension limit and also the cap for every point on both curves;
            // the head force starts at the lower of it and the facing check TF.
            T_by = (SnWall.IsSC ? SnWall.sc_vars3.TN : SnWall.cip_vars3.TN).w / 1000f; // converted to kN
            out_TF = SnWall.checks.TF / 1000f;
            force = RMath.Min(T_by, out_TF);

            soil = Soils.Settings.GetSoilLayerAt(nailHead);
            if (soil == null)
                return;

            TForce1 = new List<RNailTForce>(); // T-Forces in first half of nail
            qu1 = soil.qu;
            // Pullout per metre is qu times the bar perimeter; for example qu = 100 and D = 0.025
            // m give about 7.85 per metre.
            all = qu1 * D * Mathf.PI;
            // The seismic factors of safety replace the static ones when seismics are on.
            _Fys = seismics.UseSeismics ? bar.Bar_Fys_FoS : bar.Bar_Fy_FoS;
            _Fps = seismics.UseSeismics ? bar.Bar_Fps_FoS : bar.Bar_Fp_FoS;
            R_Tg = all / _Fys;
            qu = qu1;
            r_PO = all;
            T_max = T_by;

            // The first nail's L is the base length for every nail in the list.
            REntryFloat nailL = Nails.nail(0).L;
            float I_min = Soils.Settings.GetMin_qu() / 0.0478803f;
            float I_max = Soils.Settings.GetMaxGamma() / 0.15708746f;
            // l1 and lenRatio compare a length-based ratio against the nail's length-to-height
            // ratio in feet; minFactor drops by 0.235 per unit of lenRatio, so lenRatio 1.8 gives
            // 0.1 and 1.375 gives 0.2.
            l1 = I_min / _Fys / (I_max * S_H / 0.3048f * S_V / 0.3048f);
            float H = SnWall.wall.H / 0.3048f;
            float lenRatio = l1 / (nailL.w / 0.3048f / H);
            float minFactor = (lenRatio - 1.8f) * -0.23529412f + 0.1f;
            float headAboveBase = (nailHead.y - SnWall.WallBase.y) / 0.3048f; // height of nail head above wall base, in feet
            float factor;
            // Heads at or above mid-height keep the full length. Lower heads scale linearly from
            // minFactor at the base up to 1 at mid-height. For example, with H = 20 ft, a head 5
            // ft up and minFactor 0.2, the factor is 5/10 × 0.8 + 0.2 = 0.6.
            if (headAboveBase >= H / 2)
                factor = 1f;
            else
                factor = (headAboveBase / (H / 2)) * (1f - minFactor) + minFactor;
            // The wall's ShortenTForces switch turns the shortening off entirely.
            if (Nails.SnWall != null && !Nails.SnWall.TabNails.ShortenTForces.v)
                factor = 1f;
            // nailLen from here on is the effective length that all distances, and the tail
            // curve's start, are measured with.
            nailLen = RMath.Clamp(0, (float)nailL * factor, nailLen);
            dPos = nailLen / nParts;

            checkLen = dPos;
            // The first segment adds yield-factored pullout to the head force before the head row
            // is capped at T_by.
            force += R_Tg * checkLen;

            TF = new RNailTForce();
            TF.TForce = RMathExtensions.Min(force, T_by);
            TF.NailDist = 0;
            TF.Soil = soil.SoilName;
            TF.FailureMode = "Punching/Flexure Failure";
            TForce1.Add(TF);

            // Walking from the head, each segment adds the local qu times sFactor. A row is
            // recorded only when qu changes between samples or on the last step, so each soil
            // layer contributes one corner of the curve. Reaching T_by records a tendon-failure
            // row and stops the walk.
            checkPos = nailHead + nailDelta;
            sFactor = D * Mathf.PI * dPos / _Fps;
            for (int i = 1; i < nParts; i++)
            {
                soil = Soils.Settings.GetSoilLayerAt(checkPos);
                new_qu = soil.qu.w;
                force += new_qu * sFactor;
                if (force >= T_by) // cap at tension capacity
                {
                    TF = new RNailTForce();
                    TF.TForce = T_by;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Tendon Failure";
                    TForce1.Add(TF);
                    break;
                }
                else if (new_qu != qu1 || i == nParts - 1)
                {
                    TF = new RNailTForce();
                    TF.TForce = force;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Pullout";
                    TForce1.Add(TF);
                }
                qu1 = new_qu;
                checkPos += nailDelta;
                checkLen += dPos;
            }

            // The tail curve starts at zero force at the tail and accumulates in the same way
            // toward the head.
            TForce2 = new List<RNailTForce>(); // T-Forces in second half of nail
            force = 0;
            soil = Soils.Settings.GetSoilLayerAt(nailTail);
            TF = new RNailTForce();
            TF.TForce = 0;
            TF.NailDist = nailLen;
            TF.Soil = soil.SoilName;
            TF.FailureMode = "Pullout";
            TForce2.Add(TF);
            qu1 = soil.qu;
            checkPos = nailTail - nailDelta;
            checkLen = nailLen - dPos;
            for (int i = 1; i < nParts; i++)
            {
                soil = Soils.Settings.GetSoilLayerAt(checkPos);
                new_qu = soil.qu;
                force += new_qu * sFactor;
                if (force >= T_by) // cap at tension capacity
                {
                    TF = new RNailTForce();
                    TF.TForce = T_by;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Tendon Failure";
                    TForce2.Add(TF);
                    break;
                }
                else if (new_qu != qu1 || i == nParts - 1)
                {
                    TF = new RNailTForce();
                    TF.TForce = force;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Pullout";
                    TForce2.Add(TF);
                }
                qu1 = new_qu;
                checkPos -= nailDelta;
                checkLen -= dPos;
            }
            // After reversing, both lists run in increasing distance, which the interpolation
            // below relies on.
            TForce2.Reverse(); // go from tail to head

            // Points are (distance, force), so GetY can interpolate each curve at any distance.
            V2[] headPnts = new V2[TForce1.Count], tailPnts = new V2[TForce2.Count];
            for (int i = 0; i < headPnts.Length; i++) 
                headPnts[i] = new V2(TForce1[i].NailDist, TForce1[i].TForce);
            for (int i = 0; i < tailPnts.Length; i++) 
                tailPnts[i] = new V2(TForce2[i].NailDist, TForce2[i].TForce);

            List<RNailTForce> TForce3 = new List<RNailTForce>();
            // If the head curve stops before the tail curve begins, both reached T_by, and
            // concatenating them leaves a plateau at T_by between them.
            if (headPnts[headPnts.Length - 1].x < tailPnts[0].x) // no intersections
            {
                for (int i = 0; i < TForce1.Count; i++) 
                    TForce3.Add(TForce1[i]);
                for (int i = 0; i < TForce2.Count; i++) 
                    TForce3.Add(TForce2[i]);
            }
            else
            {
                // Otherwise the scan starts at the second head row and steps dPos at a time until
                // the head curve is at or above the tail curve, which is where they cross.
                TForce3.Add(TForce1[0]);
                checkLen = TForce1[1].NailDist;
                for (int i = 0; i < nParts; i++)
                {
                    float a = headPnts.GetY(checkLen);
                    float a2 = tailPnts.GetY(checkLen);
                    if (a >= a2) // if previous intersection found
                    {
                        // Every row built here and just below sits at distance checkLen. The
                        // distance check only admits a row when the last stored distance differs,
                        // so at most one crossing row is added before the tail rows beyond the
                        // crossing.
                        for (int j = 0; j < headPnts.Length && headPnts[j].x < checkLen; j++)
                        {
                            if (checkLen != TForce3[TForce3.Count - 1].NailDist)
                                TForce3.Add(new RNailTForce()
                                {
                                    TForce = Mathf.Min(force, a2),
                                    NailDist = checkLen,
                                    Soil = TForce1[j].Soil,
                                    FailureMode = Mathf.Min(force, a2) >= T_by ? "Tendon Failure" : "Pullout"
                                });
                        }
                        if (checkLen != TForce3[TForce3.Count - 1].NailDist)
                            TForce3.Add(new RNailTForce()
                            {
                                TForce = a2,
                                NailDist = checkLen,
                                Soil = TForce1[TForce1.Count - 1].Soil,
                                FailureMode = a2 >= T_by ? "Tendon Failure" : "Pullout"
                            });
                        for (int j = 0; j < tailPnts.Length; j++)
                        {
                            if (tailPnts[j].x > checkLen && TForce2[j].NailDist != TForce3[TForce3.Count - 1].NailDist)
                                TForce3.Add(TForce2[j]);
                        }
                        break;
                    }
                    checkLen += dPos;
                }
            }

            // Rows are rebuilt from scratch. Each soil link is first pointed at the first soil
            // layer, then set by name.
            this.TForces.Items.Clear(); // start over
            foreach (RNailTForce tf in TForce3)
            {
                USnap_Nails_Nail_TForce f = TForces.AppendNewRowItem(this, true) as USnap_Nails_Nail_TForce;
                f.TForce.w = tf.TForce;
                f.NailDist.w = tf.NailDist;
                f.Soil.Link_Packet = LSnap.Soils.Settings.Soil(0);
                f.Soil.SetValue(tf.Soil);
                f.FailureMode.v = tf.FailureMode;
            }

            tForcePnts = new V2[TForces.Length + 1];
            tForcePnts[0] = nailHead;
            tForcePs = new V2[TForces.Length + 1];
            // The scale maps T_by to 90% of S_V·cos(delta). For example, S_V = 1.5 m, delta = 15°
            // and T_by = 200 give about 0.0065 m per kN, so a 100 kN row is drawn 0.65 m off the
            // axis.
            float _S_d = S_V * RMathExtensions.CosDeg(delta.w); // vertical spacing of nails along slope
            float ratio = 0.9f * _S_d / T_by; // 10% of S_d is reserved
            for (int i = 1; i < tForcePnts.Length; i++)
            {
                USnap_Nails_Nail_TForce tp = TForces[i - 1] as USnap_Nails_Nail_TForce;
                float _d = tp.NailDist.w;
                float hgt = tp.TForce.w * ratio;
                tForcePnts[i] = nailHead + new V2(_d, hgt).RotateDeg(-delta);
                tForcePs[i - 1] = new V2(_d, tp.TForce.w);
            }
            // The array always has at least one slot, so the else case only runs when no rows were
            // produced.
            if (tForcePs.Length >= 2)
                tForcePs[tForcePs.Length - 1] = tForcePs[tForcePs.Length - 2] + 0.1f * V2.XAxis;
            else
                tForcePs[tForcePs.Length - 1] = V2.zero;

        }
        else if (FlexWall != null)
        {
            // Flexible facing: the tube's bar sets the tension cap, and the facing plate's bearing
            // on the soil sets the head force.
            USnap_Facing_Flexible flexFacing = FlexWall.wall.facingFlex;
            if (flexFacing == null || flexFacing.inputs1 == null)
                return;
            if (Nails.tube == null)
                return;
            USnap_Bars_Bar tubeBar = Nails.tube.bar;
            if (tubeBar == null)
                return;

            // The 1e6 divisor and multiplier cancel, so out_All is the bar area times Bar_Fy.
            out_F = tubeBar.BarArea() / 1e6f;
            bool useSeismics = LSnap.Seismics.UseSeismics;
            REntryFloat _Fys2 = useSeismics ? tubeBar.Bar_Fys_FoS : tubeBar.Bar_Fy_FoS;
            out_All = out_F * tubeBar.Bar_Fy * 1e6f;
            R_Tg = out_All / _Fys2; // yielding resistance of the bar
            S_V = Nails.S_V;
            plateWidth = flexFacing.inputs1.b_PL / 1000f; // from mm to m
            // A tube stored on this nail takes priority over the parent tube's bar for the outer
            // diameter, in mm converted to metres.
            float D_tube = (_tube != null ? _tube.D_out : tubeBar.D_out) / 1000f;
            _r_PO = 0;

            soil = Soils.Settings.GetSoilLayerAt(nailHead);
            if (soil == null)
                return;

            // bearing capacity of the soil under the facing plate
            int surcharge = 0;
            // The surcharge term is held at zero, so bearing is c·Nc + γ·B·Nγ/2 for plate width B.
            // Multiplied by B² and capped at R_Tg, it gives the head force.
            float bearing = (float)soil.cohesion * (float)soil.Nc + surcharge * (float)soil.Nq + (float)soil.GammaS * plateWidth * (float)soil.Ngamma / 2f;
            _r_PO = Mathf.Min(bearing * RMathExtensions.Sqr(plateWidth), R_Tg);

            TForce1 = new List<RNailTForce>(); // T-Forces in first half of nail
            qu1 = soil.qu;
            all = qu1 * D_tube * Mathf.PI;
            float _Fvs = useSeismics ? tubeBar.Bar_Fvs_FoS : tubeBar.Bar_Fv_FoS;
            float R_Tn = all / _Fvs;
            // No length shortening is applied here: the effective length is always the first
            // nail's L.
            nailLen = (float)Nails.nail(0).L;
            dPos = nailLen / nParts; //length of each part
            checkLen = dPos;
            _r_PO += R_Tn * checkLen;

            TF = new RNailTForce();
            TF.TForce = RMathExtensions.Min(_r_PO, R_Tg);
            TF.NailDist = 0;
            TF.Soil = soil.SoilName;
            TF.FailureMode = "Punching/Flexure Failure";
            TForce1.Add(TF);
            checkPos = nailHead + nailDelta;
            sFactor = D_tube * Mathf.PI * dPos / _Fvs;
            // Same head-side walk as the nailed branch, capped at R_Tg instead of T_by.
            for (int i = 1; i < nParts; i++)
            {
                soil = Soils.Settings.GetSoilLayerAt(checkPos);
                new_qu = soil.qu.w;
                _r_PO += new_qu * sFactor;
                if (_r_PO >= R_Tg) // cap at tension capacity
                {
                    TF = new RNailTForce();
                    TF.TForce = R_Tg;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Tendon Failure";
                    TForce1.Add(TF);
                    break;
                }
                else if (new_qu != qu1 || i == nParts - 1)
                {
                    TF = new RNailTForce();
                    TF.TForce = _r_PO;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Pullout";
                    TForce1.Add(TF);
                }
                qu1 = new_qu;
                checkPos += nailDelta;
                checkLen += dPos;
            }
            TForce2 = new List<RNailTForce>(); // T-Forces in second half of nail
            _r_PO = 0;
            soil = Soils.Settings.GetSoilLayerAt(nailTail);
            TF = new RNailTForce();
            TF.TForce = 0;
            TF.NailDist = nailLen;
            TF.Soil = soil.SoilName;
            TF.FailureMode = "Pullout";
            TForce2.Add(TF);
            qu1 = soil.qu;
            checkPos = nailTail - nailDelta;
            checkLen = nailLen - dPos;
            for (int i = 1; i < nParts; i++)
            {
                soil = Soils.Settings.GetSoilLayerAt(checkPos);
                new_qu = soil.qu;
                _r_PO += new_qu * sFactor;
                if (_r_PO >= R_Tg) // cap at tension capacity
                {
                    TF = new RNailTForce();
                    TF.TForce = R_Tg;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Tendon Failure";
                    TForce2.Add(TF);
                    break;
                }
                // add soillayer if it changes...
                else if (new_qu != qu1 || i == nParts - 1)
                {
                    TF = new RNailTForce();
                    TF.TForce = _r_PO;
                    TF.NailDist = checkLen;
                    TF.Soil = soil.SoilName;
                    TF.FailureMode = "Pullout";
                    TForce2.Add(TF);
                }
                qu1 = new_qu;
                checkPos -= nailDelta;
                checkLen -= dPos;
            }
            TForce2.Reverse(); // go from tail to head
            V2[] headPnts = new V2[TForce1.Count], tailPnts = new V2[TForce2.Count];
            for (int i = 0; i < headPnts.Length; i++) 
                headPnts[i] = new V2(TForce1[i].NailDist, TForce1[i].TForce);
            for (int i = 0; i < tailPnts.Length; i++) 
                tailPnts[i] = new V2(TForce2[i].NailDist, TForce2[i].TForce);
            List<RNailTForce> TForce3_2 = new List<RNailTForce>();
            // Unlike the nailed branch, this scan starts at distance 0 and stores no separate head
            // row. No distance check is applied, so each head point before the crossing adds one
            // row at the crossing distance.
            if (headPnts[headPnts.Length - 1].x < tailPnts[0].x)
            {
                for (int i = 0; i < TForce1.Count; i++) 
                    TForce3_2.Add(TForce1[i]);
                for (int i = 0; i < TForce2.Count; i++) 
                    TForce3_2.Add(TForce2[i]);
            }
            else
            {
                checkLen = 0;
                for (int i = 0; i < nParts; i++)
                {
                    float a = headPnts.GetY(checkLen);
                    float a2 = tailPnts.GetY(checkLen);
                    if (a >= a2) // if previous intersection found
                    {
                        for (int j = 0; j < headPnts.Length && headPnts[j].x < checkLen; j++)
                        {
                            TForce3_2.Add(new RNailTForce()
                            {
                                TForce = Mathf.Min(_r_PO, a2),
                                NailDist = checkLen,
                                Soil = TForce1[j].Soil,
                                FailureMode = Mathf.Min(_r_PO, a2) >= R_Tg ? "Tendon Failure" : "Pullout"
                            });
                        }
                        TForce3_2.Add(new RNailTForce()
                        {
                            TForce = a2,
                            NailDist = checkLen,
                            Soil = TForce1[TForce1.Count - 1].Soil,
                            FailureMode = a2 >= R_Tg ? "Tendon Failure" : "Pullout"
                        });
                        for (int j = 0; j < tailPnts.Length; j++)
                        {
                            if (tailPnts[j].x > checkLen)
                                TForce3_2.Add(TForce2[j]);
                        }
                        break;
                    }
                    checkLen += dPos;
                }
            }
            // Rows are rebuilt exactly as in the nailed-wall branch.
            this.TForces.Items.Clear(); // start over
            foreach (RNailTForce tf in TForce3_2)
            {
                USnap_Nails_Nail_TForce f = TForces.AppendNewRowItem(this, true) as USnap_Nails_Nail_TForce;
                f.TForce.w = tf.TForce;
                f.NailDist.w = tf.NailDist;
                f.Soil.Link_Packet = LSnap.Soils.Settings.Soil(0);
                f.Soil.SetValue(tf.Soil);
                f.FailureMode.v = tf.FailureMode;
            }

            // convert TForce to local scale to fit Fan shape
            tForcePnts = new V2[TForces.Length + 1];
            tForcePnts[0] = nailHead;

            float hgt;
            tForcePs = new V2[TForces.Length + 1];

            // get slope of ground surface in section
            float delX = 0.1f;
            // The ground slope at the head comes from a 0.1 m finite difference. For example,
            // surface heights 10.00 and 10.02 give 0.2, which adds about 11.3° to delta.
            float y1 = LSnap.SliceLines.GetSurfaceElevation(StartPoint.w.x);
            float y2 = LSnap.SliceLines.GetSurfaceElevation(StartPoint.w.x + delX);
            float surfSlope = (y2 - y1) / delX;

            // rotated nail angle relative to ground
            float rotNailAngle = (float)delta + RMathExtensions.ATanDeg(surfSlope);

            // With delta 15° plus 11.3°, sin(26.3°) ≈ 0.443, so S_V = 1.5 m gives about 0.665 m,
            // and 90% of that is the drawn height of R_Tg.
            float _S_d2 = S_V * RMathExtensions.SinDeg(rotNailAngle);// nail spacing in tilted coordinate system
            float ratio2 = 0.9f * _S_d2 / R_Tg; //10% will be kept in reserve
            for (int i = 1; i < tForcePnts.Length; i++)
            {
                USnap_Nails_Nail_TForce tp = TForces[i - 1] as USnap_Nails_Nail_TForce;
                float _d = tp.NailDist.w;
                hgt = tp.TForce.w * ratio2;
                tForcePnts[i] = nailHead + new V2(_d, hgt).RotateDeg(-delta);
                tForcePs[i - 1] = new V2(_d, tp.TForce.w);
            }
            if (tForcePs.Length >= 2)
                tForcePs[tForcePs.Length - 1] = tForcePs[tForcePs.Length - 2] + 0.1f * V2.XAxis;
            else
                tForcePs[tForcePs.Length - 1] = V2.zero;
        }
        else if (ArmorMax != null)
        {
            // An ArmorMax anchor holds the mat at its head and bears on the soil with its
            // termination plate at its tail, so it carries one tension along its length: the least
            // of the plate's bearing capacity at its depth (c Nc + gamma z Nq + gamma B Ngamma / 2
            // over the plate), the anchor-to-mat connection over the bearing plate and the mat over
            // one anchor spacing.
            USnap_Facing_ArmorMax f = ArmorMax.wall == null ? null : ArmorMax.wall.facingArmorMax;
            // The plate bears at the tail, so the tail's soil layer gives the strength parameters.
            soil = Soils.Settings.GetSoilLayerAt(nailTail);
            if (f == null || f.anchor == null || f.mesh == null || soil == null)
                return;
            // The plate size is converted from mm to metres; its x and y are the plate dimensions,
            // and y also serves as the width in the Nγ term.
            V3 pl = f.anchor.A_plate.w / 1000f;
            // Depth of the tail below the ground surface above it, never negative.
            float z = Mathf.Max(0, LSnap.SliceLines.GetSurfaceElevation(nailTail.x) - nailTail.y);
            float plate = ((float)soil.cohesion * soil.Nc + soil.GammaS * z * soil.Nq + 0.5f * soil.GammaS * pl.y * soil.Ngamma) * pl.x * pl.y;
            // Connection capacity is the anchor strength over a circle of diameter b_PL.
            float con = f.anchor.AnchorTensileStrength * Mathf.PI * RMathExtensions.Sqr(f.anchor.b_PL / 1000f) / 4;
            float t = RMath.Min(plate, con, f.mesh.Str_x * Nails.S_H);
            // On ties the plate wins first and the connection second.
            string mode = t == plate ? "Anchor Pullout" : t == con ? "Connection Failure" : "Mesh Failure";
            TForces.Items.Clear();
            // Exactly two rows, at the head and the tail, both carrying t, so the drawn line sits
            // at a constant 0.9·S_V off the axis.
            tForcePnts = new V2[3];
            tForcePs = new V2[3];
            tForcePnts[0] = nailHead;
            for (int i = 0; i < 2; i++)
            {
                USnap_Nails_Nail_TForce f2 = TForces.AppendNewRowItem(this, true) as USnap_Nails_Nail_TForce;
                f2.TForce.w = t;
                f2.NailDist.w = i * nailLen;
                f2.Soil.Link_Packet = LSnap.Soils.Settings.Soil(0);
                f2.Soil.SetValue(i == 0 ? Soils.Settings.GetSoilLayerAt(nailHead).SoilName : soil.SoilName);
                f2.FailureMode.v = mode;
                tForcePnts[i + 1] = nailHead + new V2(i * nailLen, 0.9f * Nails.S_V).RotateDeg(-delta);
                tForcePs[i] = new V2(i * nailLen, t);
            }
            tForcePs[2] = tForcePs[1] + 0.1f * V2.XAxis;
        }
    }

    /// <summary>
    /// L, delta and C_dH update this nail's geometry and forces before the base handling and the
    /// parent recalculation.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == L || entry == delta) // custom nail
        {
            // For example, L = 3 and delta = 15° place the tail 3 m from the head along the x axis
            // rotated by -15°.
            EndPoint.w = (V2)StartPoint + V2.XAxis.RotateDeg(-delta) * (float)L;
            CalcTForces();
        }
        else if (entry == C_dH && SnWall != null)
        {
            // The wall face is the line from Top to Base, and the head goes where that line
            // reaches the height Top.y − C_dH; for example, a top at 10 and C_dH = 0.3 give 9.7.
            V2s V2_top = new V2s(new V2[] { SnWall.wall.Top, SnWall.wall.Base });
            V2 loc = V2_top.GetYLocation((SnWall.wall.Top.w.y - (float)C_dH));
            StartPoint.w = loc;
            EndPoint.w = (V2)StartPoint + V2.XAxis.RotateDeg(-delta) * (float)L;
            CalcTForces();
        }

        // The base call runs after the geometry update so that anything it triggers sees the new
        // points.
        base.ValueChanged(entry, prevVal, save);

        // The parent recomputes after this nail, so list-wide results include the change.
        if (Nails != null)
            Nails.CalcTForces();

        // recalc slicelines if wall, strap or nail changes...
        if (SnWall != null && LSnap != null && !SnWall.InStartGui)
            LSnap.CalcSliceLines(false);
    }

    #endregion
}
