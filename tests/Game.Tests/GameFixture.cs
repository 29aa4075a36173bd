using System;
using System.IO;
using Promises;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>The game's engine loop and the server stand-in, shared by every test.</summary>
	public sealed class GameFixture : IDisposable
	{
		public GameServer.Server Server { get; private set; }

		public string DataPath { get; private set; }

		public static string RepositoryRoot
		{
			get {
				var dir = new DirectoryInfo(AppContext.BaseDirectory);
				while (!File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) {
					dir = dir.Parent;
				}
				return dir.FullName;
			}
		}

		public GameFixture()
		{
			Server = StartServer();
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Reset();
		}

		/// <summary>A server stand-in started on a free port, its new players past the tutorial (a test's own, whose seed it may change).</summary>
		public static GameServer.Server StartServer()
		{
			var server = new GameServer.Server();
			server.State.Seed.NewPlayer.TutorialStep = (int)TutorialStep.Finished;
			server.Start();
			return server;
		}

		public void Reset()
		{
			Reset(DataPath, Server.Port);
		}

		/// <summary>The engine on that data folder, the game's settings pointing at the server on that port.</summary>
		public static void Reset(string dataPath, int port)
		{
			Host.Start(dataPath, Path.Combine(RepositoryRoot, "001_Assets"), Path.Combine(RepositoryRoot, "002_Assets"));
			Setting.Instance.ApiHost = Setting.Instance.PhotonHost = Setting.Instance.AssetBundleHost = "127.0.0.1:" + port;
		}

		/// <summary>Starts the program anew, as a relaunch would: engine, static singletons, saved data kept or not; pointing at the
		/// fixture's server or the one given.</summary>
		public void Relaunch(bool keepData, GameServer.Server server = null)
		{
			if (!keepData) {
				Directory.Delete(DataPath, true);
				Directory.CreateDirectory(DataPath);
			}
			foreach (var type in typeof(Account).Assembly.GetTypes()) {
				var baseType = type.BaseType;
				if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Singleton<>)) {
					baseType.GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
				}
			}
			Reset(DataPath, (server ?? Server).Port);
			Player.Program.LoadTitle();
		}

		/// <summary>A new player signed up and started, on the my page (or the tutorial's first step when the server starts players there),
		/// on the fixture's server or the one given.</summary>
		public void StartNewPlayer(GameServer.Server server = null)
		{
			Relaunch(false, server);
			Ui.Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
		}

		/// <summary>Marks every individual tutorial (the stills some pages show once) as seen on this device.</summary>
		public static void SeeIndividualTutorials()
		{
			foreach (IndividualTutorialData.HashKey key in Enum.GetValues(typeof(IndividualTutorialData.HashKey))) {
				IndividualTutorialData.AchieveIndividualTutorial(key);
			}
		}

		public static void Wait(Promise promise, float seconds = 10)
		{
			var settled = false;
			promise.Always(() => settled = true);
			Assert.True(Host.RunUntil(() => settled, seconds), "the promise did not settle");
		}

		public void Dispose()
		{
			Server.Dispose();
			Directory.Delete(DataPath, true);
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
