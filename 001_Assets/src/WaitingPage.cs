/*
 * A page for registering as waiting to be scouted: Prepare shows headers, enables the page, adds
 * the Waiting part and slides in, and OnWaitingTap sends the selected play style as a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaitingPage : Page
{
	public WaitingPage()
	{

	}

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		UseSubFooter();
		UseSubHeader("ギルド");

		Enable();

		PreparePart();

		Prepared();

		SlideInAll().Done(delegate
			{
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
	}

	public override void Teardown()
	{
		SlideOutAll().Done(delegate
			{
				Disable();
			});
	}

	private void PreparePart()
	{
		var waiting = base.transform.Find("Waiting").gameObject;
		// Maps a local x offset, at y 0, to a world point.
		Func<float, Vector3> transformPoint = (x) => base.transform.TransformPoint(new Vector3(x, 0f, 0f));

		AddPart(waiting,
			transformPoint(1000f),
			transformPoint(0f)
		);
	}

	public void OnWaitingTap()
	{
		var search = base.transform.Find("Waiting/Search");
		var popupList = search.Find("PlayStyle/BG").GetComponent<UIPopupList>();
		Func<UIPopupList, int> selectedIndex = (popup) => popup.items.IndexOf(popup.value);

		var req = new API.Requester();
		var api = new API.WaitingUserRequest();
		// The selected item's index picks the map entry at the same position, e.g. the third item
		// gives the third key; a value missing from items gives -1, and ElementAt then throws.
		api.PlayStyleId = (int)UniLinq.Enumerable.ElementAt<KeyValuePair<Guild.PlayStyle, string>>(Guild.PlayStyleDisplayStringMap, selectedIndex(popupList)).Key;
		req.Add(api).Done(res =>
			{
				Popup.Instance.Message("スカウト待ちに登録しました");
			}).Fail(res =>
				{
					Popup.Instance.Message("スカウト待ちに失敗しました");
				});

		// Handlers are attached before the request starts; each outcome only shows a message.
		req.Start();
	}
}
