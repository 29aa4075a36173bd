/*
 * Shows the guild's shared arts as a scrolling list. Prepare stores the guild and parent page,
 * snapshots the art maps from UserService and registers the list part for sliding. When the guild
 * has members, it then fetches icon bundles, builds one row per art whose owner is a member and
 * slides in. Rows are destroyed by a disposable held in eventResources, which is disposed after
 * slide-out in Teardown, on the next Prepare or in OnDestroy. The scroll position saved in
 * Teardown is restored on the next build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SharedArtListPage : Page
{
	/// <summary>
	/// Holds the disposable for the current rows; a new set is created on each Prepare.
	/// </summary>
	private UniRx.CompositeDisposable eventResources;

	private Guild guild;
	private Page parentPage;
	private UIScrollView scrollView;
	private UIScrollBar scrollBar;
	private List<Unit> sharedArtUnitlist;
	private Dictionary<string, string> sharedArtOwnerIds;
	private Dictionary<string, GuildBattleArt> baseArtMap;
	private float scrollPosition;

	public SharedArtListPage()
	{
	}

	public override void Prepare()
	{
		// Reuses the guild stored by an earlier call and passes this page as the parent.
		Prepare(guild, (Page)this);
	}

	public void Prepare(Guild guild, Page parentPage)
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		if (eventResources != null)
		{
			// Disposing the previous set destroys rows from an earlier build, so repeated Prepare
			// calls do not duplicate rows.
			eventResources.Dispose();
		}
		eventResources = new UniRx.CompositeDisposable();

		UseBGM(PageBgm.GuildBgm);
		HideHeader();
		UseGuildHeader(false, guild);
		UseGuildSubHeader("共有アート一覧");
		UseBackground("Mypage/GuildCategoryBG_1");

		this.guild = guild;
		this.parentPage = parentPage;
		// The unit values are copied into a new list, while the two maps are kept as references.
		sharedArtUnitlist = SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.Values.ToList();
		sharedArtOwnerIds = SingletonMonoBehaviour<UserService>.Instance.ArtOwnerMap;
		baseArtMap = SingletonMonoBehaviour<UserService>.Instance.GuildBattleArtMap;

		PreparePart();

		Prepared();

		// Asset fetching, Enable, list building and slide-in all happen only when Members is
		// non-null.
		if (guild.Members != null)
		{
			PrepareAssetBundle().Done(delegate
				{
					Enable();

					PrepareList();

					SlideInAll().Done(delegate
						{
							SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
						});
				});
		}
	}

	private void PreparePart()
	{
		var sharedArtList = base.transform.Find("SharedArtList").gameObject;

		// Registers the part with positions at local x 1000 and x 0, both at y -8.
		AddPart(sharedArtList,
			base.transform.TransformPoint(new Vector3(1000f, -8f, 0f)),
			base.transform.TransformPoint(new Vector3(0f, -8f, 0f))
		);
	}

	private void PrepareList()
	{
		scrollView = base.transform.Find("SharedArtList/Scroll View").GetComponent<UIScrollView>();
		scrollBar = base.transform.Find("SharedArtList/Scroll Bar").GetComponent<UIScrollBar>();
		var grid = scrollView.transform.Find("grid");
		var empty = base.transform.Find("SharedArtList/Empty").gameObject;

		// Clears every leftover row that carries UIDragScrollView before rebuilding.
		foreach (var drag in grid.GetComponentsInChildren<UIDragScrollView>())
		{
			if (drag != null)
			{
				UnityEngine.Object.DestroyImmediate(drag.gameObject);
			}
		}

		var itemPrefab = Resources.Load<GameObject>("Realm/Prefabs/SharedArtListItem");

		scrollView.gameObject.SetActive(true);

		var sharedArtItemList = new List<SharedArtListItem>();

		foreach (var unit in sharedArtUnitlist)
		{
			// Expects an owner entry for every unit id; the dictionary indexer throws on a missing
			// key.
			var ownerMember = guild.Members.FirstOrDefault((member) => member.UserId == sharedArtOwnerIds[unit.Id]);

			if (ownerMember == null)
			{
				continue;
			}

			// Stays 0 when the unit has no GuildBattleArt entry.
			var artID = 0;

			if (baseArtMap.ContainsKey(unit.Id))
			{
				artID = baseArtMap[unit.Id].BaseId;
			}

			var itemPartObject = GameObjectUtil.AddChild(itemPrefab, grid, Vector3.zero, false, true);
			var item = itemPartObject.GetComponent<SharedArtListItem>();

			item.Prepare(unit, ownerMember, artID, parentPage);

			sharedArtItemList.Add(item);
		}

		// Based on the count of all units, not on the number of rows built.
		empty.SetActive(sharedArtUnitlist.Count == 0);

		grid.GetComponent<UIGrid>().Reposition();
		scrollView.ResetPosition();
		// Restores the saved scroll value only if it is nonzero and the content scrolls
		// vertically.
		if (scrollPosition != 0 && scrollView.shouldMoveVertically)
		{
			scrollView.MovePositionY(scrollPosition);
		}

		// Captures this build's items, so disposing tears down and destroys exactly these rows.
		var disposable = UniRx.Disposable.Create (() => {
			sharedArtItemList.ForEach((item) => {
				item.Teardown();
				UnityEngine.Object.Destroy(item.gameObject);
			});
		});

		eventResources.Add(disposable);
	}

	public override void Teardown()
	{
		// Saves the scroll bar value for the next PrepareList, or 0 when nothing scrolls.
		scrollPosition = scrollView.shouldMoveVertically ? scrollBar.value : 0;

		SlideOutAll().Done(delegate
			{
				eventResources.Dispose();
				// Cleared so that OnDestroy skips a second dispose.
				eventResources = null;

				Disable();
			});
	}

	protected override void PrepareAssetBundleCore()
	{
		// Queues each member's leader icon and then each art icon before the list is built.
		guild.Members.ForEach((member) => {
			var leaderUnit = member.LeaderUnit;
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(leaderUnit.IconAssetBundlePath, 0, false);
		});

		sharedArtUnitlist.ForEach((unit) => {
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.IconAssetBundlePath, 0, false);
		});
	}

	private void OnDestroy()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
	}
}
