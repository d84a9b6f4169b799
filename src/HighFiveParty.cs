/*
 * Runs a rhythm minigame timed to the beat clock of the music playing. Time is split into 8-beat
 * windows. At the start of each window, four targets get the beats 4 to 7 of that window. Once
 * beat 7 has passed, the window is scored: every target hit raises the streak and pays currency,
 * and any miss resets the streak. Update also handles prompts, beat lights and the scene animation
 * states. Pause, song and result-screen events from the minigame and the music player reset the
 * window alignment through shared flags.
 */
using System;
using UnityEngine;

public class HighFiveParty : MonoBehaviour {
	public HighFivePartyTarget[] targets;
	/// <summary>
	/// This holds the four targets of the open window, and is null when no window is assigned.
	/// </summary>
	private HighFivePartyTarget[] currentSequenceTargets;
	public bool playingMiniGame;
	private int lastSequenceNum;
	private int beatShift;
	public Minigame minigame;
	
	/// <summary>
	/// This is true once the current window has been scored or abandoned, so it is never scored
	/// twice.
	/// </summary>
	private bool currentSequenceClosed;
	
	public TextMesh promptText;
	
	public AudioClip[] slap;
	public AudioClip[] win;
	public AudioClip[] lose;

	/// <summary>
	/// This is the half-width in seconds of the hit window that every target uses, both for taps
	/// and for automatic misses.
	/// </summary>
	public float slopWindowSeconds = .2f;

	public Animator animator;

	public GameObject lightGroupA;
	public GameObject lightGroupB;
		
	public Transform currencySpawnTrans;

	public GameObject musicPlayerButton;

	private bool songStarted;

	private bool paused;
	
	private bool beatsAssigned;
	
	public event DefaultHandler OnSequenceHit;
	
	public event DefaultHandler OnSequenceNotHit;

	/// <summary>
	/// Awake sets this, and targets read it in their Start and Update, so this component must wake
	/// before they run.
	/// </summary>
	static public HighFiveParty Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// Gets the sound effect object from the Java activity's static context. PlaySlap calls
		// into this object later.
		using( AndroidJavaClass pluginClass = new AndroidJavaClass( "com.mileviomusic.beatniks.BeatniksActivity" ) )
		{
			AndroidJavaObject currentActivity = pluginClass.GetStatic<AndroidJavaObject>( "context" );
			androidSFX = currentActivity.Call<AndroidJavaObject>( "getSFX" );
		}
		
		// SetAnimState ignores a request for the state it is already in, so starting from kNone
		// makes the enter animation play.
		animState = AnimState.kNone;
		SetAnimState( AnimState.kEnter );
		
		maxMultiplier = minigame.GetDataFloat( "max_multiplier" );
		currencyPerSequence = minigame.GetDataFloat("bn_per_sequence_hit");
		
		startingRampTime = minigame.GetDataFloat( "starting_ramp_time" );
		minRampTime = minigame.GetDataFloat( "min_ramp_time" );
		streaksToRampIncrement = minigame.GetDataInt( "streaks_to_ramp_increment" );
		rampTimeDenominator = minigame.GetDataFloat( "ramp_time_denominator" );
		
		musicPlayerButton.SetActive( true );
		minigame.SetSilenced( true );
		
		// The code assumes targets holds at least four entries.
		for( int i = 0; i < 4; ++i )
			targets[i].Reset();
        
        MasterMusicPlayer.Instance.OnCurrentSongChanged += Instance_OnCurrentSongChanged;
        MasterMusicPlayer.Instance.OnSongFinished += Instance_OnSongFinished;
		
		minigame.OnResultStateChanged += MinigameResultsChanged;
		minigame.OnQuitConfirmStateChanged += RefreshPauseState;
		minigame.OnMinigamePaused += RefreshPauseState;
		minigame.OnMinigameUnpaused += RefreshPauseState;
		
		// The scale is captured before SetStreak, which scales long streaks relative to it.
		startingStreakScale = streakText.transform.localScale;
		
