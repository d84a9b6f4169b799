/*
 * Tracks one task objective through its states (hidden, visible-locked, activating, activated,
 * completed) and reads its conditions and rewards from a data array. Refresh moves the state
 * forward when the owning task or a condition changes. SetState swaps condition handlers, runs
 * start or end rewards, manages the tutorial arrow and notifies the task and listeners. The state
 * and the start-reward cursor live in a saved record that LoadSaveData fetches, and SetState
 * writes into that record, so LoadSaveData must run first.
 */
using UnityEngine;


public class TaskObjective {
	
	private DataArray objectiveArr;
	private TaskCondition activationCondition;
	private TaskCondition completionCondition;
	
	private Task task;

	public event DefaultHandler OnObjectiveCompleted;
	public event DefaultHandler OnObjectiveStateChanged;
	
	private bool loading;
	

	private TaskSerializedData serializedData;
	
	/// <summary>
	/// A missing activation or completion block defaults to an always-true condition, so objectives
	/// built here never have null conditions and Refresh always routes them through kVisibleLocked.
	/// </summary>
	public TaskObjective(DataArray arr, Task task) {
		this.objectiveArr = arr;
		
		this.activationCondition = TaskCondition.ConditionFromDta(arr.GetTaggedArray("activation", null));
		this.completionCondition = TaskCondition.ConditionFromDta(arr.GetTaggedArray("completion", null));
		
		if (this.completionCondition == null)
			this.completionCondition = new TrueTaskCondition();

		if (this.activationCondition == null)
			this.activationCondition = new TrueTaskCondition();
		
		this.activationCondition?.SetTask(task);
		this.completionCondition?.SetTask(task);

		this.task = task;
	} 
	
	/// <summary>
	/// Builds an objective with no data array. The activation condition stays null, so Refresh
	/// moves it straight from hidden to kActivating, GetName returns empty, and no rewards or
	/// tutorial arrow are read.
	/// </summary>
	public TaskObjective(TaskCondition completionCondition, Task task) {
		this.completionCondition = completionCondition;
		completionCondition.SetTask(task);
		this.task = task;
	}

	
	public TaskCondition GetCompletionCondition() {
		return this.completionCondition;
	}
	
	public bool CanActivate() {
		if (this.activationCondition == null) return true;
		return this.activationCondition.IsSatisfied();
	}
	
	public bool CanComplete() {
		if (this.completionCondition == null) return true;
		return this.completionCondition.IsSatisfied();
	}
	
	public string GetName() {
		if (objectiveArr == null) {
			return string.Empty;
		} else {
			return objectiveArr.GetString(0);
		}
	}


