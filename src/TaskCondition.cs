/*
 * Builds trees of task conditions from parsed data arrays, and lets an owning task either poll
 * them or be told when to check again. ConditionFromDta reads the type keyword in node 0 and
 * builds the matching subclass, whose constructor reads its own arguments from the later nodes;
 * "and" and "or" nodes recurse into child arrays. IsSatisfied queries manager singletons (scene,
 * tasks, save data, evolution) at call time, while AddHandlers stores a callback and subscribes to
 * the matching event, and RemoveHandlers unsubscribes. A fired callback means "check again", not
 * "now satisfied", so the owner still calls IsSatisfied. Some conditions also report a meter or
 * counter for showing progress.
 */
using System;
using UnityEngine;


// Base class for any conditions on tasks (including objectives and freebies)
public abstract class TaskCondition
{
    /// <summary>
    /// Set by AddHandlers and invoked from event handlers; it stays null until AddHandlers runs,
    /// and RemoveHandlers does not clear it.
    /// </summary>
    protected Action		callback;
    /// <summary>
    /// Assigned by SetTask; ObjectiveCompleteTaskCondition falls back to it when no task name is
    /// given, so SetTask must run before that condition is checked or hooked up.
    /// </summary>
    protected Task			ownerTask;
	
	/// <summary>
	/// Polled on demand; implementations read live manager state, so the result can change between
	/// calls without any callback firing.
	/// </summary>
	public abstract bool IsSatisfied();
	/// <summary>
	/// Implementations subscribe to a manager or task event and invoke the stored callback,
	/// sometimes only after filtering on the event's arguments.
	/// </summary>
	public abstract void AddHandlers(Action callback);
	/// <summary>
	/// Must detach from the same source AddHandlers attached to, so it reuses the same handler
	/// methods and lookups.
	/// </summary>
	public abstract void RemoveHandlers();
	
	/// <summary>
	/// Composite conditions override this to pass the task down to every child.
	/// </summary>
	public virtual void SetTask(Task t) { ownerTask = t; }
	
	// Handle some transient-progress types of conditions
	public virtual bool HasMeter() { return false; }
	/// <summary>
	/// A counter is shown as numerator over denominator; a meter is a single fraction from
	/// GetMeterVal.
	/// </summary>
	public virtual bool HasCounter() { return false; }
	
	public virtual float GetMeterVal() { return 0f; }
	
