/*
 * Holds when the inventory has at least the count at node 2 of the food named at node 1. In
 * handler mode every food-count update re-runs IsSatisfied and calls back only when the threshold
 * is met.
 */
using UnityEngine;

public class FoodCountTaskCondition : TaskCondition
{
    private string food;
    private int count;
    
    public FoodCountTaskCondition(DataArray arr)
    {
        food = arr.GetString(1);
        count = arr.GetInt(2);
    }

    public override bool IsSatisfied()
    {
        return InventoryMgr.Instance.GetNumFood(food) >= count;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        InventoryMgr.Instance.OnNumFoodsUpdated += Instance_OnNumFoodsUpdated;
    }

    void Instance_OnNumFoodsUpdated(object sender, System.EventArgs args)
    {
        // With a count of 3, an update that leaves 2 stays silent, while 3 or more calls back,
        // again on each later update.
        if (IsSatisfied())
            callback();
    }

    public override void RemoveHandlers()
    {
        InventoryMgr.Instance.OnNumFoodsUpdated -= Instance_OnNumFoodsUpdated;
    }
}
