/*
 * Runs the shop's invite reward ladder, heart requests to friends, the coin and social-point
 * gacha, and the character shop grid inside ShopManager. Most paths share one pattern. A click
 * checks local balances or timers and sends a GameMaster or Kakao request, and the callback
 * changes balances and redraws labels only on success. Shared fields carry state between calls:
 * tempSendIndex and tempSlotRank for heart requests, tempSaleGachaPrice from a gacha click to its
 * callback, and tempGachaName from the PlayMaker global gachaItemName into CheckGachaList. Gacha
 * timers are stored end times, compared against GetCurrentTime and saved as tick strings.
 */
using UnityEngine;
using LitJson;

public partial class ShopManager : MonoBehaviour {
	
	#region Invite
	/// <summary>
	/// Walks the invite reward ladder: inviteRewardSteps holds the per-step targets, inviteEventList[0] the notice and its
	/// current step, inviteSendCount the running count. No targets or step 3 and up means nothing is left to
	/// claim, so it only redraws the friend panel.
	/// </summary>
	void CheckInviteEvent() {
		if (dataInstance.inviteRewardSteps.Count <= 0) {
			InitFriendPanel();
			return;
		}
		
		NoticeInfo noticeInfo = dataInstance.inviteEventList[0];
		// inviteSendCount goes up on every call that gets past the empty check, and this happens
		// before the step test, so it keeps rising even after step reaches 3.
		++dataInstance.inviteSendCount;
		
		if (noticeInfo.step >= 3) {
			InitFriendPanel();
			return;
		}
		
		// inviteRewardSteps is read with step as the index, so it must have at least step+1 entries for every
		// step below 3.
		int currNumber = dataInstance.inviteRewardSteps[noticeInfo.step].num;
		
		// The server step is one-based (step+1), while inviteRewardSteps and inviteEventList use zero-based steps.
		if (dataInstance.inviteSendCount >= currNumber) { // reward
			// Example: at step 1, with inviteRewardSteps[1].num = 10 and a count of 9, this call
			// makes the count 10, meets the target and asks the server for step 2. The count is
			// not saved here; the callback resets it to 0.
			GameMaster.Instance.RequestEventReward(noticeInfo.notice_seq, noticeInfo.step+1, string.Empty, OnInviteEventCallback);
		} else {
			// Below target the count is only saved locally under userKeyPrefix+inviteCountKey; the server hears nothing
			// until the target is met.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(dataInstance.userKeyPrefix+dataInstance.inviteCountKey, dataInstance.inviteSendCount);
			// The friend panel is redrawn on each path that does not wait for the server; the
			// reward path redraws it in the callback, on success only.
			InitFriendPanel();
		}
	}
	
