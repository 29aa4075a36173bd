/*
 * Two-button popup built on PopupComponent. Callers fill its fields (usually after SetDefault) and
 * then call Open. PrepareOnce subscribes once to copy those fields into the labels and sprites at
 * each prepare, route each click to its stored action and then close, and clear both actions on
 * close. The static helpers build specific popups from the "MyPage/Prefabs/SelectPopup" prefab;
 * their actions push the current page onto the stack, tear it down and open a unit list, regalia
 * list, shop category or shop page.
 */
using UnityEngine;
using System;
using UniRx;

public class SelectPopup : PopupComponent
{
	/// <summary>
	/// Sprite names assigned to the button backgrounds.
	/// </summary>
	private static readonly string BUTTON_GREEN = "buttonGreen";
	private static readonly string BUTTON_RED = "buttonRed";

	protected           string   title;
	protected           string   message;

	protected           string   leftLabelText;
	protected           string   rightLabelText;

	protected           string   leftBgSpriteName;
	protected           string   rightBgSpriteName;

	protected           Action   onLeftClick;
	protected           Action   onRightClick;

	/// <summary>
	/// Only the title and message are set here; labels, sprites and actions must be assigned before
	/// calling, because they are read when the popup prepares.
	/// </summary>
	public Promises.Promise Open( string title, string message ) {
		this.title   = title;
		this.message = message;

		return Open();
	}

	/// <summary>
	/// Overwrites every field, so callers must set their overrides after this call.
	/// </summary>
	public void SetDefault() {
		title          = string.Empty;
		message        = string.Empty;

		leftLabelText  = "OK";
		onLeftClick    = null;

		rightLabelText = "キャンセル";
		onRightClick   = null;

		leftBgSpriteName  = BUTTON_GREEN;
		rightBgSpriteName = BUTTON_GREEN;
	}

	protected override void PrepareOnce() {
		Transform popupTransform = transform.Find( "PopUp" );

		UIButton leftButton = popupTransform.Find( "Left" ).GetComponent<UIButton>();
		UIButton rightButton = popupTransform.Find( "Right" ).GetComponent<UIButton>();

		leftButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
		rightButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

		// ポップアップの表示が切り替わる時点でPopupComponentから各内容を描画
		OnPrepareAsObservable().Subscribe( _ => {
			popupTransform.Find( "Text/Confirmation" ).GetComponent<UILabel>().text  = title;
			popupTransform.Find( "Text/ConfirmationText" ).GetComponent<UILabel>().text = message;

			leftButton.transform.Find( "Label" ).GetComponent<UILabel>().text      = leftLabelText;
			rightButton.transform.Find( "Label" ).GetComponent<UILabel>().text     = rightLabelText;
			leftButton.transform.Find( "Background" ).GetComponent<UISprite>().spriteName = leftBgSpriteName;
			rightButton.transform.Find( "Background" ).GetComponent<UISprite>().spriteName = rightBgSpriteName;
		} );

		leftButton.OnClickAsObservable().Subscribe( _ => {
			OnLeftClick();
		} );

		rightButton.OnClickAsObservable().Subscribe( _ => {
			OnRightClick();
		} );

		// Clearing the actions on close keeps a reused instance from running old callbacks unless
		// new ones are set.
		OnCloseAsObservable().Subscribe( _ => {
			onLeftClick  = null;
			onRightClick = null;
		} );
	}

	/// <summary>
	/// With a null action the button only closes the popup.
	/// </summary>
	protected void OnLeftClick() {
		if ( onLeftClick != null ) {
			onLeftClick();
		}

		Close();
	}

	protected void OnRightClick() {
		if ( onRightClick != null ) {
			onRightClick();
		}

		Close();
	}

