using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>Friends and chat, reached from the my page as a player would: friend menu, search, player detail, rooms and chat.</summary>
	[Collection("Game")]
	public class FriendTests
	{
		readonly GameFixture game;

		public FriendTests(GameFixture game)
		{
			this.game = game;
		}

		// A tap on an object whose path has spaces (the Player's commands split at spaces).
		static void Tap(string path, float wait = 3)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			go.SendMessage("OnClick");
			Program.Wait(wait);
		}

		const string List = "Title/L2/FriendList";

		// The players of the friend list page, top to bottom.
		static Transform[] Items()
		{
			var grid = Program.Find(List + "/List/Scroll View/grid").transform;
			return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).Find("Friend"))
				.Where(t => t.gameObject.activeInHierarchy).ToArray();
		}

		static string[] Names()
		{
			return Items().Select(t => t.Find("FriendStatus/Name").GetComponent<UILabel>().text).ToArray();
		}

		static int[] Ranks()
		{
			return Items().Select(t => int.Parse(t.Find("FriendStatus/Rank/Number").GetComponent<UILabel>().text)).ToArray();
		}

		// Taps the list item of that player, or one of its buttons.
		static void TapItem(string name, string button = null, float wait = 3)
		{
			var item = Items().First(t => t.Find("FriendStatus/Name").GetComponent<UILabel>().text == name);
			(button == null ? item : item.Find(button)).SendMessage("OnClick");
			Program.Wait(wait);
		}

		void OpenFriendMenu(string list)
		{
			Run("send Title/Game OnFriendClick", "wait 3", "send Title/L2/FriendMenu " + list, "wait 3");
		}

		[Fact]
		public void FriendListSortsByRankAndTheApplicationsClearTheBadge()
		{
			game.StartNewPlayer();
			Assert.Equal(2, UserService.Instance.Badge.NewFriendApplicationCount);
			OpenFriendMenu("OnListTap");
			Assert.Subset(Names().ToHashSet(), new[] { "ケン", "キャロル" }.ToHashSet());
			Assert.Equal(Names().Length + "/20", Label(List + "/Count/number"));
			Assert.Equal(Ranks().OrderByDescending(r => r), Ranks());

			Run("send Title/L2/FriendList OnSortClick", "tap Title/L5/SortPopup/PopUpFriend/AscendingOrder",
				"tap Title/L5/SortPopup/PopUpFriend/OKButton", "wait 1");
			Assert.Equal(Ranks().OrderBy(r => r), Ranks());

			Run("send Title/Game OnBackTap", "wait 2", "send Title/L2/FriendMenu OnPendingApplicationsTap", "wait 3");
			Assert.Subset(Names().ToHashSet(), new[] { "デイブ", "エレン" }.ToHashSet());
			Run("send Title/Game OnBackTap", "wait 2", "send Title/L2/FriendMenu OnMyApplicationsTap", "wait 3");
			Assert.Equal("現在あなたが送った\n\nフレンド申請はありません", Label(List + "/List/Message"));

			game.Relaunch(true);
			Run("wait 5");
			Assert.Equal(0, UserService.Instance.Badge.NewFriendApplicationCount);
		}
	
		const string Buttons = "Title/L2/PlayerInformationPanel/PlayerInformation/BottomCategory/FriendButton/";

		// Taps a button of the player information page and confirms its popup; gives the popup's message.
		static string Confirm(string button)
		{
			Run("tap " + Buttons + button, "wait 1");
			var message = Label("Popup/Window/Message");
			Run("tap Popup/Window/OKButton", "wait 3");
			return message;
		}

		[Fact]
		public void ApplicationsAreAcceptedOrRejectedAndFriendsRemovedFromTheirProfile()
		{
			game.StartNewPlayer();
			OpenFriendMenu("OnPendingApplicationsTap");
			TapItem("デイブ", "Accept/Button", 1);
			Assert.Equal("デイブさんを\nフレンドに登録しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			TapItem("エレン", "Reject/Button", 1);
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Empty(Names().Intersect(new[] { "デイブ", "エレン" }));

			Run("send Title/Game OnBackTap", "wait 2", "send Title/L2/FriendMenu OnListTap", "wait 3");
			Assert.Contains("デイブ", Names());
			TapItem("デイブ");
			Assert.Equal("デイブさんを\n本当にフレンドを解除しますか？", Confirm("Delete"));
			Assert.Equal("フレンド申請", Label(Buttons + "Apply/Label"));
			Confirm("Apply");
			Assert.Equal("申請を取り消す", Label(Buttons + "Delete/Label"));
			Confirm("Delete");
			Assert.Equal("フレンド申請", Label(Buttons + "Apply/Label"));
			Run("send Title/Game OnBackTap", "wait 3");
			Assert.DoesNotContain("デイブ", Names());
		}

		[Fact]
		public void SearchFindsAPlayerByIdAndTheApplicationReachesThem()
		{
			game.StartNewPlayer();
			OpenFriendMenu("OnSearchTap");
			const string number = "Title/L2/FriendSearch/Tween/Text/FriendID/BG/Number";
			Run("send " + number + " set_text 1234567", "send Title/L2/FriendSearch OnInputChanged");
			Assert.False(Program.Find("Title/L2/FriendSearch/Tween/Search").GetComponent<UIButton>().isEnabled);
			Run("send " + number + " set_text 99999999", "send Title/L2/FriendSearch OnInputChanged", "send Title/L2/FriendSearch OnSearchClick", "wait 3");
			Assert.Equal("プレイヤーが見つかりませんでした。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");

			Run("send " + number + " set_text 30000006", "send Title/L2/FriendSearch OnSearchClick", "wait 3");
			Assert.Equal("フランク", Label("Title/L2/PlayerInformationPanel/PlayerInformation/RightCategory/FriendDetail/Name/Text"));
			Confirm("Apply");
			Assert.Equal("申請を取り消す", Label(Buttons + "Delete/Label"));

			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver("FR33NK44AB", "kishi1234");
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			OpenFriendMenu("OnPendingApplicationsTap");
			Assert.Contains("ゲスト", Names());
		}
	
		// A new player who has seen the rooms' first-time tutorials, on the room list.
		void OpenRoomList()
		{
			game.StartNewPlayer();
			IndividualTutorialData.AchieveIndividualTutorial(IndividualTutorialData.HashKey.RoomTutorial);
			IndividualTutorialData.AchieveIndividualTutorial(IndividualTutorialData.HashKey.LogTutorial);
			Run("send Title/Game OnTopicListClick", "wait 3");
		}

		static void OpenRoom(int index)
		{
			var grid = Program.Find("Title/L2/RoomListPanel/RoomList/Scroll View/grid").transform;
			grid.GetChild(index).Find("List").SendMessage("OnClick");
			Program.Wait(3);
		}

		const string Room = "Title/L2/ChatRoomPanel/ChatRoom/";

		[Fact]
		public void RoomsAreFollowedReplacedAndMuted()
		{
			OpenRoomList();
			var titles = Program.Find("Title/L2/RoomListPanel/RoomList/Scroll View/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "Title");
			Assert.Equal(new[] { "王国の広場", "雑談ルーム", "レルム：月の国", "剣士レオンの部屋", "仲間募集" }, titles.Select(l => l.text));

			OpenRoom(0);
			Run("tap " + Room + "Chat/Button", "wait 2");
			Assert.Equal("王国の広場を\nフォローしました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			OpenRoom(3);
			Run("tap " + Room + "Chat/Button", "wait 1", "tap Title/L5/RoomOverwritePopUp/PopUp/Room/2", "tap Title/L5/RoomOverwritePopUp/PopUp/OK", "wait 3");
			Assert.Equal("レルム：月の国を\n剣士レオンの部屋と\n置き換えました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");

			OpenRoom(1);
			Run("tap " + Room + "Bottom/SettingButton/Button", "wait 1", "tap Title/L5/RoomSettingPopUp/PopUp/AlertSetting/2/Button/SwitchButton",
				"tap Title/L5/RoomSettingPopUp/PopUp/Center", "wait 2");

			game.Relaunch(true);
			Run("wait 5");
			var rooms = UserService.Instance.UserTopicMap;
			Assert.Equal(new[] { "雑談ルーム", "剣士レオンの部屋", "王国の広場" }, new[] { 3, 4, 5 }.Select(i => rooms[i].Topic.Name));
			Assert.Equal(new[] { true, false, false }, new[] { 3, 4, 5 }.Select(i => rooms[i].IsMute));
		}

		[Fact]
		public void ARoomOpenedUnderTheRoomsGuideLeavesNoWindowOnceItIsTapped()
		{
			game.StartNewPlayer();
			// None of the individual tutorials seen on this device (other tests mark them in the process's default map).
			PrefsUtil.Instance.Set("IndividualTutorialData", new System.Collections.Generic.Dictionary<string, bool>());
			Run("send Title/Game OnTopicListClick", "wait 3");
			Assert.Equal("ルームでは他のプレイヤーと話せるよ。", Label("Title/MessageWindow/Window(Clone)/messageLabel"));
			OpenRoom(0);
			Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 1");
			Assert.Null(Program.Find("Title/MessageWindow/Window(Clone)"));
			Assert.True(IndividualTutorialData.IsAchieved(IndividualTutorialData.HashKey.LogTutorial));
		}
	
		// The my page's chat room (its log button); the room panel's prefab starts on its first tab.
		static void OpenUserChatRoom()
		{
			Resources.Load<GameObject>("Communication/Prefabs/UserChatRoomPanel").transform.Find("ChatRoom/Tab/Tab1").GetComponent<UIToggle>().value = true;
			Run("send Title/Game PrepareUserChatRoomPage", "wait 3");
		}

		// The chat lines of a room's list: name and text (or "stamp"), newest first.
		static string[] Chat(string list)
		{
			var grid = Program.Find(list + "/Scroll View/grid").transform;
			return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).Find("List"))
				.Select(item => item.Find("Other").gameObject.activeSelf ? item.Find("Other") : item.Find("User"))
				.OrderByDescending(side => side.parent.parent.localPosition.y)
				.Select(side => side.Find("Name").GetComponent<UILabel>().text + ":" +
					(side.parent.parent.name.StartsWith("ChatStamp") ? "stamp" : side.Find("BG/Text").GetComponent<UILabel>().text.Replace("\n", "")))
				.ToArray();
		}

		[Fact]
		public void TextsAndStampsPostedInARoomShowToOtherPlayers()
		{
			OpenRoomList();
			OpenRoom(1);
			Assert.Equal(new[] { "キャロル:stamp", "ケン:[2D1E0F]今日のクエスト手伝ってください[-]", "キャロル:[2D1E0F]こんにちは！[-]" }, Chat(Room + "Chat/1").Take(3));
			Run("tap " + Room + "Bottom/OKButton/Button");
			Assert.Equal("メッセージを入力して下さい", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Room + "Bottom/Text set_value よろしく[お願い]します",
				"tap " + Room + "Bottom/OKButton/Button", "tap Title/L5/PostConfirmationPopUp/PopUp/OK", "wait 2");
			Assert.Equal("ゲスト:[2D1E0F]よろしく<お願い>します[-]", Chat(Room + "Chat/1")[0]);

			Run("tap " + Room + "Bottom/StampButton/Button", "wait 2");
			Tap("Title/L5/StampPanel/Stamp/List/Scroll View/grid/StampListRow(Clone)/1/Stamp", 1);
			Run("tap Title/L5/StampPanel/Stamp/Stamp", "wait 3");
			Assert.Contains("ゲスト:stamp", Chat(Room + "Chat/1"));

			game.StartNewPlayer();
			OpenUserChatRoom();
			Assert.Equal("雑談", Label("Title/L2/UserChatRoomPanel/ChatRoom/Tab/Tab2/Label"));
			var chat = Chat("Title/L2/UserChatRoomPanel/ChatRoom/Chat/2");
			Assert.Contains("ゲスト:stamp", chat);
			Assert.Contains("ゲスト:[2D1E0F]よろしく<お願い>します[-]", chat);
		}
	
		[Fact]
		public void AFriendActionThatCannotBeDoneShowsWhy()
		{
			game.StartNewPlayer();
			var cases = new[] {
				new[] { "seedfriend0002", "apply", "すでにフレンドです。" },
				new[] { "seedfriend0004", "apply", "すでにフレンド申請があります。" },
				new[] { "seedfriend0002", "accept", "フレンド申請が見つかりませんでした。" },
				new[] { "seedfriend0006", "remove", "フレンドではありません。" }
			};
			foreach (var c in cases) {
				var rejected = false;
				UpdateFriendsRequester.RequestSingleFriend(c[0], c[1]).Fail(() => rejected = true);
				Run("wait 2");
				Assert.Equal(c[2], Label("Popup/Window/Message"));
				Run("tap Popup/Window/OKButton", "wait 1");
				Assert.True(rejected, c[1]);
			}
			OpenFriendMenu("OnListTap");
			Assert.Contains("ケン", Names());
		}

		[Fact]
		public void TheChatRoomFetchesWhatOthersPostWhileItIsOpen()
		{
			game.StartNewPlayer();
			OpenUserChatRoom();
			Assert.DoesNotContain("エレン:[2D1E0F]今夜レイドに行きます[-]", Chat("Title/L2/UserChatRoomPanel/ChatRoom/Chat/3"));

			var account = Account.Instance;
			string id = account.Id, secret = account.Secret;
			account.Id = "seed-friend-client-0005";
			account.Secret = "seed-friend-secret-0005";
			GameFixture.Wait(API.Requester.StartWith(new API.PostTextMessageRequest { TopicId = 3, Message = "今夜レイドに行きます" }));
			account.Id = id;
			account.Secret = secret;

			Run("wait 21");
			Assert.Contains("エレン:[2D1E0F]今夜レイドに行きます[-]", Chat("Title/L2/UserChatRoomPanel/ChatRoom/Chat/3"));
		}
	}
}
