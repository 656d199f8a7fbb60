/*
 * Spawns and returns pooled objects for the run: coins and their particle effects, per-lane skill
 * effects, the player's bears, the track map pieces, and the rows of coloured crystals that come
 * toward the bears. Every lane position is built the same way: playerLineInterval times the lane's
 * distance from the centre lane maxLineCount / 2, plus an x offset when the lane count is even.
 * Map pieces sit in mapQueue in spawn order and are trimmed from the front. Crystal rows are
 * BearLineInfo objects, holding one object and one colour per lane, queued in lineInfoQueue or
 * added to mBubbleList. Row builders share fields such as lastComingBubblePos, tempIntervalSmall,
 * tempNeedColor and the shuffled comingObjShufflePool, and later methods walk the queued rows to
 * turn crystals into coins, recolour them or despawn them.
 */
using UnityEngine;
using System;

public partial class GameManager : MonoBehaviour
{
  /// <summary>
  /// Every active object gets a coin burst and goes back to the spawnCoin pool, but only objects
  /// tagged "coin" also award a coin through GetCoin.
  /// </summary>
  public void UnspawnCoin(GameObject go)
  {
    // An inactive object is logged and skipped, so it produces no effect, no coin and no second
    // despawn.
    if(go.activeSelf == false)
    {
      Debug.Log("++++++++++++++++++++++++++++ coin Return " + go.name);
      return;
    }
    Transform trans = go.transform;

    if(go.tag=="coin") // 코인 몬스터 붙을 때만 코인 획득
    {
      GetCoin(trans.position);
    }
    CreateCoinEffect(trans.position);
    spawnPools.spawnCoin.Despawn(trans.transform);
  }
  /// <summary>
  /// Returns a coin to the pool without awarding it and without any effect; inactive objects are
  /// ignored, as in UnspawnCoin.
  /// </summary>
  public void UnspawnMissedCoin(GameObject go)
  {
    if(go.activeSelf == false)
    {
      return;
    }
    Transform trans = go.transform;
    spawnPools.spawnCoin.Despawn(trans.transform);
  }
  /// <summary>
  /// Only WHO_PARENT.PLAYER changes anything: the effect is re-parented under playerController so
  /// it travels with the bears; any other value leaves the parent the pool gave it.
  /// </summary>
  void AttachParent(Transform target, WHO_PARENT isParent)
  {
    if(isParent == WHO_PARENT.PLAYER)
    {
      target.parent = playerController;
    }
  }
  /// <summary>
  /// A playerState index above 1 uses COIN_PARTICLE, and index 0 or 1 uses COIN_PARTICLE_MK2; the
  /// effect is spawned at pos and returned by the DespawnEffect coroutine after
  /// coinEffects.despawnTime.
  /// </summary>
  public void CreateCoinEffect(Vector3 pos)
  {
    Transform tempFx;
    if((int)playerState > 1)
    {
      tempFx = coinEffects.fxPrefabs[(int)FX_TYPE.COIN_PARTICLE];
    }
    else
    {
      tempFx = coinEffects.fxPrefabs[(int)FX_TYPE.COIN_PARTICLE_MK2];
    }
    
    Transform tempFxTrans = spawnPools.spawnPoolParticle.Spawn(tempFx, pos, Quaternion.identity);
    AttachParent(tempFxTrans, coinEffects.whoParent);
    StartCoroutine(DespawnEffect(spawnPools.spawnPoolParticle, tempFxTrans, coinEffects.despawnTime,coinEffects.whoParent));
  }
  /// <summary>
  /// LULU and KIKI get no skill effect. For each occupied lane in [lineNumStart, lineNumMax), the
  /// prefab is picked through A.k.asf.textureUsedInGame for the current colour. A MUMU effect is
  /// despawned on a timer; any other effect is kept in lineDustObjs for that lane until
  /// DespawnSkillEffect or the next call replaces it.
  /// </summary>
  void CreateSkillEffect()
  {
    if(textureNum==PUZZLERUN_COLOR.LULU || textureNum==PUZZLERUN_COLOR.KIKI)
    {
      return;
    }
    for(int i = lineNumStart; i < lineNumMax; i++)
    {
      if(lineObjs[i] != null)
      {
        Transform tempFxTrans = spawnPools.spawnPoolParticle.Spawn(skillEffects.fxPrefabs[A.k.asf.textureUsedInGame[(int)textureNum]], lineObjs[i].transform.position, Quaternion.identity);
        AttachParent(tempFxTrans, skillEffects.whoParent);
        if(textureNum == PUZZLERUN_COLOR.MUMU)
        {
          StartCoroutine(DespawnEffect(spawnPools.spawnPoolParticle, tempFxTrans, skillEffects.despawnTime,skillEffects.whoParent));
        }
        else
        {
          if(lineDustObjs[i] != null)
          {
            Transform dust = lineDustObjs[i].transform;
            // The older lane effect is detached from the player first, as in DespawnSkillEffect,
            // before it goes back to the pool, so only one kept effect exists per lane.
            dust.parent = poolParticleTrans;
            spawnPools.spawnPoolParticle.Despawn(dust);
            
            lineDustObjs[i] = null;
          }
          lineDustObjs[i] = tempFxTrans.gameObject;
        }
      }
    }
  }
  void DespawnSkillEffect()
  {
    // Walks every slot of lineDustObjs, not only the current lane range, so effects left in lanes
    // outside the present range are cleared as well.
    for(int i = 0; i < lineDustObjs.Length; i++)
    {
      if(lineDustObjs[i] != null)
      {
        Transform temp = lineDustObjs[i].transform;
        // 내 부모 잘라주기! -> 같이 despawn 되면 안됨. despawn 되는 애들은 전부 spawn 되는 애들의 부모임
        temp.parent = poolParticleTrans;
        spawnPools.spawnPoolParticle.Despawn(temp);
        
        lineDustObjs[i] = null;
      }
    }
  }
  /// <summary>
  /// The colour is chosen first and written to both textureNum and preTextureNum; then playeMax
  /// bears are spawned side by side around the centre lane and parented to playerController.
  /// </summary>
  void CreatePlayer(int playeMax, bool prevColor)
  {
    int textureColorIndex;
    // 플레이 가능한 곰의 종류
    if(dataInstance.isTutorialMode && dataInstance.tutorialCleared == 0)
    {
      // A first tutorial run always uses MUMU, the colour its first rows crash into.
      preTextureNum = textureNum = PUZZLERUN_COLOR.MUMU;
    }
    else if(prevColor)
    {
      // Reuses prevPassGogoColor, so the new bears keep the colour that was saved before.
      textureNum = preTextureNum = prevPassGogoColor;
    }
    else
    {
      // The integer Range excludes its maximum, so this picks one of charStartNum slots 0..4.
      textureColorIndex = UnityEngine.Random.Range(0, 5);
      // charStartNum maps the rolled slot to a PUZZLERUN_COLOR value, so the pick comes from that
      // table's first five entries.
      preTextureNum = textureNum = (PUZZLERUN_COLOR)A.k.asf.charStartNum[textureColorIndex];
    }
    
    
    for(int i = 0 ; i < playeMax; i++)
    {
      // Integer division centres the group on playeMax. With playeMax 3 and maxLineCount 7, i =
      // 0..2 gives offsets -1, 0 and 1 intervals and lineObjs slots 2, 3 and 4. With playeMax 4,
      // the offsets are -2..1 and the slots are 1..4, one interval to the left of centre.
      Vector3 linePos = new Vector3(playerLineInterval * (i - playeMax / 2), 0, playerController.position.z);
      linePos += oddOffset;
   
      // The prefab comes from the colour's playerObjInfo entry, indexed by the costume that
      // A.k.asf.charCostume stores for that colour.
      Transform tempPlayers = spawnPools.spawnPoolObject.Spawn(playerObjInfo[(int)textureNum].obj[A.k.asf.charCostume[(int)textureNum]], linePos, Quaternion.identity);

      tempPlayers.parent = playerController;
      lineObjs[i - playeMax / 2 + maxLineCount / 2] = tempPlayers.gameObject; // 인덱스 라인 오프셋 잡아줌
    }
    PlayAni("walk");
    // bearCount and the walk animation are set only after every lane is filled, and GetLeftPos
    // runs last.
    bearCount = playeMax;

    GetLeftPos();
    
  }
  /// <summary>
  /// AdjustLineMove runs before the spawn. lineNum is an absolute lane index, so x is centred on
  /// maxLineCount / 2 rather than on a group size: with maxLineCount 7, lane 5 sits two intervals
  /// right of centre.
  /// </summary>
  void SpawnFriend(int lineNum)
  {
    AdjustLineMove();
    Vector3 linePos = new Vector3(playerLineInterval * (lineNum - maxLineCount / 2), 0, playerController.position.z);
    linePos += oddOffset;

    Transform tempPlayers = spawnPools.spawnPoolObject.Spawn(playerObjInfo[(int)textureNum].obj[A.k.asf.charCostume[(int)textureNum]], linePos, Quaternion.identity);

    tempPlayers.parent = playerController;
    lineObjs[lineNum] = tempPlayers.gameObject;
    tempPlayers.animation.Play("walk");
    //트레일 확인하기
    TailOrNotTailOne(lineNum, true);
  }
  /// <summary>
  /// Places the gogoObj prefab in the lane instead of a coloured bear. Its runDustGo from CharInfos
  /// is switched off at once and handed to ParticleDelay with true.
  /// </summary>
  void SpawnGogo(int lineNum)
  {
    Vector3 linePos = new Vector3(playerLineInterval * (lineNum - maxLineCount / 2), 0, playerController.position.z);
    linePos += oddOffset;
  
    Transform tempPlayers = spawnPools.spawnPoolObject.Spawn(gogoObj, linePos, Quaternion.identity);

    tempPlayers.parent = playerController;
    lineObjs[lineNum] = tempPlayers.gameObject;
    tempPlayers.animation.Play("walk");
    GameObject tempDust = tempPlayers.GetComponent<CharInfos>().runDustGo;
    tempDust.SetActive(false);
    //트레일 확인하기
    TailOrNotTailOne(lineNum, true);
    StartCoroutine(ParticleDelay(tempDust, true));
  }
  /// <summary>
  /// The bear is spawned at originLineNum's x position but recorded in lineObjs[originLineNum -
  /// offsetLineNum]; GetLineOvered receives the transform and the offset. With origin 4 and offset
  /// 1, it appears in lane 4 and is stored as lane 3.
  /// </summary>
  void SpawnLostFriend(int originLineNum, int offsetLineNum)
  {
    Vector3 linePos = new Vector3(playerLineInterval * (originLineNum - maxLineCount / 2), 0, playerController.position.z);  
    linePos += oddOffset;
    
    
    Transform tempPlayers = spawnPools.spawnPoolObject.Spawn(playerObjInfo[(int)textureNum].obj[A.k.asf.charCostume[(int)textureNum]], linePos, Quaternion.identity);

    tempPlayers.parent = playerController;
    lineObjs[originLineNum - offsetLineNum] = tempPlayers.gameObject;

    StartCoroutine(GetLineOvered(tempPlayers, offsetLineNum));
    tempPlayers.animation.Play("walk");
    // Walk dust is moved from the origin lane to the lane the bear is recorded in.
    walkDusts[originLineNum].gameObject.SetActive(false);
    walkDusts[originLineNum - offsetLineNum].gameObject.SetActive(true);
  }
  /// <summary>
  /// Every lane in the current range ends up with a fresh character, including lanes that were
  /// empty. An occupied lane is cleared through DespawnPlayerInfo(i, false) first.
  /// </summary>
  void AddCharWith()
  {
    for(int i = lineNumStart; i < lineNumMax ; i++)
    {
      if(lineObjs[i] != null)
      {
        DespawnPlayerInfo(i, false);
      }
      
      // States ordered below GOGO_OVER get a normal bear of the current colour; GOGO_OVER and
      // later get the gogo object.
      if((int)playerState < (int)PLAYER_STATE.GOGO_OVER)
      {
        SpawnFriend(i);
      }
      else
      {
        SpawnGogo(i);
      }
    }
  }
  // 1000m 기준 맵 생성
  void CreateComingMap(bool bCreateAll)
  {
    // 정해진 개수 이상의 맵 존재하면 컴온맵 없을 즈음에 디스폰
    if (mapQueue.Count <= 0)
    {
      // With no maps queued, the first piece starts at z = -20; the trimming loop runs only when
      // the queue already holds maps.
      lastMapPosVector.z = -20;
    }
    else while (mapQueue.Count > 2)
    {
      // Despawns the oldest maps, once more than two are queued, down to the two the bears are on.
      spawnPools.spawnMap.Despawn((Transform)mapQueue.Dequeue());
    }


    // Each pass queues three pieces: one checkpoint piece 40 units long, then two identical long
    // pieces that each advance z by planeIntervals[longMap]. With bCreateAll false, only one pass
    // runs.
    for (int i = 0; i < createPlaneMax; i++)
    {
    // 평지 맵 ( 한번에 생성 2장 )
    // Spawn
      changeMapNum++;
      // The theme is re-rolled on passes where changeMapNum % changeMapNumMax is 1, or on every
      // pass when changeBgPlane_Test is set. With changeMapNumMax 5, that is passes 1, 6, 11 and
      // so on.
      if (changeMapNum % changeMapNumMax == 1 || changeBgPlane_Test)
      {
        int tempChangeMapPlaneNum = UnityEngine.Random.Range(0,100);
        int tempMyNum = tempChangeMapPlaneNum % longMaps.Length;

        // Rolling the current theme again moves to the next one and wraps to 0, so a re-roll
        // changes the theme whenever longMaps has more than one entry. With length 4 and current
        // 3, a roll of 3 becomes 0.
        if (currMapIndex == tempMyNum)
        {
          currMapIndex += 1;
          if (currMapIndex == longMaps.Length)
          {
            currMapIndex = 0;
          }
        }
        else
        {
          currMapIndex = tempMyNum;
        }

        // Only the first pass turns on the background plane, the fling effect and the season
        // music; later theme changes only pick which longMaps set the pieces come from.
        if(changeMapNum==1)
        {
          backgroundPlane[currMapIndex].SetActive(true);
          if(flingFx_Test)
          {
            flingFx[currMapIndex].SetActive(true);
          }
          if(isSound)
          {
            seasonBgmIndex = currMapIndex;
            bgmManager.SeasonBgmPlay(seasonBgmIndex, true);
          }
        }
      }
      
      

      // Both piece indices are lineNum - 3, so a 3-lane level uses index 0. keepMap is the change
      // in lane count from the previous currGameLevel and is forced to 0 for the first entry.
      longMap = anyMapsAt1000M[anyMapIndex].lineNum - 3;
      shortMap = anyMapsAt1000M[anyMapIndex].lineNum - 3;
      if(anyMapIndex==0)
      {
        keepMap = 0;
      }
      else
      {
        keepMap = anyMapsAt1000M[anyMapIndex].lineNum - (int)currGameLevel;
      }
      currGameLevel = (LINE_LEVEL)anyMapsAt1000M[anyMapIndex].lineNum;

      // anyMapIndex stops at the last entry, so once every entry has been used, the last one
      // repeats.
      if(anyMapIndex < anyMapsAt1000M.Length - 1)
      {
        anyMapIndex++;
      }
      
      // Zero change uses the OPEN_WORM piece, a growth uses the EXPAND_LANE piece one index lower,
      // and a shrink uses the SHRINK_LANE piece placed 40 further along and turned (270, 0, 0).
      // For example, going from 4 lanes to 5 gives keepMap 1 and shortMap 2, so
      // EXPAND_LANE.shortMap[1] is used.
      if(keepMap==0)
      {
        mapQueue.Enqueue(spawnPools.spawnMap.Spawn(checkpointMaps[(int)LEVEL_UP.OPEN_WORM].shortMap[shortMap], lastMapPosVector, Quaternion.Euler(newSmallMapVector)));
      }
      else if(keepMap>0)
      {
        mapQueue.Enqueue(spawnPools.spawnMap.Spawn(checkpointMaps[(int)LEVEL_UP.EXPAND_LANE].shortMap[shortMap-1], lastMapPosVector, Quaternion.Euler(newSmallMapVector)));
      }
      else
      {
        mapQueue.Enqueue(spawnPools.spawnMap.Spawn(checkpointMaps[(int)LEVEL_UP.SHRINK_LANE].shortMap[shortMap], lastMapPosVector + new Vector3(0, 0, 40),Quaternion.Euler(new Vector3(270, 0, 0))));
      }

      // The checkpoint piece always takes 40 units, whichever of the three branches was used.
      lastMapPosVector.z += 40;
      // 맵 이동 수 만큼 z 추가
      mapQueue.Enqueue(spawnPools.spawnMap.Spawn(longMaps[currMapIndex].longMap[longMap], lastMapPosVector,Quaternion.identity));
      lastMapPosVector.z += planeIntervals[longMap];
      mapQueue.Enqueue(spawnPools.spawnMap.Spawn(longMaps[currMapIndex].longMap[longMap], lastMapPosVector,Quaternion.identity));
      lastMapPosVector.z += planeIntervals[longMap];
      
      if(bCreateAll == false)
      {
        break;
      }
    }
    
  }
  void GetNextBubblePosZ()
  {
    // tempNewBubblePos.z holds the position inside the current checkpoint segment, and tempfloat
    // is where the next row would fall inside that segment after all spacing is added.
    tempNewBubblePos.z = newBubblePos.z % checkPointMeter;

    float tempfloat =  tempNewBubblePos.z + comingOjbInterval + moreInterval + anyMapsAt1000M[bubbleMapIndex].bubbleInterval;

    // Uses a literal 1000 as the segment end. With checkPointMeter 1000, checkPointRange 10, z
    // 1980 and spacing 25, the local position is 980 and tempfloat is 1005. That lies in (990,
    // 1010], so z snaps to 1980 - 980 + 1010 = 2010 and the map index advances.
    if(tempfloat > 1000 + checkPointRange)
    {
      newBubblePos.z = newBubblePos.z - tempNewBubblePos.z + tempfloat;
      if(bubbleMapIndex < anyMapsAt1000M.Length - 1)
        bubbleMapIndex += 1;
    }
    else if(tempfloat > 1000 - checkPointRange)
    {
      //한 레벨 컴오브젝트 만약 교체
      newBubblePos.z = newBubblePos.z - tempNewBubblePos.z + 1000 + checkPointRange;
      if(bubbleMapIndex < anyMapsAt1000M.Length - 1)
        bubbleMapIndex += 1;
    }
    else
    {
      // A row clear of the checkpoint window just moves forward by the full spacing;
      // bubbleMapIndex is unchanged.
      newBubblePos.z = newBubblePos.z - tempNewBubblePos.z + tempfloat;
    }
  }
  void GetNextBubbleLine()
  {
    // The lane range comes from the arrays indexed by bubbleMapIndex. An even lane count needs x
    // shifted by 2 so the rows line up between the centre positions.
    bubbleLeftLineNum = lineNumStartArray[bubbleMapIndex];
    bubbleRightLineNum = lineNumMaxArray[bubbleMapIndex];
    //짝수 혹은 홀수 라인에 따른 오브젝트 위치 잡기. 짝수는 +2, 홀수는 0을 구해야함.
    if(anyMapsAt1000M[bubbleMapIndex].lineNum % 2 == 0)
    {
      tempPosOffset = new Vector3(2, 0, 0);
    }
    else
    {
      tempPosOffset = Vector3.zero;
    }
  }

