/*
 * Gacha tests. Each test starts a player in the shop, picks the prize by writing its name into the
 * global PlayMaker string "gachaItemName", and then fires the matching completion event. Each
 * outcome is checked twice: in the client state on k.asf and in the user record held by the test
 * server. Starting balances come from a fresh account. Those balances are 5 hearts, 10000 coins,
 * 10 jewels and 50 social points, as the defaults row of the theory shows.
 */
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GachaTests
	{
		/// <summary>
		/// The prize is chosen by writing its name into the global variable, and the completion
		/// event reads it from there, so this must run before that event is tapped.
		/// </summary>
		static void Prize(string name) { PlayMakerGlobals.Instance.Variables.GetFsmString("gachaItemName").Value = name; }

		[Fact]
		public void ACoinDrawCostsItsSalePriceAndGrantsThePrize()
		{
			ShopManager shop = Play.Shop("sno=9001");
			Play.Tap("ClickMainGachaBtn");
			// Opening the main gacha publishes the sale price of the coin draw, which the next
			// step then charges: 10000 - 1600 = 8400.
			Assert.Equal(1600, PlayMakerGlobals.Instance.Variables.GetFsmInt("gachaCPrice").Value);
			Play.Tap("ClickCoinGachaBtn");
			Play.Wait(0.3f);
			// "c070" is expected to raise character 7 from level 0 to 1.
			Prize("c070");
			Play.Tap("CoinGachaComplete");
			Play.Wait(0.3f);
			Assert.Equal(8400, k.asf.userCoin);
			Assert.Equal(1, k.asf.charLevel[7]);
			var record = Play.Server.UserRecord("9001");
			Assert.Equal(8400, (int)record["coin"]);
			Assert.Equal(1, (int)record["characters"]["7"]);
			// The server also counts coin draws in "cm_coin_gacha", and after one draw it is 1.
			Assert.Equal(1, (int)record["cm_coin_gacha"]);
		}

		[Fact]
		public void ASocialDrawCostsPointsAndWithTooFewPointsNothingHappens()
		{
			ShopManager shop = Play.Shop("sno=9002");
			Play.Tap("ClickSocialGachaBtn");
			Play.Wait(0.3f);
			Prize("P2_Gem5");
			Play.Tap("SocialGachaComplete");
			Play.Wait(0.3f);
			// A social draw lowers social points from 50 to 30, and the drawn prize adds 5 jewels,
			// taking them from 10 to 15.
			Assert.Equal(30, k.asf.userSocialPoint);
			Assert.Equal(15, k.asf.userJewel);
			Assert.Equal(15, (int)Play.Server.UserRecord("9002")["jewel"]);
			// With only 10 points left, the next draw must be refused, so the server's point total
			// stays at 30.
			k.asf.userSocialPoint = 10;
			Play.Tap("ClickSocialGachaBtn");
			Play.Wait(0.3f);
			Assert.Equal(30, (int)Play.Server.UserRecord("9002")["social_point"]);
		}

		[Fact]
		public void ARefreshIsFreeOnceThenCostsAJewelUntilTheTimerRunsOut()
		{
			ShopManager shop = Play.Shop("sno=9003");
			Play.Tap("ClickMainGachaBtn");
			// A new player's refresh button starts on its free state.
			Assert.True(shop.shopGachaView.coinGachaBtnFree.activeSelf);
			Play.Tap("ClickCoinGachaRefreshBtn");
			Assert.False(shop.shopGachaView.coinGachaBtnFree.activeSelf);
			// The free refresh starts a timer, and until it runs out each refresh costs a jewel
			// (10 -> 9).
			Assert.True(k.asf.nextCoinGachaTime > k.asf.GetCurrentTime());
			Play.Tap("ClickCoinGachaRefreshBtn");
			Play.Wait(0.3f);
			Assert.Equal(9, k.asf.userJewel);
			Assert.Equal(9, (int)Play.Server.UserRecord("9003")["jewel"]);
			Play.Restart();
			Play.WaitShop();
			Play.Tap("ClickMainGachaBtn");
			// The timer survives a restart of the program, so the free state does not come back.
			Assert.False(shop.shopGachaView.coinGachaBtnFree.activeSelf);
		}

		[Fact]
		public void ClosingTheGachaGoesBackWhereThePlayerCameFrom()
		{
			ShopManager shop = Play.Shop("sno=9004");
			Play.Tap("ReadyNewBtn");
			Play.Tap("ClickShopItemPassGogo");
			Play.Tap("ClickShopItemPassGogo");
			Play.Tap("ClickGachaPopupOKBtn");
			Play.Tap("ClickCloseGachaBtn");
			// Leaving the gacha opened from the item panel's skip offer and leaving it from
			// character select must both end with shopEndState at 9. The second path first passes
			// back through SHOP_SELECT_CHAR.
			Assert.Equal(9, shop.shopEndState);
			Play.Tap("ClickChangeCharBtn");
			Play.Tap("ClickCharSelectGachaBtn");
			Play.Tap("ClickCloseGachaBtn");
			Assert.Equal(ViewState.SHOP_SELECT_CHAR, shop.viewState);
			Play.Tap("ClickCharSelecetCloseBtn");
			Assert.Equal(9, shop.shopEndState);
		}

		/// <summary>
		/// Each row names a prize and the balances it should leave, starting from 5/10000/10/50.
		/// Hearts go 5 + 2 = 7, coins 10000 + 500 = 10500, and points 50 + 20 = 70. For the item
		/// rows, item is the slot in the server's "items" array (-1 for none) and items is the
		/// expected count there.
		/// </summary>
		[Theory]
		[InlineData("P0_Heart2", 7, 10000, 10, 50, -1, 0)]
		[InlineData("P1_Coin500", 5, 10500, 10, 50, -1, 0)]
		[InlineData("P3_Social20", 5, 10000, 10, 70, -1, 0)]
		[InlineData("i05_Bomb_Normal", 5, 10000, 10, 50, 5, 1)]
		[InlineData("i05_Bomb_Triple", 5, 10000, 10, 50, 5, 3)]
		public void APrizeIsGrantedByItsName(string prize, int hearts, int coins, int jewels, int points, int item, int items)
		{
			ShopManager shop = Play.Shop("sno=9005");
			Prize(prize);
			Play.Tap("CoinGachaComplete");
			Play.Wait(0.3f);
			Assert.Equal(new[] { hearts, coins, jewels, points }, new[] { (int)k.asf.userHeart, k.asf.userCoin, k.asf.userJewel, k.asf.userSocialPoint });
			var record = Play.Server.UserRecord("9005");
			Assert.Equal(new[] { hearts, coins, jewels, points }, new[] { (int)record["heart"], (int)record["coin"], (int)record["jewel"], (int)record["social_point"] });
			if (item >= 0) Assert.Equal(items, (int)record["items"][item]);
		}
	}
}
