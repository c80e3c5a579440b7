/*
 * Runs a two-stage escort mission. The player first attacks a barricade, then guards an allied hay
 * cart, pulled by a horse, as it drives along a path into a trigger volume. m_progress holds the
 * stage, and the HUD text methods read it: 0 before the barricade is hit, 1 once Update sees it
 * damaged and spawns a first wave, 2 after the barricade dies and the cart sets off with timed
 * ambush spawners, and 3 when the cart enters the volume and the mission completes. Losing the
 * cart fails the mission. OnMissionSetup must run first, because the other methods read the fields
 * it fills.
 */
using UnityEngine;

public class DynamicMissionEscortCartTollBridge : EmptyMission
{
    /// <summary>
    /// Mission stage, 0 to 3. Values below 2 mean the barricade still stands, and both text methods
    /// switch their wording at that boundary.
    /// </summary>
    private int m_progress;

    private CombatEntity m_gate;

    private CombatEntity m_cart;

    private CombatEntity m_cartHorse;

    /// <summary>
    /// Trigger volume the cart must reach. Its bounds feed the distance readout, and its name
    /// identifies the entry event.
    /// </summary>
    private Collider m_collider;


    public DynamicMissionEscortCartTollBridge()
    {

    }


    /// <summary>
    /// Measures from the cart to the nearest point of the trigger volume, then divides by 10 and
    /// truncates. It returns zero once the cart is inside. Example: a squared distance of 2500
    /// gives sqrt 50, and 50 divided by 10 is 5, which the HUD shows as "5m".
    /// </summary>
    private int GetDistanceLeft()
    {
        float num = 0f;

        if (!this.m_collider.bounds.Contains(this.m_cart.transform.position))
        {
            Vector3 position = this.m_collider.ClosestPointOnBounds(this.m_cart.transform.position);

            num = CombatEntity.GetSqrDistanceBetween(this.m_cart.transform.position, position);
        }

        return (int)(Mathf.Sqrt(num) / 10f);
    }

    protected override string GetAreaProgress()
    {
        if (this.m_progress < 2)
        {
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BARRICADE_NAME"));
        }

        // Appends the live distance from GetDistanceLeft, so this text changes as the cart moves,
        // while the objectives description below stays fixed.
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + ": " + this.GetDistanceLeft() + "m";
    }

    protected override string GetMissionObjectivesDescription()
    {
        if (this.m_progress < 2)
        {
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BARRICADE_NAME"));
        }
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        this.m_collider = this.Page.GetTriggerVolume("DMEscortCart");
        this.m_gate = this.DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleBarricade",
            PathName = "DMEscortCartBarricade"
        });
        this.m_cart = this.DeployEnemy(new EnemyConfig
        {
            CharID = "HayCart",
            PathName = "DMEscortCartSpawn",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Ally
        });
        // The defense and movement bonuses go on the cart only; the horse gets none.
        this.m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.75f);
        this.m_cart.CurrentData.AddStatBonus(StatType.Movement, 0.1f);
        this.m_cartHorse = this.DeployEnemy(new EnemyConfig
        {
            CharID = "AnimalHorse",
            PathName = "DMEscortCartSpawn",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Ally
        });
        // Attaches the horse to the cart; both were deployed on the same spawn path.
        this.AttachEntity(this.m_cart, this.m_cartHorse, true);
        // Four fixed sentry groups guard the barricade from the start, separate from the waves
        // spawned later.
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AlchemistBasic",
            PathName = "DMEscortCartSentry1",
            EnemyNumber = 1
        });
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "DMEscortCartSentry2",
            EnemyNumber = 2
        });
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "DMEscortCartSentry3",
            EnemyNumber = 2
        });
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "DMEscortCartSentry4",
            EnemyNumber = 3
        });
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // The barricade is checked first so that its destruction starts the escort. The return at
        // the end of this block keeps the call from reaching the cart check.
        if (entity == this.m_gate)
        {
            // Stage 2 switches the HUD text to the cart objective before ShowMissionObjectives
            // reads it.
            this.m_progress = 2;
            this.m_cart.AlwaysVisible = true;
            this.m_cart.GoAndFollowPath(this.Page.GetPathByName("DMEscortCart1"), false, true);
            this.SetAllPlayerGroupsVisible(false);
            PlayerHUD.Instance.ShowMissionObjectives(this.GetMissionObjectivesDescription());
            // Nine timed ambush groups, with InitialDelay from 5 to 65 seconds, so attacks keep
            // arriving along the route. Several share a path and differ only in PathReversed.
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Bush2",
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 5f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "HeavySwordsmenBasic",
                PathName = "Bush2",
                PathReversed = false,
                EnemyNumber = 2,
                InitialDelay = 12f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AttackDogsWithHandler",
                PathName = "Bush3",
                PathReversed = false,
                EnemyNumber = 4,
                InitialDelay = 22f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Bush4",
                PathReversed = true,
                EnemyNumber = 2,
                InitialDelay = 30f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road1",
                PathReversed = false,
                EnemyNumber = 3,
                InitialDelay = 35f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road1",
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 35f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithEscort",
                PathName = "Bush4",
                PathReversed = false,
                EnemyNumber = 2,
                InitialDelay = 48f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush5",
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 60f
            });
            // EnemyNumber falls with difficulty: 4 minus GetMissionDifficulty gives 3 at
            // difficulty 1 and 1 at difficulty 3.
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road1",
                PathReversed = true,
                EnemyNumber = 4 - this.GetMissionDifficulty(),
                InitialDelay = 65f
            });

            return;
        }
        // Any other destroyed entity is ignored unless it is the cart, which fails the mission.
        if (this.m_cart != null && entity == this.m_cart)
        {
            this.TriggerMissionFailed();
            // An inactive GameObject's collider raises no trigger events, so no later entry can
            // complete the failed mission.
            this.m_collider.gameObject.SetActive(false);
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Matches the volume by its name string, so renaming the trigger object in the scene stops
        // completion.
        if (entity == this.m_cart && collider == this.m_collider.name)
        {
            this.m_progress = 3;
            this.TriggerMissionComplete();
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        // Same deactivation as on failure, once the mission has succeeded.
        this.m_collider.gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
        // Update runs every frame. Because && short-circuits, the barricade's health is read only
        // in stage 0, before it can be destroyed. Any damage at all, meaning health below full,
        // triggers this first wave exactly once.
        if (this.m_progress == 0 && this.m_gate.GetHealthNormalised() < 1f)
        {
            this.m_progress = 1;
            this.SetAllPlayerGroupsVisible(true);

            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Bush2",
                PathReversed = false,
                EnemyNumber = 1,
                InitialDelay = 1f
            });
            // EnemyNumber is 5 minus difficulty: 4 at difficulty 1 and 2 at difficulty 3.
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush2",
                PathReversed = true,
                EnemyNumber = 5 - this.GetMissionDifficulty(),
                InitialDelay = 8f
            });
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithEscort",
                PathName = "Bush2",
                PathReversed = false,
                EnemyNumber = 2,
                InitialDelay = 15f
            });

        }
    }
}
