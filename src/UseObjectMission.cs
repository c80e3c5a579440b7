/*
 * Base for missions where the player must spend a total amount of time using deployed objects.
 * CreateUseObject deploys an entity, sets its used time to zero and optionally adds a tap marker.
 * OnEntityUsed adds the reported seconds and completes the mission once the summed time reaches
 * GetTotalUseTime. The inherited countdown starts when the player deploys and still ends the
 * mission on timeout, and markers are removed on success or failure.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UseObjectMission : SurvivalMission
{
    /// <summary>
    /// Time.time of the most recent use; IsInUse reports true for 0.3 seconds after it.
    /// </summary>
    private float m_lastUse;

    private string m_objStr;
    private string m_progStr;

    private List<GameObject> m_objectMarkers = new List<GameObject>();

    /// <summary>
    /// Seconds used per deployed entity. Entries are added only by CreateUseObject.
    /// </summary>
    private Dictionary<CombatEntity, float> m_timeUsed = new Dictionary<CombatEntity,float>();
    private int m_lastTime = -1;
    private int m_lastPer = -1;

    protected UseObjectMission()
    {

    }

    protected virtual bool DoAllItemsShareTime()
    {
        return true;   
    }

    protected virtual bool DoesAddMarker()
    {
        return true;
    }

    public bool IsInUse
    {
        get
        {
            return (Time.time - m_lastUse) < 0.3f;
        }
    }

    public void Start()
    {
    }

    /// <summary>
    /// Unlike the base class, starting the timer leaves player group visibility unchanged.
    /// </summary>
    protected override bool ShouldMakeAllPlayerGroupsVisible()
    {
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        if(m_objStr == null)
        {
            m_objStr = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_USEOBJECT_DESC"));
        }
        return m_objStr;
    }

    protected override string GetAreaProgress()
    {
        int percent = GetCompletionPercentage();
        int seconds = m_timeLeft.Seconds;
        // Rebuilt only when the percentage or the seconds component changes.
        if (m_progStr == null || m_lastPer != percent || (m_lastTime != seconds))
        {
            m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes) + "\n" + StringLocalisation.Localise("STRING_MISSIONTYPE_PERCENTAGE_DESC") + " " + percent + "%";
            m_lastPer = percent;
            m_lastTime = seconds;
        }
        return m_progStr;
    }

    /// <summary>
    /// Sums used seconds over all entities and divides by GetTotalUseTime. Example: 12 and 18
    /// seconds against a total of 40 give 0.75, so 75.
    /// </summary>
    protected int GetCompletionPercentage()
    {
        float pct = 0.0f;

        if (DoAllItemsShareTime())
        {
            float used = 0;
            foreach(KeyValuePair<CombatEntity, float> timeCount in m_timeUsed)
            {
                used += timeCount.Value;
            }
            pct = used / GetTotalUseTime();
        }
        else
        {

        }

        // The int cast truncates, so 99.9 percent shows as 99 and completion needs the full total.
        // The clamp keeps results in the range 0 to 100.
        return Mathf.Clamp((int)(pct * 100.0f), 0, 100);
    }

    protected CombatEntity CreateUseObject(EnemyConfig config)
    {
        CombatEntity combat = DeployEnemy(config);
        // Adding the same entity twice throws, because Dictionary.Add rejects duplicate keys.
        m_timeUsed.Add(combat, 0.0f);

        if (DoesAddMarker())
        {
            GameObject marker = AddMarker(combat, StringLocalisation.Localise("STRING_CRANK_TAP_TO_USE"), Vector3.zero, ObjectiveType.UseObject, true);
            m_objectMarkers.Add(marker);
        }

        return combat;
    }

    public override void OnEntityUsed(CombatEntity entity, float seconds)
    {
        m_lastUse = Time.time;
        // Throws KeyNotFoundException for an entity that was not created through CreateUseObject.
        m_timeUsed[entity] += seconds;
        // Checked on every use, so the mission completes as soon as the total is reached, even
        // with time left on the countdown.
        if (GetCompletionPercentage() == 100)
        {
            TriggerMissionComplete();
        }
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
    }

    protected override void OnPlayerDeployed()
    {
        // The countdown starts only once the player has been deployed.
        StartSurvivalTimer();
    }

    public override void OnMissionFailed()
    {
        if (DoesAddMarker())
        {
            // Markers exist only when DoesAddMarker returned true, so removal uses the same check.
            RemoveMarkers(m_objectMarkers);
        }
        base.OnMissionFailed();
    }

    public override void OnMissionSuccess()
    {
        if(DoesAddMarker())
        {
            RemoveMarkers(m_objectMarkers);
        }
        base.OnMissionSuccess();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected abstract float GetTotalUseTime();

    protected abstract string GetObjectName();
}
