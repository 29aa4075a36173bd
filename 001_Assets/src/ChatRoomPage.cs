/*
 * Shows one topic in chat scroll view 1, with the topic name on the tab and a follow button.
 * Prepare(topic) must set the topic before the base Prepare runs, because the prepare callbacks
 * read it. Following places the topic in the first free follow slot. If no slot is free, a replace
 * popup opens instead.
 */
using System.Linq;
using System.Linq;
using UnityEngine;
using UniRx;

// フレンドタブから各適用フレンド部屋に飛んだ時のページ
public class ChatRoomPage : ChatRoomPageBase
{
  public void Prepare(Topic topic)
  {
    this.topic = topic;
    Prepare();
  }

  protected override void PrepareTab()
  {
    var tabLabel = chatRoomTransform.Find("Tab/Tab1/Label").GetComponent<UILabel>();
    OnPrepareAsObservable().Subscribe(_ =>
    {
      tabLabel.text = topic.Name;
    });
  }
  protected override void PrepareChat()
  {
    base.PrepareChat();
    // The list is built only once the asset bundles are ready, and its scroll position is then
    // reset.
    OnPrepareAssetBundleAsObservable().Subscribe(_ =>
    {
      PrepareChatList(1, topic);
      var scrollView = chatRoomTransform.Find("Chat/1/Scroll View").GetComponent<UIScrollView>();
      scrollView.ResetPosition();
    });

    PrepareFollowButton();
  }

  private void PrepareFollowButton()
  {
    var followButton = transform.Find("ChatRoom/Chat/Button").GetComponent<UIButton>();
    var followButtonLabel = followButton.transform.Find("Label").GetComponent<UILabel>();
    OnPrepareAsObservable().Subscribe(_ =>
    {
      // An already followed topic shows a disabled button with the followed label.
      followButton.SetEnabled (!topic.IsFollow, true);
      followButtonLabel.text = topic.IsFollow ? "フォロー済み" : "フォローする";
    });

    var topicReplacePopup = PreparePopupPrefab<TopicReplacePopup>("Communication/Prefabs", "RoomOverwritePopUp");

    // フォローボタンクリック
    followButton.OnClickAsObservable().Subscribe(o =>
    {
        var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
        // FirstOrDefault returns 0 when every index in the range is already a key of userTopicMap,
        // so the check below treats 0 as "no free slot".
        var emptyArray = Enumerable.Range(UserTopic.START_INDEX, UserTopic.CAN_FOLLOW_COUNT);
        var index = emptyArray.FirstOrDefault(i => !userTopicMap.ContainsKey(i));
        //空きがない時は入れ替えに飛んでもらう
        if (index == 0)
        {
          topicReplacePopup.Open(topic);
        }
        else
        {
          // userChatRoomから来た時は1が空いていれば1に入れる
          if (Page.stack.Any(p => p is UserChatRoomPage) && !userTopicMap.ContainsKey(UserTopic.PrimaryIndex) && emptyArray.Contains(UserTopic.PrimaryIndex))
          {
            index = UserTopic.PrimaryIndex;
          }

          topic.Follow(index).Done(() =>
          {
            var message = string.Format("" + "{0}を\nフォローしました", topic.Name);
            // Navigation goes back only after the player dismisses the confirmation message.
            Popup.Instance.Message(message, "完了").Done(() => {  Page.manager.OnBackTap();});
          });
        }
    });
  }

}
