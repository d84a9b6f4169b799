/*
 * Song that also carries a string id, given at construction and later read or replaced through its
 * getter and setter.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RhapsodySong : Song
{
	protected string id;

	public RhapsodySong(string title, string artist, string album, string genre, float duration, int year, string id)
		:base(title, artist, album, genre, duration, year)
    {
		this.id = id;
	}

    public string GetID()
    {
		return id;
	}

    public void SetID(string id)
    {
		this.id = id;
	}
}
