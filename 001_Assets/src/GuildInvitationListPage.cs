/*
 * Configures the invitation list page variant with the plain sub header, turning off the realm
 * background on every prepare and using the "List/Scroll View" and "Grid" children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Promises;
using UniRx;

public class GuildInvitationListPage : GuildInvitationListPageBase
{
  protected override void PrepareOnce()
  {
    UseSubHeader("勧誘ギルド一覧");

    OnPrepareAsObservable()
      .Subscribe(_ =>
        {
          UseRealmBackground(false);
        });

    // Set before base.PrepareOnce, which depends on both transforms.
    scrollViewTransform = transform.Find("GuildInvitationList/List/Scroll View");
    gridTransform = scrollViewTransform.Find("Grid");

    base.PrepareOnce();
  }

}
