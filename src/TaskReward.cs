/*
 * Defines the reward actions a task objective runs when it starts or completes, and the factory
 * that builds one from a data array. Node 0 of the array names the reward type, and the following
 * nodes carry its arguments. Callers use Award directly, or AwardFromTasklist when a screen
 * location is available for HUD animation. A reward that takes time signals that it has finished
 * through a callback registered before Award.
 */
using System;
using UnityEngine;

public abstract class TaskReward
{

	public  abstract void Award();
    /// <summary>
    /// By default the tasklist location is ignored and the reward is given just as Award gives it.
    /// </summary>
    public virtual void AwardFromTasklist(Vector3 loc)
    {
        Award();
    }
    public virtual void ReAward()
    {

    }

    /// <summary>
    /// Returning true makes the objective reward loop register a callback and pause until it fires;
    /// this base class never takes time and ignores callbacks.
    /// </summary>
    public virtual bool TakesTime()
    {
        return false;
    }

    public virtual void AddRewardedCallback(Action callback)
    {

    }
	
	/// <summary>
	/// Matching on node 0 is exact and case-sensitive. The tags unlock_ingredient, unlock_food and
	/// unlock_recipe all build the same food unlock reward, and unlock_accessory and unlock_outfit
	/// the same clothing one. An unknown tag logs an error and returns null, which the objective
	/// loops skip.
	/// </summary>
	public static TaskReward RewardFromDta(DataArray arr) {
		string typeandtag = arr.GetString(0);
		if (typeandtag == "unlock") {
			return new UnlockTaskReward(arr);
		} else if(typeandtag == "lock") {
			return new LockTaskReward(arr);
		} else if (typeandtag == "bn") {
			return new CurrencyTaskReward(arr);
		} else if (typeandtag == "bx") {
			return new PremiumCurrencyTaskReward(arr);
		} else if (typeandtag == "line") {
			return new DialogueTaskReward(arr);
		} else if (typeandtag == "cancel_line") {
			return new CancelDialogueTaskReward(arr);
		} else if (typeandtag == "random_line") {
			return new RandomDialogueTaskReward(arr);
		} else if (typeandtag == "achievement") {
			return new AchievementTaskReward(arr);
		} else if (typeandtag == "popup") {
			return new PopupTaskReward(arr);
		} else if (typeandtag == "profile_bool") {
			return new ProfileBoolTaskReward(arr);
		} else if (typeandtag == "profile_int") {
			return new ProfileIntTaskReward(arr);
		} else if (typeandtag == "profile_float") {
			return new ProfileFloatTaskReward(arr);
		} else if (typeandtag == "profile_string") {
			return new ProfileStringTaskReward(arr);
		} else if (typeandtag == "timer") {
			return new TimerTaskReward(arr);
		} else if (typeandtag == "xp") {
			return new XPTaskReward(arr);
		} else if (typeandtag == "tutorial_xp") {
			// The initializer runs after the constructor, so this tag forces tutorial XP whatever
			// node 2 says.
			return new XPTaskReward(arr) { isTutorialXP = true };
		} else if (typeandtag == "evolve") {
			return new EvolveTaskReward(arr);
		} else if (typeandtag == "unlock_furniture") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kFurniture);
		} else if (typeandtag == "unlock_accessory") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kClothing);
		} else if (typeandtag == "unlock_ingredient") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kFood);
		} else if (typeandtag == "unlock_food") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kFood);
		} else if (typeandtag == "unlock_recipe") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kFood);
		} else if (typeandtag == "unlock_outfit") {
			return new SpecificUnlockTaskReward(arr, CityNewBlinger.BlingerType.kClothing);
		} else if (typeandtag == "unlock_building") {
			return new UnlockBuildingTaskReward(arr);
		} else if (typeandtag == "beatnik_float") {
			return new BeatnikFloatTaskReward(arr);
		} else if (typeandtag == "fullness") {
			return new FullnessTaskReward(arr);
		} else if (typeandtag == "fullness_points") {
			return new FullnessPointsTaskReward(arr);
		} else if (typeandtag == "fullness_set") {
			return new SetFullnessTaskReward(arr);
		} else if (typeandtag == "cleanliness") {
			return new CleanlinessTaskReward(arr);
		} else if (typeandtag == "cleanliness_set") {
			return new SetCleanlinessTaskReward(arr);
		} else if (typeandtag == "happiness") {
			return new HappinessTaskReward(arr);
		} else if (typeandtag == "happiness_set") {
			return new SetHappinessTaskReward(arr);
		} else if (typeandtag == "level_up") {
			return new LevelUpTaskReward(arr);
		} else if (typeandtag == "buff") {
			return new BuffTaskReward(arr);
		} else if (typeandtag == "cancel_buff") {
			return new CancelBuffTaskReward(arr);
		} else if (typeandtag == "set_level") {
			return new SetLevelTaskReward(arr);
		} else if (typeandtag == "genre_listens") {
			return new GenreListensTaskReward(arr);
		} else if (typeandtag == "delay") {
			return new DelayTaskReward(arr);
		} else if (typeandtag == "reset_task") {
			return new ResetTaskTaskReward(arr);
		} else if (typeandtag == "activate_task") {
			return new ActivateTaskTaskReward(arr);
		} else if (typeandtag == "task_group") {
			return new TaskGroupTaskReward(arr);
		} else if (typeandtag == "add_watcher") {
			return new AddWatcherTaskReward(arr);
		} else if (typeandtag == "remove_watcher") {
			return new RemoveWatcherTaskReward(arr);
		} else if (typeandtag == "rate_us") {
			return new RateUsTaskReward(arr);
		} else if (typeandtag == "store_popup") {
			return new StorePopupTaskReward(arr);
		} else if (typeandtag == "event"){
            return new EventReward(arr);
        }
		BeatniksDebugMgr.LogError("Unknown task reward type " + typeandtag);
		return null;
	}
}

