using UnityEngine;

/// <summary>
/// Runs the city_pokablescenery graph (a poke-able piece of city scenery) on this GameObject: makes the graph,
/// gives it this object as its parent and passes the engine's messages on to it.
/// </summary>
public class city_pokablescenery_Component : MonoBehaviour
{
	public city_pokablescenery ExposedVariables = new city_pokablescenery();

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
