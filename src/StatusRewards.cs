/// <summary>
/// Rewards that change the active beatnik's stats through PetcareMgr and XPMgr, plus named buff
/// timers in the save data's local store. The Happiness, Fullness and Cleanliness rewards pass the
/// value at index 1 to PetcareMgr. They switch to the tutorial variant of the call when index 2
/// holds true; tutorial defaults to false because index 2 is read only when more than two nodes
/// exist. The Set rewards hand their value to PetcareMgr's SetXToAtLeast calls, LevelUp grants the
/// XP still missing for the current level, and the buff rewards create or end named countdowns.
/// </summary>
public class HappinessTaskReward : TaskReward {

	float value;
	bool tutorial;

	public HappinessTaskReward(DataArray arr) {

		value = (float)arr.GetFloat(1);

		if (arr.GetNumNodes() > 2) {
			tutorial = arr.GetBool(2);
		}
	}

    public override void Award() {
		if(tutorial) {
	        PetcareMgr.Instance.ModifyActiveBeatnikHappinessTutorial(value);		
		} else {
	        PetcareMgr.Instance.ModifyActiveBeatnikHappiness(value);		
		}
    }
}

public class FullnessTaskReward : TaskReward {

	float value;
	bool tutorial;

	public FullnessTaskReward(DataArray arr) {

        value = (float)arr.GetFloat(1);

		if (arr.GetNumNodes() > 2) {
			tutorial = arr.GetBool(2);
		}
	}

    public override void Award() {
		if(tutorial) {
	        PetcareMgr.Instance.ModifyActiveBeatnikFullnessTutorial(value);		
		} else {
	        PetcareMgr.Instance.ModifyActiveBeatnikFullness(value);		
		}
    }
}


/// <summary>
/// Treats the value as raw points and divides it by the beatnik's appetite before applying it.
/// </summary>
public class FullnessPointsTaskReward : TaskReward
{

    float value;
    bool tutorial;

    public FullnessPointsTaskReward(DataArray arr)
    {

        value = (float)arr.GetFloat(1);

        if (arr.GetNumNodes() > 2)
        {
            tutorial = arr.GetBool(2);
        }
    }

    public override void Award()
    {

        // The config's default appetite is used only when the beatnik has no stored appetite
        // value.
        float defaultAppetite = DataMgr.Instance.GetFileArray("petcare_config").GetArrayWithTag("fullness").GetTaggedFloat("default_appetite");
        float appetite = BeatnikMgr.Instance.currentBeatnik.GetPrivateData().GetValue("appetite", defaultAppetite);

        if (tutorial)
        {
            // With value 20 and appetite 2, the fullness change is 10, so a larger appetite makes
            // the same points count for less.
            PetcareMgr.Instance.ModifyActiveBeatnikFullnessTutorial(value / appetite);
        }
        else
        {
            PetcareMgr.Instance.ModifyActiveBeatnikFullness(value / appetite);
        }
    }
}

public class CleanlinessTaskReward : TaskReward {

	float value;
	bool tutorial;

	public CleanlinessTaskReward(DataArray arr) {

        value = (float)arr.GetFloat(1);

		if (arr.GetNumNodes() > 2) {
			tutorial = arr.GetBool(2);
		}
	}

    public override void Award() {
		if(tutorial) {
	        PetcareMgr.Instance.ModifyActiveBeatnikCleanlinessTutorial(value);		
		} else {
	        PetcareMgr.Instance.ModifyActiveBeatnikCleanliness(value);		
		}
    }
}

public class SetCleanlinessTaskReward : TaskReward
{

    float value;

    public SetCleanlinessTaskReward(DataArray arr)
    {

        value = (float)arr.GetFloat(1);
    }

    public override void Award()
    {
        PetcareMgr.Instance.SetCleanlinessToAtLeast(value);
    }
}

public class SetFullnessTaskReward : TaskReward
{

    float value;

    public SetFullnessTaskReward(DataArray arr)
    {

        value = (float)arr.GetFloat(1);
    }

    public override void Award()
    {
        PetcareMgr.Instance.SetFullnessToAtLeast(value);
    }
}


public class SetHappinessTaskReward : TaskReward
{

    float value;

    public SetHappinessTaskReward(DataArray arr)
    {

        value = (float)arr.GetFloat(1);
    }

    public override void Award()
    {
        PetcareMgr.Instance.SetHappinessToAtLeast(value);
    }
}

public class LevelUpTaskReward : TaskReward
{

    public LevelUpTaskReward(DataArray arr)
    {

    }

    public override void Award()
    {
        // Adds exactly the XP still missing for this level. For example, 100 needed to the next
        // level with 30 earned so far gives 70, which reaches the threshold.
        XPMgr.Instance.AddXPToCurrentBeatnik(XPMgr.Instance.GetCurrentBeatnikTotalXPToNextLevel() - XPMgr.Instance.GetCurrentBeatnikXPThisLevel());
    }
}

public class BuffTaskReward : TaskReward
{

    string name;
    float value;
    float time;

    public BuffTaskReward(DataArray arr)
    {

        name = arr.GetString(1);

        value = arr.GetFloat(2);
        // Minutes in the data become seconds, so 5 becomes 300.
        time = arr.GetFloat(3) * 60; // Seconds
    }

    public override void Award()
    {
        SaveData.Instance.GetPrivateData().GetLocalData().CreateBuff(name, value, time);
    }
}

public class CancelBuffTaskReward : TaskReward
{

    string name;

    public CancelBuffTaskReward(DataArray arr)
    {

        name = arr.GetString(1);
    }

    public override void Award()
    {

        // Reads the named buff's remaining countdown, and only a positive remainder is acted on.
        double buffDuration = SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer(name);

        if (buffDuration > 0)
        {
            // Ticks the timer by its whole remaining duration, narrowed from double to float: a
            // buff with 120 left is ticked by 120.
            SaveData.Instance.GetPrivateData().GetLocalData().TickCountdownTimer(name, (float)buffDuration);
        }
    }
}
