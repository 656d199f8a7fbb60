/*
 * Runs the start and end of an in-game run for the GameManager partial class, and handles the skip
 * offer, item buttons, in-run jewel purchases and lane handling. InGameSceneStart resets map,
 * player, item and UI state in a fixed order, then starts the GoGo coroutine. Update and
 * FixedUpdate drive each frame, gated by gameStage, isPause and the tutorial flags that
 * SetTutoNeedAction sets. Bears live in the shared lineObjs array, and only slots from
 * lineNumStart up to lineNumMax are in play. CheckBearCount ends the run through InGameOver, and
 * SetResultValue moves the run's numbers into dataInstance and the local user's best records.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MoreMountains.NiceVibrations;
using GameDataEditor;

public partial class GameManager : MonoBehaviour {

    /// <summary>
    /// Shows the tutorial line at tutoProcMentIndex and sets up the input it waits for.
    /// tutoNeedAction, read at the same index, picks the flag and the stage change. TIME_OVER needs
    /// no input: CountMentTime advances the index after a delay and calls back here, so a run of
    /// timed lines chains on its own.
    /// </summary>
    void SetTutoNeedAction()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("++++++++++++++++++++++++++++++++ tuto tutoProcMentIndex : " + tutoProcMentIndex);
            Debug.Log("++++++++++++++++++++++++++++++++ tuto tutoProcPhase : " + tutoProcPhase);
        }

        // Once the index passes the last line, the tutorial panel and its label are hidden and no
        // further action is set.
        if (tutoProcMentIndex >= tutoMent.Length)
        {
            tutoPanelGo.SetActive(false);
            tutoDescLabel.gameObject.SetActive(false);
            return;
        }

        // A repeated tutorial replaces only the fourth line (index 3) with tutoMentAgain.
        if (dataInstance.isTutorialAgain == true && tutoProcMentIndex == 3)
        {
            tutoDescLabel.text = tutoMentAgain;
        }
        else
        {
            tutoDescLabel.text = tutoMent[tutoProcMentIndex];
        }

        int needAction = tutoNeedAction[tutoProcMentIndex];
        switch (needAction)
        {
            case (int)TUTO_NEED_ACTION.ANY_TOUCH:
                tutoNeedTouch = true;
                tutoAnyTouchGo.SetActive(true);
                // ANY_TOUCH and CHANGE_CHAR freeze the game while the player reads, unless
                // waitTutoTotalMent is set.
                if (waitTutoTotalMent == false)
                {
                    gameStage = GAME_STAGE.FREEZE;
                }
                break;
            case (int)TUTO_NEED_ACTION.SLIDE:
                tutoNeedSlide = true;
                tutoSlideGo.SetActive(true);
                break;
            case (int)TUTO_NEED_ACTION.CHANGE_CHAR:
                tutoNeedChangeChar = true;
                // The change-character step always highlights the tap marker of slot 0.
                SetThisTap(0);
                if (waitTutoTotalMent == false)
                {
                    gameStage = GAME_STAGE.FREEZE;
                }
                break;
            // GO_STRAIGHT unfreezes the run so the player can move until the expected crash.
            case (int)TUTO_NEED_ACTION.GO_STRAIGHT:
                tutoNeedCrash = true;
                gameStage = GAME_STAGE.INGAME_GO;
                break;
            case (int)TUTO_NEED_ACTION.TIME_OVER:
                StartCoroutine(CountMentTime());
                break;
        }
    }

    /// <summary>
    /// Waits TUTO_MENT_TIME seconds, then advances to the next line and sets up its action, which
    /// may start this coroutine again.
    /// </summary>
    IEnumerator CountMentTime()
    {
        yield return new WaitForSeconds(TUTO_MENT_TIME);
        tutoProcMentIndex++;
        SetTutoNeedAction();
    }

    /// <summary>
    /// Shows every tap marker except the one at charNum. SetThisTap does the reverse.
    /// </summary>
    void SetOtherTap(int charNum)
    {
        tutoTapParentGo.SetActive(true);
        for (int i = 0; i < tutoTapGo.Length; i++)
        {
            if (i == charNum)
            {
                tutoTapGo[i].SetActive(false);
            }
            else
            {
                tutoTapGo[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows only the tap marker at charNum and hides the rest. For example, charNum 0 with three
    /// markers shows marker 0 and hides 1 and 2.
    /// </summary>
    void SetThisTap(int charNum)
    {
        tutoTapParentGo.SetActive(true);
        for (int i = 0; i < tutoTapGo.Length; i++)
        {
            if (i == charNum)
            {
                tutoTapGo[i].SetActive(true);
            }
            else
            {
                tutoTapGo[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The order matters: SetMapProperty and ChangelineNumMax come before the resets that read the
    /// map list and lane range. ResetMapValue sets realGameLevel before SetOddPos uses it. The
    /// player is created before playerMove gets the map speed.
    /// </summary>
    void InGameSceneStart()
    {
        SetTopView();
        SetMapProperty();
        ChangelineNumMax();
        ingameUiManager.Init(this);
        ingameItemManager.Init(this);
        ResetMapValue();
        ResetPlayerValue();
        RemoveBearLineInfo();
        ResetItemValue();
        ResetUIValue();
        CreateComingMap(true);
        CreateComingBubble(true);
        CreatePlayer(startBearCount, false);

        playerMove.SetDefaultSpeedByMap(anyMapRealIndex);

        // The start (items, the skip offer, then Ready/Go) begins only when the run is still alive.
        if (gameStage == GAME_STAGE.GAMEOVER)
        {
            return;
        }
        StartCoroutine(GoGo());
    }

    void SetMapProperty()
    {
        // Read through A.k.asf; only the BEGINNER and NORMAL cases change the map list.
        int playerLevel = A.k.asf.playerLevel;

        // Cleared first, so with no event running both additive values stay at 0 for this run.
        additiveBubbleInterval = 0f;
        additiveDefaultSpeed = 0f;

        switch (playerLevel)
        {
            case (int)PUZZLERUN_PLAYER_LEVEL.BEGINNER:
                if (A.k.asf.isEventOn == true)
                {
                    additiveBubbleInterval = A.k.asf.eventBubbleIntervalBeginner;
                    additiveDefaultSpeed = A.k.asf.eventSpeedBeginner;
                }
                // anyMapsAt1000M ends up referring to the level's own array, so any change to it
                // also changes that level's list.
                anyMapsAt1000M = new AnyMapAtPos[anyMapsForBeginner.Length];
                anyMapsAt1000M = anyMapsForBeginner;
                break;
            case (int)PUZZLERUN_PLAYER_LEVEL.NORMAL:
                if (A.k.asf.isEventOn == true)
                {
                    additiveBubbleInterval = A.k.asf.eventBubbleIntervalNormal;
                    additiveDefaultSpeed = A.k.asf.eventSpeedNormal;
                }
                anyMapsAt1000M = new AnyMapAtPos[anyMapsForNormal.Length];
                anyMapsAt1000M = anyMapsForNormal;
                break;
        }
    }

    void ResetMapValue()
    {
        // The current and real levels both start from the chosen gameLevel.
        realGameLevel = currGameLevel = gameLevel;
        // Each axis of the shader offset is the curve's direction enum, as an int, times its
        // ratio. For example, side 1 with sideRatioCurve 0.5 gives an x offset of 0.5.
        curveShaderManager.SetShaderOffsetOnce(new Vector2((int)mapCurves[mapCurveIndex].side * sideRatioCurve, (int)mapCurves[mapCurveIndex].updown * updownRatioCurve));
        SetOddPos();
        // Moves the effects parent sideways by the odd-lane offset that SetOddPos just computed,
        // so effects line up with the lanes.
        fxParent.position = new Vector3(oddOffset.x, fxParent.position.y, fxParent.position.z);
        anyMapIndex = 0;
        anyMapRealIndex = 0;

        // Four background planes, and the fling effects when flingFx_Test is on, start hidden.
        for (int i = 0; i < 4; i++)
        {
            backgroundPlane[i].SetActive(false);
            if (flingFx_Test)
            {
                flingFx[i].SetActive(false);
            }
        }

        // Resets the shuffle pool to the identity order 0..4 for the five coming-object slots.
        for (int i = 0; i < 5; i++)
        {
            comingObjShufflePool[i] = i;
        }
    }

    void Update()
    {
        // Input outside the lanes and the step-0 tutorial run every frame, before any stage check.
        GetOtherInput();
        if (dataInstance.isTutorialMode == true && dataInstance.tutorialStep == 0)
        {
            IngameTutorialTotalProc();
        }

        if (gameStage == GAME_STAGE.FREEZE)
        {
            // Fades the freeze overlay by 1/pipiFreezeTime each second, so it clears in
            // pipiFreezeTime seconds. For example, 2 s gives 0.5 alpha per second.
            freezeTexture.alpha -= (1f / pipiFreezeTime) * Time.deltaTime;
        }

        ShowScore();

        // While the tutorial waits for a slide or a character change, the stage and pause checks
        // are skipped so touch input is still read during FREEZE.
        if (tutoNeedSlide || tutoNeedChangeChar)
        {   //For or Wait touch
            
        }
        else
        {
            // In normal play nothing past this point runs unless the run is in INGAME_GO and not
            // paused.
            if (gameStage != GAME_STAGE.INGAME_GO || isPause == true)
            {
                return;
            }
            if (eLineMove != LINE_MOVE.NONE)
            {
                PlayerLineMove();
            }
            // In the first tutorial step, lane movement runs but touch input does not, unless one
            // of the wait flags above is set.
            if (dataInstance.tutorialStep == 0)
            {
                return;
            }
        }

        if (mobileBuild_Android == true)
        {
            GetTouchInput();
        }
        else
        {
            GetMouseInput_noRay();
        }

        // During a slide wait the timer does not count down and the color-change spin does not
        // advance.
        if (tutoNeedSlide == true)
        {
            return;
        }

        ShowTime();

        // A color change sets bearRot to ROTTING, and this spin runs each frame until a full turn
        // is done.
        if (bearRot == BEAR_ROT.ROTTING)
        {
            PlayerRotAfterChangeColor();
        }
    }

    void FixedUpdate()
    {
        // Crash checks run at the fixed physics rate, not once per rendered frame.
        CrashEvent();
    }


    /// <summary>
    /// The skip offer's confirm button. If passGogoBtnGo is inactive, the jewel charge is skipped
    /// and the run starts directly in PASS_GOGO state.
    /// </summary>
    public void ClickPassGogoOKBtn()
    {
        if (passGogoBtnGo.activeSelf == true)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Click passGogo btn");
            }
            // With fewer than five jewels, the jewel shop opens instead and the run stays on the
            // offer screen.
            if (dataInstance.jewelCount < 5)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Click passGogo btn22 : " + dataInstance.jewelCount);
                }
                SetJewelShop();
                needJewelPopupGo.SetActive(true);
                return;
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Click passGogo btn23");
                }
                // The local count is lowered first and the server is then asked to record the item
                // purchase at passGogoPrice. The label uses "n0", a grouped number with no
                // decimals.
                dataInstance.jewelCount -= (int)dataInstance.passGogoPrice;

                //Savedata
                GameMaster.Instance.RequestBuyItem("i09", 1, 0, (int)dataInstance.passGogoPrice);

                topViewJewelLabel.text = dataInstance.jewelCount.ToString("n0");
            }
        }

        if (Debug.isDebugBuild)
        {
            Debug.Log("Click passGogo btn2");
        }
        topViewGo.SetActive(false);
        passGogoGo.SetActive(false);
        fogGo.SetActive(false);

        // prevPassGogoColor keeps the color in use so it can be restored when the skip state ends.
        playerState = PLAYER_STATE.PASS_GOGO;
        prevPassGogoColor = textureNum;

        // charBtnIndex maps the current texture color to its skill button, and that button's skill
        // is switched off.
        int skillIndex = A.k.asf.charBtnIndex[(int)textureNum];
        btnSkillFSM[skillIndex].Fsm.Event("SKILL OFF");
        GetSkillTouchGuideInfo(skillIndex, false);

        AddCharWith();
        playerMove.SetMoveValue();
        GetLeftPos();
        CheckBearCount();
        feverBlur.SetActive(true);
        if (isSound == true)
        {
            BgmManager.Instance.BgmPlay(bgmIndex, true, 1f);
        }
        // Unlike ClickWildGogoBtn, this also starts the run and the BGM, since it stands in for
        // the normal Ready/Go start.
        gameStage = GAME_STAGE.INGAME_GO;
        pauseBtnCollider.SetActive(false);
        bearRotAngleY = 0f;
        // The spin starts at 0 degrees and Update turns the bears one full turn through
        // PlayerRotAfterChangeColor.
        bearRot = BEAR_ROT.ROTTING;
        StartCoroutine(SlowTime());
    }

    /// <summary>
    /// Declining the offer hides it and goes to the normal ready sequence.
    /// </summary>
    public void ClickPassGogoCancelBtn()
    {
        topViewGo.SetActive(false);
        passGogoGo.SetActive(false);
        ReadyGame();
    }

    public void ClickWildGogoBtn()
    {
        // Ignored while the player is in any state ordered strictly between NORMAL and INVINCILITY
        // in the PLAYER_STATE enum.
        if ((int)playerState > (int)PLAYER_STATE.NORMAL && (int)playerState < (int)PLAYER_STATE.INVINCILITY)
        {
            return;
        }

        playerState = PLAYER_STATE.WILD_GOGO;
        // A full lane range records 0, otherwise the current bear count. For example, with
        // lineNumStart 1 and lineNumMax 4, three bears give 0 and two bears give 2.
        numBeforeWildGogo = (bearCount == (lineNumMax - lineNumStart)) ? 0 : bearCount;
        prevPassGogoColor = textureNum;

        int skillIndex = A.k.asf.charBtnIndex[(int)textureNum];
        btnSkillFSM[skillIndex].Fsm.Event("SKILL OFF");
        GetSkillTouchGuideInfo(skillIndex, false);

        AddCharWith();
        playerMove.SetMoveValue();
        GetLeftPos();
        CheckBearCount();
        feverBlur.SetActive(true);
        bearRotAngleY = 0f;
        bearRot = BEAR_ROT.ROTTING;
        StartCoroutine(SlowTime());
    }

    public void ClickGogoBombBtn()
    {
        // The bomb can only fire from NORMAL or a state ordered before it.
        if ((int)playerState > (int)PLAYER_STATE.NORMAL)
        {
            return;
        }

        playerState = PLAYER_STATE.GOGO_BOBM;
        StartCoroutine(GogoBombAll());
    }

    void ReadyGame()
    {
        // Does nothing once the run is over, so a late cancel cannot restart the intro.
        if (gameStage == GAME_STAGE.GAMEOVER)
        {
            return;
        }

        // Picks and plays the intro BGM before the ready coroutine starts.
        ResetSoundValue();
        StartCoroutine(InGameReady());
    }


    public void SetJewelShop()
    {
        // Only the first sale percent is read, and it applies to every pack.
        if (dataInstance.salePercents[0] > 0)
        {
            for (int i = 0; i < storePopupView.jewelShopSaleLabel.Length; i++)
            {
                // The bonus shown is the pack quantity times the percent over 100. For example,
                // 100 jewels at 20% show "+20".
                int prNum = (int)dataInstance.jewelPackQty[i] * dataInstance.salePercents[0] / 100;
                storePopupView.jewelShopSaleLabel[i].text = "+" + prNum.ToString("n0");
                storePopupView.jewelShopSaleGo[i].SetActive(true);
                storePopupView.jewelShopPriceLabel[i].text = dataInstance.jewelPackQty[i].ToString("n0");
            }
        }
        else
        {
            for (int i = 0; i < storePopupView.jewelShopSaleLabel.Length; i++)
            {
                storePopupView.jewelShopSaleGo[i].SetActive(false);
                storePopupView.jewelShopPriceLabel[i].text = dataInstance.jewelPackQty[i].ToString("n0");
            }
        }
    }

    /// <summary>
    /// Each of the five pack buttons stores the pack's values and then starts the purchase at once,
    /// with no separate confirm step.
    /// </summary>
    public void ClickBuyJewel1Btn()
    {
        SetBuyJewel(0);
        ClickBuyJewelOkBtn();
    }

    public void ClickBuyJewel2Btn()
    {
        SetBuyJewel(1);
        ClickBuyJewelOkBtn();
    }

    public void ClickBuyJewel3Btn()
    {
        SetBuyJewel(2);
        ClickBuyJewelOkBtn();
    }

    public void ClickBuyJewel4Btn()
    {
        SetBuyJewel(3);
        ClickBuyJewelOkBtn();
    }

    public void ClickBuyJewel5Btn()
    {
        SetBuyJewel(4);
        ClickBuyJewelOkBtn();
    }

    /// <summary>
    /// Fills the shared temp fields that the purchase, the server request and the completion
    /// callback all read later. They must not change until onBuyJewelComplete runs. For example,
    /// index 2 gives tempBuyStr "js3".
    /// </summary>
    public void SetBuyJewel(int index)
    {
        tempBuyQty = (int)dataInstance.jewelPackQty[index];
        tempBuyStr = "js" + (index + 1);
        tempBuyCodeStr = "a_pr_p2_" + (index + 1);
    }

    public void ClickBuyJewelOkBtn()
    {
        // isPurchasing is set before the store request starts. This method does not clear it.
        dataInstance.isPurchasing = true;

        LoginManager.Instance.PurchaseJewel(tempBuyCodeStr);
    }

    /// <summary>
    /// Callback from the store purchase. On success it either starts item delivery or goes straight
    /// to the game-server request, depending on useItemDelivery. A failure only logs.
    /// </summary>
    public void onBuyJewelFromHsp(bool onComplete)
    {
        if (onComplete == true)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("============================== receive Buy success from Hsp");
            }
            if (dataInstance.useItemDelivery == true)
            {
                HSPItemDelivery.RequestItemDelivery(new CallbackManager.DeliveryCallback());
            }
            else
            {
                RequestBuyJewel();
            }
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("============================== receive Buy Fail from Hsp");
            }
        }
    }

    public void RequestBuyJewel()
    {
        // Without item delivery, "quantity,code" is written under the prefixed offline key before
        // the server call, so an unconfirmed purchase stays recorded. An older entry is deleted
        // first.
        if (dataInstance.useItemDelivery != true)
        {
            //OfflineBuffer
            string offlineBuffBuyCode = tempBuyQty + "," + tempBuyStr;
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(dataInstance.prefsKeyPrefix + dataInstance.offlineBuyKey))
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(dataInstance.prefsKeyPrefix + dataInstance.offlineBuyKey);
            }
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(dataInstance.prefsKeyPrefix + dataInstance.offlineBuyKey, offlineBuffBuyCode);
        }

        // onBuyJewelComplete receives the server result and reads the same temp fields.
        GameMaster.Instance.RequestBuyJewel(tempBuyQty, tempBuyStr, onBuyJewelComplete);
    }

    void onBuyJewelComplete(TorretiaNetManager net)
    {
        if (net.isSuccess == true)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("============================== receive Buy success from gameServer");
            }
            // On server success the stored offline entry is removed, or the pending delivery is
            // marked finished. On failure the entry is kept.
            if (dataInstance.useItemDelivery != true)
            {
                //Delivery Check
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(dataInstance.prefsKeyPrefix + dataInstance.offlineBuyKey))
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(dataInstance.prefsKeyPrefix + dataInstance.offlineBuyKey);
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("============================== delete Delivery ");
                    }
                }
            }
            else
            {
                HSPItemDelivery.FinishItemDelivery(A.k.asf.pendingDeliverySeq, A.k.asf.pendingDeliveryItemId);
            }
            // Jewels are credited locally only after the server confirms.
            A.k.asf.jewelCount += tempBuyQty;
            topViewJewelLabel.text = A.k.asf.jewelCount.ToString();
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("============================== receive Buy Fail from gameServer");
            }
        }
    }

    /// <summary>
    /// Clears queued lane info and moves the spawn cursors back to the start of the map.
    /// </summary>
    void RemoveBearLineInfo()
    {
        lineInfoQueue.Clear();

        lastMapPosVector.z = -20f;
        comingOjbInterval = bearNumInterval;

        if (isFeverColor_Test)
        {
            // The next coming object is placed no closer than 10. For example, firstBearPos 6
            // gives 10 and 15 stays 15, while bubbles start exactly at firstBearPos.
            lastComingObjPos = (firstBearPos < 10f) ? 10f : firstBearPos;
            lastComingBubblePos = firstBearPos;
            moreInterval = 0f;
        }
    }

    /// <summary>
    /// With false, both gogo item buttons are hidden. With true, each is shown only if its equip
    /// slot (5 for wild gogo, 4 for the bomb) is above zero.
    /// </summary>
    void SetIngameItem(bool closeBtn)
    {
        if (closeBtn == false)
        {
            itemUI.wildGogoBtn.SetActive(false);
            itemUI.gogoBombBtn.SetActive(false);
        }
        else
        {
            if (A.k.asf.mItemEquip[5] > 0)
            {
                itemUI.wildGogoBtn.SetActive(true);
            }
            else
            {
                itemUI.wildGogoBtn.SetActive(false);
            }
            if (A.k.asf.mItemEquip[4] > 0)
            {
                itemUI.gogoBombBtn.SetActive(true);
            }
            else
            {
                itemUI.gogoBombBtn.SetActive(false);
            }
        }
    }

    void ResetItemValue()
    {
        coinCount = 0;
        // New arrays sized to the character count, so skill flags never carry over from the last
        // run.
        skillActiveReady = new bool[A.k.asf.charCodes.Length];
        skillActive = new bool[A.k.asf.charCodes.Length];
        for (int i = 0; i < A.k.asf.charCodes.Length; i++)
        {
            skillActiveReady[i] = false;
            skillActive[i] = false;
        }

        // The first tutorial step hides the gogo buttons and leaves the other item buttons as they
        // are.
        if (A.k.asf.isTutorialMode == true && A.k.asf.tutorialStep == 0)
        {
            SetIngameItem(false);
        }
        else
        {
            if (A.k.asf.mItemEquip[7] > 0)
            {
                itemUI.paintBubbleBtn.SetActive(true);
            }
            else
            {
                itemUI.paintBubbleBtn.SetActive(false);
            }

            if (A.k.asf.mItemEquip[1] > 0)
            {
                itemMoreFever = itemUI.moreFever;
                itemUI.feverPlusBtn.SetActive(true);
            }
            else
            {
                itemMoreFever = 0;
                itemUI.feverPlusBtn.SetActive(false);
            }

            // An equipped shield starts at useShieldMax charges and shows that count on its
            // button.
            if (A.k.asf.mItemEquip[2] > 0)
            {
                shield = itemUI.useShieldMax;
                itemUI.shieldBtn.SetActive(true);
                itemUI.shieldBtnLabel.text = shield.ToString();
            }
            else
            {
                itemUI.shieldBtn.SetActive(false);
            }

            // The grid is re-sorted and repositioned after buttons are shown or hidden so visible
            // buttons close up.
            itemUI.itemBtnGrid.sorted = true;
            itemUI.itemBtnGrid.Reposition();
        }
    }

    void ResetPlayerValue()
    {
        eLineMove = LINE_MOVE.NONE;
        playerController.position = Vector3.zero;
        cameraMove.Reset();
        targetPos = 0f;
        bearRotAngleY = 0f;
        bearRot = BEAR_ROT.NONE;
        skillTouchGuideParent.SetActive(false);
        isBlink = false;
        touchGuideParent.SetActive(false);
        isBlinkFever = false;

        comboNum = 0;
        comboTotalNum = 0;
        comboStep = 0;
        feverReady = false;
        comboSpeed = 0;

        isReadyCombo = false;
        // prevLeftPos and prevRightPos use -1 to mean no lane recorded yet.
        crash = CRASH.AFTER;
        prevLeftPos = -1;
        prevRightPos = -1;
    }

    void ResetUIValue()
    {
        int s;
        // Loops over the five starting characters. Each one with a costume that is GOGO, BLACK,
        // BLUE or RED adds its costume time bonus to timeMax.
        for (s = 0; s < 5; s++)
        {
            if (dataInstance.charCostume[dataInstance.charStartNum[s]] > 0)
            {
                switch (dataInstance.charStartNum[s])
                {
                    case (int)PUZZLERUN_COLOR.GOGO:
                    case (int)PUZZLERUN_COLOR.BLACK:
                    case (int)PUZZLERUN_COLOR.BLUE:
                    case (int)PUZZLERUN_COLOR.RED:
                        // The bonus table is indexed by character and by that character's costume
                        // level.
                        timeMax += A.k.asf.costumeTimeBonus[dataInstance.charStartNum[s], A.k.asf.charCostume[dataInstance.charStartNum[s]]];
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("===================== costumeBonus : time - " + (PUZZLERUN_COLOR)dataInstance.charStartNum[s]);
                        }
                        break;
                }

            }
        }
        if (dataInstance.isEventOn == true)
        {
            // Event time is added on top of any costume bonuses.
            timeMax += dataInstance.eventTimeBonus;
        }

        if (dataInstance.isTutorialMode == true && dataInstance.tutorialStep == 0)
        {
            // The first tutorial step starts with 20 seconds, so the bar starts partly empty. For
            // example, with timeMax 60 it shows about 0.33.
            currTime = 20f;
        }
        else
        {
            currTime = timeMax;
        }

        timeProgressBar.value = currTime / timeMax;
        timeLabel.text = ((int)currTime).ToString();
        timesUp = false;
        // Equip slot 6 grants the extra time item's value. Otherwise no extra time is added.
        if (A.k.asf.mItemEquip[6] > 0)
        {
            itemPlusTime = itemUI.timePlus;
        }
        else
        {
            itemPlusTime = 0f;
        }

        feverPhase = 0;
        // The fever bar starts at phase 0, whose controller becomes the current one.
        currFeverbarFSM = feverbarFSM[feverPhase];
        currFeverbarFSM.gameObject.SetActive(true);
        feverUsedNum = 0;
        playerMove.ResetValue(gameLevel == LINE_LEVEL.FIVE_PLAYER);
        // The five-player level places its first checkpoint 1000 m further than the others.
        nextCheckMeter = (gameLevel == LINE_LEVEL.FIVE_PLAYER) ? checkPointMeter + 1000 : checkPointMeter;
        newScoreLabel.text = playerMove.score.ToString("n0");
        meterLabel.text = playerMove.meter.ToString("n0") + "m";
        isPause = false;
    }

    void ResetSoundValue()
    {
        if (isSound == true)
        {
            // Random.Range with int bounds excludes the maximum, so the BGM index is 0 or 1.
            bgmIndex = UnityEngine.Random.Range(0, 2);
            bgmManager.IntroPlay(bgmIndex);
        }
    }

    /// <summary>
    /// Ends the run. gameOver true and false push different markers to the score flash before the
    /// result coroutine starts.
    /// </summary>
    void InGameOver(bool gameOver)
    {
        gameStage = GAME_STAGE.GAMEOVER;
        pauseBtnCollider.SetActive(true);
        SetIngameItem(false);
        if (isSound == true)
        {
            bgmManager.GameoverPlay();
        }

        // Folds the running combo into the best combo, since it has not ended in a crash.
        if (comboNum > comboTotalNum)
        {
            comboTotalNum = comboNum;
        }
        timeoffWarning.SetActive(false);
        bigWarning.SetActive(false);
        timeoffFSM.Fsm.Event("HIDE");

        // While the network error popup is up, the result screen is not started.
        if (networkErrorPopupGo.activeSelf == true)
        {
            return;
        }

        if (gameOver == true)
        {
            scoreFlashGameOver.PushLocal("!O");
        }
        else
        {
            scoreFlashGameOver.PushLocal("!U");
        }
        StartCoroutine(InResult());
    }


    /// <summary>
    /// Zeros every result field, for ending a run without a result.
    /// </summary>
    void SetSkipResultValue()
    {
        dataInstance.resultRewardPoint = 0;
        dataInstance.resultExtraReward = 0;
        dataInstance.resultBonusScore = 0;
        dataInstance.resultScore = 0;
        dataInstance.resultCoin = 0;
        dataInstance.distance = 0;
        dataInstance.maxCombo = 0;
        dataInstance.resultBaseExp = 0;
        dataInstance.levelBonus = 0;
    }

    void SetResultValue()
    {
        dataInstance.resultRewardPoint = 0;
        dataInstance.resultExtraReward = 0;
        dataInstance.resultBonusScore = 0;

        // The second tutorial step uses its own base exp and, below, earns no reward points.
        if (dataInstance.isTutorialMode == true && dataInstance.tutorialStep == 1)
        {
            dataInstance.resultBaseExp = dataInstance.tutorialBaseExp;
        }
        else
        {
            dataInstance.resultBaseExp = dataInstance.baseExp;
        }

        dataInstance.resultScore = playerMove.score;
        dataInstance.resultCoin = coinCount;
        dataInstance.distance = playerMove.meter;
        dataInstance.maxCombo = comboTotalNum;
        dataInstance.UpdateResultBonus();
        // The level bonus is the score times the user level's rate over 1000. For example, a score
        // of 50000 at rate 20 gives 1000. It is added after UpdateResultBonus has set the other
        // bonuses.
        dataInstance.levelBonus = (int)(dataInstance.resultScore * (float)dataInstance.levelBonusRates[dataInstance.userLevel] / 1000f);
        dataInstance.resultBonusScore += dataInstance.levelBonus; //처음 fbLevelBonus을 위해 exp 누적치 1회 계산
        // The total, score plus all bonuses, is what the best-record check and the reward points
        // use.
        resultTotalScore = dataInstance.resultScore + dataInstance.resultBonusScore;

        // The best record is replaced only when the total strictly beats it. A tie keeps the old
        // record and leaves recordWithKakaoFlag false.
        if (resultTotalScore > KakaoLocalUser.Instance.extraData.bestScore)
        {
            dataInstance.prevBestScore = KakaoLocalUser.Instance.extraData.bestScore;
            KakaoLocalUser.Instance.extraData.bestScore = resultTotalScore;
            KakaoLocalUser.Instance.extraData.combineChar = string.Empty;
            for (int i = 0; i < 5; i++)
            {
                if (i > 0)
                {
                    KakaoLocalUser.Instance.extraData.combineChar += ",";
                }
                // Each of the five slots adds its character code followed by "0", joined with
                // commas, for example "c1 0,c2 0,..." without the spaces. The order follows
                // charStartNum.
                KakaoLocalUser.Instance.extraData.combineChar += dataInstance.charCodes[dataInstance.charStartNum[i]] + "0"; //move보정
            }
            KakaoLocalUser.Instance.extraData.bestCombo = dataInstance.maxCombo;
            dataInstance.recordWithKakaoFlag = true;
        }
        else
        {
            dataInstance.recordWithKakaoFlag = false;
        }

        if (dataInstance.isTutorialMode == true && dataInstance.tutorialStep == 1)
        {
        }
        else
        {
            // Reward points are the total divided by rewardScoreUnit, capped at rewardMax. For
            // example, 12000 over 1000 is 12, which a cap of 10 cuts to 10.
            dataInstance.resultRewardPoint += (resultTotalScore / dataInstance.rewardScoreUnit) > dataInstance.rewardMax ? dataInstance.rewardMax : (resultTotalScore / dataInstance.rewardScoreUnit);
        }

        // Best distance is checked on its own, so it can rise even when the total score does not
        // beat the record.
        if (playerMove.meter > KakaoLocalUser.Instance.extraData.bestDistance)
        {
            KakaoLocalUser.Instance.extraData.bestDistance = playerMove.meter;
        }
    }



    /// <summary>
    /// Lets the shop scene that GotoShop is loading open.
    /// </summary>
    void SetGotoShop()
    {
        loadingTipPanel.SetActive(true);
        gotoShop = true;
    }

    /// <summary>
    /// Sets the lane range for the chosen starting level. ChangelineNumMaxRuntime does the same for
    /// currGameLevel during play.
    /// </summary>
    void ChangelineNumMax()
    {
        lineNumStart = lineNumStartArray[(int)gameLevel];
        lineNumMax = lineNumMaxArray[(int)gameLevel];
    }

    /// <summary>
    /// Even levels (as ints) get an x offset of 2 in both fields. Odd levels get 0 for the world
    /// offset and -2 for the local shift that is added to the controller on a level change.
    /// </summary>
    void SetOddPos()
    {
        if (((int)realGameLevel % 2) == 0)
        {
            oddOffset.x = 2f;
            oddOffsetLocal.x = 2f;
        }
        else
        {
            oddOffset.x = 0f;
            oddOffsetLocal.x = -2f;
        }
    }

    /// <summary>
    /// Switches the lane range to currGameLevel mid-run, then respawns, drops or shifts bears to
    /// fit. keepMap's sign selects the branch.
    /// </summary>
    void ChangelineNumMaxRuntime()
    {
        // Measured against the old range, before it is replaced: true when every lane in the range
        // holds a bear.
        bool onStarting = false;
        if (bearCount == (lineNumMax - lineNumStart))
        {
            onStarting = true;
        }

        lineNumStart = lineNumStartArray[(int)currGameLevel];
        lineNumMax = lineNumMaxArray[(int)currGameLevel];

        // An active shield is removed before the range changes and spawned again at the end, so it
        // fits the new lanes.
        if (shieldState == USEITEM_STATE.USING)
        {
            DespawnShieldAll();
        }

        SetOddPos();

        // With keepMap above zero, a full line and no fly skill, every lane in the new range is
        // cleared and refilled, with gogo bears in WILD_GOGO and with friends otherwise.
        if (keepMap > 0 && onStarting == true && skillActive[(int)SKILL.FLY] == false)
        {
            TailOrNotTail(false);
            for (int i = lineNumStart; i < lineNumMax; i++)
            {
                if (lineObjs[i] != null)
                {
                    DespawnPlayerInfo(i, false);
                }
                if (playerState == PLAYER_STATE.WILD_GOGO)
                {
                    SpawnGogo(i);
                }
                else
                {
                    SpawnFriend(i);
                }
            }

            // Fever dust is turned back on for the refreshed bears.
            if (playerState == PLAYER_STATE.FEVER)
            {
                FeverDust(true);
            }
        }
        else if (keepMap < 0 && onStarting == true)
        {
            playerController.position += oddOffsetLocal;

            for (int i = 0; i < lineObjs.Length; i++)
            {
                if (lineObjs[i] == null)
                {
                    continue;
                }

                if (i < lineNumStart || i >= lineNumMax)
                {
                    DespawnPlayerInfo(i, false);
                    runDusts[i].gameObject.SetActive(false);
                    walkDusts[i].gameObject.SetActive(false);
                    feverDust[i].SetActive(false);
                    if (skillActive[(int)SKILL.FLY] == true)
                    {
                        DespawnFlyTailInDropLine();
                    }
                }
            }
        }
        else if (keepMap != 0)
        {
            playerController.position += oddOffsetLocal;

            // When shrinking with gaps in the line, an occupied lane just left of the new start
            // makes the line step right.
            if (keepMap < 0 && onStarting == false)
            {
                if (lineNumStart != 0 && lineObjs[lineNumStart - 1] != null)
                {
                    LineMoveRight();
                }
            }
        }

        if (shieldState == USEITEM_STATE.USING)
        {
            SpawnShieldAll();
        }

        // The effects parent follows the new odd-lane offset.
        fxParent.position = new Vector3(oddOffset.x, fxParent.position.y, fxParent.position.z);
    }

    /// <summary>
    /// Recounts the bears over the whole array, not just the active range. A count of zero ends the
    /// run at once through InGameOver(true).
    /// </summary>
    int CheckBearCount()
    {
        bearCount = 0;
        for (int i = lineObjs.Length, j = 0; j < i; j++)
        {
            if (lineObjs[j] != null)
            {
                bearCount++;
            }
        }

        if (bearCount == 0)
        {
            gameStage = GAME_STAGE.GAMEOVER;
            TailOrNotTail(false);
            InGameOver(true);
        }
        return bearCount;
    }

    /// <summary>
    /// Stores the index of the first occupied slot. With no bears, leftPos keeps its old value.
    /// </summary>
    void GetLeftPos()
    {
        for (int i = lineObjs.Length, j = 0; j < i; j++)
        {
            if (lineObjs[j] != null)
            {
                leftPos = j;
                break;
            }
        }
    }

    /// <summary>
    /// Plays the animation on each bear in the active range. "fly" also removes an active shield
    /// and marks it LULU_HIDE.
    /// </summary>
    void PlayAni(string aniName)
    {
        for (int i = lineNumStart; i < lineNumMax; i++)
        {
            if (lineObjs[i] == null)
            {
                continue;
            }

            Animation ani = lineObjs[i].animation;
            ani.Play(aniName);
        }

        if (aniName == "fly" && shieldState == USEITEM_STATE.USING)
        {
            DespawnShieldAll();
            shieldState = USEITEM_STATE.LULU_HIDE;
        }
    }

	/// <summary>
	/// Plays an animation on every bear at the given speed, from the given time.
	/// </summary>
	void PlayAni(string aniName, float speed, float time = 0f)
	{
		// The base overload runs first, so the shield handling for "fly" still applies before
		// speed and time are set.
		PlayAni(aniName);
		for (int i = lineNumStart; i < lineNumMax; i++)
		{
			if (lineObjs[i] == null)
			{
				continue;
			}
			lineObjs[i].animation[aniName].speed = speed;
			lineObjs[i].animation[aniName].time = time;
		}
	}

    /// <summary>
    /// Eases the controller toward targetPos each frame, with interpolation factor deltaTime times
    /// sideDeltaSpeed, and snaps it once within 0.2. For example, moving right to 4, x = 3.85 snaps
    /// to 4.
    /// </summary>
    void PlayerLineMove()
    {
        currPlayerPos = playerController.position;
        currPlayerPos.x = Mathf.Lerp(currPlayerPos.x, targetPos, Time.deltaTime * sideDeltaSpeed);
        if (eLineMove == LINE_MOVE.RIGHT && currPlayerPos.x >= targetPos - 0.2f
            || eLineMove == LINE_MOVE.LEFT && currPlayerPos.x <= targetPos + 0.2f)
        {
            currPlayerPos.x = targetPos;
            eLineMove = LINE_MOVE.NONE;

            // On arrival the bears return to walking, unless the fly skill is active.
            if (skillActive[(int)SKILL.FLY] == false)
            {
                PlayAni("walk");
            }
        }
        playerController.position = currPlayerPos;
    }

    /// <summary>
    /// Jumps straight to targetPos and ends any lane move without easing.
    /// </summary>
    void AdjustLineMove()
    {
        currPlayerPos = playerController.position;
        currPlayerPos.x = targetPos;
        eLineMove = LINE_MOVE.NONE;
        playerController.position = currPlayerPos;
    }

    /// <summary>
    /// Walks the slots from leftPos to lineNumMax counting empty slots. Bears before the first gap
    /// respawn as friends. Later bears respawn as lost friends with the gap count so far. For
    /// example, [bear, empty, bear] gives a friend at 0 and a lost friend with 1 at 2.
    /// </summary>
    void PlayerLineMoveWithoutAni()
    {
        int nullCount = 0;
        for (int i = leftPos; i < lineNumMax; i++)
        {
            if (lineObjs[i] == null)
            {
                nullCount++;
            }
            else
            {
                if (nullCount <= 0)
                {
                    DespawnPlayerInfo(i, false);
                    SpawnFriend(i);
                }
                else
                {
                    DespawnPlayerInfo(i, false);
                    SpawnLostFriend(i, nullCount);
                }
            }
        }
    }

    void PlayerRotAfterChangeColor()
    {
        // Turns at 1000 degrees per second, so a full turn takes about 0.36 s. Passing 360 resets
        // the angle to 0 and stops the spin, and the bears are written at 0 on that frame.
        bearRotAngleY += Time.deltaTime * 1000f;
        if (bearRotAngleY >= 360f)
        {
            bearRotAngleY = 0f;
            bearRot = BEAR_ROT.NONE;
        }
        // Every bear in the array is turned, including those outside the active range.
        for (int i = lineObjs.Length, j = 0; j < i; j++)
        {
            if (lineObjs[j] != null)
            {
                lineObjs[j].transform.rotation = Quaternion.Euler(new Vector3(
                    0f,
                    bearRotAngleY,
                    0f
                ));
            }
        }
    }

    void DespawnComingLineInfo(int pos, float delay)
    {
        // Empty slots and GOGO slots are skipped and left as they are.
        if (comingBearInfo.bears[pos] == null)
        {
            return;
        }

        if (comingBearInfo.myColors[pos] == PUZZLERUN_COLOR.GOGO)
        {
            return;
        }

        // A delay of 0 despawns at once, and any other value defers it by that many seconds.
        if (delay == 0f)
        {
            spawnPools.spawnPoolObject.Despawn(comingBearInfo.bears[pos].transform);
        }
        else
        {
            spawnPools.spawnPoolObject.Despawn(comingBearInfo.bears[pos].transform, delay);
        }

        // The slot is cleared so later checks treat it as empty.
        comingBearInfo.myColors[pos] = PUZZLERUN_COLOR.NONE;
        comingBearInfo.bears[pos] = null;
    }

    void DespawnPlayerInfo(int pos, bool isCrash)
    {
        if (lineObjs[pos] == null)
        {
            return;
        }

        Transform lineObjTransform = lineObjs[pos].transform;

        // A crash hides the walk dust and spawns a crystal of the current texture color at the
        // bear's position plus crashBubbleOffset, returned to the pool after 3 s.
        if (isCrash == true)
        {
            walkDusts[pos].gameObject.SetActive(false);
            StartCoroutine(DespawnEffectDelay(lineObjTransform, 0f));

            Vector3 crashEffectPos = lineObjTransform.position + crashBubbleOffset;
            Transform crvstal = spawnPools.spawnPoolObject.Spawn(crystals[(int)textureNum], crashEffectPos, Quaternion.identity);
            spawnPools.spawnPoolObject.Despawn(crvstal, 3f);
        }
        else
        {
            StartCoroutine(DespawnEffectDelay(lineObjTransform, 0f));
        }
        // The slot is cleared at once, while the bear's removal runs in DespawnEffectDelay.
        lineObjs[pos] = null;
    }
}
