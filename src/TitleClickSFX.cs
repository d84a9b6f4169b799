/*
 * Gives static access to two click clips, each played once at this object's position.
 */
using UnityEngine;

public class TitleClickSFX : MonoBehaviour
{
	public static TitleClickSFX Instance;
	
	public AudioClip clickOn;
	public AudioClip clickOff;
	
	void Awake()
	{
		// Whichever instance wakes last replaces any earlier one.
		Instance = this;
	}
	
	public void ClickOn()
	{
		AudioSource.PlayClipAtPoint(clickOn, transform.position);
	}
	
	public void ClickOff()
	{
		AudioSource.PlayClipAtPoint(clickOff, transform.position);
	}
}
