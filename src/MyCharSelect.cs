using UnityEngine;

/// <summary>
/// One character of the "my character" popup: owned or locked.
/// </summary>
public class MyCharSelect : MonoBehaviour
{
	public GameObject lockGo;

	public void HaveChar()
	{
		lockGo.SetActive(false);
	}

	public void LockChar()
	{
		lockGo.SetActive(true);
	}
}
