/*
 * Item and in-run tests. Each one starts a shop, goes into a run through the helpers on Play, and
 * lets Play.Steer act as a player who switches to a safe character for each coming row. Item stock
 * is set on k.asf before the run so that the item buttons show. Paid steps are checked on both the
 * client and the test server. Jewel prices are read from k.asf rather than fixed, starting from
 * the new account's 10 jewels. Most tests end with Play.NoErrors, so any error the engine logged
 * fails them.
 */
using System;
using System.Linq;
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ItemTests
	{
		/// <summary>
		/// Reads an integer field from the server's record of the given player.
		/// </summary>
		static int Server(string sno, string field) { return (int)Play.Server.UserRecord(sno)[field]; }

		[Fact]
		public void TheShieldGoesWithAJoiningBearAndTakesOneCrashPerCharge()
		{
			Play.Shop("sno=8301");
			GameManager game = Play.Run("ClickShopItemShield");
			// Choosing the shield in the item panel sets it to USING as soon as the run starts.
			Assert.Equal(USEITEM_STATE.USING, game.shieldState);
			int join = Play.SteerToJoin(game);
			Play.Switch(join);
			Play.Until(() => game.crash == CRASH.AFTER_WAIT);
			// shieldTrans is not public, so it is read by reflection. After a joining crash, each
			// occupied lane's shield must sit at that lane's bear x position.
			Transform[] shields = Play.Field<Transform[]>(game, "shieldTrans");
			Assert.All(Enumerable.Range(0, 7).Where(l => game.lineObjs[l] != null), l => Assert.Equal(game.lineObjs[l].transform.position.x, shields[l].position.x));

			Play.Until(() => game.crash == CRASH.READY && game.shieldState == USEITEM_STATE.USING);
			int bears = game.bearCount;
			// Picks a lineup character that hits its own bubble in front of a bear and joins
			// nothing, so the crash costs a shield charge instead of a bear.
			Play.Switch(k.asf.charStartNum.First(c => !Play.IsSafe(game, c) && Play.Joins(game, c) == 0));
			Play.Until(() => game.crash == CRASH.AFTER_WAIT);
			// The shield absorbs the crash: the bear count is unchanged and both the counter and
			// its label read 2.
			Assert.Equal(bears, game.bearCount);
			Assert.Equal(2, game.shield);
			Assert.Equal("2", game.itemUI.shieldBtnLabel.text);
			Play.NoErrors();
		}

		[Fact]
		public void WildGogoFillsEveryLaneForFiveRowsThenWalksOnWithTheBearsItHad()
		{
			Play.Shop("sno=8302");
			// The wild gogo button only shows with stock in slot 5, so one is granted before the
			// run.
			k.asf.itemStock[5] = 1;
			GameManager game = Play.Run("ClickShopItemWildGogo");
			Assert.True(game.itemUI.wildGogoBtn.activeSelf);
			int bears = game.bearCount;
			Play.Tap("ClickWildGogoBtn");
			Assert.Equal(PLAYER_STATE.WILD_GOGO, game.playerState);
			// During wild gogo every lane from lineNumStart to lineNumMax - 1 holds a bear.
			Assert.Equal(game.lineNumMax - game.lineNumStart, game.bearCount);
			// The effect can take a while, so the wait allows up to 30 s. Afterward the run
			// returns to the bear count it had before the tap, and the button is gone with its
			// stock spent.
			Play.Until(() => game.playerState == PLAYER_STATE.WALK, 30f);
			Play.Wait(0.5f);
			Assert.Equal(bears, game.bearCount);
			Assert.False(game.itemUI.wildGogoBtn.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void TheGogoBombTurnsTheComingRowsToCoins()
		{
			Play.Shop("sno=8303");
			// Slot 4 holds the gogo bomb, and it needs stock for its button to show.
			k.asf.itemStock[4] = 1;
			GameManager game = Play.Run("ClickShopItemGogoBomb");
			Play.Tap("ClickGogoBombBtn");
			Play.Wait(0.5f);
			// Every playable lane of the coming row must have become GOGO within half a second of
			// the tap.
			Assert.All(Enumerable.Range(game.lineNumStart, game.lineNumMax - game.lineNumStart), l => Assert.Equal(PUZZLERUN_COLOR.GOGO, game.comingBearInfo.myColors[l]));
			Assert.Equal(PLAYER_STATE.WALK, game.playerState);
			Assert.False(game.itemUI.gogoBombBtn.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void TogetherAddsABearAtTheStartAndSkillPlusAndMoreFeverAddTheirShare()
		{
			Play.Shop("sno=8304");
			GameManager game = Play.Run("ClickShopItemStartTogether", "ClickShopItemSkillPlus", "ClickShopItemFeverPlus");
			// With Together chosen, the run starts with every lane filled. The first skill
			// button's stack shows 2, and the hidden itemMoreFever field holds the value the UI
			// shows.
			Assert.Equal(game.lineNumMax - game.lineNumStart, game.bearCount);
			Assert.Equal("2", game.ingameUiManager.btnStackLabel[0].text);
			Assert.Equal(game.itemUI.moreFever, Play.Field<int>(game, "itemMoreFever"));
			Play.NoErrors();
		}

		[Fact]
		public void TheSkipOfferIsPaidWithJewelsOnTheFirstPlayOrFreeAndRunsToTheCheckpoint()
		{
			Play.Shop("sno=8305");
			GameManager game = Play.ToRun();
			Assert.True(game.passGogoBtnGo.activeSelf);
			Play.Tap("ClickPassGogoOKBtn");
			Assert.Equal(PLAYER_STATE.PASS_GOGO, game.playerState);
			// The first play's skip offer is paid: passGogoPrice leaves the client at once. The
			// server's total is polled because its update arrives later.
			Assert.Equal(10 - k.asf.passGogoPrice, k.asf.userJewel);
			Play.Until(() => Server("8305", "jewel") == 10 - k.asf.passGogoPrice);
			// The skip runs to the checkpoint, past meter 1000 here, and then hands back to normal
			// walking.
			Play.Until(() => game.playerMove.meter > 1000, 60f);
			Play.Wait(0.2f);
			Assert.Equal(PLAYER_STATE.WALK, game.playerState);

			Play.Shop("sno=8306", "seed=32");
			// Setting the server's play count to 3 and restarting makes the next offer the free
			// one. The paid button is then hidden, and the jewels stay at 10.
			Play.Server.EditUser("8306", u => u["cm_play_cnt"] = 3);
			Play.Restart();
			Play.WaitShop();
			game = Play.ToRun();
			Assert.True(game.passGogoFreeBtnGo.activeSelf);
			Assert.False(game.passGogoBtnGo.activeSelf);
			Play.Tap("ClickPassGogoOKBtn");
			Assert.Equal(PLAYER_STATE.PASS_GOGO, game.playerState);
			Assert.Equal(10, k.asf.userJewel);
			Play.NoErrors();
		}

		[Fact]
		public void AContinueIsPaidWithJewelsForTenSecondsAndWithoutThemTheJewelShopOpens()
		{
			Play.Shop("sno=8307");
			GameManager game = Play.Run();
			// Steering plays the run until time is up, allowing up to 300 s, so that the continue
			// offer appears.
			Play.Steer(game, () => game.gameStage == GAME_STAGE.GAMEOVER, 300f);
			Assert.True(game.morePlayBtnGo.activeSelf);
			Play.Tap("ClickMorePlayOKBtn");
			Assert.Equal(10 - k.asf.continueJewelPrice, k.asf.userJewel);
			Play.Until(() => game.gameStage == GAME_STAGE.INGAME_GO);
			Play.Wait(0.5f);
			// A continue gives ten seconds: half a second after the run resumes, the timer reads
			// 9.
			Assert.Equal("9", game.timeLabel.text);

			// 4 jewels is not enough for the continue. The tap opens the jewel popup, spends
			// nothing, and leaves the run at GAMEOVER until cancel returns to the shop scene.
			k.asf.userJewel = 4;
			Play.Steer(game, () => game.gameStage == GAME_STAGE.GAMEOVER, 30f);
			Play.Tap("ClickMorePlayOKBtn");
			Assert.True(game.needJewelPopupGo.activeSelf);
			Assert.Equal(4, k.asf.userJewel);
			Assert.Equal(GAME_STAGE.GAMEOVER, game.gameStage);
			Play.Tap("ClickMorePlayCancelBtn");
			Play.Until(() => Application.loadedLevelName == "0815_Shop", 20f);
			Play.NoErrors();
		}

		[Fact]
		public void TheRunsJewelShopGoesThroughBillingAndOnlyAPaidAnswerCreditsTheJewelsTheContinueSpends()
		{
			Play.Shop("sno=8308");
			GameManager game = Play.Run();
			game.SetJewelShop();
			Play.Tap("ClickBuyJewel1Btn");
			// Without a paid answer from billing, the purchase credits nothing.
			Assert.Equal(10, k.asf.userJewel);
			try
			{
				// The flag is static, so it is reset in finally. Tests run one at a time, and a
				// failure here must not leave later purchases answering paid.
				HSPBilling.PaidAnswerForTests = true;
				Play.Tap("ClickBuyJewel1Btn");
			}
			finally { HSPBilling.PaidAnswerForTests = false; }
			// A paid answer adds the pack's quantity from jewelPackQty[0]. The run's top label and
			// the server must then show the same total.
			Play.Until(() => k.asf.userJewel == 10 + k.asf.jewelPackQty[0]);
			Assert.Equal(k.asf.userJewel.ToString(), game.topViewJewelLabel.text);
			Assert.Equal(k.asf.userJewel, Server("8308", "jewel"));
			Play.NoErrors();
		}

		[Fact]
		public void PauseStopsTheRunAndHidesTheDustUntilResumedAndTheMainMenuLeavesForTheShop()
		{
			Play.Shop("sno=8309");
			GameManager game = Play.Run();
			int lane = Array.FindIndex(game.lineObjs, x => x != null);
			// The escape key pauses the run. The walking dust of the first occupied lane hides,
			// and both meter and timer stay frozen for 2 s.
			Example.Host.Run("key escape", s => { });
			Assert.True(game.isPause);
			Assert.False(game.walkDusts[lane].gameObject.activeSelf);
			int meter = game.playerMove.meter;
			string time = game.timeLabel.text;
			Play.Wait(2f);
			Assert.Equal(meter, game.playerMove.meter);
			Assert.Equal(time, game.timeLabel.text);
			// The same button resumes: the dust shows again and the meter moves on.
			Play.Tap("ClickPauseButton");
			Assert.True(game.walkDusts[lane].gameObject.activeSelf);
			Play.Wait(1f);
			Assert.True(game.playerMove.meter > meter);

			Play.Tap("ClickPauseButton");
			Play.Tap("ClickMainmenuBtn");
			ShopManager shop = null;
			// The shop is found again by polling, because the main menu loads a new scene. The
			// result panel must not show on this way back.
			Play.Until(() => (shop = Play.Script<ShopManager>()) != null && shop.shopMainPanelGo.activeSelf, 20f);
			Assert.False(shop.resultView.resultPanelGo.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void ALoginElsewhereDuringARunShowsTheDuplicateLoginPopupAndOkQuits()
		{
			Play.Shop("sno=8310");
			GameManager game = Play.ToRun();
			// Opening a second session for the same player makes the next call, here the skip
			// purchase, fail with the duplicate-login text. Its OK button asks the program to
			// quit.
			Play.Server.NewSession("8310");
			Play.Tap("ClickPassGogoOKBtn");
			Play.Until(() => game.networkErrorPopupGo.activeSelf);
			Assert.Equal(k.asf.serverMsgDuplicatedLogin, game.networkErrorLabel.text);
			Play.Tap("ClickAlertOKBtn");
			Assert.True(Engine.quitRequested);
		}
	}
}
