using UnityEngine;
using System;

/// <summary>
/// The gacha panel: prices and sales of both draws, their free-draw timers and the item counts.
/// </summary>
[Serializable]
public class ShopGachaView
{
	public UILabel socialPointLabel;
	public UILabel[] bottomItemCountLabel = new UILabel[6];
	public UISprite[] bottomItemSprite = new UISprite[6];

	public GameObject coinGachaBtnFree;
	public GameObject coinGachaBtnPaid;
	public UILabel coinGachaNormalLabel;
	public UILabel coinGachaSalePriceLabel;
	public UILabel coinGachaOrigPriceLabel;
	public GameObject coinGachaSaleGo;
	public UILabel coinGachaTimeLabel;
	public PlayMakerFSM coinGachaArrayPlayMaker;

	public GameObject socialGachaBtnFree;
	public GameObject socialGachaBtnPaid;
	public UILabel socialGachaNormalLabel;
	public UILabel socialGachaSalePriceLabel;
	public UILabel socialGachaOrigPriceLabel;
	public GameObject socialGachaSaleGo;
	public UILabel socialGachaTimeLabel;
	public PlayMakerFSM socialGachaArrayPlayMaker;

	/// <summary>
	/// Shows the refresh button's free face (true) or the paid one.
	/// </summary>
	public void ChangeCoinGachaBtn(bool isFree)
	{
		coinGachaBtnFree.SetActive(isFree);
		coinGachaBtnPaid.SetActive(!isFree);
	}

	public void ChangeSocialGachaBtn(bool isFree)
	{
		socialGachaBtnFree.SetActive(isFree);
		socialGachaBtnPaid.SetActive(!isFree);
	}
}
