/*
 * Lets the user choose which of three followed room slots a new topic replaces. Open stores the
 * topic and clears OldTopic. Each preparation resets the choice to the first slot and labels the
 * buttons with the topics in slots START_INDEX to START_INDEX + 2. OK follows the topic into the
 * chosen slot and closes, setting OldTopic only on success. On teardown, a non-null OldTopic
 * triggers a completion message and a back navigation, so cancelling or a failed follow closes
 * with no message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using API;
using UniRx;

/// <summary>
/// チャットのトピック置き換えのポップアップ.
/// </summary>
public class TopicReplacePopup : PopupComponent
{
	public Topic OldTopic { get; private set; }
	private Topic topic;

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="topic">トピック.</param>
	public Promises.Promise Open(Topic topic)
	{
		this.topic = topic;
		this.OldTopic = null;

		return this.Open();
	}

	protected override void PrepareOnce()
	{
		this.transform.GetComponentsInChildren<UIPlayTween>()
			.ForEach(t => t.enabled = false);

		var currentIndex = 0;

		// 外枠
		var panel = this.transform.Find("PopUp");

		// 項目
		var roomParent = panel.Find("Room");
		var buttonList = new List<UIButton>
		{
			roomParent.Find("1").GetComponent<UIButton>(),
			roomParent.Find("2").GetComponent<UIButton>(),
			roomParent.Find("3").GetComponent<UIButton>(),
		};
		var labelList = new List<UILabel>
		{
			buttonList[0].transform.Find("Label").GetComponent<UILabel>(),
			buttonList[1].transform.Find("Label").GetComponent<UILabel>(),
			buttonList[2].transform.Find("Label").GetComponent<UILabel>(),
		};

		// The chosen button is disabled rather than highlighted, so the single disabled button
		// marks the current slot. currentIndex is shared with the OK handler.
		Action<int> selectTab = index =>
		{
			currentIndex = index;

			buttonList.ForEachWithIndex((button, i) =>
				button.isEnabled = i != index
			);
		};

		Observable.Merge(buttonList.Select((button, i) =>
				button.OnClickAsObservable().Select(_ => i)
			))
			.Subscribe(index => selectTab(index));

		this.OnPrepareAsObservable().Subscribe(_ =>
		{
			currentIndex = 0;

			buttonList.ForEachWithIndex((button, i) =>
			{
				button.SetEnabled(i != 0, true);
				labelList[i].text = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap[i + UserTopic.START_INDEX].Topic.Name;
			});
		});

		// 決定/キャンセル
		var ok = panel.Find("OK").GetComponent<UIButton>();
		var cancel = panel.Find("Cancel").GetComponent<UIButton>();

		// 決定
		ok.OnClickAsObservable().Subscribe(_ =>
		{
			// Captured before Follow runs, so the message names the topic that held the slot when
			// OK was pressed.
			var oldTopic = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap[currentIndex + UserTopic.START_INDEX].Topic;

			this.topic.Follow(currentIndex + UserTopic.START_INDEX).Done(() =>
			{
				this.OldTopic = oldTopic;
			}).Always(() =>
			{
				// Always closes, even when Follow fails; OldTopic then stays null and teardown
				// shows nothing.
				this.Close();
			});
		});

		this.OnTeardownAsObservable()
			.Where(_ => this.OldTopic != null)
			.Subscribe(_ =>
			{
				var message = string.Format("{0}を\n{1}と\n置き換えました", this.OldTopic.Name, this.topic.Name);
				Popup.Instance.Message(message, "完了")
					.Done(() => Page.manager.OnBackTap());
			});

		// キャンセル
		cancel.OnClickAsObservable().Subscribe(_ => this.Close());
	}
}
