/*
 * Tests of start-up and the server connection. Each test starts the program with its own player
 * number and waits until LoggedIn sees the login flag set and the shop scene loaded. Server-side
 * state is changed through Play.Server.EditUser and then picked up by Play.Restart. Restart keeps
 * the device's data folder and the server, so what the next login reads shows how the client
 * parses the server's user record. Further tests cover the call queue, replies whose hash fails,
 * late replies, and a malformed sale notice.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoadingTests
	{
		/// <summary>
		/// Both conditions are needed: the flag alone can be set before the shop scene has finished
		/// loading.
		/// </summary>
		static void LoggedIn() { Play.Until(() => GameMaster.Instance.onLoginGameServer && Application.loadedLevelName == "0815_Shop"); }

		[Fact]
		public void FirstStartJoinsLaterStartsLogInWithTheStoredKey()
		{
			Play.Start("sno=5001");
			LoggedIn();
			Assert.Equal(10000, k.asf.userCoin);
			Assert.Equal(10, k.asf.userJewel);
			Assert.Equal(5, (int)k.asf.userHeart);
			Assert.Equal(new[] { 1, 1, 1, 1, 1, 0 }, new[] { k.asf.charLevel[0], k.asf.charLevel[1], k.asf.charLevel[2], k.asf.charLevel[3], k.asf.charLevel[4], k.asf.charLevel[5] });
			Assert.Single(k.asf.loginEventNoticeList);
			Assert.Single(k.asf.inviteEventNoticeList);
			Assert.Equal(7, k.asf.eventLogin.Count);
			Assert.Equal(20, k.asf.packSalePercent[2]);
			// These balances and lists are what a new account receives on first start.
			Assert.Equal(LoginMngWhere.ACTIVATE_NEXT_SCENE, LoginManager.Instance.loginWhere);
			string key = GameMaster.Instance.authKey;

			Play.Server.EditUser("5001", u => u["coin"] = 1234);
			Play.Restart();
			LoggedIn();
			// The second start logs in with the stored key rather than joining again, and reads
			// the coins edited on the server.
			Assert.Equal(key, GameMaster.Instance.authKey);
			Assert.Equal(1234, k.asf.userCoin);
			Play.NoErrors();
		}

		[Theory]
		[InlineData(0, 0, 0f)]
		[InlineData(250, 1, 150f)]
		[InlineData(300, 2, 0f)]
		[InlineData(99999999, 20, 0f)]
		public void LoginTurnsCumulativeExpIntoLevelAndRemainder(int exp, int level, float rest)
		{
			Play.Start("sno=5002");
			LoggedIn();
			Play.Server.EditUser("5002", u => u["exp"] = exp);
			Play.Restart();
			LoggedIn();
			Assert.Equal(level, k.asf.userLevel);
			Assert.Equal(rest, k.asf.userExp);
		}

		[Fact]
		public void LoginReadsCharacterCostumeAndItemIds()
		{
			Play.Start("sno=5003");
			LoggedIn();
			Play.Server.EditUser("5003", u =>
			{
				u["characters"]["12"] = 4;
				u["costumes"] = new JsonArray("c022", "c121");
				u["items"][7] = 3;
			});
			Play.Restart();
			LoggedIn();
			Assert.Equal(4, k.asf.charLevel[12]);
			// Costume id "c022" sets costumeOwned[2, 2] and "c121" sets [12, 1]. [2, 1] stays
			// unowned.
			Assert.Equal(1, k.asf.costumeOwned[2, 2]);
			Assert.Equal(1, k.asf.costumeOwned[12, 1]);
			Assert.Equal(0, k.asf.costumeOwned[2, 1]);
			Assert.Equal(3, k.asf.itemStock[7]);
		}

		[Fact]
		public void CallsRunInTheOrderTheyWereMadeAndCountUp()
		{
			Play.Start("sno=5004");
			LoggedIn();
			var order = new List<string>();
			int before = GameMaster.Instance.callNumber;
			// Three calls are queued before any reply. They must complete in the order made, each
			// adding one to callNumber. The reward adds 100 coins and the gacha takes 2000.
			GameMaster.Instance.RequestReward(3, 3, "", 100, net => order.Add("reward " + net.isSuccess));
			GameMaster.Instance.RequestMailList(0, net => order.Add("mail " + net.isSuccess));
			GameMaster.Instance.RequestBuyCoinGacha(2000, net => order.Add("gacha " + net.isSuccess));
			Play.Until(() => order.Count == 3);
			Assert.Equal(new[] { "reward True", "mail True", "gacha True" }, order);
			Assert.Equal(before + 3, GameMaster.Instance.callNumber);
			Assert.Equal(10000 + 100 - 2000, (int)Play.Server.UserRecord("5004")["coin"]);
		}

		[Fact]
		public void AnAnswerWhoseHashDoesNotMatchFailsTheCall()
		{
			Play.Start("sno=5005");
			LoggedIn();
			TorretiaNetManager answer = null;
			// With corrupted replies, the hash check fails the call. Its callback still runs, with
			// resultCode -9001 and no result.
			Play.Server.corruptReplies = true;
			GameMaster.Instance.RequestReward(3, 3, "", 100, net => answer = net);
			Play.Until(() => answer != null);
			Assert.False(answer.isSuccess);
			Assert.Equal(-9001, answer.resultCode);
			Assert.Null(answer.result);
		}

		[Fact]
		public void ALateAnswerReachesItsCallerWhenNoErrorHookIsSet()
		{
			Play.Start("sno=5006");
			LoggedIn();
			TorretiaNetManager answer = null;
			k.asf.onLoginError = null;
			float tooLong = GlobalVariables.Instance.cachedServerStatus.waitTooLongTime;
			// A wait limit of 0 makes the reply count as late. With onLoginError cleared, it must
			// still reach its callback as a success. The limit is restored in finally.
			GlobalVariables.Instance.cachedServerStatus.waitTooLongTime = 0f;
			try
			{
				GameMaster.Instance.RequestReward(3, 3, "", 100, net => answer = net);
				Play.Until(() => answer != null);
			}
			finally { GlobalVariables.Instance.cachedServerStatus.waitTooLongTime = tooLong; }
			Assert.True(answer.isSuccess);
		}

		[Fact]
		public void ASaleNoticeWhoseItemListEndsInACommaStillLetsLoginFinish()
		{
			// The data folder is passed explicitly so that the second start reuses the same
			// server.json.
			string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
			Play.Start("sno=5007", "data=" + data);
			// The server is disposed before its file is edited, so the edit is what the next Start
			// reads.
			Play.Server.Dispose();
			string file = System.IO.Path.Combine(data, "server.json");
			// The edit adds a trailing comma to the sale notice's item list, and login must still
			// finish with the 20% sale read.
			System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("js,cs,hs", "js,cs,hs,"));
			Play.Start("sno=5007", "data=" + data);
			LoggedIn();
			Assert.Equal(20, k.asf.packSalePercent[2]);
		}
	}
}
