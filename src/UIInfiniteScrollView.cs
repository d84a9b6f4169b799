/*
 * A scroll view whose scrollbars account for every row in the data list, although the populator
 * keeps only a window of rows loaded. The loaded range and total count are copied from the
 * populator at Start and whenever a drag starts, a drag ends or movement stops. UpdateScrollbars
 * pads the content by the rows outside that window.
 */
using UnityEngine;

public class UIInfiniteScrollView : UIScrollView
{
    public InfiniteListPopulator populator = null;

    private bool hasScrolled = false;
    private int minLoadedItem = 0;
    private int maxLoadedItem = 0;
    private int totalNumberItems = 0;
    private float listBuffer = 0;
    private float oldMaxSize = 0;
    private bool useBuffer = false;

    protected override void Start()
    {
        onStoppedMoving += Instance_OnStoppedMoving;
        onDragStarted += Instance_OnDragStarted;
        onDragFinished += Instance_OnDragFinished;

        minLoadedItem = populator.GetMinLoadedItem();
        maxLoadedItem = populator.GetMaxLoadedItem();
        totalNumberItems = populator.GetDataListCount();

        base.Start();
    }
    private void Instance_OnStoppedMoving()
    {
        // mCalculatedBounds is the base class's cached-bounds flag; clearing it makes the next
        // bounds query re-measure the currently loaded rows.
        mCalculatedBounds = false;

        minLoadedItem = populator.GetMinLoadedItem();
        maxLoadedItem = populator.GetMaxLoadedItem();
        totalNumberItems = populator.GetDataListCount();
    }
    void Instance_OnDragStarted()
    {
        minLoadedItem = populator.GetMinLoadedItem();
        maxLoadedItem = populator.GetMaxLoadedItem();
        totalNumberItems = populator.GetDataListCount();
    }

    void Instance_OnDragFinished()
    {
        minLoadedItem = populator.GetMinLoadedItem();
        maxLoadedItem = populator.GetMaxLoadedItem();
        totalNumberItems = populator.GetDataListCount();
    }

    void OnDestroy()
    {
        onStoppedMoving -= Instance_OnStoppedMoving;
        onDragFinished -= Instance_OnDragFinished;
    }
    protected override void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        // With cellHeight 100 and rows 10 to 30 loaded out of 50, 1000 is added to contentMax for
        // the rows before the window and 2000 to contentMin for the rows after it.
        contentMax += minLoadedItem * populator.cellHeight;
        contentMin += (totalNumberItems - maxLoadedItem) * populator.cellHeight;
        
        contentSize = contentMax + contentMin + viewSize;

        base.UpdateScrollbars(slider, contentMin, contentMax, contentSize, viewSize, inverted);
    }
}
