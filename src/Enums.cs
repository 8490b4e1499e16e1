/*
 * Collects the remaining choice lists, each built like the module list: a serializable Enum_Base
 * subclass whose public REntry fields are the choices, described by RAtt attributes, followed by
 * one field typed with the matching ER enum. Enum_Base gives all of them a Start that calls
 * StartGui, so each list builds its GUI through RTab. The REnums, REnum and REnumItem classes
 * instead keep names and descriptions as plain strings in nested lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using LorriMex;

#region Enum_IpConnection
[Serializable]
[RAtt(ERAtt.Name, "IP Connection", ERAtt.Description, "Type of ethernet connection")]
public class Enum_IpConnection : Enum_Base
{
	/// <summary>
	/// By their descriptions the entries run from no link, through a direct wire, to a link through
	/// a router.
	/// </summary>
	[RAtt(ERAtt.Description, "No connection")]
	public REntry None;

	[RAtt(ERAtt.Description, "Directly wired local connection")]
	public REntry Local;

	[RAtt(ERAtt.Description, "Wireless connection through router")]
	public REntry Wireless;



	public ERIPConnection Enum;
}
#endregion

#region Enum_MaterialLithology
/// <summary>
/// Material or Lithology
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "M/L", ERAtt.Description, "Material or Lithology")]
public class Enum_MaterialLithology : Enum_Base
{
	[RAtt(ERAtt.Description, "")]
	public REntry Material;

	[RAtt(ERAtt.Description, "")]
	public REntry Lithology;



	public ERMaterialLithology Enum;
}
#endregion

#region Enum_Package
[Serializable]
[RAtt(ERAtt.Name, "Package", ERAtt.Description, "Package to deploy")]
public class Enum_Package : Enum_Base
{
	[RAtt(ERAtt.Description, "Include all modules")]
	public REntry GSE;

	/// <summary>
	/// Name supplies spaced display text for a field whose identifier needs underscores.
	/// </summary>
	[RAtt(ERAtt.Name, "SNAP 2")]
	public REntry SNAP_2;

	[RAtt(ERAtt.Name, "ArmorMax Design Tool")]
	public REntry ArmorMax_Design_Tool;

	[RAtt(ERAtt.Name, "CRSP 5")]
	public REntry CRSP_5;

	[RAtt(ERAtt.Name, "Book Reader")]
	public REntry BookReader;



	/// <summary>
	/// This class need not cover every ERPackage value: GPU.CanShow tests an ERPackage member that
	/// has no entry field here.
	/// </summary>
	public ERPackage Enum;
}
#endregion

#region PartitionAlignment
[Serializable]
[RAtt(ERAtt.Name, "Partition Alignment", ERAtt.Description, "Method for connecting reference points")]
public class Enum_PartitionAlignment : Enum_Base
{
	/// <summary>
	/// The descriptions follow Unity's Y-up axes: X is easting, Y elevation and Z northing, while
	/// None joins the points in straight lines.
	/// </summary>
	[RAtt(ERAtt.Name, "None", ERAtt.Description, "Connect reference points linearly")]
	public REntry None;

	[RAtt(ERAtt.Name, "X", ERAtt.Description, "Connect reference points tending to align along X, or easting")]
	public REntry X;

	[RAtt(ERAtt.Name, "Y", ERAtt.Description, "Connect reference points tending to align along Y, or elevation")]
	public REntry Y;

	[RAtt(ERAtt.Name, "Z", ERAtt.Description, "Connect reference points tending to align along Z, or northing")]
	public REntry Z;


	
	public ERPartitionAlignment Enum;
}
#endregion

#region Enum_Palette
///
/// Palette for gradient color display
/// 
[Serializable]
[RAtt(ERAtt.Name, "Palette", ERAtt.Description, "Palette for gradient color display")]
public class Enum_Palette : Enum_Base
{
	[RAtt(ERAtt.Description, "")]
	public REntry None;

	[RAtt(ERAtt.Description, "")]
	public REntry Magenta;

	[RAtt(ERAtt.Description, "")]
	public REntry Blue;

	[RAtt(ERAtt.Description, "")]
	public REntry Cyan;

	[RAtt(ERAtt.Description, "")]
	public REntry Green;

	[RAtt(ERAtt.Description, "")]
	public REntry Yellow;

	[RAtt(ERAtt.Description, "")]
	public REntry Red;

	[RAtt(ERAtt.Description, "")]
	public REntry Gray;

	[RAtt(ERAtt.Name, "Dark Gray", ERAtt.Description, "")]
	public REntry DarkGray;

	[RAtt(ERAtt.Description, "")]
	public REntry Rainbow;

	[RAtt(ERAtt.Name, "Gradient Rainbow", ERAtt.Description, "")]
	public REntry GradientRainbow;

	[RAtt(ERAtt.Name, "Gradient Rainbow 10", ERAtt.Description, "")]
	public REntry GradientRainbow10;

	[RAtt(ERAtt.Name, "Gradient Rainbow 20", ERAtt.Description, "")]
	public REntry GradientRainbow20;

	[RAtt(ERAtt.Description, "")]
	public REntry Heat;

	[RAtt(ERAtt.Name, "", ERAtt.Description, "")]
	public REntry GradientHeat;

	[RAtt(ERAtt.Name, "White Rainbow", ERAtt.Description, "")]
	public REntry WhiteRainbow;

	[RAtt(ERAtt.Name, "White Rainbow 10", ERAtt.Description, "")]
	public REntry WhiteRainbow10;



	public ERPalette Enum;
}
#endregion

#region Enum_SnapTest
[Serializable]
[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Wall or surface facing type")]
public class Enum_SnapTest : Enum_Base
{
	[RAtt(ERAtt.Name, "Verification", ERAtt.Description, "Verification test")]
	public REntry Verification;

	[RAtt(ERAtt.Name, "Proof", ERAtt.Description, "Proof test")]
	public REntry Proof;



	public ERSnapTest Enum;
}
#endregion

#region Enum_SurfaceProperty
/// <summary>
/// RSurface Property
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "RSurface Property", ERAtt.Description, "RSurface Property to display")]
public class Enum_SurfaceProperty : Enum_Base
{
	[RAtt(ERAtt.Description, "")]
	public REntry None;

	[RAtt(ERAtt.Description, "")]
	public REntry Texture;

	[RAtt(ERAtt.Description, "")]
	public REntry Material;

	[RAtt(ERAtt.Name, "Point Color", ERAtt.Description, "")]
	public REntry PointColor;

	[RAtt(ERAtt.Description, "")]
	public REntry Roughness;

	[RAtt(ERAtt.Description, "")]
	public REntry Hardness;

	[RAtt(ERAtt.Description, "")]
	public REntry Gradient;

	[RAtt(ERAtt.Description, "")]
	public REntry Elevation;


	
	/// <summary>
	/// Unlike its neighbours, the enum field's type name differs from the class name: it is
	/// ERShowSurfaceProperty.
	/// </summary>
	public ERShowSurfaceProperty Enum;
}
#endregion

#region Enum_Upgrade
[Serializable]
[RAtt(ERAtt.Name, "Module Upgrade", ERAtt.Description, "Version upgrade for corresponding module")]
public class Enum_Upgrade : Enum_Base
{
	/// <summary>
	/// By their descriptions the entries run from the least to the most complete version: Demo,
	/// Trial, Standard, Premium, Ultimate.
	/// </summary>
	[RAtt(ERAtt.Name, "Demo", ERAtt.Description, "Free demonstration version")]
	public REntry Demo;

	[RAtt(ERAtt.Name, "Trial", ERAtt.Description, "Free 30-day trial")]
	public REntry Trial;

	[RAtt(ERAtt.Name, "Standard", ERAtt.Description, "Standard upgrade")]
	public REntry Standard;

	[RAtt(ERAtt.Name, "Premium", ERAtt.Description, "Premium upgrade with expanded features")]
	public REntry Premium;

	[RAtt(ERAtt.Name, "Ultimate", ERAtt.Description, "Ultimate full-featured upgrade")]
	public REntry Ultimate;



	public ERUpgrade Enum;
}
#endregion

#region Enum_Wall
[Serializable]
[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Wall type")]
public class Enum_Wall : Enum_Base
{
	[RAtt(ERAtt.Name, "SN Wall", ERAtt.Description, "Soil Nail Wall")]
	public REntry SnWall;

	[RAtt(ERAtt.Name, "Rockery", ERAtt.Description, "Rockery Wall")]
	public REntry Rockery;

	/// <summary>
	/// The escaped quotes put literal quotation marks around Wall in the displayed description.
	/// </summary>
	[RAtt(ERAtt.Name, "Flex", ERAtt.Description, "Flexible Facing \"Wall\"")]
	public REntry Flex;


	
	public ERWall Enum;
}
#endregion

#region Enum_Base
/// <summary>
/// Shared base of every Enum_* class in these files; it adds nothing to RTab but a Start that
/// starts the GUI.
/// </summary>
[Serializable]
public class Enum_Base : RTab
{
	/// <summary>
	/// Virtual so a choice class can add start-up work; an override that does not call base.Start
	/// skips StartGui as well.
	/// </summary>
	public virtual void Start()
	{
		StartGui();
	}
}
#endregion

#region Rockies
/// <summary>
/// Plain data holders: REnums is a component keeping a list of REnum, each REnum has a name, a
/// description and a list of REnumItem, and each item has a name and a description.
/// </summary>
[Serializable]
public class REnums : MonoBehaviour
{
	public List<REnum> enums;
}

/// <summary>
/// Serializable lets Unity store REnum and REnumItem inline in the REnums component's lists, since
/// they are plain classes rather than Unity objects.
/// </summary>
[Serializable]
public class REnum
{
	public string Name;
	public string Description;
	public List<REnumItem> enumItems;
}

[Serializable]
public class REnumItem
{
	public string Name;
	public string Description;
}
#endregion
