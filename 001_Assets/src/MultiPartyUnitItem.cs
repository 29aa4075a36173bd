/*
 * Displays one slot of the room party: a character actor, status icons, level, stats, an awakening
 * label, a rarity marker, a leader mark and a player label. Prepare records the owning player and
 * whether the slot is that player's leader. It then caches the child views and starts the slot
 * empty with the shared dummy unit. SetUnit fills the views and rebuilds the actor only when the
 * unit id changes. UpdateUnitAnimation plays a victory or an idle motion, chosen by the room's
 * owner state for the unit.
 */
using System;
using UnityEngine;

using UniRx;

public class MultiPartyUnitItem : MultiRoomController
{
    public Unit unit;
    public RoomModel.PlayerOrderType playerOrderType;
    public bool isLeader;

    private GameObject characterObject;
    private GameObject emptyObject;
    private GameObject leaderMarkObject;
    private UILabel playerLabel;

    private UISprite attributeSprite;
    private UISprite realmSprite;
    private UISprite typeSprite;
    private UILabel levelLabel;

    private UILabel hpLabel;
    private UILabel attackLabel;
    private UILabel speedLabel;
    private UIActor actor;

    private UILabel awakeLabel;

    public void Prepare(RoomModel.PlayerOrderType playerOrderType, bool isLeader)
    {
        this.playerOrderType = playerOrderType;
        this.isLeader = isLeader;
        this.PrepareView();
    }

    public void Teardown()
    {
        this.SetDefault();
    }

    private void PrepareView()
    {
        this.characterObject = this.transform.Find("Character").gameObject;
        this.emptyObject = this.transform.Find("Empty").gameObject;
        this.leaderMarkObject = this.transform.Find("Panel/LabeLeader").gameObject;
        this.playerLabel = this.transform.Find("Panel/LabelNumber").GetComponent<UILabel>();
        this.attributeSprite = this.transform.Find("Panel/Status/Attribute").GetComponent<UISprite>();
        this.realmSprite = this.transform.Find("Panel/Status/Realm").GetComponent<UISprite>();
        this.typeSprite = this.transform.Find("Panel/Status/Type").GetComponent<UISprite>();
        this.levelLabel = this.transform.Find("Panel/Status/Lv").GetComponent<UILabel>();
        this.hpLabel = this.transform.Find("Panel/Status/HPNumber").GetComponent<UILabel>();
        this.attackLabel = this.transform.Find("Panel/Status/AttackNumber").GetComponent<UILabel>();
        this.speedLabel = this.transform.Find("Panel/Status/SpeedNumber").GetComponent<UILabel>();
        this.awakeLabel = this.transform.Find("Panel/Status/Awake").GetComponent<UILabel>();

        this.PreparePlayerNameLabel();

        this.leaderMarkObject.SetActive(this.isLeader);

        this.UnsetUnit();
    }

    public void PreparePlayerNameLabel()
    {
        var playerIndex = ((int)this.playerOrderType);
        // The local player's slot shows a fixed label, and other slots show a 1-based "nP"; for
        // example, order index 1 gives "2P". The text gradient comes from the player index.
        this.playerLabel.text = this.RoomModel.LocalOrderIndex == playerIndex
            ? "あなた"
            : string.Format("{0}P", (playerIndex + 1));

        var gradient = RoomModel.PlayerColorGradients(playerIndex);
        this.playerLabel.gradientTop = gradient[0];
        this.playerLabel.gradientBottom = gradient[1];
    }

    private void PrepareRarity(int rarity)
    {
        const int MAX_RARITY = 6;

        // Rarity markers are the children 1 to 6, and only the one equal to the rarity is shown; a
        // rarity of 0, or any value outside 1 to 6, hides them all.
        for (int rarityIndex = 1; rarityIndex <= MAX_RARITY; ++rarityIndex)
        {
            var rarityPath = string.Format("Panel/Rare/{0}", rarityIndex);
            var rarityObject = this.transform.Find(rarityPath).gameObject;

            rarityObject.SetActive(rarityIndex == rarity);
        }
    }

    private void SetDefault()
    {
        this.characterObject.SetActive(false);
        this.emptyObject.SetActive(true);
        this.attributeSprite.gameObject.SetActive(false);
        this.realmSprite.gameObject.SetActive(false);
        this.typeSprite.gameObject.SetActive(false);

        this.levelLabel.text = "-";
        this.hpLabel.text = "0";
        this.attackLabel.text = "0";
        this.speedLabel.text = "0";

        this.awakeLabel.gameObject.SetActive(false);

        this.PrepareRarity(0);
    }

    public void SetUnit(Unit unit)
    {
        // A dummy unit returns the slot to the empty look.
        if (unit.IsDummy)
        {
            this.UnsetUnit();
            return;
        }

        // If the unit id matches the current one, the method returns before the views and the
        // actor are rebuilt. This comparison needs the unit that Prepare sets through UnsetUnit,
        // so Prepare must come first.
        if (this.unit.Id == unit.Id)
        {
            return;
        }

        this.unit = unit;

        this.characterObject.SetActive(true);
        this.emptyObject.SetActive(false);

        this.attributeSprite.gameObject.SetActive(true);
        this.realmSprite.gameObject.SetActive(true);
        this.typeSprite.gameObject.SetActive(true);

        this.attributeSprite.spriteName = unit.Attr.SpriteName;
        this.realmSprite.spriteName = unit.RealmSpriteName;
        this.typeSprite.spriteName = Unit.GetJobTypeSpriteName(unit.JobType);

        this.levelLabel.text = unit.Level.ToString();
        this.hpLabel.text = unit.MyPageHp.ToString();
        this.attackLabel.text = unit.MyPageAttack.ToString();
        this.speedLabel.text = unit.MyPageSpeed.ToString();

        this.awakeLabel.gameObject.SetActive(true);
        Unit.SetAwakeLabel(unit, this.awakeLabel);

        this.PrepareRarity(unit.RarityId);
        this.CreateMotionObject(unit, this.characterObject.transform);
        this.UpdateUnitAnimation();
    }

    public void UpdateUnitAnimation()
    {
        // Dummy slots skip the motion change.
        if (unit.IsDummy)
        {
            return;
        }

        // When the owner state is true, the victory motion plays; otherwise the idle motion plays.
        var isOwner = this.RoomModel.GetUnitOwnerState(unit.Id);

        if (isOwner)
        {
            actor.Animation.Victory();
        }
        else
        {
            actor.Animation.MyPageIdle();
        }
    }

    UIActor CreateMotionObject(Unit unit, Transform characterTransform)
    {
        // The old actor is hidden at once and destroyed one frame later, through DelayFrame(1).
        if (this.actor != null)
        {
            this.actor.gameObject.SetActive(false);
            Observable.Return(this.actor).DelayFrame(1).Subscribe(actor => Destroy(actor.gameObject));
        }

        this.actor = UIActorService.Instance.Create(unit, characterTransform.gameObject);
        // The new actor is scaled to 0.6 and raised by 15 inside its container.
        this.actor.ContainerScale = new Vector3(0.6f, 0.6f, 0.6f);
        this.actor.ContainerPosition = new Vector3(0, 15, 0);
        return actor;
    }

    public void UnsetUnit()
    {
        // The shared dummy unit, rather than null, lets SetUnit's id check and
        // UpdateUnitAnimation's IsDummy check run on an empty slot.
        this.unit = DummyUnit.SharedUnit;
        this.SetDefault();
    }
}
