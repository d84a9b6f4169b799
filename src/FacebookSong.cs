/*
 * A serializable Song that adds a source string and a long timestamp, each with a plain getter and
 * setter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class FacebookSong : Song
{
	protected string source;
	protected long timeStamp;

	/// <summary>
	/// Only the title goes to the base constructor, and every other base value is an empty string
	/// or zero.
	/// </summary>
	public FacebookSong(string title, string source, long timeStamp) : base(title, string.Empty, string.Empty, string.Empty, 0f, 0)
	{
		this.source = source;
		this.timeStamp = timeStamp;
    }

	public string GetSource()
	{
		return this.source;
	}

	public void SetSource(string source)
	{
		this.source = source;
	}

	public long GetTimeStamp()
	{
		return this.timeStamp;
	}

	public void SetTimeStamp(long timeStamp)
	{
		this.timeStamp = timeStamp;
	}
}
