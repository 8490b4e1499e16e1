/*
 * Holds the editable geometry of one soil nail wall segment: the facing choice, the base and top
 * points, height, batter angle, embedment and width. Base, Top, H and theta are kept consistent
 * inside ValueChanged. Editing H or theta moves one end point, and editing an end point recomputes
 * H and theta. An end point edit on a stacked segment is also copied to the shared joint of the
 * neighbouring segment. After any edit outside startup and loading, the wall is recalculated and
 * redrawn. UpdateGui fills in a default facing and, when the points are unset, a starting position
 * taken from the slope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Wall specification")]
public class USnap_SnWall_Wall : RTab
{
  #region Parameters

  /// <summary>
  /// The choices come from GetFacings, so only cast-in-place and shotcrete facings can be picked.
  /// </summary>
  [RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Wall facing", ERAtt.DropDownListItems, "GetFacings")]
  public REntryDropDownList Facing = null;

  [RAtt(ERAtt.Name, "H_Bars^", ERAtt.Description, "Number of horizontal waler bars", ERAtt.CanBeNull, ERAtt.Val, 2, ERAtt.ShowIf, "IsCIP", true, ERAtt.ReadOnly)]
  public REntryInt H_Bars = null;

  [RAtt(ERAtt.Name, "V_Bars^", ERAtt.Description, "Number of vertical bearing bars", ERAtt.CanBeNull, ERAtt.Val, 2, ERAtt.ShowIf, "IsCIP", true, ERAtt.ReadOnly)]
  public REntryInt V_Bars = null;

  [RAtt(ERAtt.Name, "Base", ERAtt.Description, "Base of wall", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0")]
  public REntryV2 Base = null;

  [RAtt(ERAtt.Name, "Top", ERAtt.Description, "Top of wall", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0")]
  public REntryV2 Top = null;

  /// <summary>
  /// Chooses which end stays fixed when H or theta is edited. True keeps Top and moves Base.
  /// </summary>
  [RAtt(ERAtt.Name, "Top_s^", ERAtt.Description, "True if wall top is immovable when changing H and {q}, false if wall bottom is immovable", ERAtt.Val, false, ERAtt.ShowIf, "ShowTopStatic", true)]
  public REntryBool TopStatic = null;

  [RAtt(ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Val, 2.77f)]
  public REntryFloat H = null;

  /// <summary>
  /// Measured from vertical, so 0 is a vertical face.
  /// </summary>
  [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.Val, 21.5)]
  public REntryFloat theta = null;

  [RAtt(ERAtt.Name, "Emb", ERAtt.Description, "Embedment, depth below ground surface at toe", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Val, 0)]
  public REntryFloat Embedment = null;

  [RAtt(ERAtt.Name, "Width", ERAtt.Description, "Width of wall, extending along Z-Axis", ERAtt.Val, 100, ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.FormatUS, "0")]
  public REntryFloat Width = null;

  #endregion

  #region Gui

  public override void UpdateGui()
  {
    // Clamps Facing.v and refreshes Facing.vStr before base.UpdateGui; the returned text is not needed.
    Facing.GetVString();
    base.UpdateGui();
    // The defaults below run only after loading and GUI start-up. This keeps them from overwriting
    // values that were read from a file.
    if (RPackage.IsLoading || InStartGui)
    {
      return;
    }

    // GetFacings puts an empty name first. An unset facing therefore falls back to the first real
    // facing name, if one exists.
    if (Facing.vStr.IsEmpty() && Facing.ItemNames.Length > 0)
    {
      IEnumerable<string> c = Facing.itemNames.Where(a => a.IsNotEmpty()).Select(a => a);
      if (c.Count() > 0)
      {
        Facing.SetVString(c.ElementAt(0));
        Facing.RebuildGui();
      }
    }

    // Seeds the geometry only when both points are still zero. Top goes on the slope surface at
    // the centre x of the slope points. Base goes dx lower and dx/8 to the left. For example, a
    // slope extent of magnitude 32 gives dx = 2, so Base = (x - 0.25, y - 2). ValueChanged then
    // derives H = 2 and the matching theta.
    if (Base.w.IsZero())
    {
      if (Top.w.IsZero() && Slope != null)
      {
        Slope.CalcSlopePoints();
        float x = Slope.SlopePntsCenter.x;
        float y = Slope.GetY(x);
        float dx = Slope.SlopePntsMinMax.Extent().Mag / 16;
        Top.w = new V2(x, y);
        Base.w = new V2(x - dx / 8, y - dx);
        ValueChanged(Base, null, true);
      }
    }
  }

  /// <summary>
  /// The leading empty string lets "no facing" be a valid choice. Only facing IDs of cast-in-place
  /// or shotcrete type follow it.
  /// </summary>
  public string[] GetFacings()
  {
    List<string> names = new List<string>();
    names.Add(string.Empty);
    if (LSnap != null && Facings != null)
    {
      foreach (USnap_Facings_Settings_Item item in Facings.Settings.Props)
      {
        if (item.FacingEnum == ERFacing.CastInPlace || item.FacingEnum == ERFacing.Shotcrete)
        {
          names.Add(item.ID.v);
        }
      }
    }
    return names.ToArray();
  }

  public USnap_FacingBase facingBase
  {
    get
    {
      if (Facings == null || Facings.tabs == null)
      {
        return null;
      }
      // Matches the selected facing name against the facing tabs by Name. It returns null when
      // nothing matches, and IsCIP, IsSC, sc and cip all follow from this.
      return Facings.tabs.Find(a => a.Name == Facing.GetVString()) as USnap_FacingBase;
    }
  }
  public bool IsCIP
  {
    get
    {
      return facingBase is USnap_Facing_cip;
    }
  }

  public bool IsSC
  {
    get
    {
      return facingBase is USnap_Facing_sc;
    }
  }

  public USnap_Facing_sc sc
  {
    get
    {
      return facingBase as USnap_Facing_sc;
    }
  }

  public USnap_Facing_cip cip
  {
    get
    {
      return facingBase as USnap_Facing_cip;
    }
  }

  public bool ShowTopStatic
  {
    get
    {
      // The top-static option is hidden for the SNAP_2 package.
      return Pkg.Package != ERPackage.SNAP_2;
    }
  }

  #endregion

  #region Actions

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    if (!RPackage.InStart && !RPackage.IsLoading && SnWall != null)
    {
      // The slant length along the batter is H / cos(theta), and the direction is the Y axis
      // rotated by -theta. For example, with theta = 0 and Base at (0, 0), H = 2 gives Top = (0,
      // 2).
      if (entry == H || entry == theta)
      {
        //  If H or theta change, either top or base changes.
        if (TopStatic)
        {
          Base.w = (V2)Top - (H / RMathExtensions.CosDeg(theta.w)) * V2.YAxis.RotateDeg(-(float)theta).Normalize;
        }
        else
        {
          Top.w = (V2)Base + (H / RMathExtensions.CosDeg(theta.w)) * V2.YAxis.RotateDeg(-(float)theta).Normalize;
        }
      }
      else if (entry == Top || entry == Base)
      {
        //  If either top or base changes, then so must H and theta.
        V2 d = Top.w - (V2)Base;
        // H is the vertical rise between the points, and theta is derived from the horizontal and
        // vertical offsets.
        H.w = d.y;
        theta.w = RMath.ATanDeg(d.x, d.y);
        // Adjacent segments share a joint: an upper segment's Base is the lower segment's Top. The
        // copy runs only when save is true; the other segment's ValueChanged is then called with
        // save false, so its H, theta and results follow without copying the joint back.
        if (entry == Base && SnWall.IsUpperSegment)
        {
          USnap_SnWall lowerWall = SnWall.GetLowerSegment();
          if (lowerWall != null && save)
          {
            object prevTop = lowerWall.wall.Top.w;
            lowerWall.wall.Top.w = (V2)Base;
            lowerWall.wall.ValueChanged(lowerWall.wall.Top, prevTop, false);
          }
        }
        else if (entry == Top && SnWall.IsLowerSegment)
        {
          USnap_SnWall upperWall = SnWall.GetUpperSegment();
          if (upperWall != null && save)
          {
            object prevBase = upperWall.wall.Base.w;
            upperWall.wall.Base.w = (V2)Top;
            upperWall.wall.ValueChanged(upperWall.wall.Base, prevBase, false);
          }
        }
      }

      // These calls run after every edit, whichever entry changed. The wall is calculated before
      // slice lines, spheres and the 2D drawing are rebuilt from it.
      SnWall.Calc();
      LSnap.RecalcSliceLines();
      SnWall.BuildSpheres();
      SnWall.Draw2DWall();
    }
    // Called even during loading, so the base handling and saving still happen when the geometry
    // sync is skipped.
    base.ValueChanged(entry, prevVal, save);
  }

  #endregion

  #region Helpers

  public USnap_Slope Slope
  {
    get
    {
      return LSnap == null ? null : LSnap.Slope;
    }
  }

  public USnap LSnap
  {
    get
    {
      return Supports == null ? null : Supports.ParentTab as USnap;
    }
  }

  public USnap_Supports Supports
  {
    get
    {
      return SnWall == null ? null : SnWall.ParentTab as USnap_Supports;
    }
  }

  public USnap_Facings Facings
  {
    get
    {
      return LSnap == null ? null : LSnap.Facings;
    }
  }

  public USnap_SnWall SnWall
  {
    get
    {
      return TabWall == null ? null : TabWall.ParentTab as USnap_SnWall;
    }
  }

  /// <summary>
  /// A wall item lives in the Wall entry list of a USnap_SnWall_TabWall, so the parent chain starts
  /// from that list's parent tab.
  /// </summary>
  public USnap_SnWall_TabWall TabWall
  {
    get
    {
      return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_SnWall_TabWall;
    }
  }

  #endregion
}
