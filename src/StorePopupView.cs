using UnityEngine;
using System;

/// <summary>
/// The coin, jewel and heart stores (five coin packs, five jewel packs, four heart packs) and their
/// shared popups.
/// </summary>
[Serializable]
public class StorePopupView
{
	public UILabel[] coinShopPriceLabel = new UILabel[5];
	public UILabel[] coinShopBuyQtyLabel = new UILabel[5];
	public GameObject[] coinShopSaleGo = new GameObject[5];
	public UILabel[] coinShopSaleLabel = new UILabel[5];
	public GameObject[] coinShopBuyGo = new GameObject[5];

	public UILabel[] jewelShopSaleLabel = new UILabel[5];
	public GameObject[] jewelShopSaleGo = new GameObject[5];
	public UILabel[] jewelShopPriceLabel = new UILabel[5];

	public UILabel[] heartShopPriceLabel = new UILabel[4];
	public GameObject[] heartShopSaleGo = new GameObject[4];
	public UILabel[] heartShopSaleLabel = new UILabel[4];
	public GameObject[] heartShopBuyGo = new GameObject[4];

	public GameObject noCoinGo;
	public GameObject noJewelGo;
	public GameObject buySuccessGo;
}
