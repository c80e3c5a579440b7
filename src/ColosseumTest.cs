/*
 * Runs a keyboard-driven arena test. Until a round is picked, key 0 replaces a set of six props at
 * random spots, and keys 1 to 5 start that round. Each round method sets the round number and kill
 * target, refreshes the objectives panel (round one relies on the field defaults instead), queues
 * timed spawners and makes player groups visible. OnEntityDestroyed counts kills. Each frame,
 * Update polls the keys and the kill count, resets the count and starts the next round when the
 * target is met, and completes the mission after round five.
 */
using UnityEngine;

public class ColosseumTest : EmptyMission
{
    /// <summary>
    /// Kills in the current round; Update resets it to zero each time a round's target is met.
    /// </summary>
    private int KillCount;
    /// <summary>
    /// Starts at 1 because roundOne never sets it, and Update's first round check depends on it.
    /// </summary>
    private int Round = 1;
    /// <summary>
    /// Round one's target; later rounds overwrite it with 10, 40, 9 and 5.
    /// </summary>
    private int RequiredKills = 13;
    /// <summary>
    /// Set by keys 1 to 5. Once it is true, key handling stops, kills begin to count and the HUD
    /// strings switch to the round number.
    /// </summary>
    private bool colosseumStart;

    /// <summary>
    /// Props placed by roundZero are kept so that a later press of 0 can remove the previous set
    /// before a new one is deployed.
    /// </summary>
    private CombatEntity my_Props01;
    private CombatEntity my_Props02;
    private CombatEntity my_Props03;
    private CombatEntity my_Props04;
    private CombatEntity my_Props05;
    private CombatEntity my_Props06;

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    protected override string GetAreaProgress()
    {
        // GetMissionObjectivesDescription returns the same text, so the objectives panel and the
        // progress line always agree.
        if (colosseumStart == true)
        {
            return StringLocalisation.Localise("Round") + ": " + Round;
        }
        else { return StringLocalisation.Localise("use nubers to pick Round"); }
    }

    protected override string GetMissionObjectivesDescription()
    {
        if (colosseumStart == true)
        {
            return StringLocalisation.Localise("Round") + ": " + Round;
        }
        else { return StringLocalisation.Localise("use nubers to pick Round"); }
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // For example, three kills in round one read as 3/13 after the localised label.
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", KillCount, RequiredKills);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        var ally = CombatAlliance.Ally;
        // Once a round has been picked, every destroyed entity not in the Ally alliance counts.
        // Props replaced by roundZero before then do not count.
        if (colosseumStart && entity.Alliance != ally)
        {
            KillCount++;
        }
    }

    protected override void OnPlayerDeployed()
    {
    }

    /// <summary>
    /// Each existing prop damages itself for twice its current health, so the hit exceeds what it
    /// has left, before a replacement set is deployed.
    /// </summary>
    private void roundZero()
    {
        if (my_Props01 != null)
        {
            my_Props01.InflictDamage((my_Props01.CurrentData.CurrentHealth * 2), my_Props01, false);
        }
        if (my_Props02 != null)
        {
            my_Props02.InflictDamage((my_Props02.CurrentData.CurrentHealth * 2), my_Props02, false);
        }
        if (my_Props03 != null)
        {
            my_Props03.InflictDamage((my_Props03.CurrentData.CurrentHealth * 2), my_Props03, false);
        }
        if (my_Props04 != null)
        {
            my_Props04.InflictDamage((my_Props04.CurrentData.CurrentHealth * 2), my_Props04, false);
        }
        if (my_Props05 != null)
        {
            my_Props05.InflictDamage((my_Props05.CurrentData.CurrentHealth * 2), my_Props05, false);
        }
        if (my_Props06 != null)
        {
            my_Props06.InflictDamage((my_Props06.CurrentData.CurrentHealth * 2), my_Props06, false);
        }
        // Each prop draws its own path suffix from 1 plus GetRandomIntExcludingMax(8). The draws
        // are independent, so nothing stops two props from taking the same path.
        my_Props01 = DeployEnemy("ArcheryTowerEasy", "ObjectLarge" + (1 + FGRandom.GetRandomIntExcludingMax(8)), false, GetMission().GetEnemyLevel());
        my_Props02 = DeployEnemy("ObstacleBarricade", "ObjectLarge" + (1 + FGRandom.GetRandomIntExcludingMax(8)), false, GetMission().GetEnemyLevel());
        my_Props03 = DeployEnemy("Tent", "ObjectLarge" + (1 + FGRandom.GetRandomIntExcludingMax(8)), false, GetMission().GetEnemyLevel());
        my_Props04 = DeployEnemy("BombBarrel", "ObjectLarge" + (1 + FGRandom.GetRandomIntExcludingMax(8)), false, GetMission().GetEnemyLevel());
        // The two small props are deployed through an EnemyConfig that sets only the character and
        // path, without the flag and enemy level passed to the large ones.
        my_Props05 = DeployEnemy(new EnemyConfig()
        {
            CharID = "HealthBox",
            PathName = "ObjectSmall" + (1 + FGRandom.GetRandomIntExcludingMax(8)),
        });
        my_Props06 = DeployEnemy(new EnemyConfig()
        {
            CharID = "FoodBox",
            PathName = "ObjectSmall" + (1 + FGRandom.GetRandomIntExcludingMax(8)),
        });
    }

