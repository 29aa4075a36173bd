/*
 * Shows the delivery bonus list for the current round. ShowPopup reuses or instantiates the popup
 * under a parent. Prepare then hides it and fetches asset bundles for every bonus item. Only after
 * the fetch emits does it make the popup visible, fill the title and rows, and open it.
 */
using System;
using API;
using UniRx;
using UnityEngine;

public class DeliveryEventBonusListPopup : ScrollViewPopupBase<DeliveryEventBonusListItem>
{
    [SerializeField] private UILabel titleLabel;

    public static void ShowPopup(EventContext context, GameObject parentObject)
    {
        var popup = CreatePopup<DeliveryEventBonusListPopup>("Event/Prefabs/DeliveryEventBonusListPopUp", parentObject);
        popup.Prepare(context);
    }

    /// <summary>
    /// Looks for an existing child by the fixed name, so repeated calls reuse one instance;
    /// prefabPath is loaded only when none exists.
    /// </summary>
    public static T CreatePopup<T>(string prefabPath, GameObject parentObject)
    {
        string prefabName = "DeliveryEventBonusListPopUp";
        var tform = parentObject.transform.Find(prefabName);
        if (tform == null) {
            var prefab = Resources.Load(prefabPath) as GameObject;
            var popup = NGUITools.AddChild(parentObject, prefab);
            popup.name = prefabName;
            tform = popup.transform;
        }
        tform.gameObject.SetActive(true);
        return tform.GetComponent<T>();
    }

    public void Prepare(EventContext context)
    {
        gameObject.SetActive(false);
        FetchAssetBundles(context).Subscribe(_ => 
            {
                gameObject.SetActive(true);
                PrepareTitle(context);
                PrepareList(context);
                Show();
            });
    }

    protected override void OnOpened()
    {
    }

    public IObservable<UniRx.Unit> FetchAssetBundles(EventContext context)
    {
        // Deferred: the bundle requests are queued only when subscribed, right before the fetch
        // starts.
        return Observable.Create<UniRx.Unit>(
            observer => 
            {
                WillFetchAssetBundles(context);
                return ResourceService.Instance.FetchAsObservable().Subscribe(observer);
            });
    }

    private void WillFetchAssetBundles(EventContext context)
    {
        var resourceService = ResourceService.Instance;
        foreach(var b in context.DeliveryBonusListByRound()) {
            Item.WillFetchAssetBundle((ItemType)b.ItemTypeId, b.ChildMasterId, b.Params);
        }
    }
    
    private void PrepareTitle(EventContext context)
    {
        titleLabel.text = string.Format("達成報酬({0}周目)", context.UserDeliveryData.Round);
    }

    private void PrepareList(EventContext context)
    {
        // Ends as the i of the last row reporting the achieved mark; 0 means no scroll, both when
        // no row and when only the first row is achieved.
        int index = 0;
        var deliveryBonuses = context.DeliveryBonusListByRound();
        
        PrepareList(deliveryBonuses.Count, (i, item) =>
            {
                item.Prepare(context, deliveryBonuses[i]);
                if (item.IsAchivementIconSpriteActive) {
                    index = i;
                }
            });
        // Scrolls to that row only if the content can scroll vertically, e.g. with rows 0 to 4
        // achieved it moves to row 4.
        if (index != 0 && scrollView.shouldMoveVertically) {
            scrollView.MoveIndexRow(index);
        }
    }
}
