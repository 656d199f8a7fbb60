using UnityEngine;

/// <summary>
/// A shop scene load started ahead of the Loading scene; LoadingManager activates it after login.
/// </summary>
public class ShopLoader : MonoBehaviour
{
	public static ShopLoader Instance;
	public AsyncOperation async;

	void Awake()
	{
		Instance = this;
	}
}
