using System;
using StandIn;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Starts the game on its first scene and reads typed commands from standard input. Arguments are
	/// settings (key=value, see README.md).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings.Parse(args);
			Scenes.Register();
			// The stand-in game server runs in this process, unless another instance's already answers.
			GameServer server = GameServer.PortInUse(Settings.GetInt("port", 18480)) ? null : GameServer.Start();
			Engine.LoadScene(Scenes.First);
			Engine.Frame();
			string line;
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (line == "quit") break;
				if (!Host.Run(line, Console.WriteLine)) Console.WriteLine("commands: " + Host.Help);
			}
			if (Engine.quitRequested) Console.WriteLine("[the game quit]");
			server?.Dispose();
			return 0;
		}
	}
}
