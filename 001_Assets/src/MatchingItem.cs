/*
 * Binds the matching room's player slots: one local party panel and two other-player panels found
 * under this transform. Prepare must run first, because it caches the child components that every
 * other method uses. SetOtherPlayers walks the room's player order and sends the local user's seat
 * to the local party panel. It sends the other seats, in order, to the two other-player panels.
 * Leader skill text and the ready state go to whichever panel matches, and Teardown clears all
 * three panels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Constant;
using Global = Constant.Global;

public class MatchingItem : MultiRoomController
{
    private LocalPartyItem localParty;
    private RoomOtherPlayerItem otherPlayer1;
    private RoomOtherPlayerItem otherPlayer2;

    public LocalPartyItem LocalParty { get { return this.localParty; } }

    public void Prepare()
    {
        this.PrepareCache();

        this.localParty.Prepare(RoomModel.LocalOrderIndex);
        this.otherPlayer1.Prepare(this.RoomModel);
        this.otherPlayer2.Prepare(this.RoomModel);

        // The second other-player panel is shown only outside two-player mode, which leaves a
        // single guest slot in a two-player room.
        this.otherPlayer2.SetActive(this.RoomModel.Is2PlayerMode == false);
    }

    public void Teardown()
    {
        this.localParty.Teardown();
        // Other-player panels are blanked by giving them seat 0 with no user id and no Photon
        // player.
        this.otherPlayer1.SetPlayer(0, null, null);
        this.otherPlayer2.SetPlayer(0, null, null);
    }

    protected void PrepareCache()
    {
        this.localParty = this.transform.FindComponent<LocalPartyItem>("UserPartyList");
        this.otherPlayer1 = this.transform.FindComponent<RoomOtherPlayerItem>("Guest1");
        this.otherPlayer2 = this.transform.FindComponent<RoomOtherPlayerItem>("Guest2");
    }

    public void ResetLocalPartySelected()
    {
        this.localParty.ResetSelected();
    }

    public void ApplySelectPartyUnit()
    {
        this.localParty.ApplySelected();
    }

    public void SetOtherPlayers(PhotonPlayer[] photonPlayerList)
    {
        // The loop covers every seat of the configured player count, including seats not yet in
        // PlayerOrderList; those seats get a null user id and a null Photon player and show as
        // blank guest panels. Example: with PlayerCount 3, order ["a","b"] and local user "b",
        // seat 0 goes to otherPlayer1 with "a", seat 1 goes to the local party, and seat 2 goes to
        // otherPlayer2 with null.
        var maxPlayers = (int)this.RoomModel.Parameter.PlayerCount;
        var localOrderType = (RoomModel.PlayerOrderType)this.RoomModel.LocalOrderIndex;

        int otherPlayerIndex = 0;
        for (int index = 0; index < maxPlayers; index++)
        {
            string userId = null;
            PhotonPlayer photonPlayer = null;
            if (index < this.RoomModel.PlayerOrderList.Count)
            {
                userId = this.RoomModel.PlayerOrderList[index];
                // Photon players are matched to seat user ids by the player's name; when no name
                // matches, the panel still gets the user id, with a null Photon player.
                photonPlayer = photonPlayerList.FirstOrDefault(player => player.name == userId);
            }

            if (userId == this.RoomModel.LocalUserId)
            {
                this.localParty.SetPlayer(index);
            }
            else
            {
                var item = this.FindOtherPlayerItem(otherPlayerIndex);
                item.SetPlayer(index, userId, photonPlayer);
                // The counter advances only for non-local seats, so the guest panels fill in seat
                // order.
                ++otherPlayerIndex;
            }
        }
    }

    private RoomOtherPlayerItem FindOtherPlayerItem(int otherPlayerIndex)
    {
        // Index 0 selects the first panel and any other index selects the second.
        return otherPlayerIndex == 0 ? this.otherPlayer1 : this.otherPlayer2;
    }

    public void SetLeaderSkill(string leaderSkillText, bool isLocal, int playerOrderIndex, string userId)
    {
        if (isLocal)
        {
            this.localParty.SetLeaderSkill(leaderSkillText);
        }
        else
        {
            // The two checks are independent: a remote user id is compared with the id currently
            // set on each panel, and text for an id on neither panel is dropped.
            if (userId == this.otherPlayer1.UserId)
                this.otherPlayer1.SetLeaderSkill(leaderSkillText);
            if (userId == this.otherPlayer2.UserId)
                this.otherPlayer2.SetLeaderSkill(leaderSkillText);
        }
    }

    public void SetReady(bool isReady)
    {
        this.LocalParty.SetReady(isReady);
    }
}
