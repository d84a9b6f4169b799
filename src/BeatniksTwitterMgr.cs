/*
 * Wraps the Prime31 Twitter plugin behind a singleton that tracks one request state for both login
 * and image posts. Start reads a sharing-disabled flag from the "global" data file, subscribes to
 * the plugin's login and request events and initializes the plugin, and OnDestroy removes the same
 * handlers. Callers start EnsureLoggedIn or PostImage and then poll GetRequestState, which reads
 * RequestInProgress until a plugin event sets RequestSuccessful or Error. When sharing is
 * disabled, both calls report success at once without touching the plugin.
 */
using UnityEngine;
using System;

public class BeatniksTwitterMgr : MonoBehaviour 
{
    /// <summary>
    /// The value callers poll; None holds only from Start until the first request call.
    /// </summary>
    public enum RequestState
    {
        None=0,
        RequestInProgress,
        RequestSuccessful,
        Error
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points to this object, so
    /// destroying an older instance does not wipe out a newer one.
    /// </summary>
    public static BeatniksTwitterMgr Instance {get; private set;}
    private const string kTwitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
    private const string kTwitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
    /// <summary>
    /// One slot shared by login and post requests; the most recent call or plugin event decides its
    /// value.
    /// </summary>
    private RequestState _curRequestState;
    private bool _isSocialDisabled;

    private void Awake()
    {
        Instance = this;
    }
    private void OnDestroy()
    {
        // Removes the handlers added in Start so the static plugin events stop calling into a
        // destroyed object.
        Prime31.TwitterManager.loginSucceededEvent -= OnLoginSuccess;
        Prime31.TwitterManager.loginFailedEvent -= OnLoginFailure;
        Prime31.TwitterManager.requestDidFinishEvent -= OnPostSuccess;
        Prime31.TwitterManager.requestDidFailEvent -= OnPostFailure;
        if (DataMgr.Instance)
        {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }
    private void Start()
    {
        if (DataMgr.Instance)
        {
            // disable_social_sharing is stored as an int, and Convert.ToBoolean maps 0 to false
            // and any other value to true.
            _isSocialDisabled = Convert.ToBoolean(DataMgr.Instance.GetFileArray("global").GetTaggedInt("disable_social_sharing"));
        }

        Prime31.TwitterManager.loginSucceededEvent += OnLoginSuccess;
        Prime31.TwitterManager.loginFailedEvent += OnLoginFailure;
        Prime31.TwitterManager.requestDidFinishEvent += OnPostSuccess;
        Prime31.TwitterManager.requestDidFailEvent += OnPostFailure;

        Prime31.TwitterCombo.init(kTwitterConsumerKey, kTwitterConsumerSecret);

        if (DataMgr.Instance)
        {
            // Re-reads the flag through LoadConfig whenever the data set changes.
            DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
        }

        _curRequestState = RequestState.None;
    }

    void Instance_OnDataUpdated (object sender, EventArgs e)
    {
        LoadConfig();
    }

    public void LoadConfig()
    {
        // Unlike Start, this does not check DataMgr.Instance for null, so it relies on DataMgr
        // being present when called.
        _isSocialDisabled = Convert.ToBoolean(DataMgr.Instance.GetFileArray("global").GetTaggedInt("disable_social_sharing"));
    }

    public RequestState GetRequestState()
    {
        return _curRequestState;
    }
    public void EnsureLoggedIn()
    {
        if (_isSocialDisabled)
        {
            _curRequestState = RequestState.RequestSuccessful;
            return;
        }
        if (!IsLoggedIn())
        {
            // Opens the plugin's login dialog; the state stays RequestInProgress until
            // OnLoginSuccess or OnLoginFailure fires.
            Prime31.TwitterCombo.showLoginDialog();
            _curRequestState = RequestState.RequestInProgress;
        }
        else
        {
            _curRequestState = RequestState.RequestSuccessful;
        }
    }
    public void PostImage(string statusUpdate, string pathToImage)
    {
        if (_isSocialDisabled)
        {
            _curRequestState = RequestState.RequestSuccessful;
            return;
        }
        // Posting needs an existing login and does not open the dialog; without one it sets Error
        // and reports Twitter_LoginFailure.
        if (!IsLoggedIn())
        {
            _curRequestState = RequestState.Error;
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.Twitter_LoginFailure, string.Empty);
            return;
        }
        // Stays RequestInProgress until requestDidFinishEvent or requestDidFailEvent arrives.
        Prime31.TwitterCombo.postStatusUpdate(statusUpdate, pathToImage);
        _curRequestState = RequestState.RequestInProgress;
    }

    private void OnLoginSuccess(string error)
    {
        _curRequestState = RequestState.RequestSuccessful;
    }
    private void OnLoginFailure(string error)
    {
        _curRequestState = RequestState.Error;
        BeatniksErrorHandler.ReportError(BeatniksErrorCode.Twitter_LoginFailure, error);
    }
    private void OnPostSuccess(object details)
    {
        BeatniksDebugMgr.Log("Successfully posted status update + image to Twitter!");
        HUDMgr.Instance.CreateToast(TextDataMgr.Instance.GetString("toast_twitter_post"));
        _curRequestState = RequestState.RequestSuccessful;

        // Sets both a general and a Twitter-specific shared flag in local save data, then reports
        // the general game event.
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("shared_a_photo", true);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("shared_a_photo_twitter", true);
        EventMgr.Instance.ReportGameEvent("shared_a_photo");

        Analytics.Instance.PostEvent("photo_shared_twitter");
    }
    private void OnPostFailure(object details)
    {
        BeatniksDebugMgr.Log(details);

        // A connection-problem message clears the plugin session and reopens the login dialog
        // instead of reporting an error, so the state is left as it was.
        if (details.Equals("Problems while creating connection."))
        {
            Prime31.TwitterCombo.logout();
            Prime31.TwitterCombo.showLoginDialog();
        }
        else
        {
            // Any other failure notifies the share UI, sets Error and reports
            // Twitter_PostImageFailure.
            HUDMgr.Instance.socialShareUI.TwitterSubmitFailed();
            _curRequestState = RequestState.Error;
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.Twitter_PostImageFailure, string.Empty);
        }
    }
    
    public bool IsLoggedIn()
    {
        return Prime31.TwitterCombo.isLoggedIn();
    }
    
    /// <summary>
    /// Subscribes callers directly to the plugin's static events, so they run alongside this
    /// class's own handlers; callers must detach them with the matching Remove method.
    /// </summary>
    public void AddOnLoginSuccessCallback(Action<string> callback)
    {
        Prime31.TwitterManager.loginSucceededEvent += callback;
    }
    public void RemoveOnLoginSuccessCallback(Action<string> callback)
    {
        Prime31.TwitterManager.loginSucceededEvent -= callback;
    }
    public void AddOnPostSuccessCallback(Action<object> callback)
    {
        Prime31.TwitterManager.requestDidFinishEvent += callback;
    }
    public void RemoveOnPostSuccessCallback(Action<object> callback)
    {
        Prime31.TwitterManager.requestDidFinishEvent -= callback;
    }
}
