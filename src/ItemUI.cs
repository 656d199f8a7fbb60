using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The run's item buttons and what the items give: shield charges, fever rows, skill uses and
/// checkpoint seconds.
/// </summary>
[Serializable]
public class ItemUI
{
	public GameObject shieldBtn;
	public UILabel shieldBtnLabel;
	public GameObject feverPlusBtn;
	public GameObject wildGogoBtn;
	public GameObject gogoBombBtn;
	public GameObject paintBubbleBtn;
	public UIGrid itemBtnGrid;
	public Transform shieldShield;
	public Transform timePlusIcon;

	public int useShieldMax = 3;
	public int moreFever = 5;
	public int moreSkill = 1;
	public float timePlus = 3f;

	/// <summary>Shows the item's icon over the bears for a second.</summary>
	public IEnumerator ShowIcon(SpawnPools pools, ITEM_STATE item)
	{
		Transform icon = pools.spawnPoolParticle.Spawn(item == ITEM_STATE.SHIELD ? shieldShield : timePlusIcon, Vector3.zero, Quaternion.identity);
		yield return new WaitForSeconds(1f);
		pools.spawnPoolParticle.Despawn(icon);
	}
}
