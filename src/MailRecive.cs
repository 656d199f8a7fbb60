using UnityEngine;

/// <summary>
/// Empty component; it has no behaviour on start or per frame.
/// </summary>
public class MailRecive : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

}
