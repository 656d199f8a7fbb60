/*
 * Sends each named server command through one shared gateway object and makes the requests run one
 * after another, in ticket order. Every public call method builds a string dictionary of its
 * parameters and starts callCommon as a coroutine on this object. callCommon takes a ticket from
 * GameMaster.prevCallNumber and waits until GameMaster.callNumber has caught up. It then appends
 * the auth key, session key and sequence number and runs a TorretiaNetManager post. While the post
 * runs, the indicator is shown and slow or stalled waits are reported through the cached server
 * status handler. Finally callNumber advances and the finished manager goes to the caller's
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class NetGateway : MonoBehaviour
{
	/// <summary>
	/// Object whose NetIndicator component is switched on while requests are outstanding; when left
	/// unset, showIndicator returns at once and nothing is shown or counted.
	/// </summary>
	public GameObject		indicator;
	
	
	/// <summary>
	/// Number of requests currently holding the indicator on, so overlapping calls keep it visible
	/// until the last one ends.
	/// </summary>
	private	int						callCount;
	
	
	private	static	NetGateway	_instance;
	
	/// <summary>
	/// Lazily resolves the singleton: first any NetGateway already in the scene, otherwise a new
	/// GameObject carrying one, which is passed to DontDestroyOnLoad so it survives scene loads. An
	/// instance found in the scene is not passed to DontDestroyOnLoad here.
	/// </summary>
	public	static	NetGateway	Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(NetGateway)) as NetGateway;

				if (_instance == null)
				{
					_instance = new GameObject("NetGateway").AddComponent(typeof(NetGateway)) as NetGateway;
					DontDestroyOnLoad(_instance);
				}
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Reference-counts indicator use: true increments and shows, false decrements and hides only
	/// at zero, clamping a negative count back to zero. For example, with two calls in flight and
	/// one finishing, the count goes from 2 to 1 and the spinner stays.
	/// </summary>
	private	void	showIndicator(bool status)
	{
		if (indicator == null)
			return;
		
		if (status)
		{
			callCount++;
			indicator.GetComponent<NetIndicator>().isShow	= true;
		}
		else
		{
			callCount--;
			
			if (callCount <= 0)
			{
				callCount	= 0;
				indicator.GetComponent<NetIndicator>().isShow	= false;
			}
		}
	}
	
	/// <summary>
	/// Runs one request end to end and mutates the dictionary it is given: k, s and n are added
	/// here and c later by post. The dictionary must not already hold those keys, since
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	private	IEnumerator	callCommon(string cmd, Dictionary<string, string>	inputDic, TorretiaNetManager.Callback cb)
	{
		// GameMaster is looked up by object name on every call; its counters hold the ordering
		// state shared by all requests.
		GameMaster	gm	= GameObject.Find("GameMaster").GetComponent<GameMaster>();
		
		// Takes the next ticket. For example, with prevCallNumber at 4 this call gets 5 and
		// proceeds once callNumber is at least 4.
		gm.prevCallNumber++;
		int	callNum	= gm.prevCallNumber;
		
		if (Debug.isDebugBuild)	Debug.Log("=================================== request Cmd : " + cmd + ", =============================== prevCallNumber : " + callNum);
		
		// Waits one frame at a time while callNumber is below callNum - 1; callNumber is only
		// advanced at the end of a call, so this holds the request until earlier ones have
		// finished.
		while (callNum - 1 > gm.callNumber)
		{
			yield return null;
		}
		
		if (Debug.isDebugBuild)	Debug.Log("=================================== request Cmd : " + cmd + ", =============================== callNum : " + callNum);
		
		// Credentials are read after the queue wait, so values that GameMaster holds when this
		// call's turn comes are the ones sent.
		inputDic.Add("k", gm.authKey);
		inputDic.Add("s", gm.sessionKey);
		
		// 최초 session key로 넘어온 세션일 경우..
		if (gm.callNumber < 0)	inputDic.Add("n", string.Empty);
		else					inputDic.Add("n", gm.callNumber.ToString());
		
		
		// The indicator is shown and the shared wait timer reset only after the queue wait, so
		// queued calls neither spin the indicator nor accumulate wait time.
		this.showIndicator(true);
		GlobalVariables.Instance.cachedServerStatus.waitTime	= 0;
		
		// A new manager per request holds that request's outcome; its post runs as a separate
		// coroutine on this object and is polled through isDone.
		TorretiaNetManager	mn = new TorretiaNetManager();
		StartCoroutine(mn.post(cmd, inputDic));
		
		if (Debug.isDebugBuild)	Debug.Log("================================= send Post ");
		
		// Adds frame time while polling. Past waitForceCloseTime the handler gets 1 on every
		// frame; otherwise, past waitTooLongTime, it gets 2 on every frame. The force-close check
		// comes first because the larger limit would otherwise never be reached in the else
		// branch.
		while (!mn.isDone)
		{
			GlobalVariables.Instance.cachedServerStatus.waitTime	+= Time.deltaTime;
			
			if (GlobalVariables.Instance.cachedServerStatus.waitTime > GlobalVariables.Instance.cachedServerStatus.waitForceCloseTime)
			{
				if (Debug.isDebugBuild)	Debug.Log("================================= Limit Post ");
				if (GlobalVariables.Instance.cachedServerStatus.wahitFunc != null)	GlobalVariables.Instance.cachedServerStatus.wahitFunc(1);
			}
			else if (GlobalVariables.Instance.cachedServerStatus.waitTime > GlobalVariables.Instance.cachedServerStatus.waitTooLongTime)
			{
				if (Debug.isDebugBuild)	Debug.Log("================================= wait Post ");
				if (GlobalVariables.Instance.cachedServerStatus.wahitFunc != null)	GlobalVariables.Instance.cachedServerStatus.wahitFunc(2);
			}
			
			yield return null;
		}
		
		if (Debug.isDebugBuild)	Debug.Log("================================= recieve Post ");
		
		// If the wait ever passed waitTooLongTime, the handler gets 3 once, after the response has
		// arrived.
		if (GlobalVariables.Instance.cachedServerStatus.waitTime > GlobalVariables.Instance.cachedServerStatus.waitTooLongTime && GlobalVariables.Instance.cachedServerStatus.wahitFunc != null)
			GlobalVariables.Instance.cachedServerStatus.wahitFunc(3);
		
		this.showIndicator(false);
		
		// Only failed calls with a code at or below -1000 enter the switch. For -9002 the handler
		// gets 0, or the application quits when no handler is set. Other codes in that range, such
		// as -9001 from a hash mismatch, fall through to the callback unchanged.
		if (!mn.isSuccess && mn.resultCode <= -1000)
		{
			switch (mn.resultCode)
			{
			case -9002:
			
				if (GlobalVariables.Instance.cachedServerStatus.wahitFunc != null)
				{
					GlobalVariables.Instance.cachedServerStatus.wahitFunc(0);
				}
				else
				{
					if (Debug.isDebugBuild)	Debug.Log("=================================== duplited Login Error");
					Application.Quit();
				}
				
				break;
			
			case -9003:
				
				
				break;
			}
		}
		
		// Advancing callNumber releases the next queued call; while it is negative it is left as
		// it is.
		if (gm.callNumber >= 0)	gm.callNumber++;
		
		// The callback receives the manager itself and reads isSuccess, resultCode, result and
		// error from it.
		cb(mn);
	}
	
	/// <summary>
	/// Join with only the SNS uid; the overload below also sends member type and the previous uid.
	/// </summary>
	public	void	callJoin(string snsUid, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("sns_uid", snsUid);
		
		StartCoroutine(this.callCommon("join", inputDic, cb));
	}
	
	public	void	callJoin(string snsUid, int memberType, string beforeSnsUid, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("sns_uid", snsUid);
		inputDic.Add("member_type", memberType.ToString());
		inputDic.Add("before_sns_uid", beforeSnsUid);
		
		StartCoroutine(this.callCommon("join", inputDic, cb));
	}
	
	/// <summary>
	/// Parameterless commands such as login send only the k, s, n and c fields added downstream.
	/// </summary>
	public	void	callLogin(TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		
		StartCoroutine(this.callCommon("login", inputDic, cb));
	}
	
	public	void	callLeave(TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		
		StartCoroutine(this.callCommon("leave", inputDic, cb));
	}
	
	public	void	callNoticeList(TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		
		StartCoroutine(this.callCommon("notice_list", inputDic, cb));
	}
	
	/// <summary>
	/// The mail sequence is sent as a decimal string, as are all numeric arguments in these
	/// methods.
	/// </summary>
	public	void	callMailList(long lastMailSeq, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("last_mail_seq", lastMailSeq.ToString());
		
		StartCoroutine(this.callCommon("mail_list", inputDic, cb));
	}
	
	/// <summary>
	/// Score report. Each argument becomes one string field, is_best is sent as 1 or 0, and userLv
	/// goes out under the key lv, separate from new_lv.
	/// </summary>
	public	void	callWriteScore(string characterCombination, int score, int combo, int distance
		, int mode, int gain_exp, int gain_coin, bool is_best, int friend_cnt, int new_lv, int userLv, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("combination", characterCombination.ToString());
		inputDic.Add("score", score.ToString());
		inputDic.Add("combo", combo.ToString());
		inputDic.Add("distance", distance.ToString());
		inputDic.Add("mode", mode.ToString());
		inputDic.Add("gain_exp", gain_exp.ToString());
		inputDic.Add("gain_coin", gain_coin.ToString());
		inputDic.Add("is_best", is_best == true ? "1" : "0");
		inputDic.Add("friend_cnt", friend_cnt.ToString());
		inputDic.Add("new_lv", new_lv.ToString());
		inputDic.Add("lv", userLv.ToString());
		
		StartCoroutine(this.callCommon("write_score", inputDic, cb));
	}
	
	public	void	callBuyJewel(int jewel, string itemId, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("jewel", jewel.ToString());
		inputDic.Add("item_id", itemId);
		
		StartCoroutine(this.callCommon("buy_jewel", inputDic, cb));
	}
	
	/// <summary>
	/// Each purchase sends both the amount gained and the currencies spent as separate fields, plus
	/// the item id where there is one.
	/// </summary>
	public	void	callBuyCoin(int coin, int useJewel, string itemId, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("coin", coin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
		inputDic.Add("item_id", itemId);
		
		StartCoroutine(this.callCommon("buy_coin", inputDic, cb));
	}
	
	public	void	callBuyHeart(int heart, int useCoin, int useJewel, string itemId, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("heart", heart.ToString());
		inputDic.Add("use_coin", useCoin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
		inputDic.Add("item_id", itemId);
		
		StartCoroutine(this.callCommon("buy_heart", inputDic, cb));
	}
	
	public	void	callBuyCharacter(string characterId, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
	    inputDic.Add("character_id", characterId);
		inputDic.Add("use_coin", useCoin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
	    
	    StartCoroutine(this.callCommon("buy_character", inputDic, cb));
	}
	
	public	void	callBuyCostume(string costumeId, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
	    inputDic.Add("costume_id", costumeId);
		inputDic.Add("use_coin", useCoin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
	    
	    StartCoroutine(this.callCommon("buy_costume", inputDic, cb));
	}
	
	public	void	callBuyItem(string itemId, int qty, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
	    inputDic.Add("item_id", itemId);
		inputDic.Add("qty", qty.ToString());
	    inputDic.Add("use_coin", useCoin.ToString());
	    inputDic.Add("use_jewel", useJewel.ToString());
	    
	    StartCoroutine(this.callCommon("buy_item", inputDic, cb));
	}
	
	public	void	callBuyFriendshipGacha(int usePoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
	    inputDic.Add("use_point", usePoint.ToString());
	    
	    StartCoroutine(this.callCommon("buy_friendship_gacha", inputDic, cb));
	}
	
	public	void	callBuyCoinGacha(int useCoin, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
	    inputDic.Add("use_coin", useCoin.ToString());
	    
	    StartCoroutine(this.callCommon("buy_coin_gacha", inputDic, cb));
	}
	
	public	void	callBuyGachaRefresh(int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("use_coin", useCoin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
	    
	    StartCoroutine(this.callCommon("buy_gacha_refresh", inputDic, cb));
	}
	
	public	void	callUseItem(string itemId, int useQty, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("item_id", itemId);
		inputDic.Add("use_qty", useQty.ToString());
		
		StartCoroutine(this.callCommon("use_item", inputDic, cb));
	}
	
	/// <summary>
	/// The social point reward travels under gain_social_point here.
	/// </summary>
	public	void	callSendJewel(string toSnsUid, string fromSnsUid, int qty, int gainSocialPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("to_sns_uid", toSnsUid);
		inputDic.Add("from_sns_uid", fromSnsUid);
		inputDic.Add("qty", qty.ToString());
		inputDic.Add("gain_social_point", gainSocialPoint.ToString());
		
		StartCoroutine(this.callCommon("send_jewel", inputDic, cb));
	}
	
	public	void	callInvite(int gainPoint, int gainCoin, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("gain_point", gainPoint.ToString());
		inputDic.Add("gain_coin", gainCoin.ToString());
		
		StartCoroutine(this.callCommon("invite", inputDic, cb));
	}
	
	public	void	callAcceptHeart(long mailSeq, int gainPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("mail_seq", mailSeq.ToString());
		inputDic.Add("gain_point", gainPoint.ToString());
		
		StartCoroutine(this.callCommon("accept_heart", inputDic, cb));
	}
	
	public	void	callShareScore(int gainPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("gain_point", gainPoint.ToString());
		
		StartCoroutine(this.callCommon("share_score", inputDic, cb));
	}
	
	public	void	callBragScore(int gainPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("gain_point", gainPoint.ToString());
		
		StartCoroutine(this.callCommon("brag_score", inputDic, cb));
	}
	
	/// <summary>
	/// The social point argument is sent under the key gain_point, as in send_heart_reply and
	/// request_heart.
	/// </summary>
	public	void	callSendHeart(string toSnsUid, string fromSnsUid, int gainSocialPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("to_sns_uid", toSnsUid);
		inputDic.Add("from_sns_uid", fromSnsUid);
		inputDic.Add("gain_point", gainSocialPoint.ToString());
		
		StartCoroutine(this.callCommon("send_heart", inputDic, cb));
	}
	
	public	void	callSendHeartReply(string toSnsUid, string fromSnsUid, int gainPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("to_sns_uid", toSnsUid);
		inputDic.Add("from_sns_uid", fromSnsUid);
		inputDic.Add("gain_point", gainPoint.ToString());
		
		StartCoroutine(this.callCommon("send_heart_reply", inputDic, cb));
	}
	
	public	void	callRequestHeart(string toSnsUid, string fromSnsUid, int gainSocialPoint, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("to_sns_uid", toSnsUid);
		inputDic.Add("from_sns_uid", fromSnsUid);
		inputDic.Add("gain_point", gainSocialPoint.ToString());
		
		StartCoroutine(this.callCommon("request_heart", inputDic, cb));
	}
	
	/// <summary>
	/// The short type and reason values are sent as decimal strings, and the item id as given.
	/// </summary>
	public	void	callReward(short type, short reasonType, string itemId, int val, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("type", type.ToString());
		inputDic.Add("reason_type", reasonType.ToString());
		inputDic.Add("item_id", itemId);
		inputDic.Add("val", val.ToString());

		StartCoroutine(this.callCommon("reward", inputDic, cb));
	}
	
	public	void	callReward2(short reasonType, string data, int extra, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("reason_type", reasonType.ToString());
		inputDic.Add("data", data.ToString());
		inputDic.Add("extra", extra.ToString());

		StartCoroutine(this.callCommon("reward2", inputDic, cb));
	}
	
	public	void	callEventReward(int noticeSeq, int step, string extra, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("notice_seq", noticeSeq.ToString());
		inputDic.Add("step", step.ToString());
		inputDic.Add("extra", extra);

		StartCoroutine(this.callCommon("event_reward", inputDic, cb));
	}
	
	public	void	callChangeCostume(string characterId, string costumeId, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("character_id", characterId);
		inputDic.Add("costume_id", costumeId);
		
		StartCoroutine(this.callCommon("change_costume", inputDic, cb));
	}
	
	public	void	callLevelupCharacter(string characterId, int lv, int useCoin, int useJewel, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("character_id", characterId);
		inputDic.Add("lv", lv.ToString());
		inputDic.Add("use_coin", useCoin.ToString());
		inputDic.Add("use_jewel", useJewel.ToString());
		
		StartCoroutine(this.callCommon("levelup_character", inputDic, cb));
	}
	
	/// <summary>
	/// The command string sent is buyuse_item, with the whole payload passed as one data field.
	/// </summary>
	public	void	callUsebuyItem(string data, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("data", data);
		
		StartCoroutine(this.callCommon("buyuse_item", inputDic, cb));
	}
	
		/// <summary>
		/// The mail sequence here is an int, while mail_list and accept_heart take a long.
		/// </summary>
		public	void	callAcceptMail(int mailSeq, TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		inputDic.Add("mail_seq", mailSeq.ToString());
		
		StartCoroutine(this.callCommon("accept_mail", inputDic, cb));
	}
	
	public	void	callChangeMemberType(TorretiaNetManager.Callback cb)
	{
		Dictionary<string, string>	inputDic = new Dictionary<string, string>();
		
		StartCoroutine(this.callCommon("change_member_type", inputDic, cb));
	}
}
