/*
 * Keeps a tutorial arrow over a target found by a slash-separated path of object names, hiding its
 * child objects until a start delay has passed and the target exists and is active. SetTarget
 * stores the path, subscribes to scene-switch and unlock events, and looks the target up at once;
 * those events and a lost target only set pendingSync, so the lookup reruns in the next
 * LateUpdate. Each LateUpdate places the arrow over the target and reshows or hides the children
 * when the target's active state changes.
 */
using System.Collections;
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
    public string targetName;
    private Transform target;

    private bool trackingHUD;

    [ScriptButton("Sync", "SyncTargetButton")]
    public int syncTargetButton;

    private bool pendingSync;

    private bool delayElapsed;

    private bool hasTargetTrans;

    private float delay;

    private bool targetActive;

    private UITutorialArrowRoot root;

    public void SyncTargetButton(string path)
    {
        SyncTarget();
    }

    /// <summary>
    /// The children are hidden before the wait because delayElapsed is false, and only a delay set
    /// through SetDelay before this wait starts is used.
    /// </summary>
    private IEnumerator Start()
    {
        delayElapsed = false;
        RefreshShowing();
        yield return new WaitForSeconds(delay);
        SyncTarget();
        delayElapsed = true;
        RefreshShowing();
    }

    public void SetDelay(float delay)
    {
        this.delay = delay;
    }

    private void OnDestroy()
    {
        if (SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
        }
        Unlockable.StaticOnAvailable -= Unlockable_StaticOnAvailable;
    }

    private void Instance_OnSceneSwitched(object sender, System.EventArgs e)
    {
        pendingSync = true;
    }

    public void SyncTarget()
    {
        // A null or empty name clears the target, which hides the children.
        if (targetName == null || targetName == string.Empty)
        {
            SetTargetTransform(null);
        }
        else
        {
            // Example: HUD/Panel/Button finds the object named HUD, then its child Panel, then
            // that child's Button.
            string[] array = targetName.Split(new char[]
            {
                '/'
            });
            Transform targetTrans = RecursiveFind(array);
            SetTargetTransform(targetTrans);
        }
        pendingSync = false;
    }

    /// <summary>
    /// Only the first segment is searched scene-wide with GameObject.Find, which finds active
    /// objects only; a missing root gives null.
    /// </summary>
    private Transform RecursiveFind(string[] path)
    {
        GameObject gameObject = GameObject.Find(path[0]);
        if (gameObject == null)
        {
            return null;
        }
        return RecursiveFind(gameObject.transform, path, 1);
    }

    private Transform RecursiveFind(Transform t, string[] path, int index)
    {
        if (index == path.Length)
        {
            return t;
        }
        // Descends into the first child with a matching name only; if that branch fails, later
        // siblings with the same name are not tried and null is returned.
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.name == path[index])
            {
                return RecursiveFind(child, path, index + 1);
            }
        }
        return null;
    }

    private void LateUpdate()
    {
        if (pendingSync)
        {
            SyncTarget();
        }
        // Unity's overloaded check treats a destroyed target as missing, which sets pendingSync so
        // the path is looked up again next frame.
        if (target)
        {
            // HUD tracking uses the target's world position directly; otherwise the point goes
            // from world to screen with the main camera and back to world with the HUD's UI
            // camera, with z zeroed either way.
            if (trackingHUD)
            {
                Vector3 position = target.position;
                position.z = 0f;
                base.transform.position = position;
            }
            else
            {
                Vector3 position2 = Camera.main.WorldToScreenPoint(target.position);
                Vector3 position3 = HUDMgr.Instance.uiCamera.ScreenToWorldPoint(position2);
                position3.z = 0f;
                base.transform.position = position3;
            }
            bool activeInHierarchy = target.gameObject.activeInHierarchy;
            // Refreshing only when the state differs avoids toggling every child each frame.
            if (targetActive != activeInHierarchy)
            {
                RefreshShowing();
            }
        }
        else
        {
            pendingSync = true;
        }
    }

    private void SetTargetTransform(Transform targetTrans)
    {
        if (!targetTrans)
        {
            target = null;
            hasTargetTrans = false;
            RefreshShowing();
        }
        else
        {
            target = targetTrans;
            hasTargetTrans = true;
            RefreshShowing();
        }
    }

    private void SetChildrenActive(bool a)
    {
        for (int i = 0; i < base.transform.childCount; i++)
        {
            base.transform.GetChild(i).gameObject.SetActive(a);
        }
    }

    public void SetTarget(string targetName)
    {
        // Removing before adding keeps a single subscription when SetTarget is called more than
        // once.
        if (SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
            SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;
        }
        Unlockable.StaticOnAvailable -= Unlockable_StaticOnAvailable;
        Unlockable.StaticOnAvailable += Unlockable_StaticOnAvailable;
        this.targetName = targetName;
        SyncTarget();
    }

    private void Unlockable_StaticOnAvailable(object sender, System.EventArgs e)
    {
        pendingSync = true;
    }

    public void SetTrackingHUD(bool b)
    {
        trackingHUD = b;
    }

    private void RefreshShowing()
    {
        // When shown with a root set, the root's depth pass is started on this component so the
        // arrow's panel is placed above the target's panel.
        if (hasTargetTrans && delayElapsed && target && target.gameObject.activeInHierarchy)
        {
            targetActive = true;
            SetChildrenActive(true);
            if ((bool)root)
            {
                StartCoroutine(root.AssignDepth());
            }
        }
        else
        {
            targetActive = false;
            SetChildrenActive(false);
        }
    }

    public void SetRoot(UITutorialArrowRoot root)
    {
        this.root = root;
    }

    public Transform GetTarget()
    {
        return target;
    }
}
