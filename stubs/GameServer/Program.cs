// Stand-in for the game server: command line entry (port from args[0], default 8080; stops on `quit` or end of input).
using System;

namespace GameServer
{
	static class Program
	{
		static int Main(string[] args) {
			int port = 8080;
			if (args.Length > 0 && !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: GameServer [port]");
				return 2;
			}
			using (var server = new Server()) {
				server.Start(port);
				Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/");
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
				}
			}
			return 0;
		}
	}
}
