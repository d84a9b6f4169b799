/*
 * Shows a brush sprite that follows the pointer while the current beatnik is being petted, but
 * only inside a fixed rectangle and while the current scene's Focusable is active. Pet start and
 * end events from the beatnik's animation controller toggle the cleaning flag, and Update moves or
 * hides the renderer each frame.
 */
using UnityEngine;

public class Brush : MonoBehaviour
{
    public Camera cam;
    public BoxCollider2D boundingBox;

    Rect boundingRect;
    bool cleaning = false;

    // Use this for initialization
    void Start()
    {
        // The world-space rectangle is built once from the collider offset plus its object's
        // position, so later moves of that object do not change it.
        Vector2 center = boundingBox.center + (Vector2)boundingBox.transform.position;
        Vector2 size = boundingBox.size;

        boundingRect.Set(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
        renderer.enabled = false;
        BeatnikMgr.Instance.currentBeatnik.animationController.OnPetStarted += Instance_OnPetStarted;
        BeatnikMgr.Instance.currentBeatnik.animationController.OnPetEnded += Instance_OnPetEnded;
    }

    void OnDestroy()
    {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik && BeatnikMgr.Instance.currentBeatnik.animationController)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.OnPetStarted -= Instance_OnPetStarted;
            BeatnikMgr.Instance.currentBeatnik.animationController.OnPetEnded -= Instance_OnPetEnded;
        }
    }

    void Instance_OnPetStarted(object sender, System.EventArgs e)
    {
        cleaning = true;
    }

    void Instance_OnPetEnded(object sender, System.EventArgs e)
    {
        // Hides the brush right away, because Update returns early once cleaning is false.
        cleaning = false;
        renderer.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!cleaning)
        {
            return;
        }

        if (SceneMgr.Instance.GetCurrentScene().GetComponent<Focusable>().GetActive() && Input.GetMouseButton(0))
        {
            Vector3 target = cam.ScreenToWorldPoint(Input.mousePosition);
            // Keeps the brush at its own depth so that only x and y follow the pointer.
            target.z = transform.position.z;

            if (boundingRect.Contains(target))
            {
                if (!renderer.enabled)
                {
                    renderer.enabled = true;
                }
                transform.position = target;
            }
            else if (renderer.enabled)
            {
                renderer.enabled = false;
            }
        }
        else if (renderer.enabled)
        {
            renderer.enabled = false;
        }
    }
}
