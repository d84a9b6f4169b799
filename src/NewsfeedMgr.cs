using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Keeps the newsfeed in the local save data, refreshes it from the server on a timer, and drives
/// the unseen-items indicator.
/// </summary>
public class NewsfeedMgr : MonoBehaviour
{

    //3600 is on hourly timer
    int secondsBetweenSuccessfulUpdates = 3600;
    //Successful updates are just updates to already currently available newsfeed items

    //15 minutes between unsuccessful updates
    int secondsBetweenUnsuccessfulUpdates = 15 * 60;
    //Unsuccessful updates are any potential updates to add an NewsfeedItem
    
    float timeUntilUpdate = 0f;
    /// <summary>
    /// Stops a second fetch coroutine from starting while one is in flight.
    /// </summary>
    bool updating = false;

    public static NewsfeedMgr Instance { get; private set; }

    #region UnityEvents
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        if (SaveData.Instance)
        {
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        }
        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnTimeElapsed -= Instance_OnTimeElapsed;
        }
        // The profile handler is attached only after data has loaded, so it is only detached in
        // that case.
        if (SaveData.Instance && SaveData.Instance.hasLoaded)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged -= NewsfeedMgr_OnProfileBoolChanged;
        }
    }

    void Start()
    {
        SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
        TimeMgr.Instance.OnTimeElapsed += Instance_OnTimeElapsed;
    }

    /// <summary>
    /// Time reported by TimeMgr while the game was away also counts down the refresh timer.
    /// </summary>
    void Instance_OnTimeElapsed(object sender, long secondsElapsed)
    {
        if (SaveData.Instance.hasLoaded)
        {
            Tick(secondsElapsed);
        }
    }

    void Update()
    {
        if (!SaveData.Instance.hasLoaded)
        {
            return;
        }
        // Unscaled time keeps the refresh timer running while game time is paused.
        Tick(Time.unscaledDeltaTime);
        if (!updating && timeUntilUpdate < 0)
        {
            UpdateNewsfeedIfReady();
        }
    }
    #endregion

    void Tick(float seconds)
    {
        timeUntilUpdate -= seconds;
    }

    #region NewsfeedMgr Events
    void Instance_OnDataLoaded(object sender, EventArgs e)
    {
        LoadNewsfeedFromJSON(DingoMgr.Instance.GetNewsfeed());
        // The handler stays attached only while the tutorial is unfinished, and removes itself
        // once the indicator may show.
        if (!CanSeeBlinger())
        {
            SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged += NewsfeedMgr_OnProfileBoolChanged;
        }
    }

    void NewsfeedMgr_OnProfileBoolChanged(string obj)
    {
        if (CanSeeBlinger())
        {
            RefreshNewBlinger();
            SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged -= NewsfeedMgr_OnProfileBoolChanged;
        }
    }
    #endregion

    void UpdateNewsfeedIfReady()
    {
        if (updating)
        {
            return;
        }
        StartCoroutine(UpdateNewsfeedCoroutine());

    }



    IEnumerator UpdateNewsfeedCoroutine()
    {
        updating = true;
        DataContainer<SimpleJSON.JSONNode> container = new DataContainer<SimpleJSON.JSONNode>();
        yield return StartCoroutine(DingoMgr.Instance.GetNewsfeedCoroutine(container));
        LoadNewsfeedFromJSON(container.data);
        updating = false;
    }

    //Load new and update old newsfeed items that are in your history
    void LoadNewsfeedFromJSON(SimpleJSON.JSONNode node)
    {
        // Null means no feed arrived. Local items are kept as they are, and a retry follows in 900
        // seconds instead of 3600.
        if (node == null)
        {
            timeUntilUpdate = secondsBetweenUnsuccessfulUpdates;
            RefreshNewBlinger();
            return;
        }
        Dictionary<int, NewsfeedItem> localItems = GetNewsfeedItems();
        //This is our catalog of Items we've loaded from JSON
        //Used at the end of this function to clean up the local items
        HashSet<int> loadedItems = new HashSet<int>();

        foreach (SimpleJSON.JSONNode obj in node.AsArray)
        {
            int idToLoad = obj["id"].AsInt;
            // This creates and stores an entry for any id not seen before. Existing entries keep
            // their isNew flag.
            NewsfeedItem item = GetNewsfeedItem(idToLoad);
            item.ConfigureFromJSON(obj);
            loadedItems.Add(idToLoad);
        }

        // Ids are gathered first because removing from the dictionary while enumerating its keys
        // would throw.
        HashSet<int> cleanupKeyList = new HashSet<int>();
        foreach(int localId in localItems.Keys)
        {
            if (!loadedItems.Contains(localId))
            {
                cleanupKeyList.Add(localId);
            }
        }

        foreach(int idToKill in cleanupKeyList)
        {
            //Remove it from the local data
            localItems.Remove(idToKill);
        }

        RefreshNewBlinger();

        // After a successful load the next refresh is an hour away. Seen-state changes update the
        // indicator through RefreshNewBlinger.
        timeUntilUpdate = secondsBetweenSuccessfulUpdates;//If we have data, wait a lot more before updating ourselves. We will keep the blinger updated ourselves
    }

    /// <summary>
    /// Iterates through the NewsfeedItems in the local data and tells the HUDMgr to enable or disable the NewsfeedItem button
    /// </summary>
    void RefreshNewBlinger()
    {
        // No indicator is shown until the petcare tutorial flag is cleared.
        if (!CanSeeBlinger())
        {
            return;
        }


        bool foundNew = false;
        foreach (NewsfeedItem item in GetNewsfeedItems().Values)
        {
            if (item.IsNew())
            {
                HUDMgr.Instance.EnableNewNewsfeedIndicator();
                foundNew = true;
                break;
            }
        }
        if (!foundNew)
        {
            HUDMgr.Instance.DisableNewNewsfeedIndicator();
        }
    }

    //Returns the newsfeed items sorted from latest to earliest
    public List<NewsfeedItem> GetSortedNewsfeedItems()
    {
        List<NewsfeedItem> outputList = new List<NewsfeedItem>();
        Dictionary<int, NewsfeedItem> items = GetNewsfeedItems();
        foreach (NewsfeedItem item in items.Values)
        {
            outputList.Add(item);
        }
        // Newer means a higher id; start times are not consulted.
        outputList.Sort((NewsfeedItem i1, NewsfeedItem i2) => { return i2.GetId().CompareTo(i1.GetId()); });//Sort from latest to earliest!
        return outputList;
    }

    Dictionary<int, NewsfeedItem> GetNewsfeedItems()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetNewsfeedItems();
    }

    /// <summary>
    /// Has a side effect: an unknown id gets a new empty item stored in the save data.
    /// </summary>
    public NewsfeedItem GetNewsfeedItem(int id)
    {
        NewsfeedItem theItem;
        if (GetNewsfeedItems().ContainsKey(id))//We already have it in our history...
        {
            theItem = GetNewsfeedItems()[id];
        }
        else
        {
            theItem = new NewsfeedItem();
            GetNewsfeedItems()[id] = theItem;
        }
        return theItem;
    }


    #region Tutorial
    //Call this from the Tutorial's Callback to see if the Newsfeed should start showing a Blinger
    public bool CanSeeBlinger()
    {
        // The default is true, so the indicator stays hidden until the flag is explicitly stored
        // as false.
        return !SaveData.Instance.GetPrivateData().GetLocalData().GetValue("petcare_tutorial", true);
    }
    #endregion
}
