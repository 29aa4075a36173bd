/*
 * Fills one multiplayer room row from a RoomListPage.MultiRoom and passes that same room back when
 * the row is tapped. Prepare stores the room, resolves the child widgets by path under this item's
 * transform, and then writes every label and sprite from the room's parameter, server response,
 * stage and quest. SetOnClick uses the cached button and the stored room, so it has to be called
 * after Prepare.
 */
using UnityEngine;
using API;

[Prefab("Quest/Prefabs/Multi/MultiRoomListItem")]
public class RoomListItem : MonoBehaviour {

	private GameObject lockObject;
	private UILabel questNameLabel;
	private UISprite attributeSprite;
	private UISprite difficultySprite;
	private UILabel battleSpeedLabel;
	private UILabel hostRankLabel;
	private UILabel hostNameLabel;
	private UILabel memberNumberLabel;
	private UILabel playStyleLabel;
	private UISprite recruitIconSprite;
	private UILabel recruitLabel;
	private UI2DSprite unitIconSprite;
	private UILabel unitLevelLabel;
	private UIButton listItemButton;
	private PlayerTitleItem playerTitleItem;

	/// <summary>
	/// Room shown by this row; it is kept so the click handler can hand it back to the caller.
	/// </summary>
	private RoomListPage.MultiRoom multiRoom;

	/// <summary>
	/// The order matters: PrepareCache must fill the widget fields before PrepareView writes to
	/// them.
	/// </summary>
	public void Prepare(RoomListPage.MultiRoom multiRoom) {
		this.multiRoom = multiRoom;
		PrepareCache();
		PrepareView(multiRoom);
	}
		
	/// <summary>
	/// Child paths must match the prefab hierarchy; Transform.Find returns null for a missing path,
	/// so a missing "Lock" child throws at .gameObject.
	/// </summary>
	private void PrepareCache() {
		lockObject = transform.Find("Lock").gameObject;
		questNameLabel = transform.FindComponent<UILabel>("QuestName");
		attributeSprite = transform.FindComponent<UISprite>("Attribute");
		battleSpeedLabel = transform.FindComponent<UILabel>("BattleSpeed/Text");
		hostRankLabel = transform.FindComponent<UILabel>("HostName/Rank");
		hostNameLabel = transform.FindComponent<UILabel>("HostName/Name");
		memberNumberLabel = transform.FindComponent<UILabel>("Member/Number");
		playStyleLabel = transform.FindComponent<UILabel>("PlayStyle/Text");
		unitIconSprite = transform.FindComponent<UI2DSprite>("UnitListItem/icon");
		unitLevelLabel = transform.FindComponent<UILabel>("UnitListItem/Lv");
		difficultySprite = transform.FindComponent<UISprite>("Difficulty/Icon");
		recruitIconSprite = transform.FindComponent<UISprite>("Recruit/Icon");
		recruitLabel = transform.FindComponent<UILabel>("Recruit/Text");
		listItemButton = GetComponent<UIButton>();
		playerTitleItem = transform.FindComponent<PlayerTitleItem>("PlayerTitleItem");
	}

	private void PrepareView(RoomListPage.MultiRoom multiRoom) {
		RoomParameter param = multiRoom.Parameter;

		// ロック
		lockObject.SetActive(param.IsPrivate);

		// クエスト名
		if (multiRoom.Stage == null) {
			// When the quest or its stage could not be resolved, the name is left blank.
			questNameLabel.text = string.Empty;
		} else if (multiRoom.Stage.Area.Chapter.IsMainStory) {
			var order = multiRoom.Stage.Area.Master.DisplayOrder;
			// The stage number is the stage's position inside its area: stage Id 1023 in an area
			// whose first stage Id is 1020 gives seq 4, so chapter 3 with display order 2 reads
			// "3章 2-4 Name".
			var seq = multiRoom.Stage.Master.Id - multiRoom.Stage.Area.FirstStage.Id + 1;
			questNameLabel.text = string.Format("{0}章 {1}-{2} {3}", multiRoom.Stage.Area.ChapterId, order, seq, multiRoom.Stage.Master.Name);
		} else {
			questNameLabel.text = multiRoom.Stage.Master.Name;
		}

		// 属性
		if (multiRoom.Stage != null) {
			// The icon shows the boss attribute; without a stage, the prefab's sprite stays as it
			// is.
			var attribute = Unit.Attribute.Find(multiRoom.Stage.Master.BossAttributeId);
			attributeSprite.spriteName = attribute.SpriteName;
		}

		// 難易度
		if (multiRoom.Quest != null) {
			// The quest master's difficulty id is cast straight to Stage.Difficulty to pick the
			// sprite.
			difficultySprite.spriteName = Stage.DifficultySprite((Stage.Difficulty)multiRoom.Quest.DifficultTypeId);
		}

		// 戦闘速度
		battleSpeedLabel.text = RoomParameter.BATTLE_SPEED_MAP[param.BattleSpeed];
		if (param.BattleSpeed == RoomParameter.RoomBattleSpeed.Fast) {
			// Only the Fast speed recolors the label; the other speeds keep the prefab's color.
			battleSpeedLabel.color = new Color(0.98039216f, 0.33333334f, 0.25490198f);
		}

		// プレイスタイル
		playStyleLabel.text = RoomParameter.PLAY_STYLE_MAP[param.PlayStyle];

		// 追加メンバー募集
		if (param.PartyRecruit == RoomParameter.RoomPartyRecruit.None) {
			// No recruiting hides both the icon and its text and clears the sprite name.
			recruitIconSprite.gameObject.SetActive(false);
			recruitIconSprite.spriteName = null;
			recruitLabel.gameObject.SetActive(false);
		} else {
			recruitIconSprite.gameObject.SetActive(true);
			recruitIconSprite.spriteName = RoomParameter.PARTY_RECRUIT_ICON_MAP[param.PartyRecruit];
			recruitLabel.gameObject.SetActive(true);
		}

		// 参加人数/募集人数
		memberNumberLabel.text = string.Format("{0}/{1}", multiRoom.Response.PlayerCount, (int)param.PlayerCount);

		// ホスト名
		API.RoomUserResponse host = multiRoom.Response.HostUser;
		// The rank is shown with a "Rank" prefix, e.g. rank 45 becomes "Rank45".
		hostRankLabel.text = string.Format("Rank{0}", host.Rank);
		hostNameLabel.text = host.Name;

		// リーダーユニット
		Unit lu = multiRoom.HostLeaderUnit;
	    // The icon's asset bundle was queued and fetched by the page before this row was created.
	    unitIconSprite.sprite2D = ResourceService.Instance.LoadSprite(lu.IconPath);
		unitLevelLabel.text = lu.LevelText;

		// 称号
		if (multiRoom.Response.Degree != null) {
			// A title appears only when the response carries one; otherwise the title widget is
			// hidden.
			var degree = new Degree(multiRoom.Response.Degree);
			playerTitleItem.FindComponent<UI2DSprite>("Icon").sprite2D = ResourceService.Instance.LoadSprite(degree.AssetBundleFilePath());
			playerTitleItem.FindComponent<UILabel>("Text").text = degree.Name;

			playerTitleItem.gameObject.SetActive(true);
		} else {
			playerTitleItem.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The callback receives the room stored by Prepare, not a value captured at the time of this
	/// call.
	/// </summary>
	public void SetOnClick(System.Action<RoomListPage.MultiRoom> onClick) {
		listItemButton.SetOnClick(() => {
			onClick(multiRoom);
		});
	}
}
