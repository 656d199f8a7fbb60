/*
 * Declares part of the GameManager MonoBehaviour for the in-game run scene: inspector switches,
 * scene references, tuning tables and runtime state, plus the startup and tutorial-pacing code.
 * Awake registers the static instance, takes the shared data object from A.k.asf, routes its
 * login-error callback to DuplicatedLogin, and makes sure a BgmManager and a SpawnPools exist,
 * creating each from a prefab when absent. Start, which Unity runs after every Awake, sizes the
 * per-lane arrays and then branches: tutorial mode at step 0 goes to SetIngameTutorialTotal,
 * anything else to InGameSceneStart. The tutorial steps through tutoMent by index via
 * GetTutoNextAction, and IngameTutorialTotalProc sets the game stage to FREEZE once the player
 * passes a position. An error popup sets a flag that ClickAlertOKBtn turns into Application.Quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour {

    // TEST 스위치
    public bool feverAutoStart = true;                  // 개발시 피버 자동시작
    public bool isFoodDrop = true;                      // Test for Food drop
    public bool mobileBuild_Android;
    public bool isFeverPhase;
    public bool scoreFlash_Test;
    public bool touchGuide_Test = true;
    public bool skillTouchGuide = true;
    public bool lvBubble_Test = true;
    public bool isFeverColor_Test = true;
    public bool byFeverTime = true;
	public bool feverCurvStraight;
	public bool resetComboSpeedAfterFever;
    public bool useSkillInFever_Test = true;
    public bool useFeverDust_Test;
    /// <summary>
    /// Only a default; the inspector value saved with the scene wins over this string.
    /// </summary>
    public string nextSceneName = "0815_Shop";
    public bool retry_Test;
    public bool comboFlashToSprite = true;
    public bool feverFontEffect_Test;
    public bool isObs_Test;
    public bool isFever_Test;
    public bool showItemInfo;
    public bool showChar_Info;
    public bool changeBgPlane_Test = true;
    public bool setLv_Test = true;
    public bool isStartingNumCustom_Test;
    public bool pipiTuto_Test = true;
    public bool feverPhase_Test;
    public bool showStatInfo_Test;
    public bool isLineStart_Test = true;
    public bool missionReset_Test;

    // ENUMs
	public CRASH crash = CRASH.NONE;
    private LINE_MOVE eLineMove = LINE_MOVE.NONE;
    private SWIPE_STATE swipeState;
    private BEAR_ROT bearRot = BEAR_ROT.NONE;
    /// <summary>
    /// Starts at MAINMENU; IngameTutorialTotalProc sets it to FREEZE while a tutorial line waits.
    /// </summary>
    public GAME_STAGE gameStage = GAME_STAGE.MAINMENU;
    /// <summary>
    /// gameLevel, currGameLevel and realGameLevel all start at THREE_PLAYER.
    /// </summary>
    public LINE_LEVEL gameLevel = LINE_LEVEL.THREE_PLAYER;
    public LINE_LEVEL currGameLevel = LINE_LEVEL.THREE_PLAYER;
    public LINE_LEVEL realGameLevel = LINE_LEVEL.THREE_PLAYER;
    public PUZZLERUN_COLOR textureNum = PUZZLERUN_COLOR.DUDU;
    public PLAYER_STATE playerState;

    // Fields for layer
	[HideInInspector] public bool isOddLine;
    /// <summary>
    /// Four presets: the first sets neither side nor updown in this initializer, the second sets
    /// side 1, the third side -1 with updown 1, the fourth updown -1. mapCurveIndex starts at 0, so
    /// the first preset is the one it points at before anything changes it.
    /// </summary>
    public MapCurve[] mapCurves = { new MapCurve(), new MapCurve { side = 1f }, new MapCurve { side = -1f, updown = 1f }, new MapCurve { updown = -1f } };
	private int mapCurveIndex;

    // 피버 옵션
    public FeverOptByPhase[] feverOption = { new FeverOptByPhase { needComboMax = 10, feverMax = 5 }, new FeverOptByPhase { needComboMax = 15, feverMax = 6 }, new FeverOptByPhase { needComboMax = 20, feverMax = 7 }, new FeverOptByPhase { needComboMax = 25, feverMax = 8 } };

    private float itemPlusTime;

    // LaneMove
    private int prevLeftPos = -1;
    private int prevRightPos = -1;

    /// <summary>
    /// Two entries: the first sets limitedLv 3 with a five-value bubbleNum list of 2, 2, 2, 3, 3;
    /// the second keeps BubbleLvNum's own defaults.
    /// </summary>
    public BubbleLvNum[] bubbleNumLimited = { new BubbleLvNum { limitedLv = 3, bubbleNum = new[] { 2, 2, 2, 3, 3 } }, new BubbleLvNum() };
    /// <summary>
    /// A single entry with ComboBubbleInterval's defaults.
    /// </summary>
    public ComboBubbleInterval[] comboBubbleMoreDist = { new ComboBubbleInterval() };

    // start value
    public int bearCount = 2;
    private int startBearCount = 1;
    public bool isSound;

    public float touchGuideDelayTime;
    /// <summary>
    /// Written in Awake and read through Instance; it is null until some GameManager's Awake has
    /// run, and if two instances exist the one whose Awake ran last is the one returned.
    /// </summary>
    private static GameManager instance;

    public GameObject pauseBtnGo;
    public Transform bgmPrefab;
    public Transform poolPrefab;

    public IngameUiManager ingameUiManager;
    public IngameItemManager ingameItemManager;
    public UIManager uiManager;
    public CameraMove cameraMove;
    public CurveShaderManager curveShaderManager;

    /// <summary>
    /// Filled in Awake from A.k.asf and read by Start and the error handlers, so neither may run
    /// before Awake.
    /// </summary>
    private A.k dataInstance;
    private BgmManager bgmManager;
    private SpawnPools spawnPools;

    public Transform playerController;
    public PlayerMove playerMove;
    private Transform poolObjectTrans;
    private Transform poolParticleTrans;

    public bool isPause;

	public int lineNumStart;
    private int uiBtnNumStart;
    /// <summary>
    /// With lineNumStart at its default 0 and lineNumMax at 7, the default range equals step 7 of
    /// the two arrays below, the widest one.
    /// </summary>
    public int lineNumMax = 7;
    /// <summary>
    /// Together with lineNumMaxArray, indexed by the same step: each step gives the first usable
    /// lane and the one past the last, widening from lane 3 alone at step 0 to lanes 0 to 6 at
    /// step 7, so the two arrays must keep equal length.
    /// </summary>
    private int[] lineNumStartArray = new int[]{ 3, 3, 2, 2, 1, 1, 0, 0 };
    /// <summary>
    /// Paired element by element with lineNumStartArray; for example step 3 opens lanes 2 through
    /// 4, three lanes wide.
    /// </summary>
    private int[] lineNumMaxArray = new int[]{ 4, 4, 4, 5, 5, 6, 6, 7 };
    /// <summary>
    /// Matches the five slots of currBtnName and currentColor.
    /// </summary>
    private int uiBtnNumMax = 5;
    /// <summary>
    /// Sixteen values: the first five are 480, the remaining eleven are 40.
    /// </summary>
    private float[] planeIntervals = new float[]{ 480f, 480f, 480f, 480f, 480f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f };
    /// <summary>
    /// Start sizes lineObjs and lineDustObjs from this count, and the per-lane arrays initialized
    /// below (runDusts, walkDusts, feverDust, scoreHud, popoHudEffect, shieldTrans) also start with
    /// 7 slots each.
    /// </summary>
    private int maxLineCount = 7;

    // Parameters for inGame
    private int longMap;
    /// <summary>
    /// Non-generic Queue, so items come back as object and must be cast when dequeued.
    /// </summary>
    private Queue lineInfoQueue = new Queue();
    private float playerLineInterval = 4f;
    private float bearNumInterval = 80f;
    public float feverBubbleInterval = 25f;
    private int createMax = 3;
    private Queue coinQueue = new Queue();
    // MapInfo
    public AnyMapAtPos[] anyMapsAt1000M;
    private float moreInterval;
    public BearLineInfo comingBearInfo;
    public float comingCoinPos;

    public GameObject[] lineObjs;

    public PUZZLERUN_COLOR preTextureNum;

    public GameObject skillTouchGuideParent;
    public GameObject[] skillTouchGuideGo;
    public GameObject touchGuideParent;
    public GameObject[] touchGuide;
    public GameObject touchGuideFever;
    private bool isBlinkFever;

    public PlayMakerFSM faultFSM;
    public PlayMakerFSM watchoutFSM;

    // LaneMove
    private int leftPos;
    private float targetPos;
    private float sideDeltaSpeed = 10f;
    private float zero = 10f;

    private float bearRotAngleY;
    private DOUBLETAB doubleTab;

    private float firstPos;
    private float deltaPos;

    public Transform[] skillIcons;
    private bool[] skillActiveReady;
    public bool[] skillActive;
    private bool isPipiCooltime;
    public float pipiCooltime = 3f;
    public float pipiFreezeTime = 1.5f;

    public USEITEM_STATE shieldState;
    public int shield;                                      // 보호막
    private int coinCount;

    private int bgmIndex;
    private int seasonBgmIndex = 8;

    // 콤보 관련
    private int comboTotalNum;
    private int comboNum;
	/// <summary>
	/// An int, starting at 0.
	/// </summary>
	public int feverPhase;					// 색종류에 따른 피버 페이즈
    private bool feverReady;
	public int comboStep;
	public int comboSpeed;
	public bool isComboPerfect;				// 만땅 콤보
    private int itemMoreFever;             // 버블 모으기

    public int needComboAtFever = 10;

    public FxPrefs crashOther;
    public FxPrefs bubbleBounce;
    public Transform[] inbubbleEffects;
    public FxPrefs skillEffects;
    private GameObject[] lineDustObjs;
    public FxPrefs coinEffects;
    public GameObject[] feverDust = new GameObject[7];
    public Transform fxParent;
    public Transform[] runDusts = new Transform[7];
    public Transform[] walkDusts = new Transform[7];
    public Transform kikiSmokeEffect;
    public Transform gogoBombEffect;
    public Transform parrotFlyTail;
    public GameObject luluSpeedBlur;                    // 씽씽 속력 효과
    public GameObject totoSpeedBlur;                    // 토토 속력 효과
    public Transform shieldEffect;
    public Transform leonTripleShot;
    public Transform duduDoubleShot;
    public Transform pipiFreezeEffect;
    public Transform mumuCoinShot;
    public Transform mumuCoinShotTarget;
    public PlayMakerFSM popoStopPlayMaker;

    // Utilities
    public Transform[] getDropItemEffect;
    public Transform lostDropItemEffect;
    public GameObject[] flingFx = new GameObject[4];
    public bool flingFx_Test;

    public GameObject feverBlur;
    public GameObject backgroundFeverPlane;
    public GameObject[] backgroundPlane = new GameObject[4];

    /// <summary>
    /// Allocated with 18 slots.
    /// </summary>
    public PlayerObjectsInfo[] playerObjInfo = new PlayerObjectsInfo[18];
    public Transform[] coinObjs;

    private int changeMapNum;
    public int changeMapNumMax = 3;
    /// <summary>
    /// Starts at -1, below any valid array index.
    /// </summary>
    private int currMapIndex = -1;
    /// <summary>
    /// Holds the five values 0 to 4, one of each.
    /// </summary>
    public int[] comingObjShufflePool = new int[]{ 0, 1, 2, 3, 4 };
    private float checkPointRange = 60f;
    /// <summary>
    /// Array lengths here are 4 long maps, 3 checkpoint maps and 24 crystals.
    /// </summary>
    public LongMap[] longMaps = new LongMap[4];
    public ShortMap[] checkpointMaps = new ShortMap[3];
    public Transform[] crystals = new Transform[24];
    public Transform[] bombObjs;
    public Transform gogoObj;
    public Transform[] dropItemObjs;

    private bool isBlinkTap;
    private bool isBlink;

    public ScoreFlash scoreFlashCombo;
    public ScoreFlash scoreFlashComboLabel;
    public ScoreFlash scoreFlashReady;
    public ScoreFlash scoreFlashGo;
    public ScoreFlash scoreFlashGameOver;
    public ScoreFlash scoreFlashFever;
    public ScoreFlash scoreFlashCoin;
    public ScoreFlash scoreFlashTimeUp;
    public ScoreFlash scoreFlashMission;
    public Vector2 timeFlashOffset = Vector2.zero;

    public UILabel comboPopupLabel;
    public PlayMakerFSM comboPopupFSM;

    public GameObject doubleComboGo;
    public UISprite doubleComboSprite;
    public UILabel scoreplusPopupLabel;
    public PlayMakerFSM scoreplusPopupFSM;

    // HUD

    public Color scoreHudColor;
    public HUDText[] scoreHud = new HUDText[7];

    public GameObject[] popoHudEffect = new GameObject[7];

    public TweenScale[] btnScale;
    public GameObject[] skillPlusBtnEffect;
    public GameObject morePlayGo;
    public GameObject morePlayFreeBtnGo;
    public GameObject morePlayBtnGo;
    public GameObject passGogoGo;
    public GameObject passGogoFreeBtnGo;
    public GameObject passGogoBtnGo;
    public GameObject fogGo;
    public GameObject jewelShopPopupGo;
    public GameObject needJewelPopupGo;

	/// <summary>
	/// Left null by the initializer; Start allocates it with 21 slots, so it must not be read
	/// before Start.
	/// </summary>
	private int[] puzzleColorLinePos;

    public ItemUI itemUI;
    public PlayMakerFSM pausePlayMake;
    public GameObject pauseMenuPanel;
    public GameObject pauseBtnCollider;
    public GameObject loadingTipPanel;
    public UILabel playerSpeedLabel;
    public UILabel fpsLabel;

    public GameObject freezePanel;
    public UITexture freezeTexture;
    public GameObject goEndingFogPanel;

    public PlayMakerFSM timeOffPlayMaker;

    private float currTime;
    public int checkPointMeter = 1000;
    public float timelessUnit = 20f;
    /// <summary>
    /// Default 60, a float; checkPointMeter above defaults to 1000 and timelessUnit to 20.
    /// </summary>
    public float timeMax = 60f;
    public UISlider timeProgressBar;
	public UILabel timeLabel;

    public GameObject bigWarning;
    public GameObject timeoffWarning;
    public PlayMakerFSM timeoffFSM;

    public UILabel meterLabel;
    public UILabel newScoreLabel;
    public PlayMakerFSM scoreScaleUp;

    public GameObject topViewGo;

    public UILabel topViewJewelLabel;
    public UILabel topViewCoinLabel;

    public UILabel topViewExpLvLabel;
    public UILabel topViewExpLabel;
    public UIProgressBar topViewExpBar;

    public PlayMakerFSM[] btnSkillFSM;
    public PlayMakerFSM maxComboFSM;
    public UILabel maxComboLabel;
    /// <summary>
    /// Four slots, the same count as feverOption and backgroundPlane.
    /// </summary>
    public PlayMakerFSM[] feverbarFSM = new PlayMakerFSM[4];
    private PlayMakerFSM currFeverbarFSM;
    public UISlider[] feverBar;
    private UISlider currFeverBar;
    private float currFever;
    public int feverUsedNum;
    
    // 튜토리얼
    public GameObject tutoPanelGo;
    public UILabel tutoDescLabel;
    public GameObject tutoAnyTouchGo;
    public GameObject tutoTapParentGo;
    public GameObject[] tutoTapGo;
    public GameObject tutoSlideGo;

    public GameObject networkErrorPopupGo;
    public UILabel networkErrorLabel;
    /// <summary>
    /// Set by DuplicatedLogin and cleared by ClickAlertOKBtn just before it quits.
    /// </summary>
    private bool duplicated;
    private bool networkError;

    /// <summary>
    /// Text uses NGUI inline color tags: a bracketed hex color switches the color and [-] returns
    /// to the previous one.
    /// </summary>
    private string tutoMentAgain = "[B45F04]you will be master!";

	/// <summary>
	/// Forty-two lines, indexes 0 to 41, walked by tutoProcMentIndex; IngameTutorialTotalProc does
	/// nothing once that index reaches this array's length.
	/// </summary>
	private string[] tutoMent = new string[]{"[B45F04]Hi! I'm Pullie.", 						//0
                                             "[B45F04]After you listen to my explanation,", //1
                                             "[B45F04]you will receive [2E9AFE]3,000 Coins![-]", //2
                                             "[B45F04]What if you bump into", 				//3
                                             "[B45F04]the same character?",					//4
                                             "[B45F04]Oops!",								//5
                                             "[B45F04]Your red pigs [2E9AFE]got trapped[-]", 	//6
                                             "[B45F04]in the bubbles.",						//7
                                             "[B45F04]Be careful",							//8
                                             "[B45F04]not to bump into",					//9
                                             "[2E9AFE]the same [B45F04]characters[-]",		//10
                                             "[B45F04]Now,", 								//11
                                             "[B45F04]Let's make friends",					//12
                                             "[B45F04] to run together!",					//13
                                             "[B45F04]Move left!",							//14
                                             "[2E9AFE]Slide!", 								//15
                                             "[B45F04]Cool!", 								//16
                                             "[B45F04]Pass by the same",					//17
                                             "[B45F04]characters and",						//18
                                             "[B45F04]they will join you.", 				//19
                                             "[B45F04]Ooops!", 								//20
                                             "[B45F04]there are 3 red pigs", 				//21
                                             "[B45F04]How do we pass?", 					//22
                                             "[B45F04]Let's [2E9AFE]change[-] character", 	//23
                                             "[B45F04]Tap on the white rabbit!",			//24
                                             "[B45F04]Good!", 								//25
                                             "[B45F04]Good!", 								//26
                                             "[B45F04]Let's get one more combo!", 			//27
                                             "[B45F04]Let's get one more combo!", 			//28
                                             "[B45F04]It's Fever time!", 					//29
                                             "[B45F04]Awesome!", 							//30
                                             "[B45F04]Achieve enough combos and", 			//31
                                             "[B45F04]Fever mode will be activated", 		//32
											 "[B45F04]Now", 								//33
                                             "[B45F04]let's try out [2E9AFE]skills.", 		//34
											 "[B45F04]Tap on the rabbit again!",			//35
                                             "[B45F04]Guess what?", 						//36
                                             "[B45F04]The white rabbit is", 				//37
                                             "[B45F04]great at [2E9AFE]running!", 			//38
                                             "[B45F04]You can [2E9AFE]upgrade[-] characters'", //39
                                             "[B45F04]skills at the [2E9AFE]shop.", 		//40
                                             "[B45F04]Now, let’s get moving!"};				//41


    private bool duduDoubleCombo;
    private bool leonTripleCombo;

    private bool tutoNeedTime;
    private bool tutoNeedTouch;
    private bool tutoNeedChangeChar;
    private bool tutoNeedSlide;
    private bool tutoNeedCrash;
    private bool waitTutoTotalMent;
    private float waitTapTime = 1f;

	/// <summary>
	/// Forty-two codes, the same count as tutoMent, so an index valid for one is valid for the
	/// other.
	/// </summary>
	private int[] tutoNeedAction = new int[]{ 0, 5, 5, 5, 1, 5, 5, 1, 5, 5, 5, 5,
		5, 5, 5, 2, 5, 5, 5, 5, 5, 5, 5, 5, 3, 5, 5, 5, 1,
		5, 5, 5, 5, 5, 5, 3, 5, 5, 5, 5, 5, 1};

    /// <summary>
    /// Eleven ascending positions from 150 to 950.
    /// </summary>
    private float[] tutoBubblePos = new float[]{ 150f, 300f, 420f, 510f, 570f, 620f, 670f, 720f, 770f, 850f, 950f };

    private int tutoProcNum = -1;

    private float tutoProcDistanceUnit = 30f;
    /// <summary>
    /// Stays -1 until InitTutoTotalAction sets it to 0; each GetTutoNextAction call adds one.
    /// </summary>
    private int tutoProcMentIndex = -1;
    private int tutoProcPhase;

    /// <summary>
    /// IngameTutorialTotalProc compares the player's z against this value minus 30; with the
    /// default 10 the threshold is -20.
    /// </summary>
    private float tutoProcCheckPos = 10f;

    private float waitMentTime = 1.2f;
	/// <summary>
	/// Seconds a tutorial line that waits for nothing (TIME_OVER) stays up.
	/// </summary>
	private const float TUTO_MENT_TIME = 2f;

    /// <summary>
    /// Six entries; SetIngameTutorialTotal makes anyMapsAt1000M point at this array.
    /// </summary>
    public AnyMapAtPos[] anyMapsForBeginner = { new AnyMapAtPos(3, 10f), new AnyMapAtPos(4, 10f), new AnyMapAtPos(5, 5f), new AnyMapAtPos(5, 0f), new AnyMapAtPos(6, 0f), new AnyMapAtPos(7, 0f) };
    /// <summary>
    /// Seven entries, the value 5 and the value 7 each appearing twice.
    /// </summary>
    public AnyMapAtPos[] anyMapsForNormal = { new AnyMapAtPos(3, 0f), new AnyMapAtPos(4, 0f), new AnyMapAtPos(5, 0f), new AnyMapAtPos(6, 0f), new AnyMapAtPos(7, 0f), new AnyMapAtPos(5, 0f), new AnyMapAtPos(7, 0f) };
    public float additiveBubbleInterval;
    public float additiveDefaultSpeed;

    public GameObject gridFeverGo;
    public GameObject gridSkillPlusGo;
    public GameObject gridTogetherGo;
    /// <summary>
    /// The two grid offsets mirror each other: -75 and +75 on x.
    /// </summary>
    private Vector3 gridSkillPlusVec = new Vector3(-75f,0f,0f);
    private Vector3 gridTogetherVec = new Vector3(75f,0f,0f);

    // stage start
    private PUZZLERUN_COLOR prevPassGogoColor = PUZZLERUN_COLOR.NONE;
    /// <summary>
    /// numBeforeWildGogo starts at 1, wildGogoMax at 5.
    /// </summary>
    private int numBeforeWildGogo = 1;
    private int wildGogoMax = 5;

    private string tempBuyStr = string.Empty;
    private string tempBuyCodeStr = string.Empty;
    private int tempBuyQty;

    private int resultTotalScore;
    private bool gotoShop;

    public StorePopupView storePopupView;

    private int shortMap = 5;
    private int anyMapRealIndex;
    private int anyMapIndex;
    private int keepMap;
    private int bubbleMapIndex;
    private int randomBtnNum;

    private Vector3 oddOffset = Vector3.zero;
    private Vector3 oddOffsetLocal = Vector3.zero;
    private Vector3 currPlayerPos = Vector3.zero;
    /// <summary>
    /// Offsets only along z, by -2.
    /// </summary>
    private Vector3 crashBubbleOffset = new Vector3(0f, 0f, -2f);
    public Vector3 lastMapPosVector = Vector3.zero;
    private Vector3 newSmallMapVector = new Vector3(270f, 180f, 0f);
    private Queue mapQueue = new Queue();
    private int createPlaneMax = 1;

    private Vector3 bubbleEuler = new Vector3(-90f, 180f, 0f);
    private Vector3 newBubbleEuler = new Vector3(0f, 180f, 0f);
    BearLineInfo mBubble;
    List<BearLineInfo> mBubbleList = new List<BearLineInfo>();
    private int[] tutoBubble = new int[]{ 1, 0, 1};     // player, goal, player
    private int[] tutoOneBubble = new int[]{ 0, 0, 0};
    private int[] tutoTwoBubble = new int[]{ 2, 2, 2};
    private int bubbleLeftLineNum;
    private int bubbleRightLineNum;
    private Vector3 tempPosOffset;
    private Vector3 newBubblePos;
    private Vector3 tempNewBubblePos;
    private int gogoLastBubbleNum;
    private int sameNum = -1;

    /// <summary>
    /// Rectangular 5 by 30 array; C# requires every row of a rectangular array to have the same
    /// length, so each row holds exactly 30 values. The four tables below have the same 5 by 30
    /// shape.
    /// </summary>
    private int[,] feverCoin3Pattern = new int[,]{ { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16},
        { 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4},
        { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8},
        { 8, 8, 8, 8, 16, 16, 8, 8, 4, 4, 8, 8, 16, 16, 8, 8, 4, 4, 8, 8, 16, 16, 8, 8, 4, 4, 8, 8, 16, 16},
        { 28, 28, 28, 28, 28, 20, 20, 20, 20, 8, 4, 4, 4, 16, 16, 16, 8, 8, 8, 20, 20, 20, 20, 8, 20, 20, 20, 8, 8, 8}
    };
		
	private int[,] feverCoin4Pattern = new int[,]{ { 4, 8, 16, 32, 32, 32, 16, 16, 8, 8, 4, 4, 4, 4, 4, 8, 8, 8, 8, 8, 16, 16, 16, 16, 16, 32, 32, 32, 32, 32},
		{ 32, 16, 8, 4, 4, 4, 8, 8, 16, 16, 32, 32, 32, 32, 32, 16, 16, 16, 16, 16, 8, 8, 8, 8, 8, 4, 4, 4, 4, 4},
		{ 60, 24, 36, 24, 36, 24, 36, 24, 36, 24, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24},
		{ 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 48, 48, 48, 48, 48, 48, 48, 48, 48, 48},
		{ 60, 36, 24, 36, 24, 36, 24, 36, 24, 36, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36}};

	private int[,] feverCoin5Pattern = new int[,]{ { 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 48, 48, 48, 48, 48, 48, 48, 48, 48, 48},
		{ 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6},
		{ 8, 8, 8, 8, 8, 28, 62, 62, 62, 62, 62, 28, 28, 28, 62, 62, 62, 28, 28, 28, 34, 34, 34, 34, 34, 34, 34, 34, 34, 34},
		{ 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 56, 56, 56, 56, 56, 56, 56, 56, 56, 56},
		{ 56, 56, 56, 56, 56, 56, 56, 56, 56, 56, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14}};
		
	private int[,] feverCoin6Pattern = new int[,]{ { 66, 34, 18, 10, 6, 6, 6, 6, 6, 12, 12, 12, 12, 12, 24, 24, 24, 24, 24, 48, 48, 48, 48, 48, 48, 96, 96, 96, 96, 96},
		{ 66, 68, 72, 90, 96, 96, 96, 96, 96, 48, 48, 48, 48, 48, 24, 24, 24, 24, 24, 12, 12, 12, 12, 12, 12, 6, 6, 6, 6, 6},
		{ 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 112, 112, 112, 112, 112, 112, 112, 112, 112, 112},
		{ 96, 96, 48, 48, 24, 24, 12, 12, 6, 6, 42, 42, 42, 42, 42, 42, 42, 42, 42, 42, 84, 84, 84, 84, 84, 84, 84, 84, 84, 84},
		{ 6, 6, 12, 12, 24, 24, 48, 48, 96, 96, 84, 84, 84, 84, 84, 84, 84, 84, 84, 84, 42, 42, 42, 42, 42, 42, 42, 42, 42, 42}};

	private int[,] feverCoin7Pattern = new int[,]{ { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 96, 96, 96, 96, 96, 96, 96, 96, 96, 96},
		{ 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
		{ 127, 127, 62, 62, 62, 62, 28, 28, 28, 8, 8, 8, 8, 8, 8, 8, 8, 8, 28, 62, 127, 62, 28, 127, 28, 127, 127, 127, 127, 127},
		{ 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 112, 112, 112, 112, 112, 112, 112, 112, 112, 112},
		{ 112, 112, 112, 112, 112, 112, 112, 112, 112, 112, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7}};

    private Vector3 feverCoinPos = Vector3.zero;
    private Quaternion coinQuater = Quaternion.identity;

    /// <summary>
    /// Built from Screen size in Awake (Screen is not read while the component is constructed), so
    /// it will not follow a later change of resolution or orientation.
    /// </summary>
    private Rect mouseInvalide;

    private int tempDuduComboNum = 1;
    private bool luluFlyEarly = true;

	// Coin Flash Bezier
	public Vector3 coinFlashOffset = new Vector3(0f,0f,0f);

    // Item effects
    private Transform[] shieldTrans = new Transform[7];

    private Vector3 skillIconPos = new Vector3(0f, -50f, 0f);

    // Transforms
    private Vector3 newColorCharPos = Vector3.zero;
    /// <summary>
    /// Five slots, each holding the enum name PUZZLERUN_COLOR.NONE produces.
    /// </summary>
    private string[] currBtnName = new string[]{PUZZLERUN_COLOR.NONE.ToString(), PUZZLERUN_COLOR.NONE.ToString(),
        PUZZLERUN_COLOR.NONE.ToString(), PUZZLERUN_COLOR.NONE.ToString(), PUZZLERUN_COLOR.NONE.ToString()};
    /// <summary>
    /// Each of the five entries starts at 21, one past the last index of the 21-slot
    /// puzzleColorLinePos built in Start.
    /// </summary>
    private int[] currentColor = new int[]{ 21, 21, 21, 21, 21 };

    /// <summary>
    /// Read-only access to the last instance whose Awake ran; returns null before any Awake.
    /// </summary>
    public static GameManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Sets up shared state that Start and other components read: the static instance, the data
    /// object, the screen rectangle, and the music and pool singletons. Every Awake runs before any
    /// Start, so Start can rely on these.
    /// </summary>
    void Awake()
    {
        instance = this;
        dataInstance = A.k.asf;
        mouseInvalide = new Rect(0, 160.0f, Screen.width, Screen.height - 200);
        // Plain assignment, so it replaces any handler already stored in onLoginError.
        dataInstance.onLoginError = DuplicatedLogin;
        // Gives the data object a reference back to this component.
        dataInstance.gm = instance;

        // >>>>>>>>>>>>>>>>>>> menu깔고 다시 ingame실행시 또 생성되기 때문.
        if(BgmManager.Instance == null)
        {
            // BgmManager.Instance is read again right after Instantiate, so a prefab whose
            // component registers itself while being instantiated is picked up; if it is still
            // null, only a log line in debug builds records it.
            Instantiate(bgmPrefab, Vector3.zero, Quaternion.identity);
            if(BgmManager.Instance == null)
            {
                if (Debug.isDebugBuild) Debug.Log("++++++++++++++++++++++++++++++++++ BGM NULL");
            }
            else
            {
                if (Debug.isDebugBuild) Debug.Log("++++++++++++++++++++++++++++++++++ create BGM ");
            }
        }
        // Taken after the creation attempt, so this holds whichever BgmManager exists now, or null
        // if none registered.
        bgmManager = BgmManager.Instance;
        // bgmIndex is 0 unless changed elsewhere, so on a fresh load the first track index is
        // requested.
        if(isSound)
            BgmManager.Instance.BgmPlay(bgmIndex, false, 1f);

		// Same create-then-recheck pattern as the music manager above.
		if(SpawnPools.Instance == null)
        {
			Instantiate(poolPrefab, Vector3.zero, Quaternion.identity);
			if(SpawnPools.Instance == null)
			{
				if (Debug.isDebugBuild) Debug.Log("++++++++++++++++++++++++++++++++++ SpawnPools NULL");
			}
			else
			{
				if (Debug.isDebugBuild) Debug.Log("++++++++++++++++++++++++++++++++++ create SpawnPools ");
			}
        }

		spawnPools = SpawnPools.Instance;
        // Both pool parents are read from the SpawnPools instance picked up just above.
        poolObjectTrans = spawnPools.spawnPoolObject.transform;
        poolParticleTrans = spawnPools.spawnPoolParticle.transform;

    }

    /// <summary>
    /// Runs after every Awake, so dataInstance is set; it marks the scene as in-game, allocates the
    /// lane arrays, then starts either the full tutorial or a normal run.
    /// </summary>
    void Start()
    {

        dataInstance.inGameScene = true;

        puzzleColorLinePos = new int[21];

        pauseBtnCollider.SetActive(true);

        // Both arrays are rebuilt here with maxLineCount slots, replacing anything set in the
        // inspector for lineObjs.
        lineObjs = new GameObject[maxLineCount];
        lineDustObjs = new GameObject[maxLineCount];
        // Only tutorial mode at step 0 goes to the full tutorial; tutorial mode at any other step
        // falls through to a normal start.
        if(dataInstance.isTutorialMode && dataInstance.tutorialStep == 0)
        {
            SetIngameTutorialTotal();
        }
        else
        {
            InGameSceneStart();
        }


    }

    /// <summary>
    /// Maps an error code to a popup: 0 marks a duplicated login, 1 and 4 both mark a network error
    /// with different messages. Any other code changes nothing and shows no popup.
    /// </summary>
    public void DuplicatedLogin(int errorType)
    {
        if(errorType == 0)
        {
            duplicated = true;
            networkErrorLabel.text = dataInstance.serverMsgDuplicatedLogin;
            networkErrorPopupGo.SetActive(true);
        }
        else if(errorType == 1)
        {
            networkError = true;
            networkErrorLabel.text = dataInstance.serverMsgNetworkError;
            networkErrorPopupGo.SetActive(true);
        }
        else if(errorType == 4)
        {
            networkError = true;
            networkErrorLabel.text = A.k.asf.serverMsgForceQuit;
            networkErrorPopupGo.SetActive(true);
        }
    }

    /// <summary>
    /// Either flag leads to Application.Quit after being cleared; duplicated is checked first. With
    /// neither flag set the click does nothing. Application.Quit has no effect in the Unity editor.
    /// </summary>
    public void ClickAlertOKBtn()
    {
        if(duplicated)
        {
            duplicated = false;
            Application.Quit();
        }
        else if(networkError)
        {
            networkError = false;
            Application.Quit();
        }
    }

    private void SetIngameTutorialTotal()
    {
        InitTutoTotalAction();
        tutoPanelGo.SetActive(true);
        tutoDescLabel.gameObject.SetActive(true);

        anyMapsAt1000M = new AnyMapAtPos[anyMapsForBeginner.Length];
        // After this anyMapsAt1000M and anyMapsForBeginner are the same array object, so a change
        // made through either field shows in both.
        anyMapsAt1000M = anyMapsForBeginner;

        ChangelineNumMax();

        ingameUiManager.Init(this);

        ResetMapValue();

    	ResetPlayerValue();
		RemoveBearLineInfo();
        ResetItemValue();
        ResetUIValue();

        // The map is built before the tutorial bubble and the player, and the player's three
        // bears are then placed in lanes 2 to 4, around the middle lane 3.
        CreateComingMap(true);
        CreateComingBubbleTuto(1);
    	CreatePlayer(3, false);

	    ReadyGame();
    }

    private void IngameTutorialTotalProc()
    {
		// Once the index passes the last line, the method stops doing anything.
		if(tutoProcMentIndex >= tutoMent.Length)
			return;

		// 앞의 20m이 지나가기 전까지는 다음 멘트 없음
		if(tutoProcMentIndex == 0)
		{
			if(playerController.position.z < 20f)
			{
				return;
			}
		}

        // When the index is 0 this point is reached only with z at 20 or more, so the inner test
        // always holds and the index moves from 0 to 1 a single time.
        if(tutoProcMentIndex == 0)
		{
			if(playerController.position.z >= 20f)
				GetTutoNextAction();
		}

        // Phases 5 to 9 inclusive skip the freeze check. Example: phase 0, tutoProcCheckPos 10,
        // player z 25: 25 is greater than -20, so the stage is frozen.
        if (tutoProcPhase < 5 || tutoProcPhase > 9)
        {
            if (playerController.position.z > tutoProcCheckPos - 30f)
            {
                // The flag makes the freeze happen once; later calls change nothing until
                // waitTutoTotalMent is cleared again.
                if (!waitTutoTotalMent)
                {
                    waitTutoTotalMent = true;
                    gameStage = GAME_STAGE.FREEZE;
                }
            }
        }
    }

    private void InitTutoTotalAction()
    {
        tutoProcMentIndex = 0;
        tutoProcPhase = 0;

        SetTutoNeedAction();
    }

    /// <summary>
    /// Advances one line and refreshes the needed action; no upper bound is checked here, and
    /// IngameTutorialTotalProc stops calling it once the index reaches tutoMent's length.
    /// </summary>
    private void GetTutoNextAction()
    {
        ++tutoProcMentIndex;
        SetTutoNeedAction();
    }

//-------------------------------------------------------------------

    private Transform tempSpawnedComingObj;
    private float lastComingBubblePos;
    private int tempRandomBearInterval = 0;
    private float feverCoinLastPos;
    public float lastComingObjPos;
    private float comingOjbInterval;

    private int tempNeedColor;
    private int tempNeedSelectColor;

	public int templineNumStart;
    public int templineNumMax = 0;

    private int tempFeverColor = 0;
    private float tempIntervalSmall;

    private bool tempGetCoinPos;

    private bool isReadyCombo = false;

    private int prevCount;
    private int currBearCount;
    private float popoTimeStop;

    private bool mumuChangeCoin;
    private bool fullBeforeFly;
    private float tempPosAfterSkill;
    private Transform tempFlyTail;

    private bool applyMorePlay;

    // Color Custom
    private int costomColorNum;

    // 아이템 중복 출몰 방지
    public int passGogoChance = 15;
    public int paintBubbleChance = 20;

    //Etc
    private bool timesUp;
	private int nextCheckMeter;

	private int mapCurveIndexBeforeFever;

	// Add costom pool bubble value
	public float updownRatioCurve = 0.2f;
    public float sideRatioCurve = 0.3f;

    // lulu tail effect
    public Vector3 luluTailOffset = new Vector3(0f,3f,1f);

	/// <summary>
	/// Starts at -20.
	/// </summary>
	public float firstBearPos = -20f;
    public bool feverToZero = true;

    public int startItemLv = 1;
    /// <summary>
    /// Five slots, each starting at 0.
    /// </summary>
    public int[] needTouchNums = new int[5];

	private int tempTimeUpIndex;
    /// <summary>
    /// Eleven values counting down from 10 to 1, with 1 appearing twice at the end.
    /// </summary>
    public float[] timeUpArray = new float[]{10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 1};
}
