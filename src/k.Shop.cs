using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

namespace A
{
	/// <summary>
	/// The shop's part of A.k.asf: the shop's own tables and state, and the second names the jewel
	/// purchases read for values kept elsewhere.
	/// </summary>
	public partial class k
	{
		// ---------------------------------------------------------------- second names the jewel purchases read
		public int JewelCount { get { return userJewel; } set { userJewel = value; } }
		public int jewelCount { get { return userJewel; } set { userJewel = value; } }
		public int[] SaleRates { get { return packSalePercent; } }
		public string path { get { return userKeyPrefix; } }

		// ---------------------------------------------------------------- characters
		public int[] charColorGroup = { 0, 1, 2, 3, 4, 0, 1, 2, 3, 4, 0, 1, 2, 3, 4, 0, 1, 2, 0, 0 };
		public int[] charHideState = new int[20];		// 2 = hidden until owned
		public int[] charCostume = new int[18];			// equipped costume tier of each character
		public int[] charStartNum = { 0, 1, 2, 3, 4 };	// the five characters a run starts with
		public int[] charNextPrice = { 0, 0, 0, 0, 0, 3000, 8000, 12000, 20, 15000, 25, 20000, 30, 40, 30000, 50, 40000, 60, 0, 0 };
		public int[] charNextJewel = { 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 0, 1, 0, 0, 1, 0, 1, 0, 1, 1 };	// 1 = coins, 0 = jewels
		public int[,] skillPrice = Table(20, 11, (c, lv) => lv < 2 ? 0 : 500 * lv);		// coins to reach a level
		public int[,] skillStack = Table(20, 11, (c, lv) => lv == 0 ? 0 : 1 + lv / 3);	// skill uses a run at a level
		// 0 not for sale, 1 for sale, 2 hidden: tier 1 of every character with a costume, tier 2 of the first five
		public int[,] costumeStatus = Table(20, 5, (c, t) => t == 1 && c < 18 && c != 8 && c != 12 && c != 16 || t == 2 && c < 5 ? 1 : 0);
		public int[,] costumePrice = Table(20, 5, (c, t) => t == 1 ? 2000 : 5);
		public int[,] costumePriceType = Table(20, 5, (c, t) => t == 1 ? 1 : 0);	// 0 jewels, 1 coins

		static int[,] Table(int rows, int columns, Func<int, int, int> value)
		{
			int[,] table = new int[rows, columns];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < columns; c++)
					table[r, c] = value(r, c);
			return table;
		}
		public ObscuredString defaultProfileChar = "c040";	// profile character when none is chosen
		public string myCharKey = "myChar";
		public string saveDataURL = "PR_save_";
		public int HeroNum { get { int n = 0; for (int i = 0; i < charName.Length; i++) if (charLevel[i] > 0) n++; return n; } }
		public int MaxHeroNum = 5;
		public int MinHeroNumForGachaLock = 0;
		public int MinHeroNumForShopLock = 0;

		// ---------------------------------------------------------------- items and stores
		public string[] itemName = { "Item_Together", "Item_Fever", "Item_Shield", "Item_Skill", "Item_Bomb", "Item_GogoRun", "Item_Time", "Item_Paint", "Item_MoreTime", "Item_PassGogo" };
		public int[] mItemEquip = new int[10];	// 0 off, 1 from stock, 2 bought with coins
		public int[] mPrice = { 500, 800, 1000, 1200, 0, 0, 0, 0, 0, 0 };
		public int[] mPurType = { 1, 1, 1, 1, 0, 0, 0, 0, 0, 0 };
		public int[] COIN_BUY_QTY = { 1000, 5500, 12000, 25000, 65000 };
		public int[] COIN_BUY_COST = { 10, 50, 100, 200, 500 };
		public int[] HEART_BUY_QTY = { 1, 5, 12, 25 };
		public int[] HEART_BUY_COST = { 1, 4, 9, 18 };
		public int[] JEWEL_BUY_QTY = { 10, 55, 120, 250, 650 };
		public ObscuredString deliveryKey = "jewelDelivery";
		public bool isLabServer;
		public bool OnRequestComplete = true;
		public long deliveryItemId;
		public long deliveryTransactionId;
		public int FAST_STAGE = 3;
		public int GACHA_OPEN_STAGE = 0;
		public int SHOP_OPEN_STAGE = 0;
		public bool m_tutoDefault;
		public int m_tutoStage = 1;
		public int mPanelShopNum;
		public int m_Mode;
		public bool m_breakState;
		public int m_breakDist;
		public int mOutItemTime;
		public bool m_itemUseToy;
		public List<object> cheatBreakCnt = new List<object>();

