using UnityEngine;
using System;

/// <summary>
/// The panel before a run: the lineup row, the items to equip and the speed mode.
/// </summary>
[Serializable]
public class ShopItemView
{
	public GameObject itemPanelGo;
	/// <summary>
	/// Five entries, one per starting slot of the lineup.
	/// </summary>
	public UISprite[] startNewSprite = new UISprite[5];
	public UILabel[] startNewLvLabel = new UILabel[5];
	public GameObject fastInBtnGo;
	public GameObject fastLockBtnGo;
	public UIToggle slowModeBtnCbox;
	public UIToggle fastModeBtnCbox;

	/// <summary>
	/// Ten entries; an item's stack label and equip mark share its index.
	/// </summary>
	public UILabel[] itemStackLabel = new UILabel[10];
	public GameObject[] itemEquipGo = new GameObject[10];
	public UIGrid itemGrid;
	public UILabel itemNameLabel;
	public UILabel itemEffectDescLabel;
	public GameObject itemReleaseGo;
	public GameObject itemDrawGo;
	public GameObject itemGachaLevelLockGo;
	public GameObject itemEquipFreeGo;
	public GameObject itemEquipCoinGo;
	public UILabel itemPriceBuyBtnLabel;
	public GameObject btnSaleGo;
	public UILabel btnSalePriceLabel;

	public GameObject noCoinPopupGo;
	public GameObject drawPopupGo;
	public GameObject noHeartPopupGo;
}
