/*
 * Shows the currency bar's idle animation whenever it is enabled, unless SetPlayIntro(true) was
 * called beforehand.
 */
using UnityEngine;

public class CurrencyBarUI : MonoBehaviour {

    Animator anim;
	bool playIntro;
	// Use this for initialization
	void Awake () {
        anim = GetComponent<Animator>();
	}
    
	public void SetPlayIntro(bool b)
	{
		playIntro = b;
	}
	
	void OnEnable () {
	
		if(!playIntro)
			anim.Play ("currency_idle");
		
	}
	
    
}
