/*
 * Builds a flat JSON object by appending "name":value pairs to a string, with needsComma putting a
 * separator before every field except the first. GetString wraps the accumulated text in braces,
 * GetBytes encodes that as UTF-8 and GetBase64 encodes those bytes, while GetHeaders supplies the
 * JSON content type for sending it. A nested builder is embedded through its own GetString.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class DingoJSONBuilder
{
    /// <summary>
    /// Stays false until the first field is written.
    /// </summary>
    private bool needsComma;
    private string json = string.Empty;

    public DingoJSONBuilder()
    {
        json = string.Empty;
        needsComma = false;
    }
    public void AddField(string name, string value, bool escape = true)
    {
        if (value == null)
            value = string.Empty;
        
        if (needsComma)
            json += ",";
        // Values pass through Uri.EscapeUriString unless escape is false, so AddField("a", "b c")
        // writes "a":"b%20c"; names are written as given, and a null value becomes "".
        json += "\"" + name + "\":\"" + (escape ? Uri.EscapeUriString(value) : value) + "\"";
        needsComma = true;
    }
    public void AddField(string name, List<string> value)
    {
        if (needsComma)
            json += ",";
        json += "\"" + name + "\":";
        
        bool needsCommaInList = false;

        json += "[";
        // Each entry is quoted as it stands, giving "ids":["1","2"], and an empty list gives
        // "ids":[].
        foreach (string str in value)
        {
            if (needsCommaInList)
                json += ",";
            json += "\"" + str + "\"";
            needsCommaInList = true;
        }
        json += "]";
        needsComma = true;
    }
    public void AddField(string name, int value, bool quote = true)
    {
        if (needsComma)
            json += ",";
        // With quote true the number is written as a string, "n":"10"; with false it is a bare
        // number, "n":10.
        if (quote)
            json += "\"" + name + "\":\"" + value + "\"";
        else
            json += "\"" + name + "\":" + value;
        needsComma = true;
    }
    public void AddField(string name, ulong value)
    {
        if (needsComma)
            json += ",";
        json += "\"" + name + "\":\"" + value + "\"";
        needsComma = true;
    }
    public void AddField(string name, long value)
    {
        if (needsComma)
            json += ",";
        json += "\"" + name + "\":\"" + value + "\"";
        needsComma = true;
    }
    public void AddField(string name, float value)
    {
        if (needsComma)
            json += ",";
        // Invariant culture keeps '.' as the decimal separator, so 1.5 becomes "1.5" whatever the
        // device locale.
        json += "\"" + name + "\":\"" + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"";
        needsComma = true;
    }
    public void AddField(string name, DingoJSONBuilder value)
    {
        if (needsComma)
            json += ",";
        json += "\"" + name + "\":" + value.GetString() + "";
        needsComma = true;
    }

    public string GetString()
    {
        // Braces are added on each call and never stored in json, so fields can still be added
        // after calling this.
        return "{" + json + "}";
    }
    public byte[] GetBytes()
    {
        return Encoding.UTF8.GetBytes(GetString());
    }
    public string GetBase64()
    {
        return Convert.ToBase64String(GetBytes());
    }
    public Dictionary<string, string> GetHeaders()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();

        headers["Content-Type"] = "application/json";

        return headers;
    }
}
