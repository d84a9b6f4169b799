using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One task, built from its "tasks" entry:
/// (name (activation cond) (objectives (obj ...) ...) (start_rewards (reward) ...)
///  (end_rewards (reward) ...) (group g) (weight w) (title_token t) (visible 0|1) (event id))
/// A task without objectives completes as soon as it is activated. Its state lives in the
/// profile (TaskSerializedData under its name) and moves hidden -> activating -> activated ->
/// completed -> redeeming -> redeemed, or to failed, with TaskMgr told at each step.
/// </summary>
public class Task
{
	public event DefaultHandler OnTaskCompleted;
	public event DefaultHandler OnTaskActivated;

	/// <summary>
	/// Set when the player paid to skip an objective; the completion toast is then left out.
	/// </summary>
	public bool skipped;

	private DataArray taskArr;
	private string taskName;
	private TaskCondition activationCondition;
	private List<TaskObjective> objectives = new List<TaskObjective>();

	private TaskSerializedData serializedData;
	private bool loading;
	private bool listening;
	private bool refreshing;
	private bool refreshAgain;
	private bool resumeStartRewards;

	public Task(DataArray taskArr)
	{
		this.taskArr = taskArr;
		taskName = taskArr.GetString(0);

		// A task with no activation block is always ready: it activates on its own unless it
		// belongs to a group, whose manager picks it.
		activationCondition = TaskCondition.ConditionFromDta(taskArr.GetTaggedArray("activation", null));
		if (activationCondition == null)
		{
			activationCondition = new TrueTaskCondition();
		}
		activationCondition.SetTask(this);

		DataArray objectivesArr = taskArr.GetArrayWithTag("objectives");
		if (objectivesArr != null)
		{
			// Node 0 is the tag; each later node is one objective, named by its own node 0.
			for (int i = 1; i < objectivesArr.GetNumNodes(); i++)
			{
				objectives.Add(new TaskObjective(objectivesArr.GetArray(i), this));
			}
		}
	}

	#region data
	public DataArray GetArray()
	{
		return taskArr;
	}

	public string GetName()
	{
		return taskName;
	}

	public string GetGroupName()
	{
		return taskArr.GetTaggedString("group", string.Empty);
	}

	public bool IsInGroup()
	{
		return !string.IsNullOrEmpty(GetGroupName());
	}

	public float WeightInGroup()
	{
		return taskArr.GetTaggedFloat("weight", 1f);
	}

	/// <summary>
	/// False for tasks that never show in the task list; those redeem themselves on completion.
	/// </summary>
	public bool IsEverVisible()
	{
		return taskArr.GetTaggedBool("visible", true);
	}

	public string GetTitleToken()
	{
		return taskArr.GetTaggedString("title_token", taskName + "_title");
	}

	/// <summary>
	/// Event tasks take the event's own title from the server.
	/// </summary>
	public string GetTitleString()
	{
		TimedEvent timedEvent = GetTimedEvent();
		if (timedEvent != null && timedEvent.IsValid())
		{
			return timedEvent.GetTitleString();
		}
		return TextDataMgr.Instance.GetString(GetTitleToken());
	}

	/// <summary>
	/// The saved event named by (event id), or null when the task has no event or the event is
	/// gone.
	/// </summary>
	public TimedEvent GetTimedEvent()
	{
		int eventId = taskArr.GetTaggedInt("event", -1);
		if (eventId < 0 || SaveData.Instance == null)
		{
			return null;
		}
		TimedEvent timedEvent;
		SaveData.Instance.GetPrivateData().GetLocalData().GetTimedEvents().TryGetValue(eventId, out timedEvent);
		return timedEvent;
	}

	public List<TaskObjective> GetObjectives()
	{
		return objectives;
	}

	public TaskObjective GetObjective(string objectiveName)
	{
		foreach (TaskObjective objective in objectives)
		{
			if (objective.GetName() == objectiveName)
			{
				return objective;
			}
		}
		BeatniksDebugMgr.LogError("Task " + taskName + " has no objective " + objectiveName);
		return null;
	}
	#endregion

