/*
 * Keeps a record of what should be playing instead of producing sound. Every effect method builds
 * a name and passes it to Effect, which stores it in lastEffect. Music calls end in the
 * three-argument BgmPlay, which stores the track index and copies the current music option into
 * isBgmPlay. Other scripts reach the object through the static Instance that Awake sets.
 */
using UnityEngine;

/// <summary>
/// Music and sound effects. One instance lives across scenes (created from bgmPrefab). Audio output
/// belongs to the engine; this keeps which track plays and the last effect played. Music plays
/// while the music option (A.k.asf.bgmOn) is on, effects while the effects option (effectOn) is on.
/// </summary>
public class BgmManager : MonoBehaviour
{
	/// <summary>
	/// Awake sets this without checking for an earlier instance, so the most recent one to wake
	/// wins.
	/// </summary>
	public static BgmManager Instance;

	public bool isBgmPlay;
	/// <summary>
	/// Stays -1 until the first BgmPlay call.
	/// </summary>
	public int bgmIndex = -1;
	public string lastEffect = string.Empty;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void BgmPlay(int index) { BgmPlay(index, false, 1f); }
	public void BgmPlay(int index, bool fromStart) { BgmPlay(index, fromStart, 1f); }

	/// <summary>
	/// fromStart and volume are accepted but not stored. For example, BgmPlay(2) while the music
	/// option is off gives bgmIndex 2 and isBgmPlay false.
	/// </summary>
	public void BgmPlay(int index, bool fromStart, float volume)
	{
		bgmIndex = index;
		isBgmPlay = A.k.asf.bgmOn;
	}

	/// <summary>
	/// Names are built by concatenation: IntroPlay(3) records "Intro3", and CharSound(4, 1) records
	/// "Char4_1".
	/// </summary>
	public void IntroPlay(int index) { Effect("Intro" + index); }
	/// <summary>
	/// The season becomes the track index, and fever is passed as fromStart.
	/// </summary>
	public void SeasonBgmPlay(int season, bool fever) { BgmPlay(season, fever); }
	/// <summary>
	/// Clears isBgmPlay even when the effects option is off.
	/// </summary>
	public void GameoverPlay() { isBgmPlay = false; Effect("Gameover"); }
	public void TimeOffSound(bool on) { Effect(on ? "TimeOff" : "TimeOffEnd"); }
	public void Combo(int combo) { Effect("Combo" + combo); }
	public void FeverReady(int phase) { Effect("FeverReady" + phase); }
	public void AddChar(int count) { Effect("AddChar" + count); }
	public void LostChar() { Effect("LostChar"); }
	public void CharMotion() { Effect("CharMotion"); }
	public void ButtonPlay(int index) { Effect("Button" + index); }
	public void SkillPlay(int index) { Effect("Skill" + index); }
	public void CharSound(int character, int kind) { Effect("Char" + character + "_" + kind); }
	public void CoinPlay() { Effect("Coin"); }
	public void UseShield() { Effect("UseShield"); }
	public void StartShield() { Effect("StartShield"); }
	public void GogoBomb() { Effect("GogoBomb"); }
	public void CheckpointPlay(int index) { Effect("Checkpoint" + index); }
	public void UI_Btn() { Effect("UI_Btn"); }
	public void UI_Gacha() { Effect("UI_Gacha"); }
	public void UI_GachaSceneMove() { Effect("UI_GachaSceneMove"); }
	public void UI_HeartMove() { Effect("UI_HeartMove"); }
	public void UI_HighScore() { Effect("UI_HighScore"); }
	public void UI_LevelUp() { Effect("UI_LevelUp"); }
	public void UI_Pang() { Effect("UI_Pang"); }
	public void UI_PaperShifting() { Effect("UI_PaperShifting"); }
	public void UI_RankingUp() { Effect("UI_RankingUp"); }
	public void UI_SceneMove() { Effect("UI_SceneMove"); }
	public void UI_Score(bool b) { Effect("UI_Score"); }
	public void UI_Yaho() { Effect("UI_Yaho"); }

	void Effect(string name)
	{
		// With effects off, lastEffect keeps the name of the previous effect.
		if (A.k.asf.effectOn)
			lastEffect = name;
	}
}