		// ---------------------------------------------------------------- timers and keys
		public DateTime nextHeartTime;
		public TimeSpan heartInterval = new TimeSpan(0, 10, 0);	// one heart every ten minutes
		public TimeSpan coinGachaInterval = new TimeSpan(6, 0, 0);
		public TimeSpan socialGachaInterval = new TimeSpan(6, 0, 0);
		public TimeSpan sendHeartInterval = new TimeSpan(1, 0, 0);		// per friend
		public TimeSpan requestHeartInterval = new TimeSpan(1, 0, 0);	// per friend
		public TimeSpan maxAwayTime = new TimeSpan(0, 10, 0);			// away longer than this: log in again
		public TimeSpan FRIEND_INVITE_TIME = new TimeSpan(24, 0, 0);
		public TimeSpan profileNoVisitInterval = new TimeSpan(24, 0, 0);
		public DateTime nextCoinGachaTime;
		public DateTime nextSocialGachaTime;
		public DateTime mailBoxOpenTime;
		public bool isAway;
		public long awayStartTicks;									// when it went away
		public bool bgmOn = true, effectOn = true, pushOn = true;	// music, effects, push messages
		public ObscuredString bgmKey = "bgm", effectKey = "effect", pushKey = "push";
		public bool isTutorialAgain;
		public string sendHeartKey = "sendHeart", requestHeartKey = "requestHeart", giftOffSprite = "Btn_Gift_Off", rejectHeartKey = "rejectHeart", inviteCountKey = "inviteCount";
		public string mailKey = "mail", mailSeqKey = "mailSeq", recommendKey = "recommend";
		public string KEYNOTICERECOMMENDED = "recommendNotice";
		public string KEYUSERNUM = "userNum";
		public string KEYOVERTUTORIALSKIP = "overTutorialSkip";
		public string PREF_GO_GUEST_STEP = "goGuestStep";
		public string m_UserDataKey { get { return KakaoLocalUser.Instance.sno + "achieve"; } }
		public string m_UserID { get { return KakaoLocalUser.Instance.sno.ToString(); } }
		public bool m_localLogin;
		public bool requestHeartListDirty = true;

		// ---------------------------------------------------------------- mail, friends, events
		public List<MailInfo> mailList = new List<MailInfo>();
		public int lastMailSeq;
		public Dictionary<string, KakaoFriends.Friend> friendsBySno = new Dictionary<string, KakaoFriends.Friend>();
		public List<object> rankDataList = new List<object>();
		public List<object> friendRankDataList = new List<object>();
		public List<object> serverScoreMail = new List<object>();
		public int inviteSendCount;		// invites toward the current invite-event step
		public int recommendRewarded;	// review: 1 went to the store, 2 rewarded
		public int recommendNoticeSeq;	// review notice already answered
		public int reviewCoinValue = 1000;
		public int goGuestStep = -1;
		public ShopManager shopManager;

		// ---------------------------------------------------------------- result of a run
		public bool waitingCallback;
		public bool ingamePauseRetry;
		public bool ingamePauseMainmenu;
		public int resultScore, resultBonusScore, resultCoin, resultExtraReward, resultBaseExp, resultBonusExp;
		public float scoreAdd { get { return resultBonusScore; } }
		public float coinAdd { get { return resultCoin + resultExtraReward; } }
		public float expAdd { get { return resultBaseExp + resultBonusExp; } }
		public int levelBonus, distance, maxCombo, missionCoin;
		public int newBestScore { get { return resultScore + resultBonusScore; } }
		public bool recordWithKakaoFlag;	// the run made a new best score
		public List<object> isMissionClear = new List<object>();
		public float resultCountCalc = 0.05f;
		public int resultReverseFlag;
		public int gameModeIndex;
		public int reverseBestScore = -1;
		public int reverseRanking;
		public bool reverseRankAnimationFlag = true;
		public bool levelUpFlag;
		public bool serverGetLevelUp;
		public int[] levelBonusRates = Table(1, 21, (r, lv) => lv * 10).Cast<int>().ToArray();	// level bonus, tenths of a percent
		public int levelUpCoin = 1000, levelUpJewel = 1;
		public int playedGameIndex, tutorialSkipIndex, condition7to4, condition9to0, overTutorialSkip;

