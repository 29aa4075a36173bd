/*
 * Drives one card in the party-selection carousel, finding every widget by a child path under its
 * own transform. Prepare sets the party number, companion label and both leader-skill texts,
 * clears all six slot overlays, and wires the edit button. PrepareUnits then fills slots 0–4 from
 * the party and slot 5 from the companion's helper unit. Each slot gets status labels, one rarity
 * marker and an animated actor under its Character child; ShowMotion and HideMotion toggle these
 * for all six slots. SetOverlayActive lets the owning page mark slots that fail a stage condition.
 */
using UnityEngine;

public class PartySelectItem : MonoBehaviour
{
    public int PartyId { get; private set; }

    GameObject overlayObject;

    public void Prepare(int partyId, Party party, Companion companion)
    {
        this.PartyId = partyId;
        var partyNumber = this.transform.Find("PartyNumber").GetComponent<UILabel>();

        partyNumber.text = $"パーティ{partyId}";

        // Slots 0–4 are the party's units and slot 5 is the companion, so every overlay is reset
        // before the page reapplies condition results.
        for (int i = 0; i < 5; i++)
        {
            this.SetOverlayActive(i, false);
        }
        var commonUnitIndex = 5;
        this.SetOverlayActive(commonUnitIndex, false);

        var companionLabel = this.transform.Find("LabelPanel/LabelFriend").GetComponent<UILabel>();

        companionLabel.text = companion.ThumbnailLabel;
        companionLabel.gradientTop = companion.LabelGradientTop;
        companionLabel.gradientBottom = companion.LabelGradientBottom;

        var party_lsr = party.Leader.Master.LeaderSkillResponse;
        var leaderSkillName = this.transform.Find("LeaderSkill/LeaderSkillName/SkillName").GetComponent<UILabel>();
        var leaderSkillDetail = this.transform.Find("LeaderSkill/SkillDetail").GetComponent<UILabel>();

        leaderSkillName.text = party_lsr.Name;
        leaderSkillDetail.text = party_lsr.Description;

        var friend_lsr = companion.HelperUnit.Master.LeaderSkillResponse;
        var friendSkillName = this.transform.Find("FriendSkill/FriendSkillName/SkillName").GetComponent<UILabel>();
        var friendSkillDetail = this.transform.Find("FriendSkill/SkillDetail").GetComponent<UILabel>();

        friendSkillName.text = friend_lsr.Name;
        friendSkillDetail.text = friend_lsr.Description;

        var button = this.transform.Find("Button").GetComponent<UIButton>();

        // The lambda captures the partyId argument, so each card's button opens the editor for the
        // party it was last prepared with.
        button.SetOnClick(() =>
            this.OnPartyEditButtonClick(partyId)
        );

        button.GetComponent<SoundEffectComponent>().AddMissingEvent();
    }

    public void OnPartyEditButtonClick(int partyId)
    {
        // The current page is pushed onto the stack before it tears down; the edit page is then
        // built on the L2 layer and given the party id.
        Page.stack.Push(Page.current);
        Page.current.Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);
        var partyEditTransform = Page.PreparePrefab("Party/Prefabs", "PartyEdit", Page.manager.L2Object, anchor, false);
        var partyEditpage = partyEditTransform.GetComponent<PartyEditPage>();

