using UnityEngine;
using System.Collections;

/// <summary>
/// Phases of the login; the names are the events of LoginStateMessage.stateDict.
/// </summary>
public enum LoginMngWhere
{
	START_GAME, RESTART_GAME,
	HSPCORE_WAIT, HSPCORE_START, HSPCORE_COMPLETE,
	FACEBOOK_WAIT, FACEBOOK_START, FACEBOOK_COMPLETE,
	HSP_FRIEND_WAIT, HSP_FRIEND_START, HSP_FRIEND_COMPLETE,
	GAMESERVER_WAIT, GAMESERVER_START, GAMESERVER_COMPLETE,
	ACTIVATE_NEXT_SCENE,
	GUEST_HSPCORE_COMPLETE, GUEST_GAMESERVER_WAIT, GUEST_GAMESERVER_COMPLETE,
}

public enum eLoginType { Guest, Kakao, Facebook }

/// <summary>
/// Login driver of the first scene. It signs in through HSP, steps through the phases that
/// LoginStateMessage names (showing each on LoginRef), has LoginRef create the music and pool managers,
/// and hands over to the "Loading" scene, where GameMaster logs in to the game server and reports back
/// with GAMESERVER_COMPLETE. It lives on across scenes; a new login scene's driver replaces it.
/// </summary>
public class LoginManager : MonoBehaviour
{
	public static LoginManager Instance;

	public LoginMngWhere loginWhere = LoginMngWhere.START_GAME;
	public eLoginType LoginType;
	public string loadingScene = "Loading";

	LoginStateMessage stateMessage = new LoginStateMessage();
	LoginRef loginRef;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			loginWhere = LoginMngWhere.RESTART_GAME;
			Destroy(Instance.gameObject);
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		loginRef = FindObjectOfType(typeof(LoginRef)) as LoginRef;
		PlayCurrentPhase();
	}

	/// <summary>
	/// Shows the state that the current phase triggers and runs that phase.
	/// </summary>
	public void PlayCurrentPhase()
	{
		string state = stateMessage.stateDict[loginWhere.ToString()];
		if (Debug.isDebugBuild)
			Debug.Log("============================== LoginManager : " + loginWhere + " -> " + state);
		if (state.Length > 0 && loginRef != null)
			loginRef.SetLoginState(state);

		switch (loginWhere)
		{
		case LoginMngWhere.START_GAME:
		case LoginMngWhere.RESTART_GAME:
			StartCoroutine(LoadResource());
			break;
		case LoginMngWhere.HSPCORE_WAIT:
			HSPCore.GetInstance().Login(OnSignIn);
			break;
		case LoginMngWhere.HSPCORE_COMPLETE:
			NextPhase(LoginType == eLoginType.Facebook ? LoginMngWhere.FACEBOOK_WAIT : LoginMngWhere.HSP_FRIEND_WAIT);
			break;
		case LoginMngWhere.FACEBOOK_WAIT:
			NextPhase(LoginMngWhere.FACEBOOK_COMPLETE);
			break;
		case LoginMngWhere.FACEBOOK_COMPLETE:
			NextPhase(LoginMngWhere.HSP_FRIEND_WAIT);
			break;
		case LoginMngWhere.HSP_FRIEND_WAIT:
			NextPhase(LoginMngWhere.HSP_FRIEND_COMPLETE);
			break;
		case LoginMngWhere.HSP_FRIEND_COMPLETE:
			NextPhase(LoginMngWhere.GAMESERVER_WAIT);
			break;
		case LoginMngWhere.GUEST_HSPCORE_COMPLETE:
			NextPhase(LoginMngWhere.GUEST_GAMESERVER_WAIT);
			break;
		case LoginMngWhere.GAMESERVER_WAIT:
		case LoginMngWhere.GUEST_GAMESERVER_WAIT:
			// The game server login runs in the Loading scene (GameMaster), which reports GAMESERVER_COMPLETE.
			Application.LoadLevel(loadingScene);
			break;
		case LoginMngWhere.GAMESERVER_COMPLETE:
		case LoginMngWhere.GUEST_GAMESERVER_COMPLETE:
			loginWhere = LoginMngWhere.ACTIVATE_NEXT_SCENE;
			break;
		}
	}

	void NextPhase(LoginMngWhere next)
	{
		StartCoroutine(RunNextPhase(next));
	}

	// One phase a frame, so each state shows on the login screen.
	IEnumerator RunNextPhase(LoginMngWhere next)
	{
		yield return null;
		loginWhere = next;
		PlayCurrentPhase();
	}

	IEnumerator LoadResource()
	{
		loginRef.LoadLoginResource();
		while (!loginRef.loadPreLoad)
			yield return null;
		loginWhere = LoginMngWhere.HSPCORE_WAIT;
		PlayCurrentPhase();
	}

	void OnSignIn(int errorCode)
	{
		if (errorCode != 0)
		{
			if (Debug.isDebugBuild)
				Debug.Log("============================== LoginManager : sign-in refused (" + errorCode + ")");
			loginRef.AlertLoginError(errorCode);
			return;
		}
		HSPCore hsp = HSPCore.GetInstance();
		HSPCore.HSPLoginType type = hsp.GetLoginType();
		KakaoLocalUser.Instance.sno = hsp.GetMemberNo();
		A.k.asf.me = type;
		LoginType = type == HSPCore.HSPLoginType.Guest ? eLoginType.Guest
			: type == HSPCore.HSPLoginType.HSPLoginTypeFacebook ? eLoginType.Facebook : eLoginType.Kakao;
		NextPhase(type == HSPCore.HSPLoginType.Guest ? LoginMngWhere.GUEST_HSPCORE_COMPLETE : LoginMngWhere.HSPCORE_COMPLETE);
	}
}
