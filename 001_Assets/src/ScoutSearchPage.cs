/*
 * Scout search form. Two popup lists choose the rank and play-style filters. OK sends a
 * GuildScoutListRequest and opens ScoutSearchListPage with each returned player wrapped in a
 * PlayerDetail.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;

public class ScoutSearchPage : ObservablePage
{
	public ScoutSearchPage() : base()
    {
    }

	protected override void PrepareOnce()
	{
		UseGuildHeader(false);
		UseGuildSubHeader("スカウト");
		UseRealmBackground(true);

		PreparePart();
		PrepareSearch();

		OnWillFetchResourceAsObservable().Subscribe(_ => {
			WillFetchResource();
		});
	}

	private void PreparePart()
	{
		GameObject part = base.transform.Find("ScoutSearch").gameObject;
		Func<float, Vector3> posX = x => this.transform.TransformPoint(new Vector3(x, 0f, 0f));
		this.AddPart(part, posX(1000f), posX(0f));
	}

	private void PrepareSearch()
	{
		var transform = base.transform.Find("ScoutSearch/Search");
		var rankSelect = transform.Find("Filter1/BG").GetComponent<UIPopupList>();
		var playStyleSelect = transform.Find("Filter2/BG").GetComponent<UIPopupList>();
		// A filter is sent as the position of the selected value in the popup's items, so the
		// third item gives 2. IndexOf returns -1 when the value is not among the items.
		Func<UIPopupList, int> getIndex = popupList => popupList.items.IndexOf(popupList.value);

		var executeButton = transform.Find("OK").GetComponent<UIButton>();
		executeButton.OnClickAsObservable().Subscribe(_ => {
			var request = new API.GuildScoutListRequest();
			request.Rank = getIndex(rankSelect);
			request.PlayStyle = getIndex(playStyleSelect);
			API.Requester.StartWith(request).Done(res => {
				var response = (res as API.GuildScoutListResponse);
				var nodeVariation = new Page.Anchor(0, -68, 0, 0);
				Page.GoToNextPage<ScoutSearchListPage>("Realm/Prefabs", "ScoutSearchListPanel", Page.manager.L2Object, nodeVariation, false).Subscribe(delegate(ScoutSearchListPage page)
				{
					page.Prepare(response.Players.Select(player => new PlayerDetail(player)).ToList<PlayerDetail>());
				});
			}).Fail(res => {
				var errorResponse = (API.ErrorResponse)res;
				// As in ScoutPage, code 1002 clears the cached guild and moves to the guild select
				// page. Other codes are ignored.
				if (errorResponse.Code == 1002) {
					SingletonMonoBehaviour<UserService>.Instance.Guild = null;
					Page.manager.PrepareGuildSelectPage();
				}
			});
		});
	}

	private void WillFetchResource()
	{
	}
}
