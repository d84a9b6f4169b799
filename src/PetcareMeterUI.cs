/*
 * Drives an on-screen meter from the attribute level reported by the sibling PetcareGetter. The
 * slider eases toward each new level over totalAnimateTime seconds, and the meter switches among
 * idle, changing, empty and full looks. Each look toggles the child objects and plays an animator
 * clip whose name starts with AnimName. The first time it is enabled, according to a saved flag,
 * it plays an intro, and Update waits for that clip to finish. Update does nothing while
 * BeatnikMgr has no current beatnik.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetcareMeterUI : MonoBehaviour
{
	PetcareGetter petcareGetter;
	public UISlider uiSlider;
	Animator anim;
	public GameObject empty;
	public GameObject full;
	public GameObject def;
	public GameObject buff;
	public string AnimName;
	/// <summary>
	/// Starts as kIdle, the enum default, so UpdateState is only called on a transition away from
	/// idle.
	/// </summary>
	States currentState;
	public float totalAnimateTime = 2;
	float lastVal;
	float nextVal;
	float animateTime;
	bool buffed = false;

	void Awake()
	{
		petcareGetter = GetComponent<PetcareGetter>();
		anim = GetComponent<Animator>();
	}
	
	void Start()
	{
		var val = petcareGetter.GetAttributeLevel();
		lastVal = val;
		nextVal = val;
		// Clamped to 0.03–1, so a level of 0 is drawn as 0.03.
		uiSlider.value = Mathf.Clamp(val, 0.03f, 1f);
	}

	void Update()
	{
		if(currentState == States.kIntro)
		{
			//dont animate till done
			if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				return;
			}
		}

		if(BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik != null)
		{
			animateTime += Time.deltaTime;
			
			// Once the easing window has passed, the old target becomes the new start, so the next
			// change eases from where the slider settled.
			if(animateTime / totalAnimateTime > 1)
			{
				lastVal = nextVal;
			}
			
			nextVal = petcareGetter.GetAttributeLevel();
			// Changes under 0.01 snap without easing. A larger change restarts the timer only
			// after the previous ease has finished. For example, easing from 0.5 to 0.8 with a
			// 2-second window gives 0.65 after 1 second.
			if(Mathf.Abs(nextVal - lastVal) < 0.01f)
			{
				lastVal = nextVal;
			}
			else if(animateTime > totalAnimateTime)
			{
				animateTime = 0;
			}
			
			var buffedNow = PetcareMgr.Instance.GetIsBuffed();
			SetBuff(buffedNow);

			var val = Mathf.Lerp(lastVal, nextVal, Mathf.Min(animateTime / totalAnimateTime, 1));
			uiSlider.value = Mathf.Clamp(val, 0.03f, 1f);
			var low = petcareGetter.GetAttributeLow();
			
			//animator fell back to idle, replay the current state
			if(anim.GetCurrentAnimatorStateInfo(0).IsName(AnimName + "_meter_idle") && currentState != States.kIdle)
			{
				UpdateState();
			}
			
			// Checks run in order of priority: full, then changing (still easing or increasing),
			// then low, then idle.
			if(val > 0.99f)
			{
				if(currentState != States.kFull)
				{
					currentState = States.kFull;
					UpdateState();	
				}	
			}
			else if(nextVal != val || petcareGetter.GetAttributeIncreasing())
			{
				if(currentState != States.kChanging)
				{
					currentState = States.kChanging;
					UpdateState();
				}
			}
			else if(low)
			{
				if(currentState != States.kEmpty)
				{
					currentState = States.kEmpty;
					UpdateState();
				}
			}
			else if(currentState != States.kIdle)
			{
				currentState = States.kIdle;
				UpdateState();
			}
		}
	}

	void UpdateState()
	{

		switch(currentState)
		{
			case States.kIdle:
			{
				def.SetActive(true);
				full.SetActive(false);
				uiSlider.gameObject.SetActive(true);
				empty.SetActive(false);
				anim.Play(AnimName + "_meter_idle", 0, 0);
			}
			break;

			case States.kChanging:
			{
				def.SetActive(true);
				full.SetActive(false);
				uiSlider.gameObject.SetActive(true);
				empty.SetActive(false);
				anim.Play(AnimName + "_meter_filling", 0, 0);
			}
			break;

			case States.kEmpty:
			{
				def.SetActive(false);
				full.SetActive(false);
				uiSlider.gameObject.SetActive(false);
				empty.SetActive(true);
				anim.Play(AnimName + "_meter_empty_shake", 0, 0);
			}
			break;
			
			case States.kFull:
			{
				def.SetActive(true);
				full.SetActive(true);
				uiSlider.gameObject.SetActive(true);
				empty.SetActive(false);
				anim.Play(AnimName + "_meter_full_state_intro", 0, 0);
			}
			break;
		}
	}

	void OnEnable()
	{
		//For running through the intro on open
		var intro_played = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(AnimName + "_intro_played", false);
		if(!intro_played)
		{
			anim.Play(AnimName + "_meter_intro", 0, 0);
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue(AnimName + "_intro_played", true);
			currentState = States.kIntro;
		}
	}

	//switch on or off
	void SetBuff(bool setting)
	{
		// The buff object is shown only when the buff turns on while the meter isn't empty.
		// Because buffed is updated regardless, a buff that starts while empty stays hidden until
		// it turns off and on again.
		if(currentState != States.kEmpty && setting && !buffed)
		{
			buff.gameObject.SetActive(true);
		}
		else if(!setting && buffed)
		{
			buff.gameObject.SetActive(false);
		}

		buffed = setting;
	}

	public void GoToScene()
	{
		var analytics = Analytics.Instance;
		string name = petcareGetter.GetAnalyticsEventName();
		Dictionary<string, object> param = new Dictionary<string, object>();
		// is_red records whether the attribute was low at the moment of the click.
		param.Add("is_red", petcareGetter.GetAttributeLow());
		analytics.PostEvent(name, param);
		petcareGetter.GoToScene();
	}

	enum States
	{
		kIdle,
		kChanging,
		kEmpty,
		kFull, 
		kIntro
	}
}
