/*
 * Runs the user's chat room with four tabs: the guild slot and three personal room slots, keyed 1,
 * 3, 4 and 5 in UserService.UserTopicMap. PrepareCache finds the tab, mute and empty-placeholder
 * objects. PrepareTab wires the toggles, placeholder buttons and labels. UpdateTab then reflects
 * the map by choosing the active topic, enabling or locking the input controls and showing
 * placeholders and mute marks. PrepareChat fills chat lists for occupied slots and refreshes them
 * whenever followed topics are fetched again. A post rejected for a missing guild drops the guild
 * slot and its log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using API;
using UniRx;

/// <summary>
/// チャットルームページ.
/// </summary>
public class UserChatRoomPage : ChatRoomPageBase
{
	private UnityEngine.Transform empty1Transform;
	private UnityEngine.Transform empty2Transform;
	private UnityEngine.Transform empty3Transform;
	private UnityEngine.Transform empty4Transform;
	private List<UnityEngine.Transform> tabTransformList;
	private List<UnityEngine.GameObject> muteObjectList;
	private List<UIToggleWithIndex> toggleList;

	protected override void PrepareOnce()
	{
		this.OnPrepareAsObservable().Subscribe(_ =>
		{
			// The topic list button is shown while this page is prepared. When the page slides
			// out, it is hidden again and the popup buttons are re-enabled.
			Page.TopicListButtonWidget.gameObject.SetActive(true);
		});
		this.OnSlideOutAllAsObservable().Subscribe(_ =>
		{
			Page.manager.EnablePopupButtons();
			Page.TopicListButtonWidget.gameObject.SetActive(false);
		});

		base.PrepareOnce();
	}

	protected override void PrepareCache()
	{
		base.PrepareCache();

		this.empty1Transform = this.chatTransform.Find("1/Empty");
		this.empty2Transform = this.chatTransform.Find("2/Empty");
		this.empty3Transform = this.chatTransform.Find("3/Empty");
		this.empty4Transform = this.chatTransform.Find("4/Empty");

		this.tabTransformList = new List<UnityEngine.Transform>
		{
			this.chatRoomTransform.Find("Tab/Tab1"),
			this.chatRoomTransform.Find("Tab/Tab2"),
			this.chatRoomTransform.Find("Tab/Tab3"),
			this.chatRoomTransform.Find("Tab/Tab4")
		};

		this.muteObjectList = this.tabTransformList
			.Select(t => t.Find("Mute").gameObject)
			.ToList();

		// Maps tab positions to map keys: tab 0 goes to key 1, and tabs 1, 2 and 3 go to keys 3, 4
		// and 5, skipping key 2.
		this.toggleList = this.tabTransformList
			.Select(t => t.GetComponent<UIToggle>())
			.Select((toggle, index) => new UIToggleWithIndex
			{
				Toggle = toggle,
				Index = index == 0 ? 1 : index + 2
			})
			.ToList();
	}

	protected override void PrepareTab()
	{
		// トグルの初期化
		this.toggleList
			.ForEach(o =>
			{
				Action onChange = () =>
				{
					// Only the tab being switched on acts. An empty slot keeps the previous topic
					// but locks the input controls.
					if (o.Toggle.value)
					{
						var containsKey = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.ContainsKey(o.Index);
						if (containsKey)
						{
							this.topic = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap[o.Index].Topic;
							this.ResetChatListScroll(this.topic);
						}
						this.EnableBottomControls(containsKey);
					}
				};
				o.Toggle.onChange.Add(new EventDelegate(new EventDelegate.Callback(onChange.Invoke)));
			});

		// 空、クリック時のアクション登録
		Action<UnityEngine.Transform, Action> setEmptyAction = (transform, action) =>
		{
			transform.Find("Button").GetComponent<UIButton>()
				.OnClickAsObservable()
				.Subscribe(_ => action.Invoke());
		};
		// Room placeholders record their map key in UserTopic.PrimaryIndex before opening the
		// topic list, while the guild placeholder goes to guild selection instead.
		Func<int, Action> onClickEmptyAction = index => () =>
		{
			// PRIMARYだけ一旦保持しておく
			UserTopic.PrimaryIndex = index;
			TopicListPage.PrepareTopicListPage();
		};
		setEmptyAction(this.empty1Transform, Page.manager.PrepareGuildSelectPage);
		setEmptyAction(this.empty2Transform, onClickEmptyAction(3));
		setEmptyAction(this.empty3Transform, onClickEmptyAction(4));
		setEmptyAction(this.empty4Transform, onClickEmptyAction(5));

		// 表示の更新
		var tabLabelList = this.tabTransformList
			.Select(t => t.Find("Label").GetComponent<UILabel>())
			.ToList();
		this.OnPrepareAsObservable().Subscribe(_ =>
		{
			var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
			tabLabelList[0].text = userTopicMap.ContainsKey(1) ? userTopicMap[1].Topic.ShortName : "ギルド";
			tabLabelList[1].text = userTopicMap.ContainsKey(3) ? userTopicMap[3].Topic.ShortName : "ルーム1";
			tabLabelList[2].text = userTopicMap.ContainsKey(4) ? userTopicMap[4].Topic.ShortName : "ルーム2";
			tabLabelList[3].text = userTopicMap.ContainsKey(5) ? userTopicMap[5].Topic.ShortName : "ルーム3";

			this.UpdateTab();
		});
	}

	/// <summary>
	/// 設定が変えられたコールバック.
	/// </summary>
	protected override void OnChangeSetting()
	{
		// 表示の更新
		this.UpdateTab();
	}

	/// <summary>
	/// タブ部分の更新.
	/// </summary>
	private void UpdateTab()
	{
		var map = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
		// First throws if no toggle is on, so one tab must be selected whenever this runs. Unlike
		// the toggle callback, an empty slot here sets topic to null.
		var toggle = this.toggleList.First(o => o.Toggle.value);

		this.EnableBottomControls(map.ContainsKey(toggle.Index), true);
		this.topic = map.ContainsKey(toggle.Index) ? map[toggle.Index].Topic : null;

		this.empty1Transform.gameObject.SetActive(!map.ContainsKey(1));
		this.empty2Transform.gameObject.SetActive(!map.ContainsKey(3));
		this.empty3Transform.gameObject.SetActive(!map.ContainsKey(4));
		this.empty4Transform.gameObject.SetActive(!map.ContainsKey(5));

		// ミュート
		this.muteObjectList[0].SetActive(map.ContainsKey(1) && map[1].IsMute);
		this.muteObjectList[1].SetActive(map.ContainsKey(3) && map[3].IsMute);
		this.muteObjectList[2].SetActive(map.ContainsKey(4) && map[4].IsMute);
		this.muteObjectList[3].SetActive(map.ContainsKey(5) && map[5].IsMute);
	}

	/// <summary>
	/// チャットルームの下部分のコントローラを使えるか
	/// </summary>
	/// <param name="enabled">使えるか.</param>
	/// <param name="immediate">即反映</param>
	private void EnableBottomControls(bool enabled, bool immediate = false)
	{
		this.settingButton.SetEnabled(enabled, immediate);
		this.stampButton.SetEnabled(enabled, immediate);
		this.postButton.SetEnabled(enabled, immediate);
		// Besides disabling the input, hiding its label and showing the Lock object makes the
		// locked state visible.
		this.textInput.enabled = enabled;
		this.textInput.label.gameObject.SetActive(enabled);
		this.textInput.transform.Find("Lock").gameObject.SetActive(!enabled);
	}

	protected override void PrepareChat()
	{
		base.PrepareChat();

		this.OnPrepareAssetBundleAsObservable().Subscribe(_ =>
		{
			var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;

			// ギルド
			if (SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild)
			{
				// Assumes key 1 is present whenever the user belongs to a guild.
				this.PrepareChatList(1, userTopicMap[1].Topic);
			}

			// ユーザー
			Enumerable.Range(2, 3)
				.ForEach(i =>
				{
					var index = i + 1;

					if (userTopicMap.ContainsKey(index))
					{
						this.PrepareChatList(i, userTopicMap[index].Topic);
					}
				});
		});

		this.OnPrepareAsObservable().Subscribe(_ =>
		{
			// フォローが増えたらチャットをケアする
			SingletonMonoBehaviour<UserTopicService>.Instance.OnFetchAsObservable()
				.Subscribe(__ =>
				{
					SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.Values
						.Select(u => u.Topic)
						.ForEach(topic => this.UpdateChatList(topic, false));
				})
				.DisposeWhenTeardown(this);
		});
	}

	/// <summary>
	/// メッセージの投稿に失敗したときのコールバック.
	/// </summary>
	/// <param name="topic">トピック.</param>
	/// <param name="result">投稿のトピックチェックの結果.</param>
	protected override void OnFailPostMessage(Topic topic, TopicState result)
	{
		// ギルドに所属していないのにギルドのチャットすると結果が返る
		if (result == TopicState.MissingGuild)
		{
			// ギルドの参加を解除する
			SingletonMonoBehaviour<UserService>.Instance.Guild = null;
			// Removing the key empties that slot in the map before UpdateTab redraws the tabs from
			// it.
			if (SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.ContainsKey(Topic.GUILD_ID))
			{
				SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.Remove(Topic.GUILD_ID);
			}
			this.UpdateTab();

			// ギルドのログに関しては消しとこう
			this.ClearChatList(topic);
		}
	}

	/// <summary>
	/// チャットの変更ボタンを結合する.
	/// </summary>
	public static void JointTopicListButton()
	{
		// 縦配置
		// ページの下部分に挿入
		Page.TopicListButtonWidget.SetAnchor(Page.current.gameObject, 490, -1020, 0, 0);

		// Re-reads the anchor targets and applies them right after the change.
		Page.TopicListButtonWidget.ResetAnchors();
		Page.TopicListButtonWidget.UpdateAnchors();
	}

	/// <summary>
	/// チャットの変更ボタンを分ける.
	/// </summary>
	public static void DivisionTopicListButton()
	{
		// 横配置
		// SubFooterに表示する
		Page.TopicListButtonWidget.SetAnchor(Page.SubFooterInnerObject, 490, 123, 0, 0);

		Page.TopicListButtonWidget.ResetAnchors();
		Page.TopicListButtonWidget.UpdateAnchors();
	}

	/// <summary>
	/// Pairs each tab toggle with the UserTopicMap key it shows.
	/// </summary>
	private struct UIToggleWithIndex
	{
		public UIToggle Toggle { set; get; }

		public int Index { set; get; }
	}
}
