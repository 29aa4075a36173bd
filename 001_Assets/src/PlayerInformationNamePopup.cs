/*
 * Lets the player change their name. PrepareOnce finds the controls once and wires their handlers.
 * Each prepare event refills the input and enables OK only if the player's CanUpdateName flag
 * allows it. An OK click rejects an unchanged or empty name, then asks for confirmation. Only
 * after confirmation does submit send the new name with the player's current message and close the
 * popup once the update responds.
 */
using UnityEngine;
using UniRx;

/// <summary>
/// プレイヤー情報のネーム設定ポップアップ
/// </summary>
public class PlayerInformationNamePopup : PlayerInformationPopupBase
{
    #region Protected Method

    /// <summary>
    /// 準備(一回限り)
    /// </summary>
    protected override void PrepareOnce()
    {
        var popUp = this.transform.Find("PopUp");

        UIButton okButton = popUp.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton = popUp.Find("Cancel").GetComponent<UIButton>();

        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        UIInput playerNameInput = popUp.Find("GuildName/Text").GetComponent<UIInput>();

        OnPrepareAsObservable().Subscribe(_ =>
        {
            playerNameInput.value = playerInformation.Name;
            if (string.IsNullOrEmpty(playerInformation.Name))
            {
                playerNameInput.defaultText = "名前を入力してください";
            }

            // This is re-evaluated on every prepare, so the OK state follows the player's current
            // flag.
            okButton.SetEnabled(SingletonMonoBehaviour<UserService>.Instance.Player.CanUpdateName);
            cancelButton.SetEnabled(true);
        });

        System.Action submit = () =>
        {
            string newName = playerNameInput.value;
            if (string.IsNullOrEmpty(newName))
            {
                // This shows the 1 to 8 character range, but only emptiness is checked. It serves
                // as a second guard behind the click handler's own empty check.
                Popup.Instance.Message("1文字以上8文字以内で入力してください。");
                return;
            }

            if (playerInformation != null)
            {
                // The message comes from UserService, so only the name changes. Close waits for
                // the update result.
                UpdatePlayerInformation(newName, SingletonMonoBehaviour<UserService>.Instance.Player.Message).Subscribe(__ =>
                {
                    if (playerInformation.Name != newName)
                    {
                        playerInformation.Name = newName;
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
            .Subscribe(_ => {

                // The name is compared with UserService's player name, not playerInformation.Name.
                // This check runs before the empty check, so when both names are empty the
                // "unchanged" message is shown.
                if (playerNameInput.value == SingletonMonoBehaviour<UserService>.Instance.Player.Name )
                {
                    Popup.Instance.Message("プレイヤー名が変更されていません");
                    return;
                }

                if (string.IsNullOrEmpty(playerNameInput.value ))
                {
                    Popup.Instance.Message("プレイヤー名を入力してください");
                    return;
                }

                // submit runs only from the Done callback, that is, only when the confirmation is
                // accepted.
                Popup.Instance.Confirm(string.Format("プレイヤー名を{0}に変更しますか？", playerNameInput.value)).Done(() => {
                    submit();
                });

            });

        cancelButton.OnClickAsObservable()
            .Subscribe(_ => Close());
    }

    #endregion
}
