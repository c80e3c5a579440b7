/*
 * Base for a single step of an objective, holding its state, localised description, visibility,
 * dependants and owner. StepFinished moves a step from Incomplete to GoalMet and fires
 * StepFinishedAction. StepUnfinished returns it to Incomplete and fires StepUnfinishedAction.
 * MarkCompleted sets Completed and unhooks events through OnDestroy. After SerialiseIn, dependants
 * exist only as step indexes; Resolve turns them into references once SetObjective has run and the
 * objective's steps are loaded.
 */
using System;
using OBROFEN.Save;
using System.Collections.Generic;

public abstract class ObjectiveStepBase
{
    /// <summary>
    /// Static, so a single handler list is shared by every step.
    /// </summary>
    public static Action<Objective> OnProgressChanged;

    /// <summary>
    /// Receives the step and whether it was the objective's current step when it finished.
    /// </summary>
    public Action<ObjectiveStepBase, bool> StepFinishedAction;
    public Action<ObjectiveStepBase> StepUnfinishedAction;
  
    private ObjectiveStepState m_stepState = ObjectiveStepState.Incomplete;

    private string m_description;
    private bool m_viewable = true;
    /// <summary>
    /// Steps this one may act on, such as the wood steps BuildBuildingStep completes early.
    /// </summary>
    private List<ObjectiveStepBase> m_dependants = new List<ObjectiveStepBase>();
    /// <summary>
    /// Indexes read by SerialiseIn and held until Resolve maps them to steps.
    /// </summary>
    private List<int> m_dependantIndex = new List<int>();
    private bool m_dependancy = false;
    private bool m_completeObjectiveOnCompletion = false;

    private Objective m_objective;

    #region Descriptive

    public ObjectiveStepState State
    {
        get { return m_stepState; }
    }

    public bool ShouldCompleteObjective
    {
        get { return m_completeObjectiveOnCompletion; }
    }

    public bool IsViewable
    {
        get { return m_viewable; }
        set { m_viewable = value; }
    }

    public virtual string Description
    {
        get { return StringLocalisation.Localise(m_description); }
    }   

    #endregion

    #region Callbacks

    public virtual void Activate() { }
    public virtual void OnDestroy() { }
    
    public void MarkCompleted()
    {
        m_stepState = ObjectiveStepState.Completed;
        // Runs OnDestroy so subclasses drop their event subscriptions and a completed step stops
        // reacting to later events.
        OnDestroy();
    }

    public void CheckIfComplete()
    {
        if (StepCompleteConditionMet())
        {
            // Passes false so a check that finds the condition already met logs no analytic event.
            StepFinished(false);
        }
    }

    public abstract bool StepCompleteConditionMet();

    #endregion

    #region Dependants

    public bool HasDependancy
    {
        get { return m_dependancy; }
        set { m_dependancy = value; }
    }

    public List<ObjectiveStepBase> Dependants
    {
        get { return m_dependants; }
    }

    public void AddDependant(params ObjectiveStepBase[] dependants)
    {
        foreach (ObjectiveStepBase dependant in dependants)
        {
            AddDependant(dependant);
        }
    }

    public void AddDependant(ObjectiveStepBase dependant)
    {
        // Flags the added step, not this one, as having a dependancy.
        dependant.HasDependancy = true;
        m_dependants.Add(dependant);
    }

    public void SetObjective(Objective obj)
    {
        m_objective = obj;
    }

    protected Objective Owner
    {
        get { return m_objective; }
    }

    #endregion

    #region State changes

    protected void StepFinished()
    {
        StepFinished(true);
    }

    protected void StepFinished(bool logAnalytic)
    {
        // Only an Incomplete step can finish, so repeated events fire StepFinishedAction once
        // until StepUnfinished resets the step; a Completed step never finishes again.
        if (m_stepState == ObjectiveStepState.Incomplete)
        {
            // Read before the state changes, so listeners learn whether this was the current step
            // at that moment.
            bool isStepCurrentStep = m_objective.CurrentStep == this;
            
            if( logAnalytic && m_stepState != ObjectiveStepState.GoalMet )
            {
                // Logs the step's position in the owner's step list as text.
                LittleRaidersAnalytics.Instance.LR_ObjectiveStepComplete( m_objective.Data.SwrveID, Owner.Steps.IndexOf( this ).ToString() );
            }
            
            m_stepState = ObjectiveStepState.GoalMet;
            
            if (StepFinishedAction != null)
            {
                StepFinishedAction( this, isStepCurrentStep );
            }
        }
    }

    protected void StepUnfinished()
    {
        // Resets both GoalMet and Completed steps to Incomplete.
        if (m_stepState != ObjectiveStepState.Incomplete)
        {
            m_stepState = ObjectiveStepState.Incomplete;
            if (StepUnfinishedAction != null)
            {
                StepUnfinishedAction(this);
            }
        }
    }

    #endregion

    #region Serialisation

    public virtual bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        string type = GetType().Name;
        dict.SetValue("type", type);

        dict.SetValue("description", m_description);
        dict.SetValue("completeOnComplete", m_completeObjectiveOnCompletion);
        dict.SetValue("viewable", m_viewable);
        dict.SetValue("dependantCount", m_dependants.Count);
        for (int i = 0; i < m_dependants.Count; ++i)
        {
            // Each dependant is stored as its index within the owning objective, under keys
            // "dependant0", "dependant1" and so on.
            dict.SetValue("dependant" + i, m_objective.IndexOf(m_dependants[i]));
        }

        return true;
    }

    public virtual void SerialiseIn(OBROFENDictionary dict, int index)
    {
        m_description = dict.GetValue<string>("description", "<loc_id>");
        m_completeObjectiveOnCompletion = dict.GetValue<bool>("completeOnComplete", false);
        m_viewable = dict.GetValue<bool>("viewable", true);
        int numDependants = dict.GetValue<int>("dependantCount", 0);
        for (int i = 0; i < numDependants; ++i)
        {
            int dep = dict.GetValue<int>("dependant" + i, 0);
            m_dependantIndex.Add(dep);
        }
    }

    public void Resolve()
    {
        foreach (int index in m_dependantIndex)
        {
            // Indexes at or beyond the step count are skipped.
            if (index < m_objective.Steps.Count)
            {
                ObjectiveStepBase step = m_objective.Steps[index];
                AddDependant(step);
            }
        }
    }

    #endregion
}
