/*
 * Launches the object with a random 2D velocity within the set ranges, destroys it after lifetime
 * seconds, and PlaySFX plays its AudioSource.
 */
using UnityEngine;

public class CurrencyFallDown : MonoBehaviour 
{
	public float minX;
	public float maxX;
	public float minY;
	public float maxY;
	public float lifetime;
	float t;

	void Start () 
	{
		rigidbody2D.velocity = new Vector2(Random.Range(minX, maxX), Random.Range(minY, maxY));
		t = lifetime;
	}

	public void PlaySFX()
	{
		GetComponent<AudioSource>().Play();
	}

	void Update()
	{
		t -= Time.deltaTime;
		if (t < 0)
		{
			Destroy(gameObject);
		}
	}
}
