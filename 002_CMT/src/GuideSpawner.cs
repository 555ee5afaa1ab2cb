/*
 * Instantiates guide prefabs from spawnDatas by INDEX and tracks one live instance per index, so
 * Kill can destroy it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideSpawner : MonoBehaviour
{
	public enum INDEX
	{
		TAP_LEFT1 = 0,
		TAP_LEFT2,
		SWIPE_LEFT,
		TAP_RIGHT1,
		TAP_RIGHT2,
		TAP_RIGHT3,
		TAP_RIGHT4,
	}
	public SpawnData[] spawnDatas;
	
	private Dictionary<int, GameObject> _spawnedObjects;
	
	void Awake()
	{
		_spawnedObjects = new Dictionary<int, GameObject>();
	}

	public void Spawn(int index, float x = 0, float y = 0, bool isOverride = false)
	{
		if (spawnDatas.Length > 0 && index < spawnDatas.Length)
		{
			GameObject inst = GameObject.Instantiate(spawnDatas[index].prefab) as GameObject;
			// Spawning an index again replaces this entry, so Kill then destroys only the newest
			// instance.
			_spawnedObjects[index] = inst;
			inst.transform.position = spawnDatas[index].pos;
			if (isOverride)
			{
				inst.transform.position = new Vector3(x, y, spawnDatas[index].pos.z);
			}
		}
	}
	public void Kill(int index)
	{
		// The index must have been spawned before; an unknown key makes the dictionary indexer
		// throw.
		GameObject temp = _spawnedObjects[index];
		if (temp != null)
		{
			Destroy(temp);
		}
		_spawnedObjects[index] = null;
	}
}
