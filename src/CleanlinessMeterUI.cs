/*
 * Drives the cleanliness meter for the current beatnik. Each frame it reads the brain's
 * cleanliness and eases the slider from the last settled value toward it over totalAnimateTime
 * seconds, then picks one of four display states. A state change swaps which of def, full and
 * empty are shown and restarts an Animator clip through UpdateState. UpdateState runs only on
 * transitions, so clips are not replayed every frame. Nothing happens, not even the timer
 * advancing, while there is no manager or current beatnik.
 */
using UnityEngine;

public class CleanlinessMeterUI : MonoBehaviour {
    public UISlider uiSlider;
    public float totalAnimateTime = 2f;
    
    Animator anim;

    public GameObject empty;
    public GameObject full;
    public GameObject def;

    private enum States
    {
        kIdle,
        kIncreasing,
        kEmpty,
        kFull,
    }

    States currentState = States.kIdle;
    float lastVal;
    float nextVal;
    float animateTime;
    bool animateVal;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
		
	}
	
	// Update is called once per frame
	void Update () {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            animateTime += Time.deltaTime;
            // Once the timer passes totalAnimateTime the previous ease is finished, so its target
            // becomes the new start value.
            if (animateTime / totalAnimateTime > 1f)
            {
                lastVal = nextVal;
            }
            nextVal = BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();
            
            // Changes under 0.01 snap without animating, and a larger change restarts the timer
            // only if the last ease is done. Example with totalAnimateTime 2: lastVal 0.5,
            // cleanliness 0.8 and timer 3 reset the timer to 0, so the slider shows 0.5, then 0.65
            // one second later, then 0.8.
            if (Mathf.Abs(nextVal - lastVal) < 0.01f)
            {
                lastVal = nextVal;
            }
            else if (animateTime > totalAnimateTime)
            {
                animateTime = 0;
            }
            float val = Mathf.Lerp(lastVal, nextVal, Mathf.Min( animateTime / totalAnimateTime, 1f));
            // The slider never drops below 0.03, but the state checks below use the unclamped
            // value.
            uiSlider.value = Mathf.Clamp(val, 0.03f, 1.0f);

            bool isDirty = BeatnikMgr.Instance.currentBeatnik.GetBrain().IsDirty();

            // Checked in priority order: full above 0.99, then increasing while still easing
            // upward or while cleanliness is being gained, then empty when dirty, else idle.
            if (val > 0.99f)
            {
                if (currentState != States.kFull)
                {
                    currentState = States.kFull;
                    UpdateState();
                }
            }
            else if (nextVal > val || PetcareMgr.Instance.IsBeatnikGainingCleanliness())
            {
                if (currentState != States.kIncreasing)
                {
                    currentState = States.kIncreasing;
                    UpdateState();
                }
            }
            else if (isDirty)
            {
                if (currentState != States.kEmpty)
                {
                    currentState = States.kEmpty;
                    UpdateState();
                }
            }
            else if (currentState != States.kIdle)
            {
                currentState = States.kIdle;
                UpdateState();
            }
        }
    }

    void UpdateState()
    {
        switch (currentState)
        {
            case States.kIdle:
                def.SetActive(true);
                full.SetActive(false);
                empty.SetActive(false);
                anim.Play("Decreasing", 0, 0);
                break;
            case States.kIncreasing:
                def.SetActive(true);
                full.SetActive(false);
                empty.SetActive(false);
                anim.Play("clean_meter_filling", 0, 0);
                break;
            case States.kEmpty:
                def.SetActive(false);
                full.SetActive(false);
                empty.SetActive(true);
                anim.Play("clean_meter_empty_shake", 0, 0);
                break;
            case States.kFull:
                def.SetActive(true);
                full.SetActive(true);
                empty.SetActive(false);
                anim.Play("clean_meter_full_state_intro");
                break;
            default:
                break;
        }

    }

    public void GoToBathroom()
    {
        BeatniksDebugMgr.Log("going to bathroom!", 0);
        SceneMgr.Instance.GoToScene("bathroom");
    }
}
