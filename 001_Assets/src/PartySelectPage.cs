/*
 * Runs the party-selection screen shown before a solo quest starts. The public Prepare stores the
 * companion, quest, stage and card prefab. The override Prepare then picks the header, background
 * and music, fetches parties, caches child widgets, and waits for the centered party's asset
 * bundles before building one card per party and centering. Each carousel change rechecks the
 * stage's play condition, which enables the start button and marks failing slots. It also loads
 * assets and units for the new center and hides other cards' actors. Starting checks unit and
 * regalia limits, then stamina, before requesting the quest start and switching to battle.
 */
using UnityEngine;
using System;
using Promises;
using System.Linq;
using System.Collections.Generic;

public class PartySelectPage : PartySelectPageBase
{
    Companion        companion;
    API.QuestMasterDataResponse   quest;
    Stage            stage;
    bool             isUseSubFooter;
    static string    partySelectItemPrefabName = "Party/Prefabs/PartySelectItem";

    public Dictionary<int, PartySelectItem> partySelectItemMap = new Dictionary<int, PartySelectItem>();
    UILoopableCarousel  loopableCarousel;
    UIButton            questStartButton;
    UILabel             questTitleLabel;
    UILabel             questAttentionLabel;
    GameObject          partySelectItemPrefab;
    ItemListManager     itemListManager;

