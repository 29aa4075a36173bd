/*
 * Static helpers that switch the current page to a unit-related page. Each waits until the current
 * page is ready to tear down, pushes it on the page stack and tears it down. It then instantiates
 * a prefab under `manager.L2Object` with the same anchor values and calls `Prepare`. The nested
 * change objects are static, shared state that describes the edit in progress: partner, party,
 * guild-battle art, multiple party or regalia.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class ChangeablePage: Page {

	public static PartnerChange partnerChange = new PartnerChange();
	public static PartyChange singlePartyChange = new PartyChange();
	public static GuildBattleArtChange guildBattleArtChange = new GuildBattleArtChange();
	public static MultiplePartyChange multiplePartyChange = new MultiplePartyChange();
	public static RegaliaChange regaliaChange = new RegaliaChange();

	public static void ChangeCompositionPage(string userUnitId) {
		BeforePageChange ().Subscribe (_ => {
			var anchor = new Page.Anchor(0, 193, 0, -193);
			var transform = PreparePrefab("Units/Prefabs", "UnitComposition", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitCompositionPage>();
			page.Prepare(userUnitId);
		});
	}

	public static void ChangeEvolutionPage(string userUnitId) {
		BeforePageChange ().Subscribe (_ => {
			var anchor = new Page.Anchor(0, 193, 0, -193);
			var transform = PreparePrefab("Units/Prefabs", "UnitEvolutionPanel", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitEvolutionPage>();
			page.Prepare(userUnitId);
		});
	}

	public static void ChangeListPage(UnitListPage.Action action) {
		BeforePageChange ().Subscribe (_ => {
			BeforePageChange();
			if (action == UnitListPage.Action.PARTNER) {
				// For the partner action, all manager buttons are disabled before the list page is
				// built.
				manager.DisableAllButtons();
			}
			var anchor = new Page.Anchor (0, 193, 0, -193);
			var transform = PreparePrefab ("Units/Prefabs", "UnitList", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitListPage> ();
			page.Prepare (action, null);
		});
	}

	public static void ChangeEditListPage(UnitListPage.Action action) {
		BeforePageChange ().Subscribe (_ => {
			var anchor = new Page.Anchor (0, 193, 0, -193);
			var transform = PreparePrefab ("Units/Prefabs", "UnitList", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitListPage> ();
			// The page is always prepared with `EDIT`, whatever action is passed in.
			page.Prepare (UnitListPage.Action.EDIT, null);
		});
	}

	public static void ChangeEditListPageByAction(UnitListPage.Action action) {
		BeforePageChange ().Subscribe (_ => {
			var anchor = new Page.Anchor(0, 193, 0, -193);
			var transform = PreparePrefab ("Units/Prefabs", "UnitList", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitListPage> ();
			page.Prepare(action, null);
		});
	}

	public static void ChangeRegaliaEquipPage(string regaliaId) {
		// The regalia id is stored in the shared static before the page switch starts.
		regaliaChange.regaliaId = regaliaId;
		BeforePageChange ().Subscribe (_ => {
			var anchor = new Page.Anchor(0, 193, 0, -193);
			var transform = PreparePrefab ("Units/Prefabs", "UnitList", manager.L2Object, anchor);
			var page = transform.GetComponent<UnitListPage> ();
			page.Prepare (UnitListPage.Action.REGALIA_EQUIP, null);
		});
	}
		
	/// <summary>
	/// Emits one value after the current page has been pushed and torn down. If the teardown signal
	/// errors, the error is only logged in debug builds and nothing is emitted, so no new page is
	/// created.
	/// </summary>
	private static IObservable<UniRx.Unit> BeforePageChange() {
		return Observable.Create<UniRx.Unit> (observer => {
			current.OnReadyTeardownAsObservable ().Subscribe (_ => {
				stack.Push (current);
				current.Teardown ();
				observer.OnNext (UniRx.Unit.Default);
			}, e => {
				if(Debug.isDebugBuild) {
					Debug.LogError(e);
				}
			});
			return null;
		});
	}

	public class PartnerChange {
		public enum Type {
			NEW,
			EXCHANGE
		}

		public string unitId;
		public string partnerId;
		public Type changeType;
		public int partnerIdsIndex;
		public bool isChanged;
		public PartnerChange() {}
	}

	public class PartyChange {
		public int partyIndex;
		public string beforeUnitId;
		public bool isLeaderUnit;
		public Party editingParty;

		public PartyChange() {}
	}

	public class GuildBattleArtChange {

		public GuildBattleArtChange() {}


		public int baseIndex;
		public int selectedArtIndex;
		public Dictionary<int, GuildBattleArt> selectedArtList;
		public List<string> selectedArtIdList;

		public List<string> baseArtIdList = new List<string>();
		public Dictionary<int, GuildBattleArt> baseArtList = new Dictionary<int, GuildBattleArt>();

		public GuildBattleArt currentArt;

		public bool IsSetOnBase
		{
			get{
				// True only when an art is selected and its `BaseId` is positive.
				return currentArt != null && currentArt.BaseId > 0;
			}
		}
		/// <summary>
		/// Read from `currentArt.BaseId`, not from the `baseIndex` field, and 0 when no art is
		/// selected.
		/// </summary>
		public int BaseIndex {
			get {
				if (currentArt == null) {
					return 0;
				} else {
					return currentArt.BaseId;
				}
			}
		}
	}
	public class MultiplePartyChange {
		public int partyId;
		public Party editingParty;

		public MultiplePartyChange() {}
	}

	public class RegaliaChange {
		public string regaliaId;

		public RegaliaChange() {}
	}
}
