using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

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
	public bool onProgressWorldRank;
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
			KakaoFriends.Instance.LoadFriends(KakaoLocalUser.Instance.sno);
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
		A.k.asf.hspLoginType = type;
		LoginType = type == HSPCore.HSPLoginType.Guest ? eLoginType.Guest
			: type == HSPCore.HSPLoginType.HSPLoginTypeFacebook ? eLoginType.Facebook : eLoginType.Kakao;
		NextPhase(type == HSPCore.HSPLoginType.Guest ? LoginMngWhere.GUEST_HSPCORE_COMPLETE : LoginMngWhere.HSPCORE_COMPLETE);
	}

	// ---------------------------------------------------------------- ranking

	/// <summary>
	/// Reports a score (0 only asks for the rank) with the player's extra data; with answer set, the
	/// shop gets the player's score and rank among the friends.
	/// </summary>
	public void ReportScore(int score, string extraJson, bool answer)
	{
		HSPScore mine = HSPRanking.Report(KakaoLocalUser.Instance.sno, score, extraJson);
		if (answer)
			StartCoroutine(AnswerScore(mine));
	}

	IEnumerator AnswerScore(HSPScore mine)
	{
		yield return null;
		int rank = 1;
		foreach (KakaoFriends.Friend friend in KakaoFriends.Instance.appFriends)
			if (friend.sno != mine.memberNo && HSPRanking.Of(friend.sno).score > mine.score)
				rank++;
		A.k.asf.shopManager.OnQueryScoreCallback(mine, rank);
	}

	/// <summary>
	/// Fills the friends' scores, extra data and heart timers, best first, and has the shop list them.
	/// </summary>
	public void LoadFriendRank()
	{
		A.k.asf.friendsBySno.Clear();
		foreach (KakaoFriends.Friend friend in KakaoFriends.Instance.appFriends)
		{
			Fill(friend, HSPRanking.Of(friend.sno));
			string pair = (string)A.k.asf.saveKeyPrefix + KakaoLocalUser.Instance.sno;
			if (ES2.Exists(pair + A.k.asf.sendHeartKey + friend.sno)) friend.sendHeartTimeTick = ES2.Load<long>(pair + A.k.asf.sendHeartKey + friend.sno);
			if (ES2.Exists(pair + A.k.asf.requestHeartKey + friend.sno)) friend.requestHeartTimeTick = ES2.Load<long>(pair + A.k.asf.requestHeartKey + friend.sno);
			A.k.asf.friendsBySno[friend.sno.ToString()] = friend;
		}
		KakaoFriends.Instance.appFriends.Sort((a, b) => b.score.CompareTo(a.score));
		// Friends invited lately wait for their invite cooldown before they are listed again.
		KakaoFriends.Instance.inviteFriends.RemoveAll(f => ES2.Exists(A.k.asf.saveKeyPrefix + A.k.asf.m_UserID + f.userid)
			&& ES2.Load<long>(A.k.asf.saveKeyPrefix + A.k.asf.m_UserID + f.userid) > A.k.asf.GetCurrentTime().Ticks);
		A.k.asf.shopManager.InitDragPanel(false);
	}

	/// <summary>
	/// Lists every member's best score, best first, and has the shop show it.
	/// </summary>
	public void LoadWorldRank()
	{
		onProgressWorldRank = true;
		StartCoroutine(WorldRank());
	}

	IEnumerator WorldRank()
	{
		yield return null;
		List<KakaoFriends.Friend> world = new List<KakaoFriends.Friend>();
		foreach (HSPScore score in HSPRanking.All())
		{
			KakaoFriends.Friend friend = new KakaoFriends.Friend();
			friend.sno = score.memberNo;
			Fill(friend, score);
			world.Add(friend);
		}
		KakaoFriends.Instance.worldFriend = world;
		onProgressWorldRank = false;
		A.k.asf.shopManager.d55LoadingFogGo.SetActive(false);
		A.k.asf.shopManager.InitDragPanel(true);
	}

	static void Fill(KakaoFriends.Friend friend, HSPScore score)
	{
		friend.score = score.score;
		KakaoExtraData reported = JsonMapper.ToObject<KakaoExtraData>(score.extra);
		reported.userId = friend.extraData.userId.Length > 0 ? friend.extraData.userId : reported.userId;
		reported.nickname = friend.extraData.nickname.Length > 0 ? friend.extraData.nickname : reported.nickname;
		friend.extraData = reported;
	}

	/// <summary>
	/// A friend's profile picture; with no picture (no art here) a blank one.
	/// </summary>
	public Texture GetProfileImage(string sno, string url, UITexture target)
	{
		Texture2D picture = new Texture2D(1, 1);
		picture.name = url;
		return picture;
	}

	// ---------------------------------------------------------------- billing

	/// <summary>
	/// Buys a jewel pack through HSP billing; its answer (paid or not) goes to the run's jewel shop
	/// while a run is on, else to the shop scene's.
	/// </summary>
	public void PurchaseJewel(string code)
	{
		HSPBilling.Purchase(code, paid => { if (A.k.asf.gm) A.k.asf.gm.onBuyJewelFromHsp(paid); else A.k.asf.shopManager.onBuyJewelFromHsp(paid); });
	}
}