	public virtual int GetCounterNumerator() { return 0; }
	public virtual int GetCounterDenonimator() { return 0; }
	
	
	/// <summary>
	/// Returns null for a null array and for an unrecognised keyword, so callers get null rather
	/// than an exception in both cases.
	/// </summary>
	public static TaskCondition	ConditionFromDta(DataArray arr)
	{
		if(arr == null)
			return null;
			
		// Node 0 holds the keyword; every constructor below reads its arguments from index 1
		// onward.
		string		type = arr.GetString(0);
		
		if(type == "and")
			return new AndTaskCondition(arr);
		if(type == "or")
			return new OrTaskCondition(arr);
		if(type == "location")
			return new LocationTaskCondition(arr);
		// Both spellings map to the same class, as do the two objective keywords below.
		if(type == "task_complete" || type == "task_completed")
			return new TaskCompleteTaskCondition(arr);
		if(type == "task_activated")
			return new TaskActivatedTaskCondition(arr);
		if(type == "task_redeemed")
			return new TaskRedeemedTaskCondition(arr);
		if(type == "profile_bool")
			return new ProfileBoolTaskCondition(arr);
		if(type == "profile_int")
			return new ProfileIntTaskCondition(arr);
		if(type == "profile_int_leq")
			return new ProfileIntLeqTaskCondition(arr);
		if(type == "profile_float")
			return new ProfileFloatTaskCondition(arr);
		if(type == "profile_string")
			return new ProfileStringTaskCondition(arr);
		if(type == "has_evolved")
			return new HasEvolvedTaskCondition(arr);
		if(type == "objective_complete" || type == "objective_completed")
			return new ObjectiveCompleteTaskCondition(arr);
		if(type == "timer")
			return new TimerTaskCondition(arr);
		if(type == "level")
			return new LevelTaskCondition(arr);
		if(type == "level_rewarded")
			return new LevelRewardedTaskCondition(arr);
		if(type == "event")
			return new EventTaskCondition(arr);
		if(type == "owns_recipe")
			return new OwnsRecipeTaskCondition(arr);
		if(type == "ingredient_unlocked")
			return new IngredientUnlockedTaskCondition(arr);
		if(type == "recipe_unlocked")
			return new RecipeUnlockedTaskCondition(arr);
		if(type == "is_unlocked")
			return new IsUnlockedTaskCondition(arr);
		if(type == "has_unplaced_furniture")
			return new HasUnplacedFurnitureTaskCondition(arr);
		if(type == "has_unpurchased_unlocked_furniture")
			return new HasUnpurchasedUnlockedFurnitureTaskCondition(arr);
		if(type == "has_unpurchased_unlocked_clothing")
			return new HasUnpurchasedUnlockedClothingTaskCondition(arr);
		if(type == "has_genre_unlocks_remaining")
			return new HasGenreUnlocksRemainingTaskCondition(arr);
		if(type == "has_available_and_is_not_wearing_accessory_of_type")
			return new HasAvailableAndIsNotWearingAccessoryOfTypeTaskCondition(arr);
		if(type == "has_available_accessory_of_type_in_store")
			return new HasAvailableAccessoryOfTypeInStoreTaskCondition(arr);
		if(type == "has_available_furniture_of_type_in_store")
			return new HasAvailableFurnitureOfTypeInStoreTaskCondition(arr);
		if(type == "has_available_and_is_not_wearing_outfit")
			return new HasAvailableAndIsNotWearingOutfitTaskCondition(arr);
		if(type == "missing_clothing_type_and_has_available")
			return new MissingClothingTypeAndHasAvailableTaskCondition(arr);
		if(type == "happiness_less")
			return new HappinessLessTaskCondition(arr);
		if(type == "cleanliness_less")
			return new CleanlinessLessTaskCondition(arr);
		if(type == "fullness_less")
			return new FullnessLessTaskCondition(arr);
		if(type == "ingredient_count")
			return new IngredientCountTaskCondition(arr);
		if(type == "food_count")
			return new FoodCountTaskCondition(arr);
		if(type == "timed_event")
			return new TimedEventTaskCondition(arr);
		// The constant conditions take no arguments, so the array is not passed.
		if(type == "false")
			return new FalseTaskCondition();
		if(type == "true")
			return new TrueTaskCondition();
		// Special case for the mini-games, which limit how many
		//  attempts can be made per day
		if(type == "minigame_not_attempted_today")
			return new MinigameLimitTaskCondition(arr, MinigameLimitTaskCondition.Mode.kDetectNotAttempted);
		// All three minigame keywords share one class and differ only in the mode passed in.
		if(type == "minigame_has_attempts_remaining_today")
			return new MinigameLimitTaskCondition(arr, MinigameLimitTaskCondition.Mode.kDetectAttemptsRemain);
		if(type == "minigame_completed_all_attempts_today")
			return new MinigameLimitTaskCondition(arr, MinigameLimitTaskCondition.Mode.kDetectNoAttemptsRemain);
		
		// An unknown keyword is logged to the Unity console so data typos show up there.
		Debug.LogError("Unknown task condition: " + type);
		return null;
	}
}

// And-condition: IsSatisfied is true only when all sub-conditions are satisfied
public class AndTaskCondition : TaskCondition
{
	/// <summary>
	/// One entry per child array, in the order they appear in the data.
	/// </summary>
	private TaskCondition[]		subConditions;
	
	public AndTaskCondition(DataArray arr)
	{
		// Node 0 is the keyword, so there is one fewer child than nodes; for example (and (a) (b))
		// has 3 nodes, giving 2 children filled from indices 1 and 2 into slots 0 and 1.
		subConditions = new TaskCondition[arr.GetNumNodes() - 1];
		for(int i = 1; i < arr.GetNumNodes(); i++)
			subConditions[i-1] = TaskCondition.ConditionFromDta(arr.GetArray(i));
	}
	
	public override bool IsSatisfied()
	{
		// Stops at the first unsatisfied child; with no children the loop never runs and the
		// result is true.
		for(int i = 0; i < subConditions.Length; i++)
			if(!subConditions[i].IsSatisfied())
				return false;
				
		return true;
	}
	
