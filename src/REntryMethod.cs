/*
 * Shows a reflected method as a clickable button, either as a list row or as a grid cell, and
 * leaves every report output empty. A click only clears the package's focused entry and sets a
 * flag. The method then runs on parentTab during a later GUI pass in which the button reports no
 * click.
 */
using System.Reflection;
using LorriMex;
using UnityEngine;

[System.Serializable] public class REntryMethod : REntry
{
    public MethodInfo Method { get; set; }
    /// <summary>
    /// Set by a click and cleared on the next draw pass where the button reports no click, so each
    /// click runs Method once.
    /// </summary>
    bool runMethod;


    public REntryMethod() { }


    public override EREntryType GetEntryType() => EREntryType.Method;

    public override string ReportText() => string.Empty;

    public override string ReportTableHeader(bool bothUnits) => string.Empty;
    public override string ReportHtmlTableHeader(bool bothUnits) => string.Empty;
    public override string ReportTable(bool bothUnits) => string.Empty;
    public override string ReportTableFooter(bool bothUnits) => string.Empty;
    public override string ReportLine() => string.Empty;

    public override void DrawGui(float labelW, float editW, float unitW)
    {
        if (Method == null) return;
        
        GUILayout.Label(string.Empty, GUILayout.Width(parentTab.GetEntryW()), GUILayout.Height(buttonHeight));
        Rect r = GUILayoutUtility.GetLastRect();

        if (GUI.Button(r, new GUIContent(string.Empty, Description)))
        {
            RPackage.focusedEntry = null;
            runMethod = true;
        }
        else if(runMethod)
        {
            runMethod = false;
            // Passing null arguments means Method must take no parameters and must be callable on
            // parentTab.
            Method.Invoke(parentTab, null);
        }
        
        MouseOverControl();
        // The name is drawn over the button after it, because the button's own content is an empty
        // string.
        new RSymbolText(r, Name, TextAnchor.MiddleCenter).DrawGui();
    }

    public override void DrawGridItem()
    {
        if (Method == null) return;

        GUILayout.Label(string.Empty, GUILayout.Width(ColW), GUILayout.Height(buttonHeight));
        Rect r = GUILayoutUtility.GetLastRect().Move(0f, -4f);

        if (GUI.Button(r, new GUIContent(string.Empty, Description)))
        {
            RPackage.focusedEntry = null;
            runMethod = true;
        }
        else if (runMethod)
        {
            runMethod = false;
            Method.Invoke(parentTab, null);
        }

        MouseOverControl();
        new RSymbolText(r, Name, TextAnchor.MiddleCenter).DrawGui();
    }
}
