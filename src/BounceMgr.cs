using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Drives a rhythm session: keeps a pooled platform object on each platform datum near the camera,
/// routes touches to platforms, scores completions, tracks lives and fades between songs.
/// </summary>
public class BounceMgr : MonoBehaviour {

	private const int kStartingPlatformPoolSize = 10;
	/// <summary>
	/// Once this many already-on platforms still ahead of the song time lie under one touch, the
	/// touch is dropped, so mashing cannot run far ahead of the beat.
	/// </summary>
	private const int kMaxPlatformsHitAheadOfBeat = 3;
	/// <summary>
	/// Fraction of screen height, compared against BouncePlatform.GetHeight; platforms above it
	/// ignore touches.
	/// </summary>
	private const float kMaxHeight = 0.95f; // game ui doesn't currently take up screen area above this location

	public static BounceMgr Instance {
		get;
		private set;
	}

	public Dictionary<PlatformType, List<GameObject>> mPlatformPools;
	
	private BouncePlatformData topPlatformBelowCamera;
	private BouncePlatformData bottomPlatformAboveCamera;
	/// <summary>
	/// Finger id to the platform that claimed it, so later phases of the same touch go to that
	/// platform instead of being raycast again.
	/// </summary>
	private Dictionary<int, BouncePlatform> mPlatformTouches = new Dictionary<int, BouncePlatform>();
	
	public GameObject mTouchablePlatformPrefab;
	public GameObject mSlidablePlatformPrefab;
	public GameObject mUpSlidablePlatformPrefab;
	public GameObject mDownSlidablePlatformPrefab;
	
	
	//The parent object for all platform instances
	private GameObject mGeneratedPlatformParent;
	//The parent for our platform pools
	private GameObject mPoolRoot;

	// how long we spend fading into the game?
	public float fadeTime = 0.5f;

	public int score;
	public int streak;
	/// <summary>
	/// Indexes lifeObjects from the end, so it must stay below or equal to numLives.
	/// </summary>
	public int missesThisSession; // number of times user has missed since they last failed


	int perfectPlatformPoints, minPlatformPoints;
	float perfectPlatformWindow;
	int maxMultiplier, platformsPerMultiplier, multiplierForPeakState;
	float currencyPerMultiplierScale;
	public TextMesh scoreUI;

	int numLives;
	public Transform lifeRoot;
	public GameObject lifePrefab;
	public float lifeSpacing;
	GameObject[] lifeObjects;

	public string lifeOnAnim, lifeOffAnim;

	Minigame minigame;

	public GameObject halfStars, quarterStars, eighthStars;

	public Animator introAnimator;
	public string introAnimName;
	bool introAnimFinished;

	public GameObject pickASongPuff;
	public TextMesh pickASongText;

	public ParticleSystem perfectPoof;

	public Animator nowBar;
	public string nowBarAnim;

	public SpriteRenderer fadeOut; // for fading in/out

	[Header("Multiplier")]
	public TextMesh multiplierUI;
	public Animator multiplierAnimator;
	public string multiplierIdleAnim, multiplierIncreaseAnim, multiplierMaxAnim, multiplierMaxIdleAnim;
	public AudioClip maxMultiplierSfx;

	[Header("Fail State")]
	public Animator failStateAnimator;
	public string failStateOffAnim, failStatePlayAnim;
	bool hasFailed;

	[Header("Tint")]
	public Color tapTint = Color.white;
	public Color leftTint = Color.white, rightTint = Color.white, upTint = Color.white, downTint = Color.white;

	void Awake () {
		// Set in Awake so other scripts can reach Instance from their Start.
		Instance = this;
	}

