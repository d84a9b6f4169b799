/*
 * One track of the board running from left (parameter 0) to right (1), holding the junctions that
 * touch it in ascending parameter order so the spark can walk them in turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvolutionMachineRow : MonoBehaviour {
	public Transform left, right;
	float length;
	
	[HideInInspector]
	public int index;
	[HideInInspector]
	public EvolutionMachine machine;
	
	public EvolutionMachineTile tile;
	public EvolutionMachineRowButton button;
	
	void Start() {
		length = (left.position - right.position).magnitude;
		button.row = this;
	}
	
	List<EvolutionMachineJunction> junctions = new List<EvolutionMachineJunction>();
	
	public Vector3 GetPointAtParameter(float t) {
		return (Vector3.Lerp(left.position, right.position, t));
	}
	
	public float GetLength() {
		return length;
	}
	
	public void ConnectJunction(EvolutionMachineJunction j) {
		junctions.Add(j);
		
		// Re-sorting after every add keeps the list ascending, which GetNextJunction relies on.
		junctions.Sort(delegate(EvolutionMachineJunction j1, EvolutionMachineJunction j2) { return j1.parameter.CompareTo(j2.parameter); });
	}
	
	public void ClearJunctions() {
		foreach (EvolutionMachineJunction j in junctions) {
			Destroy(j.gameObject);
		}
		junctions.Clear();
	}
	
	static System.Comparison<EvolutionMachineJunction> jm;
	
	/// <summary>
	/// Null returns the first junction; otherwise the one after the given junction, or null when it
	/// is last or absent.
	/// </summary>
	public EvolutionMachineJunction GetNextJunction(EvolutionMachineJunction junction) {
		bool next = junction == null;
		foreach (EvolutionMachineJunction j in junctions)
		{
			if (next) return j;
			if (j == junction) next = true;
		}
		
		return null;
	}
}
