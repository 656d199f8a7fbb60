using UnityEngine;

/// <summary>
/// Parts of a character prefab: its running dust.
/// </summary>
public class CharInfos : MonoBehaviour
{
	public GameObject runDustGo;
}