	void Start() {
		HUDMgr.Instance.bnSpawner.SetSFXOn (false);

		score = 0;
		streak = 0;

		InitializePlatformPools();

		// Starts fully faded out; the first level build fades back in.
		FadeOut (true);

		BouncePlayer.Instance.OnFall += ResetStreak;
		BouncePlayer.Instance.OnReachedPlatform += HitPlatform;
		BeatClock.Instance.OnMIRDataUpdated += Instance_OnMIRDataUpdated;

		BouncePlatform.OnPlatformCompleted += BouncePlatform_OnPlatformCompleted;

		MasterMusicPlayer.Instance.OnPlaybackStateChanged += Instance_OnPlaybackStateChanged;

		Minigame m = GetComponent<Minigame>();
		perfectPlatformPoints = m.GetDataInt("perfect_platform_points");
		minPlatformPoints = m.GetDataInt("min_platform_points");
		perfectPlatformWindow = m.GetDataFloat("perfect_platform_window");
		maxMultiplier = m.GetDataInt("max_multiplier");
		platformsPerMultiplier = m.GetDataInt("platforms_per_multiplier");
		multiplierForPeakState = m.GetDataInt("multiplier_for_peak_state");
		currencyPerMultiplierScale = m.GetDataFloat("bn_per_multiplier_scale");
		numLives = m.GetDataInt("lives");

		minigame = GetComponent<Minigame>();
		minigame.RequestAnimationInstant(BeatnikAnimationController.AnimationState.kSleeping);
		
		UpdateScore();
		UpdateMultiplier();

		// The lives count comes from minigame data, so the icons are built here rather than in the
		// scene.
		lifeObjects = new GameObject[numLives];
		for (int i=0;i<numLives;i++) {
			lifeObjects[i] = Instantiate(lifePrefab) as GameObject; 
			lifeObjects[i].transform.parent = lifeRoot;
			lifeObjects[i].transform.localPosition = new Vector3(i * lifeSpacing, 0,0);
			lifeObjects[i].transform.localScale = lifePrefab.transform.localScale; // stupid instantiation changes scales somehow
		}

		m.OnResultStateChanged += m_OnResultStateChanged;
		m.OnMinigamePaused += m_OnMinigamePaused;
		m.OnMinigameUnpaused += m_OnMinigameUnpaused;

		BouncePlayer.Instance.Disable (true);

		// hide all fire bar, fire bar text, and possibly other stuff till the session starts
		multiplierUI.transform.parent.gameObject.SetActive(false);
		scoreUI.gameObject.SetActive(false);

		introAnimator.Play(introAnimName);
	}

	void BouncePlatform_OnPlatformCompleted (object sender, BouncePlayer.PlatformEventArgs args)
	{
		// Read before streak changes so a multiplier step can be detected below.
		int oldMulti = Multiplier();
		if (args.platform == null)
			return;
		if (args.platform.HasScored())
			return;

		// Distance between now and the platform's beat, in song time.
		float diff = Mathf.Abs(BeatClock.Instance.GetSongTime() - args.platform.mTime);

		bool perfect = Mathf.Abs(diff) < perfectPlatformWindow;

		// Uses the multiplier before this platform joins the streak. With perfect points 100 and
		// multiplier 3, this platform pays 300.
		int p = (perfect ? perfectPlatformPoints : minPlatformPoints) * Multiplier();
		if (perfect) {
			perfectPoof.Play();
		}

		score += p;
		streak ++;

		args.platform.Score();

		UpdateScore();
		int newMulti = Multiplier();
		if (oldMulti != newMulti) {
			UpdateMultiplier();
		}

		// spawn currency every platformsPerMultiplier platforms
		if (streak%platformsPerMultiplier == 0 && streak!=0) {
			minigame.SpawnCurrency(
				Mathf.RoundToInt( newMulti * currencyPerMultiplierScale ), 
				multiplierAnimator.transform, 
				false);
		}
	}

