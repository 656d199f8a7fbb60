using UnityEngine;
using System;

/// <summary>
/// A friend's (or the player's own) profile popup.
/// </summary>
[Serializable]
public class ShopProfileView
{
	public GameObject myCharChangeBtnGo;
	public UISprite charSprite;
	public UISprite[] charCombi = new UISprite[5];
	public UILabel nicknameLabel;
	public UILabel bestComboLabel;
	public UILabel bestScoreLabel;
	public UILabel scoreLabel;
	public UITexture profileImageTexture;
}
