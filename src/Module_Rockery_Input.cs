/*
 * Computes static and seismic stability checks for a rockery wall and redraws its cross-section
 * from the same inputs. Each input section is the first item of its own entry list, reached
 * through getters that return null when the list is empty. Calc reads Geometry, Soil and Seismics,
 * writes derived values into the .w fields of Geometry, Coefficients, Coefficients2 and Safety,
 * and tags their descriptions with [Check], [Warning] or [Error]. It then builds the report, moves
 * the mesh vertices in SetMeshVertices and colors the wall from the tags found in the report.
 * tanPhi is shared state: Calc sets it, and DrawGui copies it into Soil.Mu while CalcMu is on.
 */
using UnityEngine;

using System;

using LorriMex;

/// <summary>
/// Input tab of the rockery module, holding six entry lists that each carry one section object,
/// read through the typed getters below.
/// </summary>
[RAtt( ERAtt.Name, "Input",
	   ERAtt.Description, "Rockery Wall Input Parameters"
	   )]
[Serializable]
public class Module_Rockery_Input: RTab{
	
	///////////////////////////////// Parameters ///////////////////////////////////

	[RAtt( ERAtt.Name, "Geometry",
		   ERAtt.Description, "Rockery Wall Geometry",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList GeometryList = null;
	
	[RAtt( ERAtt.Name, "Soil",
		   ERAtt.Description, "Soil Parameters",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList                   SoilList = null;
	
	[RAtt( ERAtt.Name, "Seismics",
		   ERAtt.Description, "Seismic Parameters",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList                SeismicsList = null;
	
	[RAtt( ERAtt.Name, "Coefficients",
		   ERAtt.Description, "Rockery Wall Output Coefficients",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList           CoefficientsList = null;

	[RAtt( ERAtt.Name, "More Coefficients",
		   ERAtt.Description, "Rockery Wall Output Coefficients",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList          Coefficients2List = null;

	[RAtt( ERAtt.Name, "Factors of Safety",
		   ERAtt.Description, "Rockery Wall Factors of Safety",
		   ERAtt.CanAddItems, false
		   )]
	public REntryList                   SafetyList = null;
	
	/////////////////////////////////////////////////////////////////////////////

	public float tanPhi = 0;
	/// <summary>
	/// Factor of safety against internal overturning at each of the ten trial levels in Calc. It
	/// stays null until a Calc pass gets past the Ka check, and each such pass replaces it with a
	/// new array.
	/// </summary>
	public float[] FSint;
	/// <summary>
	/// Trial level for each entry of FSint, at the same index, stored after passing through _m().
	/// </summary>
	public float[] FSint_Hp;
	
	/////////////////////////////////////////////////////////////////////////////

	public Module_Rockery Rockery 		  { get { return ParentTab as Module_Rockery; }}
	/// <summary>
	/// Returns null when the list, its items or its first item is missing, or when that item is not
	/// a Module_Rockery_Input_Geometry. Calc returns early on null.
	/// </summary>
	public Module_Rockery_Input_Geometry Geometry { 
		get { 
			return GeometryList == null || GeometryList.Items == null || GeometryList.Items.Count == 0 ? null
			                                                                                  : GeometryList.Items[0] as Module_Rockery_Input_Geometry;
		}
	}
	public Module_Rockery_Input_Soil Soil 		  { 
		get { 
			return SoilList == null || SoilList.Items == null ||  SoilList.Items.Count == 0 ? null
			                                                                                  : SoilList.Items[0] as Module_Rockery_Input_Soil;
		}
	}
	/// <summary>
	/// These four getters check only for an empty list, giving null in that case, and otherwise the
	/// first item cast with as.
	/// </summary>
	public Module_Rockery_Input_Seismics Seismics 	  { get { return SeismicsList.Items.Count == 0 ? null : SeismicsList.Items[0] as Module_Rockery_Input_Seismics; }}
	public Module_Rockery_Input_Coefficients Coefficients{ get { return CoefficientsList.Items.Count == 0 ? null : CoefficientsList.Items[0] as Module_Rockery_Input_Coefficients; }}
	public Module_Rockery_Input_Coefficients2 Coefficients2{ get { return Coefficients2List.Items.Count == 0 ? null : Coefficients2List.Items[0] as Module_Rockery_Input_Coefficients2; }}
	public Module_Rockery_Input_Safety Safety { get { return SafetyList.Items.Count == 0 ? null : SafetyList.Items[0] as Module_Rockery_Input_Safety; }}
	
	///////////////////////////////////////////////////////////////////////////

	public override void StartGui() {
		// The base setup runs first, and then one Calc pass fills the derived fields before
		// anything is shown.
		base.StartGui();
		
		Calc();
	}

	public override void UpdateGui() {
		base.UpdateGui();
		
		// While this tab is selected, the camera rotator is switched off on every update.
		if( IsSelected() ) {
			RPackage.This.cameraRotator.enabled = false;
		}
	}
	
	public override bool DrawGui() {
		bool ans = base.DrawGui();
		
		// Keeps Soil.Mu equal to the last tanPhi from Calc on each draw, so a Mu edited by hand is
		// overwritten while CalcMu is on.
		if( (bool)Soil.CalcMu && (float)Soil.Mu != tanPhi ) {
			Soil.Mu.v = tanPhi;
		}
		
		return ans;
	}

	/// <summary>
	/// Fills the bearing-capacity factors Nq, Nc and Ngamma from Soil.PhiBC in degrees. Example
	/// with PhiBC = 30: tan = 0.5774, Nq = e^(pi·0.5774)·tan²(60) = 6.13·3 ≈ 18.40, Nc =
	/// 17.40/0.5774 ≈ 30.14, Ngamma = 2·19.40·0.5774 ≈ 22.40.
	/// </summary>
	public void CalcN() {
		if( Coefficients != null && Coefficients.Nq != null ) {
			float phib = Soil.PhiBC;
			float tanphib = phib.TanDeg();
		
			float Nq = Mathf.Exp( Mathf.PI * tanphib ) * (45 + phib/2).TanDeg().Sqr();
			Coefficients.Nq.w = Nq;
		
			// With PhiBC = 0, Nq is 1 and (Nq−1)/tan would be 0/0, so the fixed value 5.7 is used
			// instead. Ngamma then comes out as 0.
			float Nc = phib == 0 ? 5.7f : ((Nq - 1) / tanphib);
			Coefficients.Nc.w = Nc;
		
			float Ngamma = 2*(Nq + 1)*tanphib;
			Coefficients.Ngamma.w = Ngamma;
		}
		
	}
	
	public override void Calc() {
		// Without all five of these sections nothing is computed, and the report, meshes and wall
		// color are not refreshed either.
		if( Geometry == null || Soil == null || Seismics == null || Coefficients == null || Safety == null
			) {
			return;
		}

		float amax = 2.7432f;
		
		// The height limit only changes the description to a warning. The calculation goes on with
		// any H.
		if( Geometry.H <= amax ) {
			Geometry.H.Description = Geometry.H.OriginalDescription;
		} else {
			Geometry.H.Description = "[Warning] " + Geometry.H.OriginalDescription + ", > " + (amax._m()).ToString(Geometry.H.format) + " " + LorriMex.U.GetUnitFromUS( "ft" ) +", Height is more than recommended in manual";
		}
		
		// Hr is the exposed height above the embedment D. Alpha is atan(BackcutRatio) in degrees
		// and Psi is its complement, so a ratio of 1 gives Alpha = 45 and Psi = 45.
		Geometry.Hr.w = Geometry.H - Geometry.D;
		Geometry.Alpha.w = ((float)Geometry.BackcutRatio).ATanDeg();
		Geometry.Psi.w = 90 - Geometry.Alpha;
		float psi = Geometry.Psi;
		float phi = Soil.Phi;
		tanPhi = phi.TanDeg();
		if( (bool)Soil.CalcMu && (float)Soil.Mu != tanPhi ) {
			Soil.Mu.v = tanPhi;
		}
		
		float cos2w = (psi + phi).CosDeg().Sqr();
		float cosd2a = psi.CosDeg().Sqr();
		float delta = Soil.Delta;
		float beta = Geometry.Beta;
		
		// The first text seen on Ka is kept as its original, so later passes can rebuild the
		// tagged description from it rather than stacking prefixes.
		if( Coefficients.Ka.OriginalDescription.IsEmpty() ) {
			Coefficients.Ka.OriginalDescription = Coefficients.Ka.Description;
		}
		
		// When the batter angle psi exceeds the wall friction delta, Ka is flagged and every later
		// quantity keeps its value from the previous pass. Only the report, meshes and color are
		// refreshed.
		if( psi > delta ) {
			Coefficients.Ka.Description = "[Error] " + Coefficients.Ka.OriginalDescription + ", The crushed rock backfill will control the design. Re-enter Backcut";
			Geometry.BackcutRatio.Description = "[Warning] " + Geometry.BackcutRatio.OriginalDescription + ", Re-enter to fix problem with Ka";

		} else {
			Coefficients.Ka.Description = "[Check] " + Coefficients.Ka.OriginalDescription + ", Check Ok";
			Geometry.BackcutRatio.Description = Geometry.BackcutRatio.OriginalDescription;

			// Active earth pressure coefficient built from friction angle phi, wall friction
			// delta, batter psi and backslope beta, all in degrees. cos2w and cosd2a from above
			// form the numerator and the first denominator terms.
			float cos_delta_p2a = (delta - psi).CosDeg();
			float sin_phi_p_delta = (phi+delta).SinDeg();
			float sin_phi_m_beta = (phi-beta).SinDeg();
			float cos_p_m_beta = (-psi-beta).CosDeg();
			float numerator = 1 +((sin_phi_p_delta * sin_phi_m_beta)/(cos_delta_p2a * cos_p_m_beta)).Sqrt();
			float Ka = Coefficients.Ka.w = cos2w/(cosd2a*cos_delta_p2a*numerator.Sqr());
			
			float gammaS = Soil.GammaS.w;
			float qs = Geometry.qs.w;
			float H = Geometry.H;
			float D = Geometry.D;
			float FaceRatio = Geometry.FaceRatio;
			float GammaR = Geometry.GammaR;
			float B = Geometry.B;

			// Horizontal thrust: the triangular soil load's horizontal part plus the uniform
			// surcharge load qs·Ka·H. F1H keeps the surcharge part alone for the seismic sliding
			// sum.
			Coefficients.F_H.w = 0.5f*gammaS*Ka*H.Sqr()*cos_delta_p2a
								+ qs*Ka*H;
			
			float F1H = qs*Ka*H;
			
			// Rock weight in three pieces over the exposed height Ha: W1 is the triangle under the
			// sloped face (X = Ha/FaceRatio wide), W2 is the rectangle behind it, and W3 is the
			// embedded block B·D.
			float Ha = H-D;
			float X = Ha/FaceRatio;
			float W1 =  X * Ha/2 * GammaR;
			float W2 = (B-X)*Ha*GammaR;
			float W3 = B*D*GammaR;
			
			float W = W1 + W2 + W3;
			Coefficients.W.w = W;
			
			float mu = Soil.Mu;
			float sin_delta_p2p = (delta-psi).SinDeg();
			// Resisting friction mu times the normal load, which is the rock weight plus the
			// vertical part of the soil thrust. That vertical part is recovered later as Fv.
			float Fm = mu*(W+0.5f*Ka*gammaS*H.Sqr()*sin_delta_p2p);
			Coefficients.Fm.w = Fm;
			
			float phif = Soil.PhiF;
			float Df = Geometry.Df;
			float FS = 1.5f;
			// Passive coefficient tan²(45 + PhiF/2) divided by a factor of 1.5, acting over the
			// depth D − Df. Example: PhiF = 30 gives 3/1.5 = 2.
			float Kp = (RMath.TanDeg(45 + phif/2)).Sqr()/FS;
			float Fp = 0.5f*gammaS*Kp*(D-Df).Sqr();
			Coefficients.Fp.w = Fp;

			float F_H = Coefficients.F_H.w;
			float FSsl = (Fm + Fp)/F_H;
			Safety.FSsl.w = FSsl;

			if( (float)Safety.FSsl > 1.5f ) {
				Safety.FSsl.Description = "[Check] " + Safety.FSsl.OriginalDescription + ", > 1.5, Ok";
			} else {
				Safety.FSsl.Description = "[Error] " + Safety.FSsl.OriginalDescription + ", < 1.5, Not Ok";
			}
			
			// Overturning moment about the front toe: the soil thrust acts at H/3 and the
			// surcharge at H/2.
			float Mo = 0.5f*gammaS*Ka*H.Sqr()*cos_delta_p2a*(H/3)
						+ qs*Ka*H*(H/2);
			Coefficients.Mo.w = Mo;
			
			// Lever arms from the front toe: the face triangle's centroid at 2X/3, the middle of
			// the rear rectangle, and the middle of the base block. Resisting terms also include
			// the vertical soil thrust and the passive force at (D−Df)/3.
			float a1 = X*2/3;
			float a2 = X + (B-X)/2;
			float a3 = B/2;
			float Mr = 	W1*a1 + W2*a2 + W3*a3
						+ 0.5f*gammaS*Ka*H.Sqr()*sin_delta_p2p*((H/3)*psi.TanDeg() + B)
						+ 0.5f*gammaS*Kp*(D-Df).Sqr()*((D-Df)/3);
			Coefficients.Mr.w = Mr;
			
			float FSot = Mr/Mo;
			Safety.FSot.w = FSot;
			
			if( (float)Safety.FSot > 2 ) {
				Safety.FSot.Description = "[Check] " + Safety.FSot.OriginalDescription + ", > 2, Ok";
			} else {
				Safety.FSot.Description = "[Error] " + Safety.FSot.OriginalDescription + ", < 2, Not Ok";
			}
			
			// * FSint & Hp
			int N = 10;
			// Trial levels Hp run from D upward in steps of (H−D)/10 but stop one step below H, so
			// the height above, Hap, is never zero. Example: H = 3 and D = 0.5 give Hp = 0.5,
			// 0.75, …, 2.75.
			FSint = new float[N];
			FSint_Hp = new float[N];
			
			for( int i=0; i<N; i++ ) {
				float Hp = (H-D)/N * i + D;
				float Hap = H - Hp;
				float Mo2 = 0.5f*gammaS*Ka*Hap.Sqr()*cos_delta_p2a*(Hap/3)
								+ qs*Ka*Hap*(Hap/2);
				
				float Hint = Hap;
				float X2 = Hint/FaceRatio;
				// B2 uses X from the full exposed height, and each arm is shortened by a23 = 0.15,
				// which moves the pivot that far in from x = 0.
				float B2 = B - X;
				float L = B2 + X2;
				float W21 = X2 * Hint/2 * GammaR;
				float W22 = B2*Hint*GammaR;
				
				float a21 = X2*2/3;
				float a22 = X2 + B2/2;
				float a23 = 0.15f;
				
				float W2_Mr = W21*(a21-a23) + W22*(a22 - a23) 
								+ 0.5f*gammaS*Ka*Hap.Sqr()*sin_delta_p2p*((Hap/3)*psi.TanDeg() + L)
							;
					
				FSint[i] = W2_Mr/Mo2;
				FSint_Hp[i] = Hp._m();
				
				// Index 0 seeds the minimum. After that, only lower values replace it, so Safety
				// ends with the smallest factor and its level.
				if( i == 0 || FSint[i] < Safety.FSint_ot ) {
					Safety.FSint_ot.w = FSint[i];
					Safety.Hint_ot.w = Hp;
				}
			}

			if( (float)Safety.FSint_ot > 2 ) {
				Safety.FSint_ot.Description = "[Check] " + Safety.FSint_ot.OriginalDescription + ", > 2, Ok";
			} else {
				Safety.FSint_ot.Description = "[Error] " + Safety.FSint_ot.OriginalDescription + ", < 2, Not Ok";
			}
			
			// Eccentricity e = B/2 − (Mr−Mo)/V, where V is the total vertical load. Example: B =
			// 1.2 gives a limit B/6 = 0.2, so any e above 0.2 is flagged.
			float Xp = (Mr-Mo)/(W + 0.5f*gammaS*Ka*H.Sqr()*sin_delta_p2p);
			Xp=B/2 - Xp;
			Coefficients2.e.w= Xp;

			if( Xp > (B/6) )  {
				Coefficients2.e.Description = "[Error] " + Coefficients2.e.OriginalDescription + ", e > B/6 : (" + Coefficients2.e.vStr + " > " + (B/6).ToString("0.00") + "), try larger B";
				Geometry.B.Description = "[Warning] " + Geometry.B.OriginalDescription + ", Try a larger value to fix e";
			} else {
				Coefficients2.e.Description = "[Check] " + Coefficients2.e.OriginalDescription + ", e <= B/6 : (" + Coefficients2.e.vStr + " <= " + (B/6).ToString("0.00") + "), Ok";
				Geometry.B.Description = Geometry.B.OriginalDescription;
			}
			
			// Peak toe pressure V/B·(1 + 6e/B). It reads e back from Coefficients2 after it was
			// written just above.
			float Qmax = (W + 0.5f*gammaS*Ka*H.Sqr()*sin_delta_p2p)/B * (1 + 6*Coefficients2.e/B);
			Coefficients2.Qmax.w = Qmax;
			
			// When CalcN is off, the Nq, Nc and Ngamma entered by the user are used as they stand.
			if( (bool)Coefficients.CalcN ) {
				CalcN();
			}
			

			float Nq = Coefficients.Nq;
			float Nc = Coefficients.Nc;
			float Ngamma = Coefficients.Ngamma;
			float gammal = Soil.Gamma;
			float qu = gammal*D;
			float cohesion = Soil.C;
			// Ultimate bearing capacity from cohesion, the overburden Soil.Gamma·D and the base
			// width B. It is then divided by Qmax to give FSbc.
			float Qult = cohesion*Nc + qu*Nq + 0.5f*gammal*B*Ngamma;
			Coefficients2.Qult.w = Qult;
			
			Safety.FSbc.w = Coefficients2.Qult / Coefficients2.Qmax;
			if( (float)Safety.FSbc > 2.5f ) {
				Safety.FSbc.Description = "[Check] " + Safety.FSbc.OriginalDescription + ", > 2.5, Ok";
			} else {
				Safety.FSbc.Description = "[Error] " + Safety.FSbc.OriginalDescription + ", < 2.5, Not Ok";
			}
			
			float Kh = Seismics.Kh;
			float Kv = Seismics.Kv;
			
			// Seismic inertia angle atan(Kh/(1−Kv)) in degrees. Example: Kh = 0.2 and Kv = 0 give
			// about 11.31°. Kae repeats the Ka form with phi and psi shifted by this angle.
			float theta = RMath.ToDegrees( Mathf.Atan( Kh / (1 - Kv) ) );
			
			float cos2_phi_m_theta_p_psi = ((phi - theta + psi).CosDeg()).Sqr();
			float cosd2_psi = psi.CosDeg().Sqr();
			float costheta = theta.CosDeg();
			float cos_delta_p2p_theta= (delta - psi + theta).CosDeg();
			float sin_phi_m_theta_m_beta = (phi - theta - beta).SinDeg();
			float cos_beta_p_psi = (beta + psi).CosDeg();
			
			float Kae = cos2_phi_m_theta_p_psi/(costheta*cosd2_psi*cos_delta_p2p_theta*( 1 + (sin_phi_p_delta*sin_phi_m_theta_m_beta/(cos_delta_p2p_theta*cos_beta_p_psi)).Sqrt()).Sqr());
			
			Coefficients2.Kae.w = Kae;
			float Kaes = Kae;
			
			// F_A is the static thrust without the wall-friction cosine, and F_AE is the seismic
			// thrust scaled by 1−Kv. Their difference dF_AE is the seismic increment used in the
			// checks that follow.
			float F_A = 0.5f*gammaS*H.Sqr()*Ka;
			Coefficients2.F_A.w = F_A;

			float F_AE = 0.5f*(1 - Kv)*Kaes*gammaS*H.Sqr();
			Coefficients2.F_AE.w = F_AE;
			float dF_AE = F_AE - F_A;
			Coefficients2.dF_AE.w = dF_AE;
			
			
			// Heights of the three weight pieces' centroids above the base, used with Kh for the
			// rock's own inertial moment.
			float d1Arm = Ha/3 + D;
			float d2Arm = (H-D)/2 + D;
			float d3Arm = D/2;
			
			float Mwall = W1*d1Arm + W2*d2Arm + W3*d3Arm;
			// The seismic increment acts at 0.6·H: its horizontal part adds to overturning and its
			// vertical part adds to resistance at an arm of 0.6·H·tan(psi) + B.
			float M_OS = Mo + dF_AE*cos_delta_p2a*0.6f*H + Kh*Mwall;
			float M_R = Mr + dF_AE*sin_delta_p2p*(0.6f*H*psi.TanDeg() + B);
			float FSots = M_R/M_OS;
			Safety.FSots.w = FSots;
			
			// Seismic failures are tagged [Warning] rather than [Error], so on their own they turn
			// the wall yellow, not red.
			if( (float)Safety.FSots > 1.5f ) {
				Safety.FSots.Description = "[Check] " + Safety.FSots.OriginalDescription + ", > 1.5, Ok";
			} else {
				Safety.FSots.Description = "[Warning] " + Safety.FSots.OriginalDescription + ", < 1.5, Not Ok";
			}

	
			// F_Hsoil + F1H adds back up to F_H. Fv = Fm/mu − W recovers the vertical soil thrust,
			// 0.5·Ka·gammaS·H²·sin(delta−psi), from the static friction formula.
			float F_Hsoil = F_H - F1H;
			float F_HS = F_Hsoil + F1H + dF_AE*cos_delta_p2a + Kh*W;
			float Fv = Fm/mu - W;
			float F_R = mu*(W + Fv + dF_AE*sin_delta_p2p);
			
			float FSsls = F_R/F_HS;
			Safety.FSsls.w = FSsls;
			
			if( (float)Safety.FSsls > 1.125f ) {
				Safety.FSsls.Description = "[Check] " + Safety.FSsls.OriginalDescription + ", > 1.125, Ok";
			} else {
				Safety.FSsls.Description = "[Warning] " + Safety.FSsls.OriginalDescription + ", < 1.125, Not Ok";
			}
			// Seismic eccentricity and toe pressure use the same pattern as the static e and Qmax,
			// but with the seismic moments and F_AE.
			Xp = B/2 - ((M_R - M_OS)/( W + F_AE*sin_delta_p2p));
			float Qmaxs = (W + F_AE*sin_delta_p2p)/B*(1 + 6*Xp/B);
			Coefficients2.Qmaxs.w = Qmaxs;
			Safety.FSbcs.w = Coefficients2.Qult / (float)Coefficients2.Qmaxs;
			
			if( (float)Safety.FSbcs > 1.875f ) {
				Safety.FSbcs.Description = "[Check] " + Safety.FSbcs.OriginalDescription + ", > 1.875 (p. 75), Ok";
			} else {
				Safety.FSbcs.Description = "[Warning] " + Safety.FSbcs.OriginalDescription + ", < 1.875 (p. 75), Not Ok";
			}
			
			// tanPhi is also read by DrawGui, which copies it into Soil.Mu when CalcMu is set. Calc
			// copies it at the start too, so this pass already uses it.
			tanPhi = phi.TanDeg();
			// The seismic factor is the rock weight W divided by F_AE times this ratio. Its label
			// reports a movement limit of 5 % of B, in B's unit or in the swapped unit when the
			// display is not SI.
			float FSseismics = (cos_delta_p2a + tanPhi * sin_delta_p2p ) / ( (1-Kv)*(tanPhi- RMath.TanDeg( theta)) );
			float xn = F_AE * FSseismics;
			Safety.FSseismic.w = W / xn;
			if( (float)Safety.FSseismic > 1.1f ) {
				Safety.FSseismic.Description = "[Check] " + Safety.FSseismic.OriginalDescription + ", >90% probability of movement < " + (B * 0.05).ToString(Geometry.B.format) + " " + (LorriMex.U.IsSI ? Geometry.B.unit : LorriMex.U.SwapUnits( Geometry.B.unit )) + " (5% B) after earthquake";
			} else {
				Safety.FSseismic.Description = "[Warning] " + Safety.FSseismic.OriginalDescription + ", <90% probability of movement < " + (B * 0.05).ToString(Geometry.B.format) + " " + (LorriMex.U.IsSI ? Geometry.B.unit : LorriMex.U.SwapUnits( Geometry.B.unit )) + " (5% B) after earthquake";
			}
			
		}
		
		// The report is searched for the same tags as the descriptions above. [Error] takes
		// precedence over [Warning] for the wall color.
		string report = ReportText();
		
		SetMeshVertices();
		
		
		
		if( report.Contains( "[Error]" ) ) {
			Rockery.WallMaterial.color = new Color( 1, 0, 0 );

		} else if( report.Contains( "[Warning]" ) ) {
			Rockery.WallMaterial.color = Color.yellow;
		} else {
			Rockery.WallMaterial.color = new Color( 1, 1, 1 );
		}
		
		// The plot is refreshed only when one is attached.
		if( Rockery.Plot ) {
			Rockery.Plot.SetSphereLocations();
			Rockery.Plot.UpdateText();
		}
	}
	
	
	/// <summary>
	/// Cross-section points with the wall's front bottom at the origin. The rock top is drawn at
	/// 1.05·H, and the drain begins 0.3 behind the back face and widens by H/BackcutRatio at the
	/// top.
	/// </summary>
	public V2 WallBackTop { get { return new V2( Geometry.B.w, Geometry.H.w ); }}
	public V2 DrainTop { get { return WallBackTop + new V2( 0.3f + Geometry.H.w/ Geometry.BackcutRatio, 0); }}
	public V2 RoadTop { get { return WallBackTop + 2*Geometry.H.w*(new V2( 1, RMath.TanDeg( Geometry.Beta ) )); }}
	public V2 RoadCorner { get { return new V2( (DrainTop.x + RoadTop.x)/2, RoadTop.y ); }}
	public V2 WallFrontBottom { get { return new V2( 0, 0 ); }}
	public V2 RockFrontTop { get { return new V2( Geometry.H.w/ Geometry.FaceRatio, Geometry.H.w*1.05f ); }}
	public V2 RockBackTop { get { return new V2( Geometry.B.w, Geometry.H.w*1.05f ); }}
	public V2 RockBackBottom { get { return new V2( Geometry.B.w, 0 ); }}
	public V2 DownslopeCorner { get { return new V2( Geometry.D.w/Geometry.FaceRatio, Geometry.D.w); }}
	public V2 DrainBackBottom { get { return new V2( Geometry.B.w + 0.3f, 0); }}
	
	
	/// <summary>
	/// Each mesh is assumed to already hold at least four vertices, and the backslope mesh at least
	/// as many UVs as vertices. Only positions and UVs are rewritten; vertex and UV counts stay as
	/// they are.
	/// </summary>
	public void SetMeshVertices() {
		if( Rockery.WallMesh == null ) {
			return;
		}
		
		Vector3[] mesh_vertices = Rockery.WallMesh.vertices;
		
		float meshdepth = -0.15f;
		mesh_vertices[ 0] = new V3(0, 0, meshdepth);
		mesh_vertices[ 1] = new V3(Geometry.H/ Geometry.FaceRatio, Geometry.H*1.05f, meshdepth);
		mesh_vertices[ 2] = new V3(Geometry.B, Geometry.H*1.05f, meshdepth);
		mesh_vertices[ 3] = new V3(Geometry.B, 0, meshdepth);
		
		Rockery.WallMesh.vertices = mesh_vertices;
		Rockery.WallMesh.RecalculateBounds();

		mesh_vertices = Rockery.BackdrainMesh.vertices;
		
		meshdepth = -0.04f;
		mesh_vertices[ 0] = new V3(Geometry.B - 0.2f, 0, meshdepth);
		mesh_vertices[ 1] = new V3(Geometry.B - 0.2f, Geometry.H, meshdepth);
		mesh_vertices[ 2] = new V3(Geometry.B + 0.3f + Geometry.H/ Geometry.BackcutRatio, Geometry.H, meshdepth);
		mesh_vertices[ 3] = new V3(Geometry.B + 0.3f, 0, meshdepth);
		
		Rockery.BackdrainMesh.vertices = mesh_vertices;
		Rockery.BackdrainMesh.RecalculateBounds();
		
		
		mesh_vertices = Rockery.DownslopeMesh.vertices;
		
		mesh_vertices[ 0] = new V3(-0.6f, 0, meshdepth);
		mesh_vertices[ 1] = new V3(-0.6f, Geometry.D, meshdepth);
		mesh_vertices[ 2] = new V3(0.4f, Geometry.D, meshdepth);
		mesh_vertices[ 3] = new V3(0.4f, 0, meshdepth);
		
		Rockery.DownslopeMesh.vertices = mesh_vertices;
		Rockery.DownslopeMesh.RecalculateBounds();
		
		Vector2[] uv = Rockery.DownslopeMesh.uv;
		
		// Crops the downslope texture to match depth D until D reaches 1. Example: D = 0.4 gives a
		// lower uv edge of 0.6.
		float y = Mathf.Max( 1 - (float)Geometry.D, 0 );
		uv[ 0] = (Vector2)new V2( 0.02f, y );
		uv[ 1] = (Vector2)new V2( 0.02f, 1 );
		uv[ 2] = (Vector2)new V2( 1, 1 );
		uv[ 3] = (Vector2)new V2( 1, y );
		
		Rockery.DownslopeMesh.uv = uv;
		
		// backslope
		
		mesh_vertices = Rockery.BackslopeMesh.vertices;
		
		uv = Rockery.BackslopeMesh.uv;
		

		// These locals repeat the RoadTop and RoadCorner properties. starttop carries the line
		// from DrainTop to RoadCorner back to the wall's back face, x = B.
		V2 RoadTop = WallBackTop + 2*Geometry.H.w*(new V2( 1, RMath.TanDeg( Geometry.Beta ) ));
		V2 RoadCorner = new V2( (DrainTop.x + RoadTop.x)/2, RoadTop.y );
		
		V2 starttop = new V2( WallBackTop.x, DrainTop.y - (RoadCorner.y - DrainTop.y)*(DrainTop.x - WallBackTop.x)/(RoadCorner.x - DrainTop.x) );
		
		RRandom.Randomize( 17 );
		
		// Vertices come in bottom/top pairs, one pair every 0.1 along x. Tops are capped at the
		// road level, so the strip goes flat beyond the corner. UVs are positions times 3, so the
		// texture tiles with distance.
		for( int i=0; i<mesh_vertices.Length/2; i++ ) {
			V2 top = starttop + new V2( i*0.1f, i*0.1f*(RoadCorner.y - starttop.y)/(RoadCorner.x - starttop.x) );
			top.y = RMath.Min( top.y, RoadCorner.y );
			V2 bottom = top - new V2( 0, 0.5f + RRandom.Float(-0.1f, 0.1f) );
			bottom.y = RMath.Min( bottom.y, RoadCorner.y );
			
			mesh_vertices[ i*2].x = bottom.x;
			mesh_vertices[ i*2].y = bottom.y;
			mesh_vertices[ i*2 + 1].x = top.x;
			mesh_vertices[ i*2 + 1].y = top.y;
			
			mesh_vertices[ i*2].z = mesh_vertices[ i*2 + 1].z = meshdepth;
			
			uv[ i*2] = bottom * 3;
			uv[ i*2 +1] = top * 3;
		}
		
		Rockery.BackslopeMesh.vertices = mesh_vertices;
		Rockery.BackslopeMesh.uv = uv;
		Rockery.BackslopeMesh.RecalculateBounds();
		
		// surcharge mesh
		
		mesh_vertices = Rockery.SurchargeMesh.vertices;
		
		mesh_vertices[ 0].x = RoadCorner.x;
		mesh_vertices[ 0].y = RoadCorner.y;
		mesh_vertices[ 0].z = meshdepth;
		mesh_vertices[ 1].x = RoadCorner.x;
		// The surcharge block is 1.5 wide and qs/25 tall, so its height grows with the load.
		mesh_vertices[ 1].y = RoadCorner.y + (float)Geometry.qs/25;
		mesh_vertices[ 1].z = meshdepth;
		mesh_vertices[ 2].x = RoadCorner.x + 1.5f;
		mesh_vertices[ 2].y = RoadCorner.y + (float)Geometry.qs/25;
		mesh_vertices[ 2].z = meshdepth;
		mesh_vertices[ 3].x = RoadCorner.x + 1.5f;
		mesh_vertices[ 3].y = RoadCorner.y;
		mesh_vertices[ 3].z = meshdepth;
		
		Rockery.SurchargeMesh.vertices = mesh_vertices;
		Rockery.SurchargeMesh.RecalculateBounds();
		
		uv = Rockery.SurchargeMesh.uv;
		
		uv[ 0] = (Vector2)new V2( 0, 0 );
		uv[ 1] = (Vector2)new V2( 0, 1 );
		uv[ 2] = (Vector2)new V2( 1, 1 );
		uv[ 3] = (Vector2)new V2( 1, 0 );
		
		Rockery.SurchargeMesh.uv = uv;
		
		
		// ArrowMesh_B0
		
		mesh_vertices = Rockery.ArrowMesh_B0.vertices;
		
		float x = 0.2f;
		mesh_vertices[ 0] = new V3(0, -0.2f, meshdepth);
		mesh_vertices[ 1] = new V3(0, 0, meshdepth);
		mesh_vertices[ 2] = new V3(x, 0, meshdepth);
		mesh_vertices[ 3] = new V3(x, -0.2f, meshdepth);
		
		Rockery.ArrowMesh_B0.vertices = mesh_vertices;
		Rockery.ArrowMesh_B0.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_B0.uv;
		
		uv[ 0] = (Vector2)new V2( 0.47f, 1 );
		uv[ 1] = (Vector2)new V2( 0.53f, 1 );
		uv[ 2] = (Vector2)new V2( 0.53f, 0.9f );
		uv[ 3] = (Vector2)new V2( 0.47f, 0.9f );
		
		Rockery.ArrowMesh_B0.uv = uv;
		
		// ArrowMesh_B1
		
		mesh_vertices = Rockery.ArrowMesh_B1.vertices;
		
		x = 0.2f;
		mesh_vertices[ 0] = new V3(Geometry.B - x, -0.2f, meshdepth);
		mesh_vertices[ 1] = new V3(Geometry.B - x, 0, meshdepth);
		mesh_vertices[ 2] = new V3(Geometry.B, 0, meshdepth);
		mesh_vertices[ 3] = new V3(Geometry.B, -0.2f, meshdepth);
		
		Rockery.ArrowMesh_B1.vertices = mesh_vertices;
		Rockery.ArrowMesh_B1.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_B1.uv;
		
		uv[ 0] = (Vector2)new V2( 0.5315f, 0.9f );
		uv[ 1] = (Vector2)new V2( 0.4715f, 0.9f );
		uv[ 2] = (Vector2)new V2( 0.4715f, 1 );
		uv[ 3] = (Vector2)new V2( 0.5315f, 1 );
		
		Rockery.ArrowMesh_B1.uv = uv;
		
		// arrow_D0
		
		mesh_vertices = Rockery.ArrowMesh_D0.vertices;
		
		x = 0.1f;
		mesh_vertices[ 0] = new V3(-0.8f, 0, meshdepth);
		// The D arrow pieces are capped at 0.2 tall, and D1's lower edge is kept at or above 0, so
		// a small D does not push them below the base.
		mesh_vertices[ 1] = new V3(-0.8f, Mathf.Min( (float)Geometry.D, 0.2f), meshdepth);
		mesh_vertices[ 2] = new V3(-0.6f, Mathf.Min( (float)Geometry.D, 0.2f), meshdepth);
		mesh_vertices[ 3] = new V3(-0.6f, 0, meshdepth);
		
		Rockery.ArrowMesh_D0.vertices = mesh_vertices;
		Rockery.ArrowMesh_D0.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_D0.uv;
		
		uv[ 0] = (Vector2)new V2( 0.47f, 1 );
		uv[ 1] = (Vector2)new V2( 0.47f, 0.9f );
		uv[ 2] = (Vector2)new V2( 0.53f, 0.9f );
		uv[ 3] = (Vector2)new V2( 0.53f, 1 );
		
		Rockery.ArrowMesh_D0.uv = uv;
		
		// arrow_D1
		
		mesh_vertices = Rockery.ArrowMesh_D1.vertices;
		
		x = 0.1f;
		mesh_vertices[ 0] = new V3(-0.8f, Mathf.Max( 0, (float)Geometry.D - 0.2f), meshdepth);
		mesh_vertices[ 1] = new V3(-0.8f, Geometry.D, meshdepth);
		mesh_vertices[ 2] = new V3(-0.6f, Geometry.D, meshdepth);
		mesh_vertices[ 3] = new V3(-0.6f, Mathf.Max( 0, (float)Geometry.D - 0.2f), meshdepth);
		
		Rockery.ArrowMesh_D1.vertices = mesh_vertices;
		Rockery.ArrowMesh_D1.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_D1.uv;
		
		uv[ 0] = (Vector2)new V2( 0.47f, 0.9f );
		uv[ 1] = (Vector2)new V2( 0.47f, 1 );
		uv[ 2] = (Vector2)new V2( 0.53f, 1 );
		uv[ 3] = (Vector2)new V2( 0.53f, 0.9f );
		
		Rockery.ArrowMesh_D1.uv = uv;
		
		// arrow_H0
		
		mesh_vertices = Rockery.ArrowMesh_H0.vertices;
		
		x = 0.1f;
		mesh_vertices[ 0] = new V3(-0.8f, Geometry.D, meshdepth);
		mesh_vertices[ 1] = new V3(-0.8f, Geometry.D + (float)Geometry.Hr/2 - 0.2f, meshdepth);
		mesh_vertices[ 2] = new V3(-0.6f, Geometry.D + (float)Geometry.Hr/2 - 0.2f, meshdepth);
		mesh_vertices[ 3] = new V3(-0.6f, Geometry.D , meshdepth);
		
		Rockery.ArrowMesh_H0.vertices = mesh_vertices;
		Rockery.ArrowMesh_H0.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_H0.uv;
		
		// The UV cut depends on Hr relative to Hr.max. The same y is reused by ArrowMesh_H1 below,
		// so it must be set before those UVs.
		y = 0.9f - (float)Geometry.Hr/Geometry.Hr.max/4;
		uv[ 0] = (Vector2)new V2( 0.47f, 1 );
		uv[ 1] = (Vector2)new V2( 0.47f, y );
		uv[ 2] = (Vector2)new V2( 0.53f, y );
		uv[ 3] = (Vector2)new V2( 0.53f, 1 );
		
		Rockery.ArrowMesh_H0.uv = uv;
		
		// arrow_H1
		
		mesh_vertices = Rockery.ArrowMesh_H1.vertices;
		
		mesh_vertices[ 0] = new V3(-0.8f, Geometry.H - (float)Geometry.Hr/2 + 0.2f, meshdepth);
		mesh_vertices[ 1] = new V3(-0.8f, Geometry.H, meshdepth);
		mesh_vertices[ 2] = new V3(Geometry.B, Geometry.H, meshdepth);
		mesh_vertices[ 3] = new V3(Geometry.B, Geometry.H - (float)Geometry.Hr/2 + 0.2f, meshdepth);
		
		Rockery.ArrowMesh_H1.vertices = mesh_vertices;
		Rockery.ArrowMesh_H1.RecalculateBounds();
		
		uv = Rockery.ArrowMesh_H1.uv;
		
		uv[ 0] = (Vector2)new V2( 0.47f, y );
		uv[ 1] = (Vector2)new V2( 0.47f, 1 );
		uv[ 2] = (Vector2)new V2( 1, 1 );
		uv[ 3] = (Vector2)new V2( 1, y );
		
		Rockery.ArrowMesh_H1.uv = uv;
	}
}