	/// <summary>
	/// A call with the current state is ignored except while loading, so a load re-attaches
	/// handlers and re-creates the arrow for the saved state.
	/// </summary>
	public void SetState(TaskState s) {
		if (this.GetState() == s && !loading) {
			return;
		};


		// Only the condition that matters in the current state listens for changes, and leaving
		// that state detaches it so a stale condition no longer triggers Refresh.
		if (this.GetState() == TaskState.kVisibleLocked) {
			this.activationCondition.RemoveHandlers();
		} else if (this.GetState() == TaskState.kActivated) {
			this.completionCondition.RemoveHandlers();
		}

		if (s == TaskState.kVisibleLocked) {
			this.activationCondition.AddHandlers(Refresh);
		} else if (s == TaskState.kActivated) {
			this.completionCondition.AddHandlers(Refresh);
		}

		if (this.task.GetName() == "test_task") {
			BeatniksDebugMgr.Log("test task");
		}
		// The arrow is created only when entering kActivating or kActivated from a state without
		// one, so going from activating to activated keeps the existing arrow; during a load it is
		// always created.
		if (HasTutorialArrow(s) && 
			(!HasTutorialArrow(this.GetState()) || loading)) {
			
			this.CreateTutorialArrow();			
		}
		
		
		this.serializedData.state = s;

		if (!loading) {
			if(this.GetState() == TaskState.kActivating) {
				BeatniksDebugMgr.Log("Objective " + GetSerializationName() + " activating");
				ApplyStartRewards();

			} else if (this.GetState() == TaskState.kActivated) {
				BeatniksDebugMgr.Log("Objective " + GetSerializationName() + " activated");

			} else if(this.GetState() == TaskState.kCompleted) {
				if (ShouldFireCompleteEvent()) {
					Analytics.Instance.PostEventWithTimestamp("objective_complete_"+objectiveArr.GetString(0), new System.Collections.Generic.Dictionary<string, object>
					{
						{"task", task.GetArray().GetString(0)}
					});
				}
				ApplyEndRewards();

				if (this.OnObjectiveCompleted != null) {
					this.OnObjectiveCompleted(this, null);
				}
				
				TaskMgr.Instance.RemoveTutorialArrow(this);

				BeatniksDebugMgr.Log("Objective " + GetName() + " complete");

			}			
		} else {
			// Resumes a save taken partway through the rewards. Before awarding a timed reward the
			// loop advances the index past it, so stepping back one re-awards the unfinished
			// reward. Example: a timed reward at index 2 is saved as index 3; on load the index
			// becomes 2 and the loop restarts there.
			if (this.GetState() == TaskState.kActivating) {
				serializedData.startRewardIndex--;
				StartRewardsLoop();				
			}
		}
		
		// GetState is read again here. If the start rewards finished synchronously, the nested
		// SetState has already set kActivated, so this refresh and the event below also run for
		// that state.
		if (this.GetState() == TaskState.kCompleted ||
			this.GetState() == TaskState.kActivated) {
			this.task.Refresh();
		}
		
		if (this.OnObjectiveStateChanged != null) {
			this.OnObjectiveStateChanged(this, null);
		}
	}
	
	public TaskState GetState() {
		// Reports kHidden until LoadSaveData has fetched the saved record.
		return (serializedData == null ? TaskState.kHidden : serializedData.state);
	}
		
	public string GetDescriptionToken() {		
		// Falls back to the task name, an underscore, the objective name and _desc; task a with
		// objective b gives a_b_desc.
		return objectiveArr.GetTaggedString("description_token", task.GetName() + "_" + GetName() + "_desc");
	}
	
	public string GetSerializationName() {
		// This task/objective pair is the key for the saved record.
		return this.task.GetName() + "/" + this.GetName();
	}
	
	/// <summary>
	/// A saved kHidden is restored as kBlocked for objectives built from data. The loading flag
	/// holds back rewards, analytics and arrow delays for the restored state.
	/// </summary>
	public void LoadSaveData() {
		serializedData = SaveData.Instance.GetPrivateData().GetLocalData().GetTaskObjectiveSerializedData(GetSerializationName());
		this.loading = true;
		if (objectiveArr == null) {
			this.SetState(TaskState.kHidden);
		} else {
			this.SetState((serializedData.state == TaskState.kHidden ? TaskState.kBlocked : serializedData.state));

		}
		this.loading = false;
	}
	
	//Refresh should check for newly unlocked objectives, activating/completing objectives
	public void Refresh() {
		// Several steps can happen in one call: a hidden objective whose activation already holds
		// goes to visible-locked, then to activating. An objective in kBlocked is not moved
		// forward here.
		if (task.GetTaskState() == TaskState.kHidden) {
			this.SetState(TaskState.kHidden);
		} else {
			if (this.GetState() == TaskState.kHidden) {
				
				this.SetState(this.activationCondition == null ? TaskState.kActivating : TaskState.kVisibleLocked);
			} 
	        if (this.GetState() == TaskState.kVisibleLocked && this.CanActivate()) {
				this.SetState(TaskState.kActivating);
			}
			if (this.GetState() == TaskState.kActivated && this.CanComplete()) {
				this.SetState(TaskState.kCompleted);
			}
		}
	}

	public void ApplyStartRewards() {
		// Index 1 is the first reward entry, because node 0 of the tagged array is skipped.
		this.serializedData.startRewardIndex = 1;
		StartRewardsLoop();
		
	}

