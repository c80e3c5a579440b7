/*
 * Runs a defend mission in which a trigger volume must be held until a countdown ends.
 * OnMissionSetup finds the volume and sets the countdown from DefendForSeconds(), scaled by the
 * difficulty factor from the game database or replaced by a positive OverwriteDefendTime(). The
 * enter, exit and destroy callbacks keep a list of hostile units inside the volume; when the first
 * one arrives, a fail timer of c_FailTime seconds starts. Update runs both timers from the game
 * timer's delta: the countdown reaching zero completes the mission, and the fail timer reaching
 * zero fails it. Either outcome disables the component so that no second outcome can fire.
 */
using UnityEngine;

/// <summary>
/// This is the base class for all missions where the player will be required to defend a 
/// certain area for period of time.
/// </summary>
public abstract class DefendAreaMission : ScriptableMission  
{
    /// <summary>
    /// The amount of time (in seconds) that the player must defend the area.
    /// </summary>
    /// <returns>Number of seconds</returns>
    protected abstract float DefendForSeconds();


	private const float c_FailTime = 3f; //mission failed if an enemy stays inside the DefendArea for this amount of time
	
    #region member variables
    /// <summary>
    /// The trigger volume found at setup from NameOfCollider(). Its name is matched against the
    /// collider argument in the enter and exit callbacks, and it is deactivated on success.
    /// </summary>
    public Collider m_collider;
    /// <summary>
    /// Hostile units counted as inside the area. The fail timer is started and cleared by this list
    /// going from empty to non-empty and back.
    /// </summary>
    private System.Collections.Generic.List<CombatEntity> m_inside = new System.Collections.Generic.List<CombatEntity>();

    /// <summary>
    /// When false, the countdown never decreases, so the mission cannot complete by time. The fail
    /// timer still runs.
    /// </summary>
    public bool m_EnableCountDown = true;

    private float m_countdownTimer; //when 0, mission complete
    private float m_failTimer; //when 0, mission failed

    /// <summary>
    /// When null, every player-enemy unit entering the volume counts. When set, only this entity
    /// does.
    /// </summary>
    protected CombatEntity m_enemyEntity;
	
	/// <summary>
	/// Cached localised strings, so the text is not rebuilt on every call. m_lastTime holds the
	/// whole second used for the last progress string.
	/// </summary>
	private string m_objStr = null;
	private string m_progStr = null;
	private int m_lastTime = -1;
    #endregion

	protected DefendAreaMission():base(){}
	
    protected override MissionType GetMissionType()
    {
        return MissionType.DefendArea;
    }

    protected override void OnDestroy()
    {
        m_inside.Clear();
        m_enemyEntity = null;
        base.OnDestroy();
    }

    /// <summary>
    /// Name of the trigger volume looked up in the page at setup. Subclasses can override it to use
    /// another volume.
    /// </summary>
    protected virtual string NameOfCollider()
    {
        return "Bottom";
    }

    /// <summary>
    /// Sets the only entity whose presence in the DefendArea starts the fail timer.
    /// </summary>
    /// <param name="id">An entity in the DefendArea currently loaded, if this id is not 
    /// in the DefendArea then the mission will always complete.</param>
    protected void SetMainEnemyEntity(CombatEntity id)
    {
        m_enemyEntity = id;
    }

    /// <summary>
    /// A positive return value replaces the difficulty-scaled defend time. Zero or a negative value
    /// keeps it.
    /// </summary>
    protected virtual float OverwriteDefendTime() { return 0f; }

    //string methods
    protected override string GetMissionObjectivesDescription()
    {
		if (m_objStr == null) m_objStr = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDAREA_DESC");
		return m_objStr;
    }

    protected override string GetAreaProgress()
    {
		// The progress text is rebuilt only when the whole-second value changes. For example, with
		// 12.7 s left the text shows 12, and it is reused until the countdown drops below 12.
		if (m_progStr == null || m_lastTime != (int)m_countdownTimer)
		{
			m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDAREA") 
							+ " : "
							+ (int)m_countdownTimer + " s";
	        m_lastTime = (int)m_countdownTimer;
		}
		return m_progStr;
    }

