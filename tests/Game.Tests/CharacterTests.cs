/*
 * Drives the shop by tapping handlers by name and checks character purchase and upgrade, a sale
 * with too few coins, costume buying and wearing, the starting lineup, the profile character,
 * pre-run items and the start of a run. Each test uses its own sno. Results are read from the
 * k.asf fields, the shop's views and the user record in Play.Server. Play.Restart followed by
 * Play.WaitShop checks what survives a new start.
 */
using A;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CharacterTests
	{
		/// <summary>
		/// Buying costs 3000 and the upgrade to level 2 costs 1000, so 10000 coins become 6000. The
		/// server record must show the same 6000 and level 2 for character 5, and the label reads
		/// "Lv.2" with no space.
		/// </summary>
		[Fact]
		public void BuyingThenUpgradingACharacterChargesCoinsOnBothSides()
		{
			ShopManager shop = Play.Shop("sno=8001");
			Play.Tap("ClickMainShopBtn");
			Play.Tap("ClickShopCharKikiBtn");
			Play.Tap("ClickShopCharBuyBtn");
			// The purchase completes over later frames, so the test waits for the level before the
			// second tap, which then upgrades instead of buying.
			Play.Until(() => k.asf.charLevel[5] == 1);
			Play.Tap("ClickShopCharBuyBtn");
			Play.Until(() => k.asf.charLevel[5] == 2);
			Assert.Equal(10000 - 3000 - 1000, k.asf.userCoin);
			Assert.Equal("Lv.2", shop.shopCharView.charLvLabel[5].text);
			var record = Play.Server.UserRecord("8001");
			Assert.Equal(2, (int)record["characters"]["5"]);
			Assert.Equal(6000, (int)record["coin"]);
			Play.NoErrors();
		}

		/// <summary>
		/// With 2000 coins and sale value 20 set on character 5, the first tap opens the no-coin
		/// popup. The second tap and half a second of frames must still leave the character
		/// unbought and the coins at 2000.
		/// </summary>
		[Fact]
		public void ASecondTapOnALockedCharacterOnSaleDoesNotDiscountItAgain()
		{
			ShopManager shop = Play.Shop("sno=8002");
			k.asf.userCoin = 2000;
			k.asf.charSaleValue[5, 0] = 20;
			Play.Tap("ClickMainShopBtn");
			Play.Tap("ClickShopCharKikiBtn");
			Play.Tap("ClickShopCharBuyBtn");
			Assert.True(shop.storePopupView.noCoinGo.activeSelf);
			Play.Tap("ClickShopCharBuyBtn");
			Play.Wait(0.5f);
			Assert.Equal(0, k.asf.charLevel[5]);
			Assert.Equal(2000, k.asf.userCoin);
		}

		/// <summary>
		/// The one buy button steps through three states. The first tap buys costume 1 of character
		/// 0 for 2000 (10000 to 8000). The second wears it (charCostume[0] is 1, sprite c001). The
		/// third takes it off (back to 0). The server still lists c001 among the costumes
		/// afterwards.
		/// </summary>
		[Fact]
		public void ABoughtCostumeIsOwnedAndCanBeWornAndTakenOff()
		{
			ShopManager shop = Play.Shop("sno=8003");
			Play.Tap("ClickShopCostumeTap");
			Play.Tap("ClickCostumeTier0");
			Play.Tap("ClickShopCostumeBuyBtn");
			Play.Until(() => shop.storePopupView.buySuccessGo.activeSelf);
			Assert.Equal(1, k.asf.costumeOwned[0, 1]);
			Assert.Equal(8000, k.asf.userCoin);
			Assert.False(shop.d40ColGo.activeSelf);
			Play.Tap("ClickShopCostumeBuyBtn");
			Assert.Equal(1, k.asf.charCostume[0]);
			Assert.Equal("c001", shop.shopCostumeView.costumeCharList[0].spriteName);
			Play.Tap("ClickShopCostumeBuyBtn");
			Assert.Equal(0, k.asf.charCostume[0]);
			Assert.Contains("c001", Play.Server.UserRecord("8003")["costumes"].ToJsonString());
		}

		/// <summary>
		/// Level 3 is set first so the slot label can be checked, and it reads "Lv. 3" with a
		/// space. Picking slot two and tapping Kiki twice must leave character 5 once, at index 1:
		/// { 0, 5, 2, 3, 4 }. The same array after a restart shows the lineup was stored.
		/// </summary>
		[Fact]
		public void TheLineupChosenIsKeptAndShownWithLevels()
		{
			ShopManager shop = Play.Shop("sno=8004");
			k.asf.charLevel[5] = 3;
			Play.Tap("ReadyNewBtn");
			Play.Tap("ClickChangeCharBtn");
			Play.Tap("ClickStartingBtnTwo");
			Play.Tap("ClickKiki");
			Play.Tap("ClickKiki");
			Play.Tap("ClickCharSelecetCloseBtn");
			Assert.Equal(new[] { 0, 5, 2, 3, 4 }, k.asf.charStartNum);
			Assert.Equal("Lv. 3", shop.shopItemView.startNewLvLabel[1].text);
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(new[] { 0, 5, 2, 3, 4 }, k.asf.charStartNum);
		}

		/// <summary>
		/// Choice "3" must give c030 in three places: the local user's extra data, the prefs under
		/// path plus myCharKey, and the profile sprite. The selection popup must also be closed.
		/// </summary>
		[Fact]
		public void TheProfileCharacterIsChosenAndKept()
		{
			ShopManager shop = Play.Shop("sno=8005");
			Play.Tap("ClickMyCharChangeBtn");
			Play.Tap("ClickMyCharSelect", "3");
			Play.Tap("ClickMyCharOkBtn");
			Assert.Equal("c030", KakaoLocalUser.Instance.extraData.myCharName);
			Assert.Equal("c030", ObscuredPrefs.GetString(k.asf.path + k.asf.myCharKey));
			Assert.Equal("c030", shop.shopProfileView.charSprite.spriteName);
			Assert.False(shop.myCharSelectPopupGo.activeSelf);
		}

		/// <summary>
		/// Stock 1 of item 4 is set before the view opens. Two shield taps equip 2 and cost 800 in
		/// total. Two bomb taps leave 1 equipped and the stock at 0. Two pass taps leave item 9
		/// unequipped and open the draw popup. Closing must refund the 800 and put the stock back
		/// to 1.
		/// </summary>
		[Fact]
		public void PreRunItemsAreBoughtWithCoinsOrStockAndGivenBackOnClose()
		{
			ShopManager shop = Play.Shop("sno=8006");
			k.asf.itemStock[4] = 1;
			Play.Tap("ReadyNewBtn");
			Play.Tap("ClickShopItemShield");
			Play.Tap("ClickShopItemShield");
			Assert.Equal(2, k.asf.mItemEquip[2]);
			Assert.Equal(10000 - 800, k.asf.userCoin);
			Play.Tap("ClickShopItemGogoBomb");
			Play.Tap("ClickShopItemGogoBomb");
			Assert.Equal(1, k.asf.mItemEquip[4]);
			Assert.Equal(0, k.asf.itemStock[4]);
			Play.Tap("ClickShopItemPassGogo");
			Play.Tap("ClickShopItemPassGogo");
			Assert.Equal(0, k.asf.mItemEquip[9]);
			Assert.True(shop.shopItemView.drawPopupGo.activeSelf);
			Play.Tap("ClickCloseShopItemView");
			Assert.Equal(10000, k.asf.userCoin);
			Assert.Equal(1, k.asf.itemStock[4]);
		}

		/// <summary>
		/// The server is edited to 2 of item 4, then restarted so the client starts with that
		/// stock. After the taps and start, the heart drops to 4 at once and HeartEffect is sent.
		/// Once onUseBuyItem is set, the server must show heart 4, 9200 coins and 2 - 1 = 1 of item
		/// 4. The RoutineHeartMove tap then leads on to MainGame.
		/// </summary>
		[Fact]
		public void StartingARunSpendsAHeartAndItsItemsOnTheServerAndLoadsTheRunScene()
		{
			Play.Shop("sno=8007");
			Play.Server.EditUser("8007", u => u["items"][4] = 2);
			Play.Restart();
			ShopManager shop = Play.WaitShop();
			Play.Tap("ReadyNewBtn");
			foreach (string item in new[] { "ClickShopItemShield", "ClickShopItemShield", "ClickShopItemGogoBomb", "ClickShopItemGogoBomb" }) Play.Tap(item);
			Play.Tap("ClickGameStartBtn");
			Assert.Equal(4, (int)k.asf.userHeart);
			Assert.Contains("HeartEffect", shop.shopItemHeartPlayMaker.Fsm.events);
			Play.Until(() => shop.onUseBuyItem);
			var record = Play.Server.UserRecord("8007");
			Assert.Equal(new[] { 4, 10000 - 800, 1 }, new[] { (int)record["heart"], (int)record["coin"], (int)record["items"][4] });
			Play.Tap("RoutineHeartMove");
			Play.Until(() => Application.loadedLevelName == "MainGame");
		}
	}
}
