/*
 * Wraps the slope points and image sub-tabs behind pass-through members used elsewhere. Both Load
 * overloads call SelectionChanged(true), so every load refreshes the point spheres and switches to
 * 2D. The same call recomputes the slope points and recentres the drawing whether or not the tab
 * is selected.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[LorriMex.RAtt( LorriMex.ERAtt.Name, "Slope", 
LorriMex.ERAtt.Description, "Existing slope")]
	public class USnap_Slope: RTab
	{
		public USnap_Slope_Points Slope_Points;
		public USnap_Slope_Image Image;
		
		public void CalcSlopePoints() { Slope_Points.CalcSlopePoints(); }
		public V3 SlopePntsCenter { get { return Slope_Points.SlopePntsCenter; } }
		public RMinMax SlopePntsMinMax { get { return Slope_Points.SlopePntsMinMax; } }
		
		public float GetY(float x) { return Slope_Points.GetY(x); }
		public V2s slopePnts { get { return Slope_Points.slopePnts; } }
		public REntryList Points { get { return Slope_Points.Points; } }
		public REntryList ShowFields { get { return Slope_Points.ShowFields; } }
		public REntryDropDownList ImageList { get { return Image.ImageList; } }
		public GameObject BigHolePass { get { return Image.BigHolePass; } }
		
		public override void Load() 				// Load Settings
		{
			base.Load();
			SelectionChanged(true);
		}	

		public override void Load(RLoadStream b) 				// Load Settings
		{
			base.Load(b);
			SelectionChanged(true);
		}	
		
		public USnap LSnap { get { return ParentTab as USnap; } }
		
		public override void SelectionChanged(bool selected)	// Selection changed in rollout window
		{
			base.SelectionChanged(selected);
			
			for (int a = 0; a < Slope_Points.Points.Length; a++)
				Slope_Points.Point(a).UpdateSphere();
			
			LSnap.Set_2D(selected);
			
			// Slope points are recalculated before CenterDrawing because that method reads the
			// slope points' centre and extent.
			Points.ValueChanged(Slope_Points.Points, false);
			CalcSlopePoints();
			LSnap.Scene.CenterDrawing();
		}	
	}
