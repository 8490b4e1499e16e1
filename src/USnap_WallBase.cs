/*
 * Base for support walls under the supports tab. The base class stores slip-circle results and
 * their drawn lines. By default it reports empty wall points, no surface and no nails, so
 * CalcTForces does nothing until a derived wall supplies nails.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LorriMex;

[Serializable]
public class USnap_WallBase : RTab
{
	public RText3D circleText;
	public List<RLine> circles = new List<RLine>();
	public List<RLine> oldCircles = new List<RLine>();

	[HideInInspector]
	public bool isWallActive = true;

	public virtual float circle_fs
	{
		get;
		set;
	}
	public virtual V2 circle_center
	{
		get;
		set;
	}
	public virtual float circle_radius
	{
		get;
		set;
	}

	// slots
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
	public USnap_Supports_Settings Walls
	{
		get
		{
			return Supports == null ? null : Supports.Settings;
		}
	}
	public USnap_Supports Supports
	{
		get
		{
			return ParentTab as USnap_Supports;
		}
	}

	public virtual V2 WallTop
	{
		get
		{
			return V2.Empty;
		}
	}
	public virtual V2 WallBase
	{
		get
		{
			return V2.Empty;
		}
	}
	
	/// <summary>
	/// Infinity means no wall surface exists at x.
	/// </summary>
	public virtual float GetSurfaceY(float x)
	{
		return float.PositiveInfinity;
	}


	public virtual USnap_Nails nails
	{
		get
		{
			return null;
		}
	}

	public virtual int constructionNumber
	{
		get;
		set;
	}
	
	public virtual void CalcSurface()
	{
		
	}
	
	public virtual void CalcTForces()
	{
		// A wall without nails skips both steps. Nail tension forces are computed before Calc, so
		// Calc runs with fresh forces.
		if(nails != null)
		{
			nails.CalcTForces();
			Calc();
		}
	}
}
