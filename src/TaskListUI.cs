using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The task list screen on HUDMgr.taskList: while open it shows one TaskListUITask row for each
/// visible task that is activating, activated or completed, rebuilt whenever a task changes.
/// Rows collect finished tasks and pay premium currency to skip objectives. Closing marks the
/// shown tasks as seen.
/// </summary>
public class TaskListUI : MonoBehaviour
{
	public TaskTable table;
	public GameObject taskPrefab;
	public UIScrollView scrollView;

	private List<TaskListUITask> rows = new List<TaskListUITask>();
	private bool subscribed;

	void Awake()
	{
		// TaskTable orders its rows through its Sort override, which only runs for custom sorting.
		if (table)
		{
			table.sorting = UIGrid.Sorting.Custom;
		}
	}

	void OnEnable()
	{
		if (TaskMgr.Instance && !subscribed)
		{
			TaskMgr.Instance.OnTaskActivating += Instance_OnTaskChanged;
			TaskMgr.Instance.OnTaskCompleted += Instance_OnTaskChanged;
			TaskMgr.Instance.OnTaskRedeemed += Instance_OnTaskChanged;
			subscribed = true;
		}
		// The list holds the focus while open, as the other HUD screens do, so the back key closes it.
		Focusable focusable = GetComponent<Focusable>();
		if (focusable && FocusMgr.Instance)
		{
			FocusMgr.Instance.RegisterFocusable(focusable);
		}
		Rebuild();
	}

	void OnDisable()
	{
		Focusable focusable = GetComponent<Focusable>();
		if (focusable && FocusMgr.Instance)
		{
			FocusMgr.Instance.UnregisterFocusable(focusable);
		}
		Unsubscribe();
		foreach (TaskListUITask row in rows)
		{
			if (row && row.GetTask() != null)
			{
				row.GetTask().MarkSeen();
			}
		}
	}

	void OnDestroy()
	{
		Unsubscribe();
	}

	void Unsubscribe()
	{
		if (subscribed && TaskMgr.Instance)
		{
			TaskMgr.Instance.OnTaskActivating -= Instance_OnTaskChanged;
			TaskMgr.Instance.OnTaskCompleted -= Instance_OnTaskChanged;
			TaskMgr.Instance.OnTaskRedeemed -= Instance_OnTaskChanged;
		}
		subscribed = false;
	}

	void Instance_OnTaskChanged(object sender, TaskMgr.TaskArgs args)
	{
		Rebuild();
	}

	public static bool IsListed(Task task)
	{
		if (!task.IsEverVisible())
		{
			return false;
		}
		TaskState state = task.GetTaskState();
		return state == TaskState.kActivating || state == TaskState.kActivated || state == TaskState.kCompleted;
	}

	public void Rebuild()
	{
		ClearRows();
		if (!TaskMgr.Instance || TaskMgr.Instance.tasks == null)
		{
			return;
		}

		Transform parent = table ? table.transform : transform;
		foreach (Task task in TaskMgr.Instance.tasks.Values)
		{
			if (!IsListed(task))
			{
				continue;
			}

			GameObject go = taskPrefab ? Instantiate(taskPrefab) as GameObject : new GameObject();
			go.name = task.GetName();
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = taskPrefab ? taskPrefab.transform.localScale : Vector3.one;
			go.SetActive(true);

			TaskListUITask row = go.GetComponent<TaskListUITask>();
			if (row == null)
			{
				row = go.AddComponent<TaskListUITask>();
			}
			row.SetTask(task, this);
			rows.Add(row);
		}

		if (table)
		{
			// TaskTable snaps rows to their spring targets, which exist only when it animates.
			if (table.animateSmoothly)
			{
				table.RepositionImmediately();
			}
			else
			{
				table.Reposition();
			}
		}
		if (scrollView)
		{
			scrollView.ResetPosition();
		}
	}

	void ClearRows()
	{
		foreach (TaskListUITask row in rows)
		{
			if (row)
			{
				// Taken out of the table at once, as Destroy only happens at the end of the frame.
				row.gameObject.SetActive(false);
				row.transform.parent = null;
				Destroy(row.gameObject);
			}
		}
		rows.Clear();
	}

	public List<TaskListUITask> GetRows()
	{
		return rows;
	}

	/// <summary>
	/// Redeems a completed task; its rewards fly from the row's collect button.
	/// </summary>
	public void CollectTask(TaskListUITask row)
	{
		Task task = row.GetTask();
		if (task == null || task.GetTaskState() != TaskState.kCompleted)
		{
			return;
		}
		task.MarkSeen();
		task.RedeemTask(true, row.collectButton.transform.position);
	}

	/// <summary>
	/// Completes one objective for its premium skip cost, or offers the currency store when the
	/// player cannot pay.
	/// </summary>
	public void SkipObjective(TaskListUITask row, TaskListUIObjective objective)
	{
		Task task = row.GetTask();
		if (task == null || objective.GetComplete() || !objective.CanSkip())
		{
			return;
		}

		int cost = objective.SkipCost();
		if (InventoryMgr.Instance.GetPremiumCurrency() < cost)
		{
			if (PopupMgr.Instance)
			{
				PopupMgr.Instance.CreateNeedMoneyDialog();
			}
			return;
		}
		if (cost > 0)
		{
			InventoryMgr.Instance.SpendPremiumCurrency(cost);
		}

		// A skip that finishes the task completes it without the completion toast.
		int open = 0;
		foreach (TaskObjective o in task.GetObjectives())
		{
			if (o.GetState() != TaskState.kCompleted)
			{
				open++;
			}
		}
		if (open <= 1)
		{
			task.skipped = true;
		}
		objective.SkipSuccess();
	}

	public void CloseClicked()
	{
		if (HUDMgr.Instance)
		{
			HUDMgr.Instance.CloseTaskList();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
