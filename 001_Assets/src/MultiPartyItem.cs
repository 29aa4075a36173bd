/*
 * Manages the room's party slots, one per member up to RoomModel.MAX_MEMBER, taken from the
 * children "Unit/0", "Unit/1" and so on. Prepare builds the ordered slot list that every other
 * method walks, so it must run first. UpdateView places units into slots by position.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiPartyItem : MultiRoomController
{
    private List<MultiPartyUnitItem> partyUnitItemList;

    public void Prepare()
    {
        partyUnitItemList = new List<MultiPartyUnitItem>();

        for (int index = 0; index < RoomModel.MAX_MEMBER; ++index)
        {
            var unitPath = string.Format("Unit/{0}", index);
            // AddMissingComponent attaches the slot component to each child node that does not
            // have one yet.
            var partyUnitItem = this.transform.Find(unitPath).gameObject.AddMissingComponent<MultiPartyUnitItem>();
            this.partyUnitItemList.Add(partyUnitItem);
        }

        this.partyUnitItemList.ForEachWithIndex((MultiPartyUnitItem multiPartyUnitItem, int index) =>
        {
            // Slots are grouped per player in blocks of MaxUnitCount. With MaxUnitCount 3, slots
            // 0–2 belong to player order 0 and slots 3–5 to order 1, and slots 0 and 3 are
            // leaders.
            var playerOrderType = (RoomModel.PlayerOrderType)(index / this.RoomModel.MaxUnitCount);
            var isLeader = index % this.RoomModel.MaxUnitCount == 0;
            multiPartyUnitItem.Prepare(playerOrderType, isLeader);
        });
    }

    public void Teardown()
    {
        this.partyUnitItemList.ForEach((partyUnitItem) => partyUnitItem.Teardown());
    }

    public void UpdateView(List<Unit> multiUnitList)
    {
        // Only the first multiUnitList.Count slots are updated; later slots keep whatever unit
        // they already show.
        for (var index = 0; index < multiUnitList.Count; index++)
        {
            var partyUnitItem = this.partyUnitItemList[index];
            partyUnitItem.SetUnit(multiUnitList[index]);
        }
    }

    public void SetPlayerNameLabel()
    {
        foreach (var partyUnitItem in this.partyUnitItemList)
        {
            partyUnitItem.PreparePlayerNameLabel();
        }
    }

    // ユニットのアニメーションを実行する
    public void UpdateUnitAnimation()
    {
        foreach (var partyUnitItem in this.partyUnitItemList)
        {
            partyUnitItem.UpdateUnitAnimation();
        }
    }
}
