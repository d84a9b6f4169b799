/*
 * Keeps the public save data of up to ten friends, refreshed each time DingoMgr signs in and
 * cleared when the session is canceled. Fetched saves are kept whole in friendSaves and filtered
 * into friendSavesWithBeatniks, the saves with at least one Beatnik entry, and OnFriendsUpdated
 * fires after each change. Start subscribes to DingoMgr events, so DingoMgr.Instance must exist by
 * then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendDataMgr : MonoBehaviour
{
    public static FriendDataMgr Instance { get; private set; }

    public event DefaultHandler OnFriendsUpdated;
    
    public List<PublicSaveData> friendSaves = new List<PublicSaveData>();
    public List<PublicSaveData> friendSavesWithBeatniks = new List<PublicSaveData>();
    
    void Awake()
    {
        Instance = this;
    }
    
    void Start()
    {
        DingoMgr.Instance.OnAuthenticationSucceeded += Instance_OnAuthenticationSucceeded;
        DingoMgr.Instance.OnAuthenticationCanceled += Instance_OnAuthenticationCanceled;
    }
    
    void Instance_OnAuthenticationCanceled (object sender, EventArgs e)
    {
        friendSaves.Clear();
        friendSavesWithBeatniks.Clear();
        
        if (OnFriendsUpdated != null)
        {
            OnFriendsUpdated(this, null);
        }
    }
    
    void Instance_OnAuthenticationSucceeded (object sender, EventArgs e)
    {
        // Cleared right away but refilled only when the fetch succeeds; on error both lists keep
        // their state and no event fires.
        friendSavesWithBeatniks.Clear();
        DingoMgr.Instance.FetchFriendData(10,
            (List<PublicSaveData> saveDataList) =>
        {
            // Takes the returned list itself rather than copying it into the existing list.
            friendSaves = saveDataList;

            foreach(PublicSaveData data in saveDataList)
            {
                if (data.GetBeatnikDataCount() > 0)
                {
                    friendSavesWithBeatniks.Add(data);
                }
            }
            
            if (OnFriendsUpdated != null)
            {
                OnFriendsUpdated(this, null);
            }
        },
        (string error) =>
        {
            BeatniksDebugMgr.Log("Friend fetch error: " + error);
        });
    }
    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        // DingoMgr may already be destroyed, so each unsubscribe checks it first.
        if (DingoMgr.Instance)
        {
            DingoMgr.Instance.OnAuthenticationSucceeded -= Instance_OnAuthenticationSucceeded;
        }
        if (DingoMgr.Instance)
        {
            DingoMgr.Instance.OnAuthenticationCanceled -= Instance_OnAuthenticationCanceled;
        }
    }
}
