/*
 * Keeps a singleton stack of Focusable objects ordered by layer and makes sure only the top one is
 * active. Registering or unregistering compares the top before and after, and if it changed,
 * deactivates the old top and activates the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FocusMgr : MonoBehaviour {

    static FocusMgr instance = null;
    public static FocusMgr Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (this == instance)
        {
            instance = null;
        }
    }

    // Use this for initialization
    void Start ()
    {
        
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }

    /// <summary>
    /// Sorted by descending layer; index 0 is the focused entry.
    /// </summary>
    List<Focusable> focusables = new List<Focusable>();

    public void RegisterFocusable(Focusable f)
    {
        if (focusables.Contains(f)) return;

        Focusable prevFocusable = (focusables.Count > 0 ? focusables[0] : null);

        bool inserted = false;
        // Inserts before the first lower layer, so ties go after existing entries: with layers
        // [5,3], adding 4 gives [5,4,3] and adding another 3 lands last.
        for (int ii = 0; ii < focusables.Count; ii++)
        {
            if (f.layer > focusables[ii].layer)
            {
                focusables.Insert(ii, f);
                inserted = true;
                break;
            }
        }
        if (!inserted) focusables.Add(f);

        Focusable newFocusable = focusables[0];
        if (prevFocusable != newFocusable)
        {
            if (prevFocusable) prevFocusable.SetActive(false);
            newFocusable.SetActive(true);
        }
    }

    public void UnregisterFocusable(Focusable f)
    {
        Focusable prevFocusable = (focusables.Count > 0 ? focusables[0] : null);

        // Removing an entry not in the list changes nothing.
        focusables.Remove(f);

        Focusable newFocusable = (focusables.Count > 0 ? focusables[0] : null);
        if (prevFocusable != newFocusable)
        {
            if (prevFocusable) prevFocusable.SetActive(false);
            if (newFocusable) newFocusable.SetActive(true);
        }
    }

    public Focusable GetTopFocusable()
    {
        return (focusables.Count > 0 ? focusables[0] : null);
    }
}
