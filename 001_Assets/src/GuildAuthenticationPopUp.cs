/*
 * Lets the user turn two guild flags on or off, the authorization requirement and recruiting,
 * through a pair of switch buttons. PrepareOnce wires everything once. Each time the popup is
 * prepared, the switches are reset from editedGuild. OK sends a settings update through the base
 * class only when a switch differs, then writes the new values into editedGuild and closes.
 */
using UnityEngine;
using UniLinq;
using UniRx;
using Promises;
using System;

public class GuildAuthenticationPopUp : GuildSettingPopupBase
{
    protected override void PrepareOnce()
    {
        Transform popUpTransform = transform.Find("PopUp");
        UIButton okButton = popUpTransform.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton = popUpTransform.Find("Cancel").GetComponent<UIButton>();
        // Disabling the UIPlayTween components keeps a click from playing the buttons' attached
        // tweens; the handlers below close the popup instead.
        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        Transform authSetting = popUpTransform.Find("Auth");
        SwitchButton needAuthSwitchButton = authSetting.Find("Button/SwitchButton").GetComponent<SwitchButton>();
        OnPrepareAsObservable().Subscribe(_ =>
        {
            needAuthSwitchButton.SetValue(editedGuild.NeedAuth);
        });
        
        Transform recruitingSetting = popUpTransform.Find("Recruiting");
        SwitchButton recruitingSwitchButton = recruitingSetting.Find("Button/SwitchButton").GetComponent<SwitchButton>();
        OnPrepareAsObservable().Subscribe(_ =>
        {
            recruitingSwitchButton.SetValue(editedGuild.Recruiting);
        });
        
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            // No request is sent when both switches still match editedGuild. For example, NeedAuth
            // true with the switch on and Recruiting false with the switch off goes straight to
            // Close.
            if (editedGuild.NeedAuth != needAuthSwitchButton.Value || editedGuild.Recruiting != recruitingSwitchButton.Value)
            {
                // Name, play style and memo are passed through unchanged, because the update
                // request always carries all five fields.
                UpdateGuildSetting(editedGuild.Name, editedGuild.GuildPlayStyle, needAuthSwitchButton.Value, editedGuild.Memo, recruitingSwitchButton.Value).Subscribe(__ =>
                {
                    editedGuild.NeedAuth = needAuthSwitchButton.Value;
                    editedGuild.Recruiting = recruitingSwitchButton.Value;

                    Close();
                });
            }
            else
            {
                Close();
            }
        });
        
        cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
    }
}
