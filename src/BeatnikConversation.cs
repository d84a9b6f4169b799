/*
 * Holds at most one pending speech token per character and drives the shared conversation bubble
 * and camera zoom when that token is shown. A line is queued with WantToSpeak, which filters by
 * priority, mood, ability and speaking state. DoSpeak then displays the pending token, zooms the
 * current scene's camera and sets isSpeaking. DoneSpeaking clears the token, zooms back out and
 * raises OnTokenSpoken. Scene switches and current-character changes re-sync the bubble, and
 * save-data flags track whether the bubble is ready or open.
 */
using System;
using UnityEngine;

public class BeatnikConversation : MonoBehaviour
{
    /// <summary>
    /// Carries the token and its category; DoneSpeaking copies both before clearing state, so
    /// listeners get the line that just finished.
    /// </summary>
    public class SpeechArgs : EventArgs
    {
        public string token;
        public ConversationType type;

        public SpeechArgs(string token, ConversationType type)
        {
            this.token = token;
            this.type = type;
        }
    }

    /// <summary>
    /// The field starts at kUndefined, while Cancel and DoneSpeaking reset it to kNone.
    /// </summary>
    public enum ConversationType
    {
        kUndefined,
        kMusic,
        kAccessory,
        kBathroom,
        kStarting,
        kNone
    }

    public delegate void SpeechHandler(object sender, SpeechArgs args);
    /// <summary>
    /// OnTokenDisplayed is raised from DoSpeak, and OnTokenSpoken is raised at the end of
    /// DoneSpeaking.
    /// </summary>
    public event SpeechHandler OnTokenSpoken;
    public event SpeechHandler OnTokenDisplayed;

    /// <summary>
    /// While a token is pending, a new request with a lower priority is dropped and one with an
    /// equal or higher priority replaces it. The bubble is also shown only when this value reaches
    /// the scene threshold.
    /// </summary>
    private int currentSpeechPriority = 0;
    public bool isAbleToSpeak = true;
    public ConversationBubble conversationBubble;

    private Beatnik beatnik;
    /// <summary>
    /// An empty string means nothing is pending, which is the test HasSomethingToSay uses.
    /// </summary>
    private string currentSpeechToken = string.Empty;
    /// <summary>
    /// When this is set, requests below sadPriorityThreshold are dropped; with the value 30, a
    /// priority 25 request is rejected and a priority 50 request passes.
    /// </summary>
    private bool wontTalk = false;
    /// <summary>
    /// Requests below this priority are dropped whatever the mood is; the default 0 lets priority 0
    /// lines through.
    /// </summary>
    private float priorityCullingThreshold = 0;
    private float sadPriorityThreshold = 30;

    /// <summary>
    /// Copied from each accepted WantToSpeak call; DoSpeak posts an analytics event when it is
    /// true.
    /// </summary>
    private bool fireConversationEvent = false;

    private ConversationType conversationType = ConversationType.kUndefined;

    private bool isSpeaking = false;
    /// <summary>
    /// When true, DoSpeak shows the raw token without the personality suffix; it is reset after
    /// each showing.
    /// </summary>
    private bool isDebugToken = false;

    /// <summary>
    /// Remembers the scene whose camera was zoomed, so DoneSpeaking zooms that same camera out even
    /// after a scene switch.
    /// </summary>
    private Scene zoomInScene;

    protected void Start()
    {
        beatnik = Utl.GetOrAddComponent<Beatnik>(gameObject);

        // When the HUD exists, its bubble replaces any reference set on this component.
        if (HUDMgr.Instance)
        {
            conversationBubble = HUDMgr.Instance.conversationBubble.GetComponent<ConversationBubble>();
        }

        // At start only the active character binds itself to the shared bubble; other characters
        // bind later through Instance_OnCurrentBeatnikChanged.
        if (beatnik.IsActiveBeatnik())
        {
            conversationBubble.SetConversation(this);
        }

        if (SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneSwitched += new DefaultHandler(Instance_OnSceneSwitched);
            if (SceneMgr.Instance.GetCurrentScene())
            {
                // Runs the handler once right away so bubble visibility matches a scene that is
                // already loaded.
                Instance_OnSceneSwitched(null, null);
            }
        }

        if (BeatnikMgr.Instance)
        {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged += Instance_OnCurrentBeatnikChanged;
        }
    }

