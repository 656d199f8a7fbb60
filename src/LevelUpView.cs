using UnityEngine;
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class LevelUpView
{
    public GameObject levelupViewPanelGo;

    public UILabel levelLabel;
    public UILabel bonusLabel;
    public UILabel jewelLabel;
    public UILabel coinLabel;

    // The hearts Init added, taken back with the coins and jewels if the server refuses the reward.
    private int heartBonus;

    public void Init()
    {
        // Labels are set before the totals change; levelUpCoin and levelUpJewel are added to userCoin and userJewel locally.
        levelLabel.text = A.k.asf.userLevel.ToString();
        jewelLabel.text = A.k.asf.levelUpJewel.ToString();
        coinLabel.text = A.k.asf.levelUpCoin.ToString();
        bonusLabel.text = "+" + (float) A.k.asf.levelBonusRates[A.k.asf.userLevel] / 10 + "%";

        A.k.asf.userCoin += A.k.asf.levelUpCoin;
        A.k.asf.userJewel += A.k.asf.levelUpJewel;

		heartBonus = 0;
		
		// Tops hearts up to 5, and heartBonus records how many were added. For example userHeart 2 gives
		// a bonus of 3, and userHeart 5 or more gives 0.
		if(A.k.asf.userHeart < 5) {
			heartBonus = 5-A.k.asf.userHeart;
			A.k.asf.userHeart = 5;
		}

        // JSON body of the form {"jewel":J,"coin":C,"heart":H}.
        System.Text.StringBuilder param = new System.Text.StringBuilder();
        param.Append("{\"jewel\":");
        param.Append(A.k.asf.levelUpJewel.ToString());
        param.Append(",\"coin\":");
        param.Append(A.k.asf.levelUpCoin.ToString());
        param.Append(",\"heart\":");
		param.Append(heartBonus.ToString());
        param.Append("}");
        if(Debug.isDebugBuild) Debug.Log("===================================== levelup Request : " + param);

        GameMaster.Instance.RequestReward2(2, param.ToString(), 0, levelupRewardCoinCallback);

		// levelUpFlag is cleared right after sending, without waiting for the callback.
		A.k.asf.levelUpFlag = false;
	}

    /// <summary>
    /// A failure takes back what Init added to the local totals.
    /// </summary>
    public void levelupRewardCoinCallback(TorretiaNetManager net)
    {
        if (net.isSuccess)
        {
            if (Debug.isDebugBuild) Debug.Log("===================================== levelup Request : success");

        }
        else
        {
            A.k.asf.userCoin -= A.k.asf.levelUpCoin;
            A.k.asf.userJewel -= A.k.asf.levelUpJewel;
            A.k.asf.userHeart -= heartBonus;
        }
    }

}
