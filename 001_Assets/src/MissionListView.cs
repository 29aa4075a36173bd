/*
 * Shows a paged list of missions inside a mission popup. For each page it queues and fetches the
 * reward pictures, builds one row per mission from the popup's prefab, and plays a sound before
 * the base class switches pages.
 */
using System.Linq;
using UnityEngine;

public class MissionListView : PagingListViewBase<Mission>
{
    [SerializeField]
    private MissionPopup missionPopup;

    private GameObject ItemPrefab
    {
        get { return missionPopup.itemPrefab; }
    }

    protected override Promises.Promise PrepareAssetBundle(System.Collections.Generic.List<Mission> missions)
    {
        // All pictures for the page are queued first, then one Fetch loads them.
        ResourceService.Instance.WillFetch(missions.Select(m => AssetPath.GetItem(m.ItemType, m.ChildMasterId)), (int)ResourceType.Picture);
        return ResourceService.Instance.Fetch();
    }

    protected override Transform PrepareItemObject(Mission mission)
    {
        var obj = GameObjectUtil.AddChild(ItemPrefab, grid.transform, Vector3.zero, isSameSize: true);
        var missionPopupItem = obj.GetComponent<MissionPopupItem>();
        missionPopupItem.Prepare(missionPopup, mission);
        return obj.transform;
    }

    protected override void ChangePage(int pageNum)
    {
        //SE再生
        SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.EnterSmall);

        base.ChangePage(pageNum);
    }
}