	void OnDestroy() {

		if (HUDMgr.Instance) {
			HUDMgr.Instance.bnSpawner.SetSFXOn (true);
		}

		if (BouncePlayer.Instance) {
			BouncePlayer.Instance.OnFall -= ResetStreak;
		}
		if (BouncePlayer.Instance) {
			BouncePlayer.Instance.OnReachedPlatform -= HitPlatform;
		}
		if (BeatClock.Instance) {
			BeatClock.Instance.OnMIRDataUpdated -= Instance_OnMIRDataUpdated;

		}
		// Static event, so it is detached unconditionally; a leftover handler would point at a
		// destroyed manager.
		BouncePlatform.OnPlatformCompleted -= BouncePlatform_OnPlatformCompleted;

		if (MasterMusicPlayer.Instance) {
			MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
		}
	}
	
	void MIRDataUpdated() {

		StartCoroutine(MIRDataUpdatedCoroutine());
	}

	IEnumerator MIRDataUpdatedCoroutine() {

		// Blocks StartSessionIfReady while the old level is faded out and torn down.
		tearingDown = true;

		FadeOut(false);

		// Teardown waits for a full fade-out so the platform swap is never seen.
		while (fadeState != FadeState.kFadedOut)
			yield return null;

		//Destroy any platforms we've already built
		TeardownLevel();

		tearingDown = false;
		// Made even when no song data is present, so ActivatePlatform and FailCoroutine always
		// have a parent.
		mGeneratedPlatformParent = new GameObject();
		mGeneratedPlatformParent.transform.parent = transform;
		mGeneratedPlatformParent.name = "Active Platforms";
		//Then load new platforms
		if (BeatClock.Instance.GetMIRData() == null)
			yield break;

		FadeIn(false);
		GetComponent<BounceLevel>().BuildLevel();

		UpdateEnabledPlatforms();
	}

	void ResetStreak(object sender, System.EventArgs args) {
		int oldMulti = Multiplier();
		streak = 0;
		int newMulti = Multiplier();
		if (oldMulti != newMulti) {
			UpdateMultiplier();
		}
	}

	void HitPlatform(object sender, BouncePlayer.PlatformEventArgs args) {

		nowBar.Play(nowBarAnim, 0,1f);

	}

	public int Multiplier() {
		// With 5 platforms per step and max 4: streak 0-4 gives 1x, 5-9 gives 2x, 15 and over
		// stays at 4x.
		return Mathf.Min(streak/platformsPerMultiplier + 1, maxMultiplier);
	}
	void UpdateMultiplier() {
		int multi = Multiplier();

		multiplierUI.text = multi+ "x";
		if (multi == 1) {
			multiplierAnimator.Play(multiplierIdleAnim);
		} else if (multi == maxMultiplier) {
			multiplierAnimator.Play(multiplierMaxAnim);
			// Plays on every change that lands on the maximum, including a session start when
			// maxMultiplier is 1.
			audio.PlayOneShot(maxMultiplierSfx);
		} else {
			multiplierAnimator.Play(multiplierIncreaseAnim);
		}
	}

	public int GetMultiplierForPeakState() {
		return multiplierForPeakState;
	}

	void UpdateScore() {
		scoreUI.text = score+"";
		minigame.UpdateCurrentScore(score);
	}

