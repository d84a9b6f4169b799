/*
 * Runs the scene that shows a beatnik's newly evolved part. The evolving part type and the old
 * part name are read from and written to local save data through two static properties. Start
 * plays the animation for that part and overrides the beatnik so it shows the old part with its
 * accessory overrides emptied. ShowNewLimb drops the part overrides, and LeaveScene queues the
 * part's reaction line and loads the lab once a token is spoken. OnDestroy clears the overrides,
 * detaches the speech handlers and resumes music only if Start paused it.
 */
using UnityEngine;

public class EvolutionSpotlight : MonoBehaviour {

    private const string partTypeKey = "evo_spot_part_type";
    private const string partKey = "evo_spot_part";
    
    public Animator animator;
    public Minigame minigameHooks;
    public BeatnikParts testPart = BeatnikParts.kArms;
    
    private string armAnim;
    private string legAnim;
    private string faceAnim;
    private string backAnim;
    
    private bool restartMusic = false;
    
    /// <summary>
    /// kNumBodyParts is returned when there is no save data, and Start treats it as having nothing
    /// to evolve.
    /// </summary>
    public static BeatnikParts partType
    {
        get 
        {
            if(SaveData.Instance == null)
            {
                return BeatnikParts.kNumBodyParts;
            }
            else
            {
                return (BeatnikParts) SaveData.Instance.GetPrivateData().GetLocalData().GetValue(partTypeKey, 10);
            }
        }
        set 
        {
            if(SaveData.Instance == null)
            {
                return;
            }
            else
            {
                SaveData.Instance.GetPrivateData().GetLocalData().SetValue(partTypeKey, (int) value);
            }
        }
    }
    
    /// <summary>
    /// Holds the name of the part from before the evolution; Start uses it to keep that part on
    /// screen until ShowNewLimb clears the override.
    /// </summary>
    public static string oldPart
    {
        get 
        {
            if(SaveData.Instance == null)
            {
                return string.Empty;
            }
            else
            {
                return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(partKey, string.Empty);
            }
        }
        set 
        {
            if(SaveData.Instance == null)
            {
                return;
            }
            else
            {
                SaveData.Instance.GetPrivateData().GetLocalData().SetValue(partKey, value);
            }
        }
    }
    
    // Use this for initialization
    void Start() 
    {
        if(SaveData.Instance)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_visited_evo_spotlight", true);
        }
        
        // With nothing to evolve, the speech handler is called directly, which loads the lab
        // without playing any animation.
        if(partType == BeatnikParts.kNumBodyParts)
        {
            conversation_OnTokenSpoken(null, null);
            return;
        }
        
        animator.Play(GetEvolvedPartAnimation());
        
        if(BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.builder.StartBatch();
            BeatnikMgr.Instance.currentBeatnik.animationController.SetEvolvingPart(GetEvolvedPartType());
            // The old part is forced back on through an override, and accessory slots 0 to 4 get
            // empty overrides. All of this sits between StartBatch and EndBatch(true), and any
            // current speech is cancelled.
            BeatnikMgr.Instance.currentBeatnik.builder.SetOverridePart(GetEvolvedPartType(), oldPart);
            BeatnikMgr.Instance.currentBeatnik.conversation.Cancel();
            for (int i=0; i<5; i++)
            {
                BeatnikMgr.Instance.currentBeatnik.builder.SetOverrideAccessory((BeatnikAccessories)i, string.Empty);
            }
            BeatnikMgr.Instance.currentBeatnik.builder.EndBatch(true);
        }
        
        minigameHooks.RequestAnimationInstant(BeatnikAnimationController.AnimationState.kEvolutionIdle);
        
        // Music is paused only if it was playing, and restartMusic records that so OnDestroy
        // resumes it only in that case.
        if(MasterMusicPlayer.Instance.IsPlaying())
        {
            MasterMusicPlayer.Instance.Pause();
            restartMusic = true;
        }
    }
    
    void OnDestroy()
    {
        if(BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.builder.StartBatch();
            BeatnikMgr.Instance.currentBeatnik.builder.ClearOverrideParts();
            BeatnikMgr.Instance.currentBeatnik.builder.ClearOverrideAccessories();
            BeatnikMgr.Instance.currentBeatnik.builder.EndBatch(true);
            // Detaches the handlers that LeaveScene added; removing a handler that was never added
            // has no effect.
            BeatnikMgr.Instance.currentBeatnik.conversation.OnTokenSpoken -= conversation_OnTokenSpoken;
            BeatnikMgr.Instance.currentBeatnik.conversation.OnTokenDisplayed -= conversation_OnTokenDisplayed;
        }
        
        if(restartMusic && MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.Resume();
        }
    }
    
    private BeatnikParts GetEvolvedPartType()
    {
        return partType;
    }
    
    private string GetEvolvedPartAnimation()
    {
        // Tail and back share one animation, and every other part type falls back to
        // headpart_evolution.
        switch(GetEvolvedPartType())
        {
            case BeatnikParts.kArms:
                return "arm_evolution";
            case BeatnikParts.kLegs:
                return "leg_evolution";
            case BeatnikParts.kTail:
            case BeatnikParts.kBack:
                return "back_evolution";
            default:
                return "headpart_evolution";
        }
    }
    
    public void ShowNewLimb()
    {
        if(BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.builder.ClearOverrideParts();
        }
    }
    
    public void LeaveScene()
    {
        DataArray bodyPartsArr = DataMgr.Instance.GetFileArray("body_parts");
        // The reaction line is looked up under body_parts, then the part-type tag, then the part
        // name the builder now reports. When no entry is found, nothing is queued and no handler
        // is attached, so the scene stays open.
        DataArray partArr = bodyPartsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[partType]).GetArrayWithTag(BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetPart(partType));
        if(partArr != null)
        {
            string line = partArr.GetTaggedString("line", string.Empty);
            BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak(line, 50, BeatnikConversation.ConversationType.kUndefined, false, false);
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evolution_reaction", true);
            BeatnikMgr.Instance.currentBeatnik.conversation.OnTokenSpoken += conversation_OnTokenSpoken;
            BeatnikMgr.Instance.currentBeatnik.conversation.OnTokenDisplayed += conversation_OnTokenDisplayed;
        }
    }
    
    void conversation_OnTokenSpoken (object sender, BeatnikConversation.SpeechArgs args)
    {
        // The scene change comes first; when no evolution remains, the "fully_evolved" line is
        // queued as well.
        SceneMgr.Instance.GoToScene("lab");
        if(!EvolutionMgr.Instance.GetActiveBeatnikHasEvolutionRemaining())
        {
            BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak("fully_evolved", 50, BeatnikConversation.ConversationType.kUndefined, false, false);
        }
    }

    void conversation_OnTokenDisplayed (object sender, BeatnikConversation.SpeechArgs args)
    {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evolution_reaction_seen", true);
    }
}
