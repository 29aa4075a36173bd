/*
 * Shop menu page with links to the lunastone shop and the law page, plus three slot-expansion
 * actions. Each expansion asks for confirmation and checks the cached wallet holds at least
 * CONSUME_LUNASTONE_COUNT stones. It then sends a RaiseUpperLimitRequest with the slot type,
 * applies the returned wallet and updates to UserService, and reports the new maximum.
 */
using UnityEngine;
using UniRx;
using Promises;

public class ShopCategoryPage : Page
{
	/// <summary>
	/// The int values are sent as the request Type: FRIEND 0, UNIT 1, REGALIA 2.
	/// </summary>
	public enum UpperLimitType : int {
		FRIEND = 0,
		UNIT,
		REGALIA,
	}

	public static readonly int FRIENDS_UPPER_LIMIT_STEP = 5;
	public static readonly int UNITS_UPPER_LIMIT_STEP   = 5;
	/// <summary>
	/// Compared against the locally cached wallet count; the confirmation texts hardcode five.
	/// </summary>
	public static readonly int CONSUME_LUNASTONE_COUNT  = 5;

	public override void Prepare() {
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy( this );

		UseSubHeader( "ショップ" );
		UseBGM( PageBgm.MyPage );
		UseBackground( "MyPage/Common" );

		PrepareAssetBundle().Done( () => {
			PreparePart();
			Prepared();
			Enable();

			SlideInAll().Done( () => {
				// Other buttons are enabled only after the slide-in finishes, passing "6_etc"
				// as-is.
				Page.manager.EnableOtherButtons( "6_etc" );
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy( this );
			} );
		} );
	}

	public override void Teardown() {
		SlideOutAll().Done( () => Disable() );
	}

	void PreparePart() {
		var t = transform.Find( "ShopCategory" );

		AddPart( t.gameObject, transform.TransformPoint( new Vector3( 1000.0f, 0f, 0f ) ), transform.TransformPoint( Vector3.zero ) );
	}


	public void OnLunaStoneClick() {
		// Pushes this page so back navigation returns to the shop category.
		Page.stack.Push( this );
		Teardown();

		ShopPage.Show();
	}

	public void OnByelawClick() {
		Page.stack.Push( this );
		Teardown();

		var anchor = new Page.Anchor( 0, 0, 0, 0 );
		Page.PreparePrefab( "Shop/Prefabs", "ShopLawPanel", Page.manager.L2Object, anchor ).GetComponent<ShopLawPage>().Prepare();
	}

	public void OnExpandFriendClick() {
		string baseMes = "ルナストーンを５つ使って\nフレンド枠を５個拡張しますか？";

		// The Done callback runs only when the player confirms; on a shortfall no request is sent.
		Popup.Instance.Confirm( baseMes ).Done( () => {
			// ルナストーンチェック
			if ( SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count < CONSUME_LUNASTONE_COUNT ) {
				Popup.Instance.Message( "ルナストーンが不足しています" );
				return;
			}

			// The message reads MaxFriend after UpdateFromResponse, e.g. if the updates raise it
			// from 20 to 25, it shows 25.
			ExecuteRaiseUpperLimit( UpperLimitType.FRIEND ).Done( ( res ) => {
				this.UpdateFromResponse( res as API.RaiseUpperLimitResponse );
				// 表示の更新
				Popup.Instance.Message( string.Format( "フレンド枠を{0}個に拡張しました", SingletonMonoBehaviour<UserService>.Instance.Player.MaxFriend ) );
			} );
		} );
	}

	public void OnExpandUnitsClick() {
		string baseMes = "ルナストーンを５つ使って\nユニット枠を５個拡張しますか？";

		Popup.Instance.Confirm( baseMes ).Done( () => {
			// ルナストーンチェック
			if ( SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count < CONSUME_LUNASTONE_COUNT ) {
				Popup.Instance.Message( "ルナストーンが不足しています" );
				return;
			}

			ExecuteRaiseUpperLimit( UpperLimitType.UNIT ).Done( ( res ) => {
				this.UpdateFromResponse( res as API.RaiseUpperLimitResponse );
				// 表示の更新
				Popup.Instance.Message( string.Format( "ユニット枠を{0}個に拡張しました", SingletonMonoBehaviour<UserService>.Instance.Player.MaxUnit ) );
			} );
		} );
	}

	public void OnExpandRegaliaClick() {
		string baseMes = "ルナストーンを５つ使って\nレガリア枠を５個拡張しますか？";

		Popup.Instance.Confirm( baseMes ).Done( () => {
			// ルナストーンチェック
			if ( SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count < CONSUME_LUNASTONE_COUNT ) {
				Popup.Instance.Message( "ルナストーンが不足しています" );
				return;
			}

			ExecuteRaiseUpperLimit( UpperLimitType.REGALIA ).Done( ( res ) => {
				this.UpdateFromResponse( res as API.RaiseUpperLimitResponse );
				// 表示の更新
				Popup.Instance.Message( string.Format( "レガリア枠を{0}個に拡張しました", SingletonMonoBehaviour<UserService>.Instance.Player.MaxRegalia ) );
			} );
		} );
	}

	/// <summary>
	/// Returns the requester's promise; the expansion handlers chain Done on it.
	/// </summary>
	public Promise<API.Response> ExecuteRaiseUpperLimit( UpperLimitType type ) {

		var req    = new API.RaiseUpperLimitRequest();
		req.Type   = (int)type;

		return API.Requester.StartWith( req );
	}

	public void UpdateFromResponse( API.RaiseUpperLimitResponse response ) {
		// When Result is false, UserService is left unchanged.
		if ( response.Result ) {
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse( response.Wallet );
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse( response.Updates );
		}
	}
}
