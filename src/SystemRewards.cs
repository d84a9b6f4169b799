/*
 * Rewards that drive game systems: setting the level, adding genre listens, unlocking buildings,
 * resetting and activating tasks, managing watchers on local save variables, showing rate-us and
 * store dialogs, and reporting game events. Each constructor reads its arguments from index 1
 * onward of the DataArray, and Award makes calls into manager singletons. The two dialog rewards
 * build a generic dialog from a HUDMgr prefab and attach closures for the left button and for
 * closing; those closures run later, when the player acts, not during Award.
 */
using System;
using System.Collections.Generic;

public class SetLevelTaskReward : TaskReward {

    int level;

    public SetLevelTaskReward(DataArray arr)
    {

        level = arr.GetInt(1);
    }

    public override void Award()
    {
        XPMgr.Instance.SetCurrentBeatnikLevel(level);
    }
}

public class GenreListensTaskReward : TaskReward {

    string genre;
    int count;

    public GenreListensTaskReward(DataArray arr)
    {

        genre = arr.GetString(1);
        count = arr.GetInt(2);
    }

    public override void Award()
    {
        // AddGenreListen is called once per count, so a count of 3 records three listens and zero
        // or a negative count records none.
        for (int i = 0; i < count; ++i)
        {
            GenreListenCounter.Instance.AddGenreListen(genre);
        }
    }
}

public class UnlockBuildingTaskReward : TaskReward
{
    string building;

    public UnlockBuildingTaskReward(DataArray arr)
    {

        building = arr.GetString(1);
    }

    public override void Award()
    {
        // Looks the building up by tag in the buildings data and unlocks the name stored under
        // unlock_name, not the building tag itself.
        string unlockName = (string)DataMgr.Instance.GetFileArray("buildings").GetArrayWithTag(building).GetTaggedString("unlock_name");
        UnlockMgr.Instance.Unlock(unlockName);
    }
}

// Convert hours to seconds.
public class ResetTaskTaskReward : TaskReward
{
    string task;
    float time;

    public ResetTaskTaskReward(DataArray arr)
    {

        task = arr.GetString(1);

        // The hours at index 2 are optional; without them the reset timer is set to 0, and 2 hours
        // becomes 7200 seconds.
        if (arr.GetNumNodes() > 2)
        {
            time = (float)arr.GetFloat(2) * 60 * 60; // Seconds
        }
        else
        {
            time = 0;
        }
    }

    public override void Award()
    {
        // The timer key is the task name prefixed with taskreset_, so a task named intro uses
        // taskreset_intro.
        SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer("taskreset_" + task, time);
    }
}

// Used as an internal reward to ready a task for triggering.
public class ActivateTaskTaskReward : TaskReward
{
    string task;

    public ActivateTaskTaskReward(DataArray arr)
    {

        task = arr.GetString(1);
    }

    public override void Award()
    {
        // The result of GetTask is used directly, so the named task must exist.
        TaskMgr.Instance.GetTask(task).ActivateTask();
    }
}

// Convert hours to seconds.
public class TaskGroupTaskReward : TaskReward
{

    string group;
    float time;

    public TaskGroupTaskReward(DataArray arr)
    {

        group = arr.GetString(1);

        // Without an hours value the time stays -1 and is passed unchanged to
        // DelayedActivateTaskInGroup.
        if (arr.GetNumNodes() > 2)
        {
            time = (float)arr.GetFloat(2) * 60 * 60; // Seconds
        }
        else
        {
            time = -1f;
        }
    }

    public override void Award()
    {
        TaskMgr.Instance.DelayedActivateTaskInGroup(group, time);
    }
}

public class AddWatcherTaskReward : TaskReward {

	string type;
	string target;
	string watcher;
	public AddWatcherTaskReward(DataArray arr) {

		type = arr.GetString(1);
		target = arr.GetString(2);
		watcher = arr.GetString(3);
	}

	public override void Award() {

		// The type string picks one of three watcher kinds; any other value is only logged and
		// adds nothing.
		if(type == "int_diff") {
			SaveData.Instance.GetPrivateData().GetLocalData().AddIntDifferenceWatcher(target, watcher);
		} else if(type == "int_max") {
			SaveData.Instance.GetPrivateData().GetLocalData().AddIntMaxWatcher(target, watcher);
		} else if(type == "float_diff") {
			SaveData.Instance.GetPrivateData().GetLocalData().AddFloatDifferenceWatcher(target, watcher);
		} else {
			BeatniksDebugMgr.LogError("Unknown variable watch type " + type);
		}
	} 
}

public class RemoveWatcherTaskReward : TaskReward {

	string type;
	string target;
	string watcher;
	public RemoveWatcherTaskReward(DataArray arr) {

		type = arr.GetString(1);
		target = arr.GetString(2);
		watcher = arr.GetString(3);
	}

	public override void Award() {

		// Removal has to use the same type string the watcher was added with, because each kind
		// goes through its own remove method.
		if(type == "int_diff") {
			SaveData.Instance.GetPrivateData().GetLocalData().RemoveIntDifferenceWatcher(target, watcher);
		} else if(type == "int_max") {
			SaveData.Instance.GetPrivateData().GetLocalData().RemoveIntMaxWatcher(target, watcher);
		} else if(type == "float_diff") {
			SaveData.Instance.GetPrivateData().GetLocalData().RemoveFloatDifferenceWatcher(target, watcher);
		} else {
			BeatniksDebugMgr.LogError("Unknown variable watch type " + type);
		}
	} 
}

public class RateUsTaskReward : TaskReward {
	public RateUsTaskReward(DataArray arr) {
        
	}
	public override void Award() {
        UnityEngine.GameObject go = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetRateUsPrefab());
        GenericDialogUI genericUI = go.GetComponent<GenericDialogUI>();
        // The left button posts rated true, then resets the review prompt state before asking for
        // a review with the localized title and description.
        genericUI.ConfigureLeftButton(true, null, () => { 
            string title = TextDataMgr.Instance.GetString("pop_rate_game_title");
            string msg = TextDataMgr.Instance.GetString("pop_rate_game_desc");
            Analytics.Instance.PostEvent("rate_us", new Dictionary<string, object>{{"rated", true}});
            EtceteraAndroid.resetAskForReview();
            EtceteraAndroid.askForReviewNow(title, msg);
        });
        // Closing the dialog posts rated false, so each dialog reports whether the rate option was
        // taken.
        genericUI.SetCloseCallback(() => {
            Analytics.Instance.PostEvent("rate_us", new Dictionary<string, object>{{"rated", false}});
        });
	}
}

public class StorePopupTaskReward : TaskReward {
    int tab;
    public StorePopupTaskReward(DataArray arr) {
        tab = arr.GetInt(1);
    }
    public override void Award() {
        UnityEngine.GameObject go = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetVisitStorePrefab());
        GenericDialogUI genericUI = go.GetComponent<GenericDialogUI>();
        // The closure captures tab and opens the in-app store at that index when the left button
        // is pressed.
        genericUI.ConfigureLeftButton(true, null, () => {
            HUDMgr.Instance.storeUI.OpenIAPStoreAtTabIndex(tab);
        });
        genericUI.SetCloseCallback(() => {
        });
    }
}

public class EventReward : TaskReward {
    string eventName;

    public EventReward(DataArray arr) {
        eventName = arr.GetString(1);
    }
    public override void Award() {
        EventMgr.Instance.ReportGameEvent(eventName);
    }
}
