/*
 * Declares global enums, delegates and interfaces with no logic of their own, shared by the code
 * outside namespace LorriMex: editor entry kinds, program modules, packages, colours, palettes and
 * display options. IGPU and IRModel declare start, update or calc, and stop or end methods for an
 * implementer to run, and IRModel adds a bool cancel query. IV2 and IV3 tie a LorriMex point value
 * to its entry, a sphere GameObject and a row-selection flag.
 */
using System;
using UnityEngine;

/// <summary>
/// Explicit values rise from Demo 0 to Ultimate 4 in tier order, so an int cast or a &lt;
/// comparison ranks two levels.
/// </summary>
public enum ERUpgrade
{
    Demo = 0,
    Trial = 1,
    Standard = 2,
    Premium = 3,
    Ultimate = 4
}
/// <summary>
/// Each Vector* kind is directly followed by its Range kind (Vector3 16, Vector3Range 17), but
/// V3Range to V2iRange (12 to 15) are grouped after the four V kinds. Stored numbers must stay
/// fixed, so new kinds go at the end, as Double 32 does.
/// </summary>
public enum EREntryType
{
    Unknown = 0,
    Int = 1,
    IntRange = 2,
    UInt = 3,
    Float = 4,
    FloatRange = 5,
    Bool = 6,
    String = 7,
    V3 = 8,
    V3i = 9,
    V2 = 10,
    V2i = 11,
    V3Range = 12,
    V3iRange = 13,
    V2Range = 14,
    V2iRange = 15,
    Vector3 = 16,
    Vector3Range = 17,
    Vector3i = 18,
    Vector3iRange = 19,
    Vector2 = 20,
    Vector2Range = 21,
    Vector2i = 22,
    Vector2iRange = 23,
    Enum = 24,
    Texture = 25,
    Color = 26,
    Link = 27,
    Obj = 28,
    List = 29,
    Method = 30,
    Combo = 31,
    Double = 32
}
/// <summary>
/// Null is 0, so an unassigned ERModule field reads as Null.
/// </summary>
public enum ERModule
{
    Null = 0,
    Project = 1,
    Materials = 2,
    SlopeSection = 3,
    Snap = 4,
    Briririx = 5,
    Shapes = 6,
    RSurface = 7,
    Subsurface = 8,
    SNProof = 9,
    Rockery = 10,
    WebProject = 11,
    LSnap = 12,
    FlexFace = 13,
    GeoSynthetic = 14,
    MSE = 15,
    SoilAnchor = 16,
    SoldierPile = 17,
    RMS = 18,
    Photogram = 19,
    DrilledShaft = 20,
    GroundWater = 21,
    BoreholeLogMap = 22,
    Embankment = 23,
    DAC = 24,
    BookReader = 25,
    PileDriver = 26,
    Truck = 27,
    Server = 28,
    Client = 29,
    DEM = 30,
    Chat = 31,
    StartUp = 32,
    GPU = 33
}
/// <summary>
/// None is 0 and therefore the default of a new field; the same holds for ERPartitionAlignment and
/// ERShowSurfaceProperty.
/// </summary>
public enum ERBarrierPartitionType
{
    None = 0,
    Analysis_Partition = 1,
    Wall = 2,
    Attenuator = 3
}
public enum ERPartitionAlignment
{
    None = 0,
    X = 1,
    Y = 2,
    Z = 3
}
public enum ERMaterialLithology
{
    Material = 0,
    Lithology = 1
}
public enum ERSnapTest
{
    Verification = 0,
    Proof = 1
}
public enum ERStationTime
{
    Daytime = 0,
    Nighttime = 1,
    Unlimited = 2
}
public enum ERFacing
{
    None = 0,
    CastInPlace = 1,
    Shotcrete = 2,
    Flexible = 3,
    Rockery = 4,
    ArmorMax = 5
}
/// <summary>
/// ERWall, ERBriririxCommand, ERIPConnection, ERPackage, ERColor and ERPalette take implicit values
/// from their order, so inserting a member renumbers every one after it.
/// </summary>
public enum ERWall
{
    SnWall,
    Rockery,
    Flex
}
public enum ERShowSurfaceProperty
{
    None = 0,
    Texture = 1,
    Material = 2,
    PointColor = 3,
    Roughness = 4,
    Hardness = 5,
    Gradient = 6,
    Elevation = 7
}
public enum ERSliderStyle
{
	None = 0,
	Short = 1,
	Long = 2
}
public enum ERBriririxCommand
{
    None,
    GetAddress,
    SetAddress,
    ConfigureSystem,
    Assign_TR_Addresses
}
public enum ERIPConnection
{
    None,
    Local,
    Wireless
}
/// <summary>
/// Implicit values run from GSE 0 to SNAP3 18.
/// </summary>
public enum ERPackage {
    GSE,
    SNAP_2,
    CRSP_5,
    BookReader,
    Rockery,
    LSnap,
    USnap,
    Chat,
    Server,
    StartUp,
    Android_01,
    Android_BowSight,
    Android_Compass,
    Android_Chronograph_Free,
    Android_Chronograph_Pro,
    ArmorMax_Design_Tool,
    Signal,
    SNAP_2013,
    SNAP3
};

/// <summary>
/// Code inside namespace LorriMex resolves ERColor to LorriMex.ERColor, whose values differ. Use
/// global::ERColor there.
/// </summary>
public enum ERColor
{
    Empty,
    Black,
    Blue,
    Green,
    Cyan,
    Red,
    Magenta,
    Yellow,
    White,
    Gray,
    DarkGray
}
/// <summary>
/// None is 0, so a default palette is None.
/// </summary>
public enum ERPalette
{
    None,
    Magenta,
    Blue,
    Cyan,
    Green,
    Yellow,
    Red,
    Gray,
    DarkGray,
    Rainbow,
    GradientRainbow,
    GradientRainbow10,
    GradientRainbow20,
    Heat,
    GradientHeat,
    WhiteRainbow,
    WhiteRainbow10,
    WhiteRainbow12,
    BlackRainbow
}
/// <summary>
/// Implicit values form a three-bit axis mask, X 1, Y 2, Z 4, so combining members with | gives the
/// combined name, for example DimX | DimZ is 1 | 4 = 5 = DimXZ.
/// </summary>
public enum ERMtDimension
{
    Dim0,
    DimX,
    DimY,
    DimXY,
    DimZ,
    DimXZ,
    DimYZ,
    DimXYZ
}
public enum ERSnapTerminus {
    LoadTerminus,
    ResistingTerminus
}

/// <summary>
/// Both delegate types take and return nothing.
/// </summary>
public delegate void Gpu_stop_Delegate();
public delegate void Gpu_write_Delegate();

public interface IGPU
{
    void gpu_Start();
    void gpu_Update();
    void gpu_Stop();
}

/// <summary>
/// ModelCancel is the only member that returns a value, a bool.
/// </summary>
public interface IRModel
{
    void ModelStart();
    void ModelCalc();
    void ModelUpdate();
    void ModelEnd();
    bool ModelCancel();
}

/// <summary>
/// Both the V2 value and the sphere are settable, and UpdateSphere is a separate call.
/// </summary>
public interface IV2
{
    LorriMex.V2 V2 { get; set; }
    REntryV2 EntryV2 { get; }
    GameObject sphere { get; set; }
    void UpdateSphere();
    bool RowSelected { get; set; }
}

public interface IV3
{
    LorriMex.V3 V3 { get; set; }
    REntryV3 EntryV3 { get; }
    GameObject sphere { get; set; }
    void UpdateSphere();
    bool RowSelected { get; set; }
}
