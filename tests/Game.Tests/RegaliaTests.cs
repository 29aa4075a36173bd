using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>Regalias (equipment), reached from the my page's unit menu as a player would.</summary>
	[Collection("Game")]
	public class RegaliaTests
	{
		readonly GameFixture game;

		public RegaliaTests(GameFixture game)
		{
			this.game = game;
		}

		static void Run(params string[] lines)
		{
			foreach (var line in lines) {
				Program.Run(line);
			}
		}

		void OpenRegaliaList()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5",
				"send Title/Game OnUnitTap", "wait 3", "send Title/L2/UnitCategory OnRegaliaClick", "wait 3");
		}

		[Fact]
		public void X()
		{
			OpenRegaliaList();
			System.Console.WriteLine(Program.Show(Program.Find("Title/L2")));
			System.Console.WriteLine(Program.Show(Program.Find("Title/L3")));
		}
	}
}
