/*
 * Keeps inactive copies of one prefab for reuse. Awake pre-creates startingPoolSize copies as
 * children of the pool. Spawn and SpawnAtPosition take the oldest free copy, or create a new one
 * with a warning when none is free. They then activate it and tell its PrefabPoolInstance which
 * pool owns it. ReturnToPool, usually reached through PrefabPoolInstance.Recall, deactivates the
 * copy and puts it back at the end of the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabPool : MonoBehaviour 
{

	public GameObject prefab;
	public int startingPoolSize;
	List<PrefabPoolInstance> pool;

	void Awake ()
	{
		pool = new List<PrefabPoolInstance>();
		for (int i = 0; i < startingPoolSize; ++i)
		{
			GameObject go = Instantiate(prefab) as GameObject;
			PrefabPoolInstance ppi = go.GetOrAddComponent<PrefabPoolInstance>();
			pool.Add(ppi);
			go.SetActive(false);
			go.transform.parent = transform;
		}
	}

	public GameObject Spawn()
	{
		// Spawn leaves the transform as it was when the object was last returned, under the pool.
		return InternalSpawn(true).gameObject;
	}

	PrefabPoolInstance InternalSpawn(bool setActive)
	{
		PrefabPoolInstance ppi;

		// Takes from the front and ReturnToPool adds at the back, so copies are reused in the
		// order they came back.
		if (pool.Count > 0)
		{
			ppi = pool[0];
			pool.RemoveAt(0);
		}
		else
		{
			BeatniksDebugMgr.LogWarning("Pool expanded");
			GameObject go = Instantiate(prefab) as GameObject;
			ppi = go.GetOrAddComponent<PrefabPoolInstance>();
			go.transform.parent = transform;
		}

		if (setActive)
		{
			ppi.gameObject.SetActive(true);
			ppi.Spawned(this);
		}

		return ppi;
	}

	public GameObject SpawnAtPosition(Vector3 position, GameObject parent)
	{
		// Activation is held back until the position is set, so components enabled on activation
		// see the final place.
		PrefabPoolInstance ppi = InternalSpawn(false);

		if (parent)
		{
			ppi.transform.parent = parent.transform;
			ppi.transform.localPosition = position;
		}
		else
		{
			ppi.transform.position = position;
		}

		ppi.gameObject.SetActive(true);
		ppi.Spawned(this);
		return ppi.gameObject;
	}

	public void ReturnToPool(PrefabPoolInstance ppi)
	{
		ppi.gameObject.SetActive(false);
		// Reparenting back under the pool takes the copy out from under any parent it was given in
		// SpawnAtPosition.
		ppi.transform.parent = transform;
		pool.Add(ppi);
	}
}
