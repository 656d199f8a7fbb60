/*
 * Handles the shop scene's server reward callbacks, its daily login calendar, and the post-game
 * result screen with its follow-up popups. Reward callbacks parse the server's "@cu" JSON into
 * currency, character, costume and item grants on dataInstance, then open a congratulation popup
 * chosen by tempEventIndex. CheckDailyLoginEvent decides between the daily popup and
 * CheckVoteEvent, which always ends in CheckMailList. The result flow runs SetResultPanel, then a
 * counting coroutine, then ResultRestSetValue and ScoreCountOver, and OnQueryScoreCallback later
 * applies exp and costume effects once. The reverse, level-up and share buttons then lead back to
 * CreateRankInfoWithKakao.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShopManager : MonoBehaviour {

	#region 서버콜백
	/// <summary>
	/// Handles one login event reward reply; it acts only on success, and only delivery_mode 0
	/// grants rewards here.
	/// </summary>
	private void LoginEventCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			if (int.Parse(net.result["delivery_mode"].ToString())==0)
			{
				JsonData rewardData = JsonMapper.ToObject(net.result["@cu"].ToString());
				// The server's message is the popup text, and each granted currency appends a
				// "+amount name" line to it.
				string congraStr = net.result["msg_complete"].ToString();
				
				// 보상지급
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "jewel")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== loginReward (jewel)");
					dataInstance.userJewel += int.Parse(rewardData["jewel"].ToString());
					congraStr += "\n+" + rewardData["jewel"].ToString() + " " + "Jewel";
				}		
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "coin")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== loginReward (coin)");
					dataInstance.userCoin += int.Parse(rewardData["coin"].ToString());
					congraStr += "\n+" + rewardData["coin"].ToString() + " " + "Coin";
				}
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "point"))
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== loginReward (point)");
					dataInstance.userSocialPoint += int.Parse(rewardData["point"].ToString());
					congraStr += "\n+" + rewardData["point"].ToString() + " " + "SocialPoint";
				}
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "heart")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== loginReward (heart)");
					dataInstance.userHeart += int.Parse(rewardData["heart"].ToString());
					congraStr += "\n+" + rewardData["heart"].ToString() + " " + "Heart";
				}							
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "items")) 
				{
					// Items arrive as a comma list. An entry starting with "c" is a character:
					// characters 1-2 give the index into charCodeArray, and character 3 is the
					// grade, where 0 means the character and any other digit is that costume slot.
					// For example "c051" marks costume 1 of charCodeArray[5] owned. Any other
					// entry adds the number from character 4 onward to itemStock at the two-digit
					// index.
					string[] spl = rewardData["items"].ToString().Split(',');
					for (int ii = 0; ii<spl.Length; ii++)
					{
						if (UnityEngine.Debug.isDebugBuild)
							UnityEngine.Debug.Log("=================================== loginReward : " + spl[ii]);
						if (spl[ii].Substring(0,1) == "c")
						{	
							int pp = int.Parse(spl[ii].Substring(1, 2));
							if (spl[ii].Substring(3,1) == "0")
							{
								// Only a character not owned yet (grade 0) is raised to 1; an owned
								// one skips the achievement and costume setup through continue.
								if (dataInstance.charLevel[dataInstance.charCodeArray[pp]] <= 0)
								{
									dataInstance.charLevel[dataInstance.charCodeArray[pp]] = 1;
									CheckCharAchieve(dataInstance.charColorGroup[dataInstance.charCodeArray[pp]]);
									CreateCostumeCharExtraOne(dataInstance.charCodeArray[pp]);
								}
								else
									continue;
							}
							else
							{
								// A costume already owned is skipped, so its achievement check
								// runs only on the first grant.
								if (dataInstance.costumeOwned[dataInstance.charCodeArray[pp], int.Parse(spl[ii].Substring(3,1))] <= 0)
								{
									dataInstance.costumeOwned[dataInstance.charCodeArray[pp], int.Parse(spl[ii].Substring(3,1))] = 1;
									CheckCostumeAchieve(int.Parse(spl[ii].Substring(3,1)));
								}
								else
									continue;
							}							
						}
						else
						{
							// The character at position 3 is not read; the count starts at
							// position 4.
							int pp = int.Parse(spl[ii].Substring(1, 2));
							dataInstance.itemStock[pp] += int.Parse(spl[ii].Substring(4));
						}
					}
				}
				// The top bar and heart count are refreshed only after every grant has been
				// applied.
				SetTopbarPanel();
				SetHeartCount();
				// tempEventIndex picks which congratulation label and popup to use, so both arrays
				// need at least as many slots as loginEventNoticeList has entries.
				shopMissionCongratLabel[tempEventIndex].text = congraStr;
				shopMissionCongratGo[tempEventIndex].SetActive(true);
				// Moving to the next event index and setting -2 once the list is used up happens
				// on both the reward path and the non-reward path.
				tempEventIndex++;
				if (tempEventIndex >= dataInstance.loginEventNoticeList.Count)
					tempEventIndex = -2;
			}
			else
			{
				tempEventIndex++;
				if (tempEventIndex >= dataInstance.loginEventNoticeList.Count)
					tempEventIndex = -2;
				// With no reward to show, the code goes straight on as if the mission popup's OK
				// were pressed.
				ClickMissionOKBtn();
			}
		}
	}
	/// <summary>
	/// With no daily event configured, it skips straight to the vote check; otherwise it compares
	/// the last reward time with the server's day-change and current times.
	/// </summary>
	private void CheckDailyLoginEvent()
	{
		if (A.k.asf.dailyEventList.Count <= 0)
		{
			if (Debug.isDebugBuild)
				Debug.Log("==================================== checkDaily noCount");
			CheckVoteEvent();
			return;
		}
		
		long nowTicks = dataInstance.GetNowServertDate().ToUniversalTime().Ticks;
		long dayChangeTicks = dataInstance.GetServerHourDateChange().ToUniversalTime().Ticks;
		// The stored ticks come from extraStr; an empty string counts as 0, which is below any
		// day-change time and so restarts at day 1.
		long lastRewardTicks = (A.k.asf.dailyEventList[0].extraStr.Length > 0) ? long.Parse(A.k.asf.dailyEventList[0].extraStr) : 0;
		
		if (Debug.isDebugBuild)
			Debug.Log("==================================== loginToday : " + new DateTime(nowTicks).ToString() + " , loginReward : " + new DateTime(lastRewardTicks).ToLocalTime().ToString());
		
		// 지금으로부터 마지막 보상받은 날짜 사이에 하루이상이 지났으면 1일째보상으로 변경(팝업)
		if (lastRewardTicks < dayChangeTicks)
		{
			SetDailyLoginPopup(1);
		}
		// 아니라면 1일을 더하고 팝업처리
		else if (lastRewardTicks < nowTicks)
		{
			// Step wraps past the last configured reward, so with 7 login rewards step 7 becomes 8
			// and then 1.
			A.k.asf.dailyEventList[0].step ++;
			if (A.k.asf.dailyEventList[0].step > A.k.asf.eventLogin.Count)
				A.k.asf.dailyEventList[0].step = 1;
			SetDailyLoginPopup(A.k.asf.dailyEventList[0].step);
		}
		else
		{
			// The reward time is not before now, meaning today's reward is already taken, so only
			// the vote check runs.
			if (Debug.isDebugBuild)
				Debug.Log("==================================== checkDaily today");
			CheckVoteEvent();
		}
	}
	
	/// <summary>
	/// Waits one second, then asks the server for the daily reward for day completeNum.
	/// </summary>
	IEnumerator RequestDailyLoginReward(int completeNum)
	{
		yield return new WaitForSeconds(1f);
		GameMaster.Instance.RequestReward(3, 1, "", completeNum);
	}
	
	/// <summary>
	/// Builds the calendar for dayNum (1-based). For dayNum 3, slots 0 and 1 show as complete, slot
	/// 2 runs RoutineCompleteDaily, and later slots show only their reward.
	/// </summary>
	private void SetDailyLoginPopup(int dayNum)
	{
		if (Debug.isDebugBuild)
			Debug.Log("==================================== checkDaily today" + A.k.asf.GetDailyEventTime().Ticks.ToString());

		d30ColGo.SetActive(true);
		
		// Slots beyond the configured login rewards are hidden. Only the slot for dayNum-1
		// claims its reward (RoutineCompleteDaily), and earlier slots are marked complete.
		for (int ii = 0; ii < dailyLoginGo.Length; ii++)
		{
			if (ii >= A.k.asf.eventLogin.Count)
			{
				dailyLoginGo[ii].SetActive(false);
				continue;
			}
			dailyLoginCompleteGo[ii].SetActive(false);
			if (ii == dayNum - 1)
			{
				StartCoroutine(RoutineCompleteDaily(ii));
			}
			else if (ii < dayNum)
			{
				dailyLoginCompleteGo[ii].SetActive(true);
			}
			
			// Only the first nonzero reward kind is shown, checked in the order jewel, coin,
			// point, heart, items.
			if (dataInstance.eventLogin[ii].jewel > 0)
			{
				dailyLoginRewardSprite[ii].spriteName = "Icon_Gem_Big";
				dailyLoginRewardLabel[ii].text = "+" + dataInstance.eventLogin[ii].jewel.ToString();
			}
			else if (dataInstance.eventLogin[ii].coin > 0)
			{
				dailyLoginRewardSprite[ii].spriteName = "Icon_Coin_Big";
				dailyLoginRewardLabel[ii].text = "+" + dataInstance.eventLogin[ii].coin.ToString();
			}
			else if (dataInstance.eventLogin[ii].point > 0)
			{
				dailyLoginRewardSprite[ii].spriteName = "p3_friend";
				dailyLoginRewardLabel[ii].text = "+" + dataInstance.eventLogin[ii].point.ToString();
			}
			else if (dataInstance.eventLogin[ii].heart > 0)
			{
				dailyLoginRewardSprite[ii].spriteName = "Icon_Heart_Big";
				dailyLoginRewardLabel[ii].text = "+" + dataInstance.eventLogin[ii].heart.ToString();
			}
			else if (dataInstance.eventLogin[ii].items.Length > 0)
			{
				string[] nnp = dataInstance.eventLogin[ii].items.Split(',');
				// Only the first item entry is shown. A character's sprite is its first four
				// characters with no count label, and another item uses its itemName sprite and
				// the count from position 4.
				if (nnp[0].Substring(0,1) == "c")
				{
					dailyLoginRewardSprite[ii].spriteName = nnp[0].Substring(0,4);
					dailyLoginRewardLabel[ii].text = string.Empty;
				}
				else
				{
					dailyLoginRewardSprite[ii].spriteName = dataInstance.itemName[int.Parse(nnp[0].Substring(1, 2))];
					dailyLoginRewardLabel[ii].text = "+" + nnp[0].Substring(4);
				}
			}
			// Resizes the sprite to its native pixel size, since sprite names differ per slot.
			dailyLoginRewardSprite[ii].MakePixelPerfect();
		}
		dailyLoginPopupGo.SetActive(true);
	}
	
	/// <summary>
	/// Applies the daily login reward the same way as LoginEventCallback but without listing
	/// amounts in the message, and always uses popup slot 0.
	/// </summary>
	private void DailyLoginRewardCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			if (int.Parse(net.result["delivery_mode"].ToString())==0)
			{
				JsonData rewardData = JsonMapper.ToObject(net.result["@cu"].ToString());
				string congraStr = net.result["msg_complete"].ToString();
				
				// 보상지급
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "jewel")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== dailylogin Reward (jewel)");
					dataInstance.userJewel += int.Parse(rewardData["jewel"].ToString());
				}		
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "coin")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== dailylogin Reward (coin)");
					dataInstance.userCoin += int.Parse(rewardData["coin"].ToString());
				}
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "point"))
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== dailylogin Reward (point)");
					dataInstance.userSocialPoint += int.Parse(rewardData["point"].ToString());
				}
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "heart")) 
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log("=================================== dailylogin Reward (heart)");
					dataInstance.userHeart += int.Parse(rewardData["heart"].ToString());
				}							
				if (GameMaster.Instance.JsonDataContainsKey(rewardData, "items")) 
				{
					string[] spl = rewardData["items"].ToString().Split(',');
					for (int ii = 0; ii<spl.Length; ii++)
					{
						if (UnityEngine.Debug.isDebugBuild)
							UnityEngine.Debug.Log("=================================== dailylogin Reward : " + spl[ii]);
						if (spl[ii].Substring(0,1) == "c")
						{	
							int pp = int.Parse(spl[ii].Substring(1, 2));
							if (spl[ii].Substring(3,1) == "0")
							{
								if (dataInstance.charLevel[dataInstance.charCodeArray[pp]] <= 0)
								{
									dataInstance.charLevel[dataInstance.charCodeArray[pp]] = 1;
									CheckCharAchieve(dataInstance.charColorGroup[dataInstance.charCodeArray[pp]]);
									CreateCostumeCharExtraOne(dataInstance.charCodeArray[pp]);
								}
								else
									continue;
							}
							else
							{
								if (dataInstance.costumeOwned[dataInstance.charCodeArray[pp], int.Parse(spl[ii].Substring(3,1))] <= 0)
								{
									dataInstance.costumeOwned[dataInstance.charCodeArray[pp], int.Parse(spl[ii].Substring(3,1))] = 1;
									CheckCostumeAchieve(int.Parse(spl[ii].Substring(3,1)));
								}
								else
									continue;
							}							
						}
						else
						{
							int pp = int.Parse(spl[ii].Substring(1, 2));
							dataInstance.itemStock[pp] += int.Parse(spl[ii].Substring(4));
						}
					}
				}
				SetTopbarPanel();
				SetHeartCount();
				
				// -3 sets this popup apart from the login event sequence, which ends at -2.
				tempEventIndex = -3;
				// 보상지급 끝 - 밎 팝업띄우기
				shopMissionCongratLabel[0].text = congraStr;
				
				shopMissionCongratGo[0].SetActive(true);
			}
		}
	}
	
	
	/// <summary>
	/// The review prompt is shown only when the first notice event's sequence is newer than the one
	/// stored by ClickVoteYesBtn; the mail check runs either way.
	/// </summary>
	public void CheckVoteEvent()
	{
		d25FogGo.SetActive(false);
		d35FogGo.SetActive(false);
		
		if (dataInstance.noticeEventList.Count > 0 && dataInstance.recommendNoticeSeq < dataInstance.noticeEventList[0].notice_seq)
		{
			votePopupLabel.text = "You can get " + dataInstance.reviewCoinValue.ToString() + " Coins" + "\n" + "if you write a review!";
			votePanelGo.SetActive(true);
		}
		CheckMailList();
	}
	#endregion
		
	#region 기본
	void ClickBackBtn()
	{
		quitPopupGo.SetActive(true);
	}
	
	/// <summary>
	/// Escape toggles the quit popup. The remaining per-frame work waits until the game-server
	/// login is done.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!quitPopupGo.activeSelf)
				ClickBackBtn();
			else
				quitPopupGo.SetActive(false);
		}

		if (GameMaster.Instance.onLoginGameServer == false)
			return;
		
		SetHeartTimeCount();
		SetGachaCountAll();
		
		// Mission reset and view updates run only with missions enabled and gameModeIndex below
		// -1.
		if (A.k.asf.missionEnabled && A.k.asf.gameModeIndex < -1)
		{
			CheckMissionResetTime();
			SetMissionView();
		}
	}
	
	/// <summary>
	/// Saves fetched mail when the application quits.
	/// </summary>
	void OnApplicationQuit()
	{
		SaveGetMail();
	}
	#endregion

	#region 네트워크
	/// <summary>
	/// Focus changes are passed on to ApplicationFocus.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		ApplicationFocus(focus);
	}
	public void ClickQuitYestBtn()
	{
		Application.Quit();
	}
	#endregion

	// 각 버튼별 사운드 플레이
	#region 사운드
	public void UI_Btn()
	{
		// Each UI_ method forwards to the matching bgmManager sound so UI events can call them on
		// this component.
		bgmManager.UI_Btn();
	}
	public void UI_Pang()
	{
		bgmManager.UI_Pang();
	}
	public void UI_PaperShifting()
	{
		bgmManager.UI_PaperShifting();
	}
	public void UI_Score()
	{
		// UI_Score and UI_ScoreStop share one bgmManager method and differ only by its flag.
		bgmManager.UI_Score(true);
	}
	public void UI_ScoreStop()
	{
		bgmManager.UI_Score(false);
	}
	public void UI_Gacha()
	{
		bgmManager.UI_Gacha();
	}
	public void UI_HeartMove()
	{
		bgmManager.UI_HeartMove();
	}
	public void UI_HighScore()
	{
		bgmManager.UI_HighScore();
	}
	public void UI_LevelUp()
	{
		bgmManager.UI_LevelUp();
	}
	public void UI_RankingUp()
	{
		bgmManager.UI_RankingUp();
	}
	public void UI_SceneMove()
	{
		bgmManager.UI_SceneMove();
	}
	public void UI_GachaSceneMove()
	{
		bgmManager.UI_GachaSceneMove();
	}
	public void UI_Yaho()
	{
		bgmManager.UI_Yaho();
	}
	#endregion

	#region 결과 리뷰

	//결과화면세팅
	void SetResultPanel()
	{
		// Pushes the gained amounts into PlayMaker globals for the result animations.
		PlayMakerGlobals.Instance.Variables.GetFsmInt("addedScore").Value = (int)A.k.asf.scoreAdd;
		PlayMakerGlobals.Instance.Variables.GetFsmInt("addedCoin").Value = (int)A.k.asf.coinAdd;
		PlayMakerGlobals.Instance.Variables.GetFsmInt("addedExp").Value = (int)A.k.asf.expAdd;
		
		resultView.gameScorePlayMaker.FsmVariables.GetFsmInt("score_i").Value = A.k.asf.resultScore;
		resultView.gameComboPlayMaker.FsmVariables.GetFsmInt("combo_i").Value = A.k.asf.maxCombo;
		PlayMakerGlobals.Instance.Variables.GetFsmInt("bestScore").Value = KakaoLocalUser.Instance.extraData.bestScore;
		
		// The counters start at 0 for ResultAddCounting or ResultCounting to fill in.
		resultView.totalScoreLabel.text = "0";
		resultView.coinCountLabel.text = "0";
		resultView.gameExpLabel.text = "0";
		// After a recorded new best, newBestScore is shown without digit grouping; otherwise the
		// stored best uses "n0".
		if (dataInstance.recordWithKakaoFlag == true)
			resultView.bestScoreLabel.text = dataInstance.newBestScore.ToString();
		else
			resultView.bestScoreLabel.text = KakaoLocalUser.Instance.extraData.bestScore.ToString("n0");
		resultView.gameScoreLabel.text = A.k.asf.resultScore.ToString("n0");
		resultView.levelBonusLabel.text = A.k.asf.levelBonus.ToString("n0");
		resultView.distanceLabel.text = A.k.asf.distance.ToString("n0") + "m";
		resultView.maxComboLabel.text = A.k.asf.maxCombo.ToString("n0");
		
		CheckMaraAchieve(A.k.asf.distance);
		CheckCombosAchieve(A.k.asf.maxCombo);
		CheckGamesAchieve();

		// Mission coins are added to A.k.asf.userCoin here, apart from coinAdd, which
		// AfterCostumeImageEffect adds to dataInstance.userCoin.
		A.k.asf.userCoin += A.k.asf.missionCoin;
		
		for (int ii = 0; ii < resultView.startCharSprite.Length; ii++)
		{
			int nCostumeIndex = dataInstance.charCostume[dataInstance.charStartNum[ii]];
			// The sprite name is the character name followed by its costume index, so costume 2
			// uses the name plus "2", and 0 gives the base look.
			resultView.startCharSprite[ii].spriteName = dataInstance.charName[dataInstance.charStartNum[ii]] + nCostumeIndex.ToString();
			resultView.startCharSprite[ii].MakePixelPerfect();
			resultView.startCharOutline[ii].SetActive(false);

			if (nCostumeIndex > 0)
			{
				resultView.startCharPropLabel[ii].color = Color.yellow;
				resultView.startCharPropLabel[ii].text = "COSTUME" + "\n" + "BONUS";
			}
			else
			{
				resultView.startCharPropLabel[ii].color = Color.white;
				resultView.startCharPropLabel[ii].text = "NO BONUS";
			}		
		}
		
		shopMainPanelGo.SetActive(false);
		resultView.resultPanelGo.SetActive(true);
	}
	
	/// <summary>
	/// After half a second, sets the counters straight to their final whole values without
	/// animating.
	/// </summary>
	IEnumerator ResultCounting()
	{
		yield return new WaitForSeconds(0.5f);		// 차이나는 부분 보정
		// Casting to int drops any fraction, so 12.7 shows as 12.
		resultView.totalScoreLabel.text = ((int)A.k.asf.scoreAdd).ToString();
		resultView.coinCountLabel.text = ((int)A.k.asf.coinAdd).ToString();
		resultView.gameExpLabel.text = ((int)A.k.asf.expAdd).ToString();
	}
	
	public void SetResultViewBtn()
	{
		// The reverse button replaces the normal ones when any of these holds: the reverse flag is
		// 1, gameModeIndex is -1, a level-up happened, or a friend was overtaken.
		if (dataInstance.resultReverseFlag == 1 || dataInstance.gameModeIndex == -1 || dataInstance.levelUpFlag == true || dataInstance.reverseRanking > 0)
		{
			resultView.normalBtnGo.SetActive(false);
			resultView.reverseBtnGo.SetActive(true);
		}
		else
		{
			resultView.normalBtnGo.SetActive(true);
			resultView.reverseBtnGo.SetActive(false);
		}
	}
	
	public void ScoreCountOver()
	{
		if (Debug.isDebugBuild)
			Debug.Log("============================== ScoreCountOver");

		// Scores are reported only for server logins. Both branches report; the score's callback
		// (OnQueryScoreCallback) then applies the exp and costume effects once.
		if (A.k.asf.loginUserType == eLoginUserType.Server)
		{
			if (A.k.asf.isMissionClear.Count > 0)
			{
				string str = JsonMapper.ToJson(KakaoLocalUser.Instance.extraData);
				LoginManager.Instance.ReportScore(dataInstance.resultScore + (int)dataInstance.scoreAdd, str, true);
			}
			else
			{
				string str = JsonMapper.ToJson(KakaoLocalUser.Instance.extraData);
				LoginManager.Instance.ReportScore(dataInstance.resultScore + (int)dataInstance.scoreAdd, str, true);
			}
			
			// The end-of-game report is made only for server logins, after the score report has
			// been issued.
			A.k.asf.EndGameReport();
		}
	}
	
	/// <summary>
	/// A lower rank number is better. Each query's rank is stored for the next one to compare
	/// with; the first query (-1) has nothing to compare. Going from 10 to 7 gives reverseRanking
	/// 3, and 0 means no overtake.
	/// </summary>
	public void OnQueryScoreCallback(HSPScore myScore, int MyRank)
	{
		int ranking = MyRank;
		if (dataInstance.reverseBestScore == -1)
		{
			dataInstance.reverseRanking = 0;
		}
		else if (dataInstance.reverseBestScore > ranking)
		{
			dataInstance.reverseRanking = dataInstance.reverseBestScore - ranking;
		}
		else
		{
			dataInstance.reverseRanking = 0;
		}
		dataInstance.reverseBestScore = ranking;
		
		if (dataInstance.reverseRanking > 0)
			reverseView.InitFacebookReverse(myScore, ranking, this);
		
		// goToShopDirect is used up here, so just one query result is ignored.
		if (goToShopDirect == true)
		{
			goToShopDirect = false;
			return;
		}
		
		// Without a pending result screen, the reply only refreshes ranking info. With one, the
		// flag is cleared so exp and costume bonuses apply once.
		if (needSetResult == false)
		{
			CreateRankInfoWithKakao(true);
			return;
		}
		needSetResult = false;
		shopTopbarView.ApplyGameExp();
		AfterCostumeImageEffect();
	}
	
	/// <summary>
	/// After 0.8 s, despawns the effect target and hides that character's outline.
	/// </summary>
	IEnumerator AfterCostumeImageEffectOne(Transform target, int outlineNum)
	{
		yield return new WaitForSeconds(0.8f);
		spawnPools.spawnPointRotate.Despawn(target);
		resultView.startCharOutline[outlineNum].SetActive(false);
	}
	
	/// <summary>
	/// The loop assumes exactly five played characters, so charStartNum, startCharSprite and
	/// related arrays need at least five entries.
	/// </summary>
	void AfterCostumeImageEffect()
	{
		// Starts the ad count routine before the per-character bonus effects.
		StartCoroutine(RoutineResultAdCountPlus());
		for (int ii = 0; ii < 5; ii++)
		{
			if (dataInstance.charCostume[dataInstance.charStartNum[ii]] > 0)
			{
				Transform tempTarget = spawnPools.spawnPoolParticle.Spawn(costumeBonusCharFx, resultView.startCharSprite[ii].transform.position, Quaternion.identity);
				resultView.startCharOutline[ii].SetActive(true);
				StartCoroutine(AfterCostumeImageEffectOne(tempTarget, ii));

				resultView.startCharPropLabel[ii].color = Color.yellow;
				resultView.startCharPropLabel[ii].text = "COSTUME" + "\n" + "BONUS";
				
				// Characters 1, 2 and 4 also fire a particle at the coin, exp or score counter,
				// removed after 2 s; other costumed characters get only the outline effect.
				switch(dataInstance.charStartNum[ii])
				{
				case 1:
				{						
					Transform particleList = spawnPools.spawnPoolParticle.Spawn(costumeBonusCoinFx, resultView.coinCountPos.position, Quaternion.identity);
					spawnPools.spawnPoolParticle.Despawn(particleList, 2f);
				}
					break;
				case 2:
				{
					Transform particleList = spawnPools.spawnPoolParticle.Spawn(costumeBonusCoinFx, resultView.gameExpPos.position, Quaternion.identity);
					spawnPools.spawnPoolParticle.Despawn(particleList, 2f);
				}
					break;
				case 4:
				{
					Transform particleList = spawnPools.spawnPoolParticle.Spawn(costumeBonusScoreFx, resultView.totalScorePos.position, Quaternion.identity);
					spawnPools.spawnPoolParticle.Despawn(particleList, 2f);
				}
					break;
				}
			}
			else
			{
				resultView.startCharPropLabel[ii].color = Color.white;
				resultView.startCharPropLabel[ii].text = "NO BONUS";
			}		
		}

		// Coins from the game are credited here, once the score query has returned.
		dataInstance.userCoin += (int)dataInstance.coinAdd;
		
		ApplyGameExp();
	}
	
	/// <summary>
	/// Shows the new best score panel and sharing only when a record was set, then lays out the
	/// result buttons.
	/// </summary>
	private void ResultRestSetValue()
	{
		if (dataInstance.recordWithKakaoFlag == true)
		{
			resultView.bestScoreLabel.text = KakaoLocalUser.Instance.extraData.bestScore.ToString("n0");
			resultBestScoreLabel.text = KakaoLocalUser.Instance.extraData.bestScore.ToString("n0");
			bestShareBtn.isEnabled = true;
			resultBestScorePanelGo.SetActive(true);
		}
		
		// The buttons must be chosen before ScaleUpResultviewBtn, which animates whichever one is
		// active.
		SetResultViewBtn();
		ScaleUpResultviewBtn();
		SetTopbarPanel();
	}
	
	/// <summary>
	/// Counts up in 20 steps, each followed by a resultCountCalc wait. The shown value is step ×
	/// total / 20 for steps 0 to 19, so with scoreAdd 1000 the last value is 950.
	/// </summary>
	IEnumerator ResultAddCounting()
	{
		// 게임
		float tempScore = 0;
		float countCondition = 20f;
		while (tempScore < countCondition)				// 스코어 2초간 커짐
		{
			resultView.totalScoreLabel.text = ((int)(tempScore*(A.k.asf.scoreAdd/countCondition))).ToString();
			resultView.coinCountLabel.text = ((int)(tempScore*(A.k.asf.coinAdd/countCondition))).ToString();
			resultView.gameExpLabel.text = ((int)(tempScore*(A.k.asf.expAdd/countCondition))).ToString();
			tempScore += 1;
			yield return new WaitForSeconds(dataInstance.resultCountCalc);
		}
		// Finishes the screen, then reports the score; the report's reply drives
		// OnQueryScoreCallback.
		ResultRestSetValue();
		ScoreCountOver();
	}
	
	// 게임결과 확정에 따라서 다음 확정신청
	public void ScaleUpResultviewBtn()
	{
		// When both groups are active the reverse button wins, and the confirm and retry buttons
		// animate together.
		if (resultView.reverseBtnGo.activeSelf)				// 의지역전
		{
			resultView.btnReversUpPlayMaker.Fsm.Event("Btn Anim");
		}
		else if (resultView.normalBtnGo.activeSelf)			// 확인/다음
		{
			resultView.btnNormalConfirmPlayMaker.Fsm.Event("Btn Anim");
			resultView.btnNormalAgainPlayMaker.Fsm.Event("Btn Anim");
		}
			
	}
	
	/// <summary>
	/// Hides the result screens, then goes to the overtake view, the level-up view, or ranking
	/// info, in that order of priority.
	/// </summary>
	public void ResultReverseBtn() 
	{
		// 일단 다음페이지 보이지 않게 처리
		shopMainPanelGo.SetActive(false);
		resultView.resultPanelGo.SetActive(false);
		shopTopbarView.topbarPanelGo.SetActive(false);
		
		if (dataInstance.reverseRanking > 0)
		{
			// Arms the brag button so ClickReverseBragBtn can send once for this view.
			tempReverseBoast = true;
			reverseView.reverseViewPanelGo.SetActive(true);
			StartCoroutine(RoutinePopupClose());
			StartCoroutine(ReverseRankLabel());
		}
		else
		{
			// 만렙여부 체크 및 만렙페이지 띄우기
			if (A.k.asf.levelUpFlag)
			{
				levelupView.Init();
				levelupView.levelupViewPanelGo.SetActive(true);
			}
			else
			{
				// 기존에 결과화면으로 가는 페이지
				ClickResultViewOKBtn();
			}
		}
	}
	
	/// <summary>
	/// Refreshes hearts and the ready state, then swaps the result or main panel for the item panel
	/// for a new game.
	/// </summary>
	public void ClickResultViewTry()
	{
		SetHeartInfoAll();
		ReadyNewBtn();
		
		if (resultView.resultPanelGo.activeSelf)
			resultView.resultPanelGo.SetActive(false);
		
		if (shopMainPanelGo.activeSelf)
		{
			d55LoadingFogGo.SetActive(false);
			shopMainPanelGo.SetActive(false);
		}
		shopItemView.itemPanelGo.SetActive(true);		
	}
	
	public void ClickResultViewOKBtn()
	{
		CreateRankInfoWithKakao(true);
	}
	
	/// <summary>
	/// Waits 2 s, then polls every 0.25 s until reverseRankAnimationFlag is set.
	/// </summary>
	IEnumerator ReverseRankLabel()
	{
		yield return new WaitForSeconds(2f);
		while (dataInstance.reverseRankAnimationFlag == false)
		{
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// Closes the overtake view and disarms bragging, then shows the level-up view or goes back to
	/// the main panel with ranking info.
	/// </summary>
	public void ClickReverseOKBtn()
	{
		tempReverseBoast = false;
		reverseView.reverseViewPanelGo.SetActive(false);
		
		// 만렙여부 체크 및 만렙페이지 띄우기
		if (A.k.asf.levelUpFlag)
		{
			levelupView.Init();
			levelupView.levelupViewPanelGo.SetActive(true);
		}
		else
		{
			// 기존에 결과화면으로 가는 페이지
			shopMainPanelGo.SetActive(true);
			shopTopbarView.topbarPanelGo.SetActive(true);
			CreateRankInfoWithKakao(true);
		}
	}
	
	/// <summary>
	/// tempReverseBoast allows a single feed post for each overtake view.
	/// </summary>
	public void ClickReverseBragBtn()
	{
		if (tempReverseBoast == false)
			return;
		tempReverseBoast = false;
		SendFeedReverseBoast();
	}
	/// <summary>
	/// Posts a feed story to the overtaken friend at bragIndex, disables the button, shows the sent
	/// popup, and sends the in-game overtake message.
	/// </summary>
	void SendFeedReverseBoast()
	{
		FB.Feed(
			KakaoFriends.Instance.appFriends[reverseView.bragIndex].extraData.userId,
			"https://puzzlerun.example/",
			"[Puzzle Run]",
			"",
			"Congrats! " + KakaoLocalUser.Instance.extraData.nickname + " just beat " + KakaoFriends.Instance.appFriends[reverseView.bragIndex].extraData.nickname + "'s PuzzleRun high score.",
			"https://cdn.puzzlerun.example/logo_PR.png",
			"",
			"",
			"",
			"",
			new Dictionary<string, string[]>(),
			SendFeedReverseBoastCallback);
		reverseView.boastBtn.isEnabled = false;
		reverseView.boastPopupGo.SetActive(true);
		reverseView.SendReverseMessage();
	}
	/// <summary>
	/// The feed result is only logged in debug builds; no retry is made.
	/// </summary>
	void SendFeedReverseBoastCallback(FBResult result)
	{
		if (result.Error == null)
		{
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("=================================== SendFeedReverseBoast Complete");
		}
		else
		{
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("=================================== SendFeedReverseBoast Error" + result.ToString());
		}
	}
	public void ClickReverseBoastBtn()
	{
		d25FogGo.SetActive(false);
		reverseView.boastPopupGo.SetActive(false);
	}
	
	/// <summary>
	/// The tempClickBestScoreBoast guard allows one share until ClickBestScoreOKBtn re-arms it.
	/// Facebook-login users first see the feed popup, and other users share at once.
	/// </summary>
	public void ClickBestScoreBoastBtn()
	{
		if (tempClickBestScoreBoast == false)
			return;
		tempClickBestScoreBoast = false;
		
		if (dataInstance.hspLoginType == HSPCore.HSPLoginType.PluginFacebook)
		{
			resultBestScorePanelGo.SetActive(false);
			d25FogGo.SetActive(false);
			resultFBpopupGo.SetActive(true);
		}
		else 
		{
			BestScoreShare();
		}
	}
	
	public void ClickBestScoreOKBtn()
	{
		tempClickBestScoreBoast = true;
	}
	
	/// <summary>
	/// Posts the best-score feed story and grants 10 social points locally while telling the server
	/// the same 10, so both values must change together.
	/// </summary>
	public void BestScoreShare()
	{
		FB.Feed(
			string.Empty,
			"https://puzzlerun.example/",
			"[Puzzle Run]",
			string.Empty, 
			KakaoLocalUser.Instance.extraData.nickname + " got the " + KakaoLocalUser.Instance.extraData.bestScore.ToString() + " PuzzleRun score!",
			"https://cdn.puzzlerun.example/logo_PR.png",
			string.Empty, string.Empty, string.Empty, string.Empty, new Dictionary<string, string[]>(), SendScreenshotCallback);
		
		//점수올라간부분추가
		dataInstance.userSocialPoint += 10;
		GameMaster.Instance.RequestShareScore(10);
		
		resultBestScorePanelGo.SetActive(false);
		bestShareBtn.isEnabled = false;
		resultBestAlarmGo.SetActive(true);
	}
	
	/// <summary>
	/// Waits for the end of the frame, then posts the same best-score story without granting
	/// points.
	/// </summary>
	public IEnumerator SendScreenshot() {
		yield return new WaitForEndOfFrame();
		
		FB.Feed(string.Empty, "https://puzzlerun.example/", "[Puzzle Run]", string.Empty, KakaoLocalUser.Instance.extraData.nickname + " got the " + KakaoLocalUser.Instance.extraData.bestScore.ToString() + " PuzzleRun score!", "https://cdn.puzzlerun.example/logo_PR.png", string.Empty, string.Empty, string.Empty, string.Empty, new Dictionary<string, string[]>(), SendScreenshotCallback);
	}
	
	public void ClickBestScoreAlarmOKBtn()
	{
		d25FogGo.SetActive(false);
		resultBestAlarmGo.SetActive(false);
	}
	
	public void SendScreenshotCallback(FBResult result)
	{
		if (result.Error == null)
		{
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("=================================== sendScreenshot Complete");
		}
		else
		{
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("=================================== sendScreenshot Error" + result.ToString());
		}
	}
	
	//만렙 확인
	public void ClickLevelupOkBtn()
	{
		levelupView.levelupViewPanelGo.SetActive(false);
		shopTopbarView.topbarPanelGo.SetActive(true);
		
		if (dataInstance.serverGetLevelUp)
		{
			// In this branch the vote panel opens with its label text unchanged.
			if (dataInstance.recommendRewarded < 1 && dataInstance.gameModeIndex > -1)
			{
				votePanelGo.SetActive(true);
			}
			CreateRankInfoWithKakao(true);
		}
		else if (dataInstance.playedGameIndex <= dataInstance.tutorialSkipIndex && dataInstance.overTutorialSkip < 6)
		{
			tempOverTuto = true;
			// 7 - 4번째 시작 해당 단계 진입 완료
			if (dataInstance.playedGameIndex == dataInstance.condition7to4 && dataInstance.overTutorialSkip < 4)
			{
				dataInstance.overTutorialSkip = 4;
				ES2.Save(dataInstance.overTutorialSkip, dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + dataInstance.KEYOVERTUTORIALSKIP);
				// 7-4튜토리얼 2게임남은시점에서 상태조정이 있을 경우 적용하기
				CreateRankInfoWithKakao(true);
			}
			// 9 0 번째 시작 해당 단계 진입 완료
			else if (dataInstance.playedGameIndex == dataInstance.condition9to0 && dataInstance.overTutorialSkip < 6)
			{
				dataInstance.overTutorialSkip = 6;
				ES2.Save(dataInstance.overTutorialSkip, dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + dataInstance.KEYOVERTUTORIALSKIP);
				// 9-0튜토리얼 2게임남은시점에서 상태조정이 있을 경우 적용하기
				CreateRankInfoWithKakao(true);
			}
			else
				CreateRankInfoWithKakao(true);
		}
		else
		{
			// After the tutorial the review prompt appears on odd game counts only; with
			// tutorialSkipIndex 5, game 7 shows it and game 8 does not.
			if (dataInstance.recommendRewarded < 1 && 
			    dataInstance.playedGameIndex > dataInstance.tutorialSkipIndex && 
			    dataInstance.playedGameIndex%2 == 1 && 
			    dataInstance.gameModeIndex > -1)
			{
				votePopupLabel.text = "You can get " + dataInstance.reviewCoinValue.ToString() + " Coins" + "\n" + "if you write a review!";
				votePanelGo.SetActive(true);
			}
			CreateRankInfoWithKakao(true);
		}
	}
	
	// 평가 다시보지 않기 확정 - 평가, 취소 모두 상태는 다시 보지 않기로 설정
	public void ClickVoteYesBtn()
	{
		votePanelGo.SetActive(false);
		
		if (dataInstance.noticeEventList.Count > 0)
		{
			dataInstance.recommendNoticeSeq = dataInstance.noticeEventList[0].notice_seq;
            ObscuredPrefs.SetInt(dataInstance.KEYNOTICERECOMMENDED + A.k.asf.KEYUSERNUM, dataInstance.recommendNoticeSeq);
			GameMaster.Instance.RequestEventReward(dataInstance.noticeEventList[0].notice_seq, 1, string.Empty, new TorretiaNetManager.Callback(OnRecommendEventRewardCallback));
		}
		else if (dataInstance.recommendRewarded < 1)
		{
			GameMaster.Instance.RequestReward(3, 9, "", (int)dataInstance.reviewCoinValue);
		}
		
		// Set and saved whichever branch ran, so the review prompt conditions in ClickLevelupOkBtn
		// stop matching.
		dataInstance.recommendRewarded = 1;
		ObscuredPrefs.SetInt(A.k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + A.k.asf.recommendKey, dataInstance.recommendRewarded);
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlerun");
	}
	#endregion
}
