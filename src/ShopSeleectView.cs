using UnityEngine;
using System;

/// <summary>
/// The lineup panel: every character with its level, and the five starting slots.
/// </summary>
[Serializable]
public class ShopSeleectView
{
	public GameObject gachaInBtnGo;
	public GameObject gachaLockBtnGo;
	public GameObject shopInBtnGo;
	public GameObject shopLockBtnGo;
	public GameObject[] selectCheckGo = new GameObject[18];
	public UISprite[] selectPanelCharSprite = new UISprite[18];
	public UILabel[] selectCharCurrLv = new UILabel[18];
	public GameObject[] selectCharCurrLvGo = new GameObject[18];
	public GameObject[] selectCharGo = new GameObject[18];
	public UIGrid selectCharGrid;
	public UISprite[] startBtnSprite = new UISprite[5];
	public UILabel selectCharDescLabel;
}
