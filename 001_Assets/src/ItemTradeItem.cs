/*
 * Builds one row of a trade list from an ItemTrade. Create picks a prefab for the trade kind
 * (unit, background music item, item with a second cost, or plain item), instantiates it under the
 * given parent and stores the trade and page on the new component. It then fills the shared period
 * and limit text and runs the setup for that kind. GetPrefab, GetCellHeight and Create test the
 * kinds in the same order (IsUnit, IsBgMusicItem, HasSecondaryItem, then plain), so the prefab,
 * its cell height and its setup always match. Exchange buttons call the page's "OnExchangeClick"
 * with this row as the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using API;
using UnityEngine;



// 交換ページ項目
public class ItemTradeItem : MonoBehaviour
{
    // 項目名
    private ItemTrade itemTrade;
    /// <summary> ページ </summary>
    private ItemTradesPage page;

    /// <summary> 獲得ユニット（背景） </summary>
    private UISprite bgSprite;
    /// <summary> 獲得ユニット </summary>
    private UI2DSprite unitRenderer;
    /// <summary> 非表示エリア（上） </summary>
    private float clearTopY;
    /// <summary> 非表示エリア（下） </summary>
    private float clearBottomY;

    /// <summary> アイテム表示パーツ </summary>
    private ItemIconPart iconPart;

    // ユニットの時に使うプレハブファイル名
    private static readonly string UNIT_PREFAB = "MyPage/Prefabs/MedalTradeUnitItem";
    //ドレスに付属アイテムがある時につかうプレハブ
    private static readonly string SECONDARY_ITEM_PREFAB = "MyPage/Prefabs/MedalTradeDressItem";
    // プレハブファイル名                                                        
    private static readonly string ITEM_PREFAB = "MyPage/Prefabs/MedalTradeItem";
    //BGM用プレファブ
    private static readonly string BG_MUSIC_PREFAB = "MyPage/Prefabs/MedalTradeBgMusicItem";

    /// <summary>
    /// Read-only access to the trade assigned in Create. The row itself is the argument passed to
    /// the page's OnExchangeClick, so the handler can reach the trade through it.
    /// </summary>
    public ItemTrade ItemTrade
    {
        get { return itemTrade; }
    }

    // プレハブを取得
    private static GameObject GetPrefab(ItemTrade itemTrade)
    {
        // The list only ever holds one path, and only its first entry is loaded.
        List<string> resstr = new List<string>();
        if (itemTrade.IsUnit)
        {
            //ユニット交換のプレハブ
            resstr.Add(UNIT_PREFAB);
        }
        else
         if (itemTrade.IsBgMusicItem)
        {
            //BGM交換のプレハブ
            resstr.Add(BG_MUSIC_PREFAB);
        }
        else
        if (itemTrade.HasSecondaryItem)
        {
            //ドレスと付属交換のプレハブ
            resstr.Add(SECONDARY_ITEM_PREFAB);
        }
        else
        {
            //通常アイテム交換のプレハブ
            resstr.Add(ITEM_PREFAB);
        }
        
        // Resources.Load returns null for a path that does not exist, and Create would then fail
        // at Instantiate.
        return Resources.Load<GameObject>(resstr[0]);
    }

    // メダル交換の各タイルの高さを返す
    public static int GetCellHeight(ItemTrade itemTrade)
    {
        // The heights must match the prefabs picked by GetPrefab: unit 312, item with second cost
        // 242, and both background music and plain items 182.
        int height;
        if (itemTrade.IsUnit)
        {
            height = 312;
        }
        else
          if (itemTrade.IsBgMusicItem)
        {
            //BGM交換のプレハブ
            height = 182;
        }
        else if (itemTrade.HasSecondaryItem)
        {
            height = 242;
        }
        else
        {
            height = 182;
        }
        return height;
    }

    // アイテム交換項目を作成
    public static void Create(ItemTradesPage page,
        Transform parent, ItemTrade itemTrade)
    {
        // 交換項目の作成
        GameObject obj = UnityEngine.Object.Instantiate(GetPrefab(itemTrade)) as GameObject;
        // With worldPositionStays set to false, the row keeps the prefab's local position and
        // scale relative to the list parent.
        obj.transform.SetParent(parent, false);
        ItemTradeItem c = obj.GetComponent<ItemTradeItem>();
        c.itemTrade = itemTrade;
        c.page = page;
        // The period and limit text is filled for every kind before the kind-specific setup runs.
        c.PrepareCommon();

        // Any exception thrown during unit setup is logged and Create returns. The instantiated
        // row stays under the parent with only the common fields filled.
        if (itemTrade.IsUnit)
        {
            // 交換項目が正しいか確認してから交換項目の作成を行う
            try
            {
                //ユニット交換の記述
                c.PrepareUnit();

            }
            catch (Exception)
            {
                Debug.LogError("不正なUnitが指定されています");
                return;
            }
        }
        else if (itemTrade.IsBgMusicItem)
        {
            c.PrepareBgMusicItem();
        }
        else if (itemTrade.HasSecondaryItem)
        {
            c.PrepareHasSecondaryItem();
        }
        else
        {
            // 交換項目の作成
            c.PrepareItem();
        }
    }

    // 共通項目設定
    private void PrepareCommon()
    {

        StringBuilder sb = new StringBuilder();
            // The end date is shown only while it is still in the future.
            if ((itemTrade.EndAt > TimeTools.NowServerTime)
           )
        {
            string dtFormat = string.Format("{0}まで", TimeTools.DATETIME_FORMAT);
            sb.Append(itemTrade.EndAt.ToString(dtFormat));
        }

        // A negative limit leaves out the remaining-count line. If the end date has passed and the
        // limit is 3, the text is just "\nあと3回交換可能", so it starts with a line break.
        if(itemTrade.TradeLimitCount >= 0) {
            sb.Append("\nあと" + itemTrade.TradeLimitCount + "回交換可能");
        }        
        // Find returns null when there is no "LimitedText" child, and the next line would then
        // throw.
        Transform limitedTextLabel = this.transform.Find("LimitedText");
                  
        limitedTextLabel.GetComponent<UILabel>().text = sb.ToString();
        
    }

    // 交換項目設定（ユニット）
    private void PrepareUnit()
    {
        // 属性
        Transform attrParent = this.transform.Find("Attribute");
        attrParent.GetComponent<UISprite>().spriteName = itemTrade.UnitMaster.Attribute.SpriteName;

        // 陣営
        Transform realmParent = this.transform.Find("Realm");
        realmParent.GetComponent<UISprite>().spriteName = Unit.GetRealmSpriteName(itemTrade.UnitMaster.RealmId);

        // タイプ
        Transform typeParent = this.transform.Find("Type");
        typeParent.GetComponent<UISprite>().spriteName =  Unit.GetJobTypeSpriteName((JobType)itemTrade.UnitMaster.TypeId);

        // 名前
        Transform nameLabel = this.transform.Find("Name");
        nameLabel.GetComponent<UILabel>().text = itemTrade.GetName();

        // ステータス
        Transform status = this.transform.Find("Status");
        Transform atkTransform = status.Find("Attack/Number");
        atkTransform.GetComponent<UILabel>().text = itemTrade.UnitMaster.MaxAtk.ToString();
        Transform hpTransform = status.Find("HP/Number");
        hpTransform.GetComponent<UILabel>().text = itemTrade.UnitMaster.MaxHp.ToString();
        Transform spdTransform = status.Find("Speed/Number");
        spdTransform.GetComponent<UILabel>().text = itemTrade.UnitMaster.Speed.ToString();

        // コスト
        Transform cost = this.transform.Find("Cost");
        cost.GetComponent<UILabel>().text
            = this.GetCost(itemTrade.PrimaryTradeItem.Name, itemTrade.PrimaryTradeItemCount,
                Item.TypeSuffixMap[(ItemType)this.itemTrade.PrimaryTradeItem.TypeId]);
        cost.Find("Icon").GetComponent<UISprite>().spriteName = Item.GetMedalIconSpriteName(itemTrade.PrimaryTradeItem.Id);

        // レアリティ
        Transform rare = status.Find("Rare");
        // Passing true includes inactive stars, so stars hidden earlier are found again.
        UISprite[] rarityStars = rare.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite s in rarityStars)
        {
            // Each star's GameObject name must parse as an integer. A star shows when the rarity
            // is at least its number, so rarity 4 shows stars "1" to "4". A name that does not
            // parse throws, and Create catches it.
            bool active = itemTrade.UnitMaster.RarityId >= int.Parse(s.gameObject.name);
            s.gameObject.SetActive(active);
        }

        // 獲得ユニット(背景）
        bgSprite = transform.Find("BG").GetComponent<UISprite>();

        // 獲得ユニット
        Transform unitTransform = this.transform.Find("Unit");
        unitRenderer = unitTransform.GetComponent<UI2DSprite>();
        Unit.Parameter param = new Unit.Parameter();
        param.masterId = this.ItemTrade.UnitMaster.Id;
        // The row image is the medal sprite for the unit's master id.
        unitRenderer.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Unit.GetMedalPath(this.ItemTrade.UnitMaster.Id));

        // 非表示エリア
        UIPanel panel = this.transform.parent.parent.GetComponent<UIPanel>();
        // NGUI lists world corners starting at the bottom left, then top left. So index 1 gives
        // the top edge Y and index 0 the bottom edge Y.
        this.clearTopY = panel.worldCorners[1].y;
        this.clearBottomY = panel.worldCorners[0].y;

        // 主ボタン
        if (itemTrade.TradeLimitCount != 0)
        {
            // Unit rows keep their button under "Button/Primary", while other kinds use "Primary"
            // or a child of a cost block.
            this.SetButton(this.transform.Find("Button/Primary"),
                itemTrade.PrimaryTradeItem, itemTrade.PrimaryTradeItemCount);
        }
        else
        {
            //ボタンオフ
            UIButton nonbtn = this.transform.Find("Button/Primary").GetComponent<UIButton>();
            nonbtn.isEnabled = false;
        }

        // ユニット詳細を開くボタン
        UIButton detailOpenButton = unitTransform.GetComponent<UIButton>();
        // Clicking the unit image pushes the current page onto the stack and tears it down before
        // building the detail page on L2Object.
        detailOpenButton.SetOnClick(() =>
        {
            Page.stack.Push(page);
            page.Teardown();

            Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
            Transform t = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor, false);
            UnitDetailPage detailPage = t.GetComponent<UnitDetailPage>();

            Unit.Parameter unitParam = new Unit.Parameter();
            unitParam.masterId = this.ItemTrade.UnitMaster.Id;
            // The detail page receives a Hero unit whose id is the master id converted to a
            // string.
            Unit unit = new Unit(Convert.ToString(this.ItemTrade.UnitMaster.Id), UnitType.Hero, unitParam);
            detailPage.PrepareAlbumWithoutUnitStory(unit);
        });
    }


    /// <summary>
    /// Background music rows show the base item, one cost and one exchange button, plus a button to
    /// listen to the track.
    /// </summary>
    private void PrepareBgMusicItem()
    {
        this.SetBaseItem();

        // コスト
        Transform cost = this.transform.Find("Cost");
        cost.GetComponent<UILabel>().text =
            this.GetCost(itemTrade.PrimaryTradeItem.Name, itemTrade.PrimaryTradeItemCount,
                Item.TypeSuffixMap[(ItemType)this.itemTrade.PrimaryTradeItem.TypeId]);
        cost.Find("Icon").GetComponent<UISprite>().spriteName =
            Item.GetMedalIconSpriteName(itemTrade.PrimaryTradeItem.Id);

        // 主ボタン
        this.SetButton(this.transform.Find("Primary"),
            itemTrade.PrimaryTradeItem, itemTrade.PrimaryTradeItemCount);

        // 試聴ボタン
        UIButton audButton = transform.Find("AuditionButton").GetComponent<UIButton>();
        audButton.SetOnClick(() =>
        {
            // The track is looked up in the player's BgMusicItemMap only when the button is
            // clicked, using the trade item's ChildMasterId.
            BgMusicItem item = SingletonMonoBehaviour<UserService>.Instance.BgMusicItemMap[this.ItemTrade.Item.ChildMasterId];
            StartCoroutine(BgMusicNowPlayingPopup.WaitForPopupClose(item));
        });

        // 24時間交換は１つだけ販売している仕様の場合
        // tradeLimitCountが０になったらボタンを非活性化する
        if (itemTrade.TradeLimitCount == 0)
        {
            //ボタンオフ
            UIButton nonbtn = this.transform.Find("Primary").GetComponent<UIButton>();
            nonbtn.isEnabled = false;
        }
    }

    /// <summary>
    /// An item with a second cost shows two cost blocks. "DMedal" shows the primary cost and
    /// "Medal" the secondary one, and each has its own exchange button labelled with the name of
    /// the item it costs.
    /// </summary>
    private void PrepareHasSecondaryItem()
    {
        this.SetBaseItem();
        Transform dMedal = transform.Find("DMedal");
        Transform medal = transform.Find("Medal");

        SetDressupCost(dMedal, itemTrade.PrimaryTradeItem, itemTrade.PrimaryTradeItemCount);
        SetDressupCost(medal, itemTrade.SecondaryTradeItem, itemTrade.SecondaryTradeItemCount);

        SetButton(dMedal.transform.Find("Primary"), itemTrade.PrimaryTradeItem, itemTrade.PrimaryTradeItemCount, itemTrade.PrimaryTradeItem.Name);
        SetButton(medal.transform.Find("Secondary"), itemTrade.SecondaryTradeItem, itemTrade.SecondaryTradeItemCount, itemTrade.SecondaryTradeItem.Name);

        if (itemTrade.IsDressupItem)
        {
            // This uses iconPart, so SetBaseItem must run first. The "parts_type" value must be a
            // boxed int, because unboxing another numeric type to int throws.
            iconPart.SetDressupEquipableType((DressupEquipableType)(int)((Dictionary<string, object>)itemTrade.ItemMaster.Params)["parts_type"]);
        }

        // A limit of 0 disables both buttons, overriding the enabled state that SetButton set from
        // owned counts.
        if (itemTrade.TradeLimitCount == 0)
        {
            //ボタンオフ
            UIButton nonbtn1 = dMedal.transform.Find("Primary").GetComponent<UIButton>();
            nonbtn1.isEnabled = false;

            UIButton nonbtn2 = medal.transform.Find("Secondary").GetComponent<UIButton>();
            nonbtn2.isEnabled = false;
        }
    }
    // 交換項目設定（アイテム）
    private void PrepareItem()
    {
        // Plain item rows show the base item, one cost and one exchange button.
        this.SetBaseItem();

        // コスト
        Transform cost = this.transform.Find("Cost");
        cost.GetComponent<UILabel>().text
            = this.GetCost(itemTrade.PrimaryTradeItem.Name, itemTrade.PrimaryTradeItemCount,
                Item.TypeSuffixMap[(ItemType)this.itemTrade.PrimaryTradeItem.TypeId]);
        cost.Find("Icon").GetComponent<UISprite>().spriteName = Item.GetMedalIconSpriteName(itemTrade.PrimaryTradeItem.Id);

        // 主ボタン
        this.SetButton(this.transform.Find("Primary"),
            itemTrade.PrimaryTradeItem,itemTrade.PrimaryTradeItemCount);

        // 24時間交換は１つだけ販売している仕様の場合
        // tradeLimitCountが０になったらボタンを非活性化する
        if (itemTrade.TradeLimitCount == 0)
        {
            //ボタンオフ
            UIButton nonbtn = this.transform.Find("Primary").GetComponent<UIButton>();
            // A limit of 0 overrides SetButton and always disables the button.
            nonbtn.isEnabled = false;
        }
    }

    /*****************************************************************************
     * Sub Functions
     *****************************************************************************/
    /// <summary>交換品共通項目</summary>
    private void SetBaseItem()
    {
        // This fills the parts shared by non-unit rows: title, wrapped description and icon. It
        // also keeps the icon part for later use.
        transform.Find("TitleLabel").GetComponent<UILabel>().text = itemTrade.GetName();
        UILabel desc = transform.Find("DetailLabel").GetComponent<UILabel>();
        desc.text = Item.GetDescription((ItemType)itemTrade.Item.TypeId, itemTrade.Item.ChildMasterId);
        UILabelTool.Wrap(desc);
        // Icon
        PrefabAnchor p = transform.FindComponent<PrefabAnchor>("Icon");
        this.iconPart = p.GetInstance<ItemIconPart>();
        iconPart.Prepare((ItemType)itemTrade.Item.TypeId, itemTrade.Item.ChildMasterId, (Dictionary<string, object>)itemTrade.Item.Params);
 
    }
    // ボタンの基本セット
    private void SetButton(Transform buttonTransform, ItemMasterResponse sourceItem, int sourceCount, string sourceItemName = "")
    {
        UIButton button = buttonTransform.GetComponent<UIButton>();
        // The delegate finds the page method by its name "OnExchangeClick", and its first
        // parameter is set to this row.
        EventDelegate ed = new EventDelegate(this.page, "OnExchangeClick");
        ed.parameters[0].obj = this;
        // Add appends, so calling SetButton twice on the same button registers two handlers.
        button.onClick.Add(ed);
        // The label text is replaced only when a name is passed in. Single-cost rows keep the
        // prefab's label.
        if (!string.IsNullOrEmpty(sourceItemName))
        {
            button.transform.Find("Label").GetComponent<UILabel>().text = GetButtonName(sourceItemName);
        }

        //ボタンのアクティブ化
        button.isEnabled = SingletonMonoBehaviour<UserService>.Instance.GetItemCount((ItemType)sourceItem.TypeId, sourceItem.ChildMasterId)
            >= sourceCount;

    }

    /// <summary>ドレス交換のコスト設定</summary>
    private void SetDressupCost(Transform baseTransform, ItemMasterResponse item, int count)
    {
        baseTransform.Find("Cost").GetComponent<UILabel>().text = GetCost(item.Name, count, Item.TypeSuffixMap[(ItemType)item.TypeId]);
        baseTransform.Find("Icon").GetComponent<UISprite>().spriteName = Item.GetMedalIconSpriteName(item.Id);
    }

    /// <summary> コストのラベルを取得 </summary>
    private string GetCost(string name, int count, string suffix)
    {
        // The label is the name, the count and the suffix joined with no spaces. For example,
        // "Medal", 10 and "x" give "Medal10x".
        return name + count + suffix;
    }
    /// <summary>交換ボタンの文字を取得（汎用）</summary>
    private string GetButtonName(string itemName)
    {
        return string.Format("{0}で交換する", itemName);
    }

    private bool IsUnit(ItemTrade itemTrade)
    {
        // Compares the trade item's type id directly with ItemType.Unit.
        return itemTrade.Item.TypeId == (int)ItemType.Unit;
    }
    private bool IsDressupItem(ItemTrade itemTrade)
    {
        // Compares the trade item's type id directly with ItemType.DressupItem.
        return itemTrade.Item.TypeId == (int)ItemType.DressupItem;
    }
    private bool IsDressupItemWithSecondaryItem(ItemTrade itemTrade)
    {
        // True only for a dressup item that also has a non-null secondary cost item.
        return IsDressupItem(itemTrade) && itemTrade.SecondaryTradeItem != null;
    }
}
