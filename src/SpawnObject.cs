/*
 * Spawns enemy groups onto a combat path from a SpawnConfig. Start queues the configured number of
 * groups; each frame one unit of the first queued group is built, inactive, when CombatController
 * allows, and finished groups move to a ready queue. Update releases ready groups one at a time,
 * gated by a timer, the total group count and a cap on active units, and PopGroup activates their
 * members. Config must be set before Start, which reads it directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnConfig
{
	private CombatAlliance m_alliance;

	private CombatBehaviour m_behaviour;

	private string m_pathName = string.Empty;

	private EnemyGroupType m_groupType;

	/// <summary>
	/// Count stands for no path type, which makes StartGroupCreation use PathName instead.
	/// </summary>
	private ECombatPathType m_pathType = ECombatPathType.Count;

	private CombatState m_initialState;

	private string m_enemyGroupName = string.Empty;

	private string m_enemyGroupBaseName = string.Empty;

	private bool m_pathReversed;

	private bool m_running;

	private bool m_alwaysVisible;

	/// <summary>
	/// -1 means the level is taken from the last started mission when the first group is created.
	/// </summary>
	private int m_enemyLevel = -1;

	private int m_enemyNumber = 1;

	private float m_initialDelay;

	/// <summary>
	/// 0 means no limit: Start queues nothing and Update starts a new group whenever none is being
	/// built.
	/// </summary>
	private int m_totalGroupsToSpawn = 1;

	private float m_spawnDelay;

	/// <summary>
	/// -1 means no cap on active units.
	/// </summary>
	private int m_maxNumberOfActiveUnits = -1;

	private bool m_addMarkerToAll;

	private string m_addMarkerText = string.Empty;

	private bool m_addMarkerToLeaderOnly = true;

	private bool m_ignorePathActions;

	private bool m_manualRelease;

	private bool m_disableBehaviourAtStart;

	public CombatAlliance Alliance
	{
		get
		{
			return this.m_alliance;
		}
		set
		{
			this.m_alliance = value;
		}
	}

	public CombatBehaviour Behaviour
	{
		get
		{
			return this.m_behaviour;
		}
		set
		{
			this.m_behaviour = value;
		}
	}

	public string PathName
	{
		get
		{
			return this.m_pathName;
		}
		set
		{
			this.m_pathName = value;
			// Each assignment looks the path up on the current combat page and adds one group to
			// its count, so a current page must already exist.
			CombatPath pathByName = CombatController.GetInstance().CurrentPage.GetPathByName(value);
			pathByName.IncrementNumberOfGroupsOnPath();
		}
	}

	public EnemyGroupType GroupType
	{
		get
		{
			return this.m_groupType;
		}
		set
		{
			this.m_groupType = value;
		}
	}

	public ECombatPathType PathType
	{
		get
		{
			return this.m_pathType;
		}
		set
		{
			this.m_pathType = value;
		}
	}

	public CombatState InitialState
	{
		get
		{
			return this.m_initialState;
		}
		set
		{
			this.m_initialState = value;
		}
	}

	public string EnemyGroupName
	{
		get
		{
			return this.m_enemyGroupName;
		}
		set
		{
			this.m_enemyGroupName = value;
		}
	}

	public string EnemyGroupBaseName
	{
		get
		{
			return this.m_enemyGroupBaseName;
		}
		set
		{
			this.m_enemyGroupBaseName = value;
		}
	}

	public bool PathReversed
	{
		get
		{
			return this.m_pathReversed;
		}
		set
		{
			this.m_pathReversed = value;
		}
	}

	public bool IsRunning
	{
		get
		{
			return this.m_running;
		}
		set
		{
			this.m_running = value;
		}
	}

	public bool AlwaysVisible
	{
		get
		{
			return this.m_alwaysVisible;
		}
		set
		{
			this.m_alwaysVisible = value;
		}
	}

	public int EnemyLevel
	{
		get
		{
			return this.m_enemyLevel;
		}
		set
		{
			this.m_enemyLevel = value;
		}
	}

	public int EnemyNumber
	{
		get
		{
			return this.m_enemyNumber;
		}
		set
		{
			this.m_enemyNumber = value;
		}
	}

	public float InitialDelay
	{
		get
		{
			return this.m_initialDelay;
		}
		set
		{
			this.m_initialDelay = value;
		}
	}

	public int TotalGroupsToSpawn
	{
		get
		{
			return this.m_totalGroupsToSpawn;
		}
		set
		{
			this.m_totalGroupsToSpawn = value;
		}
	}

	public float SpawnDelay
	{
		get
		{
			return this.m_spawnDelay;
		}
		set
		{
			this.m_spawnDelay = value;
		}
	}

	public bool AddMarkerToAll
	{
		get
		{
			return this.m_addMarkerToAll;
		}
		set
		{
			this.m_addMarkerToAll = value;
		}
	}

	public string AddMarkerText
	{
		get
		{
			return this.m_addMarkerText;
		}
		set
		{
			this.m_addMarkerText = value;
		}
	}

	public bool AddMarkerToLeaderOnly
	{
		get
		{
			return this.m_addMarkerToLeaderOnly;
		}
		set
		{
			this.m_addMarkerToLeaderOnly = value;
		}
	}

	public bool IgnorePathActions
	{
		get
		{
			return this.m_ignorePathActions;
		}
		set
		{
			this.m_ignorePathActions = value;
		}
	}

	public bool DisableBehaviourAtStart
	{
		get
		{
			return this.m_disableBehaviourAtStart;
		}
		set
		{
			this.m_disableBehaviourAtStart = value;
		}
	}

	public int MaxNumberOfActiveUnits
	{
		get
		{
			return this.m_maxNumberOfActiveUnits;
		}
		set
		{
			this.m_maxNumberOfActiveUnits = value;
		}
	}

	public bool ManualRelease
	{
		get
		{
			return this.m_manualRelease;
		}
		set
		{
			this.m_manualRelease = value;
		}
	}
}

public class SpawnObject : MonoBehaviour
{
	public int index;

	private List<CombatEntity> spawnedEntities = new List<CombatEntity>();

	private List<CombatGroup> m_groupQueue = new List<CombatGroup>();

	private List<CombatGroup> m_constructionQueue = new List<CombatGroup>();

	private float timer;

	private int timesSpawned;

	private bool m_clearQueueOnStart;

	private SpawnConfig m_config;

	private CombatPath m_currentPath;

	public bool ClearQueueOnStart
	{
		get
		{
			return this.m_clearQueueOnStart;
		}
		set
		{
			this.m_clearQueueOnStart = value;
		}
	}

	public SpawnConfig Config
	{
		get
		{
			return this.m_config;
		}
		set
		{
			this.m_config = value;
		}
	}

	private void Awake()
	{
		// Removing destroyed entities keeps the active count behind Update's cap current;
		// OnDestroy unsubscribes so the static event drops this object.
		CombatController.OnEntityDestroyed += this.OnEntityDestroyed;
	}

	private void OnDestroy()
	{
		CombatController.OnEntityDestroyed -= this.OnEntityDestroyed;
		this.spawnedEntities.Clear();
		this.m_groupQueue.Clear();
		this.m_constructionQueue.Clear();
	}

	private void Start()
	{
		this.timer = this.m_config.InitialDelay;
		for (int i = 0; i < this.m_config.TotalGroupsToSpawn; i++)
		{
			this.StartGroupCreation();
		}
		if (this.m_clearQueueOnStart)
		{
			// Each forced call builds one unit, so this loop finishes every queued group during
			// Start, ignoring the per-frame creation limit.
			while (this.m_constructionQueue.Count > 0)
			{
				this.ProcessConstructionQueue(true);
			}
		}
	}

	public List<CombatEntity> GetAllEntities()
	{
		return this.spawnedEntities;
	}

	public void Reset()
	{
		this.timesSpawned = 0;
		// A group is started only when none is under construction, so repeated resets do not queue
		// extra groups.
		if (this.m_constructionQueue.Count == 0)
		{
			this.StartGroupCreation();
		}
	}

	private void Update()
	{
		float deltaTime = MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		if (this.timer > 0f)
		{
			this.timer -= deltaTime;
			// Clamping to exactly zero is what lets the later timer == 0f test succeed.
			if (this.timer <= 0f)
			{
				this.timer = 0f;
			}
		}
		this.ProcessConstructionQueue(false);
		// Nothing is released while any group is still being built.
		if (this.m_constructionQueue.Count > 0)
		{
			return;
		}
		// Release needs manual release off, an expired timer, fewer releases than the total (or a
		// total of 0) and room under the cap; with a cap of 6 and 3 active units a group of 3
		// passes (6 >= 3 + 3), while 4 active block it.
		if (!this.m_config.ManualRelease && this.timer == 0f && (this.m_config.TotalGroupsToSpawn == 0 || this.timesSpawned < this.m_config.TotalGroupsToSpawn) && (this.m_config.MaxNumberOfActiveUnits == -1 || this.m_config.MaxNumberOfActiveUnits >= this.GetNumberSpawnedActive() + this.m_config.EnemyNumber))
		{
			if (this.m_groupQueue.Count > 0)
			{
				this.PopGroup();
				this.timesSpawned++;
				this.timer = this.m_config.SpawnDelay;
			}
			else if (this.m_config.TotalGroupsToSpawn == 0 && this.m_constructionQueue.Count == 0)
			{
				// With an unlimited total and nothing ready, a fresh group is started here and
				// built over the following frames.
				this.StartGroupCreation();
			}
		}
	}

	public bool HasGroupsToPop()
	{
		return this.m_groupQueue.Count > 0;
	}

	/// <summary>
	/// Requires a non-empty ready queue; check HasGroupsToPop first, since indexing an empty list
	/// throws.
	/// </summary>
	public CombatGroup PopGroup()
	{
		CombatGroup combatGroup = this.m_groupQueue[0];
		this.m_groupQueue.RemoveAt(0);
		for (int i = 0; i < combatGroup.GetMembers().Count; i++)
		{
			CombatEntity combatEntity = combatGroup.GetMembers()[i];
			// Members were built inactive, so they are switched on and given their NavMesh agent
			// here, with pause applied if the game timer is already paused.
			combatEntity.gameObject.SetActive(true);
			combatEntity.MovementController.EnableNavMeshAgent(true);
			if (MonoSingleton<App>.Instance.GameTimer.IsPaused)
			{
				combatEntity.OnPause(true);
			}
			combatEntity.StopNavigation();
			// With AddMarkerToAll set, every member gets a marker, or only the leader when
			// AddMarkerToLeaderOnly is also set.
			if (this.m_config.AddMarkerToAll && (!this.m_config.AddMarkerToLeaderOnly || combatGroup.GetLeader() == combatEntity))
			{
				CombatController.GetInstance().CurrentMission.AddMarker(combatEntity, this.m_config.AddMarkerText, Vector3.zero, ObjectiveType.None, true);
				combatEntity.Controller.alwaysShowHealthUnder = 1.1f;
			}
			if (combatEntity == combatGroup.GetLeader() && combatEntity.ShouldShowCombatIndicator)
			{
				CombatController.GetInstance().AddIndicator(combatGroup, ObjectiveType.None, null);
			}
		}
		CombatController.GetInstance().ReportDeployment(combatGroup);
		return combatGroup;
	}

	private void StartGroupCreation()
	{
		// A path type takes priority over a path name; a random path of that type is chosen and
		// counted here, whereas the PathName setter already counted its path.
		if (this.m_config.PathType != ECombatPathType.Count)
		{
			this.m_currentPath = CombatController.GetInstance().CurrentPage.GetRandomPathOfType(this.m_config.PathType);
			this.m_currentPath.IncrementNumberOfGroupsOnPath();
		}
		else if (this.m_config.PathName != string.Empty)
		{
			this.m_currentPath = CombatController.GetInstance().CurrentPage.GetPathByName(this.m_config.PathName);
		}
		if (this.m_config.EnemyGroupName == string.Empty)
		{
			if (this.m_config.GroupType != EnemyGroupType.Normal)
			{
				Mission lastStartedMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
				MapRegionData mapRegion = MonoSingleton<App>.Instance.GameDB.GetMapRegion(lastStartedMission.GetMapLocation().mapRegion);
				string text = string.Empty;
				switch (this.m_config.GroupType)
				{
				case EnemyGroupType.AnimalAggressiveEasy:
					text = mapRegion.aggressiveEasy;
					break;
				case EnemyGroupType.AnimalAggressiveMedium:
					text = mapRegion.aggressiveMedium;
					break;
				case EnemyGroupType.AnimalAggressiveHard:
					text = mapRegion.aggressiveHard;
					break;
				case EnemyGroupType.AnimalPassiveEasy:
					text = mapRegion.passiveEasy;
					break;
				case EnemyGroupType.AnimalPassiveHard:
					text = mapRegion.passiveHard;
					break;
				}
				string[] array = text.Split(new char[]
				{
					':'
				});
				// The region's list is split on ':' and one entry is picked, so three entries give
				// one of three names; writing it back into the config makes later groups reuse it.
				string enemyGroupName = array[FGRandom.GetRandomIntExcludingMax(array.Length)];
				this.m_config.EnemyGroupName = enemyGroupName;
			}
			else if (this.m_config.EnemyGroupBaseName != string.Empty)
			{
				int num = (int)(MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel + 1);
				// The name is the base name plus the mission difficulty plus one, so a difficulty
				// of 0 with base name Group yields Group1.
				this.m_config.EnemyGroupName = this.m_config.EnemyGroupBaseName + num.ToString();
			}
		}
		EnemyGroupData enemyGroupData = MonoSingleton<App>.Instance.GameDB.QueryEnemyGroupData(this.m_config.EnemyGroupName);
		if (this.m_config.EnemyLevel == -1)
		{
			this.m_config.EnemyLevel = MonoSingleton<App>.Instance.MissionManager.LastStartedMission.GetEnemyLevel();
		}
		CombatGroup item = new CombatGroup(enemyGroupData, this.m_config.EnemyLevel, this.index, this.m_config.EnemyNumber, this.m_config.DisableBehaviourAtStart);
		// The group starts empty; ProcessConstructionQueue fills it one unit per call.
		this.m_constructionQueue.Add(item);
	}

	private void ProcessConstructionQueue(bool force)
	{
		if (this.m_constructionQueue.Count > 0 && (force || CombatController.GetInstance().CanCreateEntityThisFrame))
		{
			CombatGroup combatGroup = this.m_constructionQueue[0];
			CombatEntity combatEntity = this.AddUnitToGroup(combatGroup);
			combatEntity.IsRunning = this.m_config.IsRunning;
			combatEntity.AlwaysVisible = this.m_config.AlwaysVisible;
			combatEntity.IgnorePathActions = this.m_config.IgnorePathActions;
			// Behaviour None and Alliance Control leave the deployed unit's own values in place.
			if (this.m_config.Behaviour != CombatBehaviour.None)
			{
				combatEntity.Behaviour = this.m_config.Behaviour;
			}
			if (this.m_config.Alliance != CombatAlliance.Control)
			{
				combatEntity.Alliance = this.m_config.Alliance;
			}
			combatEntity.LoadSoundBanks();
			this.spawnedEntities.Add(combatEntity);
			CombatController.GetInstance().IncrementEntityCreation();
			// The group moves to the ready queue only when its size reaches DesiredSize; until
			// then it stays first in line.
			if (combatGroup.Size == combatGroup.DesiredSize)
			{
				this.m_constructionQueue.RemoveAt(0);
				this.m_groupQueue.Add(combatGroup);
			}
		}
	}

	public CombatEntity AddUnitToGroup(CombatGroup combatGroup)
	{
		// The current size indexes the next unit, so the n-th unit takes allUnits[n] and
		// offsets[n].
		int size = combatGroup.Size;
		CharacterData character = combatGroup.allUnits[size];
		// Position is the path's first node plus the unit's formation offset plus random jitter
		// from FGRandom on X and Z.
		Vector3 pos = this.m_currentPath.GetFirstNode(this.m_config.PathReversed).pos + combatGroup.offsets[size];
		pos.x += FGRandom.GetRandomFloatPlusMinus();
		pos.z += FGRandom.GetRandomFloatPlusMinus();
		CombatEntity combatEntity = CombatController.GetInstance().DeployUnit(this.m_config.EnemyGroupName, character, this.m_currentPath, this.m_config.PathReversed, this.m_config.EnemyLevel, pos, this.index, this.m_config.InitialState);
		combatEntity.DeploymentOffset = combatGroup.offsets[size];
		// Units stay inactive until PopGroup releases their group.
		combatEntity.gameObject.SetActive(false);
		combatGroup.Add(combatEntity);
		return combatEntity;
	}

	public int GetNumberSpawned()
	{
		// Adds units still to be built to those built and alive: 4 built plus a queued group of
		// DesiredSize 3 holding 1 member gives 4 + 2 = 6.
		int num = this.spawnedEntities.Count;
		for (int i = 0; i < this.m_constructionQueue.Count; i++)
		{
			CombatGroup combatGroup = this.m_constructionQueue[i];
			num += combatGroup.DesiredSize - combatGroup.Size;
		}
		return num;
	}

	public int GetNumberSpawnedActive()
	{
		int num = 0;
		for (int i = 0; i < this.spawnedEntities.Count; i++)
		{
			CombatEntity entity = this.spawnedEntities[i];
			if (CombatEntity.IsEnableForCombat(entity))
			{
				num++;
			}
		}
		return num;
	}

	public void OnEntityDestroyed(CombatEntity entity)
	{
		if (this.spawnedEntities.Contains(entity))
		{
			this.spawnedEntities.Remove(entity);
		}
	}
}
