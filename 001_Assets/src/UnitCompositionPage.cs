using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// ユニット強化ページ(レベル強化・スキル強化)
/// 素材アイテムの数を選ぶと強化後のレベルと費用を出し、OKで強化する
/// </summary>
public class UnitCompositionPage : Page
{
    /// <summary>
    /// 強化の種類(値はサーバーに送る種類ID)
    /// </summary>
    public enum CompositeType
    {
        Level = 1,
        Skill = 2,
    }

    private const string ROOT_PATH = "UnitComposition/Tween";

    private Unit unit;
    private CompositeInfo compositeInfo;
    private CompositeType compositeType = CompositeType.Level;
    private readonly List<ItemCountIncrementRow> rows = new List<ItemCountIncrementRow>();
    private bool isRequesting;

    private Transform RootTransform
    {
        get { return transform.Find(ROOT_PATH); }
    }

    public void Prepare(string unitId)
    {
        unit = UserService.Instance.UnitMap[unitId];
        compositeType = CompositeType.Level;
        compositeInfo = new CompositeInfo(this, unit);
        compositeInfo.Prepare(compositeType);
        Prepare();
    }

    public override void Prepare()
    {
        UseSubHeader("ユニット強化");
        UseBackground("MyPage/UnitBG");
        UseFunctionFooter(FunctionFooterMode.Composition);

        PreparePart();
        Prepared();

        PrepareAssetBundle().Done(() =>
        {
            Enable();
            PrepareTabs();
            PrepareFunctionFooter();
            PrepareMaterialList();
            UpdateStatus();
            SlideInAll();
        });
    }

    public override void Teardown()
    {
        if (!IsAssetBundleLoaded)
        {
            ForceTeardownAssetBundle();
            Disable();
            return;
        }
        SlideOutAll().Done(() =>
        {
            ClearMaterialList();
            Disable();
        });
    }

    protected override void PrepareAssetBundleCore()
    {
        ResourceService.Instance.WillFetch(unit.IconPath);
        foreach (var item in compositeInfo.compositeMaterialMap.Values.Concat(compositeInfo.skillMaterialMap.Values))
        {
            ResourceService.Instance.WillFetch(item.SpritePath.AssetPath.ToLower());
        }
    }

    private void PreparePart()
    {
        var part = RootTransform.gameObject;
        AddPart(part,
            part.transform.parent.TransformPoint(new Vector3(1000f, 0f, 0f)),
            part.transform.parent.TransformPoint(Vector3.zero));
    }

    private void PrepareTabs()
    {
        RootTransform.Find("Tab/Level").GetComponent<UIButton>().SetOnClick(() => ChangeCompositeType(CompositeType.Level));
        RootTransform.Find("Tab/Skill").GetComponent<UIButton>().SetOnClick(() => ChangeCompositeType(CompositeType.Skill));
        UpdateTabs();
    }

    private void UpdateTabs()
    {
        RootTransform.Find("Tab/Level").GetComponent<UIButton>().isEnabled = compositeType != CompositeType.Level;
        RootTransform.Find("Tab/Skill").GetComponent<UIButton>().isEnabled = compositeType != CompositeType.Skill;
    }

    /// <summary>
    /// レベル強化とスキル強化を切り替える(選んだ素材は外す)
    /// </summary>
    public void ChangeCompositeType(CompositeType type)
    {
        compositeType = type;
        compositeInfo.Prepare(type);
        UpdateTabs();
        PrepareMaterialList();
        UpdateStatus();
    }

    private void PrepareFunctionFooter()
    {
        var parts = manager.FunctionFooter.Composite;
        parts.Clear();
        parts.okButton.SetOnClick(OnOkClick);
        parts.resetButton.SetOnClick(OnResetClick);
    }

    private void PrepareMaterialList()
    {
        ClearMaterialList();

        var grid = RootTransform.Find("Materials/Scroll View/Grid").GetComponent<UIGrid>();
        var prefab = Resources.Load<GameObject>("Units/Prefabs/UnitCompositionMaterialRow");
        foreach (var item in compositeInfo.MaterialMap.Values.OrderBy(item => item.Id))
        {
            var row = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ItemCountIncrementRow>();
            row.Prepare(item);
            row.onChange = OnMaterialChange;
            rows.Add(row);
        }
        RootTransform.Find("Materials/Empty").gameObject.SetActive(rows.Count == 0);
        grid.Reposition();
        RootTransform.Find("Materials/Scroll View").GetComponent<UIScrollView>().ResetPosition();
    }

