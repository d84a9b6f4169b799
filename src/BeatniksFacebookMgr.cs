/*
 * Wraps the Prime31 Facebook plugin for the game. It handles login, read and publish permission
 * requests, image posts, friend and user ID lookups, music-listen reads and the invite dialog.
 * Most operations are asynchronous: each sets _curRequestState to RequestInProgress, and a plugin
 * callback later moves it to RequestSuccessful or Error, so callers poll GetRequestState or
 * Preparing. A cached permission list, refreshed from the server after login and after
 * reauthorization, drives every authorization check. Reauthorization requests run one at a time:
 * while one is pending, new ones are queued, and SetInReauth starts the next when the current one
 * succeeds or fails.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles all Facebook calls.
/// </summary>
public class BeatniksFacebookMgr : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs key: a stored 1 means the user switched music scraping off; 0 or a missing key
    /// means it is on.
    /// </summary>
    private const string kDisabledFBScrapingSetting = "settings_fbscrape";

    /// <summary>
    /// Only one state is kept for all operations, so whichever request started or finished last
    /// decides what GetRequestState reports.
    /// </summary>
    public enum RequestState {None, RequestInProgress, RequestSuccessful, Error};
    RequestState _curRequestState;

    const string appId = "YOUR_FACEBOOK_APP_ID";

    /// <summary>
    /// Permission names from the last successful server query. The list stays empty until then, so
    /// HasPermission and the IsAuthorized checks return false before login completes.
    /// </summary>
    private List<string> permissions = new List<string>();
    private bool disabledFBScraping = false;
    /// <summary>
    /// True while a reauthorization is outstanding; it is read and changed only through GetInReauth
    /// and SetInReauth.
    /// </summary>
    bool requestingAuthorization = false;
    /// <summary>
    /// True from Start until SaveData raises OnDataLoaded. While true, permission sync errors go
    /// unreported and login does not ask for publish permission.
    /// </summary>
    bool onTitleScreen = false;
    /// <summary>
    /// Created in Start; holds reauthorization requests made while another was pending, run first
    /// in, first out by SetInReauth.
    /// </summary>
    List<ReauthCall> reauthQueue = null;

    /// <summary>
    /// Read from the global config; when true, PostImage reports success without posting anything.
    /// </summary>
    bool _isSocialDisabled = false;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points at this object, so a newer
    /// instance is not wiped out.
    /// </summary>
    public static BeatniksFacebookMgr Instance { get; private set; }

    /// <summary>
    /// Raised when you ask for another batch of permissions
    /// </summary>
    public DefaultHandler OnPermissionsUpdated;
    /// <summary>
    /// Raised when login to FB or creation of session.
    /// </summary>
    public DefaultHandler OnLoginStatusChanged;

    /// <summary>
    /// Awake runs before any Start, so other objects can reach Instance from their own Start.
    /// </summary>
    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        if(Instance == this) {
            Instance = null;
        }
        // The plugin events are static, so these handlers must be removed or the events would keep
        // calling into a destroyed object.
        FacebookManager.sessionOpenedEvent -= OnLoginSuccess;
        FacebookManager.loginFailedEvent -= OnLoginFailure;
        FacebookManager.reauthorizationSucceededEvent -= OnReuthorizationSuccess;
        FacebookManager.reauthorizationFailedEvent -= OnReuthorizationFailure;
        FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
        FacebookManager.dialogFailedEvent -= OnDialogFailed;
        // Unity's object bool check guards against the other managers having been destroyed first.
        if(DataMgr.Instance) {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
        }
        if(SaveData.Instance) {
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        }

    }

    void Start() {

        // Stays true until SaveData reports its data loaded in Instance_OnDataLoaded.
        onTitleScreen = true;

        //initialize queue
        reauthQueue = new List<ReauthCall>();

        // cache to the flag so we don't have to reach into the bowels every time. It also lightens the load
        disabledFBScraping = PlayerPrefs.GetInt(kDisabledFBScrapingSetting, 0) == 0 ? false : true;

        // Needs DataMgr.Instance to exist here; the same config is reloaded whenever DataMgr
        // raises OnDataUpdated.
        LoadConfig();

        //listen for facebook responses
        FacebookManager.sessionOpenedEvent += OnLoginSuccess;
        FacebookManager.loginFailedEvent += OnLoginFailure;
        FacebookManager.reauthorizationSucceededEvent += OnReuthorizationSuccess;

        FacebookManager.reauthorizationFailedEvent += OnReuthorizationFailure;
        FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompleted;
        FacebookManager.dialogFailedEvent += OnDialogFailed;

        //init
        FacebookCombo.init();

        // A session kept from an earlier run goes straight into the login-success path. This runs
        // after the handlers are subscribed and the plugin is initialised.
        if(IsSessionValid()) {
            OnLoginSuccess();
        }

        _curRequestState = RequestState.None;
        DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
        SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
    }

    void Instance_OnDataUpdated(object sender, EventArgs e)
    {
        LoadConfig();
    }

    void Instance_OnDataLoaded(object sender, EventArgs e)
    {
        onTitleScreen = false;
    }

    void LoadConfig()
    {
        // The tagged int becomes a bool: 0 gives false, any other value gives true.
        _isSocialDisabled = Convert.ToBoolean(DataMgr.Instance.GetFileArray("global").GetTaggedInt("disable_social_sharing"));
        
    }

    public RequestState GetRequestState(){ return _curRequestState; }

    /// <summary>
    /// There are three outcomes. With no session, it starts a read-only login for user_friends, and
    /// OnLoginSuccess or OnLoginFailure settles the state. With a session, missing publish_actions
    /// and requirePostPermissions set, it asks for publish permission. Otherwise it marks success
    /// at once.
    /// </summary>
    public void EnsureLoggedIn( bool requirePostPermissions = false ){
        if(!IsSessionValid()) {
            Debug.Log("Session is not currently valid");
            _curRequestState = RequestState.RequestInProgress;
            string[] readPermissions = new [] {"user_friends"};

            FacebookCombo.loginWithReadPermissions(readPermissions);

        } else {
            if(requirePostPermissions && !IsAuthorizedToPost()) {
                Debug.Log("Currently logged in but no post permissions");
                _curRequestState = RequestState.RequestInProgress;
                string[] writePermissions = new [] {"publish_actions"};

                // If a reauthorization is already pending, the request is queued and SetInReauth
                // runs it later, instead of overlapping plugin calls.
                if(GetInReauth()) {
                    ReauthCall reauthCall = new ReauthCall(writePermissions, FacebookCombo.reauthorizeWithPublishPermissions, FacebookSessionDefaultAudience.FACEBOOK_SESSION_DEFAULT_AUDIENCE_EVERYONE);
                    reauthQueue.Add(reauthCall);

                } else {
                    SetInReauth(true);
                    FacebookCombo.reauthorizeWithPublishPermissions(writePermissions, FacebookSessionDefaultAudience.FACEBOOK_SESSION_DEFAULT_AUDIENCE_EVERYONE);
                }
                
            } else {
                _curRequestState = RequestState.RequestSuccessful;
            }
        }
    }

    /// <summary>
    /// Completion arrives in OnPostImageComplete, and the state is set to in progress just after
    /// the call is made.
    /// </summary>
    public void PostImage(byte[] imageData, string message) {
        if(_isSocialDisabled){
            _curRequestState = RequestState.RequestSuccessful;
            return;
        }


        if(IsSessionValid()){
            Facebook.instance.postImage(imageData, message, OnPostImageComplete);
            _curRequestState = RequestState.RequestInProgress;

        } else {
            _curRequestState = RequestState.Error;
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_LoginFailure, string.Empty);
        }         
    }

    /// <summary>
    /// Runs on the plugin's sessionOpenedEvent or directly from Start. It fetches permissions from
    /// the server, then, once the title screen has been left and publish_actions is missing,
    /// requests publish permission.
    /// </summary>
    void OnLoginSuccess(){
        _curRequestState = RequestState.RequestInProgress;

        //get permissions
        Facebook.instance.getSessionPermissionsOnServer((string error, List<string> permissions)=> {

            // Both null and empty strings count as no error.
            if(error != null && error != string.Empty) {
                _curRequestState = RequestState.Error;
                if(!onTitleScreen) {
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_PermissionSyncFailure, error);
                }
            } else {
                // Replaces the cached list wholesale with the server's answer.
                this.permissions = permissions;
                if(OnPermissionsUpdated != null) {
                    OnPermissionsUpdated(this, null);
                }

                if(!IsAuthorizedToPost() && !onTitleScreen) {
                    _curRequestState = RequestState.RequestInProgress;

                    string[] writePermissions = new [] {"publish_actions"};
                    if(GetInReauth()) {
                        ReauthCall reauthCall = new ReauthCall(writePermissions, FacebookCombo.reauthorizeWithPublishPermissions, FacebookSessionDefaultAudience.FACEBOOK_SESSION_DEFAULT_AUDIENCE_EVERYONE);
                        reauthQueue.Add(reauthCall);

                    } else {
                        SetInReauth(true);
                        FacebookCombo.reauthorizeWithPublishPermissions(writePermissions, FacebookSessionDefaultAudience.FACEBOOK_SESSION_DEFAULT_AUDIENCE_EVERYONE);
                    }
                    
                } else {
                    _curRequestState = RequestState.RequestSuccessful;
                }
            }
        });

        // Store this setting so if we have the username at the title screen we don't ask them again
        if (SaveData.Instance)
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_fb_connected", true); 

        // Raised straight away, before the permission callback above has answered.
        if(OnLoginStatusChanged != null) {
            OnLoginStatusChanged(this, null);
        }
    }

    /// <summary>
    /// Asks for user_actions.music if it is missing. Scraping is re-enabled even before the grant,
    /// so IsAuthorizedToReadMusic turns true once the permission arrives. If the permission is
    /// already held and scraping is off, scraping is switched back on and _curRequestState is left
    /// unchanged.
    /// </summary>
    public void AddReadMusicPermission() {
        if(!HasPermission("user_actions.music")) {
            EnableReadMusicPermission();
            _curRequestState = RequestState.RequestInProgress;
            string[] readPermissions = new [] {"user_actions.music"};

            if(GetInReauth()) {
                reauthQueue.Add(new ReauthCall(readPermissions, FacebookCombo.reauthorizeWithReadPermissions));
            } else {
                SetInReauth(true);
                FacebookCombo.reauthorizeWithReadPermissions(readPermissions);
            }

        } else {
            if(!disabledFBScraping){
                _curRequestState = RequestState.RequestSuccessful;
            } else {
                EnableReadMusicPermission();
            }

        }
    }

    /// <summary>
    /// Only sets the local flag; the Facebook permission itself is kept. IsAuthorizedToReadMusic
    /// then returns false.
    /// </summary>
    public void DisableReadMusicPermission() {
        //As long as we have the permission, set this as true. Technically this doesn't belong here, but there's no better fix for it
        disabledFBScraping = true;
        // Persisted so that Start restores the choice on the next run.
        PlayerPrefs.SetInt( kDisabledFBScrapingSetting, 1 );
        if(OnPermissionsUpdated != null) {
            OnPermissionsUpdated(this, null);
        }
    }

    public void EnableReadMusicPermission() {
        disabledFBScraping = false;
        PlayerPrefs.SetInt( kDisabledFBScrapingSetting, 0 );
        if(OnPermissionsUpdated != null) {
            OnPermissionsUpdated(this, null);
        }
    }

    void OnLoginFailure(P31Error error){
        _curRequestState = RequestState.Error;
        BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_LoginFailure, error.ToString());
    }

    /// <summary>
    /// Refreshes the permission list after a grant. SetInReauth(false) runs as soon as the request
    /// is issued, not inside the callback, so a queued reauthorization may start before this
    /// refresh returns.
    /// </summary>
    void OnReuthorizationSuccess(){

        //check permissions
        Facebook.instance.getSessionPermissionsOnServer((string error, List<string> permissions)=>{

            if(error != null && error != string.Empty) {
                _curRequestState = RequestState.Error;
                // Records the denial only once save data is loaded, since local data may not be
                // available before that.
                if(SaveData.Instance.hasLoaded) {
                    SaveData.Instance.GetPrivateData().GetLocalData().SetValue("user_denied_permissions", true);
                }
                if(!onTitleScreen) {
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_PermissionSyncFailure, error);
                }
            } else {
                this.permissions = permissions;
                _curRequestState = RequestState.RequestSuccessful;
            }
            // Raised for both error and success, so listeners recheck permissions either way.
            if(OnPermissionsUpdated != null) {
                OnPermissionsUpdated(this, null);
            }
        });
        SetInReauth(false);
    }
    /// <summary>
    /// Clearing the flag still advances the queue, so a failure does not stall later requests.
    /// </summary>
    void OnReuthorizationFailure(P31Error error){
        _curRequestState = RequestState.Error;
        BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_ReauthorizationFailure, string.Empty);

        if(OnPermissionsUpdated != null) {
            OnPermissionsUpdated(this, null);
        }

        SetInReauth(false);
    }

    /// <summary>
    /// Plugin callback for PostImage. On success it sets the shared-photo save flags and sends the
    /// game and analytics events; on failure it notifies the share UI. Only a null error counts as
    /// success.
    /// </summary>
    void OnPostImageComplete( string error, object result ){

        if(error != null ){
            BeatniksDebugMgr.LogError(error);
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_PostImageFailure, string.Empty);
            _curRequestState = RequestState.Error;
            HUDMgr.Instance.socialShareUI.FacebookSubmitFailed();
        }else{

            BeatniksDebugMgr.Log("Successfully posted image to Facebook!");
            HUDMgr.Instance.socialShareUI.FacebookSubmitSucceeded();
            _curRequestState = RequestState.RequestSuccessful;
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("shared_a_photo", true);
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("shared_a_photo_facebook", true);

            EventMgr.Instance.ReportGameEvent("shared_a_photo");
            Analytics.Instance.PostEvent("photo_shared_facebook");
        }
    }

    /// <summary>
    /// Dialog results are only logged; InviteFriendsCoroutine has already marked success when it
    /// showed the dialog.
    /// </summary>
    void OnDialogCompleted(string url) {
        Debug.Log(url);
    }
    void OnDialogFailed(P31Error error) {
        Debug.Log(error);
    }

    public bool IsSessionValid(){
        bool retVal = FacebookCombo.isSessionValid();
        return retVal;
    }

    bool IsAuthorizedToPost(){
        foreach(string item in permissions){
            if(item == "publish_actions")
            return true;
        }
        return false;
    }

    /// <summary>
    /// Requires both the granted permission and scraping not switched off by the user.
    /// </summary>
    public bool IsAuthorizedToReadMusic() {
        return HasPermission("user_actions.music") && !disabledFBScraping;
    }

    bool IsAuthorizedToViewFriends() {
        return HasPermission("user_friends");
    }

    bool HasPermission(string permission) {
        foreach(string item in permissions) {
            if(item == permission)
                return true;
        }
        return false;
    }

    /// <summary>
    /// OnLoginStatusChanged is raised right after the plugin logout call.
    /// </summary>
    public void Logout(){
        FacebookCombo.logout();
        if(OnLoginStatusChanged != null) {
            OnLoginStatusChanged(this, null);
        }

    }

    /// <summary>
    /// Returns true only when a session exists and a request is still in progress; with no session
    /// it returns false whatever the state says.
    /// </summary>
    public bool Preparing(){
        // We should be checking our facebook state, too, just in case we haven't finished logging in

        if(!IsSessionValid()) {
            return false;
        }

        if(_curRequestState == RequestState.RequestInProgress) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ids are appended to the caller's list, which is not cleared first. The caller polls the
    /// request state to know when the list is filled, though the state is set to success just
    /// before parsing.
    /// </summary>
    public void RetrieveFacebookFriends(List<string> friendIds) {
        _curRequestState = RequestState.RequestInProgress;

        if(!IsAuthorizedToViewFriends()) {
            _curRequestState = RequestState.Error;
        } else {
            Facebook.instance.graphRequest("me/friends", (error, result) => {
                if(!string.IsNullOrEmpty(error)) {
                    _curRequestState = RequestState.Error;
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_FetchMusicFailure, error);
                    return;
                }
                _curRequestState = RequestState.RequestSuccessful;
                SimpleJSON.JSONNode allSongsJSON = SimpleJSON.JSON.Parse(result.ToString());
                SimpleJSON.JSONArray songsJSON = allSongsJSON["data"].AsArray;

                foreach(SimpleJSON.JSONNode friend in songsJSON) {
                    friendIds.Add((string)friend["id"]);
                }
            });
        }
    }

    /// <summary>
    /// Results go into the caller's container. "0" is written when there is no session or the graph
    /// request fails, so callers should check the state before trusting the id.
    /// </summary>
    public void GetFacebookID(DataContainer<string> id) {
        _curRequestState = RequestState.RequestInProgress;

        if(!IsSessionValid()) {
            _curRequestState = RequestState.Error;
            id.data = "0";
        } else {
            Facebook.instance.graphRequest("me", (error, result) => {
                if(!string.IsNullOrEmpty(error)) {
                    _curRequestState = RequestState.Error;
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_FetchMusicFailure, error);
                    id.data = "0";
                    return;
                }
                _curRequestState = RequestState.RequestSuccessful;
                SimpleJSON.JSONNode allDataJSON = SimpleJSON.JSON.Parse(result.ToString());
                Debug.Log(allDataJSON["id"]);
                id.data = (string)allDataJSON["id"];
            });
        }
    }

    /// <summary>
    /// On success the caller's list is replaced with one FacebookSong per listen; on error the list
    /// is left untouched.
    /// </summary>
    public void RetrieveMusicFromFeed(List<FacebookSong> songs) {
        _curRequestState = RequestState.RequestInProgress;

        if(!IsAuthorizedToReadMusic()) {
            _curRequestState = RequestState.Error;
        } else {
            Facebook.instance.graphRequest("me/music.listens", (error, result) => {
                if(!string.IsNullOrEmpty(error)) {
                    _curRequestState = RequestState.Error;
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Facebook_FetchMusicFailure, error);
                    return;
                }

                songs.Clear();

                SimpleJSON.JSONNode allSongsJSON = SimpleJSON.JSON.Parse(result.ToString());
                SimpleJSON.JSONArray songsJSON = allSongsJSON["data"].AsArray;

                foreach(SimpleJSON.JSONNode o in songsJSON.Childs) {
                    // Each entry stores the song title, the posting app's name and the publish
                    // time as whole seconds since Utl.epoch. The time is parsed with the invariant
                    // culture, converted to UTC, then the epoch is subtracted.
                    FacebookSong fbSong = new FacebookSong((string)o["data"]["song"]["title"], (string)o["application"]["name"], (long)(DateTime.Parse((string)o["publish_time"], System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime() - Utl.epoch).TotalSeconds);
                    songs.Add(fbSong);                    
                }

                _curRequestState = RequestState.RequestSuccessful;

            });
        }
    }

    public void InviteFriends(){
        StartCoroutine(InviteFriendsCoroutine());
    }

    /// <summary>
    /// If there is no session, it logs in first and waits frame by frame until the login callbacks
    /// leave the in-progress state. It stops with Error if the session is still invalid. Then it
    /// shows the app-requests dialog.
    /// </summary>
    IEnumerator InviteFriendsCoroutine(){
        _curRequestState = RequestState.RequestInProgress;
        //if not setup, do login
        if(!IsSessionValid()) {
            EnsureLoggedIn();

            // This only ends once OnLoginSuccess's permission callback or OnLoginFailure changes
            // the state. Login alone sets in progress again, so the wait lasts until permissions
            // are synced.
            while(GetRequestState() == RequestState.RequestInProgress) {
                yield return new WaitForEndOfFrame();
            }

            if(!IsSessionValid()) {
                _curRequestState = RequestState.Error;
                yield break;
            }
        }

        Dictionary<string, string> args = new Dictionary<string, string>();
        args["message"] = TextDataMgr.Instance.GetString("invite_message_message");
        args["title"] = TextDataMgr.Instance.GetString("invite_message_title");
        args["appid"] = appId;
        args["redirecturi"] = FacebookCombo.getAppLaunchUrl();
        FacebookCombo.showDialog("apprequests", args);

        // Success means the dialog was shown, not that any invite was sent.
        _curRequestState = RequestState.RequestSuccessful;
    }

    void PrintPermissons() {
        string retString = "permissions: ";
        foreach(string item in permissions) {
            retString = retString + item + ", ";
        }
        Debug.Log(retString);
    }

    bool GetInReauth() {
        return requestingAuthorization;
    }

    /// <summary>
    /// Acts only when the flag actually changes. On clearing, it takes the oldest queued call,
    /// invokes it, and sets the flag back to true. For example, with calls A and B queued,
    /// finishing the current request starts A, and B waits for A's success or failure callback. On
    /// setting, the recursive call does nothing further because the flag is already true.
    /// </summary>
    void SetInReauth(bool b) {
        if(b != requestingAuthorization) {
            requestingAuthorization = b;
            if(!b  && reauthQueue.Count > 0){
                ReauthCall call = reauthQueue[0];
                reauthQueue.RemoveAt(0);
                call.GetPermissions(call.permissions);
                call.GetPermissionsDefaultAudience(call.permissions, call.defaultAudience);
                SetInReauth(true);
            }
        }
    }
}
