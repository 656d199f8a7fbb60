// Stand-in for PoolManager (the pooling store asset): Spawn returns a live clone of the prefab, reusing a
// despawned one when it can; Despawn and DespawnAll hide instances for reuse.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	readonly List<Transform> spawned = new List<Transform>();
	readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
	readonly List<Transform> despawned = new List<Transform>();

	public int Count { get { return spawned.Count; } }

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		Transform instance = despawned.Find(t => t && prefabOf[t] == prefab);
		if (instance != null) despawned.Remove(instance);
		else
		{
			instance = (Transform)Instantiate(prefab, pos, rot);
			prefabOf[instance] = prefab;
		}
		instance.SetParent(transform, false);
		instance.position = pos;
		instance.rotation = rot;
		instance.gameObject.SetActive(true);
		spawned.Add(instance);
		return instance;
	}

	public void Despawn(Transform instance)
	{
		if (!instance || !spawned.Remove(instance)) return;
		instance.gameObject.SetActive(false);
		instance.SetParent(transform, false);
		despawned.Add(instance);
	}

	public void Despawn(Transform instance, float seconds)
	{
		if (seconds <= 0) Despawn(instance);
		else StartCoroutine(DespawnLater(instance, seconds));
	}

	IEnumerator DespawnLater(Transform instance, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Despawn(instance);
	}

	public void DespawnAll()
	{
		foreach (Transform t in spawned.ToArray()) Despawn(t);
	}

	public bool IsSpawned(Transform instance) { return spawned.Contains(instance); }
}