        partyEditpage.Prepare(partyId);
    }

    public void ShowMotion()
    {
        this.SetActiveMotion(true);
    }

    public void HideMotion()
    {
        this.SetActiveMotion(false);
    }

    public void SetOverlayActive(int partyUnitIndex, bool isActive)
    {
        var overlay = this.transform.Find($"Unit/{partyUnitIndex}");

        // An index with no matching Unit child is ignored instead of throwing.
        if (overlay != null)
        {
            var overlayObject = overlay.Find("Overlay").gameObject;

            overlayObject.SetActive(isActive);
        }
    }

    #region Private Methods
    void SetActiveMotion(bool isShow)
    {
        // Every slot 0–5 needs a Character child; otherwise reading gameObject from the null Find
        // result throws.
        for (int i = 0; i < 6; i++)
        {
            var path = string.Format("Unit/{0}/Character", i);
            var motion = this.transform.Find(path).gameObject;

            motion.SetActive(isShow);
        }
    }

    public void PrepareUnits(Party party, Companion companion)
    {
        for (int i = 0; i < 5; i++)
        {
            // Reads indices 0–4 of party.Units, so the party must hold at least five entries,
            // dummies included.
            var unit = party.Units[i];
            var unitTransform = this.transform.Find(string.Format("Unit/{0}", i));

            this.PrepareUnit(unit, unitTransform);
        }

        var commonUnitIndex = 5;
        var commonUnitTransform = this.transform.Find(string.Format("Unit/{0}", commonUnitIndex));

        // isOwner false is passed on to the long-tap detail, so the helper unit is not flagged as
        // the current player's unit.
        this.PrepareUnit(companion.HelperUnit, commonUnitTransform, false);
    }

    void PrepareUnit(Unit unit, Transform unitTransform, bool isOwner = true)
    {
        var attr = unitTransform.Find("Status/Attribute").GetComponent<UISprite>();
        var lv = unitTransform.Find("Status/Lv").GetComponent<UILabel>();
        var hp = unitTransform.Find("Status/HPNumber").GetComponent<UILabel>();
        var attack = unitTransform.Find("Status/AttackNumber").GetComponent<UILabel>();
        var speed = unitTransform.Find("Status/SpeedNumber").GetComponent<UILabel>();
        var realm = unitTransform.Find("Status/Realm").GetComponent<UISprite>();
        var type = unitTransform.Find("Status/Type").GetComponent<UISprite>();
        var awakeLabel = unitTransform.Find("Status/Awake").GetComponent<UILabel>();

        lv.text = unit.Level.ToString();
        hp.text = unit.MyPageHp.ToString();
        attack.text = unit.MyPageAttack.ToString();
        speed.text = unit.MyPageSpeed.ToString();
        Unit.SetAwakeLabel(unit, awakeLabel);

        // Only the Rare/N marker equal to RarityId is shown. Dummies hide all six, and so does any
        // rarity outside 1–6.
        for (int i = 1; i <= 6; i++)
        {
            var path = string.Format("Rare/{0}", i);
            var rare = unitTransform.Find(path).gameObject;

            if (unit.IsDummy)
            {
                rare.SetActive(false);
            }
            else
            {
                rare.SetActive(i == unit.RarityId);
            }
        }

        var emptyUnit = unitTransform.Find("Empty").gameObject;
        // This also runs for dummies; the returned object is then hidden below when the slot is
        // empty.
        var unitMotion = this.CreateMotionObject(unit, unitTransform);

        if (unit.IsDummy)
        {
            attr.gameObject.SetActive(false);
            realm.gameObject.SetActive(false);
            type.gameObject.SetActive(false);

            emptyUnit.SetActive(true);
            unitMotion.SetActive(false);
        }
        else
        {
            attr.gameObject.SetActive(true);
            realm.gameObject.SetActive(true);
            type.gameObject.SetActive(true);

            attr.spriteName = unit.Attr.SpriteName;
            realm.spriteName = unit.RealmSpriteName;
            type.spriteName = unit.JobTypeSpriteName;

            emptyUnit.SetActive(false);
            unitMotion.SetActive(true);

            var uiActor = unitMotion.GetComponent<UIActor>();

            uiActor.Prepare(unit);
            uiActor.Animation.MyPageIdle();
        }

        var button = unitTransform.GetComponent<UIButton>();
        button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

        if (!unit.IsDummy)
        {
            var isCurrentUnit = isOwner;
            // AddMissingComponent reuses an existing LongTapDetailComponent, so repeated
            // PrepareUnits calls re-prepare one component instead of stacking them.
            var longTapComponent = NGUITools.AddMissingComponent<LongTapDetailComponent>(button.gameObject);

            longTapComponent.Prepare(unit, isCurrentUnit);
        }
    }

    /// <summary>
    /// Finds or creates the motion object for the unit.
    /// </summary>
    /// <returns>The motion object.</returns>
    /// <param name="unit">Unit.</param>
    /// <param name="unitTransform">Unit transform.</param>
    GameObject CreateMotionObject(Unit unit, Transform unitTransform)
    {
        // An existing UnitMotion child is returned as is; the caller refreshes it through
        // uiActor.Prepare rather than building a new actor.
        var charactorTransform = unitTransform.Find("Character");
        var motionObjectTransform = charactorTransform.Find("UnitMotion");
        if (motionObjectTransform != null)
        {
            return motionObjectTransform.gameObject;
        }

        var actor = UIActorService.Instance.Create(unit, charactorTransform.gameObject);

        // A new actor is scaled to 60% and raised 15 units to fit the card slot.
        actor.ContainerScale = new Vector3(0.6f, 0.6f, 0.6f);
        actor.ContainerPosition = new Vector3(0, 15f, 0);

        return actor.gameObject;
    }


    /// <summary>
    /// Calculate the level of companion
    /// </summary>
    /// <returns>lv.</returns>
    /// <param name="originalLevel">Lv.</param>
    /// <param name="party">Party.</param>
    int CompanionUnitLevel(int originalLevel, Party party)
    {
        // Caps the level at the party average: original 50 with average 42 yields 42, and original
        // 30 with average 42 stays 30.
        var averageLevel = party.AverageLevel;
        if (averageLevel < originalLevel)
        {
            return averageLevel;
        }

        return originalLevel;
    }
    #endregion
}
