/*
 * Coroutine helper that waits in unscaled time, ignoring Time.timeScale.
 */
using UnityEngine;
using System.Collections;

public class WaitForSecondsUnisgned : MonoBehaviour {
	
	public static IEnumerator Wait (float time) {
		float t = 0;
		while (t < time)
		{
			t += Time.unscaledDeltaTime;
			yield return 0;
		}
	}
}
