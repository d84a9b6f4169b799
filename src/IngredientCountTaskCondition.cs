/*
 * Holds when the inventory holds at least the count at node 2 of the ingredient named at node 1.
 * In handler mode each ingredient-count update re-checks and calls back only while the threshold
 * is met, so every update that leaves the amount at or above it calls back again.
 */
using UnityEngine;

public class IngredientCountTaskCondition : TaskCondition
{
    private string ingredient;
    private int count;
    
    public IngredientCountTaskCondition(DataArray arr)
    {
        ingredient = arr.GetString(1);
        count = arr.GetInt(2);
    }

    public override bool IsSatisfied()
    {
        return InventoryMgr.Instance.GetNumIngredients(ingredient) >= count;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        InventoryMgr.Instance.OnNumIngredientsUpdated += Instance_OnNumIngredientsUpdated;
    }

    void Instance_OnNumIngredientsUpdated(object sender, System.EventArgs args)
    {
        if (IsSatisfied())
            callback();
    }

    public override void RemoveHandlers()
    {
        InventoryMgr.Instance.OnNumIngredientsUpdated -= Instance_OnNumIngredientsUpdated;
    }
}
