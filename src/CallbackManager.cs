using UnityEngine;

/// <summary>
/// The objects the HSP SDK calls back when one of its requests is done.
/// </summary>
public class CallbackManager
{
	public class ServicePropertiesCallback : HSPCallback
	{
		public override void OnResult(bool success)
		{
			if (Debug.isDebugBuild)
				Debug.Log("============================== service properties loaded : " + success);
		}
	}

	/// <summary>A purchase HSP delivers: the shop has the game server credit it.</summary>
	public class DeliveryCallback : HSPDeliveryCallback
	{
		public override void OnDelivery(bool success, long transactionId, long itemId)
		{
			if (!success)
				return;
			A.k.asf.deliveryTransactionId = transactionId;
			A.k.asf.deliveryItemId = itemId;
			A.k.asf.shopManager.RequestBuyJewel();
		}
	}

	/// <summary>Logged out: back to the login scene.</summary>
	public class LogoutCB : HSPCallback
	{
		public override void OnResult(bool success)
		{
			if (success)
				Application.LoadLevel("Login");
		}
	}

	/// <summary>The HSP account is withdrawn: the shop leaves the game server too.</summary>
	public class WithdrawCB : HSPCallback
	{
		public override void OnResult(bool success)
		{
			A.k.asf.shopManager.OnWithdrawCallback(success);
		}
	}

	public class SetPushNotificationCB : HSPCallback
	{
		public override void OnResult(bool success)
		{
			if (Debug.isDebugBuild)
				Debug.Log("============================== push notification set : " + success);
		}
	}
}
