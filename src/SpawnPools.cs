using UnityEngine;

/// <summary>
/// The object pools of the game (created from poolPrefab), living across scenes.
/// </summary>
public class SpawnPools : MonoBehaviour
{
	public static SpawnPools Instance;

	public SpawnPool spawnPoolObject;
	public SpawnPool spawnPoolParticle;
	public SpawnPool spawnCoin;
	public SpawnPool spawnMap;
	public SpawnPool spawnPointRotate;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
