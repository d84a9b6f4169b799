/*
 * Switches the city sky with the music player's state and the current visual skin. While music
 * plays, the default skin shows the burst instead of the sky, and other skins show snow and an
 * aurora that ramps into its winter loop. When music stops, the sky returns; on non-default skins
 * the aurora plays out after finishing its current loop.
 */
using UnityEngine;
using System.Collections;

public class CitySkies : MonoBehaviour
{
	public GameObject sky;
	public GameObject burst;
	public Animator aurora;
	public ParticleSystem snow;
	
	void Start ()
	{
		if( MasterMusicPlayer.Instance.IsPlaying() )
		{
			// The event fires only on later changes, so music already playing at load is applied
			// by hand.
			Instance_OnPlaybackStateChanged(null, null);
		}
		
		MasterMusicPlayer.Instance.OnPlaybackStateChanged += new MusicPlayer.PlaybackStateHandler(Instance_OnPlaybackStateChanged);
	}
	
	void OnDestroy()
	{
		if(MasterMusicPlayer.Instance)
		{
			MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
		}
	}
	
	void Instance_OnPlaybackStateChanged (MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e)
	{
		if( MasterMusicPlayer.Instance.IsPlaying() )
		{
			if( SkinMgr.Instance.currentSkin == VisualSkins.Default )
			{
				sky.SetActive(false);
				burst.SetActive(true);
				snow.gameObject.SetActive(false);
				aurora.gameObject.SetActive(false);
				snow.enableEmission = false;
			}
			else
			{
				sky.SetActive(true);
				burst.SetActive(false);
				snow.gameObject.SetActive(true);
				aurora.gameObject.SetActive(true);
				snow.enableEmission = true;
				aurora.Play("aurora_sky_intro");
				// Stopping coroutines first keeps a running outro coroutine from hiding the aurora
				// after this intro starts.
				StopAllCoroutines();
				StartCoroutine( RampToWinterSky() );
			}
		}
		else
		{
			sky.SetActive(true);
			burst.SetActive(false);
			snow.enableEmission = false;
			
			if( SkinMgr.Instance.currentSkin == VisualSkins.Default )
			{
				snow.gameObject.SetActive(false);	
				aurora.gameObject.SetActive(false);
			}
			else
			{
				StopAllCoroutines();
				StartCoroutine( RampFromWinterSky() );
			}
		}
	}
	
	IEnumerator RampToWinterSky ()
	{
		// hack, but a quick fix. getting aurora
		// animations to listen to play events right away
		// seems a bit hard. this ensures the ramp up
		// always plays
		yield return null;
		
		yield return new WaitForSeconds(0.5f);
		
		aurora.Play("aurora_sky_winter");
	}
	
	IEnumerator RampFromWinterSky ()
	{
		AnimatorStateInfo info = aurora.GetCurrentAnimatorStateInfo(0);
		float lastNormalizedTime = info.normalizedTime;
		// Waits until the integer part of normalizedTime changes, meaning the current loop has
		// ended (for example 2.7 to 3.0), before starting the outro.
		while( Mathf.FloorToInt(lastNormalizedTime) == Mathf.FloorToInt(info.normalizedTime) )
		{
			lastNormalizedTime = info.normalizedTime;
			yield return null;
			info = aurora.GetCurrentAnimatorStateInfo(0);
		}
		
		aurora.Play("aurora_sky_outro");
		
		yield return new WaitForSeconds(0.5f);
		
		aurora.gameObject.SetActive(false);
	}
}
