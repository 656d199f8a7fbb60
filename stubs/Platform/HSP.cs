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
		switch (Settings.Get("loginType", "Guest"))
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
