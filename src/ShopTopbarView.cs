using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The shop's top bar: coins, jewels, level and the exp bar.
/// </summary>
[Serializable]
public class ShopTopbarView
{
	public GameObject topbarPanelGo;
	public UILabel coinLabel;
	public UILabel jewelLabel;
	public UILabel expLvLabel;
	public UILabel expLabel;
	public UISlider expSlider;

	/// <summary>
	/// Adds the run's exp: each level threshold (levelUpExp) it covers is a level up, with its reward due (levelUpFlag).
	/// </summary>
	public void ApplyGameExp()
	{
		A.k.asf.userExp += A.k.asf.expAdd;
		while (A.k.asf.userLevel < A.k.asf.levelUpExp.Length && A.k.asf.userExp >= A.k.asf.levelUpExp[A.k.asf.userLevel])
		{
			A.k.asf.userExp -= A.k.asf.levelUpExp[A.k.asf.userLevel];
			A.k.asf.userLevel++;
			A.k.asf.levelUpFlag = true;
		}
		Show();
	}

	/// <summary>
	/// Shows the level and the share of the level's exp already earned.
	/// </summary>
	void Show()
	{
		coinLabel.text = A.k.asf.userCoin.ToString("n0");
		jewelLabel.text = A.k.asf.userJewel.ToString("n0");
		expLvLabel.text = A.k.asf.userLevel.ToString();
		if (A.k.asf.userLevel >= A.k.asf.levelUpExp.Length)
		{
			expLabel.text = "MAX";
			expSlider.value = 0f;
			return;
		}
		float rate = A.k.asf.userExp / A.k.asf.levelUpExp[A.k.asf.userLevel];
		expLabel.text = ((int)(rate * 100f)).ToString() + " %";
		expSlider.value = rate;
	}

	/// <summary>
	/// Fills the exp bar up to the current share over half a second.
	/// </summary>
	public IEnumerator PlayExpSlideBar()
	{
		float from = expSlider.value;
		Show();
		float to = expSlider.value;
		for (float t = 0f; t < 0.5f; t += Time.deltaTime)
		{
			expSlider.value = Mathf.Lerp(from, to, t / 0.5f);
			yield return null;
		}
		expSlider.value = to;
	}
}
