/*
 * Coroutines on the partial GameManager that run delayed or timed game effects: pooled particle
 * bursts, sideways player moves, line player creation, the return from fever to the normal map,
 * and the timing of character skills. Each one is started with StartCoroutine and waits with
 * WaitForSeconds, which counts scaled time, so while SlowTime or SlowTimeForHit holds
 * Time.timeScale at 0.1 every other wait here also runs about ten times slower in real time.
 * Several end by calling shared GameManager methods (SkillOverProc, DespawnSkillEffect, EndFreeze,
 * ApplyLuluGround) and change shared fields such as playerState, textureNum, feverPhase and
 * Time.timeScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Yields once, then spawns the effect prefab picked by this color's texture at the target,
    /// parents it, and schedules its despawn. The target itself goes back to the object pool unless
    /// the color is GOGO.
    /// </summary>
    private IEnumerator EnchantementBomb(Transform target, int colorNum)
    {
        yield return new WaitForSeconds(0.0f);
        Transform trans_particle;
        trans_particle = spawnPools.spawnPoolParticle.Spawn(crashOther.fxPrefabs[A.k.asf.textureUsedInGame[colorNum]], target.position, Quaternion.identity);
        AttachParent(trans_particle, crashOther.whoParent);
        StartCoroutine(DespawnEffect(spawnPools.spawnPoolParticle, trans_particle, crashOther.despawnTime, crashOther.whoParent));

        if (colorNum != (int)PUZZLERUN_COLOR.GOGO)
        {
            spawnPools.spawnPoolObject.Despawn(target);
        }
    }

    private IEnumerator ParticleDelay(GameObject go, bool turnOn)
    {
        yield return new WaitForSeconds(0.2f);
        go.SetActive(turnOn);
    }

    private IEnumerator CreatePlayer(int lineNum)
    {
        yield return new WaitForSeconds(0.0f);
        // Lines are centred on the controller; maxLineCount / 2 is integer division. For example,
        // with maxLineCount 5 and lineNum 0, the offset is -2 * playerLineInterval, and lineNum 2
        // sits at 0 before oddOffset is added.
        Vector3 startPos = new Vector3((playerLineInterval * (lineNum - maxLineCount / 2)), 0, playerController.position.z);
        startPos += oddOffset;

        Transform tmpInstance = spawnPools.spawnPoolObject.Spawn(playerObjInfo[(int)textureNum].obj[A.k.asf.charCostume[(int)textureNum]], startPos, Quaternion.identity);
        tmpInstance.parent = playerController;
        // lineObjs is the per-line registry that other loops here check for null, so the new
        // player must be stored before TailOrNotTailOne runs.
        lineObjs[lineNum] = tmpInstance.gameObject;
        tmpInstance.GetComponent<Animation>().Play("walk");
        TailOrNotTailOne(lineNum, true);
    }

    /// <summary>
    /// Slides the player left by offsetLineNum lanes. For example, with posX 4, interval 2 and
    /// offset 1, the target is 2. Each frame, Lerp moves posX a fraction of the remaining gap, and
    /// the loop ends once posX is within 0.2 of the target. The y and z of the local position are
    /// forced to 0 on every step.
    /// </summary>
    private IEnumerator GetLineOvered(Transform transPlayer, int offsetLineNum)
    {
        yield return new WaitForSeconds(0.4f);
        float posX;
        float targetPosX;
        bool isSideMoving;
        posX = transPlayer.localPosition.x;
        targetPosX = posX - (playerLineInterval * offsetLineNum);
        isSideMoving = true;
        while (isSideMoving) {
            posX = Mathf.Lerp(posX, targetPosX, Time.deltaTime * sideDeltaSpeed);
            transPlayer.localPosition = new Vector3(posX,0,0);
            if (posX >= targetPosX - 0.2f && posX <= targetPosX + 0.2f)
                isSideMoving = false;
            else
                yield return null;
        }
    }

    private IEnumerator GogoBombAll()
    {
        // Empty lanes are skipped. Each bomb particle is handed back to the pool after 2 seconds,
        // and the bomb sound is played once per bombed lane.
        for (int i = 0; i < maxLineCount; i++)
        {
            if (comingBearInfo.bears[i] == null)
                continue;
            // GOGO-colored entries get no bomb effect.
            if (comingBearInfo.myColors[i] == PUZZLERUN_COLOR.GOGO)
                continue;
            Transform trans_particle;
            trans_particle = spawnPools.spawnPoolParticle.Spawn(gogoBombEffect, comingBearInfo.bears[i].transform.position, Quaternion.identity);
            spawnPools.spawnPoolParticle.Despawn(trans_particle, 2.0f);
            bgmManager.GogoBomb();
        }

        ReplaceCoinAllBubble();
        itemUI.gogoBombBtn.SetActive(false);
        playerState = PLAYER_STATE.WALK;
        // ReplaceCoinComingBubble runs 0.2 scaled seconds after ReplaceCoinAllBubble and after the
        // state is back to WALK.
        yield return new WaitForSeconds(0.2f);
        ReplaceCoinComingBubble();
    }
    
    private IEnumerator SlowTimeForHit()
    {
        Time.timeScale = 0.1f;
        // Because the wait is in scaled time at timeScale 0.1, the 0.15 s slow-down lasts about
        // 1.5 real seconds.
        yield return new WaitForSeconds(0.15f);
        Time.timeScale = 1.0f;
    }

    private IEnumerator SlowTime()
    {
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(0.12f);
        Time.timeScale = 1.0f;
    }

	private IEnumerator StopFly()
    {
        yield return new WaitForSeconds(0.5f);
        // FAULT fires 0.5 s after the start and FAULTHIDE fires 1.3 s after that, 1.8 s in total.
        faultFSM.Fsm.Event("FAULT");
        yield return new WaitForSeconds(1.3f);
        faultFSM.Fsm.Event("FAULTHIDE");
    }

	private IEnumerator BackgroudnChangeTime(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		// Every line in lineNumStart..lineNumMax switches from the run dust to the walk dust.
		for (int i = lineNumStart; i < lineNumMax; i++)
		{
			runDusts[i].gameObject.SetActive(false);
			walkDusts[i].gameObject.SetActive(true);
		}
	}

	private IEnumerator BackgroudnChangeFever(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		// Swaps textureNum and preTextureNum through the integer temporary.
		int tmpTextureCount = (int)preTextureNum;
		preTextureNum = textureNum;
		textureNum = ((PUZZLERUN_COLOR)tmpTextureCount);
		currFeverbarFSM.gameObject.SetActive(false);
		// feverPhase cycles through the fever options. With a length of 3, it goes 0, 1, 2, 0.
		if (feverPhase >= feverOption.Length - 1)
		{
			feverPhase = 0;
		}
		else {
			feverPhase++;
		}
		currFeverbarFSM = feverbarFSM[feverPhase];
		currFeverbarFSM.gameObject.SetActive(true);
		feverBlur.SetActive(false);
		FeverDust(false);

		//tutorial flag
		if (tutoNeedCrash &&
			dataInstance.isTutorialMode &&
			dataInstance.tutorialStep == 0)
		{
			tutoNeedCrash = false;
		}

		//background change
		backgroundFeverPlane.SetActive(false);
        
        backgroundPlane[currMapIndex].SetActive(true);
		if(flingFx_Test)
			flingFx[currMapIndex].SetActive(true);

		if (isSound)
		{
			bgmManager.BgmPlay(bgmIndex, true, 1f);
		}
		playerMove.SetDefaultSpeedByMap(anyMapRealIndex);
        StartCoroutine(SlowTime());

		// The curve offset is reapplied only when mapCurveIndex is still inside mapCurves. Each
		// direction enum is cast to int and scaled by its ratio.
		if (mapCurveIndex < mapCurves.Length && feverCurvStraight)
			curveShaderManager.SetShaderOffset(new Vector2((int)(mapCurves[mapCurveIndex].side) * sideRatioCurve, (int)(mapCurves[mapCurveIndex].updown) * updownRatioCurve));
    }

    IEnumerator WildTimeForGogo()
    {
        itemUI.wildGogoBtn.SetActive(false);
        playerState = PLAYER_STATE.WALK;
        yield return new WaitForSeconds(0.2f);
        feverBlur.SetActive(false);

        int i;
        // Every occupied lane is despawned before players are rebuilt. When numBeforeWildGogo is
        // 0, the full line range is recreated.
        for (i = lineNumStart; i < lineNumMax; i++)
        {
			if (lineObjs[i] != null)
			{
				DespawnPlayerInfo(i, false);
			}
		}

		CreatePlayer( numBeforeWildGogo == 0 ? (lineNumMax - lineNumStart): numBeforeWildGogo, true);
		CheckSkillReady((int)textureNum);
        if(shield > 0)
            ClickBtnShield();
        GetLeftPos();
        CheckBearCount();
        
        // Resets the bear rotation to angle 0 and starts it turning again.
        bearRotAngleY = 0;
        bearRot = BEAR_ROT.ROTTING;
        StartCoroutine(SlowTime());    
    }

    private IEnumerator SkillOver(int charNum)
    {
        playerMove.ApplyTotoSpeed(true);
        totoSpeedBlur.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        
        DespawnSkillEffect();
        
        // DespawnSkillEffect always runs after 2 s, but the speed and blur are undone and
        // SkillOverProc is called only if isToto is still set.
        if (playerMove.isToto)
        {
            totoSpeedBlur.SetActive(false);
            playerMove.ApplyTotoSpeed(false);
            SkillOverProc(charNum);
        }
    }

    private IEnumerator DespawnSkillDusts()
    {
        yield return new WaitForSeconds(1.0f);

        for (int i = lineNumStart; i < lineNumMax; i++)
        {
            popoHudEffect[i].SetActive(false);
        }
    }

	/// <summary>
	/// Re-launches itself every 0.1 s and takes 0.1 off popoTimeStop each time. For example, 0.3
	/// lasts about three ticks. It then clamps the value to 0 and ends the effect.
	/// </summary>
	private IEnumerator CheckPopoTime(int charNum)
	{
        yield return new WaitForSeconds(0.1f);

		popoTimeStop -= 0.1f;
		if (popoTimeStop > 0)
		{
			StartCoroutine(CheckPopoTime(charNum));
		}
		else 
		{
			popoTimeStop = 0;

			DespawnSkillEffect();
			StartCoroutine(DespawnSkillDusts());
			popoStopPlayMaker.Fsm.Event("EndEffect");
		}
	}

	private IEnumerator ApplyLulu()
    {
        PlayAni("fly");
        AttachFlyTail();
        playerMove.ApplyLuluFly(true);
        luluSpeedBlur.SetActive(true);

		// Records whether bearCount equals realGameLevel at the moment flight begins.
		fullBeforeFly = (bearCount == (int)realGameLevel);

        if (isSound)
        {
            BgmManager.Instance.BgmPlay(2, true, 1f);
        }

		luluFlyEarly = true;
		// The duration comes from skillSeconds at the level stored in charLevel[2]. If it is 5 s,
		// luluFlyEarly stays false for 3 s and is true for the last 2 s. For durations of 2 s or
		// less, it is true for the whole flight.
		if (dataInstance.skillSeconds[dataInstance.charLevel[2]] > 2f)
		{
			luluFlyEarly = false;
			yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.charLevel[2]] - 2f);
			luluFlyEarly = true;
			yield return new WaitForSeconds(2f);
		}
		else
		{
			yield return new WaitForSeconds(dataInstance.skillSeconds[dataInstance.charLevel[2]]);
		}

        // The landing runs only if the FLY skill is still marked active.
        if (skillActive[(int)SKILL.FLY])
            ApplyLuluGround();
    }

	private IEnumerator DespawnTailAfterTime(Transform tail, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		// A tail that is already inactive is left alone. An active tail is moved under
		// poolParticleTrans before it is returned to the pool.
		if (tail.gameObject.activeSelf)
		{					//더이상 떨어지는 시각효과가 남지 않도록
			tail.parent = poolParticleTrans;
			spawnPools.spawnPoolParticle.Despawn(tail);
		}
    }

    private IEnumerator FreezeTime()
    {
        gameStage = GAME_STAGE.FREEZE;
        TailOrNotTail(false);
		freezeTexture.alpha = 1;
		freezePanel.SetActive(true);

		if (touchGuide[2].activeSelf)
			touchGuide[2].SetActive(false);

		Transform bear;
		Transform fx;
		for (int i = 0; i < lineObjs.Length; i++)
		{
			if (lineObjs[i] == null)
				continue;

			bear = lineObjs[i].transform;
			// The effect is spawned with a 270° rotation about x, and each freeze effect is
			// despawned after pipiFreezeTime, the same span as the freeze wait below, so the
			// effects end when EndFreeze runs.
			fx = spawnPools.spawnPoolParticle.Spawn(pipiFreezeEffect, bear.position, Quaternion.Euler(new Vector3(270, 0, 0)));
			spawnPools.spawnPoolParticle.Despawn(fx, pipiFreezeTime);
		}
		
        yield return new WaitForSeconds(pipiFreezeTime);
        EndFreeze();
    }

    private IEnumerator DelayForFlyFreeze()
    {
        // isPipiCooltime stays true for pipiCooltime scaled seconds.
        yield return new WaitForSeconds(pipiCooltime);
        isPipiCooltime = false;
        // After the cooldown, PEPE's skill is ended.
        SkillOverProc((int)PUZZLERUN_COLOR.PEPE);
    }
}
