/*
 * Runs one combat scene as a per-scene singleton: it registers entities in per-type and
 * per-alliance lists, drives a battle stage machine, turns taps into select, move, attack, hide
 * and use orders, and hands out damage, XP, loot and revives. Awake builds the static table of
 * which events each behaviour accepts in each state, picks the starting page and fills object
 * pools; Start may override that page, and StartState enters INITSTAGE, which loads the page and
 * attaches its mission script component. SetNextStage runs each stage's entry work once, while
 * UpdateStage polls timers, the camera and the mission each frame to move between stages. Entities
 * leave in two steps: DisableForCombat drops them from the type lists at once and queues them for
 * LateUpdate to remove from the alliance lists, and RegisterForDelete queues GameObjects that
 * LateUpdate destroys one per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

public class CombatController : MonoBehaviour
{
	/// <summary>
	/// Spawner ID given to groups this controller builds itself: player groups in CreateHero and
	/// CreatePlayerGroup, and the single-unit groups of DeployEnemy, which also passes it as the
	/// spawn index used in the unit's name.
	/// </summary>
	public const int cInvalidSpawnerID = -65356;
	/// <summary>
	/// Ceiling read by CanCreateEntityThisFrame: with 1, a single IncrementEntityCreation call is
	/// allowed before LateUpdate resets the counter to zero.
	/// </summary>
	private const int cLimitEntityPerFrame = 1;

	private const string numberStr = "Number";
	private const string coinStr = "Coin";
	private const string collectStr = "Collect";
	private const string rescueStr = "Rescue";

	/// <summary>
	/// ProcessClickInWorld raises fastTouchesCounter when a tap comes within this many seconds of
	/// the previous one and resets the counter otherwise.
	/// </summary>
	private const float cTouchTimeThreshold = 0.2f; // Theshold needed to store touches
	/// <summary>
	/// Used as the navmesh sampling distance when snapping a tap or a formation centre, and as the
	/// gizmo radius drawn for escape points.
	/// </summary>
	private const float cTouchDistThreshold = 10f; // Treshold to store touches
	/// <summary>
	/// Singleton slot: Awake sets it and OnDestroy clears it, so GetInstance returns null before
	/// Awake and after destruction.
	/// </summary>
	private static CombatController s_Instance;

	private CombatStats combatStats = new CombatStats();
	/// <summary>
	/// Seconds spent in the current stage, counted with the game timer's delta in UpdateStage and
	/// zeroed by SetNextStage.
	/// </summary>
	private float stageTimer = 0f;
	/// <summary>
	/// Current stage of the battle state machine; SetNextStage is the normal way to change it.
	/// </summary>
	private BattleStage battleStage = BattleStage.NONE;
	/// <summary>
	/// Stage saved by PushStage and restored by PopStage; only one level is kept.
	/// </summary>
	private BattleStage lastStage = BattleStage.NONE;

	/// <summary>
	/// Registered entities per CombatEntityType; an entity leaves its list as soon as it is
	/// disabled, so searches and taps ignore it from that moment.
	/// </summary>
	private List<CombatEntity>[] characterLists = new List<CombatEntity>[(int)CombatEntityType.Count];
	/// <summary>
	/// enemiesLists[a] holds the entities hostile to alliance a, used for target searches, area
	/// damage and repulsion.
	/// </summary>
	private List<CombatEntity>[] enemiesLists = new List<CombatEntity>[(int)CombatAlliance.Count];
	/// <summary>
	/// alliesLists[a] holds the entities that belong to alliance a.
	/// </summary>
	private List<CombatEntity>[] alliesLists = new List<CombatEntity>[(int)CombatAlliance.Count];
	/// <summary>
	/// Entities waiting to leave alliesLists and enemiesLists; LateUpdate applies and clears it, so
	/// those lists do not change in the middle of a frame.
	/// </summary>
	private List<CombatEntity> removeList = new List<CombatEntity>();
	/// <summary>
	/// One parent object per alliance, under which SoldierReady places soldiers that have no
	/// parent.
	/// </summary>
	private GameObject[] gameobjectOrganisers = new GameObject[(int)CombatAlliance.Count];
	/// <summary>
	/// Player groups in hero order; the list index doubles as the hero index passed to CreateHero,
	/// CreatePlayerGroup and the HUD buttons.
	/// </summary>
	private List<CombatGroup> playerGroups = new List<CombatGroup>();
	/// <summary>
	/// Groups whose leaders are selected; move, attack, hide and use orders go to every group in
	/// this list.
	/// </summary>
	private List<CombatGroup> selectedGroups = new List<CombatGroup>();

	/// <summary>
	/// Game-timer time of the previous tap, compared against cTouchTimeThreshold to spot fast
	/// tapping.
	/// </summary>
	private DateTime timeOfLastTouch = new DateTime();
	/// <summary>
	/// Switched off while the tapping tutorial is showing and for the whole intro scene, which
	/// stops fast-tap counting.
	/// </summary>
	private bool checkForFastInput = true;
	public bool PowersDisabled { get; set; }
	public bool InputEnabled { get; set; }

	public bool IsIntroScene { get { return MonoSingleton<App>.Instance.MissionManager.LastStartedMission != null && MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsIntroMission; } }
	public bool HasBattleBeenJoined { get; set; }

	private static void SetInstance(CombatController cc)
	{
		s_Instance = cc;
	}

	public static CombatController GetInstance()
	{
		return s_Instance;
	}

	public LootManager LootManager { get { return lootManager; } }
	public CombatStats CombatStats { get { return combatStats; } }

	public List<CombatGroup> SelectedGroups { get { return selectedGroups; } }

	/// <summary>
	/// Entities waiting for Destroy; RemoveDeleted takes one per frame from the front.
	/// </summary>
	private List<CombatEntity> charactersToDelete = new List<CombatEntity>();
	/// <summary>
	/// Navmesh points just outside the page, used as flee destinations and filled by
	/// FindEscapePoints.
	/// </summary>
	private List<Vector3> m_escapePoints = new List<Vector3>();

	/// <summary>
	/// One-based page being played, used as the index into CombatPage.pages and, minus one, into
	/// the mission's script array; the intro mission sets it to 0 in Start.
	/// </summary>
	private int m_currentPageNumber = 1;
	/// <summary>
	/// Page the mission began on; STAGEVICTORY sets it to 0 once a special start page is finished,
	/// which SetupCurrentPage and CurrentPageIndex read as the special page being over.
	/// </summary>
	private int m_startedPageNumber = 1;
	/// <summary>
	/// Named integers set by mission code; Start clears them, so values stored earlier are lost,
	/// and GetGlobalVar answers -1 for a missing key, which cannot be told apart from a stored -1.
	/// </summary>
	private Dictionary<string, int> m_globalVars = new Dictionary<string, int>();

	/// <summary>
	/// Cleared by OverrideMusic and by INTROINTRO; while set, entering ATTACKING plays the attack
	/// horn into the battle music.
	/// </summary>
	private bool m_changeMusicOnAttack = true;

	[SerializeField]
	private CombatEffectManager effectsManager;

	[SerializeField]
	private GroupIndicatorManager groupIndicatorManager;

	[SerializeField]
	private LootManager lootManager;

	[SerializeField]
	private Shader m_unitOverlayShader;
	[SerializeField]
	private Material m_unitHPOverlayMaterial;
	public Material UnitHPOverlayMaterial { get { return m_unitHPOverlayMaterial; } }

	/// <summary>
	/// Overlay material cache: each Color key maps to a Hashtable from main texture to the Material
	/// built for that pair.
	/// </summary>
	private Hashtable m_unitMaterials = new Hashtable();
	public GameObject healthPackPrefab = null;
	public GameObject missilePrefab = null;
	public GameObject popNumberPrefab = null;
	public GameObject lootPopNumberPrefab = null;

	public GameObject rangeFinderPrefab = null;

	private List<MissileLogic> m_preInstantiatedRangeObjects = new List<MissileLogic>();
	private List<GameObject> m_preInstantiatedPopNumberObjects = new List<GameObject>();
	private GameObject m_preInstantiatedPopNumberObjectContainer = null;
	private List<GameObject> m_preInstantiatedLootPopNumberObjects = new List<GameObject>();

	/// <summary>
	/// Missiles handed out from the pool, walked when bombs are repulsed; RemoveActiveMissile drops
	/// an entry.
	/// </summary>
	private List<MissileLogic> m_activeMissiles = new List<MissileLogic>(15);

	/// <summary>
	/// Current attack marker effect; a new attack order destroys the old one before creating the
	/// next.
	/// </summary>
	private CombatEffect arrowSelectionEffect = null;

	/// <summary>
	/// Static tables indexed by (int)CombatBehaviour, each mapping a CombatState to the array of
	/// CombatEventType it accepts; rebuilt in every Awake.
	/// </summary>
	private static Hashtable[] acceptedEventPerState;
	/// <summary>
	/// Consecutive fast taps; seven in a row trigger the tapping tutorial.
	/// </summary>
	private int fastTouchesCounter = 0;
	private bool showingTapTutorial = false;

	/// <summary>
	/// Seconds left to revive knocked-out raiders; set from the rules on a knock-out, counted down
	/// in Update and zeroed on page end, victory, retreat, defeat and mass revive.
	/// </summary>
	private float m_reviveRaidersTimer;
	/// <summary>
	/// Revives done so far in this combat, added to the requested count when GetCostToReviveRaiders
	/// prices a revive.
	/// </summary>
	private int m_revivedRaidersCount;

	private ScriptableMission currentMission;

	private CombatPage m_currentPage;
	/// <summary>
	/// True while the mission's special start page is being played; OnSpecialPageFadeOut clears it
	/// after the switch to page 1.
	/// </summary>
	private bool m_isSpecialPage;

	public float ReviveRaidersTimer
	{
		get { return m_reviveRaidersTimer; }
	}

	public ScriptableMission CurrentMission { get { return currentMission; } }
	public bool IsSpecialPage { get { return m_isSpecialPage; } }
	/// <summary>
	/// True when the mission's specialStartPage is above 1; MissionPages and CurrentPageIndex count
	/// one extra page for it.
	/// </summary>
	public bool HasSpecialPage { get { return MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MissionData.specialStartPage > 1; } }
	public int CurrentMissionPageIndex { get { return m_currentPageNumber; } }
	public CombatPage CurrentPage { get { return m_currentPage; } }
	/// <summary>
	/// Neighbouring pages by page number, null before page 1 or past CombatPage.NumPages.
	/// </summary>
	public CombatPage PreviousPage { get { return (m_currentPageNumber > 1) ? CombatPage.pages[m_currentPageNumber-1] : null; } }
	public CombatPage NextPage { get { return (m_currentPageNumber < CombatPage.NumPages) ? CombatPage.pages[m_currentPageNumber+1] : null; } }
	/// <summary>
	/// Page count for the mission: one page per script plus one for a special page, so 3 scripts
	/// and a special page give 4.
	/// </summary>
	public int MissionPages
	{
		get
		{
			Mission currentMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
			string[] missionScripts = currentMission.GetMissionScript();
			return missionScripts.Length + ((HasSpecialPage == true) ? 1 : 0);
		}
	}

	private TreeCamera m_treeCamera;
	public TreeCamera CombatCamera { get { return m_treeCamera; } }

	public Action<CombatEntity> OnCharacterDestinationChanged;
	public Action<CombatEntity> OnCharacterTargetsEnemy;

	public static Action<int, CombatGroup> OnEnemyGroupDeployed;
	public Action<int> OnEnemyGroupDestroyed;
	public static Action<CombatEntity> OnEntityDestroyed;
	public static Action<MissionFinishStatus> OnMissionFinished;
	public static Action OnPageMissionStarted;
	public static Action OnMissionStarted;
	public static Action<CombatEntity> OnRaiderKnockedOut;
	public Action OnStageMissionFinished = null;

	public static int s_debugPageIndex = 1;
	public static bool s_debugDisableXP = false;

	/// <summary>
	/// Seconds of active play, accumulated in UpdateStage during BATTLESTART and ATTACKING while
	/// nothing pauses the fight.
	/// </summary>
	float m_completionTime = 0f;
	public float CompletionTime
	{
		get { return m_completionTime; }
	}

	/// <summary>
	/// Set by EndIntro; GoBackToTree loads the Tree scene instead of the Intro scene when it is
	/// true.
	/// </summary>
	bool m_skipIntro = false;

	public void SetGlobalVar(string key, int value)
	{
		m_globalVars[key] = value;
	}

	/// <summary>
	/// A key never set reads as -1.
	/// </summary>
	public int GetGlobalVar(string key)
	{
		if( m_globalVars.ContainsKey(key) == true )
		{
			return m_globalVars[key];
		}
		return -1;
	}

	private int m_entityCreationSemaphore = 0;

	/// <summary>
	/// True until IncrementEntityCreation has been called once since the last LateUpdate, which
	/// lets spawning code spread creations over frames.
	/// </summary>
	public bool CanCreateEntityThisFrame
	{
		get { return m_entityCreationSemaphore < cLimitEntityPerFrame; }
	}

	public void IncrementEntityCreation()
	{
		m_entityCreationSemaphore++;
	}

	/// <summary>
	/// Page number reported for quest missions: the page's own PageIndex plus one when there is a
	/// special page, except while still on a special start page, where it stays 1; other missions
	/// report 1. PageIndex 2 with a special page gives 3.
	/// </summary>
	public int CurrentPageIndex
	{
		get
		{
			Mission currentMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
			int pageIndex = 1;
			if (currentMission.IsQuestMission == true)
			{
				if (IsSpecialPage == false || m_startedPageNumber == 0)
				{
					pageIndex = m_currentPage.PageIndex + ((HasSpecialPage == true) ? 1 : 0);
				}
			}

			return pageIndex;
		}
	}

	/// <summary>
	/// Powers registered through AddActivePower and RemoveActivePower; ActiveSpecialPowers exposes
	/// this same list.
	/// </summary>
	List<SpecialPower> m_activePowers = new List<SpecialPower>(3);
	public List<SpecialPower> ActiveSpecialPowers { get { return m_activePowers; } }

	public void AddActivePower(SpecialPower power)
	{
		m_activePowers.Add(power);
	}

	public void RemoveActivePower(SpecialPower power)
	{
		m_activePowers.Remove(power);
	}

	/// <summary>
	/// Builds per-scene state: entity lists, the camera lookup, the event table, the starting page
	/// and the object pools.
	/// </summary>
	void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the resume handler is attached only while
		// this controller exists.
		MonoSingleton<App>.Instance.OnApplicationResumed += OnApplicationResumed;

		// GetInstance returns null until this runs.
		SetInstance(this);

		for (int i = 0; i < (int)CombatEntityType.Count; i++)
		{
			characterLists[i] = new List<CombatEntity>();
		}

		for (int i = 0; i < (int)CombatAlliance.Count; i++)
		{
			alliesLists[i] = new List<CombatEntity>();
			enemiesLists[i] = new List<CombatEntity>();
		}

		m_treeCamera = (TreeCamera)GameObject.FindObjectOfType(typeof(TreeCamera));

		acceptedEventPerState = new Hashtable[(int)CombatBehaviour.Count];
		for (int i = 0; i < (int)CombatBehaviour.Count; i++)
		{
			acceptedEventPerState[i] = new Hashtable();
		}

		{
			// Controllable entities: each call lists the only events an entity of this behaviour
			// accepts in that state, and AcceptEvent rejects anything else, so a state never
			// registered here, such as Dazed, accepts no events at all.
			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.FollowPath, new[] { CombatEventType.MovementOrderReceived,
				CombatEventType.AttackOrderReceived, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.StatusEffectReceived });

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.Idle, new[] { CombatEventType.ComradeHurt, CombatEventType.MovementOrderReceived,
				CombatEventType.AttackOrderReceived, CombatEventType.EnterAggressiveRange, CombatEventType.ReceivedDamage,
				CombatEventType.HideOrderReceived, CombatEventType.EnemyAcquired, CombatEventType.UseOrderReceived, CombatEventType.StatusEffectReceived,
				CombatEventType.FleeOrderReceived, CombatEventType.Repulse });

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.GotoPos, new[] { CombatEventType.MovementOrderReceived, CombatEventType.AttackOrderReceived, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.StatusEffectReceived,
				CombatEventType.FleeOrderReceived, CombatEventType.Repulse});

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.Engaging, new[] { CombatEventType.MovementOrderReceived, CombatEventType.AttackOrderReceived, CombatEventType.TargetLost, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.StatusEffectReceived,
				CombatEventType.FleeOrderReceived, CombatEventType.Repulse});

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.Attacking, new[] { CombatEventType.MovementOrderReceived, CombatEventType.AttackOrderReceived, CombatEventType.TargetLost, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.StatusEffectReceived,
				CombatEventType.FleeOrderReceived, CombatEventType.Repulse});

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.Hiding, new[] { CombatEventType.MovementOrderReceived, CombatEventType.AttackOrderReceived, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.EnterAggressiveRange, 
				CombatEventType.ReceivedDamage,CombatEventType.EnemyAcquired, CombatEventType.FleeOrderReceived});

			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.UseObject, new[] { CombatEventType.MovementOrderReceived, CombatEventType.AttackOrderReceived, CombatEventType.HideOrderReceived, CombatEventType.UseOrderReceived, CombatEventType.EnterAggressiveRange, 
				CombatEventType.ReceivedDamage,CombatEventType.EnemyAcquired, CombatEventType.FleeOrderReceived});

			// Repulse and WaitForLeader accept only a flee order, and UseSpecial only the loss of
			// its target.
			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.Repulse, new[] { CombatEventType.FleeOrderReceived });
			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.WaitForLeader, new[] { CombatEventType.FleeOrderReceived });
			AddAcceptedEvents(CombatBehaviour.Controllable, CombatState.UseSpecial, new[] { CombatEventType.TargetLost });
		}

		{
			// Aggressive entities take sighting events such as EnemySpotted and BombSpotted in
			// most states; Aware takes EnterAggressiveRange and EnemyLost instead of EnemySpotted,
			// and FollowPath is the only state in the whole table that accepts MissileClose.
			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Idle, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.GotoPos, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.FollowPath, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.MissileClose, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived});

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Search, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Animation, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired, CombatEventType.TargetLost,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Aware, new[] { CombatEventType.EnterAggressiveRange, CombatEventType.EnemyLost, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Engaging, new[] { CombatEventType.EnterAggressiveRange, CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.TargetLost, CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Attacking, new[] { CombatEventType.ReceivedDamage, CombatEventType.TargetLost,
				CombatEventType.ComradeHurt, CombatEventType.BombSpotted, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.EscapeArea, new[] { CombatEventType.ReceivedDamage, CombatEventType.TargetLost, CombatEventType.StatusEffectReceived, CombatEventType.Repulse });
			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Dazed, new[] { CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });
			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Repulse, new[] { CombatEventType.FleeOrderReceived });
			AddAcceptedEvents(CombatBehaviour.Aggressive, CombatState.Pounce, new[] { CombatEventType.EnemySpotted,
				CombatEventType.EnemyAcquired, CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt});
		}

		{
			// Same pattern as Aggressive but with no BombSpotted anywhere, and Engaging drops
			// EnterAggressiveRange, EnemySpotted and EnemyAcquired, so an engaging focused entity
			// ignores new sightings.
			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Idle, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.GotoPos, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.FollowPath, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived});

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Search, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Animation, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired, CombatEventType.TargetLost,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Aware, new[] { CombatEventType.EnterAggressiveRange, CombatEventType.EnemyLost, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Engaging, new[] { CombatEventType.ReceivedDamage, CombatEventType.TargetLost,
				CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Attacking, new[] { CombatEventType.ReceivedDamage, CombatEventType.TargetLost,
				CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.AttackOrderReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Dazed, new[] { CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });
			AddAcceptedEvents(CombatBehaviour.FocusedAggressive, CombatState.Repulse, new[] { CombatEventType.FleeOrderReceived });
		}

		{
			// Passive entities accept no AttackOrderReceived in any state, and only Idle,
			// FollowPath, Aware, Dazed and Repulse are registered for them.
			AddAcceptedEvents(CombatBehaviour.Passive, CombatState.Idle, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Passive, CombatState.FollowPath, new[] { CombatEventType.EnemySpotted, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived});

			AddAcceptedEvents(CombatBehaviour.Passive, CombatState.Aware, new[] { CombatEventType.EnemyLost, CombatEventType.EnemyAcquired,
				CombatEventType.ReceivedDamage, CombatEventType.ComradeHurt, CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived });

			AddAcceptedEvents(CombatBehaviour.Passive, CombatState.Dazed, new[] { CombatEventType.StatusEffectReceived, CombatEventType.Repulse, CombatEventType.FleeOrderReceived});
			AddAcceptedEvents(CombatBehaviour.Passive, CombatState.Repulse, new[] { CombatEventType.FleeOrderReceived });
		}

		combatStats.Reset();

		Mission currentMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;

		// Level launcher runs take the page from launcher data: a special start page above 0 wins,
		// otherwise the static s_debugPageIndex; normal runs take the mission's special start page
		// or page 1, so specialStartPage 4 sets both page fields to 4.
		if (MonoSingleton<App>.Instance.m_defaultState == "LevelLauncher")
		{
			m_isSpecialPage = MonoSingleton<App>.Instance.LevelLauncherData.m_specialStartPage > 0;
			m_startedPageNumber = m_currentPageNumber = m_isSpecialPage == true ? MonoSingleton<App>.Instance.LevelLauncherData.m_specialStartPage : s_debugPageIndex;
		}
		else
		{
			m_isSpecialPage = currentMission.MissionData.specialStartPage > 0;
			m_startedPageNumber = m_currentPageNumber = m_isSpecialPage == true ? currentMission.MissionData.specialStartPage : 1;
		}
		
		timeOfLastTouch = new DateTime(0);
		fastTouchesCounter = 0;
		checkForFastInput = true;

		GameTimer.OnPause += OnPause;

		// Unparented soldiers end up under one child of this object per alliance; the object
		// carries an NGUI UIPanel and sits on the Character layer.
		GameObject go = new GameObject("Alliances");
		UIPanel panel = go.AddComponent<UIPanel>();
		panel.gameObject.layer = LayerMask.NameToLayer("Character");

		for (int i = 0; i < (int)CombatAlliance.Count; ++i)
		{
			gameobjectOrganisers[i] = new GameObject("" + (CombatAlliance)i);
			gameobjectOrganisers[i].transform.parent = go.transform;
		}

		//Pre instantiate 30 range finders
		for (int i = 0; i < 30; ++i)
		{
			// InstantiateRangedObject already put the missile in the pool list; switching it off
			// leaves it free, since GetAvailableRangeObject hands out only entries whose Active is
			// false.
			MissileLogic newRangedObject = InstantiateRangedObject();
			newRangedObject.SetActive(false);
		}

		// Pre instantiate numbers as well.
		m_preInstantiatedPopNumberObjectContainer = new GameObject("PopNumberObjects");
		// Pooled pop numbers sit under this UIPanel object: 20 regular and 5 loot numbers are made
		// up front, and both pools grow when all are in use.
		m_preInstantiatedPopNumberObjectContainer.AddComponent<UIPanel>();
		GameObject newPopNumberObject = null;

		for (int i = 0; i < 20; ++i)
		{
			newPopNumberObject = Instantiate(popNumberPrefab) as GameObject;
			newPopNumberObject.SetActive(false);
			newPopNumberObject.transform.parent = m_preInstantiatedPopNumberObjectContainer.transform;
			m_preInstantiatedPopNumberObjects.Add(newPopNumberObject);
		}

		newPopNumberObject = null;

		for (int i = 0; i < 5; ++i)
		{
			newPopNumberObject = Instantiate(lootPopNumberPrefab) as GameObject;
			newPopNumberObject.SetActive(false);
			newPopNumberObject.transform.parent = m_preInstantiatedPopNumberObjectContainer.transform;
			m_preInstantiatedLootPopNumberObjects.Add(newPopNumberObject);
		}
	}

	/// <summary>
	/// Creates a missile from missilePrefab and records it in the pool list, so every missile made
	/// here can later be reused.
	/// </summary>
	private MissileLogic InstantiateRangedObject()
	{
		GameObject newRangedObject = (GameObject)Instantiate(missilePrefab);
		MissileLogic rangeLogic = newRangedObject.GetComponent<MissileLogic>();
		m_preInstantiatedRangeObjects.Add(rangeLogic);
		return rangeLogic;
	}

	/// <summary>
	/// One shared overlay material per pair of color and main texture, built with
	/// m_unitOverlayShader on first request: two units with the same texture tinted the same color
	/// get the same Material instance. OnDestroy destroys every material cached here.
	/// </summary>
	public Material GetOverlayMaterial(Material defaultMaterial, Color color)
	{
		if (!m_unitMaterials.ContainsKey(color))
		{
			m_unitMaterials.Add(color, new Hashtable());
		}

		Material overlayMaterial = null;
		Hashtable sameColorMaterials = m_unitMaterials[color] as Hashtable;
		if (!sameColorMaterials.ContainsKey(defaultMaterial.mainTexture))
		{
			overlayMaterial = new Material(m_unitOverlayShader);
			overlayMaterial.mainTexture = defaultMaterial.mainTexture;
			overlayMaterial.color = color;
			sameColorMaterials.Add(defaultMaterial.mainTexture, overlayMaterial);
		}
		else
		{
			overlayMaterial = sameColorMaterials[defaultMaterial.mainTexture] as Material;
		}

		return overlayMaterial;
	}

	/// <summary>
	/// Scans for the first pooled missile whose Active flag is off, switches it on and tracks it in
	/// m_activeMissiles; when all are busy a new one joins both the pool and the active list, so
	/// the pool never shrinks.
	/// </summary>
	public MissileLogic GetAvailableRangeObject()
	{
		for (int i = 0; i < m_preInstantiatedRangeObjects.Count; ++i)
		{
			if (m_preInstantiatedRangeObjects[i].Active)
				continue;

			m_preInstantiatedRangeObjects[i].SetActive(true);
			m_activeMissiles.Add(m_preInstantiatedRangeObjects[i]);

			return m_preInstantiatedRangeObjects[i];
		}

		MissileLogic newRangedObject = InstantiateRangedObject();
		m_activeMissiles.Add(newRangedObject);
		return newRangedObject;
	}

	public void RemoveActiveMissile(MissileLogic ml)
	{
		m_activeMissiles.Remove(ml);
	}

	/// <summary>
	/// Activates and returns the first inactive pop number; when all are active a fresh instance
	/// joins the pool, so later requests can reuse it once it is switched off again.
	/// </summary>
	public GameObject GetAvailablePopNumberObject()
	{
		for (int i = 0; i < m_preInstantiatedPopNumberObjects.Count; ++i)
		{
			if (m_preInstantiatedPopNumberObjects[i].activeSelf == false)
			{
				m_preInstantiatedPopNumberObjects[i].SetActive(true);
				return m_preInstantiatedPopNumberObjects[i];
			}
		}

		GameObject newPopNumberObject = null;
		newPopNumberObject = Instantiate(popNumberPrefab) as GameObject;
		m_preInstantiatedPopNumberObjects.Add(newPopNumberObject);

		return newPopNumberObject;
	}

	/// <summary>
	/// Same pooling as GetAvailablePopNumberObject, for the loot pop number prefab.
	/// </summary>
	public GameObject GetAvailableLootPopNumberObject()
	{
		for (int i = 0; i < m_preInstantiatedLootPopNumberObjects.Count; ++i)
		{
			if (m_preInstantiatedLootPopNumberObjects[i].activeSelf == false)
			{
				m_preInstantiatedLootPopNumberObjects[i].SetActive(true);
				return m_preInstantiatedLootPopNumberObjects[i];
			}
		}

		GameObject newPopNumberObject = null;
		newPopNumberObject = Instantiate(lootPopNumberPrefab) as GameObject;
		m_preInstantiatedLootPopNumberObjects.Add(newPopNumberObject);

		return newPopNumberObject;
	}

	/// <summary>
	/// Fills the static acceptance table; Hashtable.Add throws when the same state is registered
	/// twice for one behaviour, so each pair may appear once in Awake.
	/// </summary>
	private static void AddAcceptedEvents(CombatBehaviour behaviour, CombatState cState, CombatEventType[] cEvents)
	{
		acceptedEventPerState[(int)behaviour].Add(cState, cEvents);
	}

	/// <summary>
	/// Looks up the state's event array for the behaviour and scans it; false when the behaviour's
	/// table is missing, the state has no entry or the event is not listed. Aggressive in Dazed
	/// accepts StatusEffectReceived but not ReceivedDamage.
	/// </summary>
	public static bool AcceptEvent(CombatBehaviour behaviour, CombatState cState, CombatEventType cEventType)
	{
		// We can be called from inside OnDestroy
		if (acceptedEventPerState[(int)behaviour] == null)
			return false;

		CombatEventType[] eventsArray = (CombatEventType[])acceptedEventPerState[(int)behaviour][cState];

		if (eventsArray == null)
		{
			return false;
		}

		for (int i = 0; i < eventsArray.Length; i++)
		{
			if (cEventType == eventsArray[i])
			{
				return true;
			}
		}

		return false;
	}

	// Use this for initialization
	private void Start()
	{
		// Start runs after Awake, so the page chosen there is overridden below for intro,
		// Colosseum and non-quest missions; quest missions keep Awake's choice.
		m_globalVars.Clear();

		if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsIntroMission)
		{
			m_currentPageNumber = 0;
		}
		else if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MapLocationID == "Colosseum")
		{
			// Find out the page
			ColosseumWaveData colosseumWaveData = MonoSingleton<App>.Instance.GameDB.GetColosseumWaveData(MonoSingleton<App>.Instance.MissionManager.LastStartedMission.WaveId);
			// Colosseum missions take the page from the wave data of the mission's current WaveId.
			m_currentPageNumber = colosseumWaveData.page;
		}
		else if (!MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsQuestMission)
		{
			// Non-quest missions draw their page from the quest mission linked to their map
			// location.
			string mapLocID = MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MapLocationID;
			MissionData questData = MonoSingleton<App>.Instance.GameDB.GetQuestMission(MonoSingleton<App>.Instance.GameDB.GetMapLocation(mapLocID).questMissionId);

			// if it's chaos, we set a random page if it's not been set yet
			if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MissionStartPage == -1)
			{
				// A MissionStartPage of -1 means no page has been picked yet; the pick is stored
				// on the mission object, so later passes through Start for the same mission reuse
				// it.
				int page = 0;

				var pages = MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MissionData.GetAllowedPagesForDynamicMissions(mapLocID);
				if (pages != null)
				{
					// Integer Random.Range excludes its upper bound, so any entry of the allowed
					// list can be drawn.
					page = pages[UnityEngine.Random.Range(0, pages.Count)];
				}
				else
				{
					// Without an allowed list the page comes from the count of colon-separated
					// script names: with three names, Random.Range(1, 3) yields 1 or 2.
					page = UnityEngine.Random.Range(1, questData.ScriptName.Split(':').Length);
				}
				MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MissionStartPage = page;
			}

			// Launcher runs keep the page chosen in Awake even after a random page has been
			// stored.
			if (MonoSingleton<App>.Instance.m_defaultState != "LevelLauncher")
			{
				m_currentPageNumber = MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MissionStartPage;
			}
		}
	}


	/// <summary>
	/// actual start when menus are closed.
	/// </summary>
	public void StartState()
	{
		// While paused, the stage changes and the fade are skipped; the purchase panel and
		// OnMissionStarted still happen.
		if (MonoSingleton<App>.Instance.GameTimer.IsPaused == false)
		{
			// INITSTAGE must come first because it builds the page and its mission component,
			// which STAGEINTRO uses at once; the intro scene stays in INITSTAGE.
			CombatController.GetInstance().SetNextStage(BattleStage.INITSTAGE);

			if (IsIntroScene == false)
			{
				CombatController.GetInstance().SetNextStage(BattleStage.STAGEINTRO);
			}

			// start play
			MenuManager.Instance.FadeScreen(false, 1f, OnFadeOutIntroFinished);
		}

		MenuManager.Instance.PreAttachPanel(Instantiate(MonoSingleton<CombatLoader>.Instance.m_InAppPurchasePanel) as GameObject);

		if (OnMissionStarted != null) OnMissionStarted();
	}

	void OnFadeOutIntroFinished()
	{
	}

	void OnPause(bool pause)
	{

	}

	/// <summary>
	/// Stamps the resume time in PlayerPrefs, then pauses the game timer and opens the pause menu,
	/// but only when the timer is not paused, the camera allows manual control, the battle is in
	/// progress and no dialog box is open.
	/// </summary>
	void OnApplicationResumed()
	{
		PlayerPrefs.SetString("SESSION_DURATION", DateTime.Now.ToString());
		PlayerPrefs.Save();

		if ((MonoSingleton<App>.Instance != null) && (MonoSingleton<App>.Instance.GameTimer.IsPaused == true))
		{
			return;
		}

		if ((m_treeCamera != null) && (m_treeCamera.IsManualControlAllowed == false))
		{
			return;
		}

		if (IsGameInProgress() == false)
		{
			return;
		}

		if ((MenuManager.Instance != null) && (MenuManager.Instance.DialogBoxActive == true))
		{
			return;
		}

		if (MonoSingleton<App>.Instance != null)
		{
			MonoSingleton<App>.Instance.GameTimer.Pause(true);
			PauseOptionsMenuLauncher.TogglePauseMenu();
		}

	}

	/// <summary>
	/// Swaps the active page, attaches that page's mission script and frames the camera. The old
	/// page is kept in oldPage so the camera limits can span from the old page's start to the new
	/// page's end while the camera pans across.
	/// </summary>
	void SetupCurrentPage()
	{
		Mission lastMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
		
		CombatPage oldPage = m_currentPage;
		if (m_currentPage != null)
		{
			m_currentPage.Activate(false);
		}
		
		// Colosseum missions pick the page from the current wave's data rather than from
		// m_currentPageNumber.
		if (lastMission.IsColosseum)
		{
			ColosseumWaveData colosseumWaveData = MonoSingleton<App>.Instance.GameDB.GetColosseumWaveData(MonoSingleton<App>.Instance.MissionManager.LastStartedMission.WaveId);
			m_currentPage = CombatPage.pages[colosseumWaveData.page];
		}
		else
		{
			m_currentPage = CombatPage.pages[m_currentPageNumber];
		}
		
		m_currentPage.Activate(true);

		if (lastMission.IsQuestMission && IsIntroScene == false)
		{
			// A special start page uses specialStartPageScript until STAGEVICTORY clears
			// m_startedPageNumber to 0; after that the script follows the page number, so page 2
			// uses script index 1.
			string mission_script = (m_startedPageNumber != 0 && lastMission.MissionData.specialStartPage > 0) ? lastMission.MissionData.specialStartPageScript : lastMission.GetMissionScript()[m_currentPageNumber - 1];

			// Now activate new script.
			currentMission = gameObject.AddComponent(mission_script) as ScriptableMission;
		}
		else
		{
			// Non-quest missions and the intro scene use the first script on every page.
			currentMission = gameObject.AddComponent(lastMission.GetMissionScript()[0]) as ScriptableMission;
		}
	
		// The mission is set up now but left disabled until STAGEINTRO enables it, so Unity does
		// not call its Update during the page transition.
		currentMission.Setup(this, lastMission, m_currentPage);
		currentMission.enabled = false;

		// The camera may travel from the old page's start to the new page's end; on the first page
		// both limits come from the new page, and BATTLESTART narrows them to the current page.
		float initialLimitZ = ((oldPage != null) ? oldPage.LimitZBegin : m_currentPage.LimitZBegin);
		float finalLimitZ = m_currentPage.LimitZEnd;

		m_treeCamera.SetVerticalLimits(initialLimitZ, finalLimitZ, true);
				
		// Set initial camera position
		if (oldPage == null || lastMission.IsColosseum)
		{
			// On the first page and in the Colosseum the camera starts at the top of the page,
			// half a view below LimitZEnd so the view stays inside the limit.
			m_treeCamera.SetVertPosition(finalLimitZ - m_treeCamera.GetVerticalHalfSize());
		}
		else
		{
			if (currentMission.SetCameraPositionToTopAtStart())
			{
				m_treeCamera.SetVertPosition(finalLimitZ - m_treeCamera.GetVerticalHalfSize());
			}

			// Pan camera at the bottom if we never revealed that position in the next page.
			if (currentMission.ShouldPanCameraOnTransition())
			{
				// Pans over 2.5 seconds to the top of the new page.
				m_treeCamera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd - m_treeCamera.GetVerticalHalfSize()), false, true, 2.5f);
			}
		}

		// Create the playable area
		CreatePlayableArea();
	}

	/// <summary>
	/// One GameObject with a BoxCollider serves as the play area and is created on first use. It is
	/// first sized to the whole page so escape points land outside the page, then shrunk to the
	/// play area that NavigationHelper checks against.
	/// </summary>
	private void CreatePlayableArea()
	{
		//Mobile base areas
		GameObject areaObj = GameObject.Find(NavigationHelper.s_playAreaName);
		BoxCollider area;

		if (areaObj == null)
		{
			areaObj = new GameObject(NavigationHelper.s_playAreaName);
			area = areaObj.AddComponent<BoxCollider>();
		}
		else
		{
			area = areaObj.GetComponent<BoxCollider>();
		}

		areaObj.transform.localScale = new Vector3(1f, 1f, 1f);
		// Width 1024 and height 300 stay fixed; only the z size and centre follow the page.
		area.size = new Vector3(1024f, 300f, m_currentPage.SizeZ);
		areaObj.transform.position = new Vector3(0f, 0f, m_currentPage.CenterZ);

		FindEscapePoints();

		area.size = new Vector3(1024f, 300f, m_currentPage.PlayAreaSizeZ);
		areaObj.transform.position = new Vector3(0f, 0f, m_currentPage.PlayAreaCenterZ);

		NavigationHelper.PlayArea = areaObj.GetComponent<Collider>();
	}

	private void FindEscapePoints(float space)
	{
		m_escapePoints.Clear();

		// Looks the box up by the literal name PlayArea, so it sees the box CreatePlayableArea
		// just resized only when NavigationHelper.s_playAreaName has that value.
		BoxCollider playArea = GameObject.Find("PlayArea").GetComponent<BoxCollider>();
		Bounds playAreaBounds = playArea.bounds;

		float spaceX = space;
		float spaceZ = space;

		NavMeshHit pointHit = new NavMeshHit();
		// Walks the two z edges in x steps of space, probing 50 units beyond the low edge and 50
		// plus the page's HUD height beyond the high edge; a probe counts when
		// NavMesh.SamplePosition finds spawnable, walkable mesh within 5 units and outside the
		// box. A box from x -512 to 512 with space 100 gives 11 columns and up to 22 points.
		for (float x = playArea.bounds.min.x; x <= playArea.bounds.max.x; x += spaceX)
		{
			Vector3 left = new Vector3(x, NavigationHelper.navMeshHeight, playAreaBounds.min.z - 50);
			Vector3 right = new Vector3(x, NavigationHelper.navMeshHeight, playAreaBounds.max.z + 50f + m_currentPage.HUDHeight);

			if (NavMesh.SamplePosition(left, out pointHit, 5f, NavigationHelper.spawningAndWalkableMask) && !playAreaBounds.Contains(pointHit.position))
			{
				m_escapePoints.Add(pointHit.position);
			}

			if (NavMesh.SamplePosition(right, out pointHit, 5f, NavigationHelper.spawningAndWalkableMask) && !playAreaBounds.Contains(pointHit.position))
			{
				m_escapePoints.Add(pointHit.position);
			}
		}

		// Same probing along the two x edges, 50 units outside the box, for each z step.
		for (float z = playArea.bounds.min.z; z <= playArea.bounds.max.z; z += spaceZ)
		{
			Vector3 bottom = new Vector3(playAreaBounds.min.x - 50, NavigationHelper.navMeshHeight, z);
			Vector3 up = new Vector3(playAreaBounds.max.x + 50, NavigationHelper.navMeshHeight, z);

			if (NavMesh.SamplePosition(bottom, out pointHit, 5f, NavigationHelper.spawningAndWalkableMask) && !playAreaBounds.Contains(pointHit.position))
			{
				m_escapePoints.Add(pointHit.position);
			}

			if (NavMesh.SamplePosition(up, out pointHit, 5f, NavigationHelper.spawningAndWalkableMask) && !playAreaBounds.Contains(pointHit.position))
			{
				m_escapePoints.Add(pointHit.position);
			}
		}
	}

	/// <summary>
	/// Tries spacing 100, then 50, then 20, stopping at the first pass with at least 5 points; each
	/// pass clears the list, so the result is the last pass run, which may still hold fewer than 5.
	/// </summary>
	void FindEscapePoints()
	{
		m_escapePoints.Clear();

		float[] spacing = { 100, 50, 20 };

		for (int spacingLevel = 0; ((m_escapePoints.Count < 5) && (spacingLevel < spacing.Length)); spacingLevel++)
		{
			FindEscapePoints(spacing[spacingLevel]);
		}
	}

	/// <summary>
	/// HUD and loot events are hooked only while enabled; OnDisable removes the same four handlers,
	/// so the two lists must stay in step.
	/// </summary>
	private void OnEnable()
	{
		PlayerHUD.OnHeroClicked += OnHeroClicked;
		PlayerHUD.OnMultipleHeroesClicked += OnMultipleHeroesClicked;
		PlayerHUD.OnRetreat += TreeClicked;
		LootManager.OnLootDropped += OnLootDropped;
	}

	private void OnDisable()
	{
		PlayerHUD.OnHeroClicked -= OnHeroClicked;
		PlayerHUD.OnMultipleHeroesClicked -= OnMultipleHeroesClicked;
		PlayerHUD.OnRetreat -= TreeClicked;
		LootManager.OnLootDropped -= OnLootDropped;
	}

	/// <summary>
	/// Tears down per-scene state: clears the singleton, unhooks timer and app events, destroys the
	/// cached overlay materials and empties every entity list. CombatPage.NumPages is static, so it
	/// is reset here for the next scene.
	/// </summary>
	void OnDestroy()
	{
		s_Instance = null;
		GameTimer.OnPause -= OnPause;

		if (MonoSingleton<App>.Instance != null)
		{
			MonoSingleton<App>.Instance.OnApplicationResumed -= OnApplicationResumed;
		}

		foreach (var unitMaterialKey in m_unitMaterials.Keys)
		{
			Hashtable sameColorMaterials = m_unitMaterials[unitMaterialKey] as Hashtable;
			foreach (var matKey in sameColorMaterials.Keys)
			{
				Destroy(sameColorMaterials[matKey] as Material);
			}
		}

		m_currentPage = null;
		m_unitMaterials.Clear();

		for (int i = 0; i < (int)CombatEntityType.Count; i++)
		{
			characterLists[i].Clear();
		}

		for (int i = 0; i < (int)CombatAlliance.Count; i++)
		{
			enemiesLists[i].Clear();
		}

		for (int i = 0; i < (int)CombatAlliance.Count; i++)
		{
			alliesLists[i].Clear();
		}

		removeList.Clear();
		charactersToDelete.Clear();

		CombatEntity.ClearDependancies();

		CombatPage.NumPages = 0;
	}

	public void AddRegionEffectPrefabs(List<GameObject> effects)
	{
		effectsManager.AddRegionEffectPrefabs(effects);
	}

	public CombatEffect CreateEffect(string name, Vector3 pos, GameObject attachTo = null, bool behind = false, float scale = 1f)
	{
		return effectsManager.AddEffect(name, pos, attachTo, behind, scale);
	}

	public void DestroyEffectsAttachedTo(GameObject attached)
	{
		effectsManager.DestroyEffectsAttachedTo(attached);
	}
	
	public void DestroyEffect(CombatEffect effect)
	{
		effectsManager.DestroyEffect(effect);
	}

	/// <summary>
	/// Nearest escape point by straight-line distance; with no escape points escapePos stays equal
	/// to pos.
	/// </summary>
	public void FindClosestEscapePoint(Vector3 pos, out Vector3 escapePos)
	{
		escapePos = pos;
		bool validPosition = false;
		float minDist = float.MaxValue;
		float dist;
		foreach (Vector3 point in m_escapePoints)
		{
			dist = Vector3.Distance(point, pos);
			if (dist < minDist)
			{
				minDist = dist;
				escapePos = point;
				validPosition = true;
			}
		}
	}

	// Don't make enemies idle, if they can be touched or are in the extraction area
	public void ForceAllToIdle(List<CombatEntity> exceptionList)
	{
		// Every entity in the enemies list of CombatAlliance.None that is not in exceptionList is
		// forced into Idle with its sight switched off.
		List<CombatEntity> enemies = GetActiveEnemies(CombatAlliance.None);
		foreach (CombatEntity enemy in enemies)
		{
			if (exceptionList.Contains(enemy) == false)
			{
				enemy.ForceIdle();
				enemy.ActivateSight(false);
			}
		}
	}

	// Force those that are idle to switch to the start state so they can see the player
	public void ForceAllIdleToRestart(List<CombatEntity> exceptionList)
	{
		// Only entities in Idle or with no state restart: sight goes back on, states are cleared
		// and Idle starts as the default, so they begin watching again.
		List<CombatEntity> enemies = GetActiveEnemies(CombatAlliance.None);
		foreach (CombatEntity enemy in enemies)
		{
			if ((enemy.CurrentState == CombatState.Idle) || (enemy.CurrentState == CombatState.Invalid))
			{
				if (exceptionList.Contains(enemy) == false)
				{
					enemy.ActivateSight(true);
					enemy.ClearStates();
					enemy.StartDefaultState(CombatState.Idle);
				}
			}
		}
	}

	/// <summary>
	/// Every mobile, controllable ally flees to the first node of the named path on the current
	/// page, all sharing that exit point.
	/// </summary>
	public void ForceAllPlayerCharactersToRetreatToPath(string pathName)
	{
		CombatPath path = m_currentPage.GetPathByName(pathName);
		Vector3 exitPos = path.GetFirstNode(false).pos;

		List<CombatEntity> allies = GetActiveEntities(CombatAlliance.Ally);
		foreach (CombatEntity ally in allies)
		{
			if ((ally.IsMobile == true) && (ally.IsControllable == true))
			{
				ally.PushOnDefaultOrSwapState(CombatState.Fleeing, new CombatEvent(CombatEventType.Params, exitPos)); // we set the same end up for the full squad
			}
		}
	}

	public void ForceAllPlayerCharactersToRetreat(bool samePlace)
	{
		List<CombatEntity> characters = GetActiveEntities(CombatAlliance.Ally);
		ForceAllToRetreat(characters, samePlace);
	}

	public void ForceAllPlayerEnemiesToRetreat()
	{
		List<CombatEntity> enemies = GetActiveEnemies(CombatAlliance.Ally);
		ForceAllToRetreat(enemies, false);
	}

	public void ForceGroupToFlee(CombatGroup group, bool samePlace)
	{
		ForceAllToRetreat(group.GetMembers(), samePlace);
	}

	/// <summary>
	/// Per entity: an enabled entity that allows forced fleeing is disabled when immobile or a cart
	/// (destroyable, hideout and useable objects excepted) or else starts fleeing when not already
	/// fleeing or captured; a disabled or unwilling entity is removed only when it stands outside
	/// the play area. DisableForCombat only queues alliance-list removal, so the list being walked
	/// here does not change during the loop.
	/// </summary>
	public void ForceAllToRetreat(List<CombatEntity> list, bool samePlace)
	{
		bool foundSpace = false;
		Vector3 escapePos = new Vector3(0, 0, 0);

		foreach (CombatEntity character in list)
		{
			if (character.IsEnable == true && character.AllowForceFleeing == true)
			{
				if (character.IsMobile == false || character.EntityType == CombatEntityType.Cart)
				{
					if (character.EntityType != CombatEntityType.DestroyableObject && character.EntityType != CombatEntityType.Hideout && character.EntityType != CombatEntityType.UseableObject)
					{
						DisableForCombat(character);
					}
				}
				else if (character.IsFleeing == false && character.CurrentState != CombatState.Captured)
				{
					if (character.ActivePower != null)
					{
						character.ActivePower.Deactivate();
					}

					if (samePlace == true)
					{
						// We find an escape position only once
						if (foundSpace == false)
						{
							// With samePlace, the first fleeing entity's position picks one escape
							// point that the whole list then runs to.
							FindClosestEscapePoint(character.transform.position, out escapePos);
							foundSpace = true;
						}

						character.PushOnDefaultOrSwapState(CombatState.Fleeing, new CombatEvent(CombatEventType.Params, escapePos));	// we set the same end up for the full squad
					}
					else
					{
						// all characters take their own closest path
						character.PushOnDefaultOrSwapState(CombatState.Fleeing);
					}
				}
			}
			else if (NavigationHelper.IsPointInPlayArea(character.transform.position) == false)
			{
				DisableForCombat(character);
				RegisterForDelete(character);
			}
		}
	}

	/// <summary>
	/// Removes every entity of the two enemy alliances and the neutral third party at once, objects
	/// such as hideouts excepted: marked dead, disabled and queued for deletion. The three lists
	/// are merged first so one loop covers them.
	/// </summary>
	public void MakeEnemiesDissapear()
	{
		List<CombatEntity> others = new List<CombatEntity>();
		others.AddRange(alliesLists[(int)CombatAlliance.Enemy_Type1]);
		others.AddRange(alliesLists[(int)CombatAlliance.Enemy_Type2]);
		others.AddRange(alliesLists[(int)CombatAlliance.ThirdParty_Neutral]);// Animals

		foreach (CombatEntity enemy in others)
		{
			if (enemy.EntityType != CombatEntityType.DestroyableObject && enemy.EntityType != CombatEntityType.UseableObject  && enemy.EntityType != CombatEntityType.Hideout)
			{
				enemy.IsAlive = false;
				DisableForCombat(enemy);
				RegisterForDelete(enemy);
			}
		}
	}

	// We make invisible everyone not spawned in the provided page
	private void MakeNonPlayerDissapearExceptPage(int combatPageIndex)
	{
		// Used when a page begins: non-player entities spawned on another page vanish with an
		// effect, unless their group is already out of action.
		List<CombatEntity> enemies = enemiesLists[(int)CombatAlliance.None];

		foreach (CombatEntity enemy in enemies)
		{
			if (enemy.IsPlayerControllable == false && enemy.SpawnedCombatPageIndex != combatPageIndex && enemy.CombatGroup.RemovedFromAction == false)
			{
				CreateEffect("Vanishing_02", enemy.transform.position, null, false, 1f);
				enemy.IsAlive = false;
				DisableForCombat(enemy);
				RegisterForDelete(enemy);
			}
		}
	}
	
	private void DestroyAllRemainingMissiles()
	{
		// FindObjectsOfType finds only active objects, so switched-off pool missiles are skipped;
		// the active ones are recycled.
		MissileLogic[] ranges = FindObjectsOfType(typeof(MissileLogic)) as MissileLogic[];
		foreach (MissileLogic range in ranges)
		{
			if (range.Active)
			{
				range.Recycle();
			}
		}
	}

	public BattleStage GetBattleStage()
	{
		return battleStage;
	}

	public void PlayerDiscovered()
	{

	}

	public void UpdateStat(CombatStatType stat, int inc)
	{
		combatStats.UpdateStat(stat, inc);
	}

	/// <summary>
	/// Reverses DisableForCombat: the entity rejoins its type list, its alliance list and the
	/// enemies lists of every other alliance. Unlike SoldierReady, the entity's own slot is skipped
	/// even when its alliance index is 0.
	/// </summary>
	public void ReenableCharacter(CombatEntity entity)
	{
		// Enable the charater and let it run its idle
		entity.SetEnableFlag();
		characterLists[(int)entity.EntityType].Add(entity);

		CombatAlliance us = entity.Alliance;
		alliesLists[(int)us].Add(entity);

		for (int i = 0; i < (int)CombatAlliance.Count; ++i)
		{
			if (i != (int)entity.Alliance)
				enemiesLists[i].Add(entity);
		}

		entity.ReenableForCombat();
	}

	/// <summary>
	/// Same re-registration as ReenableCharacter, then revives with the heal effect; each revive
	/// raises m_revivedRaidersCount and so the price of later revives.
	/// </summary>
	public void ReviveCharacter(CombatEntity entity)
	{
		// Enable the charater and let it run its idle
		entity.SetEnableFlag();
		characterLists[(int)entity.EntityType].Add(entity);

		CombatAlliance us = entity.Alliance;
		alliesLists[(int)us].Add(entity);

		for (int i = 0; i < (int)CombatAlliance.Count; ++i)
		{
			if (i != (int)entity.Alliance)
				enemiesLists[i].Add(entity);
		}

		entity.Revive();
		entity.CreateParticleOnCharacter("HurryHealCombat"); // add the fx only when the revive button has been pressed
		entity.WaitingForRevival = false;
		m_revivedRaidersCount++;
	}

	/// <summary>
	/// Repeats the first steps of DisableForCombat (type list now, alliance lists in LateUpdate)
	/// without its group, mission and event notifications, then leaves the entity waiting for its
	/// leader.
	/// </summary>
	public void DisableCharacterAndWaitForLeader(CombatEntity dead)
	{
		dead.SetDisabledFlag();
		characterLists[(int)dead.EntityType].Remove(dead);
		if (removeList.Contains(dead))
		{
		}
		else
		{
			removeList.Add(dead);
		}

		dead.DisableAndWaitForLeader();
	}

	/// <summary>
	/// A knock-out restarts the shared revive countdown from the rules' ReviveTimer. The entity
	/// leaves the type list at once and the alliance lists in LateUpdate, and if it was the hero
	/// selected in the HUD, the first hero still enabled for combat is selected instead.
	/// </summary>
	public void KnockOutCharacter(CombatEntity dead)
	{
		m_reviveRaidersTimer = MonoSingleton<App>.Instance.GameDB.Combat.Rules.ReviveTimer;

		dead.SetDisabledFlag();
		characterLists[(int)dead.EntityType].Remove(dead);

		if (removeList.Contains(dead))
		{
		}
		else
		{
			removeList.Add(dead);
		}

		DestroyEffectsAttachedTo(dead.gameObject);
		dead.KnockOut();

		if (dead.IsHero)
		{
			// if it was the selected dude, we select the first available in the squad
			if (PlayerHUD.Instance.IsHeroSelected(dead) == true)
			{
				GetInstance().SelectFirstAvailableHero();
			}
		}

		if (OnRaiderKnockedOut != null)
		{
			OnRaiderKnockedOut(dead);
		}
	}

	/// <summary>
	/// The explosion runs while the entity is still registered; DisableForCombat then removes it
	/// and fires the group-destroyed notifications before stats, XP and loot are handed out.
	/// </summary>
	public void CharacterDying(CombatEntity dead)
	{
		if (dead.IsExplosive)
		{
			dead.Explode();
		}

		DisableForCombat(dead);

		if (dead.ActivePower != null)
		{
			dead.ActivePower.Deactivate();
		}

		// Player-killable deaths add a kill (animal kills counted apart), give XP unless
		// s_debugDisableXP is set, drop loot and may make the group flee.
		if (dead.IsPlayerKillableUnit)
		{
			combatStats.UpdateStat(dead.IsAnimal ? CombatStatType.ANIMALKILLS : CombatStatType.KILLS, 1);

			if (!s_debugDisableXP)
				DispatchXP(dead, false);

			lootManager.DropLoot(dead);

			// Make the group flee someplace else if they are down to 5
			CombatGroup group = dead.CombatGroup;
			if (group != null && group.GetNumberAlive() > 0)
			{
				EnemyGroupData desc = group.GetDesc();
				// fleeAfterPercentageDead is the share of dead members that sets off fleeing: with
				// 40, the group flees once fewer than 60 percent are alive. A group with no
				// description flees only when its leader is the one dying.
				if (desc != null && group.PercentLeftAlive < (100 - desc.fleeAfterPercentageDead))
				{
					group.SetFleeState(true);
				}
				else if (desc == null && group.GetLeader() == dead)
				{
					// We force the leader to flee
					group.SetFleeState(false);
				}
			}
		}
		else if (dead.IsNeutralObject)
		{
			lootManager.DropLoot(dead);
		}

		// A dying player entity gets its equipment back when dying destroys it, and a dying hero
		// is unselected while its group flees.
		if (dead.IsPlayerControllable)
		{
			// The character is unequipped, so we reequip it
			if (dead.DestroyEquipmentOnDie)
			{
				dead.CurrentData.Reequip();
			}

			// Unselect changes changes HUD so it does not need a wait
			if (dead.IsHero == true)
			{
				UnselectAndMakeGroupFlee(dead);
			}
		}

		if (dead.IsPlayerControllable && dead.DestroyEquipmentOnDie)
		{
			dead.DropWeaponFx();
		}
	}

	/// <summary>
	/// Unselects the hero in the HUD and in selectedGroups, then sends every controllable member of
	/// its group into Fleeing.
	/// </summary>
	public void UnselectAndMakeGroupFlee(CombatEntity dead)
	{
		UnSelectHero(dead);

		foreach (CombatEntity member in dead.CombatGroup.GetMembers())
		{
			if (member.IsControllable == true)
			{
				member.PushOnDefaultOrSwapState(CombatState.Fleeing);
			}
		}
	}

	// If include Injured is true, we give XP also to the raiders in the fearful state
	private void DispatchXP(int xp, bool includeInjuredRaiders)
	{
		// Splits a mission bonus among the members currently fighting across all player groups and
		// does nothing when none are. xp / groups is integer division, so 100 XP over 3 fighters
		// gives 33 each. Each member of the groups gets the share, a level-up shows its effect for
		// 3.5 seconds, and with includeInjuredRaiders the group's removed characters receive it
		// too.
		int groups = 0;
		foreach (CombatGroup group in playerGroups)
		{
			if (group != null)
			{
				groups += group.GetNumberFighting();
			}
		}

		if (groups == 0)
		{
			return;
		}

		float xpPerHero = Mathf.RoundToInt(xp / groups);

		foreach (CombatGroup group in playerGroups)
		{
			if (group != null)
			{
				foreach (CombatEntity character in group.GetMembers())
				{
					if (character.TreeCharacter.AddXP(xpPerHero, character.IsControllable) == true)
					{
						GameObject prefab = effectsManager.m_characterLevelUpFX;
						if (null != prefab && character != null)
						{
							GameObject instance = Instantiate(prefab, character.transform.position, character.transform.rotation) as GameObject;
							instance.transform.parent = character.transform;
							Destroy(instance, 3.5f);
						}
					}
				}

				if(includeInjuredRaiders == true)
				{
					List<Character> players = group.GetRemovedCharacters();
					for(int i=0; i<players.Count; i++)
						players[i].AddXP(xpPerHero, false);
				}
			}
		}
	}

	/// <summary>
	/// XP for a kill: nothing is given when the killer is set and not player controllable. The dead
	/// unit's ExperienceYield is split among living members of all player groups, so 90 over 3
	/// living members gives 30 each, and the full yield is added to XPGAINED.
	/// </summary>
	private void DispatchXP(CombatEntity dead, bool includeInjuredRaiders)
	{
		// Only from player man kills.
		CharacterCurrentData data = dead.CurrentData;
		if(dead.KilledBy != null && dead.KilledBy.IsPlayerControllable == false)
		{
			return;
		}

		float xpYield = data.ExperienceYield;
		int groups = 0;

		foreach (CombatGroup group in playerGroups)
		{
			if (group != null)
			{
				groups += group.GetNumberAlive();
			}
		}

		if (groups == 0)
		{
			return;
		}

		float xpPerHero = xpYield / groups;

		foreach (CombatGroup group in playerGroups)
		{
			if (group != null)
			{
				foreach (CombatEntity character in group.GetMembers())
				{
					if (character.IsAlive == true)
					{
						// XP debug
						if(OptionsCheats.inCombatDebugEnabled == true)
						{
							character.Debug_ShowXpGain((int)xpPerHero);
						}

						if(character.TreeCharacter.AddXP(xpPerHero, true) == true)
						{
							GameObject prefab = effectsManager.m_characterLevelUpFX;
							if (null != prefab)
							{
								GameObject instance = Instantiate(prefab, character.transform.position, character.transform.rotation) as GameObject;
								instance.transform.parent = character.transform;
								Destroy(instance, 3.5f);
							}
						}
					}
					
					if(includeInjuredRaiders == true)
					{
						List<Character> players = group.GetRemovedCharacters();
						for(int i=0; i<players.Count; i++)
							players[i].AddXP(xpPerHero, false);
					}
				}
			}
		}

		combatStats.UpdateStat(CombatStatType.XPGAINED, (int)xpYield);
	}

	/// <summary>
	/// Forwards the event to the running mission script, if one is attached.
	/// </summary>
	public void ReachedFinalWaypoint(CombatEntity entity)
	{
		if(currentMission != null)
		{
			currentMission.OnFinalWaypointReached(entity);
		}
	}

	/// <summary>
	/// Linear search of one type list by character ID, returning the first match or null; disabled
	/// entities have already left these lists.
	/// </summary>
	public CombatEntity GetEntity(string charID, CombatEntityType type)
	{
		foreach (CombatEntity entity in characterLists[(int)type])
		{
			if(entity.CurrentData.CharId == charID)
			{
				return entity;
			}
		}

		return null;
	}

	/// <summary>
	/// Read-only view over the live list, so it reflects later additions and removals.
	/// </summary>
	public ReadOnlyCollection<CombatEntity> GetEntites(CombatEntityType type)
	{
		return characterLists[(int)type].AsReadOnly();
	}

	/// <summary>
	/// Returns the controller's own list for that alliance, not a copy, so callers see the removals
	/// LateUpdate applies.
	/// </summary>
	public List<CombatEntity> GetActiveEntities(CombatAlliance ourAlliance)
	{
		return alliesLists[(int)ourAlliance];
	}

	/// <summary>
	/// Compares squared distances to avoid square roots: minimum 2 and maximum 5 accept squared
	/// distances from 4 to 25 inclusive. One match is picked uniformly at random, or null when none
	/// qualify.
	/// </summary>
	public CombatEntity FindRandomEnemy(CombatEntity entity, float minDistance, float maxDistance)
	{
		List<CombatEntity> acceptableFriends = new List<CombatEntity>();

		float minDistSqr = minDistance * minDistance;
		float maxDistSqr = maxDistance * maxDistance;

		for (int i = 0; i < enemiesLists[(int)entity.Alliance].Count; ++i)
		{
			float distance = CombatEntity.GetSqrDistanceBetween(entity.transform.position, enemiesLists[(int)entity.Alliance][i].transform.position);
			if (distance >= minDistSqr && distance <= maxDistSqr)
			{
				acceptableFriends.Add(enemiesLists[(int)entity.Alliance][i]);
			}
		}

		if (acceptableFriends.Count > 0)
		{
			return acceptableFriends[UnityEngine.Random.Range(0, acceptableFriends.Count)];
		}

		return null;
	}

	/// <summary>
	/// Returns the live list of entities hostile to ourAlliance, not a copy.
	/// </summary>
	public List<CombatEntity> GetActiveEnemies(CombatAlliance ourAlliance)
	{
		return enemiesLists[(int)ourAlliance];
	}

	/// <summary>
	/// NGUI delivers presses, clicks and drags here because Update sets this object as
	/// UICamera.fallThrough; all three are ignored while InputEnabled is false.
	/// </summary>
	public void OnPress(bool down)
	{
		if (InputEnabled)
		{
			m_treeCamera.OnPress(down);
		}
	}

	public void OnClick()
	{
		if (InputEnabled)
		{
			// The tap's screen position is projected onto the ground before it is handled as a
			// world click.
			Vector3 worldPos = NavigationHelper.getGroundPointFromScreen(UICamera.lastTouchPosition);

			ProcessClickInWorld(worldPos);
		}
	}

	public void OnDrag(Vector2 delta)
	{
		if (InputEnabled)
		{
			m_treeCamera.OnDrag(delta);
		}
	}

	/// <summary>
	/// HUD retreat button: entering RETREAT makes the allies flee, and UpdateStage turns it into a
	/// defeat after 3 seconds.
	/// </summary>
	public void TreeClicked()
	{
		// Back to the tree!
		SetNextStage(BattleStage.RETREAT);
	}

	/// <summary>
	/// One-level stage stack: the current stage is remembered and the new one entered through
	/// SetNextStage. PopStage runs the current stage's exit work and restores the remembered stage
	/// directly, without rerunning its entry work or resetting stageTimer.
	/// </summary>
	public void PushStage(BattleStage stage)
	{
		lastStage = battleStage;
		SetNextStage(stage);
	}

	public void PopStage()
	{
		ExitStage(battleStage);
		battleStage = lastStage;
		lastStage = BattleStage.NONE;
	}

	/// <summary>
	/// Only heroes count as selected, and only through their group being in selectedGroups.
	/// </summary>
	public bool IsSelected(CombatEntity entity)
	{
		return entity.IsHero && entity.CombatGroup != null && selectedGroups.Contains(entity.CombatGroup) == true;
	}

	private void DeSelectAllHeros()
	{
		selectedGroups.Clear();
		PlayerHUD.Instance.SelectHero(null);
	}

	public void UnSelectHero(CombatEntity leader)
	{
		PlayerHUD.Instance.UnselectHero(leader);
		leader.CombatGroup.SetShadowStatus(false);
		selectedGroups.Remove(leader.CombatGroup);
	}

	/// <summary>
	/// Replaces the selection: shadows of previously selected groups and of their targets return to
	/// normal, then each character is selected in the HUD and, when it leads a player group, that
	/// group is selected, shows its health bar and marks its members' targets as TARGETED. A
	/// character leading no group is selected in the HUD only.
	/// </summary>
	private void SelectCharacters(List<CombatEntity> characters)
	{
		if (selectedGroups.Count > 0)
		{
			foreach (CombatGroup group in selectedGroups)
			{
				group.SetShadowStatus(false);
				List<CombatEntity> groupMembers = group.GetMembers();
				for (int i = 0; i < groupMembers.Count; i++)
				{
					if (groupMembers[i].CurrentTarget != null)
					{
						groupMembers[i].CurrentTarget.Controller.SetShadowStatus(ShadowStatus.NORMAL);
					}
				}
			}
		}

		selectedGroups.Clear();
		foreach (CombatEntity character in characters)
		{
			PlayerHUD.Instance.SelectHero(character);

			foreach (CombatGroup group in playerGroups)
			{
				if (group.GetLeader() == character)
				{
					selectedGroups.Add(group);
					group.ShowHealthBar(3);
					group.SetShadowStatus(true);

					List<CombatEntity> groupMembers = group.GetMembers();
					for (int i = 0; i < groupMembers.Count; i++)
					{
						if (groupMembers[i].CurrentTarget != null)
						{
							groupMembers[i].CurrentTarget.Controller.SetShadowStatus(ShadowStatus.TARGETED);
						}
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Collects the leaders that are alive with health above zero and selects them together.
	/// </summary>
	public void SelectAllHeroes()
	{
		List<CombatEntity> allHeroes = new List<CombatEntity>();

		foreach (CombatGroup group in playerGroups)
		{
			CombatEntity heroEnt = group.GetLeader();

			if (heroEnt != null && heroEnt.IsAlive && heroEnt.CurrentData.NormalisedHealth > 0)
			{
				allHeroes.Add(heroEnt);
			}
		}

		SelectCharacters(allHeroes);
	}
	
	/// <summary>
	/// Single-hero form of SelectCharacters using the HUD's exclusive selection; when obj leads no
	/// player group, selectedGroups is left empty.
	/// </summary>
	public void SelectCharacterExclusive(CombatEntity obj)
	{
		if (selectedGroups.Count > 0)
		{
			foreach (CombatGroup group in selectedGroups)
			{
				group.SetShadowStatus(false);
				List<CombatEntity> groupMembers = group.GetMembers();
				for (int i = 0; i < groupMembers.Count; i++)
				{
					if (groupMembers[i].CurrentTarget != null)
					{
						groupMembers[i].CurrentTarget.Controller.SetShadowStatus(ShadowStatus.NORMAL);
					}
				}
			}
		}

		selectedGroups.Clear();
		PlayerHUD.Instance.SelectHeroExclusive(obj);

		foreach (CombatGroup group in playerGroups)
		{
			if (group.GetLeader() == obj)
			{
				selectedGroups.Add(group);
				group.ShowHealthBar(3);
				group.SetShadowStatus(true);

				List<CombatEntity> groupMembers = group.GetMembers();
				for (int i = 0; i < groupMembers.Count; i++)
				{
					if (groupMembers[i].CurrentTarget != null)
					{
						groupMembers[i].CurrentTarget.Controller.SetShadowStatus(ShadowStatus.TARGETED);
					}
				}

				break;
			}
		}
	}

	private GameObject GetSkeletonPrefab(CharacterData cdata)
	{
		return CombatSkeletonDB.Instance.GetSkeletonData(cdata.skeletonPrefab).skeleton;
	}

	/// <summary>
	/// Builds a combat entity for a roster character: instantiates its skeleton at the origin
	/// rotated 90 degrees about x, enables its parts, applies customisation and links the character
	/// data. It joins the group before Initialise runs; its position is set afterwards, for example
	/// by PlacePlayerGroupOnPath.
	/// </summary>
	public CombatEntity CreateSoldierFromCharacter(CombatGroup combatGroup, Character friendlyChar, int heroIndex)
	{
		Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
		GameObject skeletonToInstantiate = GetSkeletonPrefab(friendlyChar.CharacterData.Data);
		GameObject _go = (GameObject)Instantiate(skeletonToInstantiate, pos, Quaternion.Euler(90, 0, 0));

		_go.name = friendlyChar.DisplayName;

		CombatEntity entComp = _go.GetComponent<CombatEntity>();
		entComp.enabled = true;

		CombatSceneObject sceneObj = _go.GetComponentInChildren<CombatSceneObject>();
		sceneObj.enabled = true;

		BoxCollider box = _go.GetComponent<BoxCollider>();
		box.enabled = true;
		box.size = new Vector3(1.0f, 1.0f, 1.0f);

		//Apply customisation
		OscarCharacterController occ = _go.GetComponent<OscarCharacterController>();
		occ.SetCustomisation(friendlyChar.CharacterData.Customisation);
		occ.SetSkeletonName(friendlyChar.CharacterData.Data.skeletonPrefab);
		occ.animationBaseName = friendlyChar.CharacterData.AnimationBase();

		entComp.TreeCharacter = friendlyChar;
		entComp.IsHero = friendlyChar.IsHero();
		entComp.HeroIndex = heroIndex;
		entComp.EntityType = friendlyChar.CharacterData.Data.entityType;
		entComp.Alliance = friendlyChar.CharacterData.Data.defaultAlliance;
		entComp.Behaviour = CombatBehaviour.Controllable; // for the momment we dont have a hero behaviour = idle.

		entComp.CurrentData = friendlyChar.CharacterData;

		if (combatGroup != null)
		{
			combatGroup.Add(entComp);
		}

		occ.Initialise(true);

		return entComp;
	}

	/// <summary>
	/// Disables and queues every member for deletion, then removes the group; groups after it shift
	/// down one index, so hero indexes above groupIndex no longer line up with their old groups.
	/// </summary>
	public void DestroyPlayerGroup(int groupIndex)
	{
		for (int i = 0; i < playerGroups[groupIndex].GetMembers().Count; ++i)
		{
			CombatEntity dieEnt = playerGroups[groupIndex].GetMembers()[i];
			DisableForCombat(dieEnt);
			RegisterForDelete(dieEnt);
		}

		playerGroups.RemoveAt(groupIndex);
	}

	/// <summary>
	/// Creates a one-hero group inserted at heroIndex, which shifts existing groups at or above
	/// that index, and adds a HUD button for the hero.
	/// </summary>
	public CombatEntity CreateHero(string heroName, int heroIndex, bool temporaryHero)
	{
		Character pawn = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(heroName);
		playerGroups.Insert(heroIndex, new CombatGroup(null, 1, cInvalidSpawnerID));

		CombatEntity hero = CreateSoldierFromCharacter(playerGroups[heroIndex], pawn, heroIndex);

		// temporary hero: equip with simple weapons.
		if(temporaryHero)
		{
			// A temporary hero gets fresh current data with the same identity, customisation and
			// level and a stats modifier of 1.0, keeping only the primary and secondary equipment
			// of its own data.
			CharacterCurrentData oldData = hero.CurrentData;
			hero.CurrentData = new CharacterCurrentData(heroName, hero.CurrentData.FirstNameId, hero.CurrentData.LastNameId,
			    hero.CurrentData.Data, hero.CurrentData.Customisation, hero.CurrentData.Level, 1.0f);

			hero.CurrentData.SetPrimaryEquipment(oldData.GetPrimaryEquipment());
			hero.CurrentData.SetSecondaryEquipment(oldData.GetSecondaryEquipment());
		}

		pawn.EnterCombat();

		PlayerHUD.Instance.CreateHeroButton(pawn.CharacterData.Data.portrait, heroIndex, hero);

		return hero;
	}

	/// <summary>
	/// Builds the squad at heroIndex from the army, or returns false with nothing changed when the
	/// army has no squad there. Each member joins the new group and enters combat, and heroes get a
	/// HUD button.
	/// </summary>
	public bool CreatePlayerGroup(int heroIndex)
	{
		//Abort if we dont have a squad
		if (heroIndex >= MonoSingleton<App>.Instance.ArmyManager.Army.GetNumSquads())
		{
			return false;
		}

		List<Character> friendlyGroupList = MonoSingleton<App>.Instance.ArmyManager.Army.GetSquad(heroIndex);
		playerGroups.Insert(heroIndex, new CombatGroup(null, 1, cInvalidSpawnerID));

		foreach (Character friendlyChar in friendlyGroupList)
		{
			CombatEntity ent = CreateSoldierFromCharacter(playerGroups[heroIndex], friendlyChar, heroIndex);
		   	if (friendlyChar.IsHero() )
		   	{
		   		PlayerHUD.Instance.CreateHeroButton(friendlyChar.CharacterData.Data.portrait, heroIndex, ent);
		   	}

			ent.name = friendlyChar.DisplayName;
			friendlyChar.EnterCombat();
		}

		return true;
	}

	/// <summary>
	/// Registers a ready entity: parents it under its alliance's organiser when it has no parent,
	/// then adds it to its type list, its alliance list and the enemies lists.
	/// </summary>
	public void SoldierReady(CombatEntity soldier, CombatEntityType side)
	{
		if (soldier.transform.parent == null)
		{
			soldier.transform.parent = gameobjectOrganisers[(int)soldier.Alliance].transform;
		}

		characterLists[(int)side].Add(soldier);

		CombatAlliance us = soldier.Alliance;
		alliesLists[(int)us].Add(soldier);

		for (int i = 0; i < (int)CombatAlliance.Count; ++i)
		{
			// Enemies-list slot 0 receives every soldier, including one whose own alliance is 0;
			// every other slot skips the soldier's own alliance.
			if (i == (int)us && (int)us != 0)
				continue;

			enemiesLists[i].Add(soldier);
		}
	}

	/// <summary>
	/// Puts the group's living members at the path start: the hero on the first node, the others on
	/// points around it found without the play-area check, each keeping its offset from the start
	/// with y flattened. Navmesh agents are turned off before the teleport, then navigation, an
	/// Idle default and FollowPath are set.
	/// </summary>
	public void PlacePlayerGroupOnPath(int heroIndex, CombatPath path)
	{
		// One point per living follower: 4 living members need 3 points around the hero.
		int numSpots = playerGroups[heroIndex].GetNumberAlive() - 1;

		Vector3 entityStartPoint = path.GetFirstNode(false).pos;
		List<Vector3> spots = FindPointsAroundSpot(entityStartPoint, numSpots, NavigationHelper.spawningAndWalkableMask, (int)playerGroups[heroIndex].GetLeader().CurrentData.Data.collisionRadius, false);
		int posCounter = 0;

		foreach (CombatEntity entity in playerGroups[heroIndex].GetMembers())
		{
			if (entity.IsAlive)
			{
				entity.MovementController.EnableNavMeshAgent(false);

				if (entity.IsHero)
				{
					entity.transform.position = path.GetFirstNode(false).pos;
				}
				else
				{
					Vector3 deploymentOffset = spots[posCounter] - entityStartPoint;
					entity.DeploymentOffset = new Vector3(deploymentOffset.x, 0, deploymentOffset.z);

					entity.transform.position = spots[posCounter];

					posCounter++;
				}

				entity.SetupNavigation(path, false);

				if (entity.DefaultState != CombatState.Invalid)
				{
					entity.ClearStates();
				}

				entity.StartDefaultState(CombatState.Idle);
				entity.PushOnDefaultOrSwapState(CombatState.FollowPath);
			}
		}

		// Counts the group on the path; DisableForCombat takes it off again when a group's last
		// member goes.
		path.IncrementNumberOfGroupsOnPath();
	}

	/// <summary>
	/// Selects the leader of group 0 whatever its state; SelectFirstAvailableHero skips leaders not
	/// enabled for combat.
	/// </summary>
	public void SelectFirstHero()
	{
		SelectCharacterExclusive(playerGroups[0].GetLeader());
	}

	public void SelectFirstAvailableHero()
	{
		for (int i = 0; i < playerGroups.Count; ++i)
		{
			CombatEntity heroEnt = playerGroups[i].GetLeader();

			if (CombatEntity.IsEnableForCombat(heroEnt))
			{
				SelectCharacterExclusive(heroEnt);
				break;
			}
		}
	}

	/// <summary>
	/// Finds what a tap hits: an entity within its own collision radius of the tap is returned at
	/// once, otherwise the nearest tappable one within range, or null. The leader of the only
	/// selected group is skipped. Range 3 gives a squared limit of 9, and an entity with collision
	/// radius 1 at squared distance 0.5 is returned immediately.
	/// </summary>
	private CombatEntity FindClosestTappableEntity(Vector3 pos, float range)
	{
		float maxDist = range * range;
		CombatEntity closest = null;
		float closestDist = maxDist;

		float dist = 0f;

		for (int i = 0; i < characterLists.Length; ++i)
		{
			for (int j = 0; j < characterLists[i].Count; ++j)
			{
				CombatEntity entity = characterLists[i][j];
				if (entity.IsTappable == true)
				{
					if (selectedGroups.Count == 0 || selectedGroups.Count > 1 ||
					    (selectedGroups.Count == 1 && selectedGroups.Find(x => x.GetLeader() == entity) == null))
					{
						dist = CombatEntity.GetSqrDistanceBetween(pos, entity.transform.position);
						if (dist <= entity.CurrentData.Data.collisionRadius * entity.CurrentData.Data.collisionRadius)
						{
							// we have found the enemy we are tapping.
							return entity;
						}

						if (dist < maxDist && dist <= closestDist)
						{
							// we store this as a candidate of closest target tappable.
							closestDist = dist;
							closest = entity;
						}
					}
				}
			}
		}

		return closest;

	}

	/// <summary>
	/// Null when the slot holds no group or the group has no leader; heroIndex itself has to be
	/// within playerGroups.
	/// </summary>
	public CombatEntity GetHero(int heroIndex)
	{
		if (playerGroups[heroIndex] != null && playerGroups[heroIndex].GetLeader() != null)
		{
			return playerGroups[heroIndex].GetLeader();
		}

		return null;
	}

	/// <summary>
	/// Matches leaders' character IDs without regard to case by lowering both sides.
	/// </summary>
	public CombatEntity GetHero(string charID)
	{
		foreach (CombatGroup g in playerGroups)
		{
			var entity = g.GetLeader();

			if (entity.CurrentData.CharId.ToLower() == charID.ToLower())
			{
				return entity;
			}
		}
		return null;
	}

	public int PlayerGroupCount()
	{
		return playerGroups.Count;
	}

	public List<CombatGroup> GetPlayerGroups()
	{
		return playerGroups;
	}

	/// <summary>
	/// Null for an index past the end of playerGroups.
	/// </summary>
	public CombatGroup GetPlayerGroup(int index)
	{
		if (playerGroups.Count > index)
		{
			return playerGroups[index];
		}
		return null;
	}

	/// <summary>
	/// Index of the group with the lowest normalised total health; ties keep the first, and an
	/// empty list yields 0.
	/// </summary>
	public int GetPlayerGroupWithLeastHealth()
	{
		int lowestHealthIndex = 0;
		float lowestHealthPercentage = float.MaxValue;
		float tempHealthPercentage = 0f;

		for (int i = 0; i < playerGroups.Count; i++)
		{
			tempHealthPercentage = playerGroups[i].GetGroupTotalHealthNormalised();
			if (lowestHealthPercentage > tempHealthPercentage)
			{
				lowestHealthPercentage = tempHealthPercentage;
				lowestHealthIndex = i;
			}
		}

		return lowestHealthIndex;
	}

	/// <summary>
	/// Averages normalised health of heroes and of other members in groups whose leader is alive,
	/// then compares each average with rule thresholds given in percent, so 30 becomes 0.3. With no
	/// non-hero members the unit average is 0/0, a NaN whose comparison is false, so only the hero
	/// test decides.
	/// </summary>
	public bool ShouldWarnToRetreat()
	{
		float leaderHealth = 0f;
		float leaderCount = 0f;
		float unitHealth = 0f;
		float unitCount = 0f;

		for (int i = 0; i < playerGroups.Count; i++)
		{
			CombatGroup combatGroup = playerGroups[i];
			if (combatGroup != null && combatGroup.GetLeader() != null && combatGroup.GetLeader().IsAlive)
			{
				List<CombatEntity> combatEntities = combatGroup.GetMembers();
				foreach (CombatEntity combatEntity in combatEntities)
				{
					if (combatEntity.IsHero)
					{
						leaderHealth += combatEntity.GetHealthNormalised();
						leaderCount++;
					}
					else
					{
						unitHealth += combatEntity.GetHealthNormalised();
						unitCount++;
					}
				}
			}
		}

		float minHeroesHealth = MonoSingleton<App>.Instance.GameDB.Combat.Rules.WarnToRetreatWhenHeroesHealthBelow / 100.0f;
		float minSquadHealth = MonoSingleton<App>.Instance.GameDB.Combat.Rules.WarnToRetreatWhenSquadHealthBelow / 100.0f;

		unitHealth /= unitCount;
		leaderHealth /= leaderCount;

		return leaderHealth < minHeroesHealth || unitHealth < minSquadHealth;
	}

	/// <summary>
	/// Freezes each living entity into a one-shot animation: navigation stops, it faces dir, its
	/// states reset to Idle, the Animation state is pushed with the clip name and the sound plays.
	/// disableForCombat calls the entity's own DisableForCombat, not this controller's, so the
	/// entity stays in all lists.
	/// </summary>
	private void StopEverythingAndPlayAnimation(List<CombatEntity> entities, OscarDirection dir, string ani, ESFXEvent type, bool disableForCombat)
	{
		foreach (CombatEntity member in entities)
		{
			if (member.IsAlive == true)
			{
				BaseCharacterController controller = member.GetComponent<BaseCharacterController>();
				member.StopNavigation();

				if (controller != null)
				{
					controller.OverrideDirection(dir);
				}

				member.ClearStates();
				member.StartDefaultState(CombatState.Idle);
				member.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, ani));
				member.PlaySFX(type);

				// clear the friend fire status when the battle is over
				if (disableForCombat)
				{
					member.DisableForCombat();
				}
			}
		}
	}

	public void StopAllPlayerCharacters()
	{
		StopEverything(alliesLists[(int)CombatAlliance.Ally]);
	}

	/// <summary>
	/// Only controllable members stop navigation and restart their default state.
	/// </summary>
	private void StopEverything(List<CombatEntity> entities)
	{
		foreach (CombatEntity member in entities)
		{
			if (member.IsControllable == true)
			{
				member.StopNavigation();
				member.RestartDefaultState();
			}
		}
	}

	/// <summary>
	/// Indicators show only during BATTLESTART or ATTACKING and with effects enabled in the session
	/// options.
	/// </summary>
	public bool ShouldShowIndicators()
	{
		return (battleStage == BattleStage.ATTACKING || battleStage == BattleStage.BATTLESTART) && MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive;
	}

	/// <summary>
	/// Stages after which play has ended; Update uses IsGameOver to keep an outro from completing a
	/// mission that is already over.
	/// </summary>
	public bool IsGameOverState(BattleStage stage)
	{
		return stage == BattleStage.BACKTOTREE || stage == BattleStage.DEFEAT || stage == BattleStage.RETREAT || stage == BattleStage.RESULTPANEL || stage == BattleStage.PLAYERDEAD || stage == BattleStage.VICTORY;
	}

	public bool IsGameOver()
	{
		return IsGameOverState(battleStage);
	}

	/// <summary>
	/// In progress means BATTLESTART or ATTACKING, or the intro scene in any stage.
	/// </summary>
	public bool IsGameInProgress()
	{
		return battleStage == BattleStage.ATTACKING || battleStage == BattleStage.BATTLESTART || IsIntroScene == true;
	}

	/// <summary>
	/// Picks the ending: the Colosseum always goes to STAGEVICTORY for the next wave; a quest
	/// mission gets VICTORY only on its last script page when not on the special page, as with 3
	/// scripts on page 3, and STAGEVICTORY otherwise; other missions get VICTORY.
	/// </summary>
	public void TriggerMissionComplete()
	{
		currentMission.enabled = false;
		Mission lastMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
		if (lastMission.IsColosseum)
		{
			TriggerColosseumWaveComplete();
		}
		else
		{
			string[] missionScript = lastMission.GetMissionScript();
			if (lastMission.IsQuestMission)
			{
				if (m_currentPageNumber == missionScript.Length && IsSpecialPage == false)
				{
					SetNextStage(BattleStage.VICTORY);
				}
				else
				{
					SetNextStage(BattleStage.STAGEVICTORY);
				}
			}
			else
			{
				SetNextStage(BattleStage.VICTORY);
			}
		}
	}

	private void TriggerColosseumWaveComplete()
	{
		// Back to the tree!
		SetNextStage(BattleStage.STAGEVICTORY);
	}

	/// <summary>
	/// CUTSCENE is the only stage with exit work; it undoes the CUTSCENE entry by unpausing and
	/// restoring the HUD and input.
	/// </summary>
	private void ExitStage(BattleStage stage)
	{
		switch (stage)
		{
			case BattleStage.CUTSCENE:
			{
				InputEnabled = true;
				PlayerHUD.Instance.EnableHUD();
				PlayerHUD.Instance.ShowAreaProgressBar(true);

				MonoSingleton<App>.Instance.GameTimer.Pause(false);
				break;
			}
		}
	}

	/// <summary>
	/// Centres the camera half a view above the page's LimitZBegin, so the view's lower edge sits
	/// on the page start.
	/// </summary>
	public void PanCameraToStartPage(float time)
	{
		m_treeCamera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin + m_treeCamera.GetVerticalHalfSize()), false, true, time);
	}

	/// <summary>
	/// Entry point for stage changes: re-entering the current stage is ignored, the old stage's
	/// exit work runs, stageTimer restarts and the new stage's entry work runs once, while
	/// UpdateStage handles the per-frame part. Some entries change stage again, as DEFEAT ends in
	/// RESULTPANEL.
	/// </summary>
	public void SetNextStage(BattleStage stage)
	{
		if (stage == battleStage) // don't set the same stage again!
		{
			return;
		}

		if (battleStage != BattleStage.NONE)
		{
			ExitStage(battleStage);
		}

		battleStage = stage;
		stageTimer = 0;

		switch (stage)
		{
			case BattleStage.INITSTAGE:
			{
					if (IsIntroScene == false)
					{
						MonoSingleton<SFXPlayer>.Instance.PlayMusic("HidingMusic", true, 2f);
					}
			
					HasBattleBeenJoined = false;
				
					// SetupCurrentPage has to run before TriggerMissionSetup because it creates
					// currentMission.
					SetupCurrentPage();
					currentMission.TriggerMissionSetup();

					if (IsIntroScene == true)
					{
						LittleRaidersAnalytics.Instance.LR_FTUserFunnel(FTUserFunnelStepID.CombatIntroSceneLoaded);
						// The intro scene never counts fast taps.
						checkForFastInput = false;
					}
					break;
			}

			case BattleStage.STAGEINTRO:
			{
				DestroyAllRemainingMissiles();

				// The camera pan takes 40 seconds in the intro scene and 2.5 otherwise;
				// UpdateStage waits for the camera to arrive and for at least 1 second before
				// leaving.
				float TIME_TO_EXIT_THIS_STAGE = (IsIntroScene == true) ? 40f : 2.5f;

				if (currentMission.OverridePanPosition())
				{
					m_treeCamera.PointTo(currentMission.PanCameraToPositionOnTransition(), false, true, TIME_TO_EXIT_THIS_STAGE);
				}
				else if (currentMission.ShouldPanCameraOnTransition())
				{
					m_treeCamera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin + m_treeCamera.GetVerticalHalfSize()), false, true, TIME_TO_EXIT_THIS_STAGE);
				}

				// Enabling the mission here lets its per-frame code run from this stage on.
				currentMission.enabled = true;

				if (IsIntroScene == false)
				{
					currentMission.TriggerMissionStart();
				}

				break;
			}

			case BattleStage.SHOWOBJECTIVES:
			{
				currentMission.ShowObjectives();

				break;
			}

			// In this stage is when input from the player is accepted
			case BattleStage.BATTLESTART:
			{
				PlayerHUD.Instance.enabled = true;
				PlayerHUD.Instance.EnableHUD();
				PlayerHUD.Instance.ShowAreaProgressBar(true);

				// Heroes are auto-selected on the first page or in a one-page mission; later pages
				// keep the player's selection.
				if (PreviousPage == null || MissionPages == 1)
				{
					if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsColosseum == true)
					{
						SelectFirstAvailableHero();
					}
					else
					{
						SelectFirstHero();
					}
				}

				InputEnabled = true;

				// Camera limits shrink from the transition span set in SetupCurrentPage to the
				// current page.
				m_treeCamera.SetVerticalLimits(m_currentPage.LimitZBegin, m_currentPage.LimitZEnd, true);
				currentMission.PlayerDeployed();

				if (OnPageMissionStarted != null)
				{
					OnPageMissionStarted();
				}
				break;
			}

			case BattleStage.INTROINTRO:
			{
				m_changeMusicOnAttack = false;
				currentMission.TriggerMissionIntro();
				break;
			}

			case BattleStage.ATTACKING:
			{
				// OverrideMusic and INTROINTRO clear this flag, so the attack horn plays only when
				// no music override has happened.
				if (m_changeMusicOnAttack == true)
				{
					// Within BATTLESTART and ATTACKING...this is not symetrical
					MonoSingleton<SFXPlayer>.Instance.PlaySting("HornAttack", "BattleMusic", true);
				}
				break;
			}

			case BattleStage.DEFEAT:
			{
				ProcessDefeat(MissionFinishStatus.Failed);
				break;
			}

			case BattleStage.PLAYERDEAD:
			{
				ProcessDefeat(MissionFinishStatus.Dead);
				break;
			}

			// Quest missions take their XP bonus from the mission data; others take the reward
			// section's XP and fame bonuses for the reward level. Bonus XP goes out through the
			// integer DispatchXP, removed characters included.
			case BattleStage.VICTORY:
			{
				m_reviveRaidersTimer = 0f;

				int sectionxp = 0;
				int sectionFameXP = 0;

				Mission lastMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;

				if (lastMission.IsQuestMission)
				{
					sectionxp = lastMission.MissionData.xpBonus;
				}
				else if ((lastMission != null) && (lastMission.Reward != null) && (lastMission.Reward.Section != null))
				{
					sectionxp = lastMission.Reward.Section.GetSectionXPBonus(lastMission.Reward.level);
					sectionFameXP = lastMission.Reward.Section.GetSectionFameBonus(lastMission.Reward.level);
				}

				if (sectionxp > 0)
				{
					combatStats.UpdateStat(CombatStatType.XPGAINED, sectionxp);
					combatStats.UpdateStat(CombatStatType.XPBONUS, sectionxp);
					DispatchXP(sectionxp, true);
				}

				if (sectionFameXP > 0)
				{
					combatStats.UpdateStat(CombatStatType.FAMEBONUS, sectionFameXP);
				}

				// Every member of every player group, living or not, ends combat on its roster
				// character.
				foreach (CombatGroup group in playerGroups)
				{
					if (group != null)
					{
						foreach (CombatEntity character in group.GetMembers())
						{
							character.TreeCharacter.EndCombat();
						}
					}
				}

				PlayerHUD.Instance.DisableHUD();
				DestroyAllRemainingMissiles();
				DeSelectAllHeros();
				StopAllPowers();

				PlayerHUD.Instance.ShowEndOfCombatBanners(PlayerHUD.ECombatResult.WIN);
				InputEnabled = false;

				MonoSingleton<SFXPlayer>.Instance.PlayMusic("VictorySting", true);
				// Allies stop, face south and cheer; the DisableForCombat used here is the
				// entity's own, so they stay in the lists.
				StopEverythingAndPlayAnimation(alliesLists[(int)CombatAlliance.Ally], OscarDirection.S, "Victory", ESFXEvent.Cheer, true);

				currentMission.OnMissionSuccess();

				// Enemies of the ally alliance flee, each to its own nearest exit.
				if (currentMission.ForceEnemiesToRetreatOnVictory())
				{
					ForceAllToRetreat(enemiesLists[(int)CombatAlliance.Ally], false);
				}

				if (OnMissionFinished != null)
				{
					OnMissionFinished(MissionFinishStatus.Success);
				}

				// OptionsCheats.dontCompleteMission keeps the mission from being marked complete.
				if (!OptionsCheats.dontCompleteMission)
					MonoSingleton<App>.Instance.MissionManager.CompleteStartedMission();

				// gimmick for guided tutorial
				if (LittleRaidersAnalytics.Instance != null && LittleRaidersAnalytics.Instance.LastCompletedFTUFID == FTUserFunnelStepID.GuidedTutorialFinished)
				{
					LittleRaidersAnalytics.Instance.LR_FTUserFunnel(FTUserFunnelStepID.FirstMissionAfterTutorialCompleted);
				}
			
				// Loot still lying around is collected; OnLootDropped also collects loot dropped
				// while in VICTORY.
				LootManager.PickUpAllLoots();
				break;
			}

			// We finished a page of a combat..
			case BattleStage.STAGEVICTORY:
			{
				// Page cleared: missiles and powers stop, input goes off, music fades and allies
				// return to Idle and forget known entities. UpdateStage moves on to the next page
				// after 2 seconds.
				m_reviveRaidersTimer = 0f;

				DestroyAllRemainingMissiles();
				StopAllPowers();

				InputEnabled = false;

				MonoSingleton<SFXPlayer>.Instance.StartFadeOut();
				currentMission.OnMissionSuccess();

				if (currentMission.ForceEnemiesToRetreatOnVictory())
				{
					ForceAllToRetreat(enemiesLists[(int)CombatAlliance.Ally], false);
				}

				foreach (CombatEntity hero in alliesLists[(int)CombatAlliance.Ally])
				{
					if (hero.IsControllable == true)
					{
						hero.StartOrRestartDefault(CombatState.Idle);
					}

					hero.ClearKnownAndPeopleWhoKnowMe(false);
				}

				// Colosseum waves end with a cheer rather than walking on.
				if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsColosseum == true)
				{
					StopEverythingAndPlayAnimation(alliesLists[(int)CombatAlliance.Ally], OscarDirection.S, "Victory", ESFXEvent.Cheer, false);
				}
				else
				{
					for (int groupIndex = 0; groupIndex < playerGroups.Count; ++groupIndex)
					{
						CombatGroup group = playerGroups[groupIndex];
						if (group.RemovedFromAction == false)
						{
							if (NextPage != null)
							{
								// Group 0 takes a FAST_LEFT path, group 1 FAST_CENTRE and any
								// later group FAST_RIGHT; each group is ordered to the first node
								// of a random path of that type on the next page. On the last page
								// NextPage is null and nobody moves.
								ECombatPathType selectedType = groupIndex == 0 ? ECombatPathType.FAST_LEFT : (groupIndex == 1 ? ECombatPathType.FAST_CENTRE : ECombatPathType.FAST_RIGHT);
								CombatPath path = NextPage.GetRandomPathOfType(selectedType);
								group.ProcessEvent(new CombatEvent(CombatEventType.MovementOrderReceived, path.nodes[0].pos));
							}
						}
					}
				}

				if(OnStageMissionFinished != null)
				{
					OnStageMissionFinished();
				}

				groupIndicatorManager.ClearAll();

				PlayerHUD.Instance.DisableHUD();
				LootManager.PickUpAllLoots();
				
				break;
			}

			// Stops the mission and powers, clears the selection and sends every ally fleeing;
			// after 3 seconds UpdateStage calls ProcessDefeat with Retreat.
			case BattleStage.RETREAT:
			{
				m_reviveRaidersTimer = 0f;

				currentMission.StopListeningToEvents();
				currentMission.enabled = false;
				StopAllPowers();
				DeSelectAllHeros();

				InputEnabled = false;

				MonoSingleton<SFXPlayer>.Instance.PlayMusic("RetreatSting", true);
				ForceAllToRetreat(alliesLists[(int)CombatAlliance.Ally], false);

				PlayerHUD.Instance.DisableHUD();
				break;
			}

			// The scene switch happens in GoBackToTree once this fade ends.
			case BattleStage.BACKTOTREE:
			{
				MenuManager.Instance.FadeScreen(true, 1f, GoBackToTree);
				break;
			}

			// Pauses the game timer and hides the HUD; ExitStage reverses both when the cutscene
			// stage is left.
			case BattleStage.CUTSCENE:
			{
				MonoSingleton<App>.Instance.GameTimer.Pause(true);

				PlayerHUD.Instance.DisableHUD();
				PlayerHUD.Instance.ShowAreaProgressBar(false);
				PlayerHUD.Instance.OnGamePause(false);
				InputEnabled = false;

				break;
			}
		}
	}

	/// <summary>
	/// Runs after the BACKTOTREE fade: disables the enemies list of CombatAlliance.None, resets
	/// character bonuses and clears static page and entity data, then loads the Intro scene after
	/// an unskipped intro, or the Tree scene otherwise.
	/// </summary>
	void GoBackToTree()
	{
		foreach(CombatEntity enemy in enemiesLists[(int)CombatAlliance.None])
		{
			GetInstance().DisableForCombat(enemy);
		}

		ResetCharacterBonus();
		StopAllPowers();

		groupIndicatorManager.ClearAll();
		CombatEntity.ClearDependancies();
		CombatPage.pages.Clear();

		if (IsIntroScene == true && m_skipIntro == false)
		{
			MonoSingleton<App>.Instance.SwitchScene("Intro", "Intro", true, false);
			LittleRaidersAnalytics.Instance.LR_FTUserFunnel(FTUserFunnelStepID.CombatIntroFightCompleted);
		}
		else
		{
			MonoSingleton<App>.Instance.SwitchScene("Tree");
		}

	}

	/// <summary>
	/// An entity with an OverrideMusic sound plays the horn sting into that music and keeps
	/// ATTACKING from starting the default battle music.
	/// </summary>
	public void OverrideMusic(CombatEntity entity)
	{
		SFXBankEntry musicToPlay = entity.GetSFX(ESFXEvent.OverrideMusic);

		if (musicToPlay != null)
		{
			MonoSingleton<SFXPlayer>.Instance.PlaySting("HornAttack", musicToPlay, true);
			m_changeMusicOnAttack = false;
		}
	}

	/// <summary>
	/// Shared defeat path for DEFEAT, PLAYERDEAD and the end of RETREAT. The cleanup block is
	/// skipped for Retreat because RETREAT's entry already did the same work. It ends by entering
	/// RESULTPANEL and failing the started mission.
	/// </summary>
	private void ProcessDefeat(MissionFinishStatus failStatus)
	{
		m_reviveRaidersTimer = 0f;

		if (failStatus != MissionFinishStatus.Retreat)
		{
			currentMission.StopListeningToEvents();
			currentMission.enabled = false;
			StopAllPowers();
			DeSelectAllHeros();

			InputEnabled = false;
			ForceAllToRetreat(alliesLists[(int)CombatAlliance.Ally], false);
			PlayerHUD.Instance.DisableHUD();
		}

		// Enemy_Type1 units celebrate and are disabled through their own DisableForCombat, staying
		// in the lists.
		StopEverythingAndPlayAnimation(alliesLists[(int)CombatAlliance.Enemy_Type1], OscarDirection.S, "Victory", ESFXEvent.Cheer, true);
		PlayerHUD.Instance.ShowEndOfCombatBanners(PlayerHUD.ECombatResult.DEFEAT);

		if (failStatus != MissionFinishStatus.Retreat)
		{
			MonoSingleton<SFXPlayer>.Instance.PlayMusic("DefeatSting", true);
		}

		if (currentMission != null)
		{
			currentMission.OnMissionFailed();
		}

		if (OnMissionFinished != null)
		{
			OnMissionFinished(failStatus);
		}

		SetNextStage(BattleStage.RESULTPANEL);
		MonoSingleton<App>.Instance.MissionManager.FailStartedMission();
	}

	/// <summary>
	/// Clears the forced special power of the hero of each active squad.
	/// </summary>
	private void StopAllPowers()
	{
		for (int i = 0; i < MonoSingleton<App>.Instance.ArmyManager.Army.GetNumActiveSquads(); ++i)
		{
			Character hero = MonoSingleton<App>.Instance.ArmyManager.Army.GetHero(i);
			hero.CharacterData.SetForcedSpecialPower(null);
		}
	}

	private void ResetCharacterBonus()
	{
		foreach (CombatGroup combatGroup in playerGroups)
		{
			foreach (CombatEntity combatEntity in combatGroup.GetMembers())
			{
				combatEntity.CurrentData.ResetBonus();
			}
		}
	}

	/// <summary>
	/// Per-frame half of the stage machine, timed by stageTimer on the game timer's delta.
	/// </summary>
	private void UpdateStage()
	{
		stageTimer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

		switch (battleStage)
		{
			case BattleStage.INITSTAGE:
			{
				// Pages after the first advance on their own after at least 0.1 seconds, once the
				// camera arrives, when the mission uses no fade transition; page 1, special pages
				// and the intro scene wait for StartState or the fade callbacks.
				if (m_isSpecialPage == false && m_currentPageNumber > 1 && (stageTimer > 0.1f) && m_treeCamera.TargetReached && !IsIntroScene && !currentMission.FadeTransition())
				{
					SetNextStage(BattleStage.STAGEINTRO);
				}
				break;
			}
			case BattleStage.STAGEINTRO:
			{
				if ((stageTimer > 1f) && m_treeCamera.TargetReached)
				{
					if (IsIntroScene)
					{
						SetNextStage(BattleStage.INTROINTRO);
					}
					else
					{
						// Leftover entities from earlier pages vanish before play on this page
						// begins.
						MakeNonPlayerDissapearExceptPage(m_currentPage.PageIndex);

						if (currentMission.ShouldShowObjectivesAtStart())
						{
							// show objectives
							SetNextStage(BattleStage.SHOWOBJECTIVES);
						}
						else
						{
							SetNextStage(BattleStage.BATTLESTART);
						}
					}
				}
				break;
			}

			case BattleStage.INTROINTRO:
			{
				break;
			}

			case BattleStage.SHOWOBJECTIVES:
			{
				if (!PlayerHUD.Instance.IsShowingObjectives())
				{
					SetNextStage(BattleStage.BATTLESTART);
				}
				break;
			}

			case BattleStage.BATTLESTART:
			case BattleStage.ATTACKING:
			{
				// After the first second of play, losing every hero, alive or awaiting revival,
				// ends the mission as PLAYERDEAD; the intro scene is exempt.
				if (stageTimer > 1f)
				{
					if (!IsIntroScene)
					{
						// if not intro scene, Check if we have any raiders left.
						bool anyPlayerLeft = AnyPlayerControllableLeft();
						if (!anyPlayerLeft)
						{
							SetNextStage(BattleStage.PLAYERDEAD);
						}
					}
				}

				// Completion time grows with Time.deltaTime only while unpaused, with manual
				// camera control, in progress and with no dialog box open.
				if (MonoSingleton<App>.Instance.GameTimer.IsPaused)
				{
					break;
				}

				if (m_treeCamera.IsManualControlAllowed == false)
				{
					break;
				}

				if (IsGameInProgress() == false)
				{
					break;
				}

				if (MenuManager.Instance.DialogBoxActive == true)
				{
					break;
				}

				m_completionTime += Time.deltaTime;
				break;
			}

			case BattleStage.STAGEVICTORY:
			{
				// Unity destroys the component at the end of the frame, after which it compares
				// equal to null, so this block runs on the first STAGEVICTORY frame and is skipped
				// afterwards.
				if (currentMission != null)
				{
					DestroyObject(currentMission);
					currentMission.enabled = false;
				}

				if (stageTimer > 2f)
				{
					Mission lastMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;

					if (lastMission.IsColosseum == true)
					{
						if (!MenuManager.Instance.IsFading)
						{
							MenuManager.Instance.FadeScreen(true, 1f, OnColosseumWavePageFadeIn);
						}
					}
					else if (m_isSpecialPage == true)
					{
						// A finished special start page hands over to page 1 once:
						// m_startedPageNumber becomes 0 so this branch does not repeat, and the
						// fade callbacks set up page 1.
						if (m_startedPageNumber != 0)
						{
							m_startedPageNumber = 0;
							m_currentPageNumber = 1;
							m_currentPage.Activate(false);
							m_currentPage = null;

							MenuManager.Instance.FadeScreen(true, 1f, OnSpecialPageFadeIn);
						}
					}
					else if (currentMission.FadeTransition())
					{
						// IsFading stops the page number from rising again on later frames while
						// the fade runs.
						if (!MenuManager.Instance.IsFading)
						{
							// Fade In Menu
							m_currentPageNumber++;
							MenuManager.Instance.FadeScreen(true, 1f, OnSpecialPageFadeIn);
						}
					}
					else
					{
						// Move to the next page!
						m_currentPageNumber++;
						// Direct move to the next page; INITSTAGE sets it up and its UpdateStage
						// branch continues once the camera arrives.
						SetNextStage(BattleStage.INITSTAGE);
					}
				}
				break;
			}
			case BattleStage.RETREAT:
			{
				PlayerHUD.Instance.ShowAreaProgressBar(false);

				// After 3 seconds of retreat the mission ends as a retreat defeat.
				if (stageTimer > 3f)
				{
					ProcessDefeat(MissionFinishStatus.Retreat);
				}
				break;
			}

			case BattleStage.BACKTOTREE:
			{
				break;
			}
		}
	}

	/// <summary>
	/// EndSpecialPage runs through Invoke with no delay instead of inside this fade callback.
	/// </summary>
	void OnSpecialPageFadeIn()
	{
		Invoke("EndSpecialPage", 0f);
	}

	/// <summary>
	/// Colosseum chain: once the fade started in STAGEVICTORY completes, the wave number rises,
	/// INITSTAGE sets up the new wave's page, and the reverse fade ends in STAGEINTRO.
	/// </summary>
	void OnColosseumWavePageFadeIn()
	{
		MonoSingleton<App>.Instance.MissionManager.LastStartedMission.WaveId++;

		SetNextStage(BattleStage.INITSTAGE);

		// Fade In Menu
		MenuManager.Instance.FadeScreen(false, 1f, OnColosseumWavePageFadeOut);
	}

	void OnColosseumWavePageFadeOut()
	{
		SetNextStage(BattleStage.STAGEINTRO);
	}

	/// <summary>
	/// Sets up the next page behind the fade, then fades back; OnSpecialPageFadeOut clears the
	/// special flag and starts STAGEINTRO.
	/// </summary>
	void EndSpecialPage()
	{
		SetNextStage(BattleStage.INITSTAGE);

		// Fade In Menu
		MenuManager.Instance.FadeScreen(false, 1f, OnSpecialPageFadeOut);
	}

	void OnSpecialPageFadeOut()
	{
		m_isSpecialPage = false;

		SetNextStage(BattleStage.STAGEINTRO);
	}

	/// <summary>
	/// Picks up loot near the entity and tells the mission only when something was picked.
	/// </summary>
	public void ConsumeLootWithinRange(CombatEntity entity)
	{
		if (lootManager != null)
		{
			List<LootObject> newLootsPicked = lootManager.ConsumeLootWithinRange(entity);
			if (currentMission != null && newLootsPicked.Count > 0)
			{
				currentMission.OnLootsPicked(newLootsPicked);
			}
		}
	}

	/// <summary>
	/// wasUnselected is true when the hero's group was already selected before this tap, so a
	/// repeat tap on a selected hero that is off screen moves the camera to it.
	/// </summary>
	private void OnHeroClicked(CombatEntity entity)
	{
		bool wasUnselected = selectedGroups.Contains(entity.CombatGroup);
		SelectCharacterExclusive(entity);

		if (wasUnselected == true)
		{
			if (m_treeCamera.IsPointOnScreen(entity.transform.position, true) == false)
			{
				// Camera z is clamped so the view stays within the page's play-area limits: with
				// limits 0 and 100 and a half view of 20, the target lies between 20 and 80.
				float camZ = Mathf.Clamp(entity.transform.position.z, m_currentPage.LimitPAZBegin + m_treeCamera.GetVerticalHalfSize(), m_currentPage.LimitPAZEnd - m_treeCamera.GetVerticalHalfSize());
				m_treeCamera.PointTo(new Vector3(m_treeCamera.transform.position.x, m_treeCamera.transform.position.y, camZ));
			}
		}
	}
	
	private void OnMultipleHeroesClicked(List<CombatEntity> heroes)
	{
		SelectCharacters(heroes);
	}
	
	/// <summary>
	/// Turns a ground tap into orders for the selected groups; taps are ignored while paused. The
	/// fast-tap check may first show a one-time tutorial, then a tappable non-player entity near
	/// the tap becomes a hide, use or attack order, and anything else becomes a move order.
	/// </summary>
	private void ProcessClickInWorld(Vector3 worldPos)
	{
		if (MonoSingleton<App>.Instance.GameTimer.IsPaused == true)
		{
			return;
		}

		if (InputEnabled) // this prevents it from being click if you are dragging.
		{

			// reset because we click a position means to invisible notification.
			if (checkForFastInput)
			{
				// Taps within 0.2 seconds of the previous one raise fastTouchesCounter and slower
				// taps reset it.
				float timeSinceLastClick = MonoSingleton<App>.Instance.GameTimer.GetSecondsSince(timeOfLastTouch);
				if (timeSinceLastClick <= cTouchTimeThreshold)
				{
					fastTouchesCounter++;
				}
				else
				{
					fastTouchesCounter = 0;
				}
				timeOfLastTouch = MonoSingleton<App>.Instance.GameTimer.GetTime();
			}

			// Seven quick taps in a row show the tapping tutorial once; checkForFastInput stays
			// off until the dialog closes, the 5 second coroutine ends or ResetFastInputCheck
			// runs. The dialog appears only when a hero button is selected and its hero exists.
			if (fastTouchesCounter >= 7 && !MonoSingleton<App>.Instance.TutorialManager.SeenTappingTutorial)
			{
				checkForFastInput = false; // disable check because we are going to show the dialogue box
				fastTouchesCounter = 0;

				string warning = StringLocalisation.Localise("STRING_TAP_HAPPY_ROBIN1");
				HeroButtonLogic heroBB = PlayerHUD.Instance.GetCurrentlySelectedHeroButton();
				if (heroBB != null)
				{
					// get the current selected character.
					Character pawn = MonoSingleton<App>.Instance.ArmyManager.Army.GetHero(heroBB.HeroIndex);
					if (pawn != null)
					{

						if (MenuManager.Instance != null)
						{
							MonoSingleton<App>.Instance.TutorialManager.SeenTappingTutorial = true;
							MenuManager.Instance.ShowDialogBox(warning, pawn.CharacterData.CharId,
							                                   () =>
							                                   {
								                                   showingTapTutorial = false;
								                                   resetCheckForFastInput();
							                                   },
							                                   false, false, false, false
							                                  );

							// Started by name so ResetFastInputCheck can stop it with the string
							// form of StopCoroutine.
							StartCoroutine("CloseFastInputWarningDialogue");
							showingTapTutorial = true;
						}
						else
						{
							resetCheckForFastInput();
						}
					}
				}
			}

			CombatEntity closestTarget = null;
			// The search radius comes from the rules' SelectionRingSize.
			closestTarget = FindClosestTappableEntity(worldPos, MonoSingleton<App>.Instance.GameDB.Combat.Rules.SelectionRingSize);
			// Player-controllable targets fall through to the move branch.
			if (closestTarget != null && !closestTarget.IsPlayerControllable)
			{
				if (OptionsCheats.inCombatDebugEnabled == true)
				{
					DebugShowEntityStats(closestTarget);
				}

				// Play effect and the character we need to go
				if (selectedGroups.Count > 0)
				{
					// Destroy the arrow selection effect from previous selection
					if (effectsManager.IsEffectRunning(arrowSelectionEffect) == true)
					{
						// Only one attack marker exists at a time.
						effectsManager.DestroyEffect(arrowSelectionEffect);
					}

					if (closestTarget.EntityType == CombatEntityType.Hideout)
					{
						foreach (CombatGroup member in SelectedGroups)
						{
							member.ProcessEvent(new CombatEvent(CombatEventType.HideOrderReceived, closestTarget));	// we set the same end up for the full squad
						}

						// The sound is emited just once, we take the leader of the group
						selectedGroups[0].GetLeader().PlaySFX(ESFXEvent.MoveAccepted);
						effectsManager.AddEffect("CombatHideTouch_0", closestTarget.transform.position, closestTarget.gameObject, false, 1);
					}
					else if (closestTarget.EntityType == CombatEntityType.UseableObject)
					{
						// A useable object already in use gets only the rejected-tap effect.
						if (closestTarget.User == null)
						{
							foreach (CombatGroup member in SelectedGroups)
							{
								member.ProcessEvent(new CombatEvent(CombatEventType.UseOrderReceived, closestTarget));	// we set the same end up for the full squad
							}

							// The sound is emited just once, we take the leader of the group
							selectedGroups[0].GetLeader().PlaySFX(ESFXEvent.MoveAccepted);
							effectsManager.AddEffect("CombatUseTouch_0", closestTarget.transform.position, closestTarget.gameObject, false, 1);
						}
						else
						{
							effectsManager.AddEffect("CombatNavigationTouch_1", closestTarget.transform.position, null, true, 1);
						}
					}
					else
					{
						foreach (CombatGroup member in SelectedGroups)
						{
							// Every selected group gets the attack order; the target also gets the
							// attack marker, and OnCharacterTargetsEnemy fires.
							member.ProcessEvent(new CombatEventAttackOrder(closestTarget, false, false));	// we set the same end up for the full squad
						}

						// ...and spawn the new avatar above every hero in the squad.
						arrowSelectionEffect = effectsManager.AddEffect("CombatAttackTouch_0", closestTarget.transform.position,
						                                                closestTarget.gameObject, false, 1);

						// The sound is emited just once, we take the leader of the group
						selectedGroups[0].GetLeader().PlaySFX(ESFXEvent.AttackAccepted);
						MonoSingleton<SFXPlayer>.Instance.PlaySFX("ConfirmAttack");

						if (OnCharacterTargetsEnemy != null)
						{
							OnCharacterTargetsEnemy(closestTarget);
						}
					}

					// The first order given during BATTLESTART switches to ATTACKING, which starts
					// the battle music.
					if (battleStage == BattleStage.BATTLESTART)
					{
						SetNextStage(BattleStage.ATTACKING);
					}
				}
			}
			else
			{
				// offsetMap keeps several selected groups in their relative layout around the tap.
				Dictionary<CombatEntity, Vector3> offsetMap = new Dictionary<CombatEntity, Vector3>();
				// Each leader's offset points from it to the navmesh point nearest the leaders'
				// average, capped at MaxFormationsSpacing, and is subtracted from the tap. Leaders
				// at x 0 and 40 average 20, offsets +20 and -20 are capped at 15 to +15 and -15,
				// and a tap at x 100 sends them to 85 and 115.
				if (selectedGroups.Count > 1)
				{
					// Find average position
					Vector3 averagePos = Vector3.zero;
					foreach (CombatGroup selectedGroup in selectedGroups)
					{
						averagePos += selectedGroup.GetLeader().transform.position;
					}
					averagePos.x /= selectedGroups.Count;
					averagePos.y /= selectedGroups.Count;
					averagePos.z /= selectedGroups.Count;

					// Get individual offset
					foreach (CombatGroup selectedGroup in selectedGroups)
					{
						CombatEntity entity = selectedGroup.GetLeader();
						int mask = entity.WalkableMask;
						Vector3 outPos;
						// A leader whose average point finds no navmesh within 10 units gets no
						// offset and heads straight for the tap.
						if (NavigationHelper.SamplePoint(averagePos, out outPos, cTouchDistThreshold, mask))
						{
							Vector3 offset = outPos - entity.transform.position;
							float maxFormationsSpacing = MonoSingleton<App>.Instance.GameDB.Combat.Rules.MaxFormationsSpacing;
							if (offset.magnitude > maxFormationsSpacing)
							{
								offset.Normalize();
								offset *= maxFormationsSpacing;
							}

							offsetMap.Add(entity, offset);
						}
					}
				}

				bool pointSelected = false;
				// Move everyone
				foreach (CombatGroup selectedGroup in selectedGroups)
				{
					int mask = selectedGroup.GetLeader().WalkableMask;
					Vector3 outPos;
					if (NavigationHelper.SamplePoint(worldPos, out outPos, cTouchDistThreshold, mask))
					{
						// find out whether there are enough deployment points or spawn points of individual units in the vicinity
						List<Vector3> candidates = FindPointsAroundSpot(outPos, selectedGroup.GetNumberAlive() - 1, mask, (int)selectedGroup.GetLeader().CurrentData.Data.collisionRadius, true);

						// A group moves only when there is room for every follower, living members
						// minus the leader, around the tap; otherwise it ignores the tap.
						if (candidates.Count == (selectedGroup.GetNumberAlive() - 1))
						{
							pointSelected = true;

							int entityCount = 0;
							foreach (CombatEntity entity in selectedGroup.GetMembers())
							{
								if (entity.IsControllable == true && !entity.IsHero && candidates.Count > entityCount)
								{
									// Follower offsets are measured from the raw tap point, not
									// the snapped one, and stored flat in y.
									Vector3 deploymentOffset = candidates[entityCount] - worldPos;
									entity.MovementController.DeploymentOffset = new Vector3(deploymentOffset.x, 0, deploymentOffset.z);
									entityCount++;
								}
							}

							if (offsetMap.ContainsKey(selectedGroup.GetLeader()))
							{
								outPos -= offsetMap[selectedGroup.GetLeader()];
							}

							selectedGroup.ProcessEvent(new CombatEvent(CombatEventType.MovementOrderReceived, outPos));

							if (OnCharacterDestinationChanged != null)
							{
								OnCharacterDestinationChanged(selectedGroup.GetLeader());
							}
							currentMission.OnCharacterDestinationChanged(selectedGroup.GetLeader());
						}
					}
				}

				// Feedback: the rejected-tap effect when no group could move, otherwise move
				// sounds and the accepted-tap effect.
				if (selectedGroups.Count > 0)
				{
					if (pointSelected == false)
					{
						effectsManager.AddEffect("CombatNavigationTouch_1", worldPos, null, true, 1);
					}
					else
					{
						// The sound is emited just once, we take the leader of the group
						selectedGroups[0].GetLeader().PlaySFX(ESFXEvent.MoveAccepted);
						MonoSingleton<SFXPlayer>.Instance.PlaySFX("ConfirmMove");
						effectsManager.AddEffect("CombatNavigationTouch_0", worldPos, null, true, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns pos when it is walkable and playable for the entity, else tries six points 30 units
	/// away at 60-degree steps from 60 to 360; gives Vector3.zero and false when none fits.
	/// </summary>
	public bool FindValidPositionForEntity(Vector3 pos, CombatEntity entity, out Vector3 result)
	{
		Vector3 smallOffset = new Vector3(30, 0, 0);

		// Project out a bit and check if it's walkable
		if (NavigationHelper.IsWalkableAndPlayablePoint(pos, (int)entity.NavMeshRadius, entity.WalkableMask))
		{
			result = pos;
			return true;
		}

		// Circle around that small offset until we find a goo
		int diff = 60;
		for (int i = diff; i < 360 + diff; i += diff)
		{
			Quaternion rot = Quaternion.AngleAxis(i, Vector3.up);
			Vector3 offset = pos + rot * smallOffset;
			if (NavigationHelper.IsWalkableAndPlayablePoint(offset, (int)entity.NavMeshRadius, entity.WalkableMask))
			{
				result = offset;
				return true;
			}
		}

		result = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Searches for valid points in a circle around the center point
	/// </summary>
	/// <param name="pos">Central point the circle will be moving around</param>
	/// <param name="numSpots">Number of individual points</param>
	/// <param name="navmeshMask"></param>
	/// <param name="entityRadius">Entity radius the points will have to be able to contain</param>
	/// <returns></returns>
	List<Vector3> FindPointsAroundSpot(Vector3 pos, int numSpots, int navmeshMask, int entityRadius, bool checkPlayArea)
	{
		// No followers means no points are needed.
		List<Vector3> results = new List<Vector3>();
		if (numSpots == 0)
		{
			return results;
		}

		// The ring radius is three entity radii, so radius 2 puts points 6 units from pos, and the
		// first pass spreads numSpots angles evenly: 3 spots try 120, 240 and 360 degrees.
		Vector3 smallOffset = new Vector3(entityRadius * 3, 0, 0);
		int diff = 360 / numSpots;
		// Each pass that comes up short halves the angle step and walks the ring again, keeping
		// points already found; the search gives up once the step reaches 1 degree and returns
		// fewer points, which ProcessClickInWorld checks by count.
		while (results.Count < numSpots)
		{
			// Circle around that small offset until we find a goo
			for (int i = diff; i < 360 + diff; i += diff)
			{
				Quaternion rot = Quaternion.AngleAxis(i, Vector3.up);
				Vector3 offset = pos + rot * smallOffset;
				// With checkPlayArea the point also needs room for the entity radius inside the
				// play area; otherwise any walkable point on the mask is accepted.
				if ((checkPlayArea == true && NavigationHelper.IsWalkableAndPlayablePoint(offset, entityRadius, navmeshMask)) ||
					(checkPlayArea == false && NavigationHelper.IsWalkablePoint(offset, navmeshMask)))
				{
					results.Add(offset);
					if (results.Count == numSpots)
					{
						return results;
					}
				}
			}

			// If we didn't get enough, space them closer and try again
			if (results.Count < numSpots)
			{
				if (diff <= 1)
				{
					// We are too small right now, just abort the whole thing
					break;
				}

				diff /= 2;
			}
		}

		return results;
	}


	/// <summary>
	/// Called each frame from Update: pressing D damages each selected group's leader by a random
	/// amount between 20 and 40 from FGRandom.
	/// </summary>
	void ProcessInput()
	{
		//EMERGENCY CODES
		if (Input.GetKeyDown(KeyCode.D))
		{
			foreach (CombatGroup group in selectedGroups)
			{
				CombatEntity entity = group.GetLeader();
				entity.InflictDamage(FGRandom.GetRandomInt(20, 40), null, true);
			}
		}
	}

	/// <summary>
	/// Closes the tapping tutorial after 5 seconds unless the check has already been restored, for
	/// example by the dialog's own callback.
	/// </summary>
	private IEnumerator CloseFastInputWarningDialogue()
	{
		yield return new WaitForSeconds(5);
		if (!checkForFastInput)
		{
			checkForFastInput = true;
			showingTapTutorial = false;
			MenuManager.Instance.CloseDialogBox();
		}
	}

	/// <summary>
	/// Closes an open tapping tutorial, stops its timer coroutine and marks the tutorial unseen, so
	/// seven fast taps can show it again.
	/// </summary>
	public void ResetFastInputCheck()
	{
		if (showingTapTutorial)
		{
			MenuManager.Instance.CloseDialogBox(true);
			StopCoroutine("CloseFastInputWarningDialogue");

			resetCheckForFastInput();

			// disable the Don't show me again dialogue.
			MonoSingleton<App>.Instance.TutorialManager.SeenTappingTutorial = false;
		}
	}

	/// <summary>
	/// Turns fast-tap counting back on and marks the tutorial as no longer showing.
	/// </summary>
	void resetCheckForFastInput()
	{
		checkForFastInput = true;
		showingTapTutorial = false;
	}

	/// <summary>
	/// Takes an entity out of play: its disabled flag is set, its type list drops it now and
	/// removeList queues it for the alliance lists, which LateUpdate applies, so loops over those
	/// lists this frame are not disturbed. Attached effects go, OnEntityDestroyed fires outside
	/// BACKTOTREE, and any marker is removed from the mission.
	/// </summary>
	public void DisableForCombat(CombatEntity entity)
	{
		entity.SetDisabledFlag();
		characterLists[(int)entity.EntityType].Remove(entity);
		if (removeList.Contains(entity))
		{
		}
		else
		{
			removeList.Add(entity);
		}
		DestroyEffectsAttachedTo(entity.gameObject);

		if (battleStage != BattleStage.BACKTOTREE)
		{
			if (OnEntityDestroyed != null)
			{
				OnEntityDestroyed(entity);
			}
		}

		// A group with exactly one member counts as destroyed: the path's group count drops, an
		// enabled mission hears of it with its fled count, OnEnemyGroupDestroyed fires outside
		// BACKTOTREE, and for a non-player group each player group is told.
		if (entity.CombatGroup.GetMembers().Count == 1)
		{
			// Remove the group count from the path
			if (entity.Path != null)
			{
				entity.Path.DecrementNumberOfGroupsOnPath();
			}

			// The entity counts as fled when it is fleeing now, on top of members that fled
			// earlier.
			int fleeCount = entity.IsFleeing ? 1 : 0;
			if (currentMission != null && currentMission.enabled == true)
			{
				// So [Group*]!=>DestroyGroup no need to double check
				currentMission.OnGroupDestroyed(entity, entity.CombatGroup.GetSpawnerID(), entity.CombatGroup.NumberOfMembersThatFled + fleeCount);
			}

			if (battleStage != BattleStage.BACKTOTREE)
			{
				if (OnEnemyGroupDestroyed != null)
				{
					OnEnemyGroupDestroyed(entity.CombatGroup.GetSpawnerID());
				}
			}

			if (!entity.IsPlayerControllable)
			{
				for(int group = 0; group < playerGroups.Count; group++)
				{
					CombatGroup player = playerGroups[group];
					player.OnEnemyGroupDestroyed(entity.CombatGroup);
				}
			}
		}

		if(entity.Marker != null)
		{
			currentMission.RemoveMarker(entity.Marker);
			entity.Marker = null;
		}

		entity.DisableForCombat();
	}

	/// <summary>
	/// Clears states and effects; the first registration hides the GameObject and queues it, and
	/// later registrations add nothing.
	/// </summary>
	public void RegisterForDelete(CombatEntity dead)
	{
		dead.ClearStates();
		DestroyEffectsAttachedTo(dead.gameObject);
		if (charactersToDelete.Contains(dead) == false)
		{
			dead.gameObject.SetActive(false);
			charactersToDelete.Add(dead);
		}
	}

	/// <summary>
	/// Destroys at most one queued entity per call; LateUpdate calls it every frame, so five queued
	/// entities take five frames.
	/// </summary>
	void RemoveDeleted()
	{
		if(charactersToDelete.Count > 0)
		{
			CombatEntity dead = charactersToDelete[0];

			charactersToDelete.RemoveAt(0);
			Destroy(dead.gameObject);
		}
	}

	private OutroCameraController m_outro;

	/// <summary>
	/// Starts an outro; it is played from Update and, if it asks to, completes the mission at its end.
	/// </summary>
	public void SetOutro(OutroCameraController outro)
	{
		m_outro = outro;
	}

	/// <summary>
	/// Each frame runs stages first, then the outro, loot, debug input, effects, indicators and the
	/// revive countdown.
	/// </summary>
	void Update()
	{
		// Unhandled NGUI touches go to this object, which is how OnPress, OnClick and OnDrag
		// receive them.
		UICamera.fallThrough = gameObject;

		UpdateStage();

		// The outro's Update returns true when it is done; a mission-completing outro triggers
		// completion unless the game is already over, and the outro is dropped either way.
		if (m_outro != null && m_outro.Update(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()))
		{
			if (m_outro.CompletesMission && !IsGameOver())
			{
				TriggerMissionComplete();
			}
			m_outro = null;
		}

		lootManager.Update();
		ProcessInput();
		effectsManager.Process();
		groupIndicatorManager.Process();

		// The revive window counts down on game time and can end slightly below zero.
		if(m_reviveRaidersTimer > 0f)
		{
			m_reviveRaidersTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		}

		// Update the health if we have the interface up
		if (OptionsCheats.inCombatDebugEnabled == true)
		{
			float healthNow = 0;
			float healthMax = 0;

			foreach (CombatGroup cgroup in playerGroups)
			{
				foreach (CombatEntity entity in cgroup.GetMembers())
				{
					healthNow += entity.CurrentData.CurrentHealth;
					healthMax += entity.CurrentData.GetStat(StatType.Health);
				}
			}

			// The debug gauge shows total player health in percent, rounded down: 150 of 200 shows
			// 75.
			MonoSingleton<App>.Instance.OptionsCheats.SetHealthGaugeValue(Mathf.Floor(healthNow / healthMax  * 100f));
		}
	}

	/// <summary>
	/// Applies the removals queued this frame to the alliance and enemies lists, destroys one
	/// queued GameObject and resets the per-frame entity creation count.
	/// </summary>
	void LateUpdate()
	{
		CombatEntity.s_toRemove.Clear();

		for (int i = 0; i < removeList.Count; ++i)
		{
			CombatAlliance ourAlliance = removeList[i].Alliance;
			alliesLists[(int)ourAlliance].Remove(removeList[i]);

			for (int j = 0; j < (int)CombatAlliance.Count; ++j)
			{
				enemiesLists[j].Remove(removeList[i]);
			}
		}
		removeList.Clear();

		RemoveDeleted();

		m_entityCreationSemaphore = 0;
	}

	/// <summary>
	/// Spawns a non-roster unit at spawn on the given path. The level is capped at the game's
	/// maximum; Enemy units get a level-based customisation and the Generic animation set when none
	/// is given. Stats are scaled by the Colosseum wave modifier or by the map location's modifier
	/// for the mission difficulty.
	/// </summary>
	public CombatEntity DeployUnit(string name, CharacterData enemy, CombatPath path, bool reversed, int charLevel, Vector3 spawn, int spawnIndex, CombatState defaultState)
	{
		GameObject skeletonToInstantiate = GetSkeletonPrefab(enemy);
		GameObject _go = (GameObject)Instantiate(skeletonToInstantiate, spawn, Quaternion.Euler(90, 0, 0));
		CharacterCustomisationInstance cust;

		BaseCharacterController bcc = _go.GetComponent<BaseCharacterController>();
		bcc.animationBaseName = enemy.animationBaseName;
		
		cust = null;
		charLevel = Mathf.Min(charLevel, MonoSingleton<App>.Instance.GameDB.GetCharacterMaxLevel());
		if (enemy.entityType == CombatEntityType.Enemy)
		{
			if (bcc.animationBaseName == string.Empty)
			{
				bcc.animationBaseName = "Generic";
			}

			CharacterCustomisation yourCust = MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation(enemy.charId, charLevel);
			cust = new CharacterCustomisationInstance(yourCust);
		}

		float statsModifier = 0f;

		if (MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsColosseum)
		{
			statsModifier = MonoSingleton<App>.Instance.GameDB.GetColosseumWaveData(MonoSingleton<App>.Instance.MissionManager.LastStartedMission.WaveId).enemyStatsMod;
		}
		else
		{
			statsModifier = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation().GetEnemyStatsModifier(MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel);
		}

		CharacterCurrentData currentData = new CharacterCurrentData(enemy.charId, string.Empty, string.Empty, enemy, cust, charLevel, statsModifier);
		
		bcc.SetSkeletonName(currentData.Data.skeletonPrefab);
		if (bcc is OscarCharacterController)
		{
			OscarCharacterController occ = bcc as OscarCharacterController;
			occ.ResetCustomisations();
			occ.SetCustomisation(currentData.Customisation);
		}

		// The GameObject is then named as name, spawn index in brackets, a dash and the entity
		// index, for example Archer (2)-17.
		CombatEntity entComp = _go.GetComponent<CombatEntity>();

		// Change the name of the enemy to include the spawner index.
		_go.name = name + " (" + spawnIndex + ")-" + entComp.Index;
		entComp.enabled = true;
		entComp.CurrentData = currentData;

		entComp.EntityType = enemy.entityType;
		entComp.Alliance = enemy.defaultAlliance;
		entComp.Behaviour = enemy.defaultBehaviour;

		CombatSceneObject sceneObj = _go.GetComponentInChildren<CombatSceneObject>();
		sceneObj.enabled = true;
		
		entComp.SetupNavigation(path, reversed);
		entComp.SetupLOSObstruction();
		
		BoxCollider box = _go.GetComponent<BoxCollider>();
		if (box != null)
		{
			box.enabled = true;
			box.size = new Vector3(1.0f, 1.0f, 1.0f);
		}

		bcc.Initialise(true);
		// Towers and object-like types only idle; player-controllable units get Idle as default
		// with FollowPath pushed on top, and other units take FollowPath as their default.
		if (entComp.EntityType == CombatEntityType.Tower || entComp.EntityType == CombatEntityType.DestroyableObject || entComp.EntityType == CombatEntityType.Hideout || entComp.EntityType == CombatEntityType.UseableObject)
		{
			entComp.StartDefaultState(CombatState.Idle);
		}
		else
		{
			if (entComp.IsPlayerControllable)
			{
				if (entComp.DefaultState != CombatState.Invalid)
				{
					entComp.ClearStates();
				}

				entComp.StartDefaultState(CombatState.Idle);
				entComp.PushOnDefaultOrSwapState(CombatState.FollowPath);
			}
			else
			{
				entComp.StartDefaultState(CombatState.FollowPath);
			}

			// A given defaultState is pushed on top as the unit's first active state.
			if (defaultState != CombatState.Invalid) // this could be dangerous as we are entering a state that might not be compatible with the current path, and interrupted to this stage.
			{
				entComp.Push(defaultState);
			}
		}

		return entComp;
	}

	private void OnLootDropped(CombatEntity ce, LootObject lo)
	{
		// One in which the stage has ended and we do a stage end pickup.
		if (battleStage == BattleStage.VICTORY)
		{
			// Loot dropped during VICTORY is picked up at once for ce.
			LootManager.PickUpLoot(lo, ce);
		}
	}


	/// <summary>
	/// Spawns one enemy as its own group at the path start, the far end when reversed, with the
	/// invalid spawner ID, counts it on the path and fires OnEnemyGroupDeployed.
	/// </summary>
	public CombatEntity DeployEnemy(CharacterData desc, CombatPath path, int enemyLevel, bool reversed, CombatState defaultState = CombatState.Invalid)
	{
		CombatGroup newlyCreatedGroup = new CombatGroup(null, enemyLevel, cInvalidSpawnerID);
		CombatEntity newEnt = DeployUnit(desc.charId, desc, path, reversed, enemyLevel, path.GetFirstNode(reversed).pos, cInvalidSpawnerID, defaultState);
		newlyCreatedGroup.Add(newEnt);
		path.IncrementNumberOfGroupsOnPath();

		if (OnEnemyGroupDeployed != null)
			OnEnemyGroupDeployed(cInvalidSpawnerID, newlyCreatedGroup);


		return newEnt;
	}

	/// <summary>
	/// Reports extra entities created at runtime, so that OnEnemyGroupDeployed fires the first time they appear to the mission.
	/// </summary>
	/// <param name="grp"></param>
	public void ReportDeployment(CombatGroup grp)
	{
		if (OnEnemyGroupDeployed != null)
			OnEnemyGroupDeployed(grp.GetSpawnerID(), grp);
	}

	/// <summary>
	/// Indicators are created only when effects are enabled in the session options.
	/// </summary>
	public void AddIndicator(CombatGroup cgroup, ObjectiveType type, GameObject obj = null)
	{
		if (MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive)
		{
			groupIndicatorManager.CreateIndicator(cgroup, type, obj);
		}
	}

	/// <summary>
	/// True while any hero is alive or waiting for revival; UpdateStage ends the mission as
	/// PLAYERDEAD when it turns false.
	/// </summary>
	public bool AnyPlayerControllableLeft()
	{
		for (int i = 0; i < playerGroups.Count; i++)
		{
			var group = playerGroups[i].GetMembers();
			for (int j = 0; j < group.Count; j++)
			{
				if (group[j].IsAlive || group[j].WaitingForRevival)
				{
					if (group[j].IsHero == true)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Short form with no exclusion check and no follow-up state.
	/// </summary>
	public void TriggerRadiusDamage(int damage, float radius, int coneFOV, Vector3 pos, CombatAlliance attackerAlliance, CombatEntity attacker, string attachParticle, bool pushback, int damageLayerMask = (int)SurfaceLayer.Ground)
	{
		TriggerRadiusDamage(damage, radius, coneFOV, pos, attackerAlliance, attacker, attachParticle, pushback, damageLayerMask, null, CombatState.Invalid, null);
	}

	/// <summary>
	/// Applies area damage to the attacker's enemies. A target must be damageable on the layer
	/// mask, not be the attacker, pass excludeCheck (true keeps it), lie within radius of pos
	/// measured to its edge and, unless coneFOV is 360, sit inside the attacker's facing cone of
	/// half coneFOV.
	/// </summary>
	public void TriggerRadiusDamage(int damage, float radius, int coneFOV, Vector3 pos, CombatAlliance attackerAlliance, CombatEntity attacker, string attachParticle, bool pushback, int damageLayerMask, Predicate<CombatEntity> excludeCheck, CombatState nextState, CombatStateParams nextStateParams)
	{
		List<CombatEntity> enemies = GetActiveEnemies(attackerAlliance);
		foreach (CombatEntity enemy in enemies)
		{
			if (enemy.IsDamageable(damageLayerMask))
			{
				if (enemy != attacker)
				{
					if (excludeCheck == null || excludeCheck(enemy))
					{
						float dist = enemy.GetDistanceExcludingMyRadius(pos);
						if (dist < radius)
						{
							// The cone test reads attacker.Controller, so attacker has to be set
							// whenever coneFOV is not 360.
							bool inFov = coneFOV == 360 || attacker.Controller.IsLookingTowards(enemy.transform.position, coneFOV / 2);
							if (inFov == true)
							{
								if (attachParticle != string.Empty)
								{
									enemy.CreateParticleOnCharacterAttach(attachParticle);
								}
											
								bool processDamage = true;
								if (attacker != null && attacker.ActivePower != null)
								{
									// A Charge power hits with the third flag set when the target
									// is already dazed; a Throw power hits with the four-argument
									// form, and a target it fails to hit is forced to attack the
									// attacker instead.
									if (attacker.ActivePower.Data.powerName == "Charge")
									{
										enemy.InflictDamage(damage, attacker, (enemy.EffectController.HasStatusEffect(CombatStatusEffectType.Daze) == true));
										processDamage = false;
									}
									else if (attacker.ActivePower.Data.powerName == "Throw")
									{
										// Less damage to people who can see the guy.
										bool hit = enemy.InflictDamage(damage, attacker, false, false);
										if (hit == false)
										{
											// if the enemy is not hit - we are going to force him.
											enemy.ProcessEvent(new CombatEventAttackOrder(attacker, true, true));
											processDamage = false;
										}
									}
								}

								if (processDamage == true)
								{
									enemy.InflictDamage(damage, attacker, false);
								}
								// NOTE: If pushback is true we expect nextState to be an empty state that relies on the repulsed state to transition as daze is being handled by the characters nextstate

								if (pushback == false && nextState == CombatState.Dazed)
								{
									// Without pushback, a Dazed next state is applied at once as a
									// daze status effect using the duration from nextStateParams,
									// which then has to be CombatStateDazedParams.
									enemy.ProcessEvent(new CombatEventStatusEffect(string.Empty, CombatStatusEffectType.Daze, (nextStateParams as CombatStateDazedParams).Duration)); // this should be generaterd from nextstate params
								}

								// Not that I like it, but you do what you need to do to get the functionality implmented
								if (CombatEntity.IsEnableForCombat(attacker))
								{
									attacker.ProcessDamageBuffs(damage, enemy);
								}

								// Pushback
								if (pushback && enemy.IsMobile && !enemy.IsCart && enemy.ActivePower == null && CombatEntity.IsEnableForCombat(enemy))
								{
									// Pushback weakens with distance: strength is radius times (1
									// - dist / radius), so radius 10 at distance 4 pushes 6 units.
									Vector3 direction = (enemy.transform.position - pos).normalized;
									float amount = 1f - (dist / radius);
									float strength = radius * amount;
									enemy.ProcessEvent(new CombatEventRepulse(new CombatStateRepulsedParams(direction * strength, 0.5f, nextState, nextStateParams)));
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Heals each player entity still enabled for combat; knocked-out and removed ones get nothing.
	/// </summary>
	public void HealRaiders(int healPerRaider)
	{
		// this is not healing characters that has been removed.
		for (int i = 0; i < playerGroups.Count; i++)
		{
			var group = playerGroups[i].GetMembers();
			for (int j = 0; j < group.Count; j++)
			{
				if (CombatEntity.IsEnableForCombat(group[j]))
				{
					group[j].HealAmount(healPerRaider);
				}
			}
		}
	}

	/// <summary>
	/// Pushes mobile, non-cart enemies without an active power that are within radius of center by
	/// the full maxRepulseDistance, with no falloff; nextState tells the repulse what follows.
	/// includeBombs also repulses repulsable active missiles, twice as far.
	/// </summary>
	public void RepulseAndDazeEntities(CombatAlliance attackerAlliance, CombatEntity attacker, float radius, Vector3 center, float maxRepulseDistance, bool includeBombs, CombatState nextState, CombatStateParams nextStateParams, int surfaceLayerMask = (int)SurfaceLayer.Ground)
	{
		List<CombatEntity> enemies = GetActiveEnemies(attackerAlliance);
		foreach (CombatEntity enemy in enemies)
		{
			if (enemy != attacker && enemy.IsDamageable(surfaceLayerMask))
			{
				float dist = enemy.GetDistanceExcludingMyRadius(center);
				if (dist < radius && enemy.IsMobile && !enemy.IsCart && enemy.ActivePower == null)
				{
					Vector3 direction = (enemy.transform.position - center).normalized;
					// NOTE: Daze now will be determined at the repulsed stage to daze

					enemy.ProcessEvent(new CombatEventRepulse(new CombatStateRepulsedParams(direction * maxRepulseDistance, 0.5f, nextState, nextStateParams)));
				}
			}
		}

		if (includeBombs)
		{
			// This is somewhat weird, shouldn't be dealt with this way.
			for (int i = 0; i < m_activeMissiles.Count; ++i)
			{
				if (m_activeMissiles[i] != null && m_activeMissiles[i].gameObject.activeSelf && m_activeMissiles[i].CanBeRepulsed && attacker.GetDistanceExcludingMyRadius(m_activeMissiles[i].transform.position) < radius)
				{
					Vector3 direction = (m_activeMissiles[i].transform.position - center).normalized;
					m_activeMissiles[i].Repulse(direction * maxRepulseDistance * 2, 0.5f);
				}
			}
		}
	}

	/// <summary>
	/// Heals everyone in that alliance list by a percentage.
	/// </summary>
	public void HealAll(CombatAlliance side, int healthInc)
	{
		foreach (CombatEntity combatEntity in alliesLists[(int)side])
		{
			combatEntity.HealPercentage(healthInc);
		}
	}

	/// <summary>
	/// Revives each raider waiting for revival and closes the revive window.
	/// </summary>
	public void ReviveKnockedOutRaiders()
	{
		for (int i = 0; i < playerGroups.Count; i++)
		{
			var group = playerGroups[i].GetMembers();
			for (int j = 0; j < group.Count; j++)
			{
				if (group[j].WaitingForRevival)
				{
					ReviveCharacter(group[j]);
				}
			}
		}

		m_reviveRaidersTimer = 0f;
	}

	/// <summary>
	/// The price is looked up by total revives including earlier ones this combat: reviving 2 after
	/// 3 already revived looks up 5.
	/// </summary>
	public int GetCostToReviveRaiders(int numRaiders)
	{
		return MonoSingleton<App>.Instance.GameDB.GetIngameReviveCostData(numRaiders + m_revivedRaidersCount);
	}

	/// <summary>
	/// Forwards area entry to the running mission script, if one is attached.
	/// </summary>
	public void OnEntityEntered(CombatEntity entity, string name)
	{
		if (currentMission != null)
		{
			currentMission.OnEntityEntered(entity, name);
		}
	}

	public void OnEntityExited(CombatEntity entity, string name)
	{
		if (currentMission != null)
		{
			currentMission.OnEntityExited(entity, name);
		}
	}

	/// <summary>
	/// m_skipIntro is read by GoBackToTree after the fade: a skipped intro goes straight to the Tree.
	/// </summary>
	public void EndIntro(bool skippingIntro)
	{
		// The page number returns to 1 before leaving for BACKTOTREE.
		m_currentPageNumber = 1;
		m_skipIntro = skippingIntro;

		SetNextStage(BattleStage.BACKTOTREE);
	}

	void DebugShowEntityStats(CombatEntity enemyObj)
	{
		MonoSingleton<App>.Instance.OptionsCheats.ShowCombatEntityDebugPanel(enemyObj);
	}

	/// <summary>
	/// Editor gizmos: one sphere of radius 10 at each escape point.
	/// </summary>
	protected void OnDrawGizmos()
	{
		foreach(Vector3 point in m_escapePoints)
		{
			Gizmos.DrawSphere(point, cTouchDistThreshold);
		}
	}
}
