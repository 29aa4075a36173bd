/*
 * Edits the guild comment. Each prepare fills the input from editedGuild and hides OK when the
 * member's role value is 0. Otherwise OK sends a settings update with the new memo and the other
 * fields unchanged, then stores the memo in editedGuild and closes.
 */
using UnityEngine;
using UniLinq;
using UniRx;
using Promises;

public class GuildMemoPopup : GuildSettingPopupBase
{
    private static readonly int CHARACTER_LIMIT = 100;
    private static readonly string MEMO_TEXT = "ギルドコメント";

    protected override void PrepareOnce()
    {
        Transform popUpTransform = transform.Find("PopUp");
        UIButton okButton        = popUpTransform.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton    = popUpTransform.Find("Cancel").GetComponent<UIButton>();
        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        UIInput guildMemoInput = popUpTransform.Find("GuildMemo/Text").GetComponent<UIInput>();

        OnPrepareAsObservable().Subscribe(_ =>
        {
            guildMemoInput.value = editedGuild.Memo;

            // The role is compared as an integer; a value of 0 makes the popup view-only.
            bool allow = (int)SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.Role != 0;
            if (allow == false)
            {
                okButton.gameObject.SetActive(false);
            }
            else
            {
                if (string.IsNullOrEmpty(editedGuild.Memo))
                {
                    // The placeholder prompt appears only when there is no existing comment.
                    guildMemoInput.defaultText = string.Format("{0}を入力してください", MEMO_TEXT);
                }
                
                okButton.SetEnabled(true);
                cancelButton.SetEnabled(true);
            }

        });

        System.Action submit = () =>
        {
            string newMemo = guildMemoInput.value;

            if (string.IsNullOrEmpty(newMemo))
            {
                // An empty comment is rejected with a message that names the 100-character limit;
                // the limit itself isn't checked here.
                Popup.Instance.Message(string.Format("1文字以上{0}文字以内で入力してください。", CHARACTER_LIMIT));
                return;
            }

            // Without a guild there is nothing to update, so the popup just closes.
            if (editedGuild != null)
            {
                UpdateGuildSetting(editedGuild.Name, editedGuild.GuildPlayStyle, editedGuild.NeedAuth, newMemo, editedGuild.Recruiting).Subscribe(_ =>
                {
                    if (editedGuild.Memo != newMemo)
                    {
                        editedGuild.Memo = newMemo;
                    }

                    Close();
                });
            }
            else
            {
                Close();
            }
        };
        
        // ギルドコメント：OKボタンクリック
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            submit();
        });

        // ギルドコメント：キャンセルボタンクリック
        cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
    }
}
