using UnityEngine;

/// <summary>
/// パーティ編成のカルーセルに並ぶパーティ一つ
/// メンバーの能力とモーションを出し、メンバーを押すとその枠の入れ替え、編成ボタンでまとめて編成へ
/// </summary>
public class PartyEditItem : MonoBehaviour
{
  private Party party;

  public int PartyId { get; private set; }

  public void Prepare(int partyId, Party party)
  {
    this.PartyId = partyId;
    this.party = party;

    transform.Find("PartyNumber").GetComponent<UILabel>().text = string.Format("パーティ{0}", partyId);

    var leaderSkillName = transform.Find("LeaderSkill/LeaderSkillName/SkillName").GetComponent<UILabel>();
    var leaderSkillDetail = transform.Find("LeaderSkill/SkillDetail").GetComponent<UILabel>();
    var leader = party.Leader;
    if (leader != null && !leader.IsDummy && leader.Master.LeaderSkillResponse != null) {
      leaderSkillName.text = leader.Master.LeaderSkillResponse.Name;
      leaderSkillDetail.text = leader.Master.LeaderSkillResponse.Description;
    } else {
      leaderSkillName.text = string.Empty;
      leaderSkillDetail.text = string.Empty;
    }

    var button = transform.Find("Button").GetComponent<UIButton>();
    button.SetOnClick(OnPartyEditButtonClick);
  }

  /// <summary>
  /// パーティをまとめて編成する
  /// </summary>
  public void OnPartyEditButtonClick()
  {
    PartyEditPage.willSave = false;
    PartyEditPage.editMode = PartyEditPage.EditMode.MULTIPLE;
    ChangeablePage.multiplePartyChange.partyId = PartyId;
    ChangeablePage.multiplePartyChange.editingParty = party;
    ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.EDIT);
  }

  /// <summary>
  /// メンバーの能力とモーションを出す
  /// </summary>
  public void PrepareUnits()
  {
    for (int i = 0; i < party.Units.Count; i++) {
      var unitTransform = transform.Find(string.Format("Unit/{0}", i));
      if (unitTransform != null) {
        PrepareUnit(i, party.Units[i], unitTransform);
      }
    }
  }

  public void ShowMotion()
  {
    SetActiveMotion(true);
  }

  public void HideMotion()
  {
    SetActiveMotion(false);
  }

  private void SetActiveMotion(bool isShow)
  {
    for (int i = 0; party != null && i < party.Units.Count; i++) {
      var character = transform.Find(string.Format("Unit/{0}/Character", i));
      if (character != null) {
        character.gameObject.SetActive(isShow);
      }
    }
  }

  private void PrepareUnit(int index, Unit unit, Transform unitTransform)
  {
    var status = unitTransform.Find("Status");
    status.Find("Lv").GetComponent<UILabel>().text = unit.IsDummy ? string.Empty : unit.Level.ToString();
    status.Find("HPNumber").GetComponent<UILabel>().text = unit.IsDummy ? string.Empty : unit.MyPageHp.ToString();
    status.Find("AttackNumber").GetComponent<UILabel>().text = unit.IsDummy ? string.Empty : unit.MyPageAttack.ToString();
    status.Find("SpeedNumber").GetComponent<UILabel>().text = unit.IsDummy ? string.Empty : unit.MyPageSpeed.ToString();
    Unit.SetAwakeLabel(unit, status.Find("Awake").GetComponent<UILabel>());

    var attribute = status.Find("Attribute").GetComponent<UISprite>();
    var realm = status.Find("Realm").GetComponent<UISprite>();
    var type = status.Find("Type").GetComponent<UISprite>();
    attribute.gameObject.SetActive(!unit.IsDummy);
    realm.gameObject.SetActive(!unit.IsDummy);
    type.gameObject.SetActive(!unit.IsDummy);
    if (!unit.IsDummy) {
      attribute.spriteName = unit.Attr.SpriteName;
      realm.spriteName = unit.RealmSpriteName;
      type.spriteName = unit.JobTypeSpriteName;
    }

    unitTransform.Find("Empty").gameObject.SetActive(unit.IsDummy);
    var character = unitTransform.Find("Character");
    var motion = character.Find("UnitMotion");
    if (motion != null) {
      Destroy(motion.gameObject);
    }
    if (!unit.IsDummy) {
      var actor = UIActorService.Instance.Create(unit, character.gameObject);
      actor.ContainerScale = new Vector3(0.6f, 0.6f, 0.6f);
      actor.ContainerPosition = new Vector3(0, 15f, 0);
      actor.Prepare(unit);
      actor.Animation.MyPageIdle();
    }

    var button = unitTransform.GetComponent<UIButton>();
    button.SetOnClick(() => OnUnitClick(index, unit));
    if (!unit.IsDummy) {
      NGUITools.AddMissingComponent<LongTapDetailComponent>(button.gameObject).Prepare(unit, true);
    }
  }

  /// <summary>
  /// その枠のメンバーを入れ替える
  /// </summary>
  private void OnUnitClick(int index, Unit unit)
  {
    PartyEditPage.willSave = false;
    PartyEditPage.editMode = PartyEditPage.EditMode.SINGLE;
    ChangeablePage.singlePartyChange.partyIndex = index;
    ChangeablePage.singlePartyChange.beforeUnitId = unit.Id;
    ChangeablePage.singlePartyChange.isLeaderUnit = index == 0;
    ChangeablePage.singlePartyChange.editingParty = party;
    ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.EDIT);
  }
}
