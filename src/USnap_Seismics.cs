/*
 * Holds the seismic inputs and derives the normalized acceleration and, optionally, the horizontal
 * coefficient. Changing A, d or the auto flag recomputes A_m^ and K_h^. A saving change
 * recalculates every active wall and copies the seismic switch to the Bishop tab when it differs.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt( ERAtt.Name, "Seismic", ERAtt.Description, "Seismic parameters")]
	public class USnap_Seismics: RTab
	{
		[RAtt( ERAtt.Name, "Seismic", ERAtt.Description, "Use seismic loading for external and global stability analysis", ERAtt.Val, false)]
		public REntryBool UseSeismics;

		[RAtt( ERAtt.Name, "d", ERAtt.Description, "Tolerable seismically induced wall lateral movement",ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.ValUS, 3)]
		public REntryFloat d;
		
		[RAtt( ERAtt.Name, "A", ERAtt.Description, "Peak ground acceleration coefficient as a fraction of gravity",ERAtt.Format, "0.000", ERAtt.Val, .25f)]
		public REntryFloat A;
		
		[RAtt( ERAtt.Name, "A_m^", ERAtt.Description, "Normalized horizontal acceleration, A_m^ = A (1.45 - A)",ERAtt.Format, "0.0##", ERAtt.ReadOnly)]
		public REntryFloat Am;
		
		[RAtt( ERAtt.Name, "Calc K_h^", 
			ERAtt.Description, "Automatically calculate K_h^ from A, if d is between 25 and 203,  K_h^ = 0.74 A_m^ (A_m^/d)^0.25_, else K_h^ = A/2",
			ERAtt.DescriptionUS, "Automatically calculate K_h^ from A, if d is between 1 and 8,  K_h^ = 0.74 A_m^ (A_m^/d)^0.25_, else K_h^ = A/2", 
			ERAtt.Val, true)]
		public REntryBool CalcKh;
		
		[RAtt( ERAtt.Name, "K_h^", ERAtt.Description, "Horizontal seismic coefficient",ERAtt.Format, "0.000", ERAtt.Val, .125f)]
		public REntryFloat Kh;
		
		[RAtt( ERAtt.Name, "K_v^", ERAtt.Description, "Vertical seismic coefficient",ERAtt.Format, "0.000", ERAtt.Val, 0)]
		public REntryFloat Kv;
		
		
		public USnap LSnap { get { return ParentTab as USnap; } }
		
		public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
		{
			if (entry == A || entry == d || entry == CalcKh)
			{
				// For example, A = 0.25 gives 0.25 × 1.2 = 0.3.
				Am.v = A * (1.45f - A);
					
				if (CalcKh.v)
				{
					// d is given in mm and converted to inches, so the 1 to 8 range corresponds to
					// roughly 25 to 203 mm.
					float u = d / 25.4f;
				
					if (u >= 1 && u <= 8)
						Kh.v = 0.74f * Am * (Am/u).Pow(0.25f);
					else
						Kh.v = (float)A/2;
				}
			}

			if (save)
			{
				foreach (USnap_SnWall sw in LSnap.snWalls_Active)
					sw.Calc();

				// Forwarded only when the flags differ, so an unchanged switch does not trigger a
				// Bishop recalculation.
				if (LSnap.Bishop.UseSeismics.v != UseSeismics.v)
				{
					LSnap.Bishop.UseSeismics.v = UseSeismics;
					LSnap.Bishop.ValueChanged(LSnap.Bishop.UseSeismics, null, true);
				}
			}
			
		  	base.ValueChanged(entry, prevVal, save);
		}
		
		public override void SelectionChanged(bool selected)	// Selection changed in rollout window
		{
			base.SelectionChanged(selected);
			LSnap.Set_2D(selected);
		}	
	}
