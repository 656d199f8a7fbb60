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
