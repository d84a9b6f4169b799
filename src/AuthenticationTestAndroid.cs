/*
 * Drives an Android-side authentication object from Unity. Start gets that object through the
 * activity's static context, registers this GameObject's name with it and connects. The public
 * ...Msg methods each take one string and respond by fetching the authorization code or by
 * reconnecting. Each mouse click toggles between disconnecting and connecting.
 */
using UnityEngine;
public class AuthenticationTestAndroid : MonoBehaviour
{
    AndroidJavaObject javaActivity;
    AndroidJavaObject authentication;
    /// <summary>
    /// Starts true because Start already calls connect, so the first click disconnects; the flag
    /// tracks the calls made, not a confirmed connection state.
    /// </summary>
    bool connected = true;

    void GetAuthenticationCode()
    {
        Debug.Log(authentication.Call<string>("getAuthorizationCode"));
    }

    public void OnRetryAuthenticationMsg(string msg)
    {
        Debug.Log("Retrying");
        GetAuthenticationCode();
    }

    public void OnGooglePlayConnectionSucceededMsg(string msg)
    {
        GetAuthenticationCode();
    }
    public void OnGooglePlayConnectionFailedMsg(string msg)
    {
        Debug.Log("Retrying");
        // A failed connection reconnects at once, with no limit on the number of attempts.
        authentication.Call("connect");
    }

	void Start ( ) 
	{
        using (AndroidJavaClass javaClass = new AndroidJavaClass("com.mileviomusic.beatniks.BeatniksActivity"))
        {
            javaActivity = javaClass.GetStatic<AndroidJavaObject>("context");
            authentication = javaActivity.Call<AndroidJavaObject>("getAuthentication");
            authentication.Call("setUnityAuthenticationObject", gameObject.name);
        }
        authentication.Call("connect");
	}
	
	// Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!connected )
            {
                Debug.Log("Connecting");					    
                authentication.Call("connect");
                connected = true;
            }
            else
            {	
                Debug.Log("Disconnecting");
                authentication.Call("disconnect");
                connected = false;
            }
        }
    }
}
