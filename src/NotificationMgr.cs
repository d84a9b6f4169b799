using UnityEngine;
using System.Collections.Generic;
using System;

#if UNITY_ANDROID || UNITY_IPHONE
public class NotificationMgr : MonoBehaviour
{
    public static NotificationMgr Instance { get; private set; }

    const string PUSH_KEY = "receive_notifications";

    enum LocalNotificationId
    {
        k3Days,
        k7Days,
        kPassiveMusicBuff,
        kEvolutionReminder,
        kLikelyHungry,
        kLikelySad,
        kLikelyDirty,
        kAlmostLevelUp,

        kNumLocalNotifications
    }
    struct LocalNotification
    {
        public int secondsFromNow;
        public string title;
        public string description;
        public LocalNotificationId id;
    }

    float buffNotificationLeadTime = 0f;
    float buffNotificationMinTime = 0f;

    List<LocalNotification> notificationQueue = new List<LocalNotification>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
        DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;

        UnscheduleIfAble();
        if (DataMgr.Instance.hasFinalized)
        {
            Instance_OnDataUpdated(this, null);
        }
    }

    void Instance_OnDataUpdated(object sender, EventArgs e)
    {
        buffNotificationLeadTime = DataMgr.Instance.GetFileArray("global").GetTaggedFloat("buff_notification_lead_time") * 60f;
        buffNotificationMinTime = DataMgr.Instance.GetFileArray("global").GetTaggedFloat("buff_notification_min_time") * 60f;
    }

    void OnDestroy()
    {
        if (SaveData.Instance)
        {
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        }
        if (DataMgr.Instance)
        {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
        }

        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Instance_OnDataLoaded(object sender, EventArgs args)
    {
        UnscheduleIfAble();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ScheduleIfAble();
        }
        else
        {
            UnscheduleIfAble();
        }
    }

    void ScheduleNotification(int secondsFromNow, string title, string desc, LocalNotificationId id)
    {
        LocalNotification notification;
        notification.secondsFromNow = secondsFromNow;
        notification.title = title;
        notification.description = desc;
        notification.id = id;

        notificationQueue.Add(notification);
    }

    void ThrottleNotifications()
    {
        notificationQueue.Sort(ReversePrioritySort);

        bool havePetCareNotification = false;
        List<LocalNotification> throttledList = new List<LocalNotification>();
        foreach (LocalNotification notification in notificationQueue)
        {
            bool isThisPetCareNotification = IsPetCareNotificationId(notification.id);
            if(isThisPetCareNotification && havePetCareNotification)
            {
                continue;
            }

            int lastIndex = throttledList.Count;
            bool foundTargetIndex = false;
            int curIndex = 0;

            int secondsBefore1 = -(3600 * 48); //Two days back
            int secondsBefore2 = secondsBefore1; //Two days back

            int secondsAfter1 = (3600 * 1000 * 24); //A thousand days ahead
            int secondsAfter2 = secondsAfter1; //ditto

            foreach (LocalNotification existingNotification in throttledList)
            {
                if (!foundTargetIndex && existingNotification.secondsFromNow > notification.secondsFromNow)
                {
                    //Then this is the index of the item we are inserting before 
                    lastIndex = curIndex;
                    foundTargetIndex = true;
                }

                if (!foundTargetIndex)
                {
                    secondsBefore2 = secondsBefore1;
                    secondsBefore1 = existingNotification.secondsFromNow;
                }
                else if (curIndex == lastIndex)
                {
                    secondsAfter1 = existingNotification.secondsFromNow;
                }
                else if (curIndex == lastIndex + 1)
                {
                    secondsAfter2 = existingNotification.secondsFromNow;
                }

                curIndex++;
            }

            if (secondsAfter1 - secondsBefore1 < (3600 * 24)) //Less than one day between defaults, can't handle it properly
            {
                continue; //Ignore this notification, don't have time
            }
            if (notification.secondsFromNow - secondsBefore2 < (3600 * 24))
            {
                continue;
            }
            if (secondsAfter2 - notification.secondsFromNow < (3600 * 24))
            {
                continue;
            }

            if (isThisPetCareNotification)
            {
                havePetCareNotification = true;
            }
            throttledList.Add(notification);
        }
        notificationQueue = throttledList;
    }

    int ReversePrioritySort(LocalNotification a, LocalNotification b)
    {
        return PrioritySort(b, a); //reverse order!
    }

    int PrioritySort(LocalNotification a, LocalNotification b)
    {
        if (a.id == b.id)
        {
            return 0;
        }

        //Almost level up is number one
        if (a.id == LocalNotificationId.kAlmostLevelUp)
        {
            return 1;
        }
        else if (b.id == LocalNotificationId.kAlmostLevelUp)
        {
            return -1;
        }

        if (a.id == LocalNotificationId.kEvolutionReminder)
        {
            return 1;
        }
        else if (b.id == LocalNotificationId.kEvolutionReminder)
        {
            return -1;
        }

        //Special case here... pet care notifications rank above buffs and absence notices, the sooner one first
        if (IsPetCareNotificationId(a.id) && IsPetCareNotificationId(b.id))
        {
            if (a.secondsFromNow < b.secondsFromNow)
            {
                return 1;
            }
            else if (a.secondsFromNow > b.secondsFromNow)
            {
                return -1;
            }
            return 0;
        }
        else if (IsPetCareNotificationId(a.id))
        {
            return 1;
        }
        else if (IsPetCareNotificationId(b.id))
        {
            return -1;
        }

        if (a.id == LocalNotificationId.kPassiveMusicBuff)
        {
            return 1;
        }
        else if (b.id == LocalNotificationId.kPassiveMusicBuff)
        {
            return -1;
        }

        if (a.id == LocalNotificationId.k3Days) //3-day notice ranks above the 7-day notice
        {
            return 1;
        }
        else if (b.id == LocalNotificationId.k3Days)
        {
            return -1;
        }

        if (a.id == LocalNotificationId.k7Days) //7-day notice *should* get replaced
        {
            return 1;
        }
        else if (b.id == LocalNotificationId.k7Days)
        {
            return -1;
        }

        return 0;
    }

    bool IsPetCareNotificationId(LocalNotificationId id)
    {
        switch (id)
        {
            case LocalNotificationId.kLikelyDirty:
            case LocalNotificationId.kLikelyHungry:
            case LocalNotificationId.kLikelySad:
                return true;
            default:
                return false;
        }
    }

    void SubmitNotificationQueue()
    {
        foreach (LocalNotification notification in notificationQueue)
        {
            EtceteraAndroid.scheduleNotification(notification.secondsFromNow, notification.title, notification.description, string.Empty, string.Empty, "small_icon", "large_icon", (int)notification.id);
        }

        notificationQueue.Clear();
    }

    void ScheduleIfAble()
    {
        if (!SaveData.Instance.hasLoaded)
        {
            return;
        }

        if (!IsRegisteredForPushNotifications())
        {
            return;
        }

        if (!BeatnikMgr.Instance.currentBeatnik)
        {
            return;
        }

        const int kSecondsInDay = 24*60*60;
        ScheduleNotification(kSecondsInDay * 3, TextDataMgr.Instance.GetString("local_3d_absence_title"), TextDataMgr.Instance.GetString("local_3d_absence"), LocalNotificationId.k3Days);
        ScheduleNotification(kSecondsInDay * 7, TextDataMgr.Instance.GetString("local_7d_absence_title"), TextDataMgr.Instance.GetString("local_7d_absence"), LocalNotificationId.k7Days);
        LocalSerializedData local = SaveData.Instance.GetPrivateData().GetLocalData();
        float musicBuffTime = (float)local.GetCountdownTimer("xp_buff_timer");
        if (musicBuffTime > buffNotificationLeadTime + buffNotificationMinTime)
        {
            ScheduleNotification((int)(musicBuffTime - buffNotificationLeadTime), TextDataMgr.Instance.GetString("local_music_xp_buff_title"), TextDataMgr.Instance.GetString("local_music_xp_buff"), LocalNotificationId.kPassiveMusicBuff);
        }

        if (EvolutionMgr.Instance.GetActiveBeatnikPendingEvolution() != BeatnikParts.kNumBodyParts)
        {
            ScheduleNotification(kSecondsInDay * 3, TextDataMgr.Instance.GetString("local_evolve_remind_title"), TextDataMgr.Instance.GetString("local_evolve_remind"), LocalNotificationId.kEvolutionReminder);
        }

        if (XPMgr.Instance.GetCurrentBeatnikXPThisLevel() > 0.9f * XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel())
        {
            ScheduleNotification(kSecondsInDay / 480, TextDataMgr.Instance.GetString("local_remind_level_title"), TextDataMgr.Instance.GetString("local_remind_level"), LocalNotificationId.kAlmostLevelUp);
        }

        SchedulePetcareNotification(PetcareMgr.Parameters.kCleanliness, "local_dirty_beatnik_title", "local_dirty_beatnik", LocalNotificationId.kLikelyDirty);
        SchedulePetcareNotification(PetcareMgr.Parameters.kHappiness, "local_sad_beatnik_title", "local_sad_beatnik", LocalNotificationId.kLikelySad);
        SchedulePetcareNotification(PetcareMgr.Parameters.kFullness, "local_starving_beatnik_title", "local_starving_beatnik", LocalNotificationId.kLikelyHungry);

        ThrottleNotifications();
        SubmitNotificationQueue();
    }

    void SchedulePetcareNotification(PetcareMgr.Parameters p, string titleToken, string descToken, LocalNotificationId id)
    {
        float drainTime = PetcareMgr.Instance.GetOutOfAppDrainTime(p);
        if (drainTime > 0f)
        {
            ScheduleNotification((int)drainTime, TextDataMgr.Instance.GetString(titleToken), TextDataMgr.Instance.GetString(descToken), id);
        }
    }

    void ScheduleMinigameNotification(string minigame, LocalNotificationId xpBuff, LocalNotificationId currencyBuff)
    {
        LocalSerializedData local = SaveData.Instance.GetPrivateData().GetLocalData();
        float currencyBuffTime = local.GetBuffTime(Minigame.GetCurrencyBuffName(minigame));
        float xpBuffTime = local.GetBuffTime(Minigame.GetXPBuffName(minigame));

        if (currencyBuffTime > buffNotificationLeadTime + buffNotificationMinTime)
        {
            ScheduleNotification((int)(currencyBuffTime - buffNotificationLeadTime), TextDataMgr.Instance.GetString("local_" + minigame + "_bn_title"), TextDataMgr.Instance.GetString("local_" + minigame + "_bn"), currencyBuff);
        }
        
        if (xpBuffTime > buffNotificationLeadTime + buffNotificationMinTime)
        {
            ScheduleNotification((int)(xpBuffTime - buffNotificationLeadTime), TextDataMgr.Instance.GetString("local_" + minigame + "_xp_title"), TextDataMgr.Instance.GetString("local_" + minigame + "_xp"), xpBuff);
        }
    }

    void UnscheduleIfAble()
    {
        if (!SaveData.Instance.hasLoaded)
        {
            return;
        }

        for (int i = 0; i < (int)LocalNotificationId.kNumLocalNotifications; ++i)
        {
            EtceteraAndroid.cancelNotification(i);
        }
    }

    bool UseDeviceSettings()
    {
        return false;
    }

    public bool IsRegisteredForPushNotifications()
    {
        if (UseDeviceSettings())
        {
            return false;
        }
        else
        {
            return PlayerPrefs.GetInt(PUSH_KEY, 1) != 0;
        }
    }

    public void RegisterForPushNotifications()
    {
        if (UseDeviceSettings())
        {
        }
        else
        {
            PlayerPrefs.SetInt(PUSH_KEY, 1);
        }
    }

    public void DeregisterForPushNotifications()
    {
        if (UseDeviceSettings())
        {
        }
        else
        {
            PlayerPrefs.SetInt(PUSH_KEY, 0);
        }
    }
}
#endif
