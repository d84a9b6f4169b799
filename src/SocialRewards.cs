/*
 * Reward types that each parse a DataArray in the constructor and apply one effect in Award. Index
 * 1 holds the main argument, and later indices hold optional extras. The dialogue rewards act on
 * the current beatnik's conversation and do nothing when there is none. The profile and timer
 * rewards write into the save data's local store, and BeatnikFloatTaskReward writes into the
 * beatnik's own data. PopupTaskReward and DelayTaskReward report TakesTime as true and finish by
 * invoking the callback stored by AddRewardedCallback, so that callback has to be set before
 * Award.
 */
using System;

public class DialogueTaskReward : TaskReward {

	string token;
	int priority;
	
	/// <summary>
	/// Priority defaults to 0 and is read from index 2 only when the array has more than two nodes,
	/// so an entry with just the tag and token is valid.
	/// </summary>
	public DialogueTaskReward(DataArray arr) {

		token = arr.GetString(1);

		priority = 0;
		if(arr.GetNumNodes() > 2) {
			priority = arr.GetInt(2);
		}
	}

	public override void Award() {
		// If there's no beatnik, don't do anything.
		if(BeatnikMgr.Instance.currentBeatnik) {
			// Only the token and priority come from data; the conversation type is always
			// kUndefined and both flags are false.
			BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak(token, priority, BeatnikConversation.ConversationType.kUndefined, false, false);
		}
	}
}

public class CancelDialogueTaskReward : TaskReward {

	string token;

	public CancelDialogueTaskReward(DataArray arr) {

		token = arr.GetString(1);
	}

	public override void Award() {
		// If there's no beatnik, don't do anything.
		if(BeatnikMgr.Instance.currentBeatnik) {
			BeatnikMgr.Instance.currentBeatnik.conversation.Cancel(token);
		}
	}
}

public class RandomDialogueTaskReward : TaskReward {

	string token;

	public RandomDialogueTaskReward(DataArray arr) {

		token = arr.GetString(1);
	}

	public override void Award() {
		// If there's no beatnik, don't do anything.
		if(BeatnikMgr.Instance.currentBeatnik) {
            // The triggers component is fetched from the beatnik's GameObject and used without a
            // check, so it has to be there; the index argument is fixed at 0.
            BeatnikConversationTriggers conversationTriggers = BeatnikMgr.Instance.currentBeatnik.GetComponent<BeatnikConversationTriggers>();
            conversationTriggers.SayRandomIndexToken(token, 0, BeatnikConversation.ConversationType.kUndefined);
		}
	}
}

public class AchievementTaskReward : TaskReward {

    string achievement;

    public AchievementTaskReward(DataArray arr)
    {

        achievement = arr.GetString(1);
    }

    public override void Award()
    {
        AchievementMgr.Instance.AwardAchievement(achievement);
    }
}

/// <summary>
/// Shows a named popup and counts as complete only when that popup is dismissed. popupObj is kept
/// so the dismissal handler can unsubscribe itself.
/// </summary>
public class PopupTaskReward : TaskReward {

	string popup;

    Action action;
    Popup popupObj;

	public PopupTaskReward(DataArray arr) {

		popup = arr.GetString(1);
	}

	public override void Award() {

        // Without a PopupMgr, Award returns before creating anything and before touching the
        // callback.
        if (!PopupMgr.Instance) return;

		popupObj = PopupMgr.Instance.CreatePopup(popup);

        // When no popup could be created, the completion path runs at once, so whatever waits on
        // the callback is not left waiting for a dismissal that never comes.
        if(popupObj == null)
        {
            OnPopupDismissed(null, null);
        }
        else
        {
            popupObj.OnDismissed += OnPopupDismissed;
        }

	}

    public override bool TakesTime()
    {
        return true;
	}

	public override void AddRewardedCallback(Action action) {

		this.action = action;
	}

