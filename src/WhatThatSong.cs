/*
 * Runs a music quiz where each round plays a short sample of a local song and the player picks its
 * title, artist or year from four buttons. Start reads tuning values from the Minigame data and
 * launches GameLoop. GameLoop chooses a question, prepares the song in MasterMusicPlayer, starts
 * PlaySongSample, and waits for OptionSelected to set selectedIndex. It then reveals and scores
 * the answer. Three wrong answers reset the streak and end the session. Update shows the retry
 * prompt while a song is prepared but silent, and RetryHit replays the same sample.
 */
using UnityEngine;
using System.Collections;

public class WhatThatSong : MonoBehaviour
{
	public string enterState = "on_enter";
	public string waitingState = "lights_waiting";
	public string correctState = "lights_correct";
	public string wrongState = "lights_wrong";
	/// <summary>
	/// What asks for the title, Who for the artist and When for the year, matching the three
	/// branches of GameLoop's switch.
	/// </summary>
	private enum QuestionType
	{
		kWhat,
		kWho,
		kWhen
	};
	
	public TextMesh questionLabel;
	public WhatThatSongButton[] buttons;
	public WhatThatSongRetry retry;
	public Animator retryAnimator;
	public string retryShowAnim;
	public string retryHideAnim;
	
	private Minigame minigame;
	public Transform currencySpawn;
	
	/// <summary>
	/// -1 means no answer yet; GameLoop and PlaySongSample both poll it, and OptionSelected sets it
	/// to a button index.
	/// </summary>
	private int selectedIndex = -1;
	private bool musicPlaying = false;
	private bool paused = false;
	
	/// <summary>
	/// Chosen once per question, so a retry replays the same part of the song.
	/// </summary>
	private float seekPos = 0.0f;
	
	private bool isSongPrepared = false;
	
	/// <summary>
	/// strikesAnims is indexed from 0 up to this count, so it needs at least four entries.
	/// </summary>
	private int totalNumStrikes = 3;
	private int round = 1;
	private int maxMultiplier = 10;
	
	/// <summary>
	/// False from session start until GameLoop ends a session; MinigameResultsChanged uses it to
	/// tell a quit from a finished game.
	/// </summary>
	private bool readyToReplay = true;
	
	private float sampleLength = 5.0f;
	
	private float timeSinceQuestionAsked = 0.0f;
	
	private int bonusPoints = 0;
	
	private int whatQuestionRound = 1;
	private int whoQuestionRound = 1;
	private int whenQuestionRound = 1;
	
	public Animator animator;
	
	public AudioClip[] happysm;
	public AudioClip[] happymd;
	public AudioClip[] happylg;
	
	public AudioClip[] sadsm;
	public AudioClip[] sadlg;
	
	public AudioClip[] gasp;
	
	public AudioClip bell;
	public AudioClip title;
	
	/// <summary>
	/// Static, so the value survives a scene reload; a replay clears it to skip the intro once.
	/// </summary>
	private static bool playIntro = true;
	
