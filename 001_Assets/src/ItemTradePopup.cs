/*
 * A popup for choosing how many times to run one trade, and for sending that trade. Either Prepare
 * overload records the owning page (a trade list page or a boutique page), stores the trade and
 * cost data, and opens the popup. PrepareOnce wires the buttons once, and its prepare subscription
 * resets the count to 1 and redraws everything. The plus and minus buttons keep executeCount
 * between 1 and 99, within the trade's remaining count, and within what the player owns. OK
 * confirms and sends ExecuteItemTradeRequest. Success shows a message, closes the popup and
 * reloads the owning page, while failure closes it and rebuilds the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UniRx;
using System;

// 交換ポップアップ
public class ItemTradePopup : PopupComponent
{
    /*******************
     * 部品
     ******************/
    // ポップアップ・タイトル
    [SerializeField]
    private UILabel popupTitleLabel;
    // 交換項目名
    [SerializeField]
    private UILabel itemNameLabel;
    // 概要
    [SerializeField]
    private UILabel itemDetailLabel;
    // 期限・回数
    [SerializeField]
    private UILabel itemLimitedTextLabel;
    // 画像
    [SerializeField]
    private UI2DSprite itemIconSprite;
    // プラス
    [SerializeField]
    private UIButton plusButton;
    // マイナス
    [SerializeField]
    private UIButton minusButton;
    // 消費数テキスト
    [SerializeField]
    private UILabel countLabel;
    // 総必要数テキスト
    [SerializeField]
    private UILabel totalCostTitleLabel;
    // 総必要数テキスト
    [SerializeField]
    private UILabel totalCostLabel;
    // 交換アイテム画像
    [SerializeField]
    private UISprite sourceItemIconSprite;
    // 保有数テキスト
    [SerializeField]
    private UILabel possessionTitleLabel;
    // 保有数テキスト
    [SerializeField]
    private UILabel possessionLabel;
    // 交換アイテム画像
    [SerializeField]
    private UISprite possessionItemIconSprite;
    // ボタン
    [SerializeField]
    private UIButton okButton;
    [SerializeField]
    private UIButton cancelButton;
    //ユニット用
    //レアリティ
    [SerializeField]
    private Transform unitRarityTransform;
    // ステータス
    [SerializeField]
    private UILabel unitHpLabel;
    [SerializeField]
    private UILabel unitAttackLabel;
    [SerializeField]
    private UILabel unitSpeedLabel;
    //ユニット以外を表示する時の枠
    [SerializeField]
    private GameObject itemDetailObject;
    //ユニット用の枠
    [SerializeField]
    private GameObject unitDetailObject;


    private ItemTrade itemTrade;
    private API.ItemMasterResponse sourceItem;
    private string medalSpriteName;
    /// <summary>
    /// The number of source items one execution costs.
    /// </summary>
    private int tradeItemUnitCount;
    private ItemTradesPage parentPage;
    private BoutiquePage boutiquePage;
    /// <summary>
    /// The page id is sent as-is in the trade request.
    /// </summary>
    private int pageId;
    /// <summary>
    /// Tells the server whether the primary or secondary cost was chosen.
    /// </summary>
    private bool isPrimary;
    /// <summary>
    /// Starts at 0 and is set to 1 each time the popup is prepared.
    /// </summary>
    private int executeCount = 0;

    // 交換上限数
    private static readonly int EXECUTE_LIMIT_COUNT = 99;

    // 必要な報酬の総計
    private int TotalCost
    {
        // For example, a unit cost of 30 with 3 executions gives 90.
        get { return this.tradeItemUnitCount * this.executeCount; }
    }
    // 所持している報酬数
    private int PossessionCount
    {
        get
        {
            // Any sprite name not listed gives 0. That keeps the plus button disabled whenever the
            // unit cost is positive.
            int ret = 0;
            switch (medalSpriteName)
            {
                case "Realmmedal": ret = SingletonMonoBehaviour<UserService>.Instance.Player.MedalCount; break;
                case "DressMedal": ret = SingletonMonoBehaviour<UserService>.Instance.Player.DressMedalCount; break;
                case "MultiMedal": ret = SingletonMonoBehaviour<UserService>.Instance.Player.MultiMedalCount; break;
                case "GuildMedal": ret = SingletonMonoBehaviour<UserService>.Instance.Player.GuildMedalCount; break;
            }
            return ret;
        }
    }


    /// <summary>交換ページから準備</summary>
    /// <param name="itemTrade">Item trade.</param>
    /// <param name="sourceItem">Source item.</param>
    /// <param name="medalSpriteName">Medal sprite name.</param>
    /// <param name="tradeItemUnitCount">Trade item unit count.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="pageId">Page identifier.</param>
    /// <param name="isPrimary">If set to <c>true</c> is primary.</param>
    public void Prepare(ItemTrade itemTrade, API.ItemMasterResponse sourceItem, string medalSpriteName,
        int tradeItemUnitCount, ItemTradesPage parentPage, int pageId, bool isPrimary)
    {
        // Each overload sets only its own page field. GetMessage, ReloadPage and Rebuild check
        // parentPage before boutiquePage.
        this.parentPage = parentPage;
        this.PrepareCore(itemTrade, sourceItem, medalSpriteName, tradeItemUnitCount, pageId, isPrimary);
    }
    /// <summary>Prepare the specified itemTrade, sourceItem, medalSpriteName, tradeItemUnitCount, boutiquePage, pageId and isPrimary.</summary>
    /// <param name="itemTrade">Item trade.</param>
    /// <param name="sourceItem">Source item.</param>
    /// <param name="medalSpriteName">Medal sprite name.</param>
    /// <param name="tradeItemUnitCount">Trade item unit count.</param>
    /// <param name="boutiquePage">Boutique page.</param>
    /// <param name="pageId">Page identifier.</param>
    /// <param name="isPrimary">If set to <c>true</c> is primary.</param>
    public void Prepare(ItemTrade itemTrade, API.ItemMasterResponse sourceItem, string medalSpriteName,
        int tradeItemUnitCount, BoutiquePage boutiquePage, int pageId, bool isPrimary)
    {
        this.boutiquePage = boutiquePage;
        this.PrepareCore(itemTrade, sourceItem, medalSpriteName, tradeItemUnitCount, pageId, isPrimary);
    }

    /// <summary>準備</summary>
    /// <param name="itemTrade">Item trade.</param>
    /// <param name="sourceItem">Source item.</param>
    /// <param name="medalSpriteName">Medal sprite name.</param>
    /// <param name="tradeItemUnitCount">Trade item unit count.</param>
    /// <param name="pageId">Page identifier.</param>
    /// <param name="isPrimary">If set to <c>true</c> is primary.</param>
    private void PrepareCore(ItemTrade itemTrade, API.ItemMasterResponse sourceItem, string medalSpriteName,
        int tradeItemUnitCount, int pageId, bool isPrimary)
    {
        this.itemTrade = itemTrade;
        this.sourceItem = sourceItem;
        this.medalSpriteName = medalSpriteName;
        this.tradeItemUnitCount = tradeItemUnitCount;
        this.pageId = pageId;
        this.isPrimary = isPrimary;
        // All fields are assigned before Open, so the popup opens with this trade's data already
        // in place.
        this.Open();
    }

    /// <summary>Prepares the once.</summary>
    protected override void PrepareOnce()
    {
        // Button handlers are wired once here, not on every prepare, so clicks are not handled
        // twice.
        this.PrepareEvent();

        // 初期化
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // Every prepare starts again from one execution.
            executeCount = 1;
            this.PrepareItem();
            // PrepareItem does not update the plus button, so it is updated here after the count
            // is reset.
            UpdatePlusButton();
        });
    }

    /// <summary>ボタンのイベントをセットする</summary>
    private void PrepareEvent()
    {
        // OKボタン
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            // 確認ポップアップ
            if (this.itemTrade.CanTrade)
            {
                string itemName = this.itemTrade.GetName();
                // The count is added to the name only for more than one execution. For example, 3
                // gives "name(3suffix)".
                if (this.executeCount > 1)
                {
                    itemName = string.Format("{0}({1}{2})", itemName, this.executeCount, this.ItemSuffix(this.itemTrade.Item.TypeId));
                }
                // The cost shown is TotalCost, the unit cost multiplied by the chosen count.
                string balloon = string.Format("{0}を\n{1}{2}{3}で\n交換しますか？", itemName,
                        this.sourceItem.Name, this.TotalCost, this.ItemSuffix(this.sourceItem.TypeId));
                // The trade is sent only after the player confirms.
                Popup.Instance.Confirm(balloon).Done(() =>
                {
                    this.ExecuteItemTrade();
                });
            }
            else
            {
                // When CanTrade is false, the alert closes the popup and rebuilds the owning page,
                // so stale trades are refreshed.
                string errorMessage = "商品の交換期限が過ぎているため交換できません";
                Popup.Instance.Alert(errorMessage).Done(() => {
                    Close();
                    this.Rebuild();
                });
            }
        });
        // キャンセルボタン
        cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
        // ＋ボタン
        plusButton.OnClickAsObservable().Subscribe(_ =>
        {
            this.IncrementCount();
        });
        // －ボタン
        minusButton.OnClickAsObservable().Subscribe(_ =>
        {
            this.DecrementCount();
        });

        // ＋、－ をホールド対応
        this.SetOnHold(this.plusButton, () => IncrementCount());
        this.SetOnHold(this.minusButton, () => DecrementCount());
    }

    private void SetOnHold(UIButton button, EventDelegate.Callback callback)
    {
        // Buttons without a HoldPressComponent only respond to single clicks.
        HoldPressComponent hpc = button.GetComponent<HoldPressComponent>();
        if (hpc == null)
        {
            return;
        }
        // Clearing first means repeated calls leave exactly one hold callback.
        hpc.onHoldPress.Clear();
        hpc.onHoldPress.Add(new EventDelegate(callback));
    }


    /// <summary>インクリメント</summary>
    private void IncrementCount()
    {
        // 残数が上限を超えていたら何もしない
        if (this.executeCount >= EXECUTE_LIMIT_COUNT) {
            return;
        }
        // 無限交換は交換回数で残数は見ない
        if (this.itemTrade.TradeLimitCount == -1) {
            if (this.TotalCost + this.tradeItemUnitCount > this.PossessionCount) {
                return;
            }
        }
        else {
            // Limited trades stop at the remaining count and also at what the player owns. For
            // example, with a unit cost of 10, a count of 2 and 25 owned, 20 + 10 = 30 is more
            // than 25, so the count stays at 2.
            if (this.executeCount >= itemTrade.TradeLimitCount) {
                return;
            }
            if (this.TotalCost + this.tradeItemUnitCount > this.PossessionCount) {
                return;
            }
        }
        // After any change, both buttons, the count label and the total are refreshed.
        this.executeCount++;
        this.UpdateMinusButton();
        this.UpdatePlusButton();
        this.UpdateCountLabel();
        this.UpdateCost();
    }

    /// <summary>デクリメント</summary>
    private void DecrementCount()
    {
        // 残数が下限を超えていたら何もしない
        if (this.executeCount <= 1) {
            return;
        }
        if (this.executeCount > 1) {
            this.executeCount--;
        }
        this.UpdateMinusButton();
        this.UpdatePlusButton();
        this.UpdateCountLabel();
        this.UpdateCost();
    }

    /// <summary> アイテム表示項目設定 </summary>
    private void PrepareItem()
    {
        // ポップアップタイトル部分
        popupTitleLabel.text = string.Format("{0}で交換", this.sourceItem.Name);

        // 交換アイテム部分
        this.PrepareTradeItem();

        // コスト部分
        this.PrepareCost();

        // ボタンの制御
        this.UpdateMinusButton();
        // 交換施行回数
        this.UpdateCountLabel();
    }

    /// <summary>交換するアイテム情報の作成</summary>
    private void PrepareTradeItem()
    {
        // Units show their status and stars. All other items show their description, and the other
        // panel is hidden.
        if (this.itemTrade.IsUnit)
        {
            unitDetailObject.SetActive(true);
            itemDetailObject.SetActive(false);

            UnitMasterData unitMaster = itemTrade.UnitMaster;

            // ステータス（ユニットの場合）
            unitAttackLabel.text = unitMaster.MaxAtk.ToString();
            unitHpLabel.text = unitMaster.MaxHp.ToString();
            unitSpeedLabel.text = unitMaster.Speed.ToString();

            // レアリティ（ユニットの場合）
            for (int i = 1; i <= 6; i++)
            {
                Transform starTransform = unitRarityTransform.Find(i.ToString());
                starTransform.gameObject.SetActive(i <= unitMaster.RarityId);
            }
        }
        else
        {
            unitDetailObject.SetActive(false);
            itemDetailObject.SetActive(true);
            itemDetailLabel.text = Item.GetDescription((ItemType)this.itemTrade.Item.TypeId, this.itemTrade.Item.ChildMasterId);
        }

        // 交換項目名称
        itemNameLabel.text = this.itemTrade.GetName();

        // 交換期限・回数部分
        StringBuilder sb = new StringBuilder();
        // With a future end date and a limit of 2, the text is the date, a full-width space, then
        // "あと2回交換可能". A negative limit shows the date only.
        if (this.itemTrade.EndAt > TimeTools.NowServerTime)
        {
            string dtFormat = string.Format("{0}まで", TimeTools.DATETIME_FORMAT);
            sb.Append(this.itemTrade.EndAt.ToString(dtFormat));
        }
        if (sb.Length > 0)
        {
            sb.Append("　");
        }
        if (this.itemTrade.TradeLimitCount >= 0)
        {
            sb.Append("あと").Append(this.itemTrade.TradeLimitCount).Append("回交換可能");
        }
        itemLimitedTextLabel.text = sb.ToString();
        UILabelTool.Wrap(itemLimitedTextLabel);
        // アイコン
        itemIconSprite.sprite2D = Item.FindSprite((ItemType)this.itemTrade.Item.TypeId, this.itemTrade.Item.ChildMasterId, (Dictionary<string, object>)this.itemTrade.Item.Params);
    }


    /// <summary> コスト部分を設定する </summary>
    private void PrepareCost()
    {
        // 交換アイテム
        totalCostTitleLabel.text = string.Format("必要{0}", this.sourceItem.Name);
        // The same medal sprite is used for both the required cost and the amount owned.
        sourceItemIconSprite.spriteName = this.medalSpriteName;
        // Right after a prepare, this shows the cost of one execution.
        totalCostLabel.text = string.Format("{0}枚", this.TotalCost);

        // 保有数
        possessionTitleLabel.text = string.Format("所持{0}", this.sourceItem.Name);
        possessionItemIconSprite.spriteName = this.medalSpriteName;
        possessionLabel.text = string.Format("{0}枚", this.PossessionCount);
    }

    /// <summary> 交換回数部分を更新する </summary>
    private void UpdateCountLabel()
    {
        // Shows the number of times the trade will be executed.
        this.countLabel.text = this.executeCount.ToString();
    }
    /// <summary>合計コストを更新する</summary>
    private void UpdateCost()
    {
        // Only the total is redrawn here. The amount owned is not recalculated while the count
        // changes.
        this.totalCostLabel.text = string.Format("{0}枚", this.TotalCost);
    }
    /// <summary>プラスボタンをアクティブ化する</summary>
    private void UpdatePlusButton()
    {
        // 上限回数
        if (this.executeCount >= EXECUTE_LIMIT_COUNT)
        {
            plusButton.isEnabled = false;
            return;
        }

        // 無限交換
        if (this.itemTrade.TradeLimitCount == -1)
        {
            plusButton.isEnabled = ((this.TotalCost + this.tradeItemUnitCount) <= this.PossessionCount);
            return;
        }

        // 制限付き交換
        if (this.itemTrade.TradeLimitCount != -1 && this.executeCount < itemTrade.TradeLimitCount)
        {
            plusButton.isEnabled = ((this.TotalCost + this.tradeItemUnitCount) <= this.PossessionCount);
            return;
        }
        //どちらにも入らなかったらプラスにリミットかかっちゃう
        plusButton.isEnabled = false;
    }
    /// <summary>マイナスボタンをアクティブ化する</summary>
    private void UpdateMinusButton()
    {
        // Minus is enabled only above one execution.
        minusButton.isEnabled = !(this.executeCount <= 1);
    }

    /// <summary> アイテムの交換を行う。 </summary>
    public void ExecuteItemTrade()
    {
        API.Requester requester = new API.Requester();

        API.ExecuteItemTradeRequest request = new API.ExecuteItemTradeRequest();
        request.PageId = this.pageId;
        request.ItemTradeId = this.itemTrade.Id;
        request.IsPrimary = this.isPrimary;
        // The chosen count is sent, so one request covers every execution.
        request.Count = this.executeCount;
        requester.Add(request)
        .Done(res =>
        {
            // The response is cast to ExecuteItemTradeResponse before the owning page builds the
            // message from it.
            API.ExecuteItemTradeResponse response = (API.ExecuteItemTradeResponse)res;
            string message = this.GetMessage(response);
            Popup.Instance.Message(message, "確認").Done(() =>
            {
                // The popup closes before the page reloads with the response.
                Close();
                this.ReloadPage(response);
            });

        })
        .Fail(res =>
        {
            // On failure, the popup closes and the page is rebuilt without any response data.
            Close();
            Rebuild();
        });
        // The request is sent only when Start is called, after both the success and failure
        // handlers are attached.
        requester.Start();
    }

    /// <summary>メッセージを取得する</summary>
    /// <returns>The message.</returns>
    /// <param name="response">Response.</param>
    private string GetMessage(API.ExecuteItemTradeResponse response)
    {
        // An empty message is returned when neither page is set.
        string ret = string.Empty;
        if (this.parentPage != null)
        {
            ret = this.parentPage.GetMessage(response);
            return ret;
        }
        if (this.boutiquePage != null)
        {
            ret = this.boutiquePage.GetMessage(response);
            return ret;
        }
        return ret;
    }

    /// <summary>ページを更新する</summary>
    /// <param name="response">Response.</param>
    private void ReloadPage(API.ExecuteItemTradeResponse response)
    {
        if (this.parentPage != null)
        {
            this.parentPage.ReloadPage(response);
            return;
        }
        if (this.boutiquePage != null)
        {
            // The boutique page also receives the trade that was just executed.
            this.boutiquePage.ReloadPage(response, this.itemTrade);
            return;
        }
    }

    /// <summary>再構築する</summary>
    private void Rebuild()
    {
        if (this.parentPage != null)
        {
            this.parentPage.Rebuild();
            return;
        }
        if (this.boutiquePage != null)
        {
            // The boutique page is rebuilt with a null argument.
            this.boutiquePage.Rebuild(null);
            return;
        }
    }

    /// <summary>サフィックスを取得する</summary>
    /// <returns>The suffix.</returns>
    /// <param name="typeId">Type identifier.</param>
    private string ItemSuffix(int typeId)
    {
        // Looks up the display suffix for an item type id in Item.TypeSuffixMap.
        return Item.TypeSuffixMap[(ItemType)typeId];
    }

}
