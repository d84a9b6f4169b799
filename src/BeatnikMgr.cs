/*
 * Keeps the player's Beatnik instances in step with the saved profiles and tracks which one is
 * current. TryGenerateBeatniksFromSave is attempted from Start, when SharedResources gets an
 * instance and when SaveData finishes loading; it does its work only once its prerequisites are
 * met, then sets hasGeneratedFromSave so later attempts return early. Scene switches and
 * load-state changes call RefreshBeatnikShowing, which shows only the current Beatnik at the
 * scene's anchor. New Beatniks come from the shared prefab and join the list and the save data
 * only through AddBeatnikToSaveData, with the four events telling listeners of changes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BeatnikMgr : MonoBehaviour {

    public class BeatnikArgs : EventArgs {
        public Beatnik beatnik;
        public BeatnikArgs(Beatnik beatnik) {
            this.beatnik = beatnik;
        }
    }
    public delegate void BeatnikHandler(object sender, BeatnikArgs args);
    public event BeatnikHandler OnBeatnikProfileAdded;
    public event BeatnikHandler OnCurrentBeatnikChanged;
    public event BeatnikHandler OnActiveBeatnikTransformChanged;
    public event BeatnikHandler OnGeneratedFromSave;

    /// <summary>
    /// Index i here lines up with index i of the public and private beatnik data lists in SaveData;
    /// TryGenerateBeatniksFromSave and AddBeatnikToSaveData both keep that alignment.
    /// </summary>
    List<Beatnik> playerBeatniks = new List<Beatnik>();
    /// <summary>
    /// Assigned only in TryGenerateBeatniksFromSave, so the two Create methods need generation to
    /// have happened first.
    /// </summary>
    GameObject beatnikPrefab;

    [ScriptButton("Create new Beatnik", "CreateButton")]
    public int createButton;
    /// <summary>
    /// Nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector] public bool hasGeneratedFromSave;

    public static BeatnikMgr Instance { get; private set; }

    public void CreateButton(string propPath) {
        CreateNewBeatnik();
    }

    public Beatnik currentBeatnik { get; private set; }
    /// <summary>
    /// -1 when there is no current Beatnik or the current one isn't in playerBeatniks.
    /// </summary>
    public int currentBeatnikIdx { get; private set; }

    void Awake () {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
        // These subscriptions go in before the first attempt, so if that attempt returns early a
        // later load or resource event still retries.
        SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
        SharedResources.OnInstanceSet += SharedResources_OnInstanceSet;
        TryGenerateBeatniksFromSave();
        SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;
        SceneMgr.Instance.OnLoadStateChanged += Instance_OnLoadStateChanged;
    }

    void OnDestroy() {
        SharedResources.OnInstanceSet -= SharedResources_OnInstanceSet;
        // The other singletons may already be destroyed during teardown, hence the null checks;
        // Instance is cleared only if it still points here.
        if(SaveData.Instance != null)
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        if(SceneMgr.Instance != null) {
            SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
            SceneMgr.Instance.OnLoadStateChanged -= Instance_OnLoadStateChanged;
        }
        if(Instance == this)
            Instance = null;
    }

    private void SharedResources_OnInstanceSet(object sender, EventArgs e) {
        TryGenerateBeatniksFromSave();
    }

    void Instance_OnSceneSwitched(object sender, EventArgs e) {
        RefreshBeatnikShowing();
    }

    void Instance_OnLoadStateChanged(object sender, EventArgs e) {
        RefreshBeatnikShowing();
    }

    void RefreshBeatnikShowing() {
        if(!SceneMgr.Instance.GetCurrentScene())
            return;
        // With no anchor transform in the scene every Beatnik is hidden; otherwise only the
        // current one is shown, moved to the anchor's position and scale, rebuilt and announced.
        Transform beatnikTrans = SceneMgr.Instance.GetCurrentScene().beatnikTrans;
        for(int i = 0; i < playerBeatniks.Count; i++) {
            if(beatnikTrans == null) {
                playerBeatniks[i].gameObject.SetActive(false);
            }else if(playerBeatniks[i] == currentBeatnik) {
                playerBeatniks[i].gameObject.SetActive(true);
                playerBeatniks[i].transform.position = beatnikTrans.position;
                playerBeatniks[i].transform.localScale = beatnikTrans.localScale;
                playerBeatniks[i].builder.Rebuild();

                // This event is raised with a null sender.
                if(OnActiveBeatnikTransformChanged != null)
                    OnActiveBeatnikTransformChanged(null, new BeatnikArgs(playerBeatniks[i]));
            } else {
                playerBeatniks[i].gameObject.SetActive(false);
            }
        }
    }

    void Instance_OnDataLoaded(object sender, EventArgs e) {
        TryGenerateBeatniksFromSave();
    }

    void TryGenerateBeatniksFromSave() {
        // Needs the shared prefab and loaded save data; whichever of the triggering events comes
        // last does the work.
        if(hasGeneratedFromSave || !SharedResources.Instance || !SaveData.Instance.hasLoaded)
            return;

        beatnikPrefab = SharedResources.Instance.beatnikPrefab;
        int numPublicProfiles = SaveData.Instance.GetPublicData().GetBeatnikDataCount();
        int numPrivateProfiles = SaveData.Instance.GetPrivateData().GetBeatnikDataCount();
        // Only indices present in both lists are used. Example: 3 public and 2 private profiles
        // give 2 Beatniks and a logged mismatch.
        int numProfiles = Mathf.Min(numPrivateProfiles, numPublicProfiles);
        if(numPrivateProfiles != numPublicProfiles)
            BeatniksDebugMgr.LogError("Count mismatch in public and private beatnik data");
        int prevPBeatnikCount = playerBeatniks.Count;
        for(int i = 0;i < numProfiles; i++) {
            Beatnik beatnik;
            // Existing instances are reused by index; only profiles beyond the old count get new
            // objects.
            if(i >= prevPBeatnikCount) {
                // The static flag is raised only around Instantiate so the Beatnik being created
                // can see it is a player Beatnik.
                Beatnik.CreatingPlayerBeatnik = true;
                GameObject beatnikObj = (Instantiate(beatnikPrefab) as GameObject);
                beatnik = beatnikObj.GetComponent<Beatnik>();
                playerBeatniks.Add(beatnik);
                Beatnik.CreatingPlayerBeatnik = false;
            }else {
                beatnik = playerBeatniks[i];
            }
            
            beatnik.SetData(SaveData.Instance.GetPublicData().GetBeatnikData(i), SaveData.Instance.GetPrivateData().GetBeatnikData(i));
            // All start hidden; RefreshBeatnikShowing decides which one to show.
            beatnik.gameObject.SetActive(false);
            beatnik.gameObject.name = "Beatnik";
        }
        // Instances beyond the profile count are destroyed and removed. Example: 4 existing and 2
        // profiles destroys indices 2 and 3, then RemoveRange(2, 2).
        if(prevPBeatnikCount > numProfiles) {
            for(int i = numProfiles; i < prevPBeatnikCount; i++) {
                Destroy(playerBeatniks[i].gameObject);
            }
            playerBeatniks.RemoveRange(numProfiles, prevPBeatnikCount - numProfiles);
        }
        Beatnik prevCurrentBeatnik = currentBeatnik;
        // The first Beatnik becomes current; with none, current is null and the index -1.
        if(playerBeatniks.Count > 0) {
            currentBeatnik = playerBeatniks[0];
            currentBeatnik.gameObject.name = "ActiveBeatnik";
            currentBeatnikIdx = 0;
        } else {
            currentBeatnik = null;
            currentBeatnikIdx = -1;
        }
        hasGeneratedFromSave = true;
        if(OnGeneratedFromSave != null)
            OnGeneratedFromSave(this, null);
        // OnGeneratedFromSave fires on every completed generation with null args;
        // OnCurrentBeatnikChanged fires only when the current object actually changed.
        if(prevCurrentBeatnik != currentBeatnik && OnCurrentBeatnikChanged != null)
            OnCurrentBeatnikChanged(this, new BeatnikArgs(currentBeatnik));
    }

    /// <summary>
    /// Lets other code re-announce the current Beatnik after changing it in place; no state changes
    /// here.
    /// </summary>
    public void CurrentBeatnikChanged() {
        if(OnCurrentBeatnikChanged != null)
            OnCurrentBeatnikChanged(this, new BeatnikArgs(currentBeatnik));
    }

    /// <summary>
    /// Builds a Beatnik from the prefab with each part in part_data set to its default, or an empty
    /// string when an entry has no default; it is neither added to playerBeatniks nor saved.
    /// </summary>
    public Beatnik CreateNewBeatnik() { 
        
        GameObject beatnikObj = (Instantiate(beatnikPrefab) as GameObject);
        Beatnik beatnik = beatnikObj.GetComponent<Beatnik>();
        BeatnikBuilder builder = beatnik.GetComponent<BeatnikBuilder>();
        DataArray dataArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("part_data");
        for (int i = 1; i < dataArr.GetNumNodes(); i++) {
            DataArray infoArr = dataArr.GetArray(i);
            BeatnikParts part = (BeatnikParts)infoArr.GetInt(0);
            string defaultPart = infoArr.GetTaggedString("default", string.Empty);
            builder.SetPart(part, defaultPart);
        }
        return beatnik;
    }

    /// <summary>
    /// Pairs the given public data with fresh private data, whose constructor stamps the current
    /// creation time, then rebuilds the visuals; like CreateNewBeatnik, it stays out of
    /// playerBeatniks and the save.
    /// </summary>
    public Beatnik CreateNewBeatnikWithPublicData(BeatnikPublicData data) {
        GameObject beatnikObj = (Instantiate(beatnikPrefab) as GameObject);
        Beatnik beatnik = beatnikObj.GetComponent<Beatnik>();
        BeatnikPrivateData prData = new BeatnikPrivateData();
        beatnik.SetData(data, prData);
        BeatnikBuilder builder = beatnik.GetComponent<BeatnikBuilder>();
        builder.Rebuild();
        return beatnik;
    }

    /// <summary>
    /// Appends the Beatnik to the list and its public and private data to SaveData in one step,
    /// keeping the three lists index-aligned, and adds an empty apartment entry alongside; it does
    /// not make the Beatnik current.
    /// </summary>
    public void AddBeatnikToSaveData(Beatnik b) {
        playerBeatniks.Add(b);
        b.SetPlayerBeatnik();
        SaveData.Instance.GetPublicData().AddBeatnikData(b.GetPublicData());
        SaveData.Instance.GetPrivateData().AddBeatnikData(b.GetPrivateData());
        ApartmentSerializedData adata = new ApartmentSerializedData();
        SaveData.Instance.GetPrivateData().AddApartmentData(adata);
        if(OnBeatnikProfileAdded != null)
            OnBeatnikProfileAdded(this, new BeatnikArgs(b));
    }

    public void SetCurrentBeatnik(Beatnik b) {
        // The previous current object is renamed back so only the new one carries the
        // ActiveBeatnik name.
        if(currentBeatnik)
            currentBeatnik.gameObject.name = "Beatnik";
        currentBeatnik = b;
        // Stays -1 if b isn't in playerBeatniks; a null b throws at the next line.
        currentBeatnikIdx = -1;
        currentBeatnik.gameObject.name = "ActiveBeatnik";
        for(int i = 0;i < playerBeatniks.Count;i++) {
            if(playerBeatniks[i] == b) {
                currentBeatnikIdx = i;
                break;
            }
        }
        // Fires even when b was already current.
        if(OnCurrentBeatnikChanged != null)
            OnCurrentBeatnikChanged(this, new BeatnikArgs(currentBeatnik));
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect this manager.
    /// </summary>
    public List<Beatnik> GetPlayerBeatniks() {
        return playerBeatniks;
    }
}
