using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the task list: the task's title, a TaskListUIObjective line for each named
/// objective, the collect button (completed), the skip button (an open objective can be
/// skipped), the new marker and the event backing. Parts the prefab leaves unset are made as
/// plain child objects.
/// </summary>
public class TaskListUITask : MonoBehaviour
{
	public GameObject collectButton;
	public GameObject skipButton;
	public GameObject newIndicator;
	public GameObject eventBacking;
	public UILabel nameLabel;
	public UILabel skipCostLabel;

	public GameObject objectivePrefab;
	public UIGrid objectiveGrid;

	private Task task;
	private TaskListUI taskListUI;
	private List<TaskListUIObjective> objectiveRows = new List<TaskListUIObjective>();
	private List<TaskObjective> watched = new List<TaskObjective>();

	public Task GetTask()
	{
		return task;
	}

	public List<TaskListUIObjective> GetObjectiveRows()
	{
		return objectiveRows;
	}

	public void SetTask(Task task, TaskListUI taskListUI)
	{
		EnsureParts();
		Unwatch();

		this.task = task;
		this.taskListUI = taskListUI;

		nameLabel.text = task.GetTitleString();
		TimedEvent timedEvent = task.GetTimedEvent();
		eventBacking.SetActive(timedEvent != null);
		newIndicator.SetActive(task.IsNew());

		Transform parent = objectiveGrid ? objectiveGrid.transform : transform;
		foreach (TaskObjective objective in task.GetObjectives())
		{
			// Objectives without a data entry have no text to show.
			if (string.IsNullOrEmpty(objective.GetName()))
			{
				continue;
			}

			GameObject go = objectivePrefab ? Instantiate(objectivePrefab) as GameObject : new GameObject();
			go.name = objective.GetName();
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = objectivePrefab ? objectivePrefab.transform.localScale : Vector3.one;
			go.SetActive(true);

			TaskListUIObjective row = go.GetComponent<TaskListUIObjective>();
			if (row == null)
			{
				row = go.AddComponent<TaskListUIObjective>();
			}
			UILabel label = go.GetComponentInChildren<UILabel>();
			if (label == null)
			{
				label = go.AddComponent<UILabel>();
			}

			row.taskListUI = taskListUI;
			// The event's own objective text is used only when the event is set first.
			if (timedEvent != null)
			{
				row.SetEvent(timedEvent);
			}
			row.SetObjective(objective, label);
			objectiveRows.Add(row);

			objective.OnObjectiveStateChanged += objective_OnObjectiveStateChanged;
			watched.Add(objective);
		}

		if (objectiveGrid)
		{
			objectiveGrid.Reposition();
		}
		Refresh();
	}

	void objective_OnObjectiveStateChanged(object sender, System.EventArgs e)
	{
		Refresh();
	}

	void OnDestroy()
	{
		Unwatch();
	}

	void Unwatch()
	{
		foreach (TaskObjective objective in watched)
		{
			objective.OnObjectiveStateChanged -= objective_OnObjectiveStateChanged;
		}
		watched.Clear();
	}

	public void Refresh()
	{
		if (task == null)
		{
			return;
		}
		TaskState state = task.GetTaskState();
		collectButton.SetActive(state == TaskState.kCompleted);

		TaskListUIObjective skippable = GetSkippableObjective();
		skipButton.SetActive(state == TaskState.kActivated && skippable != null);
		if (skipCostLabel && skippable != null)
		{
			skipCostLabel.text = skippable.SkipCost().ToString();
		}
	}

	/// <summary>
	/// The first open objective whose data gives a skip cost.
	/// </summary>
	public TaskListUIObjective GetSkippableObjective()
	{
		foreach (TaskListUIObjective row in objectiveRows)
		{
			if (row && !row.GetComplete() && row.CanSkip())
			{
				return row;
			}
		}
		return null;
	}

	public void CollectClicked()
	{
		if (taskListUI)
		{
			taskListUI.CollectTask(this);
		}
	}

	public void SkipClicked()
	{
		TaskListUIObjective skippable = GetSkippableObjective();
		if (taskListUI && skippable != null)
		{
			taskListUI.SkipObjective(this, skippable);
		}
	}

	void EnsureParts()
	{
		collectButton = collectButton ? collectButton : NewPart("collect");
		skipButton = skipButton ? skipButton : NewPart("skip");
		newIndicator = newIndicator ? newIndicator : NewPart("new");
		eventBacking = eventBacking ? eventBacking : NewPart("event");
		if (!nameLabel)
		{
			nameLabel = NewPart("name").AddComponent<UILabel>();
		}
		Hook(collectButton, CollectClicked);
		Hook(skipButton, SkipClicked);
	}

	GameObject NewPart(string partName)
	{
		GameObject go = new GameObject(partName);
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// A button the prefab did not wire calls back into this row.
	/// </summary>
	static void Hook(GameObject button, EventDelegate.Callback callback)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		if (uiButton == null)
		{
			uiButton = button.AddComponent<UIButton>();
		}
		if (uiButton.onClick.Count == 0)
		{
			EventDelegate.Add(uiButton.onClick, callback);
		}
	}
}
