/*
 * Shows a post-quest popup that lists the multiplayer users, each with a friend-application row,
 * plus an optional first-meeting bonus row. OpenAsync loads the prefab, stores the response, opens
 * the popup, and returns a signal that yields the popup on its first close. On prepare, rows are
 * added under the grid, and the grid's reposition callback refits the frame to its content. OK
 * closes the popup, and clicking a row sends a single friend request for that user.
 */
using System;
using System.Linq;
using UnityEngine;
using API;
using UniRx;

public class MultiFriendPopup : PopupComponent
{
    [SerializeField] private UIGrid grid;
    [SerializeField] private UIButton okButton;
    [SerializeField] private GameObject friendItemPrefab;
    [SerializeField] private GameObject bonusItemPrefab;
    [SerializeField] private EnvelopContent frameContent;

    private QuestResultResponse response;

    public static IObservable<MultiFriendPopup> OpenAsync(QuestResultResponse response)
    {
        var popup = PreparePopupPrefab<MultiFriendPopup>("Quest/Prefabs/Multi", "MultiFriendPopup");
        // Take(1) ends the signal after the first close, and PublishLast shares that single popup
        // value among the signal's subscribers.
        var signal = popup.OnCloseAsObservable().Take(1).Select(_ => popup).PublishLast().RefCount();
        // The response is assigned before Open, because OnPrepare reads it to build the rows.
        popup.response = response;
        popup.Open();
        return signal;
    }

    protected override void PrepareOnce()
    {
        this.OnPrepareAsObservable().Subscribe(_ => this.OnPrepare());
        this.okButton.SetOnClick(() => this.OnClickOk());
    }

    private void OnPrepare()
    {
        response.MultiResult.Users.ForEach(user => {
            var item = this.CreateFriendListItem(user);
            item.SetOnClick(this.OnClickFriendApplication);
            // A row's button is enabled only when the user's id is in the
            // CanFriendApplicationUserIds list.
            item.SetEnable(response.MultiResult.CanFriendApplicationUserIds.Contains(user.Id));
        });

        // The bonus row is added after the friend rows, and only when at least one player was met
        // for the first time.
        if (response.MultiResult.FirstMeetingCount > 0)
        {
            this.CreateBonusItem(response.MultiResult);
        }

        // The frame is refit inside the reposition callback, so it measures the rows after the
        // grid has laid them out.
        this.grid.onReposition = () => { this.frameContent.Execute(); };
        this.grid.repositionNow = true;
    }

    private FriendApplicationItem CreateFriendListItem(PlayerInformationResponse playerInformation)
    {
        var obj = NGUITools.AddChild(this.grid.gameObject, this.friendItemPrefab);
        var item = obj.GetComponent<FriendApplicationItem>();
        item.Prepare(playerInformation);

        return item;
    }

    private MultiFirstMeetingBonusItem CreateBonusItem(MultiResultResponse response)
    {
        var obj = NGUITools.AddChild(this.grid.gameObject, this.bonusItemPrefab);
        var item = obj.GetComponent<MultiFirstMeetingBonusItem>();
        item.Prepare(response);

        return item;
    }

    public void OnClickOk()
    {
        this.Close();
    }

    public void OnClickFriendApplication(FriendApplicationItem item)
    {
        UpdateFriendsRequester.RequestSingleFriend(item.Information.Id, "apply")
            .Done(res => {
                var message = string.Format("{0}にフレンド申請を行いました", item.Information.Name);
                Popup.Instance.Message(message);
            })
            .Fail(res => { })
            ;
    }

    void Reset()
    {
        var popupTransform = this.transform.Find("PopUp");
        
        this.grid = popupTransform.FindComponent<UIGrid>("Grid");
        this.frameContent = popupTransform.FindComponent<EnvelopContent>("Frame");
        this.okButton = popupTransform.FindComponent<UIButton>("Frame/Bottom/OK");
    }
}