	/// <summary>
	/// Children get this relay instead of the outer callback, so the callback stored here is read
	/// each time a child fires.
	/// </summary>
	public void Callback()
	{
		callback();
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// Any child's event triggers the relay, even if other children are still unsatisfied,
		// which is why the owner must re-poll IsSatisfied.
		foreach(TaskCondition c in subConditions)
			c.AddHandlers(Callback);
	}
	
	public override void RemoveHandlers()
	{
		foreach(TaskCondition c in subConditions)
			c.RemoveHandlers();
	}
	
	/// <summary>
	/// Passes the task down so nested objective conditions with no task name can resolve it.
	/// </summary>
	public override void SetTask(Task t)
	{
		base.SetTask(t);
		foreach(TaskCondition c in subConditions)
			c.SetTask(t);	
	}
}

// Or-condition: IsSatisfied is true if any sub-condition is satisfied
public class OrTaskCondition : TaskCondition
{
	private TaskCondition[]		subConditions;
	
	public OrTaskCondition(DataArray arr)
	{
		// Same layout as the and-condition: node 0 is the keyword and each later node is a child
		// array.
		subConditions = new TaskCondition[arr.GetNumNodes() - 1];
		for(int i = 1; i < arr.GetNumNodes(); i++)
			subConditions[i-1] = TaskCondition.ConditionFromDta(arr.GetArray(i));
	}
	
	public override bool IsSatisfied()
	{
		// Returns on the first satisfied child; with no children the result is false.
		for(int i = 0; i < subConditions.Length; i++)
			if(subConditions[i].IsSatisfied())
				return true;
				
		return false;
	}
	
	public void Callback()
	{
		callback();
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// Every child reports through the relay, so an event from any branch leads to a re-check
		// of the whole or-condition.
		foreach(TaskCondition c in subConditions)
			c.AddHandlers(Callback);	
	}
	
	public override void RemoveHandlers()
	{
		foreach(TaskCondition c in subConditions)
			c.RemoveHandlers();
	}
	
	public override void SetTask(Task t)
	{
		base.SetTask(t);
		foreach(TaskCondition c in subConditions)
			c.SetTask(t);	
	}
}

// True if the scene is set to the specified value
public class LocationTaskCondition : TaskCondition
{
	private string		location;
	
	public LocationTaskCondition(DataArray arr)
	{
		// The scene name is compared as a plain string with the scene manager's current scene
		// type.
		location = arr.GetString(1);
	}
	
	public override bool IsSatisfied()
	{
		return SceneMgr.Instance.currentSceneType == location;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// Fires on every scene switch, whichever scene it is; IsSatisfied decides whether the new
		// scene matches.
		SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;
	}
	
	public override void RemoveHandlers()
	{
		SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
	}
	
	void Instance_OnSceneSwitched(object sender, EventArgs e)
	{
		callback();
	}
}

// True if the specified task has been completed (for non-repeatable freebies)
public class TaskCompleteTaskCondition : TaskCondition
{
	private string		task;
	
	public TaskCompleteTaskCondition(DataArray arr)
	{
		task = arr.GetString(1);
	}
	
	public override bool IsSatisfied()
	{
		Task t = TaskMgr.Instance.GetTask(task);
		// Completed, redeeming and redeemed all count, so the condition stays true after the task
		// moves past completion.
		return (t.GetTaskState() == TaskState.kCompleted 
		||	t.GetTaskState() == TaskState.kRedeeming
		||	t.GetTaskState() == TaskState.kRedeemed);
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// The task is looked up by name here and again in RemoveHandlers, so both resolve the same
		// task object the manager holds.
		TaskMgr.Instance.GetTask(task).OnTaskCompleted += TaskCompleteTaskCondition_OnTaskCompleted;
	}
	
	void TaskCompleteTaskCondition_OnTaskCompleted (object sender, EventArgs e)
	{
		callback();
	}
	
	public override void RemoveHandlers()
	{
		TaskMgr.Instance.GetTask(task).OnTaskCompleted -= TaskCompleteTaskCondition_OnTaskCompleted;
	}
}

// True if the specified task has been activated (or has progressed further)
public class TaskActivatedTaskCondition : TaskCondition
{
	private string		task;
	
	public TaskActivatedTaskCondition(DataArray arr)
	{
		task = arr.GetString(1);
	}
	
