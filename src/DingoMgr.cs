/*
 * Signs the player in to the game server through Google Play Games on Android, then fetches remote
 * config, friend save data and cloud save URLs using the session id that sign-in returns.
 * AuthenticateUser drives a Java authentication object and waits for Unity messages that set the
 * connected, error and retrying flags; it then requests the friend list and sends the
 * authorization code and Plus id to the server. ProcessAuthenticationResponse stores the session
 * id and raises the authentication events. The fetch coroutines build bodies with
 * DingoJSONBuilder, put the session id into the URL and read a numeric "result" field as a
 * DingoReturnCode. SendRequest re-authenticates and resends once when there is no session or the
 * server rejects it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

/// <summary>
/// Codes read from the "result" field of server replies; zero is success and each failure is
/// negative.
/// </summary>
public enum DingoReturnCode
{
    R_SUCCESS = 0,
    R_OUT_OF_MEM = -1,
    R_PARSE_ERR = -2,
    R_OAUTH_FAIL = -3,
    R_BAD_REQUEST = -4,
    R_FACEBOOK_FAIL= -5,
    R_BAD_LIMIT = -6,
    R_BAD_GUID = -7,
    R_ITUNES_POST_FAIL = -1001,
    R_ITUNES_VERIFY = -1002,
    R_ITUNES_STATUS = -1003,
    R_FRIENDS_LIST_FAIL = -2001,
    R_CLOUD_SAVE_FAIL = -3001,
    R_DB_WRITE = -4001,
    R_DB_READ = -4002,
    R_ITT_EVENT_POST_FAIL = -5001,
    R_GAME_EVENT_SAVE_FAIL = -6001,
    R_PRIVATE_DATA_FETCH_FAIL = -7001,
    R_FRIEND_FETCH_FAIL = -8001,
    R_PUBLIC_DATA_FETCH_FAIL = -9001,
}

public class DingoMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still refers to this object.
    /// </summary>
    public static DingoMgr Instance { get; private set; }

    public event DefaultHandler OnAuthenticationFailed;
    public event DefaultHandler OnAuthenticationSucceeded;
    public event DefaultHandler OnAuthenticationCanceled;

    // Server connectivity
    private bool isAuthenticated = false;
    /// <summary>
    /// Set true when a config fetch fails and false when one succeeds; read through
    /// GetLocalSaveDataOnly.
    /// </summary>
    private bool localSaveDataOnly = false;
    /// <summary>
    /// Empty until authentication succeeds and again after InvalidateSession; the fetch URLs are
    /// built as BASE_URL + session id + path.
    /// </summary>
    private string dingoSessionId = string.Empty;

    private string publicCloudSaveURL;
    private string cloudSaveURL;
    private string cloudLoadURL;

    /// <summary>
    /// The newsfeed events node from the last successful config reply, or null.
    /// </summary>
    private JSONNode newsfeedData;
    
    public static string BASE_URL = "https://bn-prod.gameservice.example/5/and/";
    static string FETCH_PUBLIC_DATA = "/remoteconfig/fetchpublicdata/";
    static string FETCH_CONFIG_DATA = "/remoteconfig/getconfig/";
    static string FETCH_BUNDLE_DATA = "assetbundles/";
    
    // Friends
    private bool friendIDsReady = false;
    
    private List<string> friendIDs = new List<string>();
    /// <summary>
    /// True while FetchConfigDataCoroutine runs; the newsfeed and URL getters wait on it instead of
    /// starting a second fetch.
    /// </summary>
    private bool isFetchingConfig = false;
    
    // URLs
    static string AUTH_URL = "auth/authenticate_by_oauth_access_token/";

    // Java Abstraction Objects
    private AndroidJavaObject javaActivity;
    private AndroidJavaObject authentication;

    private GooglePlayGames_Android googlePlayGames;
    
    /// <summary>
    /// connected, error and retrying are set by the message handlers below and polled every frame
    /// by AuthenticateUser.
    /// </summary>
    private bool connected = false;
    private bool error = false;
    private bool retrying = false;

    /// <summary>
    /// Cleared by SendRequest during its own re-authentication, so a parse failure there is logged
    /// and raises OnAuthenticationFailed but is not passed to BeatniksErrorHandler.
    /// </summary>
    private bool canIssueAuthError = true;
    
    void Awake()
    {
        Instance = this;
        // Hands this GameObject's name to the Java authentication object, the name Unity messages
        // to this object are addressed by.
        PlatformAwake();
    }
    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        PlatformOnDestroy();
    }

    void ProcessAuthenticationResponse(string response)
    {
        // An empty or null reply counts as a failed sign-in; AuthenticateUser passes string.Empty
        // for network errors and failed pre-checks, and this path sends no error report.
        if (response == string.Empty || response == null)
        {
            BeatniksDebugMgr.LogWarning("Authentication failure: 404");
            isAuthenticated = false;

            if (OnAuthenticationFailed != null)
            {
                OnAuthenticationFailed(this, null);
            }

        }
        else
        {
            try
            {
                JSONNode json = JSON.Parse(response);
                // The integer result is cast straight to the enum, so -3 becomes R_OAUTH_FAIL.
                DingoReturnCode returnCode = (DingoReturnCode)json["result"].AsInt;

                if (returnCode != DingoReturnCode.R_SUCCESS)
                {
                    BeatniksDebugMgr.LogError("Authentication failure: " + returnCode);
                    isAuthenticated = false;
                    if (OnAuthenticationFailed != null)
                    {
                        OnAuthenticationFailed(this, null);
                    }
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Dingo_AuthFailure, returnCode.ToString());
                }
                else
                {
                    isAuthenticated = true;
                    // This id is spliced into every fetch URL and replaces the placeholder in
                    // SendRequest.
                    dingoSessionId = (string)json["response"]["session_id"];

                    BeatniksDebugMgr.LogWarning("Authentication success!");
                    if (OnAuthenticationSucceeded != null)
                    {
                        OnAuthenticationSucceeded(this, null);
                    }
                    
                    string publicid = (string) json["response"]["public_id"];
                }
            }
            catch
            {
                // Any exception in parsing, or in a handler of OnAuthenticationSucceeded, lands
                // here and is treated as a failure.
                BeatniksDebugMgr.LogWarning("Authentication failure: Parsing error");

                isAuthenticated = false;
                if (OnAuthenticationFailed != null)
                {
                    OnAuthenticationFailed(this, null);
                }
                if (canIssueAuthError)
                {
                    BeatniksErrorHandler.ReportError(BeatniksErrorCode.Dingo_AuthFailure, string.Empty);
                }
            }
        }
    }
    bool OnlineRequired()
    {
        return OTAAssetMgr.Instance.MustLoadData();
    }

    public bool IsAuthenticated()
    {
        return isAuthenticated;
    }
    public string GetDingoSessionId()
    {
        return dingoSessionId;
    }
    public string GetDingoSessionPlaceholderString()
    {
        // URLs given to SendRequest contain this literal, which is replaced by the current session
        // id before each send.
        return "SESSION_ID";
    }  
    
    void AuthenticationFailed(string message)
    {
        BeatniksDebugMgr.LogWarning(message);
        
        if (OnAuthenticationFailed != null)
        {
            OnAuthenticationFailed(this, null);
        }
    }
    
    /// <summary>
    /// Also clears the cloud URLs, so the URL getters fetch config again after the next sign-in.
    /// </summary>
    public void InvalidateSession()
    {
        isAuthenticated = false;
        friendIDsReady = false;
        friendIDs.Clear();
        dingoSessionId = string.Empty;
        publicCloudSaveURL = null;
        cloudSaveURL = null;
        cloudLoadURL = null;
        
        if (OnAuthenticationCanceled != null)
        {
            OnAuthenticationCanceled(this, null);
        }
    }
    
    // Friends
    public void FetchFriendData(int count, Action<List<PublicSaveData>> successCallback, Action<string> errorCallback)
    {
        StartCoroutine(FetchFriendDataCoroutine(count, successCallback, errorCallback));
    }
    IEnumerator FetchFriendDataCoroutine(int count, Action<List<PublicSaveData>> successCallback, Action<string> errorCallback)
    {
        // Fails at once without a session; errorCallback is called here without a null check.
        if (!IsAuthenticated())
        {
            errorCallback("Not authenticated");
            yield break;
        }
        
        string url = BASE_URL + dingoSessionId + FETCH_PUBLIC_DATA;
        
        DingoJSONBuilder form = new DingoJSONBuilder();
        // A count of 10 produces the body {"numToFetch":"10"}, since the int overload quotes by
        // default.
        form.AddField("numToFetch", count);
        
        WWW www = new WWW(url, form.GetBytes(), form.GetHeaders());
        yield return www;
        
        if (www.error != null && www.error != string.Empty)
        {
            errorCallback("WWW error: " + www.error);
        }
        else
        {
            JSONNode json;
            DingoReturnCode result;

            try
            {
                json = JSON.Parse(www.text);
                result = (DingoReturnCode)json["result"].AsInt;
            }
            catch (Exception e)
            {
                errorCallback("Exception: " + e.Message);
                yield break;
            }

            if (result == DingoReturnCode.R_SUCCESS)
            {
                JSONNode response = json["response"];
                
                // Each friend's public save is downloaded in turn through SaveData, one after
                // another, before the success callback gets the full list.
                List<PublicSaveData> saves = new List<PublicSaveData>(response.Count);
                for (int i = 0; i < response.Count; ++i)
                {
                    string loadURL = (string)response[i]["public_save_data_get_url"];
                    PublicSaveData save = new PublicSaveData();

                    yield return StartCoroutine(SaveData.Instance.GetPublicDataFromURL(loadURL, save));

                    saves.Add(save);
                }

                successCallback(saves);
            }
            else
            {
                errorCallback("Dingo error: " + result);
            }
        }
    }
            
    public void FetchConfigData(Action successCallback, Action<string> errorCallback)
    {
        StartCoroutine(FetchConfigDataCoroutine(successCallback, errorCallback));
    }
    IEnumerator FetchConfigDataCoroutine(Action successCallback, Action<string> errorCallback)
    {
        // Set before the authentication check, so waiters see a fetch in progress until every exit
        // path clears it.
        isFetchingConfig = true;
        if (!IsAuthenticated())
        {
            if (errorCallback != null)
            {
                errorCallback("Not authenticated");
            }
            isFetchingConfig = false;
            yield break;
        }

        string url = BASE_URL + dingoSessionId + FETCH_CONFIG_DATA;
        
        DingoJSONBuilder form = new DingoJSONBuilder();

        // Check if async call to fetch friends has completed
        while (!friendIDsReady)
        {
            // Waits for OnFriendListCompleted, which follows the GetFriends call made during
            // sign-in; if that never arrives, this coroutine keeps waiting.
            yield return new WaitForEndOfFrame();
        }

        form.AddField("friendGuids", friendIDs);

        // Wait until facebook servic has initialized and is logged in or concludes there is no active session
        while (BeatniksFacebookMgr.Instance.Preparing())
        {
            // Facebook data is optional: the id and friends are added only when a Facebook session
            // is valid.
            yield return new WaitForEndOfFrame();
        }
        if (BeatniksFacebookMgr.Instance.IsSessionValid())
        {
            DataContainer<string> fbId = new DataContainer<string>();
            BeatniksFacebookMgr.Instance.GetFacebookID(fbId);

            while (BeatniksFacebookMgr.Instance.GetRequestState() == BeatniksFacebookMgr.RequestState.RequestInProgress)
            {
                yield return new WaitForEndOfFrame();
            }

            // An id of "0" is not sent.
            if (fbId.data != "0")
            {
                form.AddField("facebook_user_id", fbId.data);
            }
            
            List<string> friendIds = new List<string>();
            BeatniksFacebookMgr.Instance.RetrieveFacebookFriends(friendIds);

            while (BeatniksFacebookMgr.Instance.GetRequestState() == BeatniksFacebookMgr.RequestState.RequestInProgress)
            {
                yield return new WaitForEndOfFrame();
            }

            if (friendIds.Count > 0)
            {
                form.AddField("fbFriendGuids", friendIds);
            }
        }

        Debug.Log(form.GetString());
        // Sent as a POST to BASE_URL + session id + config path.
        HTTP.Request req = new HTTP.Request("POST", url, form.GetBytes());

        yield return req.Send();

        if (req.exception != null)
        {
            if (errorCallback != null)
            {
                errorCallback("WWW error: " + req.exception);
            }
        }
        else
        {
            try
            {
                JSONNode json = JSON.Parse(req.response.Text);
                DingoReturnCode result = (DingoReturnCode)json["result"].AsInt;
                if (result == DingoReturnCode.R_SUCCESS)
                {
                    JSONNode response = json["response"];
                    
                    // These are the URLs handed out by GetCloudSaveURLsCoroutine and
                    // GetCloudLoadURLCoroutine.
                    publicCloudSaveURL = (string)response["public_save_data_put_url"];
                    cloudSaveURL = (string)response["private_save_data_put_url"];
                    cloudLoadURL = (string)response["private_save_data_get_url"];
                    localSaveDataOnly = false;
                    
                    try
                    {
                        // A missing newsfeed leaves newsfeedData null instead of failing the whole
                        // fetch.
                        newsfeedData = response["newsfeed"]["events"];
                    }
                    catch
                    {
                        newsfeedData = null;
                    }
                    
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                }
                else
                {
                    // A non-success result or a parse exception switches saving to local-only
                    // mode.
                    localSaveDataOnly = true;
                    
                    if (errorCallback != null)
                    {
                        errorCallback("Dingo error: " + result);
                    }
                }
            }
            catch (Exception e)
            {
                localSaveDataOnly = true;

                if (errorCallback != null)
                {
                    errorCallback("Exception: " + e.Message);
                }
                else
                {
                    Debug.LogException(e);
                }
            }
        }
        // Reached after success and after every error, so the getters waiting on the flag resume.
        isFetchingConfig = false;
    }
    public void FetchUnauthenticatedConfigData(Action<string, JSONNode> successCallback, Action<string> errorCallback)
    {
        StartCoroutine(FetchUnauthenticatedConfigDataCoroutine(successCallback, errorCallback));
    }
    IEnumerator FetchUnauthenticatedConfigDataCoroutine(Action<string, JSONNode> successCallback, Action<string> errorCallback)
    {
        // This URL has no session id, and the only field is the client version.
        string url = BASE_URL + FETCH_BUNDLE_DATA;
        
        DingoJSONBuilder form = new DingoJSONBuilder();
        form.AddField("client_id", Version.VERSION);
        
        HTTP.Request req = new HTTP.Request("GET", url, form.GetBytes());
        // Uses the global net_timeout setting, or 5 when DataMgr is absent.
        req.timeout = DataMgr.Instance ? DataMgr.Instance.GetFileArray("global").GetTaggedFloat("net_timeout", 5) : 5;
        yield return req.Send();
        
        if (req.exception != null)
        {
            // errorCallback is called here without a null check, unlike the branches below.
            errorCallback("WWW error: " + req.exception);
        }
        else
        {
            try
            {
                JSONNode json = JSON.Parse(req.response.Text);
                DingoReturnCode result = (DingoReturnCode)json["result"].AsInt;
                if (result == DingoReturnCode.R_SUCCESS)
                {
                    JSONNode response = json["response"];
                  
                    if (successCallback != null)
                    {
                        // The success callback receives the config string and the assets node.
                        successCallback((string)response["config"], response["assets"]);
                    }
                }
                else
                {
                    if (errorCallback != null)
                    {
                        errorCallback("Dingo error: " + result);
                    }
                }
            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    errorCallback("Exception: " + e.Message);
                }
                else
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public JSONNode GetNewsfeed()
    {
        return newsfeedData;
    }
    public IEnumerator GetNewsfeedCoroutine(DataContainer<JSONNode> newsfeed)
    {
        // Starts a fetch only if none is running, then waits for whichever fetch is active; the
        // newsfeed is read even after a failed fetch, so it may be null or from an earlier fetch.
        if (!isFetchingConfig)
        {
            yield return StartCoroutine(FetchConfigDataCoroutine(null, null));
        }
        while (isFetchingConfig)
        {
            yield return null;
        }

        newsfeed.data = newsfeedData;
    }
    public IEnumerator GetCloudSaveURLsCoroutine(DataContainer<string> publicURL, DataContainer<string> privateURL)
    {
        if (!isFetchingConfig)
        {
            // Fetches only when no private save URL is cached; a cached URL is returned without
            // contacting the server.
            if (cloudSaveURL == null || cloudSaveURL == string.Empty)
            {
                yield return StartCoroutine(FetchConfigDataCoroutine(null, null));
            }
        }
        while (isFetchingConfig)
        {
            yield return null;
        }

        // Both may be null if the fetch failed or there is no session.
        privateURL.data = cloudSaveURL;
        
        publicURL.data = publicCloudSaveURL;
    }
    public IEnumerator GetCloudLoadURLCoroutine(DataContainer<string> url)
    {
        if (!isFetchingConfig)
        {
            if (cloudLoadURL == null || cloudLoadURL == string.Empty)
            {
                yield return StartCoroutine(FetchConfigDataCoroutine(null, null));
            }
        }
        while (isFetchingConfig)
        {
            yield return null;
        }

        url.data = cloudLoadURL;
    }
    
    // Utilities
    public IEnumerator SendRequest(HTTP.Request req, DataContainer<JSONNode> response = null)
    {
        JSONNode json = null;

        // Kept with the placeholder still in it, so the session id can be substituted again after
        // re-authentication.
        string originalURL = req.uri.ToString();

        if (isAuthenticated)
        {
            req.uri = new Uri(originalURL.Replace(GetDingoSessionPlaceholderString(), GetDingoSessionId()));

            yield return req.Send();
    
            json = ParseResponse(req);
            if (json == null)
                yield break;
        }

        // Re-authenticates when there is no session or the first reply is R_OAUTH_FAIL; json is
        // read only when isAuthenticated was true, because the || short-circuits otherwise.
        if (isAuthenticated == false || json["result"].AsInt == (int)(DingoReturnCode.R_OAUTH_FAIL))
        {
            canIssueAuthError = false;
            yield return StartCoroutine(AuthenticateUser());
            canIssueAuthError = true;
            
            // A failed sign-in leaves response.data untouched.
            if (!isAuthenticated)
            {
                BeatniksDebugMgr.LogWarning("AUTHENTICATION FAILED; COULD NOT AUTHENTICATE");
                yield break;
            }
            
            req.uri = new Uri(originalURL.Replace(GetDingoSessionPlaceholderString(), GetDingoSessionId()));

            yield return req.Send();
            // The resend checks the response the same way as the first send.
            json = ParseResponse(req);
            if (json == null)
                yield break;

            // A second R_OAUTH_FAIL is only logged, and the reply is still handed back to the
            // caller.
            if (json["result"].AsInt == (int)(DingoReturnCode.R_OAUTH_FAIL))
            {
                BeatniksDebugMgr.LogWarning("AUTHENTICATION FAILED; COULD NOT AUTHENTICATE");
            }
        }
        
        // response is optional; callers that pass null get no result.
        if (response != null)
        {
            response.data = json;
        }
    }
    
    // The response's JSON, or null, with a warning, when no response or no JSON came back.
    JSONNode ParseResponse(HTTP.Request req)
    {
        // With no response object at all, this returns null without parsing.
        JSONNode json = req.response != null ? JSON.Parse(req.response.Text) : null;
        if (json == null)
            BeatniksDebugMgr.LogWarning("BAD RESPONSE");
        return json;
    }

    public bool GetLocalSaveDataOnly()
    {
        return localSaveDataOnly;
    }

    void PlatformAwake()
    {
        using (AndroidJavaClass activityClass = new AndroidJavaClass("com.mileviomusic.beatniks.BeatniksActivity"))
        {
            javaActivity = activityClass.GetStatic<AndroidJavaObject>("context");
            authentication = javaActivity.Call<AndroidJavaObject>("getAuthentication");
            authentication.Call("setUnityAuthenticationObject", gameObject.name);
        }
    }

    void PlatformOnDestroy()
    {
    }

    public void Authenticate()
    {
        StartCoroutine(AuthenticateUser());
    }
    IEnumerator AuthenticateUser()
    {
        error = false;
        connected = false;
        retrying = false;

        // Skips Google Play sign-in when it has already failed or auto login is off, and reports a
        // failed authentication instead.
        if (GameServicesMgr.Instance.HasFailedLogin() || GameServicesMgr.Instance.IsAutoLogInDisabled())
        {
            BeatniksDebugMgr.LogWarning("Google play has already failed login");
            ProcessAuthenticationResponse(string.Empty);
            yield break;
        }
        
        // Disconnecting first forces a fresh connect, whose outcome the loop below waits for.
        if (authentication.Call<bool>("isConnected"))
        {
            authentication.Call("disconnect");
        }
        authentication.Call("connect");
        
        // Ends when OnGooglePlayConnectionSucceededMsg or OnGooglePlayConnectionFailedMsg arrives;
        // if neither does, the coroutine keeps waiting.
        while (!connected && !error)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (error)
        {
            AuthenticationFailed("Authentication error: Unable to log into Google Play Game Services");
            yield break;
        }
        
        Debug.Log("Call 1");
        string authToken = authentication.Call<string>("getAuthorizationCode");
        // With no code yet, it waits for OnRetryAuthenticationMsg if the Java side reports a
        // retry, then asks once more; without a retry it asks again at once.
        if (authToken == null)
        {
            if (authentication.Call<bool>("getRetrying"))
            {
                retrying = true;
                
                while (retrying)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            
            Debug.Log("Call 2");
            authToken = authentication.Call<string>("getAuthorizationCode");
        }
        
        if (authToken == null)
        {
            AuthenticationFailed("Authentication error: Unable to get authorization token");
            yield break;
        }
        
        // Starts the asynchronous friend fetch now so that FetchConfigDataCoroutine's wait on
        // friendIDsReady can end.
        GetFriends();
        
        string gPlusId = authentication.Call<string>("getPlusId");
        if (string.IsNullOrEmpty(gPlusId))
        {
            Debug.LogError("No Google Plus ID");
            ProcessAuthenticationResponse(string.Empty);
            yield break;
        }
        
        DingoJSONBuilder form = new DingoJSONBuilder();
        form.AddField("platform", "and");
        // Sent through the escaping string overload, so the token and Plus id are URI-escaped in
        // the body.
        form.AddField("accessToken", authToken);
        form.AddField("gPlusId", gPlusId);
        form.AddField("language", "eng");
        form.AddField("locale", "na");
        
        HTTP.Request req = new HTTP.Request("GET", BASE_URL + AUTH_URL, form.GetBytes());
        req.timeout = DataMgr.Instance ? DataMgr.Instance.GetFileArray("global").GetTaggedFloat("net_timeout", 5) : 5;

        yield return req.Send();

        // Network exceptions and missing responses both go through the empty-reply failure path.
        if (req.exception != null)
        {
            Debug.Log(req.exception);
            ProcessAuthenticationResponse(string.Empty);
        }
        else
        {
            ProcessAuthenticationResponse(req.response != null ? req.response.Text : string.Empty);
        }
    }

    void GetAuthenticationCode()
    {
        Debug.Log("Call 0");
        // Only logs whether an authorization code is available; nothing is stored.
        string authCode = authentication.Call<string>("getAuthorizationCode");
        Debug.Log(string.IsNullOrEmpty(authCode) ? "No authorization code" : "Authorization code received");
    }
    
    /// <summary>
    /// Unity message handlers called from the Java side; each sets one flag that AuthenticateUser
    /// polls.
    /// </summary>
    public void OnRetryAuthenticationMsg(string msg)
    {
        retrying = false;
    }
    
    public void OnGooglePlayConnectionSucceededMsg(string msg)
    {
        connected = true;
    }

    public void OnGooglePlayConnectionFailedMsg(string msg)
    {
        error = true;
    }
    
    // Friends
    public void GetFriends()
    {
        // Marks the list stale before asking Java, so FetchConfigDataCoroutine waits for the new
        // list.
        friendIDsReady = false;
        authentication.Call("getFriends");
    }
    public void OnFriendListCompleted()
    {
        // Copies the friend ids out of the Java object by index, replacing the previous list, and
        // only then marks it ready.
        int count = authentication.Call<int>("getNumFriends");
        friendIDs.Clear();
        for (int i = 0; i < count; ++i)
        {
            friendIDs.Add(authentication.Call<string>("getFriend", i));
        }
        friendIDsReady = true;
    }

    public string GetUID()
    {
        // Asks Java on each call; the id is not cached here.
        return authentication.Call<string>("getPlusId");
    }
}
