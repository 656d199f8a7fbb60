/*
 * Drives the shop's start-character picker, the options screen and a set of timed coroutines for
 * results, loading, daily login and screenshots. The five start slots live in tempStartingNum,
 * where -1 marks an empty slot. ReleaseStartingBtn empties a slot, and SaveStartChar fills the
 * empty ones with owned, unchecked characters, persists all five and redraws the start sprites.
 * Each option toggle flips a flag on dataInstance or on the local user's extraData, persists it
 * with ObscuredPrefs or ES2 and switches the matching OnOffBar sprite. The coroutines order UI
 * changes with WaitForSeconds, then hand off to other ShopManager methods such as InitShopManager,
 * ScoreCountOver and ResultRestSetValue.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook;
using UnityEngine;

public partial class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Fills each empty slot with the first character, in index order, that is owned (level above
	/// zero) and not yet checked. It then marks that character's check, so the next empty slot
	/// takes a different one. Example: slots [2,-1,-1,0,1], with characters 0–4 owned and 0, 1 and
	/// 2 checked, become [2,3,4,0,1].
	/// </summary>
	private void SaveStartChar()
	{
		for (int i = 0; i < 5; i++)
		{
			if (tempStartingNum[i] != -1)
			{
				continue;
			}
			for (int j = 0; j < dataInstance.charLevel.Length; j++)
			{
				// If every owned character's check is already active, the slot stays -1 and is saved
				// as -1.
				if (!shopSeleectView.selectCheckGo[j].activeSelf && dataInstance.charLevel[j] > 0)
				{
					tempStartingNum[i] = j;
					shopSeleectView.selectCheckGo[j].SetActive(true);
					break;
				}
			}
		}
		// Copies all five slots into A.k.asf.charStartNum and saves each one under its own key built from
		// the userKeyPrefix prefix and the slot index.
		for (int k = 0; k < 5; k++)
		{
			A.k.asf.charStartNum[k] = tempStartingNum[k];
			ObscuredPrefs.SetInt(A.k.asf.userKeyPrefix + "StartingNum" + k, A.k.asf.charStartNum[k]);
		}
		for (int l = 0; l < 5; l++)
		{
			// The sprite name is the charName entry plus the charCostume value for that character.
			int costume = dataInstance.charCostume[dataInstance.charStartNum[l]];
			shopItemView.startNewSprite[l].spriteName = dataInstance.charName[dataInstance.charStartNum[l]] + costume;
			shopItemView.startNewSprite[l].MakePixelPerfect();
			shopItemView.startNewLvLabel[l].text = "Lv. " + dataInstance.charLevel[dataInstance.charStartNum[l]];
		}
	}

	/// <summary>
	/// Saves the start slots and returns to the item view. If a shop end state was stashed before
	/// the gacha opened, it is restored, and resetting the stash to -1 makes that happen only once.
	/// </summary>
	public void ClickCharSelecetCloseBtn()
	{
		SaveStartChar();
		viewState = ViewState.SHOP_ITEM;
		if (endStateBeforeGacha >= 0)
		{
			shopEndState = endStateBeforeGacha;
			endStateBeforeGacha = -1;
		}
		for (int i = 0; i < 5; i++)
		{
			int costume = dataInstance.charCostume[dataInstance.charStartNum[i]];
			shopItemView.startNewSprite[i].spriteName = dataInstance.charName[dataInstance.charStartNum[i]] + costume;
			shopItemView.startNewSprite[i].MakePixelPerfect();
			shopItemView.startNewLvLabel[i].text = "Lv. " + dataInstance.charLevel[dataInstance.charStartNum[i]];
		}
	}

	/// <summary>
	/// Records the picker as prevState before switching to the gacha view and building it.
	/// </summary>
	public void ClickCharSelectGachaBtn()
	{
		prevState = ViewState.SHOP_SELECT_CHAR;
		viewState = ViewState.SHOP_GACHA;
		SetGachaView();
	}

	/// <summary>
	/// Records the picker as prevState, then hands off to ClickMainShopBtn.
	/// </summary>
	public void ClickCharSelectShopBtn()
	{
		prevState = ViewState.SHOP_SELECT_CHAR;
		ClickMainShopBtn();
	}

	/// <summary>
	/// Empties a start slot only while its button sprite is showing. The slot's character loses its
	/// check mark, the button hides and the slot becomes -1, so SaveStartChar will refill it.
	/// </summary>
	private void ReleaseStartingBtn(int btnNum)
	{
		if (shopSeleectView.startBtnSprite[btnNum].gameObject.activeSelf)
		{
			shopSeleectView.selectCheckGo[tempStartingNum[btnNum]].SetActive(false);
			shopSeleectView.startBtnSprite[btnNum].gameObject.SetActive(false);
			tempStartingNum[btnNum] = -1;
		}
	}

	/// <summary>
	/// Each of the five start buttons releases its own slot, 0 through 4.
	/// </summary>
	public void ClickStartingBtnOne()
	{
		ReleaseStartingBtn(0);
	}

	public void ClickStartingBtnTwo()
	{
		ReleaseStartingBtn(1);
	}

	public void ClickStartingBtnThree()
	{
		ReleaseStartingBtn(2);
	}

	public void ClickStartingBtnFour()
	{
		ReleaseStartingBtn(3);
	}

	public void ClickStartingBtnFive()
	{
		ReleaseStartingBtn(4);
	}

	public void ClickOptionBtn()
	{
		SetOptionView();
	}

	/// <summary>
	/// Syncs the option widgets with stored state. The heart bar is inverted: rejectHeart true
	/// shows Off, so the bar reads On while hearts are not rejected.
	/// </summary>
	public void SetOptionView()
	{
		if (dataInstance.bgmOn)
		{
			optionBgmSprite.spriteName = "OnOffBar_On";
		}
		else
		{
			optionBgmSprite.spriteName = "OnOffBar_Off";
		}
		if (dataInstance.effectOn)
		{
			optionSoundEffectSprite.spriteName = "OnOffBar_On";
		}
		else
		{
			optionSoundEffectSprite.spriteName = "OnOffBar_Off";
		}
		if (dataInstance.pushOn)
		{
			optionNotifySprite.spriteName = "OnOffBar_On";
		}
		else
		{
			optionNotifySprite.spriteName = "OnOffBar_Off";
		}
		if (KakaoLocalUser.Instance.extraData.rejectHeart)
		{
			optionRejectSprite.spriteName = "OnOffBar_Off";
		}
		else
		{
			optionRejectSprite.spriteName = "OnOffBar_On";
		}
		// A Facebook login type shows the login button and hides logout; any other login type does
		// the opposite.
		if (dataInstance.hspLoginType == HSPCore.HSPLoginType.HSPLoginTypeFacebook)
		{
			optionFbLoginBtnGo.SetActive(true);
			optionFbLogoutBtnGo.SetActive(false);
		}
		else
		{
			optionFbLoginBtnGo.SetActive(false);
			optionFbLogoutBtnGo.SetActive(true);
		}
		optionUserIdLabel.text = KakaoLocalUser.Instance.sno.ToString();
	}

	/// <summary>
	/// Flips background music and calls BgmPlay for track 0 with the new on/off state and a 0.5
	/// argument.
	/// </summary>
	public void ClickOptionBgmBtn()
	{
		dataInstance.bgmOn = !dataInstance.bgmOn;
		if (dataInstance.bgmOn)
		{
			bgmManager.BgmPlay(0, true, 0.5f);
			optionBgmSprite.spriteName = "OnOffBar_On";
		}
		else
		{
			bgmManager.BgmPlay(0, false, 0.5f);
			optionBgmSprite.spriteName = "OnOffBar_Off";
		}
		// The setting is saved only after playback changes, under the userKeyPrefix prefix plus the bgmKey key.
		ObscuredPrefs.SetBool(dataInstance.userKeyPrefix + (string)dataInstance.bgmKey, dataInstance.bgmOn);
	}

	/// <summary>
	/// Unlike the music toggle, this saves the flag before updating the sprite, and it changes no
	/// playback.
	/// </summary>
	public void ClickOptionSoundEffectBtn()
	{
		dataInstance.effectOn = !dataInstance.effectOn;
		ObscuredPrefs.SetBool(dataInstance.userKeyPrefix + (string)dataInstance.effectKey, dataInstance.effectOn);
		if (dataInstance.effectOn)
		{
			optionSoundEffectSprite.spriteName = "OnOffBar_On";
		}
		else
		{
			optionSoundEffectSprite.spriteName = "OnOffBar_Off";
		}
	}

	/// <summary>
	/// Keeps the user number as previousUserId only for a Facebook login and clears it otherwise.
	/// Both call numbers are set to -1 before HSPCore is asked to log out through LogoutCB.
	/// </summary>
	public void ClickLogoutBtn()
	{
		if (dataInstance.hspLoginType == HSPCore.HSPLoginType.HSPLoginTypeFacebook)
		{
			dataInstance.previousUserId = KakaoLocalUser.Instance.sno.ToString();
		}
		else
		{
			dataInstance.previousUserId = string.Empty;
		}
		GameMaster.Instance.prevCallNumber = (GameMaster.Instance.callNumber = -1);
		HSPCore.GetInstance().Logout(new CallbackManager.LogoutCB());
	}

	public void ClickWithdrawAccountOKBtn()
	{
		HSPCore.GetInstance().WithdrawAccount(new CallbackManager.WithdrawCB());
	}

	/// <summary>
	/// Only a completed withdrawal asks GameMaster to leave; false does nothing.
	/// </summary>
	public void OnWithdrawCallback(bool onComplete)
	{
		if (onComplete)
		{
			GameMaster.Instance.RequestLeave();
		}
	}

	/// <summary>
	/// Replays the tutorial from step 0 by setting both tutorial flags, showing d40ColGo and
	/// starting StartGameDelay.
	/// </summary>
	public void OptionTutoStart()
	{
		d40ColGo.SetActive(true);
		dataInstance.isTutorialAgain = true;
		dataInstance.isTutorialMode = true;
		dataInstance.tutorialStep = 0;
		StartCoroutine(StartGameDelay());
	}

	public void OptionInfoReadyService()
	{
		optionInfoPupupLabel.text = "PUZZLE RUN\nGAME DESIGN: Torretia";
		optionInfoPopupGo.SetActive(true);
	}

	public void OptionContactUsBtn()
	{
		Application.OpenURL("http://cs.toast.com/ver3/hsp/index.nhn?alias=YOUR_APP_ALIAS&_adminLocale=en");
	}

	public void OptionFollowUsBtn()
	{
		Application.OpenURL("https://www.facebook.com/ExamplePage ");
	}

	/// <summary>
	/// Flips push notices and saves the flag, then updates the sprite and sends the same state to
	/// HSPMessage.
	/// </summary>
	public void ClickRejectNotice()
	{
		dataInstance.pushOn = !dataInstance.pushOn;
		ObscuredPrefs.SetBool(dataInstance.userKeyPrefix + (string)dataInstance.pushKey, dataInstance.pushOn);
		if (dataInstance.pushOn)
		{
			optionNotifySprite.spriteName = "OnOffBar_On";
			HSPMessage.SetPushNotification(true, new CallbackManager.SetPushNotificationCB());
		}
		else
		{
			optionNotifySprite.spriteName = "OnOffBar_Off";
			HSPMessage.SetPushNotification(false, new CallbackManager.SetPushNotificationCB());
		}
	}

	/// <summary>
	/// Toggles rejectHeart on the local user's extraData; the bar shows On when hearts are
	/// accepted.
	/// </summary>
	public void ClickRejectHeart()
	{
		if (KakaoLocalUser.Instance.extraData.rejectHeart)
		{
			KakaoLocalUser.Instance.extraData.rejectHeart = false;
			optionRejectSprite.spriteName = "OnOffBar_On";
			// Both branches save under the same key, built from saveKeyPrefix, the user number and rejectHeartKey, so the
			// stored flag always matches the toggled state.
			ES2.Save(KakaoLocalUser.Instance.extraData.rejectHeart, (string)A.k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno + dataInstance.rejectHeartKey);
		}
		else
		{
			KakaoLocalUser.Instance.extraData.rejectHeart = true;
			optionRejectSprite.spriteName = "OnOffBar_Off";
			ES2.Save(KakaoLocalUser.Instance.extraData.rejectHeart, (string)A.k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno + dataInstance.rejectHeartKey);
		}
	}

	/// <summary>
	/// Puts the shop back on the skill sub-state with end state 0 whenever it is left for another
	/// view.
	/// </summary>
	private void ResetShopState()
	{
		shopSubState = SHOPSUB_STATE.SKILL;
		shopEndState = 0;
	}

	/// <summary>
	/// These three leave the shop only when viewState is SHOP; from any other view they do nothing.
	/// </summary>
	private void Shop_MainMenu()
	{
		if (viewState == ViewState.SHOP)
		{
			viewState = ViewState.MAINMENU;
			ResetShopState();
		}
	}

	private void Shop_CoinBtn()
	{
		if (viewState == ViewState.SHOP)
		{
			viewState = ViewState.COIN;
			ResetShopState();
		}
	}

	private void Shop_JewelBtn()
	{
		if (viewState == ViewState.SHOP)
		{
			viewState = ViewState.JEWEL;
			ResetShopState();
		}
	}

	/// <summary>
	/// Shows the loading fog and polls every 0.1 s until GameMaster reports the game-server login,
	/// so InitShopManager never runs before that login.
	/// </summary>
	private IEnumerator RoutineStartDelay()
	{
		d55LoadingFogGo.SetActive(value: true);
		while (!GameMaster.Instance.onLoginGameServer)
		{
			yield return new WaitForSeconds(0.1f);
		}
		d55LoadingFogGo.SetActive(value: false);
		InitShopManager();
	}

	/// <summary>
	/// Hides the unlock effect after half a second, then moves on to CheckLoginEvent.
	/// </summary>
	private IEnumerator RoutineHideCharUnlock(GameObject target)
	{
		yield return new WaitForSeconds(0.5f);
		target.SetActive(value: false);
		CheckLoginEvent();
	}

	/// <summary>
	/// Shows the completion mark at index completeNum, then requests the reward for the first daily
	/// event. The request passes the 1-based day completeNum + 1 and the current time in ticks as a
	/// string. Example: completeNum 2 lights mark 2 and requests day 3.
	/// </summary>
	private IEnumerator RoutineCompleteDaily(int completeNum)
	{
		yield return new WaitForSeconds(0.8f);
		dailyLoginCompleteGo[completeNum].SetActive(value: true);
		yield return new WaitForSeconds(0.3f);
		GameMaster.Instance.RequestEventReward(dataInstance.dailyEventList[0].notice_seq, completeNum + 1, A.k.asf.GetCurrentTime().Ticks.ToString(), DailyLoginRewardCallback);
	}

	/// <summary>
	/// Counts the three result labels up from zero in 0.02 s steps while totalCount stays under
	/// 0.9, about 45 steps, each adding the final value times countUnit. Afterwards the labels get
	/// the exact totals, because the stepped float sums need not land on them.
	/// </summary>
	private IEnumerator RoutineResultCountPlus()
	{
		float totalCount = 0f;
		float myScoreCount = 0f;
		float myMoneyCount = 0f;
		float myExpCount = 0f;
		bgmManager.UI_Score(b: true);
		while (totalCount < 0.9f)
		{
			totalCount += 0.02f;
			myScoreCount += A.k.asf.resultScore * countUnit;
			myMoneyCount += A.k.asf.resultCoin * countUnit;
			myExpCount += A.k.asf.resultBaseExp * countUnit;
			resultView.totalScoreLabel.text = ((int)myScoreCount).ToString("n0");
			resultView.coinCountLabel.text = ((int)myMoneyCount).ToString("n0");
			resultView.gameExpLabel.text = ((int)myExpCount).ToString("n0");
			yield return new WaitForSeconds(0.02f);
		}
		bgmManager.UI_Score(b: false);
		resultView.totalScoreLabel.text = A.k.asf.resultScore.ToString("n0");
		resultView.coinCountLabel.text = A.k.asf.resultCoin.ToString("n0");
		resultView.gameExpLabel.text = A.k.asf.resultBaseExp.ToString("n0");
		yield return new WaitForSeconds(0.4f);
		ScoreCountOver();
	}

	/// <summary>
	/// After 2 s this hides the start character's outline and returns the particle to the pool. The
	/// last 0.2 s wait only delays the coroutine's end.
	/// </summary>
	private IEnumerator RoutineResultBtnOpen(int outlineNum, Transform target)
	{
		yield return new WaitForSeconds(2f);
		resultView.startCharOutline[outlineNum].SetActive(value: false);
		spawnPools.spawnPoolParticle.Despawn(target);
		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Runs the same count-up, but starts from the base results and animates only a bonus score,
	/// extra reward or bonus exp that exceeds 2; smaller ones leave their label unchanged. The
	/// final labels show base plus bonus whether or not it was animated.
	/// </summary>
	private IEnumerator RoutineResultAdCountPlus()
	{
		float totalCount = 0f;
		float myScoreCount = A.k.asf.resultScore;
		float myMoneyCount = A.k.asf.resultCoin;
		float myExpCount = A.k.asf.resultBaseExp;
		bgmManager.UI_Score(b: true);
		while (totalCount < 0.9f)
		{
			totalCount += 0.02f;
			if (A.k.asf.resultBonusScore > 2)
			{
				myScoreCount += A.k.asf.resultBonusScore * countUnit;
				resultView.totalScoreLabel.text = ((int)myScoreCount).ToString("n0");
			}
			if (A.k.asf.resultExtraReward > 2)
			{
				myMoneyCount += A.k.asf.resultExtraReward * countUnit;
				resultView.coinCountLabel.text = ((int)myMoneyCount).ToString("n0");
			}
			if (A.k.asf.resultBonusExp > 2)
			{
				myExpCount += A.k.asf.resultBonusExp * countUnit;
				resultView.gameExpLabel.text = ((int)myExpCount).ToString("n0");
			}
			yield return new WaitForSeconds(0.02f);
		}
		bgmManager.UI_Score(b: false);
		resultView.totalScoreLabel.text = (A.k.asf.resultScore + A.k.asf.resultBonusScore).ToString("n0");
		resultView.coinCountLabel.text = (A.k.asf.resultCoin + A.k.asf.resultExtraReward).ToString("n0");
		resultView.gameExpLabel.text = (A.k.asf.resultBaseExp + A.k.asf.resultBonusExp).ToString("n0");
		yield return new WaitForSeconds(0.2f);
		ResultRestSetValue();
	}

	/// <summary>
	/// Waits 2.5 s, then calls ReverseRankLabel on reverseView.
	/// </summary>
	private IEnumerator RoutinePopupClose()
	{
		yield return new WaitForSeconds(2.5f);
		reverseView.ReverseRankLabel();
	}

	/// <summary>
	/// Waits for the end of the frame so ReadPixels copies the fully rendered screen into an RGB24
	/// texture, which is encoded to PNG and then destroyed.
	/// </summary>
	private IEnumerator RoutineScrennshot()
	{
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture2D.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		texture2D.Apply();
		byte[] bytes = texture2D.EncodeToPNG();
		Destroy(texture2D);
		new WWWForm().AddBinaryData("image", bytes, "InteractiveConsole.png");
		// Only a Facebook login posts a feed story; the 10 social points and RequestShareScore
		// follow for every login type.
		if (LoginManager.Instance.LoginType == eLoginType.Facebook)
		{
			string message = string.Empty;
			string linkName = "linkName Torretia";
			string linkCaption = "linkCaption Torretia";
			string linkDescription = "linkDescription Torretia";
			string picture = string.Empty;
			string mediaSource = string.Empty;
			string actionName = string.Empty;
			string actionLink = string.Empty;
			string reference = string.Empty;
			Dictionary<string, string[]> to = null;
			FB.Feed(message, string.Empty, linkName, linkCaption, linkDescription, picture, mediaSource, actionName, actionLink, reference, to, SendScreenshotCallback);
		}
		dataInstance.userSocialPoint += 10;
		GameMaster.Instance.RequestShareScore(10);
		resultBestScorePanelGo.SetActive(value: false);
		resultBestAlarmGo.SetActive(value: true);
	}

	/// <summary>
	/// Loads only URLs ending in lowercase jpg or png, and a URL shorter than three characters
	/// makes Substring throw. On error the texture is left unchanged and the error is logged.
	/// </summary>
	public IEnumerator LoadUrlTexture(string url, UITexture texture)
	{
		if (url.Substring(url.Length - 3, 3) == "jpg" || url.Substring(url.Length - 3, 3) == "png")
		{
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null)
			{
				texture.mainTexture = www.texture;
				texture.MakePixelPerfect();
			}
			else
			{
				Debug.Log(www.error.ToString());
			}
		}
	}

	/// <summary>
	/// Plays the heart move 0.2 s after starting, then starts the game 0.2 s later.
	/// </summary>
	public IEnumerator RoutineHeartMove()
	{
		yield return new WaitForSeconds(0.2f);
		UI_HeartMove();
		yield return new WaitForSeconds(0.2f);
		StartGameInNewPanel();
	}

	/// <summary>
	/// Adds tempMissionAddValue to the shown progress. A value under 10 is added at once and the
	/// loop ends after one tick; otherwise a tenth is added every 0.1 s for ten ticks. Example: 50
	/// adds 5 per tick over one second.
	/// </summary>
	public IEnumerator ExpFillIE()
	{
		int countNum = 0;
		while (countNum < 10)
		{
			yield return new WaitForSeconds(0.1f);
			if (tempMissionAddValue < 10f)
			{
				tempMyMissionValue += tempMissionAddValue;
				countNum = 10;
			}
			else
			{
				tempMyMissionValue += tempMissionAddValue / 10f;
				countNum++;
			}
			shopMissionLabel.text = ((int)tempMyMissionValue).ToString() + " / " + dataInstance.missionMax.ToString();
			// Slider value is the current progress over dataInstance.missionMax; a zero missionMax gives an
			// infinite or NaN value.
			shopMissionSlider.value = tempMyMissionValue / dataInstance.missionMax;
		}
	}
}
