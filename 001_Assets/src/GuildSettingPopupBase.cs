/*
 * Base for the guild setting popups. Open stores the guild being edited, and UpdateGuildSetting
 * sends all editable settings in one request. A successful response copies the changed values into
 * UserService's guild before the caller's subscriber runs. The subclasses use that subscriber to
 * update editedGuild and close.
 */
using System;
using UnityEngine;
using UniLinq;
using UniRx;
using Promises;

public class GuildSettingPopupBase : PopupComponent
{
    protected Guild editedGuild;

    public Promises.Promise Open(Guild editedGuild)
    {
        this.editedGuild = editedGuild;
        return Open();
    }

    protected IObservable<UniRx.Unit> UpdateGuildSetting(string newName, Guild.PlayStyle newPlayStyle, bool newNeedAuth,
                                                   string newMemo, bool newRecruiting)
    {
        // The request is built and sent only when the observable is subscribed, and each
        // subscription sends a new one.
        return Observable.Create<UniRx.Unit>(observer =>
        {
            API.Requester requester = new API.Requester();
            API.GuildUpdateSettingRequest request = new API.GuildUpdateSettingRequest();

            request.Name = newName;
            request.PlayStyle = (int)newPlayStyle;
            request.NeedAuth = newNeedAuth;
            request.Memo = newMemo;
            request.Recruiting = newRecruiting;

            requester.Add(request).Done(res =>
            {
                // Values are compared against a clone taken when the response arrives, and only
                // differing fields are written. A name change also stores the response's
                // NameUpdatableAt, which GuildNamePopup checks before enabling renaming.
                Guild clone = SingletonMonoBehaviour<UserService>.Instance.Guild.Clone();

                if (clone.Name != newName)
                {
                    SingletonMonoBehaviour<UserService>.Instance.Guild.Name = newName;
                    SingletonMonoBehaviour<UserService>.Instance.Guild.NameUpdatableAt =
                        (res as API.GuildUpdateSettingResponse).NameUpdatableAt;
                }
                if (clone.GuildPlayStyle != newPlayStyle)
                {
                    SingletonMonoBehaviour<UserService>.Instance.Guild.GuildPlayStyle = newPlayStyle;
                }
                if (clone.NeedAuth != newNeedAuth)
                {
                    SingletonMonoBehaviour<UserService>.Instance.Guild.NeedAuth = newNeedAuth;
                }
                if (clone.Recruiting != newRecruiting)
                {
                    SingletonMonoBehaviour<UserService>.Instance.Guild.Recruiting = newRecruiting;
                }
                if (clone.Memo != newMemo)
                {
                    SingletonMonoBehaviour<UserService>.Instance.Guild.Memo = newMemo;
                }
                
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
            }).Fail(res =>
            {
                // On failure the message is only logged and the observer gets no value, so the
                // popups' success handlers, including their Close calls, don't run.
                Debug.Log((res as API.ErrorResponse).Message);
            });

            requester.Start();

            return null;
        });
    }
}
