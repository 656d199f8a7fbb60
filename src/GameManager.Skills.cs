/*
 * Resolves what happens when the player's row of characters meets an incoming row of bubbles,
 * updates combo and fever afterwards, and runs the timed character skills, the shield item and the
 * continue prompt. CheckLineColor compares each lane's incoming color with textureNum, bursts or
 * bounces the bubbles and fills matching neighbour lanes with new friends. CheckAfterCrash then
 * compares the character count before and after to choose a sound or a combo and fever penalty.
 * Skills share the skillActive and skillActiveReady flags: SkillStartProc sets them, each effect
 * ends in SkillOverProc, and CheckSkillReady re-arms the button. Durations come from
 * dataInstance.skillSeconds indexed by charLevel entries, and shields are pooled per lane in
 * shieldTrans.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;


public partial class GameManager : MonoBehaviour {

	#region 코루틴

	/// <summary>
	/// Gogo and fever states have their own checks and return early. Otherwise every lane from
	/// leftPos is resolved, then matching lanes beside the row are filled and CheckAfterCrash
	/// settles combo and sound.
	/// </summary>
	public void CheckLineColor(){
		if(playerState == PLAYER_STATE.PASS_GOGO || playerState == PLAYER_STATE.WILD_GOGO){
			CheckLineColorInGogo();
			return;
		}
		if(playerState == PLAYER_STATE.FEVER){
			CheckLineColorInFever();
			return;
		}

		// A tutorial step that expects action 4 clears tutoNeedCrash as soon as a crash is
		// checked.
		if(dataInstance.isTutorialMode && dataInstance.tutorialStep == 0 &&
			tutoProcMentIndex < tutoNeedAction.Length &&
			tutoNeedAction[tutoProcMentIndex] == 4 && tutoNeedCrash){
			
			tutoNeedCrash = false;
		}

		bool shieldHit = false;
		// prevCount holds the count from before the crash for CheckAfterCrash. remainCount drops
		// each time the leftmost lane bursts, so the right-side fill starts past the row. Example:
		// leftPos 1 and count 4 with lane 1 burst gives leftPos 2, remainCount 3, and the fill
		// begins at lane 5.
		prevCount = 0;
		int remainCount = prevCount = CheckBearCount();

		for(int i = leftPos; i < lineNumMax; i++){
			if(lineObjs[i] == null){
				continue;
			}

			// A matching color bursts the lane's character unless the shield is in use. For SHUSHU
			// while playerMove.isToto, the bubble only bounces and the character stays.
			if(comingBearInfo.myColors[i] == textureNum && shieldState != USEITEM_STATE.USING){
				if(textureNum == PUZZLERUN_COLOR.SHUSHU && playerMove.isToto){
					StartCoroutine(ShowBubbleBounceFx(comingBearInfo.bears[i].transform, (int)comingBearInfo.myColors[i]));
					comingBearInfo.bears[i] = null;
				} else {
					StartCoroutine(EnchantementBomb(comingBearInfo.bears[i].transform, (int)comingBearInfo.myColors[i]));
					comingBearInfo.bears[i] = null;
					DespawnPlayerInfo(i, true);

					// Bursting the leftmost lane moves leftPos right. Any other burst lane is
					// recorded in prevRightPos so the right fill never refills at or before it.
					if(i == leftPos){
						prevLeftPos = i;
						remainCount--;
						leftPos++;
					} else {
						prevRightPos = i;
					}
				}
			} else {
				// A GOGO bubble ends the check at once, without the shield, fill or
				// CheckAfterCrash steps.
				if(comingBearInfo.myColors[i] == PUZZLERUN_COLOR.GOGO){
					return;
				}

				bool totoPass = textureNum == PUZZLERUN_COLOR.SHUSHU && playerMove.isToto;
				// A matching color stopped by the shield marks shieldHit, so one shield is spent
				// below.
				if(!totoPass && shieldState == USEITEM_STATE.USING && comingBearInfo.myColors[i] == textureNum){
					shieldHit = true;
				}

				StartCoroutine(ShowBubbleBounceFx(comingBearInfo.bears[i].transform, (int)comingBearInfo.myColors[i]));
				comingBearInfo.bears[i] = null;
			}
		}

		currBearCount = CheckBearCount();
		// With no characters left, the shield, fill and after-crash steps are skipped.
		if(currBearCount <= 0){
			return;
		}

		if(shieldState == USEITEM_STATE.USING && shieldHit){
			DespawnShieldAll();
			shieldState = USEITEM_STATE.AFTER_USE;
			if(isSound) {bgmManager.UseShield();}

			// The spent shield lowers the count. At zero the button is hidden and the item grid is
			// laid out again.
			shield--;
			itemUI.shieldBtnLabel.text = shield.ToString();
			if(shield <= 0){
				itemUI.shieldBtn.SetActive(false);
				itemUI.itemBtnGrid.sorted = true;
				itemUI.itemBtnGrid.Reposition();
			}
			StartCoroutine(itemUI.ShowIcon(spawnPools, ITEM_STATE.SHIELD));
		}

		GetLeftPos();

		// prevLeftPos is still -1 only when the leftmost lane did not burst. Incoming bears to the
		// left that share the current color join as friends, stopping at the first other color.
		if(prevLeftPos == -1){
			for(int i = leftPos - 1; i > lineNumStart - 1; i--){
				if(comingBearInfo.myColors[i] != textureNum){
					break;
				}
				DespawnComingLineInfo(i, 0f);
				SpawnFriend(i);
				if(shieldState == USEITEM_STATE.USING){
					StartCoroutine(SpawnShield(i));
				}
			}
		}

		// The same fill runs to the right. It stops at the first other color or at a lane not past
		// prevRightPos, and skips a lane whose left neighbour is empty.
		for(int i = leftPos + remainCount; i < lineNumMax; i++){
			if(lineObjs[i - 1] == null){
				continue;
			}
			if(comingBearInfo.myColors[i] != textureNum || prevRightPos >= i){
				break;
			}
			DespawnComingLineInfo(i, 0f);
			SpawnFriend(i);
			if(shieldState == USEITEM_STATE.USING){
				StartCoroutine(SpawnShield(i));
			}
		}

		CheckAfterCrash();
	}

	void CheckAfterCrash(){
		// Both markers go back to -1 so the next CheckLineColor can tell whether a lane burst.
		prevLeftPos = -1;
		prevRightPos = -1;
		currBearCount = CheckBearCount();
		GetLeftPos();
		PlayerLineMoveWithoutAni();

		// With prevCount 3, currBearCount 2 and fullCount 5, the loss branch runs and comboStep
		// drops by 1. A full row that neither grew nor shrank plays no sound.
		int fullCount = lineNumMax - lineNumStart;
		if(currBearCount > prevCount){
			if(isSound) {bgmManager.AddChar((int)textureNum);}
		} else if(currBearCount == prevCount && currBearCount < fullCount){
			if(isSound) {bgmManager.AddChar((int)textureNum);}
		} else if(currBearCount < fullCount){
			// The double and triple combo flags set by ApplyDuduCombo end on the first loss.
			if(duduDoubleCombo){
				leonTripleCombo = false;
				duduDoubleCombo = false;
			}

			if(isSound) {bgmManager.LostChar();}

			if(touchGuide_Test && CheckLimitLvTouchGuide() && (isReadyCombo || comboStep > 0)){
				StartCoroutine(FaultEffect());
			}

			isReadyCombo = false;
			SkillCooltimeOff();

			// comboTotalNum keeps the best combo before comboNum is reset.
			if(comboNum > comboTotalNum){
				comboTotalNum = comboNum;
			}
			comboSpeed = 0;
			comboNum = 0;
			maxComboLabel.text = comboNum.ToString();
			maxComboFSM.Fsm.Event("BOUNCE");

			// feverToZero drops fever back to phase 0 and swaps in that phase's bar. Otherwise
			// comboStep falls by the number of characters lost, floored at 0; for example
			// comboStep 4, prevCount 5 and currBearCount 3 give 2.
			if(feverToZero){
				comboStep = 0;
				currFeverbarFSM.gameObject.SetActive(false);
				feverPhase = 0;
				currFeverbarFSM = feverbarFSM[feverPhase];
				currFeverbarFSM.gameObject.SetActive(true);
			} else {
				comboStep -= prevCount - currBearCount;
				if(comboStep <= 0){
					comboStep = 0;
				}
			}
		}

		// mumuChangeCoin is a one-crash flag set by ApplyMumuCoinBubble.
		if(mumuChangeCoin){
			mumuChangeCoin = false;
		}
	}

	/// <summary>
	/// Drains the fever gauge one phase every 0.2 s from the top down. Phase 3 reduces gauges 2, 1
	/// and 0 in turn, then gauge 0 again before all fever state is reset.
	/// </summary>
	IEnumerator FaultEffect(){
		if(isFeverPhase || feverPhase > 0){
			for(int i = feverPhase; i > 0; i--){
				ingameUiManager.ReduceFeverGauge(i - 1);
				feverPhase--;
				yield return new WaitForSeconds(0.2f);
			}
		}

		ingameUiManager.ReduceFeverGauge(0);
		isFeverPhase = false;
		feverPhase = 0;	
		comboStep = 0;
	}

	/// <summary>
	/// The index is comboNum / 10, clamped to the last entry. Combo 37 gives index 3, or index 2
	/// with a three-entry table.
	/// </summary>
	int MoreComboScoreMini(){
		ObscuredInt[] miniScoreArray = dataInstance.comboLaneScore;
		int index;
		if(comboNum / 10 >= dataInstance.comboLaneScore.Length){
			index = dataInstance.comboLaneScore.Length - 1;
		} else{
			index = comboNum / 10;
		}
		int score = miniScoreArray[index];
		return score;
	}

	/// <summary>
	/// The bonus rises in steps of 10 combos; for example combo 45 adds 20000. The final branch
	/// catches every combo from 90 up.
	/// </summary>
	void MoreComboScore(){
		if(comboNum < 10){
			playerMove.score += 1000;
		} else if(comboNum < 20){
			playerMove.score += 2000;
		} else if(comboNum < 30){
			playerMove.score += 5000;
		} else if(comboNum < 40){
			playerMove.score += 10000;
		} else if(comboNum < 50){
			playerMove.score += 20000;
		} else if(comboNum < 60){
			playerMove.score += 30000;
		} else if(comboNum < 70){
			playerMove.score += 40000;
		} else if(comboNum < 80){
			playerMove.score += 50000;
		} else if(comboNum < 90){
			playerMove.score += 70000;
		} else if(comboNum >= 90){
			playerMove.score += 100000;
		}
	}

	IEnumerator TurnoffRunDust(float delayTime){
		yield return new WaitForSeconds(delayTime);
		FeverDust(false);
		TailOrNotTail(true);
	}

	void FeverDust(bool onDust){
		for(int i = 0; i < feverDust.Length; i++){
			// A lane shows fever dust only when it holds a character and onDust is true. Lanes are
			// indexed by position in feverDust against lineObjs.
			feverDust[i].SetActive(lineObjs[i] != null && onDust);
		}
	}

	/// <summary>
	/// An empty lane or onDust false hides both dusts. Fever and wild gogo show run dust, and other
	/// states show walk dust; the other kind is left as it was.
	/// </summary>
	void TailOrNotTail(bool onDust){
		for(int i = 0; i < walkDusts.Length; i++){
			if(lineObjs[i] == null || onDust == false){
				runDusts[i].gameObject.SetActive(false);
				walkDusts[i].gameObject.SetActive(false);
			} else if(playerState == PLAYER_STATE.FEVER ||
				playerState == PLAYER_STATE.WILD_GOGO){
				
				runDusts[i].gameObject.SetActive(onDust);
			} else{
				walkDusts[i].gameObject.SetActive(onDust);
			}
		}
	}

	void TailOrNotTailOne(int lineNum, bool haveTail){
		// In fever and wild gogo the run dust is in use, so walk dust is left alone.
		if(playerState != PLAYER_STATE.FEVER && playerState != PLAYER_STATE.WILD_GOGO){
			walkDusts[lineNum].gameObject.SetActive(haveTail);
		}
	}
    
	/// <summary>
	/// Sets up the fever visuals: extra grid, optional flat curve, slow time, spinning bears, blur
	/// and dust. The normal backgrounds and fling effects are switched off.
	/// </summary>
	void Fever(){
		if(itemMoreFever > 0){
			gridFeverGo.SetActive(true);
		}

		if(feverCurvStraight){
			// Both components are zero, so the curve shader offset is flattened.
			curveShaderManager.SetShaderOffset(new Vector2(0 * sideRatioCurve, 0 * updownRatioCurve));
		}

		StartCoroutine(SlowTime());

		// The spin is reset only when the previous color was not GOGO.
		if(preTextureNum != PUZZLERUN_COLOR.GOGO){
			bearRotAngleY = 0;
			bearRot = BEAR_ROT.ROTTING;
		}
		
		playerMove.SetMoveValue();
		feverBlur.SetActive(true);
		FeverDust(true);

		backgroundFeverPlane.SetActive(true);
		for(int i = 0; i < 4; i++){
			if(backgroundPlane[i].activeSelf){
				backgroundPlane[i].SetActive(false);
			}
			if(flingFx_Test && flingFx[i].activeSelf){
				flingFx[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// After the delay, both speed modes and the speed blur are switched off.
	/// </summary>
	IEnumerator CheckFeverTime(float delayTime){
		yield return new WaitForSeconds(delayTime);
		playerMove.ApplyTotoSpeed(false);
		totoSpeedBlur.SetActive(false);
		playerMove.ApplyAliceTotoSpeed(false);
	}

	IEnumerator WildGogoEnd(){
		// Runs the skill duration less 0.1 s, shows the end label for durationGogoEnd, then marks
		// the previous color as GOGO before the walk resumes.
		yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.charLevel[0]] - 0.1f);
		playerState = PLAYER_STATE.WILD_GOGO_END;
		ingameUiManager.ReplaceWildEndLabel(textureNum);
		yield return new WaitForSeconds(ingameUiManager.durationGogoEnd);
		preTextureNum = PUZZLERUN_COLOR.GOGO;
		// Back to walking with the bears the row had before the wild gogo.
		StartCoroutine(WildTimeForGogo());
	}

	public void ClickBtnGogoFever(){
		if(isBlinkFever){
			isBlinkFever = false;
		}

		// Fever starts only in a fever phase, and only when auto start is set or the gauge is at
		// phase 3.
		if(isFeverPhase){			
			if(feverAutoStart || feverPhase == 3){
				SkillCooltimeOff();
				
				if(isSound) {bgmManager.BgmPlay(3, true);}

				TailOrNotTail(false);

				feverUsedNum++;

				playerState = PLAYER_STATE.FEVER;
				
				ReplaceCoinComingBubble();
				ReplaceCoinAllBubble();
				Fever();
			}
		}
	}

	/// <summary>
	/// Toto speed lasts skillSeconds[charLevel[2]]. The skill is then ended through SkillOverProc
	/// and the music goes back to bgmIndex.
	/// </summary>
	IEnumerator ApplyTotoSpeed(int charNum){
		TailOrNotTail(false);

		playerMove.ApplyAliceTotoSpeed(false);
		if(isSound) {bgmManager.CharSound(charNum, 0);}
		playerMove.ApplyTotoSpeed(true);
		totoSpeedBlur.SetActive(true);
		yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.charLevel[2]]);

		totoSpeedBlur.SetActive(false);
		TailOrNotTail(true);

		playerMove.ApplyTotoSpeed(false);
		playerMove.ApplyAliceTotoSpeed(false);
		
		if(isSound) {BgmManager.Instance.BgmPlay(bgmIndex, true);}

		SkillOverProc(charNum);
	}

	void ApplyPopoTimeup(int charNum){
		// Timeup is called with 2, and the skill ends at once.
		Timeup(2f);
		SkillOverProc(charNum);
	}

	/// <summary>
	/// Each occupied lane's HUD effect is toggled off then on so it replays. popoTimeStop is set to
	/// 3 s for HODI and 2 s otherwise. A new CheckPopoTime starts only when the timer has run out;
	/// otherwise the running one just gets the fresh value.
	/// </summary>
	void ApplyPopoTimestop(int charNum){
		for(int i = lineNumStart; i < lineNumMax; i++){
			if(lineObjs[i] == null){
				continue;
			}
			if(popoHudEffect[i].activeSelf){
				popoHudEffect[i].SetActive(false);
			}

			popoHudEffect[i].SetActive(true);
		}
		popoStopPlayMaker.Fsm.Event("StartEffect");

		float delayPopoHud;
		if(textureNum == PUZZLERUN_COLOR.HODI){
			delayPopoHud = 3f;
		} else {
			delayPopoHud = 2f;
		}
		if(popoTimeStop <= 0f){
			popoTimeStop = delayPopoHud;
			StartCoroutine(CheckPopoTime(charNum));
		}else {
			popoTimeStop = delayPopoHud;
		}

		// The flag is cleared here, not through SkillOverProc, so CheckSkillReady is not called.
		skillActive[charNum] = false;
	}

	/// <summary>
	/// Counts popoTimeStop down by each frame's delta. Once it reaches 0, every HUD effect is
	/// hidden and the loop exits.
	/// </summary>
	IEnumerator PopoHudEffectOff(){
		while(true){
			if(popoTimeStop > 0f){
				popoTimeStop -= Time.deltaTime;
			} else {
				for(int i = 0; i < popoHudEffect.Length; i++){
					if(popoHudEffect[i].activeSelf){
						popoHudEffect[i].SetActive(false);
					}
				}
				break;
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}


	void ApplyMumuCoinBubble(int charNum){
		// The skill flag is cleared at once; the coin change itself happens on the crash.
		skillActive[charNum] = false;
		
		// The coin position is used only when the row is READY with a stored coin position in
		// front of the incoming row: the shot lands on the coin row, and the incoming row turns to
		// coins when the player reaches it (CrashEvent). In every other case the incoming row's
		// bubbles are replaced with coins at once.
		if(crash == CRASH.CRASH ||
			crash == CRASH.COIN_CRASH ||
			crash != CRASH.READY ||
			!tempGetCoinPos || 
			(comingCoinPos > comingBearInfo.bearNumPosZ)){
			
			ReplaceCoinComingBubble();
		} else{
			mumuChangeCoin = true;
			// A target marker is placed over each lane's incoming bear at the coin row's z and
			// returned to the pool after 2 s.
			for(int i = lineNumStart; i < lineNumMax; i++){
				Transform mumuTarget = spawnPools.spawnPoolParticle.Spawn(mumuCoinShotTarget, 
					new Vector3(comingBearInfo.bears[i].transform.position.x, 
					comingBearInfo.bears[i].transform.position.y, comingCoinPos), 
					Quaternion.identity);
				spawnPools.spawnPoolParticle.Despawn(mumuTarget, 2f);
			}
		}
	}

	void ApplyDuduCombo(int charNum){
		// The combo flags last until CheckAfterCrash clears them on a loss. COCO also sets the
		// triple flag and uses the triple-shot effect.
		duduDoubleCombo = true;

		if(textureNum == PUZZLERUN_COLOR.COCO){
			leonTripleCombo = true;
		}
		skillActive[charNum] = false;

		if(crash == CRASH.CRASH ||
			crash == CRASH.COIN_CRASH ||
			crash != CRASH.READY ||
			!tempGetCoinPos || 
			(comingCoinPos > comingBearInfo.bearNumPosZ)){

			// With no coin row ahead, a shot effect is shown on each incoming bear, but only
			// during READY_CALL or IN_GAME.
			for(int i = 0; i < maxLineCount; i++){
				if(comingBearInfo.bears[i] == null){
					continue;
				}
				if(playerState == PLAYER_STATE.READY_CALL ||
					playerState == PLAYER_STATE.IN_GAME){
					
					Transform duduTarget = spawnPools.spawnPoolParticle.Spawn(
						textureNum == PUZZLERUN_COLOR.COCO ? leonTripleShot : duduDoubleShot, 
						comingBearInfo.bears[i].transform.position,
						Quaternion.identity);
					spawnPools.spawnPoolParticle.Despawn(duduTarget, 2f);					
				}
			}
		} else {
			// With a coin row ahead, the shot lands at each occupied lane's x on the coin row's z.
			for(int i = 0; i < maxLineCount; i++){
				if(lineObjs[i] == null){
					continue;
				}
				Transform duduTarget = spawnPools.spawnPoolParticle.Spawn(
					textureNum == PUZZLERUN_COLOR.COCO ? leonTripleShot : duduDoubleShot, 
					new Vector3(lineObjs[i].transform.position.x, 
					lineObjs[i].transform.position.y, comingCoinPos),
					Quaternion.identity);
				spawnPools.spawnPoolParticle.Despawn(duduTarget, 2f);
			}
		}
	}

	/// <summary>
	/// Moves a character from ready to active, shows the effect and updates the button stack for
	/// btnNum.
	/// </summary>
	void SkillStartProc(int charNum, int btnNum){
		skillActiveReady[charNum] = false;
		skillActive[charNum] = true;
		CreateSkillEffect();
		ScaleCharBtn(btnNum, false);
		ingameUiManager.CalcuBtnStack(btnNum);
	}

	void SkillOverProc(int charNum){
		// Returns if the skill already ended, so a coroutine finishing after SkillOff does nothing
		// more.
		if(skillActive[charNum] == false){
			return;
		}
		skillActive[charNum] = false;

		// In the tutorial, the z reached when the skill ends is kept in tempPosAfterSkill.
		if(tutoNeedCrash){
			tutoNeedCrash = false;
			tempPosAfterSkill = playerController.position.z;
		}

		// MUMU and KIKI keep their skill effect here; every other character's effect is
		// removed.
		if(charNum == (int)PUZZLERUN_COLOR.MUMU || charNum == (int)PUZZLERUN_COLOR.KIKI){
		} else {
			DespawnSkillEffect();
		}
		CheckSkillReady(charNum);			
	}

	/// <summary>
	/// The flight lasts skillSeconds[charLevel[3]]. The row is refilled 0.3 s before the end, the
	/// character then lands and idles, and it walks again 0.7 s later when the skill ends.
	/// </summary>
	IEnumerator ApplyLuluFly(){
		playerMove.ApplyLuluFly(true);
		PlayAni("fly");
		luluSpeedBlur.SetActive(true);

		AttachFlyTail();

		if(isSound) {BgmManager.Instance.BgmPlay(10, false);}
		
		if(isSound) {BgmManager.Instance.CharSound((int)PUZZLERUN_COLOR.LULU, 0);}
		
		yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.charLevel[3]] - 0.3f);
		AddLuluAfterLuluFlying();

		yield return new WaitForSeconds(0.3f);

		TailOrNotTail(false);
		luluSpeedBlur.SetActive(false);
		playerMove.ApplyLuluFly(false);

		PlayAni("idle", 3f);

		yield return new WaitForSeconds(0.7f);
		PlayAni("walk");
		SkillOverProc((int)PUZZLERUN_COLOR.LULU);

		if(isSound) {BgmManager.Instance.BgmPlay(bgmIndex, true);}
	}

	void ApplyLuluGround(){
		// Lands early only while FLY is active; the flag stays set for AddLuluAfterLuluFlying or
		// SkillOverProc.
		if(!skillActive[(int)SKILL.FLY]) 	return;

		PlayAni("walk");
		luluSpeedBlur.SetActive(false);
		DespawnSkillEffect();
		playerMove.ApplyLuluFly(false);

		if(tutoNeedCrash){
			tutoNeedCrash = false;
			tempPosAfterSkill = playerController.position.z;
		}

		if(isSound) {BgmManager.Instance.BgmPlay(bgmIndex, true);}
	}

	public void AddLuluAfterLuluFlying(){
		// Every occupied lane is spawned again. While fullBeforeFly is set, the first empty lane
		// is refilled once and the flag is cleared.
		for(int i = lineNumStart; i < lineNumMax; i++){
			if(lineObjs[i] != null){
				DespawnPlayerInfo(i, false);
				SpawnFriend(i);
			} else if(fullBeforeFly){
				SpawnFriend(i);
				fullBeforeFly = false;
			}
		}
		GetLeftPos();

		// A shield hidden for the flight goes back on every lane.
		if(shieldState == USEITEM_STATE.LULU_HIDE){
			shieldState = USEITEM_STATE.USING;
			SpawnShieldAll();
		}
		skillActive[(int)SKILL.FLY] = false;
		CheckSkillReady(2);
	}

	/// <summary>
	/// Each occupied lane gets a tail parented to playerController so it moves with the row. The
	/// first lane's tail is kept in tempFlyTail, and each tail is despawned after the skill
	/// duration.
	/// </summary>
	void AttachFlyTail(){
		for(int i = lineNumStart; i < lineNumMax; i++){
			if(lineObjs[i] == null){
				continue;
			}
			Transform parrotTail = spawnPools.spawnPoolParticle.Spawn(parrotFlyTail,
				new Vector3(lineObjs[i].transform.position.x + luluTailOffset.x, luluTailOffset.y, playerController.position.z + luluTailOffset.z),
				Quaternion.Euler(new Vector3(0, 180, 0)));
				parrotTail.parent = playerController;
				if(i == lineNumStart){
					tempFlyTail = parrotTail;
				}
			StartCoroutine(DespawnFlyTail(parrotTail, dataInstance.skillSeconds[dataInstance.charLevel[3]]));
		}
	}

	IEnumerator DespawnFlyTail(Transform tail, float delayTime){
		yield return new WaitForSeconds(delayTime);

		// The tail is moved back under the pool before despawning so it is not removed with the
		// row.
		if(tail.parent != null){
			tail.parent = poolParticleTrans;
		}
		spawnPools.spawnPoolParticle.Despawn(tail);
	}

	void DespawnFlyTailInDropLine(){
		// Only a tail that is still active is returned.
		if(!tempFlyTail.gameObject.activeSelf){
			return;
		}
		tempFlyTail.parent = poolParticleTrans;
		spawnPools.spawnPoolParticle.Despawn(tempFlyTail);
	}

	/// <summary>
	/// At fever phase 3 the freeze lasts skillSeconds[freezeSeconds[3]] less 4.5 s; otherwise it
	/// lasts skillSeconds[charLevel[4]] less 2 s, so an entry of 6 gives 4 s. The panel then fades
	/// over freezeTweenSeconds[0].
	/// </summary>
	IEnumerator ApplyPipiFreeze(int charNum){
		PlayAni("freeze", 1f, 0);		
		DespawnSkillEffect();
		Transform freezeTarget = spawnPools.spawnPoolParticle.Spawn(ingameUiManager.GogoFreezeOn, 
			new Vector3(0, 7f, 15f), Quaternion.identity);
		spawnPools.spawnPoolParticle.Despawn(freezeTarget, 2f);
		yield return new WaitForSeconds(0.3f);
		
		freezePanel.SetActive(true);
		TweenAlpha.Begin(freezeTexture.gameObject, 0.3f, 0.16f);
		if(feverPhase == 3) {
			StartCoroutine(CheckFeverTime(dataInstance.skillSeconds[dataInstance.freezeSeconds[3]] - 4.5f));
			yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.freezeSeconds[3]] - 4.5f);
		} else {
			StartCoroutine(CheckFeverTime((float)dataInstance.skillSeconds[dataInstance.charLevel[4]] - 2));
			yield return new WaitForSeconds((float)dataInstance.skillSeconds[dataInstance.charLevel[4]] - 2);
		}

		
		ObscuredInt[] freezeToNormalTween = dataInstance.freezeTweenSeconds;
		TweenAlpha.Begin(freezeTexture.gameObject, (float)freezeToNormalTween[0], 0f);
		yield return new WaitForSeconds((float)freezeToNormalTween[0]);

		freezePanel.SetActive(false);
		SkillOverProc(charNum);
	}

	void EndFreeze(){
		// Runs only in the FREEZE stage, then returns play to INGAME_GO.
		if(gameStage != GAME_STAGE.FREEZE){
			return;
		}
		gameStage = GAME_STAGE.INGAME_GO;
		DespawnSkillEffect();
		freezePanel.SetActive(false);
		freezeTexture.alpha = 0f;
		skillActive[(int)textureNum] = false;
		TailOrNotTail(true);
		// Only PEPE and MELON re-arm their button here.
		if(textureNum == PUZZLERUN_COLOR.PEPE || textureNum == PUZZLERUN_COLOR.MELON){
			CheckSkillReady((int)textureNum);
		}
	}

	/// <summary>
	/// Runs the same freeze as ApplyPipiFreeze, without the fever-phase case. It fades over
	/// freezeTweenSeconds[2] and ends the POPO skill.
	/// </summary>
	IEnumerator ApplyPipiCooltime(){
		PlayAni("freeze", 1f, 0);		
		DespawnSkillEffect();
		Transform freezeTarget = spawnPools.spawnPoolParticle.Spawn(ingameUiManager.GogoFreezeOn, 
			new Vector3(0, 7f, 15f), Quaternion.identity);
		spawnPools.spawnPoolParticle.Despawn(freezeTarget, 2f);
		yield return new WaitForSeconds(0.3f);
		
		freezePanel.SetActive(true);
		TweenAlpha.Begin(freezeTexture.gameObject, 0.3f, 0.16f);

		StartCoroutine(CheckFeverTime((float)dataInstance.skillSeconds[dataInstance.charLevel[4]] - 2));
		yield return new WaitForSeconds((float)dataInstance.skillSeconds[dataInstance.charLevel[4]] - 2);
		ObscuredInt[] freezeToNormalTween = dataInstance.freezeTweenSeconds;
		TweenAlpha.Begin(freezeTexture.gameObject, (float)freezeToNormalTween[2], 0f);
		yield return new WaitForSeconds((float)freezeToNormalTween[2]);

		freezePanel.SetActive(false);
		SkillOverProc((int)PUZZLERUN_COLOR.POPO);
	}

	/// <summary>
	/// Fills every lane. Occupied lanes are spawned again, while empty ones get a friend, smoke,
	/// and a shield 1 s later if shields are in use. leftPos and bearCount are then set for a full
	/// row.
	/// </summary>
	void ApplyKikiToFive(int charNum){
		for(int i = lineNumStart; i < lineNumMax; i++){
			if(lineObjs[i] != null){
				DespawnPlayerInfo(i, false);
				SpawnFriend(i);
			} else{
				SpawnFriend(i);
				
				Transform kikiEffect = spawnPools.spawnPoolParticle.Spawn(kikiSmokeEffect, 
					lineObjs[i].transform.position, Quaternion.identity);
				spawnPools.spawnPoolParticle.Despawn(kikiEffect, 1f);
			
				if(shieldState == USEITEM_STATE.USING){
					StartCoroutine(SpawnShield(i, true));
				}
			}
		}

		leftPos = lineNumStart;
		bearCount = lineNumMax - lineNumStart;

		playerMove.SetMoveValue();
		SkillOverProc(charNum);
	}

	public void GetCoin(Vector3 pos){
		// Each coin adds dataInstance.coinValue.
		coinCount += dataInstance.coinValue;
		if(isSound) {BgmManager.Instance.CoinPlay();}
	}

	public void ClickBtnShield(){
		// The shield is refused while flying, while already in use, outside INGAME_GO, or in any
		// state ordered between IN_GAME and OUT_GAME.
		if(skillActive[(int)SKILL.FLY] || shieldState == USEITEM_STATE.USING ||
			gameStage != GAME_STAGE.INGAME_GO ||
			(playerState > PLAYER_STATE.IN_GAME && playerState < PLAYER_STATE.OUT_GAME)){
			
			return;
		}

		shieldState = USEITEM_STATE.USING;
		if(isSound) {bgmManager.StartShield();}
		SpawnShieldAll();
	}

	void DespawnShieldAll(){
		for(int i = 0; i < shieldTrans.Length; i++){
			DespawnShield(i);
		}
	}

	/// <summary>
	/// Moves the lane's shield back under the pool, despawns it and clears the slot.
	/// </summary>
	void DespawnShield(int lineNum){
		if(shieldTrans[lineNum] == null){
			return;
		}

		if(shieldTrans[lineNum].parent != null){
			shieldTrans[lineNum].parent = poolParticleTrans;
		}

		spawnPools.spawnPoolParticle.Despawn(shieldTrans[lineNum]);
		shieldTrans[lineNum] = null;
	}

	void SpawnShieldAll(){
		for(int i = 0; i < maxLineCount; i++){
			if(lineObjs[i] == null){
				continue;
			}
			StartCoroutine(SpawnShield(i));
		}
	}

	/// <summary>
	/// needDelay waits 1 s. Any shield already in the slot is despawned first so each lane holds at
	/// most one.
	/// </summary>
	IEnumerator SpawnShield(int lineNum, bool needDelay = false){
		if(needDelay){
			yield return new WaitForSeconds(1f);
		}

		if(shieldTrans[lineNum] != null){
			Debug.Log("DespawnTwice");
			spawnPools.spawnPoolParticle.Despawn(shieldTrans[lineNum]);
		}

		// A lane that has lost its character by now gets no shield.
		if(lineObjs[lineNum] == null){
			yield break;
		}

		Transform shieldTarget = spawnPools.spawnPoolParticle.Spawn(itemUI.shieldShield, 
			lineObjs[lineNum].transform.position, Quaternion.identity);

		shieldTrans[lineNum] = shieldTarget;
		// The shield follows the row (the bears in it are spawned again as it changes).
		shieldTarget.parent = playerController;
	}

	public void ClickMorePlayOKBtn(){
		if(morePlayBtnGo.activeSelf){
			// With fewer than 5 gems the jewel shop opens instead. Otherwise the continueJewelPrice amount is
			// taken from the local balance and the purchase is requested.
			if(dataInstance.userJewel < 5){
				SetJewelShop();
				needJewelPopupGo.SetActive(true);
				return;
			} else {
				dataInstance.userJewel -= (int)dataInstance.continueJewelPrice;
				GameMaster.Instance.RequestBuyItem("i08", 1, 0, (int)dataInstance.continueJewelPrice);
				topViewJewelLabel.text = dataInstance.userJewel.ToString();
			}
		}
		// After a continue, Timeup is called with 10 and play resumes 0.2 s later in
		// MorePlayDelay.
		morePlayGo.SetActive(false);
		fogGo.SetActive(false);
		topViewGo.SetActive(false);
		Timeup(10f);
		StartCoroutine(MorePlayDelay());
	}

	IEnumerator MorePlayDelay(){
		yield return new WaitForSeconds(0.2f);
		gameStage = GAME_STAGE.INGAME_GO;
		ingameUiManager.InGameStart();
	}

	public void ClickMorePlayCancelBtn(){
		morePlayGo.SetActive(false);
		fogGo.SetActive(false);
		topViewGo.SetActive(false);
		// Declining the continue ends the game through InGameOver(false).
		InGameOver(false);
	}

	void SetTopView(){
		// "n0" formats the numbers with group separators.
		topViewJewelLabel.text = dataInstance.userJewel.ToString("n0");
		topViewCoinLabel.text = dataInstance.userCoin.ToString("n0");
		topViewExpLvLabel.text = dataInstance.userLevel.ToString("n0");
		// The level counts as maxed when it equals the length of levelUpExp. Otherwise progress is
		// exp over that level's requirement; 50 of 200 shows "25 %".
		if(A.k.asf.userLevel == A.k.asf.levelUpExp.Length){
			topViewExpLabel.text = "MAX";
			topViewExpBar.value = 0f;
		}else{
			float tResult = (A.k.asf.userExp / A.k.asf.levelUpExp[A.k.asf.userLevel] * 100f);
			topViewExpLabel.text = ((int)tResult).ToString() + " %";
			topViewExpBar.value = A.k.asf.userExp / A.k.asf.levelUpExp[A.k.asf.userLevel];
		}
	}


	void ScaleCharBtn(int btnNum, bool onScale){
	}

	/// <summary>
	/// Each occupied lane is spawned again in the current color and costume. Its x is
	/// playerLineInterval * (i - maxLineCount / 2) plus oddOffset, so with 5 lanes lane 0 sits two
	/// intervals left of centre.
	/// </summary>
	void ReplaceAgroupObjs(){
		for(int i = lineNumStart; i < lineNumMax; i++){
			if(lineObjs[i] != null){
				DespawnPlayerInfo(i, false);
				newColorCharPos.x = playerLineInterval * (i - maxLineCount / 2);
				newColorCharPos.z = playerController.position.z;
				newColorCharPos += oddOffset;
				
				Transform playerInfo = spawnPools.spawnPoolObject.Spawn(
					playerObjInfo[(int)textureNum].obj[A.k.asf.charCostume[(int)textureNum]], 
					newColorCharPos, Quaternion.identity);

				playerInfo.parent = playerController;
				lineObjs[i] = playerInfo.gameObject;
			}
		}
	}

	void ClickCustomButton(int buttonNum){
		// A button already chosen is ignored. Choices fill slots 0 to 4 in turn and wrap back to
		// slot 0.
		if(Extensions.Contains(currentColor, buttonNum)){
			return;
		}

		currentColor[costomColorNum] = buttonNum;
		
		currBtnName[costomColorNum] = ((PUZZLERUN_COLOR)currentColor[costomColorNum]).ToString();
		costomColorNum++;
		if(costomColorNum > 4){
			costomColorNum = 0;
		}
	}

	void SkillCooltimeOff(){
		DespawnSkillEffect();
	}

	void CheckSkillReady(int colorNum){
		if(Debug.isDebugBuild){
			Debug.Log("================================ checkReady : " + textureNum.ToString());
		}
		// The button is armed only when all of these hold: stacks remain, the skill is neither
		// active nor ready, and colorNum is the current color. DUDU also needs a full row, and
		// KIKI needs a row that is not full.
		if(ingameUiManager.btnStackNum[A.k.asf.charBtnIndex[colorNum]] <= 0){
			return;
		}
		if(skillActive[colorNum]){
			return;
		}
		if(textureNum == PUZZLERUN_COLOR.DUDU && bearCount < lineNumMax - lineNumStart){
			return;
		}
		if(textureNum == PUZZLERUN_COLOR.KIKI && bearCount == lineNumMax - lineNumStart){
			return;
		}
		if(skillActiveReady[colorNum]){
			return;
		}
		if(colorNum != (int)textureNum){
			return;
		}

		btnSkillFSM[A.k.asf.charBtnIndex[colorNum]].Fsm.Event("SKILL ON");
		GetSkillTouchGuideInfo(A.k.asf.charBtnIndex[colorNum], true);
		skillActiveReady[colorNum] = true;
	}

	void CheckCostumeReady(){
		// TOTO in costume 1 gets the extra speed; any other costume switches it off.
		if(textureNum == PUZZLERUN_COLOR.TOTO){
			if(A.k.asf.charCostume[(int)PUZZLERUN_COLOR.TOTO] == 1){
				playerMove.ApplyAliceTotoSpeed(true);
			} else {
				playerMove.ApplyAliceTotoSpeed(false);
			}
		}
	}

	/// <summary>
	/// Clears one character's ready and active flags, stops Toto speed if on, and removes the skill
	/// effect.
	/// </summary>
	public void SkillOff(int charNum){
		if(skillActiveReady[charNum]){
			skillActiveReady[charNum] = false;
		}

		if(skillActive[charNum]){
			skillActive[charNum] = false;
		}
		if(playerMove.isToto){
			totoSpeedBlur.SetActive(false);
			playerMove.ApplyTotoSpeed(false);
		}

		DespawnSkillEffect();
		
	}

	/// <summary>
	/// Clears the flags of every character up to the length of charName.
	/// </summary>
	void SkillOff(){
		for(int i = 0; i < A.k.asf.charName.Length; i++){
			if(skillActiveReady[i]){
				skillActiveReady[i] = false;
			}

			if(skillActive[i]){
				skillActive[i] = false;
			}
			if(playerMove.isToto){
				totoSpeedBlur.SetActive(false);
				playerMove.ApplyTotoSpeed(false);
			}
		}
		DespawnSkillEffect();
	}

	#endregion
}
