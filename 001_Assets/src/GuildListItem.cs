/*
 * Fills one row of the guild list and wires its detail and join buttons. The second button changes
 * with the guild's state: it cancels a pending application, sends an application when approval is
 * needed, or joins directly after a confirm. Label and button lookups go through helpers that skip
 * missing children and log them in debug builds.
 */
using UnityEngine;
using System.Collections.Generic;
using Request = API.Request;
using Response = API.Response;

public class GuildListItem : MonoBehaviour
{
  Guild guild;

  /// <summary>
  /// Realm ids 1 to 6 map to emblem sprite suffixes.
  /// </summary>
  static readonly Dictionary<int, string> realmSpriteNameMap = new Dictionary<int, string>()
  {
    { 1, "Hu" }, { 2, "Sp" }, { 3, "An" }, { 4, "Bl" }, { 5, "Sk" }, { 6, "He" }
  };

  public static Sprite RealmEmblemSprite(int realmId)
  {
    // Any realm id outside the map makes the dictionary indexer throw KeyNotFoundException.
    return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Common/RealmIcon", string.Format("GuildSelect{0}", realmSpriteNameMap[realmId]));
  }

  public void Prepare(Guild guild)
  {
    this.guild = guild;

    // The row's GameObject takes the guild name.
    name = guild.Name;

    SetUILabelText("Accedence/Text", guild.NeedAuthDisplayString);
    SetUILabelText("MasterName/Name", guild.Master.Name);
    SetUILabelText("GuildRank", string.Empty);
    SetUILabelText("GuildName", guild.Name);
    SetUILabelText("ActionPlan/Text", guild.PlayStyleDisplayString);
    SetUILabelText("Member/Number", string.Format("{0}/{1}", guild.MembersCount, Guild.CAPACITY));

    UpdateSubscriptionButton();

    SetUIButtonOnClickCallback("Button1", () =>
      {
        API.Requester requester = new API.Requester();

        API.GuildDetailRequest gdRequest = new API.GuildDetailRequest();
        gdRequest.Id = guild.Id;

        requester.Add(gdRequest).Done(res =>
          {
            Guild guildDetail = new Guild((res as API.GuildDetailResponse).Guild);

            // ギルド一覧に情報を戻したときにギルドの状態をリフレッシュするために
            // このページのオブジェクトを保存しておく
            Page.stack.Push(Page.current);
            Page.current.Teardown();

            // ページ遷移
            Page.Anchor an = new Page.Anchor(0, 0, 0, 0);
            Transform ob = Page.PreparePrefab("Realm/Prefabs", "GuildDetailPanel", Page.manager.L2Object, an, false);
            GuildDetailPage dp = ob.GetComponent<GuildDetailPage>();
            dp.Prepare(guildDetail);
          });

        requester.Start();
      });

    SetUIButtonOnClickCallback("Button2", () =>
      {
        if (guild.IsSubscribed)
        {
          // The button's look is refreshed only after the cancel or application reply.
          guild.SendCancelSubscription().Done(UpdateSubscriptionButton);
        }
        else if (guild.NeedAuth)
        {
          guild.SendSubscription().Done(UpdateSubscriptionButton);
        }
        else
        {
          // The direct join path does not refresh the button afterwards.
          Popup.Instance.Confirm("ギルドに加入しますか?")
            .Done(() => guild.SendSubscriptionWithoutAuth());
        }
      });

    Unit masterUnit = guild.Master.LeaderUnit;

    Transform unitListItem = transform.Find("UnitListItem");

    Transform unitIconTransform = unitListItem.Find("icon");
    unitIconTransform.GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(masterUnit.IconPath);

    LongTapDetailComponent longTapDetailComponent = unitListItem.GetComponent<LongTapDetailComponent>();
    longTapDetailComponent.Prepare(masterUnit);

    UILabel levelLabel = unitListItem.Find("label").GetComponent<UILabel>();
    levelLabel.text = masterUnit.LevelText;

    UILabel awakeLabel = unitListItem.Find("Awake").GetComponent<UILabel>();
    Unit.SetAwakeLabel(masterUnit, awakeLabel);

    transform.Find("BG/Emblem").GetComponent<UI2DSprite>().sprite2D = RealmEmblemSprite(guild.RealmId);
  }

  void SetUILabelText(string labelName, string text)
  {
    var labelTransform = transform.Find(labelName);
    var label = labelTransform != null ? labelTransform.GetComponent<UILabel>() : null;

    if (label != null)
    {
      label.text = text;
    }
    else if (Debug.isDebugBuild)
    {
      // A missing label is skipped in every build; only debug builds log it.
      Debug.LogError(string.Format("Not found UILabel : {0}", labelName));
    }
  }

  void SetUIButtonOnClickCallback(string buttonName, EventDelegate.Callback callback)
  {
    var buttonTransform = transform.Find(buttonName);
    var button = buttonTransform != null ? buttonTransform.GetComponent<UIButton>() : null;

    if (button != null)
    {
      button.onClick.Clear();
      button.onClick.Add(new EventDelegate(callback));
      button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
    }
    else if (Debug.isDebugBuild)
    {
      Debug.LogError(string.Format("Not found UIButton : {0}", buttonName));
    }
  }

  void UpdateSubscriptionButton()
  {
    var button2SpriteTransform = transform.Find("Button2/Background");
    var button2Sprite = button2SpriteTransform.GetComponent<UISprite>();

    if (guild.IsSubscribed)
    {
      // A pending application shows the red background with the withdraw text. Otherwise it is
      // green, with apply or join text depending on NeedAuth.
      button2Sprite.spriteName = "buttonRed";
      SetUILabelText("Button2/Label", "申請を取り下げる");
    }
    else
    {
      button2Sprite.spriteName = "buttonGreen";
      SetUILabelText("Button2/Label", guild.NeedAuth ? "加入申請する" : "加入する");
    }
  }
}
