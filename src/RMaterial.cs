/*
 * Describes soil and rock properties as entry fields for the material tab. The RAtt array on each
 * field is a flat list of ERAtt keys, each followed by its values. These set the display name,
 * description, unit, number format, default (Val), MinMax limits, slider style and the ShowIf
 * modules in which the entry is shown. Fields with no ShowIf key appear in every module.
 * RMaterials gathers RMaterial entries in a list and adds a method entry labelled "Default
 * Materials".
 */
using UnityEngine;
using ERAtt = LorriMex.ERAtt;

[System.Serializable]
public class RMaterial : RTab {

	/// <summary>
	/// No ShowIf key, so the name is shown in every module.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Name", ERAtt.Description, "Name of material, such as Soft Clay, Gravel, ..." })]
	public REntryString ID;

    [LorriMex.RAtt(new object[] { ERAtt.Name, "Texture", ERAtt.Description, "Name of texture" })]
	public REntryTexture texture;

    /// <summary>
    /// Opacity runs from 0 (fully transparent) to 1 (opaque) and appears only in Briririx.
    /// </summary>
    [LorriMex.RAtt(new object[] { ERAtt.Name, "Opacity", ERAtt.Description, "0 is fully transparent, 1 is opaque", ERAtt.Format, "0.0", ERAtt.Val, 1, ERAtt.MinMax, 0, 1, ERAtt.Slider, ERAtt.ShowIf, ERModule.Briririx })]
    public REntryFloat Opacity;

    /// <summary>
    /// A range entry defaulting to 165 pcf, visible only in Snap and RSurface.
    /// </summary>
    [LorriMex.RAtt(new object[] { ERAtt.Name, "{g}", ERAtt.Description, "Total Unit Weight", ERAtt.Format, "0.#", ERAtt.Val, 165, ERAtt.Unit, "pcf", ERAtt.ShowIf, ERModule.Snap, ERModule.RSurface })]
    public REntryFloatRange UnitWeight;

    /// <summary>
    /// Shown only in Embankment, in psi, and displayed to one decimal place.
    /// </summary>
    [LorriMex.RAtt(new object[] { ERAtt.Name, "{s}'_c", ERAtt.Description, "Preconsolidation pressure", ERAtt.Unit, "psi", ERAtt.Format, "0.#", ERAtt.Val, 24.65641541413557, ERAtt.ShowIf, ERModule.Embankment })]
    public REntryFloat SigmaPrime_c;

    /// <summary>
    /// The "0" format shows whole feet per second, and the default is 5000.
    /// </summary>
    [LorriMex.RAtt(new object[] { ERAtt.Name, "P-Wave Speed", ERAtt.Description, "Speed of seismic compression wave", ERAtt.Unit, "ft/s", ERAtt.Format, "0", ERAtt.Val, 5000, ERAtt.ShowIf, ERModule.DAC })]
    public REntryFloat PWaveSpeed;

    /// <summary>
    /// Roughness and Hardness have no description and appear only in RMS.
    /// </summary>
    [LorriMex.RAtt(new object[] { ERAtt.Name, "Rough.", ERAtt.Val, 0.2, ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS })]
	public REntryFloatRange Roughness;

	[LorriMex.RAtt(new object[] { ERAtt.Name, "Hard.", ERAtt.Val, 0.5, ERAtt.ShowIf, ERModule.RMS })]
	public REntryFloatRange Hardness;

	/// <summary>
	/// The ShowIf list mixes the string "3" in with module values, as several later entries also
	/// do, and no default is given.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Cohesion", ERAtt.Description, "Numerical modeling cohesion coefficient", ERAtt.ShowIf, ERModule.RMS, "3" })]
	public REntryFloat Cohesion;

	[LorriMex.RAtt(new object[] { ERAtt.Name, "Stiffness", ERAtt.Description, "Numerical modeling stiffness coefficient", ERAtt.ShowIf, ERModule.RMS, "3" })]
	public REntryFloat Stiffness;

