/// <summary>
/// The characters (in the order of the shop's buttons) and the other kinds of bubble a row can hold.
/// </summary>
public enum PUZZLERUN_COLOR
{
	TOTO, MUMU, LULU, POPO, DUDU, KIKI, PEPE, LEON, KYUKYU, WOOPA, FOOING, FOOOFOO, MELON, SHUSHU, NINA, HODI, COCO, DELPHY,
	GOGO, HOT, RED,
	NONE,
	BLACK, BLUE,
}

/// <summary>Which panel of the shop scene is up.</summary>
public enum ViewState { MAIN, MAINMENU, MY_CHAR_SELECT, SHOP, SHOP_CHAR, SHOP_COSTUME, SHOP_ITEM, SHOP_SELECT_CHAR, SHOP_GACHA, COIN, JEWEL }

public enum SHOPSUB_STATE { CHAR, SKILL }

/// <summary>The 18 achievements: three distance goals, three combo goals, one per colour group, two costume lines, three play counts and the two gachas.</summary>
public enum ACHIEVE_NUM
{
	RUN = 0, RUN_NAIJILIA = 2,
	COMBO = 3, COMBO_DIDI = 5,
	CHAR_YELLOW = 6,
	ALIEN_COSTUME = 11,
	GAME = 13, GAME_PLAY = 15,
	DRAW_BASIC = 16,
}

/// <summary>An achievement still counting (ING) or ready to claim (GET); a claimed one is 1.</summary>
public enum ACHIEVE_STATE { ING = -1, GET = 0 }

public enum SLOT_TYPE { RANK, WORLDRANK }

/// <summary>Reasons of the reward2 request (the level-up reward sends 2 as a literal).</summary>
public enum RECIEVED_REWARD_TYPE { GET_ACHEIVE = 3 }

// ---------------------------------------------------------------------------- the run

/// <summary>Where a run is: waiting, the "Ready/Go" count, running, frozen (tutorial), over.</summary>
public enum GAME_STAGE { MAINMENU, WAIT_TAP, INGAME_READY, INGAME_GO, FREEZE, GAMEOVER, STOP }

/// <summary>The cycle of a row coming at the bears: AFTER, READY, COIN_CRASH, BEFORE, CRASHING, AFTER_WAIT.</summary>
public enum CRASH { NONE, AFTER, READY, COIN_CRASH, BEFORE, CRASHING, AFTER_WAIT, CRASH }

/// <summary>
/// The bears' state; a run begins walking (the first value). The order carries meaning: the shield
/// only up to IN_GAME; the gogo bomb only up to NORMAL; wild gogo blocked between NORMAL and
/// INVINCILITY; walking dust up to WILD_GOGO.
/// </summary>
public enum PLAYER_STATE
{
	WALK, READY_CALL, IN_GAME, NORMAL, GOGO_BOBM, GOGO_OVER, WILD_GOGO, PASS_GOGO, WILD_GOGO_END,
	ATOM, PASS_HALF, FEVER, INVINCILITY, OUT_GAME,
}

/// <summary>How many lanes the row has; the value is the lane count.</summary>
public enum LINE_LEVEL { THREE_PLAYER = 3, FOUR_PLAYER, FIVE_PLAYER, SIX_PLAYER, SEVEN_PLAYER }

/// <summary>Skill flags by character: LULU's flight (no lane-move animation, no crash check).</summary>
public enum SKILL { FLY = PUZZLERUN_COLOR.LULU, MAGNET = PUZZLERUN_COLOR.LULU }

/// <summary>A run-wide skill: while warping (LULU's flight) the clock cannot end the run.</summary>
public enum GAME_SKILL { WARP = PUZZLERUN_COLOR.LULU, PLUSUP = PUZZLERUN_COLOR.KIKI }

/// <summary>What a tutorial line waits for (tutoNeedAction): 0 is nothing.</summary>
public enum TUTO_NEED_ACTION { ANY_TOUCH = 1, SLIDE, CHANGE_CHAR, GO_STRAIGHT, TIME_OVER }

/// <summary>The same values as TUTO_NEED_ACTION's tap and slide.</summary>
public enum ALL_TOUCH { CLICK = 1, SLIDE }

/// <summary>Tutorial rows (tutoProcPhase) at which a tap on a character's button is awaited: 3 changes the row, 10 fires its skill.</summary>
public enum TUTO_PHASE { WAIT_CHANGE_PEPE = 3, WAIT_CHANGE_GOGO = 10, WAIT_CHANGE_POPO }
public enum USEITEM_STATE { NONE, USING, LULU_HIDE, AFTER_USE, USED }
public enum ITEM_STATE { SHIELD, CHECK_TIMEUP }
public enum SWIPE_STATE { NONE, BEGAN, MOVE, ENDED }
public enum DOUBLETAB { NONE, CLICK, DOUBLE_READY }
public enum LINE_MOVE { NONE, LEFT, RIGHT }
public enum BEAR_ROT { NONE, ROTTING }
public enum WHO_PARENT { NONE, PLAYER }
public enum LEVEL_UP { OPEN_WORM, EXPAND_LANE, SHRINK_LANE }
public enum FX_TYPE { COIN_PARTICLE, COIN_PARTICLE_MK2 }
public enum COIN_TYPE { COIN, GOGO }
public enum PLAYER_GROUP { NONE = 0, TWO = 2 }
public enum PUZZLERUN_PLAYER_LEVEL { BEGINNER, NORMAL }
