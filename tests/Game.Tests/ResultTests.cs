using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ResultTests
	{
		/// <summary>Plays the run to its end (time up, the continue refused) and waits for the shop.</summary>
		static ShopManager Finish(GameManager game)
		{
			Play.Steer(game, () => game.gameStage == GAME_STAGE.GAMEOVER, 90f);
			Play.Wait(0.5f);
			if (game.morePlayGo.activeSelf) Play.Tap("ClickMorePlayCancelBtn");
			Play.Until(() => Application.loadedLevelName == "0815_Shop" && Play.Script<ShopManager>() != null);
			return Play.Script<ShopManager>();
		}

		[Fact]
		public void AFinishedRunShowsItsScoreDistanceAndCoinsOnTheShopsResultScreen()
		{
			Play.Shop("sno=8201");
			GameManager game = Play.Run();
			ShopManager shop = Finish(game);
			int meter = k.asf.resultMeter, coins = k.asf.resultCoin;
			Assert.True(meter > 1000 && coins > 0);
			Play.Until(() => shop.resultView.resultPanelGo.activeSelf);
			Assert.False(shop.shopMainPanelGo.activeSelf);
			Assert.Equal(meter.ToString("n0") + "m", shop.resultView.distanceLabel.text);
			Assert.Equal(k.asf.resultScore.ToString("n0"), shop.resultView.gameScoreLabel.text);
			Assert.False(k.asf.waitingCallback);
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
			Play.Until(() => Application.loadedLevelName == "0815_Shop" && Play.Script<ShopManager>() != null);
			ShopManager shop = Play.Script<ShopManager>();
			Play.Until(() => shop.shopItemView.itemPanelGo.activeSelf);
			Assert.False(shop.resultView.resultPanelGo.activeSelf);
			Assert.Equal(0, k.asf.resultScore);
			Assert.False(k.asf.ingamePauseRetry);
			Play.NoErrors();
		}
	}
}