		SetStreak( 0 );
	}
	
	private void OnDestroy()
	{
        if(MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.OnCurrentSongChanged -= Instance_OnCurrentSongChanged;
			MasterMusicPlayer.Instance.OnSongFinished -= Instance_OnSongFinished;
		}
	}

	public bool IsPaused()
	{
		// Without music playing, the game counts as paused, which also stops targets from
		// advancing.
		return paused || !MasterMusicPlayer.Instance.IsPlaying();
	}
	
	private void MinigameResultsChanged( System.Object sender, EventArgs e )
	{
		if( !minigame.GetResultScreenActive() )
			SetStreak( 0 );
		RefreshPauseState( sender, e );
	}
	
	private void RefreshPauseState( System.Object sender, EventArgs e )
	{
		bool isNowPaused = minigame.IsMinigamePaused();
		
		// The method acts only when the pause state actually changes. It then closes the open
		// window, so that window is neither scored nor counted as a loss.
		if( isNowPaused != paused )
		{
			paused = isNowPaused;
			wasJustPlaying = false;		//hack - force reset sequence offset now since we're no longer playing
			
			currentSequenceClosed = true;
			
			// Pausing with a missed target in the open window still ends the streak.
			if( paused && currentSequenceTargets != null )
			{
				for( int i = 0; i < 4; ++i )
				{
					if( currentSequenceTargets[i].missed )
						SetStreak( 0 );
				}
			}
		}
	}
	
	
	public TextMesh streakText;
	private Vector3 startingStreakScale;
	/// <summary>
	/// Besides showing the streak, this sets the ramp time of every target and reports the streak
	/// as the score.
	/// </summary>
	private void SetStreak( int streak )
	{
		this.streak = streak;
		streakText.text = streak.ToString();
		
		if( streak > 9999 )
		{
			// Example: a streak of 12345 has 5 digits, so the text shrinks to 4/5 of its starting
			// scale.
			int digits = Mathf.FloorToInt( Mathf.Log10( streak ) ) + 1;
			streakText.transform.localScale = ( startingStreakScale * ( 4.0f / digits ) );
		}
		
		if( rampTimeDenominator > 0.0f && streaksToRampIncrement > 0 )
		{
			// The integer division steps the ramp per block of streaks. Example: streak 25 and
			// increment 10 give 2; a denominator of 4 gives 0.5; with start 1.0 and min 0.3, the
			// ramp time becomes 0.5.
			float ramp = (float)( streak / streaksToRampIncrement ) / rampTimeDenominator;
			currentRampTime = Mathf.Max( startingRampTime - ramp, minRampTime );
			for( int i = 0; i < targets.Length; ++i )
			{
				HighFivePartyTarget target = targets[i];
				target.animationTime = currentRampTime;
			}
		}
			
		minigame.UpdateCurrentScore( streak );
	}
	
	bool wasJustPlaying;

	public float startingRampTime;
	public float minRampTime;
	public int streaksToRampIncrement;
	public float rampTimeDenominator;
	public float currentRampTime;

	void Instance_OnSongFinished(MusicPlayer sender, MusicPlayer.SongFinishedEventArgs e)
	{
		// This counts songs played to the end in a row. A finish adds one only if a song change
		// started the song first.
		if (songStarted) {
			SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("highfive_recent_song_streak", 1);
		}
		songStarted = false;
	}

	void Instance_OnCurrentSongChanged(MusicPlayer sender, MasterMusicPlayer.CurrentSongChangedEventArgs e)
	{
		// A change while the previous song has not finished resets the count to zero. After a
		// finish, songStarted is false, so the next change only marks the new song as started.
		if (songStarted) {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("highfive_recent_song_streak", 0);
		}
		songStarted = true;
	}

	AndroidJavaObject androidSFX;
	
	private void OnEnable()
	{
		StartGame();
	}

	private void OnDisable()
	{
		EndGame();
	}

	void Update()
    {
		// The enter, win and lose animations fall back to idle once the clip has fully played.
		if( animState == AnimState.kEnter || animState == AnimState.kWin || animState == AnimState.kLose )
		{
			if( IsAnimationFinished() )
				SetAnimState( AnimState.kIdle );
		}

		if( BeatClock.Instance && BeatClock.Instance.HasBeatData() && MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() && !paused )
		{
			// The two light groups take turns on each beat, based on the parity of the current
			// beat.
			if (BeatClock.Instance.curBeat % 2 == 0)
			{
				lightGroupA.SetActive(true);
				lightGroupB.SetActive(false);
			} else {
				lightGroupA.SetActive(false);
				lightGroupB.SetActive(true);
			}
		}

		// The branches are checked in order: no song, then a beat analysis error, then no beat
		// data yet, then ready. Every branch except the last clears wasJustPlaying, so the next
		// ready frame realigns the windows.
		if( MasterMusicPlayer.Instance && !MasterMusicPlayer.Instance.IsPlaying() )
		{
			promptText.gameObject.SetActive(true);
			wasJustPlaying = false;
			promptText.text = TextDataMgr.Instance.GetString( "minigame_highfive_need_song" ); 
			musicPlayerButton.SetActive(true);
			beatsAssigned = false;
		}
		else if( BeatClock.Instance && BeatClock.Instance.IsMIRInErrorState() )
		{
			BeatClock.Instance.RequestMIRDataUpdate();
			promptText.gameObject.SetActive(true);
			wasJustPlaying = false;
			promptText.text = TextDataMgr.Instance.GetString( "minigame_highfive_need_song" ); 
			musicPlayerButton.SetActive(true);
			beatsAssigned = false;
		}
		else if( BeatClock.Instance && !BeatClock.Instance.HasBeatData() )
		{
			BeatClock.Instance.RequestMIRDataUpdate();
			// Progress is a fraction, so 0.42 shows as 42%.
			promptText.text = TextDataMgr.Instance.GetString( "minigame_highfive_analyzing" ) + ": " + (int)( BeatClock.Instance.GetMIRProgress() * 100.0f ) + "%";
			promptText.gameObject.SetActive(true);
			wasJustPlaying = false;
			musicPlayerButton.SetActive(false);
			beatsAssigned = false;
		}
		else
		{
			musicPlayerButton.SetActive(false);
			
			if( !paused )
			{
				// Coming back from any state other than playing realigns windows to the current
				// beat and clears the targets.
				if( !wasJustPlaying )
				{
					//hack - round down to reset to an existing evenBeatsDown beat
					ResetSequenceOffset();
				}
				
				wasJustPlaying = true;
			}
			
			if( !beatsAssigned )
			{
				promptText.gameObject.SetActive(true);
				promptText.text = TextDataMgr.Instance.GetString( "minigame_highfive_get_ready" );
			}
			else
				promptText.gameObject.SetActive(false);
		}
		
		if( playingMiniGame && !paused )
		{
            // Example: elapsed 21.5 with beatShift 1 gives floor(20.5) = 20 and 20 / 8 = 2, so
            // this is window 2 at sequence beat 4.5.
            float elapsedBeats = BeatClock.Instance.elapsedBeats;
		    int beatSequenceCount = Mathf.FloorToInt( elapsedBeats - beatShift ) / 8;
		    float sequenceBeat = elapsedBeats - beatShift - beatSequenceCount * 8;
		    
		    if( lastSequenceNum != beatSequenceCount )
		    {
		        // A window that was assigned but never scored when its 8 beats ended counts as a
		        // loss.
		        if( !currentSequenceClosed )
		        {
		            if( currentSequenceTargets != null )
		            {
		                SetStreak( 0 );
		                
		                if( OnSequenceNotHit != null )
		                    OnSequenceNotHit( this, null );
		                    
		                SetAnimState( AnimState.kLose );
		                CashOutSequence( false );
		            }
		            
		            currentSequenceClosed = true;
		        }
		        
		        //check for end of song
		        if( ( beatSequenceCount * 8 ) + 4 + 3 + beatShift >= BeatClock.Instance.GetNumBeats() )
		        {
		            beatsAssigned = false;
		            
		            for( int i = 0; i < 4; ++i )
                        targets[i].Reset();
                    
                    currentSequenceTargets = null;
                    currentSequenceClosed = true;
		        }
		        else if( !IsPaused() )
		        {
		        	beatsAssigned = true;

					// The four picked targets get consecutive beats. With window 2 and shift 1,
					// they get beats 21, 22, 23 and 24.
					currentSequenceTargets = Utl.PickN<HighFivePartyTarget>(targets, 4);

		            for( int i = 0; i < 4; ++i )
		                currentSequenceTargets[i].SetBeat( ( beatSequenceCount * 8 ) + 4 + i + beatShift );
		                
		            currentSequenceClosed = false;
		        }
		    }
		    else if( currentSequenceTargets != null )
		    {
		        // Scoring waits until after beat 7. If there is neither full success nor a miss
		        // yet, the window stays open, and the boundary check above later treats it as
		        // lost.
		        if( sequenceBeat > 7.0f && !currentSequenceClosed )
                {
                    bool success = true;
                    bool fail = false;
                    for( int i = 0; i < 4; ++i )
                    {
                        if( !currentSequenceTargets[i].isHit )
                            success = false;
                        if( currentSequenceTargets[i].missed )
                            fail = true;
                    }
                    
                    if( success )
                    {
	                    // The streak goes up before CashOutSequence, so the payout uses the new
	                    // streak value.
	                    SetStreak( streak + 1 );

                        if( OnSequenceHit != null )
                            OnSequenceHit( this, null );
                            
                        currentSequenceClosed = true;
                        
						SetAnimState( AnimState.kWin );
                        CashOutSequence( true );
                    }
                    else if( fail )
                    {
                        SetStreak( 0 );

                        if( OnSequenceNotHit != null )
                            OnSequenceNotHit( this, null );
                            
                        currentSequenceClosed = true;
                        
						SetAnimState( AnimState.kLose );
                        CashOutSequence( false );
                    }
                }
		    }

		    // This is updated every frame, so the boundary branch runs once per window.
		    lastSequenceNum = beatSequenceCount;
		}
	}
	
	public void StartGame()
	{
		if( !BeatClock.Instance )
			return;
		
		playingMiniGame = true;
		
		SetStreak( 0 );
		
		ResetSequenceOffset();
	}
	
	private void ResetSequenceOffset()
	{
		// The shift is 0 or 1 depending on which beats are downbeats. Four more are added when the
		// clock is in the second half of a window. Example: elapsed 13.2 and shift 0 give 13 % 8 =
		// 5, so the shift becomes 4 and the position is (13.2 - 4) = 9.2, which is beat 1.2 of
		// window 1, inside the lead-in.
		beatShift = ( BeatClock.Instance.evenBeatsDown ? 0 : 1 );
		if( Mathf.FloorToInt( BeatClock.Instance.elapsedBeats - beatShift ) % 8 >= 4 )
			beatShift += 4;
		
		for( int i = 0; i < 4; ++i )
            targets[i].Reset();
            
        currentSequenceTargets = null;
        
        // Storing the current window index means no targets are assigned until the next window
        // boundary.
        lastSequenceNum = Mathf.FloorToInt(BeatClock.Instance.elapsedBeats - beatShift) / 8;
		
		beatsAssigned = false;
	}

	public void EndGame()
	{
		playingMiniGame = false;
	}
	
	public void PlaySlap()
	{
		androidSFX.Call("playSlap", AudioListener.volume);

	}

	enum AnimState
	{
		kNone,
		kEnter,
		kIdle,
		kWin,
		kLose
	}
	private AnimState animState;

	private void SetAnimState( AnimState s )
	{
		if( animState == s )
			return;
		animState = s;

		animator.Play( GetStateAnim( s ), 0 );
		// Every state except idle sets layer 1 to "empty", so any layer 1 animation does not play
		// over the scene animation.
		if( s != AnimState.kIdle )
			animator.Play( "empty", 1 );
	}

	private bool IsAnimationFinished()
	{
		AnimatorStateInfo sf = animator.GetCurrentAnimatorStateInfo( 0 );
		// This is true only when the layer 0 clip has passed its end, is not blending, and is the
		// clip of the current state.
		return !( sf.normalizedTime <= 1.0f || animator.IsInTransition( 0 ) || !sf.IsName( GetStateAnim( animState ) ) );
	}

	private string GetStateAnim( AnimState s )
	{
		switch( s )
		{
		case AnimState.kEnter:
			return "scene_enter";
		case AnimState.kIdle:
			return "scene_idle";
		case AnimState.kWin:
			return "win";
		case AnimState.kLose:
			return "lose";
		default:
			BeatniksDebugMgr.LogWarning( "Unknown hi5 anim state" );
			return String.Empty;
		}
	}
	
	float currencyPerSequence;
	float maxMultiplier;
	int streak;
	
	private void CashOutSequence(bool success)
	{
	    if (currentSequenceTargets == null)
			return;
		
	    if( success )
	    {
	        int totalSequenceCurrency;
	        // The payout is capped by a multiplier. Example: 5 per window, a max multiplier of 4
	        // and a streak of 6 give 20. A streak of 3 gives 15.
	        if( streak > maxMultiplier )
	            totalSequenceCurrency = Mathf.RoundToInt( ( currencyPerSequence * maxMultiplier ) );
	        else
		        totalSequenceCurrency = Mathf.RoundToInt( currencyPerSequence * streak );
		       
			audio.PlayOneShot(Utl.PickOne<AudioClip>(win));
			//hack
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "played_highfiveparty", true );
			minigame.SpawnCurrency( Mathf.RoundToInt(totalSequenceCurrency), currencySpawnTrans, false );
		}
	    else
	    {
			audio.PlayOneShot(Utl.PickOne<AudioClip>(lose));
    	}
	}

    public void OpenMusicPlayer()
    {
        HUDMgr.Instance.OpenMusicPlayer();
    }
	
	public bool GetBeatsAssigned()
	{
		return beatsAssigned;
	}
}