	/// <summary>
	/// Grants an invite step reward locally once the server accepts it. On failure nothing changes,
	/// so inviteSendCount stays at or above the target and the next check asks again.
	/// </summary>
	void OnInviteEventCallback(TorretiaNetManager net) {
		if (net.isSuccess) {
			
			// A delivery_mode of 1 returns before any field changes, so step and count stay as
			// they were, the same as after a failed request.
			if (int.Parse(net.result["delivery_mode"].ToString()) == 1)
				return;
			
			// The count reset and step advance happen before the rewards are parsed, so the next
			// CheckInviteEvent counts toward the following step's target.
			dataInstance.inviteSendCount = 0;
			dataInstance.inviteEventList[0].step += 1;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(dataInstance.userKeyPrefix+dataInstance.inviteCountKey, dataInstance.inviteSendCount);
			
			// @cu is a JSON string nested in the result and is parsed separately. Every reward
			// kind below is optional.
			JsonData reward = JsonMapper.ToObject(net.result["@cu"].ToString());
			
			string message = net.result["msg_complete"].ToString();
			
			if (GameMaster.Instance.JsonDataContainsKey(reward, "coin")) {
				if (Debug.isDebugBuild) Debug.Log("=================================== inviteReward Coin : " + reward["coin"].ToString());
				dataInstance.userCoin += int.Parse(reward["coin"].ToString());
				// Each kind that is present overwrites popupItemSprite. With several kinds the
				// icon is the last one in the order coin, jewel, point, heart, items, while the
				// message lists them all.
				inviteView.popupItemSprite.spriteName = "Icon_Coin_Big";
				message += "\n+"+reward["coin"].ToString()+" coin";
			}
			
			if(GameMaster.Instance.JsonDataContainsKey(reward, "jewel")) {
				if (Debug.isDebugBuild)Debug.Log("=================================== inviteReward Jewel : " + reward["jewel"].ToString());
				dataInstance.userJewel += int.Parse(reward["jewel"].ToString());
				inviteView.popupItemSprite.spriteName = "Icon_Gem_Big";
				message += "\n+"+reward["jewel"].ToString()+" Jewel";
			}
			if(GameMaster.Instance.JsonDataContainsKey(reward, "point")) {
				if (Debug.isDebugBuild)Debug.Log("=================================== loginReward (point)");
				dataInstance.userSocialPoint += int.Parse(reward["point"].ToString());
				inviteView.popupItemSprite.spriteName = "p3_friend";
				message += "\n+"+reward["point"].ToString()+" SocialPoint";
			}
			if(GameMaster.Instance.JsonDataContainsKey(reward, "heart")) {
				if (Debug.isDebugBuild)Debug.Log("=================================== inviteReward heart : " + reward["heart"].ToString());
				dataInstance.userHeart += int.Parse(reward["heart"].ToString());
				inviteView.popupItemSprite.spriteName = "Icon_Heart_Big";
				message += "\n+"+reward["heart"].ToString()+" heart";
			}
			if (GameMaster.Instance.JsonDataContainsKey(reward, "items")) {
				// items is a comma-separated list of codes. A code starting with c has a two-digit
				// index in chars 1-2 and a slot in char 3. Any other code has the item index in
				// chars 1-2 and the count from char 4 on; char 3 is not read.
				string[] getItem = reward["items"].ToString().Split(',');
				for (int i=0; i<getItem.Length; i++) {
					if (Debug.isDebugBuild)Debug.Log("=================================== loginReward : " + getItem[i]);
					if (getItem[i].Substring(0,1) == "c") { // costume
						int index = int.Parse(getItem[i].Substring(1,2));
						if (getItem[i].Substring(3,1) == "0") { // char
							// A character is only granted when it is not owned yet (level 0), and
							// then it is set to 1.
							if (dataInstance.charLevel[dataInstance.charCodeArray[index]] <= 0) {
								inviteView.popupItemSprite.spriteName = getItem[i].Substring(0,4);
								dataInstance.charLevel[dataInstance.charCodeArray[index]] = 1;
								// CheckCharAchieve gets the character's color group and
								// CreateCostumeCharExtraOne gets the character code, both looked
								// up through charCodeArray.
								CheckCharAchieve(dataInstance.charColorGroup[dataInstance.charCodeArray[index]]);
								CreateCostumeCharExtraOne(dataInstance.charCodeArray[index]);
							}
						} else { // costume
							// charCodeArray maps the two-digit index to a row of costumeOwned; the costume slot from
							// char 3 is the column.
							if (dataInstance.costumeOwned[dataInstance.charCodeArray[index],int.Parse(getItem[i].Substring(3,1))] <= 0) {
								inviteView.popupItemSprite.spriteName = getItem[i].Substring(0,4);
								dataInstance.costumeOwned[dataInstance.charCodeArray[index],int.Parse(getItem[i].Substring(3,1))] = 1;
								CheckCostumeAchieve(int.Parse(getItem[i].Substring(3,1)));
							}
						}
					} else { // items
						int index = int.Parse(getItem[i].Substring(1,2));
						inviteView.popupItemSprite.spriteName = dataInstance.itemName[index];
						// Example: a code made of one letter, 05, any single separator and 3 adds
						// 3 to itemStock[5] and shows the sprite itemName[5].
						dataInstance.itemStock[index] += int.Parse(getItem[i].Substring(4));
					}
				}
			}
			
			// MakePixelPerfect sizes the sprite to whichever name was set last above, before the
			// popup opens.
			inviteView.popupItemSprite.MakePixelPerfect();
			inviteView.popupLabel.text = message;
			inviteView.getPopupGo.SetActive(true);
			
			// The top bar and heart count are redrawn because coin, jewel, point or heart may have
			// changed.
			SetTopbarPanel();
			SetHeartCount();
			
			InitFriendPanel();
		} else {
			// On failure no state changes and the friend panel is not redrawn.
			if (Debug.isDebugBuild)Debug.Log("=================================== inviteReward Error");
		}
	}
	#endregion Invite
	
	
	
	
	// ====================================================================================================================
	#region RequestHeart
	public void ClickRequestHeartBtn() {
		// requestHeartListDirty marks that the request list still needs building; it is cleared after one pass, so
		// later clicks reuse the same list and never add to it twice.
		if (dataInstance.requestHeartListDirty == true) {
			// This tick value is compared below with each friend's saved requestHeartTimeTick.
			long openTick = A.k.asf.GetCurrentTime().Ticks;
			
			for(int i=0; i<KakaoFriends.Instance.appFriends.Count; i++) {
				if (KakaoFriends.Instance.appFriends[i].extraData.rejectHeart == true)
					continue;
				if (Debug.isDebugBuild)Debug.Log("============================ openTick : " + KakaoFriends.Instance.appFriends[i].sno+" - "+KakaoFriends.Instance.appFriends[i].requestHeartTimeTick);
				// A friend is listed once now (GetCurrentTime, the clock the cooldown was saved on) is past their
				// saved cooldown tick.
				// The local user is left out, and so is anyone with rejectHeart set.
				if (openTick > KakaoFriends.Instance.appFriends[i].requestHeartTimeTick && ( KakaoFriends.Instance.appFriends[i].sno != KakaoLocalUser.Instance.sno) ) {
					KakaoFriends.Instance.requestHeartFriends.Add( KakaoFriends.Instance.appFriends[i] );
				}
			}
			// A friend whose cooldown ends after this pass is not added until
			// requestHeartListDirty is set again.
			dataInstance.requestHeartListDirty = false;
		}
		requestHeartSPLabel.text = dataInstance.userSocialPoint.ToString();
		RequestHeartPanel();
	}
	
