/*
 * Drives a creature's animation as a state machine on top of the Pettable base. Every state change
 * goes through RequestAnimationState, which records the state, raises OnAnimStateChanged and tells
 * BeatnikAnimator to play the matching clip, either at once or by cross-fade. GetBaseState picks
 * the resting state from a pinned external request, the scene type, music and the brain's mood.
 * Update polls each frame and returns to that base when a one-shot clip ends or conditions change.
 * Poke and pet input arrive through the Pettable overrides, gated by canPokePet, and outside
 * callers pin a state with ExternalRequestState and release it with ClearRequestState.
 */
using UnityEngine;
using System.Collections;

/// <summary>Handles all the logic for animation.</summary>
public class BeatnikAnimationController : Pettable
{
	/// <summary>
	/// kNone is 0, the default for both state and requestedState: for state it means nothing has
	/// played yet, and for requestedState it means no state is pinned.
	/// </summary>
	public enum AnimationState
	{
		kNone = 0,
		kIdle,
		kDancing,
		kPetting,
		kBored,
		kHungry,
		kCleaning,
		kPoking,
		kWin,
		kThink,
		kLose,
		kEvolutionIdle,
		kEvolutionCelebrate,
		kIncrementalEvolution,
		kWalking,
		kRunning, 
		kSuperHappy,
		kWinAlt,
		kKitchenIdle,
		kFoodExcited,
		kFoodHorrified,
		kEatFoodEnjoy,
		kEatFoodDislike,
		kWantedThatFood,
		kDidNotWantThatFood,
		kWillNotEat,
		kInTheTub,
		kCleaned,
		kDancingWalk,
		kReadyToEat,
		kBaseRunning,
		kBaseWalking,
		kSleeping,
		kMining,
		kMiningFast
	}
	public delegate void AnimStateHandler(BeatnikAnimationController sender, AnimStateEventArgs e);
	/// <summary>
	/// Carries the new state and, only for a request made inside OnPoked with the gassy buff
	/// active, the audio reaction override "burp".
	/// </summary>
	public class AnimStateEventArgs : System.EventArgs
	{
		public AnimationState state;
		public string reactionOverride;
		public AnimStateEventArgs( AnimationState s ){state = s;}
		public AnimStateEventArgs( AnimationState s, string ro ){ state = s; reactionOverride = ro; }
	}
	public event AnimStateHandler OnAnimStateChanged;

	/// <summary>
	/// Buff keys in local save data; a buff counts as active while its remaining time is above
	/// zero.
	/// </summary>
	private const string gassyBuff = "gassy_beatnik_food_buff";
	private const string petXPBuff = "pet_xp_food_buff";
	private const string pokeBNBuff = "poke_bn_food_buff";

	public AnimationState state{ get; private set; }
	/// <summary>
	/// When not kNone, GetBaseState returns this ahead of every other rule, so the creature stays
	/// in it until ClearRequestState runs or a kitchen one-shot or kCleaned clip completes.
	/// </summary>
	private AnimationState requestedState;
	private string audioReactionOverride;
	/// <summary>
	/// Flips each time an idle or super-happy clip completes, so the base clip and its interrupt
	/// clip alternate.
	/// </summary>
	private bool idleIsPlayingBase;
	/// <summary>
	/// Set from the pet XP buff value in OnPetStart and zeroed in OnPetEnd; Update multiplies it by
	/// Time.deltaTime, so at 2.0 a 0.5 second petting adds 1.0 XP.
	/// </summary>
	private float xpGainedFromPetPerSecond = 0.0f;
    private float xpBuffer = 0.0f;
	private BeatnikAnimator beatnikAnimator;
	private Beatnik beatnik;
	/// <summary>
	/// Counts entries into kPoking once "seen_apartment" is true; the save flag is written only
	/// when it equals exactly 3, so later pokes leave it alone.
	/// </summary>
	private int pokeCount = 0;
	private float timeSpentPetting = 0;
	private BeatnikParts evolvingPart;
	/// <summary>
	/// Forces kSuperHappy from GetBaseState unless a higher-priority rule matches first.
	/// </summary>
	public bool isHyper = false;
    /// <summary>
    /// showGrowls and showStink gate SetRumbles and SetStink; when false, both the start and the
    /// stop calls are ignored.
    /// </summary>
    public bool showGrowls = true;
    public bool showStink = true;
    /// <summary>
    /// Config "poke_percent" divided by 100, so 5 gives 0.05; stays 0 if DataMgr had not finalized
    /// when Start ran.
    /// </summary>
    private float pokeHappiness = 0.0f;
	/// <summary>
	/// Cleared by win, evolution, kitchen and mining states; while false, pokes and pet starts are
	/// ignored and IsPetting reports false. Reset to true on every state change.
	/// </summary>
	private bool canPokePet = true;

