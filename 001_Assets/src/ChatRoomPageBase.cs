/*
 * Shared base for chat room pages. PrepareOnce caches nodes and shared prefabs, sizes the chat to
 * the screen width, then runs the PrepareTab and PrepareChat hooks in that order. Posting trims
 * and cleans the input, then sends it either directly or through a confirmation popup, depending
 * on a saved setting. UpdateChatList places message items newest first in a grid, keyed in
 * listItemMap by "topicId/messageId". ClearChatList removes the items of a topic that a scroll
 * view no longer shows.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UniRx;

public class ChatRoomPageBase : ObservablePage
{
  protected Topic topic;
  /// <summary>
  /// Maps a topic id to its scroll view. PrepareChatList fills it, and UpdateChatList depends on
  /// the entry being present.
  /// </summary>
  protected Dictionary<int, UIScrollView> scrollViewMap = new Dictionary<int, UIScrollView>();
  /// <summary>
  /// Shared by all topics on the page. Keys use the format "topicId/messageId".
  /// </summary>
  protected Dictionary<string, ChatRoomItem> listItemMap = new Dictionary<string, ChatRoomItem>();
  public static readonly int MAX_MESSAGE_LENGTH = 80;

  // ChatListItemのプレハブ
  protected static GameObject textPrefab;
  /// <summary>
  /// Static, so the prefabs and their heights are loaded once and shared by every chat page
  /// instance.
  /// </summary>
  protected static GameObject stampPrefab;

  // ChatListItemの縦方向のサイズ
  protected static float textHeight;
  protected static float stampHeight;

  // ChatRoomPageの代表ノード
  protected Transform chatRoomTransform;
  protected Transform chatTransform;

  // 下側のパーツ
  protected Transform bottomTransform;
  protected UIInput textInput;
  protected UIButton settingButton;
  protected UIButton stampButton;
  protected UIButton postButton;

  // 投稿メッセージを確認するポップアップ
  private ChatPostPopup chatPostPopup;



  /// <summary>
  /// Records which topic each scroll view number last showed, so a topic swap can clear the old
  /// items.
  /// </summary>
  private Dictionary<int, Topic> oldTopic = new Dictionary<int, Topic>();

  protected override void PrepareOnce()
  {
    HideHeader();
    HideSubHeader();
    PrepareCache();
    PreparePart();

    PrepareTab();
    PrepareChat();

    OnPrepareAsObservable().Subscribe(_ => UseBackground("MyPage/Common"));
    OnSlideInAllAsObservable().Subscribe(_ => IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.LogTutorial,TutorialMessageId.LogTutorial));
  }
  private void PreparePart()
  {
    AddPart(chatRoomTransform.parent.gameObject, transform.TransformPoint(new Vector3(1000, 0)), transform.TransformPoint(new Vector3(0, 0)));

    // チャット部分の幅を端末の幅に合わせる
    var uiRoot = GameObject.Find("UI Root").GetComponent<UIRoot>();
    // Converts the screen width into UI units. For example, with activeHeight 640 on a 1280x720
    // screen, 640/720*1280 ≈ 1137.8, which becomes 1137.
    var width = ((float)uiRoot.activeHeight / (float)Screen.height) * (float)Screen.width;
    chatRoomTransform.GetComponent<UIWidget>().width = (int)width;
  }


  protected virtual void PrepareCache()
  {
    // Item heights come from each prefab's BoxCollider and act as the vertical spacing in
    // UpdateChatList.
    if (textPrefab == null)
    {
      textPrefab = Resources.Load<UnityEngine.GameObject>("Communication/Prefabs/ChatListItem");
      stampPrefab = Resources.Load<UnityEngine.GameObject>("Communication/Prefabs/ChatStampListItem");

      var textBoxCollider = textPrefab.GetComponent<BoxCollider>();
      textHeight = textBoxCollider.size.y;
      stampHeight = stampPrefab.GetComponent<BoxCollider>().size.y;
    }

    chatRoomTransform = transform.Find("ChatRoom");
    chatTransform = chatRoomTransform.Find("Chat");
    bottomTransform = chatRoomTransform.Find("Bottom");
    textInput = bottomTransform.Find("Text").GetComponent<UIInput>();
    settingButton = bottomTransform.Find("SettingButton/Button").GetComponent<UIButton>();
    stampButton = bottomTransform.Find("StampButton/Button").GetComponent<UIButton>();
    postButton = bottomTransform.Find("OKButton/Button").GetComponent<UIButton>();
    chatPostPopup = PreparePopupPrefab<ChatPostPopup>("Communication/Prefabs", "PostConfirmationPopUp");
  }

  protected virtual void PrepareChat()
  {
    OnSlideOutAllAsObservable()
      .Subscribe(_ =>
      {
        textInput.value = string.Empty;
      });

    // Taps are ignored until a subclass has set topic.
    postButton.OnClickAsObservable().Where(_ => topic != null).Subscribe(_ =>
    {
      var message = textInput.value;
      if (message.Length == 0) {
        Popup.Instance.Alert ("メッセージを入力して下さい");
        return;
      }
      // Overlong text is cut rather than rejected, so 100 characters become the first 80.
      if (message.Length > MAX_MESSAGE_LENGTH)
      {
        message = message.Substring(0, MAX_MESSAGE_LENGTH);
      }
      // Any whitespace, including line breaks, becomes a single space, and brackets become angle
      // brackets so the text cannot form NGUI tags.
      message = Regex.Replace(message, @"\s", " ");
      message = message.Replace ("[", "<");
      message = message.Replace ("]", ">");

      // Only Success and MissingGuild are handled. For other results the input keeps its text and
      // nothing else happens.
      Action<TopicState> onResult = (result) => {
        switch (result)
        {
          case TopicState.Success:
            textInput.value = string.Empty;
            UpdateChatList(topic, true);
            break;
          case TopicState.MissingGuild:
            OnFailPostMessage(topic, result);
            break;
        }
      };

      var settings = ChatRoomSettingPopup.LoadFromPrefs ();
      bool isConfirmationOn = settings [ChatRoomSettingPopup.SETTING_POST_CONFIRM_KEY];

      if(!isConfirmationOn) {
        // 確認ポップアップなしでストレートに投稿
        var result = TopicState.None;
        // Always runs after either Done or Fail, so onResult receives the outcome that branch
        // stored.
        topic.PostTextMessage(message).Done(res =>
        {
          result = TopicState.Success;
        }).Fail(res =>
        {
          var error = res as API.ErrorResponse;
          result = (TopicState) error.Code;
        }).Always(() =>
        {
          onResult (result);
        });
        return;
      }

      // 確認ポップアップを通す
      chatPostPopup.Open(topic, message);
      // First limits the handler to the close that follows this Open, so handlers do not pile up
      // across posts.
      chatPostPopup.OnCloseAsObservable().First().Subscribe(__ =>
        {
          onResult (chatPostPopup.Result);
        });

    });

    // ステッカーボタン
    stampButton.OnClickAsObservable().Subscribe(_ =>
    {
      // The overlay stays up while the stamp page is open. Sliding out hides it and makes this
      // page current again.
      InvisibleOverlay.Instance.Show(4);

      var anchor = new Page.Anchor(0, 0, 0, 0);
      var page = Page.PreparePagePrefab<StampPage>("Communication/Prefabs", "StampPanel", Page.manager.L5Object, anchor);
      page.OnSlideOutAllAsObservable().First().Subscribe(__ =>
      {
        InvisibleOverlay.Instance.Hide();

        Page.current = this;
        if (topic.HasNewMessage)
        {
          // A sent stamp shows up as a new message, so the list is refreshed only when
          // HasNewMessage is set.
          UpdateChatList(topic, true);
        }
      });
      page.Prepare(topic);
    });

    // 設定ボタン
    var settingPopup = PreparePopupPrefab<ChatRoomSettingPopup>("Communication/Prefabs", "RoomSettingPopUp");
    settingButton.OnClickAsObservable().Subscribe(_ =>
    {
      // A fresh one-shot subscription is made on each click, so OnChangeSetting runs once per
      // opening of the popup.
      settingPopup.OnCloseAsObservable().First().Subscribe(__ =>
      {
        OnChangeSetting();
      });
      settingPopup.Open();
    });
  }


  protected void PrepareChatList(int scrollViewNumber, Topic topic)
  {
    // 一部ページでは表示しているトピックに応じて下記の二つを通る
    if (oldTopic.ContainsKey(scrollViewNumber))
    {
      //入れ替えながら表示が来た時は古いトピックのMessageを消す
      if (oldTopic [scrollViewNumber] != topic)
      {
        // When a different topic takes over a scroll view, the previous topic's items are
        // destroyed first.
        ClearChatList (oldTopic [scrollViewNumber]);
      }
      oldTopic [scrollViewNumber] = topic;
    }
    else
    {
      oldTopic.Add (scrollViewNumber, topic);
    }

    scrollViewMap[topic.Id] = chatTransform.Find(string.Format("{0}/Scroll View", scrollViewNumber)).GetComponent<UIScrollView>();

    // isFirst makes the update run even when HasNewMessage is false.
    topic.DropOverflowMessage();
    UpdateChatList(topic, false, true);
  }

  protected void UpdateChatList(Topic topic, bool isResetScroll)
  {
    UpdateChatList(topic, isResetScroll, false);
  }

  protected void ResetChatListScroll(Topic topic)
  {
    if (scrollViewMap.ContainsKey(topic.Id))
    {
      scrollViewMap[topic.Id].ResetPosition();
    }
  }

  private void UpdateChatList(Topic topic, bool isResetScroll, bool isFirst)
  {
    // 新着メッセージがない場合は各Itemの表示を更新して終了
    if (!isFirst && !topic.HasNewMessage)
    {
      foreach (var i in listItemMap.Values)
      {
        i.UpdateTimeAgoInWords();
      }
      return;
    }
    // トピックを既読にする
    topic.MarkAsRead();

    var scrollView = scrollViewMap[topic.Id];
    var gridTransform = scrollView.transform.Find("grid");

    if (topic.MessageList == null)
    {
      topic.MessageList = new List<TopicMessage>();
    }

    // 作るべきアイテムを確認しながら作成・更新する
    var offset = 0.0f;
    // Items stack downward from 0, newest first. With a text height of 100 and a stamp height of
    // 150, a newest text sits at 0, an older stamp at -100 and the next item at -250.
    topic.MessageList.OrderByDescending(m => m.CreatedAt).ForEach(message =>
    {
        // 作成位置を決定
        var localPosition = new Vector3(0, offset);

        // テキストかスタンプか
        var prefab = !message.IsStamp ? textPrefab : stampPrefab;
        var height = !message.IsStamp ? textHeight : stampHeight;

        // このメッセージのアイテムの名前を定義
        var localObjectName = string.Format("{0}/{1}", topic.Id, message.Id);

        // アイテムがなければ作成
        if (!listItemMap.ContainsKey(localObjectName))
        {

          // Items are created only for messages that do not have one yet.
          var gameObject = GameObjectUtil.AddChild(prefab, gridTransform, localPosition, true, true);
          var chatItem = NGUITools.AddMissingComponent<ChatRoomItem>(gameObject);
          chatItem.Prepare(message);
          listItemMap.Add(localObjectName, chatItem);
        }

        var listItem = listItemMap[localObjectName];
        // Every item is repositioned on each pass, because new messages push the older ones down.
        listItem.transform.localPosition = localPosition;
        listItem.UpdateTimeAgoInWords();
        offset -= height;
    });

    // 必要に応じてスクロールをリセット
    if (isResetScroll)
    {
      scrollView.ResetPosition();
    }

    // 情報を集めたのでダウンロード
    if (SingletonMonoBehaviour<ResourceService>.Instance.DownloadCount != 0)
    {
      SingletonMonoBehaviour<ResourceService>.Instance.Fetch(LoadingManager.Param.None);
    }
  }
  protected void ClearChatList(Topic topic)
  {
    // Builds the same key format as UpdateChatList, so the lookups match.
    Func<string,string> innerPath = s => {
      return string.Format("{0}/{1}", topic.Id, s);
    };

    var localObjectNames =
      topic.MessageList.Select(m => innerPath(m.Id));

    foreach (var id in localObjectNames) {

      ChatRoomItem item;
      // Messages that never got an item are skipped.
      if (!listItemMap.TryGetValue(id, out item)) continue;
      listItemMap.Remove(id);

      // Disposes the item's pending sprite subscriptions before its object is destroyed.
      item.Teardown();
      Destroy(item.gameObject);
    }
  }

  // サブクラスフック
  protected virtual void OnFailPostMessage(Topic topic, TopicState result) { }
  /// <summary>
  /// PrepareTab runs before PrepareChat in PrepareOnce. OnChangeSetting runs after the settings
  /// popup closes, and OnFailPostMessage runs only for MissingGuild.
  /// </summary>
  protected virtual void PrepareTab(){ }
  protected virtual void OnChangeSetting(){ }
}
