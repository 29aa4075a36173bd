/*
 * Shows the player's degrees as a scrollable list, two per row, lets the player pick one, and
 * saves the choice to the server. Open instantiates the popup and stores a callback. Prepare
 * requests the degree list, waits for the degree assets, builds the rows and then records the
 * player's current degree id in currentId. OnItemClick moves currentId between items and redraws
 * their frames. OnClickOk sends currentId only when it differs from the stored degree, then runs
 * the callback and closes. Closing destroys the rows through Teardown.
 */
using System.Collections.Generic;
using System.Linq;
using API;
using UnityEngine;
using UniRx;

public class PlayerTitleListPopup : PopupComponent
{
    // UI
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid grid;

    // Properties
    System.Action onUpdateCallback = null;
    private List<PlayerTitleListItem> items;

    /// <summary>
    /// Degree id currently highlighted; it becomes the player's saved degree once the list has
    /// loaded.
    /// </summary>
    private int currentId;

    public static PlayerTitleListPopup Open(System.Action action)
    {
        var popup = PreparePopupPrefab<PlayerTitleListPopup>("OtherMenu/Prefabs/Player", "PlayerTitleListPopup");
        popup.onUpdateCallback = action;
        popup.Open();
        return popup;
    }

    public void Prepare()
    {
        items = new List<PlayerTitleListItem>();
        var rowPrefab = Resources.Load<GameObject>("OtherMenu/Prefabs/Player/PlayerTitleListRow");
        var itemPrefab = Resources.Load<GameObject>("OtherMenu/Prefabs/Player/PlayerTitleListItem");
        new PlayerDegreeListRequest()
            .StartWith()
            .Done((res) =>
            {
                var response = (PlayerDegreeListResponse)res;
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetItem(ItemType.Degree, -1, null));
                SingletonMonoBehaviour<ResourceService>.Instance.Fetch()
                    .Done(() =>
                    {
                        var degreeList = new List<Degree>();
                        response.DegreeList.ForEachWithIndex((degree, index) => 
                        {
                            degreeList.Add(new Degree(degree));
                            // Flushes a row when two degrees are collected or the last degree is
                            // reached. With five degrees, rows are made at indexes 1, 3 and 4,
                            // named 2, 4 and 5, holding two, two and one items.
                            if (degreeList.Count == 2 || degree == response.DegreeList.Last())
                            {
                                var newRow = NGUITools.AddChild(grid.gameObject, rowPrefab);
                                newRow.name = (index + 1).ToString();
                                var row = newRow.GetComponent<PlayerTitleListRow>();
                                items.AddRange(row.Prepare(itemPrefab, degreeList, (item) =>
                                {
                                    OnItemClick(item);
                                }));
                                // The same buffer is reused for the next row, so it is cleared
                                // only after the row has built its items from it.
                                degreeList.Clear();
                            }
                        });
                        scrollView.ResetPosition();
                        scrollView.UpdateScrollbars();
                        grid.Reposition();
                        // Read after the rows are built; until then currentId keeps the int
                        // default of zero.
                        currentId = SingletonMonoBehaviour<UserService>.Instance.Player.Degree.Id;
                    });
            });

        OnCloseAsObservable().Subscribe(_ =>
        {
            // テアダウン処理
            Teardown();
        });
    }



    public void OnItemClick(PlayerTitleListItem currentItem)
    {
        if(this.currentId == currentItem.Degree.Id)
        {
            return;
        }
        
        this.currentId = currentItem.Degree.Id;
        foreach (var item in items)
        {
            // Only the clicked degree gets the selected frame; every other item is reset.
            item.UpdateFrameSprite(currentItem.Degree.Id == item.Degree.Id);
        }
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall);
    }

    public void OnClickOk()
    {
        // Nothing changed, so close without a server request or callback.
        if (this.currentId == SingletonMonoBehaviour<UserService>.Instance.Player.Degree.Id)
        {
            Close();
            return;
        }

        var request = new SavePlayerDegreeRequest();
        request.DegreeId = this.currentId;
        request
            .StartWith()
            .Done((res) =>
            {
                var response = (SavePlayerDegreeResponse)res;
                SingletonMonoBehaviour<UserService>.Instance.Player.Degree.UpdateFromDegreeResponse(response.UpdatedDegree);
                if(onUpdateCallback != null)
                {
                    onUpdateCallback();
                }
                Close();
            });
    }

    public void OnClickCancel()
    {
        Close();
    }

    private void Teardown()
    {
       scrollView
           .GetComponentsInChildren<PlayerTitleListRow>()
           .ForEach(c => c.DestroyWithChildren());
    }
}
