// Stand-in for the HSP platform SDK (a sign-in service with billing, item delivery and push messages).
// Sign-in takes its member number and login type from the settings (sno, loginType) and refuses with the
// code in signInError when that is set; the gateway address it hands out is the stand-in game server on
// this machine (port). Billing is not rebuilt: a purchase always answers unpaid, and only a test's own
// call (PaidAnswerForTests) can change that.
using System;
using StandIn;

/// <summary>What the sign-in service calls back with (the game's CallbackManager classes derive from it).</summary>
public abstract class HSPCallback
{
	public abstract void OnResult(bool success);
}

/// <summary>What item delivery calls back with, once per delivered purchase.</summary>
public abstract class HSPDeliveryCallback
{
	public abstract void OnDelivery(bool success, long transactionId, long itemId);
}

public class HSPCore
{
	public enum HSPLoginType
	{
		Guest,
		SUCCESS_LOGIN,
		HSPLoginTypeFacebook,
		LOCAL_LOGIN,
		PluginFacebook = HSPLoginTypeFacebook,
		FACEBOOK = HSPLoginTypeFacebook,
	}

	static HSPCore instance;
	public static HSPCore GetInstance() { return instance ?? (instance = new HSPCore()); }

	readonly HSPServiceProperties properties = new HSPServiceProperties();
	public bool IsLoggedIn { get; private set; }

	public long GetMemberNo() { return Settings.GetInt("sno", 100001); }

	public HSPLoginType GetLoginType()
	{
		switch (Settings.Get("loginType", "Kakao"))
		{
			case "Kakao": return HSPLoginType.SUCCESS_LOGIN;
			case "Facebook": return HSPLoginType.HSPLoginTypeFacebook;
			default: return HSPLoginType.Guest;
		}
	}

	/// <summary>Signs in; calls back with 0, or with the refusal code of the signInError setting.</summary>
	public void Login(Action<int> done)
	{
		int error = Settings.GetInt("signInError", 0);
		IsLoggedIn = error == 0;
		done(error);
	}

	public void Logout(HSPCallback cb) { IsLoggedIn = false; cb.OnResult(true); }
	public void WithdrawAccount(HSPCallback cb) { IsLoggedIn = false; cb.OnResult(true); }
	public HSPServiceProperties GetServiceProperties() { return properties; }
}

public class HSPServiceProperties
{
	public enum HSPServerName { HSPServerName_Gateway }

	public enum HSPLaunchingState
	{
		HSPLaunchingStateSuccess,
		HSPLaunchingStateNotRegisteredGame,
		HSPLaunchingStateIsNecessaryUpdate,
		HSPLaunchingStateNeedRecommendUpdate,
		HSPLaunchingStateIsMaintainGame,
		HSPLaunchingStateIsMaintainAll,
		HSPLaunchingStateIsMaintainPlatform,
		HSPLaunchingStateResourceUpdateFail,
		HSPLaunchingStateCannotUseDevice,
		HSPLaunchingStateIsBlockedDevice,
		HSPLaunchingStateServiceClosed,
		HSPLaunchingStateErrorInAccessingLocalClientDB,
		HSPLaunchingStateErrorInNetwork,
	}

	public string GetServerAddress(HSPServerName serverName) { return "127.0.0.1:" + Settings.GetInt("port", 18480); }

	public HSPLaunchingState GetLaunchingState()
	{
		return (HSPLaunchingState)Enum.Parse(typeof(HSPLaunchingState), "HSPLaunchingState" + Settings.Get("launchingState", "Success"));
	}

	public void LoadServiceProperties(HSPCallback cb) { cb.OnResult(true); }
}

/// <summary>In-app billing: never paid here.</summary>
public static class HSPBilling
{
	internal static bool PaidAnswerForTests;
	public static void Purchase(string productCode, Action<bool> done) { done(PaidAnswerForTests); }
}

public static class HSPItemDelivery
{
	/// <summary>Calls back once per purchase waiting for delivery; billing never pays here, so none waits.</summary>
	public static void RequestItemDelivery(HSPDeliveryCallback cb) { }
	public static void FinishItemDelivery(long transactionId, long itemId) { }
}

public static class HSPMessage
{
	public static bool pushNotification { get; private set; } = true;
	public static void SetPushNotification(bool on, HSPCallback cb) { pushNotification = on; cb.OnResult(true); }
}

/// <summary>A member's score on the HSP ranking, with the extra data reported with it.</summary>
public class HSPScore
{
	public long memberNo { get; set; }
	public int score { get; set; }
	public string extra { get; set; } = "{}";
}

/// <summary>The HSP ranking: every member's best reported score, kept in hsp_scores.json in the data folder.</summary>
public static class HSPRanking
{
	static string File { get { return System.IO.Path.Combine(Settings.DataFolder, "hsp_scores.json"); } }

	public static System.Collections.Generic.List<HSPScore> All()
	{
		if (!System.IO.File.Exists(File)) return new System.Collections.Generic.List<HSPScore>();
		var all = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<HSPScore>>(System.IO.File.ReadAllText(File));
		all.Sort((a, b) => b.score.CompareTo(a.score));
		return all;
	}

	public static HSPScore Of(long memberNo)
	{
		return All().Find(s => s.memberNo == memberNo) ?? new HSPScore { memberNo = memberNo };
	}

	/// <summary>Keeps the best of the reported and the earlier score, with the latest extra data.</summary>
	public static HSPScore Report(long memberNo, int score, string extra)
	{
		var all = All();
		HSPScore mine = all.Find(s => s.memberNo == memberNo);
		if (mine == null) all.Add(mine = new HSPScore { memberNo = memberNo });
		mine.score = Math.Max(mine.score, score);
		mine.extra = extra;
		System.IO.File.WriteAllText(File, System.Text.Json.JsonSerializer.Serialize(all));
		return mine;
	}
}