	[LorriMex.RAtt(new object[] { ERAtt.Name, "COR_Tan", ERAtt.Description, "Tangential Restitution", ERAtt.Format, "0.00", ERAtt.Val, 0.2f, ERAtt.ShowIf, ERModule.RMS, "3" })]
	public REntryFloat TangentialRestitution;

	/// <summary>
	/// Here MinMax and Val come before Name; the limits are 0.5 to 50 ft with a default of 4, shown
	/// on a short slider.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.MinMax, 0.5, 50, ERAtt.Val, 4, ERAtt.Name, "Piece Size", ERAtt.Description, "Range dimensions of rock or lump size: [Length x Width x Height], such as [2-5x2x3.5-4]", ERAtt.Format, "0.#", ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS, ERModule.Briririx, ERModule.RSurface, ERAtt.SliderStyle, ERSliderStyle.Short })]
	public REntryV3Range PieceSize;

	/// <summary>
	/// The default is passed as the string "0.5" rather than a number; the limits are 0.1 to 20 ft
	/// on a long slider.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Fragment", ERAtt.Description, "Diameter of individual particles within each rock or lump", ERAtt.Format, "0.00", ERAtt.MinMax, 0.1, 20, ERAtt.Val, "0.5", ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS, ERModule.Briririx, ERModule.Shapes, ERModule.RSurface, ERAtt.SliderStyle, ERSliderStyle.Long })]
	public REntryFloatRange FragmentSize;

	/// <summary>
	/// Both counts are integer entries with no default, shown only in RMS.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Element N", ERAtt.Description, "Number of model elements used to form rock shape", ERAtt.ShowIf, ERModule.RMS })]
	public REntryInt ElementN;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Rocks", ERAtt.Description, "Number of rocks to be released", ERAtt.ShowIf, ERModule.RMS })]
	public REntryInt RockN;


	/// <summary>
	/// The MinMax of 0.1 to 25 matches the range given in the description, and the default is 0.5
	/// ms.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Transiency", ERAtt.Description, "Half-life of electro-magnetic transient response (0.1-25 ms)", ERAtt.Format, "#0.0##", ERAtt.MinMax, 0.1f, 25, ERAtt.Val, 0.5f, ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "ms", ERAtt.ShowIf, ERModule.Briririx })]
	public REntryFloatRange Transiency;
	
	/// <summary>
	/// The six optional decimals in "0.######" let small conductivities show; the 0.001 ft/day
	/// default displays as 0.001.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "k_N", ERAtt.Description, "Hydraulic conductivity in normal (vertical) direction", ERAtt.Unit, "ft/day", ERAtt.Format, "0.######", ERAtt.Val, 0.001, ERAtt.ShowIf, ERModule.GroundWater })]
	public REntryFloat kN;

	[LorriMex.RAtt(new object[] { ERAtt.Name, "k_T", ERAtt.Description, "Hydraulic conductivity in tangential (horizontal) direction", ERAtt.Unit, "ft/day", ERAtt.Format, "0.######", ERAtt.Val, 0.001, ERAtt.ShowIf, ERModule.GroundWater })]
	public REntryFloat kT;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "{f}", ERAtt.Description, "Friction Angle", ERAtt.Unit, "^o", ERAtt.Format, "0.#", ERAtt.Val, 34, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat phi;

	/// <summary>
	/// Ka and TanPhi carry only a name and ShowIf, with no description, unit, format or default.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "K_a", ERAtt.ShowIf, ERModule.Snap })]
	public REntryFloat Ka;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Tan_Phi", ERAtt.ShowIf, ERModule.Snap })]
	public REntryFloat TanPhi;
	
	/// <summary>
	/// Defaults to 104 psf; shown in Snap and FlexFace, like the bearing factors below.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "C_U", ERAtt.Description, "Cohesion", ERAtt.Unit, "psf", ERAtt.Format, "0.#", ERAtt.Val, 104, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat CU;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "q_u", ERAtt.Description, "Ultimate Bond Strength", ERAtt.Unit, "psi", ERAtt.Format, "0.#", ERAtt.Val, 15, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat qu;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "N_c", ERAtt.Description, "Bearing Capacity Factor", ERAtt.Format, "0.#", ERAtt.Val, 42.2, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat Nc;
	