public class UnlockTaskReward : TaskReward
{
	/// <summary>
	/// Node 1 holds the key passed to the unlock manager.
	/// </summary>
	private string unlock;
	public UnlockTaskReward(DataArray arr) {
		this.unlock = arr.GetString(1);
	}
	
	public override void Award() {
		
		UnlockMgr.Instance.Unlock(unlock);
	}
}

public class LockTaskReward : TaskReward
{
	/// <summary>
	/// Node 1 holds the key passed to the unlock manager's Lock.
	/// </summary>
	private string unlock;
	public LockTaskReward(DataArray arr) {
		this.unlock = arr.GetString(1);
	}
	
	public override void Award() {
		UnlockMgr.Instance.Lock(unlock);
		
	}
}

public class CurrencyTaskReward : TaskReward
{
	public int currency { get; private set; }
	private bool animate;
	/// <summary>
	/// Node 1 is the amount. The optional node 2 turns on animated HUD delivery; without it the
	/// amount is added straight to the inventory.
	/// </summary>
	public CurrencyTaskReward(DataArray arr) {
		this.currency = arr.GetInt(1);
		if (arr.GetNumNodes() > 2)
			this.animate = arr.GetBool(2);
		else
			this.animate = false;
	}
	
	public override void Award() {
		if (animate)
			HUDMgr.Instance.GiveBeatnickels(this.currency);
		else
			InventoryMgr.Instance.AddCurrency(currency, false);
	}
	
	/// <summary>
	/// From the task list the amount always goes through the HUD at the given location, whatever
	/// the animate flag says.
	/// </summary>
	public override void AwardFromTasklist(Vector3 loc) {
        HUDMgr.Instance.GiveBeatnickels(this.currency, loc, true, true);
	}
}

public class XPTaskReward : TaskReward
{
    public int xp { get; private set; }
    public bool isTutorialXP;
    public XPTaskReward(DataArray arr) {
        xp = arr.GetInt(1);
        if (arr.GetNumNodes() > 2)
        {
            isTutorialXP = arr.GetBool(2);
        }
    }

    /// <summary>
    /// Unity's boolean check on the manager skips the award when the manager is missing or
    /// destroyed. The second argument is the inverse of the tutorial flag.
    /// </summary>
    public override void Award() {
        if (XPMgr.Instance)
        {
            if (isTutorialXP)
            {
                XPMgr.Instance.AddXPToCurrentBeatnik(xp, false);
            }
            else
            {
                XPMgr.Instance.AddXPToCurrentBeatnik(xp, true);
            }
        }
    }

    public override void AwardFromTasklist(Vector3 loc)
    {
        // Only the XP manager's presence is checked; the award itself goes through the HUD, with
        // the last flag the inverse of the tutorial flag.
        if(XPMgr.Instance)
        {
            if(isTutorialXP)
            {
                HUDMgr.Instance.GiveXP(xp, loc, true, false);
            } else
            {
                HUDMgr.Instance.GiveXP(xp, loc, true, true);
            }
            
        }
    }
}

public class PremiumCurrencyTaskReward : TaskReward
{
	public int currency { get; private set; }
	private bool animate;
	/// <summary>
	/// Uses the same layout as the basic currency reward: the amount in node 1 and an optional
	/// animate flag in node 2.
	/// </summary>
	public PremiumCurrencyTaskReward(DataArray arr) {
		this.currency = arr.GetInt(1);
		if (arr.GetNumNodes() > 2)
			this.animate = arr.GetBool(2);
		else
			this.animate = false;
	}
	
	public override void Award() {
		if (animate)
			HUDMgr.Instance.GiveBeatbucks(this.currency);
		else
			InventoryMgr.Instance.AddPremiumCurrency(this.currency);
	}
	
	/// <summary>
	/// Always animated through the HUD from the given location.
	/// </summary>
	public override void AwardFromTasklist(Vector3 loc) {
        HUDMgr.Instance.GiveBeatbucks(this.currency, loc, true);
	}
}
