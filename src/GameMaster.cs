/*
 * Runs the client side of the game-server account flow and forwards every other server request.
 * Init calls GetAuthKey, which checks ObscuredPrefs for a key stored under the user's sno. If
 * there is none, it requests a join. If there is one, it logs in directly. A successful join saves
 * the returned key and then logs in. onLoginComplete copies the user's currencies, counters,
 * characters, costumes and items into A.k.asf and KakaoLocalUser, then asks for the notice list.
 * onNoticeListComplete sorts the active notices into buckets, sets onLoginGameServer and hands
 * control to LoginManager. The remaining Request methods pass their arguments to NetGateway with
 * either the caller's callback or a local handler that only reports the result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using static HSPCore;
using CodeStage.AntiCheat.ObscuredTypes;

#region GameMaster

/// <summary>
/// Holds the account keys and call counters shared by the join, login and leave callbacks below.
/// </summary>
public class GameMaster : MonoBehaviour {
	private static GameMaster _instance;
	/// <summary>
	/// Reuses a GameMaster already in the scene if one exists, and otherwise creates a new object.
	/// Only an object created here is marked to survive scene loads. The `!_instance` test uses
	/// Unity's object truth check, so a destroyed instance counts as missing and is looked up
	/// again.
	/// </summary>
	public static GameMaster Instance {
		get {
			if( ! _instance) {
				_instance = FindObjectOfType(typeof(GameMaster)) as GameMaster;
				
				if( ! _instance) {
					GameObject obj = new GameObject("GameMaster");
					_instance = obj.AddComponent(typeof(GameMaster)) as GameMaster;

					DontDestroyOnLoad(_instance);
				}
			}

			return _instance;
		}
	}
	
	/// <summary>
	/// Becomes true only at the end of a successful notice-list load, which completes the login
	/// chain. RequestMailList refuses to run until then.
	/// </summary>
	public bool onLoginGameServer = false;	// 게임서버 로긴 여부 확인
	
	public string authKey = string.Empty;
	public string sessionKey = string.Empty;
	
	/// <summary>
	/// Both counters are set to -1 before a join or login and reset to 0 once login succeeds.
	/// </summary>
	public int callNumber = 100;
	public int prevCallNumber = 100;
	
	
	////// Common		
	public bool JsonDataContainsKey(JsonData data, string key) {
		bool result = false;
		
		if(data == null) return result;
		
		if(!data.IsObject) return result;
		
		IDictionary dictionary = data;
		if(dictionary == null) return result;
		
		if(dictionary.Contains(key)) result = true;
		
		return result;
	}

	void OnGUI()
	{
	}
	
	void Start() 
	{	
	}
	
	/// <summary>
	/// Entry point of the login chain. Everything after it runs through the network callbacks.
	/// </summary>
	public void Init()
	{
		GetAuthKey();
	}
		
	private void GetAuthKey() {
		// Marks the counters as "not logged in" before any request is made.
		prevCallNumber = callNumber = -1;

		// Mirrors the login type into the PlayMaker global isGuest flag so that state machines can
		// branch on it.
		if(A.k.asf.hspLoginType == HSPLoginType.Guest) 
		{
			PlayMakerGlobals.Instance.Variables.GetFsmBool("isGuest").Value = true;
		} else
		{
			PlayMakerGlobals.Instance.Variables.GetFsmBool("isGuest").Value = false;
		}
		
		authKey = ObscuredPrefs.GetString(KakaoLocalUser.Instance.sno.ToString()); // obscuredprefs 로 변경
		
		if (Debug.isDebugBuild) {
			Debug.Log("============================== GameMaster Init (ID) : "+KakaoLocalUser.Instance.sno.ToString());
		}
		
		// No stored key for this sno means the account must join first. A stored key skips
		// straight to login.
		if(authKey == null || authKey.Length == 0) {
			// A previous id in previousUserId on a non-guest login means the account is switching from guest.
			// The key stored under that id is read, and the switch flag userTypeChange = 1 is saved, before
			// joining with memberType 1.
			if(A.k.asf.previousUserId.Length > 0 && A.k.asf.hspLoginType != HSPLoginType.Guest)  
			{
				if (Debug.isDebugBuild) {
					Debug.Log("============================== Join - ChangeType (sno) : "+A.k.asf.previousUserId);
				}
				
				authKey = ObscuredPrefs.GetString(A.k.asf.previousUserId);                          // obscuredprefs 로 변경
				A.k.asf.userTypeChange = 1;                                                   // user guest -> user(kakao) 전환 여부
				ObscuredPrefs.SetInt(A.k.asf.userTypeChangeKey, A.k.asf.userTypeChange);          // obscuredprefs 로 변경
				RequestJoin(KakaoLocalUser.Instance.sno.ToString(), 1, A.k.asf.previousUserId); // 이전 카카오톡 계정 서버에 저장되어 있는 authkey 와 함께 전송
				
			} else 
			{
				if (Debug.isDebugBuild) {
					Debug.Log("============================== join - NewType (sno) :  "+A.k.asf.previousUserId);
				}
				
				// A fresh join clears any leftover conversion flag, both in memory and in prefs. A
				// guest joins with memberType 0 and every other login type with memberType 1, with
				// no previous id.
				A.k.asf.userTypeChange = -1;
				if(ObscuredPrefs.HasKey(A.k.asf.userTypeChangeKey)) { // obscuredprefs 로 변경
					ObscuredPrefs.DeleteKey(A.k.asf.userTypeChangeKey);	// obscuredprefs 로 변경
				} 
				
				string userId = KakaoLocalUser.Instance.sno.ToString();				
				int memberType = (A.k.asf.hspLoginType == HSPLoginType.Guest) ? 0 : 1;
				RequestJoin(userId, memberType, string.Empty);
			} 
		} else 
		{
			if (Debug.isDebugBuild) {
				Debug.Log("============================== auto Login (sno) : "+A.k.asf.previousUserId);
			}
			// Auto login also drops any stale conversion flag before calling RequestLogin.
			A.k.asf.userTypeChange = -1;
			if(ObscuredPrefs.HasKey(A.k.asf.userTypeChangeKey)) { // obscuredprefs 로 변경
				ObscuredPrefs.DeleteKey(A.k.asf.userTypeChangeKey);	// obscuredprefs 로 변경
			}
			RequestLogin();
			return;
		}
	}

    /// <summary>
    /// This overload sends only the user id. Its result goes to the same onJoinComplete handler as
    /// the three-argument overload.
    /// </summary>
    public void RequestJoin(string userID)
    {
		NetGateway.Instance.callJoin(userID, onJoinComplete);
        if (Debug.isDebugBuild)
        {
			Debug.Log(userID);
        }
    }

	/// <summary>
	/// beforeUid is the previous guest id when converting an account, and is empty for a new one.
	/// </summary>
	public void RequestJoin(string userID, int memberType, string beforeUid)
    {
		NetGateway.Instance.callJoin(userID, memberType, beforeUid, onJoinComplete);
    }
	
    /// <summary>
    /// The response goes to onLoginComplete, which loads all user state and continues to the notice
    /// list.
    /// </summary>
    public void RequestLogin()
    {
		NetGateway.Instance.callLogin(onLoginComplete);
    }

	/// <summary>
	/// On success, onLeaveComplete deletes the stored key and quits the application.
	/// </summary>
	public void RequestLeave()
	{
		NetGateway.Instance.callLeave(onLeaveComplete);
	}
	
	public void RequestNoticeList(TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callNoticeList(cb);
	}
	
	/// <summary>
	/// Until login has finished, the request is dropped and cb is never invoked, so callers must
	/// not wait on it.
	/// </summary>
	public void RequestMailList(long lastMailSeq, TorretiaNetManager.Callback cb)
    {
		if(!onLoginGameServer) {
			return;
		}
		
        NetGateway.Instance.callMailList(lastMailSeq, cb);
    }
	
	public void RequestWriteScore(string characterCombination, int score, int combo, int distance, int mode, int gain_exp, int gain_coin, bool is_best, int friend_cnt, int new_lv, int userLv, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callWriteScore(characterCombination, score, combo, distance, mode, gain_exp, gain_coin, is_best, friend_cnt, new_lv, userLv, cb);
	}
	
	// 보석구매
	public void RequestBuyJewel(int jewel, string itemId, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyJewel(jewel, itemId, cb);
	}
	
	// 옐로우 다이아 교환
	public void RequestBuyCoin(int getCoin, int useJewel, string itemId, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyCoin(getCoin, useJewel, itemId, cb);
	}
	
	// 생명
	public void RequestBuyHeart(int getHeart, int useCoin, int useJewel, string itemId, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyHeart(getHeart, useCoin, useJewel, itemId, cb);
	}
		
	// 캐릭터 구매
	public void RequestBuyChar(string characterId, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyCharacter(characterId, useCoin, useJewel, cb);
	}
	
	public void RequestUpgradeChar(string characterId, int lv, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callLevelupCharacter(characterId, lv, useCoin, 0, cb);
	}
	
	// 코스튬 구매
	public void RequestBuyCostume(string costumeId, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyCostume(costumeId, useCoin, useJewel, cb);
	}
	
	public void RequestBuyItem(string itemId, int qty, int useCoin, int useJewel)
	{
		NetGateway.Instance.callBuyItem(itemId, qty, useCoin, useJewel, onBuyItemComplete);
	}

	// 소셜메달 뽑기
	public void RequestBuySocialGacha(int usePoint, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyFriendshipGacha(usePoint, cb);
	}
	
	// 코인 뽑기
	public void RequestBuyCoinGacha(int useCoin, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyCoinGacha(useCoin, cb);
	}
	
	// 코인 뽑기 초기화
	public void RequestBuyGachaRefresh(int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callBuyGachaRefresh(useCoin, useJewel, cb);
	}
	// 아이템 지급
	public void RequestUseBuyItem(string data, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callUsebuyItem(data, cb);
	}	
	
	// 아이템 사용
	public void RequestUseItem()
	{
		string itemId = "i02"; // 사용할 아이템 아이디
		int qty = 5;           // 사용할 아이템 개수
		NetGateway.Instance.callUseItem(itemId, qty, onUseItemComplete);
	}
	
	// 보상
	public void RequestReward(int type, int reasonType, string itemId, int qty)
	{		
		// type and reasonType are narrowed to short without a range check. A value above 32767
		// wraps; for example, 40000 becomes -25536.
		NetGateway.Instance.callReward((short)type, (short)reasonType, itemId, qty, onRewardComplete);
	}
	
	public void RequestReward(int type, int reasonType, string itemId, int qty, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callReward((short)type, (short)reasonType, itemId, qty, cb);
	}
	
	public void RequestReward2(int reasonType, string data, int extra, TorretiaNetManager.Callback cb)
	{		
		NetGateway.Instance.callReward2((short)reasonType, data, extra, cb);
	}
	
	public void RequestEventReward(int noticeSeq, int step, string extra, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callEventReward(noticeSeq, step, extra, cb);
	}
	
	// 캐릭터 변경		
	public void RequestChangeChar()
	{		
	}
	
	// 코스튬 변경
	public void RequestChangeCostume()
	{
		string costumeStr1 = string.Empty;
		string costumeStr2 = string.Empty;
		NetGateway.Instance.callChangeCostume(costumeStr1, costumeStr2, onChangeCostumeComplete);
	}
	
	public void RequestAcceptMail(int mailSeq, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callAcceptMail(mailSeq, cb);
	}	
		
	public void RequestChangeMemberType()
	{
		NetGateway.Instance.callChangeMemberType(onChangeMemberType);
	}
	
	// 보석주기
	public void RequestSendJewel(string toSnsUid)
	{	
		// The sender's own sno goes along with the target uid, and both numeric arguments are
		// fixed at 0.
		NetGateway.Instance.callSendJewel(toSnsUid, KakaoLocalUser.Instance.sno.ToString(), 0, 0, onSendJewelComplete);
	}
	
	// 우정 메달 보내기
	public void RequestInvite(string toSnsUid, TorretiaNetManager.Callback cb)
    {
		// The toSnsUid argument is not sent; the counts come from friendInvitePoint and friendInviteCoin.
		NetGateway.Instance.callInvite(A.k.asf.friendInvitePoint, A.k.asf.friendInviteCoin, cb);
    }

	// 생명받기
	public void RequestAcceptHeart(int mailSeq, int gainPoint)
	{
		NetGateway.Instance.callAcceptHeart(mailSeq, gainPoint, onAcceptHeartComplete);
	}
	
	// 자랑하기	점수
	public void RequestShareScore(int gainPoint)
	{
		NetGateway.Instance.callShareScore(gainPoint, onShareScoreComplete);
	}

	// 자랑하기	거리 등
	public void RequestBragScore(int gainPoint)
	{
		NetGateway.Instance.callBragScore(gainPoint, onBragScoreComplete);
	}
		
	// 생명보내기
	public void RequestSendHeart(string toSnsUid, int gainPoint, TorretiaNetManager.Callback cb)
	{
		// Like the reply and request variants below, this attaches the local user's sno as the
		// sender.
		NetGateway.Instance.callSendHeart(toSnsUid, KakaoLocalUser.Instance.sno.ToString(), gainPoint, cb);
	}

	// 생명보내기
	public void RequestSendHeartReply(string toSnsUid, int gainPoint)
	{
		NetGateway.Instance.callSendHeartReply(toSnsUid, KakaoLocalUser.Instance.sno.ToString(), gainPoint, onSendHeartComplete);
	}	
		
	public void RequestRequestHeart(string toSnsUid, int gainPoint, TorretiaNetManager.Callback cb)
	{
		NetGateway.Instance.callRequestHeart(toSnsUid, KakaoLocalUser.Instance.sno.ToString(), gainPoint, cb);
	}
	
	////// CallBack
	private void onJoinComplete(TorretiaNetManager net) {
		if(net.isSuccess) {
			authKey = net.result["@k"].ToString();
			prevCallNumber = callNumber = -1;
			
			if (Debug.isDebugBuild) {
				Debug.Log("==============================  Join Success : "+net.resultCode);
			}
			
			// The key is saved under the current sno, so the next Init finds it and takes the
			// auto-login path.
			ObscuredPrefs.SetString(KakaoLocalUser.Instance.sno.ToString(), authKey); // obscuredprefs 로 변경
			RequestLogin();
						
			// A successful conversion join moves userTypeChange from 1 to 2 and saves it. Any other join
			// clears the stored flag.
			if(A.k.asf.userTypeChange == 1) { // kakao 로긴의 경우
				A.k.asf.userTypeChange = 2;
				ObscuredPrefs.SetInt(A.k.asf.userTypeChangeKey, A.k.asf.userTypeChange); // obscuredprefs 로 변경
			} else {
				A.k.asf.userTypeChange = -1;
				if(ObscuredPrefs.HasKey(A.k.asf.userTypeChangeKey)) { // obscuredprefs 로 변경
					ObscuredPrefs.DeleteKey(A.k.asf.userTypeChangeKey);	// obscuredprefs 로 변경
				} 
			}
		} else {
			switch(net.resultCode) {
			case -2: // 이미 가입된 id 일 경우
				if(Debug.isDebugBuild) {
					Debug.Log("==============================  ID exist already : "+net.resultCode);
				}
				// An existing account still returns its key. It is saved and used exactly as on
				// success, but the conversion flag is left as GetAuthKey set it.
				authKey = net.result["@k"].ToString();
				prevCallNumber = callNumber = -1;
				ObscuredPrefs.SetString(KakaoLocalUser.Instance.sno.ToString(), authKey); // obscuredprefs 로 변경
				RequestLogin();
				break;
				
			case -3:
				if(Debug.isDebugBuild) {
					Debug.Log("============================== ID is not valid : "+net.resultCode);
				}
				break;
				
			default	:
				if(Debug.isDebugBuild) {
					Debug.Log("============================== join Error : "+net.resultCode);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Deleting the stored key means the next launch has no key and will join again instead of
	/// logging in.
	/// </summary>
	private void onLeaveComplete(TorretiaNetManager net)
	{
		if(net.isSuccess)
		{
			if (Debug.isDebugBuild) {
				Debug.Log("============================== onLeaveGameServer : Success.");
			}
			prevCallNumber = callNumber = -1;
			
			ObscuredPrefs.DeleteKey(KakaoLocalUser.Instance.sno.ToString());		
			
            Application.Quit();
		} else 
		{
			if(Debug.isDebugBuild) {
				Debug.Log("============================== onLeaveGameServer : Error.");	
			}
		}		
	}
		
	/// <summary>
	/// Handles the login response by copying the server's user record into shared state. int.Parse
	/// or float.Parse throws on any field that is not numeric, and the remaining loading is then
	/// skipped, including the notice request at the end. A failed login is only logged, so the
	/// chain stops.
	/// </summary>
	private void onLoginComplete(TorretiaNetManager net) 
	{
		if (Debug.isDebugBuild) {
			Debug.Log("============================== gameSever Login : Success");
		}
		if(net.isSuccess) {		
			if(!net.result["@k"].Equals(string.Empty)) {
				authKey = net.result["@k"].ToString();
			}
			sessionKey = net.result["@s"].ToString();
			// From here on the session is treated as logged in for the counters.
			callNumber = prevCallNumber = 0;
			
			// Walks the per-level thresholds in levelUpExp, subtracting each one it fully covers. For
			// example, with levelUpExp = {100, 200} and exp 250, level becomes 1 and userExp keeps 150. If
			// every step is covered, level becomes levelUpExp.Length and userExp is zeroed.
			float accExp = float.Parse(net.result["user"]["exp"].ToString());
			// With an empty levelUpExp the loop never runs, so level stays 0 and userExp keeps its
			// previous value.
			int level = 0;
			for(int i = 0; i < A.k.asf.levelUpExp.Length; i++) {
				if(accExp >= A.k.asf.levelUpExp[i]) {
					accExp -= A.k.asf.levelUpExp[i];
					if(i == A.k.asf.levelUpExp.Length - 1) {
						level = A.k.asf.levelUpExp.Length;
						A.k.asf.userExp = 0;
						break;
					}
				} else {
					A.k.asf.userExp = accExp;
					level = i;
					break;
				}				
			}			
			A.k.asf.userLevel = level;							
			A.k.asf.userJewel = int.Parse(net.result["user"]["jewel"].ToString());
			A.k.asf.userCoin = int.Parse(net.result["user"]["coin"].ToString());
			A.k.asf.userSocialPoint = int.Parse(net.result["user"]["social_point"].ToString());		
			A.k.asf.userHeart = int.Parse(net.result["user"]["heart"].ToString());			
			
			A.k.asf.totalPlayCount = int.Parse(net.result["user"]["cm_play_cnt"].ToString());
			A.k.asf.totalDistance = int.Parse(net.result["user"]["cm_distance"].ToString());
			A.k.asf.totalCombo = int.Parse(net.result["user"]["cm_combo"].ToString());
			A.k.asf.socialGachaCount = int.Parse(net.result["user"]["cm_friendship_gacha"].ToString());
			A.k.asf.coinGachaCount = int.Parse(net.result["user"]["cm_coin_gacha"].ToString());
			
			A.k.asf.achievementData = net.result["user"]["achievement_data"].ToString();
			
			KakaoLocalUser.Instance.extraData.bestScore = int.Parse(net.result["user"]["cm_best_score"].ToString());
			KakaoLocalUser.Instance.extraData.bestCombo = int.Parse(net.result["user"]["cm_max_combo"].ToString());
			
			string bestCombination = net.result["user"]["cm_best_combination"].ToString();
			if(bestCombination == null) KakaoLocalUser.Instance.extraData.combineChar = string.Empty;
			else {
				// Only the part before the first '|' is kept; for example, "c01|c03" gives
				// combineChar "c01".
				string[] result = bestCombination.Split('|');
				KakaoLocalUser.Instance.extraData.combineChar = result[0];
			}
			
			A.k.asf.missionNum = int.Parse(net.result["mnum"].ToString());
			A.k.asf.mcoin = int.Parse(net.result["mcoin"].ToString());
			
			// The raw balance string is stored first because ApplyGachaBalance is called right
			// after it.
			A.k.asf.gachaBalanceData = net.result["balance_data"].ToString();	// client 뽑기 코인 별 등급
			A.k.asf.ApplyGachaBalance();
			
			for(int i = 0; i < net.result["characters"].Count; i++) {
				string characterCode = net.result["characters"][i]["character_id"].ToString();
				// Character codes carry a two-digit number at offsets 1–2, so "c05" yields 5,
				// which charCodeArray then maps to the slot in charLevel. A code shorter than three characters
				// throws here.
				int charId = int.Parse(characterCode.Substring(1, 2));
				A.k.asf.charLevel[A.k.asf.charCodeArray[charId]] = int.Parse(net.result["characters"][i]["lv"].ToString());
			}
			// Collects costume codes, each wrapped as "string(code)", and saves them below under
			// the CosItems tag.
			List<string> tempCosList = new List<string>();
			// Slots 5, 6 and 17 with no level add that character's charBaseCostumeCodes entry to the costume list.
			if(A.k.asf.charLevel[5] <= 0) {
				tempCosList.Add("string("+(string)A.k.asf.charBaseCostumeCodes[0]+")");
			}
			if(A.k.asf.charLevel[6] <= 0) {
				tempCosList.Add("string("+(string)A.k.asf.charBaseCostumeCodes[1]+")");
			}
			if(A.k.asf.charLevel[17] <= 0) {
				tempCosList.Add("string("+(string)A.k.asf.charBaseCostumeCodes[2]+")");
			}
			
			for(int i = 0; i < net.result["costumes"].Count; i++) {
				string costumeCode = net.result["costumes"][i]["costume_id"].ToString();
				// Costume ids carry the character number at offsets 1–2 and the costume slot at
				// offset 3. For example, "c052" marks costumeOwned[charCodeArray[5], 2] as owned.
				int charId = int.Parse(costumeCode.Substring(1, 2));
				A.k.asf.costumeOwned[A.k.asf.charCodeArray[charId],int.Parse(costumeCode.Substring(3, 1))] = 1;
			}
			// The loop index is used directly as the costume code rather than through
			// charCodeArray. Only indices 0–4 whose slot-2 costume is unowned are added; for
			// example, i = 3 adds "string(c032)".
			for(int i = 0; i < A.k.asf.charName.Length; i++) {
				if(A.k.asf.costumeOwned[i,2] <= 0) {
					if(i < 5) {
						tempCosList.Add("string(c0"+i+"2)");
					}
				}
			}
			// The whole list is saved again on every login, replacing the entry under the same
			// tag.
			ES2.Save<string>(tempCosList, "MyCosItems.txt?tag=CosItems");
			
			for(int i = 0; i < net.result["items"].Count; i++) {
				string itemId = net.result["items"][i]["item_id"].ToString();
				// Only the third character of the item id selects the slot in itemStock, so ids that
				// differ only in their first two characters share a slot.
				A.k.asf.itemStock[int.Parse(itemId.Substring(2,1))] = int.Parse(net.result["items"][i]["qty"].ToString());
			}
			// Called only after every field above has been filled.
			A.k.asf.OnServerDataLoaded();
						
			if (Debug.isDebugBuild) {
				Debug.Log("============================== Load gameServer Data : Success ");
			}				
			// Login is not complete yet; onNoticeListComplete finishes it.
			RequestNoticeList(onNoticeListComplete);
		} else {
			switch(net.resultCode) {
			case -2 :
				if (Debug.isDebugBuild) {
					Debug.Log("============================== gameSever Login (Invalid)" );
				}
				break;
			default :
				if (Debug.isDebugBuild) {
					Debug.Log("============================== gameServer Login Error : "+net.resultCode);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Handles the notice list, which is the last step of the login chain. Only on success does it
	/// set onLoginGameServer and advance LoginManager. A failed request is only logged.
	/// </summary>
	private void onNoticeListComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			// All notice buckets are rebuilt from scratch on each load.
			A.k.asf.inviteEventNoticeList.Clear();
			A.k.asf.noticeList.Clear();
			A.k.asf.dailyEventList.Clear();
			A.k.asf.eventLogin.Clear();
			A.k.asf.loginEventNoticeList.Clear();
			A.k.asf.inviteEventList.Clear();
			A.k.asf.inviteRewardSteps.Clear();
			A.k.asf.noticeEventList.Clear();
			
			// A single timestamp is used for every active-window and mute comparison in this pass.
			int currTs = A.k.asf.GetCurrentTimeStamp();
			if(Debug.isDebugBuild) {
				Debug.Log("=================================== currTs : "+currTs);
			}
			for (int i = 0 ; i < net.result["list"].Count ; i++) 
			{
				NoticeInfo data = new NoticeInfo();
				JsonData info = net.result["list"][i];
				
				data.notice_seq = int.Parse(info["notice_seq"].ToString());
				data.notice_type = int.Parse(info["notice_type"].ToString());
				data.img_url = info["img_url"].ToString();
				data.link = info["link"].ToString();
				data.start_ts = info["start_ts"].ToString();
				data.end_ts = info["end_ts"].ToString();
				if(Debug.isDebugBuild) {
					Debug.Log("=================================== imageUrl (" + data.img_url + ")");
				}
				data.jsonData =info["data_json"].ToString();
												
				data.extraStr = info["extra"].ToString();
				data.step = int.Parse(info["step"].ToString());

				// A notice counts as active only strictly between start_ts and end_ts. With start
				// 100 and end 200, currTs 100 is skipped and 150 is accepted. Inactive notices are
				// ignored entirely, including the mute bookkeeping below.
				if(int.Parse(data.start_ts) < currTs && int.Parse(data.end_ts) > currTs) 
				{					
					// Type 4 carries sale entries. Each entry has an "off" value and a
					// comma-separated "items" list, and every listed id receives that value.
					if(data.notice_type == 4) 
					{
						JsonData jsonData = JsonMapper.ToObject(data.jsonData);
						for(int k = 0; k < jsonData.Count; k++) 
						{
							int offValue = int.Parse(jsonData[k]["off"].ToString());
							string saleItemAll = jsonData[k]["items"].ToString();
							string[] itemSplitArr = saleItemAll.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
							if(Debug.isDebugBuild) {
								Debug.Log("============================ sale item all : "+saleItemAll);
							}
							for(int s = 0; s < itemSplitArr.Length; s++) 
							{ 
								// Empty entries (for example from a trailing comma) are dropped by the split.
								if(itemSplitArr[s].Substring(0,1) == "c" && itemSplitArr[s].Length > 3) {
									A.k.asf.charSaleValue[A.k.asf.charCodeArray[int.Parse(itemSplitArr[s].Substring(1,2))],int.Parse(itemSplitArr[s].Substring(3,1))] = offValue;
									if(Debug.isDebugBuild) {
										Debug.Log("============================ sale item all : "+itemSplitArr[s]+", off : "+offValue);
									}
								}
								else if(itemSplitArr[s].Substring(0,1) == "i") { 
									// Item ids take their two-digit number from offsets 1–2, so
									// "i03" writes itemSalePercent[3].
									A.k.asf.itemSalePercent[int.Parse(itemSplitArr[s].Substring(1,2))] = offValue;
								}
								else if(itemSplitArr[s].Substring(0,1) == "g") { 
									// Gacha ids carry a one-based index at offset 2, so "g01"
									// writes gachaSalePercent[0].
									A.k.asf.gachaSalePercent[int.Parse(itemSplitArr[s].Substring(2,1)) - 1] = offValue;
								}
								else if(itemSplitArr[s] == "js") {
									// The three pack codes js, cs and hs map to packSalePercent
									// slots 0, 1 and 2.
									A.k.asf.packSalePercent[0] = offValue;
								}
								else if(itemSplitArr[s] == "cs") {
									A.k.asf.packSalePercent[1] = offValue;
								} 
								else if(itemSplitArr[s] == "hs") {
									A.k.asf.packSalePercent[2] = offValue;
								}
							}
						}
					}
					else if(data.notice_type == 2 || 
						data.notice_type == 3) 
					{
						// Types 2 and 3 carry one reward step per JSON entry. Type 2 steps go to
						// eventLogin and type 3 steps go to inviteRewardSteps.
						JsonData jsonData = JsonMapper.ToObject(data.jsonData);
						for(int p = 0; p < jsonData.Count; p++) 
						{		
							InviteEventInfo mInfo = new InviteEventInfo();
							if(data.notice_type == 3) 
							{
								// For type 3, the first entry without a non-empty "num" ends the
								// loop, and any steps after it are dropped. The notice itself is
								// still added below.
								if(JsonDataContainsKey(jsonData[p], "num")) 
								{
									if(jsonData[p]["num"] != null && jsonData[p]["num"].ToString().Length > 0)
									{
										mInfo.num = int.Parse(jsonData[p]["num"].ToString());
										if(Debug.isDebugBuild) {
											Debug.Log("=================================== invite  "+(p + 1)+" phase (need invite num) : "+jsonData[p]["num"].ToString());
										}
									} else
									{
										break;
									}
								} else 
								{
									break;
								}
							}
							
							// Because this is an else-if chain, only the first key present in the
							// order jewel, coin, point, heart, items is read from each entry.
							if(JsonDataContainsKey(jsonData[p], "jewel")) { 
								mInfo.jewel = int.Parse(jsonData[p]["jewel"].ToString()); 
								if(Debug.isDebugBuild) {
									Debug.Log("=================================== invite keyName (jewel) : "+jsonData[p]["jewel"].ToString() );	
								}
							}
							else if(JsonDataContainsKey(jsonData[p], "coin")) { 
								mInfo.coin = int.Parse(jsonData[p]["coin"].ToString()); 
								if(Debug.isDebugBuild) {
									Debug.Log("=================================== invite keyName (coin) : "+jsonData[p]["coin"].ToString() );	
								}
							}	
							else if(JsonDataContainsKey(jsonData[p], "point")) { 
								mInfo.point = int.Parse(jsonData[p]["point"].ToString()); 
								if(Debug.isDebugBuild) {
									Debug.Log("=================================== invite keyName (point) : "+jsonData[p]["point"].ToString() );	
								}
							}	
							else if(JsonDataContainsKey(jsonData[p], "heart")) { 
								mInfo.heart = int.Parse(jsonData[p]["heart"].ToString());  
								if(Debug.isDebugBuild) {
									Debug.Log("=================================== invite keyName (heart) : "+jsonData[p]["heart"].ToString() );	
								}
							}
							else if(JsonDataContainsKey(jsonData[p], "items")) { 
								mInfo.items = jsonData[p]["items"].ToString(); 
								if(Debug.isDebugBuild) {
									Debug.Log("=================================== invite keyName (items) : "+jsonData[p]["items"].ToString() );	
								}
							}	
							
							if(data.notice_type == 2) 
							{
								A.k.asf.eventLogin.Add(mInfo);
							} else if(data.notice_type == 3) 
							{
								A.k.asf.inviteRewardSteps.Add(mInfo);
							}
						}
						// The notice is added to its event list only after all of its steps have
						// been parsed.
						if(data.notice_type == 2) 
						{
							A.k.asf.dailyEventList.Add(data);
						} else if(data.notice_type == 3) 
						{
							A.k.asf.inviteEventList.Add(data);
						}
					}
					else if(data.notice_type == 7)
					{
						A.k.asf.loginEventNoticeList.Add(data);
					} else if(data.notice_type == 8)
					{
						A.k.asf.noticeEventList.Add(data);
					}
					
					// Advances noticeMuteMax up to the highest seen mark below this notice's seq, saves it,
					// and removes those older per-notice marks. Marks at or above the current seq
					// are left alone.
					for(int k = A.k.asf.noticeMuteMax ; k < data.notice_seq ; k++) {
						if(ObscuredPrefs.HasKey(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteKey + k)) {
							A.k.asf.noticeMuteMax = k;
							ObscuredPrefs.SetInt(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteMaxKey, A.k.asf.noticeMuteMax);
							ObscuredPrefs.DeleteKey(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteKey + k);
						}
					}
					
					// A notice with a mute mark reappears only once the stored time is earlier
					// than currTs, and the mark is then deleted. Otherwise it stays hidden for
					// this load.
					if(ObscuredPrefs.HasKey(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteKey + data.notice_seq)) {
						int tempTime = ObscuredPrefs.GetInt(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteKey + data.notice_seq);
						if(tempTime < currTs) // 다음날 부터 다시 보도록
						{
							// Type 3 notices go to the invite-notice bucket and every other type
							// to noticeList. The else branch below applies the same split.
							if(data.notice_type == 3) {
								A.k.asf.inviteEventNoticeList.Add(data);
							}
							else {
								A.k.asf.noticeList.Add(data);
							}
							ObscuredPrefs.DeleteKey(A.k.asf.userKeyPrefix + A.k.asf.noticeMuteKey + data.notice_seq);
						}
					} else { 
						if(data.notice_type == 3) {
								A.k.asf.inviteEventNoticeList.Add(data);
						} else {
							A.k.asf.noticeList.Add(data);
						}
					}
				}
			}	
						
			if(Debug.isDebugBuild) {
				Debug.Log("=================================== onNoticeReadList Success (count) : " + A.k.asf.noticeList.Count);
			}	
			
			// Only now is login complete: the flag checked by RequestMailList is set and
			// LoginManager moves to its next phase.
			A.k.asf.inGameScene = false;
				
			onLoginGameServer = true;
			LoginManager.Instance.loginWhere = LoginMngWhere.GAMESERVER_COMPLETE;
			LoginManager.Instance.PlayCurrentPhase();
		} else {
			if(Debug.isDebugBuild) {
				Debug.Log("ERROR : result code = " + net.resultCode);
			}	
		}
	}	
	
	/// <summary>
	/// Like most of the handlers below, this only reports success or the result code and changes no
	/// state.
	/// </summary>
	private void onMailListComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			if(Debug.isDebugBuild) {
				Debug.Log("=================================== callMailList : result = Success ");
			}	

		} else {
			// Failures are written through OutputText even though success is logged only in debug
			// builds.
			A.k.asf.OutputText("=================================== ERROR : result code = " + net.resultCode);	
		}
	}	
	
	private void onWriteScoreComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callWriteScore : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	private void onBuyJewelComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyJewel : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	private void onBuyCoinComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyGold : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	private void onBuyHeartComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyHeart : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	private void onBuyCharComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyCharacter : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	private void onBuyCostumeComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyCostume : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// Target of RequestBuyItem, which offers no caller callback.
	/// </summary>
	private void onBuyItemComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBuyItem : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// Target of RequestUseItem.
	/// </summary>
	private void onUseItemComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callUseItem : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// Target of the RequestReward overload without a callback.
	/// </summary>
	private void onRewardComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callReward : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	private void onChangeCharComplete(TorretiaNetManager net) 
	{
	}
		
	/// <summary>
	/// Target of RequestChangeCostume.
	/// </summary>
	private void onChangeCostumeComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callChangeCostume : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}

	private void onAcceptMailComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callAcceptMail : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// Target of RequestChangeMemberType.
	/// </summary>
	private void onChangeMemberType(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callChangeMemberType : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}

	private void onSendMailComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callSendMail : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}

	/// <summary>
	/// Target of RequestSendJewel.
	/// </summary>
	private void onSendJewelComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callInvite : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}

	/// <summary>
	/// Target of RequestAcceptHeart.
	/// </summary>
	private void onAcceptHeartComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callAcceptHeart : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// Target of RequestShareScore.
	/// </summary>
	private void onShareScoreComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callShareScore : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
		
	/// <summary>
	/// Target of RequestBragScore.
	/// </summary>
	private void onBragScoreComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callBragScore : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	// 초대하기
	private void onInviteComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callInvite : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
		
	/// <summary>
	/// Target of RequestSendHeartReply. RequestSendHeart uses the caller's callback instead.
	/// </summary>
	private void onSendHeartComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callSendHeart : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
	
	/// <summary>
	/// RequestRequestHeart passes the caller's callback, so its result does not reach this handler.
	/// </summary>
	private void onRequestHeartComplete(TorretiaNetManager net) 
	{
		if(net.isSuccess) 
		{
			A.k.asf.OutputText("callRequestHeart : result = Success ");
		} else {
			A.k.asf.OutputText("ERROR : result code = " + net.resultCode);
		}
	}
}

#endregion
