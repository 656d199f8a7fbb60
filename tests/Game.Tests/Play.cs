using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the program as the host does, on a fresh data folder and stand-in server, with the given settings.</summary>
	public static class Play
	{
		public static GameServer Server { get; private set; }

		public static void Start(params string[] settings)
		{
			Server?.Dispose();
			Settings.Clear();
			Settings.Set("data", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
			Settings.Set("seed", "7");
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Settings.Set("port", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
			probe.Stop();
			Settings.Parse(settings);
			Server = GameServer.Start();
			Restart();
		}

		/// <summary>A new start of the program on the same device (data folder) and server.</summary>
		public static void Restart()
		{
			Engine.Reset();
			PlayerPrefs.Reload();
			UnityEngine.Random.Reseed();
			KakaoLocalUser.Reset();
			A.k.asf = new A.k();
			Engine.Log = null;
			Example.Scenes.Register();
			Engine.LoadScene(Example.Scenes.First);
		}

		/// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
		public static void Until(Func<bool> condition, float seconds = 10f)
		{
			for (int i = 0; i < seconds * 30 && !condition(); i++) Engine.Frame();
			Assert.True(condition(), "condition not reached in " + seconds + " s");
		}

		public static void Wait(float seconds) { Engine.Run(seconds); }

		/// <summary>Starts the program and waits for the shop's main panel.</summary>
		public static ShopManager Shop(params string[] settings)
		{
			Start(settings);
			return WaitShop();
		}

		public static ShopManager WaitShop()
		{
			Until(() => Application.loadedLevelName == "0815_Shop" && Script<ShopManager>() != null && Script<ShopManager>().shopMainPanelGo.activeSelf);
			Wait(0.2f);
			return Script<ShopManager>();
		}

		/// <summary>From the shop's main panel: the item panel, start (a heart), the run scene; the first run's skip offer refused.</summary>
		public static GameManager Run()
		{
			Tap("ReadyNewBtn");
			Tap("ClickGameStartBtn");
			Tap("RoutineHeartMove");
			Until(() => Script<GameManager>() != null && (Script<GameManager>().passGogoGo.activeSelf || Script<GameManager>().gameStage == GAME_STAGE.INGAME_GO), 20f);
			if (Script<GameManager>().passGogoGo.activeSelf) Tap("ClickPassGogoCancelBtn");
			Until(() => Script<GameManager>().gameStage == GAME_STAGE.INGAME_GO);
			return Script<GameManager>();
		}

		/// <summary>The rows a list (cUIDraggablePanel) shows, by their name label.</summary>
		public static string[] Rows(cUIDraggablePanel list)
		{
			var rows = new System.Collections.Generic.List<string>();
			foreach (Transform row in list.Grid.transform)
				if (row.gameObject.activeSelf) rows.Add(row.GetComponent<Slot_Rank>().nameLabel.text + " " + row.GetComponent<Slot_Rank>().infoLabel.text);
			return rows.ToArray();
		}

		public static T Script<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		public static string Tap(string target, params string[] args) { string r = Example.Host.Tap(target, args); Engine.Frame(); return r; }

		public static void NoErrors() { Assert.Empty(Engine.Errors); }
	}
}
