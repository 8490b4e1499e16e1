/// <summary>
/// One row of a nail's tension diagram while it is being built (see USnap_Nails_Nail.CalcTForces);
/// the rows are then copied into USnap_Nails_Nail_TForce entries.
/// </summary>
public class RNailTForce
{
	public float TForce;		// kN
	public float NailDist;		// m, from the nail head
	public string Soil;			// soil layer name at NailDist
	public string FailureMode;	// "Punching/Flexure Failure", "Pullout" or "Tendon Failure"
}
