/*
 * Lets the host choose detailed room settings (play style, party recruit, player count, battle
 * speed, guild, friend and private switches, and a numeric password) and then create a room.
 * Parameter is read through the parent on every access. On prepare, the saved last condition from
 * prefs is applied to that parameter and then copied into the controls. OK checks stamina for the
 * parameter's quest, writes the control values back, saves them to prefs and asks the parent to
 * create the room. Cancel hands control back to the parent.
 */
using System;
using API;
using UniRx;
using UnityEngine;
using Constant;

public class MultiHostSettingPopup : PopupComponent
{
    [SerializeField] private Transform settingTransform;
    [SerializeField] private UIPopupList playStylePopupList;
    [SerializeField] private UIPopupList partyRecruitPopupList;
    [SerializeField] private UIPopupList playerCountPopupList;
    [SerializeField] private UIPopupList battleSpeedPopupList;
    [SerializeField] private SwitchButton guildSwitchButton;
    [SerializeField] private SwitchButton friendSwitchButton;
    [SerializeField] private SwitchButton privateSwitchButton;
    [SerializeField] private UIInput passwordInput;
    [SerializeField] private UILabel passwordLabel;
    [SerializeField] private UIButton okButton;
    [SerializeField] private UIButton cancelButton;

    private IMultiSettingPage parent;
    public RoomParameter Parameter { get { return this.parent.Parameter; } }

    public static MultiHostSettingPopup Open(IMultiSettingPage parent)
    {
        var popup = PreparePopupPrefab<MultiHostSettingPopup>("Quest/Prefabs/Multi", "MultiHostSettingPopUp");

        popup.parent = parent;

        popup.Open();

        return popup;
    }

    protected override void PrepareOnce()
    {
        this.OnPrepareAsObservable().Subscribe(_ => this.PrepareRoomParameter());

        okButton.OnClickAsObservable().Subscribe(_ => {
            var parameter = this.Parameter;

            // Stamina is checked before any control is read. When it is insufficient, nothing is
            // written or saved, and the parent's OnCancelSimpleAndConfirmCureStamina handler runs
            // instead.
            var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[parameter.QuestId];
            if (!QuestStartHelper.HasEnoughStamina(quest))
            {
                this.parent.OnCancelSimpleAndConfirmCureStamina();
                return;
            }

            // Each dropdown's displayed text is looked up in its map to get back the enum value,
            // with None passed as the fallback.
            parameter.PlayStyle = RoomParameter.PLAY_STYLE_MAP.FindByValue(this.playStylePopupList.value, RoomParameter.RoomPlayStyle.None);
            parameter.PartyRecruit = RoomParameter.PARTY_RECRUIT_MAP.FindByValue(this.partyRecruitPopupList.value, RoomParameter.RoomPartyRecruit.None);
            parameter.PlayerCount = RoomParameter.PLAYER_COUNT_MAP.FindByValue(this.playerCountPopupList.value, RoomParameter.RoomPlayerCount.None);
            parameter.BattleSpeed = RoomParameter.BATTLE_SPEED_MAP.FindByValue(this.battleSpeedPopupList.value, RoomParameter.RoomBattleSpeed.None);
            parameter.IsFriendOnly = this.friendSwitchButton.Value;
            parameter.IsGuildOnly = this.guildSwitchButton.Value;
            parameter.IsPrivate = this.privateSwitchButton.Value;
            // The password is taken from the label's text, not from the input's value.
            parameter.Password = this.passwordLabel.text;

            this.SaveConditionForPrefs(parameter);
            this.parent.OnCreateRoom(parameter);
        });

        cancelButton.OnClickAsObservable().Subscribe(_ => this.parent.OnCancelDetail());
    }

    private void PrepareRoomParameter()
    {
        // When a saved last condition exists, it is applied to the parameter before the controls
        // are filled, so the popup reopens with the host's previous choices.
        var lastCondition = Singleton<PrefsUtil>.Instance.GetDictionary<object>(RoomParameter.MULTI_LAST_CONDITION_KEY);
        if (lastCondition.IsPresent())
            this.Parameter.FromHashForHostSetting(lastCondition);

        this.playStylePopupList.value = this.Parameter.PlayStyleText;
        this.partyRecruitPopupList.value = this.Parameter.PartyRecruitText;
        this.playerCountPopupList.value = this.Parameter.PlayerCountText;
        this.battleSpeedPopupList.value = this.Parameter.BattleSpeedText;
        this.friendSwitchButton.Prepare(true, this.Parameter.IsFriendOnly);
        this.guildSwitchButton.Prepare(true, this.Parameter.IsGuildOnly);
        this.privateSwitchButton.Prepare(true, this.Parameter.IsPrivate);

        var password = this.Parameter.Password;

        // The input is limited to PasswordPopup.MAX_INPUT characters and to integer validation.
        this.passwordInput.characterLimit = PasswordPopup.MAX_INPUT;
        this.passwordInput.validation = UIInput.Validation.Integer;
        this.passwordLabel.text = password;
        // The label and the input get the same password, so the displayed text and the edited
        // value start out equal.
        this.passwordInput.value = password;
    }

    void Reset()
    {
        // Editor-time wiring by child path; Filter3 holds battle speed and Filter4 holds player
        // count.
        this.settingTransform = this.transform.Find("PopUp/MultiSetting");
        {
            var t = this.settingTransform; //HACK: ネスト深すぎなので短くしとく
        
            this.playStylePopupList = t.FindComponent<UIPopupList>("Filter1/BG");
            this.partyRecruitPopupList = t.FindComponent<UIPopupList>("Filter2/BG");
            this.battleSpeedPopupList = t.FindComponent<UIPopupList>("Filter3/BG");
            this.playerCountPopupList = t.FindComponent<UIPopupList>("Filter4/BG");
            this.guildSwitchButton = t.FindComponent<SwitchButton>("Filter5/Button/SwitchButton");
            this.friendSwitchButton = t.FindComponent<SwitchButton>("Filter6/Button/SwitchButton");
            this.privateSwitchButton = t.FindComponent<SwitchButton>("Filter7/Button/SwitchButton");
            this.passwordInput = t.FindComponent<UIInput>("Filter8/Text/Password");
            this.passwordLabel = t.FindComponent<UILabel>("Filter8/Text/Password/Label");

            this.okButton = t.FindComponent<UIButton>("OK");
            this.cancelButton = t.FindComponent<UIButton>("Cancel");
        }
    }

    private void SaveConditionForPrefs(RoomParameter parameter)
    {
        // The whole parameter is stored as a hash under the last-condition key, and the prefs are
        // saved right away so that the next prepare can restore it.
        Singleton<PrefsUtil>.Instance.Set(RoomParameter.MULTI_LAST_CONDITION_KEY, parameter.ToHash());
        Singleton<PrefsUtil>.Instance.Save();
    }
}
