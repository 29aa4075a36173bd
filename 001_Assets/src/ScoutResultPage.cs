/*
 * Page that lists scout results. The caller passes the results to Prepare(list), which stores them
 * and runs the standard page setup: header and background, queued asset bundle fetches from
 * PrepareAssetBundleCore, then the row list and a slide-in. PrepareList builds one ScoutResultItem
 * per distinct unit or item, followed by a back button. Teardown destroys the rows and slides the
 * page out.
 */
using UnityEngine;
using System.Collections.Generic;
using API;
using UniRx;
using UniLinq;
using Promises;

public class ScoutResultPage : Page
{
	List<GachaResult> gachaResults;

	/// <summary>
	/// The parameterless override reuses whatever list was stored last, and both
	/// PrepareAssetBundleCore and PrepareList iterate it.
	/// </summary>
	public void Prepare( List<GachaResult> gachaResults ) {
		this.gachaResults = gachaResults;

		Prepare();
	}

	public override void Prepare() {
		// Paired with RestituteEnergy, which runs only after the slide-in completes.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy( this );

		UseSubHeader( "獲得ユニット一覧" );
		UseBackground( "MyPage/ScoutPageBG" );
		UseHeader( HeaderPosition.Visible );
		UseFooter( FooterPosition.Visible );

		// The part is registered and the page enabled before rows are built; buttons are
		// re-enabled and Prepared signalled only once the list exists.
		PrepareAssetBundle().Done( () => {
			PreparePart();
			Enable();
			PrepareList();
			Page.manager.EnableAllButtons();
			Prepared();

			SlideInAll().Done( () => {
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy( this );
			} );
		} );
	}

	public override void Teardown() {
		TeardownList();

		SlideOutAll().Done( () => Disable() );
	}

	protected override void PrepareAssetBundleCore() {
		// Fetches are queued for every result, duplicates included, before DistinctGachaResults
		// runs.
		foreach( var gachaResult in gachaResults ) {
			if ( gachaResult.IsUnit ) {
				// First throws InvalidOperationException if no owned unit has this MasterId.
				var captured_unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.First(
					( _unit ) => _unit.MasterId == gachaResult.MasterId
				);

				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch( captured_unit.IconAssetBundlePath );

			} else {
				var masterResponse = gachaResult.Response.ItemGachaResult.ItemMaster;
				Item.WillFetchAssetBundle( (ItemType)(masterResponse.TypeId), masterResponse.ChildMasterId, masterResponse.Params );
			}
		}
	}

	void PreparePart() {
		var list = transform.Find("ListTween").gameObject;

		AddPart( list, transform.TransformPoint(new Vector3( 1000.0f, 0f, 0f )), transform.TransformPoint(new Vector3( 0.0f, 0f, 0f )) );
	}

	void PrepareList() {
		var container     = transform.Find( "ListTween/List/Scroll View" );
		var grid          = container.Find( "grid" );

		GameObject scoutResultItemPrefab = Resources.Load<GameObject>( "Scout/Prefabs/ScoutResultItem" );
		GameObject scoutResultListButtonPrefab = Resources.Load<GameObject>( "Scout/Prefabs/ScoutResultListButton" );

		// Collapses repeated units or items to a single row each.
		var gachaResults = DistinctGachaResults( this.gachaResults );

		foreach ( var gachaResult in gachaResults ) {
			GameObject newListItem    = NGUITools.AddChild( grid.gameObject, scoutResultItemPrefab );
			ScoutResultItem component = newListItem.GetComponent<ScoutResultItem>();
			component.Prepare( gachaResult );
		}

		// The back button is added after all rows so it sorts last, and it calls the page
		// manager's OnBackTap through an NGUI EventDelegate resolved by method name.
		GameObject scoutResultListButtonObj = NGUITools.AddChild( grid.gameObject, scoutResultListButtonPrefab );
		UIButton  listButton = scoutResultListButtonObj.GetComponent<UIButton>();
		EventDelegate backButtonDelegate = new EventDelegate( Page.manager, "OnBackTap" );
		listButton.onClick.Add( backButtonDelegate );

		// Reposition lays out the newly added children in the grid.
		grid.GetComponent<UIGrid>().Reposition();

		// ページを戻した時にスクロール位置が保たれていないので
		container.GetComponent<UIScrollView>().ResetPosition();
	}

	void TeardownList() {
		var grid = transform.Find( "ListTween/List/Scroll View/grid" );

		// Unity's Destroy is deferred to the end of the frame, so childCount and the indices stay
		// stable during this loop.
		for( int i = 0; i < grid.childCount; i++ ) {
			Transform child = grid.GetChild( i );
			Destroy( child.gameObject );
		}
	}

	/// <summary>
	/// Keeps the last occurrence of each id in original order by scanning in reverse: [U1,I7,U1,U2]
	/// reversed is [U2,U1,I7,U1], which keeps U2,U1,I7 and reverses back to [I7,U1,U2]. Unit ids
	/// (strings) and item ids (ints) are tracked separately.
	/// </summary>
	List<GachaResult> DistinctGachaResults( List<GachaResult> gachaResults ) {
		var unitIdList = new List<string>();
		var itemIdList = new List<int>();

		List<GachaResult> reversedList = new List<GachaResult>( gachaResults );
		reversedList.Reverse();

		List<GachaResult> gachaResultsForDistinct = new List<GachaResult>();

		foreach ( var gachaResult in reversedList ) {
			if ( gachaResult.IsUnit ) {
				var id = gachaResult.Response.UnitGachaResult.Id;

				if ( unitIdList.Contains( id ) ) continue;

				gachaResultsForDistinct.Add( gachaResult );
				unitIdList.Add( id );

			} else {
				var id = gachaResult.Response.ItemGachaResult.Id;

				if ( itemIdList.Contains( id ) ) continue;

				gachaResultsForDistinct.Add( gachaResult );
				itemIdList.Add( id );

			}
		}

		gachaResultsForDistinct.Reverse();

		return gachaResultsForDistinct;
	}
}
