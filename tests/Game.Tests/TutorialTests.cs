/*
 * Plays the tutorial run one step at a time. Awaited runs until one of the private tutoNeedTouch,
 * tutoNeedSlide or tutoNeedChangeChar flags is set, then returns tutoProcMentIndex. Each assertion
 * therefore checks which line is waiting and which input moves it on. The first test then finishes
 * the run and checks that the shop pays the tutorial coin reward once, surviving a restart; the
 * second starts the tutorial from the options.
 */
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		static int Line(GameManager g) { return Play.Field<int>(g, "tutoProcMentIndex"); }

		/// <summary>Runs until the tutorial waits for an action, and returns the line that asks for it.</summary>
		static int Awaited(GameManager g)
		{
			// The 30 s cap allows a line to play for a while before it asks for input.
			Play.Until(() => Play.Field<bool>(g, "tutoNeedTouch") || Play.Field<bool>(g, "tutoNeedSlide") || Play.Field<bool>(g, "tutoNeedChangeChar"), 30f);
			return Line(g);
		}

		[Fact]
		public void ANewPlayersFirstRunTeachesLineByLineThenRunsOnAndTheShopPaysTheRewardOnce()
		{
			// NewPlayer makes the shop start in tutorial mode.
			Play.NewPlayer = true;
			ShopManager shop = Play.Shop("sno=8401");
			GameManager game = Play.ToRun();
			Assert.True(game.tutoPanelGo.activeSelf);
			Assert.Equal(PUZZLERUN_COLOR.MUMU, game.textureNum);

			Assert.Equal(4, Awaited(game));
			Assert.Equal(GAME_STAGE.FREEZE, game.gameStage);
			Example.Host.Touch();
			Assert.Equal(7, Awaited(game));
			Assert.Equal(1, game.bearCount);
			Example.Host.Touch();
			Assert.Equal(15, Awaited(game));
			Example.Host.Touch();
			// A touch where a swipe is wanted does not advance the line.
			Assert.Equal(15, Line(game));
			Example.Host.Swipe(-1);
			Assert.Equal(24, Awaited(game));
			Assert.Equal(3, game.bearCount);
			Play.Tap("IngameUiManager.ClickButton1");
			Assert.Equal(24, Line(game));
			Play.Tap("IngameUiManager.ClickButton0");
			Assert.Equal(PUZZLERUN_COLOR.TOTO, game.textureNum);
			Assert.Equal(28, Awaited(game));
			Example.Host.Touch();
			Play.Until(() => game.playerState == PLAYER_STATE.FEVER, 10f);
			Assert.Equal(35, Awaited(game));
			Play.Tap("IngameUiManager.ClickButton0");
			Assert.True(game.playerMove.isToto);
			Assert.Equal(41, Awaited(game));
			Example.Host.Touch();
			// tutorialStep 1 marks the tutorial's end: the panel closes and the clock runs.
			Play.Until(() => k.asf.tutorialStep == 1, 20f);
			Assert.False(game.tutoPanelGo.activeSelf);
			string time = game.timeLabel.text;
			Play.Wait(2f);
			Assert.NotEqual(time, game.timeLabel.text);

			shop = Play.Finish(game, 120f);
			Play.Until(() => shop.resultView.reverseBtnGo.activeSelf || shop.resultView.normalBtnGo.activeSelf, 30f);
			// Close whichever result button appears, then a level-up view if one shows.
			Play.Tap(shop.resultView.reverseBtnGo.activeSelf ? "ResultReverseBtn" : "ClickResultViewOKBtn");
			if (shop.levelupView.levelupViewPanelGo.activeSelf) Play.Tap("ClickLevelupOkBtn");
			Play.Until(() => shop.shopMissionCongratLabel[0].text.Contains(k.asf.tutoRewardCoin + " coins\nin reward for tutorial"), 10f);
			int rewarded = k.asf.userCoin;
			// Once the server holds the rewarded coins, a restart shows the reward is not paid
			// again.
			Play.Until(() => (int)Play.Server.UserRecord("8401")["coin"] == rewarded);
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(rewarded, k.asf.userCoin);
			Assert.False(k.asf.isTutorialMode);
			Play.NoErrors();
		}

		[Fact]
		public void TheOptionsReplayTheTutorial()
		{
			Play.Shop("sno=8402");
			Play.Tap("OptionTutoStart");
			// The replay loads the game scene, so the wait lasts until a GameManager reaches
			// INGAME_GO.
			Play.Until(() => Play.Script<GameManager>() != null && Play.Script<GameManager>().gameStage == GAME_STAGE.INGAME_GO, 20f);
			GameManager game = Play.Script<GameManager>();
			Assert.True(game.tutoPanelGo.activeSelf);
			Assert.Equal(4, Awaited(game));
			Play.NoErrors();
		}
	}
}
