/*
 * Animates a flying reward in two phases. First comes a toss with a random velocity under scaled
 * gravity for delay seconds, then a straight move to endPos at speed units per second. Reward is
 * called on arrival unless rewarded is already set. Subclasses supply endPos in FlyingUp and the
 * payout in Reward. A scene switch, a minigame result change, or a save on pause or quit calls
 * Reward early when rewarded is still false. Unscaled time keeps the motion going when
 * Time.timeScale changes.
 */
using UnityEngine;
using System.Collections;

public class FlyUp : MonoBehaviour
{
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;

    public float delay;
    public float speed = 1.0f;
    public int denomination = 1;
    public float gravityScale = 0.25f;

    public GameObject trail;
    public GameObject sparkle;
    public GameObject stars;

    /// <summary>
    /// Every path that calls Reward checks this flag first.
    /// </summary>
    protected bool rewarded;

    protected Vector3 startPos;
    protected Vector3 endPos;

    protected Vector2 velocity;

    protected float t;

    public virtual IEnumerator Start()
    {
        SceneMgr.Instance.OnSceneSwitched += HandleOnSceneSwitched;
        Minigame.OnResultStateChangedStatic += Minigame_OnResultStateChangedStatic;
        SaveData.Instance.OnDataPresave += Instance_OnDataPresave;

        velocity = new Vector2(Random.Range(minX, maxX), Random.Range(minY, maxY));

        t = 0;
        while (t < delay) {
            Vector3 newPos = transform.position;
            newPos.x += velocity.x * Time.unscaledDeltaTime;
            newPos.y += velocity.y * Time.unscaledDeltaTime;
            transform.position = newPos;
            Vector2 newVel = velocity;
            // For example, with a gravity y of -9.81 and scale 0.25, vertical speed drops by about
            // 2.45 units per second.
            newVel.y += Physics2D.gravity.y * gravityScale * Time.unscaledDeltaTime;
            velocity = newVel;
            t += Time.unscaledDeltaTime;
            yield return 0;
        }

        // FlyingUp runs after startPos is captured and must set endPos before the distance is
        // measured.
        startPos = transform.position;
        FlyingUp();
        var distance = (startPos - endPos).magnitude;
        // A distance of 5 at speed 2 takes 2.5 seconds; a distance of 0 skips the loop and rewards
        // at once.
        var time = distance / speed;
        

        t = 0;
        while (t < time)
        {
            t += Time.unscaledDeltaTime;
            var viewportPos = Vector3.Lerp(startPos, endPos, t / time);
            // Keeps the current depth so that only x and y are interpolated.
            viewportPos.z = transform.position.z;
            transform.position = viewportPos;
            yield return 0;
        }

        if (!rewarded)
        {
            Reward();
        }
    }

    void Instance_OnDataPresave(object sender, SaveData.PresaveEventArgs args)
    {
        if (args == null) {
            return;
        }

        // Only a save caused by pausing or quitting triggers the payout, so a reward in flight is
        // granted before the app pauses or quits.
        if (!args.isPausing && !args.isQuitting) {
            return;
        }
        
        if (rewarded) {
            return;
        }
        
        Reward();
    }

    protected void HandleOnSceneSwitched(object sender, System.EventArgs e)
    {
        if (rewarded)
        {
            return;
        }

        Reward();
    }

    protected void Minigame_OnResultStateChangedStatic(object sender, System.EventArgs e)
    {
        if (rewarded)
        {
            return;
        }

        Reward();
    }

    protected void OnDestroy()
    {
        if (SceneMgr.Instance) {
            SceneMgr.Instance.OnSceneSwitched -= HandleOnSceneSwitched;
        }

        Minigame.OnResultStateChangedStatic -= Minigame_OnResultStateChangedStatic;

        if (SaveData.Instance) {
            SaveData.Instance.OnDataPresave -= Instance_OnDataPresave;
        }
    }

    public virtual void Reward()
    {
        
    }

    public virtual void FlyingUp()
    {

    }
}
