using System;
using System.Collections.Generic;
using API;

/// <summary>
/// クエスト開始の手続き(リクエスト作成・結果の反映・バトルへ渡すパラメータ).
/// </summary>
public static class QuestStartHelper
{
    public static readonly string QUEST_PROGRESS_DATA_KEY = "QuestProgressData";
    public static readonly int NOT_ENOUGH_LUNA_STONE_ERROR_CODE = 1001;

    /// <summary>
    /// クエスト開始リクエストを作る.
    /// </summary>
    public static QuestStartRequest CreateRequest(int gameTypeId, int questId, int partyId, Companion companion)
    {
        var request = new QuestStartRequest();
        request.GameType = gameTypeId;
        request.QuestId = questId;
        request.PartyId = partyId;
        request.IsEditor = false;
        request.CompanionIds = new List<object>();
        request.MultiUserIds = new List<object>();
        request.MultiUnitIds = new List<object>();
        request.MultiUserCount = 0;
        if (companion != null) {
            request.CompanionIds.Add(companion.Id);
            if (companion.HelperUnit != null) {
                request.CompanionUnitId = companion.HelperUnit.Id;
                request.CompanionUnitMasterId = companion.HelperUnit.MasterId;
            }
        }
        return request;
    }

    /// <summary>
    /// 開始の結果(スタミナなどの更新・状態異常のマスター・助っ人の利用時刻)をユーザー情報に反映する.
    /// </summary>
    public static void UpdateFromResponse(QuestStartRequest request, QuestStartResponse response)
    {
        var userService = SingletonMonoBehaviour<UserService>.Instance;
        userService.UpdateFromResponse(response.Updates);
        userService.UpdateAilments(response.Ailments);
        userService.Player.PartyId = request.PartyId;

        if (request.CompanionIds != null && request.CompanionIds.Count > 0) {
            var companion = Companion.Find((string)request.CompanionIds[0]);
            if (companion != null) {
                companion.HelpedAt = TimeTools.TimeAt(response.HelpedAt);
            }
        }
    }

    /// <summary>
    /// ソロのクエストをバトル(またはストーリー)へ渡すパラメータ. 中断再開のために開始情報を保存する.
    /// </summary>
    public static Dictionary<string, object> CreateSoloParameter(QuestStartRequest request, QuestStartResponse response)
    {
        var questProgressData = new SoloQuestProgressData(request, response);
        questProgressData.SaveQuestStartParameter();
        return ToControllerParameter(questProgressData);
    }

    /// <summary>
    /// チュートリアルのクエストのパラメータ. 終わると completion に結果が渡る.
    /// </summary>
    public static Dictionary<string, object> CreateTutorialParameter(QuestStartRequest request, QuestStartResponse response, Action<Dictionary<string, object>> completion)
    {
        var questProgressData = new TutorialQuestProgressData(request, response);
        questProgressData.onTutorialNext = completion;
        return ToControllerParameter(questProgressData);
    }

    public static Dictionary<string, object> ToControllerParameter(QuestProgressData questProgressData)
    {
        return new Dictionary<string, object> {
            { QUEST_PROGRESS_DATA_KEY, questProgressData },
        };
    }

    /// <summary>
    /// ギルドバトルの戦闘へ移る.
    /// </summary>
    public static void SwitchBattle(BattleStartRequest request, BattleStartResponse response)
    {
        var questProgressData = new GuildBattleProgressData(request, response);
        questProgressData.SaveQuestStartParameter();

        var loadingManager = SingletonMonoBehaviour<LoadingManager>.Instance;
        loadingManager.Show(LoadingType.Scene);
        AppController.SwitchController("BattleController", ToControllerParameter(questProgressData), _ => {
            loadingManager.Hide();
        });
    }

    /// <summary>
    /// 今のスタミナ(AP)でクエストを始められるか.
    /// </summary>
    public static bool HasEnoughStamina(QuestMasterDataResponse quest)
    {
        var userService = SingletonMonoBehaviour<UserService>.Instance;
        var stage = userService.StageMap[quest.StageId];
        int cost = SingletonMonoBehaviour<CampaignService>.Instance.ComputeCampaignAppliedCost(quest.Cost, stage.Area.Chapter.Type);
        return userService.Player.CurrentStamina >= cost;
    }

    /// <summary>
    /// ルナストーンでスタミナ(AP)を回復するか確かめて、回復する.
    /// </summary>
    public static void ConfirmCureStamina(QuestSelectPage page)
    {
        var count = SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count;
        var title = "体力回復";
        var message = string.Format("クエストを実行するAPが足りません。ルナストーンを{0}個消費してAPを回復しますか？(現在の所持個数{1}個)", Wallet.CURE_AP_CONSUMPTION, count);
        Popup.Instance.Confirm(message, title).Done(() => CureStamina());
    }

    static void CureStamina()
    {
        var requester = new Requester();
        requester.IsUsingPopupWhenError = false;
        requester.Add(new CureStaminaRequest()).Done(res => {
            var response = (CureStaminaResponse)res;
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Wallet);
            Popup.Instance.Message("APを全回復しました。", "AP回復");
        }).Fail(res => {
            var error = (ErrorResponse)res;
            if (error.Code == NOT_ENOUGH_LUNA_STONE_ERROR_CODE) {
                SelectPopup.ShopPopup(error.Message);
            } else {
                Popup.Instance.Message(error.Message);
            }
        });
        requester.Start();
    }
}
