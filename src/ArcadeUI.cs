/*
 * Runs the arcade screen. It shows the event button only while the active timed event is a
 * leaderboard rush and the timed-event feature is unlocked. It also locks or unlocks the petcare
 * minigame and rebuilds the scroll panel's draw calls every 0.05 s while that coroutine runs.
 * Start refreshes the button and subscribes to event updates, and OnDestroy removes that
 * subscription. Below beatnik level 3, every drag-scroll component on the grid and its buttons is
 * switched off.
 */
using UnityEngine;
using System.Collections;

public class ArcadeUI : MonoBehaviour
{
    public UIDragScrollView buttonDragScrollView;
    public UIGrid buttonGrid;
    public UIScrollView scrollView;
    public GameObject eventButton;

    /// <summary>
    /// Cached by UpdateEventButton so OpenEventLeaderboard opens the same event the button was
    /// shown for; it is null when no event is active.
    /// </summary>
    private TimedEvent timedEvent;

    private void Start()
    {
        UpdateEventButton();
        TimedEventMgr.Instance.OnEventsUpdated += Instance_OnEventsUpdated;
        if(PetcareMgr.Instance.CanPlayMinigames())
        {
            UnlockMgr.Instance.Unlock("minigame_petcare_lock");
        }
        else
        {
            UnlockMgr.Instance.Lock("minigame_petcare_lock");
        }

        StartCoroutine(RedrawWhileDragging());

        // For example, level 2 disables scrolling, while level 3 or above returns here and leaves
        // scrolling enabled.
        bool shouldDisableMinigames = XPMgr.Instance.GetCurrentBeatnikLevel() < 3;
        if (!shouldDisableMinigames) { return; }

        buttonDragScrollView.enabled = false;
        var minigameButtons = buttonGrid.GetChildList();
        foreach (var minigameButton in minigameButtons)
        {
            var scrollButtons = minigameButton.GetComponentsInChildren<UIDragScrollView>();
            // A button can hold several drag components, and each is disabled so that dragging on
            // a button also no longer scrolls the grid.
            for (int i = 0; i < scrollButtons.Length; ++i) {
                scrollButtons[i].enabled = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Checked first because the manager may already be destroyed when this object is torn
        // down.
        if (TimedEventMgr.Instance)
        {
            TimedEventMgr.Instance.OnEventsUpdated -= Instance_OnEventsUpdated;
        }
    }

	private void Instance_OnEventsUpdated(object sender, System.EventArgs e)
    {
        UpdateEventButton();
    }

	private void UpdateEventButton()
    {
        timedEvent = TimedEventMgr.Instance.GetActiveEvent();
        eventButton.SetActive(timedEvent != null && timedEvent.GetEventType() == TimedEventType.kLeaderboardRush && TimedEventMgr.Instance.IsUnlocked());
    }

    private void OnPanelDragStarted()
    {
        StartCoroutine("RedrawWhileDragging");
    }

    private void OnPanelDragStop()
    {
        StopCoroutine("RedrawWhileDragging");
    }

    private IEnumerator RedrawWhileDragging()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.05f);
            scrollView.panel.RebuildAllDrawCalls();
        }
    }

    public void OpenEventLeaderboard()
    {
        if (timedEvent != null) {
            HUDMgr.Instance.OpenLeaderboardsWithEvent(Minigame.GetTitleToken(timedEvent.GetMinigameId()), timedEvent.GetMinigameId(), timedEvent);
        }
    }
}
