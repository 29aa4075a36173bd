/*
 * First multiplayer popup, with buttons to quick-create a two- or three-player room, join as a
 * guest, open the detailed host settings, or cancel; each button calls back into the parent page.
 * On prepare, the host buttons and the caution label reflect whether the quest's stage allows
 * creating a room. Both create buttons check stamina first. They then reuse the saved last
 * condition and override only the player count.
 */
using System;
using API;
using UniRx;
using UnityEngine;
using Constant;

public class MultiSettingPopup : PopupComponent
{
    [SerializeField] private UIButton playWith2PButton;
    [SerializeField] private UIButton playWith3PButton;
    [SerializeField] private UIButton playAsGuestButton;
    [SerializeField] private UIButton cancelButton;
    [SerializeField] private UIButton settingButton;
    [SerializeField] private UILabel cautionLabel;

    private IMultiSettingPage parent;
    public RoomParameter Parameter
    {
        get
        {
            var parameter = this.parent.Parameter;

            // Every read of Parameter applies the saved last condition to the parent's parameter
            // again, so each caller receives the host's previous settings.
            var lastCondition = Singleton<PrefsUtil>.Instance.GetDictionary<object>(RoomParameter.MULTI_LAST_CONDITION_KEY);
            if (lastCondition.IsPresent())
                parameter.FromHashForHostSetting(lastCondition);

            return parameter;
        }
    }

    public static MultiSettingPopup Open(IMultiSettingPage parent)
    {
        var popup = PreparePopupPrefab<MultiSettingPopup>("Quest/Prefabs/Multi", "MultiSettingPopup");

        popup.parent = parent;

        popup.Open();

        return popup;
    }

    protected override void PrepareOnce()
    {
        this.PrepareEvent();

        this.OnPrepareAsObservable().Subscribe(_ =>
        {
            // The quest comes from the parameter's QuestId and the stage from the quest's StageId;
            // the button state depends on that stage.
            var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[this.Parameter.QuestId];
            var stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];

            this.PrepareButtonStatus(stage);
        });

        this.OnCloseAsObservable().Subscribe();
    }

    private void PrepareEvent()
    {
        playWith2PButton.OnClickAsObservable().Subscribe(_ => {
            var parameter = this.Parameter;

            var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[parameter.QuestId];
            if (!QuestStartHelper.HasEnoughStamina(quest))
            {
                this.parent.OnCancelSimpleAndConfirmCureStamina();
                return;
            }

            // Only PlayerCount is changed here; every other field keeps its value from the saved
            // last condition.
            parameter.PlayerCount = RoomParameter.RoomPlayerCount.Two;
            this.parent.OnCreateRoom(parameter);
        });

        playWith3PButton.OnClickAsObservable().Subscribe(_ => {
            var parameter = this.Parameter;

            var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[parameter.QuestId];
            if (!QuestStartHelper.HasEnoughStamina(quest))
            {
                this.parent.OnCancelSimpleAndConfirmCureStamina();
                return;
            }

            parameter.PlayerCount = RoomParameter.RoomPlayerCount.Three;
            this.parent.OnCreateRoom(parameter);
        });

        playAsGuestButton.OnClickAsObservable().Subscribe(_ => this.parent.OnSearchRoom());
        cancelButton.OnClickAsObservable().Subscribe(_ => this.parent.OnCancelSimple());
        settingButton.OnClickAsObservable().Subscribe(_ => this.parent.OnOpenDetail());
    }

    private void PrepareButtonStatus(Stage stage)
    {
        // All three host actions depend on CanCreateMultiRoom, and the guest button is left
        // unchanged.
        this.playWith2PButton.isEnabled = stage.CanCreateMultiRoom;
        this.playWith3PButton.isEnabled = stage.CanCreateMultiRoom;
        this.settingButton.isEnabled = stage.CanCreateMultiRoom;

        // The label is shown first. When room creation is allowed, it shows the remaining host
        // count for a limited quest and is hidden otherwise. When room creation is not allowed, it
        // shows the daily-limit message.
        this.cautionLabel.gameObject.SetActive(true);

        if (stage.CanCreateMultiRoom)
        {
            if (stage.IsClearAndLimitedConditionQuest)
            {
                this.cautionLabel.text = string.Format("あと{0}回ホストとして参加できます。", stage.MultiHostRestCount);
            }
            else
            {
                this.cautionLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            this.cautionLabel.text = "本日の回数制限に達したためホストとして参加できません。";
        }
    }

    private void PlayTween(Transform tweenTransform, bool forward)
    {
        tweenTransform.gameObject.SetActive(true);

        var tween = tweenTransform.GetComponent<UIPlayTween>();
        if (tween != null)
        {
            tween.Play(forward);
        }
    }

    void Reset()
    {
        var playStyleTransform = this.transform.Find("PopUp/PlayStyle");
        
        this.playWith2PButton = playStyleTransform.FindComponent<UIButton>("Host/2");
        this.playWith3PButton = playStyleTransform.FindComponent<UIButton>("Host/3");
        this.playAsGuestButton = playStyleTransform.FindComponent<UIButton>("Guest/OK");
        this.cancelButton = playStyleTransform.FindComponent<UIButton>("Cancel");
        this.settingButton = playStyleTransform.FindComponent<UIButton>("Host/Setting");
    }
}