	void Update() {
		if (!introAnimFinished) {
			BeatnikMgr.Instance.currentBeatnik.transform.position =  SceneMgr.Instance.GetCurrentScene().beatnikTrans.position;
		}

		UpdateEnabledPlatforms();
		UpdateTouchClaims();

		BouncePlatformData platform = BouncePlayer.Instance.NextPlatform();

		if (platform != null) {
			switch(platform.rhythmPattern) {
			case PlatformPattern.kEighths:
				halfStars.SetActive(true);
				quarterStars.SetActive(true);
				eighthStars.SetActive(true);
				break;
			case PlatformPattern.kQuarters:
			case PlatformPattern.kKicksAndSnares:
				halfStars.SetActive(true);
				quarterStars.SetActive(true);
				eighthStars.SetActive(false);
				break;
			case PlatformPattern.kHalfs:
				halfStars.SetActive(true);
				quarterStars.SetActive(false);
				eighthStars.SetActive(false);
				break;
			}
		} else {
			halfStars.SetActive(true);
			quarterStars.SetActive(false);
			eighthStars.SetActive(false);
		}

		// ask to give a song, if needed
		if (!introAnimFinished || BouncePlayer.Instance.Falling() || hasFailed) {
			pickASongPuff.SetActive(false);
		} else if (MasterMusicPlayer.Instance && !MasterMusicPlayer.Instance.IsPlaying()) {
			pickASongText.text = TextDataMgr.Instance.GetString("minigame_highfive_need_song");
			pickASongPuff.SetActive(true);
		} else if (BeatClock.Instance.IsMIRInErrorState()) {
			pickASongText.text = TextDataMgr.Instance.GetString("minigame_highfive_need_song");
			pickASongPuff.SetActive(true);
		} else if (BeatClock.Instance && !BeatClock.Instance.HasBeatData()) {
			pickASongText.text = TextDataMgr.Instance.GetString("minigame_highfive_analyzing") + ": " + (int)(BeatClock.Instance.GetMIRProgress()*100) + "%";
			pickASongPuff.SetActive(true);
		} else {
			pickASongPuff.SetActive(false);
		}
	}

	private void UpdateTouchClaims() {
		if (minigame.IsMinigamePaused()) {
			mPlatformTouches.Clear();
			return;
		}

		// No touches this frame means every finger lifted, so all claims are released.
		if (InputFilter.Instance.mOutputTouches.Count == 0) {
			mPlatformTouches.Clear();
			return;
		}
		
		foreach (CustomTouch t in InputFilter.Instance.mOutputTouches) {
			ProcessTouch(t);
		}
	}
	private void ProcessTouch(CustomTouch t) {
		BouncePlatform platform = null;
		bool wasAlreadyTouching = mPlatformTouches.TryGetValue(t.fingerId,out platform);
		
		//If there was a platform in the dictionary under this finger id, pass the input on to it and bail
		if (wasAlreadyTouching) {
			platform.ProcessTouch(t);
			// The claim lasts until the touch ends or is cancelled.
			if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				mPlatformTouches.Remove(t.fingerId);
		}
		else {
			
			Ray cameraRay = Camera.main.ScreenPointToRay(t.position);
			RaycastHit[] hits = Physics.RaycastAll(cameraRay);

			// find nearest platform to us
			BouncePlatform nearestPlatform = null;
			int ahead = 0;
			foreach (RaycastHit hit in hits) {
				// parent of collider is platform
				platform = hit.collider.transform.parent.GetComponent<BouncePlatform>();
				if (!platform) {
					if (hit.collider.transform.parent.parent)
						platform = hit.collider.transform.parent.parent.GetComponent<BouncePlatform>();
				}
				if (!platform)
					continue;

				// don't want to add taps on the UI
				// note we filter this here instead of InputFilter because we want the player to hit the next platform, even if there is some overlapping with the UI
				if (platform.GetHeight() > kMaxHeight)
					continue;

				// The first platform hit is taken unchecked; the rules below only decide whether a
				// later hit replaces it.
				if (nearestPlatform == null) {
					nearestPlatform = platform;
				} else {
					// new platform is already on; bail if too many of those are still ahead of the beat
					if (platform.IsPlatformOn()) {
						// Only already-on platforms still ahead of the beat count toward the
						// limit; returning drops this touch without a claim.
						if (platform.mTime > BeatClock.Instance.GetSongTime())
							if (++ahead >= kMaxPlatformsHitAheadOfBeat)
								return;
					}
					// old platform is already on, accept new platform
					else if (nearestPlatform.IsPlatformOn()) {
						nearestPlatform = platform;
					}
					// both are in future, return platform that has arrived first
					else if (nearestPlatform.mTime > platform.mTime) {
						nearestPlatform = platform;
					}
					// platform is in past
					else {
					}
				}
			}

			if (nearestPlatform) {
				nearestPlatform.ProcessTouch(t);
				// Add throws on a duplicate finger id; the id is absent here because the claimed
				// branch handled it.
				mPlatformTouches.Add(t.fingerId, nearestPlatform);
			}
		}
	}
	
