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
}