	public override bool IsSatisfied()
	{
		Task t = TaskMgr.Instance.GetTask(task);
		// Activated or any later state counts as activated.
		return (t.GetTaskState() == TaskState.kActivated 
			||	t.GetTaskState() == TaskState.kCompleted 
			||	t.GetTaskState() == TaskState.kRedeeming
			||	t.GetTaskState() == TaskState.kRedeemed);
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		TaskMgr.Instance.GetTask(task).OnTaskActivated += TaskCompleteTaskCondition_OnTaskActivated;
	}
	
	void TaskCompleteTaskCondition_OnTaskActivated (object sender, EventArgs e)
	{
		callback();
	}
	
	public override void RemoveHandlers()
	{
		TaskMgr.Instance.GetTask(task).OnTaskActivated -= TaskCompleteTaskCondition_OnTaskActivated;
	}
}

// True if the specified task has been redeemed (for repeatable freebies ONLY)
public class TaskRedeemedTaskCondition : TaskCondition
{
	private string		task;
	
	public TaskRedeemedTaskCondition(DataArray arr)
	{
		task = arr.GetString(1);
	}
	
	public override bool IsSatisfied()
	{
		Task t = TaskMgr.Instance.GetTask(task);
		// Only the final redeemed state counts, unlike the completion check, which also accepts
		// earlier states.
		return (t.GetTaskState() == TaskState.kRedeemed);
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// Subscribes to the manager-wide redeem event rather than to one task, so the handler must
		// filter by name.
		TaskMgr.Instance.OnTaskRedeemed += Instance_OnTaskRedeemed;
	}
	
	void Instance_OnTaskRedeemed (object sender, TaskMgr.TaskArgs args)
	{		
		// Ignores redemptions of other tasks; the name is compared with the string read from the
		// data.
		if(args.task.GetName() == task)
			callback();
	}
	
	public override void RemoveHandlers()
	{
		TaskMgr.Instance.OnTaskRedeemed -= Instance_OnTaskRedeemed;
	}

}

// True if the specific objective has been completed;
// if the task is not specified, use the current task
public class ObjectiveCompleteTaskCondition : TaskCondition
{
	private string		objective;
	private string		task;


	public ObjectiveCompleteTaskCondition(DataArray arr)
	{
		// With three or more nodes the form is (objective_complete task objective); with two it is
		// (objective_complete objective) and the owner task is used.
		if (arr.GetNumNodes() > 2)
		{
			task = arr.GetString(1);
			objective = arr.GetString(2);
		}
		else
		{
			// The empty string marks "use ownerTask" for GetTask.
			task = String.Empty;
			objective = arr.GetString(1);
		}
	}
	
	private Task GetTask()
	{
		// Depends on SetTask having been called first; otherwise ownerTask is still null here.
		if(task == String.Empty)
			return ownerTask;

		return TaskMgr.Instance.GetTask(task);
	}
	
	public override bool IsSatisfied()
	{
		// Only kCompleted counts, whereas the task-level conditions also accept later states.
		return GetTask().GetObjective(objective).GetState() == TaskState.kCompleted;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		// Subscribes on the objective itself, so this condition hears only about that one
		// objective.
		GetTask().GetObjective(objective).OnObjectiveCompleted += ObjectiveCompleteTaskCondition_OnObjectiveCompleted;
	}
	
	void ObjectiveCompleteTaskCondition_OnObjectiveCompleted (object sender, EventArgs e)
	{
		callback();
	}
	
	public override void RemoveHandlers()
	{
		GetTask().GetObjective(objective).OnObjectiveCompleted -= ObjectiveCompleteTaskCondition_OnObjectiveCompleted;
	}
}

// Profile bool condition (value defaults to true)
// true iff the stored value (default false) equals the specified setting
public class ProfileBoolTaskCondition : TaskCondition
{
	private string		var;
	private bool		val;
	
	public ProfileBoolTaskCondition(DataArray arr)
	{
		var = arr.GetString(1);
		// When the value is left out, the condition tests for true; for example, (profile_bool
		// flag) is met once flag is stored as true.
		if(arr.GetNumNodes() > 2)
			val = arr.GetBool(2);
		else
			val = true;
	}
	
