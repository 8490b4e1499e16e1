/*
 * Keeps a list of surcharge points and sums their loads at an x position for the current
 * construction stage. It draws load arrows along the slice lines and mirrors the construction
 * number to the supports settings tab. BuildSurchargeArrows runs after value changes, list
 * changes, loading and selection changes. It first clamps the point x ranges to the span of the
 * slice lines. It then draws either the selected point's load or the summed load, reusing arrow
 * objects between calls.
 */
using LorriMex;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


[System.Serializable]
[RAtt(new object[] { ERAtt.Name, "Surcharge", ERAtt.Description, "Surcharge load specifications" })]
public class USnap_Surcharge : RTab
{
    // Ranges from 0 to 40 with a default of 40. GetQ counts a point only when its construction
    // sequence contains this number.
    [RAtt(new object[] { ERAtt.Name, "Construction #", ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences", ERAtt.MinMax, 0, 40, ERAtt.Val, 40, ERAtt.Slider })]
    public REntryInt ConstructionNumber;

    [RAtt(new object[] { ERAtt.Name, "Surcharge Points", ERAtt.Description, "q_s points" })]
    public REntryList Points;

    // Arrow objects are kept between redraws. Slots are reused by position, and extra slots at the
    // end are destroyed.
    List<GameObject> Arrow2s = new List<GameObject>();
    
    ////////////////////////////////////////////

    public USnap_Surcharge_Item Point(int i)
    {
        return (USnap_Surcharge_Item)Points[i];
    }
    
    public USnap LSnap
    {
        get
        {
            return ParentTab as USnap;
        }
    }

    public USnap_Supports_Settings Walls
    {
        get
        {
            // Null when there is no parent USnap. Otherwise it is the settings tab under that
            // USnap's supports tab.
            return LSnap == null ? null : LSnap.Supports.Settings;
        }
    }

    public override void UpdateGui()
    {
        base.UpdateGui();

        if (!IsSelected())
            return;

        if (RPackage.This.cameraRotator.enabled)
            RPackage.This.cameraRotator.enabled = false;
    }

    //////////////////////////////////////////////////////////////////////////

    #region Change
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == ConstructionNumber)
        {
            if (LSnap != null)
            {
                // The value is pushed only when it differs, and the settings tab makes the same
                // check before pushing back, so the two tabs do not call each other forever.
                if (Walls.ConstructionNumber.v != ConstructionNumber.v)
                {
                    Walls.ConstructionNumber.v = ConstructionNumber;
                    Walls.ValueChanged(Walls.ConstructionNumber, null, save);
                }
            }
        }

        // Arrows are redrawn after every value change, not only after a construction number
        // change.
        BuildSurchargeArrows();
        base.ValueChanged(entry, prevVal, save);
    }


    // Adds the loads of the points whose range from X.w.x to X.w.y contains x, ends included, and
    // whose sequence contains the current construction number. At stage 2, a point whose sequence
    // parses to {1, 2} counts and one that parses to {3} does not.
    public V2 GetQ(float x)
    {
        var q = V2.zero;
        for (int i = 0; i < Points.Length; i++)
        {
            var p = Point(i);

            int[] consSeq = new int[0];
            // A sequence that fails to parse counts for nothing, and an error note is added to its
            // description. A good parse restores the original description, so the note goes away
            // once the text is corrected.
            try
            {
                consSeq = p.ConstructionSequence.v.ToInts();
                p.ConstructionSequence.Description = p.ConstructionSequence.OriginalDescription;
            }
            catch (System.Exception)
            {
                consSeq = new int[0];
                p.ConstructionSequence.Description = p.ConstructionSequence.OriginalDescription + ", [Error]Invalid Format";
            }

            if (x >= p.X.w.x){
                if (x <= p.X.w.y && consSeq.Length > 0 && consSeq.Contains((int)ConstructionNumber))
                {
                    q += p.GetQ(x);
                }
            }

        }

        return q;
    }

    public override void OnListChange()
    {
        base.OnListChange();

        BuildSurchargeArrows();
    }

    public override void Load()
    {
        // Existing point rows are destroyed before base.Load builds them again, and arrows are
        // redrawn for the loaded points.
        for (int i = 0; i < Points.Items.Count; i++)
        {
            Destroy(Points.Items[i]);
        }
        Points.Items.Clear();

        base.Load();

        BuildSurchargeArrows();
    }

    public void BuildSurchargeArrows()
    {
        // Without slice lines the method returns early, so nothing is clamped, drawn or destroyed
        // and any existing arrows stay.
        if (LSnap == null || LSnap.SliceLines.Count == 0)
            return;

        // The limits of X, X1 and X2 are set to the top x of the first and last slice lines, so no
        // point can be placed outside the slice span.
        var topX1 = LSnap.SliceLines[0].Top.x;
        var topX2 = LSnap.SliceLines[LSnap.SliceLines.Count - 1].Top.x;
        for (int i = 0; i < Points.Length; i++)
        {
            var point = Point(i);
            point.X.min = topX1;
            point.X.max = topX2;

            point.X1.min = topX1;
            point.X1.max = topX2;

            point.X2.min = topX1;
            point.X2.max = topX2;
        }

        int prevCount = Arrow2s.Count;
        int k = 0;
        bool selected = false;

        // When this tab is selected and a row is highlighted, only that row's own load between its
        // X1 and X2 slice lines is drawn, and only the first highlighted row counts. Otherwise the
        // summed stage load from GetQ is drawn across all slice lines.
        if (IsSelected())
        {
            foreach (var item in Points.Items)
            {
                if (item.RowSelected)
                {
                    selected = true;

                    var pt = item as USnap_Surcharge_Item;

                    var j1 = LSnap.SliceLines.GetSliceLineIndex(pt.X1);
                    var j2 = LSnap.SliceLines.GetSliceLineIndex(pt.X2);

                    // Every third slice line gets an arrow. Each arrow ends at the slice line top
                    // and starts offset from it by the load scaled by 0.1.
                    for (int j = j1; j <= j2; j += 3)
                    {
                        var line = LSnap.SliceLines[j];

                        var q1 = pt.GetQ(line.Top.x);
                        if (q1.IsNotZero())
                        {
                            var v1 = line.Top;
                            var v2 = v1 + q1 * new V2(-1, 1) * 0.1f;

                            // The pool grows by one empty slot when k reaches its end. DrawArrow
                            // receives the existing object, or null for a new slot, and returns
                            // the one to keep.
                            if (k == Arrow2s.Count)
                                Arrow2s.Add(null);

                            Arrow2s[k] = RPackage.DrawArrow(Arrow2s[k], transform, v2.ToV3XY, v1.ToV3XY);
                            Arrow2s[k].name = "Arrow[" + k + "]";
                            k++;
                        }
                    }
                    break;
                }
            }
        }

        if (!selected)
        {
            for (int i = 0; i < LSnap.SliceLines.Count; i += 3)
            {
                var line = LSnap.SliceLines[i];

                var q1 = GetQ(line.Top.x);
                if (q1.IsNotZero())
                {
                    var v1 = line.Top;
                    var v2 = v1 + q1 * new V2(-1, 1) * 0.1f;

                    if (k == Arrow2s.Count)
                        Arrow2s.Add(null);

                    Arrow2s[k] = RPackage.DrawArrow(Arrow2s[k], transform, v2.ToV3XY, v1.ToV3XY);
                    Arrow2s[k].name = "Arrow[" + k + "]";
                    k++;
                }
            }
        }

        // Arrows left over from the previous call beyond the k drawn now are destroyed, from the
        // end backwards so removal does not shift the slots still to visit.
        for (int i = prevCount - 1; i >= k; i--)
        {
            Destroy(Arrow2s[i]);
            Arrow2s.RemoveAt(i);
        }
    }

    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);

        // Selecting the tab switches LSnap to 2D, and the redraw updates the arrows because they
        // depend on selection.
        LSnap.Set_2D(selected);
        BuildSurchargeArrows();
    }

    #endregion Change
}
