using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;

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

		static string Label(string path)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			return go.GetComponent<UILabel>().text;
		}

		static void Run(params string[] lines)
		{
			foreach (var line in lines) {
				Program.Run(line);
			}
		}

		// The names in a list page's grid, top to bottom.
		static string[] Names(string page)
		{
			var grid = Program.Find(page + "/List/Scroll View/grid").transform;
			return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i))
				.Where(t => t.gameObject.activeSelf)
				.Select(t => t.Find("Friend/FriendStatus/Name").GetComponent<UILabel>().text).ToArray();
		}

		void StartNewPlayer()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
		}

		void OpenFriendMenu(string list)
		{
			Run("send Title/Game OnFriendClick", "wait 3", "send Title/L2/FriendMenu " + list, "wait 3");
		}

		[Fact]
		public void FriendListSortsByRankAndTheApplicationsClearTheBadge()
		{
			StartNewPlayer();
			Assert.Equal(2, UserService.Instance.Badge.NewFriendApplicationCount);
			OpenFriendMenu("OnListTap");
			Assert.Equal(new[] { "ボブ", "キャロル" }, Names("Title/L2/FriendList"));
			Assert.Equal("2/20", Label("Title/L2/FriendList/Count/number"));

			Run("send Title/L2/FriendList OnSortClick", "tap Title/L5/SortPopup/PopUpFriend/AscendingOrder",
				"tap Title/L5/SortPopup/PopUpFriend/OKButton", "wait 1");
			Assert.Equal(new[] { "キャロル", "ボブ" }, Names("Title/L2/FriendList"));

			Run("send Title/Game OnBackTap", "wait 2", "send Title/L2/FriendMenu OnPendingApplicationsTap", "wait 3");
			Assert.Equal(new[] { "エレン", "デイブ" }, Names("Title/L2/FriendList"));
			Run("send Title/Game OnBackTap", "wait 2", "send Title/L2/FriendMenu OnMyApplicationsTap", "wait 3");
			Assert.Equal("現在あなたが送った\n\nフレンド申請はありません", Label("Title/L2/FriendList/List/Message"));

			game.Relaunch(true);
			Run("wait 5");
			Assert.Equal(0, UserService.Instance.Badge.NewFriendApplicationCount);
		}
	}
}
