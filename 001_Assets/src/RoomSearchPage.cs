/*
 * A popup for editing a RoomSearchCondition. OpenAsync stores the condition and opens the popup.
 * Each time the popup is prepared, the lists and switches are filled from that condition. The OK
 * button writes the chosen values back into the same object and then closes the popup. The caller
 * learns of the close through the returned observable and reads the result from Condition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Linq;
using Text = UnityEngine.UI.Text;
using ExitGames.Client.Photon;
using UniRx;


public class RoomSearchPage : PopupComponent
{
	[SerializeField] private Transform multiSettingTransform;
	[SerializeField] private UIPopupList playStylePopupList;
	[SerializeField] private UIPopupList partyRecruitPopupList;
	[SerializeField] private UIPopupList playerCountPopupList;
	[SerializeField] private UIPopupList battleSpeedPopupList;
	[SerializeField] private SwitchButton guildSwitchButton;
	[SerializeField] private SwitchButton friendSwitchButton;
	[SerializeField] private UIButton okButton;
	public RoomSearchCondition Condition { get; private set; }

	public static RoomSearchPage Create()
	{
		var popup = PreparePopupPrefab<RoomSearchPage>("Quest/Prefabs/Multi", "MultiRoomSearchPanel");
		return popup;
	}

	public IObservable<RoomSearchPage> OpenAsync(RoomSearchCondition condition)
	{
		// The close stream is built before Open so the close is not missed; Take(1) with
		// PublishLast and RefCount hands every subscriber the single result, which is the page
		// itself.
		var observable = OnCloseAsObservable().Take(1).Select(_ => this).PublishLast().RefCount();
		Condition = condition;
		Open();
		return observable;
	}

	protected override void PrepareOnce()
	{
		OnPrepareAsObservable().Subscribe(_ =>
		{
			// Runs on every prepare, so reopening the popup shows the latest Condition.
			playStylePopupList.value = RoomParameter.PLAY_STYLE_MAP[Condition.PlayStyle];
			partyRecruitPopupList.value = RoomParameter.PARTY_RECRUIT_MAP[Condition.PartyRecruit];
			playerCountPopupList.value = RoomParameter.PLAYER_COUNT_MAP[Condition.PlayerCount];
			battleSpeedPopupList.value = RoomParameter.BATTLE_SPEED_MAP[Condition.BattleSpeed];
			guildSwitchButton.Prepare(true, Condition.IsGuildOnly);
			friendSwitchButton.Prepare(true, Condition.IsFriendOnly);
		});

		okButton.OnClickAsObservable().Subscribe(_ =>
		{
			// This is the caller's object, not a copy, so the caller sees the edits even without
			// reading the page.
			RoomSearchCondition condition = Condition;
			// Each selected label is matched back to its enum value, and the given None is the
			// value to use when no label matches.
			condition.PlayStyle = RoomParameter.PLAY_STYLE_MAP.FindByValue(playStylePopupList.value, RoomParameter.RoomPlayStyle.None);
			condition.PartyRecruit = RoomParameter.PARTY_RECRUIT_MAP.FindByValue(partyRecruitPopupList.value, RoomParameter.RoomPartyRecruit.None);
			condition.PlayerCount = RoomParameter.PLAYER_COUNT_MAP.FindByValue(playerCountPopupList.value, RoomParameter.RoomPlayerCount.None);
			condition.BattleSpeed = RoomParameter.BATTLE_SPEED_MAP.FindByValue(battleSpeedPopupList.value, RoomParameter.RoomBattleSpeed.None);
			condition.IsFriendOnly = friendSwitchButton.Value;
			condition.IsGuildOnly = guildSwitchButton.Value;
			// The hashed password is cleared whenever the filters are applied.
			condition.HashPassword = null;
			Close();
		});
	}

	/// <summary>
	/// Unity calls Reset in the editor to fill the serialized fields; Filter3 holds battle speed
	/// and Filter4 holds player count.
	/// </summary>
	void Reset()
	{
		multiSettingTransform = transform.Find("PopUp/MultiSetting");
		var multiSetting = multiSettingTransform;
		playStylePopupList = multiSetting.FindComponent<UIPopupList>("Filter1/BG");
		partyRecruitPopupList = multiSetting.FindComponent<UIPopupList>("Filter2/BG");
		battleSpeedPopupList = multiSetting.FindComponent<UIPopupList>("Filter3/BG");
		playerCountPopupList = multiSetting.FindComponent<UIPopupList>("Filter4/BG");
		guildSwitchButton = multiSetting.FindComponent<SwitchButton>("Filter5/Button/SwitchButton");
		friendSwitchButton = multiSetting.FindComponent<SwitchButton>("Filter6/Button/SwitchButton");
		okButton = multiSetting.FindComponent<UIButton>("OK");
	}
}
