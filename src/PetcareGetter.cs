/*
 * Abstract contract for reading one attribute's level and trend, naming its analytics event, and
 * opening its scene.
 */
using UnityEngine;

public abstract class PetcareGetter : MonoBehaviour 
{
	public abstract float GetAttributeLevel();
	public abstract bool GetAttributeLow();
	public abstract bool GetAttributeIncreasing();
	public abstract void GoToScene();
	public abstract string GetAnalyticsEventName();
}
