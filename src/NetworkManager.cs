using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty and do nothing each frame.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
