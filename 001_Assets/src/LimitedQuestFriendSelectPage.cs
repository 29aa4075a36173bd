/*
 * Lets the player pick a helper for a limited quest, then passes that choice on to party
 * selection. Show, or Prepare(questId), looks up the quest and its stage before the shared Prepare
 * runs. Prepare has UserService prepare friends and guests and keeps the stage's NPCs that belong
 * to this quest. Once their icon bundles are fetched, it builds one FriendSelectItem per NPC.
 * Clicking an item pushes this page on the stack, tears it down and opens PartySelectPage with the
 * chosen companion.
 */
using Promises;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class LimitedQuestFriendSelectPage : Page
{
	private API.QuestMasterDataResponse quest;
	private Stage stage;

	private List<NonPlayerCharacter> npcList;

	private UIScrollView uiScrollView;
	private UIGrid uiGrid;

	private GameObject friendSelectItemPrefab;

	private bool WillShowNPC
	{
		get { return stage.HasNpc && !stage.IsCleardAnyDifficulty; }
	}

	public void Prepare( int questId )
	{
		quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[questId];
		stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];
		Prepare();
	}

	public override void Prepare()
	{
	  SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
	  UseSubHeader( "助っ人選択" );
		UseBackground("Quest/TrialTowerBG", false);
		PrepareCommon();
		PrepareCache();
		PreparePart();
		Prepared();
		Enable();
		PrepareFriends();
		PrepareGuests();
		// PrepareNPC has to run before PrepareCompanionList, because the asset fetch and the list
		// build both iterate npcList.
		PrepareNPC();
		PrepareCompanionList().Done(() =>
			{
				uiScrollView.ResetPosition();
				uiGrid.Reposition ();
				SlideInAll().Done(() => SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this));
			});
	}

	public override void Teardown()
	{
		// The list is destroyed and the page disabled only after the slide-out animation
		// completes.
		SlideOutAll()
			.Done(() => {
				TeardownList();
				Disable();
			});
	}

	private void PrepareCache()
	{
		uiScrollView =
			this.transform.Find("ListTween/List/Scroll View").GetComponent<UIScrollView>();
		uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();

		friendSelectItemPrefab =
			Resources.Load<GameObject>("Quest/Prefabs/FriendSelectItem");
	}

	private void PreparePart()
	{
		var tweenTransform = this.transform.Find("ListTween").gameObject;

		AddPart(
				tweenTransform,
				this.transform.TransformPoint(new Vector3(1000f, 0f, 0f)),
				this.transform.TransformPoint(Vector3.zero)
				);
	}

	private void PrepareFriends()
	{
		//ソーシャルフレンド取得。
		SingletonMonoBehaviour<UserService>.Instance.PrepareFriends ();
	}

	private void PrepareGuests()
	{
		SingletonMonoBehaviour<UserService>.Instance.PrepareGuests ();
	}

	private void PrepareNPC()
	{
		this.npcList = this.stage.NpcList
			.Where (npc => npc.QuestId == this.quest.Id)
			.ToList();
		
		SingletonMonoBehaviour<UserService>.Instance.SetNpcList (this.npcList);
	}

	private void PrepareCommon()
	{
		// When no earlier page is on the stack, the sub footer is hidden.
		if (stack.Count == 0) {
			HideSubFooter ();
		}
	}

	protected override void PrepareAssetBundleCore()
	{
		foreach( var npc in this.npcList ) {
			// A helper unit is generated only to read its icon bundle path for prefetching.
			var unit = npc.GenerateHelperUnit( 1 );
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch( unit.IconAssetBundlePath );
		}
	}

	private Deferred PrepareCompanionList()
	{
		// This deferred resolves only after the items exist, so Prepare resets the scroll view and
		// grid and slides in at the right time.
		Deferred deferred = new Deferred();
		PrepareAssetBundle().Done( // PrepareListCoreの前にアセットバンドルの取得を行う。
			() => {
				PrepareListCore<NonPlayerCharacter>( npcList );
				deferred.Resolve();
			});
		return deferred;
	}

	private void PrepareListCore<T>( List<T> companionList )
		where T: Companion
	{
		foreach( var companion in companionList ) {
			GameObject friendSelectItemObject =
				NGUITools.AddChild( this.uiGrid.gameObject, this.friendSelectItemPrefab );
			FriendSelectItem friendSelectItem = friendSelectItemObject.GetComponent<FriendSelectItem>();
			friendSelectItem.Prepare( companion, quest );
						
			// The delegate is bound by method name; its first parameter is set to this companion,
			// so OnCompanionClick receives it. The same delegate goes on both buttons.
			EventDelegate eventDelegate = new EventDelegate( this, "OnCompanionClick" );
			EventDelegate.Parameter eventDelegateParameter = eventDelegate.parameters[ 0 ];
			eventDelegateParameter.value = companion;
						
			friendSelectItem.friendButton.onClick.Add( eventDelegate );
			friendSelectItem.unitListItemButton.onClick.Add( eventDelegate );
		}
	}

	private void TeardownList()
	{
		// Items are found by their UIDragScrollView component, and the whole object of each one is
		// destroyed.
		var scrolls = this.uiGrid.GetComponentsInChildren<UIDragScrollView>();
		foreach (UIDragScrollView scroll in scrolls) {
			Destroy (scroll.gameObject);
		}
	}

	public void OnCompanionClick( Companion companion )
	{
		// This page goes on the stack before teardown, so the stack holds it while party selection
		// is shown.
		stack.Push( this );
		Teardown();
		// This is the same anchor that Show uses for the friend-select prefab.
		Anchor anchor = new Anchor( 0, 193, 0, -193 );
		Transform unitListTransform =
			PreparePrefab( "Party/Prefabs", "PartySelect", manager.L2Object, anchor, false );
		PartySelectPage unitListPage = unitListTransform.GetComponent<PartySelectPage>();
		unitListPage.Prepare( companion, this.quest.Id, true );
	}

	/// <summary>
	/// Instantiates the FriendSelect prefab under the manager's L2 object, prepares it for the
	/// quest and returns the page.
	/// </summary>
	public static LimitedQuestFriendSelectPage Show( int questId )
	{
		Anchor anchor = new Anchor( 0, 193, 0, -193 );
		Transform transform =
			PreparePrefab( "Quest/Prefabs", "FriendSelect", manager.L2Object, anchor, false );
		LimitedQuestFriendSelectPage page =
			transform.GetComponent<LimitedQuestFriendSelectPage>();
		page.Prepare( questId );
		return page;
	}
}