	/// <summary>
	/// Its default is a float literal, 29.4f, while Nc and Ngamma use doubles.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "N_q", ERAtt.Description, "Bearing capacity factor", ERAtt.Format, "0.#", ERAtt.Val, 29.4f, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat Nq;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "N_{g}", ERAtt.Description, "Bearing Capacity Factor", ERAtt.Format, "0.#", ERAtt.Val, 41.1, ERAtt.ShowIf, ERModule.Snap, ERModule.FlexFace })]
	public REntryFloat Ngamma;
	
	/// <summary>
	/// These three Embankment indices have no default and display to one decimal place.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "e_o", ERAtt.Description, "Initial Void Ratio", ERAtt.Format, "0.#", ERAtt.ShowIf, ERModule.Embankment })]
	public REntryFloat eo;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "C_c", ERAtt.Description, "Compression Index", ERAtt.Format, "0.#", ERAtt.ShowIf, ERModule.Embankment })]
	public REntryFloat Cc;
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "C_s", ERAtt.Description, "Swell Index", ERAtt.Format, "0.#", ERAtt.ShowIf, ERModule.Embankment })]
	public REntryFloat Cs;

	/// <summary>
	/// A range in psi defaulting to 1000, listed for Snap, Embankment, RMS and DEM.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "E", ERAtt.Description, "Young's Modulus", ERAtt.Unit, "psi", ERAtt.Val, 1000, ERAtt.ShowIf, ERModule.Snap, "3", ERModule.Embankment, ERModule.RMS, ERModule.DEM })]
	public REntryFloatRange Modulus;		// psi
	
	[LorriMex.RAtt(new object[] { ERAtt.Name, "COR", ERAtt.Description, "Coefficient of Restitution, specifies energy loss during collisions", ERAtt.Format, "0.00", ERAtt.Val, 0.2f, ERAtt.ShowIf, ERModule.RMS, "3", ERModule.DEM })]
	public REntryFloat Restitution;
	
	/// <summary>
	/// A three-component range, so each axis takes its own range; the default is given as the
	/// string "1000".
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "TS", ERAtt.Description, "Ultimate Tensile Strength", ERAtt.Unit, "psi", ERAtt.Val, "1000", ERAtt.ShowIf, ERModule.Embankment, ERModule.Snap, "3", ERModule.DEM, ERModule.RMS })]
	public REntryV3Range TensileStrength;	// psi

	/// <summary>
	/// A percentage per axis, starting from the string default "0".
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Fracture", ERAtt.Description, "Initial Fracture Extent (each axis may be separately specified)", ERAtt.Unit, "%", ERAtt.Val, "0", ERAtt.ShowIf, ERModule.Embankment, ERModule.Snap, "3", ERModule.RSurface, ERModule.RMS })]
	public REntryV3Range Fracture;

	/// <summary>
	/// Has no Name key, only a description, unit and a default of 100 percent.
	/// </summary>
	[LorriMex.RAtt(new object[] { ERAtt.Description, "Consolidation %, or % of spring elements initially intact (non-cohesive soils: 0%, over-consolidated soils: 30%, solid rock: 100%", ERAtt.Unit, "%", ERAtt.Val, 100, ERAtt.ShowIf, ERModule.Embankment, ERModule.Snap, "3", ERModule.DAC })]
	public REntryFloat Consolidation;
	

}

/// <summary>
/// A tab labelled "Spec" that holds the material list.
/// </summary>
[System.Serializable]
[LorriMex.RAtt(new object[] { ERAtt.Name, "Spec", ERAtt.Description, "Material Specification" })]
public class RMaterials : RTab {
	[LorriMex.RAtt(new object[] { ERAtt.Name, "Default Materials", ERAtt.Description, "Generate sample list of materials" })] public REntryMethod Method_DefaultMaterials;

	[LorriMex.RAtt(new object[] { ERAtt.Name, "Materials", ERAtt.Description, "Material Specifications" })]
	public REntryList Materials;

	public void DefaultMaterials() {
	}
}
