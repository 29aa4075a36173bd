/*
 * Fills one topic row with its name, a genre icon and a congestion label, and opens the topic's
 * chat room when tapped. Prepare can be called again on the same row. The lookups and the click
 * subscription are set up once, guarded by isPrepared, while the text and icon are refreshed from
 * the new topic on every call.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

	public class TopicListItem : MonoBehaviour {
		public static readonly string ROOM_ICON_SPRITE_PATH = "Sprites/Common/RoomIcon";

		private Topic topic;
		private bool isPrepared = false;

		// Cache
		private UI2DSprite iconSprite2D;
		private UILabel titleLabel;
		private Transform softTransform;
		private Transform normalTransform;
		private Transform hardTransform;

		public void Prepare(Topic topic) {
			this.topic = topic;
			PrepareCache ();
			titleLabel.text = this.topic.Name;
			PrepareIcon ();
			PrepareCongestion ();
		}
		private void PrepareCache() {
			if (isPrepared) {
				return;
			}
			var listTransform = transform.Find ("List");
			listTransform.GetComponent<UIButton> ().OnClickAsObservable ().Subscribe (_ => OnClick ());
			var iconTransform = listTransform.Find ("Icon");
			iconSprite2D = iconTransform.GetComponent<UI2DSprite> ();
			titleLabel = listTransform.Find ("Title").GetComponent<UILabel> ();
			var labelTransform = listTransform.Find ("Label");
			softTransform = labelTransform.Find ("1");
			normalTransform = labelTransform.Find ("2");
			hardTransform = labelTransform.Find ("3");
			isPrepared = true;
		}
		private void OnClick() {
			// Navigation waits for the topic fetch to complete, then opens the chat room page with
			// the row's current topic.
			topic.Fetch ()
				.Done (() => {
				Page.GoToNextPage<ChatRoomPage>("Communication/Prefabs", "ChatRoomPanel", Page.manager.L2Object, true).Subscribe(page => page.Prepare(topic));
				});
		}

		private void PrepareIcon() {
			// Realm and Character rooms pick a sprite by DataID; for example, a Realm topic with
			// DataID 12 loads RealmRoom_12. Other genres use fixed sprites, with RoomIcon_2 for
			// any unlisted genre.
			switch(topic.Genre) {
				case TopicGenre.Realm: {
						var roomIconId = string.Format("RealmRoom_{0}", topic.DataID);
						iconSprite2D.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (ROOM_ICON_SPRITE_PATH, roomIconId);
						break;
					}
				case TopicGenre.Character: {
						var roomIconId = string.Format("charaRoom_{0}", topic.DataID);
						iconSprite2D.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (ROOM_ICON_SPRITE_PATH, roomIconId);
						break;
					}
				case TopicGenre.Chat:
					iconSprite2D.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (ROOM_ICON_SPRITE_PATH, "RoomIcon_1");
					break;
				case TopicGenre.Recruit:
					iconSprite2D.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (ROOM_ICON_SPRITE_PATH, "RoomIcon_3");
					break;
				default:
					iconSprite2D.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (ROOM_ICON_SPRITE_PATH, "RoomIcon_2");
					break;
			}
		}

		private void PrepareCongestion() {
			// Only the first congestion label is shown, and the other two are always hidden.
			softTransform.gameObject.SetActive (true);
			normalTransform.gameObject.SetActive (false);
			hardTransform.gameObject.SetActive (false);
		}
	}
