using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the program as the host does, on a fresh data folder, with the given settings.</summary>
	public static class Play
	{
		public static void Start(params string[] settings)
		{
			Engine.Reset();
			Settings.Clear();
			Settings.Set("data", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
			Settings.Set("seed", "7");
			Settings.Parse(settings);
			PlayerPrefs.Reload();
			UnityEngine.Random.Reseed();
			Engine.Log = null;
			Example.Scenes.Register();
			Engine.LoadScene(Example.Scenes.First);
		}

		public static void Wait(float seconds) { Engine.Run(seconds); }

		public static T Script<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		public static string Tap(string target, params string[] args) { string r = Example.Host.Tap(target, args); Engine.Frame(); return r; }

		public static void NoErrors() { Assert.Empty(Engine.Errors); }
	}
}
