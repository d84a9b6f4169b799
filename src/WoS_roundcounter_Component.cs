using UnityEngine;

/// <summary>
/// Runs the WoS_roundcounter graph (the wheel minigame's count of targets left) on this GameObject: makes the graph,
/// gives it this object as its parent and passes the engine's messages on to it.
/// </summary>
public class WoS_roundcounter_Component : MonoBehaviour
{
	public WoS_roundcounter ExposedVariables = new WoS_roundcounter();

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
