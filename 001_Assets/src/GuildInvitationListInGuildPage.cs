/*
 * Configures the invitation list page variant without the guild header, using the
 * "GuildInvitationList/Scroll View" and "grid" children.
 */
using UnityEngine;
using Promises;
using UniRx;

public class GuildInvitationListInGuildPage : GuildInvitationListPageBase
{
  protected override void PrepareOnce()
  {
    UseGuildHeader(false);

    UseGuildSubHeader("勧誘ギルド一覧");

    UseRealmBackground(false);

    // Both transforms must be set before base.PrepareOnce, which clears and fills the grid.
    scrollViewTransform = transform.Find("GuildInvitationList/Scroll View");
    gridTransform = scrollViewTransform.Find("grid");

    base.PrepareOnce();
  }

}