	/// <summary>
	/// Keeps two cursors over the linked platform data, topPlatformBelowCamera and
	/// bottomPlatformAboveCamera, so only platforms between them hold pooled objects. Each cursor
	/// walks from its last position, so per-frame cost follows camera movement, not level length.
	/// </summary>
	void UpdateEnabledPlatforms () {
		if (hasFailed)
			return;

		if (BounceLevel.Instance.mPlatforms == null || BounceLevel.Instance.mPlatforms.Count == 0)
			return;
		
		//Hugely important one time set up of our local variables
		if(topPlatformBelowCamera == null)
		{
			topPlatformBelowCamera = BounceLevel.Instance.mPlatforms[0];
			DeactivatePlatform(topPlatformBelowCamera);
		}
		
		//If the platform below the camera is in fact below the camera, activate new platorms and deactivate those that 
		//are no longer below the camera.
		if(topPlatformBelowCamera.BelowCamera())
		{
			// Moves forward in time, returning every platform that has dropped below the camera to
			// its pool; null means the last platform is below too.
			BouncePlatformData next = topPlatformBelowCamera;
			while(next != null && next.BelowCamera())
			{
				topPlatformBelowCamera = next;
				DeactivatePlatform(next);
				next = next.mNextPlatform;
				if(next == null)
				{
					topPlatformBelowCamera = null;
					break;
				}
			}
		}
		//If this platform is not below the camera, work backwards in the data set (and forward in time) to activate the 
		//platforms until one comes up that is not below the camera.
		else
		{
			BouncePlatformData next = topPlatformBelowCamera;
			while(next != null && !next.BelowCamera())
			{
				ActivatePlatform(next);
				// Moving to earlier platforms while they are back on screen, re-showing them.
				next = topPlatformBelowCamera.mPrevPlatform;
				if(next != null)
					topPlatformBelowCamera = next;
			}
		}
		
		//Again, establish our local vars
		if(bottomPlatformAboveCamera == null)
		{
			// Both cursors start at the same place; the upper one then walks forward to the screen
			// top.
			bottomPlatformAboveCamera = topPlatformBelowCamera;
			if(bottomPlatformAboveCamera == null)
				bottomPlatformAboveCamera = BounceLevel.Instance.mPlatforms[0];
		}
		
		//Deactivate all platforms until we find one that is not above the camera.
		if(bottomPlatformAboveCamera.AboveCamera())
		{
			BouncePlatformData next = bottomPlatformAboveCamera;
			// Moves backward past platforms now above the camera, freeing their objects.
			while (next != null && next.AboveCamera())
			{
				bottomPlatformAboveCamera = next;
				DeactivatePlatform(next);
				next = next.mPrevPlatform;
				if(next == null)
				{
					bottomPlatformAboveCamera = null;
					break;
				}
			}
		}
		//Activate all platforms (in an increasing time sense) until we find one that is above the camera.
		else
		{
			BouncePlatformData next = bottomPlatformAboveCamera;
			while(next != null && !next.AboveCamera())
			{
				ActivatePlatform(next);
				// Moves forward activating platforms until one is above the camera.
				next = bottomPlatformAboveCamera.mNextPlatform;
				bottomPlatformAboveCamera = next;
			}
		}
	}
	
