/*
 * Renames the guild. Each prepare fills the input with the current name. OK is enabled only for
 * the guild master, and only once the guild's NameUpdatableAt time has passed in server time. OK
 * checks the input and asks for confirmation. submit then sends a settings update that changes
 * only the name, stores it in editedGuild and closes.
 */
using UnityEngine;
using UniLinq;
using UniRx;
using Promises;

public class GuildNamePopup : GuildSettingPopupBase
{
    protected override void PrepareOnce()
    {
        Transform popUpTransform = transform.Find("PopUp");
        UIButton okButton = popUpTransform.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton = popUpTransform.Find("Cancel").GetComponent<UIButton>();
        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        UIInput guildNameInput = popUpTransform.Find("GuildName/Text").GetComponent<UIInput>();
        
        OnPrepareAsObservable().Subscribe(_ =>
        {
            guildNameInput.value = editedGuild.Name;

            bool guildMasterRequired = SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.Role == GuildMemberRole.Master;
            // E.g. while NameUpdatableAt is later than the current server time, renaming stays
            // disabled.
            bool allowChangingInterval = TimeTools.TimeAt(editedGuild.NameUpdatableAt) <= TimeTools.NowServerTime;
            
            okButton.SetEnabled(guildMasterRequired && allowChangingInterval);
            cancelButton.SetEnabled(true);
        });

        System.Action submit = () =>
        {
            string newName = guildNameInput.value;

            if (string.IsNullOrEmpty(newName))
            {
                // The message asks for 1 to 8 characters, but only emptiness is checked here.
                Popup.Instance.Message("1文字以上8文字以内で入力してください。");
                return;
            }

            if (editedGuild != null)
            {
                UpdateGuildSetting(newName, editedGuild.GuildPlayStyle, editedGuild.NeedAuth, editedGuild.Memo, editedGuild.Recruiting).Subscribe(_ =>
                {
                    if (editedGuild.Name != newName)
                    {
                        editedGuild.Name = newName;
                    }

                    Close();
                });
            }
            else
            {
                Close();
            }
        };
        
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            // The name is compared with UserService's guild, not editedGuild. An unchanged name is
            // rejected before the empty check, and neither case sends a request.
            if (guildNameInput.value == SingletonMonoBehaviour<UserService>.Instance.Guild.Name)
            {
                Popup.Instance.Message("ギルド名が変更されていません");
            }
            else if (string.IsNullOrEmpty(guildNameInput.value))
            {
                Popup.Instance.Message("ギルド名を入力してください");
            }
            else
            {
                Popup.Instance.Confirm(string.Format("ギルド名を{0}に変更しますか？", guildNameInput.value)).Done(() =>
                {
                    submit.Invoke();
                });
            }
        });

        cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
    }
}
