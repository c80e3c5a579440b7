/*
 * Step that finishes only when every other step in its owning objective is done. Activate hooks
 * the finish action of each sibling that is not yet completed, and every sibling finish rechecks
 * all siblings. The step is forced non-viewable on both save and load.
 */
using UnityEngine;

public class CompleteAllStep : ObjectiveStepBase
{
    #region Init

    public override void Activate()
    {
        // Completed siblings get no handler, yet StepCompleteConditionMet still checks them.
        foreach (ObjectiveStepBase step in Owner.Steps)
	    {
            if (step != this && step.State != ObjectiveStepState.Completed)
            {
                step.StepFinishedAction += OnStepCompleted;
            }
	    }
    }

    public override void OnDestroy()
    {
        foreach (ObjectiveStepBase step in Owner.Steps)
        {
            step.StepFinishedAction -= OnStepCompleted;
        }
    }

    #endregion

    public override bool StepCompleteConditionMet()
    {
        foreach (ObjectiveStepBase step in Owner.Steps)
	    {
            if (step == this)
            {
                continue;
            }

            // A sibling must be out of Incomplete and still meet its own condition, so a GoalMet
            // step whose condition has since lapsed blocks completion.
            if(step.State == ObjectiveStepState.Incomplete || !step.StepCompleteConditionMet())
            {
                return false;
            }
	    }
        return true;
    }
    private void OnStepCompleted( ObjectiveStepBase step, bool isCurrentStep )
    {
        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
    }

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        // Set before the base call so the saved "viewable" value is false.
        IsViewable = false;
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        IsViewable = false;
    }

    #endregion

}
