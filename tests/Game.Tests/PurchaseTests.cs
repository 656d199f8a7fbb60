/*
 * Purchase tests. Heart and coin packs are paid with jewels and checked on both client and server.
 * Jewel packs go through billing, where only a paid answer credits anything. A purchase record
 * saved on the device under path plus deliveryKey is credited at the next entry and then removed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PurchaseTests
	{
		/// <summary>
		/// Reads an integer field from the server's record of the given player.
		/// </summary>
		static int Server(string sno, string field) { return (int)Play.Server.UserRecord(sno)[field]; }

		[Fact]
		public void AHeartPackCostsJewelsOnBothSides()
		{
			ShopManager shop = Play.Shop("sno=7001");
			Play.Tap("ClickBuyHeart2Btn");
			Assert.True(shop.buyHeartPopGo.activeSelf);
			Play.Tap("ClickBuyHeartOkBtn");
			Play.Until(() => shop.buyHeartCompletePopGo.activeSelf);
			// The heart pack takes hearts from 5 to 10 and jewels from 10 to 6.
			Assert.Equal(10, (int)A.k.asf.userHeart);
			Assert.Equal("6", shop.shopTopbarView.jewelLabel.text);
			Assert.Equal(10, Server("7001", "heart"));
			Assert.Equal(6, Server("7001", "jewel"));
		}

		[Fact]
		public void ACoinPackCostsItsSalePriceAndTooFewJewelsOffersTheJewelShop()
		{
			ShopManager shop = Play.Shop("sno=7002");
			Play.Tap("ClickBuyCoin1Btn");
			Play.Tap("ClickBuyCoinOkBtn");
			Play.Until(() => shop.buyCoinCompletePopGo.activeSelf);
			Assert.Equal(11000, A.k.asf.userCoin);
			// The coin pack adds 1000 coins for 8 jewels. The 2 jewels left are then too few, so
			// the next tap offers the jewel shop and its OK buys nothing.
			Assert.Equal(2, A.k.asf.userJewel);
			Assert.Equal(11000, Server("7002", "coin"));

			Play.Tap("ClickBuyCoin1Btn");
			Assert.True(shop.moveCoinToJewelPopGo.activeSelf);
			Play.Tap("ClickBuyCoinOkBtn");
			Play.Wait(0.5f);
			Assert.Equal(11000, A.k.asf.userCoin);
			Assert.Equal(2, A.k.asf.userJewel);
		}

		[Fact]
		public void AJewelPackIsCreditedOnlyWhenBillingAnswersPaid()
		{
			ShopManager shop = Play.Shop("sno=7003");
			// The key under which a jewel purchase is recorded on the device until the server has
			// credited it.
			string record = A.k.asf.path + (string)A.k.asf.deliveryKey;
			try
			{
				HSPBilling.PaidAnswerForTests = true;
				Play.Tap("ClickBuyJewel2Btn");
				Play.Wait(0.5f);
				Assert.Equal(10 + 66, A.k.asf.userJewel);
				Assert.Equal(76, Server("7003", "jewel"));
				// After crediting, the record is removed.
				Assert.False(ObscuredPrefs.HasKey(record));
			}
			finally { HSPBilling.PaidAnswerForTests = false; }

			// Without a paid answer, the second purchase leaves both sides at 76.
			Play.Tap("ClickBuyJewel1Btn");
			Play.Wait(0.5f);
			Assert.Equal(76, A.k.asf.userJewel);
			Assert.Equal(76, Server("7003", "jewel"));
		}

		[Fact]
		public void APurchaseSavedBeforeACrashIsCreditedWithItsOwnQuantityAtTheNextEntry()
		{
			Play.Start("sno=7004");
			Play.Until(() => Application.loadedLevelName == "0815_Shop");
			// A record stored as "55,js2" stands for a purchase interrupted before crediting. The
			// next entry credits its own 55 jewels (10 + 55 = 65) and deletes the record.
			ObscuredPrefs.SetString(A.k.asf.path + (string)A.k.asf.deliveryKey, "55,js2");
			Play.Restart();
			Play.WaitShop();
			Play.Wait(0.5f);
			Assert.Equal(10 + 55, A.k.asf.userJewel);
			Assert.Equal(65, Server("7004", "jewel"));
			Assert.False(ObscuredPrefs.HasKey(A.k.asf.path + (string)A.k.asf.deliveryKey));
		}
	}
}
