/*
 * Represents one entry in a SnapTest_TestTypes test list, holding its type, name and description.
 * It keeps the SnapTest_TestBase tab with the same name in step with the entry: renaming the entry
 * renames the tab found under the old name, and editing the description copies it to that tab.
 * Each list edit runs the base action first and then rebuilds the owning SnapTest's tab menu.
 */
using System.Linq;
using LorriMex;
using UnityEngine;


[RAtt(ERAtt.Name, "Verification", ERAtt.Description, "Verification test")] 
[System.Serializable] public class SnapTest_Test : RTab {
    [RAtt(ERAtt.Name, "Type", ERAtt.Description, "Test type", ERAtt.Val, "Proof", ERAtt.DropDownListItems, "GetTestTypes")] 
    public REntryDropDownList TestType;
    [RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of test module")] 
    public REntryString   ID;
    [RAtt(ERAtt.Name, "Description", ERAtt.Description, "Description of test")] 
    public REntryString TestDescription;

    private SnapTest_Test ParentFacing;
    [HideInInspector]
    [RAtt(ERAtt.ShowIf, "showChildFacing", true)] 
    public SnapTest_Test childFacing;

    public SnapTest Test => TestTypes == null ? null : TestTypes.ParentTab as SnapTest;
    public SnapTest_TestTypes TestTypes => ParentEntryList == null ? null : ParentEntryList.parentTab as SnapTest_TestTypes;
    public string[] GetTestTypes() => new[] {"Verification|Verification test","Proof|Proof test" };
    /// <summary>
    /// Enum.Parse throws if the dropdown string matches no ERSnapTest member name.
    /// </summary>
    public ERSnapTest TestEnum => (ERSnapTest) System.Enum.Parse(typeof(ERSnapTest), TestType.GetVString());

    public override void NewItem(REntryList list) {
        base.NewItem(list);
        // Pasting the new item at index Count appends it and runs the empty-or-duplicate name
        // check in PasteItemBefore.
        PasteItemBefore(list,list.Items.Count);
    }

    /// <summary>
    /// Builds the type name plus the first free number, e.g. with "Proof 1" and "Proof 2" present,
    /// type "Proof" gives "Proof 3".
    /// </summary>
    string GetNewName() {
        var name = TestType.GetVString();
        var suffix = " 1";
        var count = 2;

        // If any link up to the tests list is missing, the link is logged and the name ends in "
        // 1" without checking for duplicates.
        if (Test == null) {
            RBase.Write("Test == null");
        } else if (Test.TestTypes == null) {
            RBase.Write("Test.TestTypes == null");
        } else if (Test.TestTypes.Tests == null) {
            RBase.Write("Test.TestTypes.Tests == null");
        } else if (Test.TestTypes.Tests.Items == null) {
            RBase.Write("Test.TestTypes.Tests.Items == null");
        } else {
            while (Test.TestTypes.Tests.Items.FirstOrDefault(a => ((SnapTest_Test)a).ID == name + suffix))
                suffix = " " + count++;
        }

        return name + suffix;
    }

    public SnapTest_TestBase GetPacket() => GetPacket(ID);
    /// <summary>
    /// Returns null when no tab has this name or the match is not a SnapTest_TestBase.
    /// </summary>
    public SnapTest_TestBase GetPacket(string id) => Test.tabs.Where(a =>a.Name == id).FirstOrDefault(a=>a) as SnapTest_TestBase;

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
        if (save && entry == ID) {
            // prevVal carries the old name, which the matching tab still has at this point.
            var packet = GetPacket((string)prevVal);
            if (packet != null) {
                packet.Name = ID.v;
                packet.Save();
                Test.ResetTabMenu();
            }
        } else if (save && entry == TestDescription) {
            var packet = GetPacket();
            if (packet != null) {
                packet.Description = TestDescription.v;
                Test.ResetTabMenu();
            }
        } else if (save && entry == TestType) {
            ID.v = GetNewName();
            Test.ResetTabMenu();
        }
        base.ValueChanged(entry, prevVal, save);
    }

    public override void PasteItemBefore(REntryList list, int index) {
        base.PasteItemBefore(list, index);

        // Replaces an empty name or one already used in the list with a generated name.
        if (ID.v.IsEmpty() || list.Items.FirstOrDefault(a=> ((SnapTest_Test)a).ID.v == ID.v))
            ID.v = GetNewName();

        Test.ResetTabMenu();
    }

    public override void CutItem(REntryList rEntryList) {
        base.CutItem(rEntryList);
        Test.ResetTabMenu();
    }

    public override void DeleteItem(REntryList list) {
        base.DeleteItem(list);
        Test.ResetTabMenu();
    }


    public override void PasteItemAfter(REntryList list, int index) {
        base.PasteItemAfter(list, index);
        Test.ResetTabMenu();
    }


    public SnapTest_Test GetParentFacing() {
        return ParentFacing;
    }

    /// <summary>
    /// Links both ways, so value must not be null.
    /// </summary>
    public void SetParentFacing(SnapTest_Test value) {
        ParentFacing = value;
        ParentFacing.childFacing = this;
    }

    /// <summary>
    /// Always false, so childFacing is never shown.
    /// </summary>
    public bool showChildFacing => false;
}
