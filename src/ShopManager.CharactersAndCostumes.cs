/*
 * Drives the shop's character, costume and starting-lineup screens by turning per-character data
 * tables into label text, sprite names and button states. Purchases and upgrades go through
 * GameMaster requests only for server login users; the callbacks update local balances and levels,
 * then redraw. The fields shopEndState (selected character index), shopCostumeTier,
 * prevCostumeTier, useLv and useGold are shared between methods, so the display setters must run
 * before the click handlers that read them. Character sprites are named as the character name
 * followed by a costume number, with 0 for the default look.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShopManager : MonoBehaviour {

	/// <summary>
	/// Fills the character detail panel for shopEndState and leaves useLv and useGold set for
	/// ClickShopCharBuyBtn. A sale value is a percentage taken off with integer division: a price
	/// of 999 with 15 percent off gives 999 - 14985/100 = 999 - 149 = 850.
	/// </summary>
	void SetShopCharDescValue() {
		int showJewel = 0;

		// An index at or past charName.Length has no named character, so placeholder text is
		// shown, but the price still comes from charNextPrice.
		if(shopEndState >= dataInstance.charName.Length) {
			useGold = (int)(dataInstance.charNextPrice[shopEndState]);
			showJewel = (int)(dataInstance.charNextJewel[shopEndState]);

			shopCharView.btnBuyFontSprite.spriteName = "BuyFont";
			shopCharView.btnBuyFontSprite.MakePixelPerfect();
			shopCharView.btnBuyFontSprite.gameObject.SetActive(true);

			shopCharView.charNameLabel.text = englishFont ? emptyCharMentEng : emptyCharMent;
			shopCharView.skillNameLabel.text = englishFont ? emptyCharMentEng : emptyCharMent;
			if(!englishFont) shopCharView.skillDescLabel.gameObject.SetActive(true);
			if(!englishFont) shopCharView.skillDescLabel.text = emptyCharMent;
			shopCharView.skillStackLabel.text = englishFont ? emptyCharMentEng : emptyCharMent;
			shopCharView.btnMaxLevelGo.SetActive(false);
			if (dataInstance.charSaleValue[shopEndState, 0] == 0) {
				shopCharView.btnPriceLabel.text = priceUnitMark[showJewel] + useGold.ToString("n0");
				shopCharView.btnSaleGo.SetActive(false);
				shopCharView.btnBuyFontSprite.gameObject.SetActive(true);
			} else {
				int salePrice = useGold - useGold * dataInstance.charSaleValue[shopEndState, 0] / 100;
				shopCharView.btnPriceLabel.text = priceUnitMark[showJewel] + salePrice.ToString("n0");
				shopCharView.btnSalePriceLabel.text = priceUnitMark[showJewel] + useGold.ToString("n0");
				shopCharView.btnSaleGo.SetActive(true);
				shopCharView.btnBuyFontSprite.gameObject.SetActive(false);
			}
			shopCharView.btnPriceLabel.gameObject.SetActive(true);
		} else {
			// useLv comes from A.k.asf.charLevel, not dataInstance.charLevel, and it chooses among
			// three states: max level (10 or more), upgrade (1 to 9), or not yet bought (0).
			useLv = A.k.asf.charLevel[shopEndState];
			if(10 <= useLv) {
				shopCharView.btnMaxLevelGo.SetActive(true);
				shopCharView.btnBuyFontSprite.gameObject.SetActive(false);
				shopCharView.btnPriceLabel.gameObject.SetActive(false);
				shopCharView.btnSaleGo.SetActive(false);
			} else if (0 < useLv) {
				// The upgrade price is looked up at the next level, capped at maxLv; at level 3
				// the column is 4 unless maxLv is lower.
				useGold = (int)(A.k.asf.skillPrice[shopEndState, (useLv + 1 > maxLv) ? maxLv : (useLv + 1)]);
				// Upgrades always show price mark 1, the same mark shown when charNextJewel is 1,
				// which ClickShopCharBuyBtn pays in coin.
				showJewel = 1;

				shopCharView.btnBuyFontSprite.spriteName = "SkillUp_Font";
				shopCharView.btnBuyFontSprite.MakePixelPerfect();
				shopCharView.btnBuyFontSprite.gameObject.SetActive(true);

				shopCharView.btnMaxLevelGo.SetActive(false);
				shopCharView.btnPriceLabel.text = priceUnitMark[showJewel] + useGold.ToString("n0");
				shopCharView.btnPriceLabel.gameObject.SetActive(true);
				shopCharView.btnSaleGo.SetActive(false);
			} else {
				useGold = (int)(dataInstance.charNextPrice[shopEndState]);
				showJewel = (int)(dataInstance.charNextJewel[shopEndState]);
				if(Debug.isDebugBuild) Debug.Log("============================ shop sale (" + shopEndState.ToString() + ") : " + dataInstance.charSaleValue[shopEndState,0]);
				if (dataInstance.charSaleValue[shopEndState, 0] == 0) {
					shopCharView.btnBuyFontSprite.spriteName = "BuyFont";
					shopCharView.btnBuyFontSprite.MakePixelPerfect();
					shopCharView.btnBuyFontSprite.gameObject.SetActive(true);

					shopCharView.btnMaxLevelGo.SetActive(false);
					shopCharView.btnPriceLabel.text = priceUnitMark[showJewel] + useGold.ToString("n0");
					shopCharView.btnPriceLabel.gameObject.SetActive(true);
					shopCharView.btnSaleGo.SetActive(false);
				} else {
					int salePrice = useGold - useGold * dataInstance.charSaleValue[shopEndState, 0] / 100;
					
					shopCharView.btnPriceLabel.text = priceUnitMark[showJewel] + salePrice.ToString("n0");
					shopCharView.btnPriceLabel.gameObject.SetActive(true);
					
					shopCharView.btnMaxLevelGo.SetActive(false);
					shopCharView.btnSalePriceLabel.text = priceUnitMark[showJewel] + useGold.ToString("n0");
					shopCharView.btnSaleGo.SetActive(true);
					shopCharView.btnBuyFontSprite.gameObject.SetActive(false);
				}
			}

			// The English branch fills the skill name from the effect text and hides nothing,
			// while the other language splits name and effect across two labels.
			shopCharView.charNameLabel.text = englishFont ? descTitleNameEng[shopEndState] : descTitleName[shopEndState];
			shopCharView.skillNameLabel.text = englishFont ? charSkillEffectMentEng[shopEndState] : charSkillMent[shopEndState];
			if (!englishFont) shopCharView.skillDescLabel.text = charSkillEffectMent[shopEndState];
			// The stack value uses the current level as its column, capped at maxLv, so an
			// unbought character shows column 0.
			shopCharView.skillStackLabel.text = string.Format(englishFont ? charSkillStackMentEng : charSkillStackMent, A.k.asf.skillStack[shopEndState, (useLv > maxLv) ? maxLv : useLv]);
		}
	}

	/// <summary>
	/// Handles the buy or upgrade button. It refreshes the panel first so useLv and useGold match
	/// the shown price, then charges either a first purchase (coin or jewel) or a coin-only
	/// upgrade.
	/// </summary>
	public void ClickShopCharBuyBtn() {
		if(viewState != ViewState.SHOP_CHAR) return;

		// Placeholder indices can't be bought; this returns before the panel refresh.
		if(shopEndState >= dataInstance.charName.Length) return;
		SetShopCharDescValue();

		if (useLv == 0) {
			// A charNextJewel of 1 means the purchase is checked against and paid from userCoin;
			// any other value uses userJewel.
			if((int)dataInstance.charNextJewel[shopEndState] == 1) {
				if(Debug.isDebugBuild) Debug.Log("+++++++++++++++++++++++ itemPrice : " + useGold.ToString());
				if (dataInstance.charSaleValue[shopEndState, 0] > 0) {
					// useGold is overwritten with the discounted price, so it is both checked
					// against the balance and sent to the server; it was read again above.
					useGold = useGold - useGold * dataInstance.charSaleValue[shopEndState, 0] / 100;
					if(Debug.isDebugBuild) Debug.Log("+++++++++++++++++++++++ itemSalePrice : " + useGold.ToString());
				}
				
				if(Debug.isDebugBuild) Debug.Log("+++++++++++++++++++++++ myCoin : " + dataInstance.userCoin.ToString());
				if(dataInstance.userCoin < useGold) {
					storePopupView.noCoinGo.SetActive(true);
					return;
				}

				// Only server login users send a request. d40ColGo is switched on here and off
				// when the callback runs, whether or not the request succeeded.
				if(dataInstance.loginUserType == eLoginUserType.Server) {
					if(Debug.isDebugBuild) Debug.Log("Click Request BuyChar by Coin : " + dataInstance.charName[shopEndState] + "0");
					d40ColGo.SetActive(true);
					// The character id sent is the name plus "0", the default costume. The
					// callback reads useGold and shopEndState at the time it runs, not at the time
					// the request was sent.
					GameMaster.Instance.RequestBuyChar(dataInstance.charName[shopEndState] + "0", useGold, 0, delegate(TorretiaNetManager net) { 
			              	d40ColGo.SetActive(false);
			              	if (net.isSuccess) {
			                   	CheckCharAchieve(dataInstance.charColorGroup[shopEndState]);
			                   	storePopupView.buySuccessGo.SetActive(true);
			                   	dataInstance.userCoin -= useGold;
								// After a success the level goes from 0 to 1, so the redraw below
								// shows the upgrade state, and CreateCostumeCharExtraOne adds the
								// new character to the costume grid.
								dataInstance.charLevel[shopEndState]++;
								shopBtnMgrPlayMaker.Fsm.Event("Unlock Lev");
								SetTopbarPanel();
								SetShopCharView();
								SetShopCharDescValue();
								CreateCostumeCharExtraOne(shopEndState);
							}
							return;
						});
				}
			} else {
				if (dataInstance.charSaleValue[shopEndState, 0] > 0) {
					useGold = useGold - useGold * dataInstance.charSaleValue[shopEndState, 0] / 100;
				}
				if(dataInstance.userJewel < useGold) {
					storePopupView.noJewelGo.SetActive(true);
					return;
				}

				if(dataInstance.loginUserType == eLoginUserType.Server) {
					if(Debug.isDebugBuild) Debug.Log("Click Request BuyChar by Jewel");
					d40ColGo.SetActive(true);
					GameMaster.Instance.RequestBuyChar(dataInstance.charName[shopEndState] + "0", 0, useGold, delegate(TorretiaNetManager net) { 
			              	d40ColGo.SetActive(false);
			              	if (net.isSuccess) {
			                   	CheckCharAchieve(dataInstance.charColorGroup[shopEndState]);
			                   	storePopupView.buySuccessGo.SetActive(true);
			                   	dataInstance.userJewel -= useGold;
								dataInstance.charLevel[shopEndState]++;
							
								shopBtnMgrPlayMaker.Fsm.Event("Unlock Lev");
								SetTopbarPanel();
								SetShopCharView();
								SetShopCharDescValue();
								CreateCostumeCharExtraOne(shopEndState);
							}
							return;
						});
				}
			}
		} else {
			// An upgrade at or past maxLv is refused silently; the max-level button shown by
			// SetShopCharDescValue covers levels of 10 or more.
			if(useLv >= maxLv) return;
			
			if(dataInstance.userCoin < useGold) {
				storePopupView.noCoinGo.SetActive(true);
				return;
			}
			
			if(dataInstance.loginUserType == eLoginUserType.Server) {
				if(Debug.isDebugBuild) Debug.Log("Click Request UpgradeChar by Coin");
				d40ColGo.SetActive(true);
				// The requested level is one above the current dataInstance level, and the payment
				// is always coin.
				GameMaster.Instance.RequestUpgradeChar(dataInstance.charName[shopEndState] + "0", (dataInstance.charLevel[shopEndState] + 1), useGold, 0, delegate(TorretiaNetManager net) {
			              	d40ColGo.SetActive(false);
			              	if (net.isSuccess) {
			                	dataInstance.userCoin -= useGold;
								dataInstance.charLevel[shopEndState]++;

								// Upgrades play the "UpEffect" event on the upgrade PlayMaker FSM
								// instead of the unlock event, and do not touch the costume grid.
								shopCharView.charUpgradePlayMaker.Fsm.Event("UpEffect");
								SetTopbarPanel();
								SetShopCharView();
								SetShopCharDescValue();
							}
							return;
						});
			}
		}
	}

	void onShopCharBuy(TorretiaNetManager net) {
		if(net.isSuccess) {
		} else {
		}
	}

	void onUpgradeChar(TorretiaNetManager net) {
		if(net.isSuccess) {
		} else {
		}
	}

	/// <summary>
	/// Resets each entry of costumeCharList to its character's current costume sprite.
	/// </summary>
	void SetShopCostumeView() {
		for (int i = 0; i < shopCostumeView.costumeCharList.Count; i++) {
			SetCostumeChar(i);
		}
	}

	/// <summary>
	/// Builds costumeCharList once per manager, guarded by createCostumeCharPref. It puts the base
	/// character sprites first, then one entry for each character index from 5 upward.
	/// </summary>
	void CreateCostumeCharExtra() {
		if(Debug.isDebugBuild) Debug.Log("============================== create CostumePref");
		if(createCostumeCharPref) return;
		createCostumeCharPref = true;
		shopCostumeView.costumeCharList.Clear();
		for (int j = 0; j < shopCostumeView.costumeBaseChar.Length; j++) {
			shopCostumeView.costumeCharList.Add(shopCostumeView.costumeBaseChar[j]);
		}
		// An entry is added for every index, owned or not. With five base entries, list position
		// therefore equals character index, which SetCostumeChar and CreateCostumeCharExtraOne
		// rely on.
		for (int i = 5; i < dataInstance.charName.Length; i++) {
			CostumeCharSelect target = null;
			if (dataInstance.charLevel[i] > 0) {
				GameObject obj = NGUITools.AddChild(costumeGrid.gameObject,costumeCharExtraPref);
				target = obj.GetComponent<CostumeCharSelect>();
				target.shopManager = this;
				target.selectCharName = (PUZZLERUN_COLOR)i;
				target.costumeBaseCharName.text = descTitleNameEng[i];
				// The index is zero-padded to two digits, so character 7 gives the suffix "07" and
				// character 12 gives "12".
				obj.name = obj.name + ((i<10)?"0"+i.ToString():i.ToString());
				target.prefGo = obj;
				int currCostume = dataInstance.charCostume[i];
				target.costumeBaseChar.spriteName = dataInstance.charName[i] + currCostume.ToString();
			} else {
				target = new CostumeCharSelect();
			}
			shopCostumeView.costumeCharList.Add(target.costumeBaseChar);
		}
	}

	/// <summary>
	/// Instantiates the grid entry for a character bought after the grid was built. It replaces the
	/// list slot at charNum and repositions the grid so the new child is laid out.
	/// </summary>
	void CreateCostumeCharExtraOne(int charNum) {
		GameObject obj = NGUITools.AddChild(costumeGrid.gameObject,costumeCharExtraPref);
		CostumeCharSelect target = obj.GetComponent<CostumeCharSelect>();
		target.shopManager = this;
		target.selectCharName = (PUZZLERUN_COLOR)charNum;
		target.costumeBaseCharName.text = descTitleNameEng[charNum];
		obj.name = obj.name + ((charNum<10)?"0"+charNum.ToString():charNum.ToString());
		int currCostume = dataInstance.charCostume[charNum];
		target.costumeBaseChar.spriteName = dataInstance.charName[charNum] + currCostume.ToString();
		shopCostumeView.costumeCharList[charNum] = target.costumeBaseChar;
		costumeGrid.Reposition();
	}

	/// <summary>
	/// Skips list entries that are null, such as those for characters without a grid entry.
	/// </summary>
	void SetCostumeChar(int charNum) {
		int currCostume = dataInstance.charCostume[charNum];
		if (shopCostumeView.costumeCharList[charNum] == null) return;
		shopCostumeView.costumeCharList[charNum].spriteName = dataInstance.charName[charNum] + currCostume.ToString();
	}

	/// <summary>
	/// slotNum is 1-based, so 1 highlights the first slot, and 0 or a value past the slot count
	/// leaves every outline off.
	/// </summary>
	void SetCostumeSlotOutline(int slotNum) {
		for (int i = 1; i <= shopCostumeView.costumeSlot.Length; i++) {
			shopCostumeView.costumeSlot[i-1].outline.SetActive(false);
			if(slotNum == i) shopCostumeView.costumeSlot[i-1].outline.SetActive(true);
		}
	}

	/// <summary>
	/// Slot i-1 shows costume tier i; tier 0, the default look, has no slot. An owned slot is
	/// marked as equipped when charCostume equals its tier.
	/// </summary>
	void SetCostumeSlot(int charNum) {
		for (int i = 1; i <= shopCostumeView.costumeSlot.Length; i++) {
			// costumeStatus 2 hides the slot outright; 1 means on sale; 0 without ownership shows
			// empty. Ownership in costumeOwned wins over status 1.
			if ((int)dataInstance.costumeStatus[charNum, i] == 2) {
				shopCostumeView.costumeSlot[i-1].SetEmpty();
				continue;
			}
			string imgName = dataInstance.charName[charNum] + i.ToString();
			if (dataInstance.costumeOwned[charNum, i] == 1) {
				shopCostumeView.costumeSlot[i-1].SetHave(imgName, (dataInstance.charCostume[charNum] == i));
			} else if((int)dataInstance.costumeStatus[charNum, i] == 1) {
				shopCostumeView.costumeSlot[i-1].SetNotHave(priceUnitMark[(int)dataInstance.costumePriceType[charNum, i]] + dataInstance.costumePrice[charNum, i].ToString(), imgName);
			} else {
				shopCostumeView.costumeSlot[i-1].SetEmpty();
			}
		}
		// MakePixelPerfect resizes the character sprite, which may have been given a new sprite
		// name by SetCostumeChar just before.
		shopCostumeView.costumeCharList[charNum].MakePixelPerfect();
	}

	/// <summary>
	/// Sets the costume action button for shopCostumeTier. A tier that is hidden, or unowned and
	/// not on sale, is rejected by falling back to prevCostumeTier. Only the buy and equip branches
	/// store a new prevCostumeTier.
	/// </summary>
	void SetCostumeBuyBtn() {
		if (dataInstance.costumeStatus[shopEndState, shopCostumeTier] == 2 || (dataInstance.costumeOwned[shopEndState, shopCostumeTier] == 0 && dataInstance.costumeStatus[shopEndState, shopCostumeTier] == 0)) {
			if(Debug.isDebugBuild) Debug.Log("================================= noSale slot");
			shopCostumeTier = prevCostumeTier;
		}
		// Buy state. A discount uses the same per-character sale table as characters, but indexed
		// by tier: a price of 200 at 25 percent shows 200 - 5000/100 = 150, with the full price in
		// the sale label.
		if (dataInstance.costumeOwned[shopEndState, shopCostumeTier] == 0 && dataInstance.costumeStatus[shopEndState, shopCostumeTier] == 1) {
			if (dataInstance.charSaleValue[shopEndState, shopCostumeTier] > 0) {
				shopCostumeView.btnSalePriceLabel.text = priceUnitMark[(int)dataInstance.costumePriceType[shopEndState, shopCostumeTier]] + dataInstance.costumePrice[shopEndState, shopCostumeTier].ToString();
				int showPrice = (int)dataInstance.costumePrice[shopEndState, shopCostumeTier] - (int)dataInstance.costumePrice[shopEndState, shopCostumeTier] * dataInstance.charSaleValue[shopEndState, shopCostumeTier] / 100;
				shopCostumeView.costumeBtnPriceLabel.text = priceUnitMark[(int)dataInstance.costumePriceType[shopEndState, shopCostumeTier]] + showPrice.ToString();
				shopCostumeView.costumeBtnBuySpriteGo.SetActive(false);
				shopCostumeView.btnSaleGo.SetActive(true);
			} else {
				shopCostumeView.costumeBtnPriceLabel.text = priceUnitMark[(int)dataInstance.costumePriceType[shopEndState, shopCostumeTier]] + dataInstance.costumePrice[shopEndState, shopCostumeTier].ToString();
				shopCostumeView.costumeBtnBuySpriteGo.SetActive(true);
				shopCostumeView.btnSaleGo.SetActive(false);
			}
			shopCostumeView.costumeBtn.isEnabled = true;
			shopCostumeView.costumeBtnPriceLabel.gameObject.SetActive(true);
			shopCostumeView.costumeBtnHaveSprite.gameObject.SetActive(false);
			if(Debug.isDebugBuild) Debug.Log("================================= buy slot");
			prevCostumeTier = shopCostumeTier;
			SetCostumeSlotOutline(shopCostumeTier);
			SetCostumeDesc(true);
		} else if (dataInstance.costumeOwned[shopEndState, shopCostumeTier] == 1) {
			shopCostumeView.costumeBtn.isEnabled = true;
			shopCostumeView.costumeBtnPriceLabel.gameObject.SetActive(false);
			shopCostumeView.costumeBtnBuySpriteGo.SetActive(false);
			shopCostumeView.btnSaleGo.SetActive(false);
			if (dataInstance.charCostume[shopEndState] == shopCostumeTier) {
				shopCostumeView.costumeBtnHaveSprite.spriteName = "ClearFontBtn";
			} else {
				shopCostumeView.costumeBtnHaveSprite.spriteName = "EquipFontBtn";
			}
			shopCostumeView.costumeBtnHaveSprite.MakePixelPerfect();
			shopCostumeView.costumeBtnHaveSprite.gameObject.SetActive(true);
			if(Debug.isDebugBuild) Debug.Log("================================= equip slot");
			prevCostumeTier = shopCostumeTier;
			SetCostumeSlotOutline(shopCostumeTier);
			SetCostumeDesc(true);
		} else {
			shopCostumeView.costumeBtn.isEnabled = false;
			shopCostumeView.costumeBtnPriceLabel.gameObject.SetActive(false);
			shopCostumeView.costumeBtnBuySpriteGo.SetActive(false);
			shopCostumeView.costumeBtnHaveSprite.gameObject.SetActive(false);
			shopCostumeView.btnSaleGo.SetActive(false);
			if(Debug.isDebugBuild) Debug.Log("================================= noHave slot");
			shopCostumeTier = prevCostumeTier;
			SetCostumeDesc(false);
		}
	}

	/// <summary>
	/// An empty English costume name marks a tier with no content: the description is replaced by
	/// the update panel and the action button is hidden.
	/// </summary>
	void SetCostumeDesc(bool isDesc) {
		if(shopEndState > 4) isDesc = false;
		if (costumeNameMentEng[shopEndState, shopCostumeTier].Length <= 0) {
			shopCostumeView.descEffectGo.SetActive(false);
			shopCostumeView.descNameGo.SetActive(false);
			shopCostumeView.descUpdateGo.SetActive(true);
			shopCostumeView.costumeBtn.gameObject.SetActive(false);
			shopCostumeView.descNameLabel.text = string.Empty;
			shopCostumeView.descEffectLable.text = string.Empty;
			return;
		}


		shopCostumeView.descEffectGo.SetActive(true);
		shopCostumeView.descNameGo.SetActive(true);
		shopCostumeView.descUpdateGo.SetActive(false);
		shopCostumeView.costumeBtn.gameObject.SetActive(true);
		shopCostumeView.descNameLabel.text = englishFont ? costumeNameMentEng[shopEndState, shopCostumeTier] : costumeNameMent[shopEndState, shopCostumeTier];
		shopCostumeView.descEffectLable.text = englishFont ? costumeSkillMentEng[shopEndState, shopCostumeTier] : costumeSkillMent[shopEndState, shopCostumeTier];
	}

	/// <summary>
	/// Buys the selected costume or toggles it on and off, then redraws. The price type selects the
	/// wallet: 0 charges userJewel, and any other value charges userCoin.
	/// </summary>
	public void ClickShopCostumeBuyBtn() {
		if(viewState != ViewState.SHOP_COSTUME) return;

		if ((int)dataInstance.costumeStatus[shopEndState, shopCostumeTier] == 2) return;

		if (dataInstance.costumeOwned[shopEndState, shopCostumeTier] == 0) {
			int tempCustomPrice = (int)dataInstance.costumePrice[shopEndState, shopCostumeTier];
			// Tiers that are not on sale (status 0) and not owned can't be bought; the price read
			// above is unused in that case.
			if ((int)dataInstance.costumeStatus[shopEndState, shopCostumeTier] == 0) return;

			if (dataInstance.charSaleValue[shopEndState, shopCostumeTier] > 0) {
				tempCustomPrice = (int)dataInstance.costumePrice[shopEndState, shopCostumeTier] - (int)dataInstance.costumePrice[shopEndState, shopCostumeTier] * dataInstance.charSaleValue[shopEndState, shopCostumeTier] / 100;
			}

			if ((int)dataInstance.costumePriceType[shopEndState, shopCostumeTier] == 0) {
				if(dataInstance.userJewel < tempCustomPrice) {
					storePopupView.noJewelGo.SetActive(true);
					return;
				}
		
				if(dataInstance.loginUserType == eLoginUserType.Server) {
					d40ColGo.SetActive(true);
					// The costume id is the character name plus the tier number. The balance is
					// reduced in the callback, only on success, before onBuyCostume marks
					// ownership.
					GameMaster.Instance.RequestBuyCostume(dataInstance.charName[shopEndState] + shopCostumeTier.ToString(),0,tempCustomPrice,delegate(TorretiaNetManager net) { 
				              	if (net.isSuccess) {
				              		dataInstance.userJewel -= tempCustomPrice;
				              	}
				              	onBuyCostume(net);
                            });
				}
			} else {
				if(dataInstance.userCoin < tempCustomPrice) {
					storePopupView.noCoinGo.SetActive(true);
					return;
				}
				
				if(dataInstance.loginUserType == eLoginUserType.Server) {
					d40ColGo.SetActive(true);
					GameMaster.Instance.RequestBuyCostume(dataInstance.charName[shopEndState] + shopCostumeTier.ToString(),tempCustomPrice,0,delegate(TorretiaNetManager net) { 
				              	if (net.isSuccess) {
				              		dataInstance.userCoin -= tempCustomPrice;
				              	}
				              	onBuyCostume(net);
				              });
				}
			}
		} else {
			Debug.Log("======================== currCostume " + dataInstance.charCostume[shopEndState]);
			// Choosing the worn tier again unequips it by setting costume 0; any other owned tier
			// becomes the worn one.
			if (dataInstance.charCostume[shopEndState] != shopCostumeTier) {
				dataInstance.charCostume[shopEndState] = shopCostumeTier;
				Debug.Log("======================== equipCostume " + shopEndState + ", " + shopCostumeTier);
			} else {
				dataInstance.charCostume[shopEndState] = 0;
			}
			// The choice is stored locally with ES2 in a per-user file, under a tag that includes
			// the character index.
			ES2.Save(dataInstance.charCostume[shopEndState], dataInstance.saveDataURL + KakaoLocalUser.Instance.sno + ".txt?tag=" + "startingCostume" + shopEndState.ToString());
		}
		// Runs after both buy and equip, refreshing sprite, slots and button; a bought costume is
		// redrawn again by onBuyCostume.
		SetCostumeChar(shopEndState);
		SetCostumeSlot(shopEndState);
		SetCostumeBuyBtn();
	}

	/// <summary>
	/// Called from both request callbacks. It hides d40ColGo and, on success, marks the current
	/// shopEndState and shopCostumeTier as owned before redrawing the slots and button.
	/// </summary>
	void onBuyCostume(TorretiaNetManager net) {
		d40ColGo.SetActive(false);
		if(net.isSuccess) {
			dataInstance.costumeOwned[shopEndState, shopCostumeTier] = 1;
			CheckCostumeAchieve(shopCostumeTier);
			SetTopbarPanel();
			SetCostumeSlot(shopEndState);
			SetCostumeBuyBtn();
			storePopupView.buySuccessGo.SetActive(true);
		} else {
		}
	}

	/// <summary>
	/// Entering the costume tab always starts on TOTO and its first tier.
	/// </summary>
	public void ClickShopCostumeTap() {
		if(Debug.isDebugBuild) Debug.Log("============================= click costume Tap1");
		tutoCostumeToggle = false;
		viewState = ViewState.SHOP_COSTUME;
		SetShopCostumeView();
		ClickCostumeCharSelectBtn(PUZZLERUN_COLOR.TOTO);
	}
	
	/// <summary>
	/// Tier 1 is selected before the slots are drawn. If the character's tier 1 is not buyable or
	/// owned, SetCostumeBuyBtn falls back to the previous tier.
	/// </summary>
	public void ClickCostumeCharSelectBtn(PUZZLERUN_COLOR charName) {
		shopEndState = (int)charName;
		shopCostumeTier = 1;
		ClickCostumeTierSelectBtn(shopCostumeTier);
		SetCostumeSlot(shopEndState);
	}
	
	public void ClickCostumeTierSelectBtn(int tierNum) {
		if(Debug.isDebugBuild) Debug.Log ("================================= select char  : " + (PUZZLERUN_COLOR)shopEndState);
		if(Debug.isDebugBuild) Debug.Log("================================= select slot (valid) : " + shopCostumeTier + " -> " + tierNum);
		shopCostumeTier = tierNum;
		SetCostumeBuyBtn();
	}

	/// <summary>
	/// The four slot buttons map 0 to 3 onto tiers 1 to 4.
	/// </summary>
	public void ClickCostumeTier0() {
		ClickCostumeTierSelectBtn(1);
	}
	public void ClickCostumeTier1() {
		ClickCostumeTierSelectBtn(2);
	}
	public void ClickCostumeTier2() {
		ClickCostumeTierSelectBtn(3);
	}
	public void ClickCostumeTier3() {
		ClickCostumeTierSelectBtn(4);
	}
	
	/// <summary>
	/// Rebuilds the starting-lineup screen. ClickToto runs first to select TOTO, and any lineup
	/// change that call makes is overwritten by the loop over charStartNum below.
	/// </summary>
	void SetSelectCharValue() {
		ClickToto();
		// Every check mark is cleared here and set again only for the five saved starters; the
		// loop stops at the shorter of charLevel and selectCheckGo.
		for (int i = 0; i < dataInstance.charLevel.Length; i++) {
			if(i >= shopSeleectView.selectCheckGo.Length) break;
			shopSeleectView.selectCheckGo[i].SetActive(false);
			if(Debug.isDebugBuild) Debug.Log ("======================== Lv " + (PUZZLERUN_COLOR)i +  " : " +  dataInstance.charLevel[i]);
			if (dataInstance.charLevel[i] > 0) {
				int currCostume = dataInstance.charCostume[i];
				shopSeleectView.selectPanelCharSprite[i].spriteName = dataInstance.charName[i] + currCostume.ToString();
				shopSeleectView.selectPanelCharSprite[i].MakePixelPerfect();
				shopSeleectView.selectCharCurrLv[i].text = dataInstance.charLevel[i].ToString();
				shopSeleectView.selectCharCurrLv[i].gameObject.SetActive(true);
				shopSeleectView.selectCharCurrLvGo[i].SetActive(true);
				shopSeleectView.selectCharGo[i].SetActive(true);
			} else {
				shopSeleectView.selectCharGo[i].SetActive(false);
			}
		}
		shopSeleectView.selectCharGrid.Reposition();
		shopSeleectView.selectCharGrid.repositionNow = true;
		
		// Exactly five starting slots are filled from charStartNum, and tempStartingNum keeps the
		// editable copy that SetStartingBtn changes.
		for(int i = 0; i < 5; i++) {
			if(!shopSeleectView.startBtnSprite[i].gameObject.gameObject.activeSelf) shopSeleectView.startBtnSprite[i].gameObject.SetActive(true);
			int currCostume = dataInstance.charCostume[dataInstance.charStartNum[i]];
			shopSeleectView.startBtnSprite[i].spriteName = dataInstance.charName[dataInstance.charStartNum[i]] + currCostume.ToString();
			shopSeleectView.startBtnSprite[i].MakePixelPerfect();
			tempStartingNum[i] = dataInstance.charStartNum[i];
			shopSeleectView.selectCheckGo[dataInstance.charStartNum[i]].SetActive(true);
		}
	}

	void SetSelectCharDesc(int charNum) {
		shopSeleectView.selectCharDescLabel.text = englishFont ? charSkillMentEng[charNum] : charSkillMent[charNum];
	}
	
	public void ClickToto() {
		SetStartingBtn(PUZZLERUN_COLOR.TOTO);
	}
	public void ClickMumu() {
		SetStartingBtn(PUZZLERUN_COLOR.MUMU);
	}
	public void ClickLulu() {
		SetStartingBtn(PUZZLERUN_COLOR.LULU);
	}
	public void ClickPopo() {
		SetStartingBtn(PUZZLERUN_COLOR.POPO);
	}
	public void ClickDudu() {
		SetStartingBtn(PUZZLERUN_COLOR.DUDU);
	}
	public void ClickKiki() {
		SetStartingBtn(PUZZLERUN_COLOR.KIKI);
	}
	public void ClickPepe() {
		SetStartingBtn(PUZZLERUN_COLOR.PEPE);
	}
	public void ClickLeon() {
		SetStartingBtn(PUZZLERUN_COLOR.LEON);
	}
	public void ClickKyukyu() {
		SetStartingBtn(PUZZLERUN_COLOR.KYUKYU);
	}
	public void ClickWoopa() {
		SetStartingBtn(PUZZLERUN_COLOR.WOOPA);
	}
	public void ClickFooing() {
		SetStartingBtn(PUZZLERUN_COLOR.FOOING);
	}
	public void ClickFoofoo() {
		SetStartingBtn(PUZZLERUN_COLOR.FOOOFOO);
	}
	public void ClickMelon() {
		SetStartingBtn(PUZZLERUN_COLOR.MELON);
	}
	public void ClickShushu() {
		SetStartingBtn(PUZZLERUN_COLOR.SHUSHU);
	}
	public void ClickNina() {
		SetStartingBtn(PUZZLERUN_COLOR.NINA);
	}
	public void ClickHodi() {
		SetStartingBtn(PUZZLERUN_COLOR.HODI);
	}
	public void ClickCoco() {
		SetStartingBtn(PUZZLERUN_COLOR.COCO);
	}
	public void ClickDelphy() {
		SetStartingBtn(PUZZLERUN_COLOR.DELPHY);
	}
	
	/// <summary>
	/// The first tap on a character only selects it and shows its skill text; a second tap on the
	/// same character toggles it in or out of the lineup, provided its level is above 0.
	/// </summary>
	void SetStartingBtn(PUZZLERUN_COLOR charNum) {
		int charIndex = (int)charNum;
		SetSelectCharDesc(charIndex);
		if (shopEndState != charIndex) {
			shopEndState = charIndex;
			return;
		}
		if (dataInstance.charLevel[charIndex] <= 0) {
			return;
		}
		// A character already in the lineup is removed. Its slot sprite is hidden and its entry is
		// set to -1, which leaves a gap in the lineup.
		for (int i = 0; i < 5; i++) {
			if (tempStartingNum[i] == charIndex) {
				shopSeleectView.startBtnSprite[i].gameObject.SetActive(false);
				tempStartingNum[i] = -1;
				shopSeleectView.selectCheckGo[charIndex].SetActive(false);
				return;
			}
		}
		// Otherwise the character fills the first hidden slot. With a lineup of [0, 1, 2, -1, -1],
		// a second tap on 4 puts it in slot 3; if all five slots are visible, nothing changes.
		for (int i = 0; i < 5; i++) {
			if (!shopSeleectView.startBtnSprite[i].gameObject.activeSelf) {
				int currCostume = dataInstance.charCostume[(int)charNum];
				shopSeleectView.startBtnSprite[i].spriteName = dataInstance.charName[charIndex] + currCostume.ToString();
				shopSeleectView.startBtnSprite[i].MakePixelPerfect();
				shopSeleectView.startBtnSprite[i].gameObject.SetActive(true);
				tempStartingNum[i] = charIndex;
				shopSeleectView.selectCheckGo[charIndex].SetActive(true);
				for(int j = i; j < 5; j++) {
					if(tempStartingNum[j] == -1) return;
				}
				return;
			}
		}
	}
}
