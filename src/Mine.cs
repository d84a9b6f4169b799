/*
 * Runs a timed mining session. Start spends the day's attempt or sends the player back to the
 * entrance, reads tuning from the "mine" data, shows a random subset of rocks per group, creates
 * the timer and ore counter and places the miner. Update drains the timer, using a music bonus
 * pool first while music plays, fires countdown cues and starts the outro at zero. While time
 * remains, leaving by scene switch asks for confirmation.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
	MineDestructible	currentTarget;

	public static Mine	Instance	{ get; private set; }

	public MineBeatnik	mineBeatnik;

	public GameObject	rewardPrefab;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;

		if (SceneMgr.Instance)
			SceneMgr.Instance.OnSceneAboutToSwitch -= Instance_OnSceneAboutToSwitch;
	}

	public MineGraph		graph;

	const string		kTimerUnlockName	= "mine_time_limit";
	const string		kTutorialName		= "mine_tutorial";

	[System.Serializable]
	public class RockGroup
	{
		public GameObject[]	rocks;
	}

	public GameObject		tutorialRock;
	public RockGroup[]		rockGroups;

	float					maxTime;
	float					maxMusicTime;
	public float			timeRemaining;
	public float			musicTimeBonusRemaining;

	public void	SetCurrentTarget(MineDestructible target)
	{
		// Once the outro starts, targets are ignored so the miner stays stopped.
		if (inOutro)
			return;

		currentTarget = target;
		mineBeatnik.TargetUpdated(target);
	}

	public MineDestructible GetCurrentTarget()
	{
		return currentTarget;
	}

	public bool IsBeatnikAtTarget()
	{
		return mineBeatnik.IsBeatnikMining();
	}

	bool		confirmingQuit = false;

	public bool inOutro;

	public AudioClip	startSfx;
	public AudioClip	endSfx;
	public AudioClip	countDownSfx;

	public GameObject timerPrefab;
	MineTimer		timer;

	public GameObject		mineOreCountPrefab;
	public MineOreCounter	mineOreCount;

	public GameObject		countDownPrefab;

	void Start()
	{
		// A second visit the same day needs a paid secondary attempt; otherwise it returns to the
		// entrance.
		if (MiningMgr.Instance.HasMinedToday() && !MiningMgr.Instance.HasPaidForSecondaryMineAttempt())
		{
			SceneMgr.Instance.GoToScene("mine_entrance");
			return;
		}

		if (MiningMgr.Instance.HasMinedToday())
			MiningMgr.Instance.UseDailyMineSecondaryAttempt();
		else
			MiningMgr.Instance.UseDailyMineAttempt();

		DataArray mineData = DataMgr.Instance.GetFileArray("mine");
		timeRemaining = mineData.GetTaggedFloat("time_limit");
		musicTimeBonusRemaining = mineData.GetTaggedFloat("music_time_bonus");
		maxTime = timeRemaining;
		maxMusicTime = musicTimeBonusRemaining;
		audioCountDown = mineData.GetTaggedInt("audio_count_down");
		visualCountDown = mineData.GetTaggedInt("visual_count_down");
		int minRocks = mineData.GetTaggedInt("min_rocks_per_group");
		int maxRocks = mineData.GetTaggedInt("max_rocks_per_group");

		foreach (RockGroup group in rockGroups)
		{
			// Integer Random.Range excludes its upper bound, hence maxRocks + 1; with min 2, max 4
			// and three rocks, a roll of 4 is clamped to 3.
			int rocksToShow = Mathf.Clamp(Random.Range(minRocks, maxRocks + 1), 0, group.rocks.Length);
			GameObject[] chosenRocks = Utl.PickN(group.rocks, rocksToShow);

			foreach (GameObject rock in group.rocks)
				rock.SetActive(false);

			foreach (GameObject rock in chosenRocks)
			{
				rock.SetActive(true);
				rock.GetComponent<MineDestructible>().DeterminePositionOnGraph(graph);
			}
		}

		if (IsInTutorial())
		{
			tutorialRock.SetActive(true);
			tutorialRock.GetComponent<MineDestructible>().DeterminePositionOnGraph(graph);
		}

		timer = HUDMgr.Instance.CreateSceneUI(timerPrefab).GetComponent<MineTimer>();

		// Update shows the timer again once the unlock holds.
		if (!HasTimeLimit())
			timer.gameObject.SetActive(false);

		mineBeatnik.Place(graph.edges[7], 0.5f);

		mineOreCount = HUDMgr.Instance.CreateSceneUI(mineOreCountPrefab).GetComponent<MineOreCounter>();

		audio.PlayOneShot(startSfx);

		SceneMgr.Instance.OnSceneAboutToSwitch += Instance_OnSceneAboutToSwitch;

		Analytics.Instance.PostEvent("visited_mine", null);
	}

	void Instance_OnSceneAboutToSwitch(object sender, SceneMgr.SceneAboutToSwitchArgs args)
	{
		// The confirm button calls GoToScene before clearing this flag, so its own switch is not
		// intercepted again.
		if (confirmingQuit)
			return;

		if (args.GetScene() == "apartment")
			return;

		if (timeRemaining > 0)
		{
			// Cancels the switch and pauses time; each of the three dialog callbacks removes the
			// pauser.
			args.Cancel();
			confirmingQuit = true;
			GenericDialogUI dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.positiveChoicePrefab).GetComponent<GenericDialogUI>();
			TimeMgr.Instance.AddPauser(this);
			dialog.ConfigureLeftButton(true, TextDataMgr.Instance.GetString("minigame_quit_no"), () =>
			{
				TimeMgr.Instance.RemovePauser(this);
				confirmingQuit = false;
			});
			dialog.ConfigureRightButton(true, TextDataMgr.Instance.GetString("minigame_quit_yes"), () =>
			{
				TimeMgr.Instance.RemovePauser(this);
				SceneMgr.Instance.GoToScene(args.GetScene());
				confirmingQuit = false;
			});
			dialog.SetCloseCallback(() =>
			{
				TimeMgr.Instance.RemovePauser(this);
				confirmingQuit = false;
			});
			dialog.SetDescriptionString(TextDataMgr.Instance.GetString("mine_leave_early_desc"));
			dialog.SetTitleToken("mine_leave_early_title");
		}
	}

	bool HasTimeLimit()
	{
		return UnlockMgr.Instance.GetData(kTimerUnlockName).GetUnlocked();
	}

	public bool IsInTutorial()
	{
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kTutorialName, false);	
	}

	int audioCountDown;
	int visualCountDown;

	void Update()
	{
		if (!HasTimeLimit())
			return;

		timer.gameObject.SetActive(true);
		int prev = Mathf.CeilToInt (timeRemaining);

		if (MasterMusicPlayer.Instance.IsPlaying())
			timer.MusicOn();
		else
			timer.MusicOff();

		// While music plays the bonus drains instead of the main time; overshoot comes off the
		// main time, e.g. bonus 0.01 and delta 0.03 leave -0.02 and take 0.02 from the main time.
		if (MasterMusicPlayer.Instance.IsPlaying() && musicTimeBonusRemaining > 0)
		{
			musicTimeBonusRemaining -= Time.deltaTime;

			if (musicTimeBonusRemaining < 0)
				timeRemaining += musicTimeBonusRemaining;
		}
		else
		{
			timeRemaining -= Time.deltaTime;
		}

		timer.SetMainTime (timeRemaining, maxTime);
		timer.SetAuxTime(musicTimeBonusRemaining, maxMusicTime);

		int curr = Mathf.CeilToInt (timeRemaining);
		// Cues fire when the rounded-up second changes: with audioCountDown 3 the sound plays at
		// 3, 2 and 1; the visual count also shows 0.
		if (prev != curr)
		{
			if (curr < audioCountDown + 1 && curr > 0)
				audio.PlayOneShot(countDownSfx);

			if (curr < visualCountDown + 1 && curr >= 0)
			{
				GameObject countDown = HUDMgr.Instance.CreateSceneUI(countDownPrefab);
				countDown.GetComponentInChildren<UILabel>().text = curr.ToString();
			}
		}

		if (timeRemaining <= 0 && !inOutro)
		{
			// Called before inOutro is set, since SetCurrentTarget ignores calls once the outro
			// has begun.
			SetCurrentTarget(null);
			mineBeatnik.Stop();
			inOutro = true;

			audio.PlayOneShot(endSfx);
		}

		// Leaves about two seconds after time runs out; the switch is no longer intercepted
		// because no time remains.
		if (timeRemaining < -2)
		{
			SceneMgr.Instance.GoToScene("mine_entrance");
		}
	}

}
