using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The costume shop: the list of characters, one slot per costume tier of the selected one, and
/// the buy / equip button.
/// </summary>
[Serializable]
public class ShopCostumeView
{
	public List<UISprite> costumeCharList = new List<UISprite>();
	public UISprite[] costumeBaseChar = new UISprite[5];
	public CostumeSlot[] costumeSlot = new CostumeSlot[4];

	public UIButton costumeBtn;
	public UILabel costumeBtnPriceLabel;
	public GameObject costumeBtnBuySpriteGo;
	public UISprite costumeBtnHaveSprite;
	public GameObject btnSaleGo;
	public UILabel btnSalePriceLabel;

	public GameObject descNameGo;
	public GameObject descEffectGo;
	public GameObject descUpdateGo;
	public UILabel descNameLabel;
	public UILabel descEffectLable;
}

/// <summary>
/// One costume tier's slot: empty, owned (equipped or not) or for sale with its price.
/// </summary>
[Serializable]
public class CostumeSlot
{
	public GameObject outline;
	public UISprite costumeSprite;
	public UILabel priceLabel;
	public GameObject equipGo;
	public GameObject lockGo;

	public void SetEmpty()
	{
		costumeSprite.spriteName = string.Empty;
		priceLabel.text = string.Empty;
		equipGo.SetActive(false);
		lockGo.SetActive(false);
	}

	public void SetHave(string imgName, bool isCurrent)
	{
		costumeSprite.spriteName = imgName;
		priceLabel.text = string.Empty;
		equipGo.SetActive(isCurrent);
		lockGo.SetActive(false);
	}

	public void SetNotHave(string priceText, string imgName)
	{
		costumeSprite.spriteName = imgName;
		priceLabel.text = priceText;
		equipGo.SetActive(false);
		lockGo.SetActive(true);
	}
}
