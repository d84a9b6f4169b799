/*
 * Sends test requests to an authentication server and logs each reply's body and headers to the
 * Unity console. Start launches one coroutine, AuthenticateUserIOS0. Every coroutine works the
 * same way: it fills a form or body from the static credentials and fixed sample values,
 * constructs a WWW, yields until the request finishes, then logs the reply. The three iOS variants
 * carry the same fields in three encodings: one escaped raw body, a single form field named
 * params, or separate form fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AuthenticationTest : MonoBehaviour
{
    public AuthenticationTest() { }

    private static string USERNAME = "testplayer";
    private static string PASSWORD = "<PASSWORD>";
    private static string CREATE_URL = "http://auth-test.example:81/1/pc/auth/create/";
    private static string AUTH_URL = "http://auth-test.example:81/1/pc/auth/authenticate_by_password/";
    private static string AUTH_URL_IOS = "http://auth-test.example:81/1/ios/auth/authenticate_by_gamecenter/";

    /// <summary>
    /// Result codes for the server's replies: the one success value is positive, every error is
    /// negative, and some values in between are skipped.
    /// </summary>
    public enum ReturnCodes
    {
        R_SUCCESS = 1,
        E_UNKNOWN = -1,
        E_AUTHENTICATION_FAILED = -3,
        E_INVALID_REQUEST = -4,
        E_ACCOUNT_EXISTS = -6,
        E_BAD_PASSWORD = -7,
        E_BAD_USERNAME = -8,
        E_INVALID_HOST = -9,
        E_SERVICE_DOWN = -11
    }

    void Start()
    {
        StartCoroutine(AuthenticateUserIOS0());
    }

    void Update()
    {
    }


    IEnumerator CreateUser()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", USERNAME);
        form.AddField("password", PASSWORD);

        WWW www = new WWW(CREATE_URL, form);
        // Yielding the WWW suspends the coroutine until the request completes, so text and
        // responseHeaders are read only after the reply has arrived.
        yield return www;

        Debug.Log(www.text);
        foreach (KeyValuePair<string, string> kvp in www.responseHeaders)
        {
            Debug.Log(kvp.Key + " : " + kvp.Value);
        }
    }

    IEnumerator AuthenticateUser()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", USERNAME);
        form.AddField("password", PASSWORD);
        // Language and locale are sent along with the credentials here, but not when the account
        // is created.
        form.AddField("language", "eng");
        form.AddField("locale", "na");

        WWW www = new WWW(AUTH_URL, form);
        yield return www;

        Debug.Log(www.text);
        foreach (KeyValuePair<String, String> kvp in www.responseHeaders)
        {
            Debug.Log(kvp.Key + " : " + kvp.Value);
        }
    }

    IEnumerator AuthenticateUserIOS0()
    {
        string json = string.Empty;
        json += "params = { ";
        json += "platform: 'ios',  ";
        json += "publicKeyUrl: 'asdf0',  ";
        json += "signature: 'asdf0',  ";
        json += "salt: 'asdf0',  ";
        json += "playerID: 'asdf0',  ";
        json += "bundleID: 'asdf0',  ";
        json += "displayName: 'asdf0',  ";
        json += "language: 'eng',  ";
        json += "locale: 'na',  ";
        json += "timestamp: 1234";
        json += "}";

        // The body is percent-escaped so that spaces, braces and quotes survive form decoding;
        // EscapeUriString leaves plus signs as they are, and a form decoder would read them as
        // spaces, so they are escaped by hand next.
        json = System.Uri.EscapeUriString(json);
        json = json.Replace("+", "%2B");

        Dictionary<string, string> headers = new Dictionary<string, string>();
        // With a raw byte body, this header is what declares the content type to the server.
        headers.Add("Content-Type", "application/x-www-form-urlencoded");

        WWW www = new WWW(AUTH_URL_IOS, System.Text.Encoding.UTF8.GetBytes(json), headers);
        yield return www;
        Debug.Log("www returned");
        Debug.Log(www.text);
        foreach (KeyValuePair<String, String> kvp in www.responseHeaders)
        {
            Debug.Log(kvp.Key + " : " + kvp.Value);
        }
    }

    IEnumerator AuthenticateUserIOS1()
    {
        string json = string.Empty;
        json += " {";
        json += "platform: 'ios',  ";
        json += "publicKeyUrl: 'asdf1',  ";
        json += "signature: 'asdf1',  ";
        json += "salt: 'asdf1',  ";
        json += "playerID: 'asdf1',  ";
        json += "bundleID: 'asdf1',  ";
        json += "displayName: 'asdf1',  ";
        json += "language: 'eng',  ";
        json += "locale: 'na',  ";
        json += "timestamp: 1234";
        json += "}";

        WWWForm form = new WWWForm();
        // The whole brace-delimited string travels as the value of one form field, which WWWForm
        // encodes itself.
        form.AddField("params", json);

        WWW www = new WWW(AUTH_URL_IOS, form);
        yield return www;
        Debug.Log("www returned");

        Debug.Log(www.text);
        foreach (KeyValuePair<String, String> kvp in www.responseHeaders)
        {
            Debug.Log(kvp.Key + " : " + kvp.Value);
        }
    }
    IEnumerator AuthenticateUserIOS2()
    {
        WWWForm form = new WWWForm();
        form.AddField("platform", "ios");
        form.AddField("publicKeyUrl", "asdf2");
        // This AddField overload takes an int, which is sent as its decimal text.
        form.AddField("timestamp", 1234);
        form.AddField("signature", "asdf2");
        form.AddField("salt", "asdf2");
        form.AddField("playerID", "asdf2");
        form.AddField("bundleID", "asdf2");
        form.AddField("displayName", "asdf2");
        form.AddField("language", "eng");
        form.AddField("locale", "na");

        WWW www = new WWW(AUTH_URL_IOS, form);
        yield return www;
        Debug.Log("www returned");

        Debug.Log(www.text);
        foreach (KeyValuePair<String, String> kvp in www.responseHeaders)
        {
            Debug.Log(kvp.Key + " : " + kvp.Value);
        }
    }
}
