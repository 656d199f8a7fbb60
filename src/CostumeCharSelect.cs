using UnityEngine;

/// <summary>
/// A character button of the costume shop's list (made from costumeCharExtraPref for characters
/// past the first five).
/// </summary>
public class CostumeCharSelect : MonoBehaviour
{
	public ShopManager shopManager;
	public PUZZLERUN_COLOR selectCharName;
	public UILabel costumeBaseCharName;
	public UISprite costumeBaseChar;
	public GameObject prefGo;

	public void OnClick()
	{
		shopManager.ClickCostumeCharSelectBtn(selectCharName);
	}
}
