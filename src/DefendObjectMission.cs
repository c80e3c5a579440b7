/*
 * Runs a survival mission in which one deployed object must be kept alive. A subclass calls
 * CreateDefendObject to deploy the object and, unless DoesAddMarker() returns false, put a protect
 * marker on it. The survival timer from the base class starts only once the player is deployed. If
 * the tracked object is destroyed while dead, the mission fails, and the marker is removed on
 * either outcome.
 */
using UnityEngine;

public abstract class DefendObjectMission : SurvivalMission
{
    #region member variables
    private CombatEntity m_object;
    private GameObject m_marker;
    
	private string m_objStr = null;
	private string m_progStr = null;
	private int m_lastTime = -1;
    #endregion

    protected DefendObjectMission() : base() { }


    /// <summary>
    /// When false, no marker is created and none is removed on success or failure.
    /// </summary>
    protected virtual bool DoesAddMarker() { return true; }

    protected abstract string GetObjectName();

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Only the death of the tracked object matters. Other destroyed entities are ignored, and
        // the base handler is not called.
        if (m_object == entity && entity.IsDead)
        {
            TriggerMissionFailed();
        }
    }
	
	public void Start() {}

    protected override void OnDestroy()
    {
        m_object = null;
        m_marker = null;
        base.OnDestroy();
    }

    protected override bool ShouldMakeAllPlayerGroupsVisible()
    {
        return false;
    }

    //string methods
    protected override string GetMissionObjectivesDescription()
    {
		if (m_objStr == null) m_objStr = string.Format(StringLocalisation.Localise(
                        "STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), GetObjectName());
		return m_objStr;
    }

    protected override string GetAreaProgress()
    {
		// m_timeLeft comes from the base class. The text is rebuilt when its Seconds component (0
		// to 59) changes, which means about once per second.
		if (m_progStr == null || m_lastTime != m_timeLeft.Seconds)
		{
			m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT") + 
	                                " " + 
	                                TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
	        m_lastTime = m_timeLeft.Seconds;
		}
		return m_progStr;
    }

    //deploying

    protected CombatEntity CreateDefendObject(EnemyConfig config)
    {
        //deploy
        m_object = DeployEnemy(config);

        //marker
        if (DoesAddMarker())
        {
            // The marker is kept so that it can be removed when the mission succeeds or fails.
            m_marker = AddMarker(m_object, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.DestroyObject, true);
        }

        return m_object;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
    }

    protected override void OnPlayerDeployed()
    {
        // The survival countdown starts at deployment rather than at setup, so time spent before
        // deployment does not count.
        StartSurvivalTimer();
    }

    public override void OnMissionFailed()
    {
        if (DoesAddMarker())
        {
            RemoveMarker(m_marker);
        }

        base.OnMissionFailed();
    }

    public override void OnMissionSuccess()
    {
        if (DoesAddMarker())
        {
            RemoveMarker(m_marker);
        }
        base.OnMissionSuccess();
    }

    //convenience
    protected override void Update()
    {
        base.Update();
    }
}