	/// <summary>
	/// ユニットを売却orユニット登録枠を拡張するよう促すポップアップ
	/// </summary>
	public static void UnitLimitAlertPopup() {
		var popup = PreparePopupPrefab<SelectPopup>( "MyPage/Prefabs", "SelectPopup" );

		popup.SetDefault();
		string title = "注意";
		string mes = "ユニットの所持数がいっぱいです。\n売却してユニットの所持数を減らすかユニット所持数を増やしてください";
		string leftLabel = "売却";
		string rightLabel = "枠拡張";
		// Opens the UnitList prefab on the L2 layer in SELL mode with the anchor passed as-is.
		Action leftButtonCallback = () => {
			Page.stack.Push( Page.current );
			Page.current.Teardown();
			var anchor = new Page.Anchor( 0, 193, 0, -193 );
			Transform t = Page.PreparePrefab( "Units/Prefabs", "UnitList", Page.manager.L2Object, anchor, false );
			UnitListPage unitListPage = t.GetComponent<UnitListPage>();
			unitListPage.Prepare( UnitListPage.Action.SELL, null );
		};

		// Leads to the shop category page, where ShopCategoryPage offers the slot expansions.
		Action rightButtonCallback = () => {
			Page.stack.Push( Page.current );
			Page.current.Teardown();
			var anchor = new Page.Anchor( 0, 0, 0, 0 );
			Transform t = Page.PreparePrefab( "Shop/Prefabs", "ShopCategoryPanel", Page.manager.L2Object, anchor, false );
			ShopCategoryPage scp = t.GetComponent<ShopCategoryPage>();
			scp.Prepare();
		};

		popup.leftLabelText    = leftLabel;
		popup.onLeftClick      = leftButtonCallback;
		popup.rightLabelText   = rightLabel;
		popup.onRightClick     = rightButtonCallback;

		popup.Open( title, mes );
	}

	/// <summary>
	/// レガリアを売却orレガリア登録枠を拡張するよう促すポップアップ
	/// </summary>
	public static void RegaliaLimitAlertPopup() {
		var popup = PreparePopupPrefab<SelectPopup>( "MyPage/Prefabs", "SelectPopup" );

		popup.SetDefault();
		string title = "注意";
		string mes = "レガリアの所持数がいっぱいです。\n強化・進化・売却をしてレガリアの所持数を減らすかレガリア所持数を増やしてください";
		string leftLabel = "レガリア";
		string rightLabel = "枠拡張";
		Action leftButtonCallback = () => {
			Page.stack.Push( Page.current );
			Page.current.Teardown();
			RegaliaListPage.Show( RegaliaListPage.ListCategory.Composite );
		};

		Action rightButtonCallback = () => {
			Page.stack.Push( Page.current );
			Page.current.Teardown();
			var anchor = new Page.Anchor( 0, 0, 0, 0 );
			Transform t = Page.PreparePrefab( "Shop/Prefabs", "ShopCategoryPanel", Page.manager.L2Object, anchor, false );
			ShopCategoryPage scp = t.GetComponent<ShopCategoryPage>();
			scp.Prepare();
		};

		popup.leftLabelText    = leftLabel;
		popup.onLeftClick      = leftButtonCallback;
		popup.rightLabelText   = rightLabel;
		popup.onRightClick     = rightButtonCallback;

		popup.Open( title, mes );
	}

	/// <summary>
	/// ショップへ行くよう促すポップアップ
	/// </summary>
	public static void ShopPopup( string baseMessage, PopupComponent _popup=null ) {
		var popup = PreparePopupPrefab<SelectPopup>( "MyPage/Prefabs", "SelectPopup" );

		string title = "注意";
		string mes   = baseMessage + "\nショップへ行きますか？";

		Action leftButtonCallback = () => {
			// Closes the caller's popup, if one was passed, before navigating away.
			if ( _popup != null ) {
				_popup.Close();
			}

			Page.stack.Push( Page.current );
			Page.current.Teardown();
			ShopPage.Show();
		};

		popup.SetDefault();
		popup.onLeftClick  = leftButtonCallback;
		// The right button only closes; its label stays as set by SetDefault.
		popup.onRightClick = null;

		// Only the right background changes to red; the left stays green.
		popup.rightBgSpriteName = BUTTON_RED;

		popup.Open( title, mes );
	}

}
