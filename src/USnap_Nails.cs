/*
 * Holds a soil-nail layout and keeps its per-nail rows in step with the owning wall. The wall type
 * comes from where this table sits: under a list whose tab's parent is a USnap_SnWall, or directly
 * in a list whose tab is a USnap_Flex. Value changes flow through ValueChanged, which mirrors
 * linked fields and runs UpdateNails to rebuild the rows for SnWall and push bar and tube links to
 * every nail. It then recomputes T-forces and redraws. The draw helpers turn the rows into 2D
 * lines with tension diagrams and into 3D nail copies across the wall width.
 */
using LorriMex;

using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

#region USnap_Nails

	[System.Serializable]
	[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Soil nail geometry")]

	public class USnap_Nails : RTab
	{

		[RAtt(ERAtt.Name, "Nail", ERAtt.Description, "Bar used for this nail", ERAtt.ShowIf, "ShowBars", true, ERAtt.CanBeNull)]
		public REntryLink Bars;
		/// <summary>
		/// The Bars picker shows only for a SnWall owner, and Tubes only for a Flex owner.
		/// </summary>
		public bool ShowBars { get { return SnWall != null; } }
		public USnap_Bars_Bar bar { get { return Bars.Link as USnap_Bars_Bar; } }

		[RAtt(ERAtt.Name, "Launched Nail", ERAtt.Description, "Tube and inner bar used for this nail", ERAtt.ShowIf, "ShowTubes", true, ERAtt.CanBeNull)]
		public REntryLink Tubes;
		public bool ShowTubes { get { return FlexWall != null; } }
		public USnap_Tubes_Tube tube { get { return Tubes.Link as USnap_Tubes_Tube; } }

		[RAtt(ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 5.49f)]
		[HideInInspector]
		public REntryFloat L; // nail length (m, in)

		[RAtt(ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 0.79f)]
		[HideInInspector]
		public REntryFloat S_V; // vertical nail spacing (m, in)

		[RAtt(ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 0.79f)]
		[HideInInspector]
		public REntryFloat S_H; // horizontal nail spacing (m, in)
	
		[RAtt(ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.Val, 20f)]
		[HideInInspector]
		public REntryFloat delta; // nail inclination (deg)
	
		[RAtt(ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.Val, 40f, ERAtt.ShowIf, "Show_deltaFan", true)]
		[HideInInspector]
		public REntryFloat deltaFan; // inclination of inner nail for fan avoidence (deg)
	
		[RAtt(ERAtt.Name, "Crop", ERAtt.Description, "Crop nail length to T-force using this resolution (0: no crop, 1: nearest unit length, 0.5: nearest half unit length)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 0f, ERAtt.ShowIf, "Show_crop", true)]
		[HideInInspector]
		public REntryFloat crop; // if not zero, use crop bar
	
		[RAtt(ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.Val, 0.30f)]
		[HideInInspector]
		public REntryFloat C_d;
	
		[RAtt(ERAtt.Name, "O", ERAtt.Description, "Offset pattern, true if nails in even rows are offset to midspan, otherwise nails are in a square pattern", ERAtt.Val, false)]
		[HideInInspector]
		public REntryBool IsOffset; // true if even rows of nails are displaced by half a horizontal nail spacing
	
		[RAtt(ERAtt.Name, "U", ERAtt.Description, "Use uniform nails", ERAtt.Val, true, ERAtt.ShowIf, "ShowIsUniform", true)]
		[HideInInspector]
		public REntryBool IsUniform;
	
		[RAtt(ERAtt.Name, "Nail List", ERAtt.Description, "Nail properties", ERAtt.CanAddItems, false)]
		public REntryList NailList; // list of nails


		public bool Show_deltaFan { get { return IsUniform && tabNails != null && tabNails.FanNails; } }
		/// <summary>
		/// Crop shows only for uniform nails whose nails tab asks to shorten T-forces, and never in
		/// the SNAP_2 package.
		/// </summary>
		public bool Show_crop { get { return IsUniform  &&  tabNails != null  &&  tabNails.ShortenTForces &&  !(Pkg.Package == ERPackage.SNAP_2); } }
		public bool ShowIsUniform { get { return true; } }

		/// <summary>
		/// Casts without a range check; an item that is not a nail comes back null.
		/// </summary>
		public USnap_Nails_Nail nail(int i) { return NailList.Items[i] as USnap_Nails_Nail; }

		/// <summary>3D view: every installed nail repeated across the wall's width every S_H, staggered on offset rows; objs keeps them.</summary>
		public static void DrawNails3D(USnap_Nails nails, List<GameObject> objs, Transform parent, float width)
		{
			int n = 0;
			if (nails != null && RPackage.This.SoilNail != null)
			{
				float sh = (float)nails.S_H;
				for (int k = 0; k < nails.NailList.Length; k++)
				{
					USnap_Nails_Nail nail = nails.nail(k);
					if (!nail.isInstalled)
						continue;
					// On offset patterns, rows at odd indexes start half a spacing in: width 2 and
					// S_H 0.79 give z 0, 0.79, 1.58 on even rows and 0.395, 1.185, 1.975 on odd
					// ones.
					float stag = (bool)nails.IsOffset && k % 2 == 1 ? sh / 2 : 0;
					// n counts copies over all nails, so objs slots are reused in order; the sh >
					// 0 test makes a zero spacing draw nothing instead of looping forever.
					for (float z = stag; z < width && sh > 0; z += sh, n++)
					{
						if (n == objs.Count)
							objs.Add(null);
						objs[n] = RPackage.DrawLinePrefab(objs[n], RPackage.This.SoilNail, "SoilNail " + n, parent,
							nail.EndPoint.w.ToV3XY + V3.ZAxis * z, nail.StartPoint.w.ToV3XY + V3.ZAxis * z, 0.0254f, Color.white, 0);
					}
				}
			}
			// Slots beyond the copies drawn this time are destroyed, so objs ends with exactly n
			// entries; a null nails table clears them all.
			for (int i = objs.Count - 1; i >= n; i--)
			{
				Destroy(objs[i]);
				objs.RemoveAt(i);
			}
		}

		/// <summary>Each nail's line (black once installed) and its tension diagram in blue, under the wall's transform.</summary>
		public void DrawNailLines(Transform parent, float r)
		{
			for (int k = 0; k < NailList.Length; k++)
			{
				USnap_Nails_Nail n = nail(k);
				n.nailLine = RTab.Pkg.DrawLine(n.nailLine, parent, n.StartPoint.w.ToV3XY, n.EndPoint.w.ToV3XY, r, n.isInstalled ? Color.black : Color.gray, 0);
				// A tension diagram of m points gives m-1 segments. Uninstalled nails, or nails
				// with no points, get none, and their old segments are removed by the trim loop
				// below.
				int lines = n.isInstalled && n.tForcePnts != null ? n.tForcePnts.Length - 1 : 0;
				for (int i = 0; i < lines; i++)
				{
					if (n.tForceLines.Count == i)
						n.tForceLines.Add(null);
					n.tForceLines[i] = RTab.Pkg.DrawLine(n.tForceLines[i], parent, n.tForcePnts[i].ToV3XY, n.tForcePnts[i + 1].ToV3XY, r / 2, Color.blue, 0);
				}
				for (int i = n.tForceLines.Count - 1; i >= lines; i--)
				{
					Destroy(n.tForceLines[i]);
					n.tForceLines.RemoveAt(i);
				}
			}
		}

		public USnap uSnap;

		public USnap LSnap
		{
			get
			{
				// Walks up ParentTab links to the first USnap and caches it; when none is found,
				// the walk repeats on the next access.
				if (uSnap == null)
					for (RTab p = ParentTab; p != null; p = p.ParentTab)
						if (p is USnap)
						{
							uSnap = (USnap)p;
							break;
						}
				return uSnap;
			}
		}

		public USnap_Slope Slope { get { return LSnap.Slope; } }

		/// <summary>
		/// SnWall looks two levels up via the owning entry list's tab, FlexWall one level; these
		/// choose the branch in UpdateNails and which pickers are shown.
		/// </summary>
		public USnap_SnWall SnWall { get { return ParentEntryList==null || ParentEntryList.parentTab==null ? null : ParentEntryList.parentTab.ParentTab as USnap_SnWall; } }
		public USnap_Flex FlexWall { get { return ParentEntryList==null ? null : ParentEntryList.parentTab as USnap_Flex; } }
		public USnap_SnWall_TabNails tabNails { get { return ParentTab as USnap_SnWall_TabNails; } }

		public void CalcTForces()
		{
			// Rows are rebuilt first so each nail computes on current geometry and links.
			UpdateNails();
			for (int i = 0; i < NailList.Length; i++)
				nail(i).CalcTForces();
		}

		public override void UpdateGui()
		{
			base.UpdateGui();



		}

		void UpdateNails()
		{			
			if (SnWall != null)
			{
				USnap_SnWall snwall = SnWall;
				V2s wall = new V2s(snwall.wall.Top, snwall.wall.Base);
				// The nail vector is L along X turned by RotateDeg with -delta, then added to each
				// row's wall point to give the nail end.
				V2 nail_loc = V2.XAxis * L;
				nail_loc = nail_loc.RotateDeg(-delta);
				V2 from = wall.GetYLocation(wall[0].y - C_d);
				int i = 0;
				// Rows run down from C_d below the wall top in steps of S_V until the wall base;
				// a zero or negative S_V gives only the first row. E.g. height 3 m, C_d 0.3, S_V 0.79
				// gives rows at 0.3, 1.09, 1.88, 2.67 m below top.
				for (float z = from.y; z >= snwall.WallBase.y && (i == 0 || (float)S_V > 0); z -= S_V)
				{
					V2 to = wall.GetYLocation(z);
					V2 nto = to + nail_loc;
					// The list grows by one row whenever the loop passes its end, and each nail's
					// tabIndex tracks its row.
					if (i == NailList.Length)
						NailList.AppendNewRowItem(snwall.nails, true);
					USnap_Nails_Nail n = snwall.nails.nail(i);
					n.tabIndex = i;
					if (n.bar == null && bar != null)
					{
						string[] barnames = n.Bars.ItemNames;
						n.Bars.SetLinkStr(Bars.GetVString());
					}
					// Only the first nailN rows count as installed; the rest are kept but drawn
					// gray and get no tension lines.
					n.isInstalled = i < snwall.nailN;
					// Non-uniform layouts keep each nail's own start, end, angle and length; C_dH
					// records the row's depth below the wall top.
					if (IsUniform)
					{
						n.StartPoint.w = to;
						n.EndPoint.w = nto;
						n.delta.w = delta;
						n.L.w = L;
						n.C_dH.w = snwall.WallTop.y - to.y;
					}
					i++;
				}
				// Surplus rows are deleted from the end so lower indexes stay valid while
				// deleting.
				for (int j = NailList.Length - 1; j >= i; j--)
				{
					nail(j).OnDestroy();
					NailList.DeleteItem(j);
				}
				for (int j = 0; j < NailList.Length; j++)
				{
					USnap_Nails_Nail n = nail(j);
					n._bar = bar;
					n.hasBar = n._bar != null;
					n._tube = tube;
					n.hasTube = n._tube != null;
					n.Bars.SetLinkStr(Bars.GetVString());
					n.Tubes.SetLinkStr(Tubes.GetVString());
				}
			}
			else if (FlexWall != null)
			{
				for (int j = 0; j < NailList.Length; j++)
				{
					USnap_Nails_Nail n = nail(j);
					n._tube = tube;
					n.hasTube = n._tube != null;
					// With no tube selected, a Flex nail keeps whatever bar it had.
					if (tube != null)
						n._bar = tube.bar;
					n.hasBar = n._bar != null;
					n.Bars.SetLinkStr(Bars.GetVString());
					n.Tubes.SetLinkStr(Tubes.GetVString());
				}
			}

			// An empty Bars choice is filled with the first non-empty bar name and saved through
			// ValueChanged.
			if (ShowBars  &&  Bars.vStr.IsEmpty()  &&  Bars.ItemNames.Length > 0)
			{
				var an = from a in Bars.ItemNames where a.IsNotEmpty() select a;
				if (an.Count() > 0)
				{
					Bars.SetVString(an.ElementAt(0));
					for (int j = 0; j < NailList.Length; j++)
					{
						USnap_Nails_Nail n = nail(j);
						var f = n.Bars.ItemNames;
					}
					Bars.RebuildGui();
					ValueChanged(Bars, null, true);
				}
			}
			if (ShowTubes  &&  Tubes.vStr.IsEmpty()  &&  Tubes.ItemNames.Length > 0)
			{
				var an = from a in Tubes.itemNames where a.IsNotEmpty() select a;
				// A tube is picked automatically only when exactly one non-empty name is offered.
				if (an.Count() == 1)
				{
					Tubes.SetVString(an.ElementAt(0));
					Tubes.RebuildGui();
					ValueChanged(Tubes, null, true);
				}
			}

		}	

		public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
		{
			// Tube links are pushed to the nails only when saving; bar links go out on every Bars
			// change.
			if (save  &&  entry==Tubes)
				for (int i = 0; i < NailList.Length; i++)
				{
					USnap_Nails_Nail n = nail(i);
					n.Tubes.SetLinkStr(Tubes.GetVString());
				}
			if (entry==Bars)
				for (int i = 0; i < NailList.Length; i++)
				{
					USnap_Nails_Nail n = nail(i);
					n.Bars.SetLinkStr(Bars.GetVString());
				}
			// With equal spacing set, editing either spacing copies it to the other.
			if (tabNails != null  &&  tabNails.SameSvSh)
			{
				if (entry == S_H)
					S_V.w = S_H;
				else if (entry == S_V)
					S_H.w = S_V;
			}
			// Keeps deltaFan at or above delta: with delta 20 and deltaFan 40, setting delta to 45
			// lifts deltaFan to 45, while setting deltaFan to 15 lowers delta to 15.
			if (tabNails != null  &&  tabNails.FanNails  &&  tabNails.FanNailsOut)
			{
				if (entry == delta  &&  deltaFan < delta)
					deltaFan.w = delta;
				else if (entry == deltaFan  &&  deltaFan < delta)
					delta.w = deltaFan;
			}
			UpdateNails();
			if (SnWall != null)
				SnWall.CalcTForces();   // the cuts and checks first: the nails' T-forces start from T_F
			else
				CalcTForces();
			// Only SnWall owners get a 2D redraw here.
			if (SnWall != null)
				SnWall.Draw2DWall();
			base.ValueChanged(entry, prevVal, save);
		}

	}
#endregion // USnap_Nails