	public void StartRewardsLoop() {
		if (this.objectiveArr == null) {
			this.SetState(TaskState.kActivated);
			return;
		}


		DataArray rewardsArr = this.objectiveArr.GetArrayWithTag("start_rewards");
		if (rewardsArr == null) {
			this.SetState(TaskState.kActivated);
			return;
		} 

		// The loop cursor is the saved field itself, so progress survives saves. Max raises the -1
		// set by reset and complete to 1.
		for (serializedData.startRewardIndex = Mathf.Max(serializedData.startRewardIndex, 1); serializedData.startRewardIndex < rewardsArr.GetNumNodes(); serializedData.startRewardIndex++) {
			
			int i = serializedData.startRewardIndex;
			TaskReward reward = TaskReward.RewardFromDta(rewardsArr.GetArray(i));
			if (reward == null) continue;

			// A timed reward registers this method as its callback, and the cursor moves past it
			// before Award, so the callback resumes at the next entry. kActivated is set only
			// after the last entry is processed.
			if (reward.TakesTime()) {
				reward.AddRewardedCallback(StartRewardsLoop);
				serializedData.startRewardIndex++;
			} 
			reward.Award();
			if (reward.TakesTime()) {
				return;
			}
		}

		SetState(TaskState.kActivated);
	}

	

	public void ApplyEndRewards() {
		
		// All end rewards are awarded at once; TakesTime is not checked, so no callback chain runs
		// here.
		if (this.objectiveArr == null) return;
		DataArray rewardsArr = this.objectiveArr.GetArrayWithTag("end_rewards");
		if (rewardsArr == null) return;

		for (int i = 1; i < rewardsArr.GetNumNodes(); i++) {
			TaskReward reward = TaskReward.RewardFromDta(rewardsArr.GetArray(i));
			if (reward == null) continue;
			reward.Award();
		}
	}

	public bool CanSkip() {
		// An objective counts as skippable when a skip_cost entry exists at all; SkipCost returns
		// 0 when there is none.
		DataNode arr = objectiveArr.GetTaggedDataNode("skip_cost");
		return arr != null;
	}

	public int SkipCost() {
		return objectiveArr.GetTaggedInt("skip_cost", 0);
	}
	
	private bool HasTutorialArrow(TaskState s) {
		return (s == TaskState.kActivated || s == TaskState.kActivating);
	}
	
	private void CreateTutorialArrow() {
		if (this.objectiveArr == null) return;
		
		DataArray arrowArr = this.objectiveArr.GetArrayWithTag("tutorial_arrow");
		
		if (arrowArr == null) return;

		TaskMgr.TutorialArrowType type = (TaskMgr.TutorialArrowType)arrowArr.GetTaggedInt("type");
		string target = arrowArr.GetTaggedString("target");
		bool hud = arrowArr.GetTaggedBool("hud", false);
		float angle = arrowArr.GetTaggedFloat("angle", 0f);
		
		// Arrows restored during a load appear without the configured delay.
		float delay = (loading ? 0f : arrowArr.GetTaggedFloat("delay", 0f));
	
		TaskMgr.Instance.CreateTutorialArrow(this, type, target, hud, angle, delay);
	}
	
	public void ResetObjective() {		
		// The cursors are cleared before the state change, so a later activation starts its
		// rewards from the first entry.
		this.serializedData.startRewardIndex = -1;
        this.serializedData.endRewardIndex = -1;
	
		this.SetState(TaskState.kHidden);
	}	
	
	public void CompleteObjective() {	

		// Forcing completion still runs the end rewards, analytics and events through SetState
		// unless a load is in progress.
		this.serializedData.startRewardIndex = -1;
        this.serializedData.endRewardIndex = -1;

		this.SetState(TaskState.kCompleted);		
	}
	
	bool ShouldFireCompleteEvent() {
        return objectiveArr != null && objectiveArr.GetTaggedBool("complete_event", false);
	}
}