	#region state
	/// <summary>
	/// Before LoadSaveData this reads the profile without loading; kNone when there is no save.
	/// </summary>
	public TaskState GetTaskState()
	{
		if (serializedData != null)
		{
			return serializedData.state;
		}
		if (SaveData.Instance != null && SaveData.Instance.hasLoaded)
		{
			return SaveData.Instance.GetPrivateData().GetLocalData().GetTaskSerializedData(taskName).state;
		}
		return TaskState.kNone;
	}

	/// <summary>
	/// Stores the state only. With raiseEvents the task's own activated or completed event fires
	/// as well; TaskMgr passes false as it notifies listeners itself.
	/// </summary>
	public void SetTaskState(TaskState state, bool raiseEvents)
	{
		if (!EnsureLoaded())
		{
			return;
		}
		serializedData.state = state;
		UpdateActivationHandlers();

		if (SaveData.Instance)
		{
			SaveData.Instance.DataDirtied();
		}

		if (raiseEvents)
		{
			if (state == TaskState.kActivated)
			{
				RaiseActivated();
			}
			else if (state == TaskState.kCompleted)
			{
				RaiseCompleted();
			}
		}
	}

	public bool IsNew()
	{
		return serializedData != null && serializedData.isNew;
	}

	/// <summary>
	/// Called once the player has seen the task in the list.
	/// </summary>
	public void MarkSeen()
	{
		if (serializedData != null && serializedData.isNew)
		{
			serializedData.isNew = false;
			if (SaveData.Instance)
			{
				SaveData.Instance.DataDirtied();
			}
		}
	}

	/// <summary>
	/// A fresh task (kNone) becomes kHidden. A task saved while its start rewards were running
	/// resumes them on the next Refresh.
	/// </summary>
	public void LoadSaveData()
	{
		RemoveActivationHandlers();

		serializedData = SaveData.Instance.GetPrivateData().GetLocalData().GetTaskSerializedData(taskName);
		if (serializedData.state == TaskState.kNone)
		{
			serializedData.state = TaskState.kHidden;
		}

		loading = true;
		try
		{
			foreach (TaskObjective objective in objectives)
			{
				objective.LoadSaveData();
			}
		}
		finally
		{
			loading = false;
		}

		resumeStartRewards = serializedData.state == TaskState.kActivating;
		UpdateActivationHandlers();
	}

	/// <summary>
	/// A group task only activates when TaskMgr picks it, and not while it is live.
	/// </summary>
	public bool CanActivate()
	{
		switch (GetTaskState())
		{
			case TaskState.kActivating:
			case TaskState.kActivated:
			case TaskState.kCompleted:
			case TaskState.kRedeeming:
				return false;
		}
		return activationCondition.IsSatisfied();
	}

	/// <summary>
	/// Activates a hidden task whose condition holds, and completes an activated task once every
	/// objective is complete. Calls made while a refresh runs are folded into it.
	/// </summary>
	public void Refresh()
	{
		if (loading || !EnsureLoaded())
		{
			return;
		}
		if (!IsCurrent())
		{
			// A task replaced in TaskMgr (the data was reloaded) stops acting.
			RemoveActivationHandlers();
			return;
		}
		if (refreshing)
		{
			refreshAgain = true;
			return;
		}

		refreshing = true;
		try
		{
			do
			{
				refreshAgain = false;
				RefreshOnce();
			} while (refreshAgain);
		}
		finally
		{
			refreshing = false;
		}
	}