	public override bool IsSatisfied()
	{
		// An unset variable reads as false, so (profile_bool x false) is already met before x is
		// ever written.
		bool value = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, false);
		return value == val;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged += ProfileBoolTaskCondition_OnProfileBoolChanged;
	}

	void ProfileBoolTaskCondition_OnProfileBoolChanged(string varName)
	{
		bool value = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(varName, false);
		// Notifies only when this variable changes to the wanted value; a change away from it
		// sends no callback.
		if (var == varName && value == val)
			callback();
	}
	
	public override void RemoveHandlers()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged -= ProfileBoolTaskCondition_OnProfileBoolChanged;
	}
}

// Profile int condition
// true iff the stored value (default 0) is greater than or equal to the specified number
public class ProfileIntTaskCondition : TaskCondition
{
	private string		var;
	private int			value;
	
	public ProfileIntTaskCondition(DataArray arr)
	{
		var = arr.GetString(1);
		// The threshold is inclusive; a stored value equal to it counts as met.
		value = arr.GetInt(2);
	}
	
	public override bool IsSatisfied()
	{
		int v = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, 0);		
		return v >= value;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged += ProfileIntTaskCondition_OnProfileIntChanged;
	}
	
	void ProfileIntTaskCondition_OnProfileIntChanged(string varName)
	{
		// Any change to the variable triggers a re-check, including decreases, since IsSatisfied
		// decides the outcome.
		if(var == varName)
			callback();	
	}
	
	public override void RemoveHandlers()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged -= ProfileIntTaskCondition_OnProfileIntChanged;
	}

	// Counter overrides
	public override bool HasCounter()
	{
		return true;
	}
	
	public override int GetCounterNumerator()
	{
		// Clamped at the target so the counter never reads past full; stored 7 with target 5 shows
		// 5/5, and stored 2 shows 2/5.
		return Mathf.Min(SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, 0), value);
	}
	
	public override int GetCounterDenonimator()
	{
		return value;
	}
}

// Profile int condition
// true iff the stored value (default 0) is less than or equal to the specified number
public class ProfileIntLeqTaskCondition : TaskCondition
{
	private string		var;
	private int			value;
	
	public ProfileIntLeqTaskCondition(DataArray arr)
	{
		var = arr.GetString(1);
		value = arr.GetInt(2);
	}
	
	public override bool IsSatisfied()
	{
		// The bound is inclusive, and an unset variable reads as 0, so a non-negative bound is met
		// before anything is stored.
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, 0) <= value;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged += ProfileIntTaskCondition_OnProfileIntChanged;
	}
	
	void ProfileIntTaskCondition_OnProfileIntChanged(string varName)
	{
		// Notifies on every change to the variable, whatever its new value.
		if(var == varName)
			callback();	
	}
	
	public override void RemoveHandlers()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged -= ProfileIntTaskCondition_OnProfileIntChanged;
	}
}

// Profile float condition
// true iff the stored value (default 0) is greater than or equal to the specified number
public class ProfileFloatTaskCondition : TaskCondition
{
	private string		var;
	private float		value;
	
	public ProfileFloatTaskCondition(DataArray arr)
	{
		var = arr.GetString(1);
		// The threshold is inclusive and an unset variable reads as 0.
		value = arr.GetFloat(2);
	}
	
	public override bool IsSatisfied()
	{
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, 0f) >= value;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileFloatChanged += ProfileFloatTaskCondition_OnProfileFloatChanged;
	}
	
	void ProfileFloatTaskCondition_OnProfileFloatChanged(string varName)
	{
		if(var == varName)
			callback();	
	}
	
	public override void RemoveHandlers()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileFloatChanged -= ProfileFloatTaskCondition_OnProfileFloatChanged;
	}
	
	// Meter overrides
	public override bool HasMeter()
	{
		return true;	
	}
	
	public override float GetMeterVal()
	{
		// Not clamped: stored 3 with target 4 gives 0.75, and stored 6 gives 1.5.
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, 0f)/ value;
	}
}

// Profile string condition
// true iff the stored value (default empty) is identical to the specified string
public class ProfileStringTaskCondition : TaskCondition
{
	private string		var;
	private string		val;
	
	public ProfileStringTaskCondition(DataArray arr)
	{
		var = arr.GetString(1);
		// The comparison is exact and case-sensitive string equality.
		val = arr.GetString(2);
	}
	
