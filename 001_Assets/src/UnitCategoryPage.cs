using UnityEngine;

/// <summary>
/// ユニットメニュー(一覧・編成・強化・進化・売却・着せ替え・レガリア)
/// </summary>
public class UnitCategoryPage : Page
{
    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        UseSubHeader("ユニット");
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/UnitBG");

        PrepareAssetBundle().Done(() =>
        {
            PreparePart();
            Prepared();
            Enable();

            SlideInAll().Done(() =>
            {
                Page.manager.EnableOtherButtons("3_unit");
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown()
    {
        SlideOutAll().Done(() => Disable());
    }

    private void PreparePart()
    {
        var category = transform.Find("UnitCategory");
        AddPart(category.gameObject, transform.TransformPoint(new Vector3(1000.0f, 0f, 0f)), transform.TransformPoint(Vector3.zero));
    }

    private void ShowUnitList(UnitListPage.Action action)
    {
        Page.stack.Push(this);
        Teardown();

        var anchor = new Page.Anchor(0, 193, 0, -193);
        var listTransform = Page.PreparePrefab("Units/Prefabs", "UnitList", Page.manager.L2Object, anchor, false);
        listTransform.GetComponent<UnitListPage>().Prepare(action);
    }

    public void OnUnitListClick()
    {
        ShowUnitList(UnitListPage.Action.LIST);
    }

    public void OnPartyEditClick()
    {
        Page.stack.Push(this);
        Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);
        var partyEditTransform = Page.PreparePrefab("Party/Prefabs", "PartyEdit", Page.manager.L2Object, anchor, false);
        partyEditTransform.GetComponent<PartyEditPage>().Prepare();
    }

    public void OnCompositionClick()
    {
        ShowUnitList(UnitListPage.Action.COMPOSITE);
    }

    public void OnEvolutionClick()
    {
        ShowUnitList(UnitListPage.Action.EVOLUTION);
    }

    public void OnSellClick()
    {
        ShowUnitList(UnitListPage.Action.SELL);
    }

    public void OnDressUpClick()
    {
        ShowUnitList(UnitListPage.Action.DRESS_UP);
    }

    public void OnRegaliaClick()
    {
        Page.stack.Push(this);
        Teardown();

        RegaliaListPage.Show();
    }
}