    /// <summary>
    /// This is the party id to center on. 0 means none chosen yet, so Prepare falls back to the
    /// player's current party, and OnCenter updates it later.
    /// </summary>
    int CenterPartyId;
    bool HasEnoughStamina
    {
        get
        {
            var CurrentStamina = SingletonMonoBehaviour<UserService>.Instance.Player.CurrentStamina;
            var Stage          = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];
            // Stamina is compared with the campaign-adjusted cost for this chapter type, not the
            // raw quest cost.
            int Cost           = SingletonMonoBehaviour<CampaignService>.Instance.ComputeCampaignAppliedCost(quest.Cost, Stage.Area.Chapter.Type);
            var hasEnoughStamina = (CurrentStamina >= Cost);
            return hasEnoughStamina;
        }
    }

    public void Prepare(Companion companion, int questId, bool isUseSubFooter = true)
    {
        this.companion = companion;
        this.quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[questId];
        this.stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];
        this.partySelectItemPrefab = Resources.Load<GameObject>(partySelectItemPrefabName);
        this.isUseSubFooter = isUseSubFooter;

        Prepare();
    }

    /// <summary>
    /// Init
    /// </summary>
    public override void Prepare()
    {
        // This is paired with RestituteEnergy, which runs once the slide-in finishes at the end of
        // the nested callbacks.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        this.UseSubHeader("パーティ選択");

        if (!isUseSubFooter)
        {
            this.HideSubFooter();
        }

        // Multi is checked first, then event, then limited, so a chapter that is both multi and
        // event gets the multi background and music.
        if (stage.Area.Chapter.IsMulti)
        {
            this.UseBackground("Quest/MultiBG");
            this.UseBGM(PageBgm.MultiBgm);
        }
        else if (SingletonMonoBehaviour<UserService>.Instance.IsEventChapter(stage.Area.ChapterId))
        {
            var eventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventByChapter(stage.Area.ChapterId);
            this.UseEventBackground(eventContext.EventBackgroundName);
            this.UseBGM(eventContext.EventBgmName);
        }
        else if (stage.Area.IsLimitedQuest)
        {
            this.UseBackground("Quest/TrialTowerBG", false);
        }
        else
        {
            var area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[stage.Master.AreaId];
            this.UseQuestBackground(area);
        }

        FetchParties().Done(() =>
        {
            this.PrepareCache();
            // Removing before adding keeps OnCenter subscribed exactly once even if Prepare runs
            // again on this page.
            this.loopableCarousel.onCurrentItemChanged -= this.OnCenter;
            this.loopableCarousel.onCurrentItemChanged += this.OnCenter;
            this.PreparePart();
            this.PrepareTitle();

            if (this.CenterPartyId == 0)
            {
                this.CenterPartyId = SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
            }

            // PrepareAssetBundleCore reads CenterPartyId, so the fallback above must be set before
            // this call.
            this.PrepareAssetBundle().Done(() =>
            {
                this.PreparePartyList();
                // The centered id must be a key of PartyMap, because cards are built only from
                // that map and this lookup throws otherwise.
                this.loopableCarousel.CenterOnImmediately(this.partySelectItemMap[this.CenterPartyId].gameObject);
                // Applies the play-condition check to the initially centered card.
                OnPartyChanged();

                this.Prepared();
                this.Enable();
                this.SlideInAll().Done(() => {
                    SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
                });
            });
        });
    }

    /// <summary>
    /// Teardown this instance.
    /// </summary>
    public override void Teardown()
    {
        // Restores the start button that OnPartyChanged may have disabled.
        questStartButton.isEnabled = true;
        this.SlideOutAll().Done(() =>
        {
            this.Disable();
        });
    }

    #region Private Methods

    void PrepareCache()
    {
        var listScrollView = this.transform.Find("tween/partyList/Scroll View/Carousel");

        loopableCarousel = listScrollView.GetComponent<UILoopableCarousel>();
        itemListManager = listScrollView.GetComponent<ItemListManager>();
        questStartButton = this.transform.Find("tween/QuestStart").GetComponent<UIButton>();
        questTitleLabel = this.transform.Find("tween/Title/Label").GetComponent<UILabel>();
        questAttentionLabel = this.transform.Find("tween/Title/Attention").GetComponent<UILabel>();
    }

    void PreparePart()
    {
        var tween = this.transform.Find("tween").gameObject;
        // The tween slides from 1000 units right of the page origin to the origin itself, with
        // both points converted to world space.
        this.AddPart(tween,
            this.transform.TransformPoint(new Vector3(1000, 0, 0)),
            this.transform.TransformPoint(Vector3.zero)
        );
    }

    protected override void PrepareAssetBundleCore()
    {
        var party = SingletonMonoBehaviour<UserService>.Instance.PartyMap[this.CenterPartyId];
        // Each unit's motion bundle and every equipped dress-up part bundle are queued, for the
        // party units plus the helper.
        var units = SingletonMonoBehaviour<UserService>.Instance.Player.PartyUnits(party);
        units.Add(companion.HelperUnit);

        foreach (var unit in units)
        {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.CurrentMotionAssetBundlePath);
            unit.EquippedDressupParts.ForEach((item) =>
            {
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.PartsAssetBundlePath);
            });
        }
    }

    void PrepareTitle()
    {
        if (stage.Area.IsLimitedQuest)
        {
            this.questTitleLabel.text = stage.Master.Name;
        }
        else
        {
            // Limited quests show the bare stage name; other quests add the difficulty.
            this.questTitleLabel.text = stage.NameWithDifficulty(quest.DifficultTypeId);
        }

        this.questAttentionLabel.text = stage.HasPlayCondition
            ? stage.AttentionMessage
            : string.Empty;
    }

    void PreparePartyList()
    {
        var partyMap = SingletonMonoBehaviour<UserService>.Instance.PartyMap;

        // Cards are prepared in ascending party id, but only the centered card gets units, which
        // limits actor creation to one party.
        foreach (var kvp in partyMap.OrderBy(kvp => kvp.Key))
        {
            var partyId = kvp.Key;
            var party   = kvp.Value;

            var item    = FindOrCreatePartySelectItem(partyId);
            item.Prepare(partyId, party, companion);

            if (partyId == this.CenterPartyId)
            {
                item.PrepareUnits(party, companion);
            }
        }

        // Initialization runs only while IsPrepared is false; after that, the cards already in
        // partySelectItemMap are re-prepared in place.
        if (!IsPrepared)
        {
            this.itemListManager.Initialize(
                partySelectItemMap.Values.Select(i => i.gameObject)
            );
        }
    }

    PartySelectItem FindOrCreatePartySelectItem(int partyId)
    {
        // Each party id maps to one card, created once from the cached prefab.
        if (!partySelectItemMap.ContainsKey(partyId))
        {
            var itemObject = this.itemListManager.CreateItem(partySelectItemPrefab);
            var item = itemObject.GetComponent<PartySelectItem>();

            partySelectItemMap.Add(partyId, item);
        }

        return partySelectItemMap[partyId];
    }

    /// <summary>
    /// Raises the center event.
    /// </summary>
    /// <param name="centeredObject">Centered object.</param>
    public void OnCenter(GameObject centeredObject)
    {
        // The condition check uses the carousel's current item before CenterPartyId changes. Asset
        // loading and unit creation for the new center finish asynchronously, while other actors
        // are hidden at once.
        this.OnPartyChanged();

        var newCenteredPartyId = centeredObject.GetComponent<PartySelectItem>().PartyId;
        this.CenterPartyId = newCenteredPartyId;

        this.PrepareAssetBundle().Done(() => {
            this.CreateCenteredParty(centeredObject);
        });

        this.HideMotionsWithoutCenteredParty(centeredObject);
    }

    void OnPartyChanged()
    {
        var partyId = loopableCarousel.CurrentItem.GetComponent<PartySelectItem>().PartyId;
        var party = SingletonMonoBehaviour<UserService>.Instance.PartyMap[partyId];

        if (stage.HasPlayCondition)
        {
            var condition = stage.PlayStageCondition;
            // Validation receives the party's units and the companion; on success the button is
            // enabled and no overlay is changed.
            PlayStageCondition.ValidateResult result = condition.ValidateParty(party.Units, companion);

            if (result.successed)
            {
                questStartButton.isEnabled = true;
                return;
            }

            questStartButton.isEnabled = false;
            var partySelectItem = loopableCarousel.CurrentItem.GetComponent<PartySelectItem>();

            // A series-id failure marks every party slot but leaves the companion slot alone.
            // Other failures mark exactly the units in failConditionUnits, including the helper at
            // index 5, and clear the rest.
            if (condition.HasSeriesIdCondition)
            {
                EnumerableExtensions.ForEachWithIndex(party.Units, (_, index) => {
                    partySelectItem.SetOverlayActive(index, true);
                });
            }
            else
            {
                var units = new List<Unit>(party.Units);
                units.Add(this.companion.HelperUnit);
                EnumerableExtensions.ForEachWithIndex(units, (unit, index) => {
                    var overlayActivated = result.failConditionUnits.Contains(unit);
                    partySelectItem.SetOverlayActive(index, overlayActivated);
                });
            }
        }
    }
    #endregion

    #region View Events

    /// <summary>
    /// Called when quest start button clicked
    /// </summary>
    public void OnQuestStartClick()
    {
        // Units are refetched first so the limit checks use current counts; stamina is checked
        // only when neither limit is exceeded.
        SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits().Done(() => {
            if (SingletonMonoBehaviour<UserService>.Instance.IsUnitListExceeded)
            {
                SelectPopup.UnitLimitAlertPopup();
            }
            else if (SingletonMonoBehaviour<UserService>.Instance.IsRegaliaListExceeded)
            {
                SelectPopup.RegaliaLimitAlertPopup();
            }
            else
            {
                if (HasEnoughStamina == false)
                {
                    // One choice pushes this page and opens the item list; the other asks to spend
                    // currency to cure stamina.
                    Action parallel = () =>
                    {
                        Page.stack.Push(Page.current);
                        Teardown();
                        ItemListPage.Show(ItemListPage.ItemCategory.Other);
                    };

                    Action confirm = () =>
                    {
                        var count = SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count;
                        var title = "体力回復";
                        var message = $"クエストを実行するAPが足りません。ルナストーンを{Wallet.CURE_AP_CONSUMPTION}個消費してAPを回復しますか？(現在の所持個数{count}個)";

                        Popup.Instance.Confirm(message, title).Done(() => CureStamina());
                    };

                    APConfirmationMessagePopUp.Show(parallel, confirm);
                }
                else
                {
                    QuestStart();
                }
            }
        });
    }

    void QuestStart()
    {
        // Game type 0 is used for this solo start, and the same value is recorded in the
        // challenging-quest entry.
        var gameTypeId = 0;
        // The party comes from the carousel's current item at click time, not from CenterPartyId.
        var partyId = loopableCarousel.CurrentItem.GetComponent<PartySelectItem>().PartyId;

        var request = QuestStartHelper.CreateRequest(gameTypeId, quest.Id, partyId, companion);
        var apiRequester = new API.Requester();
        apiRequester.Add(request).Done((res) => {
            var response = (API.QuestStartResponse)res;

            // Update from response
            QuestStartHelper.UpdateFromResponse(request, response);

            // Update ChallengingQuest
            var companionIds = new List<string>(1);
            companionIds.Add(this.companion.Id);
            var challengingQuest = ChallengingQuest.PrepareChallengingQuest(gameTypeId, quest.Id, partyId, companionIds);
            SingletonMonoBehaviour<UserService>.Instance.UpdateChallengingQuest(challengingQuest);

            this.SlideOutAll().Done(() =>
            {
                SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Tips);
                var nextSceneParams = QuestStartHelper.CreateSoloParameter(request, response);

                var controller = (MyPageController)SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController();
                // The scene switch waits for the slide-out, and the current controller must be a
                // MyPageController or the cast throws.
                controller.SwitchBattle(nextSceneParams);
            });
        }).Fail(res => Debug.Log(((API.ErrorResponse)res).Message));

        apiRequester.Start();
    }

    void CureStamina()
    {
        var apiRequester = new API.Requester();
        var request = new API.CureStaminaRequest();
        // Automatic error popups are off because the Fail handler shows its own and routes code
        // 1001 to the shop popup.
        apiRequester.IsUsingPopupWhenError = false;

        apiRequester.Add(request).Done((res) =>
        {
            var response = (API.CureStaminaResponse)res;
            // Both the general updates and the wallet are applied before the success message.
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Wallet);

            var message = "APを全回復しました。";
            var title = "AP回復";

            Popup.Instance.Message(message, title);
        }
        ).Fail((res) =>
        {
            var error = (API.ErrorResponse)res;
            if (error.Code == 1001)
            {
                SelectPopup.ShopPopup(error.Message);
            }
            else
            {
                Popup.Instance.Message(error.Message);
            }
        });

        apiRequester.Start();
    }
    #endregion

    #region Private Methods
    void CreateCenteredParty(GameObject centeredObject)
    {
        // Builds units for the card once its assets are ready, looking up the party by the card's
        // own id.
        var item = centeredObject.GetComponent<PartySelectItem>();
        var party = SingletonMonoBehaviour<UserService>.Instance.PartyMap[item.PartyId];

        item.PrepareUnits(party, companion);
    }

    void HideMotionsWithoutCenteredParty(GameObject centeredObject)
    {
        // Only the centered card shows its actors; every other card in the list manager has them
        // hidden.
        var list = itemListManager.ItemList;
        foreach (var item in list)
        {
            var partySelectItem = item.GetComponent<PartySelectItem>();

            if (item == centeredObject)
            {
                partySelectItem.ShowMotion();
            }
            else
            {
                partySelectItem.HideMotion();
            }
        }
    }
    #endregion
}
