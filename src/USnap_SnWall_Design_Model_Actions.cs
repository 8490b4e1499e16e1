/*
 * Copies a stored design from the search into the parent model's desired parameters. Each load
 * method first runs the search's matching action. It then takes every active input and output
 * entry name and writes the search's value for that name into the model's desired-parameter entry
 * of the same name.
 */
using LorriMex;
using System;
using UnityEngine;
using E = LorriMex.ERAtt;

[Serializable]
public class USnap_SnWall_Design_Model_Actions : RTab
{
    [RAtt(E.Name, "Snap", E.Description, "Load SNAP design")]
    public REntryMethod Method_LoadSnap;
    [RAtt(E.Name, "Original", E.Description, "Load Original design")]
    public REntryMethod Method_LoadOriginal;

    /// <summary>
    /// The three accessors walk from ParentTab to the model, then its design, then its Search, and
    /// return null at the first missing link. Both load methods need all three to be present.
    /// </summary>
    public USnap_SnWall_Design_Model model { get { return ParentTab as USnap_SnWall_Design_Model; } }
    public USnap_SnWall_Design design { get { return model == null ? null : model.design; } }
    public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }

    public void LoadSnap()
    {
        search.actions.LoadSnap();

        foreach (string entry in search.activeInputEntries)
        {
            model.GetDesiredParameterEntry(entry).w = (float)search.GetSnapEntry(entry);
        }

        foreach (string entry in search.activeOutputEntries)
        {
            model.GetDesiredParameterEntry(entry).w = (float)search.GetSnapEntry(entry);
        }
    }

    public void LoadOriginal()
    {
        search.actions.LoadOriginal();

        foreach (string entry in search.activeInputEntries)
        {
            model.GetDesiredParameterEntry(entry).w = (float)search.GetOriginalEntry(entry);
        }

        foreach (string entry in search.activeOutputEntries)
        {
            model.GetDesiredParameterEntry(entry).w = (float)search.GetOriginalEntry(entry);
        }
    }
}
