/*
 * Holds a beatnik's short-lived emotion and exposes its stored stats through the public and
 * private data of the Beatnik component. SetEmotion raises OnEmotionChanged only when the emotion
 * string changes, and Update sets the emotion back to "neutral" when a non-negative duration runs
 * out. Happiness, fullness and cleanliness stay within 0..1, and the Add methods report a game
 * event when a meter first reaches the maxed threshold. Excitement bands come from happiness
 * compared with three inspector thresholds, while sad, dirty and hungry use thresholds from
 * PetcareMgr. Inspector buttons call the Force methods to set meters directly.
 */
using UnityEngine;
using System;

public class BeatnikBrain : MonoBehaviour
{    
    public class EmotionEventArgs : EventArgs
    {
        public string emotion;
        public EmotionEventArgs(string emotion)
        {
            this.emotion = emotion;
        }
    }

    public delegate void EmotionHandler(BeatnikBrain sender, EmotionEventArgs e);
    public event EmotionHandler OnEmotionChanged;

    /// <summary>
    /// Clamped values within 0.001 of 1 count as maxed for the game events below.
    /// </summary>
    const float maxMeterThresh = 0.999f;

    /// <summary>
    /// Filled in Start, and also on demand by the data accessors, because other components may call
    /// in before Start runs.
    /// </summary>
    Beatnik beatnik;

	/// <summary>
	/// Each of these fields carries a ScriptButton attribute naming the Force method that its
	/// inspector button calls.
	/// </summary>
	[ScriptButton("Force Sad", "ForceSad")]
	public int forceSad;

	[ScriptButton("Force Low Happy", "ForceLowHappy")]
	public int forceLowExcite;
	
	[ScriptButton("Force Medium Happy", "ForceMediumHappy")]
	public int forceMediumExcite;

	[ScriptButton("Force High Happy", "ForceHighHappy")]
	public int forceHighExcite;

	[ScriptButton("Force Super Happy", "ForceSuperHappy")]
	public int forceSuperHappy;

	[ScriptButton("Force Hungry", "ForceHungry")]
	public int forceHungry;

	[ScriptButton("Force Full", "ForceFull")]
	public int forceFull;

	[ScriptButton("Force Dirty", "ForceDirty")]
	public int forceDirty;

	[ScriptButton("Force Clean", "ForceClean")]
	public int forceClean;

    string emotion = "neutral";
    /// <summary>
    /// A negative value means the current emotion never expires.
    /// </summary>
    float emotionTimer = -1;

    /// <summary>
    /// The bands are LowExciteThresh up to MediumExciteThresh, then up to HighExciteThresh, then up
    /// to 1. Each lower bound is inclusive.
    /// </summary>
    [Range(0,1)]
    [Tooltip("The boredomemeter must be ABOVE this threshold to put into low excitment mode.  Below this, the beatnik is bored yo")]
    public float LowExciteThresh = 0.15f;
    [Tooltip("The boredomemeter must be ABOVE this threshold to put into medium excitment mode.  Below this, the beatnik is bored yo")]
    [Range(0, 1)]
    public float MediumExciteThresh = 0.25f;
    [Range(0,1)]
    [Tooltip("The boredom meter must be ABOVE this threshold to go into high excitment mode.  Below this, the beatnik is in low excitement")]
    public float HighExciteThresh = 0.5f;

    #region Force Emotions
    /// <summary>
    /// The Force methods take the property path to match the button callback and do not use it.
    /// </summary>
    public void ForceSad(string propPath)
    {
		GetPrivateData().SetHappiness(0);
    }
    
    public void ForceLowHappy(string propPath)
    {
		// Sets happiness to the middle of the low band; with the defaults, Lerp(0.15, 0.25, 0.5)
		// gives 0.2.
		GetPrivateData().SetHappiness(Mathf.Lerp(LowExciteThresh, MediumExciteThresh, 0.5f));
    }

    public void ForceMediumHappy(string propPath)
    {
		// With the defaults, this gives 0.375.
		GetPrivateData().SetHappiness(Mathf.Lerp(MediumExciteThresh, HighExciteThresh, 0.5f));
    }

    public void ForceHighHappy(string propPath)
    {
		// With the defaults, this gives 0.75, which is high but not super, because super needs
		// exactly 1.
		GetPrivateData().SetHappiness(Mathf.Lerp(HighExciteThresh, 1, 0.5f));
    }

