/*
 * Builds the guild battle party editing screen. It loads the party map through FetchParties,
 * copies the lowest-keyed party into editingPartyMap and queues that party's unit assets, then
 * creates one carousel item per edited party. Centering a carousel item records it as
 * currentCenteredObject and shows only its motions. Before the page closes, if
 * PartyEditPage.willSave is set during guild battle editing, SaveEditedParties sends the changed
 * parties and sets the centered party as primary.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Ex = UniLinq.Enumerable;

using API;
using Promises;

public class GuildBattlePartyEditPage : GuildBattlePartyEditPageBase {
	private static readonly float PARTY_EDIT_ITEM_WIDTH = 850f;
	/// <summary>
	/// Maps each party id to the Party being edited. PrepareEditingPartyMap fills it from Clone
	/// results, and asset queuing, carousel building and CreatePartiesParameter read it.
	/// </summary>
	protected Dictionary<int, Party> editingPartyMap = new Dictionary<int, Party>();
	private GameObject partyEditItemPrefab;
	/// <summary>
	/// Set in OnCenter. Its GameObject name is the party id string, which is parsed as the primary
	/// party id when saving.
	/// </summary>
	private GameObject currentCenteredObject;

	// UI Cache 
	private UIScrollView carouselScrollView;
	private UIGrid carouselGrid;
	private UICenterOnChild carouselCenterOnChild;


	public GameObject PartyEditItemPrefab {
		get {
			if (partyEditItemPrefab == null) {
				partyEditItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBattlePartyEditItem");
			}
			return partyEditItemPrefab;
		}
	}

	protected int UserGuildBattlePartyId {
		get { return SingletonMonoBehaviour<UserService>.Instance.Player.GuildBattlePartyId; }
	}

	private int targetPartyId;
	public void Prepare(int partyId) {
		targetPartyId = partyId;
		Prepare ();
	}

	/// <summary>
	/// The steps run as a chain. Cache, slide part, centering hook and editing map are set up
	/// before asset queuing, since PrepareAssetBundleCore reads editingPartyMap. The carousel is
	/// built only after Prepared and Enable. WasteEnergy here is paired with RestituteEnergy after
	/// the slide-in.
	/// </summary>
	public override void Prepare() {
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		UseGuildHeader (false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseBackground ("Mypage/GuildCategoryBG_1");
		UseSubFooter ();

		UseGuildSubHeader("パーティ編成");

		FetchParties().Done(() => {
			PrepareCache();
			PreparePart();
			PrepareIndicators();
			PrepareEditingPartyMap();

			PrepareAssetBundle().Done(() => {
				Prepared();
				Enable ();

				PreparePartyList();

				SlideInAll().Done(() => {
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
			});
		});
		IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RealmTutorial4, TutorialMessageId.RealmTutorial4);
	}

	public override void Teardown() {
		SlideOutAll().Done(() => {
			Disable ();
			PartyEditPage.willSave = false;
		});
	}

	/// <summary>
	/// Emits one Unit and completes. A save is tried only when PartyEditPage.willSave is set and
	/// the guild is in battle-edit state. Always lets the notification fire whether the save
	/// resolves or is rejected.
	/// </summary>
	public override IObservable<UniRx.Unit> OnReadyTeardownAsObservable() {
		return UniRx.Observable.Create<UniRx.Unit>(observer => {
			if (PartyEditPage.willSave && SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit) {
				SaveEditedParties().Always(() => {
					observer.OnNext(UniRx.Unit.Default);
					observer.OnCompleted();
				});
			} else {
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			}
			return null;
		});
	}

	private void PrepareCache() {
		var bgPanel = gameObject.transform.Find ("PartyPanel/Tween/EditPanel/Scroll View");
		var grid = bgPanel.Find ("Grid");

		carouselScrollView = bgPanel.GetComponent<UIScrollView> ();
		carouselGrid = grid.GetComponent<UIGrid> ();
		carouselCenterOnChild = grid.GetComponent<UICenterOnChild> ();

		carouselScrollView.enabled = false;
	}

	private void PreparePart() {
		var partyPanel = gameObject.transform.Find("PartyPanel");
		GameObject basePartyPanel = partyPanel.gameObject;

		AddPart(
			basePartyPanel,
			partyPanel.TransformPoint(new Vector3(1000f, 0f, 0f)),
			partyPanel.TransformPoint(new Vector3( 0f,    0f, 0f))
		);
	}

	protected override void PrepareAssetBundleCore() {
		SingletonMonoBehaviour<UserService>.Instance.Player.GuildBattlePartyMapUnits(editingPartyMap).ForEach(unit => {
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.CurrentMotionAssetBundlePath);
			unit.EquippedDressupParts.ForEach(item => {
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.PartsAssetBundlePath);
			});
		});
	}

	private void PrepareEditingPartyMap() {
		var partyMap = SingletonMonoBehaviour<UserService>.Instance.GuildBattlePartyMap;
		// Only the entry with the smallest key is taken, so the editing map gets at most one party
		// from here. Keys already present are not overwritten.
		var favorites = Ex.Take(Ex.OrderBy(partyMap, kvp => kvp.Key), 1);
		foreach (KeyValuePair<int, Party> favorite in favorites) {
			if (!editingPartyMap.ContainsKey(favorite.Key)) {
				editingPartyMap.Add(favorite.Key, favorite.Value.Clone());
			}
		}
	}

	private void PreparePartyList() {
		foreach(var entry in editingPartyMap) {
			int id = entry.Key;

			Party party = entry.Value;
			GameObject obj = CreatePartyEditItemObject(id);
			GuildBattlePartyEditItem editItem = obj.GetComponent<GuildBattlePartyEditItem>();
			editItem.Prepare(id, party);
		}
	}

	private GameObject CreatePartyEditItemObject(int partyId) {
		// An existing child named by the id is reused rather than added again. New items sit at x
		// = 850 * (id - 1), y = 72; for example, id 1 is at x 0 and id 3 at x 1700.
		var item = carouselGrid.transform.Find(partyId.ToString());
		if (item != null) {
			return item.gameObject;
		}
		var obj = NGUITools.AddChild(carouselGrid.gameObject, PartyEditItemPrefab);
		obj.name = partyId.ToString();
		obj.transform.localPosition = new Vector3(PARTY_EDIT_ITEM_WIDTH * (partyId - 1), 72);

		return obj;
	}

	private void PrepareIndicators() {
		var cache = carouselCenterOnChild;
		cache.onCenter = (centeredObject) => OnCenter(centeredObject);
	}

	private void OnCenter(GameObject centeredObject) {
		var indicators = gameObject.transform.Find("PartyPanel/Tween/EditPanel/Indicators");
		currentCenteredObject = centeredObject;

		HideMotionsWithoutCenteredParty();
		indicators.gameObject.SetActive(false);
	}

	private void HideMotionsWithoutCenteredParty() {
		PartyEditItem[] items = carouselGrid.GetComponentsInChildren<PartyEditItem>();
		foreach (PartyEditItem item in items) {
			if (item.gameObject.name == currentCenteredObject.name) {
				item.ShowMotion();
			} else {
				item.HideMotion();
			}
		}
	}


	private Promise SaveEditedParties() {

		var deferred = new Deferred();

		var req = new API.SaveBattlePartyRequest();
		req.Parties = CreatePartiesParameter();
		// The centered carousel item decides the primary party, so its name must parse as an int.
		var targetPartyId = int.Parse(currentCenteredObject.name);
		req.PrimaryPartyId = targetPartyId;

		// With no changed parties and an unchanged primary id, nothing is sent and the promise
		// resolves at once.
		if (req.Parties.Count <= 0 && UserGuildBattlePartyId == targetPartyId) {
			return deferred.Resolve();
		}

		int beforePrimaryId = SingletonMonoBehaviour<UserService>.Instance.Player.GuildBattlePartyId;
		// The player's primary id is set before the request and restored to beforePrimaryId if the
		// request fails.
		SingletonMonoBehaviour<UserService>.Instance.Player.GuildBattlePartyId = targetPartyId;

		var requester = new API.Requester();

		requester.Add(req)
			.Done(res => {
				var response = (API.SaveBattlePartyResponse)res;
				// On success the stored party map is replaced by the editing map and the response
				// updates are applied. Then the pending-save flag is cleared.
				SingletonMonoBehaviour<UserService>.Instance.ReplaceGuildBattlePartyMap(editingPartyMap);
				SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
				PartyEditPage.willSave = false;

				deferred.Resolve();
			})
			.Fail(res => {
				SingletonMonoBehaviour<UserService>.Instance.Player.GuildBattlePartyId = beforePrimaryId;
				deferred.Reject();
			})
		;
		requester.Start();

		return deferred.Promise();
	}

	/// <summary>
	/// A party is sent only if its id also exists in the stored map and some unit id differs at the
	/// same index. The comparison stops at the end of the shorter unit list. Example: stored units
	/// [5, 8] and edited [5, 9] differ at index 1, so that party is included.
	/// </summary>
	protected List<object> CreatePartiesParameter() {
		var classicPartyMap = SingletonMonoBehaviour<UserService>.Instance.GuildBattlePartyMap;
		
		var chengedMap = new Dictionary<int, Party>();
		foreach (var entry in editingPartyMap) {
			if (!classicPartyMap.ContainsKey(entry.Key)) {
				continue;
			}

			var classicParty = classicPartyMap[entry.Key];
			var party = entry.Value;
			var units = party.Units;

			for (int i = 0; i < units.Count; i++) {
				var unit = units[i];

				if (classicParty.Units.Count <= i) {
					break;
				}

				var classicUnit = classicParty.Units[i];

				if (unit.Id != classicUnit.Id) {
					chengedMap.Add(entry.Key, entry.Value);
					break;
				}
			}
		}

		var parties = new List<object>(editingPartyMap.Count);

		foreach (var entry in chengedMap) {
			var party = entry.Value;
			var unitParam = party.UnitsWithoutLeader;
			var unitIds = new List<object>(unitParam.Count);
			foreach (var unit in unitParam) {
				unitIds.Add(unit.Id);
			}

			parties.Add(new Dictionary<string, object>(3) {
				{"id", 															entry.Key},
				{"leader_id", 											party.Leader.Id},
				{"member_ids", 											unitIds}
			});
		}

		return parties;
	}
}
