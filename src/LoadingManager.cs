/*
 * Drives the loading screen. Loading starts either at once or from the start button. It then holds
 * the next scene's activation until the game-server login flag turns true. StartLoading clears
 * that flag, starts one of two coroutines, loads local data and calls GameMaster.Instance.Init.
 * Each coroutine checks the flag every 0.1 seconds before letting its scene activate. Login errors
 * show a popup whose OK button quits the app.
 */
using UnityEngine;
using System.Collections;

public class LoadingManager : MonoBehaviour {
	
	public Transform 	bgmPrefab;
	public Transform	poolPrefab;
	public UILabel 		loadStateLabel;
	public GameObject 	startBtnGo;
	public GameObject 	networkErrorPopupGo;
	public UILabel 		networkErrorLabel;
	bool 				duplicated = false;
	bool 				networkError = false;
	public 	string 		nextScene	= "0815_Shop";
	bool 				permissionGameServer;
	
	void Start() 
	{
		// Registered before loading begins, so errors from the login started in StartLoading reach
		// DuplicatedLogin.
		A.k.asf.onLoginError = DuplicatedLogin;
		
		// After a reload following absence, the flag is cleared and loading waits for the start
		// button instead.
		if(A.k.asf.reloadedAfterAbsence == false)
		{
			startBtnGo.SetActive(false);
			StartLoading();
		}
		else
		{
			A.k.asf.reloadedAfterAbsence 	= false;
			startBtnGo.SetActive(true);
		}
	}
	
	public void StartLoading() 
	{
		SetLoadState("LOADING RESOURCE >>>>");
		
		// The frame rate, sleep and session setup runs only when no login is already recorded.
		if(GameMaster.Instance.onLoginGameServer == false)
		{
			QualitySettings.vSyncCount 		= 0;
			Application.targetFrameRate 	= 30;
			Screen.sleepTimeout 			= SleepTimeout.NeverSleep;
			A.k.asf.ResetSession();
		}
		else
		{
		}
		// Cleared before the coroutines start polling; a leftover true would let the scene
		// activate before this login finishes.
		GameMaster.Instance.onLoginGameServer = false;
		
		if(ShopLoader.Instance == null) {
			StartCoroutine(GoNextScene());
		}else {
			StartCoroutine(PreloadShop());
		}
		
		SetLoadState("LOADING RESOURCE >>>> >>>>");
		
		A.k.asf.LoadLocalData();
		
		SetLoadState("LOGIN TO GAMESERVER >>>>");
		GameMaster.Instance.Init();
	}
	
	public void SetLoadState(string ment)
	{
		loadStateLabel.text = ment;
	}
	
	IEnumerator PreloadShop() {
		permissionGameServer = false;
		ShopLoader shop = ShopLoader.Instance;
		AsyncOperation async = shop.async;
		
		while(GameMaster.Instance.onLoginGameServer == false) {
			yield return new WaitForSeconds(0.1f);
		}
		if(Debug.isDebugBuild)
			Debug.Log("============================== LoadingScene (check gameServer Login) : Complete. ");
		// The shop loader object is destroyed before the scene load it holds is allowed to
		// activate.
		DestroyImmediate(shop.gameObject);
		
		async.allowSceneActivation = true;
	}
	
	IEnumerator GoNextScene() {
		permissionGameServer = false;
		AsyncOperation async = Application.LoadLevelAsync(nextScene);
		async.allowSceneActivation = false;
		if(Debug.isDebugBuild)
			Debug.Log("============================== LoadingScene : ani Complete ");
		
		while(GameMaster.Instance.onLoginGameServer == false) {
			yield return new WaitForSeconds(0.1f);
		}
		if(Debug.isDebugBuild)
			Debug.Log("============================== LoadingScene (check gameServer Login) : Complete. ");
	
		async.allowSceneActivation = true;
	}
	
	/// <summary>
	/// InvalidAppVersion and NotMultiPlayAccount change nothing here, and unlisted codes are
	/// ignored.
	/// </summary>
	public void DuplicatedLogin(int errorType)
	{
		if(errorType == (int)ErrorLogin.DuplicatedMemberId)
		{
			duplicated 						= true;
			networkErrorLabel.text			= A.k.asf.serverMsgDuplicatedLogin;
			networkErrorPopupGo.SetActive(true);
		}
		else if(errorType == (int)ErrorLogin.ServerFail)
		{
			networkError 					= true;
			networkErrorLabel.text			= A.k.asf.serverMsgNetworkError;
			networkErrorPopupGo.SetActive(true);
		}
		else if(errorType == (int)ErrorLogin.InvalidAppVersion || errorType == (int)ErrorLogin.NotMultiPlayAccount)
		{
			
		}
		else if(errorType == (int)ErrorLogin.InvalidAppKey)
		{
			networkError 					= true;
			networkErrorLabel.text			= A.k.asf.serverMsgForceQuit;
			networkErrorPopupGo.SetActive(true);
		}
	}
	
	public void ClickAlertOKBtn()
	{
		// Quits only when a popup flag is set; otherwise the click does nothing.
		if(duplicated)
		{
			duplicated						= false;
			Application.Quit();
			
		}
		else if(networkError)
		{
			networkError 					= false;
			Application.Quit();
		}
	}
}