    public void ForceSuperHappy(string propPath)
    {
		GetPrivateData().SetHappiness(1);
    }

    public void ForceHungry(string propPath)
    {
		GetPrivateData().SetFulless(0);
    }

    public void ForceFull(string propPath)
    {
        GetPrivateData().SetFulless(1);
    }

    public void ForceDirty(string propPath)
    {
		GetPrivateData().SetCleanliness(0);
    }

    public void ForceClean(string propPath)
    {
		GetPrivateData().SetCleanliness(1);
    }

    #endregion



	// Use this for initialization
	void Start () 
    {
        beatnik = GetComponent<Beatnik>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        // SetEmotion("happy", 2) counts down by frame time and returns to neutral after about 2
        // seconds. That call also sets the timer back to -1, which stops the countdown.
        if (emotionTimer >= 0)
        {
            emotionTimer -= Time.deltaTime;

            if (emotionTimer < 0)
            {
                SetEmotion("neutral");
            }
        }

    }

    public void SetPersonality(string personality)
    {
		GetPublicData().SetPersonality(personality);
    }

    public string GetPersonality()
    {
        return GetPublicData().GetPersonality();
    }

    /// <summary>
    /// Public data holds personality, name and level; the meters and progress live in private data.
    /// </summary>
    BeatnikPublicData GetPublicData()
    {
        // hack to ensure values are set properly (i.e. if accessed before Monobehave.start
        if (beatnik == null)
            beatnik = GetComponent<Beatnik>();

        return beatnik.GetPublicData();
    }

	BeatnikPrivateData GetPrivateData()
	{
		// hack to ensure values are set properly (i.e. if accessed before Monobehave.start
		if (beatnik == null)
			beatnik = GetComponent<Beatnik>();
		
		return beatnik.GetPrivateData();
	}
    
    public void SetEmotion(string emotion, float duration = -1)
    {
        // Setting the same emotion again raises no event but still replaces the timer.
        if (this.emotion != emotion)
        {
            this.emotion = emotion;
            if (OnEmotionChanged != null)
            {
                OnEmotionChanged(this, new EmotionEventArgs(emotion));
            }
        }

        // Always overwritten, so calling without a duration cancels an expiry that was pending.
        emotionTimer = duration;
    }

    public string GetEmotion()
    {
        return emotion;
    }

    public string GetName()
    {
        return GetPublicData().GetName();
    }

    public void SetName(string name)
    {
        GetPublicData().SetName(name);
    }

    public void AddToHappiness(float v)
    {
        float happiness = GetPrivateData().GetHappiness();
        // For example, 0.95 plus 0.1 is clamped to 1. Because 0.95 is below the threshold and 1 is
        // above it, "happiness_maxed" is reported once. A later add starting from 1 reports
        // nothing.
        float sum = Mathf.Clamp01(happiness + v);

        GetPrivateData().SetHappiness(sum);

        if (happiness < maxMeterThresh && sum >= maxMeterThresh)
            EventMgr.Instance.ReportGameEvent("happiness_maxed");
    }

    public void AddToFullness(float v)
    {
        float fullness = GetPrivateData().GetFullness();
        float sum = Mathf.Clamp01(fullness + v);
        
        GetPrivateData().SetFulless(sum);

        if (fullness < maxMeterThresh && sum >= maxMeterThresh)
            EventMgr.Instance.ReportGameEvent("fullness_maxed");
    }

    public void AddToCleanliness(float v)
    {
        float cleanliness = GetPrivateData().GetCleanliness();
        float sum = Mathf.Clamp01(cleanliness + v);

        GetPrivateData().SetCleanliness(sum);

        if (cleanliness < maxMeterThresh && sum >= maxMeterThresh)
            EventMgr.Instance.ReportGameEvent("cleanliness_maxed");
    }

    /// <summary>
    /// The Set methods clamp but report no maxed events.
    /// </summary>
    public void SetHappiness(float v)
    {
        GetPrivateData().SetHappiness(Mathf.Clamp01(v));
    }

    public void SetFullness(float v)
    {
        GetPrivateData().SetFulless(Mathf.Clamp01(v));
    }

    public void SetCleanliness(float v)
    {
        GetPrivateData().SetCleanliness(Mathf.Clamp01(v));  
    }

    public float GetCleanliness()
    {
		return GetPrivateData().GetCleanliness();
    }

