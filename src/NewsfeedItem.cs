/*
 * Wraps one JSON newsfeed entry and picks its title, body and link text by the current language,
 * using the English keys for any language outside the seven listed. Link clicks go either to an
 * in-game screen or to the system URL handler. The parsed node holds all content, and isNew
 * records whether the player has seen the item. Save writes the version, the node's JSON text and
 * the seen flag, and Load reads them back in that order, parsing the text again.
 */
using System.IO;
using System;
using System.Globalization;
using SimpleJSON;

public class NewsfeedItem : SerializableData
{
    const int VERSION = 0;
    /// <summary>
    /// Stays null until ConfigureFromJSON or Load sets it. Only the three text getters check for
    /// null, so the other accessors expect an item that is already configured.
    /// </summary>
    private JSONNode node;

    /// <summary>
    /// Starts true, so an item created for an unknown id counts as unseen until SetHasSeen clears
    /// it. Save and Load keep the flag across sessions.
    /// </summary>
    private bool isNew = true;

    public NewsfeedItem() { }

    public void ConfigureFromJSON(JSONNode node)
    {
        // A null node keeps whatever node was set before instead of clearing it.
        if (node == null)
        {
            return;
        }
        this.node = node;
    }

    public string GetTitleString()
    {
        if (node == null)
        {
            return string.Empty;
        }
        // With German selected this returns "title_deu". Japanese matches no case and falls
        // through to "title_eng" below.
        switch (Language.GetLanguage())
        {
            case UnityEngine.SystemLanguage.English:
                return node["title_eng"];
            case UnityEngine.SystemLanguage.French:
                return node["title_fre"];
            case UnityEngine.SystemLanguage.Italian:
                return node["title_ita"];
            case UnityEngine.SystemLanguage.German:
                return node["title_deu"];
            case UnityEngine.SystemLanguage.Spanish:
                return node["title_esl"];
            case UnityEngine.SystemLanguage.Russian:
                return node["title_rus"];
            case UnityEngine.SystemLanguage.Portuguese:
                return node["title_ptb"];
        }
        return node["title_eng"];
    }
    public string GetBodyString()
    {
        if (node == null)
        {
            return string.Empty;
        }
        switch (Language.GetLanguage())
        {
            case UnityEngine.SystemLanguage.English:
                return node["body_eng"];
            case UnityEngine.SystemLanguage.French:
                return node["body_fre"];
            case UnityEngine.SystemLanguage.Italian:
                return node["body_ita"];
            case UnityEngine.SystemLanguage.German:
                return node["body_deu"];
            case UnityEngine.SystemLanguage.Spanish:
                return node["body_esl"];
            case UnityEngine.SystemLanguage.Russian:
                return node["body_rus"];
            case UnityEngine.SystemLanguage.Portuguese:
                return node["body_ptb"];
        }
        return node["body_eng"];
    }

    public string GetURLString()
    {
        if(node == null)
        {
            return string.Empty;
        }
        switch (Language.GetLanguage())
        {
            case UnityEngine.SystemLanguage.English:
                return node["url_text_eng"];
            case UnityEngine.SystemLanguage.French:
                return node["url_text_fre"];
            case UnityEngine.SystemLanguage.Italian:
                return node["url_text_ita"];
            case UnityEngine.SystemLanguage.German:
                return node["url_text_deu"];
            case UnityEngine.SystemLanguage.Spanish:
                return node["url_text_esl"];
            case UnityEngine.SystemLanguage.Russian:
                return node["url_text_rus"];
            case UnityEngine.SystemLanguage.Portuguese:
                return node["url_text_ptb"];
        }
        return node["url_text_eng"];
    }

    /// <summary>
    /// The "starts" text is parsed with the invariant culture, independent of the device locale.
    /// </summary>
    public DateTime GetStartTime()
    {
        string startString = node["starts"];
        // A missing or unparsable "starts" value makes DateTime.Parse throw.
        DateTime startTime = DateTime.Parse(startString, CultureInfo.InvariantCulture);
        return startTime;
    }

    public bool HasURL()
    {
        string urlString = node["url"];
        return !String.IsNullOrEmpty(urlString);
    }

    public void URLClicked()
    {
        string urlString = node["url"];
        if (urlString.StartsWith("event://"))
        {
            HUDMgr.Instance.CloseSettings();
            string[] splitString = urlString.Split('/');
            string minigameTag = splitString[2];
            int eventId = int.Parse(splitString[3]);
            TimedEvent eventToOpenTo = TimedEventMgr.Instance.GetTimedEvent(eventId);
            if(eventToOpenTo == null)
            {
                //Failed to find timed event, opening to live instead...
            }
            // The leaderboard is opened even when no event matched, with a null event passed on.
            HUDMgr.Instance.OpenLeaderboardsWithEvent(Minigame.GetTitleToken(minigameTag), minigameTag, eventToOpenTo);
        }
        else if(urlString.StartsWith("iap://"))
        {
            HUDMgr.Instance.CloseSettings();
            string[] splitString = urlString.Split('/');
            int bundleId = int.Parse(splitString[2]);
            HUDMgr.Instance.storeUI.OpenIAPStoreAtTabIndex(bundleId);
        }
        else
        {
            // Any other non-empty value is handed to the platform to open.
            UnityEngine.Application.OpenURL(urlString);
        }
        

    }

    public string GetTitleImageURL()
    {
        string urlString = node["title_pic_url"];
        return urlString;
    }

    public string GetBodyImageURL()
    {
        string urlString = node["body_pic_url"];
        return urlString;
    }

    public bool IsNew()
    {
        return isNew;
    }

    public void SetHasSeen()
    {
        isNew = false;
    }

    public int GetId()
    {
        return node["id"].AsInt;
    }

    public override void Load(BinaryReader s)
    {
        int loadedVersion = DeserializeInt(s);
        CheckVersion(loadedVersion, 0, 0, "NewsfeedItem");
        string earlySerial = DeserializeString(s);
        // A parse failure is logged and not rethrown, so the seen flag below is still read and the
        // stream stays in step with Save.
        try
        {
            node = SimpleJSON.JSON.Parse(earlySerial);
            ConfigureFromJSON(node);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            BeatniksDebugMgr.LogError("Unable to configure event from serialized data", 0);
        }

        isNew = DeserializeBool(s);
    }

    public override void Save(BinaryWriter s)
    {
        SerializeInt(s, VERSION);
        SerializeString(s, node.ToString());
        SerializeBool(s, isNew);
    }

}
