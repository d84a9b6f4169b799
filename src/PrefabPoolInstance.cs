/*
 * Tags a pooled object: it remembers its owning pool on each spawn, raises OnSpawned, and sends
 * itself back through Recall.
 */
using UnityEngine;

public class PrefabPoolInstance : MonoBehaviour 
{

	public PrefabPool pool;

	public event DefaultHandler OnSpawned;

	public void Spawned(PrefabPool pool)
	{
		this.pool = pool;
		if (OnSpawned != null) {
			OnSpawned(this, null);
		}
	}

	public void Recall ()
	{
		// An object that was never spawned from a pool has no owner, so Recall does nothing.
		if (pool)
		{
			pool.ReturnToPool(this);
		}
	}
}
