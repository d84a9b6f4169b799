/*
 * Plays personality-specific voice clips when the animation controller on the same GameObject
 * reports a state change. Start caches the AudioSource, animation controller and brain, and
 * subscribes to state changes. For the player's beatnik only, it also listens to the time
 * manager's countdown timers, so the speed food buff raises audio pitch while it runs and resets
 * it to 1 when it ends. OnAnimStateChanged looks for a special-case trigger entry first, then
 * falls back to the general Reactions table, and TriggerAudio plays a random clip from the chosen
 * entry. OnDestroy removes the subscriptions.
 */
using UnityEngine;
using System;

public class BeatnikAudioReactions : MonoBehaviour
{
    /// <summary>
    /// Used both as the countdown timer name from TimeMgr and as the buff key in local save data.
    /// </summary>
    private const string beatnikSpeedBuff = "beatnik_speed_food_buff";

    [Serializable]
    public class ReactionEntry
    {
        public BeatnikAnimationController.AnimationState TriggerState;
        /// <summary>
        /// Only the entry whose personality equals the brain's current personality is played.
        /// </summary>
        public AudioPerPersonality[] audioPerPersonality;
        /// <summary>
        /// Copied to AudioSource.loop; a looping clip is stopped at the next animation state
        /// change.
        /// </summary>
        public bool loop;
    }

    [Serializable]
    public class SpecialCaseReactionEntry
    {
        /// <summary>
        /// Matched against the reactionOverride string carried by the state-change event.
        /// </summary>
        public string TriggerName;
        public ReactionEntry[] reactionEntries;
    }

    [Serializable]
    public class AudioPerPersonality
    {
        [BeatnikPersonalities]
        public string personality;
        public AudioClip[] audioClips;
        [ScriptButton("Play!", "OnPreviewAudio")]
        public bool DummyButton;
    }

    public ReactionEntry[] Reactions;
    public SpecialCaseReactionEntry[] SpecialReactions;

    AudioSource _audioSource;
    BeatnikAnimationController _animCtrl;
    BeatnikBrain _brain;

    /// <summary>
    /// When true, TriggerAudio plays nothing, but a clip that is already playing keeps going.
    /// </summary>
    public bool silenced = false;



	// Use this for initialization
	void Start() 
    {
        _audioSource = GetComponent<AudioSource>();
        _animCtrl = GetComponent<BeatnikAnimationController>();
        _brain = GetComponent<BeatnikBrain>();

        if (_animCtrl != null)
        {
            _animCtrl.OnAnimStateChanged += OnAnimStateChanged;
        }

        // Non-player beatniks return here, so their pitch never follows the speed buff.
        if (!GetComponent<Beatnik>().IsPlayerBeatnik())
        {
            return;
        }

        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnCountdownTimerStarted += Instance_OnCountdownTimerStarted;
            TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;
        }

