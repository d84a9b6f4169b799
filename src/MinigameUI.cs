/*
 * Stores a flag through SetIntroNext and hides its object when the animation finishes.
 */
using UnityEngine;

public class MinigameUI : MonoBehaviour
{
	bool introXPAndCurrencyOnFinish;

	public bool SetIntroNext(bool b)
	{
		return introXPAndCurrencyOnFinish = b;
	}
	
	public void OnAnimFinish()
	{
		gameObject.SetActive(false);

		if (introXPAndCurrencyOnFinish)
		{
		}
		
	}

}
