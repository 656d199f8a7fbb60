using UnityEngine;
using System;

/// <summary>
/// The overtake screen after a run: the new rank, the friend overtaken, and bragging to them.
/// </summary>
[Serializable]
public class ReverseView
{
	public GameObject reverseViewPanelGo;
	public UILabel rankLabel;
	public UILabel friendNameLabel;
	public UIButton boastBtn;
	public GameObject boastPopupGo;
	public int bragIndex;

	int newRank;

	/// <summary>
	/// Finds the friend just overtaken: the best friend ranked below the player's new rank.
	/// </summary>
	public void InitFacebookReverse(HSPScore myScore, int rank, ShopManager shop)
	{
		newRank = rank;
		bragIndex = -1;
		for (int i = 0; i < KakaoFriends.Instance.appFriends.Count; i++)
		{
			KakaoFriends.Friend friend = KakaoFriends.Instance.appFriends[i];
			if (friend.sno != myScore.memberNo && friend.score < myScore.score && (bragIndex < 0 || friend.score > KakaoFriends.Instance.appFriends[bragIndex].score))
				bragIndex = i;
		}
		friendNameLabel.text = bragIndex < 0 ? string.Empty : KakaoFriends.Instance.appFriends[bragIndex].extraData.nickname;
		rankLabel.text = (rank + A.k.asf.reverseRanking).ToString();
		boastBtn.isEnabled = bragIndex >= 0;
		A.k.asf.reverseRankAnimationFlag = false;
	}

	/// <summary>
	/// Moves the rank label from the old rank to the new one.
	/// </summary>
	public void ReverseRankLabel()
	{
		rankLabel.text = newRank.ToString();
		A.k.asf.reverseRankAnimationFlag = true;
	}

	public void SendReverseMessage()
	{
		KakaoFriends.Friend friend = KakaoFriends.Instance.appFriends[bragIndex];
		KakaoFriends.Instance.SendMessage(friend.extraData.userId, "[PuzzleRun] " + KakaoLocalUser.Instance.extraData.nickname + " beat your high score!", null, null);
	}
}
