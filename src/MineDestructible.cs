using UnityEngine;

/// <summary>
/// A rock of the mine. A tap makes it the pet's target; once the pet is mining it, it loses health
/// at the pet's damage rate, faster while the player keeps tapping it (aiding). When broken it
/// spawns the mine's reward effect, adds one ore to the counter and to the ore waiting at the
/// entrance, and is destroyed.
/// </summary>
public class MineDestructible : MonoBehaviour
{
	public float health = 5f;
	public AudioClip damageSfx;

	/// <summary>
	/// How long one tap on the rock being mined keeps the pet aiding.
	/// </summary>
	public float aidTime = 0.5f;

	MineEdge edge;
	float edgeDistance;
	float aidTimeLeft;

	/// <summary>
	/// Finds the walkway the rock sits beside: the nearest walkable edge, and the distance along it
	/// of the rock's projection on it.
	/// </summary>
	public void DeterminePositionOnGraph(MineGraph graph)
	{
		graph.EnsureBuilt();
		Vector3 point = transform.position;
		float nearest = float.MaxValue;
		edge = null;
		foreach (MineEdge e in graph.edges)
		{
			if (e.warp)
				continue;

			Vector3 start = e.GetStartPosition();
			Vector3 along = e.GetEndPosition() - start;
			float length = along.magnitude;
			float distance = length > 0f ? Mathf.Clamp(Vector3.Dot(point - start, along) / length, 0f, length) : 0f;
			float away = (e.GetPositionAtDistance(distance) - point).magnitude;
			if (away < nearest)
			{
				nearest = away;
				edge = e;
				edgeDistance = distance;
			}
		}

		if (edge == null)
			BeatniksDebugMgr.LogError("Rock " + name + " found no walkable edge");
	}

	public MineEdge GetEdge()
	{
		return edge;
	}

	public float GetEdgeDistance()
	{
		return edgeDistance;
	}

	public void PlayDamageSfx()
	{
		if (audio && damageSfx)
			audio.PlayOneShot(damageSfx);
	}

	void OnMouseDown()
	{
		Mine mine = Mine.Instance;
		if (!mine || edge == null)
			return;

		if (mine.GetCurrentTarget() != this)
			mine.SetCurrentTarget(this);
		else if (mine.IsBeatnikAtTarget())
			aidTimeLeft = aidTime;
	}

	void Update()
	{
		Mine mine = Mine.Instance;
		if (!mine || mine.GetCurrentTarget() != this)
			return;

		mine.mineBeatnik.SetBeatnikAiding(aidTimeLeft > 0f);
		aidTimeLeft -= Time.deltaTime;

		if (!mine.IsBeatnikAtTarget())
			return;

		health -= mine.mineBeatnik.GetDamagePerSecond() * Time.deltaTime;
		if (health <= 0f)
			Break(mine);
	}

	void Break(Mine mine)
	{
		// The ore is opened into a MineReward at the mine entrance.
		MiningMgr.Instance.AddPendingCollectibles(1);

		if (mine.rewardPrefab)
			Instantiate(mine.rewardPrefab, transform.position, Quaternion.identity);

		if (mine.mineOreCount)
			mine.mineOreCount.AddOre();

		mine.mineBeatnik.SetBeatnikAiding(false);
		mine.SetCurrentTarget(null);
		Destroy(gameObject);
	}
}
