/*
 * Fills one row of the scout results list from a single GachaResult. Prepare first caches child
 * objects found by fixed paths under "List", then branches to a unit or an item display, and each
 * branch chooses which icon and status panel is visible and writes its labels. For a unit, it
 * looks up the owned unit in UserService by the response Id and shows either its new stats or its
 * before and after awake stats. It also wires the icon to the unit detail page and the story
 * button to loading and playing the unit's story. For an item, it finds the owned item by type and
 * child master id and shows the previous and current counts.
 */
using UnityEngine;
using UniRx;
using UniLinq;
using Promises;

public class ScoutResultItem : MonoBehaviour
{
	/// <summary>
	/// Cached child objects, filled by PrepareCache at the start of every Prepare; the display
	/// methods assume these are already set.
	/// </summary>
	GameObject newStatusObject;
	GameObject awakeStatusObject;
	GameObject itemStatusObject;
	GameObject unitIconObject;
	GameObject itemIconObject;
	GameObject newIconObject;
	GameObject awakeIconObject;
	UILabel nameLabel;
	GameObject storyObject;

	UIButton storyButton;

	/// <summary>
	/// ScoutResultPage.PrepareList calls this once per row; caching must come first because both
	/// branches read the cached fields.
	/// </summary>
	public void Prepare( GachaResult result ) {
		// キャッシュ変数に割り当て
		PrepareCache();

		// 処理の振り分け
		if ( result.IsUnit ) {
			PrepareUnit( result );
		}
		else {
			PrepareItem( result );
		}
	}

	/// <summary>
	/// キャッシュ変数に割り当て
	/// </summary>
	void PrepareCache() {
		// Paths are relative to this row's transform; Transform.Find returns null for a missing
		// path, so renaming a prefab child makes the .gameObject access here throw.
		newIconObject = transform.Find( "List/New" ).gameObject;
		awakeIconObject = transform.Find( "List/Awake" ).gameObject;
		unitIconObject = transform.Find( "List/Icon/Unit" ).gameObject;
		itemIconObject = transform.Find( "List/Icon/Item" ).gameObject;
		newStatusObject = transform.Find( "List/Status/NewStatus" ).gameObject;
		awakeStatusObject = transform.Find( "List/Status/AwakeStatus" ).gameObject;
		itemStatusObject = transform.Find( "List/Status/ItemStatus" ).gameObject;
		nameLabel = transform.Find( "List/Name" ).GetComponent<UILabel>();
		// The object and the button come from the same "List/Story" node: the object's active
		// state shows or hides it, and the button carries the click handler.
		storyObject = transform.Find( "List/Story" ).gameObject;
		storyButton = transform.Find( "List/Story" ).GetComponent<UIButton>();
	}

