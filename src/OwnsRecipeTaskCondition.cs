/*
 * Holds when the inventory has the recipe named at node 1. It calls back when InventoryMgr reports
 * that same recipe added and ignores other recipes by name.
 */
using UnityEngine;

public class OwnsRecipeTaskCondition : TaskCondition
{
    private string recipe;

    public OwnsRecipeTaskCondition(DataArray arr)
    {
        recipe = arr.GetString(1);
    }

    public override bool IsSatisfied()
    {
        return InventoryMgr.Instance.HasRecipe(recipe);
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        InventoryMgr.Instance.OnRecipeAdded += RecipeAdded;
    }

    void RecipeAdded(string recipe)
    {
        if (this.recipe == recipe)
            callback();
    }

    public override void RemoveHandlers()
    {
        InventoryMgr.Instance.OnRecipeAdded -= RecipeAdded;
    }
}
