/*
 * Checks the shop scene after login: the top bar and hearts from the server record, the friend and
 * world rankings from reported scores, the Escape quit popup, and the popup for a login from
 * another session. Tests that edit the server record restart the game afterwards, so the shop
 * reloads from the edited data.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		[Fact]
		public void TheShopOpensOnTheLoginData()
		{
			Play.Start("sno=6001");
			Play.Until(() => Application.loadedLevelName == "0815_Shop");
			Play.Server.EditUser("6001", u => { u["coin"] = 7777; u["jewel"] = 33; u["social_point"] = 44; u["heart"] = 3; u["exp"] = 250; });
			Play.Restart();
			ShopManager shop = Play.WaitShop();

			Assert.Equal("7,777", shop.shopTopbarView.coinLabel.text);
			Assert.Equal("33", shop.shopTopbarView.jewelLabel.text);
			Assert.Equal("44", shop.shopMainSocialPointLabel.text);
			// With 250 exp, the bar reads level 1 at 75 %.
			Assert.Equal("1", shop.shopTopbarView.expLvLabel.text);
			Assert.Equal("75 %", shop.shopTopbarView.expLabel.text);
			// With 3 hearts, slot 1 is hidden and slot 2 shown.
			Assert.False(shop.shopMainHeartGo[1].activeSelf);
			Assert.True(shop.shopMainHeartGo[2].activeSelf);
			Assert.True(shop.inviteNoticePanelGo.activeSelf);
			Play.NoErrors();
		}

		[Fact]
		public void TheRankingListsFillFromTheReportedScores()
		{
			Play.Start("sno=100001");
			HSPRanking.Report(100002, 900, "{\"nickname\":\"x\",\"bestScore\":900}");
			HSPRanking.Report(555, 300, "{}");
			ShopManager shop = Play.WaitShop();

			// Unscored friends read NO SCORE, while world rows take the nickname from the report's
			// JSON and are blank for "{}".
			Assert.Equal(new[] { "Mina 900", "Player NO SCORE", "Joon NO SCORE" }, Play.Rows(shop.dragPanelFriendRanking));
			Assert.Equal(new[] { "x 900", " 300", "Player NO SCORE" }, Play.Rows(shop.dragPanelWorldRanking));
			Assert.Equal(2, A.k.asf.reverseBestScore);
		}

		[Fact]
		public void EscapeOpensTheQuitPopupAndYesQuits()
		{
			ShopManager shop = Play.Shop();
			Input.Key(KeyCode.Escape);
			Engine.Frame();
			Assert.True(shop.quitPopupGo.activeSelf);
			Play.Tap("ClickQuitYestBtn");
			Assert.True(Engine.quitRequested);
		}

		[Fact]
		public void ALoginElsewhereShowsTheDuplicateLoginPopupOnTheNextCall()
		{
			ShopManager shop = Play.Shop("sno=6002");
			// A new session for the same user makes the next server call fail with the
			// duplicate-login message, and OK then quits.
			Play.Server.NewSession("6002");
			Play.Tap("ClickCoinGachaBtn");
			Play.Until(() => shop.networkErrorPopupGo.activeSelf);
			Assert.Equal(A.k.asf.serverMsgDuplicatedLogin, shop.networkErrorLabel.text);
			Play.Tap("ClickAlertOKBtn");
			Assert.True(Engine.quitRequested);
		}
	}
}
