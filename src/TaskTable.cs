/*
 * A grid that orders task rows by status and then by label text, and can snap rows straight to
 * their places. RepositionImmediately sets a one-shot flag that the next ResetPosition honours.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskTable : UIGrid
{
	private TaskListUITask taskUI;
	private bool immediateReposition;

	public void RepositionImmediately()
	{
		immediateReposition = true;
		Reposition();
	}

	protected override void ResetPosition(List<Transform> list)
	{
		base.ResetPosition(list);
		if (immediateReposition)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				Transform t = list[i];
				// Expects each child to carry a SpringPosition; its target is copied in so the row
				// jumps there instead of springing.
				t.localPosition = t.GetComponent<SpringPosition>().target;
			}
			// Cleared so later Reposition calls animate normally.
			immediateReposition = false;
		}
	}

	protected override void Sort (List<Transform> list)
	{
		list.Sort(CompletionSort);
	}

    int CompletionSort (Transform t1, Transform t2)
    {
		// Rank: collect -1, plain 0, skip 1, non-task 2, then new -4 and event -8; an event row
		// with skip (-7) sorts before a new row with collect (-5).
		int sort1 = 0;
		TaskListUITask task1 = t1.GetComponent<TaskListUITask>();
		if (task1 == null)
		{
			sort1 = 2;
		}
		else if (task1.collectButton.activeSelf)
		{
			sort1 = -1;
		}
		else if (task1.skipButton.activeSelf)
		{
			sort1 = 1;
		}
		else
		{
			sort1 = 0;
		}
		if (task1 != null && task1.newIndicator.activeSelf)
		{
			sort1 -= 4;
		}
		if (task1 != null && task1.eventBacking.activeSelf)
		{
			sort1 -= 8;
		}
		int sort2 = 0;
		TaskListUITask task2 = t2.GetComponent<TaskListUITask>();
		if (task2 == null)
		{
			sort2 = 2;
		}
		else if (task2.collectButton.activeSelf)
		{
			sort2 = -1;
		}
		else if (task2.skipButton.activeSelf)
		{
			sort2 = 1;
		}
		else
		{
			sort2 = 0;
		}
		if (task2 != null && task2.newIndicator.activeSelf)
		{
			sort2 -= 4;
		}
		if (task2 != null && task2.eventBacking.activeSelf)
		{
			sort2 -= 8;
		}
		if (sort1 < sort2)
		{
			return -1;
		}
		else if (sort1 > sort2)
		{
			return 1;
		}
		if (task1 == null || task2 == null)
		{
			// Non-task rows have no label to compare, so equal ranks tie.
			return 0;
		}
		return string.Compare(task1.nameLabel.text, task2.nameLabel.text);
    }
}