    private void Instance_OnSceneSwitched(object sender, EventArgs e)
    {
        Scene scene = SceneMgr.Instance.GetCurrentScene();

        // In a scene where characters can't talk, a line on screen is ended (which fires
        // OnTokenSpoken and zooms out) and the bubble is hidden.
        if (!scene.canBeatniksTalk)
        {
            if (isSpeaking)
            {
                DoneSpeaking();
                conversationBubble.SetState(ConversationBubble.State.kNotTalking);
            }

            conversationBubble.gameObject.SetActive(false);
        }

        else if (HasSomethingToSay())
        {
            //only show the conversation bubble if the priority is high enough
            if (currentSpeechPriority >= scene.beatnikConversationThreshold)
            {
                // For example, with a scene threshold of 20 a pending priority 25 line shows the
                // bubble and a priority 10 line hides it; with nothing pending, visibility is left
                // unchanged.
                conversationBubble.gameObject.SetActive(true);
            }

            else
            {
                conversationBubble.gameObject.SetActive(false);
            }
        }
    }

    private void Instance_OnCurrentBeatnikChanged(object sender, BeatnikMgr.BeatnikArgs bnArgs)
    {
        // Rebinds the shared bubble to this conversation when this component's own character
        // becomes the current one.
        if (bnArgs.beatnik == beatnik)
        {
            conversationBubble.SetConversation(this);
        }
    }

    protected void OnDestroy()
    {
        // Ends a line still on screen so the camera zooms out and listeners hear about it before
        // the handlers are unsubscribed.
        if (isSpeaking)
        {
            DoneSpeaking();
        }

        if (SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
        }

        if (BeatnikMgr.Instance)
        {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged -= Instance_OnCurrentBeatnikChanged;
        }
    }


    /// <summary>
    /// set the lowest priority threshold allowed at this scene.
    /// </summary>
    /// <param name="threshold"></param>
    public void SetPriorityThreshold(int threshold)
    {
        priorityCullingThreshold = threshold;
    }


