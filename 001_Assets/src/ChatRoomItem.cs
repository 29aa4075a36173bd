/*
 * Draws one chat message row. Prepare calls PrepareCache to pick one of three child layouts: Info
 * for broadcasts, User for the player's own messages and Other for everyone else's. It then fills
 * in the name, icon, stamp or coloured text, and the time. Sprite loads finish asynchronously, and
 * their subscriptions go into eventResources so that Teardown or OnDestroy can dispose them.
 * Tapping another player's icon leaves the current page and opens that player's detail panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


public class ChatRoomItem : MonoBehaviour
{
  /// <summary>
  /// Written into the text as NGUI hex colour markup: (45, 30, 15) becomes "[2D1E0F]".
  /// </summary>
  private static readonly Color32 LOG_COLOR = new Color32(45, 30, 15, 255);
  private TopicMessage message;
  private bool isPrepared;
  private Transform otherTransform;
  private Transform userTransform;
  private Transform infoTransform;
  private Transform currentTransform;
  private CompositeDisposable eventResources;

  public void Prepare(TopicMessage message)
  {
    this.message = message;
    // Holds the sprite-load subscriptions made by this Prepare, so they can be cancelled if the
    // row is removed before the loads finish.
    eventResources = new CompositeDisposable();

    PrepareCache();

    if (!message.IsBroadcast)
    {
      currentTransform.Find("Name").GetComponent<UILabel>().text = this.message.UserName;
      var iconPath = string.Format("Units/Icon/{0}", this.message.UnitId);
      var icon2DSprite = currentTransform.Find("Icon").GetComponent<UI2DSprite>();
      // The icon stays hidden until its sprite has been fetched and assigned in the subscription
      // below.
      icon2DSprite.gameObject.SetActive(false);
      SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(
          iconPath.ToLower())
        .Subscribe(_ =>
        {
          icon2DSprite.sprite2D =
            SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(
              iconPath);
          icon2DSprite.gameObject.SetActive(true);
        })
        .AddTo(eventResources);

      // Only rows from other players get a tap handler. In that case the current layout is Other,
      // so the button found under otherTransform is the one being shown.
      if (message.UserId !=
          SingletonMonoBehaviour<UserService>.Instance.Player.Id)
      {
        var icon2DButton = otherTransform.Find("Icon").GetComponent<UIButton>();
        icon2DButton.SetOnClick(() =>
        {
          ShowPlayerDetailPage(message.UserId);
        });
      }
    }

    // Stampの場合
    if (message.IsStamp)
    {
      var stamp = Stamp.getStamp(message.StampId);
      var stampSprite = currentTransform.Find("Stamp").GetComponent<UI2DSprite>();
      stampSprite.gameObject.SetActive(false);
      SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(
          stamp.AssetPath)
        .Subscribe(_ =>
        {
          stampSprite.sprite2D = stamp.Sprite;
          stampSprite.gameObject.SetActive(true);
        })
        .AddTo(eventResources);
      // Textの場合
    }
    else
    {
      var text2DLabel = currentTransform.Find("BG/Text").GetComponent<UILabel>();
      // Wraps the text in the colour markup and closes it with "[-]". ChatRoomPageBase replaces
      // square brackets in posted text with angle brackets, so posted text cannot open or close
      // tags of its own.
      var logText = "[" + LOG_COLOR.r.ToString("X2") + LOG_COLOR.g.ToString("X2") + LOG_COLOR.b.ToString("X2") + "]" + this.message.Message + "[-]";

      text2DLabel.text = logText;

      text2DLabel.Wrap();
    }

    UpdateTimeAgoInWords();
  }

  private void PrepareCache()
  {
    // The three layout nodes are looked up only once per component, and later Prepare calls reuse
    // them.
    if (!isPrepared)
    {
      var list = transform.Find("List");
      otherTransform = list.Find("Other");
      userTransform = list.Find("User");
      infoTransform = list.Find("Info");

      isPrepared = true;
    }

    // Broadcasts hide both player layouts. For player messages only the opposite player layout is
    // hidden, and Info is handled below.
    if (message.IsBroadcast)
    {
      currentTransform = infoTransform;
      otherTransform.gameObject.SetActive(false);
      userTransform.gameObject.SetActive(false);
    }
    else if (message.UserId == SingletonMonoBehaviour<UserService>.Instance.Player.Id)
    {
      currentTransform = userTransform;
      otherTransform.gameObject.SetActive(false);
    }
    else
    {
      currentTransform = otherTransform;
      userTransform.gameObject.SetActive(false);
    }

    // Info is hidden for text messages that are not broadcasts. Stamp messages leave Info in
    // whatever state it already has.
    if (!message.IsStamp && infoTransform != currentTransform)
    {
      infoTransform.gameObject.SetActive(false);
    }

    currentTransform.gameObject.SetActive(true);
  }

  public void UpdateTimeAgoInWords()
  {
    // Needs currentTransform, so it only works after Prepare has chosen a layout.
    currentTransform.Find("Time").GetComponent<UILabel>().text = TimeTools.TimeAgoInWords(message.CreatedAt); 
  }

  public void Teardown()
  {
    // Called by ChatRoomPageBase.ClearChatList before the object is destroyed. Setting the field
    // to null stops OnDestroy from disposing it a second time.
    eventResources.Dispose();
    eventResources = null;
  }

  void OnDestroy ()
  {
    if (eventResources != null)
    {
      eventResources.Dispose();
    }
  }
  private void ShowPlayerDetailPage(string userId)
  {
    // The current page is pushed onto the stack and torn down before the request is sent. The
    // detail panel is built on the L2 layer only when the response arrives.
    Page.stack.Push(Page.current);
    Page.current.Teardown();
    var request = new API.PlayerDetailRequest();
    request.Id = userId;
    API.Requester.StartWith(request).Done(res =>
    {
      var detail = new PlayerDetail(res as API.PlayerDetailResponse);
      var anchor = new Page.Anchor(0, 0, 0, 0);
      var page = Page.PreparePrefab("OtherMenu/Prefabs/Friend", "PlayerInformationPanel", Page.manager.L2Object, anchor);
      page.GetComponent<PlayerInformationPage>().Prepare(detail,true);
    });
  }
}
