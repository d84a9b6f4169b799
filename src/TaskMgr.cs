/*
 * Keeps the game's tasks: it builds Task objects from the "tasks" data file, indexes them by name
 * and by group, applies their saved state, and reacts to each task's lifecycle callbacks by
 * raising events, showing HUD toasts, granting rewards and scheduling group resets. Tasks are
 * rebuilt when data is finalized or updated, and saved state is applied once tasks exist and save
 * data has loaded. That step sets hasCreatedTasks, which gates timer handling and activation
 * toasts. Countdown timers named "taskreset_<task>" reset one task, and timers named
 * "groupreset_<group>" activate a weight-picked task from that group. It also creates and removes
 * tutorial arrows, one per task objective.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskMgr : MonoBehaviour
{
    public event TaskHandler OnTaskCompleted;
    public event TaskHandler OnTaskActivated;
    public event TaskHandler OnTaskActivating;
    public event TaskHandler OnTaskRedeemed;
    public event TaskHandler OnTaskRedeeming;
    /// <summary>
    /// Raised at the end of LoadTaskStates, after saved state is applied, not when CreateTasks
    /// builds the objects. It can fire more than once, because LoadTaskStates runs from Start,
    /// OnDataLoaded and OnDataUpdated.
    /// </summary>
    public event DefaultHandler OnTasksCreated;
    /// <summary>
    /// Keyed by the first string of each task's data array. CreateTasks replaces the whole
    /// dictionary.
    /// </summary>
    public Dictionary<string, Task> tasks;
    /// <summary>
    /// Only tasks with a non-empty group name appear here. Tasks added through AddTaskFromDta are
    /// not placed in any group.
    /// </summary>
    public Dictionary<string, HashSet<Task>> taskGroups;
    public GameObject tutorialTapPrefab;
    public GameObject tutorialPetPrefab;
    public GameObject tutorialSwipePrefab;
    public GameObject tutorialPokePrefab;
    /// <summary>
    /// Set true only by LoadTaskStates. Until then, countdown completions are ignored and
    /// activation toasts are suppressed.
    /// </summary>
    public bool hasCreatedTasks;

    const string kReminderTaskName = "redeem_tasks_reminder";
    /// <summary>
    /// Keyed by objective serialization name, so each objective has at most one live arrow.
    /// </summary>
    public Dictionary<string, TutorialArrow> tutorialArrows = new Dictionary<string, TutorialArrow>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // The reference is cleared only if it still points here, so destroying an older instance
        // does not null out a newer one.
        if(Instance == this)
        {
            Instance = null;
        }
        // Unity's object truth test is false for destroyed managers as well as null ones, so
        // unsubscribing is skipped for managers already torn down.
        if(SaveData.Instance)
        {
            // A freshly built delegate unsubscribes the earlier one because delegates compare
            // equal by target and method.
            SaveData.Instance.OnDataLoaded -= new DefaultHandler(Instance_OnDataLoaded);
        }
        if(DataMgr.Instance)
        {
            DataMgr.Instance.OnDataUpdated -= new DefaultHandler(Instance_OnDataUpdated);
        }
        if(TimeMgr.Instance)
        {
            TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
        }
    }

    void Start()
    {
        // If data is not yet finalized, tasks are built later by Instance_OnDataUpdated.
        if(DataMgr.Instance.hasFinalized)
        {
            CreateTasks();
        }
        SaveData.Instance.OnDataLoaded += new DefaultHandler(Instance_OnDataLoaded);
        DataMgr.Instance.OnDataUpdated += new DefaultHandler(Instance_OnDataUpdated);
        TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;

        // Covers save data that finished loading before Start ran. LoadTaskStates returns early if
        // tasks have not been built.
        if(SaveData.Instance.hasLoaded)
        {
            LoadTaskStates();
        }
    }

    void Instance_OnCountdownTimerComplete(object sender, string timer)
    {
        // Timers that completed while the player was away are replayed from LoadTaskStates after
        // this flag is set.
        if (!hasCreatedTasks)
        {
            return;
        }
        if(timer.StartsWith("taskreset_"))
        {
            // For example, "taskreset_abc" yields the task name "abc".
            string taskName = timer.Substring("taskreset_".Length);
            if(tasks.ContainsKey(taskName))
            {
                tasks[taskName].ResetTask();
            }
            else
            {
                BeatniksDebugMgr.LogError("Received reset message for nonexistent task "+taskName);
            }
        }
        if(timer.StartsWith("groupreset_"))
        {
            string groupName = timer.Substring("groupreset_".Length);
            // If no task in the group can activate, ActivateTaskInGroup restarts the group's reset
            // timer.
            ActivateTaskInGroup(groupName);
        }
    }

    void Instance_OnDataUpdated(object sender, System.EventArgs e)
    {
        // Every data update discards the existing Task objects and groups and builds new ones.
        CreateTasks();
        if(!hasCreatedTasks && SaveData.Instance.hasLoaded)
        {
            LoadTaskStates();
        }
    }

    void Instance_OnDataLoaded(object sender, System.EventArgs e)
    {
        LoadTaskStates();       
    }

    /// <summary>
    /// If two entries share a name, the later one replaces the earlier in tasks, but both stay in
    /// their group's set.
    /// </summary>
    void CreateTasks()
    {
        tasks = new Dictionary<string, Task>();
        taskGroups = new Dictionary<string, HashSet<Task>>();
        DataArray taskArray = DataMgr.Instance.GetFileArray("tasks");
        for(int i =0; i<taskArray.GetNumNodes(); i++)
        {
            DataArray taskArr = taskArray.GetArray(i);
            string taskName = taskArr.GetString(0);
            Task newTask = new Task(taskArr);
            tasks[taskName] = newTask;

            string groupName = newTask.GetGroupName();
            if(!string.IsNullOrEmpty(groupName))
            {
                HashSet<Task> set;
                if(!taskGroups.TryGetValue(groupName, out set))
                {
                    set = new HashSet<Task>();
                    taskGroups[groupName] = set;
                }
                set.Add(newTask);   
            }
        }
    }

    /// <summary>
    /// Every task loads its save data before any task is refreshed, so no Refresh runs while other
    /// tasks still hold unloaded state.
    /// </summary>
    void LoadTaskStates()
    {
        if(tasks == null)
        {
            return;
        }
        foreach(KeyValuePair<string, Task> kv in tasks)
        {
            kv.Value.LoadSaveData();
        }
        foreach (KeyValuePair<string, Task> kv in tasks)
        {
            kv.Value.Refresh();
        }

        // This must be set before the replay below, or Instance_OnCountdownTimerComplete would
        // ignore the replayed timers.
        hasCreatedTasks = true;

        UpdateReminderTaskState();

        if (TimeMgr.Instance.hasSetTimeAway)
        {
            foreach (string countdown in TimeMgr.Instance.timersCompletedWhileAway)
            {
                Instance_OnCountdownTimerComplete(null, countdown);
            }
        }

        if (OnTasksCreated != null)
        {
            OnTasksCreated(this, null);
        }
    }

    /// <summary>
    /// The analytics event is posted for every completion. The HUD indicator, the toast (unless the
    /// task was skipped) and the reminder update apply only to list-visible tasks, and only while a
    /// HUD exists.
    /// </summary>
    public void TaskCompleted(Task t)
    {
        if(OnTaskCompleted != null)
        {
            OnTaskCompleted(this, new TaskArgs(t));
        }

        if (t.IsEverVisible())
        {
            if (HUDMgr.Instance)
            {
                HUDMgr.Instance.EnableNewTaskIndicator();
                
                if (UnlockMgr.Instance.GetData("task_toasts").GetUnlocked() && !t.skipped)
                {
                    string toastString = TextDataMgr.Instance.GetString("toast_task_completed");
                    // "%0" in the localized string is replaced by the task's title.
                    toastString = toastString.Replace("%0", t.GetTitleString());
                    HUDMgr.Instance.CreateToast(toastString, ToastType.kTask);
                }

                UpdateReminderTaskState();
            }
        }

        Debug.Log("Task " + t.GetName() + " completed"); 

        Dictionary<string, object> data = new Dictionary<string, object>();
        data["task"] = t.GetName();

        Analytics.Instance.PostEvent("task_complete_"+t.GetName(), data);

    }

    /// <summary>
    /// The DTA text is cleaned before parsing, and its first string becomes the task name,
    /// replacing any existing entry. tasks must already have been built. The new task loads its
    /// save data and refreshes at once.
    /// </summary>
    public void AddTaskFromDta(string dta)
    {
        DataArray taskArr = new DataArray(DataMgr.CleanDTAText(dta));
        string taskName = taskArr.GetString(0);
        Task newTask = new Task(taskArr);
        tasks[taskName] = newTask;
        newTask.LoadSaveData();
        newTask.Refresh();
    }

    /// <summary>
    /// Counts list-visible tasks that are completed but not yet redeemed and compares the count
    /// with the global "task_reminder_count". For example, with a threshold of 3, three such tasks
    /// activate a hidden, redeemed or completed reminder, while two reset an activating or
    /// activated one.
    /// </summary>
    void UpdateReminderTaskState()
    {
        if (UnlockMgr.Instance.GetData("task_toasts").GetUnlocked())
        {
            //check number of tasks completed and yet to redeem
            int numCompleted = 0;
            foreach (KeyValuePair<string, Task> kv in Instance.tasks)
            {
                if (!kv.Value.IsEverVisible()) //exclude tasks that aren't supposed to show in the list
                {
                    continue;
                }
                if (kv.Value.GetTaskState() == TaskState.kCompleted)
                {
                    numCompleted++;
                }
            }

            int threshold = DataMgr.Instance.GetFileArray("global").GetTaggedInt("task_reminder_count");
            // The reminder task must exist in the data: GetTask returns null for a missing name,
            // and the state read would then throw.
            TaskState reminderState = GetTask(kReminderTaskName).GetTaskState();
            if(numCompleted >= threshold)
            {
                if(reminderState == TaskState.kHidden || reminderState == TaskState.kRedeemed || reminderState == TaskState.kCompleted)
                {
                    GetTask(kReminderTaskName).ActivateTask();
                    Debug.Log("Scheduling reminder...");
                }
            }
            else
            {
                if(reminderState == TaskState.kActivating || reminderState == TaskState.kActivated)
                {
                    GetTask(kReminderTaskName).ResetTask();
                    Debug.Log("Unscheduling reminder...");
                }
            }                
        }
    }

    /// <summary>
    /// Records the activated state before notifying listeners, so handlers see the new state.
    /// </summary>
    public void TaskActivated(Task t)
    {
        t.SetTaskState(TaskState.kActivated, false);
        if (OnTaskActivated != null)
        {
            OnTaskActivated(this, new TaskArgs(t));
        }
        BeatniksDebugMgr.Log("Task " + t.GetName() + " activated"); 
    }

    public void TaskActivating(Task t)
    {
        if (OnTaskActivating != null)
        {
            OnTaskActivating(this, new TaskArgs(t));
        }

        // While LoadTaskStates is refreshing tasks, hasCreatedTasks is still false, so activations
        // caused by restoring state light the indicator without toasting. Toasts are also
        // suppressed while the task list is open.
        if (t.IsEverVisible() && HUDMgr.Instance)
        {
            HUDMgr.Instance.EnableNewTaskIndicator();

            if (hasCreatedTasks && UnlockMgr.Instance.GetData("task_toasts").GetUnlocked() && !HUDMgr.Instance.taskList.activeSelf)
            {
                string toastString = TextDataMgr.Instance.GetString("toast_task_activated");
                toastString = toastString.Replace("%0", t.GetTitleString());
                HUDMgr.Instance.CreateToast(toastString, ToastType.kTask, null, true);
            }
        }      

        // Start rewards are applied on every call, after listeners and the HUD have been notified.
        t.ApplyStartRewards();       
        BeatniksDebugMgr.Log("Task " + t.GetName() + " activating"); 
       
    }

    /// <summary>
    /// Records the redeemed state, notifies listeners and updates the reminder. For a grouped task,
    /// it restarts the group's reset timer. When the local flag "prevent_empty_tasklist" is set, it
    /// also makes sure at least one task stays live.
    /// </summary>
    public void TaskRedeemed(Task t)
    {
        t.SetTaskState(TaskState.kRedeemed, false);
		if (OnTaskRedeemed != null)
		{
			OnTaskRedeemed(this, new TaskArgs(t));
		}
        Debug.Log("Task " + t.GetName() + " redeemed"); 

        UpdateReminderTaskState();

        if(t.IsInGroup())
        {
            // -1 makes DelayedActivateTaskInGroup use the group's configured reset_time.
            DelayedActivateTaskInGroup(t.GetGroupName(), -1);
        }

        if(SaveData.Instance.GetPrivateData().GetLocalData().GetValue("prevent_empty_tasklist", false))
        {
            bool hasActiveTask = false;
            // A task counts as live if it is list-visible, has no timed event, belongs to a group
            // that counts toward the minimum, and is activating, activated, completed or
            // redeeming.
            foreach (KeyValuePair<string, Task> kv in Instance.tasks)
            {
                if (!kv.Value.IsEverVisible()) //exclude tasks that aren't supposed to show in the list
                {
                    continue;
                }
                if(kv.Value.GetTimedEvent() != null) //exclude forcefully timed tasks
                {
                    continue;
                }

                if(!DoesGroupCountTowardMinimum(kv.Value.GetGroupName()))
                {
                    continue;
                }

                if(kv.Value.GetTaskState() == TaskState.kActivating || kv.Value.GetTaskState() == TaskState.kActivated ||
                    kv.Value.GetTaskState() == TaskState.kCompleted || kv.Value.GetTaskState() == TaskState.kRedeeming)
                {
                    hasActiveTask = true;
                    break;
                }
            }

            if(!hasActiveTask)
            {
                //randomly sort groups
                string[] groupList = new string[taskGroups.Keys.Count];
                taskGroups.Keys.CopyTo(groupList, 0);

                // Utl.PickN is asked for as many entries as there are groups, and the loop tries
                // groups in the returned order.
                groupList = Utl.PickN(groupList, taskGroups.Count);

                bool activated = false;
                for(int i =0; i<groupList.Length; i++)
                {
                    string group = groupList[i];
                    DataArray groupArr = DataMgr.Instance.GetFileArray("task_groups").GetArrayWithTag(group);
                    // Only groups whose data sets can_trigger_early, which defaults to false, may
                    // be activated ahead of their timer.
                    if(!groupArr.GetTaggedBool("can_trigger_early", false))
                    {
                        continue;
                    }

                    // Groups with no remaining countdown are skipped, so only groups still waiting
                    // on a reset are pulled forward.
                    if(SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer("groupreset_"+group) <= 0)
                    {
                        continue;
                    }

                    // The just-redeemed task is excluded from the pick. The short circuit removes
                    // the group's pending timer on success and does not restart it on failure.
                    activated = ActivateTaskInGroup(group, true, t);
                    if(activated)
                    {
                        break;
                    }
                }

                if(!activated)
                {
                    BeatniksDebugMgr.LogError("No activatable tasks found, task list empty");
                }
            }
        }
    }

    /// <summary>
    /// Ungrouped tasks always count. For grouped tasks, "counts_toward_minimum" defaults to true.
    /// </summary>
    bool DoesGroupCountTowardMinimum(string group)
    {
        if(string.IsNullOrEmpty(group))
        {
            return true;
        }
        DataArray groupArr = DataMgr.Instance.GetFileArray("task_groups").GetArrayWithTag(group);
        return groupArr.GetTaggedBool("counts_toward_minimum", true);
    }

    public void TaskRedeeming(Task t, bool fromTaskList, Vector3 loc)
    {
        t.SetTaskState(TaskState.kRedeeming, false);

		if(OnTaskRedeeming != null)
		{
			OnTaskRedeeming(this, new TaskArgs(t));
		}

        // End rewards receive whether redemption came from the task list and the world position.
        t.ApplyEndRewards(fromTaskList, loc);

       
        Debug.Log("Task " + t.GetName() + " redeeming");       
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["task"] = t.GetName();
    }

	/// <summary>
	/// Any exception, such as a missing or null name or tasks not yet built, is caught, logged and
	/// turned into a null return.
	/// </summary>
	public Task GetTask(string task)
	{
		try
		{
			return tasks[task];
		}
		catch
		{
			BeatniksDebugMgr.LogError("Unable to find task " + task);
			return null;
		}
	}

	/// <summary>
	/// Unlike GetTask, there is no guard here, so an unknown name throws KeyNotFoundException.
	/// </summary>
	public TaskState GetTaskState(string task)
	{
		return tasks[task].GetTaskState();
	}

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy.
    /// </summary>
    public static TaskMgr Instance
    {
        get;
        private set;
    }
 

    public class TaskArgs : System.EventArgs
    {
        public Task task;
        public TaskArgs(Task task)
        {
            this.task = task;
        }
    }

    public delegate void TaskHandler(object sender, TaskArgs args);

    public enum TutorialArrowType
    {
        kTap,
        kPoke,
        kPet,
        kSwipe
    };

    /// <summary>
    /// Does nothing when no HUD exists. An existing arrow for the same objective is destroyed
    /// first. HUD arrows are registered with the UI arrow root, while world arrows are parented
    /// under the world arrow root.
    /// </summary>
    public void CreateTutorialArrow(TaskObjective obj, TutorialArrowType type, string target, bool isHUD, float angleDeg, float delay)
    {
        if(!HUDMgr.Instance)
        {
            return;
        }
        
        string serializationName = obj.GetSerializationName();
        if(tutorialArrows.ContainsKey(serializationName))
        {
            GameObject.Destroy(tutorialArrows[serializationName].gameObject);
            tutorialArrows.Remove(serializationName);
        }

        GameObject prefab = null;
        switch(type)
        {
            case TutorialArrowType.kPet:
                prefab = tutorialPetPrefab;
                break;
            case TutorialArrowType.kPoke:
                prefab = tutorialPokePrefab;
                break;
            case TutorialArrowType.kSwipe:
                prefab = tutorialSwipePrefab;
                break;
            case TutorialArrowType.kTap:
                prefab = tutorialTapPrefab;
                break;
        }
        // Reached when the type has no case above or the matching prefab field is unassigned.
        if(prefab == null)
        {
            BeatniksDebugMgr.LogError("Unknown tutorial arrow type on objective "+serializationName);
            return;
        }

        GameObject newArrow = Instantiate(prefab) as GameObject;
        TutorialArrow arrow = Utl.GetOrAddComponent<TutorialArrow>(newArrow);
        arrow.SetTarget(target);
        arrow.SetTrackingHUD(isHUD);       
      
        arrow.SetDelay(delay);
        if(isHUD)
        {
            HUDMgr.Instance.uiTutorialArrowRoot.GetComponent<UITutorialArrowRoot>().AddArrow(arrow);
        }
        else
        {
            arrow.transform.parent = HUDMgr.Instance.worldTutorialArrowRoot.transform;
        }
        // Local scale is reassigned after parenting because assigning transform.parent keeps the
        // world scale, which changes the local one.
        arrow.transform.localScale = prefab.transform.localScale;
      
        // Rotates the arrow about its local Z axis by angleDeg degrees.
        arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angleDeg));
       
        tutorialArrows[serializationName] = arrow;
    }

    /// <summary>
    /// Does nothing if the objective has no arrow. Otherwise HUDMgr.Instance must exist, since
    /// removal goes through the UI arrow root whether the arrow tracks the HUD or the world.
    /// </summary>
    public void RemoveTutorialArrow(TaskObjective obj)
    {
        string serializationName = obj.GetSerializationName();
        if(tutorialArrows.ContainsKey(serializationName))
        {
            HUDMgr.Instance.uiTutorialArrowRoot.GetComponent<UITutorialArrowRoot>().RemoveArrow(tutorialArrows[serializationName]);
            GameObject.Destroy(tutorialArrows[serializationName].gameObject);
            tutorialArrows.Remove(serializationName);
        }
    }

    /// <summary>
    /// A negative time is read from the group's reset_time in hours and converted to seconds: 1.5
    /// hours becomes 5400. An explicit zero is used as given. When the "groupreset_" timer
    /// completes, Instance_OnCountdownTimerComplete activates a task.
    /// </summary>
    public void DelayedActivateTaskInGroup(string group, float time = -1)
    {
        if(time < 0)
        {
            DataArray groupArray = DataMgr.Instance.GetFileArray("task_groups").GetArrayWithTag(group);
            if(groupArray == null)
            {
                BeatniksDebugMgr.LogError("No task group named "+group);
                return;
            }

            time = groupArray.GetTaggedFloat("reset_time") * 3600;
        }

        SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer("groupreset_"+group, time);
    }

    /// <summary>
    /// Returns true only when a task was activated. An unknown group, a task already activated,
    /// activating or completed, or no activatable candidate all return false, so each group keeps
    /// at most one such live task.
    /// </summary>
    public bool ActivateTaskInGroup(string group, bool shortCircuitTimer = false, Task taskToAvoid = null)
    {
        // This local shadows the tasks field for the rest of the method.
        HashSet<Task> tasks;
        if(!taskGroups.TryGetValue(group, out tasks))
        {
            BeatniksDebugMgr.LogError("No task group named "+group);
            return false;
        }

        List<Task> activatableTasks = new List<Task>();
        float totalWeight = 0;
        foreach(Task task in tasks)
        {
            if(task.GetTaskState() == TaskState.kActivated || task.GetTaskState() == TaskState.kActivating || task.GetTaskState() == TaskState.kCompleted)
            {
                BeatniksDebugMgr.LogError("Task in group "+group+ " already live: "+task.GetName()+" in state "+task.GetTaskState());
                return false;
            }
            if(task.CanActivate() && task != taskToAvoid)
            {
                activatableTasks.Add(task);
                totalWeight += task.WeightInGroup();
            }
        }
        if(activatableTasks.Count == 0)
        {
            if(!shortCircuitTimer)
            {
                Debug.Log("No activatable tasks in group "+group);
                DelayedActivateTaskInGroup(group);
            }
            return false;
        }

        // Picks a task with probability proportional to its weight. With weights 1 and 3 the total
        // is 4, so a pick of 2.5 passes the first task's cumulative 1 and stops at the second's
        // cumulative 4. If every weight is zero, the pick is 0 and the first candidate is chosen.
        float randomPick = Random.Range(0, totalWeight);
        float currentWeight = 0;
        foreach(Task task in activatableTasks)
        {
            currentWeight += task.WeightInGroup();
            if(randomPick <= currentWeight)
            {
                if(shortCircuitTimer)
                {
                    // Removing the timer keeps it from firing later and activating a second task
                    // in this group.
                    SaveData.Instance.GetPrivateData().GetLocalData().RemoveTimer("groupreset_"+group);
                }
                task.ActivateTask();
                return true;
            }
        }

        BeatniksDebugMgr.LogError("Something bad happened in TaskMgr...no task found, random pick "+randomPick+", total weight "+totalWeight);
        return false;   
    }
}
