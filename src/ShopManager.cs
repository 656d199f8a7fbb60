/*
 * Sets up the shop scene's main controller: it holds the inspector references for panels, popups
 * and labels, plus tables of display text indexed by character and item. On Start it caches
 * A.k.asf, registers DuplicatedLogin as that object's login error handler and runs
 * InitShopManager. InitShopManager makes sure the BGM and pool singletons exist, then takes one of
 * two paths. When coming back from a game it goes to the retry, main-menu or result flow. On a
 * fresh entry it runs a chain: guest reward, invite notice, regular notices, login events, then
 * the daily checks. Server reward callbacks update the coin totals and the top bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShopManager : MonoBehaviour {	
	public bool englishFont = true;
	public bool newSelecetPanel = true;
	public bool shopUI_Test = false;
	public bool needNotTuto_Test = true;
	public string nextSceneName = "MainGame";
	public bool waitServerLogin = true;
	public bool resultPanelStart_Test = true;
	public bool needReset_Test = false;
	public bool hspServer_Test = true;
	
	public bool shopTest = true;
	public bool showChar = false;
	public bool showItem = false;
	
	public bool isSound = false;
	public bool tutoLv_Test = false;
	/// <summary>
	/// Only the English forms of the per-character text tables below need matching lengths;
	/// descTitleNameEng, charSkillMentEng and charSkillEffectMentEng each hold 18 entries in the
	/// same character order.
	/// </summary>
	private string tutoSceneName = "Tutorial";
	public int itemTutoBonusShield = 5;
	private int itemTutoItemNum = 5;
	public int tutoIndex_Test = 0;
	
	public UIPanel sendGiftPopupPanel;
	public UIPanel userInfoPopupPanel;
	public UIPanel inviteFriendsPopupPanel;
	public Transform bgmPrefab;
	public Transform poolPrefab;

	private SpawnPools spawnPools;
	
	private BgmManager bgmManager;
	/// <summary>
	/// Assigned in Start before InitShopManager runs; InitShopManager writes this manager into it,
	/// so nothing here may touch it earlier.
	/// </summary>
	private A.k dataInstance;
	private int maxLv = 10;
	private int itemMax = 8;
	
	public ViewState prevState = ViewState.MAIN; 
	public ViewState viewState = ViewState.MAIN;        		// 현재 상점화면의 상태값 저장하는 변수(메인/캐릭터/아이템/렌트/캐릭터뽑기/렌트뽑기/gotcha result/gacha result 상태)
	public SHOPSUB_STATE shopSubState = SHOPSUB_STATE.CHAR;	// 상점 아이템 타입별 페이징 처리용
	public int shopEndState = -1;								// 게임 끝났을 때 선택된 캐릭 remember
	public int shopCostumeTier = -1;

	public GameObject resetBtnGo;
	public GameObject quitPopupGo;

	public GameObject d5FogPanelGo;	// for CharSelectPopup
	public GameObject d10FogGo;		// only shopMission/Help/Option btn
	public GameObject d25FogGo;		// all btn
	public GameObject d30FogGo;		// sellJewelPopup/loginAsking/DailyLoginPopup
	public GameObject d30ColGo;		// shopMissionCongratGo
	public GameObject d35FogGo;		// ingameMenu:resultview/inviteFriend
	/// <summary>
	/// Besides its uses in this class, DuplicatedLogin turns this on for code 2 and off for codes 1
	/// and 3, so server activity can block input across the whole shop.
	/// </summary>
	public GameObject d55LoadingFogGo;	// all
	public GameObject d40ColGo;		// ingameMenu

	/// <summary>
	/// The notice popup owns only these two slots and reuses them in turn (notice index modulo 2),
	/// so noticeTexture and noticeCheckSprite must have the same length as this array.
	/// </summary>
	public GameObject[] noticePanelGo = new GameObject[2];
	public UITexture[] noticeTexture = new UITexture[2];
	public UISprite[] noticeCheckSprite = new UISprite[2];
	public GameObject inviteNoticePanelGo;
	public UITexture inviteNoticeTexture;
	public UISprite inviteNoticeCheckSprite;

	public GameObject shopMainPanelGo;
	public GameObject votePanelGo;
	public UILabel votePopupLabel;
	public GameObject shopMainMailCountGo;
	public UILabel shopMainMailCountLabel;
	public GameObject sendHeartPopupGo;
	public UILabel shopMainHeartTime;
	public GameObject[] shopMainHeartGo;
	public UILabel shopMainSocialPointLabel;
	public UISlider shopMissionSlider;
	public UILabel shopMissionLabel;
	public GameObject shopInBtnGo;
	public GameObject shopLockBtnGo;
	public GameObject gachaInBtnGo;
	public GameObject gachaLockBtnGo;

	public GameObject facebookLoginGo;
	public GameObject inviteEventBubbleGo;
	public PlayMakerFSM achieveRewardCountFSM;

	public GameObject dailyLoginPopupGo;
	public UIButton dailyLoginOkBtnGo;
	public GameObject[] dailyLoginGo;
	public GameObject[] dailyLoginCompleteGo;
	public UISprite[] dailyLoginRewardSprite;
	public UILabel[] dailyLoginRewardLabel;
	public GameObject[] shopMissionCongratGo;	// daily/mission
	public UILabel[] shopMissionCongratLabel;
	public GameObject shopMissionGo;
	public UILabel shopMissionPopupLabel;
	public GameObject shopMissionCheatBtnGo;

	public ShopInviteView inviteView;
	public GameObject inviteFriendGo;
	public UISprite[] inviteRewardSprite;
	public UILabel[] inviteRewardQtyLabel;
	public UILabel[] inviteRewardNumLabel;
	/// <summary>
	/// Fixed at three entries; code that fills it by reward index must stay below 3.
	/// </summary>
	public GameObject[] inviteRewardGotGo = new GameObject[3];	// popup

	public ShopProfileView shopProfileView;
	public ShopTopbarView shopTopbarView;

	public ResultView resultView;
	public GameObject resultBestScorePanelGo;
	public UILabel resultBestScoreLabel;
	public GameObject resultFBpopupGo;
	public GameObject resultBestAlarmGo;
	public UIButton bestShareBtn;

	public ReverseView reverseView;
	public LevelUpView levelupView;
	public ShopGachaView shopGachaView;
	public Color noCountColor;

	public StorePopupView storePopupView;

	public ShopCharView shopCharView;
	public UILabel[] charLvLabelTuto2;	// 튜토리얼 단계2
		
	public ShopCostumeView shopCostumeView;

	public ShopItemView shopItemView;
	public PlayMakerFSM shopItemHeartPlayMaker;
	public UILabel shopItemHeartTime;
	public UISprite[] shopItemHeartGo;

	public ShopSeleectView shopSeleectView;

	public GameObject[] tutoPanelGo;	// Tutorial Step2 : 0=charTab 1=charSprite, 2=charOutline 3=itemTab 4=itemSprite 5=itemOutline
	public PlayMakerFSM panelMover;
	public PlayMakerFSM shopBtnMgrPlayMaker;

	// OPTION
	public UISprite optionBgmSprite;
	public UISprite optionSoundEffectSprite;
	public UISprite optionNotifySprite;
	public UISprite optionRejectSprite;
	public GameObject optionFbLoginBtnGo;
	public GameObject optionFbLogoutBtnGo;
	public UILabel optionUserIdLabel;
	public GameObject optionInfoPopupGo;
	public UILabel optionInfoPupupLabel;
	private string[] priceUnitMark = new string[] {"!J", "!G"};	// 0=cash 1=coin
	
	private int coinGachaPrice = 2000;
	private int socialGachaPrice = 20;
	private int gogoBuyGold = 2000;
	private int useGold = 0;
	private int useLv = 1;
	
	public String descTitleNameLock = "잠금 풀기";
	public String[] descTitleName = {"토토", "무무", "루루", "포포", "두두", "키키", "페페", "멜론", "뀨뀨", "우파", "뿌잉", "뿌뿌", "멜론", "슈슈", "니나"};
	private string[] descTitleNameEng = {"Happy", "Pullie", "Tiki", "Sammie", "Dodo", "Macky", "Pepe", "Toady", "Cookie", "Pinky", "Boing", "Kobe", "Melon", "Shushu", "Nina", "Hodi", "Leon", "Delphy"};
	public String[] descTitleCostumeName = {"엘리스 토토", "댄서 무무", "해적 루루", "뼈다귀 포포", "유령 두두"};
	public String[] itemNameMent = {"다함께 스타트", "피버 부스트", "보호막", "스킬+1", "고고의 폭격", "폭주 고고", "시간 증가", "색칠하기", "10초만 더", "돌파 1000m"};	
	private string[] itemNameMentEng = {"Let's Go!", "Fever Boost!", "Shield Me!", "Skill +1", "Gogo Bomb!", "Gogo Run!", "Extra Time", "Same Color, Ditto!", "Need more time!", "Rush 1000m"};
	public String[] itemEffectMent = {"처음부터 3마리가 함께 달려요", "피버 시간이 증가해요!", "같은 색 동물들과 충돌을 3회 자동으로 막아줘요!", "모든 캐릭터 스킬 사용 횟수 +1회!", "공룡 친구 고고가 물방울을 폭격해요!", "공룡 친구 고고가 무적의 질주를 해요!", "체크포인트 추가시간 +3초!", "랜덤하게 같은 색 물방울 라인이 등장해요!", "추가시간 10호", "처음 1000m 구간을 고고가 무적의 질주를 해요!"};
	private string[] itemEffectMentEng = {
			"Begin with 3 characters!", 
			"Increasing Fever time!", 
			"Protect 3 times!", 
			"Extra chance for all skills!", 
			"Dinosaur, Gogo bomb!", 
			"Dinosaur, Gogo run!", 
			"+3 sec to check point!", 
			"Same bubbles appear!",  
			"Almost beat the high score!", 
			"1000m Invincible Sprint!!",
			"The time limit will be stopped while sprinting!"};
	public String buyMent = "[FFFF00]{0} Gold[-]를 소모하여, {1}를 구매 하시겠습니까?";
	public String[] charSkillMent = {"토토가 빨리 달려요!", "먹보 무무! 물방을 코인 변신!", "루루가 하늘을 날아요!", "포포가 시간을 멈춰요!", "힘쌘 두두! 콤보도 두배!", "키키의 닌자 분신술 발동!", "페페가 화면을 얼려요!", "미정", "미정", "미정"};
	/// <summary>
	/// Each row is the short skill label for one character index; the trailing comments name that
	/// row's character.
	/// </summary>
	private string[] charSkillMentEng = 
	{
			"SPRINT!",							// 해피
			"COIN!",							// 풀리
			"FLIGHT!",							// 티키
			"CLOCK!",							// 셔미
			"COMBO!",							// 도도
			"CLONES!",							// 맥키
			"FREEZE!",							// 페페
			"COMBO! CLOCK!",					// 토디
			"SPRINT! CLOCK!",					// 쿠키
			"COIN! SPRINT!",					// 핑키
			"COMBO! SPRINT!",					// 보잉
			"COIN! CLOCK!",						// 코비
			"COIN! FREEZE!",					// 멜론
			"SHIELD! SPRINT!", 					// 슈슈
			"COMBO! COIN!",						// 니나
			"CLOCK!",							// 코코
			"COMBO!",							// 핍
			"CLOCK!"							// 리사
	};	
	private string[] charSkillEffectMentEng = {
		"Run faster!",
		"Bubbles into coins!", 
		"Flying in the sky!", 
		"Freeze time for 2 sec!",
		"Double combo!",
		"Summon shadow clones!",
		"Freeze everything!",
		"Double combo!\nFreeze time for 2 sec!",
		"Run faster!\nFreeze time for 2 sec!",
		"Run faster!\nBubbles into coins!",
		"Run faster!\nDouble combo!",
		"Freeze time for 2 sec!\nBubbles into coins!",
		"Freeze everything!\nBubbles into coins!",
		"Nothing stands against!",
		"Double combo!\nBubbles into coins!",
		"Freezes time for 3 sec!",
		"Triple combo!",
		"Freeze time for 2 sec!"
	};	
	private string[,] costumeNameMent = new string[0,0];
	private string[,] costumeSkillMent = new string[0,0];
	/// <summary>
	/// Rows follow the character order of descTitleNameEng (row 5 is Macky, row 17 is Delphy) and
	/// columns are the five costume slots; an empty string leaves that slot's label blank.
	/// </summary>
	private string[,] costumeNameMentEng = {
		{"normal", "Viking Happy", "Wrestler Happy", "", ""},
		{"normal", "Viking Pullie", "Wrestler Pullie", "", ""},
		{"normal", "Viking Tiki", "Wrestler Tiki", "", ""},
		{"normal", "Viking Sammie", "Wrestler Sammie", "", ""},
		{"normal", "Viking Dodo", "Wrestler Dodo", "", ""},
		{"", "Wukong Macky", "", "", ""},
		{"", "Emperor Pepe", "", "", ""},
		{"", "Cowboy Toady", "", "", ""},
		{"", "", "", "", ""},
		{"", "Party Pinky", "", "", ""},
		{"", "Party Boing", "", "", ""},
		{"", "Ballerina Kobe", "", "", ""},
		{"", "", "", "", ""},
		{"", "Christmas Shushu", "", "", ""},
		{"", "Pegasus Nina", "", "", ""},
		{"", "Primitive Hodi", "", "", ""},
		{"", "", "", "", ""},
		{"", "Swimming Delphy", "", "", ""},
	};
	/// <summary>
	/// Same 18 by 5 shape and row order as costumeNameMentEng; column 0 is empty in every row,
	/// matching the "normal" costume that gives no bonus.
	/// </summary>
	private string[,] costumeSkillMentEng = {
		{"", "Skill + 2", "Score + 2%, Skill + 3", "", ""},
		{"", "Coin + 5%", "Score + 2%, Coin + 8%", "", ""},
		{"", "Exp + 10%", "Score + 2%, Exp + 15%", "", ""},
		{"", "Time + 3sec", "Score + 2%, Time + 3sec", "", ""},
		{"", "Score + 2%", "Score + 4%", "", ""},
		{"", "Coin + 7%", "", "", ""},
		{"", "Exp + 12%", "", "", ""},
		{"", "Exp + 15%", "", "", ""},
		{"", "", "", "", ""},
		{"", "Coin + 15%", "", "", ""},
		{"", "Time + 6sec", "", "", ""},
		{"", "Score + 5%", "", "", ""},
		{"", "", "", "", ""},
		{"", "Score + 4%, Skill + 2", "", "", ""},
		{"", "Score + 4%, Coin + 12%", "", "", ""},
		{"", "Score + 4%, Time + 5sec", "", "", ""},
		{"", "", "", "", ""},
		{"", "Time + 5sec", "", "", ""},
	};	
	public String[] charSkillEffectMent = {
		"속도+45%증가\n",
		"물방울 코인변신\n",
		"하늘 날기\n",
		"시간 정지 3초\n",
		"콤보 x2\n",
		"라인을 꽉 채움\n",
		"화면 일시정지\n",
		"미정\n",
		"미정\n",
		"미정\n",
	};
	/// <summary>
	/// NGUI label markup: [FFFF00] colors the {0} count yellow and [-] restores the previous color,
	/// so string.Format(charSkillStackMent, 3) shows a yellow 3 followed by the unit text.
	/// </summary>
	public String charSkillStackMent = "[FFFF00]{0}[-]회";
	public String charSkillStackMentEng = "[FFFF00]{0}[-]Times";
	public String emptyCharMent = "미정";
	public String emptyCharMentEng = "Unknown";
	
	public String needGold = "[FFFF00]Gold[-] 가 부족합니다.";
	public String mission1Ment = "점을 돌파해 보세요!";
	public String mission2Ment = "M를 질주해 보세요!";
	public String mission3Ment = "콤보를 달성해 보세요!";
	/// <summary>
	/// Each _eng mission string takes its target value through {0} in string.Format.
	/// </summary>
	public String mission1Ment_eng = "Achieve the score of {0} or higher!";
	public String mission2Ment_eng = "Achieve {0} combo!";
	public String mission3Ment_eng = "Run {0} distance!";
	public String missionCompleteMent = "축하합니다!\n미션을 완료했습니다.\n보상으로 {0}코인을 획득하였습니다.";
	public string missionCompleteMent_eng = "Congratulations!\nYou have completed the mission.\nYou have received {0} Coins as a reward.";
	private string missionCurrCompleteMent;
	public String missionBar1Ment = "다음 미션까지 {0}시간 남았어요.";
	public String missionBar2Ment = "다음 미션까지 {0}분 남았어요.";
	public string missionBar1Ment_eng = "You have {0} hours until the next mission";
	public string missionBar2Ment_eng = "You have {0} minutes until the next mission";
	private string missionCurrBarMent;
	
	public String defaultComment = "write something";
	
	public Color myRankColor = new Color(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// Set true on the in-game retry path and false whenever the game returns with a waiting
	/// callback, so other code can tell a direct return to the shop from a normal entry.
	/// </summary>
	public bool goToShopDirect = false;
	/// <summary>
	/// Set true on the result path and false on the main-menu and fresh-entry paths.
	/// </summary>
	public bool needSetResult = false;

	public GameObject networkErrorPopupGo;
	public UILabel networkErrorLabel;

	/// <summary>
	/// Together with networkError, this decides whether ClickAlertOKBtn quits the application;
	/// DuplicatedLogin sets them and ClickAlertOKBtn clears them.
	/// </summary>
	private bool duplicated = false;
	private bool networkError = false;
	/// <summary>
	/// Counts the notices shown so far, starting at 1. The notice being closed is clickNoticeNum -
	/// 1 in noticeList.
	/// </summary>
	private int clickNoticeNum = 1;
	/// <summary>
	/// RequestLoginEventReward uses this as the index into loginEventNoticeList, so it must be 0 or
	/// more and below that list's count there. CheckLoginEvent sets it to 0 and
	/// OnTutoRewardCallback sets it to -4.
	/// </summary>
	private int tempEventIndex = -1;
	private float countUnit = 0.02f;
	public Transform costumeBonusCharFx;
	public Transform costumeBonusScoreFx;
	public Transform costumeBonusCoinFx;

	private bool tempReverseBoast = true;
	private bool tempClickBestScoreBoast = true;
	private bool tempOverTuto = false;

	private string mailFilename = string.Empty;
	public cUIDraggablePanel mailDragPanel;
	public GameObject mailPopupAcceptGo;
	public UILabel mailPopupAcceptLabel;
	public GameObject mailPopupSelectBtn;
	public UILabel mailPopupLable;
	private int tempSelectMailSlotType = -1; 

	private string responseFId;
	private string responseSno;
	private int	  responseSeq;

	public cUIDraggablePanel dragPanelFriendRanking;
	public cUIDraggablePanel dragPanelWorldRanking;
	public Slot_Rank personalSlotForWorld;

	private int tempSendIndex;
	private Slot_Rank tempSlotRank;
	public Texture2D defaultGMImage;
	public Texture2D defaultProfileImage;

	public GameObject myCharSelectPopupGo;
	public MyCharSelect[] myCharSlot;
	private int tempMyChar;

	private int tempBuyQty;
	private int tempUseJewel;
	private string tempBuyStr = string.Empty;
	private string tempBuyCodeStr = string.Empty;

	public GameObject buyHeartPopGo;
	public GameObject buyCoinPopGo;
	public GameObject buyJewelPopGo;
	public GameObject moveCoinToJewelPopGo;
	public GameObject moveHeartToJewelPopGo;
	public GameObject buyCoinCompletePopGo;
	public GameObject buyHeartCompletePopGo;

	private bool needSetMissionResult = false;

	private float tempMyMissionValue = 0f;
	private float tempMissionAddValue = 0f;

	private int equipTotalCoin;
	private int endStateBeforeGacha = -1;

	public UIButton shopItemStartBtn;
	public bool onUseBuyItem;

	public GameObject achievePopupGo;
	public UISprite achievePopupSprite;
	public GameObject achievePopupBackSprite;
	public UILabel achievePopupLabel;
	public GameObject achievePopupEffect;
	public UILabel achievePopupInfoLabel;
	public cUIDraggablePanel achieveDragPanel;
	public cUIDraggablePanel inviteFriendDragPanel;

	// POPUP INVITE AND REQUEST
	public UILabel invitePopupLabel;	// inviteFriendsPopup
	public UILabel requestHeartSPLabel;	// acceptHeartPopup
	public cUIDraggablePanel requestHeartDragPanel;

	private string tempGachaName;
	private int tempSaleGachaPrice;
	private string tempGachaBonusMent = string.Empty;

	private bool createCostumeCharPref = false;
	public GameObject costumeCharExtraPref;
	public UIScrollView costumeScrollView;
	public UIGrid costumeGrid;

	private int prevCostumeTier = -1;
	private bool tutoCostumeToggle = false;

	public int[] tempStartingNum = {0,1,2,3,4};

	/// <summary>
	/// Color takes 0-1 floats, so each byte value is divided by 255; 206f / 255f is about 0.81.
	/// </summary>
	private Color onTabColor = new Color(255f / 255f, 206f / 255f, 116f / 255f);
	private Color offTabColor = new Color(171f / 255f, 106f / 255f, 46f / 255f);
		
	/// <summary>
	/// The order matters: dataInstance must be cached and the error handler registered before
	/// InitShopManager, which reads both.
	/// </summary>
	void Start () {
		dataInstance = A.k.asf;
		dataInstance.onLoginError = DuplicatedLogin;
		InitShopManager();
	}

	/// <summary>
	/// Runs InitShopManager only after the data object's OnStartData coroutine has finished, for a
	/// start that must wait on data loading.
	/// </summary>
	private IEnumerator WaitShopManager()
	{
		yield return StartCoroutine(dataInstance.OnStartData());
		if(UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("WaitShopManager START");
		
		InitShopManager();
	}
	
	/// <summary>
	/// Registering this manager on the data object lets other code reach it;
	/// IngamePauseMainmenuProc itself goes through A.k.asf.shopManager.
	/// </summary>
	private void InitShopManager() {
		M_ScrText.Instance.AddText("InitShopManager START");
		dataInstance.shopManager = this;
		// If no BgmManager exists, the prefab is instantiated. The second null check only logs,
		// and bgmManager is read from Instance either way.
		if(BgmManager.Instance == null) {
			Instantiate(bgmPrefab, Vector3.zero, Quaternion.identity);
			if(BgmManager.Instance == null)
			{
				if(Debug.isDebugBuild)
					Debug.Log("============================== BGM NULL");
			}else {
				if(Debug.isDebugBuild)
					Debug.Log("============================== create BGM ");
			} 
		}
		bgmManager = BgmManager.Instance;
		bgmManager.BgmPlay ( 0, false, 0.5f);

		if(SpawnPools.Instance == null) {
			Instantiate(poolPrefab, Vector3.zero, Quaternion.identity);
			if (SpawnPools.Instance == null) {
				if(Debug.isDebugBuild)
					Debug.Log("============================== SpawnPools NULL");
			}else {
				if(Debug.isDebugBuild)
					Debug.Log("============================== create SpawnPools ");
			}
		}
		spawnPools = SpawnPools.Instance;

		SetTopbarPanel();
		CreateCostumeCharExtra();

		// The login button is shown only when the stored login type is FACEBOOK.
		facebookLoginGo.SetActive(dataInstance.hspLoginType == HSPCore.HSPLoginType.FACEBOOK);
		
		// waitingCallback marks a return from a game. It is cleared first, so the next
		// InitShopManager takes the fresh-entry path unless something sets it again.
		if (A.k.asf.waitingCallback) {
			A.k.asf.waitingCallback = false;
			goToShopDirect = false;
			
			if(A.k.asf.ingamePauseRetry) {
				A.k.asf.ingamePauseRetry = false;
				// Hearts are given a floor so a retry or menu return is never left without them: 0
				// becomes 5, while 3 stays 3.
				if(dataInstance.userHeart < 1)
					dataInstance.userHeart = 5;
				IngamePauseRetryProc();
			}
			else if(A.k.asf.ingamePauseMainmenu) {
				A.k.asf.ingamePauseMainmenu = false;
				if(dataInstance.userHeart < 1)
					dataInstance.userHeart = 5;
				IngamePauseMainmenuProc();
			}
			else {
				// Result flow: mail is checked and the result panel is filled. The mission-result
				// flag is raised before CheckCurrMission runs, needSetResult is kept for replay,
				// and the result counters are animated by a coroutine.
				CheckMailList();
				SetResultPanel();
				needSetMissionResult = true;
				CheckCurrMission();
				needSetResult = true; // 리플레이플로우를위해
				StartCoroutine(RoutineResultCountPlus());
			}
		}
		else {
			SetShopInitProcess();
		}
		M_ScrText.Instance.AddText("InitShopManager END");
	}

	/// <summary>
	/// Hides the main panel and the loading fog only when the main panel is showing. It marks a
	/// direct return, reports a score of 0 with the serialized extra data, and then starts the
	/// retry as if the result view's try button had been pressed.
	/// </summary>
	private void IngamePauseRetryProc() {	
		if (shopMainPanelGo.activeSelf) {
			d55LoadingFogGo.SetActive(false);
			shopMainPanelGo.SetActive(false);
		}
		goToShopDirect = true;

		// REPORT SCORE
		string jsonData = JsonMapper.ToJson(KakaoLocalUser.Instance.extraData);
		LoginManager.Instance.ReportScore(0, jsonData, true);
		ClickResultViewTry();
	}

	/// <summary>
	/// Shows the loading fog and reports a score of 0. This method does not hide the fog again;
	/// DuplicatedLogin codes 1 and 3 do.
	/// </summary>
	private void IngamePauseMainmenuProc() {
		needSetResult = false;
		
		A.k.asf.shopManager.d55LoadingFogGo.SetActive(true);
		
		// REPORT SCORE
		string jsonData = JsonMapper.ToJson(KakaoLocalUser.Instance.extraData);
		LoginManager.Instance.ReportScore(0, jsonData, true);
	}

	private void SetShopInitProcess() {
		CheckDelivery();

		// The guest step is kept in ObscuredPrefs across launches; when the key exists, the stored
		// value replaces the one in memory.
		if (ObscuredPrefs.HasKey(A.k.asf.PREF_GO_GUEST_STEP)) {
			A.k.asf.goGuestStep = ObscuredPrefs.GetInt(A.k.asf.PREF_GO_GUEST_STEP);
		}

		// Trace: a stored 2 becomes 3 and is saved, and a 10000-coin reward is requested. Then the
		// step-3 branch below reports the best score, sets the step to -1 and deletes the key, so
		// the reward is requested only once per stored 2.
		if(A.k.asf.goGuestStep == 2) {
			A.k.asf.goGuestStep = 3;
			ObscuredPrefs.SetInt(A.k.asf.PREF_GO_GUEST_STEP, A.k.asf.goGuestStep);
			GameMaster.Instance.RequestReward(3, 10, string.Empty, 10000, OnGuestStepCallback);
		}
		
		// The invite notice comes first; closing it calls CheckNoticeRead, so the regular notices
		// follow in both cases.
		if (dataInstance.inviteEventNoticeList.Count > 0) {
			d35FogGo.SetActive(true);
			StartCoroutine(LoadUrlTexture(dataInstance.inviteEventNoticeList[0].img_url, inviteNoticeTexture));
			inviteNoticePanelGo.SetActive(true); 
		}else {
			CheckNoticeRead();
		}

		needSetResult = false;
		
		// REPORT SCORE
		string jsonData = JsonMapper.ToJson(KakaoLocalUser.Instance.extraData);
		
		// Only the guest step-3 case reports the saved best score; otherwise a score of 0 is
		// reported with the same serialized data.
		if(A.k.asf.goGuestStep == 3) {
			LoginManager.Instance.ReportScore(KakaoLocalUser.Instance.extraData.bestScore, jsonData, true);
			A.k.asf.goGuestStep = -1;
			if (ObscuredPrefs.HasKey(A.k.asf.PREF_GO_GUEST_STEP)) {
				ObscuredPrefs.DeleteKey(A.k.asf.PREF_GO_GUEST_STEP);
			}
		}
		else if(A.k.asf.serverScoreMail.Count > 0) {
			LoginManager.Instance.ReportScore(0, jsonData, true);
		}
		else {
			LoginManager.Instance.ReportScore(0, jsonData, true);
		}
	}

	/// <summary>
	/// On success the 10000 coins are also added locally, and the label is formatted with "n0",
	/// which groups digits with no decimals (12345 becomes "12,345" in an English culture). On
	/// failure only the result code is logged and the coin count is left unchanged.
	/// </summary>
	private void OnGuestStepCallback(TorretiaNetManager net) {
		if (net.isSuccess) {
			A.k.asf.OutputText("callReward : result = Success ");
			A.k.asf.userCoin += 10000;
			shopTopbarView.coinLabel.text = A.k.asf.userCoin.ToString("n0");
		}else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}

	/// <summary>
	/// On success the tutorial coins are added and the top bar refreshed. Hearts are set to 5, not
	/// added to. The congratulation popup in slot 0 is shown behind d25FogGo, and tempEventIndex is
	/// set to -4. On failure only a debug log is written.
	/// </summary>
	private void OnTutoRewardCallback(TorretiaNetManager net) {
		if(net.isSuccess)
		{
			if(Debug.isDebugBuild) Debug.Log("=================================== tutoReward success ");
			
			dataInstance.userCoin += dataInstance.tutoRewardCoin;
			SetTopbarPanel();
			dataInstance.userHeart = 5;

			shopMissionCongratLabel[0].text = "You have received\n" + dataInstance.tutoRewardCoin.ToString()+ " coins\nin reward for tutorial.";
			shopMissionCongratGo[0].SetActive(true);
	
			if (!d25FogGo.activeSelf)
				d25FogGo.SetActive(true);

			tempEventIndex = -4;
		}else {
			if(Debug.isDebugBuild) Debug.Log("=================================== tutoReward Error ");
		}
	}

	/// <summary>
	/// Unlike the other score reports in this class, this one passes false as the last argument.
	/// </summary>
	public void ReportScoreHsp() {
		// REPORT SCORE
		LoginManager.Instance.ReportScore(0, JsonMapper.ToJson(KakaoLocalUser.Instance.extraData), false);
	}

	/// <summary>
	/// Handles codes 0 to 4 and ignores any other value. Codes 0 and 4 show the error popup without
	/// touching the loading fog; code 1 hides the fog first so the popup is not covered.
	/// </summary>
	public void DuplicatedLogin(int errorType) {
		// 중복 로그인
		if (errorType == 0) {
			duplicated = true;
			networkErrorLabel.text = dataInstance.serverMsgDuplicatedLogin;
			networkErrorPopupGo.SetActive(true);
		}
		// 네트워크 에러
		else if (errorType == 1) {
			networkError = true;
			networkErrorLabel.text = dataInstance.serverMsgNetworkError;
			d55LoadingFogGo.SetActive(false);
			networkErrorPopupGo.SetActive(true);
		}
		// 로딩 열기
		else if (errorType == 2) {
			d55LoadingFogGo.SetActive(true);
		}
		// 로딩 닫기
		else if (errorType == 3) {
			d55LoadingFogGo.SetActive(false);
		}
		// 강제 종료
		else if (errorType == 4) {
			networkError = true;
			networkErrorLabel.text = A.k.asf.serverMsgForceQuit;
			networkErrorPopupGo.SetActive(true);
		}
	}

	/// <summary>
	/// Quits only if DuplicatedLogin set one of the two flags; otherwise the press does nothing.
	/// Application.Quit has no effect in the editor.
	/// </summary>
	public void ClickAlertOKBtn() {
		if (duplicated) {
			duplicated = false;
			Application.Quit();
		}
		else if (networkError) {
			networkError = false;
			Application.Quit();
		}
	}

	/// <summary>
	/// With notices, the first slot and the d35 fog are shown and textures are preloaded for at
	/// most the first two notices whose URL contains "http"; with three notices, only indices 0 and
	/// 1 load here. In that case the chain goes on from ClickCloseNoticeBtn; with no notices, it
	/// goes straight on to CheckLoginEvent.
	/// </summary>
	private void CheckNoticeRead() {
		if (A.k.asf.noticeList.Count > 0) {
			noticePanelGo[0].SetActive(true);
			d35FogGo.SetActive(true);
			noticePanelGo[1].SetActive(false);
			for (int i = 0; i < noticePanelGo.Length; i++) {
				if (i == noticePanelGo.Length || i >= A.k.asf.noticeList.Count) {
					break;
				}
				if (dataInstance.noticeList[i].img_url.Contains("http")) {
					StartCoroutine(LoadUrlTexture(dataInstance.noticeList[i].img_url, noticeTexture[i]));
				}
			}
		}else {
			noticePanelGo[0].SetActive(false);
			noticePanelGo[1].SetActive(false);
			CheckLoginEvent();
		}
	}

	public void ClickCloseInviteNoticeBtn() {
		// An alpha above 0 means the "don't show again" mark is ticked. The mute-until timestamp
		// (now plus profileNoVisitInterval in seconds) is stored under a key built from the user
		// prefix, the mute key and the notice's sequence number.
		if (inviteNoticeCheckSprite.alpha > 0) {
			DateTime noVisitTime = A.k.asf.GetCurrentTime() + dataInstance.profileNoVisitInterval;
			int noVisitTimeStamp = A.k.asf.GetCurrentTimeStamp() + (int)dataInstance.profileNoVisitInterval.TotalSeconds;
			ObscuredPrefs.SetInt(dataInstance.userKeyPrefix + dataInstance.noticeMuteKey + dataInstance.inviteEventNoticeList[0].notice_seq.ToString(), noVisitTimeStamp);
		}
		inviteNoticePanelGo.SetActive(false);
		CheckNoticeRead();
	}

	/// <summary>
	/// Trace with three notices. First close: index 0 (not last), slot 0 is hidden and slot 1
	/// shown, clickNoticeNum becomes 2, and notice 2's texture loads into slot 0. Second close:
	/// slot 1 is hidden, slot 0 shown, and the count becomes 3. Third close: 3 &gt;= 3, so the
	/// chain ends.
	/// </summary>
	public void ClickCloseNoticeBtn() {
		int index = clickNoticeNum - 1;
		if (noticeCheckSprite[index % noticePanelGo.Length].alpha > 0) {
			DateTime noVisitTime = A.k.asf.GetCurrentTime() + dataInstance.profileNoVisitInterval;
			int noVisitTimeStamp = A.k.asf.GetCurrentTimeStamp() + (int)dataInstance.profileNoVisitInterval.TotalSeconds;
			ObscuredPrefs.SetInt(dataInstance.userKeyPrefix + dataInstance.noticeMuteKey + A.k.asf.noticeList[index].notice_seq.ToString(), noVisitTimeStamp);
		}
		// When the closed notice was the last one, the fog is removed, the daily checks start and
		// the entry chain goes on with the login events.
		if (clickNoticeNum >= A.k.asf.noticeList.Count) {
			StartCoroutine(FogOffDelay(d35FogGo));
			StartCoroutine(RoutineHideCharUnlock(noticePanelGo[index % noticePanelGo.Length]));
			return;
		}
		// The closed panel is hidden, and the next notice's panel is shown with its check mark reset.
		noticePanelGo[index % noticePanelGo.Length].SetActive(false);
		noticePanelGo[clickNoticeNum % noticePanelGo.Length].SetActive(true);		
		noticeCheckSprite[clickNoticeNum % noticePanelGo.Length].alpha = 0;
		clickNoticeNum++;
		// Notices 0 and 1 were preloaded by CheckNoticeRead, so loading starts from the third one.
		// It goes into the slot just hidden, which has the same parity, ready for when that slot
		// is shown again.
		if (clickNoticeNum >= A.k.asf.noticeList.Count
		    || clickNoticeNum < noticePanelGo.Length) {
			return;
		}
		if (A.k.asf.noticeList[clickNoticeNum].img_url.Contains("http")) {
			StartCoroutine(LoadUrlTexture(A.k.asf.noticeList[clickNoticeNum].img_url, noticeTexture[clickNoticeNum % noticePanelGo.Length]));
		}
	}

	/// <summary>
	/// Hides the target and restarts track 0. The daily goal check and the equip-skill check run
	/// one after the other. The member reward check runs only when daily_achieve_goal_seq is not
	/// -1, and its result goes to OnAchieveCallback.
	/// </summary>
	private IEnumerator FogOffDelay(GameObject target) {
		target.SetActive(false);
		bgmManager.BgmPlay(0);
		yield return StartCoroutine(A.k.asf.CheckDailyAchieveGoal());
		yield return StartCoroutine(A.k.asf.CheckBearEquipSkill());
		
		if(A.k.asf.daily_achieve_goal_seq != -1)
			yield return StartCoroutine(A.k.asf.CheckMemberAchieveReward(A.k.asf.daily_achieve_goal_seq, OnAchieveCallback));
	}

	/// <summary>
	/// With no login events, the chain moves to the daily login check. Otherwise the d25 fog is
	/// shown if needed and the first event's reward is requested.
	/// </summary>
	private void CheckLoginEvent() {
		if (dataInstance.loginEventNoticeList.Count <= 0) {
			CheckDailyLoginEvent();
		}else {
			if(!d25FogGo.activeSelf)
				d25FogGo.SetActive(true);
			tempEventIndex = 0;
			RequestLoginEventReward();
		}
	}

	private void RequestLoginEventReward() {
		// Ticks counts 100-nanosecond intervals since 0001-01-01, so each request carries a
		// different value. The event is read at tempEventIndex, which must be a valid index into
		// loginEventNoticeList.
		GameMaster.Instance.RequestEventReward(dataInstance.loginEventNoticeList[tempEventIndex].notice_seq, 1, A.k.asf.GetCurrentTime().Ticks.ToString(), LoginEventCallback);
	}
}
