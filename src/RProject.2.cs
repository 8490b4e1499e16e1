/*
 * Declares serializable settings tabs for project details, soil failure factors, regions and the
 * surface module, and the handlers of the surface tabs. Each tab derives from RTab and exposes
 * public REntry fields, and the RAtt attribute on each field gives its label, description, unit,
 * format, default value, range and visibility rule. A tab finds its owner either directly through
 * ParentTab, or through its ParentEntryList's parentTab when it sits inside a list.
 * Surface_Materials decides each frame which material packet's spheres are visible, and
 * Surface_Points handles keypad terrain edits, the Min/Max range and the mouse-following light
 * projector. Surface_Points_Item reads its visibility flags back from its owning Surface_Points.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using LorriMex;

[Serializable]
public class RProject_Settings_LRFD_Soil_Failure : RTab
{
	/// <summary>
	/// Sliding resistance factor, 0.9 by default and displayed with two decimals.
	/// </summary>
	[RAtt(ERAtt.Name, "{f}_{t}^", ERAtt.Description, "Soil failure resistance factor for sliding", ERAtt.Format, "0.00", ERAtt.Val, .9f)]
	public REntryFloat Phi_tau;
	
	/// <summary>
	/// Basal heave resistance factor, 0.7 by default and displayed with two decimals.
	/// </summary>
	[RAtt(ERAtt.Name, "{f}_b^", ERAtt.Description, "Soil failure resistance factor for basal heave", ERAtt.Format, "0.00", ERAtt.Val, .7f)]
	public REntryFloat Phi_b;
}
#region Module_Project
/// <summary>
/// Every entry of this tab is free text with English and Chinese labels, and none of them is parsed
/// or checked here.
/// </summary>
[Serializable][RAtt(ERAtt.Name, "Project Description", ERAtt.Description, "Settings for description of project", ERAtt.NameChinese, "项目简介", ERAtt.DescriptionChinese, "描述项目的设置")]
public class RProject_Settings_Settings : RTab
{
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of project.", ERAtt.NameChinese, "名", ERAtt.DescriptionChinese, "项目名称。")]
	public REntryString ProjectName;  
	
	[RAtt(ERAtt.Name, "Number", ERAtt.Description, "Project number or ID", ERAtt.NameChinese, "数", ERAtt.DescriptionChinese, "项目编号或ID")]
	public REntryString ProjectNumber;
	
	[RAtt(ERAtt.Name, "Company", ERAtt.Description, "Name of company", ERAtt.NameChinese, "公司", ERAtt.DescriptionChinese, "公司名称")]
	public REntryString CompanyName;
	
	[RAtt(ERAtt.Name, "Wall #", ERAtt.Description, "Wall number", ERAtt.NameChinese, "长城＃", ERAtt.DescriptionChinese, "长城号")]
	public REntryString WallNumber;
	
	/// <summary>
	/// The field is named MapCoordinates but the user sees it as "Station"; the label shown comes
	/// from RAtt, not from the field name.
	/// </summary>
	[RAtt(ERAtt.Name, "Station", ERAtt.Description, "Roadway station number", ERAtt.NameChinese, "站", ERAtt.DescriptionChinese, "巷道站号")]
	public REntryString MapCoordinates;
	
	[RAtt(ERAtt.Name, "Designer", ERAtt.Description, "Name of person performing design.", ERAtt.NameChinese, "设计师", ERAtt.DescriptionChinese, "进行设计的人的姓名。")]
	public REntryString Designer;
	
	[RAtt(ERAtt.Name, "Reviewer", ERAtt.Description, "Name of person performing project review.", ERAtt.NameChinese, "评论家", ERAtt.DescriptionChinese, "进行项目审查人的姓名。")]
	public REntryString Reviewer;
	
	/// <summary>
	/// The date is kept as a plain string, so any format the user types is accepted.
	/// </summary>
	[RAtt(ERAtt.Name, "Date", ERAtt.Description, "Date of project", ERAtt.NameChinese, "日", ERAtt.DescriptionChinese, "项目日期")]
	public REntryString ProjectDate;
}

/// <summary> Defines a region of interest. </summary> 
[Serializable]
public class RRegion : RTab
{	
	/// <summary>
	/// The default position is given as the text "1, 1, 1", shown in feet with one decimal.
	/// </summary>
	[RAtt(ERAtt.Name, "XYZ", ERAtt.Description, "coordinates", ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Val, "1, 1, 1")]
	public REntryV3 XYZ;
	
	/// <summary>
	/// The radius is bounded by MinMax to 1–100 ft and defaults to 20, shown as a whole number.
	/// </summary>
	[RAtt(ERAtt.Name, "Radius", ERAtt.Description, "Radius of region", ERAtt.MinMax, 1, 100, ERAtt.Val, 20, ERAtt.Unit, "ft", ERAtt.Format, "0")]
	public REntryFloat Radius;
}
#endregion
#region Module_Surface
public class RCar
{
}

/// <summary>
/// Groups the surface sub-tabs as fields, and the tab type of each field decides what that sub-tab
/// shows.
/// </summary>
[Serializable][RAtt(ERAtt.Name, "Surface", ERAtt.Description, "Surface Module", ERAtt.NameChinese, "表面", ERAtt.DescriptionChinese, "表面模块")]
public class RSurface : RTab
{
	public Surface_Elevations Elevations;
	public Surface_Lidar Lidar;
	public Surface_Map_Data Map;
	public Surface_Materials Materials;
	public Surface_Partitions Partitions;
	public Surface_Points Points;
	public Surface_Structures Structures;
	public Surface_RockZones Rocks;
	public Surface_SnowZones Snow;
	public Surface_TreeZones Trees;
	public Surface_View View;
}

[Serializable]
public class Surface_Elevation_Point
{

}

[Serializable][RAtt(ERAtt.Name, "Elevations", ERAtt.Description, "RSurface map elevations", ERAtt.NameChinese, "海拔", ERAtt.DescriptionChinese, "表面地图海拔")]
public class Surface_Elevations : RTab
{

}

[Serializable]
public class Surface_Elevations_Actions
{

}

[Serializable][RAtt(ERAtt.Name, "Lidar", ERAtt.Description, "Lidar Preprocessor")]
public class Surface_Lidar : RTab
{
	/// <summary>
	/// Every display toggle below defaults to true except RebuildTexture, which defaults to false.
	/// </summary>
	[RAtt(ERAtt.Name, "AutoCalc Transform", ERAtt.Description, "Automatically calculate transformation parameters when loading slope geometry file", ERAtt.Val, true)]
	public REntryBool AutoCalcTransform;
	
	[RAtt(ERAtt.Name, "Show Flattened Points", ERAtt.Description, "Draw surface points rotated 2D to horizontal plane", ERAtt.Val, true)]
	public REntryBool ShowFlattenedPoints;
	
	[RAtt(ERAtt.Name, "Show Interpolated Points", ERAtt.Description, "Draw surface points", ERAtt.Val, true)]
	public REntryBool ShowInterpolatedSurfacePoints;
	
	[RAtt(ERAtt.Name, "Show Control Points", ERAtt.Description, "Draw surface control points", ERAtt.Val, true)]
	public REntryBool ShowControlPoints;
	
	[RAtt(ERAtt.Name, "Show Smooth Normals", ERAtt.Description, "Show less jagged surface", ERAtt.Val, true)]
	public REntryBool ShowSmoothNormals;
	
	[RAtt(ERAtt.Name, "Rebuild Texture", ERAtt.Description, "Rebuild texture file, if it exists", ERAtt.Val, false)]
	public REntryBool RebuildTexture;
	
	/// <summary>
	/// Offset and Spin carry no Name attribute, only a description and a unit.
	/// </summary>
	[RAtt(ERAtt.Description, "Offset coordinates to reduce number of digits from Slope Geometry data", ERAtt.Unit, "ft")]
	public REntryV3 Offset;
	
	[RAtt(ERAtt.Description, "Z-Rotation angle to align Slope Geometry data with X-axis", ERAtt.Unit, "^o")]
	public REntryFloat Spin;
	
	/// <summary>
	/// Min and Max are read-only in the GUI; only Max has a default, 100 ft on each axis.
	/// </summary>
	[RAtt(ERAtt.Name, "Min", ERAtt.Description, "Min Point Range", ERAtt.Unit, "ft", ERAtt.ReadOnly)]
	public REntryV3 Min;
	
	[RAtt(ERAtt.Name, "Max", ERAtt.Description, "Max Point Range", ERAtt.Val, "100, 100, 100", ERAtt.Unit, "ft", ERAtt.ReadOnly)]
	public REntryV3 Max;
	
	/// <summary>
	/// Texture pixel edge length, 1 ft by default and shown with up to three decimals.
	/// </summary>
	[RAtt(ERAtt.Name, "Pixel Size", ERAtt.Description, "Size of texture bitmap pixel", ERAtt.Val, 1, ERAtt.Format, "0.###", ERAtt.Unit, "ft")]
	public REntryFloat PixelSize;   // size of a texture pixel
	
	/// <summary>
	/// UpperAvg, LowerAvg and Tilt only declare units, so they have no label, description or
	/// default here.
	/// </summary>
	[RAtt(ERAtt.Unit, "ft")]
	public REntryV3 UpperAvg;
	
	[RAtt(ERAtt.Unit, "ft")]
	public REntryV3 LowerAvg;
	
	[RAtt(ERAtt.Unit, "^o")]
	public REntryFloat Tilt;
	
	[RAtt(ERAtt.Name, "Compute Roughness", ERAtt.Description, "Estimate slope Roughness at each point using Slope Geometry data")]
	public REntryBool ComputeRoughness;
	
	[RAtt(ERAtt.Name, "Compute Hardness", ERAtt.Description, "Estimate slope Hardness at each point using Slope Geometry color data")]
	public REntryBool ComputeHardness;
	
	[RAtt(ERAtt.Name, "Load File", ERAtt.Description, "Load points from LIDAR_(or slope geometry)^ file")]
	public REntryMethod Method_LoadFile;
	
	public RSurface RSurface
	{
		get
		{
			// Uses the direct ParentTab if there is one; otherwise, when the tab sits in a list,
			// climbs two levels, from the list's owning tab to that tab's ParentTab. The result is
			// null when the tab is detached or when the owner found is not an RSurface.
			RTab tab = ParentTab != null ? ParentTab : (ParentEntryList != null ? ParentEntryList.parentTab.ParentTab : null);
			return tab as RSurface;
		}
	}
	
	public void LoadFile()
	{
	}
}

[Serializable][RAtt(ERAtt.Name, "Map", ERAtt.Description, "Location of surface", ERAtt.NameChinese, "地图", ERAtt.DescriptionChinese, "表面的位置")]
public class Surface_Map : RTab
{

}

[Serializable][RAtt(ERAtt.Name, "Map Data", ERAtt.Description, "Map location, zoom, and type", ERAtt.NameChinese, "地图数据", ERAtt.DescriptionChinese, "地图位置，缩放和类型")]
public class Surface_Map_Data : RTab
{
	// The latitude and longitude of center map point
	[RAtt(ERAtt.Name, "Lat/Long", ERAtt.Description, "Latitude and Longitude at center of map location", ERAtt.NameChinese, "纬度/经度", ERAtt.DescriptionChinese, "在地图上的位置的中心的纬度和经度", ERAtt.Unit, "^o",
		ERAtt.Format, "0.000000", ERAtt.Val, "39.745443,-105.473771", ERAtt.ReadOnly)]
	public REntryV2 LatLong;

	/// <summary>
	/// Zoom is read-only, defaults to 18, is limited to 0–21 and is edited with a slider.
	/// </summary>
	[RAtt(ERAtt.Name, "Zoom", ERAtt.Description, "Google zoom parameter of map, 0-whole earth, 21-size of a building", ERAtt.NameChinese, "放大", ERAtt.DescriptionChinese, "谷歌地图的缩放参数，0整个地球，21大小的建筑物",
		ERAtt.Val, 18, ERAtt.MinMax, 0, 21, ERAtt.Slider, ERAtt.ReadOnly)]
	public REntryInt Zoom;    // zoom level

	/// <summary>
	/// The choices come from GetMapTypes, named here by string; the default "hybrid" matches one of
	/// the strings it returns.
	/// </summary>
	[RAtt(ERAtt.Name, "Map Type", ERAtt.Description, "Type of map", ERAtt.NameChinese, "地图类型", ERAtt.DescriptionChinese, "地图类型", ERAtt.Val, "hybrid", ERAtt.DropDownListItems, "GetMapTypes")]
	public REntryDropDownList MapType;
	
	/// <summary>
	/// The map size default is given only through ValUS, as 500 by 500 m.
	/// </summary>
	[RAtt(ERAtt.Name, "Size", ERAtt.Description, "Size of map, (east-west length, north-south length)", ERAtt.NameChinese, "大小", ERAtt.DescriptionChinese, "大小的地图，（东西长，南北长）",
		ERAtt.Unit, "m", ERAtt.Format, "0", ERAtt.ValUS, "500,500")]
	public REntryV2 MapSize;
	
	/// <summary>
	/// Read-only resolution, 19.1 m by default.
	/// </summary>
	[RAtt(ERAtt.Name, "Resolution", ERAtt.Description, "Map elevation resolution", ERAtt.NameChinese, "决议", ERAtt.DescriptionChinese, "地图高程分辨率", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 19.1f, ERAtt.ReadOnly)]
	public REntryFloat MapResolution;
	
	/// <summary> Returns the map types offered in the "Map Type" drop down list </summary> 
	public string[] GetMapTypes()
	{
		// Each item joins a map type to a short hint with '|'; the text before the bar, such as
		// "hybrid", is the value the entry's default refers to.
		return                    new string[]{"roadmap|only show street names",     "satellite|only show satellite photo",
		"hybrid|show both roadmap and satellite",           "terrain|show terrain, if available"};
	}
}

/// <summary>
/// A single XYZ point row, exposed through IV3 so generic point code can read, write and select it.
/// </summary>
[Serializable]
public class Surface_MaterialPoint : RTab, IV3
{
	[RAtt(ERAtt.Name, "XYZ", ERAtt.Description, "coordinates", ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Val, "1, 1, 1")]
	public REntryV3 XYZ;
	
	public Module_SlopeSection SlopeSection
	{
		// Requires ParentEntryList to be set; the owner two levels up must be a
		// Module_SlopeSection, otherwise the result is null.
		get { return ParentEntryList.parentTab.ParentTab as Module_SlopeSection; }
	}
	public Module_SlopeSection_SoilLayers SoilLayers
	{
		// Returns null instead of throwing when the point is not under a slope section.
		get { return SlopeSection != null ? SlopeSection.SoilLayers : null; }
	}

	/// <summary>
	/// EntryV3 is the XYZ entry itself, so writes through V3 change the stored coordinates.
	/// </summary>
	public REntryV3 EntryV3 { get { return XYZ; } }
	public V3 V3 
	{ 
		get { return EntryV3.v; }
		set { EntryV3.v = value; }
	}

    /// <summary>
    /// Scene object that draws this point; it is assigned outside this class and may be null.
    /// </summary>
    public GameObject sphere { get; set; }
    
	public override void OnListChange()
	{
		// Lets the base handle the list change first, then refreshes the sphere.
		base.OnListChange();
		UpdateSphere();
	}
	
	public void UpdateSphere()
	{
	}
	
	public override void OnDestroy()
	{
		// Base cleanup runs first, then the sphere is destroyed so no drawn object stays behind in
		// the scene after the row is removed.
		base.OnDestroy();
		if (sphere != null)
		{
			GameObject.Destroy(sphere);
		}
	}
	
	/// <summary>
	/// The explicit interface property forwards to the RowSelected state inherited from RTab.
	/// </summary>
	bool IV3.RowSelected 
	{
		get { return RowSelected; } 
		set { RowSelected = value; } 
	}
}

/// <summary>
/// A packet of points for one soil material. Its IV3 members hold no position: EntryV3 is null, V3
/// reads as V3.zero and the setter ignores the value.
/// </summary>
[Serializable]
public class Surface_MaterialPoints : Module_Packet_Base_V2, IV3
{
	[RAtt(ERAtt.Name, "Material", ERAtt.Description, "Soil layer material")]
	public REntryLink Material;
	
	/// <summary>
	/// Ultimate pullout, read-only and shown as a whole number in lbf/ft.
	/// </summary>
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "Q_u", ERAtt.Description, "Ultimate Pullout", ERAtt.Unit, "lbf/ft", ERAtt.Format, "0")]
	public REntryFloat Qu;
	
	RShape slopeSection;
	
	public REntryV3 EntryV3 { get { return null; } }
	public V3 V3 
	{ 
		get { return V3.zero; }
		set { }
	}
	 
    public GameObject sphere { get; set; }
   
	public void UpdateSphere()
	{
	}
	
	public override void BuildSpheres()
	{
	}
	
	public override bool IsSelected()
	{
		// With no parent tab the result is true and showList is never checked. Otherwise the
		// parent must be selected, the owning tab's tabIndex must equal the parent's selectedTabI
		// and the points list must be shown. For example, tabIndex 2 with selectedTabI 2 and
		// showList true gives true; selectedTabI 1 gives false.
		return ParentTab == null ? true : (ParentTab.IsSelected() && ParentEntryList.parentTab.tabIndex == ParentTab.selectedTabI) && Points.showList;
	}
	
	public override void StartGui()
	{
		base.StartGui();
		// Overwrites the points list description after the base setup has run.
		Points.Description = "Soil layer points";
	}
	
	public Module_SlopeSection SlopeSection
	{
		get { return ParentEntryList.parentTab.ParentTab as Module_SlopeSection; }
	}
	public Module_SlopeSection_SoilLayers SoilLayers
	{
		get { return SlopeSection != null ? SlopeSection.SoilLayers : null; }
	}
	
	public override void UpdateGui()
	{
		// Skips all base GUI work unless the owning tab is selected and this packet's list is
		// shown.
		if (ParentEntryList.parentTab.IsSelected() && Points.showList)
		{
			base.UpdateGui();
		}
	}
	
	public void BuildSlopeSection()
	{
	}
	
	bool IV3.RowSelected 
	{
		get { return RowSelected; } 
		set { RowSelected = value; } 
	}
}

/// <summary>
/// Holds the material packets of the surface and controls which packet's spheres are visible.
/// </summary>
[Serializable][RAtt(ERAtt.Name, "Materials", ERAtt.Description, "RSurface materials")]
public class Surface_Materials : Module_Packet_Base_V3
{
	public Surface_Materials() : base()
	{
	}
	
	public int Length { get { return Points.Length; } }
	/// <summary>
	/// Returns null for any item that is not a Surface_MaterialPoints, because the cast uses "as".
	/// </summary>
	public Surface_MaterialPoints this[int i] { get { return Points[i] as Surface_MaterialPoints; } }
	
	public override void StartGui()
	{
		base.StartGui();
		Points.Name = "Materials";
		Points.Description = "RSurface material points";
		// Each packet builds its spheres once, when the GUI starts.
		foreach (Surface_MaterialPoints sm in Points.Items)
		{
			sm.BuildSpheres();
		}
	}
	
	public RSurface RSurface
	{ 
		get { return ParentTab as RSurface; }
	}
	
	public override void UpdateGui()
	{
		// Returns early when the list or its items do not exist yet.
		if (Points == null || Points.Items == null)
		{
			return;
		}
		base.UpdateGui();
		
		// Only the first packet whose list is shown, and only while this tab is selected, gets
		// visible spheres; stop keeps every later packet hidden. With showList false, true, true
		// the packets end up hidden, shown, hidden.
		bool showing = false;
		bool stop = false;
		foreach (Surface_MaterialPoints sm in Points.Items)
		{
			if (!stop && sm.Points.showList && IsSelected())
			{
				showing = stop = true;
			}
			else
			{
				showing = false;
			}
			foreach(RTab tab1 in sm.Points.Items)
			{
				// Only items that implement IV2 are toggled, and such items must already have a
				// sphere.
				if (tab1 is IV2) ((IV2)tab1).sphere.Active(showing);
			}
		}
		// Sphere visibility was set above even when the tab is not selected, so spheres are
		// hidden; the per-packet GUI updates run only while selected.
		if (!IsSelected())
		{
			return;
		}
		foreach (RTab tab1 in Points.Items)
		{
			// Each packet's UpdateGui still checks its own selection before doing work.
			tab1.UpdateGui();;
		}
	}
	
	/// <summary>
	/// The empty override keeps the base class's list-change handling from running for this tab.
	/// </summary>
	public override void OnListChange()
	{
	}
}
#endregion

#region Module_Surface_Property_Map
[Serializable]
public class Surface_Partition : RTab
{
}
[Serializable]
public class Surface_Partition_Point
{
	
}
[Serializable][RAtt(ERAtt.Name, "Partitions", ERAtt.Description, "Vertical surface line segments")]
public class Surface_Partitions : RTab
{
	/// <summary>
	/// List of partition entries for vertical surface line segments.
	/// </summary>
	[RAtt(ERAtt.Name, "Partition", ERAtt.Description, "Partition properties")]
	public REntryList Partitions;
}
#endregion

#region Module_Surface_Points
[Serializable][RAtt(ERAtt.Name, "Points", ERAtt.Description, "Slope points")]
public class Surface_Points : RTab
{
	/// <summary>
	/// Controls whether the projector blob is shown in StartGui and DrawGui, and whether
	/// ProjectorRadius is visible.
	/// </summary>
	[RAtt(ERAtt.Name, "{D}H", ERAtt.Description, "Raise or lower terrain height, press '+' to raise, '-' to lower")]
	public REntryBool ChangeTerrainHeight;
	
	/// <summary>
	/// Radius in ft, 0–500 on a slider with default 20, shown only while ChangeTerrainHeight is
	/// true.
	/// </summary>
	[RAtt(ERAtt.Name, "Projector Radius", ERAtt.Description, "Radius of light projection on terrain", ERAtt.Unit, "ft", ERAtt.Format, "0.0", ERAtt.Val, 20,     ERAtt.MinMax, 0, 500, ERAtt.Slider, 
		ERAtt.ShowIf, "ChangeTerrainHeight", true)]
	public REntryFloat ProjectorRadius;
	/// <summary>
	/// Height above the terrain hit point at which the projector is placed; the field of view is
	/// derived from it together with the radius.
	/// </summary>
	public float ProjectorHeight = 100;
	GameObject projectorBlob;
	Projector projectorComponent;
	Terrain terrain;
	
	[RAtt(ERAtt.Name, "Show RSurface", ERAtt.Description, "Show surface contours")]
	public REntryBool ShowSurface;
	
	[RAtt(ERAtt.Name, "RSurface Property", ERAtt.Description, "RSurface property to display", ERAtt.ShowIf, "ShowSurface", true, ERAtt.EnumType, typeof(ERShowSurfaceProperty))]
	public REntryEnum ShowSurfaceProperty;
	
	/// <summary>
	/// Shown only under the ERModule.RMS condition; StartGui sets it to false when it cannot be
	/// shown.
	/// </summary>
	[RAtt(ERAtt.Name, "Use Point Roughness", ERAtt.Description, "Specify Roughness at each point", ERAtt.ShowIf, ERModule.RMS)]
    public REntryBool UsePointRoughness;
    	
	[RAtt(ERAtt.Name, "Use Point Color", ERAtt.Description, "Specify Color at each point")]
    public REntryBool UsePointColor;
	
	/// <summary>
	/// Hardness and Material per point appear only while UsePointColor is true.
	/// </summary>
	[RAtt(ERAtt.Name, "Use Point Hardness", ERAtt.Description, "Specify Hardness at each point, based on Color", ERAtt.ShowIf, "UsePointColor", true)]
    public REntryBool UsePointHardness;
    
	[RAtt(ERAtt.Name, "Use Point Material", ERAtt.Description, "Specify Material at each point, based on Color", ERAtt.ShowIf, "UsePointColor", true)]
    public REntryBool UsePointMaterial;
    
    
    // Properties to show via color mapping
	[RAtt(ERAtt.Name, "Palette", ERAtt.Description, "", ERAtt.Val, ERPalette.WhiteRainbow, ERAtt.ShowIf, "ShowSurface", true, ERAtt.EnumType, typeof(ERPalette))]
	public REntryEnum Palette;

	/// <summary>
	/// The default texture and color are offered only when no surface property is chosen.
	/// </summary>
	[RAtt(ERAtt.Name, "RSurface Texture", ERAtt.Description, "Default surface color", ERAtt.ShowIf, "ShowSurfaceProperty", ERShowSurfaceProperty.None)]
	public REntryTexture DefaultSurfaceTexture;
	
	[RAtt(ERAtt.Name, "RSurface Color", ERAtt.Description, "Default surface color", ERAtt.ShowIf, "ShowSurfaceProperty", ERShowSurfaceProperty.None)]
	public REntryColor DefaultSurfaceColor;
	
	[RAtt(ERAtt.Name, "Show Points", ERAtt.Description, "Show surface points", ERAtt.Val, true)]
	public REntryBool ShowPoints;
	
	/// <summary>
	/// A plain enum field, unlike the REntryEnum used for ShowSurfaceProperty.
	/// </summary>
	[RAtt(ERAtt.Name, "Points Property", ERAtt.Description, "Property to display for points", ERAtt.ShowIf, "ShowPoints", true, ERAtt.EnumType, typeof(ERShowSurfaceProperty))]
	public ERShowSurfaceProperty ShowPointsProperty;
	
	[RAtt(ERAtt.Name, "Points Texture", ERAtt.Description, "Default points color", ERAtt.ShowIf, "ShowPointsProperty", ERShowSurfaceProperty.None)]
	public REntryTexture DefaultPointsColor;
	
	[RAtt(ERAtt.Name, "Calc Min Max", ERAtt.Description, "Automatically calculate Min/Max ranges.")]
	public REntryMethod Method_CalcMinMax; 
	
	[RAtt(ERAtt.Name, "Min", ERAtt.Description, "Minimum XYZ Coordinates.  All points below these ranges will be omitted.", ERAtt.Unit, "ft")]
	public REntryV3 Min;
	
	[RAtt(ERAtt.Name, "Max", ERAtt.Description, "Maximum XYZ Coordinates.  All points above these ranges will be omitted.", ERAtt.Val, "100, 100, 100", ERAtt.Unit, "ft")]
	public REntryV3 Max;
	
	[RAtt(ERAtt.Name, "RSurface Resolution", ERAtt.Description, "Radius of slope elements", ERAtt.Val, 12, ERAtt.Unit, "ft")]
	public REntryFloat Resolution;
	
	[RAtt(ERAtt.Name, "Crop Points", ERAtt.Description, "Remove points outside of min max range")]
	public REntryMethod Method_CropPoints;
	
	[RAtt(ERAtt.Name, "Build RSurface", ERAtt.Description, "Build surface from points using current settings")]
	public REntryMethod Method_BuildSurface;
	
	[RAtt(ERAtt.Name, "Color->Hardness", ERAtt.Description, "Determine Hardness from Color using specified entries")]
	public REntryMethod Method_MapColorToHardness;
	
	[RAtt(ERAtt.Name, "Color->Material", ERAtt.Description, "Determine Material from Color using specified \"Use\" entries")]
	public REntryMethod Method_MapColorToMaterial;
	
	[RAtt(ERAtt.Name, "Points", ERAtt.Description, "Existing Slope Points")]
	public REntryList Points;
	
	/// <summary>
	/// The step starts at 0.0001, and Ctrl, Alt and Shift each multiply it by 10, so Ctrl+Shift
	/// gives 0.01 and all three give 0.1. GetKeyDown fires once per press; keypad plus is checked
	/// first and raises, keypad minus lowers.
	/// </summary>
	void LateUpdate()
	{
		float dHeight = .0001f;
		if (RBase.Ctrl)
		{
			dHeight *= 10;
		}
		if (RBase.Alt)
		{
			dHeight *= 10;
		}
		if (RBase.Shift)
		{
		    dHeight *= 10;
		}
		if (Input.GetKeyDown(KeyCode.KeypadPlus))
		{
		    RaiseTerrainHeight(dHeight);
		}
		else if (Input.GetKeyDown(KeyCode.KeypadMinus))
		{
		    RaiseTerrainHeight(-dHeight);
		}
	}
	
	/// <summary>
	/// The terrain is cached from RPackage on first use.
	/// </summary>
	void RaiseTerrainHeight(float dHeight)
	{
		if (terrain == null)
		{
			terrain = RPackage.This.terrain;
		}
	    TerrainData tdata = terrain.terrainData;
	    // Edits a fixed 10 by 10 block of heightmap samples starting at sample 100,100. Unity
	    // heights are normalized to 0–1, so dHeight is a fraction of the terrain's full height.
	    int xBase    = 100;
	    int yBase    = 100;
	    int maxx     = 10;
	    int maxy     = 10;
	    float[,] heights = tdata.GetHeights(xBase, yBase, maxx, maxy);
	    for (int x = 0; x < maxx; x++)
	    { 
	        for (int y = 0; y < maxy; y++)
	        { 
	            heights[x, y] += dHeight;
	        } // end for y
	    } // end for x    
	    tdata.SetHeights(xBase, yBase, heights);    
	    // Flushes so the edited heights take effect on the terrain.
	    terrain.Flush();
	}
	
	/// <summary>
	/// Runs only with an RSurface owner. Each list item must be a Surface_Points_Item, since the
	/// cast would throw otherwise.
	/// </summary>
	public void CalcMinMax()
	{
		if (RSurface != null)
		{
			RMinMax minmax = new RMinMax();
			minmax.Init();
			if (Points.Items.Count > 0)
			{
				foreach (V3 pt in Points.Items.Select(s => ((Surface_Points_Item)s).Point.v))
				{
					minmax.ClampMinMax(pt);
				}
			}
			// Min and Max keep their previous values when the extent found is zero.
			if (!minmax.Extent().IsZero())
			{
				Min.v = minmax.Min;
				Max.v = minmax.Max;
			}
		}
	}
	
	public RSurface RSurface
	{
		get
		{
			RTab tab = ParentTab != null ? ParentTab : (ParentEntryList != null ? ParentEntryList.parentTab.ParentTab : null);
			return tab as RSurface;
		}
	}

	public RMinMax GetMinMax()
	{
		// Returns a new RMinMax copied from the current Min and Max entry values.
		return new RMinMax(){Min=Min.v, Max=Max.v};
	}
	
	public void CropPoints()
	{
	}

	public void BuildSurface()
	{
		if (RSurface == null)
		{
			return;
		}
	}

	public void MapColorToHardness()
	{
		if (RSurface != null)
		{
		}
	}
	
	public void MapColorToMaterial()
	{
		if (RSurface != null)
		{
		}
	}

	public override bool DrawGui()
	{
		// The projector is only positioned while the edit flag is on; when the flag is off it is
		// hidden.
		if (projectorBlob != null && ChangeTerrainHeight)
		{
			Camera cam = RTab.Pkg.mainCamera.GetComponent<Camera>();
			Event e = RTab.Pkg.currentEvent;
			Vector2 mousePos = e.mousePosition;
			int layer = RPackage.terrainLayer;
			// IMGUI mouse y counts from the top while ScreenPointToRay expects y from the bottom;
			// with pixelHeight 800, a mouse y of 100 becomes 700.
			mousePos.y = cam.pixelHeight - mousePos.y;
			Ray mouseRay = cam.ScreenPointToRay(mousePos);
			RaycastHit hit;
			// The mask 1 << layer limits the ray to the terrain layer. The projector hovers
			// ProjectorHeight above the hit point and is hidden when the ray misses.
			if (Physics.Raycast(mouseRay, out hit, Mathf.Infinity, (1 << layer)))
			{
				projectorBlob.gameObject.Active(true);
			    projectorBlob.transform.position = hit.point + V3.up * ProjectorHeight;
	        }
			else
			{
				projectorBlob.gameObject.Active(false);
			}
		}
		else if (projectorBlob != null)
		{
			projectorBlob.gameObject.Active(false);
		}
		foreach (RTab tab in Points.Items)
		{
			// Reattaches items that lack ParentEntryList so that their ParentPacket, and the flags
			// read through it, can resolve.
			if (tab.ParentEntryList == null)
			{
				tab.ParentEntryList = Points;
			}
		}
		return base.DrawGui();
	}
	
	public override void ValueChanged(REntry entry = null, object prevVal=null, bool save=false)
	{
		if (projectorComponent != null && entry == ProjectorRadius)
		{
			// The full cone angle is twice RMath.ATanDeg of radius and height, so the lit area
			// follows the radius entry.
			projectorComponent.fieldOfView = 2 * RMath.ATanDeg(ProjectorRadius, ProjectorHeight);
		}
		// The base runs after the projector update.
		base.ValueChanged(entry, prevVal, save);
	}
	
	public void ActivateLightProjector(bool on)
	{
	}
	
	public override void StartGui()
	{
		base.StartGui();
		// Clears the roughness flag when its show condition fails, so a hidden option cannot stay
		// switched on.
		if (!UsePointRoughness.CanShow())
		{
			UsePointRoughness.v = false;
		}
		// GameObject.Find returns only active objects, so a projector that is inactive at this
		// point is not found and the projector code stays off.
		projectorBlob = GameObject.Find("Blob Light Projector");
		if (projectorBlob != null)
		{
			projectorBlob.gameObject.Active(ChangeTerrainHeight);
			// Assumes the blob carries a Projector component and sets the initial angle from the
			// current radius.
			projectorComponent = projectorBlob.GetComponent<Projector>();
			projectorComponent.fieldOfView = 2 * RMath.ATanDeg(ProjectorRadius, ProjectorHeight);
		}
	}
	
	Mesh mesh;
    public Vector3[] newVertices;
    public Vector2[] newUV;
    public int[] newTriangles;
    
}


/// <summary>
/// One surface point with optional roughness and hardness ranges.
/// </summary>
[Serializable]
public class Surface_Points_Item : RTab
{
	[RAtt(ERAtt.Name, "Point", ERAtt.Description, "Point coordinates", ERAtt.Unit, "ft", ERAtt.Format, "0.0##")]
	public REntryV3 Point;
	
	/// <summary>
	/// The ShowIf name refers to the UsePointRoughness property below, which reads the parent's
	/// flag.
	/// </summary>
	[RAtt(ERAtt.ShowIf, "UsePointRoughness", true, ERAtt.Name, "Roughness", ERAtt.Description, "Roughness, optional slope roughness range derived from Lidar file", ERAtt.Unit, "ft", ERAtt.Format, "0.##")]
	public REntryFloatRange Roughness;
	
	[RAtt(ERAtt.ShowIf, "UsePointHardness", true, ERAtt.Name, "Hardness", ERAtt.Description, "Hardness, optional slope hardness for corresponding color", ERAtt.Unit, "ft", ERAtt.Format, "0.##")]
	public REntryFloatRange Hardness;
	
	public Surface_Points ParentPacket
	{
		get
        {
            // Returns null when detached, or when the owning tab is not a Surface_Points.
            if (ParentEntryList == null)
            {
                return null;
            }
            return ParentEntryList.parentTab as Surface_Points;
        }
	}
	
	public bool UsePointRoughness
	{
		// Reads false without a parent, so the optional columns stay hidden for detached items.
		get { return ParentPacket == null ? false : ParentPacket.UsePointRoughness; }
	}
	
	public bool UsePointHardness
	{
		get { return ParentPacket == null ? false : ParentPacket.UsePointHardness; }
	}
}

#endregion
