using UnityEngine;
using System;

/// <summary>
/// One row of the shop's lists (ranking, world ranking, mail, achievements, invites, heart
/// requests). It reads its row from the list it belongs to and calls back when one of its buttons
/// is tapped.
/// </summary>
public class Slot_Rank : MonoBehaviour
{
	public SlotRankRanking ranking;
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel infoLabel;
	public GameObject achieveBtnGo;
	public GameObject achieveTrophyGo;
	public UISprite achieveTrophySprite;

	int index;
	KakaoFriends.Friend friend;
	Action<int, Slot_Rank> onMain;
	Action<int, Slot_Rank> onSecond;
	Action<int, Slot_Rank> onThird;
	Action<int, int> onMail;

	public void SetData(int index, SLOT_TYPE type, Action<int, Slot_Rank> sendHeart, Action<int, Slot_Rank> profile)
	{
		this.index = index;
		onMain = sendHeart;
		onSecond = profile;
		friend = KakaoFriends.Instance.getFriendData(type == SLOT_TYPE.WORLDRANK, index);
		rankLabel.text = (index + 1).ToString();
		nameLabel.text = friend.extraData.nickname;
		infoLabel.text = friend.score <= 0 ? "NO SCORE" : friend.score.ToString("n0");
		ranking.giftBtnSprite.spriteName = A.k.asf.GetCurrentTime().Ticks > friend.sendHeartTimeTick ? "Btn_Gift_On" : A.k.asf.giftOffSprite;
	}

	public void SetMyWorldData(Action sendHeart, Action profile)
	{
		rankLabel.text = (KakaoFriends.Instance.worldFriend.FindIndex(f => f.sno == KakaoLocalUser.Instance.sno) + 1).ToString();
		nameLabel.text = KakaoLocalUser.Instance.extraData.nickname;
		infoLabel.text = KakaoLocalUser.Instance.extraData.bestScore.ToString("n0");
	}

	/// <summary>Shows how long until a heart can be sent to this friend again.</summary>
	public void SendHeartTimeCountRest()
	{
		TimeSpan rest = new TimeSpan(Math.Max(0, friend.sendHeartTimeTick - A.k.asf.GetCurrentTime().Ticks));
		infoLabel.text = friend.extraData.rejectHeart ? "Hearts off" : (int)rest.TotalMinutes + " : " + rest.Seconds.ToString("00");
	}

	public void SetMailData(int index, Action<int, int> onTap)
	{
		this.index = index;
		onMail = onTap;
		MailInfo mail = A.k.asf.mailList[index];
		nameLabel.text = A.k.asf.friendsBySno.ContainsKey(mail.from) ? A.k.asf.friendsBySno[mail.from].extraData.nickname : mail.from;
		infoLabel.text = mail.msg;
	}

	public void SetAchieveData(int index, Action<int, Slot_Rank> info, Action<int, Slot_Rank> reward, Action<int, Slot_Rank> cheat)
	{
		this.index = index;
		onMain = info;
		onSecond = reward;
		onThird = cheat;
		AchieveInfo achieve = A.k.asf.mOpenAchieveList[index];
		nameLabel.text = A.k.asf.mAchieveMent[achieve.index];
		achieveBtnGo.SetActive(achieve.complete == (int)ACHIEVE_STATE.GET);
		achieveTrophyGo.SetActive(achieve.complete > (int)ACHIEVE_STATE.GET);
	}

	public void SetFriendInviteData(int index, Action<int, Slot_Rank> invite)
	{
		this.index = index;
		onMain = invite;
		nameLabel.text = KakaoFriends.Instance.inviteFriends[index].extraData.nickname;
	}

	public void SetRequestHeartData(int index, Action<int, Slot_Rank> request)
	{
		this.index = index;
		onMain = request;
		nameLabel.text = KakaoFriends.Instance.requestHeartFriends[index].extraData.nickname;
	}

	// The row's buttons.
	public void ClickMain() { if (onMail != null) onMail(index, A.k.asf.mailList[index].type); else onMain(index, this); }
	public void ClickSecond() { onSecond(index, this); }
	public void ClickThird() { onThird(index, this); }
}

/// <summary>
/// The ranking part of a Slot_Rank: its gift button.
/// </summary>
[Serializable]
public class SlotRankRanking
{
	public UISprite giftBtnSprite;
}