	// Use this for initialization
	void Start ()
	{
		minigame = Utl.GetOrAddComponent<Minigame>(gameObject);
		minigame.OnResultStateChanged += new DefaultHandler(MinigameResultsChanged);
		minigame.OnQuitConfirmStateChanged += new DefaultHandler(RefreshPauseState);
		minigame.OnMinigamePaused += new DefaultHandler(RefreshPauseState);
		minigame.OnMinigameUnpaused += new DefaultHandler(RefreshPauseState);
		
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].SetManager(this, i);
		}
		
		minigame.RequestAnimation(BeatnikAnimationController.AnimationState.kIdle);
		
		// These data values replace the field defaults and must be read before GameLoop starts,
		// since sample length and scoring use them.
		maxMultiplier = minigame.GetDataInt("max_multiplier");
		sampleLength  = minigame.GetDataFloat("sample_length");
		
		whatQuestionRound = minigame.GetDataInt("what_round");
		whoQuestionRound = minigame.GetDataInt("who_round");
		whenQuestionRound = minigame.GetDataInt("when_round");
		
		baseScore = minigame.GetDataInt("base_score");
		maxSpeedBonus = minigame.GetDataInt("speed_bonus");
		
		longestPreview = minigame.GetDataFloat("longest_preview");
		shortestPreview = minigame.GetDataFloat("shortest_preview");
		shortestPreviewRound = minigame.GetDataInt("shortest_preview_round");
		
		speedMaxBonusTime = minigame.GetDataFloat("speed_max_bonus_time");
		
		if(TextDataMgr.Instance)
		{
			questionLabel.text = TextDataMgr.Instance.GetString( "wts_q_what_that_song" );
		}
		
		EnterGame();
	}
	
	void RefreshPauseState(object sender, System.EventArgs e)
	{
		// GameLoop waits while this is true, and PlaySongSample cuts the sample short.
		paused = minigame.IsMinigamePaused();
	}
	
	void MinigameResultsChanged(object sender, System.EventArgs e)
	{
		// Fires on every result-state change. Closing the results screen, not by exit, after a
		// session cut short by quitting reloads the scene; after a finished session the game loop
		// has already reset and starts the next session itself.
		if(!minigame.GetResultScreenActive() && !readyToReplay && !minigame.GetExitingFromResults())
		{
			// the player is asking to play again, so restart the game, but skip intro
			playIntro = false;
			
			SceneMgr.Instance.GetCurrentScene().Reload();
		}
		
		RefreshPauseState(sender, e);
	}
	
	void OnDestroy()
	{
		ExitGame();
	}
	
	void EnterGame()
	{
		if(MasterMusicPlayer.Instance)
		{
			MasterMusicPlayer.Instance.Stop();
			// Set for the length of the game and cleared again in ExitGame.
			MasterMusicPlayer.Instance.isCreditSuppressed = true;
		}
		
		SetButtonsToNormal();
		
		if(playIntro)
		{
			audio.PlayOneShot(title);
			// Playing layer 0 at normalized time 1 jumps to the end of the entry state.
			animator.Play(enterState);
		}
		else
		{
			// skip intro
			animator.Play(enterState, 0, 1.0f);
		}
			
		StartCoroutine(GameLoop());
	}
	
	void ExitGame()
	{
		if(MasterMusicPlayer.Instance)
		{
			MasterMusicPlayer.Instance.Stop();
			MasterMusicPlayer.Instance.isCreditSuppressed = false;
		}
		
		SetButtonsToNormal();
		// Ends GameLoop and any running sample playback.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Last frame's retry visibility, so the show and hide animations fire only when it changes.
	/// </summary>
	bool wasRetryActive = false;
	
	// Update is called once per frame
	void Update ()
	{
		// The retry is shown after a sample ends or is cut while the question is still open.
		bool isRetryActive = isSongPrepared && !musicPlaying;
		
		if(wasRetryActive != isRetryActive)
		{
			if(isRetryActive)
			{
				// play anim
				retryAnimator.Play(retryShowAnim);
			}
			else
			{
				// stop
				retryAnimator.Play(retryHideAnim);
			}
			
			wasRetryActive = isRetryActive;
		}
		
		// Scaled time since the choices appeared; OptionSelected turns it into the speed bonus.
		timeSinceQuestionAsked += Time.deltaTime;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused && musicPlaying)
		{
			MasterMusicPlayer.Instance.Pause();
			musicPlaying = false;
			// Stopping by name works because PlaySongSample is always started by its name string.
			StopCoroutine("PlaySongSample");
		}
	}
	
	int currentNumStrikes = 0;
	
	int score = 0;
	public TextMesh streakText;
	
	Song correctSong;
	
	public Animator strikesAnimator;
	public string[] strikesAnims;
	
	int baseScore = 1000;
	int maxSpeedBonus = 500;
	
	float longestPreview;
	float shortestPreview;
	int shortestPreviewRound;
	
	float speedMaxBonusTime;
	
	IEnumerator GameLoop()
	{
		// The wait covers the intro only; playIntro is then reset to true so the next scene load
		// plays it again unless a replay clears it.
		if(playIntro)
		{
			yield return new WaitForSeconds(3.0f);
		}
		
		playIntro = true;
		
		while(LocalMusicPlayer.Instance)
		{
			while(paused)
				yield return new WaitForEndOfFrame();
			
			// A new session shows the current score, shows the first strikes animation and clears
			// readyToReplay.
			if(!minigame.InSession())
			{
				streakText.text = score.ToString();
				
				minigame.StartSession();
				
				strikesAnimator.Play(strikesAnims[0]);
				
				readyToReplay = false;
			}
			
			minigame.RequestAnimation(BeatnikAnimationController.AnimationState.kIdle);
			
			// Sample length shrinks linearly from longestPreview at round 1 to shortestPreview at
			// shortestPreviewRound and then stays there. With 10, 4 and round 5, round 3 gives t =
			// 2/4 and 7 seconds.
			sampleLength = Mathf.Lerp(longestPreview, shortestPreview, Mathf.Clamp01((float)(round - 1) / (float)(shortestPreviewRound - 1)));
			
			// Who and When questions need at least four entries to fill the four buttons.
			bool canDoWhen = LocalMusicPlayer.Instance.yearList.Length >= 4;
			bool canDoWho  = LocalMusicPlayer.Instance.artistList.Length >= 4;
			
			System.Collections.Generic.List<QuestionType> questionTypes = new System.Collections.Generic.List<QuestionType>();
			
			if(round >= whatQuestionRound)
			{
				questionTypes.Add(QuestionType.kWhat);
			}
			
			if(round >= whoQuestionRound && canDoWho)
			{
				questionTypes.Add(QuestionType.kWho);
			}
			
			if(round >= whenQuestionRound && canDoWhen)
			{
				questionTypes.Add(QuestionType.kWhen);
			}
			
			// Picks at random among the types unlocked by the current round.
			QuestionType questionType = Utl.PickOne(questionTypes.ToArray());
			
			// On the exact round a type unlocks, that type is forced. When these rounds coincide,
			// later checks win, so When beats Who and Who beats What.
			if(round == whatQuestionRound)
			{
				questionType = QuestionType.kWhat;
			}
			
			if(round == whoQuestionRound && canDoWho)
			{
				questionType = QuestionType.kWho;
			}
			
			if(round == whenQuestionRound && canDoWhen)
			{
				questionType = QuestionType.kWhen;
			}
			
			string[] choices;
			int correctChoiceIndex = 0;
			
			switch(questionType)
			{
			// Any other value falls through to the What branch.
			default:
			case QuestionType.kWhat:
			{
				LocalSong[] songChoices = Utl.PickN(LocalMusicPlayer.Instance.songList, 4);
				
				choices = new string[4];
				for(int i = 0; i < choices.Length; ++i)
				{
					choices[i] = songChoices[i].GetTitle();
				}
				
				// The integer form of Random.Range excludes its maximum, so the index is 0 to 3.
				correctChoiceIndex = Random.Range(0, 4);
				correctSong = songChoices[correctChoiceIndex];
				
				questionLabel.text = TextDataMgr.Instance.GetString("wts_q_what_that_song");
				break;
			}
			case QuestionType.kWho:
			{
				choices = Utl.PickN(LocalMusicPlayer.Instance.artistList, 4);
				correctChoiceIndex = Random.Range(0, 4);
				
				string correctArtist = choices[correctChoiceIndex];
				
				// The artist is chosen first and then any of their songs, so the sample may come
				// from any of that artist's tracks.
				LocalSong[] songs = LocalMusicPlayer.Instance.GetSongsByArtist(correctArtist);
				
				correctSong = Utl.PickOne(songs);
				
				questionLabel.text = TextDataMgr.Instance.GetString("wts_q_who_that_song");
				break;
			}
			case QuestionType.kWhen:
			{
				int[] choiceInts = Utl.PickN(LocalMusicPlayer.Instance.yearList, 4);
				
				choices = new string[4];
				for(int i = 0; i < choices.Length; ++i)
				{
					choices[i] = choiceInts[i].ToString();
				}
				
				correctChoiceIndex = Random.Range(0, 4);
				
				int correctInt = choiceInts[correctChoiceIndex];
				
				// As with artists, the year is chosen first and the song is then drawn from that
				// year.
				LocalSong[] songs = LocalMusicPlayer.Instance.GetSongsFromYear(correctInt);
				
				correctSong = Utl.PickOne(songs);
				
				questionLabel.text = TextDataMgr.Instance.GetString("wts_q_when_that_song");
				break;
			}
			}
			
			minigame.RequestAnimation(BeatnikAnimationController.AnimationState.kThink);
			
			// The song is prepared and polled each frame until it is ready, so the duration read
			// next is valid.
			MasterMusicPlayer.Instance.Prepare(correctSong);
			while(MasterMusicPlayer.Instance.GetPlaybackState() != PlaybackState.kPrepared)
				yield return new WaitForEndOfFrame();
			
			float length = MasterMusicPlayer.Instance.GetSongDuration();
			// The start lies between 0 and length minus sampleLength so the sample fits. A 200 s
			// song with a 5 s sample starts between 0 and 195, and a song shorter than the sample
			// starts at 0.
			seekPos = Mathf.Max(0, Random.Range(0, length - sampleLength));
			isSongPrepared = true;
			
			animator.Play(waitingState);
		
			// Indexes choices for every button, so there can be at most four buttons.
			for(int i = 0; i < buttons.Length; ++i)
			{
				buttons[i].SetString(choices[i]);
			}
			
			selectedIndex = -1;
			timeSinceQuestionAsked = 0.0f;
			// Started by name so the string-based StopCoroutine calls can stop it.
			StartCoroutine ("PlaySongSample");
			// Waits for a confirmed button touch; retries can restart the sample meanwhile.
			while(selectedIndex < 0)
				yield return new WaitForEndOfFrame();
			StopCoroutine("PlaySongSample");
			
			if(musicPlaying)
			{
				MasterMusicPlayer.Instance.Pause();
				musicPlaying = false;
			}
			
			// Copied so taps during the reveal cannot change the result.
			int lockedSelectionIndex = selectedIndex;
			
			// Hides the retry prompt for the rest of the round.
			isSongPrepared = false;
			
			for(int i = 0; i < buttons.Length; ++i)
			{
				if(i == lockedSelectionIndex)
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kSelected);
				}
				else
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kNormal);
				}
			}
			
			audio.PlayOneShot(bell);
			
			// From round 10 on, a gasp sound and a 1.5 second pause come before the reveal.
			if(round >= 10)
			{
				audio.PlayOneShot(Utl.PickOne(gasp));
				yield return new WaitForSeconds(1.5f);
			}
			
			for(int i = 0; i < buttons.Length; ++i)
			{
				// red if they chose it and it's wrong
				// yellow if the correct button wasn't selected
				// green if the correct button was selected
				// black otherwise
				
				bool isCorrect = (i == correctChoiceIndex);
				bool isSelected = (i == lockedSelectionIndex);
				
				if(isSelected && isCorrect)
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kCorrect);
				}
				else if(isSelected && !isCorrect)
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kIncorrect);
				}
				else if(!isSelected && isCorrect)
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kCorrectOneYouDidntPick);
				}
				else
				{
					buttons[i].SetTextMode(WhatThatSongButton.TextMode.kNormal);
				}
			}
			
			// Round increments first, so the sound tier and currency use the new round. A correct
			// answer at round 9 makes it 10, plays happymd and spawns Min(10, maxMultiplier).
			if(correctChoiceIndex == lockedSelectionIndex)
			{
				++round;
				
				if(round >= 10)
				{
					if(round >= 25)
					{
						audio.PlayOneShot(Utl.PickOne(happylg));
					}
					else
					{
						audio.PlayOneShot(Utl.PickOne(happymd));
					}
				}
				else
				{
					audio.PlayOneShot(Utl.PickOne(happysm));
				}
				
				score += baseScore;
				// bonusPoints holds the value from the latest OptionSelected call.
				score += bonusPoints;
				
				streakText.text = score.ToString();
				
				SaveData.Instance.GetPrivateData().GetLocalData().SetValue( "played_whatthatsong", true );
				
				minigame.UpdateCurrentScore(score);
				
				EventMgr.Instance.ReportGameEvent( "whatthatsong_streak_updated" );
				
				minigame.SpawnCurrency(Mathf.Min(round, maxMultiplier), currencySpawn, false);
				
				minigame.RequestAnimation(BeatnikAnimationController.AnimationState.kWinAlt);
				
				animator.Play(correctState);
				
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				++currentNumStrikes;
				
				if(round >= 10)
				{
					audio.PlayOneShot(Utl.PickOne(sadlg));
				}
				else
				{
					audio.PlayOneShot(Utl.PickOne(sadsm));
				}
				
				minigame.RequestAnimation(BeatnikAnimationController.AnimationState.kLose);
				
				animator.Play(wrongState);
				
				// The strikes animation index equals the new strike count: 1, 2 or 3.
				strikesAnimator.Play(strikesAnims[currentNumStrikes]);
				
				// Round, score and strikes reset before the session ends, so the next pass starts
				// a new session from zero.
				if(currentNumStrikes >= totalNumStrikes)
				{
					round = 1;
					score = 0;
					currentNumStrikes = 0;
					
					yield return new WaitForSeconds(2.0f);
					
					// Set before EndSession so the results-state handler sees a finished session,
					// which this loop restarts without a reload once the results close.
					readyToReplay = true;
					
					minigame.EndSession();
					
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					yield return new WaitForSeconds(2.0f);
				}
			}
			
			// Every round ends by returning all buttons to normal, which also stops any blinking.
			SetButtonsToNormal();
		}
	}
	
	public void OptionSelected(WhatThatSongButton button, int id)
	{
		selectedIndex = id;
		// The bonus is maxSpeedBonus times one minus Utl.RemapClamp of the elapsed time between
		// speedMaxBonusTime and sampleLength, truncated to int.
		bonusPoints = (int)((1.0f - Utl.RemapClamp(timeSinceQuestionAsked, speedMaxBonusTime, sampleLength)) * maxSpeedBonus);
	}
	
	private void SetButtonsToNormal()
	{
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].SetTextMode(WhatThatSongButton.TextMode.kNormal);
		}
	}
	
	public void RetryHit()
	{
		// Allowed under the same condition that makes Update show the retry prompt.
		if(!musicPlaying && isSongPrepared)
		{
			StartCoroutine("PlaySongSample");
		}
	}
	
	private IEnumerator PlaySongSample()
	{
		// A finished or invalid playback is prepared again before seeking.
		if(MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kFinished ||
			MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kInvalid)
		{
			MasterMusicPlayer.Instance.Prepare(correctSong);
			while(MasterMusicPlayer.Instance.GetPlaybackState() != PlaybackState.kPrepared)
				yield return new WaitForEndOfFrame();
		}
		
		// Song time is sampled before Seek, and the wait below lasts until it changes, so the
		// timeout counts from moving playback.
		float startTime = MasterMusicPlayer.Instance.GetSongTime();
		
		MasterMusicPlayer.Instance.Seek(seekPos);
		MasterMusicPlayer.Instance.Resume();
		
		musicPlaying = true;
		
		while(MasterMusicPlayer.Instance.GetSongTime() == startTime)
			yield return new WaitForEndOfFrame();
		
		float timer = 0.0f;
		
		while(selectedIndex < 0)
		{
			// Stops at seekPos plus sampleLength, after sampleLength plus one unscaled second, or
			// on pause. With seekPos 30 and a 5 s sample, it stops at song time 35 or after 6 s.
			if(MasterMusicPlayer.Instance.GetSongTime() > (seekPos + sampleLength) ||
				timer > (sampleLength + 1.0f) || paused)
			{
				if(musicPlaying)
				{
					MasterMusicPlayer.Instance.Pause();
					musicPlaying = false;
					break;
				}
			}
			
			// Unscaled time keeps the fallback timeout independent of the game's time scale.
			timer += Time.unscaledDeltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Reached when a selection ends the loop, so the music is paused here as well.
		if(musicPlaying)
		{
			MasterMusicPlayer.Instance.Pause();
			musicPlaying = false;
		}
		
		yield break;
	}
}
