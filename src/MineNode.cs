using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the mine's walk graph: a point where walkways meet, with the edges that touch it.
/// MineGraph makes the nodes; they are compared by reference.
/// </summary>
public class MineNode
{
	public int id;
	public Vector3 position;

	List<MineEdge> edges = new List<MineEdge>();

	public MineNode(int id, Vector3 position)
	{
		this.id = id;
		this.position = position;
	}

	internal void AddEdge(MineEdge edge)
	{
		edges.Add(edge);
	}

	public IEnumerable<MineEdge> GetEdges()
	{
		return edges;
	}

	/// <summary>
	/// The cheapest edge between this node and the other, or null when they are not neighbours.
	/// </summary>
	public MineEdge GetEdgeToNode(MineNode other)
	{
		MineEdge best = null;
		foreach (MineEdge edge in edges)
		{
			if (edge.GetOther(this) == other && (best == null || edge.GetCost() < best.GetCost()))
				best = edge;
		}
		return best;
	}
}
