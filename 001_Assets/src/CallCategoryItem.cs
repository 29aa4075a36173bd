/*
 * Fills one gacha category entry. It shows the banner, the free-point counter, the lineup button
 * and a sale end-time badge, then assigns each gacha to the left, right or center button by its
 * position type. Prepare must receive the interface and badge list before anything is shown. The
 * lineup button requests the first gacha's details, then pushes and tears down the current
 * CallCategoryPage before opening the detail panel.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class CallCategoryItem : MonoBehaviour
{
	[SerializeField] private UI2DSprite bannerSprite;
	[SerializeField] private CallCategoryItemButton leftButton;
	[SerializeField] private CallCategoryItemButton rightButton;
	[SerializeField] private CallCategoryItemButton centerButton;
	[SerializeField] private UILabel callPointLabel;
	[SerializeField] private UIButton lineupButton;
	[SerializeField] private UISprite saleSprite;
	[SerializeField] private UILabel saleLabel;

	private GachaInterface gachaInterface;
	private List<API.GachaBadgeInfoResponse> badgeInfoResponses;

	public void Prepare(GachaInterface _gachaInterface, List<API.GachaBadgeInfoResponse> _badgeInfoResponses)
	{
		gachaInterface = _gachaInterface;
		badgeInfoResponses = _badgeInfoResponses;
		Prepare();
	}

	private void Prepare()
	{
		PrepareCategoryInterface();

		// All buttons start hidden; PrepareButtons then prepares only those whose position appears
		// in GachaList.
		HideAllButtons();

		foreach (Gacha gacha in gachaInterface.GachaList)
		{
			PrepareButtons(gacha);
		}
	}

	private void PrepareButtons(Gacha gacha)
	{
		switch (gacha.PositionType)
		{
			case GachaPositionType.Left:
				leftButton.Prepare(gacha);
				break;
			case GachaPositionType.Right:
				rightButton.Prepare(gacha);
				break;
			case GachaPositionType.Center:
				centerButton.Prepare(gacha);
				break;
			// A Normal gacha is prepared on both the left and the right button.
			case GachaPositionType.Normal:
				leftButton.Prepare(gacha);
				rightButton.Prepare(gacha);
				break;
		}
	}

	public void HideAllButtons()
	{
		leftButton.gameObject.SetActive(false);
		rightButton.gameObject.SetActive(false);
		centerButton.gameObject.SetActive(false);
	}

	private void PrepareCategoryInterface()
	{
		callPointLabel.gameObject.SetActive(gachaInterface.IsFree);
		if (gachaInterface.IsFree)
		{
			callPointLabel.text = SingletonMonoBehaviour<UserService>.Instance.Player.FreeGachaPoint.NumberWithDelimiter();
		}

		// The lineup button is shown only for categories that are neither free nor ticket-linked.
		lineupButton.gameObject.gameObject.SetActive(!gachaInterface.IsFree && !gachaInterface.IsTicketLink);
		// The handler uses the first gacha in the list; First() throws if GachaList is empty.
		lineupButton.SetOnClick(() => OnClickDetailButton(gachaInterface.GachaList.First()));

		bannerSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gachaInterface.BannerPath);

		var endAt = gachaInterface.ComputeEndAtBadge(badgeInfoResponses);
		// TimeTools.Default means no badge applies; otherwise the label shows the end time as
		// month, day, hour and minute.
		if (endAt != TimeTools.Default)
		{
			saleSprite.gameObject.SetActive(true);
			saleLabel.text = endAt.ToString("M月d日 H時m分まで");
		}
		else
		{
			saleSprite.gameObject.SetActive(false);
		}
	}

	private void OnClickDetailButton(Gacha gacha)
	{
		// The click does nothing unless the current page is a CallCategoryPage.
		if (!(Page.current is CallCategoryPage))
		{
			return;
		}
		CallCategoryPage currentPage = (CallCategoryPage)Page.current;

		var req = new API.GachaDetailRequest();
		req.Id = gacha.Id;
		API.Requester.StartWith(req).Done(res =>
		{
			// On success, the current page is pushed onto the stack and torn down before the
			// detail panel is built and filled from the response.
			currentPage.InitializeForPageTransition();
			Page.stack.Push(currentPage);
			currentPage.Teardown();
			var tAnchor = new Page.Anchor(0, 0, 0, 0);
			Transform t = Page.PreparePrefab("Scout/Prefabs", "CallDetailPanel", Page.manager.L2Object, tAnchor, false);
			var Callpage = t.GetComponent<CallDetailPage>();
			Callpage.Prepare(res as API.GachaDetailResponse);
		});
	}
}
