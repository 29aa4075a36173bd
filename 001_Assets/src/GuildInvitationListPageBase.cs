/*
 * Shared base for the guild invitation list pages. Subclasses set scrollViewTransform and
 * gridTransform and then call PrepareOnce. PrepareOnce hooks the page events to drop denied
 * invitations, slide the panel, rebuild one row per invitation once asset bundles are ready, and
 * queue the needed bundles. Reload and RealodWithout rebuild the rows directly from
 * invitationList, which rows change through RealodWithout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Promises;
using UniRx;

public class GuildInvitationListPageBase : ObservablePage
{
  List<GameObject> guildInvitationListItemList;

  List<GuildInvitationInformation> invitationList;

  protected Transform scrollViewTransform;

  protected Transform gridTransform;

  /// <summary>
  /// Stores the list that the page hooks filter and render, then runs the page's prepare.
  /// </summary>
  public void Prepare(List<GuildInvitationInformation> invitationList)
  {
    this.invitationList = invitationList;
    Prepare();
  }

  protected override void PrepareOnce()
  {
    UseBGM(PageBgm.GuildBgm);

    PrepareInvitationList();
    PreparePart();
    PrepareList();
    PrepareBackground();

    OnWillFetchResourceAsObservable()
      .Subscribe(_ =>
        {
          WillFetchResource();
        });
  }

  void PreparePart()
  {
    Transform guildInvitationList = transform.Find("GuildInvitationList");

    Func<float, Vector3> insertWorldX = x => transform.TransformPoint(new Vector3(x, 0, 0));

    // The panel slides between local x 1000 (out) and 0 (in), converted to world space.
    AddPart(guildInvitationList.gameObject, insertWorldX(1000) /* out */, insertWorldX(0) /* in */);
  }

  void PrepareInvitationList()
  {
    OnPrepareAsObservable()
     .Subscribe(_ =>
       {
         // Denied invitations are removed from the shared list itself, not from a copy.
         invitationList.RemoveAll(invitation => invitation.IsDenied);
       });
  }

  void PrepareList()
  {
    // 再生成の場合は、アイテム削除
    for (var i = gridTransform.childCount - 1; i >= 0; i--)
    {
      var child = gridTransform.GetChild(i);
      if (child != null)
      {
        DestroyImmediate(child.gameObject);
      }
    }

    OnPrepareAssetBundleAsObservable()
      .Subscribe(_ =>
        {
          PrepareListCore();

          // Destroys the created rows once the page has fully slid out.
          Disposable.Create(() =>
              {
                // メモリ確保したら削除
                guildInvitationListItemList.ForEach(GameObject.Destroy);
              }).DisposeWhenSlideOutAll(this);

          PrepareMessage();
        });
  }

  void PrepareListCore()
  {
    GameObject guildInvitationListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildInvitationListItem");

    guildInvitationListItemList = new List<GameObject>();

    // Adds one prefab row per invitation to the grid, keeping each so it can be destroyed later.
    invitationList.ForEach(member =>
      {
        GameObject memberItem = GameObjectUtil.AddChild(guildInvitationListItemPrefab, gridTransform, Vector3.zero);
        guildInvitationListItemList.Add(memberItem);

        GuildInvitationListItem guildInvitationListItem = memberItem.AddMissingComponent<GuildInvitationListItem>();

        guildInvitationListItem.Prepare(this, member);
      });

    // The grid is repositioned and the scroll view reset after all rows are added, so the new
    // layout starts at the top.
    gridTransform.GetComponent<UIGrid>().Reposition();
    scrollViewTransform.GetComponent<UIScrollView>().ResetPosition();
  }

  void WillFetchResource()
  {
    invitationList.ForEach(invitation =>
      {
        Unit masterUnit = invitation.Guild.Master.LeaderUnit;
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(masterUnit.IconAssetBundlePath);
      });

    // Also queues the realm icon bundle that row emblems load from.
    SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/common/realmicon");
  }

  void TeardownList()
  {
    NGUITools.DestroyChildren(gridTransform);
  }

  public void RemoveInvitation(GuildInvitationInformation invitation)
  {
    invitationList.Remove(invitation);
  }

  /// <summary>
  /// Rebuilds synchronously from the current list and updates the empty-list message.
  /// </summary>
  public void Reload()
  {
    TeardownList();
    PrepareListCore();
    PrepareMessage();
  }

  public void RealodWithout(GuildInvitationInformation invitation)
  {
    RemoveInvitation(invitation);
    Reload();
  }

  public void PrepareMessage()
  {
    bool hasGuildInvitationList = (invitationList.Count > 0);

    // The message object shows only when the list is empty.
    transform.Find("GuildInvitationList/Message").gameObject.SetActive(!hasGuildInvitationList);
  }

  void PrepareBackground()
  {
    // The category background is set only when the user has a guild; otherwise the page keeps its
    // default.
    if (SingletonMonoBehaviour<UserService>.Instance.Guild != null)
    {
      UseBackground("Mypage/GuildCategoryBG_1");
    }
  }
}
