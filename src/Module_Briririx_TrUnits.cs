/*
 * Defines a transceiver array by its center, per-axis unit counts and overall size, and fills the
 * Trs list with transceiver rows on request. GenerateCubicRcvs clears the list and then adds one
 * row for each grid point the iterator yields. It places each point by scaling its index across
 * TRSize and centering the grid on zero. Every generated row faces the same fixed up and front
 * directions.
 */
using UnityEngine;
using System;

using LorriMex;
using RField;

[System.Serializable]
[RAtt(ERAtt.Name, "Layout", ERAtt.Description, "Tranceiver array geometry")]
public class Module_Briririx_TrUnits : RTab
{
    [RAtt(ERAtt.Name, "Center", ERAtt.Description, "Location of center of Tranceiver array", ERAtt.Format, "###.0##", ERAtt.Unit, "ft")]			
    public REntryVector3 Center;

    [RAtt(ERAtt.Name, "TR_N", ERAtt.Description, "Number of transceivers along each axis", ERAtt.Format, "#0", ERAtt.Unit, "#", ERAtt.Val, "8,2,2", ERAtt.MinMax, "0,0,0", "32,32,32", ERAtt.SliderStyle, ERSliderStyle.Short)]			
    public REntryV3i TRN;
    
    [RAtt(ERAtt.Name, "TR_Sz", ERAtt.Description, "Size of transceiver array", ERAtt.Format, "###.0##", ERAtt.Unit, "ft", ERAtt.Val, "8,2,2")]			
    public REntryV3 TRSize;
    
    [RAtt(ERAtt.Name, "Cubic", ERAtt.Description, "Generate a set of receivers with cubic spacing for each selected unit")]
    public REntryMethod Method_GenerateCubicRcvs;
    
    [RAtt(ERAtt.Name, "Tetra", ERAtt.Description, "Generate a set of receivers with tetrahedral spacing for each selected unit")]
    public REntryMethod Method_GenerateTetrahedralRcvs;
    
    [RAtt(ERAtt.Name, "TRs", ERAtt.Description, "Transceiver units")]			
    public REntryList  Trs;
    
    public void GenerateCubicRcvs()
    {
        // Rows are rebuilt from scratch, so any manual edits to earlier rows are lost.
        Trs.Items.Clear();
        
        foreach (V3 point in V3.zero.IterateXYZ(TRN.v - 1f, 1f))
        {
            RBriririxTr tr = Trs.AppendNewRowItem(this, true) as RBriririxTr;
            // Scales the grid index by size / (count - 1) and subtracts half the size. With 8
            // units over 8 ft along x, index 0 lands at -4 ft and index 7 lands at +4 ft.
            tr.Location.v = ((point / (TRN.v - 1f)) * ((V3) TRSize)) - (TRSize.v / 2f);
            tr.Up.v = V3.up;
            tr.Front.v = V3.front;
        }
    }
    
    public void GenerateTetrahedralRcvs()
    {
    }
}
