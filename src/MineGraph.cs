using UnityEngine;

/// <summary>
/// The mine's walk graph: nodes at nodePositions (in this object's space), joined by edges. The pet
/// walks along the edges and each rock sits beside one of them.
/// </summary>
public class MineGraph : MonoBehaviour
{
	public Vector3[] nodePositions;
	public MineEdge[] edges;

	MineNode[] nodes;

	void Awake()
	{
		EnsureBuilt();
	}

	internal void EnsureBuilt()
	{
		if (nodes != null)
			return;

		nodes = new MineNode[nodePositions.Length];
		for (int i = 0; i < nodePositions.Length; i++)
			nodes[i] = new MineNode(i, transform.TransformPoint(nodePositions[i]));

		foreach (MineEdge edge in edges)
		{
			edge.Link(nodes[edge.from], nodes[edge.to]);
			nodes[edge.from].AddEdge(edge);
			nodes[edge.to].AddEdge(edge);
		}
	}
}