		// ---------------------------------------------------------------- missions
		public bool missionEnabled = true;
		public int missionIndex, missionCount, MissionMaxCount = 3, missionMax, LastMissionReward = 500;
		public float myMissionValue;
		public int[,] MissionTable = { { 1, 2 }, { 2, 2 }, { 3, 2 }, { 1, 100000 } };	// kind (1 score, 2 combo, 3 distance), factor of the best (the last: the target)
		public float MyScore, PlayCount, MyCombo, BestChasingDistance;
		public DateTime nextMissionTime;
		public int RESET_MISSION_HOUR = 4, RESET_MISSION_MINUTE;
		public bool onMissionToday;
		public bool isDevMode;

		// ---------------------------------------------------------------- tutorial
		public bool isTutorialMode;	// until the tutorial's reward is in
		public int tutorialStep;	// 0 = the tutorial run is due, 1 = it is done
		/// <summary>The tutorial's reward has been paid (kept on this device); the tutorial mode ends with it.</summary>
		public bool OnGetTutoReward
		{
			get { return ObscuredPrefs.GetBool(userKeyPrefix + "tutoReward"); }
			set { ObscuredPrefs.SetBool(userKeyPrefix + "tutoReward", value); if (value) isTutorialMode = false; }
		}
		public int tutoRewardCoin = 3000;
		public int ShopTutorial;
		public string ShopTutorialKey = "shopTutorial";
		public int[] TutorialSteps = new int[5];
		public string PlusTutoKey = "plusTuto";
		public int PlusTutoCoin;

		// ---------------------------------------------------------------- achievements
		public List<AchieveInfo> mAchieveInfoList = new List<AchieveInfo>();
		public List<AchieveInfo> mOpenAchieveList = new List<AchieveInfo>();
		public int[] mAchieveMaxValue = { 5, 50, 500, 100, 1000, 10000, 3, 3, 3, 3, 3, 3, 3, 10, 100, 1000, 10, 10 };
		public string[] mAchieveMent = {
			"Run 5 km in total", "Run 50 km in total", "Run 500 km in total",
			"Make 100 combos in total", "Make 1,000 combos in total", "Make 10,000 combos in total",
			"Own 3 yellow characters", "Own 3 pink characters", "Own 3 blue characters", "Own 3 green characters", "Own 3 purple characters",
			"Own 3 costumes of the first line", "Own 3 costumes of the second line",
			"Play 10 games", "Play 100 games", "Play 1,000 games",
			"Draw 10 social gachas", "Draw 10 coin gachas" };
		public int mAchieveReward = 5;
		public string mAchieveRewardMent = "Achievement reward:";
		public int daily_achieve_goal_seq = -1;

		// ---------------------------------------------------------------- checks and loading

		/// <summary>False while the sign-in service refuses the game (maintenance, update, blocked).</summary>
		public bool rd()
		{
			return HSPCore.GetInstance().GetServiceProperties().GetLaunchingState() == HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateSuccess;
		}

		/// <summary>True once the game server's data for this player is in.</summary>
		public bool GetDataComplete()
		{
			return loginUserType == eLoginUserType.Server && GameMaster.Instance.onLoginGameServer;
		}

		/// <summary>The player's data is missing: log in again through the Loading scene.</summary>
		public void OnCompleteLoad(int nextView)
		{
			Application.LoadLevel("Loading");
		}

		public IEnumerator OnStartData()
		{
			while (!GetDataComplete())
				yield return null;
		}

		// ---------------------------------------------------------------- days