	private void InitializePlatformPools() {
		//Create a gameobject to act as a parent (this is a purely hierarchical move - nothing functional happens here)
		mPoolRoot = new GameObject();
		mPoolRoot.transform.parent = transform;
		mPoolRoot.name = "Pools";
		// Inactive root keeps pooled platforms hidden and without updates until reparented.
		mPoolRoot.SetActive(false);
		
		mPlatformPools = new Dictionary<PlatformType, List<GameObject>>();
		mPlatformPools[PlatformType.kPlatformTap] = CreatePoolOfType(GetPrefabForType(PlatformType.kPlatformTap));
		mPlatformPools[PlatformType.kPlatformSwipeUp] = CreatePoolOfType(GetPrefabForType(PlatformType.kPlatformSwipeUp));
		mPlatformPools[PlatformType.kPlatformSwipeDown] = CreatePoolOfType(GetPrefabForType(PlatformType.kPlatformSwipeDown));
		mPlatformPools[PlatformType.kPlatformSwipeLeft] = CreatePoolOfType(GetPrefabForType(PlatformType.kPlatformSwipeLeft));
		mPlatformPools[PlatformType.kPlatformSwipeRight] = CreatePoolOfType(GetPrefabForType(PlatformType.kPlatformSwipeRight));
	}
	
	private List<GameObject> CreatePoolOfType(GameObject prefab) {
		
		List<GameObject> pool = new List<GameObject>();
		
		for (int i=0; i<kStartingPlatformPoolSize; i++) {
			GameObject platformObject = Instantiate(prefab) as GameObject;
			platformObject.transform.parent = mPoolRoot.transform;
			
			pool.Add (platformObject);
		}
		
		return pool;
	}
	
	private GameObject GetPrefabForType(PlatformType type) {
		switch (type) {
		case PlatformType.kPlatformTap:
			return mTouchablePlatformPrefab;
		case PlatformType.kPlatformSwipeUp:
			return mUpSlidablePlatformPrefab;
		case PlatformType.kPlatformSwipeDown:
			return mDownSlidablePlatformPrefab;
		case PlatformType.kPlatformSwipeLeft:
		// Left and right share one prefab; they differ only by tint in ActivatePlatform.
		case PlatformType.kPlatformSwipeRight:
			return mSlidablePlatformPrefab;
		default:
			BeatniksDebugMgr.LogError("Requested invalid platform type");
			return null;
		}
	}
	
	private void ActivatePlatform(BouncePlatformData data) {
		//Quit if it already has a platform - nothing to do
		if(data.GetAssignedPlatform() != null)
			return;
		
		//Grab an object from the pool
		List<GameObject> pool = mPlatformPools[data.mType];
		
		//Our object to use
		GameObject platformObject;
		
		//Check for the emptierness of the pool
		if( pool.Count > 0)
		{
			//Pool isn't empty so we take out the first object in the pool
			platformObject = pool[0];
			//Remove it from the pool, we're using it!
			pool.RemoveAt(0);
		}
		else
		{
			// An empty pool grows by one new instance, which returns to the pool on deactivation,
			// so the pool only ever grows.
			BeatniksDebugMgr.LogWarning(data.mType + " pool expanded");
			platformObject = Instantiate(GetPrefabForType(data.mType)) as GameObject;
		}
		
		//Grab the platform from the object
		BouncePlatform platform = platformObject.GetComponent<BouncePlatform>();
		//Tell it about its data
		platform.SetPlatformData(data);
		switch(data.mType) {
		case PlatformType.kPlatformTap:
			platform.SetColorTint(tapTint);
			break;
		case PlatformType.kPlatformSwipeDown:
			platform.SetColorTint(downTint);
			break;
		case PlatformType.kPlatformSwipeUp:
			platform.SetColorTint(upTint);
			break;
		case PlatformType.kPlatformSwipeLeft:
			platform.SetColorTint(leftTint);
			break;
		case PlatformType.kPlatformSwipeRight:
			platform.SetColorTint(rightTint);
			break;
		}
		
		//Tell the data about its platform
		data.AssignPlatform(platform);
		
		//Parent it the container node that goes with the track so it all behaves properly
		platformObject.transform.parent = mGeneratedPlatformParent.transform;
	}
	
