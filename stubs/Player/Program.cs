// Stand-in for the Unity player's entry point (Unity is not available here): boots the scene given on
// the command line (default "Game"), runs paced frames and, between frames, takes one command read
// from standard input. Ends on `quit` or at the end of input once every command has run.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "Game";
			PlayerHost.Boot(scene);

			var commands = new ConcurrentQueue<string>();
			bool inputEnded = false;
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) commands.Enqueue(line);
				Volatile.Write(ref inputEnded, true);
			});
			reader.IsBackground = true;
			reader.Start();

			while (!PlayerHost.quitRequested)
			{
				Runtime.Frame();
				Runtime.Pace();
				string command;
				if (commands.TryDequeue(out command)) PlayerHost.Execute(command);
				else if (Volatile.Read(ref inputEnded) && commands.IsEmpty) break;
			}
			PlayerHost.Quit();
			return 0;
		}
	}
}