		/// <summary>Today, on the server's clock (the day starts at midnight).</summary>
		public DateTime GetNowServertDate() { return GetCurrentTime().Date; }

		/// <summary>The day change before today's: a daily reward taken before it broke the streak.</summary>
		public DateTime GetServerHourDateChange() { return GetNowServertDate().AddDays(-1); }

		public DateTime GetDailyEventTime() { return GetNowServertDate(); }

		// ---------------------------------------------------------------- saving

		/// <summary>Keeps the hearts and the heart timer on this device.</summary>
		public void SaveUserInfo()
		{
			ObscuredPrefs.SetInt(userKeyPrefix + "heart", (int)userHeart);
			ObscuredPrefs.SetString(userKeyPrefix + "heartTime", nextHeartTime.Ticks.ToString());
		}

		/// <summary>A new mission: a random kind, no progress, and its target from the player's best.</summary>
		public void ResetMissionIndex()
		{
			missionIndex = UnityEngine.Random.Range(0, MissionTable.GetLength(0));
			myMissionValue = 0;
			int kind = MissionTable[missionIndex, 0], factor = MissionTable[missionIndex, 1];
			KakaoExtraData best = KakaoLocalUser.Instance.extraData;
			if (missionIndex == MissionTable.GetLength(0) - 1) missionMax = factor;
			else missionMax = (kind == 1 ? best.bestScore : kind == 2 ? best.bestCombo : best.bestDistance) * factor;
			EMSave();
		}

		/// <summary>Keeps the mission state on this device.</summary>
		public void EMSave()
		{
			ObscuredPrefs.SetInt(userKeyPrefix + "missionIndex", missionIndex);
			ObscuredPrefs.SetInt(userKeyPrefix + "myMissionValue", (int)myMissionValue);
			ObscuredPrefs.SetInt(userKeyPrefix + "missionMax", missionMax);
			ObscuredPrefs.SetInt(userKeyPrefix + "missionCount", missionCount);
			ObscuredPrefs.SetString("nextMissionTime", nextMissionTime.Ticks.ToString());
		}

		/// <summary>Tells the game server the run's result: score, combo, distance, exp, coins and the lineup.</summary>
		public void EndGameReport()
		{
			GameMaster.Instance.RequestWriteScore(KakaoLocalUser.Instance.extraData.combineChar, resultScore + (int)scoreAdd, maxCombo, distance, gameModeIndex,
				(int)expAdd, (int)coinAdd, recordWithKakaoFlag, KakaoFriends.Instance.appFriends.Count, userLevel, userLevel, net => OutputText("callWriteScore : " + net.isSuccess));
		}

		// ---------------------------------------------------------------- achievements on entry

		/// <summary>Finds an achievement ready to claim: daily_achieve_goal_seq is its 1-based number, or -1.</summary>
		public IEnumerator CheckDailyAchieveGoal()
		{
			daily_achieve_goal_seq = mAchieveInfoList.FindIndex(a => a.complete == (int)ACHIEVE_STATE.GET);
			if (daily_achieve_goal_seq >= 0) daily_achieve_goal_seq++;
			yield break;
		}

		/// <summary>Keeps only owned characters in the lineup.</summary>
		public IEnumerator CheckBearEquipSkill()
		{
			for (int i = 0; i < charStartNum.Length; i++)
				if (charLevel[charStartNum[i]] <= 0) charStartNum[i] = i;
			yield break;
		}

		/// <summary>Claims achievement seq's reward from the game server and waits for the answer.</summary>
		public IEnumerator CheckMemberAchieveReward(int seq, TorretiaNetManager.Callback cb)
		{
			bool answered = false;
			GameMaster.Instance.RequestReward2((int)RECIEVED_REWARD_TYPE.GET_ACHEIVE, "{\"jewel\":" + mAchieveReward + "}", seq, net => { answered = true; cb(net); });
			while (!answered)
				yield return null;
		}
	}
}

/// <summary>One achievement's progress: complete is ACHIEVE_STATE.ING while counting, GET when it can be claimed, 1 once claimed.</summary>
public class AchieveInfo
{
	public int index;
	public int currValue;
	public int complete = (int)ACHIEVE_STATE.ING;
}