	// Clean up interior behaviors.
	public void OnPopupDismissed(object sender, EventArgs args)
    {
        // This is also called directly with null arguments when creation fails. The callback is
        // skipped if AddRewardedCallback was never called.
        if (action != null)
		    action();

        // The handler unsubscribes after running the callback, so a later dismissal event from the
        // same popup does not run it again.
        if (popupObj)
            popupObj.OnDismissed -= OnPopupDismissed;
	}
}

public class DelayTaskReward : TaskReward {

    Action action;
    float time;

	public DelayTaskReward(DataArray arr) {

        time = arr.GetFloat(1);
	}

    /// <summary>
    /// Passes the action field as it is at this moment, so AddRewardedCallback must run first; a
    /// callback registered afterwards is not what TimeMgr receives.
    /// </summary>
    public override void Award() {
        TimeMgr.Instance.CallbackAfterTime(time, action);
    }

	public override bool TakesTime() {
        return true;
	}

	public override void AddRewardedCallback(Action action) {
        this.action = action;
	}
}

public class ProfileBoolTaskReward : TaskReward {

	string var;
	bool value;
	
	public ProfileBoolTaskReward(DataArray arr) {

		var = arr.GetString(1);

		// The value is optional, and a bare variable name sets the flag to true.
		if(arr.GetNumNodes() > 2) {
			value = arr.GetBool(2);
		} else {
			value = true;
		}
	}

    public override void Award() {
        // Goes to the save data's local store, the same store the int, float, string and timer
        // rewards write to.
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(var, value);
    }
}

public class ProfileIntTaskReward : TaskReward {

    string var;
    int value;

    public ProfileIntTaskReward(DataArray arr) {

        var = arr.GetString(1);

        value = arr.GetInt(2);
    }

    public override void Award() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(var, value);
    }
}

public class ProfileFloatTaskReward : TaskReward {

    string var;
    public float value;

    public ProfileFloatTaskReward(DataArray arr) {

        var = arr.GetString(1);

        value = arr.GetFloat(2);
    }

    public override void Award() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(var, value);
    }
}

public class ProfileStringTaskReward : TaskReward {

    string var;
    string value;

    public ProfileStringTaskReward(DataArray arr) {

        var = arr.GetString(1);

        value = arr.GetString(2);
    }

    public override void Award() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(var, value);
    }
}

// Convert hours to seconds.
public class TimerTaskReward : TaskReward {

    string var;
    float time;

    public TimerTaskReward(DataArray arr) {

        var = arr.GetString(1);
        // Hours in the data become seconds here, so 1.5 becomes 1.5 * 60 * 60 = 5400.
        time = (float)arr.GetFloat(2) * 60 * 60;
    }

    public override void Award() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer(var, time);
    }
}

public class EvolveTaskReward : TaskReward {

	BeatnikParts part;

	public EvolveTaskReward(DataArray arr) {

		// The integer is cast straight to BeatnikParts, so the data must use that enum's
		// numbering.
		part = (BeatnikParts)arr.GetInt(1);
	}

    public override void Award() {
		EvolutionMgr.Instance.EnqueueActiveBeatnikEvolution(part);
	}
}


public class SpecificUnlockTaskReward : TaskReward
{

    CityNewBlinger.BlingerType blingerType;

    /// <summary>
    /// The blinger type comes from the caller rather than from the data array.
    /// </summary>
    public SpecificUnlockTaskReward(DataArray arr, CityNewBlinger.BlingerType blingerType)
    {
        this.blingerType = blingerType;
    }

    public override void Award()
    {
        // kUndefined is skipped, so only a specific type is ever set.
        if(blingerType != CityNewBlinger.BlingerType.kUndefined)
        {
            CityNewBlinger.SetBlinger(blingerType, true);
        }
    }
    
}

public class BeatnikFloatTaskReward : TaskReward
{
	string var;
	float value;

	public BeatnikFloatTaskReward(DataArray arr)
	{
		var = arr.GetString(1);
		value = arr.GetFloat(2);
	}

	public override void Award()
	{
        // Unlike the Profile rewards, this writes to the current beatnik's private data, so the
        // value stays with that beatnik.
        BeatnikMgr.Instance.currentBeatnik.GetPrivateData().SetValue(var, value);
	}
}
