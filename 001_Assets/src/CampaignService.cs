using System;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// 開催中のキャンペーン（クエスト・育成）. マイページにいる間、一定時間ごとに取り直す.
/// </summary>
public class CampaignService : SingletonMonoBehaviour<CampaignService> {
	static readonly TimeSpan UPDATE_INTERVAL = TimeSpan.FromMinutes(5);

	List<QuestCampaign> questCampaigns = new List<QuestCampaign>();
	List<TrainingCampaign> trainingCampaigns = new List<TrainingCampaign>();
	IDisposable subscription;

	/// <summary>
	/// キャンペーン一覧を取り、以後は定期的に取り直す.
	/// </summary>
	public Promise StartSubscribe() {
		StopSubscribe();
		subscription = Observable.Interval(UPDATE_INTERVAL).Subscribe(_ => Fetch(LoadingManager.Param.None));
		return Fetch(LoadingManager.Param.Default);
	}

	public void StopSubscribe() {
		if (subscription != null) {
			subscription.Dispose();
			subscription = null;
		}
	}

	Promise Fetch(LoadingManager.Param loadingParam) {
		var requester = new API.Requester();
		requester.LoadingParam = loadingParam;
		requester.IsUsingPopupWhenError = false;
		requester.Add(new API.CampaignListRequest()).Done(res => {
			var response = (API.CampaignListResponse)res;
			questCampaigns = QuestCampaign.Create(response.QuestCampaigns);
			trainingCampaigns = TrainingCampaign.Create(response.TrainingCampaigns);
		});
		return requester.Start();
	}

	/// <summary>
	/// 章の種類に効く、開催中のクエストキャンペーン.
	/// </summary>
	public List<QuestCampaign> GetValidQuestCampaigns(ChapterType chapterType) {
		return questCampaigns
			.Where(campaign => campaign.IsEnable)
			.Where(campaign => campaign.TargetQuestTypes != null && campaign.TargetQuestTypes.Contains(chapterType))
			.ToList();
	}

	/// <summary>
	/// キャンペーンを反映した消費スタミナ（スタミナ半分キャンペーンなら切り上げで半分）.
	/// </summary>
	public int ComputeCampaignAppliedCost(int cost, ChapterType chapterType) {
		bool isHalf = GetValidQuestCampaigns(chapterType).Any(campaign => campaign.Type == QuestCampaignType.HalfConsumeStamina);
		return isHalf ? Mathf.CeilToInt(cost / 2f) : cost;
	}

	/// <summary>
	/// マイページに出す開催中のクエストキャンペーン（無ければnull）.
	/// </summary>
	public QuestCampaign ChoiceQuestCampaign() {
		return questCampaigns.Where(campaign => campaign.IsEnable).OrderBy(campaign => campaign.EndAt).FirstOrDefault();
	}

	/// <summary>
	/// マイページに出す開催中の育成キャンペーン（無ければnull）.
	/// </summary>
	public TrainingCampaign ChoiceTrainingCampaign() {
		return trainingCampaigns.Where(campaign => campaign.IsEnable).OrderBy(campaign => campaign.EndAt).FirstOrDefault();
	}

	protected override void OnDestroy() {
		StopSubscribe();
		base.OnDestroy();
	}
}
