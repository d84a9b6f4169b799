/*
 * Plays a scene's background music and ambient loop on two AudioSources, but only while the
 * MasterMusicPlayer is not playing. Its playback-state event calls RefreshAudioSourceState, which
 * starts or stops both sources to match. When the background clip changes, the outgoing clip's
 * position is saved under its name and restored when that clip returns, if the current scene asks
 * for cached positions. Clips are loaded through OTAAssetMgr, and the previous clip is unloaded on
 * each switch. A static Instance points at the most recently awoken manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioMgr : MonoBehaviour {
    public AudioSource bgmSource;
    public AudioSource ambientSource;

    public static AudioMgr Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        // Instance is cleared only while it still points here, so a newer manager's registration
        // is kept.
        if (Instance == this) {
            Instance = null;
        }

        if (MasterMusicPlayer.Instance) {
            MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
        }
    }

    void Start() {
        if (MasterMusicPlayer.Instance) {
            MasterMusicPlayer.Instance.OnPlaybackStateChanged += Instance_OnPlaybackStateChanged;
        }
    }
    
    private string currentBgmName = string.Empty;
    private bool loop = false;

    public void SetClips(string bgmName, string ambientName) {
        SetBGM(bgmName, false);
        SetAmbient(ambientName, false);
        RefreshAudioSourceState();
    }

    /// <summary>
    /// Last known playback time for each BGM clip name. SetBeatnikSongTime writes its "beatnikSong"
    /// entry directly into this same dictionary, alongside ordinary clip names.
    /// </summary>
    private Dictionary<string, float> audioTime = new Dictionary<string, float>();

    public void SetBGM(string clipName, bool refresh=true, bool loop=true) {
        if (string.IsNullOrEmpty(clipName)) {
            clipName = string.Empty;
        }

        // Asking for the current clip again returns early, so the same track keeps playing with no
        // reload or position reset. Null and empty both mean silence.
        if (clipName == currentBgmName) {
            return;
        }
        
        if (bgmSource.clip != null) {
            // The outgoing clip's position is saved under its name before it is unloaded, so a
            // later return to that clip can resume there.
            audioTime[currentBgmName] = bgmSource.time;
            Resources.UnloadAsset(bgmSource.clip);
        }

        currentBgmName = clipName;
        bgmSource.clip = (clipName == string.Empty) ? null : OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", clipName);

        var curScene = SceneMgr.Instance.GetCurrentScene();
        // Example: leave clip A at 42 s, switch to B, then back to A. In a scene that caches
        // positions, A resumes at 42 s; otherwise it starts at 0.
        if (curScene.CacheBGMPosition()) {
            bgmSource.time = GetLastAudioTime(clipName);
        }
        else {
            bgmSource.time = 0f;
        }

        bgmSource.loop = loop;

        if (refresh) {
            RefreshAudioSourceState();
        }
    }

    public float GetBeatnikSongTime() {
        return GetLastAudioTime("beatnikSong");
    }

    public void SetBeatnikSongTime(float time) {
        audioTime["beatnikSong"] = time;
    }

    /// <summary>
    /// Unlike SetBGM, there is no same-name check and no saved position, so every call reloads the
    /// ambient clip.
    /// </summary>
    public void SetAmbient(string clipName, bool refresh=true) {
        if (string.IsNullOrEmpty(clipName)) {
            clipName = string.Empty;
        }

        if (ambientSource.clip != null) {
            Resources.UnloadAsset(ambientSource.clip);
        }

        ambientSource.clip = (clipName == string.Empty) ? null : OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", clipName);

        if (refresh) {
            RefreshAudioSourceState();
        }
    }

    private float GetLastAudioTime(string clipName) {
        if (clipName == string.Empty) {
            return 0f;
        }

        float time;
        if (audioTime.TryGetValue(clipName, out time)) {
            return time;
        }

        return 0f;
    }

    private bool IsMusicPlaying() {
        if (MasterMusicPlayer.Instance) {
            return MasterMusicPlayer.Instance.IsPlaying();
        }

        return false;
    }

    public void SetVolumes(float bgmVol, float ambientVol) {
        bgmSource.volume = bgmVol;
        ambientSource.volume = ambientVol;
    }

    void Instance_OnPlaybackStateChanged(MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e) {
        RefreshAudioSourceState();
    }

    void RefreshAudioSourceState() {
        // The isPlaying checks keep Play from restarting a source that is already running.
        // Stopping both sources while external music plays keeps them from overlapping it.
        if (!IsMusicPlaying()) {
            if (bgmSource.clip) {
                if (!bgmSource.isPlaying) {
                    bgmSource.Play();
                }
            }
            if (ambientSource.clip) {
                if (!ambientSource.isPlaying) {
                    ambientSource.Play();
                }
            }
        }
        else {
            if (bgmSource.isPlaying) {
                bgmSource.Stop();
            }
            if (ambientSource.isPlaying) {
                ambientSource.Stop();
            }
        }
    }

    /// <summary>
    /// Starts or stops the ambient source directly, without checking the music player.
    /// </summary>
    public void StartAmbient() {
        ambientSource.Play();
    }

    public void StopAmbient() {
        ambientSource.Stop();
    }
}
