/*
 * Checks the chain of popups on entering the shop: invite notice, notices, login gift, daily login
 * and review vote. It also checks the rewards behind them: the daily login streak by the date of
 * the last claim, an achievement, a mission paid after a run, the daily mission reset and the
 * review reward. Server records are edited before Play.Restart to set up a past state. They are
 * read afterwards to check that a reward was paid exactly once.
 */
using System;
using System.Text.Json.Nodes;
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EventTests
	{
		/// <summary>Closes the invite notice and the notices (muting the first one, or not), up to the login event's popup.</summary>
		static void CloseNotices(ShopManager shop, bool muteFirst)
		{
			Play.Tap("ClickCloseInviteNoticeBtn");
			if (muteFirst) Example.Host.Toggle("noticeCheckSprite[0]");
			// noticeList.Count is read again on each pass, giving one close tap per entry.
			for (int i = 0; i < k.asf.noticeList.Count; i++) Play.Tap("ClickCloseNoticeBtn");
			// A second of frames lets the next popup in the chain open before the caller goes on.
			Play.Wait(1f);
		}

		/// <summary>
		/// A first entry must show, in order, the invite notice, the login gift message, the daily
		/// login popup and then the vote panel, with 10800 coins on both client and server. After a
		/// restart on the same day, four notices remain, the daily login popup stays closed and
		/// coins stay at 10800, so nothing is paid twice.
		/// </summary>
		[Fact]
		public void TheFreshEntryChainRunsFromTheNoticesToTheMailBadge()
		{
			ShopManager shop = Play.Shop("sno=9101");
			Assert.True(shop.inviteNoticePanelGo.activeSelf);
			CloseNotices(shop, true);
			Assert.DoesNotContain(shop.noticePanelGo, p => p.activeSelf);
			Assert.False(shop.inviteNoticePanelGo.activeSelf);
			Assert.Equal("Welcome back! Here is a login gift.\n+300 Coin\n+10 SocialPoint", shop.shopMissionCongratLabel[0].text);
			Play.Tap("ClickMissionOKBtn");
			Play.Wait(2f);
			Assert.True(shop.dailyLoginPopupGo.activeSelf);
			Assert.Equal(10800, k.asf.userCoin);
			Play.Tap("ClickMissionOKBtn");
			Play.Tap("ClickDailyLoginOkBtn");
			Play.Wait(0.5f);
			Assert.False(shop.dailyLoginPopupGo.activeSelf);
			Assert.True(shop.votePanelGo.activeSelf);
			Assert.Equal(10800, (int)Play.Server.UserRecord("9101")["coin"]);

			Play.Restart();
			shop = Play.WaitShop();
			Assert.Equal(4, k.asf.noticeList.Count);
			CloseNotices(shop, false);
			Play.Wait(2f);
			Assert.False(shop.dailyLoginPopupGo.activeSelf);
			Assert.True(shop.votePanelGo.activeSelf);
			Assert.Equal(10800, k.asf.userCoin);
		}

		/// <summary>
		/// Notice 3 on the server holds the step reached, and in extra the ticks of the last claim,
		/// daysAgo days from now. With no record, day 1 is shown. A claim yesterday at step 3 gives
		/// day 4. Yesterday at step 7 starts over at day 1. Three days ago gives day 1. A claim
		/// today gives no popup. When a popup shows, the server step must equal that day.
		/// </summary>
		[Theory]
		[InlineData(-1, 0, 1)]
		[InlineData(-1, 3, 4)]
		[InlineData(-1, 7, 1)]
		[InlineData(-3, 3, 1)]
		[InlineData(0, 3, 0)]
		public void TheDailyRewardIsDueByTheDayOfTheLastClaim(int daysAgo, int step, int dayShown)
		{
			Play.Start("sno=9102");
			Play.Until(() => Application.loadedLevelName == "0815_Shop");
			if (step > 0)
				Play.Server.EditUser("9102", u => u["notices"]["3"] = new JsonObject { ["step"] = step, ["extra"] = DateTime.UtcNow.AddDays(daysAgo).Ticks.ToString(), ["claimed"] = false });
			Play.Restart();
			ShopManager shop = Play.WaitShop();
			CloseNotices(shop, false);
			Play.Tap("ClickMissionOKBtn");
			Play.Wait(2f);
			Assert.Equal(dayShown > 0, shop.dailyLoginPopupGo.activeSelf);
			if (dayShown > 0)
				Assert.Equal(dayShown, (int)Play.Server.UserRecord("9102")["notices"]["3"]["step"]);
		}

		/// <summary>
		/// Row 16 is reached through its third button and a social gacha paid with 100 points,
		/// whose result is forced to P1_Coin1; this must mark the achievement GET. Claiming through
		/// the second button then pays 15 jewels on client and server and sets complete to 1, which
		/// survives a restart.
		/// </summary>
		[Fact]
		public void AnAchievementIsClaimedOnceForItsJewels()
		{
			ShopManager shop = Play.Shop("sno=9103");
			Play.Tap("ClickAchieveBtn");
			Play.Tap("achieveDragPanel[16].ClickThird");
			k.asf.userSocialPoint = 100;
			Play.Tap("ClickSocialGachaBtn");
			Play.Wait(0.3f);
			PlayMakerGlobals.Instance.Variables.GetFsmString("gachaItemName").Value = "P1_Coin1";
			Play.Tap("SocialGachaComplete");
			Assert.Equal((int)ACHIEVE_STATE.GET, k.asf.mAchieveInfoList[16].complete);
			Play.Tap("ClickAchieveBtn");
			Play.Tap("achieveDragPanel[16].ClickSecond");
			Play.Wait(0.3f);
			Assert.Equal(15, k.asf.userJewel);
			Assert.Equal(1, k.asf.mAchieveInfoList[16].complete);
			Assert.Equal(15, (int)Play.Server.UserRecord("9103")["jewel"]);
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(1, k.asf.mAchieveInfoList[16].complete);
		}

		/// <summary>
		/// Mission 0 with goal 100 and score 150 is set with waitingCallback, then the shop scene
		/// is loaded again as after a run. The mission must end (index -1) with 10500 coins on the
		/// server. Two later taps on the mission button must change neither the client coins nor
		/// the server's.
		/// </summary>
		[Fact]
		public void AMissionCompletedByARunPaysOnceHoweverOftenItIsShown()
		{
			ShopManager shop = Play.Shop("sno=9104");
			k.asf.missionIndex = 0;
			k.asf.missionMax = 100;
			k.asf.myMissionValue = 0;
			k.asf.MyScore = 150;
			k.asf.waitingCallback = true;
			Application.LoadLevel("0815_Shop");
			Play.Wait(2f);
			Assert.Equal(-1, k.asf.missionIndex);
			int coins = k.asf.userCoin;
			Assert.Equal(10500, (int)Play.Server.UserRecord("9104")["coin"]);
			Play.Tap("ClickMainMissionBtn");
			Play.Tap("ClickMainMissionBtn");
			Play.Wait(0.3f);
			Assert.Equal(coins, k.asf.userCoin);
			Assert.Equal(10500, (int)Play.Server.UserRecord("9104")["coin"]);
		}

		/// <summary>
		/// With nextMissionTime a minute in the past, the tap must pick a mission index from 0 to 3
		/// with progress 0. It must also move nextMissionTime ahead to RESET_MISSION_HOUR. A second
		/// tap keeps the same mission.
		/// </summary>
		[Fact]
		public void WhenTheResetTimePassesANewMissionStartsAndTheNextResetIsTomorrow()
		{
			ShopManager shop = Play.Shop("sno=9105");
			// The reset hour has passed this day, but not its minute within the current hour.
			k.asf.RESET_MISSION_HOUR = System.Math.Max(k.asf.GetCurrentTime().Hour - 1, 0);
			k.asf.RESET_MISSION_MINUTE = 59;
			k.asf.missionIndex = -2;
			k.asf.nextMissionTime = k.asf.GetCurrentTime().AddMinutes(-1);
			Play.Tap("ClickMainMissionBtn");
			Assert.InRange(k.asf.missionIndex, 0, 3);
			Assert.Equal(0, k.asf.myMissionValue);
			Assert.True(k.asf.nextMissionTime > k.asf.GetCurrentTime());
			Assert.Equal(k.asf.RESET_MISSION_HOUR, k.asf.nextMissionTime.Hour);
			int mission = k.asf.missionIndex;
			Play.Tap("ClickMainMissionBtn");
			Assert.Equal(mission, k.asf.missionIndex);
		}

		/// <summary>
		/// Notice events are cleared so no popup is in front of the vote panel. Voting yes opens
		/// the store page and takes the server to 11000 coins. Two rounds of losing and regaining
		/// focus must each leave the client at 11000, so coming back pays nothing more.
		/// </summary>
		[Fact]
		public void TheReviewRewardIsPaidOnceWhenThePlayerComesBack()
		{
			ShopManager shop = Play.Shop("sno=9106");
			k.asf.noticeEventList.Clear();
			Play.Tap("ClickVoteYesBtn");
			Assert.Equal("https://play.google.com/store/apps/details?id=com.example.puzzlerun", Application.lastOpenedURL);
			Play.Wait(0.3f);
			Assert.Equal(11000, (int)Play.Server.UserRecord("9106")["coin"]);
			Engine.Focus(false);
			Engine.Focus(true);
			Assert.Equal(11000, k.asf.userCoin);
			Engine.Focus(false);
			Engine.Focus(true);
			Assert.Equal(11000, k.asf.userCoin);
		}
	}
}
