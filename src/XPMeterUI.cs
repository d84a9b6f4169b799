/*
 * Drives the XP bar, animating the shown XP and level toward XPMgr's values and showing level-ups
 * and the music XP buff. Level-up and XP events only set targetLevel and expGain; UpdateState, run
 * from Update unless a level-up or intro animation plays or an XPMgr popup is open, moves expGain
 * into currentXP step by step, rolls levels over and redraws slider, effect, labels and buff
 * timer. Start, OnEnable and the unlock event also call UpdateState directly.
 */
using UnityEngine;

public class XPMeterUI : MonoBehaviour
{
    public UISlider uiSlider;

    public UILabel levelLabel;

    public GameObject buffEffect;

    public GameObject fillFX;

    public UISprite barFill;

    public Animator fillWave;

    public GameObject fillBubbles;

    public Unlockable unlockable;

    private Animator anim;

    private AudioSource aud;

    private int totalXP;

    private int currentLevel;

    private int targetLevel;

    private int currentXP;

    private int expGain;

    private bool gainingExp;

    private float timeInAnim;

    public GameObject buffTimeMultiply;

    public GameObject buffTime;

    public UILabel buffTimeLabel;

    public UILabel buffMultiplierLabel;

    private bool wasBuffActive;

    /// <summary>
    /// Idle and filling animations swap only after timeInAnim passes this, so a fill shows for at
    /// least 1.5 seconds before returning to idle.
    /// </summary>
    private float minAnimTime = 1.5f;

    private bool leveledUp;

    public float FullXPFillAmt = 0.95f;

    private bool playIntro;

    private void Start()
    {
        currentLevel = XPMgr.Instance.GetCurrentBeatnikLevel();
        totalXP = XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel();
        anim = GetComponent<Animator>();
        aud = GetComponent<AudioSource>();
        XPMgr.Instance.OnLevelUp += Instance_OnLevelUp;
        XPMgr.Instance.OnActiveBeatnikXPGained += Instance_OnActiveBeatnikXPGained;
        unlockable.OnAvailable += Instance_OnAvailable;
        fillWave.speed = 0f;
        UpdateState();
    }

    public void SetPlayIntro(bool b)
    {
        playIntro = b;
    }

    private void OnEnable()
    {
        // Unless an intro is pending, re-enabling puts the animator straight into idle.
        if (!playIntro && anim)
        {
            anim.Play("xp_meter_idle");
        }
        if (currentLevel == 0)
        {
            UpdateState();
        }
    }

    private void OnDestroy()
    {
        if ((bool)XPMgr.Instance)
        {
            XPMgr.Instance.OnLevelUp -= Instance_OnLevelUp;
            XPMgr.Instance.OnActiveBeatnikXPGained -= Instance_OnActiveBeatnikXPGained;
        }
        GetComponent<Unlockable>().OnAvailable -= Instance_OnAvailable;
    }

    private void Instance_OnAvailable(object sender, System.EventArgs e)
    {
        if (playIntro && anim)
        {
            anim.Play("xp_meter_intro");
        }
        if (currentLevel == 0)
        {
            UpdateState();
        }
    }

    private void Update()
    {
        if (!XPMgr.Instance)
        {
            return;
        }
        AnimatorStateInfo currentAnimatorStateInfo = anim.GetCurrentAnimatorStateInfo(0);
        if (!currentAnimatorStateInfo.IsName("xp_meter_levelup") && !currentAnimatorStateInfo.IsName("xp_meter_intro"))
        {
            if (!XPMgr.Instance.IsPopupActive())
            {
                UpdateState();
            }
        }
    }

