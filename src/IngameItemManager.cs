/*
 * Spawns coin prefabs from the shared coin pool and keeps the last spawn position.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class IngameItemManager : MonoBehaviour
{
    private GameManager _gameManager;

    public Transform coinPrefab;
    public Vector3 lastCoinPos;
    private Vector3 offsetFromBubble = new Vector3(0f, 0f, -30f);
	
	public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
    }

    public void CreateCoin(Vector3 posVector, bool replace)
    {
        // Without replace, the coin sits 30 units back along z; lastCoinPos is updated even when
        // the pool is missing.
        lastCoinPos = posVector + (replace == true ? Vector3.zero : offsetFromBubble);

        if(SpawnPools.Instance == null) {
            if(Debug.isDebugBuild) Debug.Log("++++++++++++++++++++++++++++++++++ SpawnPools NULL");
            return;
        }

        SpawnPools.Instance.spawnCoin.Spawn(coinPrefab, lastCoinPos, Quaternion.identity);
    }


}
