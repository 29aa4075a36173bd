using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

// クエスト開始の手続き（リクエスト作成、レスポンスの反映、バトルへ渡すパラメータ、AP確認と回復）
public static class QuestStartHelper
{
	/// <summary>
	/// クエスト開始リクエスト。助っ人がいれば、そのIDとユニットを付ける。
	/// </summary>
	public static API.QuestStartRequest CreateRequest(int gameType, int questId, int partyId, Companion companion)
	{
		var request = new API.QuestStartRequest();
		request.GameType = gameType;
		request.QuestId = questId;
		request.PartyId = partyId;
		if (companion != null)
		{
			request.CompanionIds.Add(companion.Id);
			if (companion.HelperUnit != null)
			{
				request.CompanionUnitId = companion.HelperUnit.Id;
				request.CompanionUnitMasterId = companion.HelperUnit.MasterId;
			}
		}
		return request;
	}

	/// <summary>
	/// 開始時の更新（AP消費など）と状態異常をユーザー情報に反映する。
	/// </summary>
	public static void UpdateFromResponse(API.QuestStartRequest request, API.QuestStartResponse response)
	{
		var userService = SingletonMonoBehaviour<UserService>.Instance;
		if (response.Updates != null)
		{
			userService.UpdateFromResponse(response.Updates);
		}
		if (response.Ailments != null)
		{
			userService.UpdateAilments(response.Ailments);
		}
	}

	/// <summary>
	/// ソロクエストのバトルへ渡すパラメータ。再開に備えて開始情報を保存する。
	/// </summary>
	public static Dictionary<string, object> CreateSoloParameter(API.QuestStartRequest request, API.QuestStartResponse response)
	{
		var data = new SoloQuestProgressData(request, response);
		data.SaveQuestStartParameter();
		return ToControllerParameter(data);
	}

	/// <summary>
	/// チュートリアルのバトルへ渡すパラメータ。バトルが終わるとcompletionが呼ばれる。
	/// </summary>
	public static Dictionary<string, object> CreateTutorialParameter(API.QuestStartRequest request, API.QuestStartResponse response, Action<Dictionary<string, object>> completion)
	{
		var data = new TutorialQuestProgressData(request, response);
		data.onTutorialNext = completion;
		return ToControllerParameter(data);
	}

	/// <summary>
	/// コントローラ（ストーリー・バトル）へ渡すパラメータ。
	/// </summary>
	public static Dictionary<string, object> ToControllerParameter(QuestProgressData data)
	{
		return new Dictionary<string, object>
		{
			{ QuestStartKey.QuestProgressData, data },
		};
	}

	/// <summary>
	/// ギルド対抗戦の拠点バトルを始める（ギルド対抗戦の画面からバトルへ）。
	/// </summary>
	public static void SwitchBattle(API.BattleStartRequest request, API.BattleStartResponse response)
	{
		var data = new GuildBattleProgressData(request, response);
		data.SaveQuestStartParameter();
		var parameter = ToControllerParameter(data);

		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		var controller = data.Story != null ? "StoryController" : "BattleController";
		AppController.SwitchController(controller, parameter, _ =>
		{
			SingletonMonoBehaviour<BackgroundManager>.Instance.Hide(false);
			SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
			Page.Initalize();
			SceneManager.UnloadScene("GuildBattle");
		});
	}

	/// <summary>
	/// クエストに必要なAP（キャンペーン適用後）が足りているか。
	/// </summary>
	public static bool HasEnoughStamina(API.QuestMasterDataResponse quest)
	{
		var userService = SingletonMonoBehaviour<UserService>.Instance;
		var stage = userService.StageMap[quest.StageId];
		int cost = SingletonMonoBehaviour<CampaignService>.Instance.ComputeCampaignAppliedCost(quest.Cost, stage.Area.Chapter.Type);
		return userService.Player.CurrentStamina >= cost;
	}

	/// <summary>
	/// APが足りない時の確認。アイテムで回復するか、ルナストーンで全回復するかを選ばせる。
	/// </summary>
	public static void ConfirmCureStamina(Page page)
	{
		Action parallel = () =>
		{
			Page.stack.Push(Page.current);
			page.Teardown();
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

	static void CureStamina()
	{
		var requester = new API.Requester();
		requester.IsUsingPopupWhenError = false;

		requester.Add(new API.CureStaminaRequest()).Done(res =>
		{
			var response = (API.CureStaminaResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Wallet);

			Popup.Instance.Message("APを全回復しました。", "AP回復");
		}).Fail(res =>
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

		requester.Start();
	}
}
