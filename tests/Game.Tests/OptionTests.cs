/*
 * Option and account tests. The toggle tests check that each switch changes the client at once and
 * is still set after Play.Restart. Logout, withdrawal, a long absence and a network error each
 * have their own test. The absence test shortens k.asf.maxAwayTime and drives focus through
 * Engine.Focus.
 */
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OptionTests
	{
		[Fact]
		public void OptionsSwitchMusicEffectsPushAndHeartsAndAreKeptForTheNextStart()
		{
			ShopManager shop = Play.Shop("sno=9201");
			Play.Tap("ClickOptionBtn");
			Play.Tap("ClickOptionBgmBtn");
			Play.Tap("ClickOptionSoundEffectBtn");
			Play.Tap("ClickRejectNotice");
			Play.Tap("ClickRejectHeart");
			// After the toggles, music stops and its switch shows off, and push notifications are
			// off.
			Assert.False(BgmManager.Instance.isBgmPlay);
			Assert.Equal("OnOffBar_Off", shop.optionBgmSprite.spriteName);
			Assert.False(HSPMessage.pushNotification);
			BgmManager.Instance.UI_Btn();
			// With effects off, playing a button sound does not register as the last effect.
			Assert.NotEqual("UI_Btn", BgmManager.Instance.lastEffect);

			Play.Restart();
			shop = Play.WaitShop();
			Play.Tap("ClickOptionBtn");
			// After a restart, all four switches keep their off state. Turning music back on
			// starts it again.
			Assert.False(k.asf.bgmOn);
			Assert.False(k.asf.effectOn);
			Assert.False(BgmManager.Instance.isBgmPlay);
			Assert.True(KakaoLocalUser.Instance.extraData.rejectHeart);
			Assert.Equal("OnOffBar_Off", shop.optionNotifySprite.spriteName);
			Play.Tap("ClickOptionBgmBtn");
			Assert.True(BgmManager.Instance.isBgmPlay);
			Play.Tap("OptionContactUsBtn");
			// The contact button opens the support web page.
			Assert.StartsWith("http://cs.toast.com/", Application.lastOpenedURL);
		}

		[Fact]
		public void LoggingOutGoesBackToTheLoginSceneAndSigningInAgainWorks()
		{
			ShopManager shop = Play.Shop("sno=9202");
			Play.Tap("ClickLogoutBtn");
			Play.Until(() => Application.loadedLevelName == "Login");
			// After logout the program signs in again by itself and reaches the shop, with the
			// account's coins intact.
			Play.WaitShop();
			Assert.Equal(10000, k.asf.userCoin);
			Play.NoErrors();
		}

		[Fact]
		public void WithdrawingLeavesTheServerAndTheNextStartJoinsAsANewPlayer()
		{
			ShopManager shop = Play.Shop("sno=9203");
			Play.Tap("ClickMainGachaBtn");
			Play.Tap("ClickCoinGachaBtn");
			Play.Wait(0.3f);
			// The coin draw leaves the balance at 8400. The 10000 coins after the restart
			// therefore show a new account, not the old one.
			Play.Tap("ClickWithdrawAccountOKBtn");
			Play.Until(() => Engine.quitRequested);
			Assert.Null(Play.Server.UserRecord("9203"));
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(10000, k.asf.userCoin);
		}

		[Fact]
		public void ComingBackAfterLongerThanTheLimitLogsInAgainFromLoading()
		{
			ShopManager shop = Play.Shop("sno=9204");
			// The limit is cut to 30 s. An absence of 20 s stays in the shop, and one of 31 s
			// sends the player to Loading, whose start button logs in again.
			k.asf.maxAwayTime = System.TimeSpan.FromSeconds(30);
			Engine.Focus(false);
			Play.Wait(20);
			Engine.Focus(true);
			Play.Wait(0.2f);
			Assert.Equal("0815_Shop", Application.loadedLevelName);
			Engine.Focus(false);
			Play.Wait((float)k.asf.maxAwayTime.TotalSeconds + 1);
			Engine.Focus(true);
			Play.Until(() => Application.loadedLevelName == "Loading");
			LoadingManager loading = Play.Script<LoadingManager>();
			Assert.True(loading.startBtnGo.activeSelf);
			Play.Tap("StartLoading");
			Play.WaitShop();
		}

		[Fact]
		public void ANetworkErrorShowsItsPopupAndOkQuits()
		{
			ShopManager shop = Play.Shop("sno=9205");
			// With the server gone, the next call fails. It may take up to 20 s before the error
			// popup shows the network text.
			Play.Server.Dispose();
			Play.Tap("ClickCoinGachaBtn");
			Play.Until(() => shop.networkErrorPopupGo.activeSelf, 20);
			Assert.Equal(k.asf.serverMsgNetworkError, shop.networkErrorLabel.text);
			Play.Tap("ClickAlertOKBtn");
			Assert.True(Engine.quitRequested);
		}
	}
}