	private void DeactivatePlatform(BouncePlatformData data) {
		//Quit if it has no platform - nothing to do
		if(data.GetAssignedPlatform() == null)
			return;
		
		// Throws if mType has no pool; only the five types built in InitializePlatformPools exist.
		List<GameObject> pool = mPlatformPools[data.mType];
		
		//Grab and 'unassign' the platform
		BouncePlatform platform = data.GetAssignedPlatform();
		
		//Give the thing back to the pool
		pool.Add(platform.gameObject);
		
		//Unassign the data in the platform so it doesn't have a 
		//platform when it goes back
		data.AssignPlatform(null);
		
		//Parent the platform to the root of the pool structure
		platform.transform.parent = mPoolRoot.transform;
	}
	
	private void TeardownLevel() {
		//Tell the level to kill the data so we're not wasting saved memory
		BounceLevel.Instance.DestroyLevel();
		
		//Check for the container
		if(mGeneratedPlatformParent)
		{
			
			// Returns platforms between the two cursors before the parent is destroyed, so pooled
			// objects are not destroyed with it.
			for(BouncePlatformData next = topPlatformBelowCamera;
			    next != null && next != bottomPlatformAboveCamera;
			    next = next.mNextPlatform) {
				DeactivatePlatform(next);
			}
			
			//Destroy the container. Tada!  We destroyed the level.
			Destroy(mGeneratedPlatformParent);
			mGeneratedPlatformParent = null;
		}
		
		//Reset our platform neighbors this is important!!
		mPlatformTouches.Clear();
		// Both cursors are cleared so UpdateEnabledPlatforms starts again from the first platform
		// of the next level.
		topPlatformBelowCamera = null;
		bottomPlatformAboveCamera = null;
	}

	public void MissedPlatform() {
		// Misses during a fade-out, such as after the last platform, cost no life.
		if (IsFadingOut())
			return;

		missesThisSession++;

		// Lives are switched off from the rightmost icon: with 3 lives the first miss turns off
		// index 2.
		lifeObjects[numLives-missesThisSession].GetComponent<Animator>().Play(lifeOffAnim);
	
		if (missesThisSession >= numLives) {
			Fail();
		}
	}

