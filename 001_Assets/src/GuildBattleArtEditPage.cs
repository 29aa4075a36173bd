/*
 * Drives a guild-battle art editing screen: Prepare either saves pending edits through
 * SaveGuildBattleArt or calls FetchGuildBattleArt, then builds the defence-art rows and the
 * shared-art slot rows from the user service's art map. The setup order is fixed: PrepareCache
 * picks the panel and pads selectedArtIdList with DUMMY, PreparePart runs, PrepareArtMap fills the
 * maps, and both row lists are built once asset bundles are ready. Tapping a row copies artMap,
 * baseArtIdList, selectedArtIdList and the tapped index into ChangeablePage's static fields and
 * opens a unit list page. When the page is prepared again with isEdited set, those same static
 * fields are sent to the server before the rows are rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using API;

public class GuildBattleArtEditPage : GuildBattleArtEditPageBase
{
	/// <summary>
	/// Static, so the flag outlives the page instance. Prepare reads it to choose between saving
	/// and fetching. Teardown, SaveGuildBattleArt and both row tap handlers clear it.
	/// </summary>
	public static bool isEdited = false;
	/// <summary>
	/// Prepare disposes any previous instance and creates a new one on every call, and OnDestroy
	/// disposes the last one.
	/// </summary>
	private CompositeDisposable eventResources;

	private Transform selectedArtInfoTransform;
	private Transform overlaySelectedArtInfoTransform;
	private GameObject artEditPrefab;
	private GameObject artSelectPrefab;
	private Transform scrollViewTransform;
	private Transform scrollViewBarTransform;
	private Transform artInfoTransform;
	private Transform overlayBaseTransform;
    private Transform overlayBaseCautionTransform;
	private Transform settingCaution;
	private Transform selectedArtMasterTransform;
	private Transform selectedArtOtherTransform;

	// 現在のギルドの防衛アート編成
	// ArtMap[ラインID] = GuildBattleArt
	private Dictionary<int, GuildBattleArt> artMap = new Dictionary<int, GuildBattleArt>();

	// 現在のギルドの反撃アート編成
	// ArtList[自分のユーザーID] = GuildBattleArt
	private Dictionary<string, GuildBattleArt> selectedArtMap = new Dictionary<string, GuildBattleArt>();

	/// <summary>
	/// Holds the unit ids of the arts placed on defence lines. PrepareArtMap rebuilds it, and the
	/// defence-row tap handler passes the same list to the change page.
	/// </summary>
	private List<string> baseArtIdList = new List<string>();

	/// <summary>
	/// Holds one entry per slot, maxSelectedArt entries in all, with DUMMY marking an empty slot.
	/// For example, a master with a limit of 3 who has one art selected gets [unitId, DUMMY,
	/// DUMMY].
	/// </summary>
	private List<string> selectedArtIdList = new List<string>();

	/// <summary>
	/// Marks an empty slot, and is also passed as beforeUnitId when the tapped row has no art.
	/// CreateChoicedUnitIdList drops it before sending.
	/// </summary>
	private static string DUMMY = "dummy";

	GameObject subFooter;
	GameObject sharedArtListButton;

	/// <summary>
	/// The slot count depends on the player's role: masters get MAX_MASTER_ART_SHARE_COUNT and
	/// everyone else gets MAX_ART_SHARE_COUNT.
	/// </summary>
	private int maxSelectedArt
	{
		get
		{
			if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsMaster)
			{
				return Guild.MAX_MASTER_ART_SHARE_COUNT;
			}
			else
			{
				return Guild.MAX_ART_SHARE_COUNT;
			}
		}
	}

	/// <summary>
	/// Loaded from Resources on first access and cached after that. PrepareArtList uses its
	/// BoxCollider height as the row spacing.
	/// </summary>
	public GameObject ArtEditPrefab
	{
		get
		{
			if (artEditPrefab == null)
			{
				artEditPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBattleArtEditItem");
			}
			return artEditPrefab;
		}
	}

	public GameObject ArtSelectPrefab
	{
		get
		{
			if (artSelectPrefab == null)
			{
				artSelectPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBattleArtSelectItem");
			}
			return artSelectPrefab;
		}
	}

	/// <summary>
	/// Looked up by path on first use and cached. If Find returns null, the lookup is simply
	/// repeated on the next access; the getters below follow the same pattern.
	/// </summary>
	public Transform ScrollViewTransform
	{
		get
		{
			if (scrollViewTransform == null)
			{
				scrollViewTransform = transform.Find("ArtEditPanel/Scroll View");
			}
			return scrollViewTransform;
		}
	}

	public Transform ScrollViewBarTransform
	{
		get
		{
			if (scrollViewBarTransform == null)
			{
				scrollViewBarTransform = transform.Find("ArtEditPanel/Scroll Bar");
			}
			return scrollViewBarTransform;
		}
	}

	public Transform ArtInfoTransform
	{
		get
		{
			if (artInfoTransform == null)
			{
				artInfoTransform = ScrollViewTransform.Find("Content/ArtInfo");
			}
			return artInfoTransform;
		}
	}

	public Transform OverlayBaseTransform
	{
		get
		{
			if (overlayBaseTransform == null)
			{
				overlayBaseTransform = ArtInfoTransform.Find("overlay");
			}
			return overlayBaseTransform;
		}
	}

    public Transform OverlayBaseCautionTransform
    {
        get
        {
            if (overlayBaseCautionTransform == null)
            {
                overlayBaseCautionTransform = ArtInfoTransform.Find("Caution");
            }
            return overlayBaseCautionTransform;
        }
    }

    public Transform SettingCaution
	{
		get
		{
			if (settingCaution == null)
			{
				settingCaution = ArtInfoTransform.Find("CautionLabel");
			}
			return settingCaution;
		}
	}

	public Transform SelectedArtMasterTransform
	{
		get
		{
			if (selectedArtMasterTransform == null)
			{
				selectedArtMasterTransform = ScrollViewTransform.Find("Content/SelectedArtInfoMaster");
			}
			return selectedArtMasterTransform;
		}
	}

	public Transform SelectedArtOtherTransform
	{
		get
		{
			if (selectedArtOtherTransform == null)
			{
				selectedArtOtherTransform = ScrollViewTransform.Find("Content/SelectedArtInfoOther");
			}
			return selectedArtOtherTransform;
		}
	}

	/// <summary>
	/// The failure path destroys the list button, clears isEdited and calls Prepare again. That
	/// second call takes the fetch branch and creates one fresh button.
	/// </summary>
	public override void Prepare()
	{
		UseGuildHeader(false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseBackground("Mypage/GuildCategoryBG_1");
		UseGuildSubHeader("防衛アート設定");
		PrepareSharedArtListButton();

		if (eventResources != null)
		{
			eventResources.Dispose();
		}
		eventResources = new CompositeDisposable();

		// PrepareCache must run before PrepareArtMap, because PrepareArtMap writes into
		// selectedArtIdList by index and needs the DUMMY padding to exist.
		if (isEdited)
		{
			SaveGuildBattleArt()
			.Done(() =>
			{
				PrepareCache();

				PreparePart();

				PrepareArtMap();

				PrepareAssetBundle().Done(() =>
				{
					Prepared();
					Enable();
					PrepareArtList();
					PrepareSelectedArtList();
					SlideInAll().Done(() => SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this));
				});
			})
			.Fail(() =>
			{
				isEdited = false;
				DestoryArtListButton();
				Prepare();
			});
		}
		else
		{
			FetchGuildBattleArt().Done(() =>
			{
				PrepareCache();

				PreparePart();

				PrepareArtMap();

				PrepareAssetBundle().Done(() =>
				{
					Prepared();
					Enable();
					PrepareArtList();
					PrepareSelectedArtList();
					// Only the fetch branch resets the scroll view to its start position; the save
					// branch leaves it as it is.
					ScrollViewTransform.GetComponent<UIScrollView>().ResetPosition();
					SlideInAll().Done(() => SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this));
				});
			});
		}

		// Runs right away, without waiting for the save or fetch to finish.
		IndividualTutorialData.CheckPrefsAndShowStill(
			IndividualTutorialData.HashKey.RealmTutorial5,
			TutorialMessageId.RealmTutorial5
		);
	}

	/// <summary>
	/// A new button is instantiated on every Prepare call. It is parented to the object found
	/// globally as SubFooterPanel/SubFooter and anchored there with fixed offsets.
	/// </summary>
	private void PrepareSharedArtListButton()
	{
		var res = Resources.Load("Common/Prefabs/SubFooterListButton");
		subFooter = GameObject.Find("SubFooterPanel/SubFooter");
		sharedArtListButton = GameObject.Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
		sharedArtListButton.transform.SetParent(subFooter.transform, false);
		var widget = sharedArtListButton.GetComponent<UIWidget>();
		widget.SetAnchor(subFooter, 1f, -208, 0.5f, 34, 1f, -4, 1f, -10);

		var button = sharedArtListButton.transform.Find("Button");
		var label = button.FindComponent<UILabel>("Label");
		label.text = "共有アート一覧";
		var uiButton = sharedArtListButton.GetComponentInChildren<UIButton>();
		uiButton.SetOnClick(() =>
		{
			OnSharedArtListTap();
		});
	}

	private void DestoryArtListButton()
	{
		if (sharedArtListButton != null)
		{
			Destroy(sharedArtListButton);
		}
	}

	/// <summary>
	/// Page switching starts only after the guild member fetch succeeds. The current page is pushed
	/// onto the page stack and torn down, then the shared list panel is created and given this page
	/// as a reference.
	/// </summary>
	public void OnSharedArtListTap()
	{
		var guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
		guild.FetchGuildMembers()
		.Done(() =>
		{
			Page.stack.Push(Page.current);
			Page.current.Teardown();
			var anchor = new Page.Anchor(0, -68);
			Transform sharedArtListPanel = Page.PreparePrefab("Realm/Prefabs", "SharedArtListPanel", Page.manager.L2Object, anchor);
			var script = sharedArtListPanel.GetComponent<SharedArtListPage>();
			script.Prepare(guild, this);
		});
	}

	/// <summary>
	/// An art that is both selected and chosen by the player goes into both maps. Line ids with no
	/// art are then filled with null, so artMap[i] in PrepareArtList and SetArtChangeButton finds
	/// every key from 1 to MAX_BASE_ART_COUNT.
	/// </summary>
	private void PrepareArtMap()
	{
		artMap.Clear();
		selectedArtMap.Clear();
		baseArtIdList.Clear();
		// artidが入っているのが気に食わんので作り変える…。
		var tempArtList = SingletonMonoBehaviour<UserService>.Instance.GuildBattleArtMap;
		int i = 0;
		foreach (var item in tempArtList.Values)
		{
			if (item.IsSelected)
			{
				artMap[item.BaseId] = item;
				baseArtIdList.Add(item.UnitId);
			}

			if (item.IsSelectedByMe)
			{
				selectedArtMap[item.UnitId] = item;
				// Writes by position rather than appending, which depends on PrepareCache having
				// already padded the list to maxSelectedArt entries.
				selectedArtIdList[i] = item.UnitId;
				i++;
			}
		}

		// nullの奴を入れる
		for (int j = 1; j <= Guild.MAX_BASE_ART_COUNT; j++)
		{
			if (!artMap.ContainsKey(j))
			{
				artMap[j] = null;
			}
		}
	}

	/// <summary>
	/// Masters see the master panel with scrolling and the scroll bar enabled. Everyone else sees
	/// the other panel with scrolling turned off.
	/// </summary>
	private void PrepareCache()
	{
		// 管理者のなら反撃アート編成もできる
		if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsMaster)
		{
			selectedArtInfoTransform = SelectedArtMasterTransform;
			SelectedArtMasterTransform.gameObject.SetActive(true);
			SelectedArtOtherTransform.gameObject.SetActive(false);
			ScrollViewTransform.GetComponent<UIScrollView>().enabled = true;
			ScrollViewBarTransform.gameObject.SetActive(true);
		}
		else
		{
			selectedArtInfoTransform = SelectedArtOtherTransform;
			SelectedArtMasterTransform.gameObject.SetActive(false);
			SelectedArtOtherTransform.gameObject.SetActive(true);
			ScrollViewTransform.GetComponent<UIScrollView>().enabled = false;
			ScrollViewBarTransform.gameObject.SetActive(false);
		}
		overlaySelectedArtInfoTransform = selectedArtInfoTransform.Find("OverlayPanel");

		selectedArtIdList.Clear();
		for (int i = 0; i < maxSelectedArt; i++)
		{
			selectedArtIdList.Add(DUMMY);
		}
	}

	/// <summary>
	/// The button is destroyed at once, while Disable and the isEdited reset wait until the
	/// slide-out animation completes.
	/// </summary>
	public override void Teardown()
	{
		DestoryArtListButton();
		SlideOutAll().Done( () =>
		{
			Disable();
			isEdited = false;
		});
	}

	/// <summary>
	/// Rows are children named by line number, found by that name or else taken from the object
	/// pool. Each new row is placed one collider height below the previous one; with a height of
	/// 100, rows 1 to 3 sit at 0, -100 and -200. Reused rows keep their existing position.
	/// </summary>
	private void PrepareArtList()
	{
		float height = 0f;
		Transform baseTrasform = ArtInfoTransform.Find("ArtList");
		float artInfoHeight = ArtEditPrefab.GetComponent<BoxCollider>().size.y;
		for (int i = 1; i <= Guild.MAX_BASE_ART_COUNT; i++)
		{
			Vector3 artInfoOffset = new Vector3(0, height);
			Transform artInfo = baseTrasform.Find(i.ToString());
			GameObject artInfoObject = null;
			if (artInfo == null)
			{
				artInfoObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(ArtEditPrefab, baseTrasform, artInfoOffset);
				artInfoObject.name = i.ToString();
			}
			else
			{
				artInfoObject = artInfo.gameObject;
			}

			GuildBattleArtEditItem item = artInfoObject.GetComponent<GuildBattleArtEditItem>();
			item.Prepare(artMap[i], i);

			// お前ギルド員じゃないだろ、管理者以上なら編集だろ
			if (!(SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsNormal)
				&& SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
			{
				SetArtChangeButton(item.GetComponent<UIButton>(), i);
			}

			height += -artInfoHeight;
		}

		// ギルド員なら設定できないし、管理者以上なら編集できるはず
		if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsNormal)
		{
			OverlayBaseCautionTransform.gameObject.SetActive(false);
            OverlayBaseTransform.gameObject.SetActive(true);
		}
		else if (!SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
		{
			OverlayBaseCautionTransform.gameObject.SetActive(true);
            OverlayBaseTransform.gameObject.SetActive(true);
			SettingCaution.GetComponent<UIWidget>().depth = 1;
		}
		else
		{
			OverlayBaseCautionTransform.gameObject.SetActive(false);
            OverlayBaseTransform.gameObject.SetActive(false);
		}
	}

	private void PrepareSelectedArtList()
	{
		float height = 0f;
		Transform baseTrasform = selectedArtInfoTransform.Find("ArtList");
		float artInfoHeight = ArtSelectPrefab.GetComponent<BoxCollider>().size.y;
		for (int i = 0; i < maxSelectedArt; i++)
		{
			Vector3 artInfoOffset = new Vector3(0, height);
			Transform artInfo = baseTrasform.Find((i + 1).ToString());
			GameObject artInfoObject = null;
			if (artInfo == null)
			{
				artInfoObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(ArtSelectPrefab, baseTrasform, artInfoOffset);
				artInfoObject.name = (i + 1).ToString();
			}
			else
			{
				artInfoObject = artInfo.gameObject;
			}

			GuildBattleArtEditItem item = artInfoObject.GetComponent<GuildBattleArtEditItem>();
			var artId = selectedArtIdList[i];
			if (selectedArtMap.ContainsKey(artId))
			{
				var art = selectedArtMap[artId];
				item.Prepare(art, 0);
				// 編集可能なら変更ボタンを設定
				if (SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
				{
					SetSelectedArtChangeButton(item.GetComponent<UIButton>(), art, i);
				}
			}
			else
			{
				item.Prepare(null, 0);
				// 編集可能なら変更ボタンを設定
				if (SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
				{
					SetSelectedArtChangeButton(item.GetComponent<UIButton>(), null, i);
				}
			}

			height += -artInfoHeight;
		}

		overlaySelectedArtInfoTransform.gameObject.SetActive(!SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit);
	}

	/// <summary>
	/// The index is captured in the closure, but artMap is read at tap time. The change page is
	/// handed the very same dictionary and list objects, not copies.
	/// </summary>
	private void SetArtChangeButton(UIButton button, int index)
	{
		button.SetOnClick(() =>
		{
			isEdited = false;
			PartyEditPage.editMode = PartyEditPage.EditMode.SINGLE;
			ChangeablePage.singlePartyChange.beforeUnitId = artMap[index] != null ? artMap[index].UnitId : DUMMY;
			ChangeablePage.guildBattleArtChange.baseArtList = artMap;
			ChangeablePage.guildBattleArtChange.baseIndex = index;
			ChangeablePage.guildBattleArtChange.baseArtIdList = baseArtIdList;
			ChangeablePage.guildBattleArtChange.currentArt = artMap[index];
			ChangeablePage.guildBattleArtChange.selectedArtIdList = selectedArtIdList;
			ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.GUILD_BATTLE_ART_EDIT);
		});
	}

	/// <summary>
	/// Setting baseIndex to 0 is what makes CreateBaseArtsData return an empty list, so a save
	/// after this tap sends no defence-line change.
	/// </summary>
	private void SetSelectedArtChangeButton(UIButton button, GuildBattleArt art, int index)
	{
		button.SetOnClick(() =>
		{
			isEdited = false;
			PartyEditPage.editMode = PartyEditPage.EditMode.SINGLE;
			ChangeablePage.guildBattleArtChange.selectedArtIndex = index;
			ChangeablePage.singlePartyChange.beforeUnitId = art != null ? art.UnitId : DUMMY;
			ChangeablePage.guildBattleArtChange.selectedArtIdList = selectedArtIdList;
			ChangeablePage.guildBattleArtChange.currentArt = art;
			ChangeablePage.guildBattleArtChange.baseArtList = artMap;
			ChangeablePage.guildBattleArtChange.baseIndex = 0;
			ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.GUILD_BATTLE_ART_SELECT);
		});
	}

	/// <summary>
	/// Queues the icon bundle of every art unit, plus the empty icon and the art effect bundle.
	/// </summary>
	protected override void PrepareAssetBundleCore()
	{
		foreach (var unit in SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.Values)
		{
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.IconAssetBundlePath);
		}
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.EmptyIconPath);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(GuildBattleService.ART_EFFECT_ASSET_BUNDLE_PATH);
	}

	/// <summary>
	/// Passes the world positions of local point (1000, 0, 0) and of this transform's origin.
	/// </summary>
	private void PreparePart()
	{
		GameObject parent = gameObject;
		AddPart(parent, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
	}

	/// <summary>
	/// isEdited is cleared first, whatever the outcome. When the guild does not allow editing, the
	/// promise resolves immediately without any request. On success, the user service is updated
	/// from the response, and only the user units owned by the current player are refreshed.
	/// </summary>
	private Promises.Promise SaveGuildBattleArt()
	{
		isEdited = false;

		var deferred = new Promises.Deferred();

		// 管理者じゃなかったら保存処理はしない
		if (!SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
		{
			deferred.Resolve();
			return deferred.Promise();
		}

		var request = new API.SaveGuildArtsRequest();
		request.BaseArts = CreateBaseArtsData();
		request.ChoicedUnitIds = CreateChoicedUnitIdList();

		var requester = new API.Requester();
		requester.Add(request)
			.Done(res =>
			{
				var response = (API.SaveGuildArtsResponse)res;
				SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
				SingletonMonoBehaviour<UserService>.Instance.PrepareGuildBattleArtCore(response.ArtList);
				SingletonMonoBehaviour<UserService>.Instance.PrepareArtUnitsFromResponses(response.ArtList);

				List<API.UserUnitResponse> artUserUnitList = new List<API.UserUnitResponse>();
				foreach (var art in response.ArtList)
				{
					if (art.UserId == SingletonMonoBehaviour<UserService>.Instance.Player.Id)
					{
						artUserUnitList.Add(art.UserUnit);
					}
				}
				SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(artUserUnitList);

				deferred.Resolve();
			})
			.Fail(res =>
			{
				// This rejection triggers the Fail handler in Prepare, which falls back to a plain
				// fetch.
				deferred.Reject();
			});
		requester.Start();

		return deferred.Promise();
	}

	private List<object> CreateBaseArtsData()
	{
		List<object> result = new List<object>();

		int index = ChangeablePage.guildBattleArtChange.baseIndex;
		// ギルドバトル編集状態じゃなかったら作らない
		if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsNormal
			|| !SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit
			|| index == 0)
		{
			return result;
		}

		var currentList = ChangeablePage.guildBattleArtChange.baseArtList;
		var dictionary = new Dictionary<string, object>();
		if (currentList.ContainsKey(index) && currentList[index] != null)
		{
			dictionary.Add("id", index);
			dictionary.Add("user_id", currentList[index].UserId);
			dictionary.Add("unit_id", currentList[index].UnitId);
		}
		else
		{
			dictionary.Add("id", index);
			dictionary.Add("user_id", string.Empty);
			dictionary.Add("unit_id", string.Empty);
		}

		result.Add(dictionary);

		return result;
	}

	/// <summary>
	/// Reads the shared static list, not this page's field, and drops empty slots. For example, [a,
	/// DUMMY, b] becomes [a, b].
	/// </summary>
	private List<object> CreateChoicedUnitIdList()
	{
		List<object> result = new List<object>();

		var currentList = ChangeablePage.guildBattleArtChange.selectedArtIdList;

		foreach (var artId in currentList)
		{
			if (artId.Equals(DUMMY))
			{
				continue;
			}

			result.Add(artId);
		}

		return result;
	}

	/// <summary>
	/// Releases the disposables held since the last Prepare.
	/// </summary>
	private void OnDestroy()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
	}
}
