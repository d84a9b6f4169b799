using UnityEngine;

/// <summary>
/// An edge of the mine's walk graph, between the nodes at indexes from (node 0) and to (node 1) of
/// MineGraph.nodePoints. Distances along it are measured from node 0. A warp edge is crossed in a
/// jump and costs nothing to walk; isStairs marks a flight of stairs.
/// </summary>
[System.Serializable]
public class MineEdge
{
	public int from;
	public int to;
	public bool warp;
	public bool isStairs;

	[System.NonSerialized] MineNode[] nodes;

	internal void Link(MineNode node0, MineNode node1)
	{
		nodes = new MineNode[] { node0, node1 };
	}

	public MineNode GetNode(int index)
	{
		return nodes[index];
	}

	public bool HasNode(MineNode node)
	{
		return nodes[0] == node || nodes[1] == node;
	}

	public MineNode GetOther(MineNode node)
	{
		return nodes[0] == node ? nodes[1] : nodes[0];
	}

	public Vector3 GetStartPosition()
	{
		return nodes[0].position;
	}

	public Vector3 GetEndPosition()
	{
		return nodes[1].position;
	}

	public float GetEdgeLength()
	{
		return (GetEndPosition() - GetStartPosition()).magnitude;
	}

	/// <summary>
	/// What walking the edge costs in the pet's path search: its length, or nothing for a warp.
	/// </summary>
	public float GetCost()
	{
		return warp ? 0f : GetEdgeLength();
	}

	public Vector3 GetPositionAtDistance(float distance)
	{
		float length = GetEdgeLength();
		if (length <= 0f)
			return GetStartPosition();
		return Vector3.Lerp(GetStartPosition(), GetEndPosition(), Mathf.Clamp01(distance / length));
	}
}
