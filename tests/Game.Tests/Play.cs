using System;
using System.IO;
using System.Linq;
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

		/// <summary>The next start is a new player's, with the tutorial run due; otherwise the player has played it.</summary>
		public static bool NewPlayer;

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
			if (!NewPlayer)
			{
				string player = "PR_" + Settings.Get("sno", "100001");
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(player + "tutorialStep", 1);
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(player + "tutoReward", true);
			}
			NewPlayer = false;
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

		/// <summary>
		/// From the shop's main panel: the item panel with these items (each tapped twice: chosen, then
		/// equipped), start (a heart), the run scene up to its skip offer or its start.
		/// </summary>
		public static GameManager ToRun(params string[] items)
		{
			Tap("ReadyNewBtn");
			foreach (string item in items) { Tap(item); Tap(item); }
			Tap("ClickGameStartBtn");
			Tap("RoutineHeartMove");
			Until(() => Script<GameManager>() != null && (Script<GameManager>().passGogoGo.activeSelf || Script<GameManager>().gameStage == GAME_STAGE.INGAME_GO), 20f);
			return Script<GameManager>();
		}

		/// <summary>A run started with these items, the skip offer refused, going.</summary>
		public static GameManager Run(params string[] items)
		{
			GameManager game = ToRun(items);
			if (game.passGogoGo.activeSelf) Tap("ClickPassGogoCancelBtn");
			Until(() => game.gameStage == GAME_STAGE.INGAME_GO);
			return game;
		}

		/// <summary>A player whose characters are all at this level, with this lineup (and what the setup adds), in a run.</summary>
		public static GameManager RunWith(string sno, int level, int[] lineup, Action setup = null)
		{
			Shop("sno=" + sno);
			Server.EditUser(sno, u => { var c = new System.Text.Json.Nodes.JsonObject(); for (int i = 0; i < 18; i++) c[i.ToString()] = level; u["characters"] = c; });
			setup?.Invoke();
			Restart();
			WaitShop();
			lineup.CopyTo(A.k.asf.charStartNum, 0);
			return Run();
		}

		/// <summary>KIKI (in the lineup) fills every lane with her skill when the coming row lets her.</summary>
		public static void FillRow(GameManager g)
		{
			int kiki = (int)PUZZLERUN_COLOR.KIKI;
			Steer(g, () => g.crash == CRASH.READY && IsSafe(g, kiki));
			if (g.textureNum != PUZZLERUN_COLOR.KIKI) Switch(kiki);
			Until(() => Field<bool[]>(g, "skillActiveReady")[kiki]);
			Switch(kiki);
		}

		/// <summary>Whether this character meets no bubble of its own in front of a bear in the coming row.</summary>
		public static bool IsSafe(GameManager g, int c)
		{
			return !Enumerable.Range(0, 7).Any(l => g.lineObjs[l] != null && (int)g.comingBearInfo.myColors[l] == c);
		}

		/// <summary>How many bubbles of this character stand beside the row, next to it, in the coming row.</summary>
		public static int Joins(GameManager g, int c)
		{
			int joins = 0, lo = Array.FindIndex(g.lineObjs, x => x != null), hi = Array.FindLastIndex(g.lineObjs, x => x != null);
			for (int l = lo - 1; l >= g.lineNumStart && (int)g.comingBearInfo.myColors[l] == c; l--) joins++;
			for (int l = hi + 1; l < g.lineNumMax && (int)g.comingBearInfo.myColors[l] == c; l++) joins++;
			return joins;
		}

		/// <summary>Runs as a player until a coming row offers a join; returns the character that makes it.</summary>
		public static int SteerToJoin(GameManager g)
		{
			int join = -1;
			Steer(g, () => g.crash == CRASH.READY && (join = A.k.asf.charStartNum.FirstOrDefault(c => IsSafe(g, c) && Joins(g, c) > 0, -1)) >= 0);
			return join;
		}

		/// <summary>Plays the run to its end (time up, the continue refused) and waits for the shop.</summary>
		public static ShopManager Finish(GameManager game, float seconds = 300f)
		{
			Steer(game, () => game.gameStage == GAME_STAGE.GAMEOVER, seconds);
			Wait(0.5f);
			if (game.morePlayGo.activeSelf) Tap("ClickMorePlayCancelBtn");
			Until(() => Application.loadedLevelName == "0815_Shop" && Script<ShopManager>() != null);
			return Script<ShopManager>();
		}

		/// <summary>The character a player picks for the coming row: a safe one that joins the most.</summary>
		public static int Safe(GameManager g)
		{
			int best = -1;
			foreach (int c in A.k.asf.charStartNum)
				if (IsSafe(g, c) && (best < 0 || Joins(g, c) > Joins(g, best) || Joins(g, c) == Joins(g, best) && c == (int)g.textureNum)) best = c;
			return best;
		}

		/// <summary>Taps the run's button that holds this character.</summary>
		public static string Switch(int character) { return Tap("IngameUiManager.ClickButton" + A.k.asf.charBtnIndex[character]); }

		/// <summary>Runs the game as a player who picks a safe character for each row, until the condition holds.</summary>
		public static void Steer(GameManager g, Func<bool> condition, float seconds = 60f)
		{
			for (int i = 0; i < seconds * 30 && !condition(); i++)
			{
				if (g.gameStage == GAME_STAGE.INGAME_GO && g.playerState == PLAYER_STATE.WALK && g.crash == CRASH.READY)
				{
					int c = Safe(g);
					if (c >= 0 && c != (int)g.textureNum) Switch(c);
				}
				Engine.Frame();
			}
			Assert.True(condition(), "condition not reached in " + seconds + " s");
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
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
