/*
 * Guild settings page showing the guild's name, play style and recruiting/auth state, with one
 * popup per setting and buttons enabled by the player's guild role. On every prepare, EditedGuild
 * is replaced by UserService's Guild.Clone(). PrepareEdit subscribes before PrepareSetting, so
 * that clone is made before the prepare handler reads it for labels. Each popup is opened with a
 * fresh clone, and when any popup tears down, the labels are redrawn from EditedGuild.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// ギルド設定ページ
/// </summary>
public class GuildSettingPage : ObservablePage
{
	/// <summary>
	/// 編集するギルド
	/// </summary>
	public Guild EditedGuild { get; private set; }

	/// <summary>
	/// 初期化の前処理
	/// </summary>
	protected override void PrepareOnce()
	{
		// When the page asks for resources, the guild background and installation sprites are
		// queued.
		this.OnWillFetchResourceAsObservable().Subscribe((_) =>
		{
			this.WillFetchResource();
		});

		// 背景、ヘッダー
		this.UseBackground("Mypage/GuildCategoryBG_1");

		// 使わないものを隠す
		this.HideHeader();

		// 編集ギルドの取得
		this.PrepareEdit();

		// パートの準備
		this.PreparePart();

		// ギルド設定ボタンの準備
		this.PrepareSetting();

		// BGM
		this.UseBGM(PageBgm.GuildBgm);

		// ギルドヘッダーの使用
		this.UseGuildHeader(false);
		this.UseGuildSubHeader("ギルド設定");
	}

	/// <summary>
	/// パートの準備
	/// </summary>
	private void PreparePart()
	{
		var grid = this.transform.Find("GuildSetting");
		var gridObject = grid.gameObject;

		// Maps a local x offset to a world point; the part slides from x=1000 to the origin.
		System.Func<float, Vector3> gridPosition = x =>
		{
			return this.transform.TransformPoint(new Vector3(x, 0f, 0f));
		};

		this.AddPart(gridObject, gridPosition(1000), gridPosition(0));
	}

	/// <summary>
	/// 編集ギルドの準備
	/// </summary>
	private void PrepareEdit()
	{
		this.OnPrepareAsObservable().Subscribe((_) =>
		{
			this.PrepareEditGuild();
		});
	}

	/// <summary>
	/// 編集ギルドの取得
	/// </summary>
	private void PrepareEditGuild()
	{
		this.EditedGuild = SingletonMonoBehaviour<UserService>.Instance.Guild.Clone();
	}

	/// <summary>
	/// 設定の準備
	/// </summary>
	private void PrepareSetting()
	{
		// ギルドの設定
		var settingTransform = this.transform.Find("GuildSetting/Setting");

		// ギルド名の設定
		var guildNameTransform = settingTransform.Find("GuildName");
		var guildNameButton = guildNameTransform.Find("Button").GetComponent<UIButton>();
		var guildNameLabel = guildNameTransform.Find("Label").GetComponent<UILabel>();

		// メモの設定
		var guildMemoTransform = settingTransform.Find("Memo");
		var guildMemoButton = guildMemoTransform.Find("Button").GetComponent<UIButton>();
		var guildMemoLabel = guildMemoTransform.Find("Label").GetComponent<UILabel>();

		// 活動時間の設定
		var actionPlanTransform = settingTransform.Find("ActionPlan");
		var actionPlanButton = actionPlanTransform.Find("Button").GetComponent<UIButton>();
		var actionPlanLabel = actionPlanTransform.Find("Label").GetComponent<UILabel>();

		// 認証設定の設定
		var certificationTransform = settingTransform.Find("Certification");
		var certificationButton = certificationTransform.Find("Button").GetComponent<UIButton>();
		var certificationLabel = certificationTransform.Find("Label").GetComponent<UILabel>();

		// メモの設定
		var messageTransform = settingTransform.Find("Memo");
		var messageButton = messageTransform.Find("Button").GetComponent<UIButton>();
		var messageLabel = messageTransform.Find("Label").GetComponent<UILabel>();

		// 権限移譲の設定
		var authorityManagementButton = settingTransform.Find("AuthorityManagement/Button").GetComponent<UIButton>();

		// ボタンをアップデートするアクション
		Action updateButton = () =>
		{
			// Only a Master may rename the guild. Master or SubMaster may change the memo, play
			// style, authority management and certification. For example, a SubMaster gets every
			// button except the name, and any other role gets none.
			var role = SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.Role;
			var isMaster = role == GuildMemberRole.Master;
			var isSubMasterOrMaster = (role == GuildMemberRole.Master || role == GuildMemberRole.SubMaster);

			var isGuildNameEnabled = isMaster;
			var isGuildMemoEnabled = isSubMasterOrMaster;
			var isActionPlanEnabled = isSubMasterOrMaster;
			var isAuthorityManagementEnabled = isSubMasterOrMaster;
			var isCertificationEnabled = isSubMasterOrMaster;

			UIButtonExtensions.SetEnabled(guildNameButton, isGuildNameEnabled);
			UIButtonExtensions.SetEnabled(guildMemoButton,  isGuildMemoEnabled);
			UIButtonExtensions.SetEnabled(actionPlanButton, isActionPlanEnabled);
			UIButtonExtensions.SetEnabled(authorityManagementButton, isAuthorityManagementEnabled);
			UIButtonExtensions.SetEnabled(certificationButton, isCertificationEnabled);
		};

		// ラベルをアップデートするアクション
		Action updateLabel = () =>
		{
			var guild = this.EditedGuild;

			// ギルドヘッダーの準備
			this.PrepareGuildHeader(guild);

			guildNameLabel.text = guild.Name;
			actionPlanLabel.text = guild.PlayStyleDisplayString;
			// Shows the recruiting and auth display strings joined as "recruiting / auth".
			certificationLabel.text = string.Format("{0} / {1}", guild.RecruitingDisplayString, guild.NeedAuthDisplayString);
		};

		// 準備時の処理
		this.OnPrepareAsObservable().Subscribe((_) =>
		{
			updateButton();
			updateLabel();
		});

		// ポップアップを使ったギルド編集と、ボタンの設定
		Action<UIButton, GuildSettingPopupBase> bind = (button, popup) =>
		{
			// Each tap reclones the stored guild first, so a popup starts from the current
			// UserService guild rather than from a previous popup's edits.
			button.OnClickAsObservable().Subscribe((_) =>
			{
				this.PrepareEditGuild();
				popup.Open(this.EditedGuild);
			});

			// Popup teardown refreshes only the labels; button states are recomputed only on page
			// prepare.
			popup.OnTeardownAsObservable().Subscribe((_) =>
			{
				updateLabel();
			});
		};

		// ギルド名変更ポップアップ
		var guildNamePopup = PopupComponent.PreparePopupPrefab<GuildNamePopup>("Common/Prefabs", "GuildNameEditPopup");

		// 活動時間変更ポップアップ
		var actionPopup = PopupComponent.PreparePopupPrefab<GuildActionPlanPopup>("Realm/Prefabs", "GuildActionPlanPopUp");

		// 認証設定ポップアップ
		var certificationPopup = PopupComponent.PreparePopupPrefab<GuildAuthenticationPopUp>(
			"Realm/Prefabs", "GuildAuthenticationPopUp");

		// ギルドメモ変更ポップアップ
		var messagePopup = PopupComponent.PreparePopupPrefab<GuildMemoPopup>("Common/Prefabs", "GuildMemoEditPopup");

		// 各項目のボタンとポップアップを紐付ける
		bind(guildNameButton, guildNamePopup);
		bind(actionPlanButton, actionPopup);
		bind(certificationButton, certificationPopup);
		bind(messageButton, messagePopup);

		// 権限移譲ボタン
		var confirmationMessageText = Page.manager.L5Object.transform.Find("ConfirmationMessagePopUp/PopUp/Text/ConfirmationText").GetComponent<UILabel>();
		var confirmationMessageTextColor = confirmationMessageText.color;
		authorityManagementButton.OnClickAsObservable().Subscribe((_) =>
		{
			// Uses UserService's guild rather than EditedGuild. The authority list page under L2
			// with anchor (0, -68, 0, 0) opens only after that guild's members have been fetched.
			Guild guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
			guild.FetchGuildMembers().Done(() =>
			{
				var anchor = new Page.Anchor(0, -68, 0, 0);
				Page.GoToNextPage<AuthorityManagementListPage>("Realm/Prefabs", "AuthorityManagementListPanel", Page.manager.L2Object, anchor).Subscribe((page) =>
				{
					page.Prepare();
				});
			});
		});
	}

	/// <summary>
	/// リソースをフェッチすることを伝える
	/// </summary>
	private void WillFetchResource()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetBackground("MyPage/GuildCategoryBG"), 0);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/common/installation", 0);
	}
}
