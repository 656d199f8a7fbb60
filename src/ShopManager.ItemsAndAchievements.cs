/*
 * Runs the pre-run item shop, the achievement list and the friend-invite panel of ShopManager. On
 * the item side, shopEndState holds the selected slot (0 to 9, or 10 and above for none) and
 * mItemEquip holds each slot's equip state. A tap first selects an item, and a second tap on the
 * same item toggles its equip request. SetShopItemView settles each request by taking stock,
 * granting it free during the tutorial, or charging coins locally. RestoreShopItem refunds on
 * close, and ClickGameStartBtn reports the heart, stock and coins to the server. Achievement
 * progress is advanced by the Check methods and persisted by SaveAchieveState; rewards and invites
 * pass the pending row through tempSendIndex and tempSlotRank to their network callbacks.
 */
using UnityEngine;
using System.Collections;
using static HSPCore;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Sets up the item view on entry: picks the first selection, runs a full equip pass over every
	/// slot, then fills the five character slots and the speed-mode toggles.
	/// </summary>
	public void SetShopItemValue()
	{
		// A shopEndState of 10 counts as nothing selected, so Set_DescItemTap leaves the
		// description panel untouched after the full pass.
		if(dataInstance.mPanelShopNum == 0)
		{
			shopEndState = 10;	
		}
		else
		{
			shopEndState = 0;	
		}
		SetShopItemView(true);
		SetTopbarPanel();
		
		for(int i=0; i<5; i++){
			// Slot i shows the character at charStartNum[i]: its name with the equipped costume
			// appended, and its current level.
			int level = dataInstance.charLevel[dataInstance.charStartNum[i]];
			
			shopItemView.startNewSprite[i].spriteName = dataInstance.charName[dataInstance.charStartNum[i]] + dataInstance.charCostume[dataInstance.charStartNum[i]].ToString();
			shopItemView.startNewSprite[i].MakePixelPerfect();
			shopItemView.startNewLvLabel[i].text = "Lv. " + level;
		}
		
		

		// Below FAST_STAGE the fast toggle is replaced by its lock and slow mode is forced on,
		// whatever m_Mode holds.
		if( dataInstance.userLevel < dataInstance.FAST_STAGE)
		{
			shopItemView.fastInBtnGo.SetActive(false);
			shopItemView.fastLockBtnGo.SetActive(true);
			shopItemView.slowModeBtnCbox.value = true;
			shopItemView.fastModeBtnCbox.value = false;
		}
		else
		{
			shopItemView.fastLockBtnGo.SetActive(false);
			
			// An m_Mode other than 1 or 2 leaves both checkboxes as they were.
			if(dataInstance.m_Mode == 1)
			{
				shopItemView.slowModeBtnCbox.value = true;
				shopItemView.fastModeBtnCbox.value = false;
			}
			else if(dataInstance.m_Mode == 2)
			{
				shopItemView.slowModeBtnCbox.value = false;
				shopItemView.fastModeBtnCbox.value = true;
			}
			
			
			// This fires only at exactly FAST_STAGE while mPanelShopNum is below 5. Raising it to
			// 5 keeps this tutorial panel from opening again.
			if( (dataInstance.userLevel == dataInstance.FAST_STAGE) && (dataInstance.mPanelShopNum < 5) )
			{
				dataInstance.mPanelShopNum = 5;
				PlayMakerGlobals.Instance.Variables.GetFsmBool("isTuto").Value = true;
				tutoPanelGo[1].SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// With all set to true every slot is settled; with false only the slot at shopEndState is, and
	/// the other slots keep their flags and charges. In both cases every stack label is redrawn and
	/// the description is refreshed.
	/// </summary>
	private void SetShopItemView(bool all)
	{
		// Only coins charged in this pass are summed here. The total is taken from userCoin once,
		// at the end of the method.
		equipTotalCoin = 0;
		for(int i=0; i < shopItemView.itemStackLabel.Length; i++)
		{
			if( all == false && i != shopEndState)
				continue;
			
			// itemStackLabel may have more slots than itemStock has entries, and this guard stops the
			// equip pass at the end of itemStock.
			if(i >= dataInstance.itemStock.Length)
				break;

			// A value above zero is an equip request. This pass settles it as 1 (free or from
			// stock), as 2 (paid in coins), or clears it to 0.
			if(dataInstance.mItemEquip[i] > 0)
			{
				// During the tutorial, slots 0 to 3 are equipped without taking stock or coins.
				if(dataInstance.m_tutoDefault && (dataInstance.userLevel < dataInstance.m_tutoStage) && i <= 3) // 장비
				{
					shopItemView.itemEquipGo[i].SetActive(true);
					dataInstance.mItemEquip[i] = 1;
				}
				else if(dataInstance.itemStock[i] > 0)
				{
					shopItemView.itemEquipGo[i].SetActive(true);
					// The stock unit is taken here, not when the button sets the flag.
					// RestoreShopItem or the unequip branch of ClickShopItemBuyBtn gives it back.
					dataInstance.itemStock[i]--;
					dataInstance.mItemEquip[i] = 1;
				}
				else if(i <= 3)
				{
					if(dataInstance.itemSalePercent[i] > 0)
					{
						// The sale price uses integer math. For example, a price of 999 at 15%
						// gives 999 - 14985/100 = 999 - 149 = 850.
						equipTotalCoin += dataInstance.mPrice[i] - (dataInstance.mPrice[i] * dataInstance.itemSalePercent[i] / 100);
					}
					else
					{
						equipTotalCoin += dataInstance.mPrice[i];
					}
					
					// userCoin is not lowered until the end, so this check subtracts everything
					// charged earlier in the same pass. With 1500 coins and two items at 1000, the
					// first item fits and the second one fails.
					if((dataInstance.userCoin - equipTotalCoin) >= 0)
					{
						shopItemView.itemEquipGo[i].SetActive(true);
						dataInstance.mItemEquip[i] = 2;
					}
					else
					{
						shopItemView.noCoinPopupGo.SetActive(true);
						
						if( dataInstance.itemSalePercent[i] > 0)
						{
							// The failed item's cost is taken back out of the sum, so only the
							// items that fit are charged.
							equipTotalCoin -= dataInstance.mPrice[i] - (dataInstance.mPrice[i] * dataInstance.itemSalePercent[i] / 100);
						}
						else
						{
							equipTotalCoin -= dataInstance.mPrice[i];
						}
						
						shopItemView.itemEquipGo[i].SetActive(false);
						dataInstance.mItemEquip[i] = 0;
					}
				}
				else
				{
					// Slots above 3 have no coin path, so without stock the request is dropped.
					shopItemView.itemEquipGo[i].SetActive(false);
					dataInstance.mItemEquip[i] = 0;
				}
			}
			else
			{
				shopItemView.itemEquipGo[i].SetActive(false);
			}
		}
		
		// Unlike the first loop, this one has no itemStock.Length guard, so itemStock must be at least as
		// long as itemStackLabel.
		for(int i=0; i < shopItemView.itemStackLabel.Length; i++)
		{
				if(dataInstance.itemStock[i] > 0)
				{
					shopItemView.itemStackLabel[i].text = dataInstance.itemStock[i].ToString();
					shopItemView.itemStackLabel[i].gameObject.SetActive(true);
				}
				else
				{
					shopItemView.itemStackLabel[i].gameObject.SetActive(false);
				}
		}
		
		// The grid is repositioned because stack labels may have just been shown or hidden.
		shopItemView.itemGrid.Reposition();
		
		// Coins leave userCoin here and not at game start. ClickGameStartBtn only tells the server
		// the matching sum.
		dataInstance.userCoin -= equipTotalCoin;
		
		// The description is refreshed last so it matches the flags settled above.
		Set_DescItemTap();
	}
	
	/// <summary>
	/// Rebuilds the name, the effect text and the action buttons of the selected item. It checks
	/// the cases in the same order SetShopItemView settles them: equipped, tutorial-free, in stock,
	/// then bought.
	/// </summary>
	void Set_DescItemTap()
	{
		// 10 means nothing is selected, and 21 is set by ClickChangeCharBtn. Neither of them
		// indexes the item tables.
		if(shopEndState >= 10)
			return;
		
		// englishFont picks between two text tables, and both are indexed by slot.
		shopItemView.itemNameLabel.text = englishFont == false ? itemNameMent[shopEndState] : itemNameMentEng[shopEndState];
		shopItemView.itemEffectDescLabel.text = englishFont == false ? itemEffectMent[shopEndState] : itemEffectMentEng[shopEndState];
		
		// Once an item is equipped, only the release button is shown, however it was paid for.
		if( dataInstance.mItemEquip[shopEndState] > 0)
		{
			shopItemView.itemReleaseGo.SetActive(true);
			shopItemView.itemDrawGo.SetActive(false);
			shopItemView.itemGachaLevelLockGo.SetActive(false);
			shopItemView.itemEquipFreeGo.SetActive(false);
			shopItemView.itemEquipCoinGo.SetActive(false);
			shopItemView.itemPriceBuyBtnLabel.gameObject.SetActive(false);
			shopItemView.btnSaleGo.SetActive(false);
		}
		else
		{
			shopItemView.itemReleaseGo.SetActive(false);
			
			if(dataInstance.m_tutoDefault && (dataInstance.userLevel < dataInstance.m_tutoStage) && shopEndState <= 3) // 장비
			{
				shopItemView.itemDrawGo.SetActive(false);
				shopItemView.itemGachaLevelLockGo.SetActive(false);
				shopItemView.btnSaleGo.SetActive(false);
				shopItemView.itemEquipCoinGo.SetActive(true);
				shopItemView.itemPriceBuyBtnLabel.text = "Free";
				shopItemView.itemPriceBuyBtnLabel.gameObject.SetActive(true);
				shopItemView.itemEquipFreeGo.SetActive(false);
			}
			else if(dataInstance.itemStock[shopEndState] > 0)// 소지중
			{
				shopItemView.itemDrawGo.SetActive(false);
				shopItemView.itemGachaLevelLockGo.SetActive(false);
				shopItemView.itemEquipFreeGo.SetActive(true);
				shopItemView.itemEquipCoinGo.SetActive(false);
				shopItemView.itemPriceBuyBtnLabel.gameObject.SetActive(false);
				shopItemView.btnSaleGo.SetActive(false);
			}
			else
			{
				shopItemView.itemEquipFreeGo.SetActive(false);
				
				// Items above 3 cannot be bought with coins. They show the draw button once
				// GACHA_OPEN_STAGE is reached, and the level lock before that.
				if(shopEndState > 3) // 뽑기
				{
					if(dataInstance.userLevel >= dataInstance.GACHA_OPEN_STAGE )
					{
						shopItemView.itemDrawGo.SetActive(true);
						shopItemView.itemGachaLevelLockGo.SetActive(false);
					}
					else
					{
						shopItemView.itemDrawGo.SetActive(false);
						shopItemView.itemGachaLevelLockGo.SetActive(true);
					}
					shopItemView.itemEquipCoinGo.SetActive(false);
					shopItemView.itemPriceBuyBtnLabel.gameObject.SetActive(false);
					shopItemView.btnSaleGo.SetActive(false);
				}
				else
				{
					shopItemView.itemDrawGo.SetActive(false);
					shopItemView.itemGachaLevelLockGo.SetActive(false);
					
					shopItemView.itemPriceBuyBtnLabel.gameObject.SetActive(true);
					
					if(Debug.isDebugBuild)
						Debug.Log("============================ sale item : " + dataInstance.itemSalePercent[shopEndState]);
					if(dataInstance.itemSalePercent[shopEndState] > 0)
					{
						// With a sale active, btnSalePriceLabel shows the list price and the buy
						// label shows the discounted price. priceUnitMark is chosen by the item's
						// mPurType.
						shopItemView.btnSalePriceLabel.text = priceUnitMark[dataInstance.mPurType[shopEndState]] + dataInstance.mPrice[shopEndState].ToString("n0");
						
						int salePrice = dataInstance.mPrice[shopEndState] - (dataInstance.mPrice[shopEndState] * dataInstance.itemSalePercent[shopEndState] / 100);

						shopItemView.itemPriceBuyBtnLabel.text = priceUnitMark[dataInstance.mPurType[shopEndState]] + salePrice.ToString("n0");
						shopItemView.btnSaleGo.SetActive(true);
						shopItemView.itemEquipCoinGo.SetActive(false);
					}
					else
					{
						shopItemView.itemPriceBuyBtnLabel.text = priceUnitMark[dataInstance.mPurType[shopEndState]] + dataInstance.mPrice[shopEndState].ToString("n0");
						shopItemView.btnSaleGo.SetActive(false);
						shopItemView.itemEquipCoinGo.SetActive(true);
					}
						
				}
			}
		}
	}


	
	public void ClickGachaPopupOKBtn()
	{
		// The item view and the selection are remembered so the draw view can come back to them.
		prevState = ViewState.SHOP_ITEM;
		endStateBeforeGacha = shopEndState;
		
		SetGachaView();
	}	
	
	public void ClickGachaPopupCancelBtn()
	{
		// -1 means no selection is waiting to be restored.
		endStateBeforeGacha = -1;
	}
	
	/// <summary>
	/// Toggles the selected item. Unequipping refunds the way the item was paid, and equipping only
	/// raises a request that SetShopItemView(false) settles.
	/// </summary>
	public void ClickShopItemBuyBtn()
	{
		if(viewState != ViewState.SHOP_ITEM)
			return;
	
		// Refunds follow the settled flag: 1 puts the stock unit back, 2 returns coins, and
		// tutorial-free equips return nothing.
		if(dataInstance.mItemEquip[shopEndState] > 0)
		{
			if(dataInstance.m_tutoDefault && (dataInstance.userLevel < dataInstance.m_tutoStage) && shopEndState <= 3) // 장비
			{
				// 환불아님
			}
			else if(dataInstance.mItemEquip[shopEndState] == 1)
			{
				dataInstance.itemStock[shopEndState]++;
			}
			else if( dataInstance.itemSalePercent[shopEndState] > 0)
			{
				// The refund recomputes the price from the current itemSalePercent, so it matches
				// the charge only if the percentage has not changed since.
				dataInstance.userCoin += dataInstance.mPrice[shopEndState] - (dataInstance.mPrice[shopEndState] * dataInstance.itemSalePercent[shopEndState] / 100);
			}
			else
			{
				dataInstance.userCoin += dataInstance.mPrice[shopEndState];
			}
			
			dataInstance.mItemEquip[shopEndState] = 0;
		}
		else
		{
			// A draw-only item with no stock cannot be equipped. The draw popup is offered once
			// the level allows it, and the early return skips the refresh.
			if(shopEndState > 3 && dataInstance.itemStock[shopEndState] <= 0)
			{
				if(dataInstance.userLevel >= dataInstance.GACHA_OPEN_STAGE )
				{
					shopItemView.drawPopupGo.SetActive(true);
				}
				
				return;
			}
			else
			{
				// For slots 0 to 3 with no stock, this request becomes a coin charge, or fails
				// with the no-coin popup, in the pass that follows.
				dataInstance.mItemEquip[shopEndState] = 1;
			}
		}
		
		SetShopItemView(false);
		SetTopbarPanel();
	}
	
	/// <summary>
	/// Refunds every equipped item except the tutorial-free ones. mItemEquip is left as it is, so
	/// the next full pass in SetShopItemValue takes the same stock or coins again.
	/// </summary>
	public void RestoreShopItem()
	{
		for(int i=0; i < dataInstance.itemName.Length; i++)
		{
			if(dataInstance.m_tutoDefault && (dataInstance.userLevel < dataInstance.m_tutoStage) && i <= 3) // 장비
				continue;
				
			if( dataInstance.mItemEquip[i] > 0)
			{
				if(dataInstance.mItemEquip[i] == 1)
				{
					dataInstance.itemStock[i]++;
				}
				else if( dataInstance.itemSalePercent[i] > 0)
				{
					dataInstance.userCoin += dataInstance.mPrice[i] - (dataInstance.mPrice[i] * dataInstance.itemSalePercent[i] / 100);
				}
				else
				{
					dataInstance.userCoin += dataInstance.mPrice[i];
				}
			}
		}
	}
	
	public void ClickCloseShopItemView()
	{
		// Closing the view refunds everything. Items only stay paid for when a run is started.
		RestoreShopItem();
		SetHeartCount();
		CreateRankInfoWithKakao(true);
	}
	
	
	
	/// <summary>
	/// Spends a heart and reports the equipped items to the server. One special case starts the run
	/// again for free instead.
	/// </summary>
	public void ClickGameStartBtn()
	{
		// d40ColGo and the disabled start button stay that way in both success paths. Only the
		// no-heart path turns them back.
		d40ColGo.SetActive(true);
		
		shopItemStartBtn.enabled = false;
		
		dataInstance.cheatBreakCnt.Clear();
		
		// Under these four conditions, the equips are refunded and the scene loads after one
		// second. No heart is spent and no request is sent.
		if(dataInstance.m_breakState && dataInstance.m_breakDist != 5 && dataInstance.mOutItemTime <= 0 &&
		   dataInstance.userLevel == 1)
		{
			dataInstance.m_itemUseToy = false;
			dataInstance.m_breakDist = 0;
			
			RestoreShopItem();
			
			StartCoroutine( StartGameDelay());
		}
		else
		{
			if(dataInstance.userHeart > 0)
			{
				dataInstance.userHeart--;
				
				// Dropping from 5 to 4 hearts starts the regen timer one heartInterval from now. The
				// timer is saved under a per-user key so it survives a restart.
				if(dataInstance.userHeart == 4)
				{
					dataInstance.nextHeartTime = dataInstance.GetCurrentTime() + dataInstance.heartInterval;
					
					ObscuredPrefs.SetString(dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + "heartTime", dataInstance.nextHeartTime.Ticks.ToString());
				}
				
				SetHeartCount();
				
				if(dataInstance.userHeart <= 4)
				{
						// The effect target counts back from the fifth heart icon. With 3 hearts
						// left, index 4 - 3 = 1 is used, and with more than 4 hearts, index 0 is
						// used.
						PlayMakerGlobals.Instance.Variables.GetFsmGameObject("heartPosGO").Value = shopItemHeartGo[ 4 - (int)dataInstance.userHeart].transform.parent.gameObject;
				}
				else
				{
					PlayMakerGlobals.Instance.Variables.GetFsmGameObject("heartPosGO").Value = shopItemHeartGo[0].transform.parent.gameObject;
				}			
				
				
				shopItemHeartPlayMaker.Fsm.Event("HeartEffect");
			}
			else
			{
				d40ColGo.SetActive(false);
				shopItemView.noHeartPopupGo.SetActive(true);
				
				shopItemStartBtn.enabled = true;
				
				return;
			}
			
			// The heart, the stock taken and the coins paid for the equipped items go to the server;
			// tutorial-free equips cost nothing.
			onUseBuyItem = false;
			// For example, item 4 taken from stock and item 0 paid at 1000 with 10% off produce
			// {"heart":1,"i04":1,"coin":900}.
			int useCoin = 0;
			System.Text.StringBuilder jSon = new System.Text.StringBuilder("{\"heart\":1");
			for(int i=0; i < dataInstance.mItemEquip.Length; i++)
			{
				if(dataInstance.m_tutoDefault && (dataInstance.userLevel < dataInstance.m_tutoStage) && i <= 3)
					continue;
				if(dataInstance.mItemEquip[i] == 1)
					jSon.Append(",\"i" + i.ToString("00") + "\":1");
				else if(dataInstance.mItemEquip[i] == 2)
					useCoin += dataInstance.mPrice[i] - (dataInstance.mPrice[i] * dataInstance.itemSalePercent[i] / 100);
			}
			jSon.Append(",\"coin\":" + useCoin + "}");
			// The callback only records success in onUseBuyItem. Nothing here waits for it.
			GameMaster.Instance.RequestUseBuyItem(jSon.ToString(), delegate(TorretiaNetManager net) { onUseBuyItem = net.isSuccess; });
			
			// User data is saved as soon as the request goes out, before the answer arrives.
			dataInstance.SaveUserInfo();
		}
	}
	
	/// <summary>
	/// Used by the free-restart branch of ClickGameStartBtn.
	/// </summary>
	public IEnumerator StartGameDelay()
	{
		yield return new WaitForSeconds(1.0f);
		
		StartGameInNewPanel();
	}
	
	
	
	/// <summary>
	/// Skips the scene load while a network error is showing, and waits while the loading overlay
	/// is.
	/// </summary>
	public void StartGameInNewPanel()
	{
		if(networkErrorPopupGo.activeSelf)
			return;
		if(d55LoadingFogGo.activeSelf) {
			StartCoroutine(StartGameAfterLoading());
			return;
		}
		
		if(Debug.isDebugBuild)
			Debug.Log("============================ start Maingame");
		
		Application.LoadLevel("MainGame");
	}

	/// <summary>
	/// Starts the run once the loading overlay is gone.
	/// </summary>
	private IEnumerator StartGameAfterLoading()
	{
		// This checks once per frame, then goes back through StartGameInNewPanel so the
		// network-error check runs again.
		while(d55LoadingFogGo.activeSelf)
			yield return null;
		StartGameInNewPanel();
	}
	
	public void ClickChangeCharBtn()
	{
		// The item selection is saved before shopEndState is overwritten with 21 for the character
		// screen.
		if(viewState == ViewState.SHOP_ITEM)
			endStateBeforeGacha = shopEndState;
		
		viewState = ViewState.SHOP_SELECT_CHAR;
		shopEndState = 21;
		SetSelectCharValue();

		// The draw and shop entry buttons are swapped for their locks while the user level is
		// below each opening stage.
		if(dataInstance.userLevel < dataInstance.GACHA_OPEN_STAGE )
		{
			shopSeleectView.gachaInBtnGo.SetActive(false);
			shopSeleectView.gachaLockBtnGo.SetActive(true);
		}
		else
		{
			shopSeleectView.gachaInBtnGo.SetActive(true);
			shopSeleectView.gachaLockBtnGo.SetActive(false);
		}
		
		if(dataInstance.userLevel < dataInstance.SHOP_OPEN_STAGE )
		{
			shopSeleectView.shopInBtnGo.SetActive(false);
			shopSeleectView.shopLockBtnGo.SetActive(true);
		}
		else
		{
			shopSeleectView.shopInBtnGo.SetActive(true);
			shopSeleectView.shopLockBtnGo.SetActive(false);
		}
	}
	
	public void Click_SlowBtn()
	{
		// The checkbox calls this on both changes. Only the change to checked is stored, under a
		// per-user key.
		if(shopItemView.slowModeBtnCbox.value == false)
		{
			return;
		}

		dataInstance.m_Mode = 1;
		ObscuredPrefs.SetInt(dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + "ModeSpeed", dataInstance.m_Mode);
	}
	
	public void Click_FastBtn()
	{
		if(shopItemView.fastModeBtnCbox.value == false)
		{
			return;
		}

		dataInstance.m_Mode = 2;
		ObscuredPrefs.SetInt(dataInstance.saveKeyPrefix + KakaoLocalUser.Instance.sno.ToString() + "ModeSpeed", dataInstance.m_Mode);
	}
	
	/// <summary>
	/// Each of the ten item buttons follows this pattern with its own slot: the first tap selects
	/// and describes the item, and a tap on the item already selected toggles its equip.
	/// </summary>
	public void ClickShopItemStartTogether()
	{
		if(shopEndState == 0)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 0;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemFeverPlus()
	{
		if(shopEndState == 1)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 1;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemShield()
	{
		if(shopEndState == 2)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 2;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemSkillPlus()
	{
		if(shopEndState == 3)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 3;
			Set_DescItemTap();
		}
	}
	
	/// <summary>
	/// Slots 4 and above are the draw-only items in ClickShopItemBuyBtn and Set_DescItemTap.
	/// </summary>
	public void ClickShopItemGogoBomb()
	{
		if(shopEndState == 4)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 4;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemWildGogo()
	{
		if(shopEndState == 5)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 5;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemCheckTimeup()
	{
		if(shopEndState == 6)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 6;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemPaintBubble()
	{
		if(shopEndState == 7)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 7;
			Set_DescItemTap();
		}
	}
	
	public void ClickShopItemMorePlay()
	{
		if(shopEndState == 8)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 8;
			Set_DescItemTap();
		}
	}

	public void ClickShopItemPassGogo()
	{
		if(shopEndState == 9)
		{
			ClickShopItemBuyBtn();
		}
		else
		{
			shopEndState = 9;
			Set_DescItemTap();
		}
	}
	
	// ================================================================================================================
	// achieve
	private void SetAchievePanel()
	{
		// With no open achievements the panel is not rebuilt, so any earlier rows stay on screen.
		if(dataInstance.mOpenAchieveList.Count <= 0)
			return;
		
		int achieveCount = dataInstance.mOpenAchieveList.Count;
		
		if(Debug.isDebugBuild)
			Debug.Log("===================================achieveCount : " + achieveCount.ToString());
		
		achieveDragPanel.Init(achieveCount, AchieveListCallback);
		achieveDragPanel.Grid.Reposition();
		achieveDragPanel.ResetPosition();
	}
	
	public void ClickAchieveBtn()
	{
		SetAchievePanel();
	}
	
	public void AchieveListCallback(cUIListItem item, int index)
	{
		// Called once for each list row. index is the row's position in mOpenAchieveList, not the
		// achievement number.
		Slot_Rank slot = item.Target.GetComponent<Slot_Rank>();
		
		slot.SetAchieveData(index, OnClickAchieveInfo, OnClickAchieveRewardBtn, OnClickAchieveCheatBtn);
	}
	
	public void OnClickAchieveInfo(int index, Slot_Rank slotRank)
	{
		int achievementNum = dataInstance.mOpenAchieveList[index].index;
		
		// Achievements numbered below 3 keep currValue scaled by 1000, as the cheat button and
		// CheckMaraAchieve also do. A currValue of 12000 against a goal of 50 shows as 12 / 50.
		achievePopupInfoLabel.text = dataInstance.mAchieveMent[achievementNum] + "\n\n" +
									(achievementNum < 3 ? (dataInstance.mAchieveInfoList[achievementNum].currValue / 1000).ToString("n0") 
									                    : (dataInstance.mAchieveInfoList[achievementNum].currValue).ToString("n0"))
									+ " / " + dataInstance.mAchieveMaxValue[achievementNum].ToString("n0");

		achievePopupInfoLabel.gameObject.SetActive(true);
		
		achievePopupLabel.gameObject.SetActive(false);
		
		achievePopupEffect.SetActive(false);
		
		achievePopupBackSprite.SetActive(false);
		
		achievePopupSprite.gameObject.SetActive(false);
		
		achievePopupGo.SetActive(true);
		
		if(Debug.isDebugBuild)
			Debug.Log("===================================openAchieve Info num : " + (ACHIEVE_STATE)achievementNum);
	}
	
	public void OnClickAchieveRewardBtn(int index, Slot_Rank slotRank)
	{
		// These hold the row until AchieveRewardCallback. The invite flow writes the same two
		// fields.
		tempSendIndex = index;
		tempSlotRank = slotRank;
		
		int achieveNum = dataInstance.mOpenAchieveList[index].index;
		
		d40ColGo.SetActive(true);
		
		System.Text.StringBuilder jSon = new System.Text.StringBuilder();
		
		jSon.Append("{\"jewel\":");
		jSon.Append(dataInstance.mAchieveReward.ToString());
		jSon.Append("}");
		
		// The server receives the achievement number plus one. OnAchieveCallback undoes that with
		// daily_achieve_goal_seq - 1.
		GameMaster.Instance.RequestReward2((int)RECIEVED_REWARD_TYPE.GET_ACHEIVE, jSon.ToString(), (achieveNum+1),new TorretiaNetManager.Callback(AchieveRewardCallback));
		
		if(Debug.isDebugBuild)
			Debug.Log("===================================== requestRewardIndex : " + (achieveNum + 1));
	}
	
	public void OnClickAchieveCheatBtn(int index, Slot_Rank slotRank)
	{
		int achieveNum = dataInstance.mOpenAchieveList[index].index;
		
		if(Debug.isDebugBuild)
			Debug.Log("=============================== cheat index : " + index + ", realIndex : " + achieveNum);
		
		// Progress is set one step short of the goal. With a goal of 50 this gives 49, or 49000
		// for the scaled achievements, so the next matching event completes it.
		dataInstance.mAchieveInfoList[achieveNum].currValue = (achieveNum < 3 ? ((int)dataInstance.mAchieveMaxValue[achieveNum] - 1) * 1000
		                                                                     : (int)dataInstance.mAchieveMaxValue[achieveNum] - 1);
		// -1 is below zero, so the Check methods, which skip entries with complete of 0 or more,
		// keep counting this one.
		SaveAchieveState(achieveNum, -1);
		
		
	}
	
	
	/// <summary>
	/// On success the jewels are added locally, the achievement is saved as 1, and the row's claim
	/// button is replaced by the trophy. On failure only a log line is written and the button
	/// stays.
	/// </summary>
	public void AchieveRewardCallback(TorretiaNetManager net)
	{
		d40ColGo.SetActive(false);
		
		if(net.isSuccess)
		{
			if(Debug.isDebugBuild)
				Debug.Log("===================================achieve Reward Success ");
			
			dataInstance.userJewel += dataInstance.mAchieveReward;
			
			// tempSendIndex is read again here, so it must still point at the row that was
			// claimed.
			int achieveNum = dataInstance.mOpenAchieveList[tempSendIndex].index;
			
			SaveAchieveState(achieveNum, 1);
			
			SetTopbarPanel();
			
			tempSlotRank.achieveBtnGo.SetActive(false);
			
		 	tempSlotRank.achieveTrophySprite.spriteName = "Achievements_Btn";
			tempSlotRank.achieveTrophySprite.MakePixelPerfect();
			tempSlotRank.achieveTrophyGo.SetActive(true);
			
			if(Debug.isDebugBuild)
				Debug.Log("===================================achieveReward slot num : " + achieveNum);
			
			achievePopupInfoLabel.gameObject.SetActive(false);
			
			achievePopupLabel.text = dataInstance.mAchieveRewardMent + " " + dataInstance.mAchieveReward + " Jewel";
			achievePopupLabel.gameObject.SetActive(true);
			
			achievePopupEffect.SetActive(true);
			
			achievePopupBackSprite.SetActive(true);
			
			achievePopupSprite.spriteName = "Icon_Gem_Big";
			achievePopupSprite.MakePixelPerfect();
			achievePopupSprite.gameObject.SetActive(true);
			achievePopupGo.SetActive(true);
		}
		else
		{
			if(Debug.isDebugBuild)
				Debug.Log("===================================achieve Reward Error ");
		}
	}

	/// <summary>
	/// The answer to the achievement reward claimed on entry (FogOffDelay): the jewels are added
	/// and the achievement is marked claimed.
	/// </summary>
	private void OnAchieveCallback(TorretiaNetManager net)
	{
		if (!net.isSuccess)
			return;
		// The server's sequence is one-based, so one is taken off to get the achievement index.
		int achieveNum = dataInstance.daily_achieve_goal_seq - 1;
		dataInstance.userJewel += dataInstance.mAchieveReward;
		SaveAchieveState(achieveNum, 1);
		SetTopbarPanel();
		achievePopupLabel.text = dataInstance.mAchieveRewardMent + " " + dataInstance.mAchieveReward + " Jewel";
		achievePopupLabel.gameObject.SetActive(true);
		achievePopupGo.SetActive(true);
	}
	
	// 저장 및 수정 부분
	void SaveAchieveStateAll()
	{
		// This is the same key scheme SaveAchieveState uses, followed by the achievement number.
		string key = dataInstance.saveKeyPrefix + dataInstance.m_UserDataKey;
		
		// The first 18 entries are written, so mAchieveInfoList needs at least that many.
		for(int i=0; i < 18; i++)
		{
			string toJson = LitJson.JsonMapper.ToJson(dataInstance.mAchieveInfoList[i]);
			ObscuredPrefs.SetString(key + i.ToString(), toJson);
		}
	}
	
	void SaveAchieveState(int achieveNum, int state)
	{
		// The state changes in memory in every case. It is only written to ObscuredPrefs when the
		// login is not local.
		dataInstance.mAchieveInfoList[achieveNum].complete = state;
		
		if(dataInstance.m_localLogin == false)
		{
			string toJson = LitJson.JsonMapper.ToJson(dataInstance.mAchieveInfoList[achieveNum]);
			ObscuredPrefs.SetString(dataInstance.saveKeyPrefix + dataInstance.m_UserDataKey + achieveNum.ToString(), toJson);
		}
	}
	// ========================================================================================================
	
	// achieveState Process
	
	private bool CheckAchieveState()
	{
		for(int i=0; i < dataInstance.mAchieveInfoList.Count; i++)
		{
			// Returns true at the first entry whose complete equals GET.
			if(dataInstance.mAchieveInfoList[i].complete == (int)ACHIEVE_STATE.GET )
				return true;
		}
		
		return false;
	}
	
	// 달성
	private void CheckMaraAchieve(int meter)
	{
		// Adds the run's meters to every distance achievement still open. Entries with complete of
		// 0 or more are left alone.
		for(int i = (int)ACHIEVE_NUM.RUN; i <= (int)ACHIEVE_NUM.RUN_NAIJILIA; i++)
		{
						
			if( dataInstance.mAchieveInfoList[i].complete >= 0)
				continue;
			
			dataInstance.mAchieveInfoList[i].currValue += meter;
			
			// These goals are compared at 1000 times mAchieveMaxValue. A goal of 10 reached with
			// 12000 is clamped to 10000 and saved as GET.
			if(dataInstance.mAchieveInfoList[i].currValue >= ((int)dataInstance.mAchieveMaxValue[i] * 1000) )
			{
				dataInstance.mAchieveInfoList[i].currValue = (int)dataInstance.mAchieveMaxValue[i] * 1000;
				SaveAchieveState(i, (int)ACHIEVE_STATE.GET);
			}
			else
			{
				// Every open entry is saved after each call, including entries that are not yet
				// done.
				SaveAchieveState(i, (int)ACHIEVE_STATE.ING);
			}
		}
	}
	
	private void CheckCombosAchieve(int combo)
	{
		// This works like the distance check but without the 1000 scaling.
		for(int i = (int)ACHIEVE_NUM.COMBO; i <= (int)ACHIEVE_NUM.COMBO_DIDI; i++)
		{
			if( dataInstance.mAchieveInfoList[i].complete >= 0)
				continue;
			
			dataInstance.mAchieveInfoList[i].currValue += combo;
			
			if(dataInstance.mAchieveInfoList[i].currValue >= (int)dataInstance.mAchieveMaxValue[i] )
			{
				dataInstance.mAchieveInfoList[i].currValue = (int)dataInstance.mAchieveMaxValue[i];
				SaveAchieveState(i, (int)ACHIEVE_STATE.GET);
			}
			else
			{
				SaveAchieveState(i, (int)ACHIEVE_STATE.ING);
			}
		}
	}
	
	private void CheckCharAchieve(int colorNum)
	{
		// colorNum is zero-based, so 0 maps to CHAR_YELLOW itself.
		int achieveNum = (int)ACHIEVE_NUM.CHAR_YELLOW + colorNum;
		
		if( dataInstance.mAchieveInfoList[achieveNum].complete >= 0)
			return;
				
		dataInstance.mAchieveInfoList[achieveNum].currValue++;
			
		if(dataInstance.mAchieveInfoList[achieveNum].currValue >= (int)dataInstance.mAchieveMaxValue[achieveNum] )
		{
			dataInstance.mAchieveInfoList[achieveNum].currValue = (int)dataInstance.mAchieveMaxValue[achieveNum];
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.GET);
		}
		else
		{
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.ING);
		}
	}
	
	private void CheckCostumeAchieve(int costumeTier)
	{
		// costumeTier is one-based: tier 1 maps to ALIEN_COSTUME.
		int achieveNum = (int)ACHIEVE_NUM.ALIEN_COSTUME + costumeTier - 1;
		
		if( dataInstance.mAchieveInfoList[achieveNum].complete >= 0)
			return;
		
		dataInstance.mAchieveInfoList[achieveNum].currValue++;
		
		if(dataInstance.mAchieveInfoList[achieveNum].currValue >= (int)dataInstance.mAchieveMaxValue[achieveNum] )
		{
			dataInstance.mAchieveInfoList[achieveNum].currValue = (int)dataInstance.mAchieveMaxValue[achieveNum];
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.GET);
		}
		else
		{
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.ING);
		}
	}
	
	private void CheckGamesAchieve()
	{		
		// Each finished game adds one to every open achievement in this range.
		for(int i = (int)ACHIEVE_NUM.GAME; i <= (int)ACHIEVE_NUM.GAME_PLAY; i++)
		{
			if( dataInstance.mAchieveInfoList[i].complete >= 0)
				continue;
			
			dataInstance.mAchieveInfoList[i].currValue ++;

			if(dataInstance.mAchieveInfoList[i].currValue >= (int)dataInstance.mAchieveMaxValue[i] )
			{
				dataInstance.mAchieveInfoList[i].currValue = (int)dataInstance.mAchieveMaxValue[i];
				SaveAchieveState(i, (int)ACHIEVE_STATE.GET);
			}
			else
			{
				SaveAchieveState(i, (int)ACHIEVE_STATE.ING);
			}
		}
	}
	
	private void CheckDrawAchieve(int gachaTier)
	{
		// gachaTier is zero-based: 0 maps to DRAW_BASIC.
		int achieveNum = (int)ACHIEVE_NUM.DRAW_BASIC + gachaTier;
		
		if( dataInstance.mAchieveInfoList[achieveNum].complete >= 0)
			return;
		
		dataInstance.mAchieveInfoList[achieveNum].currValue++;
		
		if(dataInstance.mAchieveInfoList[achieveNum].currValue >= (int)dataInstance.mAchieveMaxValue[achieveNum] )
		{
			dataInstance.mAchieveInfoList[achieveNum].currValue = (int)dataInstance.mAchieveMaxValue[achieveNum];
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.GET);
		}
		else
		{
			SaveAchieveState(achieveNum, (int)ACHIEVE_STATE.ING);
		}
	}

	// ========================================================================================================
	// friend invite
	public void ClickInviteFriendBtn()
	{
		InitFriendPanel();
	}
	
	private void InitFriendPanel()
	{
		// The first invite event's step marks the current row. Rows before it are done and show
		// their full count, the current row shows inviteSendCount, and later rows show 0. With
		// step 1, counts of 5 and 10, and 3 sent, the labels read 5/5 and 3/10.
		if(dataInstance.inviteRewardSteps.Count > 0)
		{
			NoticeInfo info = dataInstance.inviteEventList[0];
			
			// inviteRewardSteps needs at least as many entries as inviteRewardGotGo.
			for(int i=0; i < inviteRewardGotGo.Length; i++)
			{
				int friendCount = 0;
				int sent = 0;
				
				friendCount = dataInstance.inviteRewardSteps[i].num;
				
				if(info.step < i)
				{
					inviteRewardGotGo[i].SetActive(false);
					sent = 0;
				}
				else if(info.step > i)
				{
					inviteRewardGotGo[i].SetActive(true);
					sent = friendCount;
				}
				else if(info.step == i)
				{
					inviteRewardGotGo[i].SetActive(false);
					sent = dataInstance.inviteSendCount;
				}
			
				inviteRewardNumLabel[i].text = sent + "/" + friendCount + " Invite";
				
				// The icon and quantity come from the first positive reward in this order: jewel,
				// coin, point, heart, items. If none is positive and items is empty, the sprite
				// keeps its previous name.
				if(dataInstance.inviteRewardSteps[i].jewel > 0)
				{
					inviteRewardSprite[i].spriteName = "Icon_Gem_Big";
					inviteRewardQtyLabel[i].text = "+" + dataInstance.inviteRewardSteps[i].jewel.ToString();
					
				}
				else if(dataInstance.inviteRewardSteps[i].coin > 0)
				{
					inviteRewardSprite[i].spriteName = "Icon_Coin_Big";
					inviteRewardQtyLabel[i].text = "+" + dataInstance.inviteRewardSteps[i].coin.ToString();
				}
				else if(dataInstance.inviteRewardSteps[i].point > 0)
				{
					inviteRewardSprite[i].spriteName = "p3_friend";
					inviteRewardQtyLabel[i].text = "+" + dataInstance.inviteRewardSteps[i].point.ToString();
				}
				else if(dataInstance.inviteRewardSteps[i].heart > 0)
				{
					inviteRewardSprite[i].spriteName = "Icon_Heart_Big";
					inviteRewardQtyLabel[i].text = "+" + dataInstance.inviteRewardSteps[i].heart.ToString();
				}
				else if(dataInstance.inviteRewardSteps[i].items.Length > 0)
				{
					string[] splitItems = dataInstance.inviteRewardSteps[i].items.Split(',');
					
					// An item entry starting with "c" uses its first four characters as the
					// sprite. Otherwise characters 1 to 2 index itemName and everything
					// from character 4 on is the quantity.
					if(splitItems[0].Substring(0,1) == "c")
					{
						inviteRewardSprite[i].spriteName = splitItems[0].Substring(0,4);
						inviteRewardQtyLabel[i].text = string.Empty;
					}
					else
					{
						// For example, an entry "i05:3" gives the sprite itemName[5] and the label
						// "+3".
						inviteRewardSprite[i].spriteName = dataInstance.itemName[int.Parse(splitItems[0].Substring(1,2))];
						inviteRewardQtyLabel[i].text = "+" + splitItems[0].Substring(4);
					}
				}
				
				inviteRewardSprite[i].MakePixelPerfect();
			}
		}
		else
		{
			for(int i=0; i < inviteRewardGotGo.Length; i++)
			{
				inviteRewardGotGo[i].SetActive(false);
				inviteRewardNumLabel[i].text = "0/0 Invite";
			}
		}
		
		// Local logins only get the reward rows, not the friend list.
		if(dataInstance.hspLoginType == HSPLoginType.LOCAL_LOGIN)
			return;
		
		if(KakaoFriends.Instance.inviteFriends.Count < 0)
			return;
		
		int inviteFriendCount = KakaoFriends.Instance.inviteFriends.Count;
		
		if(Debug.isDebugBuild)
			Debug.Log("=================================== friend count : " + inviteFriendCount);
		
		// FriendListCallback fills each row, and its index is the position in inviteFriends.
		inviteFriendDragPanel.Init(inviteFriendCount, FriendListCallback);
		inviteFriendDragPanel.Grid.Reposition();
		inviteFriendDragPanel.ResetPosition();
	}
	
	void FriendListCallback(cUIListItem item, int index)
	{
		Slot_Rank slot = item.Target.GetComponent<Slot_Rank>();
	
		slot.SetFriendInviteData(index, OnClickInviteBtnCallback);
	}
	
	public void OnClickInviteBtnCallback(int index, Slot_Rank slotRank)
	{
		// popup for comfirm to send
		tempSendIndex = index;
		tempSlotRank = slotRank;
		
		// Only the confirmation text is set here. The row is kept in tempSendIndex and
		// tempSlotRank for OnClickInviteOKBtn.
		invitePopupLabel.text = string.Format("Do you want to send an invitation to {0}?\nInvite a friend to receive [FFD100]{1} Coins[-]\nand {2} Social points.", KakaoFriends.Instance.inviteFriends[tempSendIndex].extraData.nickname, dataInstance.friendInviteCoin, dataInstance.friendInvitePoint );
	}
	
	public void OnClickInviteOKBtn()
	{
		// Sending takes two steps: the invite message goes out first, and OnInviteMessageComplete
		// then asks the game server to record it.
		KakaoFriends.Instance.SendInviteMessage(tempSendIndex, KakaoLocalUser.Instance.extraData.nickname, OnInviteMessageComplete, OnInviteMessageError);
	}
	
	void OnInviteMessageComplete(int index)
	{
		// The index from the message callback replaces tempSendIndex, since the achievement flow
		// may have changed it.
		tempSendIndex = index;
		GameMaster.Instance.RequestInvite(KakaoFriends.Instance.inviteFriends[index].sno.ToString(), OnInviteComplete);
	}
	
	void OnInviteMessageError(string status, string message, int index)
	{
		if(Debug.isDebugBuild)
			Debug.Log("=================================== OnInviteError !!!");
	}
	
	void OnInviteComplete(TorretiaNetManager net)
	{
	
		if(net.isSuccess)
		{
			// The reward is added locally only after the server accepts the invite.
			dataInstance.userCoin += dataInstance.friendInviteCoin;
			dataInstance.userSocialPoint += dataInstance.friendInvitePoint;
			
			SetSocialPointLabel();
			
			SetTopbarPanel();
			
			// The friend cannot be invited again until now plus FRIEND_INVITE_TIME. The tick value
			// is stored with ES2 under a key built from the user and friend ids.
			KakaoFriends.Instance.inviteFriends[tempSendIndex].inviteTimeTick = dataInstance.GetCurrentTime().Ticks + dataInstance.FRIEND_INVITE_TIME.Ticks;
			
			ES2.Save(KakaoFriends.Instance.inviteFriends[tempSendIndex].inviteTimeTick, dataInstance.saveKeyPrefix + dataInstance.m_UserID + KakaoFriends.Instance.inviteFriends[tempSendIndex].userid);
			
			// Removing the friend shifts every later friend down by one, so any index held for
			// them is off by one afterwards.
			KakaoFriends.Instance.inviteFriends.RemoveAt(tempSendIndex);
			
			CheckInviteEvent();
		}
		else
		{
			if(Debug.isDebugBuild)
				Debug.Log("=================================== OnInviteError !!!");
		}
	}
	

}
