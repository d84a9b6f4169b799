/*
 * Runs one body-part evolution round as a ladder game. Each row ends in a tile holding a candidate
 * part, random junctions link neighbouring rows, and a spark launched on one row crosses every
 * junction it meets until it leaves on the row whose tile gives the new part. Start fills the
 * tiles and either lays junctions for a free test launch or opens the preview when the test is
 * spent. LaunchSpark builds the path, UpdateSpark animates it and SparkArrived handles the result,
 * which waits in save data until FinishEvolution commits it or TryAgain pays to reopen the board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EvolutionMachine : MonoBehaviour {
	/// <summary>
	/// Save-data keys for the pending confirmation and its part, so a result still awaiting Finish
	/// or Try Again is restored by Start after the scene reloads.
	/// </summary>
	private const string confirmingKey = "evo_mach_conf";
	private const string partKey = "evo_mach_part";

	public EvolutionMachineRow[] rows;
	public GameObject junctionPrefab;
	public GameObject spark;
	GameObject sparkInstance;
	TrailRenderer trail;
	public float sparkSpeed;
	/// <summary>
	/// Waypoints built by LaunchSpark: the start of the launch row, two points per junction
	/// crossed, and the end of the final row.
	/// </summary>
	List<Vector3> sparkPath;
	
	[ScriptButton("Add junctions", "AddJunctionsButton")]
	public int addJunctionsBtn;
	
	[ScriptButton("Launch Spark", "LaunchSparkButton")]
	public int launchSparkBtn;

	public event DefaultHandler OnSparkLaunched;
	public event DefaultHandler OnSparkJunction;
	public event DefaultHandler OnSparkArrived;
	public event DefaultHandler MachineOpen;
	
	public enum State {
		kReadyToEvolve,
		kOpening,
		kOpen,
		kClosing,
		kLaunched,
		kComplete
	};
	
	public float openTime;
	
	public EvolutionMachineEvolveButton evolveButton;
	public EvolutionMachineRow sparkFinishRow;
	public float timeRemaining;
	public GameObject timer;
	public GameObject timerBackground;

	public Minigame minigame;
	
	public Transform bbSpawnPoint;
	public Animator previewAnimator;
	public Transform previewBeatnikLocation;
	Beatnik previewBeatnik;
	public GameObject finishButton;
	public GameObject retryButton;
	public TextMesh retryCostLabel;

	public void AddJunctionsButton(string propPath) {
		AddJunctions(9);
	}

	public void LaunchSparkButton(string propPath) {
		LaunchSpark(Random.Range(0, rows.Length));
	}

	/// <summary>
	/// Backed by save data rather than a field, reading false and dropping writes when no SaveData
	/// exists; while true, scene switches are cancelled and Start restores the Finish/Try Again
	/// state.
	/// </summary>
	private bool isConfirmingPart {
		get {
			if (SaveData.Instance == null) {
				return false;
			}
			return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(confirmingKey, false);
		}
		set {
			if (SaveData.Instance == null) {
				return;
			}
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue(confirmingKey, value);

		}
	}

	/// <summary>
	/// Part name the spark landed on, kept for FinishEvolution; empty when unset or when SaveData
	/// is missing.
	/// </summary>
	private string newPart {
		get {
			if (SaveData.Instance == null) {
				return string.Empty;
			}
			return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(partKey, string.Empty);
		}
		set {
			if (SaveData.Instance == null) {
				return;
			}
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue(partKey, value);
		}
	}

	public AudioClip[] sparkClips;
	public AudioSource sparkSfx;
	/// <summary>
	/// One source per clip, all played together with only one audible; index 0 is the inspector
	/// source itself.
	/// </summary>
	List<AudioSource> sparkSfxs;
	
	public AudioSource screenSfx;
	
	State state;
	BeatnikParts currentPart;
	string currentPartString;

	int numPipes;
	int retryCost = 1;

	bool inTutorial;
	bool tutorialRetryPopup;
	PopupText testEvoDonePopup;

	// Use this for initialization
	void Start () {
		// Stays off for the whole visit; only FinishEvolution turns it back on.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("petcare_critical_enabled", false);

		sparkSfxs = new List<AudioSource>();
		
		if (sparkClips.Length > 0) {
			sparkSfxs.Add(sparkSfx);
			// Each extra clip gets a cloned source started silent, so UpdateSpark can change the
			// audible clip by volume alone.
			for (int i = 1; i < sparkClips.Length; ++i) {
				GameObject go = Instantiate(sparkSfx.gameObject) as GameObject;
				sparkSfxs.Add(go.GetComponent<AudioSource>());
				sparkSfxs[i].clip = sparkClips[i];
				sparkSfxs[i].volume = 0;
			}
			sparkSfx.clip = sparkClips[0];
		}

		if (SaveData.Instance) {
			inTutorial = !SaveData.Instance.GetPrivateData().GetLocalData().GetValue("evo_machine_normal", false);
			tutorialRetryPopup = SaveData.Instance.GetPrivateData().GetLocalData().GetValue("evo_tutorial_try_again", false);
			SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged += EvolutionMachine_OnProfileBoolChanged;
		}

		if (SceneMgr.Instance) {
			SceneMgr.Instance.OnSceneAboutToSwitch += Instance_OnSceneAboutToSwitch;
		}

		for (int i = 0; i < rows.Length; ++i) {
			rows[i].index = i;
			rows[i].machine = this;
			rows[i].tile.machine = this;
		}
		
		timer.SetActive(false);
		timerBackground.SetActive(false);
		
		currentPart = EvolutionMgr.Instance.GetActiveBeatnikPendingEvolution();
		numPipes = EvolutionMgr.Instance.GetNumPipes(currentPart);
		try {
			// Any failure in the chained lookup falls back to an empty name, which only feeds the
			// retry analytics event.
			currentPartString = TextDataMgr.Instance ? TextDataMgr.Instance.GetString(DataMgr.Instance.GetFileArray("body_config").GetArrayWithTag("part_data").GetArrayWithTag((int)currentPart).GetTaggedString("name_token")) : string.Empty;
		}
		catch {
			currentPartString = string.Empty;
		}

		DataArray partDataArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("part_data");
		string defaultPart = string.Empty;
		// Node 0 of part_data is skipped, and if several nodes match the current part the last one
		// wins.
		for(int i = 1; i < partDataArr.GetNumNodes(); i++)
		{
			DataArray node = partDataArr.GetArray(i);
			BeatnikParts nodeType = (BeatnikParts)node.GetInt(0);
			if(nodeType == currentPart)
			{
				defaultPart = node.GetTaggedString("default", string.Empty);
			}
		}

		string[] avaliableParts = BeatnikDataMgr.Instance.GetCompatibleParts(currentPart, BeatnikMgr.Instance.currentBeatnik.builder.GetPart(BeatnikParts.kBody));

		// index walks the compatible parts while i walks the rows, skipping the default part so it
		// is never offered. Example: parts [a, def, b, c] and three rows give a, b, c; rows left
		// once the list runs out get no part name here.
		int index = 0;
		for(int i = 0; i < rows.Length; i++)
		{
			// Once the free test spark has arrived, row buttons stay off and tiles become
			// clickable for previewing parts; before that only the buttons respond.
			if(SaveData.Instance.GetPrivateData().GetLocalData().GetValue("test_spark_arrived", false))
			{
				rows[i].button.GetComponent<DisableButtonInWorld>().ButtonDisable();
				rows[i].button.collider.enabled = false;
				rows[i].tile.collider.enabled = true;
			}
			else
			{
				rows[i].button.GetComponent<DisableButtonInWorld>().ButtonEnable();
				rows[i].button.collider.enabled = true;
				rows[i].tile.collider.enabled = false;
			}
			
			rows[i].tile.partType = currentPart;
			if(index < avaliableParts.Length)
			{
				if(avaliableParts[index] == defaultPart)
				{
					index++;
				}
				if(index < avaliableParts.Length)
				{
					rows[i].tile.partName = avaliableParts[index];
					if (currentPart == BeatnikParts.kHeadSide) {
						rows[i].tile.GenerateHeadsideIcon();
					}
					else {
						rows[i].tile.GenerateIcon();
					}
				}
			}
			index++;
		}

		MakePreviewBeatnik();

		// A spent test goes straight to the preview screen; otherwise junctions are laid for the
		// test launch and the evolve button stays hidden.
		if(SaveData.Instance.GetPrivateData().GetLocalData().GetValue("test_spark_arrived", false))
		{
			StartCoroutine("OpenPreviewAnimation");
		}
		else
		{
			AddJunctions(numPipes);
			evolveButton.gameObject.SetActive(false);
		}

		retryCost = EvolutionMgr.Instance.GetTotalSkipCostForPart(currentPart);

		// Resumes an unconfirmed result: the preview shows the stored part, Finish/Try Again
		// return and every row and tile stops taking input.
		if (isConfirmingPart) {
			previewBeatnik.builder.SetPart(currentPart, newPart);
			CreateTryAgainPopup();
			for (int i = 0; i < rows.Length; ++i) {
				rows[i].button.collider.enabled = false;
				rows[i].tile.collider.enabled = false;
			}
		}
	}


	/// <summary>
	/// The preview beatnik is shown only after the unfold clip reaches its end; the short wait lets
	/// the animator enter the new state before its normalizedTime is polled.
	/// </summary>
	IEnumerator OpenPreviewAnimation() {
		previewAnimator.gameObject.SetActive(true);
		
		previewAnimator.Play("preview_unfold");
		screenSfx.Play();
		yield return new WaitForSeconds(0.05f);
		while(previewAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
		{
			yield return 0;
		}
		previewBeatnik.gameObject.SetActive(true);
	}

	/// <summary>
	/// FinishEvolution clears the flag before its own scene change, so only other switches are
	/// blocked.
	/// </summary>
	void Instance_OnSceneAboutToSwitch(object sender, SceneMgr.SceneAboutToSwitchArgs args) {
		if (isConfirmingPart) {
			args.Cancel();
		}
	}

	/// <summary>
	/// The list includes the inspector source at index 0, so its GameObject is destroyed too.
	/// </summary>
	void OnDestroy() {
		if (SaveData.Instance) {
			SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged -= EvolutionMachine_OnProfileBoolChanged;
		}
		if (SceneMgr.Instance) {
			SceneMgr.Instance.OnSceneAboutToSwitch -= Instance_OnSceneAboutToSwitch;
		}
		foreach (AudioSource sfx in sparkSfxs) {
			if (sfx) {
				Destroy(sfx.gameObject);
			}
		}
		sparkSfxs.Clear();
	}

	/// <summary>
	/// Rereads both flags on any profile bool change and acts only on transitions: leaving the
	/// tutorial re-covers the board, and the retry flag turning on shows Finish/Try Again.
	/// </summary>
	void EvolutionMachine_OnProfileBoolChanged(string obj) {
		bool lastTutorial = inTutorial;
		bool lastRetry = tutorialRetryPopup;
		inTutorial = !SaveData.Instance.GetPrivateData().GetLocalData().GetValue("evo_machine_normal", false);
		if (!inTutorial && lastTutorial) {
			TutorialCover();
		}
		tutorialRetryPopup = SaveData.Instance.GetPrivateData().GetLocalData().GetValue("evo_tutorial_try_again", false);
		if (!lastRetry && tutorialRetryPopup) {
			CreateTryAgainPopup();
		}
	}

	/// <summary>
	/// Builds a hidden, mute copy of the current beatnik without accessories or animation
	/// controller, parented to the machine, for showing candidate parts.
	/// </summary>
	void MakePreviewBeatnik() {
		BeatnikPublicData oldData = new BeatnikPublicData(BeatnikMgr.Instance.currentBeatnik.GetPublicData());
		oldData.ClearAccessories();

		previewBeatnik = BeatnikMgr.Instance.CreateNewBeatnikWithPublicData(oldData);
		previewBeatnik.transform.position = previewBeatnikLocation.position;
		previewBeatnik.transform.localScale = previewBeatnikLocation.localScale;
		previewBeatnik.transform.parent = transform;
		previewBeatnik.GetBrain().SetPersonality(BeatnikMgr.Instance.currentBeatnik.GetBrain().GetPersonality());
		previewBeatnik.GetComponent<BeatnikConversation>().isAbleToSpeak = false;

		Destroy(previewBeatnik.animationController);

		previewBeatnik.gameObject.SetActive(false);
	}

	public void ClearJunctions() {
		for (int r = 0; r < rows.Length; r++) {
			rows[r].ClearJunctions();
		}
	}
	
	/// <summary>
	/// Junction c joins rows c and c+1, so there are rows.Length-1 gaps and at least two rows are
	/// needed. Gaps are taken cyclically from a random start, so they are used as evenly as
	/// possible, then shuffled; e.g. 6 rows, start 3 and 7 junctions give gaps 3,4,0,1,2,3,4.
	/// </summary>
	public void AddJunctions(int numJunctions) {
		ClearJunctions();

		if(numJunctions == 0) return;

		int[] randomColumns = new int[numJunctions];
		int random = Random.Range(0,rows.Length-1);
		for(int i = 0; i < numJunctions; i++)
		{
			randomColumns[i] = (i+random)%(rows.Length-1);
		}
		
		Utl.Reshuffle(randomColumns);
		
		for (int n = 0; n < numJunctions; n++) {
			int constant = randomColumns[n];
		
			GameObject jGO = Instantiate(junctionPrefab) as GameObject;
			jGO.transform.parent = rows[constant].transform;
			EvolutionMachineJunction j = jGO.GetComponent<EvolutionMachineJunction>();
			// Parameters (n+1)/(numJunctions+1) are evenly spaced, distinct and strictly inside
			// 0..1 (1/8 to 7/8 for 7 junctions), so junctions along a row have a definite order.
			j.Connect(rows[constant], rows[constant+1], (n + 1f) / (numJunctions + 1));
		}
	}

	void LaunchSpark(int row) {
		foreach (EvolutionMachineRow r in rows) {
			r.button.collider.enabled = false;
		}

		Analytics.Instance.PostEvent("evolution_attempted", null);
		
		timer.SetActive(false);
		timerBackground.SetActive(false);
		
		sparkPath = new List<Vector3>();
		
		EvolutionMachineRow tR = rows[row];
		sparkPath.Add(tR.GetPointAtParameter(0));
		EvolutionMachineRow finalRow = tR;
		EvolutionMachineJunction nJ = null;
		while(true) {
			nJ = finalRow.GetNextJunction(nJ);
			if (!nJ) break;
			sparkPath.Add(finalRow.GetPointAtParameter(nJ.parameter));
			finalRow = nJ.GetOppositeRow(finalRow);
			sparkPath.Add(finalRow.GetPointAtParameter(nJ.parameter));
		}
		sparkPath.Add(finalRow.GetPointAtParameter(1));

		sparkFinishRow = finalRow;
		
		// Stops a running countdown so it cannot launch a second spark when it expires.
		StopCoroutine("UncoverCoroutine");
		
		StartCoroutine(UpdateSpark());

		if (OnSparkLaunched != null) {
			OnSparkLaunched(this, null);
		}
	}
	
	/// <summary>
	/// Moves the spark at sparkSpeed units per second toward each waypoint in turn, then calls
	/// SparkArrived. Every waypoint reached raises OnSparkJunction, so crossing k junctions raises
	/// it 2k+1 times.
	/// </summary>
	IEnumerator UpdateSpark() {
		int audibleClip = 0;

		// All sources keep playing together; only the volume decides which one is heard, so the
		// clips stay in step.
		if (sparkSfxs.Count > 0) {
			foreach (AudioSource sfx in sparkSfxs) {
				sfx.Play();
				sfx.volume = 0;
			}
			audibleClip = Random.Range(0, sparkSfxs.Count);
			sparkSfxs[audibleClip].volume = 1;
		}

		float distanceTravelled = 0f;
		sparkInstance = Instantiate(spark, sparkPath[0], Quaternion.identity) as GameObject;
		sparkInstance.transform.parent = transform;
		trail = sparkInstance.GetComponentInChildren<TrailRenderer>();
		
		int currentIdx = 0;
		while(currentIdx < sparkPath.Count - 1) {
			yield return new WaitForEndOfFrame();

			sparkInstance.SetActive(true);
			
			float deltaPos = sparkSpeed * Time.deltaTime;
			distanceTravelled += deltaPos;
			trail.material.SetFloat("_totalLength", distanceTravelled);

			Vector3 newPos;
			bool reached = Utl.MoveToPosition(sparkInstance.transform.position, sparkPath[currentIdx + 1], deltaPos, out newPos);
			sparkInstance.transform.position = newPos;
			
			if (reached) {
				currentIdx += 1;

				if (sparkClips.Length > 0) {
					int prevAudibleClip = audibleClip;
					// A different clip is picked at each waypoint when more than one exists; with
					// a single source the loop is skipped.
					while (audibleClip == prevAudibleClip && sparkSfxs.Count > 1) {
						audibleClip = Random.Range(0, sparkSfxs.Count);
					}
					for (int i = 0; i < sparkSfxs.Count; ++i) {
						sparkSfxs[i].volume = 0;
					}
					sparkSfxs[audibleClip].volume = 1;
				}
			
				if (OnSparkJunction != null) {
					OnSparkJunction(this, null);
				}
			}
		}

		if (sparkSfxs.Count > 0) {
			foreach (AudioSource sfx in sparkSfxs) {
				sfx.Stop();
			}
		}
		
		SparkArrived();
	}
	
	public void RowDeployed(EvolutionMachineRow row) {
		LaunchSpark(row.index);
	}
	
	// called from evolve button's OnConfirm
	public void ReadyToEvolveHit() {
		// Starting the coroutine by name lets LaunchSpark stop it by the same name when a row is
		// tapped before time runs out.
		BeatniksDebugMgr.Log("HIT", 0);
		HUDMgr.Instance.PlayClickOn();

		// initiate and execute uncovering
		StartCoroutine("UncoverCoroutine");
	}
	
	// after receiving a hit while we're Ready to Evolve, we demand the evolution
	IEnumerator UncoverCoroutine() {
		// Reopens the board for a paid attempt: hides the preview, re-enables row buttons, lays
		// fresh junctions and counts down openTime seconds. If time runs out, it raises
		// MachineOpen, launches from a random row and shows the out-of-time popup.
		StopCoroutine("OpenPreviewAnimation");
		previewAnimator.Play("preview_hide");
		screenSfx.Play();
		evolveButton.gameObject.SetActive(false);
		previewBeatnik.gameObject.SetActive(false);
		
		for(int i = 0; i < rows.Length; i++)
		{
			rows[i].button.GetComponent<DisableButtonInWorld>().ButtonEnable();
			rows[i].button.collider.enabled = true;
			rows[i].tile.collider.enabled = false;
			rows[i].tile.Selected(false);
		}

		AddJunctions(numPipes);

		timeRemaining = openTime;
		TextMesh timerdisplay = timer.GetComponent<TextMesh>();
		timer.SetActive(true);
		timerBackground.SetActive(true);
		while(timeRemaining > 0) {
			yield return new WaitForEndOfFrame();
			timeRemaining -= Time.deltaTime;
			timerdisplay.text = timeRemaining.ToString("0");
		}
		timeRemaining = 0;

		timer.SetActive(false);
		timerBackground.SetActive(false);

		if (MachineOpen != null) {
			MachineOpen(this, null);
		}
		
		LaunchSpark(Random.Range(0,rows.Length));
		
		PopupMgr.Instance.CreatePopup("evolution_out_of_time");
	}

	/// <summary>
	/// Runs when the tutorial ends: removes the spark and lets every row button be tapped again.
	/// </summary>
	void TutorialCover() {
		Destroy(sparkInstance);
		for (int i = 0; i < rows.Length; ++i) {
			rows[i].button.ClearClickEffect();
			rows[i].button.collider.enabled = true;
		}
	}

	void SparkArrived()
	{
		// Only the first arrival in a save takes this branch, since the flag persists: the free
		// test highlights the landing tile and shows a popup but sets no part.
		if(!SaveData.Instance.GetPrivateData().GetLocalData().GetValue("test_spark_arrived", false)) {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("test_spark_arrived", true);
	
			sparkFinishRow.tile.Selected(true);
			sparkFinishRow.tile.SetStarburst(true);
			CreateGoBackPopup();
			evolveButton.gameObject.SetActive(false);
		} else {
			// Real attempt: EvolutionSpotlight's static fields get the old and new parts, and
			// newPart is saved so the result survives a reload until confirmed.
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_real_try", true);

			EvolutionSpotlight.partType = currentPart;
			EvolutionSpotlight.oldPart = BeatnikMgr.Instance.currentBeatnik.builder.GetRawPart(currentPart);
			newPart = sparkFinishRow.tile.partName;
			
			StartCoroutine("OpenPreviewAnimation");
			if (OnSparkArrived != null) {
				OnSparkArrived(this, null);
			}
			// The preview beatnik appears only once the unfold ends, so it already wears the new
			// part.
			previewBeatnik.builder.SetPart(currentPart, newPart);
			sparkFinishRow.tile.Selected(true);
			sparkFinishRow.tile.SetStarburst(true);
			CreateTryAgainPopup();
		}
	}

	/// <summary>
	/// Sets the persisted flag that blocks scene switches and shows Finish and Try Again with the
	/// current retry price.
	/// </summary>
	void CreateTryAgainPopup() {
		isConfirmingPart = true;
		finishButton.SetActive(true);
		retryButton.SetActive(true);
		evolveButton.gameObject.SetActive(false);
		retryCostLabel.text = retryCost.ToString();
	}

	void CreateGoBackPopup() {
		testEvoDonePopup = PopupMgr.Instance.CreatePopup("test_spark_arrived") as PopupText;
		testEvoDonePopup.OnDismissed += testEvoDonePopup_OnDismissed;
	}

	/// <summary>
	/// Pays retryCost to discard the pending result; tiles become clickable for previewing while
	/// row buttons stay off until UncoverCoroutine. Without enough currency only the need-money
	/// dialog appears, so the result stays pending.
	/// </summary>
	public void TryAgain() {
		if (InventoryMgr.Instance.GetPremiumCurrency() >= retryCost) {
			isConfirmingPart = false;
			InventoryMgr.Instance.SpendPremiumCurrency(retryCost);
			EvolutionMgr.Instance.SetActiveBeatnikHasPaid();
			PopupMgr.Instance.RestorePanelOrder();
			evolveButton.gameObject.SetActive(true);
			finishButton.SetActive(false);
			retryButton.SetActive(false);
			Destroy(sparkInstance);
			if (sparkFinishRow && sparkFinishRow.tile) {
				sparkFinishRow.tile.Selected(false);
				sparkFinishRow.tile.SetStarburst(false);
			}
			for(int i = 0; i < rows.Length; i++) {
				rows[i].button.ClearClickEffect();
				rows[i].button.GetComponent<DisableButtonInWorld>().ButtonDisable();
				rows[i].tile.collider.enabled = true;
			}

			if (inTutorial) {
				SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_player_retried", true);
			}

			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["evolution"] = currentPartString;
			dict["outflow"]   = 1;
			Analytics.Instance.PostEvent("evolution_redo", dict);


		} else {
			BeatniksDebugMgr.Log("Tried to skip but couldn't afford", 0);
			
			PopupMgr.Instance.PushPanelBack();
			PopupMgr.Instance.CreateNeedMoneyDialog();
		}
	}

	public void FinishEvolution() {
		// Must be cleared before GoToScene, or Instance_OnSceneAboutToSwitch would cancel the
		// switch.
		isConfirmingPart = false;
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("petcare_critical_enabled", true);
		BeatnikMgr.Instance.currentBeatnik.GetBuilder().SetPart(currentPart, newPart);
		BeatnikMgr.Instance.currentBeatnik.TakeSnapshot(currentPart);
		EvolutionMgr.Instance.CompleteActiveBeatnikEvolution(currentPart);
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("first_evo_done", true);

		int numEvos = SaveData.Instance.GetPrivateData().GetLocalData().GetValue("number_evolutions", 0);
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("number_evolutions", numEvos + 1);
		
		SceneMgr.Instance.GoToScene("evolution_spotlight");
		
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["part_type"] = BeatnikDataMgr.Instance.partTags[currentPart];
		dict["part"] = newPart;
		Analytics.Instance.PostEvent("evolution_complete", dict);

		PopupMgr.Instance.RestorePanelOrder();
	}

	/// <summary>
	/// Second step of the test flow: opens the preview, clears the spark and highlight, makes tiles
	/// clickable, then chains to the evo_test_done popup, unhooking itself before testEvoDonePopup
	/// is replaced.
	/// </summary>
	void testEvoDonePopup_OnDismissed(object sender, System.EventArgs e) {
		StartCoroutine("OpenPreviewAnimation");
		Destroy(sparkInstance);
		sparkFinishRow.tile.Selected(false);
		sparkFinishRow.tile.SetStarburst(false);
		
		for(int i = 0; i < rows.Length; i++) {
			rows[i].button.ClearClickEffect();
			rows[i].button.GetComponent<DisableButtonInWorld>().ButtonDisable();
			rows[i].tile.collider.enabled = true;
		}
		//have to disable nuts part collision since it's head core
		if(rows[4] != null)
		{
			rows[4].tile.collider.enabled = false;
		}

		if (testEvoDonePopup != null) {
			testEvoDonePopup.OnDismissed -= testEvoDonePopup_OnDismissed;
		}
		testEvoDonePopup = PopupMgr.Instance.CreatePopup("evo_test_done") as PopupText;
		testEvoDonePopup.OnDismissed += checkPartsPopup_OnDismissed;
	}

	/// <summary>
	/// Last step of the test flow: marks the attempt paid, shows the evolve button and restores the
	/// fifth row's tile collider.
	/// </summary>
	void checkPartsPopup_OnDismissed(object sender, System.EventArgs e) {
		EvolutionMgr.Instance.SetActiveBeatnikHasPaid();
		PopupMgr.Instance.RestorePanelOrder();

		if (testEvoDonePopup != null) {
			testEvoDonePopup.OnDismissed -= checkPartsPopup_OnDismissed;
		}
		evolveButton.gameObject.SetActive(true);

		if(rows[4] != null)
		{
			rows[4].tile.collider.enabled = true;
		}
	}

	public void SetPreviewPart(string partName) {
		if (previewBeatnik.gameObject.activeSelf) {
			previewBeatnik.GetBuilder().SetPart(currentPart, partName);
		}
	}

	void DisplayEvolveText() {}

	void DisplayRequirementText() {}

	/// <summary>
	/// tile is 1-based: every tile is deselected except rows[tile-1], so tile 3 keeps rows[2].
	/// </summary>
	public void TilePreviewSelected(int tile) {
		for (int i = 0; i < rows.Length; ++i) {
			if (i == tile-1) {
				continue;
			}
			rows[i].tile.Selected(false);
		}
	}
}