	void RefreshOnce()
	{
		TaskState state = GetTaskState();

		if (state == TaskState.kActivating && resumeStartRewards)
		{
			// The index was moved past a timed reward before it was given, so that reward is
			// given again.
			resumeStartRewards = false;
			serializedData.startRewardIndex--;
			StartRewardsLoop();
			return;
		}

		if (state == TaskState.kHidden || state == TaskState.kNone)
		{
			if (!IsInGroup() && activationCondition.IsSatisfied())
			{
				ActivateTask();
			}
		}
		else if (state == TaskState.kActivated)
		{
			foreach (TaskObjective objective in objectives)
			{
				objective.Refresh();
			}
			if (GetTaskState() == TaskState.kActivated && AllObjectivesCompleted())
			{
				CompleteTask();
			}
		}
	}

	bool AllObjectivesCompleted()
	{
		foreach (TaskObjective objective in objectives)
		{
			if (objective.GetState() != TaskState.kCompleted)
			{
				return false;
			}
		}
		return true;
	}
	#endregion

	#region transitions
	/// <summary>
	/// Starts the task from any state but a live one: the objectives start over, TaskMgr hears of
	/// it and gives the start rewards, then the task is activated.
	/// </summary>
	public void ActivateTask()
	{
		if (!EnsureLoaded())
		{
			return;
		}
		TaskState state = GetTaskState();
		if (state == TaskState.kActivating || state == TaskState.kActivated)
		{
			return;
		}

		skipped = false;
		resumeStartRewards = false;
		ResetObjectives();
		serializedData.isNew = true;
		SetTaskState(TaskState.kActivating, false);
		TaskMgr.Instance.TaskActivating(this);
	}

	/// <summary>
	/// Called by TaskMgr.TaskActivating. Entry 0 of start_rewards is its tag. A reward that takes
	/// time stops the run until it calls back; the saved index lets a reload resume there.
	/// </summary>
	public void ApplyStartRewards()
	{
		serializedData.startRewardIndex = 1;
		StartRewardsLoop();
	}

	void StartRewardsLoop()
	{
		// The task may have been reset or completed while a timed reward ran.
		if (GetTaskState() != TaskState.kActivating)
		{
			return;
		}

		DataArray rewardsArr = taskArr.GetArrayWithTag("start_rewards");
		if (rewardsArr != null)
		{
			for (serializedData.startRewardIndex = Mathf.Max(serializedData.startRewardIndex, 1); serializedData.startRewardIndex < rewardsArr.GetNumNodes(); serializedData.startRewardIndex++)
			{
				TaskReward reward = TaskReward.RewardFromDta(rewardsArr.GetArray(serializedData.startRewardIndex));
				if (reward == null)
				{
					continue;
				}
				if (reward.TakesTime())
				{
					reward.AddRewardedCallback(StartRewardsLoop);
					serializedData.startRewardIndex++;
					reward.Award();
					return;
				}
				reward.Award();
			}
		}

		TaskMgr.Instance.TaskActivated(this);
		RaiseActivated();
		Refresh();
	}

	/// <summary>
	/// Completes the task and any objective still open. A task that never shows in the list is
	/// redeemed at once.
	/// </summary>
	public void CompleteTask()
	{
		if (!EnsureLoaded())
		{
			return;
		}
		TaskState state = GetTaskState();
		if (state == TaskState.kCompleted || state == TaskState.kRedeeming || state == TaskState.kRedeemed)
		{
			return;
		}

		// The state is set first, so the refresh each objective triggers finds nothing to do.
		SetTaskState(TaskState.kCompleted, false);
		foreach (TaskObjective objective in objectives)
		{
			if (objective.GetState() != TaskState.kCompleted)
			{
				objective.CompleteObjective();
			}
		}

		TaskMgr.Instance.TaskCompleted(this);
		RaiseCompleted();

		if (!IsEverVisible())
		{
			RedeemTask(false, Vector3.zero);
		}
	}

	public void FailTask()
	{
		if (!EnsureLoaded() || GetTaskState() == TaskState.kFailed)
		{
			return;
		}
		RemoveArrows();
		SetTaskState(TaskState.kFailed, false);
	}

