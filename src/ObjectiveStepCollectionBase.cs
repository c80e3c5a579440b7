/*
 * Base for steps that finish when a tracked total reaches a target amount. Subclasses supply the
 * total and hook a change event that calls Collection with the new total. The step then either
 * finishes or drops back to incomplete. Activate reads the starting total so progress shows before
 * any change event arrives.
 */
using OBROFEN.Save;
using UnityEngine;

public abstract class ObjectiveStepCollectionBase : ObjectiveStepBase {
    private int m_current;
    private int m_target;

    #region Init

    public override string Description
    {
        get
        {
            // While incomplete, the shown progress is capped at the target, e.g. 12 against a
            // target of 10 shows 10 of 10; once out of Incomplete it always shows the target.
            int current = State == ObjectiveStepState.Incomplete ? Mathf.Min(m_current, m_target) : m_target;
            return string.Format(base.Description, current, m_target);
        }
    }

    public override void Activate()
    {
        AddCollectionListener();
        m_current = GetCurrentTotal();
    }

    public override void OnDestroy()
    {
        RemoveCollectionListener();
    }

    #endregion

    #region Callbacks

    protected abstract int GetCurrentTotal();
    protected abstract void AddCollectionListener();
    protected abstract void RemoveCollectionListener();

    public override bool StepCompleteConditionMet()
    {
        return m_current >= m_target;
    }

    protected void Collection(int total)
    {
        m_current = total;
        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
        else
        {
            StepUnfinished();
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("amount", m_target);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        // Target defaults to 1 when "amount" is absent.
        m_target = dict.GetValue<int>("amount", 1);
    }

    #endregion
}
