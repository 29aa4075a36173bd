/*
 * Lets the player edit their profile message. PrepareOnce finds the OK and Cancel buttons and the
 * input field once, and wires their handlers. Each later prepare event refills the input from
 * playerInformation and re-enables both buttons. OK sends the player's current name with the new
 * message and closes the popup once the update responds.
 */
using UnityEngine;
using UniRx;

/// <summary>
/// プレイヤー情報のメッセージ設定ポップアップ
/// </summary>
public class PlayerInformationMessagePopup : PlayerInformationPopupBase
{
    #region Constant Property

    /// <summary>
    /// メッセージの文字数上限
    /// </summary>
    static readonly private int CHARACTER_LIMIT = 50;

    /// <summary>
    /// メッセージの名称
    /// </summary>
    static readonly private string MESSAGE_TEXT = "メッセージ";

    #endregion

    #region Protected Method

    /// <summary>
    /// 準備(一回限り)
    /// </summary>
    protected override void PrepareOnce()
    {
        var popUp = this.transform.Find("PopUp");

        UIButton okButton = popUp.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton = popUp.Find("Cancel").GetComponent<UIButton>();

        // Disabling UIPlayTween stops NGUI from playing these buttons' click tweens.
        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        UIInput playerMessageInput = popUp.Find("GuildMemo/Text").GetComponent<UIInput>();

        OnPrepareAsObservable().Subscribe(_ =>
        {
            playerMessageInput.value = playerInformation.Message;
            if (string.IsNullOrEmpty(playerInformation.Message))
            {
                // The placeholder is set only for an empty message and is never cleared on later
                // prepares.
                playerMessageInput.defaultText = string.Format("{0}を入力してください", MESSAGE_TEXT);
            }

            okButton.SetEnabled(true);
            cancelButton.SetEnabled(true);
        });

        System.Action submit = () =>
        {
            string newMessage = playerMessageInput.value;
            // Only an empty message is rejected here. The popup stays open with the limit text
            // shown.
            if (string.IsNullOrEmpty(newMessage))
            {
                Popup.Instance.Message("1文字以上" + CHARACTER_LIMIT + "文字以内で入力してください。");
                return;
            }

            // With no playerInformation the popup closes without sending anything.
            if (playerInformation != null)
            {
                // The name comes from UserService, so only the message changes. The local copy is
                // updated and the popup closed only after the update emits.
                UpdatePlayerInformation(SingletonMonoBehaviour<UserService>.Instance.Player.Name, newMessage).Subscribe(__ =>
                {
                    if (playerInformation.Message != newMessage)
                    {
                        playerInformation.Message = newMessage;
                    }
                    Close();
                });
            }
            else
            {
                Close();
            }
        };

        okButton.OnClickAsObservable()
            .Subscribe(_ => submit());

        cancelButton.OnClickAsObservable()
            .Subscribe(_ => Close());
    }

    #endregion
}
