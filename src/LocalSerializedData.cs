/*
 * Stores per-install player state in one serializable object: typed key-value maps for ints,
 * floats, bools and strings, plus timers, buffs, task and unlock records, achievement queues,
 * pet-care timestamps, ad pacing and assorted counters. The typed setters raise change events and
 * feed watcher maps, so a change to one key can be mirrored onto another key, and that can cascade
 * further. Save writes every field in a fixed sequence under the current version number. Load
 * reads the same sequence back, skipping or converting sections that older versions lack. Before
 * writing, Save also refreshes the device identity and last scene from the running app.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// This should contain per-install data, and as such is not supposed to sync up with any server data.
/// </summary>
public class LocalSerializedData : SerializableData
{

	/// <summary>
	/// Save writes this value every time, and Load accepts versions 16 through this value. Adding a
	/// field means appending it to Save, raising this number, and reading the field in Load behind
	/// a matching version check.
	/// </summary>
	private const int VERSION = 28;

	private long lastAppTime;
    private int lastDayIndex;
	/// <summary>
	/// Counts listens per genre since the last ClearGenreListensSinceStoreUpdate. A genre with no
	/// entry reads as zero.
	/// </summary>
	private Dictionary<string, int> genreListensSinceStoreUpdate = new Dictionary<string, int>();
	private int genreListenVersion;
	private Dictionary<string, int> intKeys = new Dictionary<string, int>();
	private Dictionary<string, float> floatKeys = new Dictionary<string, float>();
	private Dictionary<string, bool> boolKeys = new Dictionary<string, bool>();
	private Dictionary<string, string> stringKeys = new Dictionary<string, string>();

	/// <summary>
	/// GetUnlockData fills this lazily. HasUnlocked reads it without adding entries.
	/// </summary>
	private Dictionary<string, UnlockSerializedData> unlockData = new Dictionary<string, UnlockSerializedData>();
	private string deviceId = string.Empty;
	private string deviceFriendlyName = string.Empty;

	private long facebookScrapingTimeStamp = 0;

	// Maps timer name to time remaining. Strings are used so that code can't arbitrarily add timers (and forget to cancel them if unneeded)
	private Dictionary<string, double> countdownTimers = new Dictionary<string, double>();

	// Storage for daily missions
	private Dictionary<string, TaskSerializedData> taskStates;
	/// <summary>
	/// This map and taskStates have no field initializer, so the constructor must create them.
	/// Load's legacy path converts old records into these existing instances.
	/// </summary>
	private Dictionary<string, TaskSerializedData> taskObjectiveStates;

	// Storage of achievements that were submitted
	private List<string> submittedAchievements = new List<string>();
	/// <summary>
	/// Holds achievements awaiting submission. AddPendingAchievement keeps it free of duplicates,
	/// and AchievementSubmitted moves entries to submittedAchievements.
	/// </summary>
	private List<string> pendingAchievements = new List<string>();

    private string mixPanelId = string.Empty;

    /// <summary>
    /// Holds a timestamp for each of the three pet-care parameters, selected by
    /// GetNonLowParameterTime and SetNonLowParameterTime.
    /// </summary>
    private long nonLowFullnessStartTime;
    private long nonLowCleanlinessStartTime;
    private long nonLowHappinessStartTime;

    /// <summary>
    /// CreateDefaultData seeds both ad pacing values from the global table. Otherwise they change
    /// only through their accessors.
    /// </summary>
    private float baseScenesPerAd;
    private float scenesUntilAd;

    private string lastScene = string.Empty;

    /// <summary>
    /// Maps each buff name to its multiplier value; the buff's countdown timer uses the same name,
    /// and RemoveTimer drops both.
    /// </summary>
    private Dictionary<string, float> buffs = new Dictionary<string, float>();

	private Dictionary<int, TimedEvent> timedEvents = new Dictionary<int, TimedEvent>();

	private Dictionary<int, NewsfeedItem> newsfeedItems = new Dictionary<int, NewsfeedItem>();

    /// <summary>
    /// Each watcher map goes from a watched key to the key that mirrors it. A watched key holds at
    /// most one watcher, and adding another replaces it. Difference watchers add each change of the
    /// watched value to the mirror. The max watcher raises the mirror to the watched value whenever
    /// that value is larger.
    /// </summary>
    private Dictionary<string, string> intDifferenceWatchers = new Dictionary<string, string>();
    private Dictionary<string, string> intMaxWatchers = new Dictionary<string, string>();
    private Dictionary<string, string> floatDifferenceWatchers = new Dictionary<string, string>();

    private HashSet<string> craftedFoods = new HashSet<string>();

    private HashSet<string> nonConsumableIAPsOwned = new HashSet<string>();

    /// <summary>
    /// Changed only by plain addition and subtraction with no lower bound, so removing more than
    /// was added leaves it negative.
    /// </summary>
    private int pendingMineCollectibles;

	public LocalSerializedData()
	{
		// Creates the two task dictionaries, which lack field initializers. The other assignments
		// here replace instances the initializers already built.
		taskStates = new Dictionary<string, TaskSerializedData>();
		unlockData = new Dictionary<string, UnlockSerializedData>();
		taskObjectiveStates = new Dictionary<string, TaskSerializedData>();
		deviceId = string.Empty;
		deviceFriendlyName = string.Empty;
		facebookScrapingTimeStamp = 0;
		submittedAchievements = new List<string>();
        this.pendingAchievements = new List<string>();
        countdownTimers = new Dictionary<string, double>();
	}

	/// <summary>
	/// Every typed setter raises this together with its typed event, but only when the stored value
	/// actually changes. ClearValue raises neither.
	/// </summary>
	public event DefaultHandler OnProfileValueChanged;
    public event System.Action<string> OnProfileIntChanged;
    public event System.Action<string> OnProfileBoolChanged;
    public event System.Action<string> OnProfileFloatChanged;
    public event System.Action<string> OnProfileStringChanged;

    /// <summary>
    /// Seeds ad pacing from the global data table when DataMgr exists. Otherwise both values keep
    /// what they had, which is zero for a fresh instance.
    /// </summary>
    public void CreateDefaultData()
    {
        if (DataMgr.Instance != null)
        {
            this.baseScenesPerAd = DataMgr.Instance.GetFileArray("global").GetTaggedFloat("starting_scenes_per_ad");
            this.scenesUntilAd = this.baseScenesPerAd;
        }
    }


	/// <summary>
	/// Save calls this, so the stored identifier and model always describe the device that last
	/// wrote the file, not the one that first created it.
	/// </summary>
	private void SetDeviceIdToThis()
	{
		deviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
		deviceFriendlyName = UnityEngine.SystemInfo.deviceModel;
	}

	public string GetDeviceId()
	{
		return deviceId;
	}

	public string GetDeviceFriendlyName()
	{
		return deviceFriendlyName;
	}

	/// <summary>
	/// Returns the stored record, or creates, stores and returns an empty one on a miss. Callers
	/// can therefore change the result and have the change saved, but merely asking for a name adds
	/// it to the save.
	/// </summary>
	public UnlockSerializedData GetUnlockData(string name)
	{
		UnlockSerializedData sd;
		if(unlockData.TryGetValue(name, out sd))
		{
			return sd;
		}

		sd = new UnlockSerializedData();
		unlockData[name] = sd;
		return sd;
	}

	public void ClearGenreListensSinceStoreUpdate()
	{
		this.genreListensSinceStoreUpdate.Clear();
	}

	public int GetGenreListenVersion()
	{
		return this.genreListenVersion;
	}

	/// <summary>
	/// The first listen for a genre stores 1 and later ones increment it, so three calls for one
	/// genre make GetGenreListens return 3.
	/// </summary>
	public void AddGenreListen(string genre)
	{
		if (this.genreListensSinceStoreUpdate.ContainsKey(genre))
		{
			this.genreListensSinceStoreUpdate[genre]++;
		}
		else
		{
			this.genreListensSinceStoreUpdate[genre] = 1;
		}
	}
	public int GetGenreListens(string genre)
	{
		int listenCount;
		if (this.genreListensSinceStoreUpdate.TryGetValue(genre, out listenCount))
		{
			return listenCount;
		}
		return 0;
	}
	public void SetGenreListenVersion(int i)
	{
		this.genreListenVersion = i;
	}

	/// <summary>
	/// Stores the value, raises change events only when the key is new or the value differs, then
	/// always runs watcher propagation. A new key counts its whole value as the delta. Setting an
	/// unseen key to 10 adds 10 to its difference watcher. Setting it to 10 again adds nothing but
	/// still lets a max watcher catch up.
	/// </summary>
	public void SetValue(string key, int value)
	{
		bool hasChanged;
        int delta;
		if (!intKeys.ContainsKey(key))
		{
            hasChanged = true;
            delta = value;
		}
		else
		{
			int old = intKeys[key];
			hasChanged = (old != value);
            delta = value - old;
		}

		intKeys[key] = value;

		if (hasChanged)
		{
			if (OnProfileValueChanged != null)
			{
				OnProfileValueChanged(this, null);
			}
            if (OnProfileIntChanged != null)
            {
                OnProfileIntChanged(key);
            }
		}

        // Runs even when the value did not change, so the max watcher is checked on every call.
        // The difference watcher ignores a zero delta.
        IntValueChanged(key, value, delta);
	}

	public int GetValue(string key, int defaultValue)
	{
		int ret;
		if (!intKeys.TryGetValue(key, out ret))
		{
			return defaultValue;
		}
		return ret;
	}

	/// <summary>
	/// Works like the int setter, except that propagation is written inline and floats have only
	/// difference watchers. Comparisons are exact. Moving a key from 1.5 to 2.0 adds 0.5 to its
	/// watcher through a recursive SetValue, which may in turn feed that watcher's own watcher.
	/// </summary>
	public void SetValue(string key, float value)
	{
		bool hasChanged;
        float delta;
		if (!floatKeys.ContainsKey(key))
		{
			hasChanged = true;
            delta = value;
		}
		else
		{
			float old = floatKeys[key];
			hasChanged = (old != value);
            delta = value - old;
		}

		floatKeys[key] = value;

		if (hasChanged)
		{
			if (OnProfileValueChanged != null)
			{
				OnProfileValueChanged(this, null);
			}
            if(OnProfileFloatChanged != null)
            {
                OnProfileFloatChanged(key);
            }
		}

        if(delta != 0f)
        {
            string target;
            if(floatDifferenceWatchers.TryGetValue(key, out target))
            {
                // A mirror that has never been set starts from zero.
                float val = GetValue(target, 0f);
                SetValue(target, val + delta);
            }
        }

	}

	public float GetValue(string key, float defaultValue)
	{
		float ret;
		if (!floatKeys.TryGetValue(key, out ret))
		{
			return defaultValue;
		}
		return ret;
	}

	/// <summary>
	/// The bool and string setters have no watchers. They only store the value and raise events on
	/// a real change, including a new key.
	/// </summary>
	public void SetValue(string key, bool value)
	{
		bool hasChanged = ((!boolKeys.ContainsKey(key)) || (boolKeys[key] != value));

		boolKeys[key] = value;

		if (hasChanged)
		{
			if (OnProfileValueChanged != null)
			{
				OnProfileValueChanged(this, null);
			}
            if (OnProfileBoolChanged != null)
            {
                OnProfileBoolChanged(key);
            }
		}
	}

	public bool GetValue(string key, bool defaultValue)
	{
		bool ret;
		if (!boolKeys.TryGetValue(key, out ret))
		{
			return defaultValue;
		}
		return ret;
	}

	public void SetValue(string key, string value)
	{
		bool hasChanged = ((!stringKeys.ContainsKey(key)) || (stringKeys[key] != value));

		stringKeys[key] = value;

		if (hasChanged)
		{
			if (OnProfileValueChanged != null)
			{
				OnProfileValueChanged(this, null);
			}
            if(OnProfileStringChanged != null)
            {
                OnProfileStringChanged(key);
            }
		}
	}

	public string GetValue(string key, string defaultValue)
	{
		string ret;
		if (!stringKeys.TryGetValue(key, out ret))
		{
			return defaultValue;
		}
		return ret;
	}

	/// <summary>
	/// Removes the key from all four typed maps, since one name may hold a value in each. Removal
	/// raises no change events and leaves the watcher maps untouched.
	/// </summary>
	public void ClearValue(string key)
	{
		if(stringKeys.ContainsKey(key))
		{
			stringKeys.Remove(key);
		}

		if(intKeys.ContainsKey(key))
		{
			intKeys.Remove(key);
		}

		if(floatKeys.ContainsKey(key))
		{
			floatKeys.Remove(key);
		}

		if(boolKeys.ContainsKey(key))
		{
			boolKeys.Remove(key);
		}
	}

	/// <summary>
	/// Adds increment to the stored int, treating a missing key as 0, and returns the new total. A
	/// zero increment returns early without storing, so an unseen key stays absent. Otherwise
	/// events always fire and the increment is passed on as the delta. A key at 4 with increment 3
	/// stores 7 and adds 3 to its difference watcher.
	/// </summary>
	public int ModifyValue(string key, int increment)
	{
        int value = this.GetValue(key, 0);

        if (increment == 0)
        {
            return value;
        }

		value = value + increment;

		this.intKeys[key] = value;

		if (this.OnProfileValueChanged != null)
		{
			this.OnProfileValueChanged(this, null);
		}
        if (this.OnProfileIntChanged != null)
        {
            this.OnProfileIntChanged(key);
        }

        IntValueChanged(key, value, increment);

        return value;
	}

    /// <summary>
    /// Applies both watcher kinds for an int key. For the max watcher, a key rising to 12 while the
    /// mirror holds 9 sets the mirror to 12, but a mirror of 15 stays. The difference watcher adds
    /// the delta to the mirror. Both go through SetValue, so mirrors raise their own events and can
    /// chain to further watchers.
    /// </summary>
    private void IntValueChanged(string key, int value, int delta)
    {
        string target;
        if(intMaxWatchers.TryGetValue(key, out target))
        {
            int val = GetValue(target, 0);
            if(value > val)
            {
                SetValue(target, value);
            }
        }

        if(delta != 0)
        {
            if(intDifferenceWatchers.TryGetValue(key, out target))
            {
                int val = GetValue(target, 0);
                SetValue(target, val + delta);
            }
        }

    }

    /// <summary>
    /// The first argument is the watched key; the second is the key that receives its changes.
    /// </summary>
    public void AddIntDifferenceWatcher(string target, string watcher)
    {
        intDifferenceWatchers[target] = watcher;
    }
    public void AddIntMaxWatcher(string target, string watcher)
    {
        intMaxWatchers[target] = watcher;
    }
    public void AddFloatDifferenceWatcher(string target, string watcher)
    {
        floatDifferenceWatchers[target] = watcher;
    }

    /// <summary>
    /// Removes the mapping only if the watched key maps to this exact watcher, and logs an error
    /// otherwise. The watcher's stored int is deleted in every case, so its accumulated value is
    /// lost even when no mapping was removed.
    /// </summary>
    public void RemoveIntDifferenceWatcher(string target, string watcher)
    {
        string val;
        if(intDifferenceWatchers.TryGetValue(target, out val))
        {
            if(val == watcher)
            {
                intDifferenceWatchers.Remove(target);
            }
            else
            {
                BeatniksDebugMgr.LogError("Tried to remove int diff watcher " + watcher + " from target var " + target + " but found " + val);
            }
        }
        else
        {
            BeatniksDebugMgr.LogError("Tried to remove int diff watcher " + watcher + " from target var " + target + " but no watcher found on var");
        }
        intKeys.Remove(watcher);
    }

    public void RemoveIntMaxWatcher(string target, string watcher)
    {
        string val;
        if (intMaxWatchers.TryGetValue(target, out val))
        {
            if (val == watcher)
            {
                intMaxWatchers.Remove(target);
            }
            else
            {
                BeatniksDebugMgr.LogError("Tried to remove int max watcher " + watcher + " from target var " + target + " but found " + val);
            }
        }
        else
        {
            BeatniksDebugMgr.LogError("Tried to remove int max watcher " + watcher + " from target var " + target + " but no watcher found on var");
        }
        intKeys.Remove(watcher);
    }
    /// <summary>
    /// Float counterpart of RemoveIntDifferenceWatcher. It deletes the watcher's float value
    /// whether or not the mapping matched.
    /// </summary>
    public void RemoveFloatDifferenceWatcher(string target, string watcher)
    {
        string val;
        if (floatDifferenceWatchers.TryGetValue(target, out val))
        {
            if (val == watcher)
            {
                floatDifferenceWatchers.Remove(target);
            }
            else
            {
                BeatniksDebugMgr.LogError("Tried to remove float diff watcher " + watcher + " from target var " + target + " but found " + val);
            }
        }
        else
        {
            BeatniksDebugMgr.LogError("Tried to remove float diff watcher " + watcher + " from target var " + target + " but no watcher found on var");
        }
        floatKeys.Remove(watcher);
    }

	public bool HasUnlocked(string name)
	{
		UnlockSerializedData sd;
		if(unlockData.TryGetValue(name, out sd))
		{
			return sd.GetUnlocked();
		}
		return false;
	}

	/// <summary>
	/// Like GetUnlockData, a miss creates and stores an empty record, so the object returned is the
	/// one that gets saved.
	/// </summary>
	public TaskSerializedData GetTaskSerializedData(string name)
	{
		TaskSerializedData sd;
		if(!taskStates.TryGetValue(name, out sd))
		{
			sd = new TaskSerializedData();
			taskStates[name] = sd;
		}
		return sd;
	}

	public TaskSerializedData GetTaskObjectiveSerializedData (string taskObjName)
	{
		TaskSerializedData sd;
		if(!taskObjectiveStates.TryGetValue(taskObjName, out sd))
		{
			sd = new TaskSerializedData();
			taskObjectiveStates[taskObjName] = sd;
		}
		return sd;
	}

	public long GetLastAppTime()
	{
		return this.lastAppTime;
	}

	public void SetLastAppTime(long l)
	{
		this.lastAppTime = l;
	}

    public int GetLastDayIndex()
    {
        return this.lastDayIndex;
    }

    public void SetLastDayIndex(int i)
    {
        this.lastDayIndex = i;
    }

    /// <summary>
    /// Cleanliness and fullness have their own fields. Every other parameter value reads and writes
    /// the happiness timestamp.
    /// </summary>
    public long GetNonLowParameterTime(PetcareMgr.Parameters param)
    {
        if(param == PetcareMgr.Parameters.kCleanliness)
        {
            return this.nonLowCleanlinessStartTime;
        }
        else if(param == PetcareMgr.Parameters.kFullness)
        {
            return this.nonLowFullnessStartTime;
        }
        return this.nonLowHappinessStartTime;
    }

    public void SetNonLowParameterTime(PetcareMgr.Parameters param, long time)
    {
        if (param == PetcareMgr.Parameters.kCleanliness)
        {
            this.nonLowCleanlinessStartTime = time;
        }
        else if (param == PetcareMgr.Parameters.kFullness)
        {
            this.nonLowFullnessStartTime = time;
        }
        else
        {
            this.nonLowHappinessStartTime = time;
        }
    }

    public void SetMixPanelId(string s)
    {
        this.mixPanelId = s;
    }
    public string GetMixPanelId()
    {
        return this.mixPanelId;
    }
	public void SetFacebookScrapingTimeStamp( long l ){ facebookScrapingTimeStamp = l; }
	public long GetFacebookScrapingTimeStamp(){ return facebookScrapingTimeStamp; }

    /// <summary>
    /// Ignores duplicates, so repeated calls for one achievement queue a single submission.
    /// </summary>
    public void AddPendingAchievement(string achievement)
    {
        if (this.pendingAchievements.Contains(achievement))
        {
            return;
        }

        this.pendingAchievements.Add(achievement);
    }
    /// <summary>
    /// Removes the entry from pending even if it was never queued, and adds it to submitted only
    /// once.
    /// </summary>
    public void AchievementSubmitted(string achievement)
    {
        this.pendingAchievements.Remove(achievement);
        if (this.submittedAchievements.Contains(achievement))
        {
            return;
        }
        this.submittedAchievements.Add(achievement);
    }

    /// <summary>
    /// Stores the set's size as the "crafted_food_types" int through SaveData's local data. A
    /// duplicate food leaves the set, and so the count, unchanged.
    /// </summary>
    public void AddCraftedFood(string food)
    {
        this.craftedFoods.Add(food);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("crafted_food_types", this.craftedFoods.Count);
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller alter what Save writes.
    /// </summary>
    public List<string> GetPendingAchievements()
    {
        return this.pendingAchievements;
    }


	/// <summary>
	/// Overwrites any running timer of the same name and notifies TimeMgr that it started.
	/// </summary>
	public void SetCountdownTimer(string name, float seconds)
	{
		countdownTimers[name] = (double)seconds;
		TimeMgr.Instance.StartedCountdownTimer(name, seconds);
	}

	/// <summary>
	/// Subtracts dt and clamps at zero, so HasTimerFinished can test for exactly zero. Ticking a 5
	/// second timer by 3 leaves 2. Ticking by 3 again gives -1, which is stored as 0. An unknown
	/// name logs a warning and returns 9999999.
	/// </summary>
	public float TickCountdownTimer(string name, float dt)
	{
		double timeRemaining;
		if(countdownTimers.TryGetValue(name, out timeRemaining))
		{
			timeRemaining = timeRemaining - dt;
            if(timeRemaining < 0)
            {
                timeRemaining = 0;
            }
			countdownTimers[name] = timeRemaining;
			return (float) timeRemaining;
		}
		BeatniksDebugMgr.LogWarning("No timer named " + name);
		return 9999999f;
	}

    /// <summary>
    /// A missing timer reads as 0, and GetBuffTime passes that through.
    /// </summary>
    public double GetCountdownTimer(string name)
    {
        double timeRemaining;
        if (countdownTimers.TryGetValue(name, out timeRemaining))
        {
            return timeRemaining;
        }
        return 0.0;
    }

	/// <summary>
	/// A missing timer counts as finished, as does one clamped to zero.
	/// </summary>
	public bool HasTimerFinished(string name)
	{
		double timeRemaining;
		if(countdownTimers.TryGetValue(name, out timeRemaining))
		{
			return timeRemaining == 0;
		}
		return true;
	}

	/// <summary>
	/// Because a buff and its timer share a name, this ends a buff entirely.
	/// </summary>
	public void RemoveTimer(string name)
    {
        countdownTimers.Remove(name);
        buffs.Remove(name);
    }

	/// <summary>
	/// Returns the live dictionary, not a copy.
	/// </summary>
	public Dictionary<string, double> GetCountdownTimers()
	{
		return this.countdownTimers;
	}

    public float GetBaseScenesPerAd()
    {
        return this.baseScenesPerAd;
    }

    public void SetBaseScenesPerAd(float b)
    {
        this.baseScenesPerAd = b;
    }

    public float GetScenesUntilAd()
    {
        return this.scenesUntilAd;
    }

    public void SetScenesUntilAd(float b)
    {
        this.scenesUntilAd = b;
    }

    /// <summary>
    /// Save calls this, so the stored last scene is the scene that was active at save time.
    /// </summary>
    public void SetLastSceneAsCurrent()
    {
        this.lastScene = SceneMgr.Instance.currentSceneType;
    }

    public string GetLastScene()
    {
        return this.lastScene;
    }

    /// <summary>
    /// Stores the buff value and starts a timer with the same name. GetBuffVal keeps returning the
    /// value until RemoveTimer is called, even after the timer reaches zero.
    /// </summary>
    public void CreateBuff(string name, float val, float time)
    {
        this.buffs[name] = val;
        this.SetCountdownTimer(name, time);
    }

    public float GetBuffTime(string name)
    {
        return (float)this.GetCountdownTimer(name);
    }

    /// <summary>
    /// Returns defaultVal, which is 1 unless given, when no buff has that name.
    /// </summary>
    public float GetBuffVal(string name, float defaultVal = 1f)
    {
        float val;
        if(this.buffs.TryGetValue(name, out val))
        {
            return val;
        }
        return defaultVal;
    }

    public void AddPendingMineCollectibles(int count)
    {
        this.pendingMineCollectibles += count;
    }
    public void RemovePendingMineCollectibles(int count)
    {
        this.pendingMineCollectibles -= count;
    }
    public int GetNumPendingMineCollectibles()
    {
        return this.pendingMineCollectibles;
    }

    /// <summary>
    /// Reads fields in exactly the order Save writes them, and any mismatch shifts every later
    /// read. Fields added after a file's version are not read, so they keep their current values,
    /// usually those set by the constructor.
    /// </summary>
    public override void Load(BinaryReader s)
    {
        int version = SerializableData.DeserializeInt(s);
        // The accepted range passed here starts at 16, so only versions 16 through VERSION are
        // expected to reach the reads below.
        CheckVersion(version, 16, VERSION, "LocalSerializedData");


        lastAppTime = SerializableData.DeserializeLong(s);
        genreListensSinceStoreUpdate = SerializableData.DeserializeStringIntDict(s);
        genreListenVersion = SerializableData.DeserializeInt(s);
        intKeys = SerializableData.DeserializeStringIntDict(s);
        floatKeys = SerializableData.DeserializeStringFloatDict(s);
        boolKeys = SerializableData.DeserializeStringBoolDict(s);


        // Version 16 stored task states as plain ints. These are converted into taskStates, which
        // keeps any existing entries under other names.
        if (version > 16)
        {
            taskStates = SerializableData.DeserializeStringSDDict<TaskSerializedData>(s);
        }
        else
        {
            Dictionary<string, int> oldStates = SerializableData.DeserializeStringIntDict(s);
            ConvertOldTaskStates(oldStates, taskStates);
        }
        unlockData = SerializableData.DeserializeStringSDDict<UnlockSerializedData>(s);
        // Versions before 20 carry one extra int here. It is read and discarded so that the reads
        // after it stay aligned.
        if (version < 20)
        {
            // No longer used
            SerializableData.DeserializeInt(s);
        }
        deviceId = SerializableData.DeserializeString(s);
        mixPanelId = SerializableData.DeserializeString(s);
        facebookScrapingTimeStamp = SerializableData.DeserializeLong(s);
        if (version > 16)
        {
            taskObjectiveStates = SerializableData.DeserializeStringSDDict<TaskSerializedData>(s);
        }
        else
        {
			Dictionary<string, int> oldStates = SerializableData.DeserializeStringIntDict(s);
			ConvertOldTaskStates(oldStates, taskObjectiveStates);
        }
        submittedAchievements = SerializableData.DeserializeStringList(s);
        pendingAchievements = SerializableData.DeserializeStringList(s);
        // Versions up to 17 stored timers as floats, which are widened to double on load.
        if (version > 17)
        {
            countdownTimers = SerializableData.DeserializeStringDoubleDict(s);
        }
        else
        {
            Dictionary<string, float> oldTimers = SerializableData.DeserializeStringFloatDict(s);
            ConvertOldTimers(oldTimers, countdownTimers);
        }
        deviceFriendlyName = SerializableData.DeserializeString(s);
        baseScenesPerAd = SerializableData.DeserializeFloat(s);
        scenesUntilAd = SerializableData.DeserializeFloat(s);
        if (version > 16)
        {
            lastScene = SerializableData.DeserializeString(s);
        }
        else
        {
            // Files without a stored scene default to "city".
            lastScene = "city";
        }
        if (version > 18)
        {
            buffs = SerializableData.DeserializeStringFloatDict(s);
        }
        if (version > 20)
        {
            this.stringKeys = SerializableData.DeserializeStringStringDict(s);
        }
        if (version > 21)
        {
            this.intDifferenceWatchers = SerializableData.DeserializeStringStringDict(s);
            this.intMaxWatchers = SerializableData.DeserializeStringStringDict(s);
            this.floatDifferenceWatchers = SerializableData.DeserializeStringStringDict(s);
        }
        if(version > 22)
        {
            this.lastDayIndex = SerializableData.DeserializeInt(s);
            this.nonLowCleanlinessStartTime = SerializableData.DeserializeLong(s);
            this.nonLowFullnessStartTime = SerializableData.DeserializeLong(s);
            this.nonLowHappinessStartTime = SerializableData.DeserializeLong(s);
            this.craftedFoods = SerializableData.DeserializeStringHashSet(s);
        }
        if(version > 23)
        {
            this.timedEvents = SerializableData.DeserializeIntSDDict<TimedEvent>(s);
        }
        if(version > 25)
        {
            this.newsfeedItems = SerializableData.DeserializeIntSDDict<NewsfeedItem>(s);
        }
        if(version > 26)
        {
            this.nonConsumableIAPsOwned = SerializableData.DeserializeStringHashSet(s);
        }
        if(version > 27)
        {
            this.pendingMineCollectibles = SerializableData.DeserializeInt(s);
        }
    }

    /// <summary>
    /// Writes every field unconditionally in the current layout. The order must stay in step with
    /// Load.
    /// </summary>
    public override void Save(BinaryWriter s)
    {
        SerializableData.SerializeInt(s, VERSION);

        SerializableData.SerializeLong(s, this.lastAppTime);
        SerializableData.SerializeStringIntDict(s, this.genreListensSinceStoreUpdate);
        SerializableData.SerializeInt(s, this.genreListenVersion);
        SerializableData.SerializeStringIntDict(s, this.intKeys);
        SerializableData.SerializeStringFloatDict(s, this.floatKeys);
        SerializableData.SerializeStringBoolDict(s, this.boolKeys);
        SerializableData.SerializeStringSDDict<TaskSerializedData>(s, this.taskStates);
        SerializableData.SerializeStringSDDict<UnlockSerializedData>(s, this.unlockData);
        // Refreshes the device identity before writing it.
        SetDeviceIdToThis();
        SerializableData.SerializeString(s, deviceId);
        SerializableData.SerializeString(s, mixPanelId);
        SerializableData.SerializeLong(s, facebookScrapingTimeStamp);
        SerializableData.SerializeStringSDDict<TaskSerializedData>(s, this.taskObjectiveStates);
        SerializableData.SerializeStringList(s, submittedAchievements);
        SerializableData.SerializeStringList(s, pendingAchievements);
        SerializableData.SerializeStringDoubleDict(s, countdownTimers);
        SerializableData.SerializeString(s, deviceFriendlyName);
        SerializableData.SerializeFloat(s, this.baseScenesPerAd);
        SerializableData.SerializeFloat(s, this.scenesUntilAd);
        // Captures the current scene as lastScene before writing it.
        this.SetLastSceneAsCurrent();
        SerializableData.SerializeString(s, this.lastScene);
        SerializableData.SerializeStringFloatDict(s, this.buffs);
        SerializableData.SerializeStringStringDict(s, this.stringKeys);
        SerializableData.SerializeStringStringDict(s, this.intDifferenceWatchers);
        SerializableData.SerializeStringStringDict(s, this.intMaxWatchers);
        SerializableData.SerializeStringStringDict(s, this.floatDifferenceWatchers);
        SerializableData.SerializeInt(s, this.lastDayIndex);
        SerializableData.SerializeLong(s, this.nonLowCleanlinessStartTime);
        SerializableData.SerializeLong(s, this.nonLowFullnessStartTime);
        SerializableData.SerializeLong(s, this.nonLowHappinessStartTime);
        SerializableData.SerializeStringHashSet(s, this.craftedFoods);
        SerializableData.SerializeIntSDDict<TimedEvent>(s, this.timedEvents);
        SerializableData.SerializeIntSDDict<NewsfeedItem>(s, this.newsfeedItems);
        SerializableData.SerializeStringHashSet(s, this.nonConsumableIAPsOwned);
        SerializableData.SerializeInt(s, this.pendingMineCollectibles);
    }

	public Dictionary<int, TimedEvent> GetTimedEvents()
	{
		return this.timedEvents;
	}

	public Dictionary<int, NewsfeedItem> GetNewsfeedItems ()
	{
		return this.newsfeedItems;
	}

    /// <summary>
    /// Casts each stored int to TaskState and wraps it in a new record under the same name.
    /// </summary>
    private void ConvertOldTaskStates(Dictionary<string, int> oldStates, Dictionary<string, TaskSerializedData> newStates)
    {
        foreach(KeyValuePair<string, int> task in oldStates)
        {
            TaskSerializedData newdat = new TaskSerializedData();
            newdat.state = (TaskState)task.Value;
            newStates[task.Key] = newdat;
        }
    }

    /// <summary>
    /// Widens each remaining time from float to double under the same name.
    /// </summary>
    private void ConvertOldTimers(Dictionary<string, float> oldTimers, Dictionary<string, double> newTimers)
    {
        foreach(KeyValuePair<string, float> timer in oldTimers)
        {
            double newTime = timer.Value;
            newTimers[timer.Key] = newTime;
        }
    }

    /// <summary>
    /// Adding an IAP that is already owned has no effect, because this is a set.
    /// </summary>
    public void AddOwnedIAP(string iap)
    {
        this.nonConsumableIAPsOwned.Add(iap);
    }
    public bool OwnsIAP(string iap)
    {
        return this.nonConsumableIAPsOwned.Contains(iap);
    }
}