    private void ClearMaterialList()
    {
        foreach (var row in rows)
        {
            if (row != null)
            {
                row.transform.parent = null;
                Destroy(row.gameObject);
            }
        }
        rows.Clear();
    }

    private void OnMaterialChange(ItemCountIncrementRow row)
    {
        compositeInfo.useItemIdCountMap = rows
            .Where(r => r.Count > 0)
            .ToDictionary(r => r.Item.Id, r => r.Count);
        compositeInfo.Update();
        UpdateStatus();
    }

    private int Cost
    {
        get
        {
            return compositeType == CompositeType.Level
                ? compositeInfo.cost
                : compositeInfo.ComputeSkillUpCost();
        }
    }

    private bool IsMax
    {
        get
        {
            return compositeType == CompositeType.Level
                ? compositeInfo.IsMaxLevel
                : compositeInfo.IsMaxSkillLevel;
        }
    }

    private void UpdateStatus()
    {
        var status = RootTransform.Find("Status");
        status.Find("Icon").GetComponent<UI2DSprite>().sprite2D = ResourceService.Instance.LoadSprite(unit.IconPath);
        status.Find("Name").GetComponent<UILabel>().text = unit.Name;

        var isLevel = compositeType == CompositeType.Level;
        var level = isLevel ? unit.Level : unit.SkillLevel;
        var compositedLevel = isLevel ? compositeInfo.compositedLevel : compositeInfo.compositedSkillLevel;
        status.Find("Title").GetComponent<UILabel>().text = isLevel ? "レベル" : "スキルレベル";
        status.Find("Level").GetComponent<UILabel>().text = string.Format("Lv{0}", level);

        var nextLevel = status.Find("NextLevel").GetComponent<UILabel>();
        nextLevel.gameObject.SetActive(compositeInfo.WillLevelUp);
        nextLevel.text = string.Format("Lv{0}", compositedLevel);
        nextLevel.color = compositeInfo.LevelLabelColor;

        status.Find("Exp").GetComponent<UILabel>().text = IsMax ? "MAX" : compositeInfo.restExp.ToString();
        status.Find("ExpSlider").GetComponent<UISlider>().value = compositeInfo.ComputeSliderUpValue(compositeType);

        foreach (var row in rows)
        {
            row.ChangePlusButtonEnable(!IsMax);
        }

        var parts = manager.FunctionFooter.Composite;
        parts.costLabel.text = Cost.NumberWithDelimiter();
        parts.expLabel.text = compositeInfo.acquiringExp.NumberWithDelimiter();
        parts.okButton.isEnabled = compositeInfo.acquiringExp > 0;
    }

    public void OnResetClick()
    {
        foreach (var row in rows)
        {
            row.Clear(false);
        }
        OnMaterialChange(null);
    }

    public void OnOkClick()
    {
        if (isRequesting || compositeInfo.acquiringExp <= 0)
        {
            return;
        }
        if (UserService.Instance.Player.Coin < Cost)
        {
            Popup.Instance.Message("ゼルが足りません");
            return;
        }
        Popup.Instance.Open("選択した素材を使用して強化します\nよろしいですか？").Done(RequestComposite);
    }

    private void RequestComposite()
    {
        var usedRows = rows.Where(row => row.Count > 0).ToList();
        var request = new API.CompositeUnitRequest();
        request.CompositeTypeId = (int)compositeType;
        request.UserUnitId = unit.Id;
        request.ItemInfos = usedRows.Select(row => (object)row.ToHash()).ToList();

        isRequesting = true;
        API.Requester.StartWith(request).Done(res =>
        {
            var response = (API.CompositeUnitResponse)res;
            UserService.Instance.UpdateFromResponse(response.Updates);
            UserService.Instance.UpdateUnitFromResponse(response.UpdateUnit);
            foreach (var row in usedRows)
            {
                row.Item.Count -= row.Count;
            }

            unit = UserService.Instance.UnitMap[unit.Id];
            compositeInfo = new CompositeInfo(this, unit);
            compositeInfo.Prepare(compositeType);
            PrepareMaterialList();
            UpdateStatus();

            Popup.Instance.Message(SuccessMessage((CompositeSuccessType)response.SuccessType));
        }).Always(() =>
        {
            isRequesting = false;
        });
    }

    private static string SuccessMessage(CompositeSuccessType successType)
    {
        switch (successType)
        {
            case CompositeSuccessType.GreatSuccess:
                return "大成功！";
            case CompositeSuccessType.SuperSuccess:
                return "超成功！";
            default:
                return "強化しました";
        }
    }
}