	/// <summary>
	/// Back to hidden with the objectives reset; the task activates again at once if it is in no
	/// group and its condition holds.
	/// </summary>
	public void ResetTask()
	{
		if (!EnsureLoaded())
		{
			return;
		}
		skipped = false;
		resumeStartRewards = false;
		ResetObjectives();
		serializedData.startRewardIndex = -1;
		serializedData.endRewardIndex = -1;
		SetTaskState(TaskState.kHidden, false);
		Refresh();
	}

	/// <summary>
	/// Collects a completed task: TaskMgr gives the end rewards (from the list, they fly from
	/// loc) and marks it redeemed.
	/// </summary>
	public void RedeemTask(bool fromTaskList, Vector3 loc)
	{
		if (!EnsureLoaded() || GetTaskState() != TaskState.kCompleted)
		{
			return;
		}
		serializedData.isNew = false;
		try
		{
			TaskMgr.Instance.TaskRedeeming(this, fromTaskList, loc);
		}
		finally
		{
			// A reward that throws still leaves the task redeemed rather than stuck redeeming.
			TaskMgr.Instance.TaskRedeemed(this);
		}
	}

	/// <summary>
	/// Called by TaskMgr.TaskRedeeming. Entry 0 of end_rewards is its tag; all are given in one
	/// pass.
	/// </summary>
	public void ApplyEndRewards(bool fromTaskList, Vector3 loc)
	{
		DataArray rewardsArr = taskArr.GetArrayWithTag("end_rewards");
		if (rewardsArr == null)
		{
			return;
		}
		for (int i = 1; i < rewardsArr.GetNumNodes(); i++)
		{
			TaskReward reward = TaskReward.RewardFromDta(rewardsArr.GetArray(i));
			if (reward == null)
			{
				continue;
			}
			if (fromTaskList)
			{
				reward.AwardFromTasklist(loc);
			}
			else
			{
				reward.Award();
			}
		}
	}
	#endregion

	#region helpers
	void ResetObjectives()
	{
		RemoveArrows();
		foreach (TaskObjective objective in objectives)
		{
			objective.ResetObjective();
		}
	}

	void RemoveArrows()
	{
		if (!TaskMgr.Instance)
		{
			return;
		}
		foreach (TaskObjective objective in objectives)
		{
			TaskMgr.Instance.RemoveTutorialArrow(objective);
		}
	}

	void RaiseActivated()
	{
		if (OnTaskActivated != null)
		{
			OnTaskActivated(this, EventArgs.Empty);
		}
	}

	void RaiseCompleted()
	{
		if (OnTaskCompleted != null)
		{
			OnTaskCompleted(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Loads the saved state on first use once the save and the task list are ready, so a task
	/// rebuilt after a data update still acts on its saved state. False while that is not yet so.
	/// </summary>
	bool EnsureLoaded()
	{
		if (serializedData != null)
		{
			return true;
		}
		if (SaveData.Instance == null || !SaveData.Instance.hasLoaded || !TaskMgr.Instance || !TaskMgr.Instance.hasCreatedTasks)
		{
			return false;
		}
		LoadSaveData();
		return true;
	}

	bool IsCurrent()
	{
		Task current;
		return TaskMgr.Instance && TaskMgr.Instance.tasks != null &&
			TaskMgr.Instance.tasks.TryGetValue(taskName, out current) && current == this;
	}

	/// <summary>
	/// A hidden task outside any group listens to its activation condition.
	/// </summary>
	void UpdateActivationHandlers()
	{
		bool wanted = serializedData != null && serializedData.state == TaskState.kHidden && !IsInGroup();
		if (wanted && !listening)
		{
			try
			{
				activationCondition.AddHandlers(Refresh);
				listening = true;
			}
			catch (Exception e)
			{
				BeatniksDebugMgr.LogError("Unable to watch activation of task " + taskName + ": " + e.Message);
			}
		}
		else if (!wanted)
		{
			RemoveActivationHandlers();
		}
	}

	void RemoveActivationHandlers()
	{
		if (listening)
		{
			listening = false;
			activationCondition.RemoveHandlers();
		}
	}
	#endregion
}
