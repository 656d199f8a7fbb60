/*
 * This code turns input into lane moves and runs the line-by-line collision cycle of a
 * lane-running game. Back-button, touch and mouse drags shift the player's row of line objects one
 * slot left or right and set a target x position. CrashEvent steps a crash state through stages as
 * the player's z position passes the queued coin position and the next bear line, both taken in
 * order from coinQueue and lineInfoQueue. At each bear line it checks colors and combos, fills the
 * fever gauge, draws a new spawn interval from combo-based odds and creates the next bubble line.
 * The methods share fields such as crash, comboNum, comboStep, leftPos and the tutorial flags, so
 * the order of calls matters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour {
	/// <summary>
	/// Stores the color for randomNum in slot linePos, then counts repeated colors from
	/// templineNumStart up to linePos. It returns -1 if the row has too many repeats; otherwise it
	/// returns the color of a random slot in the row, as an int.
	/// </summary>
	private int IsAllRandom (PUZZLERUN_COLOR[] bgroupColors, int randomNum, int linePos)
	{
		// 왼쪽부터 등장을 위해, linePos가 #이면 bgroupColors[#]에 값 할당
		bgroupColors [linePos] = (PUZZLERUN_COLOR)A.k.asf.charStartNum [randomNum];	// (int <-> PUZZLERUN_COLOR[])
		
		// templineNumStart ~ linePos : 왼쪽에서 linePos까지의 개체 수
		int sameColorNums = 0;
		// Each slot i is compared with the earlier slots, and the break stops at the first match,
		// so a slot adds at most one repeat. For example, colors R,G,R,R from slot 0 count 1 at
		// i=2 and 2 at i=3.
		for (int i = templineNumStart + 1; i <= linePos; ++i) {
			for (int j = templineNumStart; j < i; ++j) {
				if (bgroupColors [j] == bgroupColors [i]) {
					++sameColorNums;
					// A narrower row (templineNumMax below maxLineCount) rejects any repeat at
					// all. A full-width row rejects only when there are more than two repeats, so
					// the R,G,R,R row above is still allowed.
					if ( (templineNumMax < maxLineCount && sameColorNums > 0) 
					  || (templineNumMax == maxLineCount && sameColorNums > 2) ) {
						// 삼 (카메라 줌 아웃 x) || 사 (카메라 줌 아웃 o) 필터
						return -1;
					}
					break;
				}
			}
		}
		
		// Random.Range with int arguments excludes its upper bound, so the slot is drawn from
		// templineNumStart to templineNumMax-2. For example, start 0 and max 5 give slots 0 to 3.
		return (int)bgroupColors [Random.Range( templineNumStart, templineNumMax - 1 )];
	}

	private void NeedMinColor (PUZZLERUN_COLOR[] bgroupColors, int minNum)
	{
		for (int i = 0; i < minNum; ++i) {
		}
	}
	
	/// <summary>
	/// The int Range excludes its upper bound, and the bound here is already uiBtnNumMax-1, so the
	/// index runs from uiBtnNumStart to uiBtnNumMax-2. For example, start 0 and max 4 give indices
	/// 0 to 2 of the pool.
	/// </summary>
	private int ComingObjByLevel ()
	{
		int diff = uiBtnNumMax - uiBtnNumStart;
		int randomNum = comingObjShufflePool [Random.Range (uiBtnNumStart, uiBtnNumStart + diff - 1)];
		
		return randomNum;
	}
	private void ShuffleComingObj ()
	{
		int temp;
		int index;
		int i;
		int j;		
		// Ten random swaps inside the window [uiBtnNumStart, uiBtnNumMax); entries outside the
		// window never move. When j equals index, that swap changes nothing.
		for (i = 0; i < 10; ++i) {
			j = Random.Range (uiBtnNumStart, uiBtnNumMax);
			index = Random.Range (uiBtnNumStart, uiBtnNumMax);
			
			temp = comingObjShufflePool [j];
			comingObjShufflePool [j] = comingObjShufflePool [index];
			comingObjShufflePool [index] = temp;
		}
	}

	/// <summary>
	/// limits holds rising cumulative thresholds for the roll in tempRandomBearInterval, and the
	/// first threshold above the roll picks the interval. For example, limits {80,100} with a roll
	/// of 85 give intervals[1]. If the roll is not below any limit, the current interval is kept.
	/// </summary>
	private float PickBearInterval (int[] limits, float[] intervals)
	{
		for (int i = 0; i < limits.Length; ++i) {
			if (tempRandomBearInterval < limits [i]) {
				return intervals [i];
			}
		}
		return comingOjbInterval;
	}

	private void ChangeComingBearInterval ()
	{
		// Before the first full line readies a combo, the fixed bearNumInterval is used and the
		// level-based additions at the end are skipped.
		if (comboNum == 0 && isReadyCombo == false) {	// 준비 단계
			comingOjbInterval = bearNumInterval;
			return;
		}

		// The int form of Range gives 0 to 99, so a table whose last limit is 100 always returns
		// one of its intervals.
		tempRandomBearInterval = Random.Range (0, 100);
		if (comboNum == 0) {
			// At comboNum 0 after the combo is ready, rolls 0 to 79 give 60 and rolls 80 to 99
			// give 50, an 80/20 split.
			comingOjbInterval = PickBearInterval (new int[] { 80, 100 }, new float[] { 60f, 50f });
		} else if (comboNum == 1) {
			comingOjbInterval = PickBearInterval (new int[] { 60, 80, 100 }, new float[] { 80f, 70f, 60f });
		} else if (comboNum == 2) {
			comingOjbInterval = PickBearInterval (new int[] { 60, 80, 95, 100 }, new float[] { 80f, 70f, 60f, 50f });
		} else if (comboNum == 3) {
			comingOjbInterval = PickBearInterval (new int[] { 55, 75, 90, 100 }, new float[] { 80f, 70f, 60f, 50f });
		} else if (comboNum == 4) {
			comingOjbInterval = PickBearInterval (new int[] { 50, 70, 85, 100 }, new float[] { 80f, 70f, 60f, 50f });
		} else if (comboNum == 5) {
			comingOjbInterval = PickBearInterval (new int[] { 40, 60, 80, 100 }, new float[] { 80f, 70f, 60f, 50f });
		} else if (comboNum == 6) {
			comingOjbInterval = PickBearInterval (new int[] { 30, 50, 70, 100 }, new float[] { 80f, 70f, 60f, 50f });
		} else if (comboNum == 7) {
			comingOjbInterval = PickBearInterval (new int[] { 20, 40, 60, 80, 100 }, new float[] { 80f, 70f, 60f, 50f, 40f });
		} else if (comboNum == 8) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 50, 70, 100 }, new float[] { 80f, 70f, 60f, 50f, 40f });
		} else if (comboNum == 9) {
			comingOjbInterval = PickBearInterval (new int[] { 20, 50, 70, 100 }, new float[] { 70f, 60f, 50f, 40f });
		} else if (comboNum == 10) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 90, 100 }, new float[] { 70f, 60f, 50f, 40f, 30f });
		} else if (comboNum >= 11 && comboNum < 31) {
			// From combo 11 onward the table changes in bands of twenty combos.
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 95, 100 }, new float[] { 80f, 70f, 60f, 50f, 40f, 30f });
		} else if (comboNum >= 31 && comboNum < 51) {
			comingOjbInterval = PickBearInterval (new int[] { 50, 100 }, new float[] { 50f, 40f });
		} else if (comboNum >= 51 && comboNum < 71) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 95, 100 }, new float[] { 70f, 60f, 50f, 40f, 30f, 20f });
		} else if (comboNum >= 71 && comboNum < 91) {
			// This band uses a fixed interval and makes no roll.
			comingOjbInterval = 40f;
		} else if (comboNum >= 91 && comboNum < 111) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 100 }, new float[] { 60f, 50f, 40f, 30f, 20f });
		} else if (comboNum >= 111 && comboNum < 131) {
			comingOjbInterval = PickBearInterval (new int[] { 50, 100 }, new float[] { 50f, 40f });
		} else if (comboNum >= 131 && comboNum < 151) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 95, 100 }, new float[] { 60f, 50f, 40f, 30f, 20f, 10f });
		} else if (comboNum >= 151 && comboNum < 171) {
			comingOjbInterval = PickBearInterval (new int[] { 50, 100 }, new float[] { 40f, 30f });
		} else if (comboNum >= 171 && comboNum < 191) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 100 }, new float[] { 60f, 50f, 40f, 30f, 20f });
		} else if (comboNum >= 191 && comboNum < 201) {
			comingOjbInterval = PickBearInterval (new int[] { 50, 75, 100 }, new float[] { 40f, 30f, 20f });
		} else if (comboNum >= 201 && comboNum < 221) {
			comingOjbInterval = PickBearInterval (new int[] { 10, 30, 60, 85, 95, 100 }, new float[] { 60f, 50f, 40f, 30f, 20f, 10f });
		} else if (comboNum >= 221) {
			comingOjbInterval = PickBearInterval (new int[] { 25, 50, 95, 100 }, new float[] { 40f, 30f, 20f, 10f });
		}

		// After the additive bonus, only the first comboBubbleMoreDist entry whose limitedLv is
		// above the user level adds its distance. The order of the entries therefore decides which
		// bonus applies.
		comingOjbInterval += additiveBubbleInterval;
		for (int i = 0; i < comboBubbleMoreDist.Length; ++i) {
			if (A.k.asf.userLevel < comboBubbleMoreDist [i].limitedLv) {
				comingOjbInterval += comboBubbleMoreDist [i].moreDistance;
				break;
			}
		}
	}

	/// <summary>
	/// Picks one of five pattern rows for the current line level and lays 30 coin rows along z.
	/// Each row is a bitmask of up to seven lanes, and the four- and six-lane layouts are shifted 2
	/// units on x.
	/// </summary>
	private void CreateFeverCoin ()
	{
		Vector3 tempVector = Vector3.zero;
		int tempRandom = Random.Range (0, 5);
		for (int i = 0; i < 30; ++i) {
			int coins = 0;
			switch (realGameLevel) {
			case LINE_LEVEL.THREE_PLAYER:
				coins = feverCoin3Pattern [tempRandom, i];
				tempVector = Vector3.zero;
				break;
			case LINE_LEVEL.FOUR_PLAYER:
				coins = feverCoin4Pattern [tempRandom, i];
				tempVector = new Vector3 (2f, 0, 0);
				break;
			case LINE_LEVEL.FIVE_PLAYER:
				coins = feverCoin5Pattern [tempRandom, i];
				tempVector = Vector3.zero;
				break;
			case LINE_LEVEL.SIX_PLAYER:
				coins = feverCoin6Pattern [tempRandom, i];
				tempVector = new Vector3 (2f, 0, 0);
				break;
			case LINE_LEVEL.SEVEN_PLAYER:
				coins = feverCoin7Pattern [tempRandom, i];
				tempVector = Vector3.zero;
				break;
			}
			
			for (int j = 0; j < 7; ++j) {
				// Bit j places a coin at x = playerLineInterval*(3-j). Bit 0 lands three intervals
				// to one side and bit 6 three to the other, so a mask of 8 (bit 3) gives one coin
				// at x=0 before the offset.
				if ((coins & (1 << j)) == (1 << j)) {
					feverCoinPos = new Vector3(playerLineInterval * (3 - j), -0.3f, feverCoinLastPos);
					feverCoinPos += tempVector;
					spawnPools.spawnCoin.Spawn(coinObjs[0], feverCoinPos, coinQuater);
				}
			}
			
			// Rows are 5 units apart, and feverCoinLastPos is kept in a field, so the next call
			// goes on from where this one stopped.
			feverCoinLastPos += 5;
		}
	}

	private void GetOtherInput ()
	{
		// 안드로이드 백버튼 입력
		// Untiy 자체 바인드용이라 별 다른 이벤트는 안건다.
		if( Input.GetKey( KeyCode.Escape ) )
		{
			// GetKeyDown is true only on the frame the key is pressed, so holding Escape calls
			// ClickBackBtn only once.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ClickBackBtn();
				return;
			}
		}
		
		
		if(tutoNeedTouch) {
			// In tutorial mode, a click resumes play only when the current tutorial step expects a
			// click; otherwise a slide step would be skipped by any tap.
			if(dataInstance.isTutorialMode && tutoNeedAction[tutoProcMentIndex] != (int)ALL_TOUCH.CLICK) {
				return;
			}
			if(Input.GetMouseButtonDown(0)) {
				gameStage = GAME_STAGE.INGAME_GO;
				pauseBtnCollider.SetActive (false);
				GetTutoNextAction();
				tutoNeedTouch = false;
				tutoAnyTouchGo.SetActive(false);
			}
		}
	}

	// 터치 입력 받는 부분
	private void GetTouchInput ()
	{
		// Only the first touch is read. Touches are ignored during CRASHING and outside the
		// mouseInvalide area.
		if (Input.touchCount > 0) {
			if (crash == CRASH.CRASHING) {
				return;
			}
			if (mouseInvalide.Contains (Input.GetTouch (0).position) == false) {
				return;
			}
			// Each touch moves the player at most one lane. Began records the x position, the
			// first Moved past the zero threshold moves once and sets MOVE, and later moves in the
			// same touch fail the BEGAN check.
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				swipeState = SWIPE_STATE.BEGAN;
				firstPos = Input.GetTouch (0).position.x;
				
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
				if (swipeState == SWIPE_STATE.MOVE) {
					swipeState = SWIPE_STATE.ENDED;
				}

			} else if (Input.GetTouch (0).phase == TouchPhase.Moved && swipeState == SWIPE_STATE.BEGAN) {
				Touch tempTouch = Input.GetTouch (0);
				deltaPos = tempTouch.position.x - firstPos;
				if (Mathf.Abs (deltaPos) > zero) {
					swipeState = SWIPE_STATE.MOVE;
					
					if (deltaPos > 0) {
						LineMoveRight ();
					} else {	// (deltaPos <= 0)
						LineMoveLeft ();
					}
					if(isSound) {
						bgmManager.CharMotion();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mouse version of the swipe: CLICK on press, DOUBLE_READY after the one allowed move, and
	/// NONE on release. A new press is needed before the next move.
	/// </summary>
	private void GetMouseInput_noRay ()
	{
		if( mouseInvalide.Contains( Input.mousePosition ) == false || crash == CRASH.CRASHING )
		{
			return;
		}
		if( Input.GetMouseButtonDown( 0 ) )
		{
			firstPos = Input.mousePosition.x;
			doubleTab = DOUBLETAB.CLICK;
		}
		else if( Input.GetMouseButtonUp( 0 ) && doubleTab == DOUBLETAB.DOUBLE_READY )
		{
			doubleTab = DOUBLETAB.NONE;
		}
		else if( Input.GetMouseButton( 0 ) && doubleTab == DOUBLETAB.CLICK )
		{
			deltaPos = Input.mousePosition.x - firstPos;
			if( Mathf.Abs(deltaPos) > zero )	// 이오스 CPU 에러로 추가
			{
				doubleTab = DOUBLETAB.DOUBLE_READY;
				if(deltaPos > 0)
				{
					LineMoveRight();
				}
				else // (deltaPos <= 0)
				{
					LineMoveLeft();
				}
				if(isSound) {
					bgmManager.CharMotion();
				}
			}
		}
	}

	/// <summary>
	/// At tutorialStep 0 only left moves are allowed. The bound check stops the move once leftPos
	/// plus bearCount reaches lineNumMax, which is when the occupied block already touches the last
	/// slot.
	/// </summary>
	private void LineMoveRight ()
	{
		if (dataInstance.tutorialStep == 0) {
			return;
		}
		if (leftPos + bearCount >= lineNumMax) {
			return;
		}
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("+++++++++++++++++++++++++++ right");
		}
		
		// The loop runs from right to left so that an object moved into i+1 is not moved again on
		// the next step. Shield transforms follow only while the shield is in use, and the dust
		// effect moves with each object.
		for (int i = lineNumMax - 2; i >= 0; --i) {
			if (lineObjs [i] != null) {
				lineObjs [i + 1] = lineObjs [i];
				lineObjs [i] = null;
				
				if(shieldState == USEITEM_STATE.USING) {
					shieldTrans[i + 1] = shieldTrans[i];
					shieldTrans[i] = null;
				}
				// States up to WILD_GOGO in enum order move the walk dust; later states move the
				// run dust only when useFeverDust_Test is set.
				if (playerState <= PLAYER_STATE.WILD_GOGO) {
					walkDusts [i].gameObject.SetActive (false);
					walkDusts [i + 1].gameObject.SetActive(true);
				} else if (useFeverDust_Test != false) {
					runDusts [i].gameObject.SetActive (false);
					runDusts [i + 1].gameObject.SetActive (true);
				}
			}
		}

		++leftPos;

		// 이동 애니메이션, 스킬 중에는 제외시킴(skillActive[eSkill.MAGNET])
		if ( skillActive[(int)SKILL.MAGNET] == false )
		{
			PlayAni("rm");
		}

		// Fix my position
		targetPos = playerController.position.x + (1.0f) * playerLineInterval;
		eLineMove = LINE_MOVE.RIGHT;
	}


	private void LineMoveLeft ()
	{
		// Stops at lineNumStart. The upward loop below is the mirror of the right move, so each
		// object shifts down exactly once.
		if (leftPos <= lineNumStart) {
			return;
		}
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("+++++++++++++++++++++++++++ left");
		}
		
		for (int i = lineNumStart; i < lineNumMax - 1; ++i) {
			if (lineObjs [i + 1] != null) {
				lineObjs [i] = lineObjs [i + 1];
				lineObjs [i + 1] = null;
				
				if(shieldState == USEITEM_STATE.USING) {
					shieldTrans[i] = shieldTrans[i + 1];
					shieldTrans[i + 1] = null;
				}
				if (playerState <= PLAYER_STATE.WILD_GOGO) {
					walkDusts [i].gameObject.SetActive (true);
					walkDusts [i + 1].gameObject.SetActive(false);
				} else if (useFeverDust_Test != false) {
					runDusts [i].gameObject.SetActive (true);
					runDusts [i + 1].gameObject.SetActive (false);
				}
			}
		}

		--leftPos;

		// In the slide step of the tutorial, a left move finishes the step and resumes play, just
		// as a click does in GetOtherInput.
		if ( dataInstance.isTutorialMode && dataInstance.tutorialStep == 0 && tutoNeedAction[tutoProcMentIndex] == (int)ALL_TOUCH.SLIDE && tutoNeedSlide )
		{
			gameStage = GAME_STAGE.INGAME_GO;
			pauseBtnCollider.SetActive (false);
			GetTutoNextAction();
			tutoNeedSlide = false;
			tutoSlideGo.SetActive(false);
		}

		// 이동 애니메이션, 스킬 중에는 제외시킴(skillActive[eSkill.MAGNET])
		if ( skillActive[(int)SKILL.MAGNET] == false )
		{
			PlayAni("lm");
		}

		// Fix my position
		targetPos = playerController.position.x + (-1.0f) * playerLineInterval;
		eLineMove = LINE_MOVE.LEFT;
	}


	
	private bool CheckLimitLvSkillTouchGuide()
	{
		if (dataInstance.userLevel < dataInstance.skillTouchGuideLimitLv) {
			return true;
		}

		return false;
	}
	
	private void GetSkillTouchGuideInfo( int btnNum, bool guideOn )
	{
		// The guide is hidden first, so any failed condition below leaves it off. Only the marker
		// for btnNum is then shown.
		skillTouchGuideParent.SetActive( false );

		if( guideOn == false ||
		    ingameUiManager.btnStackNum[btnNum] <= 0 ||
		    gameStage != GAME_STAGE.INGAME_GO ||
		    playerState != PLAYER_STATE.WALK ||
		    skillActive[ (int)SKILL.MAGNET ] != false  ||
		    ( dataInstance.isTutorialMode && dataInstance.tutorialStep == 0 ) ||
		    ( touchGuideParent.activeSelf || CheckLimitLvSkillTouchGuide() == false ) )
		{
			if( UnityEngine.Debug.isDebugBuild )
			{
				UnityEngine.Debug.Log( "+++++++++++++++++++++++++++++ skillTouch Return" );
			}
			return;
		}
		for( int i = 0; i < skillTouchGuideGo.Length; ++i )
		{
			if( i == btnNum )
			{
				skillTouchGuideGo[i].SetActive( true );
			}
			else
			{
				skillTouchGuideGo[i].SetActive( false );
			}
		}
		skillTouchGuideParent.SetActive( true );
	}

	private bool CheckLimitLvTouchGuide()
	{
		if (A.k.asf.userLevel < dataInstance.touchGuideLimitLv) {
			return true;
		}

		return false;
	}

	private void GetTouchGuideInfo ()
	{
		// Any active warning blink is cleared at the start, so it shows again only if this call
		// finds it is still needed.
		if (isBlink) {	// 해당 색상이 짤릴 때
			isBlink = false;
			touchGuideParent.SetActive(false);
			watchoutFSM.Fsm.Event("WARNINGHIDE");
		}

		if (gameStage != GAME_STAGE.INGAME_GO)	// 퍼즈일때
			return;

		if (playerState != PLAYER_STATE.WALK || skillActive[(int)SKILL.MAGNET] || (dataInstance.isTutorialMode && dataInstance.tutorialStep == 0))	// 퍼즈일때 || touch or slide or balloon(isTutorial == 1) 튜토리얼 중일 때 || 전구 스킬 중일 때 || 플레이어 상태가 걷기 상태가 아닐 때
			return;

		isBlinkTap = false;		// 갔다 왔다를 위해
		if (CheckLimitLvTouchGuide()) {
			// needTouchNums starts at 1 for every button, and each color present in the coming
			// line clears its button. The buttons left at 1 are colors missing from the line, and
			// their guides are shown.
			if (isReadyCombo || comboStep > 0) {	// [isReadyCombo == 준비중(rad)]
				for (int i = 0; i < needTouchNums.Length; ++i) {
					needTouchNums[i] = 1;
				}
				for (int i = 0; i < lineNumMax + lineNumStart; ++i) {
					if (comingBearInfo.bears [i] == null)
						continue;
					
					// Line colors are mapped to button slots through charBtnIndex, so two colors
					// that share a button clear the same entry.
					needTouchNums[dataInstance.charBtnIndex[(int)comingBearInfo.myColors[i]]] = 0;
				}
				for (int i = 0; i < needTouchNums.Length; ++i) {
					if (needTouchNums[i] == 1) {		// 필요한 친구이면
						touchGuide[i].SetActive(true); 	// 보이게 한 후
						if(isBlinkTap == false) {
							isBlinkTap = true; 			// 갔다 왔다를 위해 활성화시킴
						}
					}
					else {
						touchGuide[i].SetActive(false);	// 필요하지 않은 경우 비활성화
					}
				}
				// If the player's own color (textureNum) is missing, the skill touch guide for
				// that button is shown instead. isBlinkTap is cleared so the warning blink below
				// is skipped.
				if(needTouchNums[dataInstance.charBtnIndex[(int)textureNum]] == 1) {	// 해당 색(textureNum)이 필요한(1) 친구이면
					if(isBlinkTap) {
						isBlinkTap = false;
					}
					int btnIndex = A.k.asf.charBtnIndex[(int)textureNum];
					GetSkillTouchGuideInfo(btnIndex, true);
				}
				
				// The warning blink fires once per pass and hides the skill guide so the two
				// guides do not overlap.
				if (isBlinkTap && isBlink == false) {	// 갔다 왔다 체크 && 필요할 때
					isBlink = true;						// 번갈아하기 체크
					touchGuideParent.SetActive(true);
					watchoutFSM.Fsm.Event("WARNING");
					skillTouchGuideParent.SetActive(false);
				}
			}
		} else if (isBlink) {	// 튜토리얼때
			isBlink = false;
			touchGuideParent.SetActive(false);
			watchoutFSM.Fsm.Event("WARNINGHIDE");
		}
	}

	private void CrashEvent ()
	{
		// States go in a cycle: AFTER, READY, COIN_CRASH (optional), BEFORE, CRASHING, AFTER_WAIT,
		// then back to AFTER. AFTER loads the next line and coin, and only then can the later
		// checks compare z against them.
		if (crash == CRASH.AFTER) {
			// A new coin position is taken only when none is pending, so a coin not yet reached
			// stays in use for the next line.
			if (tempGetCoinPos == false) {
				GetComingCoinPos ();
			}
			GetComingLineInfo ();
			crash = CRASH.READY;
			if (feverReady && playerState == PLAYER_STATE.WALK) {
				feverReady = false;
				ClickBtnGogoFever ();
			} else if (shield > 0) {
				ClickBtnShield ();
			}
			if (gameStage == GAME_STAGE.INGAME_GO) {
				CheckSkillReady ((int)textureNum);
				if (touchGuide_Test) {
					GetTouchGuideInfo ();
				}
			}
		} else if (crash == CRASH.READY && playerController.position.z + 1f > comingCoinPos && tempGetCoinPos) {
			crash = CRASH.COIN_CRASH;
			tempGetCoinPos = false;
			// Under the magnet skill, this return also skips the map extension check at the end of
			// the method for this call.
			if (skillActive [(int)SKILL.MAGNET]) {
				return;
			}
			CheckCombo (false);
			if (feverReady && playerState == PLAYER_STATE.WALK) {
				feverReady = false;
				ClickBtnGogoFever ();
			}
		} else if ((crash == CRASH.COIN_CRASH || crash == CRASH.READY) && playerController.position.z + 2f > comingBearInfo.bearNumPosZ) {
			crash = CRASH.BEFORE;
		} else if (crash == CRASH.BEFORE && playerController.position.z + 1f > comingBearInfo.bearNumPosZ) {
			crash = CRASH.CRASHING;
			if (UnityEngine.Debug.isDebugBuild) {
				Debug.Log ("+++++++++++++++++++++++++++ crashing");
			}
			if (mumuChangeCoin) {
				mumuChangeCoin = false;
				ReplaceCoinComingBubble ();
			}
			if (skillActive [(int)SKILL.MAGNET] == false) {
				// In FEVER and GOGO_BOBM the color check runs but CheckCombo and SetMoveValue do
				// not.
				if (playerState != PLAYER_STATE.FEVER && playerState != PLAYER_STATE.GOGO_BOBM) {
					CheckLineColor ();
					CheckCombo (true);
					playerMove.SetMoveValue ();
				} else {
					CheckLineColor ();
					CheckSkillReady ((int)textureNum);
				}
			}
			// A new interval is drawn only while walking, before the next bubble line is created
			// with it.
			if (playerState == PLAYER_STATE.WALK) {
				ChangeComingBearInterval ();
			}
			if (dataInstance.isTutorialMode && dataInstance.tutorialStep == 0) {
				CreateComingBubbleTuto (1);
			} else {
				CreateComingBubble (false);
			}
			crash = CRASH.AFTER_WAIT;
			if (UnityEngine.Debug.isDebugBuild) {
				Debug.Log ("+++++++++++++++++++++++++++ wait");
			}
		} else if (crash == CRASH.AFTER_WAIT && playerController.position.z - 2f > comingBearInfo.bearNumPosZ) {
			for (int i = lineNumStart; i < lineNumMax; ++i) {
				if (comingBearInfo.bears [i] != null && comingBearInfo.myColors [i] != PUZZLERUN_COLOR.GOGO) {
					spawnPools.spawnPoolObject.Despawn (comingBearInfo.bears [i].transform, 1f);
				}
			}
			crash = CRASH.AFTER;
		}

		// The next map piece is created once the player is within planeIntervals[2] of the last
		// map position.
		if (playerController.position.z > lastMapPosVector.z - planeIntervals [2]) {
			CreateComingMap (false);
		}
	}

	private void GetComingCoinPos ()
	{
		// tempGetCoinPos marks whether comingCoinPos holds a real position. An empty queue leaves
		// it false, and the coin stage is then skipped.
		if (coinQueue.Count > 0) {
			tempGetCoinPos = true;
			comingCoinPos = (float)coinQueue.Dequeue ();
		} else {
			tempGetCoinPos = false;
		}
	}

	private void GetComingLineInfo ()
	{
		comingBearInfo = (BearLineInfo)lineInfoQueue.Dequeue ();
	}

	private void CheckCombo (bool crachBubble)
	{
		// A combo counts only when bearCount equals the full lane count. While walking, the first
		// full line just arms isReadyCombo and returns.
		if (bearCount == lineNumMax - lineNumStart) {
			if (playerState == PLAYER_STATE.WALK) {
				if (isReadyCombo == false) {
					isReadyCombo = true;
					return;
				}
				if (duduDoubleCombo) {
					if (leonTripleCombo) {
						leonTripleCombo = false;
						tempDuduComboNum = 3;
						doubleComboSprite.spriteName = "TripleCombo_Mark";
					} else {
						tempDuduComboNum = 2;
						doubleComboSprite.spriteName = "DoubleCombo_Mark";
					}
					duduDoubleCombo = false;
					doubleComboSprite.MakePixelPerfect ();
					doubleComboGo.SetActive (true);
				} else {
					tempDuduComboNum = 1;
					doubleComboGo.SetActive (false);
				}
				// Double and triple combos add 2 or 3 steps; a normal combo adds 1.
				comboStep += tempDuduComboNum;
				++comboSpeed;

				bool isTutoFever = dataInstance.tutorialStep == 0 && tutoProcPhase < 10;
				int needComboMax = feverOption [feverPhase].needComboMax;
				// Outside the tutorial the gauge is full at needComboMax steps. In the tutorial
				// fever (step 0, phase below 10) it is full at exactly 2 steps, and each step adds
				// half.
				bool isFeverFull = isTutoFever ? comboStep == 2 : comboStep >= needComboMax;
				// Overshoot is trimmed so the gauge stops exactly at full. For example, with
				// needComboMax 10, comboStep 9 plus a double gives 11, so tempDuduComboNum becomes
				// 1 and the gauge adds 1/10.
				if (isFeverFull && tempDuduComboNum > 1 && comboStep > needComboMax) {
					tempDuduComboNum -= comboStep - needComboMax;
				}

				float feverAdd = isTutoFever ? tempDuduComboNum / 2f : (float)tempDuduComboNum / needComboMax;
				currFeverbarFSM.Fsm.Variables.GetFsmFloat ("addValue").Value = feverAdd;
				currFeverbarFSM.Fsm.Event ("ADD FEVER");

				if (isFeverFull) {
					// comboStep is reused as the fever countdown (feverMax + itemMoreFever) and is
					// lowered once per line in CheckLineColorInFever.
					comboStep = feverOption [feverPhase].feverMax + itemMoreFever;
					feverReady = true;
					isFeverPhase = true;
				}
			} else {
				tempDuduComboNum = 1;
			}

			comboNum += tempDuduComboNum;
			maxComboLabel.text = comboNum.ToString ();
			maxComboFSM.Fsm.Event ("BOUNCE");

			int comboScore = MoreComboScoreMini ();
			// Score is added once per lane slot, so with five lanes and a comboScore of 10 the
			// player gains 50.
			for (int i = lineNumStart; i < lineNumMax; ++i) {
				playerMove.score += comboScore;
				scoreHud [i].Add ("+" + comboScore.ToString (), scoreHudColor, 0f);
			}

			if (isSound && crachBubble) {
				if (feverReady) {
					bgmManager.FeverReady ((int)textureNum);
				} else {
					bgmManager.Combo ((int)textureNum);
				}
			}

			if (scoreFlash_Test) {
				if (comboFlashToSprite) {
					comboPopupLabel.text = comboNum.ToString ();
					comboPopupFSM.Fsm.Event ("COMBO");
				} else {
					scoreFlashCombo.PushLocal ("!C");
					scoreFlashComboLabel.PushLocal (comboNum.ToString ());
				}
			}
		} else if (duduDoubleCombo) {
			leonTripleCombo = false;
			duduDoubleCombo = false;
		}

		CheckSkillReady ((int)textureNum);
	}

	/// <summary>
	/// During fever each line adds one combo and its score, lowers the countdown, and drains the
	/// gauge by 1/(feverMax + itemMoreFever). With 10+2, that is 1/12 per line, so the gauge is
	/// empty when comboStep reaches 0.
	/// </summary>
	private void CheckLineColorInFever ()
	{
		++comboNum;
		maxComboLabel.text = comboNum.ToString ();
		maxComboFSM.Fsm.Event ("BOUNCE");

		int comboScore = MoreComboScoreMini ();
		for (int i = lineNumStart; i < lineNumMax; ++i) {
			playerMove.score += comboScore;
			scoreHud [i].Add (comboScore, scoreHudColor, 0f);
		}

		if (doubleComboGo.activeSelf) {
			doubleComboGo.SetActive (false);
		}

		if (scoreFlash_Test) {
			if (comboFlashToSprite) {
				comboPopupLabel.text = comboNum.ToString ();
				comboPopupFSM.Fsm.Event ("COMBO");
			} else {
				scoreFlashCombo.PushLocal ("!C");
				scoreFlashComboLabel.PushLocal (comboNum.ToString ());
			}
		}

		--comboStep;
		currFeverbarFSM.Fsm.Variables.GetFsmFloat ("addValue").Value = -1f / (feverOption [feverPhase].feverMax + itemMoreFever);
		currFeverbarFSM.Fsm.Event ("ADD FEVER");

		// Fever ends only when comboStep reaches exactly 0. The three coroutines that switch time,
		// background and dust back are started with 0.1f.
		if (comboStep == 0) {
			playerState = PLAYER_STATE.WALK;
			isFeverPhase = false;
			StartCoroutine (CheckFeverTime (0.1f));
			StartCoroutine (BackgroudnChangeFever (0.1f));
			StartCoroutine (TurnoffRunDust (0.1f));
		}
	}

	private void CheckLineColorInGogo ()
	{
		// Each occupied player slot from leftPos pops its non-GOGO bear with an effect. The bear
		// reference is nulled so the despawn in CrashEvent skips it.
		for (int i = leftPos; i < lineNumMax; ++i) {
			if (lineObjs [i] == null) {
				continue;
			}
			if (comingBearInfo.myColors [i] == PUZZLERUN_COLOR.GOGO || comingBearInfo.bears [i] == null) {
				continue;
			}
			StartCoroutine (ShowBubbleBounceFx (comingBearInfo.bears [i].transform, (int)comingBearInfo.myColors [i]));
			comingBearInfo.bears [i] = null;
		}

		// Wild gogo counts lines down and ends when wildGogoMax reaches 0.
		if (playerState == PLAYER_STATE.WILD_GOGO) {
			--wildGogoMax;
			if (wildGogoMax == 0) {
				StartCoroutine (WildGogoEnd ());
			}
		}
	}
}
