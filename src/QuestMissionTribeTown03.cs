/*
 * Runs a kill mission set in a burning town where tribe and enemy spawners fight alongside the
 * player. OnMissionSetup hides the progress bar, places fire effects, Emelia and the opening
 * skirmishes, and aims the camera. OnPlayerDeployed then starts IntroCutscene, which plays
 * Emelia's dialogue, sends her off, leaves the cutscene stage and creates the main spawners. Four
 * of those spawner IDs are kept so that OnGroupDestroyed can replace each group when it is wiped
 * out. Replacement stops once the player reaches QuestReinforceTrigger1, which adds a larger wave.
 * Only kills by player-controllable entities reach the base kill count.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionTribeTown03 : KillEnemiesMission
{
    /// <summary>
    /// Hero deployed as passive in setup; IntroCutscene reads her position and then makes her run
    /// off, so setup must come first.
    /// </summary>
    private CombatEntity Emelia;
    /// <summary>
    /// Spawner IDs tracked for replacement in OnGroupDestroyed; each is -1 until IntroCutscene
    /// assigns it and is overwritten with the new ID after every replacement.
    /// </summary>
    private int m_EnemyHeavies = -1;
    private int m_EnemySwordsmen = -1;
    private int m_TribeSwordsmen = -1;
    private int m_TribeArchers = -1;
    /// <summary>
    /// Set when QuestReinforceTrigger1 is first crossed; it blocks a second reinforcement wave and
    /// also halts the replacements in OnGroupDestroyed.
    /// </summary>
    private bool reinforcements = false;
    /// <summary>
    /// Cached in OnMissionSetup and reused by IntroCutscene for the pan to Emelia.
    /// </summary>
    private TreeCamera m_camera;

    public QuestMissionTribeTown03()
    {

    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 30;
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Hidden because this mission opens without objectives; nothing in this class shows it
        // again.
        PlayerHUD.Instance.ShowAreaProgressBar(false);

        SpawnParticle("sfx_part_FireBig", "QuestFire1");
        SpawnParticle("sfx_part_FireSmall", "QuestFire2");
        SpawnParticle("sfx_part_FireBig", "QuestFire3");
        SpawnParticle("sfx_part_FireSmall", "QuestFire4");
        SpawnParticle("sfx_part_ember", "QuestEmbers1");

        Emelia = DeployEnemy(new EnemyConfig
        {
            CharID = "TribeGuardianHero",
            Behaviour = CombatBehaviour.Passive,
            PathName = "QuestAlly1"
        });

        // Gives Emelia a Defense bonus of 1f while she stands passive through the opening fights.
        Emelia.CurrentData.AddStatBonus(StatType.Defense, 1f);


        // Paired ally and enemy spawners on matching QuestFight paths set up three skirmishes,
        // plus ally archer and alchemist support, all created before the player is deployed.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestFight1Ally"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestFight1Enemy"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmen2",
            EnemyNumber = 4,
            PathName = "QuestFight2Ally"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AttackDogsWithHandler3",
            EnemyNumber = 5,
            PathName = "QuestFight2Enemy"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmen2",
            EnemyNumber = 3,
            PathName = "QuestFight3Ally"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            EnemyNumber = 4,
            PathName = "QuestFight3Enemy"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers1",
            EnemyNumber = 2,
            PathName = "QuestFightAllyArchers"
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeAlchemists1",
            EnemyNumber = 2,
            PathName = "QuestFightAllyAlchemists"
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "FoodBox",
            PathName = "QuestBox1"
        });
        m_camera = m_combatController.CombatCamera;
        // Starts the view at QuestCameraScreenTop so that IntroCutscene can pan from there to
        // Emelia over three seconds.
        m_camera.PointTo(Page.GetPathByName("QuestCameraScreenTop").transform.position, false, true, 1.0f);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // Base handling runs first, then the intro coroutine.
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Only the first entry by a player-controllable entity into this collider spawns the wave.
        if (!reinforcements)
        {
            if (entity.IsPlayerControllable)
            {
                if (collider == "QuestReinforceTrigger1")
                {
                    // Enemy spawners start 5 to 30 seconds after the trigger, five seconds apart,
                    // each with its own SpawnDelay and MaxNumberOfActiveUnits cap.
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AttackDogsWithHandler2",
                        EnemyNumber = 4,
                        PathName = "QuestReinforce1",
                        InitialDelay = 5.0f,
                        SpawnDelay = 30.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 6,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "SwordsmenWithLeader2",
                        EnemyNumber = 3,
                        PathName = "QuestReinforce2",
                        InitialDelay = 10.0f,
                        SpawnDelay = 35.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 4,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AlchemistBasic2",
                        EnemyNumber = 2,
                        PathName = "QuestReinforce4",
                        InitialDelay = 15.0f,
                        SpawnDelay = 40.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    // Unlike the other spawners in this wave, this one leaves TotalGroupsToSpawn
                    // at its default.
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "HeavySwordsmenBasic3",
                        EnemyNumber = 2,
                        PathName = "QuestReinforce4",
                        InitialDelay = 20.0f,
                        SpawnDelay = 45.0f,
                        MaxNumberOfActiveUnits = 4,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "HeavySwordsmenWithLeader3",
                        EnemyNumber = 3,
                        PathName = "QuestReinforce3",
                        InitialDelay = 25.0f,
                        SpawnDelay = 40.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 5,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "ArchersBasic2",
                        EnemyNumber = 2,
                        PathName = "QuestReinforce2",
                        InitialDelay = 30.0f,
                        SpawnDelay = 45.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    // Ally spawners start at 1 to 4 seconds, so tribe support is under way before
                    // the first enemy group at 5 seconds.
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "TribeSwordsmenWithLeader2",
                        EnemyNumber = 2,
                        PathName = "QuestReinforceAlly1",
                        InitialDelay = 1.0f,
                        SpawnDelay = 30.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "TribeArchers1",
                        EnemyNumber = 2,
                        PathName = "QuestReinforceAlly2",
                        InitialDelay = 2.0f,
                        SpawnDelay = 35.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "TribeArchers1",
                        EnemyNumber = 2,
                        PathName = "QuestReinforceAlly3",
                        InitialDelay = 3.0f,
                        SpawnDelay = 40.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "TribeSwordsmen2",
                        EnemyNumber = 2,
                        PathName = "QuestReinforceAlly4",
                        InitialDelay = 4.0f,
                        SpawnDelay = 45.0f,
                        TotalGroupsToSpawn = 0,
                        MaxNumberOfActiveUnits = 3,
                    });
                    // Setting this also stops OnGroupDestroyed from replacing the four tracked
                    // groups from now on.
                    reinforcements = true;
                }
            }
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Kills by tribe allies, and deaths with a null KilledBy, never reach the base count, so
        // the 30 kills must come from player-controllable entities.
        if (entity.KilledBy != null && entity.KilledBy.IsPlayerControllable)
        {
            base.OnEntityDestroyed(entity);
        }
    }

    private IEnumerator IntroCutscene()
    {
        // The cutscene stage stays pushed until PopStage near the end, which comes after the
        // three-second pan, both dialogue lines and another three-second wait.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        // The timer runs during the pan, is paused for the dialogue, and resumes before Emelia
        // moves.
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        m_camera.PointTo(Emelia.transform.position, false, true, 3.0f);
        yield return new WaitForSeconds(3.0f);

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        // The HUD is hidden only while the two dialogue lines play.
        PlayerHUD.Instance.DisableHUD();

        // Each DisplayText coroutine is awaited, so the second line waits for the first to finish.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST17_PAGE3_01_EMELIA"), "Emelia"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST17_PAGE3_02_EMELIA"), "Emelia"));

        PlayerHUD.Instance.EnableHUD();
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // Emelia runs off along QuestAlly1ExitTop and turns aggressive; the three-second wait lets
        // her leave before the objectives stage.
        Emelia.GoAndFollowPath(Page.GetPathByName("QuestAlly1ExitTop"), false, true);
        Emelia.Behaviour = CombatBehaviour.FocusedAggressive;
        Emelia.IsRunning = true;
        yield return new WaitForSeconds(3.0f);

        // Since ShouldShowObjectivesAtStart returns false, this is where the objectives stage is
        // requested.
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        m_combatController.PopStage();

        // These spawners are created only after the intro, so the main fight starts when the
        // player regains control; the first four have no tracked ID and are not replaced.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 3,
            InitialDelay = 1.0f,
            PathName = "QuestSentryEntry1"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic3",
            InitialDelay = 1.5f,
            PathName = "QuestSentryEntry2"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestSentryEntry3"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestReinforce3",
            InitialDelay = 10.0f,
        });
        // Tracked: when this group is wiped out, OnGroupDestroyed creates a replacement with the
        // same group name and path but no initial delay.
        m_TribeSwordsmen = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmen2",
            EnemyNumber = 2,
            PathName = "QuestReinforce3",
            InitialDelay = 10.0f,
        });
        m_TribeArchers = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers1",
            EnemyNumber = 3,
            PathName = "QuestReinforce3",
            InitialDelay = 15.0f,
        });
        m_EnemyHeavies = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestReinforce4",
            InitialDelay = 10.0f,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AttackDogsWithHandler3",
            EnemyNumber = 3,
            PathName = "QuestReinforce4",
            InitialDelay = 15.0f
        });

        m_EnemySwordsmen = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestReinforce4",
            InitialDelay = 20.0f,
        });
    }

    public override void OnGroupDestroyed(CombatEntity entity, int spawnerID, int fledMembers)
    {
        // Base bookkeeping runs first for every group, tracked or not.
        base.OnGroupDestroyed(entity, spawnerID, fledMembers);
        if (!reinforcements)
        {
            // Each match stores the new spawner's ID, so each replacement is itself replaced
            // later; for example, if m_TribeSwordsmen holds 7 and group 7 dies, a new ID such as
            // 12 is stored and the next check waits for 12.
            if (spawnerID == m_TribeSwordsmen)
                m_TribeSwordsmen = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "TribeSwordsmen2",
                    EnemyNumber = 2,
                    PathName = "QuestReinforce3",
                });
            if (spawnerID == m_TribeArchers)
                m_TribeArchers = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "TribeArchers1",
                    EnemyNumber = 3,
                    PathName = "QuestReinforce3",
                });
            // Heavies come back with EnemyNumber 2, not the 3 of the first group.
            if (spawnerID == m_EnemyHeavies)
                m_EnemyHeavies= CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "HeavySwordsmenWithLeader3",
                    EnemyNumber = 2,
                    PathName = "QuestReinforce4",
                });
            if (spawnerID == m_EnemySwordsmen)
                m_EnemySwordsmen = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenWithLeader3",
                    EnemyNumber = 3,
                    PathName = "QuestReinforce4",
                });
        }
    }
}
