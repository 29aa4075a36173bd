/*
 * Shows a gacha's drop-rate detail page: a header of rarity icons with their rates, and one tab
 * per rarity from 3 to 5 whose scroll list holds a CallDetailItem for each unit of that rarity.
 * Prepare(response) stores the response before calling the base Prepare, because PrepareOnce reads
 * it to fill the header and open the highest-rarity tab. Each tab's list is built on its first
 * visit, after the unit icons are fetched, and later visits reuse it. On teardown the built rows
 * are destroyed, so the next preparation builds them again. A caution button opens a popup in the
 * shared popup layer.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class CallDetailPage : ObservablePage
{
    API.GachaDetailResponse gachaDetailResponse;
    [SerializeField]
    List<UIToggle> uiToggleList;
    [SerializeField]
    public List<UnitRarityIcon> RarityIcons;

    /// <summary>
    /// Values 3 to 5 match both the rarity ids in the response and the names of the tab and list
    /// objects under CallDetail.
    /// </summary>
    public enum RareCategory
    {
        Rare3 = 3,
        Rare4,
        Rare5,
    }

    public void Prepare(API.GachaDetailResponse response)
    {
        gachaDetailResponse = response;
        Prepare();
    }

    protected override void PrepareOnce()
    {
        // 各設定
        UseBGM(PageBgm.MyPage);
        UseFooter(Page.FooterPosition.Hidden);
        UseSubFooter();
        OnPrepareAsObservable().Subscribe(_ =>
            UseBackground("MyPage/ScoutDetailBG")
        );
        PreparePart();
        PrepareDetailHeader(gachaDetailResponse);
        // Opens the tab of the highest rarity in the rates, clamped into 3..5. Rarities 3 and 4
        // give 4, and a maximum of 6 gives 5. Max throws if GachaRates is empty.
        var rareNo = Mathf.Clamp(gachaDetailResponse.GachaRates.Max(rate => rate.RarityId), 3, 5);
        PrepareCallDetail(rareNo);
        // Rows are destroyed on teardown so that the childCount guard in PrepareCallDetail finds
        // an empty grid and builds the list again on the next visit.
        OnTeardownAsObservable().Subscribe(_ => 
            TeardownCallDetailList(gachaDetailResponse.GachaRates));

        var cautionButton = transform.Find("CautionButton").GetComponent<UIButton>();
        cautionButton.OnClickAsObservable()
            .Subscribe(_ => OnClickCautionButton())
            .AddTo(this);
    }

    private void PreparePart()
    {
        AddPart(gameObject, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(new Vector3(0f, 0f, 0f)));

        // Each tab button sits at CallDetail/Tab/<number>, and OnTabClick parses that object's
        // name back into the rarity.
        foreach (RareCategory rareCategory in System.Enum.GetValues(typeof(RareCategory)))
        {
            UIButton targetTabButton = transform.Find(string.Format("CallDetail/Tab/{0}", (int)rareCategory)).GetComponent<UIButton>();
            targetTabButton.SetOnClick(() => OnTabClick(targetTabButton.gameObject));
        }
    }

    private void PrepareDetailHeader(API.GachaDetailResponse response)
    {
        if (RarityIcons != null)
        {
            // Icons and rates are paired by index, and icons beyond the number of rates are
            // hidden. P0 formats a rate of 0.05 as a whole percentage, such as 5%.
            for (int i = 0; i < RarityIcons.Count; i++)
            {
                var icon = RarityIcons[i];
                if (i < response.GachaRates.Count)
                {
                    icon.SetRarity(response.GachaRates[i].RarityId);
                    icon.transform.Find("Label").GetComponent<UILabel>().text = response.GachaRates[i].Rate.ToString("P0");
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// レア度リストのタブをクリックしたときのHandler
    /// </summary>
    public void OnTabClick(GameObject go)
    {
        // Relies on the tab object's name being the rarity number; any other name throws on parse.
        var tabNo = int.Parse(go.name);
        PrepareCallDetail(tabNo);
    }

    /// <summary>
    /// 提供割合を作成する
    /// </summary>
    public void PrepareCallDetail(int tabNo)
    {
        var t = transform;
        var targetListTransform = t.Find(string.Format("CallDetail/List/{0}", tabNo));
        var scrollView = targetListTransform.Find("Scroll View").GetComponent<UIScrollView>();
        var grid = targetListTransform.Find("Scroll View/grid").GetComponent<UIGrid>();
        // A non-empty grid means this tab was already built, so the method returns without
        // fetching or adding rows again.
        if (grid.transform.childCount > 0)
        {
            return;
        }

        var lineups = gachaDetailResponse.Lineups.Where(lineup => lineup.RarityId == tabNo).ToList();
        foreach (var lineup in lineups)
        {
            // All icons are queued first and fetched in one batch. Rows are created only in Done,
            // so CallDetailItem can load each icon sprite synchronously.
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.GetIconPath(UnitType.Hero, int.Parse(lineup.Id)));
        }
        SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
        {
            var emptyObject = targetListTransform.Find("Empty").gameObject;
            foreach (var lineup in lineups)
            {
                var callDetailItem = PrepareCallDetailList(lineup, grid);
                callDetailItem.Prepare(lineup);
            }
            // The Empty placeholder shows only when no unit has this rarity.
            emptyObject.SetActive(lineups.Count == 0);

            foreach (var toggle in uiToggleList)
            {
                var button = toggle.GetComponent<UIButton>();
                // Toggles are matched to the tab by name. The chosen one is switched on and loses
                // its overlay, and every other one is dimmed by its overlay.
                var value = toggle.name == tabNo.ToString();
                (button.GetComponent<UIToggle>()).value = value;
                (button.transform.Find("Overlay")).gameObject.SetActive(!value);
            }
            // Repositioning after all rows are added lays them out, and the scroll view is then
            // reset to the start of the new content.
            grid.Reposition();
            scrollView.ResetPosition();
            scrollView.UpdatePosition();
        });
    }

    private CallDetailItem PrepareCallDetailList(API.BallLineupResponse gachaLineup, UIGrid grid)
    {
        var prefab = Resources.Load<GameObject>("Scout/Prefabs/CallDetailItem");
        var targetItemObject = NGUITools.AddChild(grid.gameObject, prefab);
        return targetItemObject.GetComponent<CallDetailItem>();
    }

    /// <summary>
    /// 排出率リストを終了させる
    /// </summary>
    private void TeardownCallDetailList(List<API.GachaRateResponse> gachaRates)
    {
        foreach (var gachaRate in gachaRates)
        {
            var rareNo = gachaRate.RarityId;
            var targetListTransform = transform.Find(string.Format("CallDetail/List/{0}", rareNo));
            var grid = targetListTransform.Find("Scroll View/grid").GetComponent<UIGrid>();
            // Rows are identified by their UIDragScrollView component, including inactive ones.
            // Destroy takes effect at the end of the frame.
            var dragScrollViewList = grid.transform.GetComponentsInChildren<UIDragScrollView>(true);
            foreach (var dragScrollView in dragScrollViewList)
            {
                Destroy(dragScrollView.gameObject);
            }
        }
    }

    private void OnClickCautionButton()
    {
        var prefab = Resources.Load<GameObject>("Scout/Prefabs/CallDetailCautionPopup");
        var go = Instantiate<GameObject>(prefab);
        // The popup is parented without keeping its world position, then given CommonUI's layer on
        // every child, so it is laid out and layered like the rest of the shared UI.
        go.transform.SetParent(SingletonMonoBehaviour<CommonUI>.Instance.Popup, false);
        var layer = SingletonMonoBehaviour<CommonUI>.Instance.gameObject.layer;
        go.layer = layer;
        NGUITools.SetChildLayer(go.transform, layer);
    }
}
