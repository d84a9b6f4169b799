/*
 * A rung joining two rows at one shared parameter: Connect caches both end points, registers with
 * both rows and places itself at their midpoint.
 */
using UnityEngine;

public class EvolutionMachineJunction : MonoBehaviour {
	public EvolutionMachineRow rowA;
	public EvolutionMachineRow rowB;
	
	public float parameter; // meaning the point is lerp(A, B, t)
	
	Vector3 pA, pB;
	
	float length;
	
	public void Connect(EvolutionMachineRow rowA, EvolutionMachineRow rowB, float parameter) {
		this.rowA = rowA;
		this.rowB = rowB;
		this.parameter = parameter;
		
		pA = rowA.GetPointAtParameter(parameter);
		pB = rowB.GetPointAtParameter(parameter);
		
		// let the rows know we're connected to them
		rowA.ConnectJunction(this);
		rowB.ConnectJunction(this);
	
		length = (pA - pB).magnitude;
		
		transform.position = (pA + pB) / 2;
	}
	
	public Vector3 GetPointAtParameter(float t) {
		return (Vector3.Lerp(pA, pB, t));
	}
	
	public float GetLength() {
		return length;
	}
	
	/// <summary>
	/// Any row other than rowA gets rowA back, so callers pass one of the two connected rows.
	/// </summary>
	public EvolutionMachineRow GetOppositeRow(EvolutionMachineRow row) {
		if (row == rowA) return rowB;
		return rowA;
	}
}
