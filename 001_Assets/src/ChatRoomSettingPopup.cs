/*
 * Shows a chat settings popup with a post-confirmation switch, four notification switches for
 * topic slots, and a button for choosing the chat icon unit. Each time the popup is prepared, it
 * reloads the saved flags from prefs, rebuilds each notification switch from
 * UserService.UserTopicMap, fills the room labels and fetches the icon. Pressing the centre button
 * sends one MuteTopicsRequest for the switches that changed, then saves the flags and closes. When
 * nothing changed it saves directly, and a failed request closes without saving. A switch that is
 * on means the topic is not muted.
 */
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

	public class ChatRoomSettingPopup : PopupComponent {
		public static readonly string PrefsKey = "ChatRoomSetting";
		public static readonly string SETTING_POST_CONFIRM_KEY = "PostConfirm";
		public static readonly string SETTING_GUILD_LOG_MUTE_KEY = "GuildLogMute";
		public static readonly string SETTING_ROOM1_LOG_MUTE_KEY = "Room1LogMute";
		public static readonly string SETTING_ROOM2_LOG_MUTE_KEY = "Room2LogMute";
		public static readonly string SETTING_ROOM3_LOG_MUTE_KEY = "Room3LogMute";

		/// <summary>
		/// Only the post-confirmation flag has a default (on). Mute keys are added by
		/// PrepareSetting, and only for topics present in the map.
		/// </summary>
		private static readonly Dictionary<string, bool> DEFAULT_SETTING = new Dictionary<string, bool> {
			{ SETTING_POST_CONFIRM_KEY, true }
		};

		/// <summary>
		/// Flags keyed by the SETTING_*_KEY strings. The dictionary is replaced on every prepare
		/// and written whole to prefs by SaveAndClose.
		/// </summary>
		private Dictionary<string, bool> currentSetting;

		// Cache
		private SwitchButton postConfirmSwitchButton;
		private SwitchButton guildLogMuteSwitchButton;
		private SwitchButton room1LogMuteSwitchButton;
		private SwitchButton room2LogMuteSwitchButton;
		private SwitchButton room3LogMuteSwitchButton;
		private Transform popupTransform;
		private Transform alertSettingTransform;
		private Transform iconSettingTransform;

		protected override void PrepareOnce () {
			transform.GetComponentsInChildren<UIPlayTween>().ForEach (t => t.enabled = false);
			PrepareCache ();
			PrepareSetting ();
			popupTransform.Find ("Center").GetComponent<UIButton> ().OnClickAsObservable ().Subscribe (_ => {
				var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
				var modifiedUserTopicList = new List<UserTopic> ();
				// Keys are copied to a list first because the loop assigns into currentSetting,
				// which would break a live key enumeration. Only the post-confirmation entry is
				// overwritten here. Mute entries keep their loaded value for comparison and are
				// rebuilt from the topic map on the next prepare.
				currentSetting.Keys.ToList ().ForEach (key => {
					if (key == SETTING_POST_CONFIRM_KEY) {
						currentSetting [key] = postConfirmSwitchButton.Value;
					} else if (key == SETTING_GUILD_LOG_MUTE_KEY) {
						// A change is detected against the loaded value. For example, if the
						// loaded value is true (not muted) and the switch is now false, map entry
						// 1 gets IsMute true and is queued for the request.
						if (currentSetting [key] != guildLogMuteSwitchButton.Value) {
							userTopicMap [1].IsMute = !guildLogMuteSwitchButton.Value;
							modifiedUserTopicList.Add (userTopicMap [1]);
						}
					} else if (key == SETTING_ROOM1_LOG_MUTE_KEY) {
						if (currentSetting [key] != room1LogMuteSwitchButton.Value) {
							userTopicMap [3].IsMute = !room1LogMuteSwitchButton.Value;
							modifiedUserTopicList.Add (userTopicMap [3]);
						}
					} else if (key == SETTING_ROOM2_LOG_MUTE_KEY) {
						if (currentSetting [key] != room2LogMuteSwitchButton.Value) {
							userTopicMap [4].IsMute = !room2LogMuteSwitchButton.Value;
							modifiedUserTopicList.Add (userTopicMap [4]);
						}
					} else if (key == SETTING_ROOM3_LOG_MUTE_KEY) {
						if (currentSetting [key] != room3LogMuteSwitchButton.Value) {
							userTopicMap [5].IsMute = !room3LogMuteSwitchButton.Value;
							modifiedUserTopicList.Add (userTopicMap [5]);
						}
					}
				});
				// The request maps each changed topic's Id, as a string, to its new IsMute value,
				// so only switches that differ are sent.
				if(modifiedUserTopicList.Count > 0) {
					var request = new API.MuteTopicsRequest {
						TopicMap = new Dictionary<string, object>(),
					};
					modifiedUserTopicList.ForEach(userTopic => {
						request.TopicMap.Add(userTopic.Topic.Id.ToString(), userTopic.IsMute);
					});
					API.Requester.StartWith(request).Done(() => SaveAndClose()).Fail(()=>Close());
				}
				else {
					SaveAndClose();
				}
			});
			// The icon button closes this popup before opening the unit list in its chat mode.
			iconSettingTransform.Find("Button").GetComponent<UIButton>().OnClickAsObservable().Subscribe(_ => {
				Close();
				Page.GoToNextPage<UnitListPage>("Units/Prefabs", "UnitList").Subscribe(page => page.Prepare(UnitListPage.Action.CHAT, null));
			});
		}

		private void PrepareCache() {
			popupTransform = transform.Find("PopUp");
			iconSettingTransform = popupTransform.Find("IconSetting");

			System.Func<Transform, string, SwitchButton> findSwitchButton = (t, n) => {
				return t.Find(string.Format ("{0}/Button/SwitchButton", n)).GetComponent<SwitchButton>();
			};
			postConfirmSwitchButton = findSwitchButton (popupTransform, "RoomSetting");
			alertSettingTransform = popupTransform.Find ("AlertSetting");
			guildLogMuteSwitchButton = findSwitchButton (alertSettingTransform, "1");
			room1LogMuteSwitchButton = findSwitchButton (alertSettingTransform, "2");
			room2LogMuteSwitchButton = findSwitchButton (alertSettingTransform, "3");
			room3LogMuteSwitchButton = findSwitchButton (alertSettingTransform, "4");
		}
		private void PrepareSetting() {
			// Map key 1 feeds the guild switch, and keys 3 to 5 feed the room switches. When the
			// key exists, the flag becomes the inverse of IsMute and the switch is enabled. When
			// it is absent, the key is removed from currentSetting so the save and the click loop
			// skip it, and the switch is shown on but disabled.
			System.Action<int, string, SwitchButton> prepareMuteSwitch = (index, key, switchButton) => {
				var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
				if(userTopicMap.ContainsKey(index)) {
					var userTopic = userTopicMap[index];
					currentSetting [key] = !userTopic.IsMute;
					switchButton.SetValue (currentSetting [key], true);
					switchButton.SetEnabled (true, true);
				}
				else {
					if(currentSetting.ContainsKey(key)) {
						currentSetting.Remove (key);
					}
					switchButton.SetValue (true, true);
					switchButton.SetEnabled (false, true);
				}
			};
			UILabel room1Label = alertSettingTransform.Find("2/Label").GetComponent<UILabel>();
			UILabel room2Label = alertSettingTransform.Find("3/Label").GetComponent<UILabel>();
			UILabel room3Label = alertSettingTransform.Find("4/Label").GetComponent<UILabel>();
			OnPrepareAsObservable().Subscribe (_ => {
				currentSetting = LoadFromPrefs ();
				postConfirmSwitchButton.SetValue (currentSetting [SETTING_POST_CONFIRM_KEY], true);
				prepareMuteSwitch (1, SETTING_GUILD_LOG_MUTE_KEY, guildLogMuteSwitchButton);
				prepareMuteSwitch (3, SETTING_ROOM1_LOG_MUTE_KEY, room1LogMuteSwitchButton);
				prepareMuteSwitch (4, SETTING_ROOM2_LOG_MUTE_KEY, room2LogMuteSwitchButton);
				prepareMuteSwitch (5, SETTING_ROOM3_LOG_MUTE_KEY, room3LogMuteSwitchButton);

				// 部屋名ラベルを設定
				var userTopicMap = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap;
				// Each room label uses the topic name when its slot exists, and otherwise a
				// numbered fallback.
				room1Label.text = userTopicMap.ContainsKey(3) ? userTopicMap[3].Topic.Name : "ルーム1";
				room2Label.text = userTopicMap.ContainsKey(4) ? userTopicMap[4].Topic.Name : "ルーム2";
				room3Label.text = userTopicMap.ContainsKey(5) ? userTopicMap[5].Topic.Name : "ルーム3";

				var iconPath = string.Format ("Units/Icon/{0}", SingletonMonoBehaviour<UserService>.Instance.Player.ChatUnitId);
				UI2DSprite icon2DSprite = iconSettingTransform.Find("Icon").GetComponent<UI2DSprite>();
				// The icon path is lowercased only for the fetch queue. The sprite is then loaded
				// with the original path and shown only after Fetch completes.
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch ( iconPath.ToLower(), 0, false);
				SingletonMonoBehaviour<ResourceService>.Instance.Fetch()
					.Done (() => {
						icon2DSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite ( iconPath);
						icon2DSprite.gameObject.SetActive (true);
					});

			});
		}

		private void SaveAndClose() {
			Singleton<PrefsUtil>.Instance.Set<bool>(PrefsKey, currentSetting);
			Singleton<PrefsUtil>.Instance.Save();
			Close();
		}

		/// <summary>
		/// Returns the saved dictionary, or a fresh copy of the defaults, so callers can change it
		/// without touching DEFAULT_SETTING.
		/// </summary>
		public static Dictionary<string, bool> LoadFromPrefs() {
			return Singleton<PrefsUtil>.Instance.GetDictionary<bool>(PrefsKey) ?? new Dictionary<string, bool>(DEFAULT_SETTING);
		}
	}
