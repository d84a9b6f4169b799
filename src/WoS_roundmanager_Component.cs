using UnityEngine;

/// <summary>
/// Runs the WoS_roundmanager graph (the wheel minigame's rounds) on this GameObject: makes the graph,
/// gives it this object as its parent and passes the engine's messages on to it.
/// </summary>
public class WoS_roundmanager_Component : MonoBehaviour
{
	public WoS_roundmanager ExposedVariables = new WoS_roundmanager();

	void Awake()
	{
		ExposedVariables.SetParent(gameObject);
		ExposedVariables.Awake();
	}

	void Start()
	{
		ExposedVariables.Start();
	}

	void OnEnable()
	{
		ExposedVariables.OnEnable();
	}

	void OnDisable()
	{
		ExposedVariables.OnDisable();
	}

	void Update()
	{
		ExposedVariables.Update();
	}

	void OnDestroy()
	{
		ExposedVariables.OnDestroy();
	}
}
