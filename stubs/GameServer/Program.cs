// Stand-in for the game server: command line entry (port from args[0], default 8080; --past-tutorial: new players start past the tutorial).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		// Runs until killed; when standard input is a pipe or a file, also until it ends or reads `quit`.
		// A terminal or /dev/null is not read, so that `GameServer &` keeps running.
		static int Main(string[] args) {
			int port = 8080;
			if (args.Length > 0 && !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: GameServer [port] [--past-tutorial]");
				return 2;
			}
			using (var server = new Server()) {
				if (Array.IndexOf(args, "--past-tutorial") > 0) {
					server.State.Seed.NewPlayer.TutorialStep = 99;
				}
				server.Start(port);
				Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/");
				if (Console.IsInputRedirected && !IsDevNull()) {
					string line;
					while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
					}
				} else {
					Thread.Sleep(Timeout.Infinite);
				}
			}
			return 0;
		}

		static bool IsDevNull() {
			try {
				var target = File.ResolveLinkTarget("/proc/self/fd/0", false);
				return target != null && target.FullName == "/dev/null";
			} catch (Exception) {
				return false;
			}
		}
	}
}
