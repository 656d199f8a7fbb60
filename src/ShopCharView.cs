using UnityEngine;
using System;

/// <summary>
/// The character shop: one button per character, and the selected character's description and
/// buy / upgrade button.
/// </summary>
[Serializable]
public class ShopCharView
{
	public GameObject charPanelGo;
	public PlayMakerFSM charUpgradePlayMaker;
	public UISprite[] charReadySprite;
	public UILabel[] charLvLabel;
	public UISprite[] charLvBannerSprite;
	public GameObject[] charLockGo;
	public GameObject[] charGo;
	public UIGrid charGrid;
	public Color showCharSprite = Color.white;
	public Color hideCharSprite = Color.black;

	public UISprite btnBuyFontSprite;
	public UILabel charNameLabel;
	public UILabel skillNameLabel;
	public UILabel skillDescLabel;
	public UILabel skillStackLabel;
	public GameObject btnMaxLevelGo;
	public UILabel btnPriceLabel;
	public GameObject btnSaleGo;
	public UILabel btnSalePriceLabel;
}
