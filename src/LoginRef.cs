/*
 * Drives the login screen's alert popup, status label and startup resource loading.
 * AlertLoginError picks the popup text from an error code and shows the popup, and the popup's OK
 * handler then quits the application. LoadLoginResource sets loadPreLoad to false and starts the
 * LoadResource coroutine. After a frame's delay, that coroutine creates the BGM and pool prefabs
 * only when their singletons are absent, and then sets the flag to true.
 */
using UnityEngine;
using System.Collections;

public class LoginRef : MonoBehaviour
{
	/**
		anonymous  login fail alert PopUp
	 */
	public GameObject alertPopupGo;
	public UILabel alertPopupLabel;


	public UILabel loginStateLabel;

	// resource
	public bool loadPreLoad;
	public Transform bgmPrefab;
	public Transform poolPrefab;

	//----------------------------------------
	//login fail alert PopUp
	//----------------------------------------
	public void AlertLoginError(int code)
	{
		// Codes -2000 and 61442 share one message. Any code that matches no branch falls to the
		// generic text, so 42 shows "Error (code : 42)".
		if(code == -1000)
		{
			alertPopupLabel.text = "GAME INSPECTION";
		}
		else if(code == -2000)
		{
			alertPopupLabel.text = "The network is not stable.\nPlease try Puzzle Run again.";
		}
		/**
			anonymous login error code
		 */
		else if(code == 61442)
		{
			alertPopupLabel.text = "The network is not stable.\nPlease try Puzzle Run again.";
		}
		/**
			player info error code
		 */
		else if (code == 9000001)
		{
			alertPopupLabel.text = "Request World Infomation Failed.\nPlease try Puzzle Run again.";
		}
		else if (code == 9000002)
		{
			alertPopupLabel.text = "Request Friend Infomation Failed.\nPlease try Puzzle Run again.";
		}
		else if (code == 9000003)
		{
			alertPopupLabel.text = "Request Rank Infomation Failed.\nPlease try Puzzle Run again.";
		}
		else
		{
			alertPopupLabel.text = "Error (code : " + code + ")";
		}
		// The popup is shown only after its text is set, for every code.
		alertPopupGo.SetActive(true);
	}

	//----------------------------------------
	//anonymous login fail alert PopUp Close Button Listener
	//----------------------------------------
	public void ClickPopupOkBtn()
	{
		// The OK button ends the application rather than offering a retry.
		Application.Quit();
	}

	// real login state label set
	public void SetLoginState(string ment)
	{
		loginStateLabel.text = ment;
	}

	//----------------------------------------
	//load login resource
	//----------------------------------------
	public void LoadLoginResource()
	{
		loadPreLoad = false;

		StartCoroutine(LoadResource());
	}
	

	IEnumerator LoadResource()
	{
		// Waiting zero seconds still yields, which moves the creation work to a later frame
		// instead of running it inside the LoadLoginResource call.
		yield return new WaitForSeconds(0.0f);
		
		// The existing singleton is checked first, so repeated loads don't create a second BGM
		// object. The log reads Instance right after Instantiate, so it reports "create BGM" only
		// if the new object registered itself while being instantiated.
		if(BgmManager.Instance == null)
		{
			Instantiate(bgmPrefab,  Vector3.zero, Quaternion.identity);
			
			if(Debug.isDebugBuild)
				Debug.Log ("============================== LoadingScene : " + (BgmManager.Instance == null ? "BGM NULL" : "create BGM "  )	);
		}
		
		if(SpawnPools.Instance == null)
		{
			Instantiate(poolPrefab,  Vector3.zero, Quaternion.identity);
			
			if(Debug.isDebugBuild)
				Debug.Log ("============================== LoadingScene : " + (SpawnPools.Instance == null ? "SpawnPools NULL" : "create SpawnPools "  )	);
		}
		
		
		// Both checks run with no yield between them, so this is set in the same frame as the
		// creation.
		loadPreLoad = true;

	}

}
