/*
 * Tracks three care meters (fullness, happiness and cleanliness) for the player's beatniks, with
 * values treated as fractions where 1 is full. It drains them for time spent away, raises them
 * from petting, music, cleaning and care actions, and grants XP for the amount actually gained.
 * Each meter has its own entry in a set of dictionaries built in Awake and filled from config in
 * LoadConfig. UpdateParameterState turns meter values into cached low and critical flags and
 * raises the matching events. Scene switches are then vetoed or redirected based on those flags.
 * Critical state can force the player back to the apartment.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetcareMgr : MonoBehaviour
{
	/// <summary>
	/// Singleton reference set in Awake and cleared in OnDestroy only if it still points at this
	/// object.
	/// </summary>
	public static PetcareMgr Instance { get; private set; }

	private const string kDrainBuffMultName = "petcare_drain_buff";
	private const string kPetcareTutorialName = "petcare_tutorial";
	/// <summary>
	/// Save-data key holding whether critical state is enabled. When it is unset, the tutorial
	/// unlock state is used as its default.
	/// </summary>
	public const string kPetcareCriticalEnabledName = "petcare_critical_enabled";

	private GameObject hungryInstance;
	private bool isBeingCleaned;


	public enum Parameters {kFullness, kHappiness, kCleanliness};
	/// <summary>
	/// Drain per second as a fraction of the full meter, filled by LoadConfig.
	/// </summary>
	private Dictionary<Parameters, float> paramDecreasePerSecond;

	
	/// <summary>
	/// Set once the away-time drain has been applied for a meter. Cleared on pause so the next
	/// resume drains again.
	/// </summary>
	private Dictionary<Parameters, bool> hasUpdatedParam;
		
	
	/// <summary>
	/// Cached result of the last UpdateParameterState, so a meter can sit below its threshold while
	/// this still reads false until that runs.
	/// </summary>
	private Dictionary<Parameters, bool> isActiveBeatnikParamLow;

	/// <summary>
	/// Critical is only set on return from being away or through SetActiveBeatnikDirtyCritical, and
	/// is cleared once the meter is no longer low.
	/// </summary>
	private Dictionary<Parameters, bool> isActiveBeatnikParamCritical;
		
	// Have to do it this way since you can't serialize callbacks.
	private Dictionary<Parameters, System.Action> OnActiveBeatnikParamChanged;

	private Dictionary<Parameters, System.Action> OnActiveBeatnikCriticalStateChanged;

	/// <summary>
	/// Routes a delta for a meter to the matching brain method of a given beatnik.
	/// </summary>
	private Dictionary<Parameters, System.Action<Beatnik, float>> AddToParam;

	private Dictionary<Parameters, System.Action> ParamLowOnStart;

	/// <summary>
	/// Low threshold as a fraction; a meter strictly below it counts as low.
	/// </summary>
	private Dictionary<Parameters, float> negativeThreshold;

	/// <summary>
	/// Level a low meter is topped up to by SetActiveBeatnikParamPositive.
	/// </summary>
	private Dictionary<Parameters, float> paramPositiveResetAmount;

	/// <summary>
	/// XP for a gain of the whole meter (1.0), since config gives XP per percent.
	/// </summary>
	private Dictionary<Parameters, float> paramXPGain;

	private Dictionary<Parameters, float> startingVal;

	/// <summary>
	/// Save-data keys that receive the hours a meter has stayed not low.
	/// </summary>
	private Dictionary<Parameters, string> paramNonLowTimerName;

	public DefaultHandler OnActiveBeatnikSadChanged;
	public DefaultHandler OnActiveBeatnikHungryChanged;
	public DefaultHandler OnActiveBeatnikDirtyChanged;

	public DefaultHandler OnActiveBeatnikSadCriticalChanged;
	public DefaultHandler OnActiveBeatnikHungryCriticalChanged;
	public DefaultHandler OnActiveBeatnikDirtyCriticalChanged;

	/// <summary>
	/// Seconds of away time during which the drain buff was active, and its multiplier. Set when
	/// the buff ends while away, and reset when the app pauses.
	/// </summary>
	private float buffedTimeAway = 0f;
	private float buffedMultiplierAway = 0f;

	private float defaultCleanGain;
	private float cleanGain;
	private int maxSuds;
	private int sudsPerSecond;

	/// <summary>
	/// Every dictionary needs an entry for all three meters, because later code indexes them
	/// without checking.
	/// </summary>
	void Awake()
	{
		Instance = this;

		paramDecreasePerSecond = new Dictionary<Parameters, float>()
		{
			{Parameters.kCleanliness, 0f},
			{Parameters.kFullness, 0f},
			{Parameters.kHappiness, 0f}
		};

		isActiveBeatnikParamLow = new Dictionary<Parameters, bool>()
		{
			{Parameters.kCleanliness, false},
			{Parameters.kFullness, false},
			{Parameters.kHappiness, false}
		};

		isActiveBeatnikParamCritical = new Dictionary<Parameters, bool>()
		{
			{Parameters.kCleanliness, false},
			{Parameters.kFullness, false},
			{Parameters.kHappiness, false}
		};

		hasUpdatedParam = new Dictionary<Parameters, bool>()
		{
			{Parameters.kCleanliness, false},
			{Parameters.kFullness, false},
			{Parameters.kHappiness, false}
		};

		OnActiveBeatnikParamChanged = new Dictionary<Parameters, System.Action>()
		{
			{Parameters.kCleanliness, () => {if (OnActiveBeatnikDirtyChanged != null) OnActiveBeatnikDirtyChanged(this, null);}},
			{Parameters.kFullness, () => {if (OnActiveBeatnikHungryChanged != null) OnActiveBeatnikHungryChanged(this, null);}},
			{Parameters.kHappiness, () => {if (OnActiveBeatnikSadChanged != null) OnActiveBeatnikSadChanged(this, null);}}
		};

		OnActiveBeatnikCriticalStateChanged = new Dictionary<Parameters, System.Action>()
		{
			{Parameters.kCleanliness, () => {if (OnActiveBeatnikDirtyCriticalChanged != null) OnActiveBeatnikDirtyCriticalChanged(this, null);}},
			{Parameters.kFullness, () => {if (OnActiveBeatnikHungryCriticalChanged != null) OnActiveBeatnikHungryCriticalChanged(this, null);}},
			{Parameters.kHappiness, () => {if (OnActiveBeatnikSadCriticalChanged != null) OnActiveBeatnikSadCriticalChanged(this, null);}}
		};

		negativeThreshold = new Dictionary<Parameters, float>()
		{
			{Parameters.kCleanliness, 0f},
			{Parameters.kFullness, 0f},
			{Parameters.kHappiness, 0f}
		};

		paramPositiveResetAmount = new Dictionary<Parameters, float>()
		{
			{Parameters.kCleanliness, 0f},
			{Parameters.kFullness, 0f},
			{Parameters.kHappiness, 0f}
		};

		paramXPGain = new Dictionary<Parameters, float>()
		{
			{Parameters.kCleanliness, 0f},
			{Parameters.kFullness, 0f},
			{Parameters.kHappiness, 0f}
		};

		startingVal = new Dictionary<Parameters, float>()
		{
			{Parameters.kCleanliness, 0f},
			{Parameters.kFullness, 0f},
			{Parameters.kHappiness, 0f}
		};

		paramNonLowTimerName = new Dictionary<Parameters, string>()
		{
			{Parameters.kCleanliness, "cleanliness_non_low"},
			{Parameters.kFullness, "fullness_non_low"},
			{Parameters.kHappiness, "happiness_non_low"}
		};

		AddToParam = new Dictionary<Parameters, System.Action<Beatnik, float>>()
		{
			{Parameters.kCleanliness, (beatnik, delta) => { beatnik.brain.AddToCleanliness(delta); }},
			{Parameters.kFullness, (beatnik, delta) => { beatnik.brain.AddToFullness(delta); }},
			{Parameters.kHappiness, (beatnik, delta) => { beatnik.brain.AddToHappiness(delta); }}
		};
	}

	/// <summary>
	/// Each manager is checked before unsubscribing, because it may already be destroyed during
	/// teardown.
	/// </summary>
	void OnDestroy()
	{
		
		if( Instance == this )
		{
			Instance = null;
		}
		if( TimeMgr.Instance )
		{
			TimeMgr.Instance.OnTimeElapsed -= Instance_OnTimeElapsed;
			TimeMgr.Instance.OnCountdownTimerCompleteWhileAway -= Instance_OnCountdownTimerCompleteWhileAway;
		}
		if( BeatnikMgr.Instance )
		{
			BeatnikMgr.Instance.OnGeneratedFromSave -= Instance_OnGeneratedFromSave;
		}
		if( DataMgr.Instance )
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
		if( SceneMgr.Instance )
		{
			SceneMgr.Instance.OnSceneAboutToSwitch -= Instance_OnSceneAboutToSwitch;
		}
	}

	/// <summary>
	/// Converts config percentages into fractions. Drain is given as percent per hour, so dividing
	/// by 360000 (100 × 3600) gives fraction per second: 10 per hour becomes about 0.0000278 per
	/// second, or 0.1 after an hour.
	/// </summary>
	void LoadConfig()
	{
		DataArray file = DataMgr.Instance.GetFileArray( "petcare_config" );
		DataArray fullnessArray = file.GetArrayWithTag( "fullness" );
		DataArray happinessArray = file.GetArrayWithTag( "happiness" );
		DataArray cleanlinessArray = file.GetArrayWithTag( "cleanliness" );

		paramDecreasePerSecond[Parameters.kFullness] = fullnessArray.GetTaggedFloat("decrease_percent_per_hour") / 360000f;

		paramDecreasePerSecond[Parameters.kHappiness] = happinessArray.GetTaggedFloat("decrease_percent_per_hour") / 360000f;

		paramDecreasePerSecond[Parameters.kCleanliness] = cleanlinessArray.GetTaggedFloat("decrease_percent_per_hour") / 360000f;

		negativeThreshold[Parameters.kFullness] = fullnessArray.GetTaggedFloat("negative_threshold_percent") / 100f;
		negativeThreshold[Parameters.kHappiness] = happinessArray.GetTaggedFloat("negative_threshold_percent") / 100f;
		negativeThreshold[Parameters.kCleanliness] = cleanlinessArray.GetTaggedFloat("negative_threshold_percent") / 100f;
		
		paramPositiveResetAmount[Parameters.kHappiness] = happinessArray.GetTaggedFloat("set_positive_amount") / 100f;
		paramPositiveResetAmount[Parameters.kFullness] = fullnessArray.GetTaggedFloat("set_positive_amount") / 100f;
		paramPositiveResetAmount[Parameters.kCleanliness] = cleanlinessArray.GetTaggedFloat("set_positive_amount") / 100f;

		// Multiplying by 100 turns XP per percent into XP per full meter: 2 per percent gives 200,
		// so a gain of 0.05 earns 10 XP.
		paramXPGain[Parameters.kHappiness] = happinessArray.GetTaggedFloat("xp_per_percent") * 100f;
		paramXPGain[Parameters.kFullness] = fullnessArray.GetTaggedFloat("xp_per_percent") * 100f;
		paramXPGain[Parameters.kCleanliness] = cleanlinessArray.GetTaggedFloat("xp_per_percent") * 100f;

		// Starting values are used as read, without the /100 scaling applied to the other
		// settings.
		startingVal[Parameters.kHappiness] = happinessArray.GetTaggedFloat("starting_val");
		startingVal[Parameters.kFullness] = fullnessArray.GetTaggedFloat("starting_val");
		startingVal[Parameters.kCleanliness] = cleanlinessArray.GetTaggedFloat("starting_val");

		pettingHappinessPerSecond = happinessArray.GetTaggedFloat( "petting_percent_per_second" ) / 100f;
		// Percent per minute divided by 6000 (100 × 60) gives fraction per second.
		musicHappinessPerSecond = happinessArray.GetTaggedFloat( "music_percent_per_minute" ) / 6000f;
		
		defaultCleanGain = cleanlinessArray.GetTaggedFloat( "cleaning_percent_per_second" ) / 100f;
		// Reloading config also discards any override set through CleanGain.
		cleanGain = defaultCleanGain;
		minimumCleaningTime = cleanlinessArray.GetTaggedFloat( "minimum_cleaning_time_seconds" );
		maxSuds = cleanlinessArray.GetTaggedInt( "maximum_suds" );
		sudsPerSecond = cleanlinessArray.GetTaggedInt( "suds_per_second" );
		cleanlinessShaderThresh = cleanlinessArray.GetTaggedFloat( "shader_threshold" );
	}

	/// <summary>
	/// If data is not finalized yet, the config arrives later through the OnDataUpdated handler.
	/// </summary>
	void Start()
	{
		if( DataMgr.Instance.hasFinalized )
		{
			LoadConfig();
		}

		TimeMgr.Instance.OnTimeElapsed += Instance_OnTimeElapsed;
		BeatnikMgr.Instance.OnGeneratedFromSave += Instance_OnGeneratedFromSave;
		DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
		TimeMgr.Instance.OnCountdownTimerCompleteWhileAway += Instance_OnCountdownTimerCompleteWhileAway;

		// For going into the bathroom
		SceneMgr.Instance.OnSceneAboutToSwitch += Instance_OnSceneAboutToSwitch;
		
		OnActiveBeatnikDirtyChanged += Instance_OnActiveBeatnikDirtyChanged;
		OnActiveBeatnikHungryChanged += Instance_OnActiveBeatnikHungryChanged;
		OnActiveBeatnikSadChanged += Instance_OnActiveBeatnikSadChanged;

		// Applies the away drain now if time-away and save generation are already done; otherwise
		// the OnTimeElapsed or OnGeneratedFromSave handler does it later.
		if (TimeMgr.Instance.hasSetTimeAway && BeatnikMgr.Instance.hasGeneratedFromSave)
		{
			UpdateParameterOnReturn(Parameters.kHappiness);
			UpdateParameterOnReturn(Parameters.kFullness);
			UpdateParameterOnReturn(Parameters.kCleanliness);
			CheckCriticalStateOnReturn();
		}
	}

	/// <summary>
	/// Critical dirtiness locks the player into the apartment. Otherwise, while minigames are
	/// barred, a minigame or the arcade can't be entered from ordinary scenes. Leaving one minigame
	/// for another is allowed, and from the level map a minigame request is turned into the arcade.
	/// </summary>
	void Instance_OnSceneAboutToSwitch(object sender, SceneMgr.SceneAboutToSwitchArgs args)
	{
		if (GetActiveBeatnikDirtyCritical() && (args.GetScene() != "apartment")) 
		{
			args.Cancel();
			var dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false));
			GenericDialogUI dialogUI = dialog.GetComponent<GenericDialogUI>();
			dialogUI.SetTitleToken("petcare_lockout_apartment_title");
			dialogUI.SetDescriptionToken("petcare_lockout_apartment_desc");
		}
		else if (!CanPlayMinigames() && IsMinigameOrArcadeScene(args.GetScene()))
		{
			bool inLevelMap = (SceneMgr.Instance.currentSceneType == "level_map");
			if (!IsMinigameScene(SceneMgr.Instance.currentSceneType) && !inLevelMap) 
			{
				args.Cancel();
				var dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false));
				GenericDialogUI dialogUI = dialog.GetComponent<GenericDialogUI>();
				if (GetActiveBeatnikSadCritical()) 
				{
					dialogUI.SetTitleToken("petcare_lockout_minigame_sad_title");
					dialogUI.SetDescriptionToken("petcare_lockout_minigame_sad_desc");
				}
				else
				{
					dialogUI.SetTitleToken("petcare_lockout_minigame_title");
					dialogUI.SetDescriptionToken("petcare_lockout_minigame_desc");
				}
			} 
			else if (inLevelMap && IsMinigameScene(args.GetScene()))
			{
				args.Cancel();
				args.SetNewProposedScene("arcade");
			}
		}
	}

	public bool CanPlayMinigames()
	{
		// Hungry and dirty block play as soon as they are low, but sadness blocks only once
		// critical.
		return !GetActiveBeatnikHungry() && !GetActiveBeatnikSadCritical() && !GetActiveBeatnikDirty();
	}

	private bool IsMinigameOrArcadeScene(string scene) 
	{
		if (scene == "arcade") 
		{
			return true;
		}
		else 
		{
			return IsMinigameScene(scene);
		}
	}

	/// <summary>
	/// Reads the minigames file on every call. Entries without a scene tag are skipped, so an empty
	/// scene name never matches.
	/// </summary>
	private bool IsMinigameScene(string scene)
	{
		DataArray minigamesArray = DataMgr.Instance.GetFileArray("minigames");
		for(int i = 0; i < minigamesArray.GetNumNodes(); ++i)
		{
			string sceneVal = minigamesArray.GetArray(i).GetTaggedString("scene", string.Empty);
			if (sceneVal != string.Empty && sceneVal == scene) 
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Records how long the drain buff ran before it expired while away, for
	/// UpdateParameterOnReturn to split the drain.
	/// </summary>
	void Instance_OnCountdownTimerCompleteWhileAway(object sender, string timer, float timeActive)
	{
		if (timer == kDrainBuffMultName)
		{
			buffedTimeAway = timeActive;
			buffedMultiplierAway = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(timer, 1f);
		}
	}

	public float GetFullnessDecreasePerSecond() 
	{
		return paramDecreasePerSecond[Parameters.kFullness];
	}

	public float GetHappinessDecreasePerSecond() 
	{
		return paramDecreasePerSecond[Parameters.kHappiness];
	}

	public float GetCleanlinessDecreasePerSecond() 
	{
		return paramDecreasePerSecond[Parameters.kCleanliness];
	}

	/// <summary>
	/// The hasUpdatedParam guard stops this, the save-generation handler and Start from draining
	/// the same absence more than once.
	/// </summary>
	public void Instance_OnTimeElapsed(object sender, long secondsPassed)
	{
		UpdateParameterOnReturn(Parameters.kHappiness);
		UpdateParameterOnReturn(Parameters.kFullness);
		UpdateParameterOnReturn(Parameters.kCleanliness);
		CheckCriticalStateOnReturn();
	}

	public void Instance_OnGeneratedFromSave(object sender, BeatnikMgr.BeatnikArgs args)
	{
		UpdateParameterOnReturn(Parameters.kHappiness);
		UpdateParameterOnReturn(Parameters.kFullness);
		UpdateParameterOnReturn(Parameters.kCleanliness);
		CheckCriticalStateOnReturn();
	}

	public void Instance_OnDataUpdated(object sender, System.EventArgs e)
	{
		LoadConfig();
	}

	/// <summary>
	/// When no beatnik is active yet, the check is deferred and replayed by Update once one exists.
	/// </summary>
	public void Instance_OnActiveBeatnikHungryChanged(object sender, System.EventArgs e)
	{
		if(BeatnikMgr.Instance.currentBeatnik)
		{
			bool isHungry = BeatnikMgr.Instance.currentBeatnik.GetBrain().IsHungry();
			BeatnikMgr.Instance.currentBeatnik.animationController.SetHungerIndicator( isHungry );
			
			if(isHungry)
			{
				BeatnikMgr.Instance.currentBeatnik.animationController.SetRumbles(true);
			}
			else
			{
				BeatnikMgr.Instance.currentBeatnik.animationController.SetRumbles(false);
			}
		}
		else
		{
			needToCheckBeatnikHunger = true;
		}
	}

	public void Instance_OnActiveBeatnikSadChanged(object sender, System.EventArgs e)
	{
		if(BeatnikMgr.Instance.currentBeatnik)
		{
			if( BeatnikMgr.Instance.currentBeatnik.GetBrain().IsSad() )
			{
				BeatnikMgr.Instance.currentBeatnik.GetComponent<BeatnikConversation>().SetWontTalk( true );
			}
			else
			{
				BeatnikMgr.Instance.currentBeatnik.GetComponent<BeatnikConversation>().SetWontTalk( false );
			}
		}
		else
		{
			needToCheckBeatnikSadness = true;
		}
	}

	/// <summary>
	/// Unlike the hunger and sadness handlers, this sets no deferred flag, so it does nothing when
	/// no beatnik is active.
	/// </summary>
	public void Instance_OnActiveBeatnikDirtyChanged(object sender, System.EventArgs e)
	{
		if(BeatnikMgr.Instance.currentBeatnik != null && BeatnikMgr.Instance.currentBeatnik.GetBrain().IsDirty())
		{
			BeatnikMgr.Instance.currentBeatnik.animationController.SetStink( true );
		}
		else if(BeatnikMgr.Instance.currentBeatnik != null)
		{
			BeatnikMgr.Instance.currentBeatnik.animationController.SetStink( false );
		}
	}

	/// <summary>
	/// The saved flag defaults to whether the tutorial is unlocked.
	/// </summary>
	public bool CanUseCriticalState() 
	{
		bool unlocked = UnlockMgr.Instance.GetData(kPetcareTutorialName).GetUnlocked();
		bool enabled = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kPetcareCriticalEnabledName, unlocked);
		if (enabled) 
		{
			return true;
		}
		else 
		{
			return false;
		}
	}

	/// <summary>
	/// Being in the mine clears critical dirtiness first. Any remaining critical meter then reloads
	/// the apartment, or goes there from any other scene except the title or no scene at all.
	/// </summary>
	void CheckCriticalStateOnReturn() 
	{
		if (!CanUseCriticalState()) 
		{
			return;
		}

		if (SceneMgr.Instance.currentSceneType == "mine" && GetActiveBeatnikDirtyCritical()) 
		{
			SetActiveBeatnikDirtyCritical(false);
		}

		if (GetActiveBeatnikDirtyCritical() || GetActiveBeatnikHungryCritical() || GetActiveBeatnikSadCritical()) 
		{
			if (SceneMgr.Instance.currentSceneType != null && SceneMgr.Instance.currentSceneType != "title")
			{
				if (SceneMgr.Instance.currentSceneType == "apartment") 
				{
					if (SceneMgr.Instance.GetCurrentScene()) 
					{
						SceneMgr.Instance.ReloadActiveScene();
					}
				}
				else 
				{
					SceneMgr.Instance.GoToScene("apartment");
				}
			}
		}
	}

	/// <summary>
	/// Uses unscaled time, so pausing time scale does not stop petting, music or cleaning gains.
	/// </summary>
	void Update()
	{
		if(!BeatnikMgr.Instance || !BeatnikMgr.Instance.currentBeatnik)
		{
			return;
		}

		if(needToCheckBeatnikHunger)
		{
			Instance_OnActiveBeatnikHungryChanged(this, null);
			needToCheckBeatnikHunger = false;
		}

		if(needToCheckBeatnikSadness)
		{
			Instance_OnActiveBeatnikSadChanged(this, null);
			needToCheckBeatnikSadness = false;
		}
		
		// Petting gain shrinks as happiness rises. It is divided by ten times happiness, floored
		// at 0.01: at rate 0.02 and happiness 0.5, one second adds 0.004, while near zero the gain
		// is ten times the raw rate.
		if(IsBeatnikBeingPet() && !IsInPetcareTutorial())
		{
			ModifyParameter( Parameters.kHappiness, pettingHappinessPerSecond * Time.unscaledDeltaTime / (Mathf.Max( GetHappiness(), 0.01f ) * 10f) );
		}

		if(MasterMusicPlayer.Instance.IsPlaying() && !MasterMusicPlayer.Instance.isCreditSuppressed)
		{
			ModifyParameter( Parameters.kHappiness, musicHappinessPerSecond * Time.unscaledDeltaTime );
		}

		if(isBeingCleaned)
		{
			// Cleaning XP is held back in xpToCredit until RewardCleaningXP pays it or
			// LeavingBathroom drops it.
			ModifyParameter( Parameters.kCleanliness, cleanGain * Time.unscaledDeltaTime, true );
		}

		// Shader dirtiness runs from 1 at zero cleanliness to 0 at the shader threshold. With a
		// threshold of 0.4 and cleanliness of 0.1, the inverse lerp gives 0.25 and dirtiness 0.75.
		BeatnikMgr.Instance.currentBeatnik.GetBuilder().SetDirtiness( Mathf.Clamp01(1 - Mathf.InverseLerp( 0, cleanlinessShaderThresh, GetParam(Parameters.kCleanliness) )));
	}

	/// <summary>
	/// The delta goes to every player beatnik, but XP and state use the current beatnik's value. XP
	/// is computed before the change and capped at the headroom to 1: at 0.9 a delta of 0.2 credits
	/// only 0.1. Negative deltas earn nothing.
	/// </summary>
	void ModifyParameter( Parameters param, float delta, bool storeXP = false )
	{
		List<Beatnik> playerBeatniks = BeatnikMgr.Instance.GetPlayerBeatniks();

		if(delta > 0f)
		{
			float paramVal = GetParam(param);
			float deltaMax = Mathf.Min( delta, 1f - paramVal );
			if(storeXP)
			{
				xpToCredit += deltaMax * paramXPGain[param];
			}
			else
			{
				XPMgr.Instance.AddPartialXPToCurrentBeatnik(deltaMax * paramXPGain[param]);
			}
		}

		for(int i = 0; i < playerBeatniks.Count; ++i)
		{
			AddToParam[param](playerBeatniks[i], delta);	
		}

		if(BeatnikMgr.Instance.currentBeatnik)
		{
			UpdateParameterState( param );
		}

	}

	/// <summary>
	/// Changes only the current beatnik. Tutorial mode blocks it unless forced, which the Tutorial
	/// variants do.
	/// </summary>
	void ModifyActiveBeatnikParameter(float delta, Parameters param, bool force = false, bool canChangeXP = true)
	{
		if (IsInPetcareTutorial() && !force)
		{
			return;
		}

		if (delta > 0f && canChangeXP)
		{
			float paramVal = GetParam(param);
			float deltaMax = Mathf.Min( delta, 1f - paramVal );
			XPMgr.Instance.AddPartialXPToCurrentBeatnik(deltaMax * paramXPGain[param]);
		}

		AddToParam[param](BeatnikMgr.Instance.currentBeatnik, delta);
		UpdateParameterState( param );	
	}

	public void ModifyActiveBeatnikFullness(float delta, bool canAddXP = true)
	{
		ModifyActiveBeatnikParameter(delta, Parameters.kFullness, false, canAddXP);
	}

	public void ModifyActiveBeatnikHappiness(float delta, bool canAddXP = true)
	{
		if (IsInPetcareTutorial())
		{
			return;
		}

		ModifyActiveBeatnikParameter(delta, Parameters.kHappiness, false, canAddXP);
	}

	public void ModifyActiveBeatnikCleanliness(float delta, bool canAddXP = true)
	{
		ModifyActiveBeatnikParameter(delta, Parameters.kCleanliness, false, canAddXP);
	}

	public void ModifyActiveBeatnikFullnessTutorial(float delta)
	{
		ModifyActiveBeatnikParameter(delta, Parameters.kFullness, true, true);
	}

	public void ModifyActiveBeatnikHappinessTutorial(float delta)
	{
		ModifyActiveBeatnikParameter(delta, Parameters.kHappiness, true, true);
	}

	public void ModifyActiveBeatnikCleanlinessTutorial(float delta)
	{
		ModifyActiveBeatnikParameter(delta, Parameters.kCleanliness, true, true);
	}

	/// <summary>
	/// Clearing the buffed time on pause means the next absence starts with no buffed portion
	/// unless the buff ends while away.
	/// </summary>
	void OnApplicationPause(bool isPaused)
	{
		if (isPaused) 
		{
			buffedTimeAway = 0f;
		}
		OnApplicationPause(isPaused, Parameters.kCleanliness);
		OnApplicationPause(isPaused, Parameters.kHappiness);
		OnApplicationPause(isPaused, Parameters.kFullness);
	}

	void OnApplicationPause(bool isPaused, Parameters param)
	{
		if( isPaused )
		{
			hasUpdatedParam[param] = false;
		}
		else
		{
			UpdateParameterOnReturn(param);
		}
	}

	/// <summary>
	/// Splits the away time into a buffed and an unbuffed part, drains each, then refreshes low and
	/// critical state. Example: 7200 s away with a 0.5 buff that ran 3000 s drains 3000 × 0.5 ×
	/// rate plus 4200 × rate.
	/// </summary>
	void UpdateParameterOnReturn(Parameters param)
	{
		// In case we loop back and do this multiple times in a row, we don't want things to get worse if the user is being clever
		if(hasUpdatedParam[param])
		{
			return;
		}

		// In tutorial, we don't apply depletions
		if (IsInPetcareTutorial())
		{
			return;
		}

		if( TimeMgr.Instance.hasSetTimeAway && BeatnikMgr.Instance.hasGeneratedFromSave && BeatnikMgr.Instance.currentBeatnik != null)
		{
			float timeElapsedAway = TimeMgr.Instance.timeElapsedWhileAway;

			float timeNotBuffed;
			// A positive remaining buff time means the buff covered the whole absence, so none of
			// it is drained at the normal rate.
			if (SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kDrainBuffMultName) > 0)
			{
				// Drain buff was active while user was offline
				buffedTimeAway = timeElapsedAway;
				timeNotBuffed = 0;
				buffedMultiplierAway = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(kDrainBuffMultName, 1f);
			}
			else
			{
				// Drain buff was active for some portion of the time user was offline
				timeNotBuffed = timeElapsedAway - buffedTimeAway;
			}

			// Both deltas are zero or negative, so ModifyParameter grants no XP here.
			ModifyParameter(param, buffedTimeAway * buffedMultiplierAway * -paramDecreasePerSecond[param]);
			ModifyParameter(param, timeNotBuffed  * -paramDecreasePerSecond[param]);

			if (BeatnikMgr.Instance.currentBeatnik)
			{
				UpdateParameterState(param);
			}

			// if we're low and player wants to play w/ critical state, it is now critical even though they weren't in scene
			if (isActiveBeatnikParamLow[param] && CanUseCriticalState() && !isActiveBeatnikParamCritical[param]) 
			{
				isActiveBeatnikParamCritical[param] = true;
				OnActiveBeatnikCriticalStateChanged[param]();
			}

			hasUpdatedParam[param] = true;

			// If the parameter was not low in the last session and remains so, update the amount of time the parameter remains not low
			if (!isActiveBeatnikParamLow[param]) 
			{
				// A stored time of zero is treated as having no record. Otherwise the hours since
				// it are saved: 7200 s gives 2.0.
				long paramSaveState = SaveData.Instance.GetPrivateData().GetLocalData().GetNonLowParameterTime(param);
				if (paramSaveState != 0) 
				{
					long currDateTime = TimeMgr.Instance.GetUtcSeconds();
					SaveData.Instance.GetPrivateData().GetLocalData().SetValue(paramNonLowTimerName[param], (currDateTime - paramSaveState) / 60f / 60f);
				}
			}
		}
	}

	/// <summary>
	/// Raises the low event only on a change of state. When a meter leaves critical, it stamps the
	/// current UTC seconds as the start of its non-low period.
	/// </summary>
	void UpdateParameterState( Parameters param )
	{
		bool isLow = GetParam(param) < negativeThreshold[param];
		if( isLow != isActiveBeatnikParamLow[param] )
		{
			isActiveBeatnikParamLow[param] = isLow;
			OnActiveBeatnikParamChanged[param]();
		}

		if (!isLow && isActiveBeatnikParamCritical[param]) 
		{
			isActiveBeatnikParamCritical[param] = false;
			OnActiveBeatnikCriticalStateChanged[param]();
			// Parameter is no longer low in current session, attempt to store the date/time of the change in account data
			long currDateTime = TimeMgr.Instance.GetUtcSeconds();
			SaveData.Instance.GetPrivateData().GetLocalData().SetNonLowParameterTime(param, currDateTime);

		}
	}

	public void SetActiveBeatnikClean()
	{
		SetActiveBeatnikParamPositive( Parameters.kCleanliness );
	}

	public void SetActiveBeatnikFed()
	{
		SetActiveBeatnikParamPositive( Parameters.kFullness);
	}

	public void SetActiveBeatnikHappy()
	{
		SetActiveBeatnikParamPositive( Parameters.kHappiness);
	}

	/// <summary>
	/// Does nothing unless the meter is flagged low, and never lowers a value already above the
	/// reset amount.
	/// </summary>
	void SetActiveBeatnikParamPositive( Parameters param)
	{
		if( !isActiveBeatnikParamLow[param] )
		{
			return;
		}

		// The flag is cleared before the top-up. If the new value is at or above the threshold,
		// UpdateParameterState then sees no low-state change, so the low-state event is raised
		// here afterwards; it still clears critical.
		isActiveBeatnikParamLow[param] = false;
		if(GetParam(param) < paramPositiveResetAmount[param])
		{
			AddToParam[param]( BeatnikMgr.Instance.currentBeatnik, paramPositiveResetAmount[param] - GetParam(param));
		}
		
		UpdateParameterState( param );
		if( !isActiveBeatnikParamLow[param] )
		{
			OnActiveBeatnikParamChanged[param]();
		}
	}

	/// <summary>
	/// These return the cached flags, not a live comparison with the threshold.
	/// </summary>
	public bool GetActiveBeatnikDirty( bool forceUpdate = false)
	{
		return isActiveBeatnikParamLow[Parameters.kCleanliness];
	}

	public bool GetActiveBeatnikSad( bool forceUpdate = false)
	{
		return isActiveBeatnikParamLow[Parameters.kHappiness];
	}

	public bool GetActiveBeatnikHungry( bool forceUpdate = false)
	{
		return isActiveBeatnikParamLow[Parameters.kFullness];
	}

	public bool GetActiveBeatnikDirtyCritical()
	{
		return isActiveBeatnikParamCritical[Parameters.kCleanliness];
	}

	/// <summary>
	/// Raises the critical event only when the value actually changes.
	/// </summary>
	public void SetActiveBeatnikDirtyCritical(bool b)
	{
		var param = Parameters.kCleanliness;
		if (b != isActiveBeatnikParamCritical[param]) 
		{
			isActiveBeatnikParamCritical[param] = b;
			OnActiveBeatnikCriticalStateChanged[param]();
		}
	}

	public bool GetActiveBeatnikSadCritical()
	{
		return isActiveBeatnikParamCritical[Parameters.kHappiness];
	}

	public bool GetActiveBeatnikHungryCritical()
	{
		return isActiveBeatnikParamCritical[Parameters.kFullness];
	}

	/// <summary>
	/// These getters and GetParam assume a current beatnik exists.
	/// </summary>
	public float GetHappiness()
	{
		return BeatnikMgr.Instance.currentBeatnik.GetBrain().GetHappiness();
	}

	public float GetCleanliness()
	{
		return BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();
	}

	public float GetFullness()
	{
		return BeatnikMgr.Instance.currentBeatnik.GetBrain().GetFullness();
	}

	float GetParam(Parameters param)
	{
		float val = 0;
		switch(param)
		{
			case Parameters.kCleanliness:
			{
				val = GetCleanliness();
				break;
			}
			case Parameters.kFullness:
			{
				val = GetFullness();
				break;
			}
			case Parameters.kHappiness:
			{
				val = GetHappiness();
				break;
			}
		}

		return val;
	}
	
	public float GetSadThreshold()
	{
		return negativeThreshold[Parameters.kHappiness];
	}

	public float GetDirtyThreshold()
	{
		return negativeThreshold[Parameters.kCleanliness];
	}

	public float GetHungryThreshold()
	{
		return negativeThreshold[Parameters.kFullness];
	}

	public void SetBeingCleaned( bool cleaning )
	{
		isBeingCleaned = cleaning;
	}

	public bool IsBeatnikGainingHappiness()
	{
		return IsBeatnikBeingPet();
	}

	/// <summary>
	/// Petting inside the bathroom does not count.
	/// </summary>
	bool IsBeatnikBeingPet()
	{
		return BeatnikMgr.Instance.currentBeatnik.animationController.IsPetting() && SceneMgr.Instance.GetCurrentScene().sceneType != "bathroom";
	}

	public bool IsBeatnikGainingCleanliness()
	{
		return isBeingCleaned;
	}

	public bool IsBeatnikGainingFullness()
	{
		return false;
	}

	/// <summary>
	/// Uses a fixed 0.1 cutoff, separate from the configured dirty threshold.
	/// </summary>
	public bool IsTooDirty()
	{
		return GetCleanliness() < 0.1f;
	}

	/// <summary>
	/// Lets callers override the cleaning rate until ResetCleanGain or a config reload restores it.
	/// </summary>
	public float CleanGain 
	{
		get 
		{
			return cleanGain;
		}
		set 
		{
			cleanGain = value;
		}
	}

	public void ResetCleanGain() 
	{
		cleanGain = defaultCleanGain;
	}

	public void RewardCleaningXP()
	{
		XPMgr.Instance.AddPartialXPToCurrentBeatnik(xpToCredit);
		xpToCredit = 0f;
	}

	public void LeavingBathroom()
	{
		xpToCredit = 0f;
	}

	public float GetMinimumCleaningTime()
	{
		return minimumCleaningTime;
	}

	public int GetMaxSuds()
	{
		return maxSuds;
	}

	public int GetSudsPerSecond()
	{
		return sudsPerSecond;
	}

	/// <summary>
	/// A multiplier below 1 means the drain is slowed.
	/// </summary>
	public bool GetIsBuffed()
	{
		return GetBuffMultiplier() < 1f;
	}

	public float GetBuffMultiplier()
	{
		return SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(kDrainBuffMultName, 1f);
	}

	/// <summary>
	/// Gives seconds until the meter reaches zero if the app stays closed, counting the slower
	/// drain for the rest of the buff. Example: stat 0.5, rate 0.0001, multiplier 0.5 and 2000 s of
	/// buff left lose 0.1 during the buff, then 0.4 / 0.0001 = 4000 s, for 6000 in total. Zero stat
	/// or zero rate returns 0.
	/// </summary>
	public float GetOutOfAppDrainTime(Parameters p)
	{
		float buffMult = GetBuffMultiplier();
		float buffTimeLeft = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kDrainBuffMultName);

		float decreasePerSec = -1f * paramDecreasePerSecond[p];
		float stat = GetParam(p);

		if (stat == 0f)
		{
			return 0;
		}

		if (decreasePerSec == 0f)
		{
			return 0;
		}

		float outOfAppStatLoss = stat + (decreasePerSec * buffMult * buffTimeLeft);
		
		// The meter runs out before the buff ends, so only the buffed rate matters.
		if (outOfAppStatLoss <= 0f && buffMult != 0f) 
		{
			return (-stat / (decreasePerSec * buffMult));
		}

		float timeToZero = -outOfAppStatLoss / decreasePerSec;

		return buffTimeLeft + timeToZero;
	}

	/// <summary>
	/// Raises the meter without XP. Being non-forced, it has no effect during the tutorial.
	/// </summary>
	void SetParamToAtLeast(float min, Parameters p)
	{
		if (GetParam(p) < min) 
		{
			ModifyActiveBeatnikParameter(min - GetParam(p), p, false, false);
		}
	}

	public void SetHappinessToAtLeast(float min)
	{
		SetParamToAtLeast(min, Parameters.kHappiness);
	}

	public void SetCleanlinessToAtLeast(float min)
	{
		SetParamToAtLeast(min, Parameters.kCleanliness);
	}

	public void SetFullnessToAtLeast(float min)
	{
		SetParamToAtLeast(min, Parameters.kFullness);
	}

	/// <summary>
	/// The saved flag defaults to true, so a missing value counts as being in the tutorial.
	/// </summary>
	public bool IsInPetcareTutorial()
	{
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kPetcareTutorialName, true);
	}

	/// <summary>
	/// Sets raw starting values and starts the non-low timers. Low and critical flags are not
	/// re-evaluated until UpdateParameterState next runs.
	/// </summary>
	public void InitializeActiveBeatnikPetcareMeters()
	{
		BeatnikMgr.Instance.currentBeatnik.GetBrain().SetHappiness(startingVal[Parameters.kHappiness]);
		BeatnikMgr.Instance.currentBeatnik.GetBrain().SetCleanliness(startingVal[Parameters.kCleanliness]);
		BeatnikMgr.Instance.currentBeatnik.GetBrain().SetFullness(startingVal[Parameters.kFullness]);
		SaveData.Instance.GetPrivateData().GetLocalData().SetNonLowParameterTime(Parameters.kHappiness, TimeMgr.Instance.GetUtcSeconds());
		SaveData.Instance.GetPrivateData().GetLocalData().SetNonLowParameterTime(Parameters.kCleanliness, TimeMgr.Instance.GetUtcSeconds());
		SaveData.Instance.GetPrivateData().GetLocalData().SetNonLowParameterTime(Parameters.kFullness, TimeMgr.Instance.GetUtcSeconds());
	}

	/// <summary>
	/// Set when a change event fires with no active beatnik; Update replays the handler and clears
	/// the flag.
	/// </summary>
	bool needToCheckBeatnikHunger;
	bool needToCheckBeatnikSadness;

	float minimumCleaningTime;
	float pettingHappinessPerSecond;
	float cleanlinessShaderThresh;
	float musicHappinessPerSecond;

	float xpToCredit;
}
