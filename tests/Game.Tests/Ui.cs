using UnityEngine;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>What the tests read and do in the Player: a label's text, whether an object shows, command lines.</summary>
	static class Ui
	{
		public static string Label(string path)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			return go.GetComponent<UILabel>().text;
		}

		public static bool Active(string path)
		{
			var go = Program.Find(path);
			return go != null && go.activeInHierarchy;
		}

		// The title's take-over with a code and password, up to the server's answer.
		public static void TakeOver(string code, string password)
		{
			Run("send Title/UI/TitleManager OnClickTakeOver", "tap Popup/Window/OKButton",
				"send Title/UI/TakeOverPopup/Window/MigrationCode set_value " + code,
				"send Title/UI/TakeOverPopup/Window/Password set_value " + password,
				"tap Title/UI/TakeOverPopup/Window/OKButton", "wait 3");
		}

		public static void Run(params string[] lines)
		{
			foreach (var line in lines) {
				Program.Run(line);
			}
		}
	}
}
