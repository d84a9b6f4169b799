/*
 * Moves the character around the mine graph to a chosen rock and keeps it mining there. This
 * object is a moving proxy: Update copies its position onto the character, while currentEdge and
 * currentEdgeDistance track its place on the graph. TargetUpdated restarts TravelToTarget, which
 * searches for a node route, walks or warps along it through MoveToPoint, stops beside the rock
 * and loops mining animation and sounds until the rock is gone. Aiding selects the faster
 * animation, damage rate and sound interval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MineBeatnik : MonoBehaviour
{
	Beatnik				beatnik;
	float				startScale;
	float				unaidedDamagePerSecond;
	float				aidedDamagePerSecond;

	public AudioClip stairLeft;
	public AudioClip stairRight;

	void Start()
	{
		beatnik = BeatnikMgr.Instance.currentBeatnik;
		// Base x scale; facing is set by flipping its sign.
		startScale = transform.localScale.x;

		speed = DataMgr.Instance.GetFileArray("mine").GetTaggedFloat("beatnik_speed");
		unaidedDamagePerSecond = DataMgr.Instance.GetFileArray("mine").GetTaggedFloat("unaided_damage_per_second");
		aidedDamagePerSecond = DataMgr.Instance.GetFileArray("mine").GetTaggedFloat("aided_damage_per_second");
	}

	void Update()
	{
		beatnik.transform.position = transform.position;
	}

	public void Stop()
	{
		StopAllCoroutines();
		beatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kWin, false);
	}

	void OnDestroy()
	{
		if (beatnik)
			beatnik.animationController.ClearRequestState();
	}

	MineEdge	currentEdge;
	float		currentEdgeDistance;

	/// <summary>
	/// Gap along the edge, in world units, left between the stopping point and the rock.
	/// </summary>
	float		buffer = 2.5f;
	float		speed = 4;

	public AudioClip warpSfx;

	void PlayMiningAnimation()
	{
		// Skips mid-transition, and requests only when the base state differs, so calling every
		// frame does not restart the animation.
		if (beatnik.animationController.IsInTransition())
			return;

		EventMgr.Instance.ReportGameEvent("mining");

		if (aiding && !IsBeatnikMiningFast(true))
			beatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kMiningFast, false);
		else if (!aiding && !IsBeatnikMiningSlow(true))
			beatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kMining, false);
	}

	void PlayWalkingAnimation()
	{
		if (beatnik.animationController.IsInTransition() || IsBeatnikWalking(true))
			return;

		beatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kRunning, false);
	}

	/// <summary>
	/// checkBaseState chooses GetBaseState over the state field; the three checks below follow the
	/// same pattern.
	/// </summary>
	bool IsBeatnikWalking(bool checkBaseState = false)
	{
		BeatnikAnimationController.AnimationState state;

		if (checkBaseState)
			state = beatnik.animationController.GetBaseState();
		else
			state = beatnik.animationController.state;

		return state == BeatnikAnimationController.AnimationState.kWalking ||
			state == BeatnikAnimationController.AnimationState.kRunning ||
			state == BeatnikAnimationController.AnimationState.kDancingWalk;
	}

	public bool IsBeatnikMining(bool checkBaseState = false)
	{
		BeatnikAnimationController.AnimationState state;

		if (checkBaseState)
			state = beatnik.animationController.GetBaseState();
		else
			state = beatnik.animationController.state;

		return state == BeatnikAnimationController.AnimationState.kMining ||
			state == BeatnikAnimationController.AnimationState.kMiningFast;
	}

	bool IsBeatnikMiningSlow(bool checkBaseState = false)
	{
		BeatnikAnimationController.AnimationState state;

		if (checkBaseState)
			state = beatnik.animationController.GetBaseState();
		else
			state = beatnik.animationController.state;

		return state == BeatnikAnimationController.AnimationState.kMining;
	}

	bool IsBeatnikMiningFast(bool checkBaseState = false)
	{
		BeatnikAnimationController.AnimationState state;
		if (checkBaseState)
			state = beatnik.animationController.GetBaseState();
		else
			state = beatnik.animationController.state;

		return state == BeatnikAnimationController.AnimationState.kMiningFast;
	}

	public float GetDamagePerSecond()
	{
		return aiding ? aidedDamagePerSecond : unaidedDamagePerSecond;
	}

	public void TargetUpdated(MineDestructible d)
	{
		// Earlier travel or mining stops first, so a new target starts from the current graph
		// position.
		StopAllCoroutines();
		audio.Stop();

		if (d == null)
		{
			beatnik.animationController.ClearRequestState();
			return;
		}

		StartCoroutine(TravelToTarget(d));
	}

	IEnumerator TravelToTarget(MineDestructible d)
	{
		MineEdge s = currentEdge;
		float sd = currentEdgeDistance;

		MineEdge e = d.GetEdge();
		Vector3 target = e.GetPositionAtDistance(d.GetEdgeDistance());

		Dictionary<MineNode, float> distanceToNode = new Dictionary<MineNode, float>();
		Dictionary<MineNode, MineNode> nodeParent = new Dictionary<MineNode, MineNode>();
		// Seeds both ends of the current edge with their distances: at 3 along an edge of length
		// 10, node 0 gets 3 and node 1 gets 7; null parents end path rebuilding.
		distanceToNode[s.GetNode(0)] = sd;
		nodeParent[s.GetNode(0)] = null;
		distanceToNode[s.GetNode(1)] = s.GetEdgeLength() - sd;
		nodeParent[s.GetNode(1)] = null;
		List<MineNode> currentNodes = new List<MineNode>();
		for (int i = 0; i < 2; ++i)
		{
			currentNodes.Add(s.GetNode(i));
		}

		List<MineNode> path = new List<MineNode>();

		bool pathFound = false;

		if (s != e)
		{
			while (currentNodes.Count > 0 && !pathFound)
			{
				// Expands the nearest frontier node; a node's distance is set when first reached
				// and not updated later.
				currentNodes.Sort((MineNode n1, MineNode n2) =>
				{
					return distanceToNode[n1].CompareTo(distanceToNode[n2]);
				});

				MineNode n = currentNodes[0];
				currentNodes.RemoveAt(0);

				// Stops at the first expanded node on the target edge; inserting at the front
				// turns its parent chain into the route.
				if (e.HasNode(n))
				{
					MineNode pathNode = n;
					
					while (pathNode != null)
					{
						path.Insert(0, pathNode);
						pathNode = nodeParent[pathNode];
					}

					pathFound = true;
				}
				else
				{
					foreach (MineEdge nbrEdge in n.GetEdges())
					{
						MineNode nbr = nbrEdge.GetOther(n);

						if (distanceToNode.ContainsKey(nbr))
							continue;

						currentNodes.Add(nbr);
						distanceToNode[nbr] = distanceToNode[n] + nbrEdge.GetCost();
						nodeParent[nbr] = n;
					}
				}
			}
		}

		bool canPlayWarpSfx = true;

		bool countUp;
		if (s != e)
		{
			MineNode targetNode = null;

			while (path.Count > 0)
			{
				MineNode prev = targetNode;
				targetNode = path[0];

				// The first route node is an end of the starting edge, so currentEdge changes only
				// from the second node on.
				if (prev != null)
					currentEdge = targetNode.GetEdgeToNode(prev);

				// Distance restarts at the end opposite the target node and counts toward it,
				// matching countUp.
				if (targetNode == currentEdge.GetNode(0))
				{
					currentEdgeDistance = currentEdge.GetEdgeLength();
					countUp = false;
				}
				else
				{
					currentEdgeDistance = 0;
					countUp = true;
				}
				
				Debug.Log("Traveling to " + targetNode.id);

				// Warp edges teleport; the sound and 1.5 second wait happen only on the first of
				// consecutive warp hops.
				if (currentEdge.warp)
				{
					transform.position = targetNode.position;

					if (canPlayWarpSfx)
					{
						audio.PlayOneShot(warpSfx);
						yield return new WaitForSeconds(1.5f);
					}

					canPlayWarpSfx = false;
				}
				else
				{
					canPlayWarpSfx = true;
					yield return StartCoroutine(MoveToPoint(targetNode.position, countUp));
				}

				path.RemoveAt(0);
			}

			currentEdge = e;

			if (targetNode == e.GetNode(0))
			{
				currentEdgeDistance = 0;
				countUp = true;
			}
			else
			{
				currentEdgeDistance = e.GetEdgeLength();
				countUp = false;
			}
		}

		else
		{
			// Same edge: no search, direction comes from comparing positions.
			countUp = currentEdgeDistance < d.GetEdgeDistance();
		}

		Debug.Log("Beeline!");

		float bufferedEdgeDistance;

		// Stops buffer short of the rock on the approach side, or on the other side if that leaves
		// the edge: length 10, rock at 9, arriving from node 1 gives 11.5, so 6.5.
		if (countUp)
			bufferedEdgeDistance = d.GetEdgeDistance() - buffer;
		else
			bufferedEdgeDistance = d.GetEdgeDistance() + buffer;

		if (bufferedEdgeDistance > e.GetEdgeLength())
			bufferedEdgeDistance = d.GetEdgeDistance() - buffer;
		else if (bufferedEdgeDistance < 0)
			bufferedEdgeDistance = d.GetEdgeDistance() + buffer;

		// Recomputed because the fallback can put the stop behind the miner.
		countUp = currentEdgeDistance < bufferedEdgeDistance;

		Vector3 bufferedTarget = e.GetPositionAtDistance(bufferedEdgeDistance);

		yield return StartCoroutine(MoveToPoint(bufferedTarget, countUp));

		if (target.x < transform.position.x)
			beatnik.transform.localScale = new Vector3(startScale, startScale, startScale);
		else
			beatnik.transform.localScale = new Vector3(-startScale, startScale, startScale);

		PlayMiningAnimation();

		while (!IsBeatnikMining(true))
		{
			yield return null;
			PlayMiningAnimation();
		}

		float sfxTimer = 1;

		// Runs until the rock is destroyed; sfxTimer starts at 1 so the first hit sounds at once,
		// then every 0.25 s aided or 0.5 s unaided.
		while (d)
		{
			PlayMiningAnimation();

			if (aiding && sfxTimer > 0.25f ||
				!aiding && sfxTimer > 0.5f)
			{
				d.PlayDamageSfx();
				sfxTimer = 0;
			}
			else
			{
				sfxTimer += Time.deltaTime;
			}

			yield return null;
		}
	}

	IEnumerator MoveToPoint(Vector3 p, bool countDistanceUp)
	{
		while (!IsBeatnikWalking(true))
		{
			PlayWalkingAnimation();
			yield return null;
		}
		Vector3 deltaPosition = p - transform.position;
		// Folding to -90..90 makes the angle depend only on slope: up-right and down-left both
		// give 45, so a stair plays the same clip either way.
		float angle = Mathf.Atan2(deltaPosition.y, deltaPosition.x) * Mathf.Rad2Deg;
		if (angle > 90)
		{
			angle -= 180;
		}
		if (angle < -90)
		{
			angle += 180;
		}

		bool isAngled = currentEdge == null ? false : currentEdge.isStairs;
		float timeSinceSfx = 0.25f;

		while (true)
		{
			float distanceThisFrame = speed * Time.deltaTime;

			timeSinceSfx += Time.deltaTime;

			if (!IsBeatnikWalking())
				distanceThisFrame = 0;

			float remainingDistance = (p - transform.position).magnitude;

			Vector3 direction = (p - transform.position).normalized;

			if(direction.x < 0)
				beatnik.transform.localScale = new Vector3(startScale, startScale, startScale);
			else
				beatnik.transform.localScale = new Vector3(-startScale, startScale, startScale);

			// The last step snaps to the point and adds only the remaining length, so the edge
			// distance does not overshoot.
			if (remainingDistance < distanceThisFrame)
			{

				transform.position = p;

				if (countDistanceUp)
					currentEdgeDistance += remainingDistance;
				else
					currentEdgeDistance -= remainingDistance;

				yield break;
			}

			transform.position += direction * distanceThisFrame;

			if (countDistanceUp)
				currentEdgeDistance += distanceThisFrame;
			else
				currentEdgeDistance -= distanceThisFrame;

			if (isAngled && IsBeatnikWalking() && timeSinceSfx > 1.0f * 0.5f)
			{
				audio.PlayOneShot(angle < 0 ? stairLeft : stairRight);
				timeSinceSfx = 0;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Parameter is a 0..1 fraction: 0.5 on an edge of length 8 gives distance 4.
	/// </summary>
	public void Place(MineEdge edge, float parameter)
	{
		transform.position = Vector3.Lerp(edge.GetStartPosition(), 
			edge.GetEndPosition(), 
			parameter);
		currentEdge = edge;
		currentEdgeDistance = parameter * edge.GetEdgeLength();
	}

	bool		aiding;

	public void SetBeatnikAiding(bool aiding)
	{
		this.aiding = aiding;
	}

}