    protected override void OnMissionSetup()
    {
        //find trigger volume
        m_collider = Page.GetTriggerVolume(NameOfCollider());
        // The volume is registered with the base mission before any enter or exit callbacks can
        // refer to it.
        AddCollider(m_collider);
        // Example: a base time of 60 s with a hypothetical EasyDifficultyFactor of 0.5 becomes 30
        // s. Medium, and any level not listed, keep the base time.
        m_countdownTimer = DefendForSeconds();

        MissionsSpec spec = MonoSingleton<App>.Instance.GameDB.GetMissionSpecFor(MissionType.DefendArea);
        switch (GetMission().DifficultyLevel)
        {
            case DifficultyLevel.Easy:
                m_countdownTimer *= spec.EasyDifficultyFactor;
                break;

            case DifficultyLevel.Hard:
                m_countdownTimer *= spec.HardDifficultyFactor;
                break;
            case DifficultyLevel.Medium:
                break;
        }

        float overwriteDefendTime = OverwriteDefendTime();
        // This check comes after the scaling, so a positive overwrite ignores difficulty
        // completely.
        if (overwriteDefendTime > 0)
        {
            m_countdownTimer = overwriteDefendTime;
        }
    }
	
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Only player-enemy units entering this mission's own volume are considered.
        if (collider == m_collider.name && entity.IsPlayerEnemyUnit)
        {
            if (m_enemyEntity == null || entity == m_enemyEntity)
            {
                // The fail timer is reset only when the first counted unit arrives. Later arrivals
                // do not give the player extra time.
                if (m_inside.Count == 0)
                    m_failTimer = c_FailTime;
                m_inside.Add(entity);
            }
        }
    }

    public override void OnEntityExited(CombatEntity entity, string collider)
    {
        if (collider == m_collider.name && entity.IsPlayerEnemyUnit)
        {
            if (m_enemyEntity == null || entity == m_enemyEntity)
            {
                if (m_inside.Contains(entity))
                {
                    m_inside.Remove(entity);
                }

                // When the last counted unit leaves, the fail timer is cleared and the HUD timer
                // is hidden. This stops the countdown to failure.
                if (m_inside.Count == 0)
                {
                    m_failTimer = 0;
                    PlayerHUD.Instance.RemoveTimer();
                }
            }
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Entities without a collider are ignored. Being inside is judged by overlap of the two
        // collider bounds, not by the trigger callbacks.
        if (entity.collider != null)
        {
            if (m_collider.bounds.Intersects(entity.collider.bounds))
            {
                if (m_inside.Contains(entity))
                {
                    m_inside.Remove(entity);
                }

                if (m_inside.Count == 0)
                {
                    m_failTimer = 0;
                    PlayerHUD.Instance.RemoveTimer();
                }
            }

        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        // Deactivating the volume stops further enter and exit events after success.
        m_collider.gameObject.SetActive(false);
    }

    //convenience
    protected virtual void Update()
    {
        if ((m_EnableCountDown && this.enabled) && m_countdownTimer > 0)
        {
            // Mathf.Min clamps the step so the timer lands exactly on 0 and never goes negative.
            // For example, with 0.01 left and a delta of 0.016, it becomes 0.
            m_countdownTimer -= Mathf.Min(m_countdownTimer, MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());

            if (m_countdownTimer <= 0)
            {
                TriggerMissionComplete();
                PlayerHUD.Instance.RemoveTimer();
                // Disabling the component also blocks the fail branch below in the same frame,
                // because that branch checks this.enabled.
                this.enabled = false;
            }
        }

        if (this.enabled && m_failTimer > 0)
        {
            m_failTimer -= Mathf.Min(m_failTimer, MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());

            PlayerHUD.Instance.DisplayTimer(m_failTimer);

            // An exact comparison with 0 works here because the clamped subtraction always stops
            // at 0.
            if (m_failTimer == 0)
            {
                TriggerMissionFailed();
                this.enabled = false;
                PlayerHUD.Instance.RemoveTimer();
            }
        }
    }

    /// <summary>
    /// Creates a spawner through SpawnUnit using a path type, then changes its config so units
    /// ignore path actions and use the given behaviour. Returns the spawner ID.
    /// </summary>
    protected int SpawnDefendDefaultUnit(
        string sBaseName,
        int enemyNumber, 
        ECombatPathType pathType, 
        float initialDelay, 
        float spawnDelay, 
        int groupsToSpawn,
        bool pathReversed,
        CombatBehaviour behaviour)
    {
        int spawnerID = SpawnUnit(GetUnitName(sBaseName),
                                  enemyNumber,
                                  pathType,
                                  initialDelay,
                                  spawnDelay,
                                  groupsToSpawn,
                                  pathReversed);

        SpawnObject spawner = GetSpawner(spawnerID);
        spawner.Config.IgnorePathActions = true;
        spawner.Config.Behaviour = behaviour;
        return spawnerID;
    }

    /// <summary>
    /// Same as the overload above, but it takes a specific path name instead of a path type.
    /// </summary>
    protected int SpawnDefendDefaultUnit(
        string sBaseName,
        int enemyNumber,
        string pathName,
        float initialDelay,
        float spawnDelay,
        int groupsToSpawn,
        bool pathReversed,
        CombatBehaviour behaviour)
    {
        int spawnerID = SpawnUnit(GetUnitName(sBaseName),
                                  enemyNumber,
                                  pathName,
                                  initialDelay,
                                  spawnDelay,
                                  groupsToSpawn,
                                  pathReversed);

        SpawnObject spawner = GetSpawner(spawnerID);
        spawner.Config.IgnorePathActions = true;
        spawner.Config.Behaviour = behaviour;
        return spawnerID;
    }
}