	/// <summary>
	/// ユニットのガチャ結果を表示
	/// </summary>
	/// <param name="result">Result.</param>
	void PrepareUnit( GachaResult result ) {
		// The owned unit is looked up by the response Id, so UnitMap must already contain the unit
		// the server granted.
		string id = result.Response.UnitGachaResult.Id;
		Unit captured_unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[ id ];

		// 取得したユニットのマスターを表示
		nameLabel.text = captured_unit.Master.Name;

		// The New and Awake badges follow the result flags, independently of the ResultStatus
		// switch below.
		newIconObject.SetActive( result.IsNew );
		awakeIconObject.SetActive( result.WillAwake );
		// One of the two icons is shown; PrepareItem sets the opposite pair.
		unitIconObject.SetActive( true );
		itemIconObject.SetActive( false );

		// unitIconObjectをキャッシュ

		var unitIcon = unitIconObject.transform;
		UISprite attributeSprite = unitIcon.Find( "attribute" ).GetComponent<UISprite>();
		UISprite backgroundSprite = unitIcon.Find( "background" ).GetComponent<UISprite>();
		UILabel rarityLabel = unitIcon.Find( "rare/Label" ).GetComponent<UILabel>();
		UI2DSprite iconSprite = unitIcon.Find( "icon" ).GetComponent<UI2DSprite>();
		attributeSprite.spriteName = captured_unit.Attr.SpriteName;
		backgroundSprite.color = captured_unit.Attr.BaseColor;
		rarityLabel.text = captured_unit.Master.RarityId.ToString();
		iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite( captured_unit.IconPath );

		// The current page is pushed before teardown so going back returns here; captured_unit is
		// captured by the closure.
		unitIcon.GetComponent<UIButton>().SetOnClick( () => {
			Page.stack.Push( Page.current );
			Page.current.Teardown();
			UnitDetailPage.Show( captured_unit );
		} );

		// 各種ステータスの割り振り
		var newStatus = newStatusObject.transform;
		var awakeStatus = awakeStatusObject.transform;

		// Only New, Awake and NewAwake change the panels; any other status leaves all three status
		// panels as they were in the prefab.
		switch ( (Gacha.ResultState)result.Response.UnitGachaResult.ResultStatus ) {

		// 新ユニット
		case Gacha.ResultState.New:
			var attackLabel = newStatus.Find( "Attack/Number" ).GetComponent<UILabel>();
			var hpLabel = newStatus.Find( "HP/Number" ).GetComponent<UILabel>();
			var speedLabel = newStatus.Find( "Speed/Number" ).GetComponent<UILabel>();

			attackLabel.text = captured_unit.Attack.ToString();
			hpLabel.text     = captured_unit.MaxHp.ToString();
			speedLabel.text  = captured_unit.Speed.ToString();

			newStatusObject.SetActive( true );
			awakeStatusObject.SetActive( false );
			itemStatusObject.SetActive( false );

			break;

		// 覚醒済み、新ユニット兼覚醒済み
		case Gacha.ResultState.Awake:
		case Gacha.ResultState.NewAwake:
			// The Number labels take the pre-awake values and the PlusNumber labels the unit's
			// current totals, e.g. AwakeCount 1 before and 2 now shows "1" and "2", not a
			// difference.
			var beforeStatus = result.Response.UnitGachaResult.BeforeUnitStatus;

			var awakeLabel   = awakeStatus.Find( "Awake/Number" ).GetComponent<UILabel>();
			var awakePlus    = awakeStatus.Find( "Awake/PlusNumber" ).GetComponent<UILabel>();
			awakeLabel.text  = beforeStatus.AwakeCount.ToString();
			awakePlus.text   = captured_unit.AwakeCount.ToString();

			var hpLabel2     = awakeStatus.Find( "HP/Number" ).GetComponent<UILabel>();
			var hpPlus       = awakeStatus.Find( "HP/PlusNumber" ).GetComponent<UILabel>();
			hpLabel2.text    = beforeStatus.MaxHp.ToString();
			hpPlus.text      = captured_unit.MaxHp.ToString();

			var attackLabel2 = awakeStatus.Find( "Attack/Number" ).GetComponent<UILabel>();
			var attackPlus   = awakeStatus.Find( "Attack/PlusNumber" ).GetComponent<UILabel>();
			// The before value is read from MaxAtk while the current one is read from Attack.
			attackLabel2.text = beforeStatus.MaxAtk.ToString();
			attackPlus.text   = captured_unit.Attack.ToString();

			awakeStatusObject.SetActive( true );
			newStatusObject.SetActive( false );
			itemStatusObject.SetActive( false );

			break;
		}

		// The handler below is registered even when the story object is hidden.
		storyObject.SetActive( captured_unit.HasStory );
		// Sequence: show scene loading, request the story, hand it to StoryService, fetch Tips
		// resources, hide loading, lock the back key, play, then resume MyPage BGM and unlock the
		// back key when playback finishes.
		storyButton.SetOnClick( () => {
			int storyId = captured_unit.StoryId;

			var requester = new API.Requester();
			var req = new API.ReadStoryRequest();

			// ローディング表示
			SingletonMonoBehaviour<LoadingManager>.Instance.Show( LoadingType.Scene );

			req.StoryId = storyId;

			requester.Add( req ).Done( ( res ) => {
				var response = (API.ReadStoryResponse)res;
				SingletonMonoBehaviour<StoryService>.Instance.Prepare( response.Story );

				SingletonMonoBehaviour<ResourceService>.Instance.Fetch( LoadingManager.Param.Tips ).Done( () => {
					SingletonMonoBehaviour<LoadingManager>.Instance.Hide();

					SingletonMonoBehaviour<BackKeyService>.Instance.Lock( BackKeyLayer.Loading );

					SingletonMonoBehaviour<StoryService>.Instance.Play()
					.Done( () => {
						Page.ResumeBGM( PageBgm.MyPage );

						SingletonMonoBehaviour<BackKeyService>.Instance.Unlock( BackKeyLayer.Loading );
					} );
				} );
			} );

			// The request is sent only here, after its Done callback is attached.
			requester.Start();

		} );

	}

	/// <summary>
	/// アイテムのガチャ結果を表示
	/// </summary>
	/// <param name="result">Result.</param>
	void PrepareItem( GachaResult result ) {
		// マスターデータからType,ChildMasterIdでアイテムを検索
		var masterResponse = result.Response.ItemGachaResult.ItemMaster;
		var itemType = (ItemType)masterResponse.TypeId;

		// Matches on both ItemType and Id; FirstOrDefault yields null if the player holds no
		// matching item.
		var captured_item = SingletonMonoBehaviour<UserService>.Instance.ItemList.Where(
			( _item ) => _item.ItemType == itemType
						&& _item.Id == masterResponse.ChildMasterId ).FirstOrDefault();

		// 取得したアイテムの名前を表示
		nameLabel.text = masterResponse.Name;

		newIconObject.SetActive( result.IsNew );
		// Items never show the awake badge.
		awakeIconObject.SetActive( false );
		itemIconObject.SetActive( true );
		unitIconObject.SetActive( false );

		// アイテムのアイコンをセット
		var icon = itemIconObject.transform.Find( "Icon" ).GetComponent<UI2DSprite>();
		// The sprite comes ready-made from the result rather than being loaded here.
		icon.sprite2D = result.ItemSprite;

		// アイテム所持数を表示
		var itemStatus = itemStatusObject.transform;
		var beforeCountLabel = itemStatus.Find( "Count/Number" ).GetComponent<UILabel>();
		var countPlusLabel   = itemStatus.Find( "Count/PlusNumber" ).GetComponent<UILabel>();

		// The before count comes from the response, while the current count comes from the owned
		// item in UserService, so that list must already reflect the gacha.
		beforeCountLabel.text = result.Response.ItemGachaResult.BeforeCount.ToString();
		countPlusLabel.text   = captured_item.Count.ToString();

	}
}
