/*
 * Runs the final timed stage: break the stocks holding a villager, then clear the area. Setup
 * reads the inherited time, deploys the captive and the stocks, guards, spawners, celebrating
 * villagers, towers and a reinforced gate. A deploy cutscene starts the timer. Destroying the
 * stocks stops the timer and reveals the enemies. The first damage to the gate releases one set of
 * timed reinforcement waves, and destroying the gate makes the villagers flee and stops all
 * spawners. When the stocks are gone and no active enemies remain, Update plays the outro once,
 * and the outro completes the mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionKingsRoad03 : EmptyMission
{
    /// <summary>
    /// Both lists have destroyed entities removed in OnEntityDestroyed, so loops over Villagers
    /// only reach those still present.
    /// </summary>
    List<CombatEntity>
        Guards = new List<CombatEntity>(),
        Villagers = new List<CombatEntity>();
    /// <summary>
    /// m_stocks and m_gate are set to null when destroyed. The Unity boolean checks on them then
    /// read false, which moves the objective text and the Update logic on.
    /// </summary>
    CombatEntity m_villager, m_stocks, m_gate;
    System.TimeSpan m_timeLeft;
    /// <summary>
    /// m_attackedGate makes the reinforcement waves spawn once. missionEnd makes the outro start
    /// once.
    /// </summary>
    bool
        m_timerStarted = false,
        m_attackedGate = false,
        missionEnd = false;
    TreeCamera m_camera;

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetAreaProgress()
    {
        // The stocks objective is shown while the stocks exist. After they are destroyed, the
        // defeat-all-enemies text takes over.
        if (m_stocks)
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_STOCKS"));
        else
            return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
    }

    protected override string GetMissionObjectivesDescription()
    {
        return
            string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_STOCKS"))
            + "\n"
        +
        string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // The timer text disappears once the stocks are gone, which matches the timer being
        // stopped at that point.
        if (m_stocks)
            return StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED") + ": " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
        else
            return string.Empty;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_camera = m_combatController.CombatCamera;

        // As in KingsRoad02: the time comes from the "TimeLeft" global, and -1 falls back to 300
        // seconds.
        m_timeLeft = System.TimeSpan.FromSeconds(m_combatController.GetGlobalVar("TimeLeft"));
        if (m_combatController.GetGlobalVar("TimeLeft") == -1)
        {
            m_timeLeft = System.TimeSpan.FromSeconds(300);
        }

        m_villager = DeployEnemy(
            new EnemyConfig
            {
                CharID = "VillagerMaleTough",
                PathName = "_QStocks",
            });

        // Adds nine times the villager's max health as a health bonus. For example, 100 max health
        // gives a 900 bonus.
        m_villager.CurrentData.AddStatBonus(StatType.Health, m_villager.CurrentData.MaxHealth * 9);

        // The stocks are placed on the same "_QStocks" path as the villager, and the villager is
        // then pushed into the Captured state held by them.
        m_stocks = DeployEnemy(
            new EnemyConfig
            {
                CharID = "ObstacleStock",
                PathName = "_QStocks",
            });
        // Adds a target marker on the stocks with a zero offset.
        AddMarker(m_stocks, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Cell, true);
        // The body-part array is passed to the Captured state, the same array that is used in the
        // cutscene.
        m_villager.Push(CombatState.Captured,
                new CombatStateCapturedParams(m_stocks, new BodyPart[] { BodyPart.Armour, BodyPart.Body, BodyPart.Clothes, BodyPart.Limbs, BodyPart.Pouch, BodyPart.PrimaryWeapon, BodyPart.SecondaryWeapon }));

        //Guards
        Guards.Add(
            DeployEnemy(
                new EnemyConfig
                {
                    CharID = "EnemyDarkSoldierMedium",
                    PathName = "_QSentry01",
                }));

        Guards.Add(
            DeployEnemy(
                new EnemyConfig
                {
                    CharID = "EnemyDarkSoldierMedium",
                    PathName = "_QSentry02",
                }));

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic1",
                PathName = "_QSentry03",
                EnemyNumber = 2
            }
        );

        CreateSpawner(
           new SpawnConfig
           {
               EnemyGroupName = "ArchersBasic1",
               PathName = "_QSentry04",
               EnemyNumber = 2
           }
       );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic4",
                PathName = "_QGateSentry1",
                EnemyNumber = 1
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic4",
                PathName = "_QGateSentry2",
                EnemyNumber = 1
            }
        );

        // This group arrives eight seconds after setup.
        CreateSpawner(
           new SpawnConfig
           {
               EnemyGroupName = "BannermanDefenceWithSwordsmen2",
               PathName = "_QBush1",
               EnemyNumber = 3,
               InitialDelay = 8f
           }
        );

        //Villagers
        AddVillager("_QVillager01");
        AddVillager("_QVillager02");
        AddVillager("_QVillager03");
        AddVillager("_QVillager04");
        AddVillager("_QVillager05");
        AddVillager("_QVillager06");
        AddVillager("_QVillager07");
        AddVillager("_QVillager08");

        //Towers
        DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerMedium",
            PathName = "ObjectLarge1",
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerMedium",
            PathName = "ObjectLarge2",
        });

        //Flower stall
        DeployEnemy(new EnemyConfig
        {
            CharID = "MarketStallFlowers",
            PathName = "ObjectLarge4",
        });

        m_gate = DeployEnemy(
            new EnemyConfig
            {
                CharID = "CemetaryGate",
                PathName = "_QGate",
            });
        // Gives the gate a health bonus of three times its max health, so a 200 max health gate
        // gets a 600 bonus.
        m_gate.CurrentData.AddStatBonus(StatType.Health, m_gate.CurrentData.MaxHealth * 3);

        //Crates
        if (!TurkInMission())
        {
            DeployEnemy(new EnemyConfig
            {
                CharID = "HealthBox",
                PathName = "ObjectSmall2",
            });
            DeployEnemy(new EnemyConfig
            {
                CharID = "HealthBox",
                PathName = "ObjectSmall6",
            });
        }

        // Invoke calls VillagerJump by name, now and after one second, so the villagers play two
        // rounds of random celebration. Renaming the method breaks these calls.
        Invoke("VillagerJump", 0);
        Invoke("VillagerJump", 1f);
        StartCoroutine(IntroCamera());
    }

    private IEnumerator IntroCamera()
    {
        m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity == m_gate)
        {
            // The villagers flee when the gate falls. Then m_gate is cleared so the damage check
            // in Update no longer runs, all spawners stop, and the player groups are shown.
            foreach (var villager in Villagers)
            {
                villager.PushOnDefaultOrSwapState(CombatState.Fleeing);
            }

            m_gate = null;
            StopAllSpawners();

            SetAllPlayerGroupsVisible(true);
        }

        if (entity == m_stocks)
        {
            // Breaking the stocks stops the countdown for good, since no code sets m_timerStarted
            // to true again after this.
            m_timerStarted = false;
            m_stocks = null;

            // Every living active enemy is made always visible so the player can find the rest for
            // the defeat-all-enemies goal.
            foreach (var enemy in m_combatController.GetActiveEntities(CombatAlliance.Enemy))
            {
                if (enemy.IsAlive)
                    enemy.AlwaysVisible = true;
            }
        }

        if (Guards.Contains(entity))
        {
            Guards.Remove(entity);
        }

        if (Villagers.Contains(entity))
        {
            Villagers.Remove(entity);
        }
    }

    void AddVillager(string pathName)
    {
        bool male = FGRandom.GetRandomBool();
        string charID;

        if (male)
            charID = "VillagerFemaleWeak";
        else
            charID = "VillagerFemaleWeak";

        Villagers.Add(DeployEnemy(
            new EnemyConfig
            {
                CharID = charID,
                PathName = pathName,
                Behaviour = CombatBehaviour.Basic,
            }));
    }

    void VillagerJump()
    {
        foreach (var vill in Villagers)
        {
            // A value of 0 plays Jump and 1 plays Victory. Any other value leaves the villager's
            // current animation.
            int rand = FGRandom.GetRandomInt(3);
            if (rand == 0)
                vill.Controller.PlayAnimation("Jump");
            else if (rand == 1)
                vill.Controller.PlayAnimation("Victory");

            // Every villager is made invisible on each call, whatever animation was picked.
            vill.IsInvisible = true;
        }
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        // The captive is pushed into Captured again at the start of the cutscene, and once more
        // after PopStage below.
        m_villager.Push(CombatState.Captured,
                new CombatStateCapturedParams(m_stocks, new BodyPart[] { BodyPart.Armour, BodyPart.Body, BodyPart.Clothes, BodyPart.Limbs, BodyPart.Pouch, BodyPart.PrimaryWeapon, BodyPart.SecondaryWeapon }));

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST32_PAGE3_INTRO_01"), GetAliveHeroName()));

        // Unlike setup, this aims half a screen height before LimitZBegin, which pans the view to
        // the near end of the page over 2.5 seconds.
        m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        yield return new WaitForSeconds(2);

        m_combatController.PopStage();

        m_villager.Push(CombatState.Captured,
                new CombatStateCapturedParams(m_stocks, new BodyPart[] { BodyPart.Armour, BodyPart.Body, BodyPart.Clothes, BodyPart.Limbs, BodyPart.Pouch, BodyPart.PrimaryWeapon, BodyPart.SecondaryWeapon }));

        // The countdown starts only after the cutscene ends, so cutscene time is not deducted.
        m_timerStarted = true;
    }

    protected virtual void Update()
    {
        // Same countdown as the other stages. It also stops when the stocks are destroyed, because
        // m_timerStarted is then false.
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

        // The end needs the stocks gone and no active enemies. missionEnd stops the outro from
        // starting again on later frames.
        if (!m_stocks && m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count == 0 && !missionEnd)
        {
            missionEnd = true;
            StartCoroutine(OutroCutscene());
        }

        // The first frame on which the gate's normalised health is below full triggers the waves,
        // once. Afterwards m_gate may be null, and this check then fails.
        if (m_gate && m_gate.CurrentData.NormalisedHealth != 1f && !m_attackedGate)
        {
            m_attackedGate = true;

            // The waves arrive at 0, 0, 8 and 16 seconds: delay grows by 8 after the first two
            // spawners and again before the last.
            float delay = 0f;

            CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenBasic2",
                    PathName = "_QBush2",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = delay,
                    IsRunning = true,
                }
            );

            CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "ArchersBasic2",
                    PathName = "_QBush3",
                    EnemyNumber = 1,
                    InitialDelay = delay,
                    IsRunning = true,
                }
            );

            delay += 8f;

            CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "HeavySwordsmenBasic2",
                    PathName = "_QBush2",
                    PathReversed = false,
                    EnemyNumber = 3,
                    InitialDelay = delay,
                    IsRunning = true,
                }
            );

            delay += 8f;

            CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "BannermanDefenceWithSwordsmen2",
                    PathName = "_QBush1",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = delay,
                    IsRunning = true,
                }
            );
        }
    }

    IEnumerator OutroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);

        // The outro shows two rebel lines, and only then is the mission completed.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST32_PAGE3_OUTRO_01"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST32_PAGE3_OUTRO_02"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));

        m_combatController.PopStage();
        TriggerMissionComplete();
    }
}