	public override void Start()
	{
		// The components must exist before any request, because RequestAnimationState calls into
		// beatnikAnimator. Since Unity runs OnEnable before Start, this unforced request only
		// plays when the base state has changed since then.
		beatnikAnimator = Utl.GetOrAddComponent<BeatnikAnimator>( gameObject );
		beatnik = Utl.GetOrAddComponent<Beatnik>( gameObject );
		RequestAnimationState( GetBaseState(), true, false );

		base.Start();

		if ( DataMgr.Instance && DataMgr.Instance.hasFinalized )
		{
            pokeHappiness = DataMgr.Instance.GetFileArray( "petcare_config" ).GetArrayWithTag( "happiness" ).GetTaggedFloat( "poke_percent" ) / 100.0f;
		}	

		if ( SceneMgr.Instance )
		{
			// Unsubscribed again in OnDestroy, so SceneMgr does not keep calling a destroyed
			// controller.
			SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if ( SceneMgr.Instance )
		{
			SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
		}
	}

	/// <summary>
	/// Update has no branch for kInTheTub or kKitchenIdle, so without this handler those scene
	/// states would never be left after a scene switch.
	/// </summary>
	void Instance_OnSceneSwitched (object sender, System.EventArgs e)
	{
		if( state == AnimationState.kInTheTub || state == AnimationState.kKitchenIdle )
		{
			ClearRequestState();
			RequestAnimationState( GetBaseState(), true );
		}
	}

	/// <summary>
	/// Re-fetches the components and forces an instant replay of the current state, because an
	/// unforced request for the same state returns early and the animator would not resume the clip
	/// after re-enabling.
	/// </summary>
	void OnEnable()
	{
		beatnikAnimator = Utl.GetOrAddComponent<BeatnikAnimator>( gameObject );
		beatnik = Utl.GetOrAddComponent<Beatnik>( gameObject );
		if( state == AnimationState.kNone )
		{
			state = GetBaseState();
		}

		RequestAnimationState( state, true, true );
	}

	public override void Update()
	{
		base.Update();

		// XP on petting.
		float xpGained = Time.deltaTime * xpGainedFromPetPerSecond;
		// The rate is 0 whenever no pet XP buff is running, so nothing is added then.
		if (xpGained > 0.0f)
		{
			XPMgr.Instance.AddPartialXPToCurrentBeatnik(xpGained);
		}

		if ( state == AnimationState.kNone )
		{
			RequestAnimationState( GetBaseState(), true );
		}
		else if ( state == AnimationState.kPoking )
		{
			// Poke is a one-shot: once its clip finishes, the creature returns to petting if the
			// touch is still held, otherwise to the base state.
			if( beatnikAnimator.IsAnimationComplete() )
			{
				if( IsPetting() )
				{
					RequestAnimationState ( AnimationState.kPetting );
				}
				else
				{
					RequestAnimationState( GetBaseState() );
				}
			}
		}
		else if ( state == AnimationState.kPetting )
		{
			timeSpentPetting += Time.deltaTime;

			// FTUE - record that the player has pet their beatnik.
			if ( SaveData.Instance != null && beatnik.IsPlayerBeatnik() )
			{
				LocalSerializedData localData = SaveData.Instance.GetPrivateData().GetLocalData();
				localData.SetValue( "pet_time", localData.GetValue( "pet_time", 0.0f ) + Time.deltaTime );
			}

			if ( !IsPetting() )
			{
				RequestAnimationState ( GetBaseState() );
			}
		}
		else if( state == AnimationState.kBored )
		{
			// Leaves bored once no longer sad or once music plays; if music plays while the
			// beatnik is dirty, GetBaseState still returns kBored and the request does nothing.
			if( !beatnik.brain.IsSad() || ( MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() ) )
			{
				RequestAnimationState( GetBaseState() );
			}
		}
		else if( state == AnimationState.kSuperHappy )
		{
			if( GetBaseState() != AnimationState.kSuperHappy )
			{
				RequestAnimationState( GetBaseState() );
			}
			else if( beatnikAnimator.IsAnimationComplete() )
			{
				// Each time a clip completes, this plays the interrupt clip when the flag is true
				// and the base clip when it is false, then flips the flag.
				if( idleIsPlayingBase )
				{
					beatnikAnimator.PlaySuperHappyInterrupt();
				}
				else
				{
					beatnikAnimator.PlaySuperHappy();
				}

				idleIsPlayingBase = !idleIsPlayingBase;
			}
		}
		else if( state == AnimationState.kIdle )
		{
			if( GetBaseState() != AnimationState.kIdle )
			{
				RequestAnimationState( GetBaseState() );
			}
			else if( beatnikAnimator.IsAnimationComplete() )
			{
				// Entering kIdle sets the flag true, so the sequence runs base idle, interrupt,
				// then base idle chosen again by excitement (high, medium, low), and repeats.
				if( idleIsPlayingBase )
				{
					beatnikAnimator.PlayIdleInterrupt();
				}
				else if( IsHighIdle() )
				{
					beatnikAnimator.PlayHighIdle();
				}
				else if( IsMediumIdle() )
				{
					beatnikAnimator.PlayMediumIdle();
				}
				else
				{
					beatnikAnimator.PlayLowIdle();
				}

				idleIsPlayingBase = !idleIsPlayingBase;
			}
		}
		else if( state == AnimationState.kDancing )
		{
			if( GetBaseState() != AnimationState.kDancing )
			{
				RequestAnimationState( GetBaseState() );
			}
		}
		else if( state == AnimationState.kEvolutionCelebrate )
		{
			if(beatnikAnimator.IsAnimationComplete())
			{
				// Pins kWin through ExternalRequestState, so the creature holds the win pose until
				// ClearRequestState.
				ExternalRequestState( AnimationState.kWin );
			}
		}
		else if ( IsInKitchenOneTimeAnim() )
		{
			if( beatnikAnimator.IsAnimationComplete() )
			{
				// Clears the pin first; otherwise GetBaseState would return the pinned request
				// instead of the scene's base, such as kKitchenIdle in the kitchen.
				requestedState = AnimationState.kNone;
				RequestAnimationState( GetBaseState() );
			}
		}
		else if( state == AnimationState.kCleaned )
		{
			if( beatnikAnimator.IsAnimationComplete() )
			{
				requestedState = AnimationState.kNone;
				RequestAnimationState( AnimationState.kInTheTub );
			}
		}
	}

	/// <summary>
	/// kFoodExcited and kFoodHorrified are not listed, so they hold until another request replaces
	/// them.
	/// </summary>
	private bool IsInKitchenOneTimeAnim()
	{
		return state == AnimationState.kEatFoodEnjoy
			|| state == AnimationState.kEatFoodDislike
			|| state == AnimationState.kWantedThatFood
			|| state == AnimationState.kDidNotWantThatFood
			|| state == AnimationState.kWillNotEat;
	}

	/// <summary>
	/// Polls once per frame until the animator's transition ends, then re-requests with the queue
	/// flag off, so it never queues a second time.
	/// </summary>
	private IEnumerator QueueAnimationRequest( AnimationState state, bool instance, bool force )
	{
		BeatniksDebugMgr.Log( "waiting for animation to finish!" ); // don't queue things that will make us wait forever!

		while( beatnikAnimator.IsInTransition() )
		{
			yield return 0;
		}

		RequestAnimationState( state, instance, force );
	}
	
	/// <summary>
	/// The single entry point for state changes. force replays a state that is already current, and
	/// queue defers only non-instant requests made mid-transition (OnPetStart is the only caller
	/// passing it). The event fires before the animator is told what to play.
	/// </summary>
	private void RequestAnimationState( AnimationState state, bool instant = false, bool force = false, bool queue = false )
	{
		// A repeated poke while already in kPoking returns here, so it neither restarts the clip
		// nor adds to pokeCount or happiness.
		if( state == this.state && !force )
		{
			return;
		}

		if( !instant && beatnikAnimator.IsInTransition() && queue )
		{
			StartCoroutine( QueueAnimationRequest( state, instant, force ) );
			return;
		}

		this.state = state;
		// Reset on every change; the cases below that block poking and petting clear it again.
		canPokePet = true;

		if( OnAnimStateChanged != null )
		{
			if( audioReactionOverride != null )
			{
				OnAnimStateChanged( this, new AnimStateEventArgs( state, audioReactionOverride ) );
			}
			else
			{
				OnAnimStateChanged( this, new AnimStateEventArgs( state ) );
			}
		}
		
		switch( state )
		{
		case AnimationState.kIdle:
			// Marks the base clip as playing, so the first completion seen by Update plays the
			// interrupt.
			idleIsPlayingBase = true;
			if( IsHighIdle() )
			{
				if( instant )
				{
					beatnikAnimator.PlayHighIdle();
				}
				else
				{
					beatnikAnimator.XFadeHighIdle();
				}
			}
			else if( IsMediumIdle() )
			{
				if( instant )
				{
					beatnikAnimator.PlayMediumIdle();
				}
				else
				{
					beatnikAnimator.XFadeMediumIdle();
				}
			}
			else
			{
				if( instant )
				{
					beatnikAnimator.PlayLowIdle();
				}
				else
				{
					beatnikAnimator.XFadeLowIdle();
				}
			}
			break;
		case AnimationState.kDancing:
			if( instant )
			{
				beatnikAnimator.PlayDance();
			}
			else
			{
				beatnikAnimator.XFadeDance();
			}
			break;
		case AnimationState.kPoking:
          
           if (SaveData.Instance != null && SaveData.Instance.GetPrivateData().GetLocalData().GetValue("seen_apartment", false) == true) {
               pokeCount++;
               if (pokeCount == 3 && SaveData.Instance) {
                   SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_poked_beatnik_3_times", true);
               }
           }

			// A sad beatnik with no music playing gets the bored poke variant; OnPoked uses the
			// same test to pick a cross-fade over an instant change.
			if( beatnik.brain.IsSad() == true && MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() == false )
			{
				if( instant )
				{
					beatnikAnimator.PlayBoredPoke();
				}
				else
				{
					beatnikAnimator.XFadeBoredPoke();
				}
			}
			else
			{
				if( instant )
				{
					beatnikAnimator.PlayPoke();
				}
				else
				{
					beatnikAnimator.XFadePoke();
				}
			}

            if (SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(pokeBNBuff) > 0.0f)
            {
                // Pixel coordinates are divided by the screen size to get 0 to 1 viewport values,
                // e.g. (540, 960) on a 1080 by 1920 screen gives (0.5, 0.5). The mouse z is 0, so
                // the world point lies at zero distance from the camera. The buff value is
                // truncated by the int cast, e.g. 2.7 pays 2.
                Vector3 popPos = Input.mousePosition;
                popPos.x /= Screen.width;
                popPos.y /= Screen.height;
                popPos = Camera.main.ViewportToWorldPoint(popPos);
                HUDMgr.Instance.GiveBeatnickels((int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(pokeBNBuff, 1.0f), popPos, false);
            }

			// Increment happiness of this beatnik when first hitting poke.
			if( BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik == beatnik && canPokePet )
			{
				// Gain shrinks as happiness grows and is capped at 0.02: poke_percent 5 and
				// happiness 0.5 give 0.05 / 20 = 0.0025, while happiness 0 makes the quotient
				// infinite and yields the 0.02 cap.
				PetcareMgr.Instance.ModifyActiveBeatnikHappiness( Mathf.Min( 0.02f, pokeHappiness / (PetcareMgr.Instance.GetHappiness()*40) ) );
			}
			break;
		case AnimationState.kPetting:

			if( beatnik.brain.IsSad() == true && MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() == false )
			{
				if( instant )
				{
					beatnikAnimator.PlayBoredPet();
				}
				else
				{
					beatnikAnimator.XFadeBoredPet();
				}
			}
			else
			{
				if( instant )
				{
					beatnikAnimator.PlayPet();
				}
				else
				{
					beatnikAnimator.XFadePet();
				}
			}
			
			break;
		// Cleaning reuses the pet clips.
		case AnimationState.kCleaning:
			if( instant )
			{
				beatnikAnimator.PlayPet();
			}
			else
			{
				beatnikAnimator.XFadePet();
			}
			break;
		case AnimationState.kBored:
			if( instant )
			{
				beatnikAnimator.PlayBoredom();
			}
			else
			{
				beatnikAnimator.XFadeBoredom();
			}
			break;
		case AnimationState.kSuperHappy:
			if( instant )
			{
				beatnikAnimator.PlaySuperHappy();
			}
			else
			{
				beatnikAnimator.XFadeSuperHappy();
			}
			break;
		case AnimationState.kWin:
			// Win and both evolution states block poking and petting until the next state change.
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayWin();
			}
			else
			{
				beatnikAnimator.XFadeWin();
			}
			break;
		case AnimationState.kWinAlt:
			if( instant )
			{
				beatnikAnimator.PlayWinAlt();
			}
			else
			{
				beatnikAnimator.XFadeWinAlt();
			}
			break;
		case AnimationState.kLose:
			if( instant )
			{
				beatnikAnimator.PlayLose();
			}
			else
			{
				beatnikAnimator.XFadeLose();
			}
			break;
		case AnimationState.kThink:
			if( instant )
			{
				beatnikAnimator.PlayThink();
			}
			else
			{
				beatnikAnimator.XFadeThink();
			}
			break;
		case AnimationState.kEvolutionIdle:
			canPokePet = false;
			if( instant )
			{
				// evolvingPart must be set through SetEvolvingPart before either evolution state
				// is requested.
				beatnikAnimator.PlayEvolutionIdle( evolvingPart );
			}
			else
			{
				beatnikAnimator.XFadeEvolutionIdle( evolvingPart );
			}
			break;
		case AnimationState.kEvolutionCelebrate:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayEvolutionCelebrate( evolvingPart );
			}
			else
			{
				beatnikAnimator.XFadeEvolutionCelebrate( evolvingPart );
			}
			break;
		case AnimationState.kIncrementalEvolution:
			if( instant )
			{
				beatnikAnimator.PlayIncrementalEvolution();
			}
			else
			{
				beatnikAnimator.XFadeIncrementalEvolution();
			}
			break;
		case AnimationState.kWalking:
			if(instant)
			{
				// Walking and base walking share the walk call and differ only in its second
				// argument; running is handled the same way below.
				beatnikAnimator.PlayWalk( null, false );
			}
			else
			{
				beatnikAnimator.XFadeWalk( null, false );
			}
			break;
		case AnimationState.kBaseWalking:
			if(instant)
			{
				beatnikAnimator.PlayWalk( null, true );
			}
			else
			{
				beatnikAnimator.XFadeWalk( null, true );
			}
			break;
		case AnimationState.kRunning:
			if(instant)
			{
				beatnikAnimator.PlayRun( null, false );
			}
			else
			{
				beatnikAnimator.XFadeRun( null, false );
			}
			break;
		case AnimationState.kBaseRunning:
			if(instant)
			{
				beatnikAnimator.PlayRun( null, true );
			}
			else
			{
				beatnikAnimator.XFadeRun( null, true );
			}
			break;

		// kitchen animation states:

		case AnimationState.kKitchenIdle:
			// All kitchen states block poking and petting, so touches there do not interrupt the
			// food reactions.
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayKitchenIdle();
			}
			else
			{
				beatnikAnimator.XFadeKitchenIdle();
			}
			break;
		case AnimationState.kFoodExcited:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayKitchenExcited();
			}
			else
			{
				beatnikAnimator.XFadeKitchenExcited();
			}
			break;
		case AnimationState.kFoodHorrified:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayKitchenHorrified();
			}
			else
			{
				beatnikAnimator.XFadeKitchenHorrified();
			}
			break;
		case AnimationState.kEatFoodEnjoy:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayEatGoodFood();
			}
			else
			{
				beatnikAnimator.XFadeEatGoodFood();
			}
			break;
		case AnimationState.kEatFoodDislike:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayEatBadFood();
			}
			else
			{
				beatnikAnimator.XFadeEatBadFood();
			}
			break;
		case AnimationState.kWantedThatFood:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlaySadNoFood();
			}
			else
			{
				beatnikAnimator.XFadeSadNoFood();
			}
			break;
		case AnimationState.kDidNotWantThatFood:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayHappyNoFood();
			}
			else
			{
				beatnikAnimator.PlayHappyNoFood();
			}
			break;
		case AnimationState.kWillNotEat:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayWillNotEat();
			}
			else
			{
				beatnikAnimator.XFadeWillNotEat();
			}
			break;

		// tub states

		case AnimationState.kInTheTub:
			if( instant )
			{
				beatnikAnimator.PlayInTheTub();
			}
			else
			{
				beatnikAnimator.XFadeInTheTub();
			}
			break;
		// When this clip completes, Update moves straight back to kInTheTub.
		case AnimationState.kCleaned:
			if( instant )
			{
				beatnikAnimator.PlayCleaned();
			}
			else
			{
				beatnikAnimator.XFadeCleaned();
			}
			break;
		case AnimationState.kDancingWalk:
			if( instant )
			{
				beatnikAnimator.PlayMusicWalk();
			}
			else
			{
				beatnikAnimator.XFadeMusicWalk();
			}
			break;
		case AnimationState.kReadyToEat:
			if( instant )
			{
				beatnikAnimator.PlayReadyToEat();
			}
			else
			{
				beatnikAnimator.XFadeReadyToEat();
			}
			break;
		case AnimationState.kSleeping:
			if( instant )
			{
				beatnikAnimator.PlaySleeping();
			}
			else
			{
				beatnikAnimator.XFadeSleeping();
			}
			break;
		case AnimationState.kMining:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayMining();
			}
			else
			{
				beatnikAnimator.XFadeMining();
			}
			break;
		case AnimationState.kMiningFast:
			canPokePet = false;
			if( instant )
			{
				beatnikAnimator.PlayMiningFast();
			}
			else
			{
				beatnikAnimator.XFadeMiningFast();
			}
			break;
		}
	}

	public void ExternalRequestState( AnimationState s, bool instant = false )
	{
		// Pins the state so GetBaseState keeps returning it, then requests it at once.
		requestedState = s;
		RequestAnimationState( s, instant );
	}

	public void ExternalRequestNextState( AnimationState s )
	{
		// Only pins the state, without playing it. It takes effect the next time GetBaseState is
		// consulted, e.g. the next frame in kIdle, kDancing or kSuperHappy, or when a poke or pet
		// ends.
		requestedState = s;
	}

	/// <summary>
	/// Unpins any request and cross-fades back to the computed base state.
	/// </summary>
	public void ClearRequestState()
	{
		canPokePet = true;
		requestedState = AnimationState.kNone;
		RequestAnimationState( GetBaseState() );
	}

	public bool IsInTransition()
	{
		return beatnikAnimator.IsInTransition();
	}
	
	public AnimationState GetBaseState()
	{
		// Priority order: pinned request, kitchen, bathroom, music (unless the active beatnik is
		// dirty), sad, super excited or hyper, otherwise idle.
		bool isActiveBeatnikDirty = PetcareMgr.Instance && PetcareMgr.Instance.GetActiveBeatnikDirty();

		if( requestedState != AnimationState.kNone )
		{
			return requestedState;
		}

		if( SceneMgr.Instance && SceneMgr.Instance.currentSceneType == "kitchen" )
		{
			return AnimationState.kKitchenIdle;
		}

		if( SceneMgr.Instance && SceneMgr.Instance.currentSceneType == "bathroom" )
		{
			return AnimationState.kInTheTub;
		}

		if( MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() && !isActiveBeatnikDirty ) // Can't dance if your beatnik looks bad
		{
			return AnimationState.kDancing;
		}

		if( beatnik && beatnik.brain && beatnik.brain.IsSad() )
		{
			return AnimationState.kBored;
		}

		// && binds tighter than ||, so isHyper alone returns kSuperHappy even when beatnik or its
		// brain is missing.
		if( beatnik && beatnik.brain && beatnik.brain.IsSuperExcited() || isHyper )
		{
			return AnimationState.kSuperHappy;
		}
		return AnimationState.kIdle;
	}

	private bool IsHighIdle()
	{
		return beatnik && beatnik.brain && beatnik.brain.IsHighExcited();
	}
	private bool IsMediumIdle()
	{
		return beatnik && beatnik.brain && beatnik.brain.IsMediumExcited();
	}

	public void SetEvolvingPart( BeatnikParts part )
	{
		evolvingPart = part;
	}

	public void SetRumbles( bool setting )
	{
		if( !showGrowls )
			return;

		if( setting )
		{
			beatnikAnimator.StartRumbling();
		}
		else
		{
			beatnikAnimator.StopRumbling();
		}
	}
	public void SetStink( bool setting )
	{
		if( !showStink )
			return;

		if( setting )
		{
			beatnikAnimator.StartStinking();
		}
		else
		{
			beatnikAnimator.StopStinking();
		}
	}
	public void SetHungerIndicator( bool setting )
	{
		beatnikAnimator.IndicateHungry( setting );
	}

	public Transform GetMouthBone()
	{
		return beatnikAnimator.mouthBone;
	}

	protected override void OnPoked()
	{
		if ( canPokePet )
		{
	        // The override stays set only for the request below, so only this state-change event
	        // carries "burp"; it is cleared right after.
	        if ( SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(gassyBuff) > 0.0f )
	        {
				audioReactionOverride = "burp";
			}

			// Counts "poke_count" only on a fresh poke; a poke while already in kPoking returns
			// early in RequestAnimationState and is not counted here either.
			if ( SaveData.Instance && state != AnimationState.kPoking )
			{
				LocalSerializedData localData = SaveData.Instance.GetPrivateData().GetLocalData();
				if( beatnik.IsPlayerBeatnik() )
				{
					localData.ModifyValue( "poke_count", 1 );
				}
			}

			if( beatnik.brain.IsSad() && MasterMusicPlayer.Instance && !MasterMusicPlayer.Instance.IsPlaying() )
			{
				RequestAnimationState( AnimationState.kPoking );
			}
			else
			{
				RequestAnimationState( AnimationState.kPoking, true );
			}
			audioReactionOverride = null;
		}
	}

	protected override void OnPetStart()
	{
		base.OnPetStart();
		if ( canPokePet )
		{
	        // In the bathroom a pet becomes cleaning. Elsewhere petting is queued if the animator
	        // is mid-transition, and the XP rate is set only while the pet XP buff runs.
	        if ( SceneMgr.Instance && SceneMgr.Instance.currentSceneType == "bathroom" )
	        {
	            RequestAnimationState( AnimationState.kCleaning );
	        }
	        else 
			{ 
				RequestAnimationState( AnimationState.kPetting, false, false, true );
	            
	            if ( SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(petXPBuff) > 0.0f)
	            {
	                xpGainedFromPetPerSecond = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(petXPBuff, 1.0f);
	            }
	        }
		}
	}

	protected override void OnPetEnd()
	{
		base.OnPetEnd();
		if ( canPokePet )
		{
			RequestAnimationState( GetBaseState() );
		}
		// Zeroed even when the pet end is blocked, so XP gain never outlives the touch.
		xpGainedFromPetPerSecond = 0.0f;
	}

	public override bool IsPetting()
	{
		// Reports false while canPokePet is false, so Update's poke branch returns to the base
		// state rather than to petting.
		return canPokePet && base.IsPetting();
	}
}