    public float GetHappiness()
    {
		return GetPrivateData().GetHappiness();
    }

    public float GetFullness()
    {
		return GetPrivateData().GetFullness();
    }

    public bool IsSad()
    {
        // Without a PetcareMgr instance, the beatnik is never sad, dirty or hungry.
        if (PetcareMgr.Instance == null)
            return false;

        return GetPrivateData().GetHappiness() <= PetcareMgr.Instance.GetSadThreshold();
    }

    public bool IsDirty()
    {
        if (PetcareMgr.Instance == null)
            return false;

        return GetPrivateData().GetCleanliness() <= PetcareMgr.Instance.GetDirtyThreshold();
    }

    public bool IsHungry()
    {
        if (PetcareMgr.Instance == null)
            return false;

        return GetPrivateData().GetFullness() <= PetcareMgr.Instance.GetHungryThreshold();
    }

    public bool IsLowExcited()
    {
        // Sadness takes priority here, so a happiness value in the low band that is also at or
        // below the sad threshold counts as not low-excited. The medium band does no such check.
        return !IsSad() && (GetPrivateData().GetHappiness() >= LowExciteThresh && GetPrivateData().GetHappiness() < MediumExciteThresh);
    }

    public bool IsMediumExcited()
    {
        return GetPrivateData().GetHappiness() >= MediumExciteThresh && GetPrivateData().GetHappiness() < HighExciteThresh;
    }

    public bool IsHighExcited()
    {
        // With the defaults, happiness from 0.5 up to just below 1 is high; exactly 1 is super
        // instead.
        return !IsSuperExcited() && GetPrivateData().GetHappiness() >= HighExciteThresh;
    }

    public bool IsSuperExcited()
    {
        return GetPrivateData().GetHappiness() >= 1;
    }

	/// <summary>
	/// The token, evolution and furniture methods pass straight through to private data and add no
	/// checks of their own.
	/// </summary>
	public bool HasSpokenToken(string token)
	{
		return GetPrivateData().HasSpokenToken(token);
	}
	
	public void AddSpokenToken(string token)
	{
		GetPrivateData().AddSpokenToken(token);
	}

	public void RemoveSpokenToken(string token)
	{
		GetPrivateData().RemoveSpokenToken(token);
	}

    public bool HasPaidForEvolution()
    {
        return GetPrivateData().GetEvolutionHasPaid();
    }

    public void SetHasPaidForEvolution(bool b)
    {
        GetPrivateData().SetEvolutionHasPaid(b);
    }

    public BeatnikParts GetPendingEvolution()
    {
        return GetPrivateData().GetPendingEvolution();
    }

    public int GetNumCompletedEvolutions()
    {
        return GetPrivateData().GetNumCompletedEvolutions();
    }

    public void EnqueuePendingEvolution(BeatnikParts part)
    {
		GetPrivateData().EnqueuePendingEvolution(part);  
    }

    public void UndoEvolution(BeatnikParts part)
    {
        GetPrivateData().UndoEvolution(part);
    }

    public bool HasEvolvedPart(BeatnikParts part)
    {
		return GetPrivateData().HasEvolvedPart(part);  
    }

    public void CompletePendingEvolution(BeatnikParts part)
    {
		GetPrivateData().CompletePendingEvolution(part);
    }

    public bool HasSpentFurnitureBuff(string furniture)
    {
		return GetPrivateData().HasSpentFurnitureBuff(furniture);  
    }

    public void SpendFurnitureBuff(string furniture)
    {
		GetPrivateData().SpendFurnitureBuff(furniture);  
    }
    
    /// <summary>
    /// Level is read from public data, while XP and the received-rewards level come from private
    /// data.
    /// </summary>
    public int GetLevel()
    {
        return GetPublicData().GetLevel();
    }

    public void SetLevel(int level)
    {
        GetPublicData().SetLevel(level);
    }

    public int GetXPThisLevel()
    {
        return GetPrivateData().GetXPThisLevel();
    }

    public void SetXPThisLevel(int xp)
    {
        GetPrivateData().SetXPThisLevel(xp);
    }

    public int GetReceivedRewardsLevel()
    {
        return GetPrivateData().GetReceivedRewardsLevel();
    }

    public void SetReceivedRewardsLevel(int level)
    {
        GetPrivateData().SetReceivedRewardsLevel(level);
    }
}
