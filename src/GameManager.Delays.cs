/*
 * Coroutines that run in-game effects after a delay or on a repeating timer. The two low-time
 * loops restart themselves each tick while currTime stays above zero and at most timelessUnit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// needDelay picks a 0.5 s or zero wait, and a shield spawns only if this line's shieldTrans
	/// slot is empty, so each line keeps at most one.
	/// </summary>
	private IEnumerator CreateShield(bool needDelay, int lineNum)
	{
		yield return new WaitForSeconds(needDelay ? 0.5f : 0f);

		if (shieldTrans[lineNum] == null)
		{
			Transform lineTrans = lineObjs[lineNum].transform;
			Transform shield = spawnPools.spawnPoolParticle.Spawn(shieldEffect, lineTrans.position, Quaternion.identity);
			shield.parent = playerController;
			shieldTrans[lineNum] = shield;
		}
	}

	private IEnumerator StartGoDelay()
	{
		yield return new WaitForSeconds(0.5f);

		gameStage = GAME_STAGE.INGAME_GO;
		pauseBtnCollider.SetActive(false);
	}

	private IEnumerator ShowSkillIcon(int skillNum)
	{
		Transform icon = spawnPools.spawnPoolParticle.Spawn(skillIcons[skillNum], skillIconPos, Quaternion.identity);

		yield return new WaitForSeconds(1f);

		spawnPools.spawnPoolParticle.Despawn(icon);
	}

	/// <summary>
	/// Fires TimeScale once, then starts a fresh copy one second later while currTime is still in
	/// range.
	/// </summary>
	private IEnumerator TimeoffScale()
	{
		timeOffPlayMaker.Fsm.Event("TimeScale");

		yield return new WaitForSeconds(1f);

		if (currTime > 0f && currTime <= timelessUnit)
		{
			StartCoroutine(TimeoffScale());
		}
	}

	/// <summary>
	/// Toggling every 0.2 s makes the warning blink; leaving the range hides everything.
	/// </summary>
	private IEnumerator TimeoffWarning()
	{
		timeoffWarning.SetActive(!timeoffWarning.activeSelf);

		yield return new WaitForSeconds(0.2f);

		if (currTime > 0f && currTime <= timelessUnit)
		{
			StartCoroutine(TimeoffWarning());
		}
		else
		{
			timeoffWarning.SetActive(false);
			bigWarning.SetActive(false);
			timeoffFSM.Fsm.Event("HIDE");
		}
	}

	private IEnumerator CheckpointTimeUp(int meter)
	{
		if (isSound)
		{
			bgmManager.CheckpointPlay((int)textureNum);
		}

		// Integer division maps distance to an entry, e.g. meter 2500 gives 2 - 1 = 1; indexes
		// past the end use the last entry.
		tempTimeUpIndex = meter / 1000 - 1;
		if (tempTimeUpIndex >= timeUpArray.Length)
		{
			tempTimeUpIndex = timeUpArray.Length - 1;
		}

		// bonusTime is added only when isCheckpointBonus is set, otherwise zero.
		float bonusTime = dataInstance.isCheckpointBonus ? dataInstance.checkpointBonusTime : 0f;
		Timeup(timeUpArray[tempTimeUpIndex] + itemPlusTime + bonusTime);

		if (itemPlusTime > 0f)
		{
			StartCoroutine(itemUI.ShowIcon(spawnPools, ITEM_STATE.CHECK_TIMEUP));
		}

		yield return new WaitForSeconds(2f);
	}
}