	void m_OnResultStateChanged (object sender, System.EventArgs e)
	{
		Minigame m = GetComponent<Minigame>();
		if (!m.GetResultScreenActive()) {
			if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPaused)
				MasterMusicPlayer.Instance.Resume();
			
			StartSessionIfReady();
		}
		else if (!hasFailed) {
			BouncePlayer.Instance.Disable(true);
			if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPlaying)
				MasterMusicPlayer.Instance.Pause();
		}
	}

	void Instance_OnPlaybackStateChanged (MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e)
	{
		StartSessionIfReady();
	}

	void m_OnMinigameUnpaused (object sender, System.EventArgs e)
	{
		if (!hasFailed && !minigame.GetResultScreenActive()) {
			bool started = false;
			
			// Outside a session, an unpause may start a new one; otherwise play resumes with a
			// level rebuild.
			if (!minigame.InSession()) {
				started = StartSessionIfReady();
			}
			
			// else if not starting a new session reenable touch etc if needed
			if (!started && BouncePlayer.Instance) {
				BouncePlayer.Instance.Enable ();
				BouncePlayer.Instance.MinigameUnpaused();
				MIRDataUpdated();
			}
		}
	}

	void m_OnMinigamePaused (object sender, System.EventArgs e)
	{
		if (!hasFailed)
			BouncePlayer.Instance.Disable (false);
	}
	
	bool tearingDown;

	bool StartSessionIfReady() {
		Debug.Log ("starting session!");
		Minigame m = GetComponent<Minigame>();

		// Every condition must hold; each event that can change one calls here again.
		if (!m.GetResultScreenActive() && !m.InSession() && 
		    MasterMusicPlayer.Instance.IsPlaying() && BeatClock.Instance.GetMIRData() != null && 
		    introAnimFinished && !m.IsMinigamePaused() && !tearingDown) {

			Debug.Log ("actually starting session!");
			multiplierUI.transform.parent.gameObject.SetActive(true);
			scoreUI.gameObject.SetActive(true);
			lifeRoot.gameObject.SetActive(true);

			// Session state resets after MIRDataUpdated begins, but the rebuild waits on the fade,
			// so the reset is done before platforms return.
			hasFailed = false;
			BouncePlayer.Instance.Enable();
			failStateAnimator.Play(failStateOffAnim);
			
			m.StartSession ();
			
			MIRDataUpdated();
			
			missesThisSession = 0;
			score = 0;
			streak = 0;
			mPlatformTouches.Clear();
			UpdateScore();
			UpdateMultiplier();
			
			for (int i=0;i<numLives;i++) {
				lifeObjects [i].GetComponent<Animator> ().Play (lifeOnAnim);
			}
			return true;
		}
		return false;
	}

	void Instance_OnMIRDataUpdated (object sender, System.EventArgs e)
	{


		// if we started session, then don't need to reshuffle either!
		if (!StartSessionIfReady() && minigame.InSession()) {
			MIRDataUpdated();
		}
	}

	public void IntroAnimFinished() {
		introAnimFinished = true;
		BouncePlayer.Instance.Enable();
		StartSessionIfReady();
	}

	public void OpenMusicPlayer() {
		HUDMgr.Instance.OpenMusicPlayer();
		HUDMgr.Instance.PlayClickOn();
	}

	void Fail() {
		StartCoroutine(FailCoroutine());
	}

	IEnumerator FailCoroutine() {
		hasFailed = true;

		float time = 0;
		// For one second the platforms slide up 10 units per second before the level is torn down.
		while (time < 1f) {
			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
			mGeneratedPlatformParent.transform.localPosition = new Vector3(0,10 * time, 0);
		}
		// Position reset so the next level's parent starts at the origin.
		mGeneratedPlatformParent.transform.localPosition = new Vector3(0,0, 0);
		TeardownLevel();

		BouncePlayer.Instance.Disable(true);
		failStateAnimator.Play(failStatePlayAnim);
		yield return new WaitForSeconds(2f);
		
		GetComponent<Minigame>().EndSession();
	}

	public bool HasFailed() {
		return hasFailed;
	}

	enum FadeState {
		kUndefined,
		kFadingIn,
		kFadedIn,
		kFadingOut,
		kFadedOut
	}
	FadeState fadeState;

	void FadeOut(bool instant = false) {
		StartCoroutine(FadeOutCoroutine(instant));
	}
	void FadeIn(bool instant = false) {
		StartCoroutine(FadeInCoroutine(instant));
	}

	/// <summary>
	/// Skips if already out or going out; waits for a fade-in to finish so the two never set the
	/// alpha together.
	/// </summary>
	IEnumerator FadeOutCoroutine(bool instant) {
		if (fadeState == FadeState.kFadedOut || fadeState == FadeState.kFadingOut)
			yield break;

		while (fadeState == FadeState.kFadingIn)
			yield return null;
		
		fadeState = FadeState.kFadingOut;
		float t = 0;
		fadeOut.enabled = true;
		if (!instant) {
			while (t < fadeTime) {
				fadeOut.color = new Color(1,1,1, t/fadeTime);
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
			}
		}

		fadeOut.color = new Color(1,1,1, 1);
		fadeState = FadeState.kFadedOut;
	}

	IEnumerator FadeInCoroutine(bool instant) {
		if (fadeState == FadeState.kFadedIn || fadeState == FadeState.kFadingIn)
			yield break;

		while (fadeState == FadeState.kFadingOut)
			yield return null;
		
		
		fadeState = FadeState.kFadingIn;
		float t = 0;
		if (!instant) {
			while (t < fadeTime) {
				fadeOut.color = new Color(1,1,1, 1-t/fadeTime);
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
			}
		}

		fadeOut.enabled = false;
		fadeState = FadeState.kFadedIn;
	}

	public void LastPlatformReached() {
		FadeOut(false);
	}
	public bool IsFadingOut() {
		// Counts the faded-out state too, so misses stay ignored until a fade-in starts.
		return fadeState == FadeState.kFadingOut || fadeState == FadeState.kFadedOut;
	}

}
