/*
 * Runs the in-game controls and clock: character-button taps, pause, back, retry and main-menu
 * buttons, focus loss, the countdown, the score and distance readout with checkpoint handling, the
 * start sequence and the final teardown. GoGo shows the equipped-item banners and then offers a
 * pass-GOGO option or calls ReadyGame, and InGameReady later switches gameStage to INGAME_GO.
 * ShowTime subtracts Time.deltaTime, so it expects one call per frame; when time runs out it sets
 * GAMEOVER and either offers more play or calls InGameOver. InResult then starts
 * DesqawnAllObjects, which loads either the Loading scene or, through GotoShop, nextSceneName.
 * gameStage, currTime, timesUp, preTextureNum and the dataInstance flags are the state these
 * methods share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class GameManager : MonoBehaviour
{
    //----------------------[CLICK]-----------------------//
    public void ClickButton(int charNum)
    {
		// Once the clock reaches zero, taps are ignored even if gameStage has not yet changed to
		// GAMEOVER.
		if(currTime <= 0f)
		{
			return;
		}
		
        if (playerState != PLAYER_STATE.WALK)
            return;

        if (skillActive[(int)GAME_SKILL.WARP])
            return;

        if (gameStage != GAME_STAGE.INGAME_GO && gameStage != GAME_STAGE.FREEZE)
            return;

        // Taps are rejected while paused and while crash is NONE or CRASHING; any other crash
        // value lets the tap through.
        if (isPause || crash == CRASH.NONE || crash == CRASH.CRASHING)
            return;

        // In tutorial step 0, the only tap accepted is button 0 during one of the three
        // wait-change phases. It resumes INGAME_GO, advances the tutorial and then falls through
        // to the normal handling below.
        if (dataInstance.isTutorialMode && dataInstance.tutorialStep == 0)
        {
            if (!tutoNeedChangeChar)
                return;

            if (Debug.isDebugBuild)
                Debug.Log("+++++++++++++++++++++++++++++++++ clickBtn Proc : " + tutoProcPhase);

            if (tutoProcPhase == (int)TUTO_PHASE.WAIT_CHANGE_PEPE ||
                tutoProcPhase == (int)TUTO_PHASE.WAIT_CHANGE_GOGO ||
                tutoProcPhase == (int)TUTO_PHASE.WAIT_CHANGE_POPO)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("+++++++++++++++++++++++++++++++++ clickBtn charNum : " + charNum);

                if(charNum == 0)
                {
                    gameStage = GAME_STAGE.INGAME_GO;
                    GetTutoNextAction();
                    tutoNeedChangeChar = false;
                    tutoTapParentGo.SetActive(false);
                }
                else
                    return;
            }
            else
                return;
        }

        // charNum is used as the character color, and charBtnIndex maps it to the button slot
        // whose FSM and touch guide are updated.
        int skillBtnIndex = dataInstance.charBtnIndex[charNum];
        int getTextureNum = charNum;

        if (Debug.isDebugBuild)
            Debug.Log("+++++++++++++++++++++++++++++++++ clickBtn preTextureNum : " + preTextureNum);

        // Tapping the character already in front fires its skill; tapping any other character
        // switches to it.
        if ((int)preTextureNum == getTextureNum)
        {
            // If the current character's skill is not ready, the tap does nothing.
            if (skillActiveReady[getTextureNum] == false)
                return;

            btnSkillFSM[skillBtnIndex].Fsm.Event("SKILL OFF");
            GetSkillTouchGuideInfo(skillBtnIndex, false);
            
            if (isSound)
                bgmManager.SkillPlay(getTextureNum);
            // SkillStartProc runs before the character-specific effect below, and the button FSM
            // has already been switched off.
            SkillStartProc(getTextureNum, skillBtnIndex);

            // preTextureNum equals getTextureNum here. Some characters apply two effects; for
            // example, LEON applies the combo effect and then the time stop. A color with no case
            // still gets SkillStartProc but no extra effect.
            switch (preTextureNum)
            {
                case PUZZLERUN_COLOR.LULU:
                    StartCoroutine(ApplyLuluFly());
                    break;
                case PUZZLERUN_COLOR.TOTO:
                    StartCoroutine(ApplyTotoSpeed(getTextureNum));
                    break;
                case PUZZLERUN_COLOR.POPO:
                    ApplyPopoTimestop(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.MUMU:
                    ApplyMumuCoinBubble(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.DUDU:
                    ApplyDuduCombo(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.KIKI:
                    ApplyKikiToFive(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.PEPE:
                    StartCoroutine(ApplyPipiFreeze(getTextureNum));
                    break;

                case PUZZLERUN_COLOR.LEON:
                    ApplyDuduCombo(getTextureNum);
                    ApplyPopoTimestop(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.KYUKYU:
                    StartCoroutine(ApplyTotoSpeed(getTextureNum));
                    ApplyPopoTimestop(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.WOOPA:
                    StartCoroutine(ApplyTotoSpeed(getTextureNum));
                    ApplyMumuCoinBubble(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.FOOING:
                    StartCoroutine(ApplyTotoSpeed(getTextureNum));
                    ApplyDuduCombo(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.FOOOFOO:
                    ApplyPopoTimestop(getTextureNum);
                    ApplyMumuCoinBubble(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.MELON:
                    ApplyMumuCoinBubble(getTextureNum);
                    StartCoroutine(ApplyPipiFreeze(getTextureNum));
                    break;
                case PUZZLERUN_COLOR.SHUSHU:
                    StartCoroutine(ApplyTotoSpeed(getTextureNum));
                    break;
                case PUZZLERUN_COLOR.NINA:
                    ApplyDuduCombo(getTextureNum);
                    ApplyMumuCoinBubble(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.HODI:
                    ApplyPopoTimestop(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.COCO:
                    ApplyDuduCombo(getTextureNum);
                    break;
                case PUZZLERUN_COLOR.DELPHY:
                    ApplyPopoTimestop(getTextureNum);
                    break;
            }
        }
        else
        {
            // Switch path: textureNum takes the new color now, but preTextureNum still holds the
            // old one until the end of this branch.
            textureNum = (PUZZLERUN_COLOR)getTextureNum;
            if (isSound)
                bgmManager.ButtonPlay(getTextureNum);
            // A FREEZE stage ends when the player switches to any character except PEPE; switching
            // to PEPE keeps it.
            if(gameStage == GAME_STAGE.FREEZE && textureNum != PUZZLERUN_COLOR.PEPE)
            {
                EndFreeze();
            }

            ReplaceAgroupObjs();

            // Rotation and the walk animation restart unless the character being left is GOGO.
            if (preTextureNum != PUZZLERUN_COLOR.GOGO)
            {
                    bearRotAngleY = 0f;
                    bearRot = BEAR_ROT.ROTTING;

                PlayAni("walk");
            }

            // The old character's skill is switched off, and its button slot gets SKILL OFF. The
            // touch guide and skill bar are updated for the new character's slot.
            SkillOff((int)preTextureNum);

            btnSkillFSM[dataInstance.charBtnIndex[(int)preTextureNum]].Fsm.Event("SKILL OFF");
            GetSkillTouchGuideInfo(skillBtnIndex, false);
            ingameUiManager.ChangeSkillBar(getTextureNum);
            CheckSkillReady(getTextureNum);
            if (touchGuide_Test)
                GetTouchGuideInfo();
            // This assignment comes last so that the steps above still see the previous character.
            preTextureNum = textureNum;
        }
    } // ClickButton()


    public void ClickPauseButton()
    {
        if (Debug.isDebugBuild)
            Debug.Log("++++++++++++++++++++++++++++++++ pause(gameStage) : " + gameStage);

        if (gameStage == GAME_STAGE.GAMEOVER)
            return;

        // Each call toggles pause, except during GAMEOVER. TailOrNotTail receives true when
        // resuming and false when pausing.
        isPause = !isPause;

        TailOrNotTail(!isPause);

        if (isPause)
        {
            if (!pauseMenuPanel.activeSelf)
                pauseMenuPanel.SetActive(true);

            pausePlayMake.Fsm.Event("Pause");
            if (Debug.isDebugBuild)
                Debug.Log("++++++++++++++++++++++++++++++++ SetPause(gameStage) : " + gameStage);
        }
        else
        {
            // On resume, the panel and fog are hidden only if the panel is open.
            if(pauseMenuPanel.activeSelf)
            {
                pauseMenuPanel.SetActive(false);
                fogGo.SetActive(false);
            }
        }
    } // ClickPauseButton()


    /// <summary>
    /// ClickPauseButton makes the same GAMEOVER check, so the back button either toggles pause or
    /// does nothing.
    /// </summary>
    void ClickBackBtn()
    {
        if (gameStage != GAME_STAGE.GAMEOVER)
            ClickPauseButton();
    } // ClickBackBtn()


    public void ClickRetryBtn()
    {
        // Retry and main menu both end the run through InGameOver(true). The flag they set makes
        // InResult use SetSkipResultValue instead of SetResultValue.
        dataInstance.ingamePauseRetry = true;
        InGameOver(true);
    } // ClickRetryBtn()


    public void ClickMainmenuBtn()
    {
        dataInstance.ingamePauseMainmenu = true;
        InGameOver(true);
    } // ClickMainmenuBtn()
    //----------------------[END CLICK]-----------------------//



    void OnApplicationFocus(bool focus)
    {
        // Focus events can arrive before dataInstance exists; they are ignored until it does.
        if (dataInstance == null)
            return;

        if(focus)
        {
            // On regaining focus, the away time is checked only if the pause began with focus
            // loss; a pause the player chose leaves asPausedFocusGame false.
            if(dataInstance.asPausedFocusGame)
            {
                // The flag is cleared first, so each focus loss is checked only once.
                dataInstance.asPausedFocusGame = false;

                // If the app stayed in the background longer than maxAwayTime (both values
                // are in ticks), the run is dropped. All objects are despawned, and
                // skipNextExitPlay sends the flow to the Loading scene instead of the shop.
                if (dataInstance.gameTimePause + dataInstance.maxAwayTime.Ticks < dataInstance.GetCurrentTime().Ticks)
                {
                    dataInstance.skipNextExitPlay = true;
                    StartCoroutine(DesqawnAllObjects());
                }            
            }
        }
        else
        {
            // A game the player already paused is not timestamped, so it is never dropped for
            // being away too long.
            if(!isPause)
            {
                ClickPauseButton();

                dataInstance.asPausedFocusGame = true;
                // The tick count stored here is compared with the current time when focus returns.
                dataInstance.gameTimePause = dataInstance.GetCurrentTime().Ticks;
            }
        }
    } // OnApplicationFocus()

    //---------------------- TimeOff -----------------------//
    void ShowTime()
    {
		// During tutorial step 0, the clock, the hurry warning and the game-over check are all
		// skipped.
		if(dataInstance.isTutorialMode && dataInstance.tutorialStep == 0) { return; }
		
        if (currTime > 0f)
        {
           // The clock stops during FEVER and while popoTimeStop is positive, and the bar and
           // label are not refreshed then.
           if (this.playerState != PLAYER_STATE.FEVER && popoTimeStop <= 0F) {
               currTime -= Time.deltaTime;

                // Timeup can push currTime above timeMax, and it is clamped only here. For
                // example, with timeMax 60 and currTime 65, it becomes 60 and the bar shows 1.0.
                // The label truncates, so 9.7 shows as "9".
                if (currTime >= timeMax)
                    currTime = timeMax;

                timeProgressBar.value = currTime / timeMax;
                timeLabel.text = ((int)currTime).ToString();
           }
        }
        
        // The hurry warning fires once on entering the range (0, timelessUnit]. timesUp keeps it
        // from firing again until Timeup lifts the time above timelessUnit or game over resets it.
        if (currTime > 0f && currTime <= timelessUnit && timesUp == false)
        {
            if (isSound)
                bgmManager.TimeOffSound(true);
            timesUp = true;

            StartCoroutine(TimeoffScale());
            StartCoroutine(TimeoffWarning());

            bigWarning.SetActive(true);
            timeoffFSM.Fsm.Event("HURRY");
        }

        // Time can stay at or below zero without ending the game while WARP is active or the
        // player is in FEVER.
        if (skillActive[(int)GAME_SKILL.WARP] == false
            && this.playerState != PLAYER_STATE.FEVER
            && currTime <= 0f)
        {
            gameStage = GAME_STAGE.GAMEOVER;
            TailOrNotTail(false);
            timesUp = false;

            // On firstPlay0, the paid more-play button is always offered.
            if (dataInstance.firstPlay0)
            {
                SetTopView();
                morePlayFreeBtnGo.SetActive(false);
                morePlayBtnGo.SetActive(true);
                applyMorePlay = true;
                morePlayGo.SetActive(true);
            }
            else
            {
                // Otherwise, more play is offered only after startMorePlayCount plays, and at most
                // once per run through applyMorePlay. The score must be strictly between 85% and
                // 100% of the best score; for a best of 10000, that is 8501 to 9999. Within that,
                // there is a 20% chance the offer is the free button.
                if (dataInstance.totalPlayCount >= dataInstance.startMorePlayCount)
                {
                    if (playerMove.score > (KakaoLocalUser.Instance.extraData.bestScore * 0.85f)
                        && playerMove.score < KakaoLocalUser.Instance.extraData.bestScore
                        && applyMorePlay == false)
                    {
                        SetTopView();
                        if (UnityEngine.Random.Range(0, 100) < 20)
                        {
                            morePlayFreeBtnGo.SetActive(true);
                            morePlayBtnGo.SetActive(false);
                        }
                        else
                        {
                            morePlayFreeBtnGo.SetActive(false);
                            morePlayBtnGo.SetActive(true);
                        }
                        applyMorePlay = true;
                        morePlayGo.SetActive(true);
                    }
                    else
                    {
                        InGameOver(false);
                    }
                }
                else
                {
                    InGameOver(false);
                }
            }
        }
    } // ShowTime()






    void Timeup(float bonusTime)
    {
        // Bonus time is added without clamping; ShowTime clamps it to timeMax later.
        currTime += bonusTime;

        if (timesUp)
        {
            // The hurry sound stops only if the bonus lifts the time above timelessUnit.
            if (currTime > timelessUnit )
            {
                if (isSound)
                    bgmManager.TimeOffSound(false);
                timesUp = false;
            }
        }

        if (scoreFlash_Test)
            scoreFlashTimeUp.PushLocal("!T");
    } // Timeup()
    //----------------------- END TimeOff -----------------------//



    //---------------------- SCORE -----------------------//
    void ShowScore()
    {
        // The "n0" format adds group separators and drops decimals.
        newScoreLabel.text = playerMove.score.ToString("n0");
        meterLabel.text = playerMove.meter.ToString("n0") + "m";

        // Checkpoint work runs once each time meter passes nextCheckMeter, which then advances by
        // checkPointMeter. For example, with both at 1000, crossing 1000 moves the next check to
        // 2000. Only one checkpoint is handled per call, even if meter jumped past several.
        if(playerMove.meter > nextCheckMeter)
        {
            mapCurveIndex++;
            // Once mapCurveIndex passes the end of mapCurves, the shader keeps its last offset.
            if(mapCurveIndex < mapCurves.Length)
            {
                // When feverCurvStraight is set, a checkpoint reached during FEVER does not apply
                // its curve.
                if (feverCurvStraight)
                {
                    if(playerState != PLAYER_STATE.FEVER)
                    {
                        curveShaderManager.SetShaderOffset(new Vector2(
                                (int)mapCurves[mapCurveIndex].side * sideRatioCurve, 
                                (int)mapCurves[mapCurveIndex].updown * updownRatioCurve));
                    }
                }
                else
                {
                    curveShaderManager.SetShaderOffset(new Vector2(
                            (int)mapCurves[mapCurveIndex].side * sideRatioCurve, 
                            (int)mapCurves[mapCurveIndex].updown * updownRatioCurve));
                }
            }

            // The background changes when changeMapNum % changeMapNumMax == 1; with a max of 3,
            // that is at 1, 4, 7 and so on. The loop shows only the plane whose index equals
            // currMapIndex, so four planes are expected.
            if (changeMapNum % changeMapNumMax == 1 || changeBgPlane_Test)
            {
                for (int i = 0; i < 4; i++)
                {
                    this.backgroundPlane[i].SetActive(currMapIndex == i);
                    if (flingFx_Test)
                        this.flingFx[i].SetActive(currMapIndex == i);
                }

                if (isSound)
                {
                    seasonBgmIndex = currMapIndex;
                    bgmManager.SeasonBgmPlay(seasonBgmIndex, true);
                }
            }

            // These coroutines receive the meter value just crossed, before nextCheckMeter
            // advances below.
            StartCoroutine(CheckPointAlarm(nextCheckMeter));
            StartCoroutine(CheckpointTimeUp(nextCheckMeter));
            realGameLevel = this.currGameLevel;

            // A pass-GOGO run ends at the checkpoint. The player returns to WALK, the character is
            // added, items and the shield are reapplied, and slow time starts.
            if (playerState == PLAYER_STATE.PASS_GOGO)
            {
                playerState = PLAYER_STATE.WALK;
                feverBlur.SetActive(false);

                prevPassGogoColor = this.textureNum;

                AddCharWith();
                SetIngameItem(true);

                if (shield > 0)
                {
                    ClickBtnShield();
                }

                GetLeftPos();
                CheckBearCount();

                this.bearRotAngleY = 0f;
                this.bearRot = BEAR_ROT.ROTTING;

                StartCoroutine(SlowTime());
            }

            // Both branches call CheckBearCount and GetLeftPos. The keepMap branch first calls
            // ChangelineNumMaxRuntime and uses the reverse call order.
            if (keepMap != 0)
            {
                ChangelineNumMaxRuntime();

                CheckBearCount();
                GetLeftPos();
            }
            else
            {
                CheckBearCount();
                GetLeftPos();
            }

            nextCheckMeter += checkPointMeter;
            comboSpeed = 0;

            // anyMapRealIndex stops at the last index of anyMapsAt1000M.
            if (anyMapRealIndex < anyMapsAt1000M.Length - 1)
                anyMapRealIndex++;

            // The speed reset is skipped for states from ATOM to PASS_HALF inclusive, based on
            // enum order.
            if (playerState < PLAYER_STATE.ATOM || playerState > PLAYER_STATE.PASS_HALF)
                playerMove.SetDefaultSpeedByMap(anyMapRealIndex);
        }
    } // ShowScore()


    /// <summary>
    /// ShowScore starts this only after meter has passed the value it is given, so the first check
    /// usually breaks at once. The alarm is raised from the finally block once the loop exits.
    /// </summary>
    IEnumerator CheckPointAlarm(int meter)
    {
        try
        {
            while(true)
            {
                if (meter < playerMove.meter)
                    break;

                yield return null;

            }
        }
        finally
        {
            ingameUiManager.CheckPointAlarm();
        }
    } // CheckPointAlarm()
    //---------------------- END SCORE -----------------------//


    IEnumerator TouchGuide()
    {
        // After waitMentTime seconds, the tutorial moves to its next action.
        yield return new WaitForSeconds(waitMentTime);

        GetTutoNextAction();
    }


    IEnumerator GoGo()
    {
        // WAIT_TAP holds the stage while the banners and the offer are shown.
        gameStage = GAME_STAGE.WAIT_TAP;
        yield return new WaitForSeconds(0.5f);

        // If item 3 is equipped, the skill-plus effects and grid are shown; they sit beside the
        // together grid if item 0 is also equipped, and are centered otherwise. Each banner case
        // adds a 1.2-second wait.
        if (dataInstance.mItemEquip[3] > 0)
        {
            for (int i = 0; i < skillPlusBtnEffect.Length; i++)
                skillPlusBtnEffect[i].SetActive(true);

            if (dataInstance.mItemEquip[0] > 0)
            {
                gridSkillPlusGo.transform.localPosition = gridSkillPlusVec;
                gridTogetherGo.transform.localPosition = gridTogetherVec;
                gridSkillPlusGo.SetActive(true);
                gridTogetherGo.SetActive(true);
            }
            else
            {
                gridSkillPlusGo.transform.localPosition = Vector3.zero;
                gridSkillPlusGo.SetActive(true);
            }

            yield return new WaitForSeconds(1.2f);
        }
        else if (dataInstance.mItemEquip[0] > 0)
        {
            gridTogetherGo.transform.localPosition = Vector3.zero;
            gridTogetherGo.SetActive(true);

            yield return new WaitForSeconds(1.2f);
        }

        yield return new WaitForSeconds(waitTapTime);

        // After the wait, firstPlay0 always offers the paid pass-GOGO button. Later players get an
        // offer with a passGogoChance percent chance, of which 25% are free. Every other case goes
        // straight to ReadyGame.
        if (dataInstance.firstPlay0)
        {
            passGogoFreeBtnGo.SetActive(false);
            passGogoBtnGo.SetActive(true);
            passGogoGo.SetActive(true);
        }
        else if(dataInstance.totalPlayCount >= dataInstance.startMorePlayCount)
        {
            if (UnityEngine.Random.Range(0, 100) < passGogoChance)
            {
                if (UnityEngine.Random.Range(0, 100) < 25)
                {
                    passGogoFreeBtnGo.SetActive(true);
                    passGogoBtnGo.SetActive(false);
                }
                else
                {
                    passGogoFreeBtnGo.SetActive(false);
                    passGogoBtnGo.SetActive(true);
                }
                passGogoGo.SetActive(true);
            }
            else
            {
                ReadyGame();
            }
        }
        else
        {
            ReadyGame();
        }
    } // GoGo()


    /// <summary>
    /// Ready and Go flashes take 3.3 seconds in total. The stage becomes INGAME_GO only if GAMEOVER
    /// was not set during that time.
    /// </summary>
    IEnumerator InGameReady()
    {
        this.gameStage = GAME_STAGE.INGAME_READY;

        scoreFlashReady.PushLocal("!R");

        yield return new WaitForSeconds(2.8f);

        scoreFlashGo.PushLocal("!G");

        yield return new WaitForSeconds(0.5f);

        if (gameStage != GAME_STAGE.GAMEOVER)
        {
            if (isSound)
                BgmManager.Instance.BgmPlay(bgmIndex);


            // The tutorial path skips the together item, SetIngameItem and the shield.
            if (dataInstance.isTutorialMode
                && dataInstance.tutorialStep == 0)
            {
                CheckSkillReady((int)this.textureNum);
                tutoProcNum++;
                GetLeftPos();
                CheckBearCount();
                playerMove.SetDefaultSpeedByMap(anyMapRealIndex);
                gameStage = GAME_STAGE.INGAME_GO;
                pauseBtnCollider.SetActive(false);
            }
            else
            {
                this.gameStage = GAME_STAGE.INGAME_GO;
                pauseBtnCollider.SetActive(false);

                GetLeftPos();
                CheckBearCount();
                playerMove.SetDefaultSpeedByMap(anyMapRealIndex);

                // The "together" item adds a character at the start.
                if (dataInstance.mItemEquip[0] > 0)
                {
                    AddCharWith();
                    isReadyCombo = true;

                    GetLeftPos();
                    CheckBearCount();
                    isReadyCombo = true;

                    if (touchGuide_Test)
                        GetTouchGuideInfo();
                }

                // CheckSkillReady runs after any added character, for the character currently in
                // front.
                CheckSkillReady((int)this.textureNum);
                SetIngameItem(true);

                if (shield > 0)
                {
                    ClickBtnShield();
                }
            }
        }
    } // InGameReady()


    IEnumerator InResult()
    {
        // A run quit through pause gets the skip-result values; a normal end gets the full result
        // values.
        if (dataInstance.ingamePauseMainmenu || dataInstance.ingamePauseRetry)
            SetSkipResultValue();
        else
            SetResultValue();
        
        yield return new WaitForSeconds(3.5f);

        goEndingFogPanel.SetActive(true);
        dataInstance.waitingCallback = true;
        // DesqawnAllObjects starts the shop's load (GotoShop), which waits for this signal.
        StartCoroutine(DesqawnAllObjects());
        SetGotoShop();
    } // InResult()


    IEnumerator DesqawnAllObjects()
    {
        // The order is: active lines, queued lines, the incoming bears and shields, then map
        // pieces. The object and coin pools are then emptied with DespawnAll to catch anything
        // left.
        for (int i = 0; i < maxLineCount; i++)
        {
            if (lineObjs[i] == null)
                continue;

            DespawnPlayerInfo(i, false);

            lineObjs[i] = null;
        }

        while (lineInfoQueue.Count > 0)
        {
            BearLineInfo lineObj = (BearLineInfo)lineInfoQueue.Dequeue();
            for (int i = 0; i < maxLineCount; i++)
            {
                if (lineObj.bears[i] == null)
                    continue;

                spawnPools.spawnPoolObject.Despawn(lineObj.bears[i].transform);
            }
        }

        for (int i = 0; i < maxLineCount; i++)
        {
            if (comingBearInfo.bears[i] != null)
                spawnPools.spawnPoolObject.Despawn(comingBearInfo.bears[i].transform);

            if (shieldTrans[i] != null)
            {
                // Shields are reparented to poolParticleTrans before being despawned, and each
                // slot is cleared so it is not despawned twice.
                if (shieldTrans[i].parent != null)
                    shieldTrans[i].parent = poolParticleTrans;
                spawnPools.spawnPoolParticle.Despawn(shieldTrans[i]);
                shieldTrans[i] = null;
            }
        }

        while (mapQueue.Count > 0)
        {
            spawnPools.spawnMap.Despawn((Transform)mapQueue.Dequeue());
        }

        spawnPools.spawnPoolObject.DespawnAll();
        spawnPools.spawnCoin.DespawnAll();

        // skipNextExitPlay, set when the player was away too long, sends the flow to the Loading
        // scene; otherwise the shop scene loads.
        if (dataInstance.skipNextExitPlay)
            Application.LoadLevel("Loading");
        else
            StartCoroutine(GotoShop());

        // Everything above runs in a single frame; this yield only ends the coroutine.
        yield return null;

    } // DesqawnAllObjects()


    IEnumerator GotoShop()
    {
        // gotoShop is reset before loading starts. The scene loads in the background, but
        // activation is held until the flag is set and no network error popup is visible.
        gotoShop = false;

        AsyncOperation async = Application.LoadLevelAsync(nextSceneName);
        async.allowSceneActivation = false;

        while (true)
        {
            // While a network error popup is showing, the scene waits to activate.
            if (gotoShop && networkErrorPopupGo.activeSelf == false)
            {
                async.allowSceneActivation = true;
                break;
            }
            else
                yield return new WaitForSeconds(0.1f);

        }
    } // GotoShop()


    IEnumerator DespawnEffectDelay(Transform target, float seconds)
    {
        // The target is moved under poolObjectTrans first, so it no longer follows its parent
        // during the delay.
        if (target.parent != null)
            target.parent = poolObjectTrans;

        yield return new WaitForSeconds(seconds);

        // This check covers a target that was destroyed during the wait.
        if (target != null)
            spawnPools.spawnPoolObject.Despawn(target);

    } // DespawnEffectDelay()


    IEnumerator DespawnEffect(SpawnPool pool, Transform target, float delayTime, WHO_PARENT isParent)
    {
        yield return new WaitForSeconds(delayTime);

        // The effect is reparented to the pool only when whoParent is above NONE, meaning
        // AttachParent gave it a parent.
        if (isParent > WHO_PARENT.NONE)
        {
            target.parent = pool.transform;
        }
            
        pool.Despawn(target);
    } // DespawnEffect()


    IEnumerator ShowBubbleBounceFx(Transform target, int colorNum)
    {
        // A zero-second wait still defers the spawn until a later frame.
        yield return new WaitForSeconds(0f);

        // The effect prefab is chosen through textureUsedInGame, which maps colorNum to the prefab
        // index.
        Transform fxTrans = spawnPools.spawnPoolParticle.Spawn(
                bubbleBounce.fxPrefabs[dataInstance.textureUsedInGame[colorNum]],
                target.position,
                Quaternion.Euler(new Vector3(300f, 0f, 0f)));

        AttachParent(fxTrans, bubbleBounce.whoParent);

        StartCoroutine(DespawnEffect(spawnPools.spawnPoolParticle, fxTrans, bubbleBounce.despawnTime, bubbleBounce.whoParent));

        // For any colorNum other than 20, the target is despawned from the object pool after 3
        // seconds; with 20, it is left in place.
        if (colorNum != 20) spawnPools.spawnPoolObject.Despawn(target, 3f);
    } // ShowBubbleBounceFx()
    //----------------------[END EFFECT]-----------------------//
}
