using System;

/// <summary>
/// Codes of the server-status hook (GlobalVariables.cachedServerStatus.wahitFunc, also A.k.asf.onLoginError):
/// 0 duplicate login, 1 network error, 2/3 waiting too long (show/hide the loading fog), 4 the service
/// refuses the game (maintenance, update, blocked).
/// </summary>
public enum ErrorLogin
{
	DuplicatedMemberId = 0,
	ServerFail = 1,
	InvalidAppVersion = 2,
	NotMultiPlayAccount = 3,
	InvalidAppKey = 4,
}

/// <summary>
/// Process-wide values of the network layer: how long a call has waited, the limits for "too long" and
/// "give up", the error hook, and the server's clock.
/// </summary>
public class GlobalVariables
{
	public static readonly GlobalVariables Instance = new GlobalVariables();

	public CachedServerStatus cachedServerStatus = new CachedServerStatus();

	public class CachedServerStatus
	{
		public float waitTime;
		public float waitTooLongTime = 3f;
		public float waitForceCloseTime = 15f;

		/// <summary>The error hook; its one storage is A.k.asf.onLoginError.</summary>
		public Action<int> wahitFunc
		{
			get { return A.k.asf.onLoginError; }
			set { A.k.asf.onLoginError = value; }
		}

		/// <summary>Keeps the difference between the server's clock (unix seconds) and this device's.</summary>
		public void setLocalTimeStamp(int ts)
		{
			A.k.asf.serverOffset = 0;
			A.k.asf.serverOffset = ts - A.k.asf.GetCurrentTimeStamp();
		}
	}
}
