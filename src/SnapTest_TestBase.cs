using LorriMex;
using UnityEngine;

[System.Serializable]
public class SnapTest_TestBase : RTab
{
    public SnapTest_Design Design;
    public SnapTest_TestData TestData;
    public SnapTest_CreepMovement CreepMovement;
    public SnapTest_CreepRate CreepRate;
    public SnapTest_Report Report;

#if !UNITY_EDITOR
	public override void ConvertToSI() {
		base.ConvertToSI();
        CalcAxis();
    }
	public override void ConvertToUS()
	{
		base.ConvertToUS();
        CalcAxis();
    }
#endif

    public override void Load()
    {
        OnDestroy();
        base.Load();
    }

    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected)
            TestData.CenterDrawing();
       
        foreach (Transform child in transform)
        {
            child.gameObject.Active(selected);
        }

        if (selected)
        {
            TestData.Calc();
            TestData.CalcAxis();
            TestData.CalcGraph();
            CreepMovement.CalcGraph();
            CreepRate.CalcGraph();
        }
    }


    public override void AddedNewItem(REntryList list, bool save = true)
    {
        if(IsSelected() && !Pkg.InStartGui && !InStartGui && !Pkg.isLoading && !isLoading && save)
            ParentTab.Save();
    }

    public override void DeleteItem(REntryList list)
    {
        base.DeleteItem(list);
        ParentTab.Save();
    }

}
