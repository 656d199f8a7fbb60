using System;
using System.Linq;
using System.Text.Json.Nodes;
using A;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FriendTests
	{
		static JsonObject User(string sno) { return Play.Server.UserRecord(sno); }
		/// <summary>
		/// Gives the mail_type of each mail in the user's server record, in stored order.
		/// </summary>
		static int[] MailTypes(string sno) { return User(sno)["mails"].AsArray().Select(m => (int)m["mail_type"]).ToArray(); }

		/// <summary>
		/// Appends one mail with a fixed create_ts and message. cu carries extra JSON such as a
		/// jewel amount and is empty by default.
		/// </summary>
		static void Mail(string to, int seq, int type, string from, string cu = "")
		{
			Play.Server.EditUser(to, u => u["mails"].AsArray().Add(new JsonObject
			{
				["mail_seq"] = seq, ["mail_type"] = type, ["create_ts"] = 1800000000, ["from_sns_uid"] = from, ["msg"] = "m", ["cu"] = cu, ["msg_gain"] = "",
			}));
		}

		/// <summary>Two members of the stand-in's data: Mina (100002) has played once; the player (100001) is in the shop.</summary>
		static ShopManager TwoUsers()
		{
			// The first start gives 100002 a played record. The sno setting is changed before
			// Play.Restart so the second start runs as 100001.
			Play.Start("sno=100002");
			Play.WaitShop();
			StandIn.Settings.Set("sno", "100001");
			Play.Restart();
			return Play.WaitShop();
		}

		/// <summary>
		/// Mails of type 2, type 3 (3 jewels in cu) and type 12 come from 100002, so the count
		/// shows 3. Accepting the first gives heart 6 and sends 100002 a type 12 mail back. The
		/// next one, now first, gives jewel 13. Accepting all empties the list and leaves the
		/// server at heart 7 and jewel 13 with no mails.
		/// </summary>
		[Fact]
		public void MailsAreListedAcceptedAndRepliedTo()
		{
			ShopManager shop = TwoUsers();
			Mail("100001", 101, 2, "100002");
			Mail("100001", 102, 3, "100002", "{\"jewel\":3}");
			Mail("100001", 103, 12, "100002");
			Play.Tap("ClickDailyLoginOkBtn");
			Play.Wait(0.3f);
			Assert.Equal("3", shop.shopMainMailCountLabel.text);
			Play.Tap("ClickMailBoxBtn");
			Play.Tap("mailDragPanel[0].ClickMain");
			Play.Tap("ClickAcceptMailYesBtn");
			Play.Wait(0.3f);
			Assert.Equal(6, (int)k.asf.userHeart);
			Assert.Equal(new[] { 12 }, MailTypes("100002"));
			Play.Tap("mailDragPanel[0].ClickMain");
			Play.Wait(0.3f);
			Assert.Equal(13, k.asf.userJewel);
			Play.Tap("ClickAcceptAllMail");
			Play.Tap("ClickAcceptMailYesBtn");
			Play.Wait(0.3f);
			Assert.Empty(k.asf.mailList);
			Assert.Equal(new[] { 7, 13 }, new[] { (int)User("100001")["heart"], (int)User("100001")["jewel"] });
			Assert.Empty(MailTypes("100001"));
		}

		/// <summary>
		/// Sending from row 1 opens the popup, sends 100002 a type 2 mail and raises social points
		/// to 51. A second tap on that row opens nothing. With the row's cooldown set 90 minutes
		/// ahead, its text ends in "90 : 00". Tapping row 0 does not open the popup.
		/// </summary>
		[Fact]
		public void AHeartGoesToTheFriendWhoseRowWasTapped()
		{
			ShopManager shop = TwoUsers();
			Mail("100001", 101, 12, "100003");
			Play.Tap("ClickDailyLoginOkBtn");
			Play.Wait(0.3f);
			Play.Tap("OnClickMailSlotBtnCallback", "0", "12");
			Play.Tap("dragPanelFriendRanking[1].ClickMain");
			Assert.True(shop.sendHeartPopupGo.activeSelf);
			Play.Tap("ClickSendHeartOkBtn");
			Play.Wait(0.3f);
			Assert.Equal(new[] { 2 }, MailTypes("100002"));
			Assert.Equal(51, k.asf.userSocialPoint);
			Play.Tap("dragPanelFriendRanking[1].ClickMain");
			Assert.False(shop.sendHeartPopupGo.activeSelf);
			KakaoFriends.Instance.getFriendData(false, 1).sendHeartTimeTick = k.asf.GetCurrentTime().AddMinutes(90).Ticks;
			Play.Tap("dragPanelFriendRanking[1].ClickMain");
			Assert.Equal("Mina 90 : 00", Play.Rows(shop.dragPanelFriendRanking)[1]);
			Play.Tap("dragPanelFriendRanking[0].ClickMain");
			Assert.False(shop.sendHeartPopupGo.activeSelf);
		}

		/// <summary>
		/// Two friends can be asked at first. Asking the first leaves 100002 a type 5 mail, sets
		/// social points to 51 and drops that friend from the list. After a restart only 100003 is
		/// listed, so the request is kept across starts.
		/// </summary>
		[Fact]
		public void AskingAFriendForAHeartLeavesThemARequestAndACooldown()
		{
			ShopManager shop = TwoUsers();
			Play.Tap("ClickRequestHeartBtn");
			Assert.Equal(2, KakaoFriends.Instance.requestHeartFriends.Count);
			Play.Tap("requestHeartDragPanel[0].ClickMain");
			Play.Tap("OnClickRequestHeartOKBtn");
			Play.Wait(0.3f);
			Assert.Equal(new[] { 5 }, MailTypes("100002"));
			Assert.Equal(51, k.asf.userSocialPoint);
			Assert.Single(KakaoFriends.Instance.requestHeartFriends);
			Play.Restart();
			Play.WaitShop();
			Play.Tap("ClickRequestHeartBtn");
			Assert.Equal(new long[] { 100003 }, KakaoFriends.Instance.requestHeartFriends.Select(f => f.sno).ToArray());
		}

		/// <summary>
		/// Inviting the first candidate adds 100 and 1000 coins, giving 11100 on client and server.
		/// It also sets social points to 60, moves the invite event to step 1 and records the
		/// message to k200001. After a restart only 200002 is left to invite.
		/// </summary>
		[Fact]
		public void InvitingAFriendPaysAndReachesTheInviteEventsFirstStep()
		{
			ShopManager shop = Play.Shop("sno=100001");
			Play.Tap("ClickInviteFriendBtn");
			Play.Tap("inviteFriendDragPanel[0].ClickMain");
			Play.Tap("OnClickInviteOKBtn");
			Play.Wait(0.5f);
			Assert.Equal(10000 + 100 + 1000, k.asf.userCoin);
			Assert.Equal(60, k.asf.userSocialPoint);
			Assert.Equal(1, k.asf.inviteEventList[0].step);
			Assert.Equal(11100, (int)User("100001")["coin"]);
			Assert.Contains("k200001: invited by Player", KakaoFriends.Instance.sentMessages);
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(new long[] { 200002 }, KakaoFriends.Instance.inviteFriends.Select(f => f.sno).ToArray());
		}

		/// <summary>
		/// The report for 100002 is made after Play.Start and before WaitShop. Its profile must
		/// show 4200 with a thousands separator and combo 17. The first combination slot shows the
		/// first combineChar entry with _s, and the sprite shows myCharName. The change button is
		/// hidden on a friend's profile, and the score label shows 4200 without a separator.
		/// </summary>
		[Fact]
		public void AFriendsProfileShowsTheirReportedBest()
		{
			Play.Start("sno=100001");
			HSPRanking.Report(100002, 4200, "{\"bestScore\":4200,\"bestCombo\":17,\"combineChar\":\"c050,c010,c020,c030,c040\",\"myCharName\":\"c050\"}");
			ShopManager shop = Play.WaitShop();
			Play.Tap("dragPanelFriendRanking[0].ClickSecond");
			Assert.Equal("Mina", shop.shopProfileView.nicknameLabel.text);
			Assert.Equal("4,200", shop.shopProfileView.bestScoreLabel.text);
			Assert.Equal("17", shop.shopProfileView.bestComboLabel.text);
			Assert.Equal("c050_s", shop.shopProfileView.charCombi[0].spriteName);
			Assert.Equal("c050", shop.shopProfileView.charSprite.spriteName);
			Assert.False(shop.shopProfileView.myCharChangeBtnGo.activeSelf);
			Assert.Equal("4200", shop.shopProfileView.scoreLabel.text);
			Assert.Equal(4200, KakaoFriends.Instance.getFriendData(false, 0).score);
		}

		[Fact]
		public void HeartsComeBackOneAPeriodWhileAwayAndWhilePlaying()
		{
			Play.Start("sno=10");
			Play.Until(() => Application.loadedLevelName == "0815_Shop");
			// heartTime is stored 23 minutes back and the server heart set to 1 before the
			// restart. The asserted 4 hearts, with the next due in about 7 minutes, fit one heart
			// every 10 minutes from that time: hearts come at 23, 13 and 3 minutes ago, giving 1 +
			// 3 = 4, and the next comes at 10 - 3 = 7.
			ObscuredPrefs.SetString(k.asf.userKeyPrefix + "heartTime", (k.asf.GetCurrentTime() - TimeSpan.FromMinutes(23)).Ticks.ToString());
			Play.Server.EditUser("10", u => u["heart"] = 1);
			Play.Restart();
			Play.WaitShop();
			Assert.Equal(4, (int)k.asf.userHeart);
			Assert.InRange((k.asf.nextHeartTime - k.asf.GetCurrentTime()).TotalMinutes, 6.8, 7.1);
			Assert.Equal(4, (int)User("10")["heart"]);
			// Moving nextHeartTime one second ahead and running 1.5 seconds of frames checks the
			// refill during play, with 5 on both client and server.
			k.asf.nextHeartTime = k.asf.GetCurrentTime() + TimeSpan.FromSeconds(1);
			Play.Wait(1.5f);
			Assert.Equal(5, (int)k.asf.userHeart);
			Assert.Equal(5, (int)User("10")["heart"]);
		}
	}
}
