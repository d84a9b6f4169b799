/*
 * Holds when the current beatnik's level reaches the ingredient's unlock level from XPMgr, and
 * re-checks on each level-up before calling back.
 */
using UnityEngine;

public class IngredientUnlockedTaskCondition : TaskCondition
{
    private string ingredient;
    
    public IngredientUnlockedTaskCondition(DataArray arr)
    {
        ingredient = arr.GetString(1);
    }

    public override bool IsSatisfied()
    {
        // A missing XPMgr or unlock table yields false. An ingredient absent from the table has no
        // level gate and counts as unlocked. For an ingredient at level 5, level 4 gives false and
        // level 5 gives true.
        if (!XPMgr.Instance) return false;
        if (XPMgr.Instance.ingredientUnlockLevels == null) return false;
        int unlockLevel;
        if (!XPMgr.Instance.ingredientUnlockLevels.TryGetValue(ingredient, out unlockLevel)) return true;        
        return XPMgr.Instance.GetCurrentBeatnikLevel() >= unlockLevel;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        XPMgr.Instance.OnLevelUp += OnLevelUp;
    }

    void OnLevelUp(object sender, System.EventArgs args)
    {
        if (IsSatisfied())
            callback();
    }

    public override void RemoveHandlers()
    {
        XPMgr.Instance.OnLevelUp -= OnLevelUp;
    }
}