	void RequestHeartPanel() {
		if (KakaoFriends.Instance.requestHeartFriends.Count < 0)
			return;
		
		// The drag panel gets one row per listed friend and calls RequestHeartCallback to fill
		// each row.
		int panelCount = KakaoFriends.Instance.requestHeartFriends.Count; 
		requestHeartDragPanel.Init(panelCount, RequestHeartCallback);
		requestHeartDragPanel.Grid.Reposition();
		requestHeartDragPanel.ResetPosition();
	}
	
	void RequestHeartCallback(cUIListItem item, int index) {
		Slot_Rank control = item.Target.GetComponent<Slot_Rank>();
		// When clicked, the slot reports its row index back through
		// OnClickRequestHeartBtnCallback.
		control.SetRequestHeartData(index, OnClickRequestHeartBtnCallback);
	}
	
	public void OnClickRequestHeartBtnCallback(int index, Slot_Rank slotRank) {
		// These fields carry the chosen row to OnClickRequestHeartOKBtn and
		// OnRequestHeartComplete, so a row must be picked before OK is pressed. tempSendIndex
		// indexes requestHeartFriends as it is at click time.
		tempSendIndex = index;
		tempSlotRank = slotRank;
	}
	
	public void OnClickRequestHeartOKBtn() {
		// The Kakao message and the server request go out together; only the server callback
		// changes local state.
		KakaoFriends.Instance.SendMessage(KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].extraData.userId
															,"[PuzzleRun] Please send your friends Heart."
															,OnSendHeartComplete, OnSendHeartError);
		GameMaster.Instance.RequestRequestHeart( KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].sno.ToString() ,1 ,OnRequestHeartComplete);
	}
	
	void OnRequestHeartComplete( TorretiaNetManager net ) {
		if( net.isSuccess )
		{
			A.k.asf.OutputText("callRequestHeart : result = Success ");
			// Each successful request adds one social point on the client.
			dataInstance.userSocialPoint ++;
			shopMainSocialPointLabel.text = A.k.asf.userSocialPoint.ToString();
			requestHeartSPLabel.text = dataInstance.userSocialPoint.ToString();
			
			// The cooldown ends at the current GetCurrentTime() time plus the span requestHeartInterval. It is saved with ES2
			// under a key built from both users' sno, so it applies to this pair only.
			KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].requestHeartTimeTick = A.k.asf.GetCurrentTime().Ticks + dataInstance.requestHeartInterval.Ticks;
			ES2.Save(KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].requestHeartTimeTick, A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+A.k.asf.requestHeartKey+KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].sno);
			if (Debug.isDebugBuild) {
				Debug.Log("============================ requestTick : " + KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].sno+" - "+KakaoFriends.Instance.requestHeartFriends[ tempSendIndex ].requestHeartTimeTick);
			}
			
			// Removing the friend shifts later rows down by one, so tempSendIndex now points at
			// another friend, or past the end, until a row is chosen again. RequestHeartPanel then
			// rebuilds the list.
			KakaoFriends.Instance.requestHeartFriends.RemoveAt(tempSendIndex);
			RequestHeartPanel();


		}
		else
		{
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode );
		}
	}


	#endregion RequestHeart
	
	
	
	
	
	// ====================================================================================================================
	#region Gacha
	void SetGachaView() {
		if (Debug.isDebugBuild) {
			Debug.Log("================================ SP inGacha : " + A.k.asf.userSocialPoint.ToString() );
		} 
		// The social point label is drawn before CheckGachaTime sets the free state of both
		// buttons.
		shopGachaView.socialPointLabel.text = A.k.asf.userSocialPoint.ToString();
		CheckGachaTime();
		for (int i=0; i<shopGachaView.bottomItemCountLabel.Length; i++) {
			// The bottom row of gacha labels shows items 4 and up of itemStock, so labels[i] is itemStock[i+4].
			int itemCount = dataInstance.itemStock[i+4];
			shopGachaView.bottomItemCountLabel[i].text = (itemCount==0?string.Empty:itemCount.ToString());
			shopGachaView.bottomItemSprite[i].color = (itemCount==0?noCountColor:Color.white);
		}
		
		// gachaSalePercent[0] is the social gacha sale and [1] the coin gacha sale. The same
		// formula is repeated in ClickSocialGachaBtn and ClickCoinGachaBtn, so the shown price
		// matches the charged price only while both copies agree.
		if (dataInstance.gachaSalePercent[0] > 0) {
			shopGachaView.socialGachaNormalLabel.gameObject.SetActive(false);
			// Sale price uses integer percent math. With price 1000 and gachaSalePercent[0] = 15, the discount
			// 15000/100 = 150 gives 850; the division truncates, so 999 at 15% gives 999 - 149 =
			// 850.
			int finalPrice = socialGachaPrice - ((socialGachaPrice * dataInstance.gachaSalePercent[0]) / 100);
			shopGachaView.socialGachaSalePriceLabel.text = finalPrice.ToString("n0");
			shopGachaView.socialGachaOrigPriceLabel.text = socialGachaPrice.ToString("n0");
			
			shopGachaView.socialGachaSaleGo.SetActive(true);			
			// gachaFPrice (social) and gachaCPrice (coin) pass the final price to PlayMaker. Both
			// branches set them, so no value from an earlier sale is left behind.
			PlayMakerGlobals.Instance.Variables.GetFsmInt("gachaFPrice").Value = finalPrice;
		} else {
			shopGachaView.socialGachaNormalLabel.text = socialGachaPrice.ToString("n0");
			shopGachaView.socialGachaNormalLabel.gameObject.SetActive(true);
			
			shopGachaView.socialGachaSaleGo.SetActive(false);
			PlayMakerGlobals.Instance.Variables.GetFsmInt("gachaFPrice").Value = socialGachaPrice;
		}
		
		if (dataInstance.gachaSalePercent[1] > 0) {
			shopGachaView.coinGachaNormalLabel.gameObject.SetActive(false);

			// Example: coinGachaPrice 2000 at 10% gives 2000 - 200 = 1800.
			int finalPrice = coinGachaPrice - ((coinGachaPrice * dataInstance.gachaSalePercent[1]) / 100);
			shopGachaView.coinGachaSalePriceLabel.text = finalPrice.ToString("n0");
			shopGachaView.coinGachaOrigPriceLabel.text = coinGachaPrice.ToString("n0");
			
			shopGachaView.coinGachaSaleGo.SetActive(true);			
			PlayMakerGlobals.Instance.Variables.GetFsmInt("gachaCPrice").Value = finalPrice;
		} else {
			shopGachaView.coinGachaNormalLabel.text = coinGachaPrice.ToString("n0");
			shopGachaView.coinGachaNormalLabel.gameObject.SetActive(true);
			
			shopGachaView.coinGachaSaleGo.SetActive(false);
			PlayMakerGlobals.Instance.Variables.GetFsmInt("gachaCPrice").Value = coinGachaPrice;
		}
	}
	
	public void CoinGachaComplete() {
		// The argument 1 marks a coin draw, matching gachaSalePercent[1]; SocialGachaComplete
		// passes 0. The drawn name comes from the PlayMaker global gachaItemName, so that global
		// must be set before either method runs.
		CheckDrawAchieve(1);
		tempGachaName = PlayMakerGlobals.Instance.Variables.GetFsmString("gachaItemName").Value;
		CheckGachaList();
	}
	public void SocialGachaComplete() {
		CheckDrawAchieve(0);
		tempGachaName = PlayMakerGlobals.Instance.Variables.GetFsmString("gachaItemName").Value;
		CheckGachaList();
	}
	
	void CheckGachaTime() {
		// A draw is free once GetCurrentTime() reaches the stored time (nextCoinGachaTime for coin, nextSocialGachaTime for social); the
		// difference is zero or more exactly at or after that time.
		if ((A.k.asf.GetCurrentTime() - A.k.asf.nextCoinGachaTime).Ticks >= 0 ) {
			shopGachaView.ChangeCoinGachaBtn(true);
			// This fixed label is the free state's display; the countdown is not drawn while free,
			// because SetGachaCoinCount returns early.
			shopGachaView.coinGachaTimeLabel.text = "0: "+" 0";
		} else
			shopGachaView.ChangeCoinGachaBtn(false);
		if ((A.k.asf.GetCurrentTime() - A.k.asf.nextSocialGachaTime).Ticks >= 0 ) {
			shopGachaView.ChangeSocialGachaBtn(true);
			shopGachaView.socialGachaTimeLabel.text = "0: "+" 0";
		} else {
			shopGachaView.ChangeSocialGachaBtn(false);
		}
	}
	
	/// <summary>
	/// Refreshes both countdown labels; each half returns at once when its free button is active.
	/// </summary>
	void SetGachaCountAll() {
		SetGachaCoinCount();
		SetGachaSocialCount();
	}
	
	void SetGachaCoinCount() {
		if (shopGachaView.coinGachaBtnFree.activeSelf)
			return;
		// The whole wait is shown, in hours, minutes and seconds. Once the remaining ticks turn
		// negative the free state is rechecked.
		System.TimeSpan loTime = A.k.asf.nextCoinGachaTime - A.k.asf.GetCurrentTime();
		// Example: 1 hour 5 minutes 7 seconds left shows "1 : 05 : 07", and 26 hours left shows
		// "26 : 00 : 00", because TotalHours does not wrap at 24.
		shopGachaView.coinGachaTimeLabel.text = ((int)loTime.TotalHours).ToString()+" : "+loTime.Minutes.ToString("00")+" : "+(loTime.Seconds<10? "0"+loTime.Seconds.ToString() : loTime.Seconds.ToString() );
		// Once the wait has passed, CheckGachaTime switches the button to free, and later calls
		// stop at the activeSelf test.
		if (loTime.Ticks < 0) {
			CheckGachaTime();
		}
	}
	
	void SetGachaSocialCount() {
		if (shopGachaView.socialGachaBtnFree.activeSelf)
			return;
		System.TimeSpan lqTime = A.k.asf.nextSocialGachaTime - A.k.asf.GetCurrentTime();
		// Uses the same layout and the same recheck as the coin countdown.
		shopGachaView.socialGachaTimeLabel.text = ((int)lqTime.TotalHours).ToString()+" : "+lqTime.Minutes.ToString("00")+" : "+(lqTime.Seconds<10? "0"+lqTime.Seconds.ToString() : lqTime.Seconds.ToString() );
		if (lqTime.Ticks < 0) {
			CheckGachaTime();
		}
	}
	
	void CheckGachaList() {
		if (Debug.isDebugBuild) {
			Debug.Log("============================= : " + tempGachaName );
		}
		// The name is split on underscores, and the first letter of the first part picks the
		// branch: P for currency, i for item, c for character or costume. Any other letter grants
		// nothing.
		string[] gachaName = tempGachaName.Split('_');
		string type = gachaName[0].Substring(0,1);
		if (type == "P") {
			// For P, the digits after the letter pick the currency. The amount is read from the
			// second part after a fixed-length prefix: 5 characters for heart, 4 for coin, 3 for
			// jewel and 6 for social point.
			int kindNum = int.Parse(gachaName[0].Substring(1));
			switch (kindNum) {
			case 0 :
				kindNum = int.Parse(gachaName[1].Substring(5));
				dataInstance.userHeart += kindNum;
				// Each reward kind here passes its own first RequestReward argument: 2 heart, 3
				// coin, 1 jewel, 7 social point, 4 item, 5 character, 6 costume. Every call passes
				// 5 as the second argument.
				GameMaster.Instance.RequestReward(2, 5, string.Empty, kindNum);
				tempGachaBonusMent = kindNum.ToString()+" Heart.";
				break;
			case 1 :
				// Example: under P1, a second part of four letters followed by 300 adds 300 coin
				// and reports 300 to the server.
				kindNum = int.Parse(gachaName[1].Substring(4));
				A.k.asf.userCoin += kindNum;
				GameMaster.Instance.RequestReward(3, 5, string.Empty, kindNum);
				tempGachaBonusMent = kindNum.ToString()+" Coin.";
				break;
			case 2 :
				kindNum = int.Parse(gachaName[1].Substring(3));
				A.k.asf.userJewel += kindNum;
				GameMaster.Instance.RequestReward(1, 5, string.Empty, kindNum);
				tempGachaBonusMent = kindNum.ToString()+" Jewel.";
				break;
			case 3 :
				kindNum = int.Parse(gachaName[1].Substring(6));
				A.k.asf.userSocialPoint += kindNum;
				GameMaster.Instance.RequestReward(7, 5, string.Empty, kindNum);
				tempGachaBonusMent = kindNum.ToString()+" SocialPoint.";
				break;
			}
			
		} else if (type == "i") {
			// items
			int index = int.Parse(gachaName[0].Substring(1));
			// An item draw needs at least three parts. A third part of Normal gives one item;
			// anything else gives three.
			if (gachaName[2] == "Normal") {
				dataInstance.itemStock[index]++;
				GameMaster.Instance.RequestReward(4, 5, gachaName[0], 1);
			}
			else {
				dataInstance.itemStock[index] += 3;
				GameMaster.Instance.RequestReward(4, 5, gachaName[0], 3);
			}
			
			// Both the item shop label and the gacha bottom row are redrawn, the same way as in
			// SetGachaView.
			shopItemView.itemStackLabel[index].text = dataInstance.itemStock[index].ToString();
			for (int i=0; i<shopGachaView.bottomItemCountLabel.Length; i++) {
				int itemCount = dataInstance.itemStock[i+4];
				shopGachaView.bottomItemCountLabel[i].text = (itemCount==0?string.Empty:itemCount.ToString());
				shopGachaView.bottomItemSprite[i].color = (itemCount==0?noCountColor:Color.white);
			}
		} else if (type == "c") {
			//costume
			int index = int.Parse(gachaName[0].Substring(1,2));
			// Unlike the invite path, the slot here is everything from char 3 on, and "0" means
			// the character itself. An owned character or costume is not granted again and nothing
			// is reported.
			if (gachaName[0].Substring(3) == "0") {
				if (dataInstance.charLevel[dataInstance.charCodeArray[index]] <= 0) {
					dataInstance.charLevel[dataInstance.charCodeArray[index]] = 1;
					GameMaster.Instance.RequestReward(5, 5, gachaName[0], 1);
					CheckCharAchieve(dataInstance.charColorGroup[dataInstance.charCodeArray[index]]);
					CreateCostumeCharExtraOne(dataInstance.charCodeArray[index]);
				}
			} else {
				if (dataInstance.costumeOwned[dataInstance.charCodeArray[index],int.Parse(gachaName[0].Substring(3))] <= 0) {
					dataInstance.costumeOwned[dataInstance.charCodeArray[index],int.Parse(gachaName[0].Substring(3))] = 1;
					GameMaster.Instance.RequestReward(6, 5, gachaName[0], 1);
					CheckCostumeAchieve(int.Parse(gachaName[0].Substring(3)));
				}
			}
		}	
	}
	
	void RefreshGacha() {
		// Sends the REFRESH event to both gacha PlayMaker FSMs.
		shopGachaView.coinGachaArrayPlayMaker.Fsm.Event("REFRESH");
		shopGachaView.socialGachaArrayPlayMaker.Fsm.Event("REFRESH");
	}
	
	public void ClickCoinGachaRefreshBtn() {
		if (shopGachaView.coinGachaBtnFree.activeSelf) {
			// A free refresh starts the next wait (coinGachaInterval for coin, socialGachaInterval for social) and saves its end
			// tick per user, so the timer outlasts a restart.
			shopGachaView.ChangeCoinGachaBtn(false);
			A.k.asf.nextCoinGachaTime = A.k.asf.GetCurrentTime() + A.k.asf.coinGachaInterval;
			
			// The key is saveKeyPrefix plus the user's sno plus coinGachaTime, so each user keeps
			// a separate timer.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(dataInstance.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"coinGachaTime", A.k.asf.nextCoinGachaTime.Ticks.ToString());
		} else {
			if (A.k.asf.userJewel > 0) {
				if(A.k.asf.loginUserType == eLoginUserType.Server) {	// isServerSavable
					// A paid refresh needs at least one jewel and a server login; the jewel is
					// taken in the callback once the server has taken it.
					GameMaster.Instance.RequestBuyGachaRefresh(0, 1, onCoinGachaRefresh);
				}
			}
		}
	}

	void onCoinGachaRefresh(TorretiaNetManager net) {
		// SetTopbarPanel sits outside the if, so the top bar is redrawn whether or not the request
		// succeeded; the jewel is taken only on success.
		if (net.isSuccess) A.k.asf.userJewel--; SetTopbarPanel();
	}
	
	public void ClickSocialGachaRefreshBtn() {
		if (shopGachaView.socialGachaBtnFree.activeSelf) {
			shopGachaView.ChangeSocialGachaBtn(false);
			A.k.asf.nextSocialGachaTime = A.k.asf.GetCurrentTime() + A.k.asf.socialGachaInterval;
			// Same pattern as the coin refresh, saved under socialGachaTime.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(dataInstance.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"socialGachaTime", A.k.asf.nextSocialGachaTime.Ticks.ToString());
		} else {
			if (A.k.asf.userJewel > 0) {
				if(A.k.asf.loginUserType == eLoginUserType.Server) {	// isServerSavable
					GameMaster.Instance.RequestBuyGachaRefresh(0, 1, onSocialGachaRefresh);
				}
			}
		}
	}

	void onSocialGachaRefresh(TorretiaNetManager net) {
		if (net.isSuccess) A.k.asf.userJewel--; SetTopbarPanel();
	}
	
	public void ClickCloseGachaBtn() {
		// When the gacha was opened from character select, closing it records the gacha as the
		// previous view and returns to character change instead of the shop.
		if (prevState == ViewState.SHOP_SELECT_CHAR) {
			prevState = ViewState.SHOP_GACHA;
			ClickChangeCharBtn();
		} else {
			SetHeartCount();
			// endStateBeforeGacha holds the shop tab saved before the gacha opened, with -1
			// meaning none. It is restored once and then cleared.
			if (endStateBeforeGacha >= 0) {
				shopEndState = endStateBeforeGacha;
				endStateBeforeGacha = -1;
				if (Debug.isDebugBuild) {
					Debug.Log("======================== click CloseGachaBtn");
				} 
				SetShopItemView(false);
			}
		}
	}
	
	public void ClickCoinGachaBtn() {
		if (dataInstance.gachaSalePercent[1] > 0) {
			tempSaleGachaPrice = coinGachaPrice - ((coinGachaPrice * dataInstance.gachaSalePercent[1]) / 100);
		} else {
			tempSaleGachaPrice = coinGachaPrice;
		}
		
		// If there is too little coin, or the login type is not Server, the click ends with no
		// request and no message.
		if (A.k.asf.userCoin < tempSaleGachaPrice)
			return;
		if(A.k.asf.loginUserType == eLoginUserType.Server) {	// isServerSavable		
			GameMaster.Instance.RequestBuyCoinGacha(tempSaleGachaPrice, onCoinGacha);
		}
	}
	void onCoinGacha(TorretiaNetManager net) {
		if (net.isSuccess) {
			// The charge uses whatever tempSaleGachaPrice holds when the callback runs, and the
			// coin and social paths share that field.
			A.k.asf.userCoin -= tempSaleGachaPrice;
			SetTopbarPanel();
		}
	}
	
	public void ClickSocialGachaBtn() {
		if (dataInstance.gachaSalePercent[0] > 0) {
			tempSaleGachaPrice = socialGachaPrice - ((socialGachaPrice * dataInstance.gachaSalePercent[0]) / 100);
		} else {
			tempSaleGachaPrice = socialGachaPrice;
		}
		if (Debug.isDebugBuild) {
			Debug.Log("============================ input sp : " + tempSaleGachaPrice.ToString() );
		} 
		if (A.k.asf.userSocialPoint < tempSaleGachaPrice)
			return;
		if(A.k.asf.loginUserType == eLoginUserType.Server) {	// isServerSavable			
			GameMaster.Instance.RequestBuySocialGacha(tempSaleGachaPrice, onSocialGacha);
		}
	}
	void onSocialGacha(TorretiaNetManager net) {
		if (net.isSuccess) {
			if (Debug.isDebugBuild) {
				Debug.Log("============================ output sp : " + tempSaleGachaPrice.ToString() );
			} 
			A.k.asf.userSocialPoint -= tempSaleGachaPrice;
			// A social draw redraws the whole gacha view, prices and timers included, while a coin
			// draw only redraws the top bar.
			SetGachaView();
		}
	}
	
	public void ClickGachaOK() {
		// Redraws the balances after the result popup is closed.
		SetTopbarPanel();
		shopGachaView.socialPointLabel.text = A.k.asf.userSocialPoint.ToString();
	}
	#endregion Gacha
	
	
	
	// ====================================================================================================================
	#region Character
	void SetShopCharView() {
		// Every per-character array is indexed by the same i, so each needs at least
		// charCostume.Length entries.
		for (int i=0; i<dataInstance.charCostume.Length; i++) {
			int costumeIndex = dataInstance.charCostume[i];
			// The sprite name is the character name followed by its costume index; for example,
			// costume 2 appends 2.
			shopCharView.charReadySprite[i].spriteName = dataInstance.charName[i]+costumeIndex.ToString();
			shopCharView.charReadySprite[i].MakePixelPerfect();
			
			// charLevel is the character level, and 0 means not owned. The banner is yellow for levels
			// 1-3, blue for 4-7, and red for 8 and up.
			if (A.k.asf.charLevel[i] > 0) {
				shopCharView.charLvLabel[i].text = "Lv."+A.k.asf.charLevel[i].ToString();
				shopCharView.charLvLabel[i].transform.parent.gameObject.SetActive(true);
				// Example: level 5 is not below 4 but is below 8, so it gets the blue banner.
				if (A.k.asf.charLevel[i] < 4)
					shopCharView.charLvBannerSprite[i].spriteName = "Lv_Banner_Yellow";
				else if (A.k.asf.charLevel[i] < 8)
					shopCharView.charLvBannerSprite[i].spriteName = "Lv_Banner_Blue";
				else
					shopCharView.charLvBannerSprite[i].spriteName = "Lv_Banner_Red";
				shopCharView.charReadySprite[i].color = shopCharView.showCharSprite;
				// Lock objects are cleared only for indexes 7 and up; lower indexes are not
				// touched here.
				if (i > 6) {
					shopCharView.charLockGo[i].SetActive(false);
				}
				shopCharView.charGo[i].SetActive(true);
			}
			else {
				
				// charHideState 2 hides an unowned character completely; any other unowned character is shown
				// greyed out.
				if (dataInstance.charHideState[i] ==2) {
					shopCharView.charGo[i].SetActive(false);
				} else {
					shopCharView.charLvLabel[i].transform.parent.gameObject.SetActive(false);
					shopCharView.charReadySprite[i].color = shopCharView.hideCharSprite;
				}
			}
		}
		
		// repositionNow asks the grid to lay out its children again after some were activated or
		// deactivated above.
		shopCharView.charGrid.repositionNow = true;
	}
	
	void RefreshShopCharView() {
		// Turning the grid object off and on within one call runs its components' OnDisable and
		// OnEnable.
		shopCharView.charGrid.gameObject.SetActive(false);
		shopCharView.charGrid.gameObject.SetActive(true);
		
	}
	
	public void ClickCloseShopCharView() {
		// Mirrors ClickCloseGachaBtn: from character select it returns there with SHOP_CHAR as the
		// previous view; otherwise it redraws hearts and the ranking.
		if (prevState == ViewState.SHOP_SELECT_CHAR) {
			prevState = ViewState.SHOP_CHAR;
			ClickChangeCharBtn();
		} else {
			SetHeartCount();
			CreateRankInfoWithKakao(true);
		}
	}
	
	public void ClickShopCharTap() {
		if (Debug.isDebugBuild) {
			Debug.Log("Click Char Tap 1");
		}
		// Opening the tab always selects index 0 before drawing the grid.
		viewState = ViewState.SHOP_CHAR;
		ClickShopCharTotoBtn();
		SetShopCharView();
	}
	
	public void ClickShopCharTotoBtn() {
		// Each button sets shopEndState to a fixed character index and redraws the description.
		// The indexes do not follow the order of the methods; for example, Popo is 3 and Mumu is
		// 1.
		shopEndState = 0;
		SetShopCharDescValue();
	}
	public void ClickShopCharPopoBtn() {
		shopEndState = 3;
		SetShopCharDescValue();
	}
	
	public void ClickShopCharMumuBtn() {
		shopEndState = 1;
		SetShopCharDescValue();
	}
	public void ClickShopCharDuduBtn() {
		shopEndState = 4;
		SetShopCharDescValue();
	}
	
	public void ClickShopCharLuluBtn() {
		shopEndState = 2;
		SetShopCharDescValue();
	}
	public void ClickShopCharKikiBtn() {
		shopEndState = 5;
		SetShopCharDescValue();
	}
	public void ClickShopCharPepeBtn() {
		shopEndState = 6;
		SetShopCharDescValue();
	}
	public void ClickShopCharLeonBtn() {
		shopEndState = 7;
		SetShopCharDescValue();
	}
	public void ClickShopCharKyukyuBtn() {
		shopEndState = 8;
		SetShopCharDescValue();
	}
	public void ClickShopCharWoopaBtn() {
		shopEndState = 9;
		SetShopCharDescValue();
	}
	public void ClickShopCharFooingBtn() {
		shopEndState = 10;
		SetShopCharDescValue();
	}
	public void ClickShopCharFoofooBtn() {
		shopEndState = 11;
		SetShopCharDescValue();
	}
	public void ClickShopCharMeleoBtn() {
		shopEndState = 12;
		SetShopCharDescValue();
	}
	public void ClickShopCharShushuBtn() {
		shopEndState = 13;
		SetShopCharDescValue();
	}
	public void ClickShopCharNinaBtn() {
		shopEndState = 14;
		SetShopCharDescValue();
	}
	public void ClickShopCharHodiBtn() {
		shopEndState = 15;
		SetShopCharDescValue();
	}
	public void ClickShopCharCocoBtn() {
		shopEndState = 16;
		SetShopCharDescValue();
	}
	public void ClickShopCharDelphyBtn() {
		shopEndState = 17;
		SetShopCharDescValue();
	}
	public void ClickShopCharHidenJewelBtn() {
		// Indexes 18 and 19 come after the character buttons' 0 to 17.
		shopEndState = 18;
		SetShopCharDescValue();
	}
	public void ClickShopCharHidenCoinBtn() {
		shopEndState = 19;
		SetShopCharDescValue();
	}
	#endregion Character

}
