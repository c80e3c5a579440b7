/*
 * Scripts a three-phase camp mission with rebel allies: kill three marked soldiers, then break
 * cages while a 45-second countdown runs, then kill a target number of enemies from respawning
 * groups. Killing m_Swordsman1 to 3 starts Cutscene2, which sets cagePart so Update counts
 * m_timeLeft down. At zero, Update sets fightPart and calls Cutscene3, which creates five spawners
 * whose IDs OnGroupDestroyed uses to respawn each group. Destroyed cages deploy rebels that join
 * Allies. While fightPart is set, qualifying kills raise enemyCount until targetNumber ends the
 * mission, through Outro if any rebel remains. The objective getters read introPart and cagePart
 * to pick the current text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionStables02 : EmptyMission
{
    private TreeCamera m_camera;
    /// <summary>
    /// Countdown for the cage phase, starting at spawnTime; Update lowers it only while cagePart is
    /// true and clamps it at zero.
    /// </summary>
    protected TimeSpan m_timeLeft;
    /// <summary>
    /// True from the end of Cutscene2 until Cutscene3; it drives the countdown and the objective
    /// text.
    /// </summary>
    private bool cagePart;
    /// <summary>
    /// Set once when the countdown ends; it gates kill counting and keeps Cutscene3 from running
    /// twice.
    /// </summary>
    private bool fightPart;



    /// <summary>
    /// Cage obstacles; destroying one deploys a rebel on its path and sends it along the matching
    /// _questRebelRescue path.
    /// </summary>
    private CombatEntity Cage1;
    private CombatEntity Cage2;
    private CombatEntity Cage3;
    private CombatEntity Cage4;
    private CombatEntity Cage5;

    /// <summary>
    /// The three soldiers whose deaths start Cutscene2.
    /// </summary>
    private CombatEntity m_Swordsman1;
    private CombatEntity m_Swordsman2;
    private CombatEntity m_Swordsman3;

    /// <summary>
    /// Stays 1 until Cutscene2 finishes and sets it to 2; the text getters only test for the value
    /// 1.
    /// </summary>
    int introPart = 1;
    /// <summary>
    /// Kills counted during the fight phase and compared with targetNumber.
    /// </summary>
    private int enemyCount;
    /// <summary>
    /// Counts destruction events of the three marked soldiers.
    /// </summary>
    private int intialCount;
    /// <summary>
    /// Spawner IDs of the five fight-phase groups, -1 until Cutscene3 assigns them;
    /// OnGroupDestroyed replaces each one with the ID of its respawn.
    /// </summary>
    private int m_enemy1 = -1;
    private int m_enemy2 = -1;
    private int m_enemy3 = -1;
    private int m_enemy4 = -1;
    private int m_enemy5 = -1;
    /// <summary>
    /// Prevents a second completion after the kill target is reached.
    /// </summary>
    private bool MissionOver;
    /// <summary>
    /// Kills needed to finish the fight phase.
    /// </summary>
    private int targetNumber = 25;
    /// <summary>
    /// Cage-phase length in seconds.
    /// </summary>
    private float spawnTime = 45.0f;
    private string m_areaProgress = string.Empty;
    private string m_areaDescription = string.Empty;
    /// <summary>
    /// Rebels that are alive as far as this class tracks: added when deployed or rescued, removed
    /// when destroyed. Its count decides whether the mission ends through Outro.
    /// </summary>
    private List<CombatEntity> Allies = new List<CombatEntity>();

    /// <summary>
    /// Picks the text by phase: objective 1 while introPart is 1, objective 2 with the remaining
    /// time during the cage phase, and objective 3 with the target otherwise.
    /// </summary>
    protected override string GetMissionObjectivesDescription()
    {
        if (introPart==1)
        {
            return StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE1");
        }
        else if(cagePart)
        {
            // TotalMinutes is passed to the formatter, so 45 seconds left passes 0.75.
            return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE2"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
        }
        return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), targetNumber);
    }
    protected override string GetAreaProgress()
    {
        if (introPart==1)
        {
            return StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE1");
        }
        else if (cagePart)
        {
            return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE2"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
        }
        // Fight-phase progress: for example, 12 kills fill the first placeholder and 25 the
        // second.
        return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"), enemyCount, targetNumber); ;
    }

    protected override void OnMissionSetup()
    {
        this.m_camera = this.m_combatController.CombatCamera;
        // The countdown value is set here, but it only starts falling once Cutscene2 sets
        // cagePart.
        this.m_timeLeft = System.TimeSpan.FromSeconds((double)this.spawnTime);

        // Three starting rebels, one level above the mission level, tracked in Allies.
        this.Allies.Add(DeployEnemy(new EnemyConfig
        {
            CharID = "RebelSwordsmanHard",
            PathName = "_questRebel1",
            EnemyLevel = this.GetMission().GetEnemyLevel()+1

        }));

        this.Allies.Add(DeployEnemy(new EnemyConfig
        {
            CharID = "RebelArcherHard",
            PathName = "_questRebel2",
            EnemyLevel = this.GetMission().GetEnemyLevel()+1

        }));
        this.Allies.Add(DeployEnemy(new EnemyConfig
        {
            CharID = "RebelSwordsmanHard",
            PathName = "_questRebel3",
            EnemyLevel = this.GetMission().GetEnemyLevel()+1

        }));

        // Only these three soldiers are kept in fields, and their deaths end the intro phase; the
        // fire-path soldiers below are not tracked.
        this.m_Swordsman1 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questSoldier1"

        });

        this.m_Swordsman2 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questSoldier2"

        });

        this.m_Swordsman3 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questSoldier3"

        });

        this.DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questFire1"

        });

        this.DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questFire2"

        });

        this.DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questFire3"

        });

        this.DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "_questFire4"

        });

        this.SpawnNavmeshObstacle(
            MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire),
            "_questCampfire",
            1);

        
        
        // The five cages are kept in fields so OnEntityDestroyed can tell which rescue path to
        // use.
        this.Cage1 = DeployEnemy(new EnemyConfig { CharID = "ObstacleCell", PathName = "ObjectLarge1" });
        this.Cage2 = DeployEnemy(new EnemyConfig { CharID = "ObstacleCell", PathName = "ObjectLarge2" });
        this.Cage3 = DeployEnemy(new EnemyConfig { CharID = "ObstacleCell", PathName = "ObjectLarge3" });
        this.Cage4 = DeployEnemy(new EnemyConfig { CharID = "ObstacleCell", PathName = "ObjectLarge4" });
        this.Cage5 = DeployEnemy(new EnemyConfig { CharID = "ObstacleCell", PathName = "ObjectLarge5" });

        DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerHard", PathName = "ObjectLarge6" });



    }


    /// <summary>
    /// Extension points for subclasses; by default every entity passes this check, and fleeing
    /// enemies count as kills.
    /// </summary>
    protected virtual bool AllowedToKillCheck(CombatEntity entity)
    {
        return true;
    }
    /// <summary>
    /// Bit mask over EntityType values, where bit n allows type n. The default 1 admits only type
    /// 0: type 2 gives 1 &lt;&lt; 2 = 4, and 4 &amp; 1 = 0 rejects it.
    /// </summary>
    protected virtual int GetEnemiesTypeAllowedToKillMask()
    {
        return 1;
    }

    protected virtual bool CountFleeingEnemies()
    {
        return true;
    }

    /// <summary>
    /// Runs three independent checks on each destruction: fight-phase kill counting, the
    /// marked-soldier count and cage rescue; last, the entity is dropped from Allies.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (this.fightPart)
        {
            int targetAllowedMask = this.GetEnemiesTypeAllowedToKillMask();


            // Only entities spawned on the current mission page count as kills.
            bool thisIsPartOfCurrentPage = entity.SpawnedCombatPageIndex == m_combatController.CurrentMissionPageIndex;

            if (AllowedToKillCheck(entity) && entity.Alliance != CombatAlliance.Ally && (targetAllowedMask & (1 << (int)entity.EntityType)) != 0 && thisIsPartOfCurrentPage)
            {
                // A fleeing enemy counts as a kill too, unless CountFleeingEnemies returns false.
                if (!entity.IsAlive || (entity.IsFleeing && CountFleeingEnemies()))
                {
                    this.enemyCount++;

                    if (!MissionOver)
                    {
                        // Kills keep being counted after MissionOver, but completion is started
                        // only once.
                        if (this.enemyCount >= targetNumber)
                        {
                      
                            // If rebels remain, Outro plays a dialog before completing; if none
                            // remain, player groups are hidden and completion happens at once.
                            if (this.Allies.Count >= 1)
                            {
                               
                                MissionOver = true;
                                StartCoroutine(Outro());
                            }
                            else if (this.Allies.Count <= 0)
                            {
                             
                                MissionOver = true;

                                SetAllPlayerGroupsVisible(false);

                               
                                TriggerMissionComplete();
                            }
                        }
                    }
                }


            }
        }

        // Each marked soldier's destruction adds one, and at three Cutscene2 starts.
        if (entity == m_Swordsman1 || entity == m_Swordsman2 || entity == m_Swordsman3)
        {
            this.intialCount = intialCount + 1;

            if (intialCount >= 3)
                StartCoroutine(Cutscene2());
        }

        // Holds the rescued rebel so it can be sent along its rescue path right after deployment.
        CombatEntity savior = null;
        if (entity == Cage1)
        {

            // A return value of 1 deploys a swordsman and any other value an archer; both use the
            // mission level plus 2 and the cage's own path.
            int rand = FGRandom.GetRandomInt(1, 2);
            if (rand == 1)
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelSwordsmanHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue1"), false, false);
            }
            else
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelArcherHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue1"), false, false);
            }
        }

        if (entity == Cage2)
        {

            int rand = FGRandom.GetRandomInt(1, 2);
            if (rand == 1)
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelSwordsmanHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue2"), false, false);
            }
            else
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelArcherHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue2"), false, false);
            }

        }
        if (entity == Cage3)
        {
            int rand = FGRandom.GetRandomInt(1, 2);
            if (rand == 1)
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelSwordsmanHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue3"), false, false);
            }
            else
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelArcherHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue3"), false, false);
            }


        }
        if (entity == Cage4)
        {
            int rand = FGRandom.GetRandomInt(1, 2);
            if (rand == 1)
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelSwordsmanHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue4"), false, false);
            }
            else
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelArcherHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue4"), false, false);
            }
        }
        if (entity == Cage5)
        {
            int rand = FGRandom.GetRandomInt(1, 2);
            if (rand == 1)
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelSwordsmanHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue5"), false, false);
            }
            else
            {
                Allies.Add(savior = DeployEnemy(new EnemyConfig
                {
                    CharID = "RebelArcherHard",
                    PathName = entity.Path.name,
                    EnemyLevel = GetMission().GetEnemyLevel() + 2
                }));
                savior.GoAndFollowPath(Page.GetPathByName("_questRebelRescue5"), false, false);
            }

        }

        // This runs last, so when a listed rebel is destroyed, the completion check above still
        // counts it in Allies.
        if(this.Allies.Contains(entity))
        {
            this.Allies.Remove(entity);
        }

    }

    /// <summary>
    /// Respawns a fight-phase group 15 seconds after its spawner's group is destroyed and stores
    /// the new ID in the same field, so each group keeps returning. The respawn configs differ from
    /// Cutscene3's first wave: the fourth group comes back as SwordsmenBasic2 on Bush4 with 3
    /// members.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMemebers)
    {
        if (spawnerID == m_enemy1)
        {
            m_enemy1 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic2",
                PathName = "Bush1",
                InitialDelay = 15.0f,
                EnemyNumber = 2
            });
        }
        if (spawnerID == m_enemy2)
        {
            m_enemy2 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "Bush2",
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = 15.0f,
                EnemyNumber = 3
            });
        }
        if (spawnerID == m_enemy3)
        {
            m_enemy3 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic2",
                PathName = "Bush3",
                InitialDelay = 15.0f,
                EnemyNumber = 2
            });
        }
        if (spawnerID == m_enemy4)
        {
            m_enemy4 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "Bush4",
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = 15.0f,
                EnemyNumber = 3
            });
        }
        if(spawnerID == m_enemy5)
        {
            m_enemy5 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "AlchemistBasic2",
                PathName = "Bush3",
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = 15.0f,
                EnemyNumber = 1
            });
        }
    }
    //################### SCRIPTED EVENTS ##################
    //______________________________________________________




    private IEnumerator Intro()
    {
        // The game timer is paused for the opening line, then it and the HUD are restored.
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P2_HERO_INTRO1"), GetAliveHeroName()));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
    }

    private IEnumerator Cutscene2()                 //Start of Camp Fight
    {
        // Short delay after the third soldier dies, before the scene pauses the game.
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        // The camera pans to _questCamra, and the coroutine waits 2 seconds before the rebel
        // lines.
        this.m_camera.PointTo(this.Page.GetPathByName("_questCamra").transform.position, false, true, 2.0f);
        yield return new WaitForSeconds(2f);

         
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P2_REBEL_INTRO2"), StringLocalisation.Localise("STRING_REBEL"),"ui_portrait_rebelA"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P2_REBEL_INTRO3"), StringLocalisation.Localise("STRING_REBEL"),"ui_portrait_rebelA"));
               

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();

        m_areaProgress = StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE5");
        m_areaDescription = StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE5");

        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3f);
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

        // Set last, so the countdown and cage text start only after the dialog ends and the HUD is
        // back.
        cagePart = true;
        introPart = 2;
    }

    /// <summary>
    /// Called directly from Update in the frame the countdown reaches zero; it switches to the kill
    /// objective and starts the first wave.
    /// </summary>
    private  void Cutscene3()                   //Time Left in the Mission
    {
      
        m_areaProgress = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), targetNumber);;
        m_areaDescription = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), targetNumber);;

        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3f);
        
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

        cagePart = false;

        // InitialDelay values of 0, 0, 5, 15 and 20 seconds stagger the five groups of the first
        // wave.
        m_enemy1 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "Bush1",
            InitialDelay = 0.0f,
            EnemyNumber = 3
        });
        m_enemy2 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic3",
            PathName = "Bush2",
            PathReversed = true,
            InitialDelay = 0.0f,
            EnemyNumber = 3
        });
        m_enemy3 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "Bush3",
            InitialDelay = 5.0f,
            EnemyNumber = 3
        });
        m_enemy4 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic3",
            PathName = "Bush2",
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = 15.0f,
            EnemyNumber = 3
        });
        m_enemy5 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            PathName = "Bush3",
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = 20.0f,
            EnemyNumber = 1
        });


        // Player groups are made visible for the fight; both completion paths hide them again.
        SetAllPlayerGroupsVisible(true);

    }

    /// <summary>
    /// Ends the mission after the rebel's closing line and a 1-second wait.
    /// </summary>
    private IEnumerator Outro()
    {
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P2_REBEL_OUTRO"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();

        yield return new WaitForSeconds(1.0f);

        SetAllPlayerGroupsVisible(false);
        TriggerMissionComplete();

    }

    /// <summary>
    /// Drives the cage-phase countdown with the game timer's delta, so it follows that timer rather
    /// than raw frame time.
    /// </summary>
    public void Update()
    {

        if (this.cagePart)
        {
            // After the value is clamped to zero, the Ticks check stops further subtraction. For
            // example, 0.01 s left minus a 0.02 s delta goes negative and is reset to zero.
            if (this.m_timeLeft.Ticks != 0L)
            {
                this.m_timeLeft = this.m_timeLeft.Subtract(TimeSpan.FromSeconds((double)MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (this.m_timeLeft.TotalSeconds <= 0.0)
                {
                    this.m_timeLeft = TimeSpan.Zero;
                }
            }

            // fightPart makes this transition happen only once.
            if (this.m_timeLeft.Ticks <= 0L && !this.fightPart)
            {
                this.fightPart = true;
                this.Cutscene3();
            }

        }

    }


    protected override void OnPlayerDeployed()
    {
        StartCoroutine(Intro());
    }

}