        // Applies a buff that is already running when this object starts, since the timer-started
        // handler only sees timers that start later.
        if(SaveData.Instance && SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(beatnikSpeedBuff) > 0)
        {
            // The fallback of 1 leaves pitch at normal speed.
            _audioSource.pitch = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(beatnikSpeedBuff, 1);
        }
	}

    private void Instance_OnCountdownTimerStarted(object o, string timer)
    {
        if (timer == beatnikSpeedBuff)
        {
            _audioSource.pitch = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(beatnikSpeedBuff, 1);
        }
    }

    private void Instance_OnCountdownTimerComplete(object o, string timer)
    {
        if (timer == beatnikSpeedBuff)
        {
            _audioSource.pitch = 1;
        }
    }

    void OnDestroy()
    {
        if (_animCtrl != null)
        {
            _animCtrl.OnAnimStateChanged -= OnAnimStateChanged;
        }

        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnCountdownTimerStarted -= Instance_OnCountdownTimerStarted;
            TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
        }
    }

    /// <summary>
    /// Runs on every animation state change; with no brain, no personality can be read, so nothing
    /// plays.
    /// </summary>
    void OnAnimStateChanged(BeatnikAnimationController sender, BeatnikAnimationController.AnimStateEventArgs e)
    {
        if (_brain == null)
        {
            return;
        }

        // Only looping clips are cut off; a one-shot clip ends on its own or is replaced by the
        // next Play.
        if (_audioSource.loop)
        {
            _audioSource.Stop();
        }

        // A special-case match returns at once; if no entry there has clips for this personality,
        // the general table below is still tried.
        if (e.reactionOverride != null)
        {
            for (int i = 0; i < SpecialReactions.Length; i++)
            {
                if (SpecialReactions[i].TriggerName == e.reactionOverride)
                {
                    SpecialCaseReactionEntry sre = SpecialReactions[i];
                    for (int j = 0; j < sre.reactionEntries.Length; j++)
                    {
                        if (sre.reactionEntries[j].TriggerState == e.state)
                        {
                            string personality = _brain.GetPersonality();
                            for (int k = 0; k < sre.reactionEntries[j].audioPerPersonality.Length; k++)
                            {
                                AudioPerPersonality app = sre.reactionEntries[j].audioPerPersonality[k];
                                if (app.personality == personality && app.audioClips.Length > 0)
                                {
                                    TriggerAudio(sre.reactionEntries[j], app);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        BeatnikAnimationController.AnimationState state = e.state;

        // This loop does not stop at the first match, so every matching entry calls TriggerAudio
        // and the last one's clip is the one left playing.
        for (int i = 0; i < Reactions.Length; i++)
        {
            if (Reactions[i].TriggerState == state)
            {
                string personality = _brain.GetPersonality();
                for (int j = 0; j < Reactions[i].audioPerPersonality.Length; j++)
                {
                    AudioPerPersonality app = Reactions[i].audioPerPersonality[j];

                    if (app.personality == personality && app.audioClips.Length > 0)
                    {
                        TriggerAudio(Reactions[i], app);
                    }
                }
            }
        }
    }

    void TriggerAudio(ReactionEntry re, AudioPerPersonality p)
    {
        if (silenced) return;

        if(p == null || _audioSource == null)
        {
            return;
        }

        // The integer Random.Range excludes its maximum, so three clips give index 0, 1 or 2.
        AudioClip clip = p.audioClips[UnityEngine.Random.Range(0, p.audioClips.Length)];

        if (clip != null)
        {
            _audioSource.clip = clip;
            _audioSource.loop = re.loop;
            _audioSource.Play();
        }
    }


    // handle node parsing named nodes[xx]
    int ParseNumber(string str, int startIdx)
    {
        // The character at startIdx is taken without a digit check; scanning "data[12]" from index
        // 5 reads '1', '2', stops at ']' and returns 12.
        int nextIdx = startIdx + 1;

        while (nextIdx < str.Length && char.IsNumber(str[nextIdx]))
        {
            nextIdx++;
        }

        return System.Convert.ToInt32(str.Substring(startIdx, nextIdx - startIdx));
    }

    public void OnPreviewAudio(string propPath)
    {
        // For a path such as
        // Reactions.Array.data[3].audioPerPersonality.Array.data[1].DummyButton, the last bracket
        // gives the personality index 1, and the bracket before it gives the reaction index 3.
        int argListStart = propPath.LastIndexOf('[');
        if (argListStart >= 0)
        {
            int node2 = ParseNumber(propPath, argListStart + 1);
            string str = propPath.Substring(0, argListStart);

            argListStart = str.LastIndexOf('[');
            if (argListStart >= 0)
            {
                int node1 = ParseNumber(str, argListStart + 1);
                //get reaction for node1
                ReactionEntry re = Reactions[node1];
                //get audio for node 2
                AudioPerPersonality app = re.audioPerPersonality[node2];

                // hack to be sure!
                if (_audioSource == null) _audioSource = GetComponent<AudioSource>();
                // Goes through TriggerAudio, so a silenced component previews nothing.
                TriggerAudio(re, app);
            }
        }
    }

    public void SetSilenced(bool s)
    {
        silenced = s;
    }
}