	public override bool IsSatisfied()
	{
		string value = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(var, String.Empty);
		return value == val;
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileStringChanged += ProfileStringTaskCondition_OnProfileStringChanged;
	}
	
	void ProfileStringTaskCondition_OnProfileStringChanged(string varName)
	{
		string value = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(varName, String.Empty);
		// Like the bool condition, it notifies only when the variable changes to the wanted
		// string.
		if(var == varName && value == val)
			callback();
	}
	
	public override void RemoveHandlers()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileStringChanged -= ProfileStringTaskCondition_OnProfileStringChanged;
	}
}

// true iff the given beatnik part (by number) has been evolved by the current beatnik
public class HasEvolvedTaskCondition : TaskCondition
{
	private BeatnikParts	part;
	public HasEvolvedTaskCondition(DataArray arr)
	{
		// The data stores the part as an integer that is cast straight to the enum.
		part = (BeatnikParts)arr.GetInt(1);
	}
	
	public override bool IsSatisfied()
	{
		return EvolutionMgr.Instance.HasCurrentBeatnikEvolvedPart(part);
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		EvolutionMgr.Instance.OnEvolvedNewPart += Instance_OnEvolvedNewPart;
	}
	
	void Instance_OnEvolvedNewPart (object sender, EvolutionMgr.EvolutionArgs args)
	{
		// Evolving other parts does not notify this condition.
		if(args.part == part)
			callback();
	}
	
	public override void RemoveHandlers()
	{
		EvolutionMgr.Instance.OnEvolvedNewPart -= Instance_OnEvolvedNewPart;
	}
}

/// <summary>
/// Built in code from a part rather than from data; ConditionFromDta has no keyword for it, and it
/// also offers readiness queries for paying for an evolution.
/// </summary>
public class EvolutionTaskCondition : TaskCondition
{
	BeatnikParts part;
	int			 totalCost;
	
	public EvolutionTaskCondition(BeatnikParts part)
	{
		this.part = part;
		// The cost is read once at construction, so later changes to the part's cost are not seen
		// here.
		totalCost = EvolutionMgr.Instance.GetTotalCostForPart(part);
	}
	
	public override bool IsSatisfied()
	{
		return EvolutionMgr.Instance.HasCurrentBeatnikEvolvedPart(part);
	}
	
	public override void AddHandlers(Action callback)
	{
		this.callback = callback;
		EvolutionMgr.Instance.OnEvolvedNewPart += Instance_OnEvolvedNewPart;
	}
	
	public override void RemoveHandlers()
	{
		EvolutionMgr.Instance.OnEvolvedNewPart -= Instance_OnEvolvedNewPart;
	}
	
	void Instance_OnEvolvedNewPart (object sender, EvolutionMgr.EvolutionArgs args)
	{
		if(args.part == part)
			callback();
	}
	
	public bool ReadyToEvolve()
	{
		// Ready if already paid or if current currency covers the cached cost; for example, 120
		// against a cost of 100 is ready, and 80 is not unless already paid.
		return HasPaid() || GetCurrency() >= GetTotalCurrencyRequired();
	}
	
	public int GetCurrency()
	{
		return InventoryMgr.Instance.GetCurrency();
	}
	
	public int GetTotalCurrencyRequired()
	{
		return totalCost;
	}
	
	public bool HasPaid()
	{
		// Takes no part argument; it reports the active beatnik's paid flag as EvolutionMgr keeps
		// it.
		return EvolutionMgr.Instance.GetActiveBeatnikHasPaidForEvolution();
	}

}
/// <summary>
/// Constant true; its state never changes, so AddHandlers stores nothing and never calls back.
/// </summary>
public class TrueTaskCondition : TaskCondition
{
	public TrueTaskCondition()	
	{
	}
	
	public override bool IsSatisfied()
	{
		return true;
	}
	
	public override void AddHandlers(Action callback)
	{
	}
	
	public override void RemoveHandlers()
	{
	}
}

/// <summary>
/// Constant false; like the true condition it has nothing to listen to, so an owner relying on it
/// is never notified.
/// </summary>
public class FalseTaskCondition : TaskCondition
{
	public FalseTaskCondition ()
	{
	}
	
	public override bool IsSatisfied()
	{
		return false;
	}
	
	public override void AddHandlers(Action callback)
	{
	}
	
	public override void RemoveHandlers()
	{
	}
}
