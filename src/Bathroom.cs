/*
 * Runs the bath scene. While the player pets the current beatnik and it is dirty, brush audio
 * plays and suds particle effects build up on its body, tinted by cleanliness, until PetcareMgr
 * reports full cleanliness; then the shower and a delayed celebration run once. Start clears
 * accessory overrides and marks the pet as being cleaned. OnSceneActivated, or the first Update if
 * that event has not fired, creates the primary scrub effect and reads cleanliness. Update drives
 * the scrub animations and suds each frame, and OnDestroy removes the effects and restores
 * PetcareMgr, accessory and animation state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bathroom : MonoBehaviour
{
    public Scene myScene;
    public GameObject scrubEffectPrefab;

    public string scrubOnAnimName;
    public string scrubOffAnimName;
    public Color dirtyColor;
    public Color halfDirtyColor;
    Color bubbleColor;

    /// <summary>
    /// Particle cap of the primary effect; each extra suds effect gets two fewer per effect already
    /// present.
    /// </summary>
    int startingBubbleAmt = 40;
    public Animator shower;
    GameObject primaryScrubEffect;
    List<GameObject> beatnikScrubEffects;
    Animator beatnikScrubEffectAnimator;
    List<Animator> beatnikScrubEffectsAnimators;

    public AudioClip cleansound;

    /// <summary>
    /// Seconds between new suds effects. It is replaced by 1 / GetSudsPerSecond when that rate is
    /// positive, e.g. 4 per second gives 0.25.
    /// </summary>
    float timeBetweenSuds = .5f;
    float timeSinceLastBubble;
    float timeSinceCleaningStopped;
    /// <summary>
    /// Cleanliness below this counts as dirty, so a pet at 0.99 or above gets the dry brush clip
    /// and no suds.
    /// </summary>
    float cleanThreshold = .99f;

    float beatnikCleanliness;
    float initialCleanliness;

    bool activated = false;
    bool beatnikDirty;

    public AudioSource brush;
    public AudioClip dryBrush;
    public AudioClip wetBrush;
    public AudioSource showerAudio;
    bool beatnikVeryDirty;

    void Start()
    {
        myScene.OnSceneActivated += OnSceneActivated;
        myScene.OnSceneDeactivated += OnSceneDeactivated;

        BeatnikMgr.Instance.currentBeatnik.builder.StartBatch();
        // Sets an empty override for each of the first five BeatnikAccessories values inside one
        // batch; OnDestroy clears these overrides again.
        for (int i = 0; i < 5; ++i)
        {
            BeatnikMgr.Instance.currentBeatnik.builder.SetOverrideAccessory((BeatnikAccessories)i, string.Empty);
        }
        BeatnikMgr.Instance.currentBeatnik.builder.EndBatch();
        PetcareMgr.Instance.SetBeingCleaned(true);
    }

    void OnSceneActivated(object sender, System.EventArgs e)
    {
        beatnikScrubEffects = new List<GameObject>();
        beatnikScrubEffectsAnimators = new List<Animator>();
        // The suds and animator lists are created here, so Update depends on this setup having run
        // before it touches them.
        primaryScrubEffect = (GameObject)Instantiate(scrubEffectPrefab);
        beatnikScrubEffectAnimator = primaryScrubEffect.GetComponent<Animator>();
        beatnikScrubEffectAnimator.Play(scrubOffAnimName);

        DetermineCleanliness();
        UpdateBubbleColor();

        Vector3 newPos = Vector3.zero;
        newPos.y += .25f;
        newPos.z = .5f;
        primaryScrubEffect.transform.localPosition = newPos;

        primaryScrubEffect.GetComponent<ParticleSystem>().maxParticles = startingBubbleAmt;
        activated = true;
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            DetermineCleanliness();
        }
    }

    void DetermineCleanliness()
    {
        // Without a current beatnik, the primary effect is parked under the scene's beatnik
        // transform and no cleanliness is read.
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kInTheTub);

            beatnikCleanliness = BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();
            beatnikDirty = beatnikCleanliness < cleanThreshold;
            beatnikVeryDirty = beatnikCleanliness < .15f;

            if (beatnikDirty)
            {
                brush.clip = wetBrush;
            }
            else
            {
                brush.clip = dryBrush;
            }

            float bubblesPerSec = PetcareMgr.Instance.GetSudsPerSecond();
            if (bubblesPerSec > 0)
            {
                timeBetweenSuds = 1f / bubblesPerSec;
            }

            primaryScrubEffect.transform.parent = BeatnikMgr.Instance.currentBeatnik.transform;

            float cleaningTime = CalculateCleaningTime();
            // Lowers the gain so that cleaning takes at least the minimum time. At cleanliness 0.4
            // with a minimum of 10 and a gain of 0.1, the computed time of 6 is too short, so
            // CleanGain becomes 0.6 / 10 = 0.06.
            if (cleaningTime < PetcareMgr.Instance.GetMinimumCleaningTime())
            {
                PetcareMgr.Instance.CleanGain = (1 - beatnikCleanliness) / PetcareMgr.Instance.GetMinimumCleaningTime();
            }
        }
        else
        {
            primaryScrubEffect.transform.parent = myScene.beatnikTrans;
        }
    }


    void OnSceneDeactivated(object sender, System.EventArgs e)
    {
    }

    void OnDestroy()
    {
        // Destroys every extra suds effect and the primary effect, then undoes the state set on
        // the pet and on PetcareMgr; each manager is checked before use.
        if (beatnikScrubEffects != null)
        {
            foreach (GameObject beatnikScrubEffect in beatnikScrubEffects)
            {
                Destroy(beatnikScrubEffect);
            }
        }
        beatnikScrubEffects = null;

        Destroy(primaryScrubEffect);
        primaryScrubEffect = null;

        if (PetcareMgr.Instance)
        {
            PetcareMgr.Instance.ResetCleanGain();
        }

        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik && BeatnikMgr.Instance.currentBeatnik.builder)
        {
            BeatnikMgr.Instance.currentBeatnik.builder.ClearOverrideAccessories();
        }

        if (PetcareMgr.Instance)
        {
            PetcareMgr.Instance.SetBeingCleaned(false);
        }

        if (PetcareMgr.Instance)
        {
            PetcareMgr.Instance.LeavingBathroom();
        }

        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik && BeatnikMgr.Instance.currentBeatnik.animationController)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.ClearRequestState();
        }
    }

    void UpdateBubbleColor()
    {

        beatnikCleanliness = BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();

        // Below 0.5 the colour runs from dirtyColor to halfDirtyColor; from 0.5 to 0.75 it runs
        // from halfDirtyColor to white. For example, 0.25 gives the midpoint of the first pair and
        // 0.625 the midpoint of the second, and since Color.Lerp clamps, 0.75 and up is pure
        // white.
        if (beatnikCleanliness < 0.5f)
        {
            bubbleColor = Color.Lerp(dirtyColor, halfDirtyColor, (beatnikCleanliness / 0.5f));
        }
        else
        {
            bubbleColor = Color.Lerp(halfDirtyColor, Color.white, ((beatnikCleanliness - 0.5f) / 0.25f) );
        }

        primaryScrubEffect.GetComponent<ParticleSystem>().startColor = bubbleColor;

        foreach (GameObject scrubFX in beatnikScrubEffects)
        {
            scrubFX.GetComponent<ParticleSystem>().startColor = bubbleColor;
        }
    }

    void Update()
    {
        // Runs the activation setup itself on the first frame, so the scene works even if
        // OnSceneActivated has not been raised.
        if (!activated)
        {
            OnSceneActivated(null, null);
        }

        if (!BeatnikMgr.Instance || !BeatnikMgr.Instance.currentBeatnik)
        {
            return;
        }

        beatnikCleanliness = BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();

        if (BeatnikMgr.Instance.currentBeatnik.animationController.IsPetting())
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_started_cleaning_beatnik", true);

            // The brush sound follows the visibility of the renderer on the brush's object,
            // pausing when that renderer is hidden mid-stroke.
            if (!brush.isPlaying && brush.renderer.enabled)
            {
                brush.Play();
            }
            else if (!brush.renderer.enabled && brush.isPlaying)
            {
                brush.Pause();
            }

            PetcareMgr.Instance.SetBeingCleaned(true);

            // Suds only grow while PetcareMgr still reports below 1 and this scene judged the pet
            // dirty.
            if (PetcareMgr.Instance.GetCleanliness() < 1f && beatnikDirty)
            {
                timeSinceCleaningStopped = 0f;
                beatnikScrubEffectAnimator.Play(scrubOnAnimName);

                foreach (Animator effectAnimator in beatnikScrubEffectsAnimators)
                {
                    effectAnimator.Play(scrubOnAnimName);
                }
                
                timeSinceLastBubble += Time.deltaTime;
                // Waits timeBetweenSuds between spawns and adds nothing once GetMaxSuds effects
                // exist.
                if (timeSinceLastBubble < timeBetweenSuds || beatnikScrubEffects.Count >= PetcareMgr.Instance.GetMaxSuds())
                {
                    return;
                }

                GameObject newScrubEffect = (GameObject)GameObject.Instantiate(scrubEffectPrefab);

                Vector3 newPos = Vector3.zero;
                timeSinceLastBubble = 0f;

                // The horizontal spread widens with each effect: with none yet, posX is 5, so x
                // falls between -0.05 and 0.04, and with four it is 15. Height shrinks toward the
                // edges, e.g. x of 0.04 limits y to between 0.10 and 0.38.
                int posX = Mathf.FloorToInt(2.5f * (2 + beatnikScrubEffects.Count));

                newPos.x = Random.Range(-posX, posX) * .01f;
                newPos.y = Random.Range(10, 40 - Mathf.Abs(newPos.x * 50)) * .01f;
                newPos.z = .23f;
                newScrubEffect.transform.parent = BeatnikMgr.Instance.currentBeatnik.transform;
                newScrubEffect.transform.localPosition = newPos;
                // Later effects get fewer particles: one added with three already present gets 40
                // - 6 = 34.
                newScrubEffect.GetComponent<ParticleSystem>().maxParticles = startingBubbleAmt - (beatnikScrubEffects.Count * 2);
                beatnikScrubEffects.Add(newScrubEffect);
                beatnikScrubEffectsAnimators.Add(newScrubEffect.GetComponent<Animator>());
                UpdateBubbleColor();
            }
            else if (PetcareMgr.Instance.GetCleanliness() == 1f)
            {
                // Full cleanliness triggers BeatnikClean only once, because beatnikDirty is
                // cleared right after.
                if (beatnikDirty)
                {
                    BeatnikClean();
                    beatnikDirty = false;
                }
                
                timeSinceCleaningStopped += Time.deltaTime;
                beatnikScrubEffectAnimator.Play(scrubOffAnimName);

                foreach (Animator effectAnimator in beatnikScrubEffectsAnimators)
                {
                    effectAnimator.Play(scrubOffAnimName);
                }

                // Extra suds linger for two seconds after scrubbing stops and are then destroyed;
                // the primary effect stays.
                if (timeSinceCleaningStopped > 2f)
                {
                    RemoveExtraParticles();
                }
            }
        }
        else
        {
            // Not petting: the brush audio stops, and the stop timer keeps running toward the same
            // two second cleanup.
            brush.Stop();
            timeSinceCleaningStopped += Time.deltaTime;
            PetcareMgr.Instance.SetBeingCleaned(false);
            beatnikScrubEffectAnimator.Play(scrubOffAnimName);

            foreach (Animator effectAnimator in beatnikScrubEffectsAnimators)
            {
                effectAnimator.Play(scrubOffAnimName);
            }

            if (timeSinceCleaningStopped > 2f)
            {
                RemoveExtraParticles();
            }
        }
    }

    void RemoveExtraParticles()
    {
        foreach (GameObject ps in beatnikScrubEffects)
        {
            Destroy(ps);
        }

        beatnikScrubEffects.Clear();
        beatnikScrubEffectsAnimators.Clear();
    }

    /// <summary>
    /// Turns on the shower, switches the brush to the dry clip, stores has_cleaned, and reports
    /// cleaned_very_dirty when cleanliness was below 0.15 at the last DetermineCleanliness.
    /// </summary>
    void BeatnikClean()
    {
        BeatniksDebugMgr.Log("THAT'S ONE CLEAN BEATNIK!");
        StartCoroutine(BeatnikCleanCelebration());

        shower.Play("shower_on");
        showerAudio.Play();

        brush.clip = dryBrush;

        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_cleaned", true);

        if (beatnikVeryDirty)
        {
            EventMgr.Instance.ReportGameEvent("cleaned_very_dirty");
        }
    }

    /// <summary>
    /// The cleaned animation and XP reward come 1.2 seconds after the shower starts.
    /// </summary>
    IEnumerator BeatnikCleanCelebration()
    {
        yield return new WaitForSeconds(1.2f);
        BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kCleaned);

        PetcareMgr.Instance.RewardCleaningXP();
    }

    /// <summary>
    /// Remaining cleanliness divided by the current gain, e.g. 0.6 left at a gain of 0.1 gives 6.
    /// </summary>
    float CalculateCleaningTime()
    {
        return (1 - beatnikCleanliness) / (PetcareMgr.Instance.CleanGain);
    }
}