    /// <summary>
    /// Cache a speech token so it can be said at the proper time
    /// </summary>
    /// <param name="token"></param>
    /// <param name="priority"></param>
    /// <param name="type"></param>
    /// <param name="debugToken"></param> 
    public void WantToSpeak(string token, int priority = 0, ConversationType type = ConversationType.kUndefined, bool debugToken = false, bool fireConversationEvent = false)
    {
        //skipping low priority lines for certain scenes
        if (priority < priorityCullingThreshold)
        {
            return;
        }

        //skipping low priority lines when beatnik has low happiness
        //they would normally say something, but they are sad
        if (wontTalk && priority < sadPriorityThreshold)
        {
            return;
        }

        if (!isAbleToSpeak)
        {
            return;
        }

        if (isSpeaking)
        {
            return;
        }

        // A token already on screen can't be replaced (see the isSpeaking check). For a pending
        // one, a pending priority 25 blocks a new priority 10 line, while a new priority 25 line
        // overwrites it.
        if ((currentSpeechToken != string.Empty) && (priority < currentSpeechPriority))
        {
            return;
        }

        // An empty or null token is rejected only after the gates above, and whatever token was
        // pending stays as it was.
        if(token == string.Empty || token == null)
        {
            BeatniksDebugMgr.LogError("Null token requested", 0);
            return;
        }
        currentSpeechToken = token;
        currentSpeechPriority = priority;
        conversationType = type;
        this.fireConversationEvent = fireConversationEvent;
        
        // The token is stored either way, but the bubble is flagged only when the priority reaches
        // the current scene's threshold.
        if (conversationBubble && currentSpeechPriority >= SceneMgr.Instance.GetCurrentScene().beatnikConversationThreshold)
        {
            conversationBubble.SetHasSomethingToSay(true);
        }

        isDebugToken = debugToken;

        if(SaveData.Instance)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("chat_bubble_ready", true);
        }
    }

    /// <summary>
    /// If the beatnik can't talk this keeps it from talking
    /// </summary>
    /// <param name="setting"></param>
    public void SetWontTalk(bool setting)
    {
        wontTalk = setting;
        // Turning the flag on also drops the pending line; turning it off only lifts the gate.
        if (setting)
        {
            Cancel();
        }
    }

    /// <summary>
    /// Stop trying to speak
    /// </summary>
    public void Cancel()
    {
        // A line already on screen is left alone and ends only through DoneSpeaking.
        if (isSpeaking)
        {
            return;
        }

        currentSpeechToken = string.Empty;

        if (conversationBubble != null)
        {
            conversationBubble.SetHasSomethingToSay(false);
        }

        conversationType = ConversationType.kNone;

    }

    /// <summary>
    /// Cancel this token specifically
    /// </summary>
    /// <param name="token"></param>
    public void Cancel(string token)
    {
        // Clears the pending line only when it matches, so a caller can withdraw its own line
        // without dropping someone else's.
        if (currentSpeechToken == token)
        {
            Cancel();
        }
    }

    /// <summary>
    /// Show the pending speech token and zoom in on the speaker
    /// </summary>
    public void DoSpeak(Vector3 zoomPos)
    {
        if (isDebugToken)
        {
            conversationBubble.Speak(currentSpeechToken);
            
        }
        else
        {
            // The shown text key is the token, an underscore and the brain's personality value,
            // which matches the suffixed keys the triggers probe for.
            conversationBubble.Speak(currentSpeechToken + "_" + beatnik.GetBrain().GetPersonality());
        }
        isSpeaking = true;
        isDebugToken = false;

        if(OnTokenDisplayed != null)
        {
            OnTokenDisplayed(this, new SpeechArgs(currentSpeechToken, conversationType));
        }

        // Uses the absolute x scale, so a mirrored sprite zooms the same amount; a scale of -2
        // gives 2 × 0.30 = 0.6.
        float fScale = Mathf.Abs(transform.localScale.x);
        SceneMgr.Instance.GetCurrentScene().cameraNavigator.ZoomIn(zoomPos, fScale * 0.30f);
        zoomInScene = SceneMgr.Instance.GetCurrentScene();

        if (SaveData.Instance)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("chat_bubble_open", true);
            // The bubble now counts as open rather than ready.
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("chat_bubble_ready", false);
        }

        if(fireConversationEvent)
        {
            // The event name embeds the token, and the token and priority are sent as properties.
            Analytics.Instance.PostEventWithTimestamp("started_conversation_" + currentSpeechToken, new System.Collections.Generic.Dictionary<string, object>
            {
                { "conversation", currentSpeechToken },
                { "priority", currentSpeechPriority }
            });
        }
    }

    public bool IsSpeaking()
    {
        return isSpeaking;
    }

    /// <summary>
    /// Callback to clear out the speech token 
    /// </summary>
    public void DoneSpeaking()
    {
        // Copies the token and type before they are cleared, so OnTokenSpoken reports the finished
        // line.
        string token = currentSpeechToken;
        ConversationType convType = conversationType;

        currentSpeechToken = string.Empty;
        conversationBubble.SetHasSomethingToSay(false);
        isSpeaking = false;
        conversationType = ConversationType.kNone;

        // Zooms out only if DoSpeak zoomed in. Clearing the field keeps a repeated call from
        // zooming out twice.
        if (zoomInScene != null)
        {
            zoomInScene.cameraNavigator.ZoomOut();
            zoomInScene = null;
        }

        if (SaveData.Instance)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("chatted_with_beatnik", true);
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("chat_bubble_open", false);            
        }

        if (OnTokenSpoken != null)
        {
            OnTokenSpoken(this, new SpeechArgs(token, convType));
        }
    }

    public Beatnik GetBeatnik()
    {
        // Fetched on demand so calls that arrive before Start still get a component.
        if (!beatnik)
        {
            beatnik = Utl.GetOrAddComponent<Beatnik>(gameObject);
        }

        return beatnik;
    }

    public bool HasSomethingToSay()
    {
        return (currentSpeechToken != string.Empty);
    }

    public ConversationType GetConversationType()
    {
        return conversationType;
    }

    public void ForgetLine(string line)
    {
        // Removing a token from the spoken record lets a line that is requested only once be
        // requested again; ForceSpokenToken marks a line as already said.
        GetBeatnik().GetBrain().RemoveSpokenToken(line);
    }

    public void ForceSpokenToken(string line)
    {
        GetBeatnik().GetBrain().AddSpokenToken(line);
    }
}