  void MakeCoinTrans()
  {
    int tempRand = 0;
    // A coin row is made when tempRand is 0: a one-in-five chance when the spacing is under 40,
    // and one-in-two otherwise.
    if(comingOjbInterval + moreInterval < 40)
    {
      tempRand = UnityEngine.Random.Range(0, 5);
    }
    else
    {
      tempRand = UnityEngine.Random.Range(0, 2);
    }
    
    for (int i = bubbleLeftLineNum; i < bubbleRightLineNum;i++)
    {
      if(tempRand==0)
      {
        ingameItemManager.CreateCoin(newBubblePos, false);
      }

    }
    // lastCoinPos.z is enqueued whether or not this call created a coin.
    coinQueue.Enqueue(ingameItemManager.lastCoinPos.z);
  }
  void MakeBubbleTrans()
  {
    bool hotBubbleMake = false;

    // With HOT items held and a roll under paintBubbleChance, one random slot colours the whole
    // row, and the per-lane colour choice below is skipped.
    if(A.k.asf.colorItemCounts[(int)PUZZLERUN_COLOR.HOT]>0)
    {
      if(UnityEngine.Random.Range(0,100)<paintBubbleChance)
      {
        hotBubbleMake = true;
        randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,5)];
      }
    }
    else if(lvBubble_Test)
    {
      for (int i = 0; i < bubbleNumLimited.Length; i++)
      {
        // The first bubbleNumLimited entry whose limitedLv is above the user's level, or is 0 as
        // an open-ended last entry, sets how many distinct colours the row needs, indexed by lane
        // count - 3.
        if(A.k.asf.userLevel < bubbleNumLimited[i].limitedLv || bubbleNumLimited[i].limitedLv == 0)
        {
          tempNeedColor = bubbleNumLimited[i].bubbleNum[anyMapsAt1000M[bubbleMapIndex].lineNum - 3];

          break;
        }
      }
      // When the HOT item count is above zero but the roll fails, neither branch runs, so
      // tempNeedColor and tempNeedSelectColor keep the values earlier calls left.
      tempNeedSelectColor = 0;
    }

    BearLineInfo tempBearLineInfo = new BearLineInfo(maxLineCount);
    for (int i = bubbleLeftLineNum; i < bubbleRightLineNum;i++)
    {
      if(hotBubbleMake==false)
      {
        if(tempNeedColor > 0)
        {
          // bubbleRightLineNum - i counts the lanes left, this one included. Once no more lanes
          // remain than colours still needed, every remaining lane is forced; before that, a lane
          // is forced with chance 1 / lanes left. Lanes 0..4 with 3 colours still needed at i = 2
          // force lanes 2, 3 and 4.
          if(tempNeedColor >= bubbleRightLineNum - i || UnityEngine.Random.Range(0,bubbleRightLineNum - i)==0)
          {
            tempNeedColor = tempNeedColor - 1;
            // Forced lanes take successive entries of the shuffled pool, so each forced lane gets
            // a different slot.
            randomBtnNum = comingObjShufflePool[tempNeedSelectColor];
            tempNeedSelectColor = tempNeedSelectColor + 1;
          }
          else
          {
            // Unforced lanes pick among the first tempNeedColor pool entries.
            randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,tempNeedColor)];
          }
        }
        else
        {
          // With tempNeedColor at 0, Unity's integer Range(0, 0) returns 0, so every lane uses the
          // first pool entry.
          randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,tempNeedColor)];
        }
      }
      
      // While FLY is active with luluFlyEarly, a slot mapping to LULU moves to the next slot,
      // wrapping from 4 to 0; the new slot is not checked again.
      if(skillActive[(int)SKILL.FLY]
      && luluFlyEarly==true
      && A.k.asf.charStartNum[randomBtnNum]==(int)PUZZLERUN_COLOR.LULU)
      {
        randomBtnNum = randomBtnNum + 1;
        if(randomBtnNum > 4)
        {
          randomBtnNum = 0;
        }
      }

      // x is reset for each lane before the offset is added, so the offset never builds up across
      // lanes.
      newBubblePos.x = playerLineInterval * (i - maxLineCount / 2);
      newBubblePos += tempPosOffset;

      //피버 체크
      if(playerState==PLAYER_STATE.FEVER && comboStep > (int)PLAYER_GROUP.TWO
      || playerState==PLAYER_STATE.GOGO_BOBM)
      {
        // During fever above combo TWO, or during GOGO_BOBM, the lane gets a coin from the coin
        // pool and is marked GOGO instead of holding a crystal.
        tempBearLineInfo.bubbles[i] = spawnPools.spawnCoin.Spawn(coinObjs[0], newBubblePos, Quaternion.identity);
        tempBearLineInfo.myColors[i] = PUZZLERUN_COLOR.GOGO;
      }
      else
      {
        tempBearLineInfo.bubbles[i] = spawnPools.spawnPoolObject.Spawn(crystals[A.k.asf.charStartNum[randomBtnNum]], newBubblePos, Quaternion.identity);
        tempBearLineInfo.myColors[i] = (PUZZLERUN_COLOR)A.k.asf.charStartNum[randomBtnNum];
      }
      tempBearLineInfo.bearNumPosZ = newBubblePos.z;
    }
    // These rows fill the bubbles array and go to mBubbleList, not to lineInfoQueue.
    mBubbleList.Add(tempBearLineInfo);
    
  }

  /// <summary>
  /// The order matters. The pool is shuffled before any colour is read. The z step may advance
  /// bubbleMapIndex, which GetNextBubbleLine then reads. The coins use newBubblePos before
  /// MakeBubbleTrans rewrites its x.
  /// </summary>
  void MakeBubble()
  {
    ShuffleComingObj();
    GetNextBubblePosZ();                
    GetNextBubbleLine();
    MakeCoinTrans();
    MakeBubbleTrans();
  }
  void InitMakeBubble()
  {
    // Resets only the map index and lane range; newBubblePos and the colour counters are left as
    // they are.
    bubbleMapIndex = 0;
    bubbleLeftLineNum = 0;
    bubbleRightLineNum = 0;
  }
  // 이 함수 안에서 몬스터 소환하지 말 것.
  void CreateComingBubbleTuto(int createNum)
  {
    // Past phase 10, the tutorial hands over to normal generation: rows restart from 1030,
    // CreateComingBubble(true) fills createMax rows, and the tutorial is marked cleared.
    if(tutoProcPhase > 10)
    {
      tutoProcPhase+=1;
      lastComingBubblePos = 1030;
      CreateComingBubble(true);
      dataInstance.tutorialCleared = 1;
      return;
    }
    // Tutorial rows are built from fixed data: z comes from tutoBubblePos for the phase, and
    // tutoBubble[i - lineNumStart] is used directly as the crystals index, with no charStartNum
    // mapping.
    BearLineInfo tempBearLineInfo = new BearLineInfo(7);

    tempNewBubblePos = Vector3.zero;
    
    // 라인체크 및 베어 생성
    for (int i = lineNumStart; i < lineNumMax; i++)
    {
      // 라인 x 체크
      tempNewBubblePos.x = playerLineInterval * (i - maxLineCount / 2);
      
      // level과 상관없이 위치가 정해짐.
      if( dataInstance.isTutorialMode == true )
      {
        // set posZ temp pos
        tempNewBubblePos.z = tutoBubblePos[tutoProcPhase];
      }
      
      newBubblePos = tempNewBubblePos;

      int tempColor;
      tempColor = tutoBubble[i-lineNumStart];

      // Unlike normal rows, any combo step above NONE during fever turns the lane into a GOGO
      // coin.
      if(playerState==PLAYER_STATE.FEVER && comboStep > (int)PLAYER_GROUP.NONE)
      {
        tempSpawnedComingObj = spawnPools.spawnCoin.Spawn(coinObjs[(int)COIN_TYPE.GOGO], newBubblePos, Quaternion.identity);
        tempBearLineInfo.myColors[i] = PUZZLERUN_COLOR.GOGO;
      }
      else
      {
        tempSpawnedComingObj = spawnPools.spawnPoolObject.Spawn(crystals[tempColor], newBubblePos, Quaternion.identity);
        tempBearLineInfo.myColors[i] = (PUZZLERUN_COLOR)tempColor;
      }
      tempBearLineInfo.bearNumPosZ = newBubblePos.z;
      tempBearLineInfo.bears[i] = tempSpawnedComingObj.gameObject;
    }  
    // The checkpoint position is read before the phase is incremented, so it matches the row just
    // built.
    tutoProcCheckPos = tutoBubblePos[tutoProcPhase];
    waitTutoTotalMent = false;
    tutoProcPhase+=1;

    // After phases 0 to 3, the colours for the next phase's row are written. Only the first three
    // entries change, and from phase 4 on the pattern 2, 3, 4 stays.
    if(tutoProcPhase==1)
    {
      tutoBubble[0] = 0;
      tutoBubble[1] = 1;
      tutoBubble[2] = 1;
    }
    else if(tutoProcPhase==2)
    {
      tutoBubble[0] = 1;
      tutoBubble[1] = 1;
      tutoBubble[2] = 1;
    }
    else if(tutoProcPhase==3)
    {
      tutoBubble[0] = 2;
      tutoBubble[1] = 2;
      tutoBubble[2] = 2;
    }
    else if(tutoProcPhase==4)
    {
      tutoBubble[0] = 2;
      tutoBubble[1] = 3;
      tutoBubble[2] = 4;
    }

    if(Debug.isDebugBuild==true)
    {
      Debug.Log("+++++++++++++++++++++++++++ afterCreateBubble PrcoNum : " + tutoProcPhase);
    }
    
    lineInfoQueue.Enqueue(tempBearLineInfo);
    lastComingBubblePos = newBubblePos.z;
  }
  void CreateComingBubble(bool initCreate)
  {
    // With initCreate false, only one row is built, through the break at the end of the loop.
    bool createMonster = initCreate;

    // When nothing is queued, generation restarts from firstBearPos, with the object position at
    // least 10 and the extra spacing cleared.
    if( isFeverColor_Test == false && lineInfoQueue.Count <= 0 )
    {
      //앞에 그릴게 없을 때, z 포지션 정리;
      lastComingObjPos = firstBearPos < 10 ? 10 : firstBearPos;
      lastComingBubblePos = firstBearPos;
      moreInterval = 0;
    }
    for(int j = 0; j < createMax; j++)
    {
      BearLineInfo tempBearLineInfo = new BearLineInfo(7);
      tempNewBubblePos = Vector3.zero;
      // tempIntervalSmall is recomputed only when isFeverColor_Test is set; otherwise it keeps its
      // last value. It is the next row's position inside the checkpoint segment.
      ShuffleComingObj();

      // 1000m 기준으로 레벨 레인의 변화를 체크합니다
      if( isFeverColor_Test==true )
      {        
        // 맨앞 사이즈 전체 레벨의 인터벌까지 더해줘서 확인
        tempIntervalSmall = ( lastComingBubblePos + comingOjbInterval + moreInterval + anyMapsAt1000M[anyMapRealIndex].bubbleInterval ) % checkPointMeter;
      }
      
      // ------------------------- check level
      templineNumStart = lineNumStart;
      templineNumMax = lineNumMax;
      
      // While currGameLevel differs from the live lane span, rows in the first half of a segment
      // or within checkPointRange of its end use the new level's lanes. With a segment of 1000 and
      // a range of 10, positions 300 and 995 switch, while 700 keeps the current lanes.
      if( (int)currGameLevel != lineNumMax - lineNumStart)
      {
          // tempIntervalSmall 현재 1000 체크
          if(tempIntervalSmall < checkPointMeter * 0.5f ||
          tempIntervalSmall > checkPointMeter - checkPointRange)
          {
            templineNumStart = lineNumStartArray[(int)currGameLevel];
            templineNumMax = lineNumMaxArray[(int)currGameLevel];
          }
      }
      
      if((templineNumMax - templineNumStart) % 2 == 0)
      {
        tempPosOffset = new Vector3(2, 0, 0);
      }
      else
      {
        tempPosOffset = Vector3.zero;
      }
      
      if(lvBubble_Test)
      {
        for (int i = 0; i < bubbleNumLimited.Length; i++)
        {
          if(A.k.asf.userLevel < bubbleNumLimited[i].limitedLv || bubbleNumLimited[i].limitedLv == 0)
          {
            // The colour count is indexed by the chosen lane span - 3, so a 3-lane row reads entry
            // 0.
            tempNeedColor = bubbleNumLimited[i].bubbleNum[templineNumMax - templineNumStart - 3];

            break;
          }
        }
      }
      
      tempNeedSelectColor = 0;
      int tempRand = 0;
      // The coin roll here uses 50 as its threshold, not the 40 in MakeCoinTrans.
      if(comingOjbInterval + moreInterval < 50)
      {
        tempRand = UnityEngine.Random.Range(0, 5);
      }
      else
      {
        tempRand = UnityEngine.Random.Range(0, 2);
      }

      bool hotBubbleMake = false;
      // On success, randomBtnNum is fixed for the whole row, because the hotBubbleMake branch
      // below leaves it unchanged.
      if(A.k.asf.colorItemCounts[(int)PUZZLERUN_COLOR.HOT]>0)
      {
        if(UnityEngine.Random.Range(0,100)<paintBubbleChance)
        {
          hotBubbleMake = true;
          randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,5)];
        }
      }

      for (int i = templineNumStart; i < templineNumMax; i++)
      {
        sameNum = -1;

        if(hotBubbleMake)
        {
          //아래를 건너뜀.
        }
        else if(tempNeedColor > 0) // over the top - 무조건 빈곳은 있다고 판단
        {
          // 15 - 15는 i 14는 templineNumMax - 1 인 자리
          // 남은 빈칸과 그릴 칸이 같으면 그것은 중앙
          if(tempNeedColor >= templineNumMax - i
          || UnityEngine.Random.Range(0,templineNumMax - i)==0)
          {
            tempNeedColor = tempNeedColor - 1;
            randomBtnNum = comingObjShufflePool[tempNeedSelectColor];
            tempNeedSelectColor = tempNeedSelectColor + 1;
          }
          else
          {
            randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,tempNeedColor)];
          }
        }
        else
        {
          randomBtnNum = comingObjShufflePool[UnityEngine.Random.Range(0,tempNeedColor)];
        }
        
        if(skillActive[(int)SKILL.FLY]
        && luluFlyEarly==true
        && A.k.asf.charStartNum[randomBtnNum]==(int)PUZZLERUN_COLOR.LULU)
        {
          randomBtnNum = randomBtnNum + 1;
          if(randomBtnNum > 4)
          {
            randomBtnNum = 0;
          }
        }
        
        // Rows landing near a segment boundary snap to boundary + checkPointRange. With last 1975,
        // spacing 20, segment 1000 and range 10, tempIntervalSmall is 995 and z = 1975 + 20 + 5 +
        // 10 = 2010. With last 1985, it is 5, and z = 2005 - 5 + 10 = 2010.
        if(tempIntervalSmall > checkPointMeter - checkPointRange)
        {
          // 현재 1000 체크
          // 다다음 1000을 넘어서면 이전 1000 체크 - 때문에 시작점 연산이 필요함. 맨 앞점 제외
          tempNewBubblePos.z = lastComingBubblePos + comingOjbInterval + moreInterval + anyMapsAt1000M[anyMapRealIndex].bubbleInterval + (checkPointMeter - tempIntervalSmall) + checkPointRange;
          lastComingObjPos = tempNewBubblePos.z;
        }
        else if(tempIntervalSmall < checkPointRange)
        {
          // 순서대로 현재 무브 앞의 값 + 현재 - 브레이크 인터벌값(0.8일 시 1미만) + 10 근처
          tempNewBubblePos.z = lastComingBubblePos + comingOjbInterval + moreInterval + anyMapsAt1000M[anyMapRealIndex].bubbleInterval - tempIntervalSmall + checkPointRange;
          lastComingObjPos = tempNewBubblePos.z;
        }
        else
        {
          // Away from a boundary, the row moves by plain spacing. Spacing under 40 forces tempRand
          // to 1, so such tight rows get no coins.
          tempNewBubblePos.z = lastComingBubblePos + comingOjbInterval + moreInterval + anyMapsAt1000M[anyMapRealIndex].bubbleInterval;
          if(comingOjbInterval + moreInterval + anyMapsAt1000M[anyMapRealIndex].bubbleInterval < 40)
          {
            tempRand = 1;
          }
        }
        
        // 한 컴 온 베어 만들어짐
        tempNewBubblePos.x = playerLineInterval * (i - maxLineCount / 2);
        newBubblePos = tempNewBubblePos;

        // tempPosOffset is only non-zero for an even span, so this check matches the one made when
        // the offset was set.
        if((templineNumMax - templineNumStart) % 2 == 0)
        {
          newBubblePos += tempPosOffset;
        }

        //피버 체크
        if(playerState==PLAYER_STATE.FEVER && comboStep > (int)PLAYER_GROUP.TWO
        || playerState==PLAYER_STATE.GOGO_BOBM)
        {
          tempSpawnedComingObj = spawnPools.spawnCoin.Spawn(coinObjs[0], newBubblePos, Quaternion.identity);
          tempBearLineInfo.myColors[i] = PUZZLERUN_COLOR.GOGO;
        }
        else
        {
          // With sameNum at -1, as set at the top of each lane, the crystal colour comes from
          // charStartNum[randomBtnNum]; any other value is used as the colour directly.
          tempSpawnedComingObj = spawnPools.spawnPoolObject.Spawn(crystals[sameNum==-1 ? A.k.asf.charStartNum[randomBtnNum] : sameNum], newBubblePos, Quaternion.identity);
          tempBearLineInfo.myColors[i] = (PUZZLERUN_COLOR)(sameNum==-1 ? A.k.asf.charStartNum[randomBtnNum] : sameNum);
        }
        tempBearLineInfo.bearNumPosZ = newBubblePos.z;
        tempBearLineInfo.bears[i] = tempSpawnedComingObj.gameObject;
        // A coin row places one coin at each lane's bubble position.
        if(tempRand == 0)
        {
          ingameItemManager.CreateCoin(newBubblePos, false);
        }
      }
      lineInfoQueue.Enqueue(tempBearLineInfo);
      
      lastComingBubblePos = newBubblePos.z; // 시작점을 위해 필요
      
      
      

      // coinQueue gets one entry per coin row, after all its lanes are done.
      if(tempRand==0)
      {
        coinQueue.Enqueue(ingameItemManager.lastCoinPos.z);
      }

      if(createMonster == false)
      {
        break;
      }
    }
  }
  void ReplaceCoinComingBubble()
  {
    // Works on comingBearInfo only. Each converted lane has its crystal despawned, a coin created
    // at its position, and its slot emptied but marked GOGO.
    for (int currentLine = 0; currentLine < maxLineCount; currentLine++ )
    {
      if(comingBearInfo.bears[currentLine]==null)
      {
        continue;
      } 
      // Below FEVER, each occupied lane shows a mumuCoinShotTarget effect that the pool returns
      // after 2 seconds.
      if((int)playerState < (int)PLAYER_STATE.FEVER)
      {
        Transform currFx = spawnPools.spawnPoolParticle.Spawn(mumuCoinShotTarget, comingBearInfo.bears[currentLine].transform.position,Quaternion.identity);

        spawnPools.spawnPoolParticle.Despawn(currFx, 2.0f);
      }

      if(comingBearInfo.myColors[currentLine]==PUZZLERUN_COLOR.GOGO)
      {
        // change가 끝난상태 -> 또 바꾸는 건 비정상
        break;
      }
      spawnPools.spawnPoolObject.Despawn(comingBearInfo.bears[currentLine].transform);
      ingameItemManager.CreateCoin(comingBearInfo.bears[currentLine].transform.position,true);

      comingBearInfo.bears[currentLine] = null;
      comingBearInfo.myColors[currentLine] = PUZZLERUN_COLOR.GOGO;
    }
  }
  void ReplaceCoinAllBubble()
  {
    Vector3 tempPos = Vector3.zero;

    // The count is captured first, so each row is dequeued, converted and re-enqueued exactly
    // once, and queue order is kept.
    for(int i=lineInfoQueue.Count, currentQueue = 0; currentQueue < i ; currentQueue++)
    {
      BearLineInfo bearLineInfo = (BearLineInfo)lineInfoQueue.Dequeue();
      
      for (int currentLine = 0; currentLine < maxLineCount; currentLine++ )
      {
        if(bearLineInfo.bears[currentLine]==null)
        {
          continue;
        }
        tempPos = bearLineInfo.bears[currentLine].transform.position;
        // In GOGO_BOBM, the bomb effect and sound fire for each occupied lane before the GOGO
        // check, so even a lane already turned into a coin gets them.
        if(playerState == PLAYER_STATE.GOGO_BOBM)
        {
          Transform currFx = spawnPools.spawnPoolParticle.Spawn(gogoBombEffect, bearLineInfo.bears[currentLine].transform.position,Quaternion.identity);

          spawnPools.spawnPoolParticle.Despawn(currFx, 2.0f);
          
          bgmManager.GogoBomb();
        }
        // The first GOGO lane ends work on that row; later lanes of the row are left as they are.
        if(bearLineInfo.myColors[currentLine]==PUZZLERUN_COLOR.GOGO)
        {
          break;
        }

        spawnPools.spawnPoolObject.Despawn(bearLineInfo.bears[currentLine].transform);

        // Unlike ReplaceCoinComingBubble, the new coin object is stored in the slot, so the row
        // still tracks it.
        Transform spawnedComingObj = spawnPools.spawnCoin.Spawn(coinObjs[0], tempPos, Quaternion.identity);
        
        bearLineInfo.bears[currentLine] = spawnedComingObj.gameObject;
        bearLineInfo.myColors[currentLine] = PUZZLERUN_COLOR.GOGO;
      }

      lineInfoQueue.Enqueue(bearLineInfo);
    }
  }
  void RemakeComingBubble()
  {
    // Each row is rebuilt in one colour. It is taken from the first occupied non-GOGO lane, unless
    // that colour is tempFeverColor, in which case a fresh colour comes from
    // charStartNum[ComingObjByLevel()].
    int tempQueueCount = lineInfoQueue.Count;
    int randomColor = -1;

    for( int j = 0; j < tempQueueCount; j++ )
    {
      BearLineInfo bearLineInfo = (BearLineInfo)lineInfoQueue.Dequeue();
      for (int currentLine = 0; currentLine < maxLineCount; currentLine++ )
      {
        if(bearLineInfo.bears[currentLine]==null)
        {
          continue;
        } 
        if(bearLineInfo.myColors[currentLine]==PUZZLERUN_COLOR.GOGO)
        {
          break;
        }
        if(randomColor == -1)
        {
          if((int)bearLineInfo.myColors[currentLine] == tempFeverColor)
          {
            randomColor = A.k.asf.charStartNum[ComingObjByLevel()];
          }
          else
          {
            randomColor = (int)bearLineInfo.myColors[currentLine];
          }
        }

        // 새로운 베어 소환전, 해당 베어는 디스폰
        
        Vector3 tempPos = bearLineInfo.bears[currentLine].transform.position;
        // The position is read before the crystal goes back to the pool, and the new crystal
        // reuses it.
        spawnPools.spawnPoolObject.Despawn(bearLineInfo.bears[currentLine].transform);

        // Colours below 5 use bubbleEuler; higher values use newBubbleEuler.
        Transform spawnedComingObj = spawnPools.spawnPoolObject.Spawn(crystals[randomColor], tempPos,
        Quaternion.Euler(5 > randomColor ? bubbleEuler : newBubbleEuler));

        bearLineInfo.bears[currentLine] = spawnedComingObj.gameObject;

        bearLineInfo.myColors[currentLine] = (PUZZLERUN_COLOR)randomColor;
      }
      lineInfoQueue.Enqueue(bearLineInfo);
      // Cleared per row, so each row picks its own colour.
      randomColor = -1;
    }
  }
  void RemoveComingBubble()
  {
    //큐안에 남아있는 것들은 모두 디스폰
    for(int i=lineInfoQueue.Count, currentLine = 0; currentLine < i ; currentLine++)
    {
      // Rows are dequeued and not put back, so the queue ends empty and every occupied lane is
      // returned to spawnPoolObject.
      BearLineInfo bearLineInfo = (BearLineInfo)lineInfoQueue.Dequeue();
      for (int currentQueue = 0; currentQueue < maxLineCount; currentQueue++ )
      {
        if(bearLineInfo.bears[currentQueue]==null)
        {
          continue;
        } 
        spawnPools.spawnPoolObject.Despawn(bearLineInfo.bears[currentQueue].transform);
      }
    }
    // During a fever phase, the row in front of the bears is also cleared, each lane reset to
    // NONE, and crash set to CRASH.AFTER.
    if(isFeverPhase)
    {
      for (int i = 0; i < maxLineCount; i ++)
      {
        if(comingBearInfo.bears[i]==null)
        {
          continue;
        } 
        spawnPools.spawnPoolObject.Despawn(comingBearInfo.bears[i].transform);
        comingBearInfo.bears[i] = null;
        comingBearInfo.myColors[i] = PUZZLERUN_COLOR.NONE;
      }

      crash = CRASH.AFTER;
    }
  }

}
