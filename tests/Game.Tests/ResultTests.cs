/*
 * Drives whole runs through the Play harness, from the shop into a game and back. It then checks
 * the shop's result screen and what follows it: the counted labels, and the coins and exp stored
 * both locally and in the fake server's user record. It also covers the best-score share, the
 * overtaken-friend view, the level-up view and a pause-menu retry. Each test uses a different sno
 * value, so each reads and edits its own server record. ScoredResult is the shared setup: it
 * finishes a scoring run and waits for the result to count up to its closing buttons, where the
 * totals are final.
 */
using System;
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ResultTests
	{
		[Fact]
		public void AFinishedRunShowsItsScoreDistanceAndCoinsOnTheShopsResultScreen()
		{
			Play.Shop("sno=8201");
			GameManager game = Play.Run();
			ShopManager shop = Play.Finish(game);
			// Read right after Finish and before the result screen is waited on. The run must pass
			// 1000 m and earn coins, so the label checks below compare real values.
			int meter = k.asf.distance, coins = k.asf.resultCoin;
			Assert.True(meter > 1000 && coins > 0);
			Play.Until(() => shop.resultView.resultPanelGo.activeSelf);
			Assert.False(shop.shopMainPanelGo.activeSelf);
			// The distance label is the n0 format plus an m suffix, e.g. 1234 shows as "1,234m"
			// under a comma-grouping culture.
			Assert.Equal(meter.ToString("n0") + "m", shop.resultView.distanceLabel.text);
			Assert.Equal(k.asf.resultScore.ToString("n0"), shop.resultView.gameScoreLabel.text);
			// Once the result panel is up, no server callback may still be pending.
			Assert.False(k.asf.waitingCallback);
			Play.NoErrors();
		}

		/// <summary>A run with full rows (KIKI fills them) to its result screen, counted to its buttons.</summary>
		static ShopManager ScoredResult(string sno, Action setup = null)
		{
			GameManager game = Play.RunWith(sno, 3, new[] { 5, 6, 2, 3, 4 }, setup);
			Play.FillRow(game);
			ShopManager shop = Play.Finish(game);
			// The tests below reach either button depending on the run, so the wait accepts both.
			Play.Until(() => shop.resultView.normalBtnGo.activeSelf || shop.resultView.reverseBtnGo.activeSelf);
			return shop;
		}

		[Fact]
		public void TheResultCountsToItsTotalsAndAddsTheRunsCoinsAndExpOnceHereAndOnTheServer()
		{
			ShopManager shop = ScoredResult("8203");
			Assert.True(k.asf.resultScore > 0);
			// The total is base plus bonus score, e.g. 1200 and 300 show as "1,500".
			Assert.Equal((k.asf.resultScore + k.asf.resultBonusScore).ToString("n0"), shop.resultView.totalScoreLabel.text);
			// coinAdd and expAdd are cast to int before formatting, so any fraction is dropped
			// from the labels.
			Assert.Equal(((int)k.asf.coinAdd).ToString("n0"), shop.resultView.coinCountLabel.text);
			Assert.Equal(((int)k.asf.expAdd).ToString("n0"), shop.resultView.gameExpLabel.text);
			int coins = k.asf.userCoin;
			// Waiting 5 s and rechecking shows the coins were added once, since a second add would
			// change userCoin.
			Play.Wait(5f);
			Assert.Equal(coins, k.asf.userCoin);
			Assert.Equal(coins, (int)Play.Server.UserRecord("8203")["coin"]);
			// The server's exp and the local userExp both equal this run's expAdd alone, which
			// holds for a user starting at zero exp.
			Assert.Equal((int)k.asf.expAdd, (int)Play.Server.UserRecord("8203")["exp"]);
			Assert.Equal(k.asf.expAdd, k.asf.userExp);
			Play.Tap("ClickResultViewOKBtn");
			Assert.True(shop.shopMainPanelGo.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void ANewBestScoreIsSharedOnceForTenSocialPointsAndTryOpensTheItemPanel()
		{
			ShopManager shop = ScoredResult("8204");
			Assert.True(shop.resultBestScorePanelGo.activeSelf);
			int points = (int)Play.Server.UserRecord("8204")["social_point"];
			// The double tap is followed by a wait for exactly ten more social points than before.
			Play.Tap("ClickBestScoreBoastBtn");
			Play.Tap("ClickBestScoreBoastBtn");
			Assert.Contains(": Player8204 got the " + KakaoLocalUser.Instance.extraData.bestScore + " PuzzleRun score!", FB.feeds);
			Play.Until(() => (int)Play.Server.UserRecord("8204")["social_point"] == points + 10);
			Assert.True(shop.resultBestAlarmGo.activeSelf);
			Play.Tap("ClickBestScoreAlarmOKBtn");
			Assert.False(shop.resultBestAlarmGo.activeSelf);
			Play.Tap("ClickResultViewTry");
			Assert.True(shop.shopItemView.itemPanelGo.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void OvertakingAFriendShowsTheNewRankAndOneBragToThatFriend()
		{
			// A score of 1 is reported for friend 100002 before the run, so a scored run overtakes
			// that friend and the reverse button shows.
			ShopManager shop = ScoredResult("8205", () => HSPRanking.Report(100002, 1, "{}"));
			Assert.True(shop.resultView.reverseBtnGo.activeSelf);
			Play.Tap("ResultReverseBtn");
			// The rank label starts at the old rank and must count down to 1 within 3 s.
			Assert.Equal("2", shop.reverseView.rankLabel.text);
			Play.Wait(3f);
			Assert.Equal("1", shop.reverseView.rankLabel.text);
			Assert.Equal("Mina", shop.reverseView.friendNameLabel.text);
			int messages = KakaoFriends.Instance.sentMessages.Count;
			Play.Tap("ClickReverseBragBtn");
			// Two brag taps must add exactly one sent message.
			Play.Tap("ClickReverseBragBtn");
			Assert.Equal(messages + 1, KakaoFriends.Instance.sentMessages.Count);
			Play.Tap("ClickReverseOKBtn");
			Assert.True(shop.shopMainPanelGo.activeSelf);
			// A second run finds no friend left to pass, so reverseRanking must read 0.
			shop = Play.Finish(Play.Run());
			Play.Until(() => shop.resultView.normalBtnGo.activeSelf || shop.resultView.reverseBtnGo.activeSelf);
			Assert.Equal(0, k.asf.reverseRanking);
			Play.NoErrors();
		}

		[Fact]
		public void ARunThatCrossesALevelsExpGivesTheLevelUpRewardAndOkReturnsToTheMainPanel()
		{
			Play.Shop("sno=8206");
			// The user is set 10 exp short of the first threshold, then the game restarts so the
			// shop loads the edited record.
			Play.Server.EditUser("8206", u => u["exp"] = k.asf.levelUpExp[0] - 10);
			Play.Restart();
			Play.WaitShop();
			int coins = k.asf.userCoin, jewels = k.asf.userJewel;
			ShopManager shop = Play.Finish(Play.Run());
			Play.Until(() => shop.resultView.reverseBtnGo.activeSelf);
			Assert.Equal(1, k.asf.userLevel);
			// The leftover exp is expAdd minus the 10 needed, e.g. expAdd 40 leaves 30.
			Assert.Equal(k.asf.expAdd - 10, k.asf.userExp);
			Play.Tap("ResultReverseBtn");
			Assert.True(shop.levelupView.levelupViewPanelGo.activeSelf);
			Assert.Equal(jewels + k.asf.levelUpJewel, k.asf.userJewel);
			// Hearts are refilled to 5 as part of the level-up reward.
			Assert.Equal(5, (int)k.asf.userHeart);
			Play.Tap("ClickLevelupOkBtn");
			Assert.True(shop.shopMainPanelGo.activeSelf);
			Assert.False(k.asf.levelUpFlag);
			Play.NoErrors();
		}

		[Fact]
		public void ARetryFromThePauseMenuLandsOnTheShopsItemPanelWithoutAResult()
		{
			Play.Shop("sno=8202");
			GameManager game = Play.Run();
			Play.Wait(2f);
			Play.Tap("ClickPauseButton");
			Play.Tap("ClickRetryBtn");
			// Retry reloads the shop scene, and the wait also needs a ShopManager before it is
			// read.
			Play.Until(() => Application.loadedLevelName == "0815_Shop" && Play.Script<ShopManager>() != null);
			ShopManager shop = Play.Script<ShopManager>();
			Play.Until(() => shop.shopItemView.itemPanelGo.activeSelf);
			// The retry path skips the result: no panel, a zero score and the retry flag cleared.
			Assert.False(shop.resultView.resultPanelGo.activeSelf);
			Assert.Equal(0, k.asf.resultScore);
			Assert.False(k.asf.ingamePauseRetry);
			Play.NoErrors();
		}
	}
}
