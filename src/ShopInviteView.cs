using UnityEngine;
using System;

/// <summary>
/// The popup that shows an invite-event step's reward.
/// </summary>
[Serializable]
public class ShopInviteView
{
	public GameObject getPopupGo;
	public UISprite popupItemSprite;
	public UILabel popupLabel;
}
