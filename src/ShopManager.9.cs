using UnityEngine;

public partial class ShopManager : MonoBehaviour {

	/// <summary>
	/// The answer to the achievement reward claimed on entry (FogOffDelay): the jewels are added
	/// and the achievement is marked claimed.
	/// </summary>
	private void OnAchieveCallback(TorretiaNetManager net)
	{
		if (!net.isSuccess)
			return;
		int achieveNum = dataInstance.daily_achieve_goal_seq - 1;
		dataInstance.userJewel += (int)dataInstance.mAchieveReward;
		SaveAchieveState(achieveNum, 1);
		SetTopbarPanel();
		achievePopupLabel.text = dataInstance.mAchieveRewardMent + " " + dataInstance.mAchieveReward + " Jewel";
		achievePopupLabel.gameObject.SetActive(true);
		achievePopupGo.SetActive(true);
	}

	/// <summary>
	/// Starts the run once the loading overlay is gone.
	/// </summary>
	private System.Collections.IEnumerator StartGameAfterLoading()
	{
		while(d55LoadingFogGo.activeSelf)
			yield return null;
		StartGameInNewPanel();
	}
}