    /// <summary>
    /// The EnemyNumber values here sum to 13 (3+3+1+3+3), which equals RequiredKills' starting
    /// value; delays are staggered from 2 to 15.
    /// </summary>
    private void roundOne()
    {

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditSwordsmen4",
            PathName = "EntryH1",
            EnemyNumber = 3,
            InitialDelay = 2f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "WolvesWithBanditHandler4",
            PathName = "EntryH3",
            EnemyNumber = 3,
            InitialDelay = 4f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "AlchemistBasic4",
            PathName = "EntryH2",
            EnemyNumber = 1,
            InitialDelay = 6f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditSwordsmen4",
            PathName = "EntryH2",
            EnemyNumber = 3,
            InitialDelay = 10f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });


        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "WolvesWithBanditHandler4",
            PathName = "EntryH2",
            EnemyNumber = 3,
            InitialDelay = 15f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });
        // Called after all spawners are queued, at the end of every round method.
        SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// The EnemyNumber values sum to 10 (2+3+2+3), which matches the target set below.
    /// </summary>
    private void roundTwo()
    {
        Round = 2;
        RequiredKills = 10;

        // This runs after Round is set, because GetMissionObjectivesDescription reads Round to
        // build the text it shows.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),
                                                    m_combatController.CurrentMissionPageIndex,
                                                    m_combatController.MissionPages);

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            PathName = "EntryH1",
            EnemyNumber = 2,
            InitialDelay = 2f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "WolvesWithBanditHandler4",
            PathName = "EntryH3",
            EnemyNumber = 3,
            InitialDelay = 4f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            PathName = "EntryH2",
            EnemyNumber = 2,
            InitialDelay = 8f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });


        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "WolvesWithBanditHandler4",
            PathName = "EntryH2",
            EnemyNumber = 3,
            InitialDelay = 10f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });
        SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// Eight spawners of 5 give 40, which matches the target. These spawners omit Alliance, so they
    /// take SpawnConfig's default.
    /// </summary>
    private void roundThree()
    {
        Round = 3;
        RequiredKills = 40;

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),
                                                    m_combatController.CurrentMissionPageIndex,
                                                    m_combatController.MissionPages);

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Boars",
            PathName = "EntryH1",
            EnemyNumber = 5,
            InitialDelay = 2f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Boars",
            PathName = "EntryV3",
            EnemyNumber = 5,
            InitialDelay = 4f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Boars",
            PathName = "EntryH1",
            EnemyNumber = 5,
            InitialDelay = 6f,
        });


        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Boars",
            PathName = "EntryV3",
            EnemyNumber = 5,
            InitialDelay = 8f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Wolves",
            PathName = "EntryH3",
            EnemyNumber = 5,
            InitialDelay = 15f,
            PathReversed = true
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Wolves",
            PathName = "EntryV2",
            EnemyNumber = 5,
            InitialDelay = 19f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Wolves",
            PathName = "EntryH3",
            EnemyNumber = 5,
            InitialDelay = 21f,
            PathReversed = true
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Wolves",
            PathName = "EntryV2",
            EnemyNumber = 5,
            InitialDelay = 22f,
        });

        SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// The EnemyNumber values sum to 9 (2+1+2+2+2), which matches the target.
    /// </summary>
    private void roundFour()
    {
        Round = 4;
        RequiredKills = 9;

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),
                                                    m_combatController.CurrentMissionPageIndex,
                                                    m_combatController.MissionPages);

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditSwordsmen4",
            PathName = "EntryV2",
            EnemyNumber = 2,
            InitialDelay = 2f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditArchers4",
            PathName = "EntryH3",
            EnemyNumber = 1,
            InitialDelay = 6f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditSwordsmen4",
            PathName = "EntryH3",
            EnemyNumber = 2,
            InitialDelay = 10f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "AlchemistBasic4",
            PathName = "EntryV2",
            EnemyNumber = 2,
            InitialDelay = 14f,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "BanditSwordsmen4",
            PathName = "EntryH3",
            EnemyNumber = 2,
            InitialDelay = 16f,
            PathReversed = true,
            Alliance = CombatAlliance.Enemy
        });
        SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// The EnemyNumber values sum to 9 but the target is 5, so the mission can complete before the
    /// two spawners delayed by 35 release their bears.
    /// </summary>
    private void roundFive()
    {
        Round = 5;
        RequiredKills = 5;

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),
                                                    m_combatController.CurrentMissionPageIndex,
                                                    m_combatController.MissionPages);

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "DarkBears",
            PathName = "EntryV2",
            EnemyNumber = 1,
            InitialDelay = 8f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Bears",
            PathName = "EntryH2",
            EnemyNumber = 2,
            InitialDelay = 2f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Bears",
            PathName = "EntryH2",
            EnemyNumber = 2,
            InitialDelay = 2f,
            PathReversed = true
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Bears",
            PathName = "EntryH2",
            EnemyNumber = 2,
            InitialDelay = 35f,
        });

        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Bears",
            PathName = "EntryH2",
            EnemyNumber = 2,
            InitialDelay = 35f,
            PathReversed = true
        });
        SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// Keys are read only before a round is picked, so a round cannot be restarted or skipped by
    /// key afterwards. The checks inside are independent: several number keys pressed in the same
    /// frame each run their round method.
    /// </summary>
    void Update()
    {
        if (colosseumStart == false)
        {
            // Key 0 leaves colosseumStart false, so props can be redeployed any number of times
            // before a round starts.
            if (Input.GetKeyDown("0"))
            {
                roundZero();
            }
            if (Input.GetKeyDown("1"))
            {
                colosseumStart = true;
                roundOne();
            }
            if (Input.GetKeyDown("2"))
            {
                colosseumStart = true;
                roundTwo();
            }
            if (Input.GetKeyDown("3"))
            {
                colosseumStart = true;
                roundThree();
            }
            if (Input.GetKeyDown("4"))
            {
                colosseumStart = true;
                roundFour();
            }
            if (Input.GetKeyDown("5"))
            {
                colosseumStart = true;
                roundFive();
            }
        }

        // Each round method changes Round and RequiredKills, and KillCount is reset first, so at
        // most one round advances per frame. After roundTwo runs, the next check sees 0 kills
        // against 10.
        if (Round == 1 && KillCount >= RequiredKills)
        {
            // Kills above the target are dropped: for example, 14 kills in round one leave 0
            // toward round two's 10.
            KillCount = 0;
            roundTwo();
        }

        if (Round == 2 && KillCount >= RequiredKills)
        {
            KillCount = 0;
            roundThree();
        }

        if (Round == 3 && KillCount >= RequiredKills)
        {
            KillCount = 0;
            roundFour();
        }

        if (Round == 4 && KillCount >= RequiredKills)
        {
            KillCount = 0;
            roundFive();
        }

        // Round five is the last, so meeting its target completes the mission instead of starting
        // another round.
        if (Round == 5 && KillCount >= RequiredKills)
        {
            KillCount = 0;
            TriggerMissionComplete();
        }
    }


}