    private void UpdateState()
    {
        // A level-up's reward is requested on the call after it, which Update delays until the
        // level-up animation ends.
        if (leveledUp)
        {
            leveledUp = false;
            XPMgr.Instance.ReceiveNextUnredeemedReward();
        }
        if (timeInAnim < minAnimTime)
        {
            timeInAnim += Time.deltaTime;
        }
        // A zero targetLevel marks the first run, which copies level and XP from XPMgr.
        if (targetLevel == 0)
        {
            targetLevel = XPMgr.Instance.GetCurrentBeatnikLevel();
            currentLevel = targetLevel;
            totalXP = XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel();
            currentXP = XPMgr.Instance.GetCurrentBeatnikXPThisLevel();
        }
        bool flag = expGain > 0;
        bool stateChanged = flag != gainingExp;
        if (stateChanged && timeInAnim > minAnimTime)
        {
            if (gainingExp)
            {
                anim.Play("xp_meter_idle");
                fillBubbles.SetActive(false);
                fillFX.GetComponent<AudioSource>().Stop();
                fillWave.speed = 0f;
            }
            else
            {
                timeInAnim = 0f;
                anim.Play("xp_meter_filling");
                fillBubbles.SetActive(true);
                fillFX.GetComponent<AudioSource>().Play();
                fillWave.speed = 1f;
            }
            gainingExp = !gainingExp;
        }
        // Adds half a level per second, at least 1 XP, capped at the pending gain, so a level
        // fills in about 2 seconds: totalXP 300 at 30 fps adds 5 XP a frame.
        int num2 = (int)Mathf.Min(Mathf.Max((float)totalXP * Time.deltaTime / 2f, 1f), expGain);
        currentXP += num2;
        expGain -= num2;
        // No rollover at the level cap. While more levels are pending, the next level's full
        // requirement is added to expGain, so a multi-level gain plays level by level.
        if (currentXP >= totalXP && currentXP > 0 && currentLevel < XPMgr.Instance.GetLevelCap())
        {
            currentXP = 0;
            currentLevel++;
            if (currentLevel < targetLevel)
            {
                totalXP = XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel(currentLevel);
                expGain += totalXP;
            }
            else
            {
                totalXP = XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel();
            }
            anim.Play("xp_meter_levelup");
            fillFX.GetComponent<AudioSource>().Stop();
            aud.Play();
            leveledUp = true;
        }
        // FullXPFillAmt keeps a full level short of the slider's end: 150 of 300 XP with 0.95
        // gives 0.475.
        float num3 = (totalXP <= 0) ? 0f : ((float)currentXP / (float)totalXP * FullXPFillAmt);
        uiSlider.value = num3;
        float num4 = barFill.transform.localPosition.x;
        float num5 = barFill.localSize.x * uiSlider.transform.localScale.x;
        Vector3 localPosition = fillFX.transform.localPosition;
        // Places the fill effect at the bar's left edge plus the filled fraction of its scaled
        // width.
        localPosition.x = num4 - num5 / 2f + num5 * num3;
        fillFX.transform.localPosition = localPosition;
        levelLabel.text = currentLevel.ToString();
        float musicXPMultiplier = XPMgr.Instance.GetMusicXPMultiplier();
        if (musicXPMultiplier > 1f)
        {
            buffEffect.SetActive(true);
            buffTimeMultiply.SetActive(true);
            buffTime.SetActive(!XPMgr.Instance.HasActiveMusicBuff());
            float xPBuffTime = XPMgr.Instance.GetXPBuffTime();
            // Example: 45 s shows 45 seconds, 125 s shows 2 minutes 5 seconds, and 3725 s shows 1
            // hour 2 minutes, each with localized short units.
            if (xPBuffTime < 60f)
            {
                buffTimeLabel.text = Mathf.FloorToInt(xPBuffTime) + TextDataMgr.Instance.GetString("short_seconds");
            }
            else if (xPBuffTime < 3600f)
            {
                buffTimeLabel.text = Mathf.FloorToInt(xPBuffTime / 60f) + TextDataMgr.Instance.GetString("short_minutes");
                UILabel uILabel = buffTimeLabel;
                uILabel.text = uILabel.text + " " + Mathf.FloorToInt((int)xPBuffTime % 60) + TextDataMgr.Instance.GetString("short_seconds");
            }
            else
            {
                buffTimeLabel.text = Mathf.FloorToInt(xPBuffTime / 3600f) + TextDataMgr.Instance.GetString("short_hours");
                UILabel uILabel2 = buffTimeLabel;
                uILabel2.text = uILabel2.text + " " + Mathf.FloorToInt((int)(xPBuffTime / 60f) % 60) + TextDataMgr.Instance.GetString("short_minutes");
            }
            // Format 0.## drops trailing zeros, so 1.5 shows 1.5x and 2 shows 2x.
            buffMultiplierLabel.text = string.Format("{0:0.##}x", musicXPMultiplier);
            // The timer intro plays only when the buff turns on.
            if (!wasBuffActive)
            {
                buffTimeMultiply.GetComponent<Animator>().Play("buff_timer_intro");
            }
            wasBuffActive = true;
        }
        else
        {
            buffEffect.SetActive(false);
            buffTimeMultiply.SetActive(false);
            wasBuffActive = false;
        }
    }

    public void RedeemRewards()
    {
        if (!XPMgr.Instance)
        {
            return;
        }
        // Receives each level after the last received one through the current level: received 3 at
        // level 5 gives 4 and 5.
        for (int i = XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel() + 1; i <= XPMgr.Instance.GetCurrentBeatnikLevel(); i++)
        {
            XPMgr.Instance.ReceiveRewards(i);
        }
    }

    public void GoToLevelMap()
    {
        // Nothing happens when already on the level map; otherwise the task list is closed if
        // open.
        if (!(SceneMgr.Instance.currentSceneType == "level_map"))
        {
            SceneMgr.Instance.GoToScene("level_map");
            if (HUDMgr.Instance.taskList.activeInHierarchy)
            {
                HUDMgr.Instance.CloseTaskList();
            }
        }
    }

    private void Instance_OnLevelUp(object sender, System.EventArgs e)
    {
        // Each level-up event raises the level the bar animates toward.
        targetLevel++;
    }

    private void Instance_OnActiveBeatnikXPGained(object sender, int newXP)
    {
        // With a level-up pending, the gain is the rest of this level plus newXP as XP into the
        // new level; otherwise newXP is the XP within the level, so 100 shown and 160 reported
        // gives 60.
        if (currentLevel < targetLevel)
        {
            expGain = totalXP - currentXP + newXP;
        }
        else
        {
            expGain = newXP - currentXP;
        }
    }
}
