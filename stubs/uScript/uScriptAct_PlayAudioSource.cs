// Stand-in for uScript's uScriptAct_PlayAudioSource node: plays (or stops) the AudioSource of each target, with the clip given or its own; Update raises Finished once every source it played has stopped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class uScriptAct_PlayAudioSource : uScriptLogic
{
	public event EventHandler Finished;

	readonly List<AudioSource> playing = new List<AudioSource>();

	public void Play(GameObject[] target, AudioClip audioClip)
	{
		playing.Clear();
		foreach (AudioSource source in Sources(target))
		{
			if (audioClip != null)
				source.clip = audioClip;
			source.Play();
			playing.Add(source);
		}
	}

	public void Stop(GameObject[] target, AudioClip audioClip)
	{
		foreach (AudioSource source in Sources(target))
		{
			source.Stop();
			playing.Remove(source);
		}
	}

	public void Update()
	{
		if (playing.Count == 0)
			return;
		foreach (AudioSource source in playing)
			if (source != null && source.isPlaying)
				return;
		playing.Clear();
		EventHandler handler = Finished;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}

	static List<AudioSource> Sources(GameObject[] targets)
	{
		List<AudioSource> sources = new List<AudioSource>();
		if (targets != null)
			foreach (GameObject target in targets)
			{
				AudioSource source = target != null ? target.GetComponent<AudioSource>() : null;
				if (source != null)
					sources.Add(source);
			}
		return sources;
	}
}
