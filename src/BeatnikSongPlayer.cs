/*
 * Plays a song made of several looping AudioSource layers kept in time with one "master" layer. In
 * interactive mode Start preloads each layer's candidate clips so AssignTrack can swap them by
 * key. Otherwise Start picks one clip per layer from the current beatnik's personality, body part
 * and color palette, and restores the saved song position. It then follows the global music
 * player, stopping while that plays and playing again when it is idle. Sync converts the master's
 * sample position into each other layer's sample rate. Stop saves the master position to AudioMgr
 * so a later Start resumes from there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BeatnikData;

public class BeatnikSongPlayer : MonoBehaviour
{
    // Assigned via inspector
    public string bodyTrack;
    /// <summary>
    /// Layer names for each part category, returned by GetPartTrack; they need to match entries in
    /// trackNames and tags in the song data.
    /// </summary>
    public string colorTrack;
    public string personalityTrack;
    /// <summary>
    /// trackSources and trackNames are paired by index; extra entries in the longer array are
    /// ignored.
    /// </summary>
    public AudioSource[] trackSources;
    public string[] trackNames;

    const string clipPath = "Initial Determination/";
    /// <summary>
    /// Name of the layer whose playback position the others follow; null while no layer is acting
    /// as master.
    /// </summary>
    string masterTrack;
    /// <summary>
    /// Layer name to its AudioSource; every method looks layers up here.
    /// </summary>
    Dictionary<string, AudioSource> tracks;
    /// <summary>
    /// Per layer, a clip key mapped to its preloaded clip; filled only in interactive mode and read
    /// by AssignTrack(string, string).
    /// </summary>
    Dictionary<string, Dictionary<string, AudioClip>> trackLayers;
    public bool isInteractive;

    void Start () {
        // Without the data manager nothing is built, and tracks stays null.
        if (!DataMgr.Instance) {
            return;
        }

        int numSections = Mathf.Min (trackSources.Length, trackNames.Length);
        tracks = new Dictionary<string, AudioSource>();
        trackLayers = new Dictionary<string, Dictionary<string, AudioClip>> ();
        DataArray music = DataMgr.Instance.GetFileArray ("initial_determination");
        for( int i = 0; i < numSections; i++ ) {
            tracks.Add(trackNames[i], trackSources[i]);
            trackSources [i].loop = true;
            if (isInteractive) {
                // Load Clips for the tracks for this type
                trackLayers.Add (trackNames [i], new Dictionary<string, AudioClip> ());
                // The layer's data array holds clip entries after node 0, each with a key at
                // string 0 and an audio asset name at string 1; entries whose asset is not found
                // are skipped.
                DataArray trackArr = music.GetArrayWithTag (trackNames [i]);
                for (int j = 1; j < trackArr.GetNumNodes (); j++) {
                    DataArray clipData = trackArr.GetArray (j);
                    AudioClip thisClip = OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", clipData.GetString (1));
                    if (thisClip) {
                        trackLayers [trackNames [i]].Add (clipData.GetString (0), thisClip);
                    }
                }
            }
        }

        if (!isInteractive) {
            string personality = BeatnikMgr.Instance.currentBeatnik.GetBrain().GetPersonality();
            string bodyType = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetPart(BeatnikParts.kBody);
            string colorType = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetColorPalette();

            // These locals hold the same names as the inspector fields, read back through
            // GetPartTrack.
            string personalityTrack = GetPartTrack(BeatnikCreator.Category.kPersonality);
            string bodyTrack = GetPartTrack(BeatnikCreator.Category.kBody);
            string colorTrack = GetPartTrack(BeatnikCreator.Category.kColor);

            // Each layer's data array is found by the layer name, and the clip name comes from the
            // entry tagged with the beatnik's trait.
            AssignTrack(personalityTrack, OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", music.GetArrayWithTag(personalityTrack).GetTaggedString(personality)) );
            AssignTrack(bodyTrack, OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", music.GetArrayWithTag(bodyTrack).GetTaggedString(bodyType)) );
            AssignTrack(colorTrack, OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", music.GetArrayWithTag(colorTrack).GetTaggedString(colorType)) );

            if (MasterMusicPlayer.Instance) {
                MasterMusicPlayer.Instance.OnPlaybackStateChanged += Instance_OnPlaybackStateChanged;
                // Called once with null arguments to apply the current state; if the music player
                // is idle, this calls Play, which starts every layer that has a clip.
                Instance_OnPlaybackStateChanged (null, null);
            }

            if (SceneMgr.Instance) {
                SceneMgr.Instance.OnSceneAboutToSwitchConfirmed += Instance_OnSceneAboutToSwitchConfirmed;
            }
            // Play may already have chosen another layer as master; the personality layer is set
            // as master so the saved AudioMgr position lands on it, and Sync then moves the other
            // layers to match.
            masterTrack = personalityTrack;
            tracks [masterTrack].timeSamples = (int)AudioMgr.Instance.GetBeatnikSongTime ();
            Sync ();
        }

    }

    void OnDestroy ()
    {
        // Only the non-interactive mode subscribed in Start, so only it unsubscribes.
        if (!isInteractive) {
            if (MasterMusicPlayer.Instance) {
                MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
            }
            if (SceneMgr.Instance) {
                SceneMgr.Instance.OnSceneAboutToSwitchConfirmed -= Instance_OnSceneAboutToSwitchConfirmed;
            }
        }
    }

    void Instance_OnPlaybackStateChanged ( MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e ) {
        // The song yields to the global music player: it stops while that player plays, but only
        // if a layer is master, and plays when that player is idle.
        if (MasterMusicPlayer.Instance.IsPlaying () && masterTrack != null) {
            Stop ();
        } else if (!MasterMusicPlayer.Instance.IsPlaying ()) {
            Play ();
        }
    }

    void Instance_OnSceneAboutToSwitchConfirmed ( object sender, EventArgs e )
    {
        if (masterTrack != null) {
            Stop ();
        }
    }

    private void Sync ()
    {
        if (masterTrack == null ) {
            return;
        }
        AudioSource master = tracks[masterTrack];
        if (!master) {
            return;
        }
        // Positions are matched in seconds because layers may have different sample rates: a
        // master at 88200 samples of a 44100 Hz clip is 2.0 s, so a 22050 Hz layer is set to
        // sample 44100.
        float masterTime = (float)master.timeSamples / (float)master.clip.frequency;
        foreach (KeyValuePair<string, AudioSource> keyPair in tracks) {
            // Skips the master itself, any missing source, and any source without a clip.
            if(!(keyPair.Value && keyPair.Key != masterTrack && keyPair.Value.clip)){
                continue;
            }
            keyPair.Value.timeSamples = (int)(masterTime * keyPair.Value.clip.frequency);
        }
    }

    public void PlayTrack (string trackName)
    {
        if (tracks [trackName].isPlaying) {
            return;
        }
        // The first layer started becomes master and needs no alignment; later layers are synced
        // to it before they play.
        if (masterTrack == null) {
            masterTrack = trackName;
        } else {
            Sync ();
        }
        tracks[trackName].Play();
    }

    public void AssignTrack ( string name, string clipName ) {
        // Only resolves keys preloaded in interactive mode; an unknown layer or key is logged and
        // the layer is left unchanged.
        if (trackLayers.ContainsKey (name) && trackLayers[name].ContainsKey(clipName)) {
            AssignTrack (name, trackLayers[name][clipName]);
        } else {
            BeatniksDebugMgr.LogError ("I don't know anything about " + name + " " + clipName, 0);
        }
    }

    public void AssignTrack ( string name, AudioClip sound )
    {
        if (!tracks.ContainsKey(name)) {
            return;
        }
        AudioSource track = tracks [name];
        // Position carries over in seconds: 96000 samples of a 48000 Hz clip is 2.0 s, so a 44100
        // Hz replacement starts at sample 88200. A null old clip starts from 0, and a null new
        // clip leaves the source empty.
        float time = 0.0f;
        if (track.clip != null) {
            time = (float)track.timeSamples / (float)track.clip.frequency;
        }
        bool wasPlaying = track.isPlaying;
        // The source is stopped around the clip change and restarted only if it had been playing.
        if (wasPlaying) {
            track.Stop ();
        }
        track.clip = sound;
        if (track.clip != null) {
            track.timeSamples = (int)(time * track.clip.frequency);
        }
        if (wasPlaying) {
            track.Play ();
        }
    }

    public void Stop ()
    {
        // The master position is saved to AudioMgr before stopping so the next Start can seek back
        // to it; clearing the master lets the next Play or PlayTrack choose a new one.
        AudioMgr.Instance.SetBeatnikSongTime (tracks [masterTrack].timeSamples);
        foreach (KeyValuePair<string, AudioSource> trackPair in tracks) {
            trackPair.Value.Stop ();
            masterTrack = null;
        }
    }

    public void StopTrack (string track)
    {
        if (tracks.ContainsKey (track)) {
            tracks[track].Stop();
            if (track == masterTrack) {
                // The first still-playing layer in dictionary order becomes master, or null if no
                // layer is playing.
                ReassignMasterTrack();
            }
        }
    }

    private void ReassignMasterTrack ()
    {
        foreach (KeyValuePair<string, AudioSource> trackPair in tracks) {
            if (trackPair.Value.isPlaying) {
                masterTrack = trackPair.Key;
                return;
            }
        }
        masterTrack = null;
    }

    /// <summary>
    /// Maps a part category to its inspector-set layer name; any other category gives an empty
    /// string.
    /// </summary>
    public string GetPartTrack ( BeatnikCreator.Category type )
    {    
        switch( type ) {
        case BeatnikCreator.Category.kBody:
            return bodyTrack;
        case BeatnikCreator.Category.kColor:
            return colorTrack;
        case BeatnikCreator.Category.kPersonality:
            return personalityTrack;
        }
        return string.Empty;
    }

    public void SetVolume ( float v )
    {
        foreach (KeyValuePair<string, AudioSource> trackPair in tracks) {
            trackPair.Value.volume = v;
        }
    }

    public void Play ()
    {
        // Starts only layers that have a clip; the first one started becomes master if there is
        // none, and Sync then aligns the rest to it.
        foreach (KeyValuePair<string, AudioSource> trackPair in tracks) {
            if (trackPair.Value.clip) {
                trackPair.Value.Play ();
                if (masterTrack == null) {
                    masterTrack = trackPair.Key;
                }
            }
        }
        Sync ();
    }
}
