/*
 * Runs the gacha result sequence for a GachaParameter. Prepare turns the response results into
 * GachaResult objects and splits off the first one for the animation facade. It queues asset
 * bundles for drawn units and items, fetches them and plays the animation. 0.3 seconds later it
 * tears down, unlocks input and passes the results to the current GachaController to return to
 * MyPage.
 */
using System;
using System.Collections.Generic;
using GameKit;
using UniLinq;
using UniRx;
using UnityEngine;

/// <summary>
/// ガシャマネージャー
/// </summary>
public class GachaManager : MyPageManager
{
	// =====================================================================================
	#region Public Methods

	/// <summary>
	/// 準備を行います
	/// </summary>
	/// <param name="parameter">パラメータ</param>
	public void Prepare(GachaParameter parameter)
	{
		Page.manager = this;
		BackgroundManager.Instance.Show("MyPage/ScoutPageBG", false, true, false, 98.0F);

        var response = parameter.GachaResponse;

		List<GachaResult> gachaResults = GachaResult.CreateFromResponses(response.Results);

		// Requires at least one result; an empty list throws here.
		GachaResult firstResult = gachaResults[0];
		List<GachaResult> exceptingFirstResults = new List<GachaResult>(gachaResults);
		exceptingFirstResults.RemoveAt(0);

		bool playGradeUpAnimation = parameter.PlayGradeUpAnimation;

		var gachaAnimationParameter = new GachaAnimationFacade.Parameter(parameter.Gacha, firstResult, exceptingFirstResults, playGradeUpAnimation);
		GachaAnimationFacade gachaAnimationFacade = new GachaAnimationFacade(gachaAnimationParameter);

		// 排出したユニットで背景・キャラ情報をダウンロードする
		var unitMasterIdList = gachaResults.Where(result => result.IsUnit).Select(result => result.MasterId).Distinct();
		var itemResults = gachaResults.Where(result => result.IsItem).ToList();
		foreach (var unitMasterId in unitMasterIdList)
		{
			// First throws if UnitMap holds no unit with this master id, so drawn units must
			// already be in UnitMap.
			var unit = UserService.Instance.UnitMap.Values.First(_unit => _unit.MasterId == unitMasterId);

			ResourceService.Instance.WillFetch(unit.IllustAssetBundlePath);

			// Rarity 5 or above also fetches the grade-up bundle; rarity 4 fetches only the
			// illustration.
			if (unit.Master.RarityId >= 5)
			{
				ResourceService.Instance.WillFetch(unit.GachaUpAssetBundlePath);
			}
		}

		foreach (var itemResult in itemResults)
		{
			var itemMaster = itemResult.Response.ItemGachaResult.ItemMaster;
			Item.WillFetchAssetBundle((ItemType)itemMaster.TypeId, itemMaster.ChildMasterId, (Dictionary<string, object>)itemMaster.Params);
		}

		gachaAnimationFacade.FetchAssetBundles();

		ResourceService.Instance.Fetch().Done(() =>
		{
			// The background is shown again after the fetch, repeating the call at 436.
			BackgroundManager.Instance.Show("MyPage/ScoutPageBG", false, true, false, 98.0F);

			CallCategoryPage.PlayGachaAnimation(gachaAnimationFacade).Subscribe(_ =>
			{
				Observable.Timer(TimeSpan.FromSeconds (0.3))
					.Subscribe (l => {
						gachaAnimationFacade.Teardown();
						InvisibleOverlay.Instance.Hide();
						BackKeyService.Instance.Unlock(BackKeyLayer.Default);
						// The current controller must be a GachaController, or this cast throws.
						var currentController = (GachaController)LocateService.Instance.GetCurrentController();
						currentController.SwitchMyPage(gachaResults);
					}); 
			});
		});
	}

	/// <summary>
	/// 片付けを行います
	/// </summary>
	public void Teardown()
	{
	}

	#endregion
}
