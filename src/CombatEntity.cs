/*
 * Runs one combat unit as a stack-based state machine: Awake registers a state object for each
 * CombatState value, and a default state plus pushed or swapped states then run each frame between
 * PreUpdate, DoUpdate, PostUpdate and DoLateUpdate. PreUpdate drives timers, agro decay, throttled
 * sight checks, powers and the range finder; ProcessSight turns enemy positions into spotted,
 * acquired and aggressive-range events. ProcessEvent updates the unit's own knowledge, hands each
 * event to the current state and changes state only when the state does not consume it. Animation
 * events only raise flags, and DoLateUpdate acts on them: hit, critical and damage rolls go
 * through DamageTarget into the target's InflictDamage, which can push Fleeing or Dying. Each
 * unit's m_knownEnemies table is mirrored by the enemy's m_damageReceived table, which also holds
 * agro, and static scratch lists are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using P31.Localisation;
using UnityEngine;

/// <summary>
/// The character controller is fetched in Awake without a check and is used throughout for
/// animations, facing and the health bar, so the attribute makes Unity add one whenever this
/// component is added.
/// </summary>
[RequireComponent(typeof(BaseCharacterController))]
public class CombatEntity : StateMachine
{
    /// <summary>
    /// Prefab spawned by DropWeaponFx once for each breakable weapon; its child sprite is switched
    /// to that weapon's icon and the copy is destroyed after 3 seconds.
    /// </summary>
    [SerializeField]
    private GameObject m_dropWeaponsFx = null;

    [SerializeField]
    private GameObject m_popNumberEffect = null;

    /// <summary>
    /// Assigned in the inspector rather than fetched, so it must be set on the prefab: DoUpdate
    /// calls UpdateEffects on it every unpaused frame, and DisableForCombat and KnockOut shut it
    /// down.
    /// </summary>
    [SerializeField]
    private CombatEntityEffectController m_effectController = null;

    [SerializeField]
    private Transform m_healthBarContainer = null;

    /// <summary>
    /// Static, so a single subscription hears revivals of every entity; Revive raises it last,
    /// after health, sight and the state stack have been restored.
    /// </summary>
    public static Action<CombatEntity> OnRevived;

    /// <summary>
    /// Raised from the DoSpecialDamage animation event before the special attack is flagged for
    /// DoLateUpdate, so listeners run inside the animation callback.
    /// </summary>
    public Action OnSpecialDamage;

    /// <summary>
    /// GetBestEnemy scores each aware, non-fleeing enemy out of cTotalScore: the distance part is
    /// worth cScoreDist times 100 and the attacker-count part cScoreNumber times 100, so up to 50
    /// points each.
    /// </summary>
    private const float cScoreDist = 0.5f;

    private const float cScoreNumber = 0.5f;

    /// <summary>
    /// Also turns 0..1 fractions into percentages: accuracy and dexterity stats, normalised health
    /// for body-part and particle specs, critical chance from a dot product, and the agro and flee
    /// percent rules.
    /// </summary>
    private const float cTotalScore = 100.0f;

    /// <summary>
    /// An enemy already targeted by this many attackers or more gets no attacker-count points in
    /// GetBestEnemy; with 1 attacker it keeps 1 - 1/3 of them.
    /// </summary>
    private const int cMaxNumTargetting = 3;

    /// <summary>
    /// Distance at which the distance part of the GetBestEnemy score reaches zero; at 100 units an
    /// enemy keeps 0.8 of those points.
    /// </summary>
    private const float cMaxDistance = 500.0f;

    private const int cMaxDebugLogEntries = 50;

    /// <summary>
    /// Sight is processed once every this many PreUpdate calls; Awake hands out starting counters 0
    /// to 9 in turn so entities created together spread their sight checks over different frames.
    /// </summary>
    private const int cProcessVisionLoopMinCount = 10;

    /// <summary>
    /// Margin that keeps boundary checks from flipping every frame: the aggressive-range flag sets
    /// below the range but clears only at range plus 3, joining the leader ends 3 inside the return
    /// range, and AI units spot enemies closer than 3 even outside their view cone.
    /// </summary>
    private const float cDistanceHysteresis = 3.0f;

    /// <summary>
    /// Sequence number taken from the static counter in the constructor; the counter counts every
    /// instance ever created and is never reset here.
    /// </summary>
    private int m_index;

    private BaseCharacterController m_controller;

    private CombatGroup m_group;

    private Character m_treeCharacter;

    private CharacterCurrentData m_currentData;

    private bool m_isHero;

    /// <summary>
    /// Starts on the NumTypes sentinel, which none of the type checks such as IsHuman or
    /// IsNeutralObject match, until a spawner assigns EntityType.
    /// </summary>
    private CombatEntityType m_entityType = CombatEntityType.NumTypes;

    /// <summary>
    /// Alliance and behaviour start on Num sentinels, so IsPlayerAlly and IsPlayerControllable are
    /// false until they are assigned.
    /// </summary>
    private CombatAlliance m_alliance = CombatAlliance.Num;

    private CombatBehaviour m_behaviour = CombatBehaviour.Num;

    private int m_spawnedCombatPageIndex;

    private int m_heroIndex = -1;

    private CombatRangeFinder m_rangeFinder;

    private CombatEntity m_attachedEntity;

    private CombatEntity m_parentEntity;

    /// <summary>
    /// Missiles fired or dropped by this entity; disabling, knock-out and waiting for the leader
    /// tell each one whose shooter is still this entity that its shooter left combat, then the list
    /// is emptied.
    /// </summary>
    private List<MissileLogic> m_missiles = new List<MissileLogic>();

    /// <summary>
    /// Names of the sound banks loaded for this entity, used as the lookup list for every SFX call;
    /// a non-empty list stops LoadSoundBanks from loading again.
    /// </summary>
    private List<string> m_soundBanks = new List<string>();

    private bool m_running;

    private bool m_invisible;

    private bool m_isAlive = true;

    private bool m_canDropLoot = true;

    private bool m_canBeKilled = true;

    private bool m_canBeEnabled = true;

    private bool m_allowMovement;

    /// <summary>
    /// Master combat switch: cleared by SetDisabledFlag, set by SetEnableFlag and EnterPlayArea.
    /// While false, PreUpdate does nothing, InflictDamage ignores damage and flagged attacks are
    /// skipped.
    /// </summary>
    private bool m_enableForCombat;

    /// <summary>
    /// State at the bottom of the stack; PushOnDefaultOrSwapState compares against it, and
    /// ClearStates resets it to Invalid so StartOrRestartDefault can tell a first start from a
    /// restart.
    /// </summary>
    private CombatState m_defaultCombatState;

    private bool m_tapDisabled;

    /// <summary>
    /// Number of units hidden inside; while above zero every movement animation name chosen by
    /// SteerTowardsDestination gets the "Full" suffix.
    /// </summary>
    private int m_numHidingInside;

    private CombatEntity m_using;

    private Transform m_transform;

    private CombatMovement m_movementController;

    private NavMeshObstacle m_navMeshObstacle;

    private CombatPath m_path;

    private bool m_enteredPlayArea;

    /// <summary>
    /// Set by JoinLeader and cleared by ProcessSight once the leader is within the return range
    /// minus the hysteresis; while it is set OnTargetLost won't start another join.
    /// </summary>
    private bool m_joiningLeader;

    private bool m_hasRunAni;

    private bool m_hasFleeAni;

    private bool m_hasBasicAttackAni;

    private Vector3 m_deploymentOffset = Vector3.zero;

    /// <summary>
    /// Zero until SetupNavigation copies it from the nav mesh obstacle or, when there is one, the
    /// movement controller's agent; every "excluding radius" distance subtracts it.
    /// </summary>
    private float m_navMeshRadius;

    private bool m_hasSight;

    private bool m_enableForCutscene;

    private bool m_stateChangedForCutscene;

    private bool m_canSeeThroughObstacles;

    /// <summary>
    /// Enemies this entity knows of, keyed by entity with an EnemyRecord value. The
    /// m_knownEnemies[enemy] == null tests rely on the Hashtable indexer returning null for a
    /// missing key instead of throwing.
    /// </summary>
    private Hashtable m_knownEnemies = new Hashtable();

    /// <summary>
    /// Mirror of the enemies' known tables: a key exists for each enemy that has this entity in its
    /// m_knownEnemies, and the value is the agro that enemy built by damaging this entity, raised
    /// by AddDamage and decayed in PreUpdate.
    /// </summary>
    private Dictionary<CombatEntity, float> m_damageReceived = new Dictionary<CombatEntity, float>(100);

    /// <summary>
    /// Once RemoveSight clears it, ActivateSight can never give sight back.
    /// </summary>
    private bool m_canSee = true;

    /// <summary>
    /// PreUpdate calls left until the next ProcessSight.
    /// </summary>
    private int m_processVisionCounter;

    private bool m_alwaysVisible;

    /// <summary>
    /// Seconds until the next proximity scan of an explosive unit; Awake randomises it between 0
    /// and 1 so bombs spawned together don't scan on the same frame, and each scan resets it to 1.
    /// </summary>
    private float m_proxiCheck = 1.0f;

    /// <summary>
    /// Fuse countdown for a proximity explosion; it only counts while above float.Epsilon, so the
    /// -1 start means no fuse is lit.
    /// </summary>
    private float m_explosionDelay = -1.0f;

    /// <summary>
    /// Vision range and half view angle, recomputed every PreUpdate from character data and the
    /// FocusedAggressive modifiers; -1 until the first update.
    /// </summary>
    private float m_fovRange = -1.0f;

    private float m_fovAngle = -1.0f;

    /// <summary>
    /// Seconds until the next agro decay step; Awake gives it a random start from FGRandom and each
    /// step adds one second.
    /// </summary>
    private float m_decreaseAgroTimer;

    private bool m_showBombRange = true;

    /// <summary>
    /// Entity credited with the kill: set when damage drops health to zero or when an enemy
    /// triggers a proximity fuse, and used by Explode as the missile's shooter.
    /// </summary>
    private CombatEntity m_killedBy;

    private CombatEntity m_currentTarget;

    private bool m_targetLocked;

    /// <summary>
    /// How many entities currently have this one as CurrentTarget; ChangeTarget decrements it on
    /// the old target and increments it on the new one, and GetBestEnemy prefers enemies with fewer
    /// attackers.
    /// </summary>
    private int m_numAttackers;

    /// <summary>
    /// Seconds during which the next attack is forced to hit and to be critical;
    /// WasCurrentHitACritical zeroes it once used and PreUpdate counts it down.
    /// </summary>
    private float m_criticalTimer;

    /// <summary>
    /// Gate for ProcessEvent: while false every incoming event is dropped.
    /// </summary>
    private bool m_canProcessEvents;

    /// <summary>
    /// Relayed events waiting to be broadcast to nearby allies, counted down each PreUpdate;
    /// BecomePassive discards them.
    /// </summary>
    private List<CombatDelayedEvent> m_delayedEvents = new List<CombatDelayedEvent>();

    private SpecialPower m_activePower;

    /// <summary>
    /// Scratch list of candidate powers, refilled by each ChooseAndActivateRandomReadyPower call so
    /// no list is allocated per call.
    /// </summary>
    private List<SpecialPower> m_tempSpePowerList = new List<SpecialPower>(5);

    private List<SpecialPower> m_powerList = new List<SpecialPower>();

    /// <summary>
    /// Sound requested before Start, when the banks aren't loaded yet; only the latest request is
    /// kept, and Start plays it unless it is Invalid.
    /// </summary>
    private ESFXEvent m_queuedSound;

    private bool m_hasStarted;

    private CombatEffect m_specialEffect;

    /// <summary>
    /// Index into the character's particle specs of the effect held in m_specialEffect, or -1 when
    /// none is shown.
    /// </summary>
    private int m_specialEffectIndex = -1;

    private bool m_specialParticlesActive;

    /// <summary>
    /// Animation whose length GetAttackTime compares with the attack interval; it can be changed
    /// through CurrentWeaponAnimationString.
    /// </summary>
    private string m_weaponAttackAnimation = "Attack";

    /// <summary>
    /// Flags raised by animation events and acted on in DoLateUpdate, after the state machine's
    /// update for that frame; if both are set the normal attack runs first and the special one
    /// waits for a later frame.
    /// </summary>
    private bool m_executeAttack;

    private bool m_executeSpecialAttack;

    /// <summary>
    /// Unity creates components itself, so this runs once per instance: force-fleeing is allowed by
    /// default and each instance takes the next index.
    /// </summary>
    private CombatEntity()
    {
        AllowForceFleeing = true;
        m_index = m_numEntites++;
    }

    /// <summary>
    /// Static scratch lists shared by every entity, cleared at the start of each GetBestEnemy and
    /// by ClearDependancies, so their contents mean something only during one call.
    /// </summary>
    private static List<CombatEntity> s_nextTargets = new List<CombatEntity>();

    private static List<CombatEntity> s_fleeingTargets = new List<CombatEntity>();

    /// <summary>
    /// Delayed events that have fired and must leave m_delayedEvents; shared by all entities and
    /// emptied by ClearDependancies.
    /// </summary>
    public static List<CombatDelayedEvent> s_toRemove = new List<CombatDelayedEvent>();

    private static List<CombatEntity> s_friendsEnemies = new List<CombatEntity>();

    private static int m_numEntites = 0;

    /// <summary>
    /// Rotating counter used by Awake to stagger sight checks: the first entity starts at 0, the
    /// tenth at 9 and the eleventh at 0 again.
    /// </summary>
    private static int s_processVisionLoopToken = 0;

    /// <summary>
    /// Null-safe combat check, usable on targets that may already be gone.
    /// </summary>
    public static bool IsEnableForCombat(CombatEntity entity)
    {
        return entity != null && entity.IsEnable;
    }

    /// <summary>
    /// Distance on the ground plane only, ignoring height: from (0, 5, 0) to (3, 0, 4) gives 5.
    /// </summary>
    public static float GetDistanceBetween(Vector3 pt1, Vector3 pt2)
    {
        float deltaX = pt2.x - pt1.x;
        float deltaZ = pt2.z - pt1.z;
        return Mathf.Sqrt((deltaX * deltaX) + (deltaZ * deltaZ));
    }

    /// <summary>
    /// Squared ground distance for the range tests below, which compare against a squared range
    /// instead of taking a square root.
    /// </summary>
    public static float GetSqrDistanceBetween(Vector3 pt1, Vector3 pt2)
    {
        float deltaX = pt2.x - pt1.x;
        float deltaZ = pt2.z - pt1.z;
        return (deltaX * deltaX) + (deltaZ * deltaZ);
    }

    /// <summary>
    /// Empties the static lists shared by all entities so they no longer hold references to
    /// entities or delayed events.
    /// </summary>
    public static void ClearDependancies()
    {
        s_fleeingTargets.Clear();
        s_friendsEnemies.Clear();
        s_nextTargets.Clear();
        s_toRemove.Clear();
    }

    /// <summary>
    /// Private, but other CombatEntity instances may read it, which GetBestEnemy does on enemies.
    /// </summary>
    private int NumAttackers
    {
        get
        {
            return m_numAttackers;
        }
    }

    private void IncreaseAttackerCount()
    {
        ++m_numAttackers;
    }

    private void DecreaseAttackerCount()
    {
        --m_numAttackers;
    }

    public int Index
    {
        get
        {
            return m_index;
        }
    }

    public BaseCharacterController Controller
    {
        get
        {
            return m_controller;
        }
    }

    public Character TreeCharacter
    {
        get
        {
            return m_treeCharacter;
        }
        set
        {
            m_treeCharacter = value;
        }
    }

    public int SpawnedCombatPageIndex
    {
        get
        {
            return m_spawnedCombatPageIndex;
        }
    }

    public bool IsHero
    {
        get
        {
            return m_isHero;
        }
        set
        {
            m_isHero = value;
        }
    }

    public int HeroIndex
    {
        get
        {
            return m_heroIndex;
        }
        set
        {
            m_heroIndex = value;
        }
    }

    public CombatMovement MovementController
    {
        get
        {
            return m_movementController;
        }
    }

    public CombatEntityEffectController EffectController
    {
        get
        {
            return m_effectController;
        }
    }

    public CombatRangeFinder RangeFinder
    {
        get
        {
            return m_rangeFinder;
        }
    }

    public GameObject Marker { get; set; }

    public bool IgnorePathActions { get; set; }

    /// <summary>
    /// In combat and not fleeing; OnTargetLost, ArrivedAtDestGroup, CanReactToGrenade and the hero
    /// range finder check it before acting on orders.
    /// </summary>
    public bool IsControllable
    {
        get
        {
            return m_enableForCombat && !IsFleeing;
        }
    }

    public bool IsRunning
    {
        get
        {
            return m_running;
        }
        set
        {
            m_running = value;
        }
    }

    public bool IsFleeing
    {
        get
        {
            return CurrentState == CombatState.Fleeing;
        }
    }

    public bool AllowForceFleeing { get; set; }

    public bool ForceFleeingAni { get; set; }

    /// <summary>
    /// True while the flee animation should play, either because the unit is in Fleeing or because
    /// ForceFleeingAni was set.
    /// </summary>
    public bool IsPlayingFleeingAni
    {
        get
        {
            return ForceFleeingAni || IsFleeing;
        }
    }

    public bool IsDead
    {
        get
        {
            return !m_isAlive;
        }
    }

    public bool IsAlive
    {
        get
        {
            return m_isAlive;
        }
        set
        {
            m_isAlive = value;
        }
    }

    public bool WaitingForRevival { get; set; }

    public bool IsActive
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public bool IsInvisible
    {
        get
        {
            return m_invisible;
        }
        set
        {
            m_invisible = value;
        }
    }

    /// <summary>
    /// Needs a group to be assigned; compares with the leader the group reports.
    /// </summary>
    public bool IsGroupLeader
    {
        get
        {
            return m_group.GetLeader() == this;
        }
    }

    /// <summary>
    /// Combat-enabled needs both the external CanBeEnabled switch and the internal combat flag.
    /// </summary>
    public bool IsEnable
    {
        get
        {
            return m_canBeEnabled && m_enableForCombat;
        }
    }

    /// <summary>
    /// Acquiring and spotting need the unit in combat and visible; CanBeEngaged also needs tapping
    /// enabled, which AttachEntity turns off for carried units.
    /// </summary>
    public bool CanBeAcquired
    {
        get
        {
            return m_enableForCombat && !m_invisible;
        }
    }

    public bool CanBeSpotted
    {
        get
        {
            return m_enableForCombat && !m_invisible;
        }
    }

    public bool CanBeEngaged
    {
        get
        {
            return m_enableForCombat && !m_invisible && !m_tapDisabled;
        }
    }

    public bool CanDropLoot
    {
        get
        {
            return m_canDropLoot;
        }
        set
        {
            m_canDropLoot = value;
        }
    }

    public bool AlwaysVisible
    {
        get
        {
            return m_alwaysVisible;
        }
        set
        {
            m_alwaysVisible = value;
        }
    }

    public void AllowMovement(bool allowMovement)
    {
        m_allowMovement = allowMovement;
    }

    public bool ShouldShowCombatIndicator
    {
        get
        {
            return IsPlayerAgressiveUnit && IsHuman;
        }
    }

    public bool IsBeingTargetted
    {
        get
        {
            return m_numAttackers > 0;
        }
    }

    public bool CanRun
    {
        get
        {
            return m_hasRunAni;
        }
    }

    public bool HasBasicAttack
    {
        get
        {
            return m_hasBasicAttackAni;
        }
    }

    /// <summary>
    /// The three Burrower checks test the same class: CanAttackPassive lets ProcessSight consider
    /// Passive enemies, and CanBurrowUnderground adds the underground nav layer and allows
    /// BurrowIfPossible.
    /// </summary>
    public bool ShouldFleeDamage
    {
        get
        {
            return CurrentData.Data.classId == ECharacterClass.Burrower;
        }
    }

    public bool CanBurrowUnderground
    {
        get
        {
            return CurrentData.Data.classId == ECharacterClass.Burrower;
        }
    }

    public bool CanAttackPassive
    {
        get
        {
            return CurrentData.Data.classId == ECharacterClass.Burrower;
        }
    }

    public bool CanBeKilled
    {
        get
        {
            return m_canBeKilled;
        }
        set
        {
            m_canBeKilled = value;
        }
    }

    public bool CanBeEnabled
    {
        get
        {
            return m_canBeEnabled;
        }

        set
        {
            m_canBeEnabled = value;
        }
    }

    public bool IsAttachedToEntity
    {
        get
        {
            return m_parentEntity != null;
        }
    }

    public bool HasAttachedEntity
    {
        get
        {
            return m_attachedEntity != null;
        }
    }

    /// <summary>
    /// Layer costs are ignored when the class data says so or for the AnimalCroc character.
    /// </summary>
    public bool CanIgnoreLayerCosts
    {
        get
        {
            return m_currentData.ClassData.ignoreLayerCosts || m_currentData.Data.charId == "AnimalCroc";
        }
    }

    public bool TapDisabled
    {
        get
        {
            return m_tapDisabled;
        }

        set
        {
            m_tapDisabled = value;
        }
    }

    /// <summary>
    /// Allies can be tapped only if they are heroes; any tappable unit also needs tapping enabled
    /// and combat enabled.
    /// </summary>
    public bool IsTappable
    {
        get
        {
            return !m_tapDisabled && IsEnable && (m_alliance != CombatAlliance.Ally || IsHero);
        }
    }

    public bool CanPushUp
    {
        get
        {
            return !m_invisible && CurrentState != CombatState.UseObject;
        }
    }

    public bool IsPlayerAlly
    {
        get
        {
            return m_alliance == CombatAlliance.Ally;
        }
    }

    public bool IsPlayerControllable
    {
        get
        {
            return m_behaviour == CombatBehaviour.Controllable;
        }
    }

    public bool DestroyEquipmentOnDie { get; set; }

    public bool IsPlayerEnemyUnit
    {
        get
        {
            return m_alliance == CombatAlliance.Enemy;
        }
    }

    /// <summary>
    /// Non-allies that attack on sight; ShouldShowCombatIndicator narrows it further to humans.
    /// </summary>
    public bool IsPlayerAgressiveUnit
    {
        get
        {
            return m_alliance != CombatAlliance.Ally &&
                (m_behaviour == CombatBehaviour.Aggressive || m_behaviour == CombatBehaviour.FocusedAggressive);
        }
    }

    /// <summary>
    /// Any non-ally whose behaviour isn't None counts, Passive units included.
    /// </summary>
    public bool IsPlayerKillableUnit
    {
        get
        {
            return m_alliance != CombatAlliance.Ally && m_behaviour != CombatBehaviour.None;
        }
    }

    /// <summary>
    /// Neutral or unaligned destroyable objects, hideouts and useable objects; sight, target
    /// scoring, proximity fuses and the battle-joined check skip them.
    /// </summary>
    public bool IsNeutralObject
    {
        get
        {
            return (m_alliance == CombatAlliance.Neutral || m_alliance == CombatAlliance.None) &&
                (m_entityType == CombatEntityType.DestroyableObject ||
                m_entityType == CombatEntityType.Hideout ||
                m_entityType == CombatEntityType.UseableObject);
        }
    }

    public bool IsHuman
    {
        get
        {
            return m_entityType == CombatEntityType.Human;
        }
    }

    public bool IsAnimal
    {
        get
        {
            return m_entityType == CombatEntityType.Animal;
        }
    }

    public bool IsCart
    {
        get
        {
            return m_entityType == CombatEntityType.Cart;
        }
    }

    /// <summary>
    /// Needs a movement controller that is enabled and movement allowed, which SetupNavigation
    /// grants.
    /// </summary>
    public bool IsMobile
    {
        get
        {
            return m_movementController != null && m_movementController.enabled && m_allowMovement;
        }
    }

    /// <summary>
    /// Directional criticals in WasCurrentHitACritical apply only to targets for which this is
    /// true; the forced critical from the critical timer ignores it.
    /// </summary>
    public bool CanReceiveCritical
    {
        get
        {
            return !IsPlayerControllable && !IsPlayingSpecialPower && !IsNeutralObject && IsMobile && !IsCart;
        }
    }

    public bool IsExplosive
    {
        get
        {
            return CurrentData.GetClass() == ECharacterClass.Bomb || CurrentData.GetClass() == ECharacterClass.FungiBomb;
        }
    }

    public bool ExplodeOnProximity
    {
        get
        {
            // Bombs whose primary weapon explodes on proximity; DoUpdate runs
            // CheckExplodeOnProximity for them until they reach Dying.
            return IsExplosive && PrimaryWeapon.explodeOnProximity;
        }
    }

    public bool IsAggressive
    {
        get
        {
            return m_behaviour == CombatBehaviour.FocusedAggressive || m_behaviour == CombatBehaviour.Aggressive;
        }
    }

    public bool IsBoss
    {
        get
        {
            return CurrentData.GetClass() == ECharacterClass.DarkKnight;
        }
    }

    public bool IsWakaba
    {
        get
        {
            return m_currentData.Data.charId == "EvilWakabaLarge";
        }
    }

    public CombatEntity KilledBy
    {
        get
        {
            return m_killedBy;
        }
    }

    public bool HasWeapon
    {
        get
        {
            return m_currentData.HasWeapon;
        }
    }

    public EquipmentItem PrimaryWeapon
    {
        get
        {
            return m_currentData.GetPrimaryEquipment();
        }
    }

    public EquipmentItem SecondaryWeapon
    {
        get
        {
            return m_currentData.GetSecondaryEquipment();
        }
    }

    public float AttackTimer { get; set; }

    public bool IsPlayingSpecialPower
    {
        get
        {
            // The cast is reached only when the state reports Animation, so that state object must
            // be a CombatStateAnimation, as CreateState makes it.
            return CurrentState == CombatState.Animation && ((CombatStateAnimation) GetCurrentState()).IsPlayingSpecialPower;
        }
    }

    public SpecialPower ActivePower
    {
        get
        {
            return m_activePower;
        }
    }

    public List<SpecialPower> AllPowers
    {
        get
        {
            return m_powerList;
        }
    }

    public int NumHiders
    {
        get
        {
            return m_numHidingInside;
        }
        set
        {
            m_numHidingInside = value;
        }
    }

    public CombatEntity User
    {
        get
        {
            return m_using;
        }
        set
        {
            m_using = value;
        }
    }

    public bool HasSight
    {
        get
        {
            return m_hasSight;
        }
    }

    public bool HasEnabledForCutscene
    {
        get
        {
            return m_enableForCutscene;
        }
        set
        {
            m_enableForCutscene = value;
        }
    }

    public bool HasStateChangedForCutscene
    {
        get
        {
            return m_stateChangedForCutscene;
        }
        set
        {
            m_stateChangedForCutscene = value;
        }
    }

    public bool CanSeeThroughObstacles
    {
        get
        {
            return m_canSeeThroughObstacles;
        }
    }

    public CombatEffect AwareEffect { get; set; }

    public CombatPath Path
    {
        get
        {
            return m_path;
        }
    }

    public bool FollowPathBackwards { get; set; }

    public Vector3 DeploymentOffset
    {
        get
        {
            return m_deploymentOffset;
        }

        set
        {
            m_deploymentOffset = value;
        }
    }

    public Vector3 Velocity
    {
        get
        {
            return (m_movementController != null) ? m_movementController.Velocity : Vector3.zero;
        }
    }

    public bool HasPath
    {
        get
        {
            return m_movementController != null && m_movementController.HasPath;
        }
    }

    public int WalkableMask
    {
        get
        {
            return m_movementController.WalkableMask;
        }
    }

    public float NavMeshRadius
    {
        get
        {
            return m_navMeshRadius;
        }
    }

    public bool EnteredPlayArea
    {
        get
        {
            return m_enteredPlayArea;
        }
    }

    public bool JoiningLeader
    {
        get
        {
            return m_joiningLeader;
        }
    }

    public bool SpecialParticles
    {
        get
        {
            return m_specialParticlesActive;
        }

        // Turning on resets the index to -1 so UpdateSpecialParticles treats the current health
        // band as new and spawns its effect; turning off destroys any effect being shown.
        set
        {
            if (value)
            {
                m_specialEffectIndex = -1;
                m_specialParticlesActive = value;
                UpdateSpecialParticles();
            }
            else
            {
                m_specialParticlesActive = false;
                m_specialEffectIndex = -1;

                if (m_specialEffect != null)
                {
                    CombatController.GetInstance().DestroyEffect(m_specialEffect);
                    m_specialEffect = null;
                }
            }
        }
    }

    public CombatAlliance Alliance
    {
        get
        {
            return m_alliance;
        }

        // Needs m_controller, so assign only after Awake; the canopy material is rebuilt for the
        // new alliance.
        set
        {
            m_alliance = value;
            m_controller.SetupCanopyMaterial();
        }
    }

    public CombatBehaviour Behaviour
    {
        get
        {
            return m_behaviour;
        }

        set
        {
            m_behaviour = value;
        }
    }

    public CombatEntityType EntityType
    {
        get
        {
            return m_entityType;
        }

        set
        {
            m_entityType = value;
        }
    }

    public CombatGroup CombatGroup
    {
        get
        {
            return m_group;
        }

        // On joining a group the movement priority is raised by the member's stack position, alive
        // members minus one: with 3 alive it grows by 2. The increase is added to the current
        // priority on each assignment.
        set
        {
            m_group = value;

            if (m_group != null)
            {
                int stackPos = m_group.GetNumberAlive() - 1;

                if (m_movementController != null)
                {
                    m_movementController.Priority = m_movementController.Priority + stackPos;
                }
            }
        }
    }

    /// <summary>
    /// Whether the unit may react to an incoming grenade: it must be a visible, mobile,
    /// controllable, combat-enabled non-player unit that isn't an animal, cart or burrower, isn't
    /// engaging, and isn't mid melee swing while attacking with a melee weapon.
    /// </summary>
    public bool CanReactToGrenade
    {
        get
        {
            return IsEnable && !m_invisible && !IsPlayerControllable && IsMobile && !IsAnimal &&
                    IsControllable && !CanBurrowUnderground && !IsCart && CurrentState != CombatState.Engaging
                    && (CurrentState != CombatState.Attacking || !PrimaryWeapon.IsMeleeWeapon
                    || !((CombatStateAttacking) GetCurrentState()).UsedMeleeAttack);
        }
    }

    /// <summary>
    /// Hideouts and useable objects are never damageable. A unit with a movement controller must be
    /// on the requested surface layer, Ground by default; DamageTarget and splash pass 1. Units
    /// playing Grow, invisible or disabled units, and fleeing player units are immune too.
    /// </summary>
    public bool IsDamageable(int surfaceLayer = (int)SurfaceLayer.Ground)
    {
        return m_entityType != CombatEntityType.Hideout && m_entityType != CombatEntityType.UseableObject
            && ( m_movementController == null || m_movementController.ContainsSurfaceLayer(surfaceLayer) )
            && !m_controller.IsPlaying("Grow") && !m_invisible
            && ( !IsFleeing || !IsPlayerControllable) && IsEnable;
    }

    /// <summary>
    /// Full health from the stat, truncated to an int; CurrentHealth holds what remains.
    /// </summary>
    public int GetOriginalHealth()
    {
        return (int) m_currentData.GetStat(StatType.Health);
    }

    public float GetHealthNormalised()
    {
        return m_currentData.NormalisedHealth;
    }

    public CombatState CurrentState
    {
        get
        {
            // Invalid when the stack is empty, which ClearStates uses to end its loop.
            return GetCurrentState() == null ? CombatState.Invalid : ((CombatStateBase) GetCurrentState()).State;
        }
    }

    public CombatState DefaultState
    {
        get
        {
            return m_defaultCombatState;
        }
    }

    public CombatEntity CurrentTarget
    {
        get
        {
            return m_currentTarget;
        }
    }

    public bool IsRangeAttacking
    {
        get
        {
            CombatStateAttacking state = (GetCurrentState() as CombatStateAttacking);
            // In the Attacking state with a ranged primary weapon and not having switched to
            // melee.
            return state != null && PrimaryWeapon.IsRanged && !state.UsedMeleeAttack;
        }
    }

    public bool ShowBombRange
    {
        get
        {
            return m_showBombRange;
        }

        set
        {
            m_showBombRange = value;
        }
    }

    /// <summary>
    /// Conditional on a symbol named FALSE: unless that symbol is defined, calls to Log and the
    /// evaluation of their arguments are left out of the build.
    /// </summary>
    [System.Diagnostics.Conditional("FALSE")]
    public void Log(string msg)
    {
    }

    public bool CanReactToHurtComrade(CombatEntity comrade)
    {
        // Aggressive units react to any hurt comrade; others only to members of their own group.
        return m_behaviour == CombatBehaviour.Aggressive || comrade.CombatGroup == m_group;
    }

    public bool CanAcceptStatusEffect(CombatStatusEffectType effectType)
    {
        // Only Daze is restricted, with bosses and towers immune to it; every other effect is
        // accepted.
        switch (effectType)
        {
            case CombatStatusEffectType.Daze:
                {
                    return !IsBoss && EntityType != CombatEntityType.Tower;
                }
        }

        return true;
    }

    public void SetAutoCriticalTime(float time)
    {
        m_criticalTimer = time;
    }

    public void OnPause(bool paused)
    {
        // Ignored while the component is disabled, so neither pausing nor unpausing touches its
        // animation.
        if (!enabled)
        {
            return;
        }

        Controller.PauseAnimation(paused);
    }

    //
    // Monobehaviour Methods
    //
    public void Awake()
    {
        // Cached for the many position reads below.
        m_transform = transform;

        m_hasStarted = false;

        DestroyEquipmentOnDie = true;
        // Static event subscription; OnDestroy removes it, otherwise the timer would keep calling
        // a destroyed entity.
        GameTimer.OnPause += OnPause;

        m_controller = GetComponent<BaseCharacterController>();
        m_movementController = GetComponent<CombatMovement>();

        // Registers one state object for each CombatState value from 1 to 23, named by the enum's
        // ToString, which is the key every Push and SwapState call passes; a value with no case in
        // CreateState is registered as null, and value 0 is skipped.
        for (int i = 1; i < 24; ++i)
        {
            CombatState state = (CombatState) i;
            string str = state.ToString();
            OBROFENState newState = CreateState(state);

            // The game object and the state value go along as the state's construction arguments.
            AddState(str, newState, new object[] 
            {
                gameObject, state
            });
        }

        OscarCharacterController oscarController = m_controller as OscarCharacterController;

        // Oscar controllers hide the health bar once the unit is dead.
        if (oscarController != null)
        {
            oscarController.HideHealthBarWhenDead = true;
        }

        m_navMeshObstacle = GetComponent<NavMeshObstacle>();

        m_processVisionCounter = s_processVisionLoopToken;
        s_processVisionLoopToken++;

        if (s_processVisionLoopToken >= cProcessVisionLoopMinCount)
        {
            s_processVisionLoopToken = 0;
        }

        // Animation events from the child model arrive through this forwarder and only raise
        // attack flags; without a forwarder no animation-driven attack or special damage happens.
        ForwardAnimationEvents eventForwarder = GetComponentInChildren<ForwardAnimationEvents>();

        if (eventForwarder != null)
        {
            eventForwarder.DoDamage += DoDamage;
            eventForwarder.DoSpecialDamage += DoSpecialDamage;
            eventForwarder.LaunchGrenade += LaunchGrenade;
            eventForwarder.LaunchMissile += LaunchMissile;
        }

        // Random starting values so agro decay and proximity checks of units spawned together fall
        // on different frames.
        m_decreaseAgroTimer = FGRandom.GetRandomFloat();
        m_proxiCheck = UnityEngine.Random.value;
    }

    /// <summary>
    /// Runs after Awake, by which time CurrentData must already be assigned: the health bar,
    /// powers, sound banks, animation checks and the aura are all read from it.
    /// </summary>
    public void Start()
    {
        m_hasStarted = true;

        m_controller.SetHealthProvider(m_currentData);

        if (IsPlayerControllable)
        {
            m_controller.ShowHealthBar();
        }

        if (CombatController.GetInstance() != null)
        {
            CombatController.GetInstance().SoldierReady(this, m_entityType);
        }

        // Press, click, drag, double click and drop on the unit are forwarded to the combat
        // controller's object.
        UIForwardEvents forwardEvents = gameObject.AddComponent<UIForwardEvents>();

        forwardEvents.onPress = true;
        forwardEvents.onClick = true;
        forwardEvents.onDrag = true;
        forwardEvents.onDoubleClick = true;
        forwardEvents.onDrop = true;

        forwardEvents.target = CombatController.GetInstance().gameObject;

        // A unit appearing outside the play area once the battle is past its inactive and intro
        // stages plays the vanishing effect at its spawn point.
        if (!m_enteredPlayArea && CombatController.GetInstance().GetBattleStage() != BattleStage.INACTIVE
            && CombatController.GetInstance().GetBattleStage() != BattleStage.STAGEINTRO)
        {
            CombatController.GetInstance().CreateEffect("Vanishing_02", m_transform.position, null, false);
        }

        // Heavy class units are enlarged on X and Y; Z keeps its current scale.
        if (m_currentData.Data.classId == ECharacterClass.Heavy)
        {
            float scale = m_transform.localScale.z;
            m_transform.localScale = new Vector3(1.3333334f, 1.3333334f, scale);
        }

        // Heroes get a single power from their currently selected special power; other units get
        // one per power id in their character data, looked up in the game database.
        if (IsHero)
        {
            SpecialPower power = new SpecialPower(m_currentData.CurrentSpecialPower, this);
            m_powerList.Add(power);
        }
        else
        {
            foreach (string powerId in m_currentData.Data.SpecialPowers)
            {
                PowerDescription description = App.Instance.GameDB.QueryPowerDescription(powerId);
                SpecialPower power = new SpecialPower(description, this);
                m_powerList.Add(power);
            }
        }

        // Only heroes, explosives and units with powers get a range finder; PreUpdate checks it
        // for null.
        if (IsHero || IsExplosive || m_powerList.Count > 0)
        {
            AttachRangeFinder();
        }

        AttackTimer = 0.0f;

        LoadSoundBanks();

        // Plays the sound requested before Start now that the banks are loaded.
        if (m_queuedSound != ESFXEvent.Invalid)
        {
            PlaySFX(m_queuedSound);
            m_queuedSound = ESFXEvent.Invalid;
        }

        CombatStateBase state = GetCurrentState() as CombatStateBase;

        // States pushed before Start get their OnLoaded callback here.
        if (state != null)
        {
            state.OnLoaded();
        }

        // Clip availability is cached once; SteerTowardsDestination falls back to Walk when Run or
        // Flee is missing.
        m_hasFleeAni = m_controller.HasAnimation("Flee");
        m_hasRunAni = m_controller.HasAnimation("Run");

        // Check if has basic attack or normal attack animation
        // causes an issue with the character controler being unable to play a non existant animation
        // and freezing characters that should be idle. any character should have one basic attack anim, if not there is a problem
        string stringAttack = m_currentData.GetAttackAnimation(.0f,true);

        m_hasBasicAttackAni =  m_controller.HasAnimation(stringAttack);

        // Characters with an aura get a child object carrying an AreaOfEffect that never expires,
        // ticks damage and buffs on the character's tick period, and moves with the unit because
        // it sits at its local origin.
        if (string.IsNullOrEmpty(CurrentData.Data.aoeEffect) == false)
        {   
            CharacterAoEData aoeData = CurrentData.Data.aoeEffectData;

            AreaOfEffectData data = new AreaOfEffectData();
            data.alliance = Alliance;
            data.areaRadius = aoeData.areaRadius;
            data.damage = aoeData.damage;
            data.tickPeriod = aoeData.tickPeriod;
            data.duration = 0.0f; // infinite
            data.buff = new CombatEntityBuffData(aoeData.buffType1, -1, aoeData.buffBonusMultiplier1, data.tickPeriod, true, aoeData.particleEffect);
            data.applyEffectOnAlliance = true;

            StatType buff2 = aoeData.buffType2;

            // The second buff is optional; Invalid means the character has only one.
            if ( buff2 != StatType.Invalid)
            {
                data.buff2 = new CombatEntityBuffData(buff2, -1, aoeData.buffBonusMultiplier2, data.tickPeriod, false, string.Empty);
            }

            GameObject gameObject = new GameObject("aoe");
            AreaOfEffect aoeObject = gameObject.AddComponent<AreaOfEffect>();
            aoeObject.Activate(data, true);
            gameObject.transform.parent = transform;
            gameObject.transform.localPosition = Vector3.zero;
        }
    }

    public void LoadSoundBanks()
    {
        // Runs only once, with the list of loaded banks being non-empty as the guard. The
        // character's banks string is split on ':', so "a:b" loads banks a and b.
        if (m_soundBanks.Count == 0)
        {
            if (PrimaryWeapon.soundBank != string.Empty)
            {
                MonoSingleton<SFXPlayer>.Instance.LoadSoundBank(PrimaryWeapon.soundBank);
                m_soundBanks.Add(PrimaryWeapon.soundBank);
            }

            if (SecondaryWeapon.soundBank != string.Empty)
            {
                MonoSingleton<SFXPlayer>.Instance.LoadSoundBank(SecondaryWeapon.soundBank);
            }

            string[] banks = CurrentData.Data.soundBanks.Split(new char[] { ':' });

            foreach (string bank in banks)
            {
                MonoSingleton<SFXPlayer>.Instance.LoadSoundBank(bank);
                m_soundBanks.Add(bank);
            }
        }
    }

    private void OnEnable()
    {
        // Re-enabling the object turns movement back on; AttachEntity switches it off for carried
        // units.
        if (m_movementController != null)
        {
            m_movementController.enabled = true;
        }
    }

    /// <summary>
    /// The range finder is parented to the unit, flattened to zero depth, and placed at the local
    /// origin for explosives or 5 units along local Z otherwise; it starts with the enemy grenade
    /// range colour.
    /// </summary>
    private void AttachRangeFinder()
    {
        GameObject rangeFinder = (GameObject) Instantiate(
                                MonoSingleton<CombatLoader>.Instance.RangeFinderPrefab,
                                new Vector3(0.0f, 0.0f, 0.0f),
                                Quaternion.Euler(0.0f, 0.0f, 0.0f));

        rangeFinder.transform.parent = m_transform;
        rangeFinder.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        rangeFinder.transform.localPosition = IsExplosive ? new Vector3(0.0f, 0.0f, 0.0f) : new Vector3(0.0f, 0.0f, 5.0f);
        rangeFinder.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);

        m_rangeFinder = rangeFinder.GetComponentInChildren<CombatRangeFinder>();
        m_rangeFinder.Colour = App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
    }

    /// <summary>
    /// Drops a pooled missile at the bomb's position as its explosion. The killer is credited as
    /// shooter only while still in combat; mobile bombs blow at once, static ones after the
    /// weapon's fuse delay. FungiBomb also leaves lasting toxic area damage.
    /// </summary>
    public void Explode()
    {
        MissileLogic logic = CombatController.GetInstance().GetAvailableRangeObject();

        MissileData md = new MissileData();

        md.soundBank = PrimaryWeapon.soundBank;

        if (CombatEntity.IsEnableForCombat(m_killedBy))
        {
            md.Shooter = m_killedBy;
        }

        md.damage = (int) CurrentData.GetStat(StatType.Damage);
        md.damageRadius = PrimaryWeapon.damageRadius;
        md.delayBeforeExplode = IsMobile ? 0.0f : PrimaryWeapon.delayExplode;
        md.launchSfx = ESFXEvent.MissileFuse;
        md.launchSfxLoop = true;

        logic.Drop(md, m_transform.position);

        m_missiles.Add(logic);

        if (CurrentData.GetClass() == ECharacterClass.FungiBomb)
        {
            GameObject effect = CombatController.GetInstance().CreateEffect("FungiToxicEffect", m_transform.position).GameObject;
            AreaDamage areaDamage = effect.GetComponent<AreaDamage>();
            areaDamage.SetDamage(md.damage, md.damageRadius, PrimaryWeapon.lastingEffectDuration, PrimaryWeapon.tickPeriod, 0, null);

            // Only for a group from the spawner with this id and a path, the toxic area can
            // respawn the same character on the same path, direction and level after the class's
            // respawn delay.
            if (m_path != null && m_group.GetSpawnerID() == -65356)
            {
                areaDamage.SetRespawnableEntity(CurrentData.Data.charId, m_path, FollowPathBackwards, CurrentData.Level, CurrentData.ClassData.respawnDelay);
            }
        }
    }

    public void OnDestroy()
    {
        // Clears the state stack and unhooks the static pause event before the reference fields
        // are nulled.
        CleanupStates();

        GameTimer.OnPause -= OnPause;

        if (IsHero && PlayerHUD.Instance != null)
        {
            PlayerHUD.Instance.ClearHeroButton(this);
        }

        m_damageReceived.Clear();

        m_controller = null;
        m_movementController = null;
        m_path = null;
        m_attachedEntity = null;
        m_parentEntity = null;
        m_killedBy = null;
        m_currentTarget = null;
    }

    /// <summary>
    /// Runs only while the game timer isn't paused: the base state update, then status effects,
    /// then the proximity fuse for bombs not yet dying.
    /// </summary>
    protected override void DoUpdate()
    {
        if (!App.Instance.GameTimer.IsPaused)
        {
            base.DoUpdate();

            EffectController.UpdateEffects();

            if (ExplodeOnProximity && CurrentState != CombatState.Dying)
            {
                CheckExplodeOnProximity();
            }
        }
    }

    /// <summary>
    /// Per-frame bookkeeping before states update, skipped while paused or out of combat. Order:
    /// view cone, delayed events, critical timer, agro decay, throttled sight, powers, loot and
    /// range finder.
    /// </summary>
    protected override void PreUpdate()
    {
        if (App.Instance.GameTimer.IsPaused)
        {
            return;
        }

        if (!m_enableForCombat)
        {
            return;
        }

        ComputeFOVRange();
        ComputeFOVAngle();

        float frameTime = App.Instance.GameTimer.GetDeltaTime();

        // Check delayed events
        ProcessDelayedEvents(frameTime);

        if (m_criticalTimer > 0.0f)
        {
            m_criticalTimer = Mathf.Max(m_criticalTimer - frameTime, 0.0f);
        }

        m_decreaseAgroTimer -= frameTime;

        // Agro decays in one-second steps, each removing AgroPercentDecayPerSecond percent of max
        // health from every damager: with max health 200 and a 5 percent rule each loses 10.
        // Values aren't clamped at zero, and the timer gains one second instead of being reset, so
        // a late step doesn't shift the next.
        if (m_decreaseAgroTimer <= 0.0f)
        {
            float agroDecreaseAmmount = CurrentData.MaxHealth
                    * (App.Instance.GameDB.Combat.Rules.AgroPercentDecayPerSecond / cTotalScore);

            for (int i = 0; i < m_damageReceived.Keys.Count; ++i)
            {
                Dictionary<CombatEntity, float> dic = m_damageReceived;
                var item = dic.ElementAt(i);
                var itemKey = item.Key;
                var itemValue = dic[itemKey];

                m_damageReceived[itemKey] = itemValue - agroDecreaseAmmount;
            }

            ++m_decreaseAgroTimer;
        }

        if (HasSight && !m_invisible)
        {
            // Sight runs every tenth call per entity, using the stagger from Awake, and only while
            // the unit has sight and is visible.
            --m_processVisionCounter;

            if (m_processVisionCounter <= 0)
            {
                m_processVisionCounter = cProcessVisionLoopMinCount;
                ProcessSight(frameTime);
            }
        }

        // Power timers only advance while the controller allows powers.
        if (!CombatController.GetInstance().PowersDisabled)
        {
            for (int i = 0; i < m_powerList.Count; i++)
            {
                m_powerList[i].Update();
            }
        }

        // A finished power is reset and released once no UseSpecial state remains on the stack, so
        // another power can be activated.
        if (m_activePower != null && m_activePower.IsFinished && !HasStateOnStack(CombatState.UseSpecial))
        {
            m_activePower.Reset();
            m_activePower = null;
        }

        // Check loot collection
        if (IsPlayerControllable && CombatController.GetInstance() != null)
        {
            CombatController.GetInstance().ConsumeLootWithinRange(this);
        }

        // Update range finder
        if (m_rangeFinder != null)
        {
            if (IsExplosive)
            {
                // Bombs show their blast radius only while someone targets them.
                m_rangeFinder.Show = IsBeingTargetted;
                m_rangeFinder.Radius = PrimaryWeapon.damageRadius;
            }
            else if (IsHero)
            {
                // A hero's ring shows only when exactly one group is selected, this hero is
                // selected and it is controllable.
                if (CombatController.GetInstance().SelectedGroups.Count == 1
                    && CombatController.GetInstance().IsSelected(this) && IsControllable)
                {
                    var power = GetPower(0);
                    if (power.ShouldShowRangeFinder)
                    {
                        m_rangeFinder.Show = true;
                        // Power ring radius: an activation range of exactly 0 shows the effect
                        // radius, a positive one is shown as is, and a negative one falls back to
                        // attack range plus the unit's radius.
                        if(power.Data.rangeActivation==0.0)
                            m_rangeFinder.Radius = power.Data.rangeEffect;
                        else
                            m_rangeFinder.Radius = (power.Data.rangeActivation > 0f) ? power.Data.rangeActivation : (GetAttackRange(null) + NavMeshRadius);
                        m_rangeFinder.Rotate = true;
                        m_rangeFinder.Colour = App.Instance.ArtDB.Colours.RangeFinderPowerActivable;
                        m_rangeFinder.ShowFilled = power.IsActivable;
                    }
                    else
                    {
                        // Without a power to aim, ranged heroes show their attack range, filled
                        // when an enemy is inside it.
                        m_rangeFinder.Show = PrimaryWeapon.IsRanged;
                        m_rangeFinder.Radius = GetAttackRange(null) + NavMeshRadius;
                        m_rangeFinder.Rotate = true;

                        if (HasEnemyInRange())
                        {
                            m_rangeFinder.Colour = App.Instance.ArtDB.Colours.RangeFinderEnemyInRange;
                            m_rangeFinder.ShowFilled = true;
                        }
                        else
                        {
                            m_rangeFinder.Colour = App.Instance.ArtDB.Colours.RangeFinderNoEnemy;
                            m_rangeFinder.ShowFilled = false;
                        }
                    }
                }
                else
                {
                    m_rangeFinder.Show = false;
                }
            }
        }
    }

    protected override void PostUpdate()
    {
        if (App.Instance.GameTimer.IsPaused)
        {
            return;
        }

        // AttackTimer is counted down by frame time after the states update and stops once at or
        // below zero, possibly a little under.
        if (AttackTimer > 0.0f)
        {
            AttackTimer -= App.Instance.GameTimer.GetDeltaTime();
        }
    }

    //
    // State settings functions
    //
    public void BecomePassive()
    {
        BecomePassive(false, true);
    }

    /// <summary>
    /// Stops event handling unless acceptEvents is set, removes sight, drops the target when asked,
    /// and discards pending relayed events.
    /// </summary>
    public void BecomePassive(bool acceptEvents, bool resetTarget)
    {
        m_canProcessEvents = acceptEvents;
        ActivateSight(false);

        if (resetTarget)
        {
            ChangeTarget(null, true);
        }

        m_delayedEvents.Clear();
    }

    public void BecomeActive()
    {
        m_canProcessEvents = true;
        ActivateSight(true);
    }

    public void SetDisabledFlag()
    {
        m_enableForCombat = false;
    }

    public void SetEnableFlag()
    {
        m_enableForCombat = true;
    }

    /// <summary>
    /// Takes the unit out of combat: effects off, combat flag cleared, carried unit released, made
    /// passive if still handling events, sight blocking and navigation off, removed from its group,
    /// and its missiles told their shooter left.
    /// </summary>
    public void DisableForCombat()
    {
        EffectController.DisableForCombat();

        SetDisabledFlag();

        DetachEntity();

        if (m_canProcessEvents)
        {
            BecomePassive();
        }

        DisableLOSObstruction();
        DisableNavigation();

        if (m_group != null)
        {
            m_group.Remove(this);
        }

        for (int i = 0; i < m_missiles.Count; ++i)
        {
            if (m_missiles[i].Shooter == this)
            {
                m_missiles[i].OnShooterDisabledForCombat();
            }
        }

        m_missiles.Clear();

        if (m_rangeFinder != null)
        {
            m_rangeFinder.Show = false;
        }
    }

    /// <summary>
    /// Keeps the unit in the game but out of the fight: it stops sensing and both sides of every
    /// known-enemy link are cleared, asking those enemies to look for new targets. Unlike
    /// DisableForCombat, the combat flag and group membership stay.
    /// </summary>
    public void DisableAndWaitForLeader()
    {
        BecomePassive();
        ActivateSight(false);
        ClearKnownAndPeopleWhoKnowMe(true);

        for (int i = 0; i < m_missiles.Count; ++i)
        {
            if (m_missiles[i].Shooter == this)
            {
                m_missiles[i].OnShooterDisabledForCombat();
            }
        }

        m_missiles.Clear();
    }

    /// <summary>
    /// Like DisableAndWaitForLeader, but also shuts the effect controller down.
    /// </summary>
    public void KnockOut()
    {
        EffectController.DisableForCombat();
        BecomePassive();
        ActivateSight(false);
        ClearKnownAndPeopleWhoKnowMe(true);

        for (int ii = 0; ii < m_missiles.Count; ++ii)
        {
            if (m_missiles[ii].Shooter == this)
            {
                m_missiles[ii].OnShooterDisabledForCombat();
            }
        }

        m_missiles.Clear();
    }
    
    /// <summary>
    /// Brings a unit back: events and sight on, full health, health bar shown, alive again, the top
    /// state popped, then OnRevived raised.
    /// </summary>
    public void Revive()
    {
        BecomeActive();
        ActivateSight(true);

        CurrentData.CurrentHealth = CurrentData.MaxHealth;

        Controller.ShowHealthBar();
        IsAlive = true;
        Pop();

        if (OnRevived != null)
        {
            OnRevived.Invoke(this);
        }
    }

    /// <summary>
    /// Turns event processing and sight back on without touching health or state.
    /// </summary>
    public void ReenableForCombat()
    {
        BecomeActive();
        ActivateSight(true);
    }

    public CharacterCurrentData CurrentData
    {
        get
        {
            return m_currentData;
        }

        // Assigning character data also updates visuals: weapon customisation for Oscar
        // controllers, and each weapon's missile sprite index from the missile atlas unless its
        // icon is PlaceHolder. The primary weapon's shadow sprite depends on whether it is a bow.
        set
        {
            m_currentData = value;

            // Update visuals
            OscarCharacterController oscarController = m_controller as OscarCharacterController;

            if (m_currentData.HasWeapon)
            {
                if (oscarController != null)
                {
                    oscarController.SetSecondaryCustomisation(m_currentData.GetSecondaryEquipment());
                    oscarController.SetPrimaryCustomisation(m_currentData.GetPrimaryEquipment());
                }

                EquipmentItem item = m_currentData.GetPrimaryEquipment();
                EquipmentItem sec = m_currentData.GetSecondaryEquipment();

                if (MonoSingleton<CombatLoader>.Instance != null)
                {
                    exAtlas atlas = MonoSingleton<CombatLoader>.Instance.MissileAtlas;

                    if (item.pixelisedIcon != "PlaceHolder")
                    {
                        item.atlasIndex = atlas.GetIndexByName(item.pixelisedIcon);
                    }

                    if (sec.pixelisedIcon != "PlaceHolder")
                    {
                        sec.atlasIndex = atlas.GetIndexByName(sec.pixelisedIcon);
                    }

                    item.atlasShadowIndex = item.IsBow ? atlas.GetIndexByName("ShadowArrow0_0") : atlas.GetIndexByName("ShadowBomb0_0");
                }
            }
        }
    }

    /// <summary>
    /// Factory for the registered states; the enum value picks the class and values without a case
    /// give null.
    /// </summary>
    private CombatStateBase CreateState(CombatState state)
    {
        switch (state)
        {
            case CombatState.Animation:
                {
                    return new CombatStateAnimation();
                }

            case CombatState.Attacking:
                {
                    return new CombatStateAttacking();
                }

            case CombatState.Aware:
                {
                    return new CombatStateAware();
                }

            case CombatState.Dazed:
                {
                    return new CombatStateDazed();
                }

            case CombatState.Dying:
                {
                    return new CombatStateDying();
                }

            case CombatState.Engaging:
                {
                    return new CombatStateEngaging();
                }

            case CombatState.Fleeing:
                {
                    return new CombatStateFlee();
                }

            case CombatState.FollowPath:
                {
                    return new CombatStateFollowPath();
                }

            case CombatState.GotoPos:
                {
                    return new CombatStateGotoPos();
                }

            case CombatState.Idle:
                {
                    return new CombatStateIdle();
                }

            case CombatState.Search:
                {
                    return new CombatStateSearch();
                }

            case CombatState.Hiding:
                {
                    return new CombatStateHide();
                }

            case CombatState.EscapeArea:
                {
                    return new CombatStateEscapeArea();
                }

            case CombatState.FireAtPoint:
                {
                    return new CombatStateFireAtPoint();
                }

            case CombatState.UseSpecial:
                {
                    return new CombatStateUseSpecial();
                }

            case CombatState.Dash:
                {
                    return new CombatStateDash();
                }

            case CombatState.UseObject:
                {
                    return new CombatStateUseObject();
                }

            case CombatState.JumpAttack:
                {
                    return new CombatStateJumpAttack();
                }

            case CombatState.Repulse:
                {
                    return new CombatStateRepulsed();
                }

            case CombatState.Captured:
                {
                    return new CombatStateCaptured();
                }

            case CombatState.SimpleJumpAttack:
                {
                    return new CombatStateSimpleJumpAttack();
                }

            case CombatState.Pounce:
                {
                    return new CombatStatePounce();
                }

            case CombatState.WaitForLeader:
                {
                    return new CombatStateWaitForLeader();
                }

            default:
                {
                    return null;
                }
        }
    }

    public void ClearStates()
    {
        // Pops with false until CurrentState reports Invalid, then forgets the default state.
        while (CurrentState != CombatState.Invalid)
        {
            Pop(false);
        }

        m_defaultCombatState = CombatState.Invalid;
    }

    public void StartOrRestartDefault(CombatState state)
    {
        // A first call starts the given state as default; later calls rebuild the existing default
        // and ignore the argument.
        if (m_defaultCombatState == CombatState.Invalid)
        {
            StartDefaultState(state);
        }
        else
        {
            RestartDefaultState();
        }
    }

    public void StartDefaultState(CombatState state, CombatStateParams stateParams)
    {
        m_defaultCombatState = state;
        Push(state.ToString(), new object[] { stateParams });
    }

    public void StartDefaultState(CombatState state)
    {
        StartDefaultState(state, null);
    }

    public void RestartDefaultState()
    {
        // The default is saved first because ClearStates resets it to Invalid.
        CombatState oldState = m_defaultCombatState;
        ClearStates();
        StartDefaultState(oldState);
    }

    public bool HasStateOnStack(CombatState state)
    {
        // Every state on the stack is taken to be a CombatStateBase, as Awake registers them.
        for (int i = 0; i < StackCount; ++i)
        {
            CombatStateBase stateOnStack = GetStateAt(i) as CombatStateBase;

            if (stateOnStack.State == state)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When the default state is alone on the stack the new state is pushed over it; otherwise the
    /// current state is swapped for it, so the stack doesn't grow. From [Idle] a Fleeing order
    /// gives [Idle, Fleeing], and a Daze from there gives [Idle, Dazed].
    /// </summary>
    public void PushOnDefaultOrSwapState(CombatState state, CombatEvent newEvent)
    {
        if (StackCount == 1 && CurrentState == m_defaultCombatState)
        {
            Push(state.ToString(), new object[] { newEvent });
        }
        else
        {
            SwapState(state.ToString(), new object[] { newEvent });
        }
    }

    public void PushOnDefaultOrSwapState(CombatState state, CombatStateParams stateParams)
    {
        if (StackCount == 1 && CurrentState == m_defaultCombatState)
        {
            Push(state.ToString(), new object[] { stateParams });
        }
        else
        {
            SwapState(state.ToString(), new object[] { stateParams });
        }
    }

    public void PushOnDefaultOrSwapState(CombatState state)
    {
        if (StackCount == 1 && CurrentState == m_defaultCombatState)
        {
            Push(state.ToString());
        }
        else
        {
            SwapState(state.ToString());
        }
    }

    public void Push(CombatState state)
    {
        Push(state.ToString());
    }

    public void Push(CombatState state, CombatEvent newEvent)
    {
        Push(state.ToString(), new object[] { newEvent });
    }

    public void Push(CombatState state, CombatStateParams stateParams)
    {
        Push(state.ToString(), new object[] { stateParams });
    }

    public void Swap(CombatState state, CombatEvent newEvent)
    {
        SwapState(state.ToString(), new object[] { newEvent });
    }

    public void Swap(CombatState state, CombatStateParams stateParams)
    {
        SwapState(state.ToString(), new object[] { stateParams });
    }

    public void ForceIdle()
    {
        // Drops the whole stack and makes Idle the new default.
        ClearStates();
        StartDefaultState(CombatState.Idle);
    }

    //
    // Combat Event related methods
    //
    public void ProcessEvent(CombatEvent ev)
    {
        // Events are dropped while event processing is off or when the event declines this entity.
        // Otherwise the unit's own knowledge is updated first, the event goes to the current state
        // if CombatController.AcceptEvent allows this behaviour, state and event type, and
        // PostProcessEvent runs only if the state doesn't handle it.
        if (!m_canProcessEvents || !ev.ShouldProcessEvent(this))
        {
            return;
        }

        PreProcessEvent(ev);
        CombatStateBase state = (CombatStateBase) GetCurrentState();

        if (state != null && CombatController.AcceptEvent(m_behaviour, state.State, ev.Type))
        {
            if (!state.ComputeEvent(ev))
            {
                PostProcessEvent(ev);
            }
        }
    }

    private void PreProcessEvent(CombatEvent ev)
    {
        switch (ev.Type)
        {
            case CombatEventType.EnemySpotted:
                {
                    CombatEventEnemySpotted specEvent = ev as CombatEventEnemySpotted;

                    // AI units spread spotting by range and shouts; player units share it only
                    // with their own group.
                    if (!IsPlayerControllable)
                    {
                        SpotEnemiesInRange(specEvent.SpottedEnemy.CombatGroup, specEvent.PropagateEvent);
                    }
                    else
                    {
                        SpotEnemiesForMyGroup(specEvent.SpottedEnemy.CombatGroup);
                    }

                    break;
                }

            case CombatEventType.EnemyAcquired:
                {
                    if (!IsPlayerControllable)
                    {
                        // Num 1 marks an acquisition from this unit's own sight, which is relayed
                        // to allies; relays carry 0, so receivers don't relay again.
                        AcquireEnemiesInRange(ev.Entity.CombatGroup, ev.Num == 1);
                    }
                    else
                    {
                        AcquireEnemiesForMyGroup(ev.Entity.CombatGroup);
                    }

                    break;
                }

            case CombatEventType.EnterAggressiveRange:
                {
                    if (IsPlayerControllable)
                    {
                        AcquireEnemiesForMyGroup(ev.Entity.CombatGroup);
                    }

                    break;
                }

            case CombatEventType.EnemyLost:
                {
                    if (IsSpottedEnemy(ev.Entity) && HasSight)
                    {
                        RemoveSpottedEnemy(ev.Entity, true, true);
                    }

                    break;
                }

            case CombatEventType.ReceivedDamage:
                {
                    // A hurt AI unit turns its whole FocusedAggressive group Aggressive, spots
                    // every visible member of the attacker's group, and shouts ComradeHurt to
                    // allies within its shouting range; player units only tell their own group.
                    if (!IsPlayerControllable)
                    {
                        if (m_behaviour == CombatBehaviour.FocusedAggressive)
                        {
                            List<CombatEntity> members = m_group.GetMembers();

                            foreach (CombatEntity member in members)
                            {
                                member.Behaviour = CombatBehaviour.Aggressive;
                            }
                        }

                        List<CombatEntity> enemies = ev.Entity.CombatGroup.GetMembers();

                        for (int i = 0; i < enemies.Count; ++i)
                        {
                            if (enemies[i].CanBeSpotted && !IsSpottedEnemy(enemies[i]))
                            {
                                AddSpottedEnemy(enemies[i]);
                            }
                        }

                        SendEventInRange(new CombatEvent(
                                    CombatEventType.ComradeHurt, ev.Entity, this),
                                    m_currentData.Data.shoutingRange, false);
                    }
                    else
                    {
                        m_group.ProcessEvent(new CombatEvent(CombatEventType.ComradeHurt, ev.Entity, this));
                    }

                    // Agro only builds for damagers that already know this unit, since AddDamage
                    // needs the entry AddToEnemiesWhoKnowMe created.
                    if (ev.Entity.CanBeEngaged && IsKnownDamager(ev.Entity))
                    {
                        AddDamage(ev.Entity, ev.Num);
                    }

                    break;
                }

            case CombatEventType.AttackOrderReceived:
                {
                    CombatEventAttackOrder casted = ev as CombatEventAttackOrder;
                    AcquireEnemies(casted.Target.CombatGroup.GetMembers());
                    break;
                }

            case CombatEventType.MovementOrderReceived:
            case CombatEventType.HideOrderReceived:
                {
                    // Moving or hiding a controllable unit drops its target without popping the
                    // current state.
                    if (CurrentTarget != null && IsControllable)
                    {
                        OnTargetLost(false, false);
                    }

                    break;
                }
        }
    }

    private void PostProcessEvent(CombatEvent ev)
    {
        // Handles events the current state didn't consume by changing state: movement orders go to
        // GotoPos, target loss reselects, repulse pushes Repulse, flee orders go to Fleeing and a
        // Daze status goes to Dazed.
        switch (ev.Type)
        {
            case CombatEventType.MovementOrderReceived:
                {
                    PushOnDefaultOrSwapState(CombatState.GotoPos,
                            new CombatStateGotoPosParams(false, ev.Pos));
                    break;
                }
            case CombatEventType.TargetLost:
                {
                    OnTargetLost((ev as CombatEventTargetLost).SearchForNewTarget);
                    break;
                }
            case CombatEventType.Repulse:
                {
                    Push(CombatState.Repulse, (ev as CombatEventRepulse).Params);
                    break;
                }

            case CombatEventType.FleeOrderReceived:
                {
                    PushOnDefaultOrSwapState(CombatState.Fleeing, ev);
                    break;
                }

            case CombatEventType.StatusEffectReceived:
                {
                    CombatEventStatusEffect casted = ev as CombatEventStatusEffect;

                    switch (casted.Type)
                    {
                        case CombatStatusEffectType.Daze:
                            {
                                PushOnDefaultOrSwapState(CombatState.Dazed, new CombatStateDazedParams(casted.Duration, 
                                            casted.EffectSourceId));
                                break;
                            }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Delivers an event to entities of this alliance that have sight and stand within range of
    /// this unit's centre, counting the receiver's radius, and to this unit too only when
    /// includingMyself is set.
    /// </summary>
    private void SendEventInRange(CombatEvent combatEvent, float range, bool includingMyself)
    {
        // Only entities of this entity's own alliance receive the event.
        List<CombatEntity> allies = CombatController.GetInstance().GetActiveEntities(m_alliance);

        if (allies != null)
        {
            for (int i = 0; i < allies.Count; ++i)
            {
                if (includingMyself || allies[i] != this)
                {
                    if (allies[i].HasSight && IsWithinRangeFromMyCenter(allies[i], range))
                    {
                        allies[i].ProcessEvent(combatEvent);
                    }
                }
            }
        }
    }

    private void AddDelayedEvent(CombatDelayedEvent delayedEvent)
    {
        m_delayedEvents.Add(delayedEvent);
    }

    private void ProcessDelayedEvents(float updateTime)
    {
        // Counts each delay down by frame time and broadcasts the events that reach zero; they are
        // collected in s_toRemove and removed after the loop, so the list isn't changed while it
        // is being indexed.
        for (int i = 0; i < m_delayedEvents.Count; ++i)
        {
            CombatDelayedEvent delayedEvent = m_delayedEvents[i];
            delayedEvent.TimeDelay = delayedEvent.TimeDelay - updateTime;

            if (delayedEvent.TimeDelay <= 0.0f)
            {
                SendEventInRange(delayedEvent.CombatEvent, delayedEvent.Range, delayedEvent.IncludeMyself);
                s_toRemove.Add(delayedEvent);
            }
        }

        for (int i = 0; i < s_toRemove.Count; ++i)
        {
            m_delayedEvents.Remove(s_toRemove[i]);
        }
    }

    public void EnterPlayArea(bool inPlayArea)
    {
        // Entering or leaving the play area switches combat, event processing and, for allies and
        // killable units, sight together; leaving also clears every known-enemy link both ways.
        m_enteredPlayArea = inPlayArea;
        m_enableForCombat = inPlayArea;
        m_canProcessEvents = inPlayArea;

        if (IsPlayerAlly || IsPlayerKillableUnit)
        {
            ActivateSight(inPlayArea);
        }

        if (!inPlayArea)
        {
            ClearKnownAndPeopleWhoKnowMe(true);
        }
    }

    public void AllowEntityToWalkOnSpawningArea(bool allow)
    {
        // Builds the walkable nav mesh mask: the alliance's default layers, plus spawning areas if
        // allowed, plus underground for burrowers, minus each layer listed in the class
        // restriction. A restriction "A:B" clears the bits of layers A and B; a layer with id 3
        // clears mask value 8.
        int walkableMask = NavigationHelper.defaultMask[(int) m_alliance];

        if (allow)
        {
            walkableMask |= NavigationHelper.spawningAreaMask;
        }

        if (CanBurrowUnderground)
        {
            walkableMask |= NavigationHelper.undergroundMask;
        }

        if (CurrentData.ClassData.layerRestriction != string.Empty)
        {
            string[] layers = CurrentData.ClassData.layerRestriction.Split(new char[] {':'});

            foreach (string layer in layers)
            {
                int layerId = NavMesh.GetNavMeshLayerFromName(layer);
                
                walkableMask &= ~(1 << layerId);
            }
        }

        m_movementController.WalkableMask = walkableMask;
    }

    public float GetCurrentSpeed()
    {
        // Base movement stat, replaced by the group's shared speed while following a path with
        // other live members, then scaled by the running modifier when running.
        float speed = m_currentData.GetStat(StatType.Movement);

        if (CurrentState == CombatState.FollowPath && m_group != null && m_group.GetNumberAlive() > 1)
        {
            speed = m_group.GetMovementSpeed();
        }

        if (m_running)
        {
            return speed * App.Instance.GameDB.Combat.Rules.RunningSpeedModifier;
        }

        return speed;
    }

    // The speed the movement controller goes at now; CombatHelper works it out for scripts.
    public float CurrentMovementSpeed
    {
        get { return m_movementController.MaxSpeed; }
        set { m_movementController.MaxSpeed = value; }
    }

    // Whether the current state moves the unit at its running pace.
    public bool GetStateMovementSpeedType()
    {
        return m_running;
    }

    public float GetStat(StatType stat)
    {
        return m_currentData.GetStat(stat);
    }

    public CombatAlliance GetAlliance()
    {
        return m_alliance;
    }

    public float GetDistanceExcludingMyRadius(Vector3 pt)
    {
        // The distance helpers measure on the ground plane. With centres 10 apart and radii 1 and
        // 2, GetDistanceExcludingRadiuses gives 7 and IsWithinRangeExcludingRadiuses(to, 7) is
        // true.
        return GetDistanceBetween(pt, m_transform.position) - NavMeshRadius;
    }

    public float GetDistanceExcludingRadiuses(CombatEntity to)
    {
        return GetDistanceBetween(m_transform.position, to.transform.position) 
                - (NavMeshRadius + to.NavMeshRadius);
    }

    public bool IsWithinRangeExcludingMyRadius(Vector3 pt, float range)
    {
        return GetSqrDistanceBetween(pt, m_transform.position) <=
                (range + NavMeshRadius) * (range + NavMeshRadius);
    }

    public bool IsWithinRangeExcludingRadiuses(CombatEntity to, float range)
    {
        return GetSqrDistanceBetween(m_transform.position, to.transform.position) <=
                (range + NavMeshRadius + to.NavMeshRadius) * (range + NavMeshRadius + to.NavMeshRadius);
    }

    public bool IsWithinRangeFromMyCenter(Vector3 pt, float range)
    {
        return GetSqrDistanceBetween(pt, m_transform.position) <= range * range;
    }

    /// <summary>
    /// Range from this centre to the other's edge: the other's radius is added, not this one's.
    /// </summary>
    public bool IsWithinRangeFromMyCenter(CombatEntity to, float range)
    {
        return GetSqrDistanceBetween(to.transform.position, m_transform.position) <= 
                (range + to.NavMeshRadius) * (range + to.NavMeshRadius);
    }

    //
    // Movement Functions
    //
    public void DisableNavigation()
    {
        // Forgets the path, leaves the play area (which also drops combat, events and known
        // enemies), and switches off the nav mesh obstacle and agent.
        m_path = null;
        m_spawnedCombatPageIndex = 0;
        FollowPathBackwards = false;

        EnterPlayArea(false);

        if (m_navMeshObstacle != null)
        {
            m_navMeshObstacle.enabled = false;
        }

        if (m_movementController != null)
        {
            m_movementController.EnableNavMeshAgent(false);
        }
    }

    public void EnableObstruction(bool val)
    {
        if (m_movementController != null)
        {
            m_movementController.Obstructing = val;
        }
    }

    public void BurrowIfPossible(bool val)
    {
        if (CanBurrowUnderground)
        {
            m_movementController.IsUnderground = val;
        }
    }

    public void SetupNavigation(CombatPath path, bool reversed)
    {
        // Needs the path's combat page. Units without a movement controller become carving nav
        // mesh obstacles assumed inside the play area; mobile units get an agent, may walk on
        // spawning areas only if they start outside the play area, and take their radius from the
        // agent.
        m_path = path;
        m_spawnedCombatPageIndex = path.CombatPage.PageIndex;
        FollowPathBackwards = reversed;

        if (m_navMeshObstacle != null)
        {
            m_navMeshObstacle.height = m_currentData.Data.collisionRadius;
            // A collision width of 0 falls back to the collision radius.
            m_navMeshObstacle.radius = m_currentData.Data.collisionWidth != 0 ? m_currentData.Data.collisionWidth : m_currentData.Data.collisionRadius;
            m_navMeshRadius = m_navMeshObstacle.radius;

            // enable nav mesh carving only when NavMeshAgent is NOT enabled
            if (m_movementController == null)
            {
                m_navMeshObstacle.enabled = true;
                EnterPlayArea(true);   // Assume it's in the PlayArea already.
            }
        }

        if (m_movementController != null)
        {
            m_movementController.EnableNavMeshAgent(true);
            bool isStartInPlayArea = NavigationHelper.IsPointInPlayArea(m_transform.position);

            AllowEntityToWalkOnSpawningArea(!isStartInPlayArea);
            EnterPlayArea(isStartInPlayArea);

            m_movementController.SetData(m_currentData.Data);
            m_navMeshRadius = m_movementController.Radius;

            m_allowMovement = true;
        }
        else
        {
            EnterPlayArea(true);   // Assume it's in the PlayArea already.
        }
    }

    public void LookTowardsDirection(OscarDirection dir)
    {
        // Idle restarts when the facing changed or Idle isn't already playing.
        if (m_controller.LookTowards(dir) || !m_controller.IsPlaying("Idle"))
        {
            m_controller.PlayAnimation("Idle");
        }
    }

    public void SteerTowardsDestination(string ani)
    {
        if (m_controller.LookAt(m_movementController.SteeringTarget) || !m_controller.IsPlaying(ani))
        {
            m_controller.PlayAnimation(ani);
        }
    }

    public void GoAndFollowPath(CombatPath path, bool reversed = false, bool forced = false)
    {
        // If FollowPath is already the default the stack is rebuilt around it; otherwise it goes
        // over the default or replaces the current state.
        m_path = path;

        if (DefaultState == CombatState.FollowPath)
        {
            ClearStates();
            StartDefaultState(CombatState.FollowPath, new CombatStateFollowPathParams(forced));
        }
        else
        {
            PushOnDefaultOrSwapState(CombatState.FollowPath, new CombatStateFollowPathParams(forced));
        }
    }

    public void SteerTowardsDestination()
    {
        // Flee for non-animals that have the clip and are fleeing or forced to, else Run when
        // running and available, else Walk; an active power may override it, and units carrying
        // hiders add "Full", so Run becomes RunFull.
        string ani = (m_currentData.ClassData.name != ECharacterClass.Animal && m_hasFleeAni && (IsFleeing || ForceFleeingAni))
                ? "Flee"
                : (m_running && m_hasRunAni) ? "Run" : "Walk";

        if (m_activePower != null && m_activePower.IsActive && m_activePower.Data.overrideMovementAni != string.Empty)
        {
            ani = m_activePower.Data.overrideMovementAni;
        }

        if (m_numHidingInside > 0)
        {
            ani = ani + "Full";
        }

        SteerTowardsDestination(ani);
    }

    public void StopNavigation()
    {
        if (m_movementController != null)
        {
            m_movementController.StopNavigation();
        }
    }

    public void UpdateDestination(Vector3 dest)
    {
        // UpdateDestination, SetDestination and ArrivedAtDest add the deployment offset; the
        // NoOffset variants use the point as given.
        m_movementController.UpdateDestination(dest  + m_deploymentOffset);
    }

    public bool SetDestinationNoOffset(Vector3 dest)
    {
        return m_movementController.SetDestination(dest);
    }

    public bool SetDestination(Vector3 dest)
    {
        return m_movementController.SetDestination(dest + m_deploymentOffset);
    }

    public bool ArrivedAtDestGroup(Vector3 dest, float range)
    {
        // With a group, true only when every controllable member is within range of the
        // destination plus its own offset, so a group with none controllable counts as arrived;
        // without a group the range argument is not used and the nav radius is.
        if (m_group != null)
        {
            List<CombatEntity> members = m_group.GetMembers();

            foreach (CombatEntity member in members)
            {
                if (member.IsControllable && !member.ArrivedAtDest(dest, range))
                {
                    return false;
                }
            }

            return true;
        }

        return ArrivedAtDest(dest);
    }

    public bool ArrivedAtDest(Vector3 dest)
    {
        return ArrivedAtDest(dest, m_navMeshRadius);
    }

    public bool ArrivedAtDest(Vector3 dest, float range)
    {
        return IsWithinRangeFromMyCenter(dest + m_deploymentOffset, range);
    }

    public bool ArrivedAtDestNoOffset(Vector3 dest)
    {
        return ArrivedAtDestNoOffset(dest, m_navMeshRadius);
    }

    public bool ArrivedAtDestNoOffset(Vector3 dest, float range)
    {
        return IsWithinRangeFromMyCenter(dest, range);
    }

    public void JoinLeader()
    {
        m_joiningLeader = true;
        PushOnDefaultOrSwapState(CombatState.GotoPos, new CombatStateGotoPosParams(true, m_group.GetLeader()));
    }

    private void AddDamage(CombatEntity damager, float damage)
    {
        // The key must already exist; callers check IsKnownDamager first.
        m_damageReceived[damager] = m_damageReceived[damager] + damage;
    }

    public float GetAttackRange(CombatEntity target)
    {
        // Ranged units whose target is within the minimum ranged distance use the melee range from
        // the rules instead of their Range stat.
        if (target != null && m_currentData.HasRangedWeapon 
                && IsWithinRangeExcludingRadiuses(target, App.Instance.GameDB.Combat.Rules.MinRangeForRangedAttacks))
        {
            return App.Instance.GameDB.Combat.Rules.MeleeAttackRangeForRangedUnits;   
        }

        float range = m_currentData.GetStat(StatType.Range);

        return range;
    }

    public int CalculateAccuracy()
    {
        // Stats are fractions scaled to whole percent: 0.75 becomes 75.
        float accScore = m_currentData.GetStat(StatType.Accuracy) * cTotalScore;
        return (int) accScore;
    }
    
    public int CalculateDexterity()
    {
        float dexScore = m_currentData.GetStat(StatType.Dexterity) * cTotalScore;
        return (int) dexScore;
    }

    public int CalculateDamage(CombatEntity target, bool isCritical)
    {
        // Damage stat truncated to a whole number, scaled by the mission's damage modifier for
        // non-allies, halved for bow users forced into melee, then raised by the critical
        // modifier. A stat of 20 with modifier 1.5 gives 30; a melee hit with a bow 15; a 0.5
        // critical modifier on that gives 22.5, returned as 22.
        float attack = (int) m_currentData.GetStat(StatType.Damage);

        // modify stats to simulate character level
        if (!IsPlayerAlly)
        {
            float diffMod = CombatController.GetInstance().CurrentMission.DamageMod;
            attack *= diffMod;
        }

        // Half damage for melee attack
        if (target != null && PrimaryWeapon.IsBow 
                && GetCurrentState() != null && GetCurrentState() is CombatStateAttacking)
        {
            CombatStateAttacking attacking = GetCurrentState() as CombatStateAttacking;

            if (attacking.UsedMeleeAttack)
            {
                attack *= 0.5f;
            }
        }

        if (isCritical)
        {
            attack += attack
                    * m_currentData.GetStat(StatType.CriticalModifier);
        }

        return (int)attack;
    }

    public bool WasCurrentHitACritical(CombatEntity target, Vector3 attackVector, out int damage)
    {
        bool isCritical = false;

        // A directional critical needs the attack to run along the target's facing: the dot
        // product of attack direction and facing, times 100, is the percent chance. A dot of 0.6
        // gives a chance of 60; head-on or sideways gives none.
        if (target.CanReceiveCritical)
        {
            Vector3 facing = target.GetComponent<BaseCharacterController>().GetDirectionVector();
            float dotProd = Vector3.Dot(attackVector.normalized, facing);

            if (dotProd > 0.0f)
            {
                int criticalChance = (int) (cTotalScore * dotProd);
                int rand = FGRandom.GetRandomInt(1, 100);
                isCritical = (rand <= criticalChance);
            }
        }

        // Use a critical if the timer has not expired
        if (m_criticalTimer > 0.0f)
        {
            isCritical = true;
            m_criticalTimer = 0.0f;
        }

        damage = CalculateDamage(target, isCritical);

        return isCritical;
    }

    public void HealPercentage(int percent)
    {
        // Integer percent of the Health stat, capped at the missing health: max 150 at 10 percent
        // with 140 health heals 10, not 15.
        int maxHealth = (int) m_currentData.GetStat(StatType.Health);
        int health = m_currentData.CurrentHealth;

        int healthGain = (maxHealth * percent) / 100;
        healthGain = Mathf.Min(healthGain, maxHealth - health);

        int newHealth = healthGain + health;
        m_currentData.CurrentHealth = newHealth;

        if (healthGain > 0)
        {
            m_controller.StartHealthChangeEffect(healthGain, false, false);
        }
    }

    public void HealAmount(int amount)
    {
        // Caps the heal at missing health. The effect and the player healing stat fire whenever
        // amount isn't zero, even when the capped heal is 0.
        int actualHealed = amount;
        if (m_currentData.CurrentHealth + amount > m_currentData.MaxHealth)
        {
            actualHealed = m_currentData.MaxHealth - m_currentData.CurrentHealth;
        }

        m_currentData.CurrentHealth += actualHealed;

        if (amount != 0)
        {
            m_controller.StartHealthChangeEffect(actualHealed, false, false);

            if (IsPlayerControllable)
            {
                CombatController.GetInstance().CombatStats.UpdateStat(CombatStatType.HEALING, actualHealed);
            }
        }
    }

    public bool TargetLocked
    {
        get
        {
            return m_targetLocked;
        }

        set
        {
            // A lock only sticks while there is a current target.
            m_targetLocked = value && CurrentTarget != null;
        }
    }

    public void UnlockTarget()
    {
        m_targetLocked = false;
    }

    public void ChangeTarget(CombatEntity newTarget, bool forceNewTarget = true)
    {
        ChangeTarget(newTarget, forceNewTarget, false);
    }

    public void ChangeTarget(CombatEntity newTarget, bool forceNewTarget, bool lockTarget)
    {
        // A lock is cleared when choosing nothing or when there was no target; otherwise a locked,
        // still active target stays unless this call asks to lock.
        if (newTarget == null || CurrentTarget == null)
        {
            m_targetLocked = false;
        }
        else if (!lockTarget && m_targetLocked && IsEnableForCombat(CurrentTarget))
        {
            return;
        }

        m_targetLocked = lockTarget;

        // The old target loses this attacker and, unless player-controlled, its targeted shadow.
        if (IsEnableForCombat(CurrentTarget))
        {
            CurrentTarget.DecreaseAttackerCount();

            if (!CurrentTarget.IsPlayerControllable)
            {
                CurrentTarget.Controller.SetShadowStatus(ShadowStatus.NORMAL);
            }
        }

        // Forced choices take the given target if it can be engaged; otherwise GetBestEnemy ranks
        // around it, falling back to the given target if it is still engageable.
        if (forceNewTarget && (newTarget == null || newTarget.CanBeEngaged) )
        {
            m_currentTarget = newTarget;
        }
        else
        {
            m_currentTarget = GetBestEnemy(newTarget);

            if (m_currentTarget == null && IsEnableForCombat(newTarget) && newTarget.CanBeEngaged)
            {
                m_currentTarget = newTarget;
            }
        }

        // The new target counts this attacker, is acquired, and shows the targeted shadow if this
        // unit's group is selected.
        if (CurrentTarget != null)
        {
            CurrentTarget.IncreaseAttackerCount();
            AcquireEnemy(CurrentTarget);

            if (CombatController.GetInstance().SelectedGroups.Contains(m_group))
            {
                CurrentTarget.Controller.SetShadowStatus(ShadowStatus.TARGETED);
            }
        }
    }

    public void TryFindNewPlayerTarget()
    {
        // While the group keeps engaging, the group's enemy stack is searched in order for the
        // closest enemy in line of sight within attack range plus re-engage range; failing that,
        // the closest aggressive target of other player groups within attack range plus assist
        // range is taken.
        CombatEntity newTarget = null;

        if (m_group.CarryOnEngaging)
        {
            List<CombatGroup> enemyGroups = m_group.EnemyStack;

            for (int i = 0; i < enemyGroups.Count; ++i)
            {
                CombatGroup enemyGroup = enemyGroups[i];
                newTarget = GetClosestInRange(enemyGroup.GetMembers(), 
                        GetAttackRange(null) + App.Instance.GameDB.Combat.Rules.ReEngageRange, true);

                if (newTarget != null)
                {
                    break;
                }
            }
        }

        if (newTarget == null)
        {
            s_friendsEnemies.Clear();

            for (int i = 0; i < CombatController.GetInstance().GetPlayerGroups().Count; ++i)
            {
                CombatGroup playerGroup = CombatController.GetInstance().GetPlayerGroups()[i];

                if (playerGroup !=  m_group)
                {
                    for (int j = 0; j < playerGroup.GetMembers().Count; ++j)
                    {
                        CombatEntity entity = playerGroup.GetMembers()[j];

                        if (entity.CurrentTarget != null && entity.CurrentTarget.IsAggressive)
                        {
                            s_friendsEnemies.Add(entity.CurrentTarget);
                        }
                    }
                }
            }

            newTarget = GetClosestInRange(s_friendsEnemies,
                    GetAttackRange(null) + App.Instance.GameDB.Combat.Rules.AssistFriendRange, true);
        }

        if (newTarget != null)
        {
            ProcessEvent(new CombatEvent(CombatEventType.EnemyAcquired, newTarget));
            ChangeTarget(newTarget, true);
        }
    }

    public void OnTargetLost(bool searchForNewTarget)
    {
        OnTargetLost(searchForNewTarget, true);
    }

    public void OnTargetLost(bool searchForNewTarget, bool popState)
    {
        // Searching ranks again around the old target; otherwise the target is dropped.
        if (searchForNewTarget)
        {
            ChangeTarget(CurrentTarget, false);
        }
        else
        {
            ChangeTarget(null, true);
        }

        if (!IsPlayerControllable)
        {
            // AI units left without a target search from their current spot when not searching and
            // mobile, or otherwise pop back when popState is set.
            if (CurrentTarget == null)
            {
                if (!searchForNewTarget && IsMobile)
                {
                    PushOnDefaultOrSwapState(CombatState.Search,
                            new CombatStateSearchParams(m_transform.position));
                }
                else if (popState)
                {
                    Pop();
                }
            }
        }
        else
        {
            // Player units try another target first; if none, the group stops engaging and a
            // member away from its leader walks back to it, unless it is using an object, leads,
            // is already joining or is immobile.
            if (CurrentTarget == null && !searchForNewTarget)
            {
                TryFindNewPlayerTarget();
            }

            if (CurrentTarget == null)
            {
                m_group.CarryOnEngaging = false;

                if (m_group.GetLeader() != null && !HasStateOnStack(CombatState.UseObject) &&
                        IsMobile && !IsGroupLeader && !JoiningLeader &&
                        !IsWithinRangeExcludingRadiuses(m_group.GetLeader(),
                                App.Instance.GameDB.Combat.Rules.MinimumJoinDistance))
                {
                    JoinLeader();
                }
                else if (popState && NumStatesOnStack > 1)
                {
                    Pop();
                }
            }
        }
    }

    private bool CanEngage(CombatEntity newTarget)
    {
        // A player group that isn't already fighting that enemy group won't engage it beyond
        // attack range plus the engage-attacker range.
        if (IsPlayerControllable && !m_group.CarryOnEngaging
                && !m_group.AnyoneTargetting(newTarget.CombatGroup))
        {
            if (!IsWithinRangeExcludingRadiuses(newTarget,
                    App.Instance.GameDB.Combat.Rules.EngageAttackerRange
                    + GetAttackRange(newTarget)))
            {
                return false;
            }
        }

        return true;
    }

    public bool EngageIfPossible(CombatEntity newTarget, bool popCurrentState)
    {
        // Acquires the target even when it then declines to engage; popCurrentState pops before
        // Engaging is pushed or swapped in.
        if (newTarget.CanBeEngaged && !m_invisible)
        {
            AcquireEnemy(newTarget);

            if (!CanEngage(newTarget))
            {
                return false;
            }

            if (popCurrentState)
            {
                Pop(); // Reconsider state
            }

            PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(newTarget, false, false));

            return true;
        }

        return false;
    }

    public bool PushEngageIfPossible(CombatEntity newTarget)
    {
        // Unlike EngageIfPossible this always pushes, skips the invisibility check on this unit
        // and doesn't acquire first.
        if (newTarget.CanBeEngaged)
        {
            if (!CanEngage(newTarget))
            {
                return false;
            }

            Push(CombatState.Engaging, new CombatStateEngagingParams(newTarget, false, false));
            return true;
        }

        return false;
    }

    public CombatEntity GetClosestInRange(List<CombatEntity> enemies, float range, bool checkLOS)
    {
        // Nearest engageable enemy within range, measured edge to edge; with checkLOS the enemy
        // must pass CanAttackTarget. AlwaysVisible enemies are taken at any distance and their
        // distance becomes the new limit. Empty input or nothing in range gives null.
        CombatEntity closest = null;
        float closestDistance = range;

        for (int i = 0; i < enemies.Count; ++i)
        {
            CombatEntity enemy = enemies[i];

            if (IsEnableForCombat(enemy) && enemy.CanBeEngaged)
            {
                if (!checkLOS || CanAttackTarget(enemy))
                {
                    float distance = GetDistanceExcludingRadiuses(enemy);

                    if (distance <= closestDistance || enemy.AlwaysVisible)
                    {
                        closestDistance = distance;
                        closest = enemy;
                    }
                }
            }
        }

        return closest;
    }

    public bool HasEnemyInRange()
    {
        // Checks the ally side's enemies, whatever this unit's own alliance, against its attack
        // range; PreUpdate uses it for the hero ring colour.
        float range = GetAttackRange(null);
        List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(CombatAlliance.Ally);

        for (int i = 0; i < enemies.Count; ++i)
        {
            CombatEntity enemy = enemies[i];

            if (enemy != null && enemy.IsPlayerKillableUnit && IsWithinRangeExcludingRadiuses(enemy, range))
            {
                return true;
            }
        }

        return false;
    }

    public void AddMissile(MissileLogic ml)
    {
        if (!m_missiles.Contains(ml))
        {
            m_missiles.Add(ml);
        }
    }

    public void RemoveMissile(MissileLogic ml)
    {
        m_missiles.Remove(ml);
    }

    public string CurrentWeaponAnimationString
    {
        get
        {
            return m_weaponAttackAnimation;
        }

        set
        {
            m_weaponAttackAnimation = value;
        }
    }

    public float GetAttackTime()
    {
        float dummy;
        return GetAttackTime(out dummy);
    }

    public float GetAttackTime(out float animSpeedModifier)
    {
        // Attack interval is 1 / AttackSpeed; the animation factor is how much faster the clip
        // must play to fit, never below 1. AttackSpeed 2 gives 0.5 s, and a 0.8 s clip gets factor
        // 1.6.
        float attackSpeed = CurrentData.GetStat(StatType.AttackSpeed);
        float aniLen = m_controller.GetAnimationDuration(CurrentWeaponAnimationString);
        float deltaTime = 1.0f / attackSpeed;
        animSpeedModifier = Mathf.Max(1.0f, aniLen / deltaTime);
        return deltaTime;
    }

    private void ExecuteAttack()
    {
        // The test GUI suppresses all attacks.
        if (CombatTestGUI.testGUIActive)
        {
            return;
        }

        if (CurrentTarget != null || CurrentState == CombatState.FireAtPoint)
        {
            CombatStateAttacking state = GetCurrentState() as CombatStateAttacking;
            CombatStateFireAtPoint fireAtPointState = GetCurrentState() as CombatStateFireAtPoint;

            // Only the Attacking and FireAtPoint states can strike.
            if (state == null && fireAtPointState == null)
            {
                return;
            }

            if ( CurrentTarget != null )
            {
                // A non-neutral target involving the player marks the battle as joined.
                if (IsPlayerControllable || CurrentTarget.IsPlayerControllable)
                {
                    if (!CurrentTarget.IsNeutralObject)
                    {
                        CombatController.GetInstance().HasBattleBeenJoined = true;
                    }
                }
            }

            bool hitTarget = true;

            if (state != null)
            {
                // Hit chance in percent: basic strike chance plus accuracy and bonus minus the
                // target's dexterity. 60 + (75 + 5 - 30) gives 110, later clamped to the rules'
                // minimum and maximum.
                int attackHitChance = App.Instance.GameDB.Combat.Rules.BasicStrikeChance
                        + (CalculateAccuracy() + App.Instance.GameDB.Combat.Rules.AccuracyBonus - CurrentTarget.CalculateDexterity());


                // Bow shots lose chance with range: nothing at the minimum ranged distance,
                // MaxRangeModifier of it at full range. Halfway with a 0.4 modifier, a chance of
                // 70 drops by 14 to 56.
                if (PrimaryWeapon.IsBow && !state.UsedMeleeAttack)
                {
                    float distance = GetDistanceExcludingRadiuses(CurrentTarget);
                    float rangeMin = App.Instance.GameDB.Combat.Rules.MinRangeForRangedAttacks;
                    float rangeMax = GetAttackRange(CurrentTarget);
                    float factor = (distance - rangeMin) / (rangeMax - rangeMin);

                    attackHitChance = (int) (attackHitChance - factor
                        * App.Instance.GameDB.Combat.Rules.MaxRangeModifier
                        * attackHitChance);
                }

                attackHitChance = Mathf.Clamp(attackHitChance,
                    App.Instance.GameDB.Combat.Rules.MinimumStrikeChance,
                    App.Instance.GameDB.Combat.Rules.MaximumStrikeChance);

                // An armed critical timer guarantees the hit; otherwise a roll in 0..99 must fall
                // below the chance.
                hitTarget = m_criticalTimer > 0.0f
                        || FGRandom.GetRandomIntExcludingMax(0, 100) < attackHitChance;
            }

            bool meleeAttack = state != null ? 
                    state.UsedMeleeAttack : false;

            // Ranged shots leave as missiles and return early, so the splash and direct damage
            // below apply only to melee swings and other weapons.
            if (PrimaryWeapon.IsBow || PrimaryWeapon.IsGrenade)
            {
                if (!meleeAttack)
                {
                    string buffParticle = string.Empty;
                    // The missile carries the leader's active power particle when that power buffs
                    // the whole group or this unit is the leader.
                    CombatEntity leader = m_group.GetLeader();

                    if (leader.ActivePower != null)
                    {
                        if (leader.ActivePower.Data.effectGroup == PowerEffectType.FriendlyGroup
                                || leader == this)
                        {
                            buffParticle = m_group.GetLeader().ActivePower.Data.AttachParticleEffect;
                        }
                    }

                    MissileData missileData = new MissileData();

                    // Bows use the secondary item's sprite, other missiles the primary's; blast
                    // radius is scaled by research.
                    missileData.spriteIndex = PrimaryWeapon.IsBow ? SecondaryWeapon.atlasIndex : PrimaryWeapon.atlasIndex;
                    missileData.damageRadius = PrimaryWeapon.damageRadius * m_currentData.ResearchModifier(EResearchStats.damageRadius);
                    missileData.flyingCurve = PrimaryWeapon.IsBow ? App.Instance.GameDB.Combat.ArrowCurve : App.Instance.GameDB.Combat.GrenadeCurve;
                    missileData.attachParticleEffect = buffParticle;
                    missileData.delayBeforeExplode = PrimaryWeapon.delayExplode;

                    missileData.damage = CalculateDamage(CurrentTarget, false);

                    // FireAtPoint aims at the chosen point, bows follow the target with the hit
                    // already decided, grenades land where the target stood.
                    if (fireAtPointState != null)
                    {
                        missileData.targetPos = fireAtPointState.GetTargetPos();
                    }
                    else if (PrimaryWeapon.IsBow)
                    {
                        missileData.target = CurrentTarget;
                        missileData.hitTarget = hitTarget;
                    }
                    else
                    {
                        missileData.targetPos = CurrentTarget.transform.position;
                    }

                    if (PrimaryWeapon.IsBow)
                    {
                        missileData.soundBank = SecondaryWeapon.soundBank;
                        // Bows carry the secondary item's sounds and a fixed 3 second delay;
                        // grenades fuse, loop their launch sound, repulse on hit and may show
                        // their range.
                        missileData.delayBeforeExplode = 3.0f;
                    }
                    else
                    {
                        missileData.hitParticleEffect = "sfx_part_explode";
                        missileData.launchSfx = ESFXEvent.MissileFuse;
                        missileData.launchSfxLoop = true;
                        missileData.m_animBase = PrimaryWeapon.animationBase;
                        missileData.soundBank = PrimaryWeapon.soundBank;
                        missileData.repulseEnemiesOnHit = true;
                        missileData.showRangeFinder = ShowBombRange;
                    }

                    LaunchMissile(missileData);

                    return;
                }
            }

            if (PrimaryWeapon.damageRadius > 0)
            {
                // Splash around the target's position: each other damageable enemy inside the
                // weapon radius rolls its own hit chance against its own dexterity and takes full
                // damage on a hit, whether or not the main target was hit.
                Vector3 position = CurrentTarget.transform.position;
                List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(Alliance);

                foreach (CombatEntity enemy in enemies)
                {
                    if (enemy.IsDamageable(1) && enemy != this && enemy != CurrentTarget
                            && enemy.IsWithinRangeExcludingMyRadius(position, PrimaryWeapon.damageRadius))
                    {
                        int hitChance = App.Instance.GameDB.Combat.Rules.BasicStrikeChance
                                + (CalculateAccuracy() + App.Instance.GameDB.Combat.Rules.AccuracyBonus - enemy.CalculateDexterity());

                        hitChance = Mathf.Clamp(hitChance, App.Instance.GameDB.Combat.Rules.MinimumStrikeChance,
                            App.Instance.GameDB.Combat.Rules.MaximumStrikeChance);
                        bool splashHit = FGRandom.GetRandomIntExcludingMax(0, 100) < hitChance;

                        if (splashHit)
                        {
                            DamageTarget(enemy, 1.0f);
                        }
                    }
                }
            }

            if (hitTarget)
            {
                PlaySFX(ESFXEvent.AttackConnects);

                if (CurrentTarget != null)
                {
                    DamageTarget(CurrentTarget, 1.0f);
                }
            }
            else
            {
                PlaySFX(ESFXEvent.AttackMisses);
            }
        }
    }
    
    public MissileLogic LaunchMissile(MissileData md)
    {
        // Takes a pooled missile, registers it so it can be told when this shooter leaves combat,
        // and launches it from here; DropMissile does the same but drops it in place.
        md.spriteShadowIndex = PrimaryWeapon.atlasShadowIndex;
        md.Shooter = this;

        MissileLogic logic = CombatController.GetInstance().GetAvailableRangeObject();

        m_missiles.Add(logic);
        logic.Launch(md, m_transform.position);

        return logic;
    }

    public MissileLogic DropMissile(MissileData md)
    {
        md.spriteShadowIndex = PrimaryWeapon.atlasShadowIndex;
        md.Shooter = this;

        MissileLogic logic = CombatController.GetInstance().GetAvailableRangeObject();

        m_missiles.Add(logic);
        logic.Drop(md, m_transform.position);

        return logic;
    }

    public bool DamageTarget(CombatEntity target, float damageMultiplier)
    {
        // Works out critical and damage from the direction to the target, adds sword slashes on
        // humans (big ones for player-involved criticals with effects on), scales, applies life
        // steal, then lets the target take it; returns true when the target died.
        if (target.IsDamageable(1))
        {  
            int damage = 0;
            bool isCritical = false;

            Vector3 direction = target.transform.position - m_transform.position;
            isCritical = WasCurrentHitACritical(target, direction, out damage);

            if (CurrentData.HasSword && target.IsHuman)
            {
                bool isBig = isCritical && App.Instance.GameSessionOptions.EffectsActive
                        && (IsPlayerControllable || target.IsPlayerControllable);
                CreateParticleOnEnemyAttach(isBig ? "slasheffect_1" : "slasheffect_0");
            }

            damage = (int)(damage * damageMultiplier);
            ProcessDamageBuffs(damage, target);

            return target.InflictDamage(damage, this, isCritical);
        }

        return false;
    }

    public void ProcessDamageBuffs(int damage, CombatEntity target)
    {
        // Life steal is AttackRegen times damage, only against animals and humans: 40 damage at
        // 0.25 heals 10. An active leader power can send the heal to all raiders or multiply the
        // regen when the target has a given status effect.
        float attackRegen = CurrentData.GetStat(StatType.AttackRegen);
        bool healRaiders = false; 
        CombatEntity groupLeader = CombatGroup.GetLeader();

        if (groupLeader != null && groupLeader.ActivePower != null && groupLeader.ActivePower.IsActive)
        {
            healRaiders = groupLeader.ActivePower.Data.GetParam<bool>("leechForTeam");
            CombatStatusEffectType hitEffect = groupLeader.ActivePower.Data.GetEnumParam<CombatStatusEffectType>("hitAttackBonusEffect");

            if (target.EffectController.HasStatusEffect(hitEffect))
            {
                attackRegen *= groupLeader.ActivePower.Data.GetParam<float>("hitAttackRegenBonusMultiplier");
            }
        }

        if (attackRegen > 0.0f)
        {
            if (target.EntityType == CombatEntityType.Animal || target.EntityType == CombatEntityType.Human)
            {
                int heal = (int)(damage * attackRegen);

                if (healRaiders)
                {
                    CombatController.GetInstance().HealRaiders(heal);
                }
                else
                {
                    HealAmount(heal);
                }
            }
        }

        EffectController.ProcessDamageBuff(target);
    }

    public bool InflictDamage(int damage, CombatEntity damager, bool isCritical)
    {
        return InflictDamage(damage, damager, isCritical, true);
    }

    public bool InflictDamage(int damage, CombatEntity damager, bool isCritical, bool spreadDamageEvent)
    {
        // Ignored for units out of combat or after game over; returns true only when this hit
        // killed the unit.
        if (!m_enableForCombat)
        {
            return false;
        }

        if (CombatController.GetInstance().IsGameOver())
        {
            return false;
        }

        // Defence is a 0..1 fraction removed from the damage: 50 against 0.2 becomes 40.
        float def = Mathf.Clamp01(m_currentData.GetStat(StatType.Defense));
        damage = Mathf.RoundToInt(damage * (1.0f - def));

        // Health floors at 0, or at 1 for units that can't be killed; actualDamage is capped at
        // the remaining health for stats and numbers.
        int lowestAllowedHealth = m_canBeKilled ? 0 : 1;
        int actualDamage = damage;

        if (m_currentData.CurrentHealth - damage < 0)
        {
            actualDamage = m_currentData.CurrentHealth;
        }

        m_currentData.CurrentHealth -= actualDamage;
        m_currentData.CurrentHealth = Mathf.Max(lowestAllowedHealth, m_currentData.CurrentHealth);

        if (IsPlayerControllable)
        {
            CombatController.GetInstance().CombatStats.UpdateStat(CombatStatType.DAMAGE_TAKEN, actualDamage);
        }

        if (damage > 0)
        {
            // The damage number shows on allies, for unattributed damage, or when a player unit
            // dealt it.
            if (IsPlayerAlly || damager == null || damager.IsPlayerControllable)
            {
                m_controller.StartHealthChangeEffect(actualDamage, true, isCritical);
            }
        }

        OscarCharacterController oscarController = m_controller as OscarCharacterController;

        if (oscarController != null)
        {
            // Body parts whose threshold lies above the new health percent are switched off, each
            // with an armour loss sound.
            int normHealth = (int) (GetHealthNormalised() * cTotalScore);
            List<CharacterDamageSpec> specs = m_currentData.Data.DamageSpecs;

            foreach (CharacterDamageSpec spec in specs)
            {
                if (normHealth < spec.healthPercentage
                        && oscarController.IsBodyPartActive(spec.bodyPart))
                {
                    oscarController.DisactivateBodyPart(spec.bodyPart);
                    PlaySFX(ESFXEvent.ArmourLoss);
                }
            }
        }

        // The first hit involving a player unit moves the battle from its start to the attacking
        // stage.
        if (IsPlayerControllable || (damager != null && damager.IsPlayerControllable))
        {
            if (CombatController.GetInstance().GetBattleStage() == BattleStage.BATTLESTART)
            {
                CombatController.GetInstance().SetNextStage(BattleStage.ATTACKING);
            }
        }

        UpdateSpecialParticles();

        int finalHealth = m_currentData.CurrentHealth;

        // A survivor plays the hit sound when FGRandom.GetRandomInt(3) returns 0, reacts to the
        // damage if a damager is known and spreading is on, and may flee.
        if (finalHealth > 0)
        {
            if (FGRandom.GetRandomInt(3) == 0)
            {
                PlaySFX(ESFXEvent.Hit);
            }

            if (damager != null && spreadDamageEvent)
            {
                ProcessEvent(new CombatEvent(CombatEventType.ReceivedDamage, damager, damage));
            }

            // Percent of max health this hit removed: 40 of 200 is 20. AI units not already
            // fleeing flee when that beats the base flee percent and a 0..1 roll exceeds their
            // Nerve stat.
            int percentageDamageDealt = (int) (damage * cTotalScore / m_currentData.MaxHealth);

            if (!IsPlayerControllable && percentageDamageDealt > App.Instance.GameDB.Combat.Rules.BaseFleePercent
                    && UnityEngine.Random.Range(0.0f, 1.0f) > m_currentData.GetStat(StatType.Nerve) && !IsFleeing)
            {
                PushOnDefaultOrSwapState(CombatState.Fleeing);
            }

            return false;
        }
        else
        {
            // Lethal hit: the killer is recorded for Explode and Dying takes over.
            m_killedBy = damager;
            PushOnDefaultOrSwapState(CombatState.Dying);
            return true;
        }
    }

    private void UpdateSpecialParticles()
    {
        // Picks the spec with the highest health threshold not above current health: with
        // thresholds 25, 50 and 75 at 60 percent it is 50. The shown effect is replaced only when
        // that choice changes.
        if (!SpecialParticles)
        {
            return;
        }

        int normHealth = (int) (GetHealthNormalised() * cTotalScore);
        List<CharacterParticleSpec> specs = m_currentData.Data.ParticleSpecs;

        if (specs.Count > 0)
        {
            int index = -1;
            int minValue = int.MaxValue;

            for (int i = 0; i < specs.Count; ++i)
            {
                CharacterParticleSpec spec = specs[i];

                if (normHealth >= spec.healthPercentage)
                {
                    int diff = normHealth - spec.healthPercentage;

                    if (diff < minValue)
                    {
                        index = i;
                        minValue = diff;
                    }
                }
            }

            if (m_specialEffect != null)
            {
                if (index == -1 || m_specialEffectIndex != index)
                {
                    CombatController.GetInstance().DestroyEffect(m_specialEffect);
                    m_specialEffect = null;
                    m_specialEffectIndex = -1;
                }
            }
            
            if (index != m_specialEffectIndex)
            {
                m_specialEffectIndex = index;

                CharacterParticleSpec spec = specs[index];
                m_specialEffect = CombatController.GetInstance().CreateEffect(spec.fxName, m_transform.position, m_controller.LimbsRoot);
            }
        }
    }

    public CombatEntity GetBestEnemy(CombatEntity enemy)
    {
        // Ranks targets in tiers: first engageable, spotted members of the given enemy's group
        // with the fewest attackers, nearest among ties; for AI units otherwise the best score
        // among aware known enemies; finally the nearest fleeing candidate.
        CombatEntity newTarget = null;

        s_nextTargets.Clear();
        s_fleeingTargets.Clear();

        // First priority is to provide the same target as the one the group is attacking,
        // so we can gang up on anotherr memeber of the group
        if (enemy != null)
        {
            int targetMinimumAttackers = int.MaxValue;
            
            for (int i = 0; i < enemy.CombatGroup.GetMembers().Count; ++i)
            {
                CombatEntity newEnemy = enemy.CombatGroup.GetMembers()[i];

                if (newEnemy.CanBeEngaged && IsSpottedEnemy(newEnemy))
                {
                    if (newEnemy.IsFleeing)
                    {
                        s_fleeingTargets.Add(newEnemy);
                    }
                    else if (newEnemy.NumAttackers < targetMinimumAttackers)
                    {
                        s_nextTargets.Clear();
                        s_nextTargets.Add(newEnemy);
                        targetMinimumAttackers = newEnemy.NumAttackers;
                    }
                    else if (newEnemy.NumAttackers == targetMinimumAttackers)
                    {
                        s_nextTargets.Add(newEnemy);
                    }
                }
            }
        }

        if (s_nextTargets.Count > 0)
        {
            if (s_nextTargets.Count == 1)
            {
                newTarget = s_nextTargets[0];
            }
            else
            {
                newTarget = GetClosestInRange(s_nextTargets, float.MaxValue, false);
            }
        }
        else if (!IsPlayerControllable)
        {
            float closestDist = float.MaxValue;
            float closestWeighting = -1.0f;

            foreach (DictionaryEntry entry in m_knownEnemies)
            {
                CombatEntity key = (CombatEntity) entry.Key;
                EnemyRecord val = (EnemyRecord) entry.Value;

                if (val.AwareOf)
                {
                    float distance = GetDistanceExcludingRadiuses(key);

                    if (!key.IsNeutralObject)
                    {
                        if (key.IsFleeing)
                        {
                            s_fleeingTargets.Add(key);
                        }
                        else
                        {
                            // At 100 units with 1 attacker: distance weight 0.8 gives 40 points,
                            // attacker weight 0.667 gives 33.3, total 73.3.
                            float weightingDist = 1.0f - Mathf.Clamp(distance / cMaxDistance, 0.0f, 1.0f);
                            float weightingNumberAttackers = 1.0f - Mathf.Clamp(key.NumAttackers / (float) cMaxNumTargetting, 0.0f, 1.0f);

                            float weighting = (weightingDist * cScoreDist * cTotalScore)
                                    + (weightingNumberAttackers * cScoreNumber * cTotalScore);

                            if (weighting > closestWeighting)
                            {
                                closestWeighting = weighting;
                                newTarget = key;
                            }
                        }
                    }
                    else if (closestWeighting == -1.0f && distance < closestDist)
                    {
                        // Neutral objects are only chosen while no scored enemy has been found.
                        newTarget = key;
                    }
                }
            }
        }

        if (newTarget == null)
        {
            // Fleeing enemies are the last resort, nearest first.
            float closestDist = 50000f;
            float dist = 0.0f;

            for (int i = 0; i < s_fleeingTargets.Count; ++i)
            {
                dist = GetDistanceExcludingRadiuses(s_fleeingTargets[i]);

                if (dist < closestDist)
                {
                    newTarget = s_fleeingTargets[i];
                    closestDist = dist;
                }
            }
        }

        return newTarget;
    }

    public bool DoesNewDamagerGetsAgro(CombatEntity damager)
    {
        // Yes with no target or a non-aggressive one; no if the damager isn't known; yes if the
        // current target has no entry or zero agro; otherwise only if the damager's agro beats it
        // by AgroChangeTargetPercent. With 20 percent, 120 is needed against 100.
        if (CurrentTarget == null)
        {
            return true;
        }

        if (!CurrentTarget.IsAggressive)
        {
            return true;
        }

        if (!m_damageReceived.ContainsKey(damager))
        {
            return false;
        }

        float newDamage = m_damageReceived[damager];

        if (!m_damageReceived.ContainsKey(CurrentTarget))
        {
            return true;
        }

        float currentDamage = m_damageReceived[CurrentTarget];

        if (currentDamage == 0.0f)
        {
            return true;
        }

        if (newDamage >= (1.0f + App.Instance.GameDB.Combat.Rules.AgroChangeTargetPercent
                / cTotalScore) * currentDamage)
        {
            return true;
        }

        return false;
    }

    public void DeathCycleFinished()
    {
        // Animals go from their death cycle into Dying.
        if (m_currentData.ClassData.name == ECharacterClass.Animal)
        {
            PushOnDefaultOrSwapState(CombatState.Dying);
        }
    }

    public void CreateParticleOnEnemy(string name)
    {
        if ( CurrentTarget != null )
        {
            CombatController.GetInstance().CreateEffect(name, CurrentTarget.transform.position);
        }
    }

    public void CreateParticleOnEnemyAttach(string name)
    {
        if (CurrentTarget != null)
        {
           CombatController.GetInstance().CreateEffect(name, CurrentTarget.transform.position, CurrentTarget.gameObject);
        }
    }

    public void CreateParticleOnCharacter(string name)
    {
        CombatController.GetInstance().CreateEffect(name, m_transform.position);
    }
    
    public CombatEffect CreateParticleOnCharacterAttach(string name)
    {
        return CreateParticleOnCharacterAttach(name, BodyPart.END);
    }

    public CombatEffect CreateParticleOnCharacterAttach(string name, BodyPart bodypart)
    {
        // The Help_1 effect is only shown on Basic behaviour units; others get null.
        if(m_behaviour != CombatBehaviour.Basic && name == "Help_1")
            return null;

        Transform target = Controller.GetBodyPart(bodypart);
        return CombatController.GetInstance().CreateEffect(name, target.position, gameObject);
    }

    public void Debug_ShowXpGain(int amount)
    {
        m_controller.SpawnPopNumberParticles(amount, false, false, true);
    }

    //
    // Receive events from animations
    //
    public void LaunchMissile()
    {
        // Missile, grenade and damage events all just flag the attack; DoLateUpdate carries it
        // out.
        m_executeAttack = true;
    }

    public void LaunchGrenade()
    {
        m_executeAttack = true;
    }

    public void DoSpecialDamage()
    {
        if (OnSpecialDamage != null)
        {
            OnSpecialDamage();
        }

        m_executeSpecialAttack = true;
    }

    public void DoDamage()
    {
        m_executeAttack = true;
    }

    //
    // Combat Entity Awareness
    //
    public void ActivateSight(bool active)
    {
        // Sight needs both the request and the ability to see.
        m_hasSight = active & m_canSee;
    }

    public void AllowSeeThroughObstacles(bool active)
    {
        m_canSeeThroughObstacles = active;
    }

    public void RemoveSight()
    {
        m_canSee = false;
        ActivateSight(false);
    }
    
    public bool IsKnownDamager(CombatEntity enemy)
    {
        return m_damageReceived.ContainsKey(enemy);
    }

    public void ForgetEnemies(List<CombatEntity> enemies)
    {
        for (int i = 0; i < enemies.Count; ++i)
        {
            ForgetEnemy(enemies[i], false);
        }
    }

    public void ForgetEnemy(CombatEntity enemy, bool searchForNewEnemy)
    {
        // Only this side's record goes; the enemy's m_damageReceived entry for this unit stays. If
        // it was the target, a TargetLost event runs.
        if (m_knownEnemies[enemy] != null)
        {
            m_knownEnemies.Remove(enemy);
        }

        if (CurrentTarget == enemy)
        {
            ProcessEvent(new CombatEventTargetLost(searchForNewEnemy));
        }
    }

    public bool IsAnyEnemyAwareOfMe()
    {
        // True when any active enemy animal, human or tower has acquired this unit.
        List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(m_alliance);

        for (int i = 0; i < enemies.Count; ++i)
        {
            if (enemies[i].EntityType == CombatEntityType.Animal ||
                enemies[i].EntityType == CombatEntityType.Human ||
                enemies[i].EntityType == CombatEntityType.Tower)
            {
                if (enemies[i].IsAcquiredEnemy(this))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void ClearKnownAndPeopleWhoKnowMe(bool makeEnemySearchForNewTarget)
    {
        // Remove me from those who know me
        Dictionary<CombatEntity, float>.Enumerator iter = m_damageReceived.GetEnumerator();

        // Each enemy that knows this unit drops it from its known table, possibly losing its
        // target; then each enemy this unit knows drops this unit from its damage table, so both
        // directions are cleared.
        while (iter.MoveNext())
        {
            KeyValuePair<CombatEntity, float> pair = iter.Current;
            pair.Key.RemoveSpottedEnemy(this, false, makeEnemySearchForNewTarget);
        }

        m_damageReceived.Clear();

        // Remove those who I know of me
        IDictionaryEnumerator values = m_knownEnemies.GetEnumerator();

        while (values.MoveNext())
        {
            DictionaryEntry entry = (DictionaryEntry) values.Current;
            ((CombatEntity) entry.Key).RemoveFromEnemiesWhoKnowMe(this);
        }

        m_knownEnemies.Clear();
    }

    public bool CanAttackTarget(CombatEntity target)
    { 
        // Grenade users can always attack; others need line of sight.
        return PrimaryWeapon.IsGrenade ? true : HasClearLOS(target);
    }

    public bool HasClearLOS(CombatEntity entity)
    {
        return HasClearLOS(entity.gameObject);
    }

    public bool HasClearLOS(GameObject entity)
    {
        // Linecast against the CombatObstacle layer only; no hit, or the target's own collider
        // being the first hit, counts as clear.
        if (m_canSeeThroughObstacles)
        {
            return true;
        }

        RaycastHit hitInfo;

        if (!Physics.Linecast(m_transform.position, entity.transform.position,
                out hitInfo, 1 << LayerMask.NameToLayer("CombatObstacle")))
        {
            return true;
        }

        return hitInfo.collider.gameObject == entity;
    }

    public void SetupLOSObstruction()
    {
        // Units that block sight get a capsule of the smaller of obstacle radius and height, 400
        // tall along Z and centred on the unit.
        if (m_navMeshObstacle != null && m_currentData.Data.obstructLineOfSight)
        {
            CapsuleCollider los = gameObject.AddComponent<CapsuleCollider>();

            if (m_navMeshObstacle.height > m_navMeshObstacle.radius)
            {
                los.radius = m_navMeshObstacle.radius;
            }
            else
            {
                los.radius = m_navMeshObstacle.height;
            }

            los.height = 400.0f;
            los.center = Vector3.zero;
            los.direction = 2;
        }
    }

    public void DisableLOSObstruction()
    {
        if (m_navMeshObstacle != null && m_currentData.Data.obstructLineOfSight)
        {
            // Relies on SetupLOSObstruction having added the collider.
            CapsuleCollider los = gameObject.GetComponent<CapsuleCollider>();

            los.enabled = false;
        }
    }

    public void UnHideGroup()
    {
        // Reveals hidden members by removing their disguise, and gives each a 1.5 second forced
        // hit and critical.
        foreach (CombatEntity member in m_group.GetMembers())
        {
            if (member.IsInvisible)
            {
                member.SetAutoCriticalTime(1.5f);
                OscarCharacterController controller = member.Controller as OscarCharacterController;
                controller.DeactivateDisguise();
                member.IsInvisible = false;
            }
        }
    }

    public SpecialPower GetPower(int index)
    {
        return index >= 0 && index < m_powerList.Count ? m_powerList[index] : null;
    }

    public void ForcePowerReady(int index)
    {
        SpecialPower power = GetPower(index);

        if (power != null)
        {
            m_activePower = null;
            power.ForceReady();
        }
    }

    public void TryActivatePower(int index)
    {
        // The index isn't checked, unlike GetPower. A usable power starts only when none is
        // active, after the group is revealed; CloakMode goes through PushOnDefaultOrSwapState,
        // other powers push on top.
        SpecialPower power = m_powerList[index];

        if (m_activePower == null && power.IsActivable)
        {
            UnHideGroup();
            m_activePower = power;

            if (power.Data.powerName == "CloakMode")
            {
                PushOnDefaultOrSwapState(CombatState.UseSpecial);
            }
            else
            {
                Push(CombatState.UseSpecial);
            }
        }
    }

    public SpecialPower ChooseAndActivateRandomReadyPower(bool useMovement)
    {
        m_tempSpePowerList.Clear();

        // AI units outside intro scenes with no active power pick uniformly among ready, activable
        // powers matching the movement flag, and the pick becomes the active power.
        if (!IsPlayerControllable && m_activePower == null
                && !CombatController.GetInstance().IsIntroScene)
        {
            for (int i = 0; i < m_powerList.Count; ++i)
            {
                SpecialPower power = m_powerList[i];

                if (power.IsReady && power.IsActivable && power.IsForMoving == useMovement)
                {
                    m_tempSpePowerList.Add(power);
                }
            }

            if (m_tempSpePowerList.Count > 0)
            {
                m_activePower = m_tempSpePowerList[FGRandom.GetRandomIntExcludingMax(m_tempSpePowerList.Count)];
                return m_activePower;
            }
        }

        return null;
    }

    public void PlaySFX2D(ESFXEvent type)
    {
        SFXBankEntry sfx = MonoSingleton<SFXPlayer>.Instance.GetSFX(m_soundBanks, type);

        if (sfx != null)
        {
            MonoSingleton<SFXPlayer>.Instance.PlaySFX(sfx.Clip, sfx.Category);
        }
    }

    public void PlaySFX(ESFXEvent type)
    {
        // Queue the sound until Start so that hideouts have the correct sound as soon as they become "alive"
        if (!m_hasStarted)
        {
            m_queuedSound = type;
            return;
        }

        SFXBankEntry sfx = MonoSingleton<SFXPlayer>.Instance.GetSFX(m_soundBanks, type);

        if (sfx != null)
        {
            // Played once on the entity's audio source at the bank's volume; PlaySFX2D plays
            // through the player with the entry's category instead.
            audio.PlayOneShot(sfx.Clip, sfx.Volume);
        }
    }

    public SFXBankEntry GetSFX(ESFXEvent type)
    {
        return MonoSingleton<SFXPlayer>.Instance.GetSFX(m_soundBanks, type);
    }

    public AudioSource AttachSFX(ESFXEvent type, bool loop)
    {
        SFXBankEntry bankEntry = GetSFX(type);

        if (bankEntry != null)
        {
            return MonoSingleton<SFXPlayer>.Instance.PlaySFXAttached(bankEntry, gameObject, loop);
        }

        return null;
    }

    public void DropWeaponFx()
    {
        // Each breakable weapon spawns a sprite effect, the secondary one rotated 180 degrees
        // around Z; if any broke, a pooled pop number shows the localised broken-weapons text 150
        // units along negative Z.
        int count = 0;

        if (m_currentData.GetPrimaryEquipment().breakable)
        {
            GameObject go = GameObject.Instantiate(m_dropWeaponsFx, m_transform.position, Quaternion.identity) as GameObject;
            exSprite spr = go.GetComponentInChildren<exSprite>();

            spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName(m_currentData.GetPrimaryEquipment().pixelisedIcon), true);

            GameObject.Destroy(go, 3.0f);
            ++count;
        }

        if (m_currentData.GetSecondaryEquipment().breakable)
        {
            GameObject go = GameObject.Instantiate(m_dropWeaponsFx, m_transform.position, Quaternion.Euler(0.0f, 0.0f, 180.0f)) as GameObject;
            exSprite spr = go.GetComponentInChildren<exSprite>();

            spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName(m_currentData.GetSecondaryEquipment().pixelisedIcon), true);

            GameObject.Destroy(go, 3.0f);
            ++count;
        }

        if (count == 0)
        {
            return;
        }

        GameObject lootPopNumber = CombatController.GetInstance().GetAvailableLootPopNumberObject();
        lootPopNumber.GetComponent<PopNumber>().Setup(StringLocalisation.Localise("STRING_WEAPONS_BROKEN"), "ui_map_miss_weapon");
        lootPopNumber.GetComponent<PopNumber>().LabelColor = App.Instance.ArtDB.Colours.AlliesDamage;
        lootPopNumber.transform.rotation = Quaternion.Euler(Vector3.right * 90.0f);
        lootPopNumber.transform.position = m_transform.position - Vector3.forward * 150.0f;
    }

    public void SetParentEntity(CombatEntity entity)
    {
        // Subscribing to the new parent's animation changes makes this unit mirror them; clearing
        // unsubscribes from the old parent. The transform is reparented to match.
        if (entity != null)
        {
            entity.Controller.OnAnimationChanged += OnAnimationChanged;
        }
        else if (m_parentEntity != null)
        {
            m_parentEntity.Controller.OnAnimationChanged -= OnAnimationChanged;
        }

        m_parentEntity = entity;
        m_transform.parent = (m_parentEntity != null) ? m_parentEntity.transform : null;
    }

    public void OnAnimationChanged(string anim)
    {
        m_controller.PlayAnimationWithCheck(anim);
    }

    public void AttachEntity(CombatEntity entity, float distanceAhead)
    {
        // Hides the carried unit, parents it and places it distanceAhead along this unit's facing:
        // the direction enum times 45 degrees rotates (0, 1, 0) about Z, so direction 2 gives
        // offset (-distanceAhead, 0). Z is set to 3 ahead or -3 behind.
        entity.TapDisabled = true;
        entity.IsInvisible = true;

        entity.SetParentEntity(this);

        Vector3 offset = new Vector3(0.0f, 1.0f, 0.0f);
        Quaternion rotation = Quaternion.AngleAxis((int)Controller.GetDirection() * 45.0f, Vector3.forward);

        offset = rotation * offset;

        entity.transform.localPosition = (offset.normalized * distanceAhead);
        entity.transform.localPosition = new Vector3(entity.transform.localPosition.x, entity.transform.localPosition.y,
                                                     (distanceAhead > 0.0f) ? 3.0f : -3.0f);

        // Navigation and the scene object are switched off while carried.
        entity.MovementController.EnableNavMeshAgent(false);
        entity.MovementController.enabled = false;

        entity.GetComponentInChildren<CombatSceneObject>().enabled = false;

        m_attachedEntity = entity;
    }

    public void DetachEntity()
    {
        if (m_attachedEntity != null)
        {
            // Unparents the carried unit and re-checks the play area; if still enabled it becomes
            // visible, tappable and mobile and flees toward its own path end, the carrier's path
            // end, or with no destination.
            m_attachedEntity.SetParentEntity(null);
            m_attachedEntity.EnterPlayArea(NavigationHelper.IsPointInPlayArea(m_attachedEntity.transform.position));

            if (m_attachedEntity.IsEnable)
            {
                m_attachedEntity.IsInvisible = false;
                m_attachedEntity.TapDisabled = false;
                m_attachedEntity.MovementController.enabled = true;
                m_attachedEntity.MovementController.EnableNavMeshAgent(true);
                m_attachedEntity.GetComponentInChildren<CombatSceneObject>().enabled = true;

                if (m_attachedEntity.Path != null)
                {
                    m_attachedEntity.Push(CombatState.Fleeing, new CombatEvent(CombatEventType.Params,
                        m_attachedEntity.Path.Destination));
                }
                else if (Path != null)
                {
                    m_attachedEntity.Push(CombatState.Fleeing, new CombatEvent(CombatEventType.Params,
                        Path.Destination));
                }
                else
                {
                    m_attachedEntity.Push(CombatState.Fleeing);
                }
            }

            m_attachedEntity = null;
        }
    }

    protected override void DoLateUpdate()
    {
        // Runs the frame's flagged attack after the base late update: a normal attack only while
        // in combat, else an active power's radius damage.
        base.DoLateUpdate();

        if (m_executeAttack)
        {
            m_executeAttack = false;

            if (m_enableForCombat)
            {
                ExecuteAttack();
            }
        }
        else if (m_executeSpecialAttack)
        {
            m_executeSpecialAttack = false;

            if (m_activePower != null)
            {
                // Special damage uses CalculateDamage with no target, critical if the power says
                // so, times the power's multiplier, and goes to TriggerRadiusDamage with the
                // power's effect range, particle and, for a Dazed effect, its dazeTime.
                float damage = CalculateDamage(null, m_activePower.Data.GetParam<bool>("doCriticalDamage"));
                damage *= m_activePower.Data.damageMultiplier;

                float range = m_activePower.Data.rangeEffect;
                CombatState state = m_activePower.Data.GetEnumParam<CombatState>("effect");
                CombatStateParams stateParams = null;

                switch (state)
                {
                    case CombatState.Dazed:
                        stateParams = new CombatStateDazedParams(m_activePower.Data.GetParam<float>("dazeTime"), string.Empty);
                        break;
                }

                CombatController.GetInstance().TriggerRadiusDamage((int)damage, range, 360, m_transform.position, Alliance,
                     this, m_activePower.Data.AttachParticleEffect, true, 1, null, state, stateParams);
            }
        }
    }

    //
    // Private methods
    //
    private void ProcessSight(float updateTime)
    {
        // The join ends once the leader is within the return range minus the hysteresis.
        if (m_joiningLeader && IsWithinRangeExcludingRadiuses(m_group.GetLeader(),
                App.Instance.GameDB.Combat.Rules.MaxRangeBeforeReturningToLeader - cDistanceHysteresis))
        {
            m_joiningLeader = false;
        }

        CombatEntity entity = null;
        List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(Alliance);
        float distanceFromEnemy = 0.0f;
        // Player-controllable units use the rules' aggressive range, others their vision range;
        // FocusedAggressive applies its modifier again here on top of ComputeFOVRange.
        float fovAggroDistance = (m_behaviour == CombatBehaviour.Controllable)
                ? App.Instance.GameDB.Combat.Rules.AggressiveRange : GetFOVRange();

        if (m_behaviour == CombatBehaviour.FocusedAggressive)
        {
            fovAggroDistance *= App.Instance.GameDB.Combat.Rules.FocusedAggressiveRangeMod;
        }

        for (int i = 0; i < enemies.Count; ++i)
        {
            // Sight can be lost mid-loop when an event handler makes the unit passive.
            if (!HasSight)
            {
                break;
            }

            entity = enemies[i];

            // Skips disabled enemies, Passive ones unless this unit can attack Passive units,
            // neutral objects, and player units while the game isn't in progress.
            if (!entity.IsEnable || (entity.Behaviour == CombatBehaviour.Passive && !CanAttackPassive) ||
                    (entity.IsNeutralObject ||
                    (!CombatController.GetInstance().IsGameInProgress()
                     && entity.Behaviour == CombatBehaviour.Controllable)))
            {
                continue;
            }

            distanceFromEnemy = GetDistanceExcludingRadiuses(entity);

            if (m_knownEnemies[entity] != null)
            {
                EnemyRecord record = (EnemyRecord) m_knownEnemies[entity];

                // Flow control for Aggressive range
                if (record.InAggressiveDist)
                {
                    // With a 20 unit aggro range the flag sets below 20 and clears at 23 or
                    // beyond, or when the enemy turns invisible.
                    if (entity.IsInvisible || distanceFromEnemy >= fovAggroDistance + cDistanceHysteresis)
                    {
                        record.InAggressiveDist = false;
                    }
                }
                else if (!entity.IsInvisible && distanceFromEnemy < fovAggroDistance)
                {
                    record.InAggressiveDist = true;
                    ProcessEvent(new CombatEvent(CombatEventType.EnterAggressiveRange, entity));
                }

                if (!record.AwareOf)
                {
                    if (!IsPlayerControllable)
                    {
                        // Known but unaware AI units run the alert time down at ten times the
                        // frame time per pass; at zero they acquire the enemy if it can still be
                        // seen, or lose it.
                        record.IncreaseRemainingAlertTime(- updateTime * 10.0f);

                        if (record.RemainingAlertTime <= 0.0f)
                        {
                            if (CanAcquireEnemy(entity))
                            {
                                ProcessEvent(new CombatEvent(CombatEventType.EnemyAcquired, entity, 1));
                            }
                            else
                            {
                                ProcessEvent(new CombatEvent(CombatEventType.EnemyLost, entity, 1));
                            }
                        }
                    }
                    else
                    {
                        // Player units acquire as soon as the enemy is in aggressive range.
                        if (CanAcquireEnemy(entity))
                        {
                            CombatEvent ev = new CombatEvent(CombatEventType.EnemyAcquired, entity);
                            ProcessEvent(ev);
                        }
                    }
                }
            }
            else if (CanSpotEnemy(entity, distanceFromEnemy) || (!IsPlayerControllable
                    && distanceFromEnemy < cDistanceHysteresis && entity.CanBeSpotted))
            {
                // Unknown enemies are spotted by sight or, for AI units, when closer than the
                // hysteresis distance; the spotted event propagates.
                CombatEvent ev = new CombatEventEnemySpotted(entity, true);
                ProcessEvent(ev);
            }
        }
    }

    private bool IsSpottedEnemy(CombatEntity enemy)
    {
        return m_knownEnemies.Contains(enemy);
    }

    private void ComputeFOVAngle()
    {
        // Half the view angle, scaled for FocusedAggressive.
        m_fovAngle = m_currentData.Data.FOVAngle / 2;

        if (m_behaviour == CombatBehaviour.FocusedAggressive)
        {
            m_fovAngle *= App.Instance.GameDB.Combat.Rules.FocusedAggressiveAngleMod;
        }
    }

    private float GetFOVAngle()
    {
        return m_fovAngle;
    }

    private void ComputeFOVRange()
    {
        m_fovRange = m_currentData.Data.visionRange;

        if (m_behaviour == CombatBehaviour.FocusedAggressive)
        {
            m_fovRange *= App.Instance.GameDB.Combat.Rules.FocusedAggressiveRangeMod;
        }
    }

    private float GetFOVRange()
    {
        return m_fovRange;
    }

    private bool CanSpotEnemy(CombatEntity enemy, float distanceFromEnemy)
    {
        // Player units see all round within range; AI units need AlwaysVisible or the enemy in
        // their view cone, in range and with line of sight.
        if (enemy.IsInvisible)
        {
            return false;
        }

        float range = GetFOVRange();

        if (IsPlayerControllable)
        {
            return  distanceFromEnemy < range;
        }

        if (enemy.AlwaysVisible)
        {
            return true;
        }

        if (m_controller.IsLookingTowards(enemy.transform.position, GetFOVAngle()) && distanceFromEnemy < range)
        {
            return HasClearLOS(enemy);
        }

        return false;
    }

    private bool AddSpottedEnemy(CombatEntity enemy)
    {
        // New enemies get a fresh record and this unit is registered in their damage table;
        // returns true only for new entries. The last known position is refreshed either way.
        bool isValid = false;
        EnemyRecord record = null;

        if (m_knownEnemies[enemy] == null)
        {
            record = new EnemyRecord(this);
            m_knownEnemies.Add(enemy, record);
            isValid = true;
            enemy.AddToEnemiesWhoKnowMe(this);
        }
        else
        {
            record = (EnemyRecord) m_knownEnemies[enemy];
        }

        record.LastKnownPos = enemy.transform.position;

        return isValid;
    }

    public void RemoveSpottedEnemies()
    {
        // Removes this unit from every known enemy's damage table, then forgets them all.
        IDictionaryEnumerator entries = m_knownEnemies.GetEnumerator();

        while (entries.MoveNext())
        {
            (entries.Key as CombatEntity).RemoveFromEnemiesWhoKnowMe(this);
        }

        m_knownEnemies.Clear();
    }

    private void RemoveSpottedEnemy(CombatEntity enemy, bool removeFromEnemyList, bool searchForNewTarget)
    {
        // removeFromEnemyList also clears the mirror entry; losing the current target raises
        // TargetLost.
        m_knownEnemies.Remove(enemy);

        if (removeFromEnemyList)
        {
            enemy.RemoveFromEnemiesWhoKnowMe(this);
        }

        if (CurrentTarget == enemy)
        {
            ProcessEvent(new CombatEventTargetLost(searchForNewTarget));
        }
    }

    private bool IsAcquiredEnemy(CombatEntity enemy)
    {
        // Acquired means known and aware, not just spotted.
        if (m_knownEnemies[enemy] == null)
        {
            return false;
        }

        return ((EnemyRecord) m_knownEnemies[enemy]).AwareOf;
    }

    private bool CanAcquireEnemy(CombatEntity enemy)
    {
        // Like CanSpotEnemy but measured edge to edge, and player units use the aggressive range.
        if (!IsEnableForCombat(enemy) || enemy.IsInvisible)
        {
            return false;
        }

        if (IsPlayerControllable)
        {
            return IsWithinRangeExcludingRadiuses(enemy, App.Instance.GameDB.Combat.Rules.AggressiveRange);
        }

        if (enemy.AlwaysVisible)
        {
            return true;
        }

        if (m_controller.IsLookingTowards(enemy.transform.position, GetFOVAngle()) &&
                IsWithinRangeExcludingRadiuses(enemy, GetFOVRange()))
        {
            return HasClearLOS(enemy);
        }

        return false;
    }

    private bool AcquireEnemy(CombatEntity enemy)
    {
        // Spots the enemy if needed and marks it aware; returns true only if it wasn't aware
        // before.
        bool isValid = true;

        if (m_knownEnemies[enemy] == null)
        {
            AddSpottedEnemy(enemy);
        }

        EnemyRecord record = (EnemyRecord) m_knownEnemies[enemy];

        // receive event only when state is changed
        if (record.AwareOf)
        {
            isValid = false;
        }

        record.AwareOf = true;

        return isValid;
    }

    private void AcquireEnemies(List<CombatEntity> enemies)
    {
        // Skips enemies that can't be acquired or already are.
        for (int i = 0; i < enemies.Count; ++i)
        {
            if (enemies[i].CanBeAcquired && !IsAcquiredEnemy(enemies[i]))
            {
                AcquireEnemy(enemies[i]);
            }
        }
    }

    private void AcquireEnemiesForMyGroup(CombatGroup enemyGroup)
    {
        // Each sighted member of this unit's group acquires the enemy group.
        List<CombatEntity> members = m_group.GetMembers();

        for (int i = 0; i < members.Count; ++i)
        {
            if (members[i].HasSight)
            {
                members[i].AcquireEnemies(enemyGroup.GetMembers());
            }
        }
    }

    private void AcquireEnemiesInRange(CombatGroup enemyGroup, bool propagateEvent)
    {
        // For each newly acquired enemy, a relay is queued to allies within shouting range after
        // RangeEventDelay, with Num 0 so receivers don't relay again.
        List<CombatEntity> enemies = enemyGroup.GetMembers();

        for (int i = 0; i < enemies.Count; ++i)
        {
            if (enemies[i].CanBeAcquired && !IsAcquiredEnemy(enemies[i]))
            {
                AcquireEnemy(enemies[i]);

                if (propagateEvent)
                {
                    AddDelayedEvent(new CombatDelayedEvent(new CombatEvent(CombatEventType.EnemyAcquired, enemies[i], 0),
                    m_currentData.Data.shoutingRange, true, App.Instance.GameDB.Combat.Rules.RangeEventDelay));
                }
            }
        }
    }

    private void SpotEnemiesForMyGroup(CombatGroup enemyGroup)
    {
        // Gives each sighted group member the visible enemies; the already-spotted test looks at
        // this unit's own table.
        List<CombatEntity> enemies = enemyGroup.GetMembers();
        List<CombatEntity> members = m_group.GetMembers();

        for (int i = 0; i < members.Count; ++i)
        {
            if (members[i].HasSight)
            {
                for (int j = 0; j < enemies.Count; ++j)
                {
                    if (enemies[j].CanBeSpotted && !IsSpottedEnemy(enemies[j]))
                    {
                        members[i].AddSpottedEnemy(enemies[j]);
                    }
                }
            }
        }
    }

    private void SpotEnemiesInRange(CombatGroup enemyGroup, bool propagateEvent)
    {
        // Spots each visible, unknown enemy and, when propagating, queues a non-propagating
        // spotted relay for allies within shouting range.
        List<CombatEntity> enemies = enemyGroup.GetMembers();
        CombatEntity enemy = null;

        for (int i = 0; i < enemies.Count; ++i)
        {
            enemy = enemies[i];

            if (enemy.CanBeSpotted && !IsSpottedEnemy(enemy))
            {
                AddSpottedEnemy(enemy);

                if (propagateEvent)
                {
                    AddDelayedEvent(new CombatDelayedEvent(new CombatEventEnemySpotted(enemy, false),
                        m_currentData.Data.shoutingRange, true, App.Instance.GameDB.Combat.Rules.RangeEventDelay));
                }
            }
        }
    }

    private void AddToEnemiesWhoKnowMe(CombatEntity enemy)
    {
        // New entries start with zero agro; an existing entry keeps its agro.
        if (!m_damageReceived.ContainsKey(enemy))
        {
            m_damageReceived.Add(enemy, 0.0f);
        }
    }

    private void RemoveFromEnemiesWhoKnowMe(CombatEntity enemy)
    {
        m_damageReceived.Remove(enemy);
    }

    //
    // Proximity Boundaries
    //
    private void OnTriggerEnter(Collider entered)
    {
        // The controller is told the trigger collider's name.
        if (enabled)
        {
            CombatController.GetInstance().OnEntityEntered(this, entered.name);
        }
    }

    private void OnTriggerExit(Collider exited)
    {
        // Exits are ignored while time is stopped.
        if (enabled && Time.timeScale != 0.0f)
        {
            CombatController.GetInstance().OnEntityExited(this, exited.name);
        }
    }

    //
    // Special Entity Functions
    //
    private void CheckExplodeOnProximity()
    {
        // No checks while Grow plays. A lit fuse counts down and pushes Dying at zero; otherwise
        // about every second enemies within vision range start Shake, and one inside the blast
        // radius lights the fuse, plays ShakeAlert and is credited as killer.
        if (m_controller.IsPlaying("Grow"))
        {
            return;
        }

        if (m_explosionDelay > float.Epsilon)
        {
            m_explosionDelay -= App.Instance.GameTimer.GetDeltaTime();
            
            if (m_explosionDelay <= float.Epsilon)
            {
                PushOnDefaultOrSwapState(CombatState.Dying);
            }
        }
        else if (m_proxiCheck <= float.Epsilon)
        {
            m_proxiCheck = 1.0f;

            Vector3 myPos = m_transform.position;
            List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(m_alliance);

            bool increaseProx = false;

            float refRange = GetFOVRange();

            foreach (CombatEntity enemy in enemies)
            {
                // Check whether it will start the explode process
                if (enemy.IsEnable && enemy != this && !enemy.IsInvisible && !enemy.IsNeutralObject
                        && enemy.IsWithinRangeExcludingMyRadius(myPos, refRange))
                {
                    increaseProx = true;

                    if (enemy.IsWithinRangeExcludingMyRadius(myPos, PrimaryWeapon.damageRadius))
                    {
                        m_killedBy = enemy;
                        m_explosionDelay = PrimaryWeapon.delayExplode;
                        m_controller.PlayAnimation("ShakeAlert");

                        return;
                    }
                }
            }

            if (increaseProx && !m_controller.IsPlaying("Shake"))
            {
                m_controller.PlayAnimation("Shake");
            }
            else if (!increaseProx && m_controller.IsPlaying("Shake"))
            {
                m_controller.PlayAnimation("Idle");
            }
        }

        // The scan countdown runs each frame, except when a fuse was just lit, which returns
        // before it.
        m_proxiCheck -= App.Instance.GameTimer.GetDeltaTime();
    }
}
