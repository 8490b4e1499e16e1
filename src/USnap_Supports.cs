/*
 * Acts as the supports tab under a USnap. Calculation calls are passed on to its Settings, and its
 * child tabs are kept in step with the walls defined there. Tab 0 is kept as it is; each wall gets
 * a tab that is reused by matching ID or newly copied from the template component for its wall
 * type. RebuildTabs runs from DrawGui2 whenever ResetTabMenu has set the flag or the tab count no
 * longer equals the wall count plus one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Stopwatch = System.Diagnostics.Stopwatch;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Supports",
ERAtt.Description, "Slope support specifications")]
public class USnap_Supports : RTab
{
    public USnap_Supports_Settings Settings;
    public USnap_Supports() { }
    public void CalcSurface()
    {
        Settings.CalcSurface();
    }
    public void CalcTForces()
    {
        Settings.CalcTForces();
    }
    public float GetSurfaceY(float x)
    {
        return Settings.GetSurfaceY(x);
    }
    public USnap LSnap
    {
        get
        {
            return ParentTab as USnap;
        }
    }
    /// <summary>
    /// Set by ResetTabMenu and cleared only at the end of RebuildTabs.
    /// </summary>
    bool rebuildTabs = true;

    public override void ResetTabMenu()
    {
        rebuildTabs = true;
        base.ResetTabMenu();
    }

    public void RebuildTabs()
    {
        // tabList holds the old wall tabs; tabs that are matched are moved back, and whatever is
        // left over is destroyed after the loop.
        List<RTab> tabList = tabs.ToList();
        tabList.RemoveAt(0);
        tabs.RemoveRange(1, tabs.Count - 1);
        for (int i = 0; i < Settings.Walls.Length; i++)
        {
            RTab wall = null;
            USnap_Supports_Support ws = Settings.Wall(i);
            // Matches an existing tab by wall ID; if two walls share an ID, only the first reuses
            // the tab and the second gets a new one.
            RTab exWall = tabList.FirstOrDefault(a => a.Name == ws.ID.v);
            if (exWall != null)
            {
                wall = exWall;
                tabList.Remove(exWall);
                tabs.Insert(i + 1, wall);
                wall.tabIndex = i + 1;
            }
            else
            {
                // A wall with no type chosen is set to the first type before a template is picked.
                if (ws.WallType.v == -1)
                    ws.WallType.v = 0;
                switch (ws.WallType.GetVString())
                {
                    case "SN Wall":
                        wall = GameObject.Instantiate(LSnap.GetComponentInChildren<USnap_SnWall>());
                        break;
                    case "Rockery":
                        wall = GameObject.Instantiate(LSnap.GetComponentInChildren<USnap_Rockery>());
                        break;
                    case "Flex":
                        wall = GameObject.Instantiate(LSnap.GetComponentInChildren<USnap_Flex>());
                        break;
                    case "ArmorMax":
                        wall = GameObject.Instantiate(LSnap.GetComponentInChildren<USnap_ArmorMax>());
                        break;
                    case "Tieback":
                        wall = GameObject.Instantiate(LSnap.GetComponentInChildren<USnap_TiebackWall>());
                        break;
                }

                wall.transform.parent = this.transform;
                wall.transform.name = ws.ID;
                tabs.Insert(i + 1, wall);
                wall.ParentTab = this;
                wall.enabled = true;
                wall.tabIndex = i + 1;
                wall.Name = ws.ID;
                wall.StartGui();
                wall.Description = ws.WallDescription;
            }
        }
        for (int i = 0; i < tabs.Count; i++)
            tabs[i].tabIndex = i;
        foreach (RTab t in tabList)
            Destroy(t.gameObject);
        // ResetTabMenu sets rebuildTabs to true again, so the flag is cleared only after it;
        // otherwise the tabs would be rebuilt on every draw.
        ResetTabMenu();
        base.ResetTabMenu();
        rebuildTabs = false;
    }
    public override void DrawGui2()
    {
        if (tabs.Count != Settings.Walls.Length + 1) rebuildTabs = true;
        if (rebuildTabs) RebuildTabs();

        base.DrawGui2();
    }

    /// <summary>
    /// Selecting the supports tab switches the USnap into 2D view, and deselecting it switches
    /// back.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        LSnap.Set_2D(selected);
    }
}
