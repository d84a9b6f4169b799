using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the picking flow as a state machine: kPicking, then kMachineAnimation, kPreConfirming,
/// kConfirming, kNaming, kPostNaming, or back to kPicking on discard.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BeatnikCreator : MonoBehaviour
{
	public static BeatnikCreator Instance; // Singletonish. Set on awake.

	public Amoeba amoeba; // gameobject we wish to populate/drive
	public BeatnikSongPlayer beatnikSongPlayer; // The object manager audio for us

	public Transform beatnikSpawnTrans; // where the new beatnik should go in the animation

	public Animator animator; // Animator that drives our menu machine and such
	public string pickerAnimatorState; // While picking options
	public string machineAnimatorState; // Once we've created a beatnik and seeing it's staged into the beatnik

	// Find all materials under the hierarchy of owning display object and apply appropriate values when
	// we are ablout to show the beatniks (committing to their birthing)
	public Renderer[] matsToPaletteShade;

	public GameObject selectionUI; // a UI prefab which is accessible where all the buttons are
	private GameObject selectionUIInstance; // GameObject copy of selectionUI that we create
	public GameObject skipButtonPrefab; // A UI prefab that got placed
	private UIButton skipButton; // Button that prematurley ends animations

	public enum Category { kBody, kColor, kPersonality }; // categories of parts another script can change to use as reference

	// Editor data
	public float previewBeatnikScale = 0.01f;
	public string audioName = "Initial Determination Machine"; // special song path which adapts to palette

	private UIButton startButton; // A button that appears in the UI that we know about for state purposes

	// State control
	public enum State { kPicking, kSelectingSong, kConfirming, kPreConfirming, kMachineAnimation, kNaming, kPostNaming };
	private State state;
    private string body = string.Empty;
    private string personality = string.Empty;
    private string palette = string.Empty;

	private Beatnik previewBeatnik; // Special version of beatnik that isn't in use or saved to disk

	// Event declarations
	public delegate void SelectionChangedHandler( object sender, Category part, string setting );
	public SelectionChangedHandler OnSelectionChanged;

	// We're finished as creator and want all selection ation to stop its effect
	public delegate void ResetButtonsHandler( object sender );
	public ResetButtonsHandler OnButtonsReset;
	// Reset all of the spoke to randomize values
	public delegate void RandomizeSelectionHandler( object sender );
	public RandomizeSelectionHandler OnSelectionRandomize;

	// Other creation scripts reach this through Instance in their own Start, so it is set before
	// any Start runs.
	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		state = State.kPicking;

		// Animation state for machine creation display
		animator.Play( pickerAnimatorState, 0 );
		selectionUIInstance = HUDMgr.Instance.CreateSceneUI( selectionUI );

		skipButton = HUDMgr.Instance.CreateSceneUI( skipButtonPrefab ).GetComponent<UIButton>();
		skipButton.gameObject.SetActive( false );

		// Solidify our music ref so that it really exists when used
		audio.clip = OTAAssetMgr.Instance.GetAsset<AudioClip>( "audio", audioName );

		// Cancel "cute beatnik has been created" dialog box
		if( BeatnikMgr.Instance.currentBeatnik != null )
		{
			PopupMgr.Instance.CancelPopup( "to_the_city" );

			// A returning player who already has a current beatnik skips the creator and goes
			// straight to the next scene.
			Finish();
		}
	}

    /// <summary>
    /// The start button may register after some parts were chosen, so its enabled state is worked
    /// out from the current selections rather than assumed.
    /// </summary>
    public void SetStartButton(UIButton button)
    {
        startButton = button;

        // Check body, personality and palette to see if they're already set
        if (body != string.Empty &&
            personality != string.Empty &&
            palette != string.Empty)
        {
            // Set the enabled start button
            startButton.GetComponent<DisableButton>().ButtonEnable();
        }
        else
        {
            // Set the disabled start button
            startButton.GetComponent<DisableButton>().ButtonDisable();
        }
    }

	// This allows extended duration coroutine to wait as long as dialog box is being active
	IEnumerator DelayedAdvanceToConfirmingIfOK()
	{
		yield return new WaitForSeconds( 0.1f ); // give machine time to activate

		// Waits until the born line and any following chatter finish, so the keep popup does not
		// cover the conversation.
		BeatnikConversation bc = previewBeatnik.GetComponent<BeatnikConversation>();
		while( bc.HasSomethingToSay() )    // hold onto this thread so we reevaluate close-time-of-dialog
		{
			yield return new WaitForEndOfFrame();
		}

		AdvanceToConfirmingIfOK();
	}

	void AdvanceToConfirmingIfOK()
	{
		// Guards against a late coroutine acting after the state has already moved on, for example
		// after a discard.
		if( state == State.kPreConfirming )
		{
			// Wait for the player to interact with the dialogue and then to ask them
			// if the saved beatnik is one to keep
			// generate a popup, attach to its OnYoSelected and OnNoSelected, and allow them to callback
			// on OnYo with proceeding to name and on No with a reset of the state

			// back out of state, wait for conversation to get done with its thing,
			// and generate a popup

			// Return once to dissociate from the conversation
			state = State.kConfirming;
			PopupOptions po = PopupMgr.Instance.CreatePopup("keep_beatnik") as PopupOptions;
			po.OnOptionSelected += popup_OnOptionSelected;
		}
	}
	
	/// <summary>
	/// Clears one category; the start button is always disabled because at least one part is now
	/// empty.
	/// </summary>
	public void TurnOffPart( Category part )
	{
		HUDMgr.Instance.PlayClickOn();
        // The part's music track is stopped first so the audio matches the emptied selection.
        beatnikSongPlayer.StopTrack(beatnikSongPlayer.GetPartTrack(part));

        // toggle false
        switch (part)
        {
            case Category.kBody: body = string.Empty; break;            
            case Category.kColor: palette = string.Empty; break;            
            case Category.kPersonality: personality = string.Empty; break;            
        }

		// tell the prototype beatnik
		amoeba.ChangePart( part, string.Empty );

		// Disable the start button in the UI
		startButton.GetComponent<DisableButton>().ButtonDisable();

		SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "all_amoeba_parts_set", false  );
	}

	/// <summary>
	/// Stores the choice, switches that part's music track and updates the preview; the start
	/// button is only enabled here, never disabled.
	/// </summary>
	public void SetPart( Category part, string setting )
	{
		HUDMgr.Instance.PlayClickOff();

        string partTrack = beatnikSongPlayer.GetPartTrack(part);
        beatnikSongPlayer.AssignTrack(partTrack, setting);
        beatnikSongPlayer.PlayTrack(partTrack);

        // keep track of what we've changed
        switch (part)
        {
            case Category.kBody: body = setting; break;
            case Category.kColor: palette = setting; break;
            case Category.kPersonality: personality = setting; break;
        }

		// tell the prototype beatnik
		amoeba.ChangePart( part, setting );

        // refresh the create button - check these variables, they're values are the strings we use internally to determine what we've actually selected

        bool allSet = body != string.Empty && personality != string.Empty && palette != string.Empty;
		
        // Set the start button in the UI
        if (allSet)
        {
            startButton.GetComponent<DisableButton>().ButtonEnable();

            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("all_amoeba_parts_set", true);
        }
	}

	// Call a delegate which triggers all listening buttons pick a random sub art
	public void RandomizeSelections()
	{
		if( OnSelectionRandomize != null )
		{
			OnSelectionRandomize( this );
		}
	}
	
	// This allows extended duration coroutine to wait as long as a popup is active
	IEnumerator DelayedAdvanceToCityIfOK()
	{
		yield return new WaitForSeconds( 0.01f ); // give popup over to the PopupMgr
		// Going to the city needs both no open popup and the can_go_to_city flag in local save
		// data; either one holds the player here.
		while( PopupMgr.Instance.HasActivePopup() || SaveData.Instance.GetPrivateData().GetLocalData().GetValue( "can_go_to_city", false ) == false )
		{
			yield return new WaitForEndOfFrame();
		}

		AdvanceToCityIfOK();
	}

	void AdvanceToCityIfOK()
	{
		// Only after naming completes; any other state leaves the player on this screen.
		if( state == State.kPostNaming )
		{
			Finish();
		}
	}

	void OnDestroy()
	{
	}

	void Update()
	{    
		// While the machine plays, the animator speed is 0 and the song's playback position sets
		// the frame, keeping the cutscene in sync with the audio.
		if( state == State.kMachineAnimation )
		{
			// This could be if we're animating towards emergence or presenting it with a cool Took Song Complete'thing

			// This animation is 4 seconds long, so if our song is more than 3.8 seconds long, then we'll have an unclean end to it.
			// If its before 3.8 seconds then we'll have plenty of time to establish the beings.

			// The -0.2 is for a delay of 3 cycles of transistors before we actually birth the beings.
			AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(0);
			if(audio.isPlaying)// if music is still playing animate by the relation of how far we are and how long the song is
			{    // bring animation in line with the song's progress

				float time=0;
				if( stateinfo.length > 0 )
				{
					// Get the current position as a value between 0 and 1
					time = ((float)audio.timeSamples / (float)audio.clip.frequency + (-3.0f/15.0f) ) / stateinfo.length;
				}

				animator.Play(machineAnimatorState, 0, time); // Animate the machine according to the song's progress
			}
			else if( inPauseCooldown == false )/// otherwise ease into completion
			{    // complete machine animation
			    
				// Past 1.0 so that normalizedTime exceeds 1 below and the finish check fires.
				animator.Play(machineAnimatorState, 0, 1.01f); // make sure it gets to near end and goes just past it
			}

			// Keep the preview beatnik at its preview scale
			previewBeatnik.transform.localScale = new Vector3( previewBeatnikScale, previewBeatnikScale, previewBeatnikScale );

			// After the end of the cycle; go to the next state listening for when we're all done
			if( stateinfo.normalizedTime > 1.0f && animator.IsInTransition( 0 ) == false && stateinfo.IsName( machineAnimatorState ) )
			{
				// Transition to waiting for response from 
				state = State.kPreConfirming;

				previewBeatnik.GetComponent<BeatnikConversationTriggers>().SayBornLine();

				// Have preview be able to talk, but notbe blockedfrom the keep popup
				previewBeatnik.conversation.SetPriorityThreshold( 0 );

				// Mark the status
				SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "seen_creation_cutscene", true );
				EventMgr.Instance.ReportGameEvent( "seen_creation_cutscene" );
				Analytics.Instance.PostEventWithTimestamp("finish_creation_cutscene");
				// The state is kPreConfirming now, which the confirm step expects.
				StartCoroutine(DelayedAdvanceToConfirmingIfOK());

                beatnikSongPlayer.SetVolume(0.5f);
                beatnikSongPlayer.Play();
                skipButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Set while the app is paused so the animation is not forced to its end when audio stops only
	/// because of the pause.
	/// </summary>
	bool inPauseCooldown;
	void OnApplicationPause( bool paused )
	{
		inPauseCooldown = paused;
	}
	IEnumerator PauseCooldown()
	{
		inPauseCooldown = true;
		yield return new WaitForSeconds(0.1f);
		inPauseCooldown = false;
	}


	// Will allow user to skip past the machine hertzing stage
	public void SkipCutscene()
	{
		// Stopping the audio hands Update over to the forced end, which then runs the normal
		// finish path.
		audio.Stop();
        
        animator.Play(machineAnimatorState, 0, 1.01f);
	}


	/// <summary>
	/// Option 0 discards the beatnik and goes back to picking; any other value goes on to naming.
	/// </summary>
	private void popup_OnOptionSelected( object sender, PopupOptions.PopupOptionsArgs args )
	{
		// Handle manual culling of beatnik setup by removing elements and only having a record of them
		if( args.value == 0 )
		{
			previewBeatnik.conversation.Cancel();

			Destroy( previewBeatnik.gameObject ); previewBeatnik = null;
			state = State.kPicking;

			amoeba.gameObject.SetActive( true );
			animator.speed = 1;
			animator.Play( pickerAnimatorState, 0 );

			// Raised without a null check, so at least one button row must be subscribed before a
			// discard.
			OnButtonsReset( this );

			// Stop the cinematic track playing
			beatnikSongPlayer.Stop(); // the "atonic" machine section
			beatnikSongPlayer.SetVolume(1f); // Reset this to default which is what onward music players use
			beatnikSongPlayer.Play();

			// Put ambience back on
			AudioMgr.Instance.StartAmbient();

			// Acknowledgement
			PopupMgr.Instance.CreatePopup( "dismiss_beatnik" );

			// make the UI visible again
			selectionUIInstance.SetActive( true );
		}
		else // ask to be named
		{
			state = State.kNaming;
			PopupTextEntry pte = PopupMgr.Instance.CreatePopup( "name_beatnik" ) as PopupTextEntry;
			pte.OnTextEntered += popup_OnTextEntered;

		}
		(sender as PopupOptions).OnOptionSelected -= popup_OnOptionSelected;
	}
	private void popup_OnTextEntered( object sender, PopupTextEntry.PopupTextEntryArgs args )
	{
		string newName = null;
		// Trimmed, so a name of only spaces becomes empty and the naming popup is shown again.
		if( args.text != null ) newName = SanitizeSpaces( args.text );

		// Cannot accept an empty name or nul
		if( newName == string.Empty || newName == null )
		{
			(sender as PopupTextEntry).OnTextEntered -= popup_OnTextEntered;
			// Try again
			PopupTextEntry pte = PopupMgr.Instance.CreatePopup( "name_beatnik" ) as PopupTextEntry;
			pte.OnTextEntered += popup_OnTextEntered;
		}
		else
		{
			previewBeatnik.brain.SetName( newName );

			// Unsubscribe and advance ( never unsubscribe from inside the calling function )
			(sender as PopupTextEntry).OnTextEntered -= popup_OnTextEntered;
			state = State.kPostNaming;

			SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "named_beatnik", true  );

			// The beatnik is saved only after it has a name; a discarded one is never saved.
			ApplyBeatnikToSave();
			
			StartCoroutine( DelayedAdvanceToCityIfOK() );
		}
	}

	private string SanitizeSpaces( string s ) 
	{
		return s.Trim();
	}

	public void CreateButtonHit()
	{
        // Any empty category blocks creation, whatever the start button currently shows.
        if (body == string.Empty || personality == string.Empty || palette == string.Empty)
        {
            BeatniksDebugMgr.Log("select a button in each row!", 0);
            return;
        }

		if( state == State.kPicking )
		{
			HUDMgr.Instance.PlayClickOn();

			// Track a reset criteria for using parts not immediately affected by manual choice
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "create_button_clicked", true );

			#region ANALYTICS
			Dictionary<string, object> customEvents = new Dictionary<string, object>();
			customEvents.Add( "bn_shape", body );
			customEvents.Add( "bn_personality", personality );
			customEvents.Add( "bn_color", palette );
			
			// Immediately get the bn into position
			amoeba.ChangePartImmediately( Category.kBody, body );
			amoeba.ChangePartImmediately( Category.kColor, palette );
			amoeba.ChangePartImmediately( Category.kPersonality, personality );

			Analytics.Instance.PostEventWithTimestamp( "create_button_tapped", customEvents );
			#endregion

			// hide the UI instance 
			selectionUIInstance.SetActive( false );

			// Below is state for move to machine and end of recipe selection (and the relation of music playing)

			// Cease the atonic ui music track playing
			beatnikSongPlayer.Stop();

			// Take away ambience for a moment
			AudioMgr.Instance.StopAmbient();

			// Creates a separate beatnik from the chosen parts; it only goes to save data after
			// naming.
			previewBeatnik = BeatnikMgr.Instance.CreateNewBeatnik();
			var builder = previewBeatnik.GetComponent<BeatnikBuilder>();
			var brain = previewBeatnik.GetComponent<BeatnikBrain>();

            builder.SetPart(BeatnikParts.kBody, body);
            builder.SetColorPalette(palette);
            builder.RandomizeSliders();

            brain.SetPersonality(personality);
            // also set the eyes
            string eyes = GetEyesForPersonality(personality);
            if(eyes != string.Empty)
            {
                builder.SetPart(BeatnikParts.kEyes, eyes);
            }

			StartMachineAnimation();

			// Stage beatnik somewhere neutral and ready to present
			previewBeatnik.transform.position = beatnikSpawnTrans.position;
			previewBeatnik.transform.localScale = beatnikSpawnTrans.localScale;
			
			amoeba.gameObject.SetActive( false );

			Analytics.Instance.PostEventWithTimestamp("start_creation_cutscene");

			// Set our beatnik public reference to the created version
			// which means it'll likely lapse into sayings like "la la la my name is beatnik" 
			// if the intro sequence is played more than once
			BeatnikMgr.Instance.SetCurrentBeatnik( previewBeatnik );

			// Prepare immediately for "pounce" berhaviors if we have that cvalue from before
			PetcareMgr.Instance.InitializeActiveBeatnikPetcareMeters();

			// Take a snapshot of the current state to use as later saving a parts list (need to do this immediately and not at name time incase we reset a puppy or some butt)
			previewBeatnik.TakeSnapshot( BeatnikParts.kNone );

			// Used to be prevented from chatting while detrmining creation outcome more bubbling chat... but we need introduction
			previewBeatnik.conversation.SetPriorityThreshold( 30 );

			EventMgr.Instance.ReportGameEvent( "chat_helper_helper" );

			// Unlock the skip button after we've seen it once
			if( SaveData.Instance.GetPrivateData().GetLocalData().GetValue( "seen_creation_cutscene", false ) == true ) 
			{
				skipButton.gameObject.SetActive( true );
			}
        }
	}

	// distpatch removal of dialogue but only after we've been running one frame
	private IEnumerator CancelDialogue()
	{
		yield return new WaitForSeconds(0.1f);
		
		previewBeatnik.conversation.Cancel();
	}

    // Find eyes entry based on personality in eyes dataarray
    private string GetEyesForPersonality(string personality)
    {
        // human readable eyes parts array
        DataArray partsArr = BeatnikDataMgr.Instance.partsArr;
        DataArray eyesDefsArr = partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kEyes]);

        // look through the eyes entries
        for (int ii = 1; ii < eyesDefsArr.GetNumNodes(); ++ii)
        {
            DataArray bodyNode = eyesDefsArr.GetArray(ii);

            string foundPersonality = bodyNode.GetTaggedString("personality");
            if (foundPersonality == personality)
            {
                string nodePath = bodyNode.GetString(0);
                return nodePath;
            }
        }

        BeatniksDebugMgr.Log("Couldn't find eyes for personality " + personality, 0);

        return string.Empty;
    }

	private void ApplyBeatnikToSave()
	{
		BeatnikMgr.Instance.AddBeatnikToSaveData( previewBeatnik );

		BeatnikMgr.Instance.SetCurrentBeatnik( previewBeatnik );

	}

	/// <summary>
	/// Reads currentBeatnik, so one must be set by the time this runs.
	/// </summary>
	private void Finish()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "has_created_beatnik", true  );

		SceneMgr.Instance.GoToScene( "apartment" );

		Analytics.Instance.PostEventWithTimestamp("finalize_beatnik_creation");

		// If the user names their beatnik something wacky, track it
		if (BeatnikMgr.Instance.currentBeatnik.GetPublicData().IsNameProfane()) {
			Debug.LogWarning("PROFANE!");
			Analytics.Instance.PostEvent("named_profane", new Dictionary<string, object> {
				{ "name", BeatnikMgr.Instance.currentBeatnik.GetPublicData().GetName() },
			});
		}

	}

	private void StartMachineAnimation()
	{
		state = State.kMachineAnimation;

		// Get ready to tell the animation when to start at start of song and end

		animator.speed=0;
		animator.Play( machineAnimatorState, 0, 0 );
		audio.time = 0;
		// Make this sound like an audio track is what's making the animationtemporal for a while...
		audio.Play();

		// Throws if the palette key is not in colorPalettes; it cannot be empty here because
		// CreateButtonHit checks that first.
		BeatnikColorPalette src_palette = BeatnikDataMgr.Instance.colorPalettes[this.palette];
		ApplyPalette( src_palette ); // take a src color palette and bake it fresh to our particles
	}

	private void ApplyPalette( BeatnikColorPalette palette )
	{
		// Apply palette to all the UI ...

		for( int ii = 0; ii < matsToPaletteShade.Length; ++ii )
		{
			Renderer mat = matsToPaletteShade[ii];
			// Using .material makes a copy of the material per renderer, so shared materials
			// elsewhere keep their colors.
			mat.material.SetColor( "_Primary", palette.primary );
			mat.material.SetColor( "_Secondary", palette.secondary );
			mat.material.SetColor( "_Tertiary", palette.tertiary );
		}
    }
}
