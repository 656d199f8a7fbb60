using UnityEngine;

/// <summary>
/// A coin on the track (the coin prefabs carry it). The bears pick it up when they reach it in its
/// lane; one that no bear reached is returned to the pool once the row has gone past it.
/// </summary>
public class CoinTrigger : MonoBehaviour
{
	public float reach = 1f;
	public float halfLane = 2f;
	public float missedBehind = 5f;

	void FixedUpdate()
	{
		GameManager game = GameManager.Instance;
		if (game == null || game.lineObjs == null)
			return;
		Vector3 coin = transform.position;
		float z = game.playerController.position.z;
		if (z + reach < coin.z)
			return;
		foreach (GameObject bear in game.lineObjs)
		{
			if (bear != null && Mathf.Abs(bear.transform.position.x - coin.x) < halfLane)
			{
				game.UnspawnCoin(gameObject);
				return;
			}
		}
		if (z - missedBehind > coin.z)
			game.UnspawnMissedCoin(gameObject);
	}
}
