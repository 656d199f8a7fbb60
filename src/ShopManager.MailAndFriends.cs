using A;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ShopManager : MonoBehaviour
{
	/// <summary>
	/// On regaining focus, a failed dataInstance.rd() check hands off to onLoginError(4) and nothing else
	/// runs; otherwise the scene reloads only if the app was away longer than the maxAwayTime interval.
	/// </summary>
	private void ApplicationFocus(bool focus)
	{
		if (dataInstance == null)
		{
			return;
		}
		if (focus)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=================================== onFocus : ");
			}
			if (!dataInstance.rd())
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== onFocus : inspect");
				}
				dataInstance.onLoginError(4);
			}
			else
			{
				if (dataInstance.isAway)
				{
					dataInstance.isAway = false;
					// awayStartTicks holds the tick count stored when focus was lost, so this is true when
					// more than maxAwayTime has passed since then. For example, if maxAwayTime is ten minutes and
					// the app was away for eleven, the Loading scene is loaded.
					if (dataInstance.awayStartTicks + dataInstance.maxAwayTime.Ticks < k.asf.GetCurrentTime().Ticks)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("=================================== onFocus : load Start");
						}
						// reloadedAfterAbsence is set before LoadLevel so the Loading scene can see the reload came
						// from a return to the app.
						dataInstance.reloadedAfterAbsence = true;
						Application.LoadLevel("Loading");
					}
					else if (Debug.isDebugBuild)
					{
						Debug.Log("=================================== onFocus : end");
					}
				}
				else if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== out of App : in");
				}
				// The first notice in noticeEventList wins over the review reward: if its seq matches recommendNoticeSeq, recommendRewarded is
				// set to 2 and PopVoteReward is not called on this focus.
				if (dataInstance.noticeEventList.Count > 0 && dataInstance.recommendNoticeSeq == dataInstance.noticeEventList[0].notice_seq)
				{
					dataInstance.recommendRewarded = 2;
				}
				else if (dataInstance.recommendRewarded == 1)
				{
					PopVoteReward();
				}
			}
		}
		else
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=================================== out of App : watch");
			}
			// Mark the app as away and stamp the time, so the next focus can measure the time
			// spent outside.
			dataInstance.isAway = true;
			dataInstance.awayStartTicks = k.asf.GetCurrentTime().Ticks;
		}
	}

	/// <summary>
	/// Grants the review reward once. recommendRewarded is set to 2 and saved under a per-user key before any
	/// coins are added, so a later focus does not pay it again.
	/// </summary>
	private void PopVoteReward()
	{
		dataInstance.recommendRewarded = 2;
		ObscuredPrefs.SetInt((string)k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno + k.asf.recommendKey, dataInstance.recommendRewarded);
		dataInstance.userCoin += dataInstance.reviewCoinValue;
		shopTopbarView.coinLabel.text = k.asf.userCoin.ToString("n0");
		shopTopbarView.jewelLabel.text = k.asf.userJewel.ToString("n0");
		shopMissionCongratLabel[0].text = "You received\n" + dataInstance.reviewCoinValue + " Coins for review.";
		shopMissionCongratGo[0].SetActive(true);
		if (!d25FogGo.activeSelf)
		{
			d25FogGo.SetActive(true);
		}
	}

	private void OnRecommendEventRewardCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			// delivery_mode 1 means the reward is not applied here, so no balance or popup
			// changes.
			if (int.Parse(net.result["delivery_mode"].ToString()) == 1)
			{
				return;
			}
			if (Debug.isDebugBuild)
			{
				Debug.Log("============================== vote Reward Success.");
			}
			// "@cu" holds a JSON string that is parsed a second time. Each of coin, jewel, point,
			// heart and items is optional and only added when the key exists.
			JsonData jsonData = JsonMapper.ToObject(net.result["@cu"].ToString());
			string message = net.result["msg_complete"].ToString();
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "coin"))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== vote Reward Coin : " + jsonData["coin"]);
				}
				dataInstance.userCoin += int.Parse(jsonData["coin"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "jewel"))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== vote Reward Jewel : " + jsonData["jewel"]);
				}
				dataInstance.userJewel += int.Parse(jsonData["jewel"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "point"))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== loginReward (point)");
				}
				dataInstance.userSocialPoint += int.Parse(jsonData["point"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "heart"))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("=================================== vote Reward heart : " + jsonData["heart"]);
				}
				dataInstance.userHeart += int.Parse(jsonData["heart"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "items"))
			{
				// items is a comma list of reward codes, and each code is applied on its own by
				// AddRewardItem.
				string[] codes = jsonData["items"].ToString().Split(',');
				for (int i = 0; i < codes.Length; i++)
				{
					if (Debug.isDebugBuild)
					{
						Debug.Log("=================================== loginReward : " + codes[i]);
					}
					AddRewardItem(codes[i]);
				}
			}
			shopMissionCongratLabel[0].text = message;
			shopMissionCongratGo[0].SetActive(true);
			if (!d25FogGo.activeSelf)
			{
				d25FogGo.SetActive(true);
			}
			SetTopbarPanel();
			SetHeartCount();
		}
		else if (Debug.isDebugBuild)
		{
			Debug.Log("============================== vote Reward Error.");
		}
	}

	/// <summary>
	/// Codes starting with "c" give a character ("cNN0") or costume slot S ("cNNS"); NN is two
	/// digits at positions 1-2. Any other code adds the number from index 4 on to itemStock[NN]. For
	/// example, "i05_30" adds 30 to itemStock[5]. Short, non-numeric or out-of-range codes throw into the
	/// empty catches below and are skipped without changing anything.
	/// </summary>
	private void AddRewardItem(string item)
	{
		try
		{
			if (item.Substring(0, 1) == "c")
			{
				int charCode = int.Parse(item.Substring(1, 2));
				if (item.Substring(3, 1) == "0")
				{
					// The character is granted only if it is not owned yet. Setting it to 1 also
					// runs the achievement check and builds the costume extra.
					if (dataInstance.charLevel[dataInstance.charCodeArray[charCode]] > 0)
					{
						return;
					}
					dataInstance.charLevel[dataInstance.charCodeArray[charCode]] = 1;
					CheckCharAchieve(dataInstance.charColorGroup[dataInstance.charCodeArray[charCode]]);
					CreateCostumeCharExtraOne(dataInstance.charCodeArray[charCode]);
				}
				else
				{
					// A costume that is already owned returns early, so its achievement is not
					// counted twice.
					if (dataInstance.costumeOwned[dataInstance.charCodeArray[charCode], int.Parse(item.Substring(3, 1))] > 0)
					{
						return;
					}
					dataInstance.costumeOwned[dataInstance.charCodeArray[charCode], int.Parse(item.Substring(3, 1))] = 1;
					CheckCostumeAchieve(int.Parse(item.Substring(3, 1)));
				}
			}
			else
			{
				int itemIndex = int.Parse(item.Substring(1, 2));
				dataInstance.itemStock[itemIndex] += int.Parse(item.Substring(4));
			}
		}
		catch (IndexOutOfRangeException)
		{
		}
		catch (ArgumentOutOfRangeException)
		{
		}
		catch (FormatException)
		{
		}
		catch (OverflowException)
		{
		}
	}

	public void CloseBtn()
	{
		CreateRankInfoWithKakao(true);
	}

	private void SetTopbarPanel()
	{
		shopTopbarView.coinLabel.text = k.asf.userCoin.ToString("n0");
		shopTopbarView.jewelLabel.text = k.asf.userJewel.ToString("n0");
		shopTopbarView.expLvLabel.text = k.asf.userLevel.ToString();
		// When userLevel equals the length of levelUpExp the level is the last one and there is no next
		// threshold; this branch also keeps levelUpExp[userLevel] from being read out of range.
		if (k.asf.userLevel == k.asf.levelUpExp.Length)
		{
			shopTopbarView.expLabel.text = "MAX";
			shopTopbarView.expSlider.value = 0f;
		}
		else
		{
			// Progress is userExp divided by the threshold for the current level. For example, userExp 150
			// with levelUpExp[userLevel] 600 shows "25 %" and sets the slider to 0.25.
			float percent = k.asf.userExp / k.asf.levelUpExp[k.asf.userLevel] * 100f;
			shopTopbarView.expLabel.text = ((int)percent).ToString() + " %";
			shopTopbarView.expSlider.value = k.asf.userExp / k.asf.levelUpExp[k.asf.userLevel];
		}
		if (CheckAchieveState())
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=========================== trophy on");
			}
			achieveRewardCountFSM.Fsm.Event("TROPHY_ON");
		}
		else
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=========================== trophy off");
			}
			achieveRewardCountFSM.Fsm.Event("TROPHY_OFF");
		}
		// The invite bubble stays visible while the first invite event is below step 3.
		if (dataInstance.inviteEventList.Count > 0 && dataInstance.inviteEventList[0].step < 3)
		{
			if (!inviteEventBubbleGo.activeSelf)
			{
				inviteEventBubbleGo.SetActive(true);
			}
		}
		else
		{
			inviteEventBubbleGo.SetActive(false);
		}
	}

	private void ApplyGameExp()
	{
		StartCoroutine(shopTopbarView.PlayExpSlideBar());
	}

	/// <summary>
	/// The mail list is saved as a count under base+mailKey, plus one JSON entry per index under
	/// base+mailKey+i. AddUnopenedMail reads it back in the same layout.
	/// </summary>
	private void SaveGetMail()
	{
		mailFilename = (string)k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno;
		ES2.Save(k.asf.mailList.Count, mailFilename + k.asf.mailKey);
		for (int i = 0; i < k.asf.mailList.Count; i++)
		{
			string json = JsonMapper.ToJson(k.asf.mailList[i]);
			ES2.Save(json, mailFilename + k.asf.mailKey + i);
		}
	}

	/// <summary>
	/// Saved mail is loaded first, and then the server is asked only for mail after seq lastMailSeq, so
	/// earlier mail is not fetched again.
	/// </summary>
	private void CheckMailList()
	{
		k.asf.mailList.Clear();
		AddUnopenedMail();
		GameMaster.Instance.RequestMailList(k.asf.lastMailSeq, OnMailListCallback);
	}

	private void AddUnopenedMail()
	{
		mailFilename = (string)k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno;
		// The existence check uses userKeyPrefix as its key prefix, while the loads use mailFilename; both
		// have to name the same stored file.
		if (ES2.Exists(dataInstance.userKeyPrefix + k.asf.mailKey))
		{
			int count = ES2.Load<int>(mailFilename + k.asf.mailKey);
			for (int i = 0; i < count; i++)
			{
				string json = ES2.Load<string>(mailFilename + k.asf.mailKey + i);
				MailInfo item = JsonMapper.ToObject<MailInfo>(json);
				k.asf.mailList.Add(item);
			}
		}
	}

	private void OnMailListCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			for (int i = 0; i < net.result["list"].Count; i++)
			{
				JsonData jsonData = net.result["list"][i];
				MailInfo mailInfo = new MailInfo
				{
					mailSeq = int.Parse(jsonData["mail_seq"].ToString()),
					type = int.Parse(jsonData["mail_type"].ToString()),
					from = ((jsonData["from_sns_uid"] != null) ? jsonData["from_sns_uid"].ToString() : "0"),
					msg = jsonData["msg"].ToString(),
					time = k.asf.FromTimeStamp(int.Parse(jsonData["create_ts"].ToString()))
				};
				dataInstance.mailList.Add(mailInfo);
				// lastMailSeq ends as the seq of the last entry in the list and is saved below as the next
				// request cursor.
				dataInstance.lastMailSeq = mailInfo.mailSeq;
			}
			RefreshMailBox();
			ObscuredPrefs.SetInt((string)k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno + dataInstance.mailSeqKey, dataInstance.lastMailSeq);
			SaveGetMail();
		}
	}

	public void RefreshMailBox()
	{
		if (dataInstance.mailList.Count > 0)
		{
			shopMainMailCountLabel.text = dataInstance.mailList.Count.ToString();
			shopMainMailCountGo.SetActive(true);
		}
		else
		{
			shopMainMailCountGo.SetActive(false);
		}
	}

	public void ClickMailBoxBtn()
	{
		k.asf.mailBoxOpenTime = k.asf.GetCurrentTime();
		int itemCount = k.asf.mailList.Count;
		mailDragPanel.Init(itemCount, onMailListCallback);
		mailDragPanel.Grid.Reposition();
		mailDragPanel.ResetPosition();
	}

	public void ResetMailBox()
	{
		SaveGetMail();
		int itemCount = k.asf.mailList.Count;
		mailDragPanel.Init(itemCount, onMailListCallback);
		mailDragPanel.Grid.Reposition();
		mailDragPanel.ResetPosition();
		RefreshMailBox();
	}

	private void onMailListCallback(cUIListItem item, int index)
	{
		Slot_Rank slot = item.Target.GetComponent<Slot_Rank>();
		slot.SetMailData(index, OnClickMailSlotBtnCallback);
	}

	public void OnClickMailSlotBtnCallback(int index, int mailType)
	{
		// The slot index and type are kept so the popup Yes/No handlers and the reward callback
		// can act on the same mail.
		tempSendIndex = index;
		tempSelectMailSlotType = mailType;
		switch (mailType)
		{
		// Type 12: one heart is added and accepted at once, and the mail is removed before the box
		// is rebuilt.
		case 12:
		{
			dataInstance.userHeart += 1;
			GameMaster.Instance.RequestAcceptHeart(dataInstance.mailList[tempSendIndex].mailSeq, 0);
			SetHeartCount();
			responseSno = dataInstance.mailList[tempSendIndex].from;
			dataInstance.mailList.RemoveAt(tempSendIndex);
			mailPopupAcceptLabel.text = "Received a Heart.";
			mailPopupAcceptGo.SetActive(true);
			ResetMailBox();
			break;
		}
		// Type 5 only removes the mail here. The heart is added and accepted later in
		// ClickAcceptMailYesBtn, through responseSeq.
		case 5:
			responseSno = dataInstance.mailList[tempSendIndex].from;
			responseSeq = dataInstance.mailList[tempSendIndex].mailSeq;
			dataInstance.mailList.RemoveAt(tempSendIndex);
			mailPopupLable.text = "Accept your friend's request and receive a Heart.";
			mailPopupSelectBtn.SetActive(true);
			break;
		case 2:
		{
			int socialPoint;
			// A limitTime heart also grants 5 social points. The same value is sent to the server,
			// so the local and server totals match.
			if (dataInstance.mailList[tempSendIndex].limitTime)
			{
				socialPoint = 5;
				mailPopupLable.text = "Receive the Heart and social points \nand send your friend a Heart.\n(A Facebook message will be sent to your friend.)";
			}
			else
			{
				socialPoint = 0;
				mailPopupLable.text = "A Heart has been received!\nDo you want to send your friend a Heart?\n(A Facebook message will be sent to your friend.)";
			}
			dataInstance.userHeart += 1;
			dataInstance.userSocialPoint += socialPoint;
			GameMaster.Instance.RequestAcceptHeart(dataInstance.mailList[tempSendIndex].mailSeq, socialPoint);
			SetHeartCount();
			responseSno = dataInstance.mailList[tempSendIndex].from;
			dataInstance.mailList.RemoveAt(tempSendIndex);
			mailPopupSelectBtn.SetActive(true);
			break;
		}
		// Type 3 keeps the mail until the server answers. OnMailRewardCallback removes it by
		// tempSendIndex, so that index must not change before the callback.
		case 3:
			GameMaster.Instance.RequestAcceptMail(dataInstance.mailList[tempSendIndex].mailSeq, OnMailRewardCallback);
			break;
		}
	}

	public void OnMailRewardCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=================================== mail Reward Success ");
			}
			JsonData jsonData = JsonMapper.ToObject(net.result["@cu"].ToString());
			string message = net.result["msg_gain"].ToString();
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "jewel"))
			{
				dataInstance.userJewel += int.Parse(jsonData["jewel"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "coin"))
			{
				dataInstance.userCoin += int.Parse(jsonData["coin"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "point"))
			{
				dataInstance.userSocialPoint += int.Parse(jsonData["point"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "heart"))
			{
				dataInstance.userHeart += int.Parse(jsonData["heart"].ToString());
			}
			if (GameMaster.Instance.JsonDataContainsKey(jsonData, "items"))
			{
				string[] codes = jsonData["items"].ToString().Split(',');
				for (int i = 0; i < codes.Length; i++)
				{
					AddRewardItem(codes[i]);
				}
			}
			mailPopupAcceptLabel.text = message;
			SetHeartCount();
			SetTopbarPanel();
			// This removal depends on tempSendIndex still pointing at the mail that was accepted.
			dataInstance.mailList.RemoveAt(tempSendIndex);
			ResetMailBox();
		}
		else
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("=================================== mail Reward Error ");
			}
			mailPopupAcceptLabel.text = "Sorry, Network Error";
		}
		mailPopupAcceptGo.SetActive(true);
	}

	public void ClickAcceptMailYesBtn()
	{
		d30FogGo.SetActive(false);
		mailPopupSelectBtn.SetActive(false);
		// A negative index is the accept-all marker set by ClickAcceptAllMail.
		if (tempSendIndex < 0)
		{
			AcceptAllMail();
			SetHeartCount();
			ResetMailBox();
		}
		else if (tempSelectMailSlotType == 5)
		{
			dataInstance.userHeart += 1;
			SetHeartCount();
			GameMaster.Instance.RequestAcceptHeart(responseSeq, 0);
			AcceptMailYes();
		}
		else if (tempSelectMailSlotType == 2)
		{
			AcceptMailYes();
		}
	}

	private void AcceptMailYes()
	{
		ResetMailBox();
		// With no sender, only the mailbox is rebuilt and no reply heart is sent.
		if (responseSno == null)
		{
			return;
		}
		if (k.asf.friendsBySno.ContainsKey(responseSno))
		{
			KakaoFriends.Friend friend = k.asf.friendsBySno[responseSno];
			KakaoFriends.Instance.SendMessage(friend.userid, "[PuzzleRun] " + KakaoLocalUser.Instance.extraData.nickname + " sent Heart to " + friend.extraData.nickname, OnSendHeartComplete, OnSendHeartError);
		}
		GameMaster.Instance.RequestSendHeartReply(responseSno, 0);
	}

	public void ClickAcceptMailNoBtn()
	{
		ResetMailBox();
	}

	/// <summary>
	/// Type 2 and 12 mails are turned into hearts (type 2 with limitTime also adds 5 points), and
	/// every other mail is kept. One request with seq 0 reports the summed points. For example, two
	/// limited type-2 mails and one type-12 mail give 3 hearts and 10 points.
	/// </summary>
	public void AcceptAllMail()
	{
		List<MailInfo> kept = new List<MailInfo>();
		int socialPoint = 0;
		for (int i = 0; i < dataInstance.mailList.Count; i++)
		{
			if (dataInstance.mailList[i].type == 2)
			{
				if (k.asf.mailList[i].limitTime)
				{
					socialPoint += 5;
				}
				k.asf.userHeart += 1;
			}
			else if (dataInstance.mailList[i].type == 12)
			{
				k.asf.userHeart += 1;
			}
			else
			{
				kept.Add(k.asf.mailList[i]);
			}
		}
		k.asf.mailList.Clear();
		for (int j = 0; j < kept.Count; j++)
		{
			k.asf.mailList.Add(kept[j]);
		}
		dataInstance.userSocialPoint += socialPoint;
		GameMaster.Instance.RequestAcceptHeart(0, socialPoint);
		SetHeartCount();
		SetSocialPointLabel();
		SaveGetMail();
	}

	public void ClickAcceptAllMail()
	{
		if (dataInstance.mailList.Count <= 0)
		{
			return;
		}
		int heartMails = 0;
		for (int i = 0; i < dataInstance.mailList.Count; i++)
		{
			if (dataInstance.mailList[i].type == 2 || dataInstance.mailList[i].type == 12)
			{
				heartMails++;
			}
		}
		// The confirm popup appears only when at least one heart mail exists; other mail types
		// cannot be accepted in bulk.
		if (heartMails != 0)
		{
			tempSendIndex = -1;
			mailPopupLable.text = "If you accept all the Hearts at once,\nyou will not be able to send your friend a Heart.";
			mailPopupSelectBtn.SetActive(true);
		}
	}

	public void InitDragPanel(bool isWorld)
	{
		if (!isWorld)
		{
			if (KakaoFriends.Instance.appFriends.Count <= 0)
			{
				return;
			}
			dragPanelFriendRanking.Init(KakaoFriends.Instance.appFriends.Count, ItemFriendListCallback);
			dragPanelFriendRanking.Grid.Reposition();
			dragPanelFriendRanking.ResetPosition();
		}
		else
		{
			if (KakaoFriends.Instance.worldFriend.Count <= 0)
			{
				return;
			}
			dragPanelWorldRanking.Init(KakaoFriends.Instance.worldFriend.Count, ItemWorldListCallback);
			dragPanelWorldRanking.Grid.Reposition();
			dragPanelWorldRanking.ResetPosition();
			ItemPersonalSlotSetting();
		}
	}

	private void ItemPersonalSlotSetting()
	{
		personalSlotForWorld.SetMyWorldData(delegate
		{
		}, delegate
		{
		});
	}

	private void ItemFriendListCallback(cUIListItem item, int index)
	{
		Slot_Rank slot = item.Target.GetComponent<Slot_Rank>();
		slot.SetData(index, SLOT_TYPE.RANK, delegate(int friendIndex, Slot_Rank slotRank)
		{
			OnClickSendHeartBtnCallback(friendIndex, slotRank, false);
		}, delegate(int friendIndex, Slot_Rank slotRank)
		{
			OnClickProfileBtnCallback(friendIndex, slotRank, false);
		});
	}

	private void ItemWorldListCallback(cUIListItem item, int index)
	{
		Slot_Rank slot = item.Target.GetComponent<Slot_Rank>();
		slot.SetData(index, SLOT_TYPE.WORLDRANK, delegate(int friendIndex, Slot_Rank slotRank)
		{
			OnClickSendHeartBtnCallback(friendIndex, slotRank, true);
		}, delegate(int friendIndex, Slot_Rank slotRank)
		{
			OnClickProfileBtnCallback(friendIndex, slotRank, true);
		});
	}

	public void OnClickSendHeartBtnCallback(int index, Slot_Rank slotRank, bool isWorld)
	{
		tempSlotRank = slotRank;
		KakaoFriends.Friend friendData = KakaoFriends.Instance.getFriendData(isWorld, index);
		// ClickSendHeartOkBtn sends to appFriends[tempSendIndex]: the tapped friend's place there
		// (none for the player's own row).
		tempSendIndex = KakaoFriends.Instance.appFriends.FindIndex(f => f.sno == friendData.sno && f.sno != KakaoLocalUser.Instance.sno);
		// A heart can be sent only to a friend, after the friend's cooldown tick has passed and if
		// the friend does not reject hearts; otherwise the slot shows the remaining time.
		if (tempSendIndex >= 0 && k.asf.GetCurrentTime().Ticks > friendData.sendHeartTimeTick && !friendData.extraData.rejectHeart)
		{
			sendHeartPopupGo.SetActive(true);
		}
		else
		{
			slotRank.SendHeartTimeCountRest();
		}
	}

	public void OnClickProfileBtnCallback(int index, Slot_Rank slotRank, bool isWorld)
	{
		KakaoFriends.Friend friendData = KakaoFriends.Instance.getFriendData(isWorld, index);
		if (friendData.extraData == null)
		{
			return;
		}
		if (KakaoLocalUser.Instance.sno == friendData.sno && !isWorld)
		{
			shopProfileView.myCharChangeBtnGo.SetActive(true);
		}
		else
		{
			shopProfileView.myCharChangeBtnGo.SetActive(false);
		}
		shopProfileView.charSprite.spriteName = ((friendData.extraData.myCharName == null) ? ((string)dataInstance.defaultProfileChar) : friendData.extraData.myCharName);
		shopProfileView.charSprite.MakePixelPerfect();
		string[] combination;
		if (!string.IsNullOrEmpty(friendData.extraData.combineChar) && friendData.extraData.combineChar.Length > 0)
		{
			combination = friendData.extraData.combineChar.Split(',');
		}
		else
		{
			// Without saved combine data, five default parts are shown. charCombi must not be
			// longer than the combination used.
			combination = new string[5]
			{
				"c000",
				"c010",
				"c020",
				"c030",
				"c040"
			};
		}
		for (int i = 0; i < shopProfileView.charCombi.Length; i++)
		{
			shopProfileView.charCombi[i].spriteName = combination[i] + "_s";
			shopProfileView.charCombi[i].MakePixelPerfect();
		}
		shopProfileView.nicknameLabel.text = friendData.extraData.nickname;
		shopProfileView.bestComboLabel.text = friendData.extraData.bestCombo.ToString("n0");
		shopProfileView.bestScoreLabel.text = friendData.extraData.bestScore.ToString("n0");
		shopProfileView.profileImageTexture.mainTexture = defaultProfileImage;
		string sno = friendData.sno.ToString();
		string profileImageUrl = friendData.extraData.profileImageUrl;
		shopProfileView.profileImageTexture.mainTexture = LoginManager.Instance.GetProfileImage(sno, profileImageUrl, shopProfileView.profileImageTexture);
		shopProfileView.profileImageTexture.MakePixelPerfect();
		if (k.asf.hspLoginType == HSPCore.HSPLoginType.SUCCESS_LOGIN || k.asf.rankDataList.Count <= 0)
		{
			if (!isWorld && KakaoLocalUser.Instance.sno == friendData.sno)
			{
				friendData.score = KakaoLocalUser.Instance.extraData.bestScore;
			}
		}
		shopProfileView.scoreLabel.text = ((friendData.score <= 0) ? "NO SCORE" : friendData.score.ToString());
	}

	public void ClickSendHeartOkBtn()
	{
		sendHeartPopupGo.SetActive(false);
		d25FogGo.SetActive(false);
		// The friend is read from appFriends by tempSendIndex, set by the slot's tap.
		KakaoFriends.Friend friend = KakaoFriends.Instance.appFriends[tempSendIndex];
		string mySno = KakaoLocalUser.Instance.sno.ToString();
		string friendSno = friend.sno.ToString();
		string key = (string)k.asf.saveKeyPrefix + mySno + k.asf.sendHeartKey + friendSno;
		string message = "[PuzzleRun] " + KakaoLocalUser.Instance.extraData.nickname + " sent Heart to " + friend.extraData.nickname;
		KakaoFriends.Instance.SendMessage(friend.extraData.userId, message, OnSendHeartComplete, OnSendHeartError);
		GameMaster.Instance.RequestSendHeart(friendSno, 1, RequestSendHeartCallback);
		// The cooldown ends sendHeartInterval after now. It is stored under a key built from both users' sno, so
		// it survives restarts for each pair.
		friend.sendHeartTimeTick = k.asf.GetCurrentTime().Ticks + dataInstance.sendHeartInterval.Ticks;
		ES2.Save(friend.sendHeartTimeTick, key);
		tempSlotRank.ranking.giftBtnSprite.spriteName = k.asf.giftOffSprite;
		tempSlotRank.ranking.giftBtnSprite.MakePixelPerfect();
	}

	private void RequestSendHeartCallback(TorretiaNetManager net)
	{
		if (net.isSuccess)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("callSendHeart : result = Success ");
			}
			dataInstance.userSocialPoint++;
			SetSocialPointLabel();
		}
		else if (Debug.isDebugBuild)
		{
			Debug.Log("ERROR : result code = " + net.resultCode);
		}
	}

	private void OnSendHeartComplete(string index)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("=================================== OnSendHeartComplete !!!");
		}
	}

	private void OnSendHeartError(string status, string message, string index)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("=================================== OnSendHeartError !!!");
		}
	}

	private void SetHeartInfoAll()
	{
		CheckHeartTime();
		SetHeartCount();
	}

	private void SetHeartTimeCount()
	{
		// Hearts refill only below 5, and counts above 5 are shown as "+ n".
		if (k.asf.userHeart >= 5)
		{
			return;
		}
		TimeSpan timeSpan = k.asf.nextHeartTime - k.asf.GetCurrentTime();
		shopMainHeartTime.text = timeSpan.Minutes + " : " + ((timeSpan.Seconds >= 10) ? timeSpan.Seconds.ToString() : ("0" + timeSpan.Seconds));
		shopItemHeartTime.text = timeSpan.Minutes + " : " + ((timeSpan.Seconds >= 10) ? timeSpan.Seconds.ToString() : ("0" + timeSpan.Seconds));
		// A negative remaining time means hearts are due: CheckHeartTime adds one for each period
		// passed (several after a long absence) and restarts the timer.
		if (timeSpan.Ticks < 0)
		{
			CheckHeartTime();
			SetHeartCount();
		}
	}

	private void CheckHeartTime()
	{
		if (k.asf.userHeart >= 5)
		{
			return;
		}
		TimeSpan timeSpan = k.asf.GetCurrentTime() - k.asf.nextHeartTime;
		if (timeSpan.Ticks >= 0)
		{
			// Hearts owed are full heartInterval periods since nextHeartTime, plus one for nextHeartTime itself. For example, 25
			// minutes past nextHeartTime with a 10 minute heartInterval gives 3 hearts, and as 5 minutes of the next
			// period have passed, the next heart is due in 5 minutes.
			long periods = timeSpan.Ticks / k.asf.heartInterval.Ticks;
			long rest = timeSpan.Ticks % k.asf.heartInterval.Ticks;
			k.asf.userHeart += (int)periods + 1;
			if (k.asf.userHeart >= 5)
			{
				// Past the cap only the hearts up to 5 are reported. For example, from 3 hearts
				// with 4 owed, 2 are requested. The timer is not saved on this path.
				int granted = (int)periods + 1 - (k.asf.userHeart - 5);
				k.asf.userHeart = 5;
				GameMaster.Instance.RequestReward(2, 8, string.Empty, granted);
				return;
			}
			k.asf.nextHeartTime = k.asf.GetCurrentTime() + k.asf.heartInterval - new TimeSpan(rest);
			ObscuredPrefs.SetString((string)dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno + "heartTime", k.asf.nextHeartTime.Ticks.ToString());
			GameMaster.Instance.RequestReward(2, 8, string.Empty, (int)periods + 1);
		}
	}

	private void SetHeartCount()
	{
		if (k.asf.userHeart >= 5)
		{
			shopMainHeartTime.text = "+ " + ((int)k.asf.userHeart - 5);
			shopItemHeartTime.text = "+ " + ((int)k.asf.userHeart - 5);
		}
		for (int i = 0; i < 5; i++)
		{
			// Hearts fill from the end of the array: with 3 hearts, slots 0-1 are hidden and slots
			// 2-4 are shown.
			if (i < 5 - k.asf.userHeart)
			{
				shopMainHeartGo[i].SetActive(false);
				shopItemHeartGo[i].gameObject.SetActive(false);
			}
			else
			{
				shopMainHeartGo[i].SetActive(true);
				shopItemHeartGo[i].gameObject.SetActive(true);
			}
		}
		SetSocialPointLabel();
	}

	public void ClickMyCharChangeBtn()
	{
		myCharSelectPopupGo.SetActive(true);
		prevState = viewState;
		viewState = ViewState.MY_CHAR_SELECT;
		tempMyChar = 0;
		SetMyCharView();
	}

	private void SetMyCharView()
	{
		for (int i = 0; i < myCharSlot.Length; i++)
		{
			// Slots beyond the number of characters in charName are hidden; the rest show owned or
			// locked according to charLevel.
			if (i >= dataInstance.charName.Length)
			{
				myCharSlot[i].gameObject.SetActive(false);
				continue;
			}
			myCharSlot[i].gameObject.SetActive(true);
			if (dataInstance.charLevel[i] > 0)
			{
				myCharSlot[i].HaveChar();
			}
			else
			{
				myCharSlot[i].LockChar();
			}
		}
	}

	public void ClickMyCharSelect(int charNum)
	{
		tempMyChar = charNum;
	}
}
