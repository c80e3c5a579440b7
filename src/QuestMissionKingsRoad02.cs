/*
 * Runs a timed hostage-rescue stage. Five guard/villager pairs are kept in a dictionary keyed by
 * guard; destroying a guard makes its villager flee and counts one release. Once every hostage is
 * released and no active enemies remain, Update opens the gate and spawns one final guard group.
 * The mission completes when that group is destroyed. The countdown inherits the "TimeLeft" global
 * from the previous stage, starts when the player deploys, fails the mission at zero, and is
 * written back on success for the next stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMissionKingsRoad02 : EmptyMission
{
    /// <summary>
    /// Must match the number of AddGuardAndVillager calls in setup (five), or the gate-opening
    /// condition in Update can never be met.
    /// </summary>
    int m_hostagesToRelease = 5;
    int m_hostagesReleased = 0;
    System.TimeSpan m_timeLeft;
    bool m_timerStarted = false;
    /// <summary>
    /// m_tower triggers reinforcements when destroyed. m_gate is opened in Update once the release
    /// condition holds.
    /// </summary>
    CombatEntity m_tower, m_gate;

    /// <summary>
    /// Maps each guard to the villager it holds. Only guards are keys, so only a guard's
    /// destruction releases a hostage.
    /// </summary>
    Dictionary<CombatEntity, CombatEntity> Villagers = new Dictionary<CombatEntity, CombatEntity>();
    /// <summary>
    /// Stays -1 until the final spawner is created. Update uses this both to open the gate only
    /// once and to let OnGroupDestroyed recognise the last group.
    /// </summary>
    int m_finalGuards = -1;

    protected override string GetMissionObjectivesDescription()
    {
        return
            string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES_DESC"), m_hostagesToRelease)
            + "\n"
            +
            string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override string GetAreaProgress()
    {
        // Shows progress such as "2/5" until all five are released, then switches to the
        // defeat-all-enemies text.
        if (m_hostagesReleased < m_hostagesToRelease)
            return StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES") + ": " + m_hostagesReleased + "/" + m_hostagesToRelease;
        else
            return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED") + ": " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Takes the time left over from the previous stage. A global of -1 means no value was
        // passed on, and the stage falls back to 300 seconds.
        m_timeLeft = System.TimeSpan.FromSeconds(m_combatController.GetGlobalVar("TimeLeft"));
        if (m_combatController.GetGlobalVar("TimeLeft") == -1)
        {
            m_timeLeft = System.TimeSpan.FromSeconds(300);
        }

        //Villagers and guards
        AddGuardAndVillager("_QVillager01", "_QGuard01");
        AddGuardAndVillager("_QVillager02", "_QGuard02");
        AddGuardAndVillager("_QVillager03", "_QGuard03");
        AddGuardAndVillager("_QVillager04", "_QGuard04");
        AddGuardAndVillager("_QVillager05", "_QGuard05");

        //Respawners and sentries
        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic3",
                PathName = "_QBackup01",
                EnemyNumber = 3
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic3",
                PathName = "_QBackup02",
                EnemyNumber = 3
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic3",
                PathName = "_QSentry1",
                EnemyNumber = 1
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic3",
                PathName = "_QSentry2",
                EnemyNumber = 1
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "AlchemistBasic2",
                PathName = "_QPatrol1",
                EnemyNumber = 1
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "BannermanDefenceWithSwordsmen3",
                PathName = "_QPatrol2",
                EnemyNumber = 3
            }
        );

        DeployEnemy(
            new EnemyConfig
            {
                CharID = "ArcheryTowerMedium",
                PathName = "ObjectLarge6",
            });

        m_tower = DeployEnemy(
            new EnemyConfig
            {
                CharID = "ArcheryTowerMedium",
                PathName = "ObjectLarge3",
            });

        m_gate = DeployEnemy(
            new EnemyConfig
            {
                CharID = "CemetaryGate",
                PathName = "_QGate",
            });
        // The gate cannot be tapped, gets a defense bonus and is invisible. It is opened by the
        // Update logic rather than by fighting.
        m_gate.TapDisabled = true;
        m_gate.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_gate.IsInvisible = true;

        // The health box is deployed only when TurkInMission returns false.
        if (!TurkInMission())
        {
            DeployEnemy(
                new EnemyConfig
                {
                    CharID = "HealthBox",
                    PathName = "ObjectLarge5",
                });
        }
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // Unlike stages one and three, the countdown here starts as soon as the player deploys,
        // with no cutscene before it.
        m_timerStarted = true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // A destroyed guard releases its villager, who flees, and raises the release count that
        // drives GetAreaProgress and the gate condition.
        if (Villagers.ContainsKey(entity))
        {
            CombatEntity villager = Villagers[entity];
            villager.PushOnDefaultOrSwapState(CombatState.Fleeing);

            ++m_hostagesReleased;
        }

        // Destroying the second tower, the one on ObjectLarge3, brings in a group of alchemists
        // with swordsmen one second later along the reversed "Bush2" path.
        if (entity == m_tower)
        {
            CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "AlchemistsWithSwordsmen2",
                    PathName = "Bush2",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = 1f,
                });
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // Only the destruction of the final guard group completes the mission. The destruction of
        // other spawners' groups is ignored.
        if (spawnerID == m_finalGuards)
            TriggerMissionComplete();
    }

    protected virtual void Update()
    {
        // Same countdown as the other timed stages: once the time is clamped to zero, the block
        // stops and the failure is triggered once.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));

            if (m_timeLeft.TotalSeconds <= 10)
            {
                PlayerHUD.Instance.DisplayTimer(m_timeLeft.Seconds);
            }

            if (m_timeLeft.TotalSeconds <= 0)
            {
                m_timeLeft = System.TimeSpan.Zero;
                PlayerHUD.Instance.RemoveTimer();
                TriggerMissionFailed();
            }
        }

        // All three checks must hold. The m_finalGuards check matters because CreateSpawner below
        // replaces -1, so the gate opens only once.
        if (m_hostagesReleased >= m_hostagesToRelease && m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count == 0 && m_finalGuards == -1)
        {
            SetAllPlayerGroupsVisible(true);

            // Plays the open animation, then disables the gate's NavMeshObstacle carving and
            // component so units can path through the gateway.
            m_gate.Controller.PlayAnimation("Open");
            m_gate.gameObject.GetComponent<UnityEngine.NavMeshObstacle>().carving = false;
            m_gate.gameObject.GetComponent<UnityEngine.NavMeshObstacle>().enabled = false;
            m_finalGuards = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BannermanDefenceWithSwordsmen2",
                PathName = "Road3",
                PathReversed = false,
                EnemyNumber = 3,
                InitialDelay = 0f,
                IsRunning = true,
            });
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        // Player groups were made visible when the gate opened and are hidden again here before
        // the remaining time is stored.
        SetAllPlayerGroupsVisible(false);
        // Whole seconds left are passed on to KingsRoad03, for example 120.9 becomes 120.
        m_combatController.SetGlobalVar("TimeLeft", (int)m_timeLeft.TotalSeconds);
    }

    void AddGuardAndVillager(string villagerPath, string guardPath)
    {
        bool male = FGRandom.GetRandomBool();
        string charID;

        if (male)
            charID = "VillagerMaleWeak";
        else
            charID = "VillagerFemaleWeak";

        // Villagers use the Basic behaviour and are made invisible. They loop the "Breath"
        // animation while held.
        CombatEntity vill = DeployEnemy(
            new EnemyConfig
            {
                CharID = charID,
                PathName = villagerPath,
                Behaviour = CombatBehaviour.Basic,
            });

        vill.IsInvisible = true;
        vill.Controller.PlayAnimation("Breath");

        CombatEntity guard = DeployEnemy(
            new EnemyConfig
            {
                CharID = "EnemySwordsmanElite",
                PathName = guardPath,
            });
        // The guard loops an attack animation, which makes it look as if it is threatening its
        // villager.
        guard.Controller.PlayAnimation("SwordAttackLoop");

        // The guard is the key so that OnEntityDestroyed can find the villager from the destroyed
        // guard.
        Villagers.Add(guard, vill);
    }
}
