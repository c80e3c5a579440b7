/*
 * Base component for scripted combat missions. A subclass supplies the mission type, its setup and
 * the objective hooks, and this class handles the rest: combat events, the spawners it creates,
 * player deployment, enemy, refugee and NPC spawning, HUD progress text, world markers and dialog
 * coroutines. The expected call order is Setup first, which binds the controller, mission and page
 * and subscribes to static CombatController events. TriggerMissionSetup then enables spawning and
 * runs OnMissionSetup, and TriggerMissionStart deploys the player and raises OnMissionStarted.
 * Spawners are stored in m_spawnList under a running index and parented to a shared "Spawners"
 * object, and mission completion, failure or destruction unsubscribes the events and tears the
 * spawners down. LateUpdate advances the mission timer, rebuilds the objective text while
 * updateAreaProgress is set, and destroys markers queued for removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

public abstract class ScriptableMission : MonoBehaviour
{
    /// <summary>
    /// Chooses the secondary objective that LateUpdate appends to the progress text and that
    /// BaseOnEntityDestroyed enforces. HeroSurvive fails the mission when a required hero dies, and
    /// Custom shows GetSecondaryObjectiveString.
    /// </summary>
    protected enum SecondaryObjType
    {
        None,
        HeroSurvive,
        Custom
    }

    protected CombatController m_combatController = null;
    /// <summary>
    /// Every spawner made by CreateSpawner(SpawnConfig), keyed by its index. Entries leave only
    /// through DestroySpawner or DestroyAllSpawners, so the helpers that index this dictionary
    /// directly throw KeyNotFoundException for a destroyed or -1 index.
    /// </summary>
    Dictionary<int, SpawnObject> m_spawnList = new Dictionary<int, SpawnObject>();
    /// <summary>
    /// Next spawner index. It is only ever incremented, so indices stay unique for this component's
    /// lifetime even after spawners are destroyed.
    /// </summary>
    protected int m_spawnersCreated = 0;
    protected Mission m_mission = null;

    /// <summary>
    /// Gates the path-name and path-type CreateSpawner overloads, which return -1 while this is
    /// false. TriggerMissionSetup and TriggerMissionStart set it, and TriggerMissionComplete and
    /// StopAllSpawners clear it.
    /// </summary>
    bool m_spawningActive = false;

    public Action<CombatEntity> OnEntityReachFinalWaypoint;
    public Action OnMissionStarted;    
    protected CombatPage m_currentPage = null;
    List<NavMeshObstacle> m_spwanedNavmeshObstacles = new List<NavMeshObstacle>();
    /// <summary>
    /// Per-squad deploy path names, indexed by squad number in DeployPlayer and set through
    /// SetPlayerDeployPaths. When the list is shorter than the squad count, the remaining squads
    /// fall back to a random path of their type.
    /// </summary>
    protected List<string> m_playerDeployPaths = new List<string>();

    /// <summary>
    /// Damage multiplier exposed through DamageMod. It stays 1.0 for Training missions and for any
    /// difficulty not matched by the switch in Setup.
    /// </summary>
    protected float m_damageMod = 1.0f;

    protected List<GameObject> m_markers = new List<GameObject>();
    /// <summary>
    /// Markers waiting to be destroyed in LateUpdate. RemoveMarker queues them here while the
    /// component is enabled, so Destroy runs at the end of the frame rather than inside the caller.
    /// </summary>
    protected List<GameObject> m_markersToRemove = new List<GameObject>();

    /// <summary>
    /// While true, LateUpdate rebuilds and pushes the progress text to the HUD every frame.
    /// TriggerMissionSetup turns it on and TriggerMissionComplete turns it off.
    /// </summary>
    protected bool updateAreaProgress = false;

    /// <summary>
    /// Spawner indices that OnGroupDestroyed resets when their group dies, rather than leaving them
    /// finished. CreateAutoObjectSpawner fills this list.
    /// </summary>
    protected List<int> m_autoRespawn = new List<int>();
    /// <summary>
    /// Links the entity that CreateAutoObjectSpawner deploys directly to its spawner index. When
    /// that entity is the last of its group to die, OnGroupDestroyed destroys the spawner and drops
    /// the entry.
    /// </summary>
    protected Dictionary<CombatEntity, int> m_associateEntityWithSpawn = new Dictionary<CombatEntity, int>();

    protected bool m_showResultPanel = true;

    /// <summary>
    /// Reused buffer for the objective text, with capacity and maximum capacity both set to 150. If
    /// the area progress plus the secondary-objective text exceed 150 characters, Append throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private StringBuilder m_secondaryBuilder = new StringBuilder(150, 150);

    /// <summary>
    /// Game-time seconds since Setup, accumulated in LateUpdate from the App GameTimer delta rather
    /// than from Unity's Time.
    /// </summary>
    protected float m_missionTimer = 0.0f;

    private GameObject m_root;

    public float DamageMod
    {
        get
        {
            return m_damageMod;
        }
    }

    /// <summary>
    /// Each of these counts is read fresh from the combat controller on every access. The first
    /// three count active entities of an alliance; the last three count the active enemies of an
    /// alliance, and ActiveTotal passes CombatAlliance.None.
    /// </summary>
    protected int ActiveAllianceEnemy
    {
        get
        {
            return m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count;
        }
    }

    protected int ActiveAllianceAlly
    {
        get
        {
            return m_combatController.GetActiveEntities(CombatAlliance.Ally).Count;
        }
    }

    protected int ActiveAllianceNeutral
    {
        get
        {
            return m_combatController.GetActiveEntities(CombatAlliance.Neutral).Count;
        }
    }

    protected int ActivePlayerEnemies
    {
        get
        {
            return m_combatController.GetActiveEnemies(CombatAlliance.Ally).Count;
        }
    }

    protected int ActiveEnemyEnemies
    {
        get
        {
            return m_combatController.GetActiveEnemies(CombatAlliance.Enemy).Count;
        }
    }

    protected int ActiveTotal
    {
        get
        {
            return m_combatController.GetActiveEnemies(CombatAlliance.None).Count;
        }
    }

    public bool AllowResultPanelDisplay
    {
        get
        {
            return m_showResultPanel;
        }
    }

    /// <summary>
    /// Finds or creates the "Spawners" root before OnAwake runs, so CreateSpawner always has a
    /// parent. Every mission in the scene shares the first object found under that name.
    /// </summary>
    void Awake()
    {
        m_root = GameObject.Find("Spawners");
        if (m_root == null)
        {
            m_root = new GameObject("Spawners");
        }
        OnAwake();
    }
    
    virtual protected void OnAwake() { }

    /// <summary>
    /// Must run before the Trigger methods and before any spawning or deploying, because those
    /// dereference m_mission, m_currentPage and m_combatController. The static event subscriptions
    /// last until StopListeningToEvents. BaseOnEntityDestroyed is added alongside the overridable
    /// OnEntityDestroyed so the hero-survival check runs whatever a subclass overrides.
    /// </summary>
    public void Setup(CombatController combatController, Mission mission, CombatPage page)
    {
        CombatController.OnEntityDestroyed += OnEntityDestroyed;
        CombatController.OnEntityDestroyed += BaseOnEntityDestroyed;
        CombatController.OnEnemyGroupDeployed += OnGroupDeployed;
        m_mission = mission;
        m_currentPage = page;
        m_combatController = combatController;

        if (mission.Reward != null)
        {
            PlayerHUD.Instance.SetRewardIcon(mission.Reward.GetRewardIconName());
        }

        // Colosseum missions show wave progress against the database wave count; all other
        // missions show the controller's page index against its page total.
        if (mission.IsColosseum)
        {
            PlayerHUD.Instance.SetMissionPagesProgress(mission.WaveId, MonoSingleton<App>.Instance.GameDB.ColosseumWavesCount);
        }
        else
        {
            PlayerHUD.Instance.SetMissionPagesProgress(m_combatController.CurrentPageIndex, m_combatController.MissionPages);
        }

        // Training missions skip the difficulty lookup and keep the damage modifier at 1.0.
        if (GetMissionType() != MissionType.Training)
        {
            MissionsSpec spec = MonoSingleton<App>.Instance.GameDB.GetMissionSpecFor(GetMissionType());
            switch (GetMission().DifficultyLevel)
            {
                case DifficultyLevel.Easy:
                    m_damageMod = spec.EasyDamageFactor;
                    break;
                case DifficultyLevel.Medium:
                    m_damageMod = spec.MedDamageFactor;
                    break;
                case DifficultyLevel.Hard:
                    m_damageMod = spec.HardDamageFactor;
                    break;
            }
        }

        m_missionTimer = 0.0f;
    }

    /// <summary>
    /// Returns before doing anything, including marker cleanup, while the App singleton is null.
    /// </summary>
    void LateUpdate()
    {
        if (MonoSingleton<App>.Instance == null)
        {
            return;
        }

        m_missionTimer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

        if (updateAreaProgress)
        {
            // Empties the reused builder instead of allocating a new one each frame.
            if (m_secondaryBuilder.Length > 0)
            {
                m_secondaryBuilder.Remove(0, m_secondaryBuilder.Length);
            }
            m_secondaryBuilder.Append(GetAreaProgress());
            // For example, a HeroSurvive list of two names appends a newline and the two-hero
            // string formatted with both names. A null list appends the all-heroes string, and a
            // list of three or more names adds only the newline.
            switch (GetSecondaryObjective())
            {
                case SecondaryObjType.HeroSurvive:
                    {
                        List<string> heroes = GetSecondaryObjectiveCharList();
                        m_secondaryBuilder.AppendLine();
                        if (heroes == null)
                        {
                            m_secondaryBuilder.Append(StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_ALL_HERO_SURVIVE"));
                        }
                        else if (heroes.Count == 1)
                        {
                            m_secondaryBuilder.AppendFormat(StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_HERO_SURVIVE"), heroes[0]);
                        }
                        else if (heroes.Count == 2)
                        {
                            m_secondaryBuilder.AppendFormat(StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_TWO_HERO_SURVIVE"), heroes[0], heroes[1]);
                        }
                    }
                    break;
                case SecondaryObjType.Custom:
                    m_secondaryBuilder.AppendLine();
                    m_secondaryBuilder.Append(GetSecondaryObjectiveString());
                    break;
            }
            PlayerHUD.Instance.UpdateMissionAreaProgress(m_secondaryBuilder.ToString());
        }

        // Takes the front item, removes it by value and then destroys it, until the queue is
        // empty.
        while (m_markersToRemove.Count > 0)
        {
            GameObject marker = m_markersToRemove[0];
            m_markersToRemove.Remove(marker);
            Destroy(marker);
        }
    }

    /// <summary>
    /// Unsubscribes the static CombatController handlers so their events no longer call into this
    /// destroyed component, and drops the references to the controller and page.
    /// </summary>
    virtual protected void OnDestroy()
    {
        StopListeningToEvents();
        m_combatController = null;
        m_currentPage = null;
        m_associateEntityWithSpawn.Clear();
    }

    /// <summary>
    /// Creates the effect at the zero-based node nodeNumber of the named path on the current page.
    /// </summary>
    public CombatEffect SpawnParticle(string particleName, string pathName, int nodeNumber = 0)
    {
        CombatPath pathToSpawnAt = m_currentPage.GetPathByName(pathName);
        return m_combatController.CreateEffect(particleName, pathToSpawnAt.GetNode(nodeNumber).pos);
    }

    /// <summary>
    /// Here nodeNumber is one-based: the default of 1 places the obstacle at node 0. The instance
    /// is parented to the current page transform.
    /// </summary>
    public GameObject SpawnNavmeshObstacle(GameObject prefab, string pathName, int nodeNumber = 1)
    {
        GameObject toReturn = Instantiate(prefab) as GameObject;
        toReturn.transform.parent = m_currentPage.transform;
        CombatPath pathToSpawnAt = m_currentPage.GetPathByName(pathName);

        toReturn.transform.position = pathToSpawnAt.GetNode(nodeNumber - 1).pos;

        NavMeshObstacle obstacle = toReturn.GetComponent<NavMeshObstacle>();
        m_spwanedNavmeshObstacles.Add(obstacle);
        return toReturn;
    }

    /// <summary>
    /// Enforces the HeroSurvive rule. A null list means the death of any hero fails the mission;
    /// otherwise only the listed charIds do. The &amp;&amp; operators bind tighter than ||, so the
    /// two cases are evaluated separately.
    /// </summary>
    void BaseOnEntityDestroyed(CombatEntity entity)
    {
        if(GetSecondaryObjective() == SecondaryObjType.HeroSurvive)
        {
            List<string> mandatoryHeros = GetSecondaryObjectiveCharList();
            if (mandatoryHeros == null && entity.IsHero || mandatoryHeros != null && mandatoryHeros.Contains(entity.CurrentData.Data.charId))
            {
                TriggerMissionFailed();
            }
        }
    }

    /// <summary>
    /// The base class gives these camera, transition and victory switches the defaults shown;
    /// subclasses override them as needed.
    /// </summary>
    protected virtual bool ShouldMakeAllPlayerGroupsVisible()
    {
        return false;
    }

    public virtual bool ShouldPanCameraOnTransition()
    {
        return true;
    }

    public virtual bool ShouldShowObjectivesAtStart()
    {
        return true;
    }

    public virtual bool OverridePanPosition()
    {
        return false;
    }

    public virtual bool SetCameraPositionToTopAtStart()
    {
        return false;
    }

    public virtual bool FadeTransition()
    {
        return false;
    }

    public virtual Vector3 PanCameraToPositionOnTransition()
    {
        return Vector3.zero;
    }

    public virtual bool ForceEnemiesToRetreatOnVictory()
    {
        return true;
    }

    /// <summary>
    /// With the default of None, LateUpdate adds no secondary line and BaseOnEntityDestroyed never
    /// fails the mission.
    /// </summary>
    protected virtual SecondaryObjType GetSecondaryObjective()
    {
        return SecondaryObjType.None;
    }

    /// <summary>
    /// For HeroSurvive, null means every hero must survive. Otherwise the list holds charIds, and
    /// LateUpdate names at most two of them.
    /// </summary>
    protected virtual List<string> GetSecondaryObjectiveCharList()
    {
        return null;
    }
    
    public virtual string GetSecondaryObjectiveString()
    {
        return string.Empty;
    }

    public virtual void OnEntityUsed(CombatEntity entity, float seconds)
    {

    }

    public virtual void OnEntityDestroyed(CombatEntity entity) { }

    public virtual void OnGroupDeployed(int spawnerID, CombatGroup grp) { }

    public virtual void OnGroupDestroyed(int spawnerID, int fledMembers) { }

    public virtual void OnGroupMemberDestroyed(int spawnerID, int percentLeft)
    {

    }

    /// <summary>
    /// Runs three steps in order: the two-argument subclass hook, a reset of the spawner if it is
    /// marked for auto-respawn, and destruction of the spawner linked to the last-dead entity. An
    /// auto spawner can be reset and then destroyed in the same call when its linked entity is the
    /// one that died last.
    /// </summary>
    public virtual void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        OnGroupDestroyed(spawnerID, fledMemebers);

        if (m_autoRespawn.Contains(spawnerID))
        {
            SpawnObject spawner = m_spawnList[spawnerID];
            spawner.Reset();
        }

        if (m_associateEntityWithSpawn.ContainsKey(lastDeadEntity))
        {
            DestroySpawner(m_associateEntityWithSpawn[lastDeadEntity]);
            m_associateEntityWithSpawn.Remove(lastDeadEntity);
        }
    }

    public virtual void OnEntityEntered(CombatEntity entity, string collider) { }

    public virtual void OnEntityExited(CombatEntity entity, string collider) { }

    public virtual void OnLootsPicked(List<LootObject> objects)
    {
        // to be overrided
    }

    /// <summary>
    /// Raises the event only when it has subscribers.
    /// </summary>
    public virtual void OnFinalWaypointReached(CombatEntity entity)
    {
        if(OnEntityReachFinalWaypoint != null)
        {
            OnEntityReachFinalWaypoint(entity);
        }
    }

    public virtual void OnCharacterDestinationChanged(CombatEntity entity)
    { }

    virtual protected float DelayMissionCompleteTime()
    {
        return 0.0f;
    }

    virtual protected string GetMissionObjectivesDescription()
    {
        return string.Empty;
    }

    virtual protected string GetAreaProgress()
    {
        return string.Empty;
    }

    public Mission GetMission()
    {
        return m_mission;
    }

    protected abstract void OnMissionSetup();
    protected abstract MissionType GetMissionType();

    /// <summary>
    /// Returns the difficulty enum's underlying value plus one, so an underlying value of 0 yields
    /// 1.
    /// </summary>
    protected int GetMissionDifficulty()
    {
        return (int)(m_mission.DifficultyLevel) + 1;
    }

    public void TriggerMissionIntro()
    {
        OnMissionIntro();
    }

    /// <summary>
    /// Spawning is enabled before OnMissionSetup so that subclass CreateSpawner calls made there
    /// succeed instead of returning -1. For non-quest missions, or the first page of a quest, every
    /// spawner registered so far is then flagged to clear its queue on start.
    /// </summary>
    public void TriggerMissionSetup()
    {
        m_spawningActive = true;
        OnMissionSetup();
        updateAreaProgress = true;
        if(!m_mission.IsQuestMission || m_currentPage.PageIndex == 0)
        {
            foreach (var spawner in m_spawnList)
            {
                spawner.Value.ClearQueueOnStart = true;
            }
        }
    }

    /// <summary>
    /// Deploys the player before OnMissionStart so the subclass finds the heroes already placed.
    /// Spawning is enabled again here as well.
    /// </summary>
    public void TriggerMissionStart()
    {
        DeployPlayer();
        m_spawningActive = true;
        OnMissionStart();
        if (OnMissionStarted != null)
        {
            OnMissionStarted();
        }
    }

    public void ShowObjectives()
    {
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentPageIndex, m_combatController.MissionPages);
    }

    virtual public void OnMissionFailed()
    {
        StopAllSpawners();
    }

    virtual public void OnMissionSuccess()
    {
        StopAllSpawners();
    }

    virtual protected void OnMissionStart() { }

    virtual protected void OnMissionIntro() { }

    public void PlayerDeployed()
    {
        OnPlayerDeployed();
    }

    virtual protected void OnPlayerDeployed() { }

    /// <summary>
    /// Does nothing once the controller reports game over, so completion cannot follow a defeat.
    /// </summary>
    protected void ActuallyTriggerMissionComplete()
    {
        if (!m_combatController.IsGameOver())
        {
            m_combatController.TriggerMissionComplete();
        }        
    }

    /// <summary>
    /// Unsubscribes first so entity deaths during teardown cannot trigger a hero-survival failure.
    /// It then clears the spawners and completes the mission. The final progress text is pushed
    /// once here, because LateUpdate stops refreshing it when updateAreaProgress goes false.
    /// </summary>
    virtual protected void TriggerMissionComplete()
    {
        StopListeningToEvents();
        DestroyAllSpawners();
        m_spawningActive = false;
        ActuallyTriggerMissionComplete();
        PlayerHUD.Instance.UpdateMissionAreaProgress(GetAreaProgress());
        PlayerHUD.Instance.ShowAreaProgressBar(false);
        updateAreaProgress = false;        
    }

    /// <summary>
    /// Only acts while the game is not over, so repeated failures after the first one do nothing.
    /// </summary>
    protected void TriggerMissionFailed()
    {
        if (!m_combatController.IsGameOver())
        {
            StopListeningToEvents();
            m_combatController.SetNextStage(BattleStage.DEFEAT);
        }
    }

    public void StopListeningToEvents()
    {
        CombatController.OnEntityDestroyed -= OnEntityDestroyed;
        CombatController.OnEntityDestroyed -= BaseOnEntityDestroyed;
        CombatController.OnEnemyGroupDeployed -= OnGroupDeployed;
    }

    public CombatPage Page
    {
        get
        {
            return m_currentPage;
        }
    }

    /// <summary>
    /// Packs the arguments into a SpawnConfig and registers it through the public overload. The
    /// path name or path type is filled in afterwards by the caller.
    /// </summary>
    private SpawnObject CreateSpawner(string enemyGroupName, bool pathReversed, int enemyLevel, int enemyNumber, float initialDelay, int totalGroupsToSpawn, float spawnDelay,bool disableBehaviourAtStart = false)
    {
        SpawnConfig config = new SpawnConfig
        {
            EnemyGroupName = enemyGroupName,
            PathReversed = pathReversed,
            EnemyLevel = enemyLevel,
            EnemyNumber = enemyNumber,
            InitialDelay = initialDelay,
            TotalGroupsToSpawn = totalGroupsToSpawn,
            SpawnDelay = spawnDelay,
            DisableBehaviourAtStart = disableBehaviourAtStart
        };

        int index = CreateSpawner(config);
        return m_spawnList[index];
    }

    /// <summary>
    /// Names the object "&lt;index&gt;: &lt;group&gt;"; for example, the third spawner for group X
    /// is named "2: X". The post-increment gives this spawner the current counter value and then
    /// advances the counter. Unlike the protected overloads, this one is not gated by
    /// m_spawningActive.
    /// </summary>
    public int CreateSpawner(SpawnConfig config)
    {
        GameObject newSpawnerObject = new GameObject();
        newSpawnerObject.name = m_spawnersCreated.ToString() + ": " + config.EnemyGroupName;
        newSpawnerObject.transform.parent = m_root.transform;

        SpawnObject newSpawner = newSpawnerObject.AddComponent<SpawnObject>();
        newSpawner.Config = config;
        newSpawner.index = m_spawnersCreated++;

        m_spawnList[newSpawner.index] = newSpawner;
        return newSpawner.index;
    }

    /// <summary>
    /// Returns -1 while spawning is inactive. GetSpawner returns null for -1, but the helpers that
    /// index m_spawnList directly throw.
    /// </summary>
    protected int CreateSpawner(string enemyGroupName, string pathName, bool pathReversed, int enemyLevel, int enemyNumber, float initialDelay, int totalGroupsToSpawn, float spawnDelay, bool disableBehaviourAtStart)
    {
        if(!m_spawningActive)
        {
            return -1;
        }

        SpawnObject newSpawner = CreateSpawner(enemyGroupName, pathReversed, enemyLevel, enemyNumber, initialDelay, totalGroupsToSpawn, spawnDelay,disableBehaviourAtStart);
        newSpawner.Config.PathName = pathName;
        return newSpawner.index;
    }

    protected int CreateSpawner(string enemyGroupName, string pathName, bool pathReversed, int enemyLevel, int enemyNumber = 1, float initialDelay = 0f, int totalGroupsToSpawn = 1, float spawnDelay = 0f)
    {
        return CreateSpawner(enemyGroupName,pathName, pathReversed, enemyLevel, enemyNumber,initialDelay,totalGroupsToSpawn,spawnDelay,false);
    }

    /// <summary>
    /// Applies the same gate as the path-name overload, but stores a path type instead of a name.
    /// </summary>
    protected int CreateSpawner(string enemyGroupName, ECombatPathType pathType, bool pathReversed, int enemyLevel, int enemyNumber = 1, float initialDelay = 0f, int totalGroupsToSpawn = 1, float spawnDelay = 0f)
    {
        if (!m_spawningActive)
        {
            return -1;
        }
        SpawnObject newSpawner = CreateSpawner(enemyGroupName, pathReversed, enemyLevel, enemyNumber, initialDelay, totalGroupsToSpawn, spawnDelay);
        newSpawner.Config.PathType = pathType;
        return newSpawner.index;
    }

    /// <summary>
    /// Creates a spawner on the path for one group, with minTime as the spawn delay, and decrements
    /// the path's group count. It then immediately deploys one entity whose character id is
    /// spawnerID. The spawner is marked for auto-respawn and linked to that entity, so the entity's
    /// group death resets and then removes the spawner.
    /// </summary>
    protected int CreateAutoObjectSpawner(string spawnerID, string enemyGroupName, CombatPath path, float minTime)
    {
        int spwanID = CreateSpawner(enemyGroupName, path.name, false, m_mission.GetEnemyLevel(), 1, 0, 1, minTime);
        path.DecrementNumberOfGroupsOnPath();
        CombatEntity entity = DeployEnemy(spawnerID, path.name, false, GetMission().GetEnemyLevel());
        m_autoRespawn.Add(spwanID);
        m_associateEntityWithSpawn.Add(entity, spwanID);

        return spwanID;
    }

    protected int CreateAutoObjectSpawner(string spawnerID, string enemyGroupName, ECombatPathType pathType, float minTime)
    {
        CombatPath path = m_currentPage.GetRandomPathOfType(pathType);
        int toReturn = CreateAutoObjectSpawner(spawnerID, enemyGroupName, path, minTime);
        return toReturn;
    }

    protected int CreateAutoObjectSpawner(string spawnerID, string enemyGroupName, string pathName, float minTime)
    {
        CombatPath path = m_currentPage.GetPathByName(pathName);
        int toReturn = CreateAutoObjectSpawner(spawnerID, enemyGroupName, path ,minTime);
        return toReturn;
    }

    /// <summary>
    /// Destroys every spawner GameObject and clears all three spawner collections.
    /// m_spawnersCreated is not reset, so later indices keep counting up.
    /// </summary>
    protected void DestroyAllSpawners()
    {
        foreach (KeyValuePair<int, SpawnObject> spawner in m_spawnList)
        {
            Destroy(spawner.Value.gameObject);
        }
        m_spawnList.Clear();
        m_autoRespawn.Clear();
        m_associateEntityWithSpawn.Clear();
    }

    /// <summary>
    /// Disables spawning first, so later gated CreateSpawner calls return -1.
    /// </summary>
    protected void StopAllSpawners()
    {
        m_spawningActive = false;
        DestroyAllSpawners();
    }

    /// <summary>
    /// Throws KeyNotFoundException when spawnID is not a live spawner.
    /// </summary>
    protected List<CombatEntity> GetAllEntitiesFromSpawner(int spawnID)
    {
        SpawnObject obj = m_spawnList[spawnID];
        return obj.GetAllEntities();
    }

    /// <summary>
    /// Only writes the marker settings into the spawner's config; applying them to units is left to
    /// SpawnObject.
    /// </summary>
    protected void AddMarkerToAllUnitsSpawnedFrom(int spawnID, string text, bool leaderOnly)
    {
        SpawnObject spwnObject = m_spawnList[spawnID];
        spwnObject.Config.AddMarkerToLeaderOnly = leaderOnly;
        spwnObject.Config.AddMarkerText = text;
        spwnObject.Config.AddMarkerToAll = true;
    }

    protected void SetSpawnIntialState(int spawnID, CombatState state)
    {
        SpawnObject spwnObject = m_spawnList[spawnID];
        spwnObject.Config.InitialState = state;
    }

    protected CombatEntity DeployEnemy(string charID, ECombatPathType pathType, bool pathReversed, int enemyLevel)
    {
        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(charID);
        return m_combatController.DeployEnemy(data, m_currentPage.GetRandomPathOfType(pathType), enemyLevel, pathReversed);
    }

    protected CombatEntity DeployEnemy(string charID, string pathName, bool pathReversed = false, int enemyLevel = 1)
    {
        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(charID);
        CombatPath path = m_currentPage.GetPathByName(pathName);
        return m_combatController.DeployEnemy(data, path, enemyLevel, pathReversed);
    }

    /// <summary>
    /// An empty PathName selects a random path of PathType. An EnemyLevel of -1 is replaced with
    /// the mission's enemy level, and that value is written back into the passed config. Alliance
    /// and Behaviour values of Null keep whatever the controller assigned.
    /// </summary>
    protected CombatEntity DeployEnemy(EnemyConfig config)
    {
        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(config.CharID);

        CombatPath path = null;
        if(config.PathName != string.Empty)
        {
            path = m_currentPage.GetPathByName(config.PathName);
        }
        else
        {
            path = m_currentPage.GetRandomPathOfType(config.PathType);
        }

        if(config.EnemyLevel == -1)
        {
            config.EnemyLevel = m_mission.GetEnemyLevel();
        }  

        CombatEntity theEnemy = m_combatController.DeployEnemy(data, path, config.EnemyLevel, config.PathReversed, config.InitialState);
        
        if (config.Alliance != CombatAlliance.Null)
        {
            theEnemy.Alliance = config.Alliance;
        }

        if (config.Behaviour != CombatBehaviour.Null)
        {
            theEnemy.Behaviour = config.Behaviour;
        }

        return theEnemy;
    }

    /// <summary>
    /// Unlike the direct lookups, this returns null for unknown or destroyed indices, including -1.
    /// </summary>
    public SpawnObject GetSpawner(int index)
    {
        if (m_spawnList.ContainsKey(index))
        {
            return m_spawnList[index];
        }
        return null;
    }

    /// <summary>
    /// Ignores unknown indices. It also drops the index from m_autoRespawn so it is never reset
    /// again, but it leaves m_associateEntityWithSpawn alone; OnGroupDestroyed removes that entry
    /// itself.
    /// </summary>
    protected void DestroySpawner(int index)
    {
        if (m_spawnList.ContainsKey(index))
        {
            Destroy(m_spawnList[index].gameObject);
            m_spawnList.Remove(index);
            m_autoRespawn.Remove(index);
        }
    }

    protected void SetAllPlayerGroupsVisible(bool visible)
    {
        List<CombatGroup> groups = m_combatController.GetPlayerGroups();
        foreach (CombatGroup grp in groups)
        {
            List<CombatEntity> members = grp.GetMembers();
            foreach (CombatEntity entity in members)
            {
                entity.AlwaysVisible = visible;
            }
        }
    }

    /// <summary>
    /// Returns true on the first used character whose CharId is "Turk" and whose current special
    /// power is named "FeedEveryone".
    /// </summary>
    protected bool TurkInMission()
    {
        bool isInMission = false;

        List<Character> allChars = MonoSingleton<App>.Instance.ArmyManager.GetAllUsed();
        
        foreach (var c in allChars)
        {
            if (c.CharacterData.CharId == "Turk" && c.CharacterData.CurrentSpecialPower.powerName == "FeedEveryone")
            {
                isInMission = true;
                break;
            }
        }

        return isInMission;
    }

    /// <summary>
    /// Picks a uniformly random used hero with health above 0. The integer Random.Range excludes
    /// its maximum, so with 3 living heroes the index is 0 to 2. With none, Range(0, 0) returns 0
    /// and indexing the empty list throws, so at least one living hero is required.
    /// </summary>
    protected string GetAliveHeroName()
    {
        List<Character> allChars = MonoSingleton<App>.Instance.ArmyManager.GetAllUsed();
        List<Character> healthyChars = new List<Character>();

        foreach (var c in allChars)
        {
            if (c.IsHero() && c.GetHealth() > 0)
            {
                healthyChars.Add(c);
            }
        }

        int availableHeros = healthyChars.Count;
        int index = UnityEngine.Random.Range(0, availableHeros);

        return healthyChars[index].CharacterData.CharId;
    }

    /// <summary>
    /// Uses the same random selection as GetAliveHeroName, then resolves the pick to its Human
    /// combat entity. It returns null if the controller has no such entity.
    /// </summary>
    protected CombatEntity GetAliveHero()
    {
        CombatEntity entity = null;
        
        List<Character> allChars = MonoSingleton<App>.Instance.ArmyManager.GetAllUsed();
        List<Character> healthyChars = new List<Character>();

        foreach (var c in allChars)
        {
            if (c.IsHero() && c.GetHealth() > 0)
            {
                healthyChars.Add(c);
            }
        }

        int availableHeros = healthyChars.Count;
        int index = UnityEngine.Random.Range(0, availableHeros);

        entity = m_combatController.GetEntity(healthyChars[index].CharacterData.CharId, CombatEntityType.Human);

        return entity;
    }

    /// <summary>
    /// Squad 0 uses HeroLeft, squad 1 HeroMid, and squad 2 or higher HeroRight, unless
    /// m_playerDeployPaths has an entry at that index. Heroes with zero health are skipped. An
    /// existing entity is reused with its states cleared; otherwise a new player group is created.
    /// Groups removed from action are not placed. The leftover HUD slots then get blank buttons;
    /// for example, 2 squads and 4 slots put blanks at 2 and 3.
    /// </summary>
    virtual protected void DeployPlayer()
    {
        int activeSquads = MonoSingleton<App>.Instance.ArmyManager.Army.GetNumActiveSquads();
        for (int i = 0; i < activeSquads; ++i)
        {
            ECombatPathType pathType = i == 0 ? ECombatPathType.HeroLeft : (i == 1 ? ECombatPathType.HeroMid : ECombatPathType.HeroRight);
            CombatPath path = m_currentPage.GetRandomPathOfType(pathType);
            Character c = MonoSingleton<App>.Instance.ArmyManager.Army.GetHero(i);

            if (m_playerDeployPaths.Count > i)
            {
                path = m_currentPage.GetPathByName(m_playerDeployPaths[i]);
            }

            if ((c.GetHealth()) > 0)
            {
                CombatEntity e = m_combatController.GetEntity(c.CharacterData.CharId, CombatEntityType.Human);
                if (e == null && c.GetHealth() != 0)
                {
                    m_combatController.CreatePlayerGroup(i);
                    e = m_combatController.GetHero(i);
                }
                else
                {
                    e.ClearStates();
                }

                if(!e.CombatGroup.RemovedFromAction)
                {
                    m_combatController.PlacePlayerGroupOnPath(i, path);
                }
                
            }
        }

        for (int i = activeSquads; i < PlayerHUD.Instance.MaxHeroSlots; ++i)
        {
            PlayerHUD.Instance.CreateBlankHeroButton(i);
        }

        PlayerHUD.Instance.CreateReviveHeroButton();
    }

    /// <summary>
    /// Uses the same slot-to-path mapping as DeployPlayer, but always creates and places the group,
    /// with no health check and no override path.
    /// </summary>
    protected void DeployHero(int h)
    {
        ECombatPathType pathType = h == 0 ? ECombatPathType.HeroLeft : (h == 1 ? ECombatPathType.HeroMid : ECombatPathType.HeroRight);
        CombatPath path = m_currentPage.GetRandomPathOfType(pathType);

        m_combatController.CreatePlayerGroup(h);
        m_combatController.PlacePlayerGroupOnPath(h, path);
    }

    /// <summary>
    /// Stores the caller's list reference, so later changes the caller makes to that list affect
    /// DeployPlayer.
    /// </summary>
    protected void SetPlayerDeployPaths(List<string> pathNames)
    {
        m_playerDeployPaths = pathNames;
    }

    /// <summary>
    /// A null or empty charID generates a villager for the mission's map region; any other id goes
    /// through CreateCharacter. With a path the refugee follows it; without one it guards in place.
    /// It is then forced visible, running, playing the fleeing animation and using Basic behaviour.
    /// </summary>
    protected CombatEntity SpawnRefugee(int level, string charID, CombatPath path, Gender gender = Gender.None, bool random = true)
    {
        string mapRegion = GetMission().GetMapLocation().mapRegion;
        Character refugee = null;
        if(charID == null || charID == string.Empty)
        {
            refugee = MonoSingleton<App>.Instance.CharacterManager.GenerateVillager(mapRegion, level, random, gender);
        }
        else
        {
            refugee = CreateCharacter(charID, level);
        }
        CombatEntity entity =  SpawnCharacter(refugee, path, path == null ? CombatState.Guard : CombatState.FollowPath, level);
        entity.AlwaysVisible = true;
        entity.IsRunning = true;
        entity.ForceFleeingAni = true;
        // Raise health bar to make visible
        entity.Controller.alwaysShowHealthUnder = 1.1f;
        entity.Behaviour = CombatBehaviour.Basic;

        return entity;
    }

    protected CombatEntity SpawnRefugee(string charID, string pathName)
    {
        int level = GetMission().GetEnemyLevel();
        CombatPath path = m_currentPage.GetPathByName(pathName);
        CombatEntity entity = SpawnRefugee(level, charID, path, Gender.None, true);
        return entity;
    }

    protected CombatEntity SpawnRefugee(int level)
    {
        CombatPath path = m_currentPage.GetRandomPathOfType(ECombatPathType.Refuge);
        CombatEntity entity = SpawnRefugee(level, null, path, Gender.None, true);
        return entity;
    }

    /// <summary>
    /// "None" counts as no id here. In that case a pathless refugee is spawned and warped to pos.
    /// Otherwise the NPC spawns idle with movement and behaviour disabled, then is warped to pos.
    /// </summary>
    protected CombatEntity SpawnNonInteractibleNPC(string charID, Vector3 pos, int level)
    {
        if(charID == null || charID == string.Empty  || charID == "None")
        {
            CombatEntity refugee = SpawnRefugee(level, null,null,Gender.None, true);
            refugee.MovementController.Warp(pos);
            return refugee;
        }

        Character npc = CreateCharacter(charID, level);
        CombatEntity entity = SpawnCharacter(npc, null, CombatState.Idle, level);
        entity.AllowMovement(false);
        entity.Behaviour = CombatBehaviour.None;
        entity.MovementController.Warp(pos);
        
        return entity;
    }

    /// <summary>
    /// Named NPCs start in FollowPath state but with movement disabled, so they stay put. A missing
    /// id falls back to a refugee on the given path.
    /// </summary>
    protected CombatEntity SpawnNonInteractibleNPC(string charID, CombatPath path, int level)
    {
        if (charID == null || charID == string.Empty || charID == "None")
        {
            return SpawnRefugee(level, null, path, Gender.None, true);
        }

        Character npc = CreateCharacter(charID, level);
        CombatEntity entity = SpawnCharacter(npc, path, CombatState.FollowPath, level);
        entity.AllowMovement(false);
        entity.Behaviour = CombatBehaviour.None;
        return entity;
    }

    /// <summary>
    /// Puts the character into a fresh group with no enemy group data. With a path, the entity is
    /// placed at the path's first node, its navigation is set up and the path's group count is
    /// incremented. The default state starts last, after the position is set.
    /// </summary>
    private CombatEntity SpawnCharacter(Character c, CombatPath path, CombatState defaultCombatState, int level)
    {
        CombatGroup group = new CombatGroup((EnemyGroupData)null, level, -65356);
        CombatEntity entity = m_combatController.CreateSoldierFromCharacter(group, c, -1);
        entity.Behaviour = CombatBehaviour.Basic;

        if (path != null)
        {
            entity.transform.position = path.GetFirstNode(false).pos;
            entity.SetupNavigation(path, false);
            path.IncrementNumberOfGroupsOnPath();
        }
        
        entity.StartDefaultState(defaultCombatState);
        return entity;
    }

    /// <summary>
    /// Only fighter-equipable classes get the enemy primary and secondary weapons for this level
    /// from GameDB; other classes keep what GenerateCharacter produced.
    /// </summary>
    protected Character CreateCharacter(string charID, int level)
    {
        Character c = MonoSingleton<App>.Instance.CharacterManager.GenerateCharacter(level, charID);
        if(c.CharacterData.IsFighterEquipableClass())
        {
            EquipmentItem primary = MonoSingleton<App>.Instance.GameDB.GetEnemyPrimaryWeapon(c.CharacterData, level);
            EquipmentItem secondary = MonoSingleton<App>.Instance.GameDB.GetEnemySecondaryWeapon(c.CharacterData, level);
            c.CharacterData.SetPrimaryEquipment(primary);
            c.CharacterData.SetSecondaryEquipment(secondary);
        }

        return c;
    }

    #region group spawning

    // EG "SoldierAssaultSquad"--becomes name + "1"
    // used by missions less inclined to use the propagator scripts or uses a global level (old missions), as
    // don't have time to re-layout and re-parse an entire mission from a mission file to finetune spawning units
    protected string GetUnitName(string sBaseName)
    {
        // For example, base "SoldierAssaultSquad" with an underlying difficulty value of 0 gives
        // "SoldierAssaultSquad1". Any result of 0 or below is clamped to 1.
        int difficulty = (int)(m_mission.DifficultyLevel) + 1;
        if (difficulty <= 0) difficulty = 1;
        string sUnitName = sBaseName + difficulty.ToString();
        return sUnitName;
    }

    // spawns enemy group(file) on a random path of this pathType, 
    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed, int enemyLevelModifier)
    {
        // The unit level is the mission enemy level plus the modifier; for example, 5 plus -1
        // gives 4.
        int unitLevel = m_mission.GetEnemyLevel() + enemyLevelModifier;
        return CreateSpawner(sUnitName, pathType, pathReversed, unitLevel, enemyNumber, initialDelay, groupsToSpawn, spawnDelay);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathType, initialDelay, spawnDelay, groupsToSpawn, pathReversed,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathType, initialDelay, spawnDelay, groupsToSpawn,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay)
    {
        // This five-argument form passes 0 groups to spawn, whereas the four- and three-argument
        // forms pass 1.
        return SpawnUnit(sUnitName, enemyNumber, pathType, initialDelay, spawnDelay, 0,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType, float initialDelay)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathType, initialDelay, 0, 1,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, ECombatPathType pathType)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathType, 0, 0, 1,false,0);
    }

    // spawns enemy group(file) on a path of this pathName, 
    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed, int enemyLevelModifier)
    {
        // Uses the same level arithmetic as the path-type variant, but goes through the path-name
        // CreateSpawner.
        int unitLevel = (int)(m_mission.GetEnemyLevel() + enemyLevelModifier);        
        return CreateSpawner(sUnitName, pathName, pathReversed, unitLevel, enemyNumber, initialDelay, groupsToSpawn, spawnDelay);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathName, initialDelay, spawnDelay, groupsToSpawn, pathReversed,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathName, initialDelay, spawnDelay, groupsToSpawn,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName, float initialDelay, float spawnDelay)
    {
        // Like its path-type counterpart, this form passes 0 groups to spawn, while the shorter
        // forms pass 1.
        return SpawnUnit(sUnitName, enemyNumber, pathName, initialDelay, spawnDelay, 0,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName, float initialDelay)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathName, initialDelay, 0, 1,false,0);
    }

    protected int SpawnUnit(string sUnitName, int enemyNumber, string pathName)
    {
        return SpawnUnit(sUnitName, enemyNumber, pathName, 0, 0, 1,false,0);
    }


    // same as the above except we try to convert some common enemy group names into a difficulty setting
    // ex) "SoldierAssaultSquad1" means an assault squad from Easy missions
    // useful for missions where time is limited and we can't create one sub-mission per difficulty
    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed, int enemyLevelModifier)
    {
        // Each SpawnDefaultUnit overload appends the difficulty number through GetUnitName and
        // forwards to the matching SpawnUnit, so it inherits that overload's defaults and spawning
        // gate.
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType, initialDelay, spawnDelay, groupsToSpawn, pathReversed, enemyLevelModifier);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType, initialDelay, spawnDelay, groupsToSpawn, pathReversed);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay, int groupsToSpawn)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType, initialDelay, spawnDelay, groupsToSpawn);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType, float initialDelay, float spawnDelay)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType, initialDelay, spawnDelay);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType, float initialDelay)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType, initialDelay);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, ECombatPathType pathType)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathType);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed, int enemyLevelModifier)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName, initialDelay, spawnDelay, groupsToSpawn, pathReversed, enemyLevelModifier);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn, bool pathReversed)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName, initialDelay, spawnDelay, groupsToSpawn, pathReversed);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName, float initialDelay, float spawnDelay, int groupsToSpawn)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName, initialDelay, spawnDelay, groupsToSpawn);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName, float initialDelay, float spawnDelay)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName, initialDelay, spawnDelay);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName, float initialDelay)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName, initialDelay);
    }

    protected int SpawnDefaultUnit(string sBaseName, int enemyNumber, string pathName)
    {
        return SpawnUnit(GetUnitName(sBaseName), enemyNumber, pathName);
    }

    #endregion group spawning

    /// <summary>
    /// Places the blue ground-marker prefab flat under the collider, rotated 90 degrees on X. Its X
    /// and Y scale are set so the renderer footprint matches the collider's X and Z bounds; for
    /// example, a collider 10 wide over a renderer 2 wide gives a scale of 5.
    /// </summary>
    protected void AddCollider(Collider collider)
    {
        GameObject indicatorPrefab = (GameObject)Resources.Load("Prefabs/Combat/WaypointGroundMarker");
        GameObject instance = Instantiate(indicatorPrefab, new Vector3(collider.transform.position.x, collider.transform.position.y, collider.transform.position.z), Quaternion.Euler(90, 0, 0)) as GameObject;
        instance.name = "WaypointGroundMarker";
        MeshRenderer renderer = instance.GetComponent<MeshRenderer>();
        instance.transform.localScale = new Vector3(collider.bounds.size.x / renderer.bounds.size.x, collider.bounds.size.z / renderer.bounds.size.z, 0f);
        // The world position is saved and restored around reparenting, so the marker stays where
        // it was placed.
        Vector3 tempPosition = instance.transform.position;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.parent = collider.gameObject.transform;
        instance.transform.position = tempPosition;
        // Multiplies texture tiling by the scale so the texture repeats instead of stretching.
        renderer.material.mainTextureScale = new Vector2(instance.transform.localScale.x * renderer.material.mainTextureScale.x, instance.transform.localScale.y * renderer.material.mainTextureScale.y);
        renderer.material.color = new Color(0.0f, 0.0f, 1.0f, 1f);
    }

    /// <summary>
    /// Adds the ground marker plus a controller indicator tied to the collider's object, with no
    /// group.
    /// </summary>
    protected void AddCollider(Collider collider, ObjectiveType type)
    {
        AddCollider(collider);
        m_combatController.AddIndicator(null, type, collider.gameObject);
    }

    /// <summary>
    /// With an entity, the arrow is parented to it and stored as entity.Marker. Its rotation
    /// depends on the entity's X tilt, and an indicator is added for the entity's group. Otherwise
    /// the arrow lies flat at the given position. The marker is tracked in m_markers so
    /// RemoveMarker can find it.
    /// </summary>
    public GameObject AddMarker(CombatEntity entity, string text, Vector3 position = default(Vector3), ObjectiveType type = ObjectiveType.None, bool scaleDown = true)
    {
        GameObject instance = Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
        if (entity != null)
        {
            entity.Marker = instance;
            instance.transform.parent = entity.transform;
            instance.transform.localRotation = entity.transform.rotation.eulerAngles.x > 0.0f ? Quaternion.identity : Quaternion.Euler(90, 0, 0);
            m_combatController.AddIndicator(entity.CombatGroup, type);
        }
        else
        {
            instance.transform.localRotation = Quaternion.Euler(90, 0, 0);
        }

        // Raises the arrow 65 units; human entities also get a further 2000 units back.
        instance.transform.localPosition = position + Vector3.up * 65.0f;

        if (entity != null && entity.IsHuman)
        {
            instance.transform.localPosition += Vector3.back * 2000.0f;
        }

        UILabel label = instance.GetComponentInChildren<UILabel>();
        label.text = text;

        if (scaleDown)
        {
            instance.GetComponentInChildren<PixelPerfectTranformScale>().SetInitialScale(new Vector3(0.35f, 0.35f, 0.35f));
        }
        
        m_markers.Add(instance);

        return instance;
    }

    public void RemoveMarkers(List<GameObject> markers)
    {
        foreach (GameObject marker in markers)
        {
            RemoveMarker(marker);
        }
    }

    /// <summary>
    /// Destruction is deferred to LateUpdate while the component is enabled. When it is disabled it
    /// is destroyed immediately, because a disabled MonoBehaviour receives no LateUpdate and the
    /// queue would never drain.
    /// </summary>
    public void RemoveMarker(GameObject marker)
    {
        m_markers.Remove(marker);
        if (enabled)
        {
            m_markersToRemove.Add(marker);
        }
        else
        {
            Destroy(marker);
        }
    }

    /// <summary>
    /// The first player group leader enabled for combat speaks the text. At least one such leader
    /// is required, since firstHero is dereferenced. The coroutine finishes only when the dialog is
    /// dismissed.
    /// </summary>
    protected IEnumerator DisplayTextFirstHero(string text)
    {
        m_combatController.ResetFastInputCheck();
        CombatEntity firstHero = null;

        foreach (CombatGroup group in m_combatController.GetPlayerGroups())
        {
            if (CombatEntity.IsEnableForCombat(group.GetLeader()))
            {
                firstHero = group.GetLeader();
                break;
            }
        }

        MenuManager.Instance.ShowDialogBox(text, firstHero.CurrentData.Data.charId);
        yield return StartCoroutine(DialogDismissed());
    }

    /// <summary>
    /// Polls every half second while the pause menu or another dialog is up, then enables UI camera
    /// input, resets fast-input detection, shows the dialog and waits for it to close.
    /// </summary>
    protected IEnumerator DisplayText(string text, string charID)
    {
        while (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePauseMenu) || MenuManager.Instance.DialogBoxActive)
        {
            yield return new WaitForSeconds(0.5f);
        }

        MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = true;

        m_combatController.ResetFastInputCheck();
        MenuManager.Instance.ShowDialogBox(text, charID);
        yield return StartCoroutine(DialogDismissed());
    }

    /// <summary>
    /// Pauses or resumes the App game timer.
    /// </summary>
    protected void Pause(bool val)
    {
        (MonoSingleton<global::App>.Instance).GameTimer.Pause(val);
    }

    /// <summary>
    /// Waits a single frame, with no pause-menu or open-dialog check, then shows the dialog with an
    /// explicit sprite and waits for it to close.
    /// </summary>
    protected IEnumerator DisplayText(string text, string charName, string spriteName)
    {
        yield return null;

        MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = true;

        m_combatController.ResetFastInputCheck();
        MenuManager.Instance.ShowDialogBox(text, charName, spriteName);
        yield return StartCoroutine(DialogDismissed());
    }

    /// <summary>
    /// Checks once per frame and ends when no dialog box is active.
    /// </summary>
    IEnumerator DialogDismissed()
    {
        while (MenuManager.Instance.DialogBoxActive)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Both entities face attachTo's path destination before the attach. The offset is +100 to
    /// place attach in front of attachTo, or -100 behind it.
    /// </summary>
    protected void AttachEntity(CombatEntity attachTo, CombatEntity attach, bool inFront = true)
    {
        
        float dir = inFront ? 100f : -100f;
        attachTo.Controller.LookAt(attachTo.Path.Destination);
        attach.Controller.LookAt(attachTo.Path.Destination);
        attachTo.AttachEntity(attach, dir);
    }
}
