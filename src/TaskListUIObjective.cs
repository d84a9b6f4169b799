/*
 * Shows one task objective as a label, adding a "(done/total)" counter when its completion
 * condition has one, and re-renders whenever the objective raises its state-changed event.
 * SetObjective does the binding: it picks the text, draws it, and moves the event subscription
 * from any earlier objective to the new one, which OnDestroy then drops. SetEvent must come before
 * SetObjective for the timed-event text to be chosen, and Refresh needs SetObjective to have run.
 */
using UnityEngine;

public class TaskListUIObjective : MonoBehaviour
{
    [HideInInspector] public TaskListUI taskListUI;
    private UILabel nameLabel;
    private TaskObjective objective;
    private string description;
    private string counter;
	private bool autoUpdate;
    private bool isComplete;

    private TimedEvent timedEvent;

    public void SetEvent(TimedEvent timedEvent)
    {
        this.timedEvent = timedEvent;
    }

    public void SetObjective(TaskObjective _objective, UILabel _nameLabel)
    {
        nameLabel = _nameLabel;

        if (objective != null)
        {
            // Removing a freshly built delegate works because delegates match by target and
            // method; without this, a reused row would refresh for its old objective too.
            objective.OnObjectiveStateChanged -= new DefaultHandler(this.objective_OnObjectiveStateChanged);
        }
        objective = _objective;
        if (timedEvent == null)
        {
            description = TextDataMgr.Instance.GetProcessedString(_objective.GetDescriptionToken(), false, default(Color));
        }
        else
        {
            description = timedEvent.GetObjectiveString(_objective.GetName());
        }
        nameLabel.text = description;

        Refresh();

        objective.OnObjectiveStateChanged += new DefaultHandler(this.objective_OnObjectiveStateChanged);
    }

    void objective_OnObjectiveStateChanged(object sender, System.EventArgs e)
    {
        Refresh();
    }

    void OnDestroy()
    {
        if (objective != null)
            objective.OnObjectiveStateChanged -= new DefaultHandler(this.objective_OnObjectiveStateChanged);
    }

    public void Refresh()
    {

        // Without a counter the label keeps the plain description set in SetObjective.
        if (objective.GetCompletionCondition().HasCounter())
        {
            if (objective.GetState() == TaskState.kCompleted)
            {
                // A completed objective shows the denominator twice, so a 3-of-5 counter finished
                // by skipping reads " (5/5)".
                counter = " (" + objective.GetCompletionCondition().GetCounterDenonimator() + "/" + objective.GetCompletionCondition().GetCounterDenonimator() + ")";
            }
            else
            {
                counter = " (" + objective.GetCompletionCondition().GetCounterNumerator() + "/" + objective.GetCompletionCondition().GetCounterDenonimator() + ")";
            }
            // The counter is appended to the stored description, not the current label, so
            // repeated refreshes never stack counters.
            nameLabel.text = description + counter;
        }
        isComplete = objective.GetState() == TaskState.kCompleted;
    }

    public bool GetComplete()
    {
        return isComplete;
    }

    public void SkipSuccess()
    {
        objective.SetState(TaskState.kCompleted);
    }

    public bool CanSkip()
    {
        return objective.CanSkip();
    }

    public int SkipCost()
    {
        return objective.SkipCost();
    }

}
