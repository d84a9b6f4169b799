/*
 * Plays the intro audio, loaded by name, and each frame sets the animator's position from how far
 * the audio has played. When the audio stops while the app isn't paused, it saves that the intro
 * was watched and switches scene.
 */
using UnityEngine;

public class IntroCutscene : MonoBehaviour {

    public string audioName = "Intro_Cutscene";
    public AudioSource cutsceneAudio;
    public Animator cutsceneAnimator;
    bool paused;
    bool finished;

    // Use this for initialization
   
    void Start() {
        if(cutsceneAnimator == null) {
            cutsceneAnimator = GetComponent<Animator>();
        }
        if(cutsceneAudio == null) {
            cutsceneAudio = GetComponent<AudioSource>();
        }
        cutsceneAudio.clip = OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", audioName);
        
        cutsceneAudio.Play();
        cutsceneAnimator.Play("introcutscene",0,0);
    }

    public void CutsceneFinished() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("intro_watched", true);
        SceneMgr.Instance.GoToScene("beatnik_creator");
        // Holds the last frame at speed 0, and finished stops Update from moving it again.
        cutsceneAnimator.Play("introcutscene",0,1f);
        cutsceneAnimator.speed = 0;
        finished = true;
    }

    // Update is called once per frame
    void Update() {
        AnimatorStateInfo clipInfo = cutsceneAnimator.GetCurrentAnimatorStateInfo(0);
        float animationDuration = 0;
        if(clipInfo.length > 0) {
            // Seconds played divided by clip length, e.g. 220500 samples at 44100 Hz is 5 s, and
            // over a 10 s clip that gives 0.5.
            animationDuration = (float)cutsceneAudio.timeSamples / (float)cutsceneAudio.clip.frequency / clipInfo.length;
        }
        if(!finished)
            cutsceneAnimator.Play("introcutscene", 0, animationDuration);
        if(!cutsceneAudio.isPlaying && !paused) {
            CutsceneFinished();
        }
    }
    /// <summary>
    /// Stops a pause-halted clip from counting as the end of the cutscene.
    /// </summary>
    void OnApplicationPause(bool paused) {
        this.paused = paused;
    }
}     
