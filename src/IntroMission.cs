/*
 * Scripts the opening tutorial battle as a chain of stages. IntroSetup places scenery, a barricade
 * and wave 0, then the IntroPart1 coroutine deploys the first hero and Brunel, registers spawners
 * for waves 1 to 5 in the two wave arrays, plays dialogue and pans the camera while Update keeps
 * waking units through EnableCutScene. OnMissionIntro removes that scripted fight, deploys two
 * swordsmen and arms a countdown that adds two more. IntroPart2 hands control to the player and
 * attaches the highlight handlers. Once OnGroupDestroyed has seen all four swordsmen die,
 * IntroPart3 spawns closing groups and orders a retreat, and IntroEnd resets bonuses, detaches
 * handlers and ends the intro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage handoffs use Invoke and StartCoroutine with method names as strings, so renaming
/// IntroStartPart2, StartIntroPart3, HighlightEnemy, IntroEnd or FadeMusic stops the sequence at
/// that step.
/// </summary>
class IntroMission : IntroMissionBase
{
    /// <summary>
    /// Set by OnGroupDestroyed when the matching m_LastTwo entity is reported as the last dead of
    /// its group; only all four together schedule IntroPart3.
    /// </summary>
    private bool m_LastTwo1Dead;
    private bool m_LastTwo2Dead;
    private bool m_LastTwo3Dead;
    private bool m_LastTwo4Dead;

    /// <summary>
    /// The four tutorial swordsmen: the first pair is deployed in OnMissionIntro, the second pair
    /// in Update once m_timeLeft runs out.
    /// </summary>
    private CombatEntity m_LastTwo1;
    private CombatEntity m_LastTwo2;
    private CombatEntity m_LastTwo3;
    private CombatEntity m_LastTwo4;
    /// <summary>
    /// Keeps the IntroPart3 schedule to a single call even if more groups die after all four flags
    /// are set.
    /// </summary>
    private bool m_triggered3 = false;
    /// <summary>
    /// Spawner id that OnGroupDestroyed(int, int) compares against to start IntroPart3 directly;
    /// starts at -1.
    /// </summary>
    private int m_mustKillMeGroup = -1;
    private CombatEntity brunel;
    private CombatEntity barrier;
    private GameObject m_Marker;

    /// <summary>
    /// Counts down in Update only after m_timerStarted is set in OnMissionIntro.
    /// </summary>
    protected TimeSpan m_timeLeft;
    private bool m_timerStarted = false;
    /// <summary>
    /// While true, Update calls EnableCutScene every frame, so units wake as the camera pan reaches
    /// them.
    /// </summary>
    private bool m_enableCutScene = false;

    private int m_sheriffSpawnerId;

    /// <summary>
    /// Spawner ids per wave, indexes 0 to 5: index 0 is filled in IntroSetup, 1 to 5 in IntroPart1.
    /// EnableCutScene and DisableCutScene loop over exactly six waves, so the array length must
    /// stay 6.
    /// </summary>
    private List<int>[] m_waveRefugees = new List<int>[] {
        new List<int>(), new List<int>(), new List<int>(),
        new List<int>(), new List<int>(), new List<int>()
    };

    /// <summary>
    /// Same layout as m_waveRefugees, holding the hostile spawners of each wave.
    /// </summary>
    private List<int>[] m_waveUnits = new List<int>[] {
        new List<int>(), new List<int>(), new List<int>(),
        new List<int>(), new List<int>(), new List<int>()
    };

    protected override void IntroSetup()
    {
        MonoSingleton<App>.Instance.GameTimer.ForceDayLight(0f);

        m_combatController.PowersDisabled = true;

        // 0.06 minutes is 3.6 seconds, the gap between the first and second pair of swordsmen once
        // the timer is armed.
        m_timeLeft = TimeSpan.FromMinutes(0.06f);

        //create fires
        SpawnParticle("sfx_part_FireSmall", "Fire0", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire2", 0);
        SpawnParticle("sfx_part_FireBig", "Fire3", 0);
        SpawnParticle("sfx_part_FireBig", "Fire11", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire13", 0);
        SpawnParticle("sfx_part_FireBig", "Fire14", 0);
        SpawnParticle("sfx_part_FireBig", "Fire15", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire17", 0);
        SpawnParticle("sfx_part_FireBig", "Fire18", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire19", 0);
        SpawnParticle("sfx_part_FireBig", "Fire22", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire23", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire31", 0);
        SpawnParticle("sfx_part_FireSmall", "Fire45", 0);

        SpawnParticle("sfx_part_ember", "Ember1", 0);
        SpawnParticle("sfx_part_ember", "Ember3", 0);
        SpawnParticle("sfx_part_ember", "Ember4", 0);
        SpawnParticle("sfx_part_ember", "Ember5", 0);

        SpawnParticle("sfx_part_DeadVillager", "Corpse6", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse7", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse8", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse9", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse10", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse11", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse12", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse13", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse14", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse17", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse18", 0);
        SpawnParticle("sfx_part_DeadVillager", "Corpse26", 0);

        //create barrier
        barrier = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleBarricade",
            PathName = "Barricade",
            Alliance = CombatAlliance.Ally
        });
        barrier.CurrentData.AddStatBonus(StatType.Defense, 1f);

        // Like every wave spawner here, these are put into Idle by IntroPart1 and only released by
        // EnableCutScene or EnableWave.
        m_waveRefugees[0].Add(CreateSpawner("RefugeeMaleWeak", "Intro8", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[0].Add(CreateSpawner("RefugeeMaleWeak", "Intro9", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[0].Add(CreateSpawner("RefugeeFemaleWeak", "Intro10", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[0].Add(CreateSpawner("RefugeeFemaleWeak", "Intro11", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[0].Add(CreateSpawner("RefugeeFemaleWeak", "Intro12", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[0].Add(CreateSpawner("RefugeeMaleWeak", "Intro6", false, GetMission().GetEnemyLevel(), 1));

        //a wave of enemies appear at the start of the mission
        m_waveUnits[0].Add(CreateSpawner("WideSwordsmen", "Intro1", false, GetMission().GetEnemyLevel(), 5));
        m_waveUnits[0].Add(CreateSpawner("SwordsmenWithLeader3", "Intro2a", false, GetMission().GetEnemyLevel(), 6));
        m_waveUnits[0].Add(CreateSpawner("SwordsmenWithLeader3", "Intro2b", false, GetMission().GetEnemyLevel(), 6));

        m_waveUnits[0].Add(CreateSpawner("SheriffBlackthorneAlone", "Intro0", false, GetMission().GetEnemyLevel(), 1));

        // Points the combat camera at the first node of path Intro37 before any panning starts.
        CombatController.GetInstance().CombatCamera.SetPointerPosition(CombatController.GetInstance().CurrentPage.GetPathByName("Intro37").GetFirstNode(false).pos);

        // IntroPart1 runs as a coroutine, so IntroSetup returns before the heroes are deployed.
        IntroStartPart1();
        
    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    protected void IntroStartPart1()
    {
        StartCoroutine(IntroPart1());
    }

    protected IEnumerator IntroPart1()
    {
        //give them time to load in before panning
        DeployHero(0);
        // The hero is held Idle with a large Health bonus through the scripted scene; the Pop
        // after the dialogue undoes this push.
        CombatEntity robin = CombatController.GetInstance().GetHero(0);
        robin.Push(CombatState.Idle);
        robin.CurrentData.AddStatBonus(StatType.Health, 5000);
        robin.AllowForceFleeing = false;

        // Deployed through DeployEnemy but with Controllable behaviour on the Player2 path;
        // OnMissionIntro later adds it to player group 0.
        brunel = DeployEnemy(new EnemyConfig
        {
            CharID = "BrunelCombat",
            PathType = ECombatPathType.Player2,
            Behaviour = CombatBehaviour.Controllable,
        });

        brunel.Push(CombatState.Idle);
        brunel.AllowForceFleeing = false;

        brunel.CurrentData.AddStatBonus(StatType.Health, 5000);
        // This Movement bonus lasts until an entity enters the collider named Bottom, where
        // OnEntityEntered resets it.
        brunel.CurrentData.AddStatBonus(StatType.Movement, 4f);
        brunel.AllowForceFleeing = true;
        robin.AllowForceFleeing = true;

        m_waveUnits[1].Add(CreateSpawner("SwordsmenWithLeader3", "Intro13", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[1].Add(CreateSpawner("ArchersWithLeader3", "Intro14", false, GetMission().GetEnemyLevel(), 2));
        m_waveUnits[1].Add(CreateSpawner("ArchersWithLeader3", "Intro40", false, GetMission().GetEnemyLevel(), 2));
        m_waveRefugees[1].Add(CreateSpawner("RefugeeMaleWeak", "Intro41a", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[1].Add(CreateSpawner("RefugeeMaleWeak", "Intro41b", false, GetMission().GetEnemyLevel(), 1));

        m_waveUnits[1].Add(CreateSpawner("AlchemistsWithLeader3", "Intro25", false, GetMission().GetEnemyLevel(), 2));
        m_waveRefugees[1].Add(CreateSpawner("RefugeeMaleWeak", "Intro24b", false, GetMission().GetEnemyLevel(), 1));

        m_waveRefugees[2].Add(CreateSpawner("VillagerMaleTough", "Intro27", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[2].Add(CreateSpawner("AlchemistHero", "Intro26", false, GetMission().GetEnemyLevel(), 1));

        m_waveRefugees[3].Add(CreateSpawner("RefugeeMaleWeak", "Intro45", false, GetMission().GetEnemyLevel(), 2));
        m_waveRefugees[3].Add(CreateSpawner("RefugeeMaleWeak", "Intro29", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[3].Add(CreateSpawner("ArchersWithLeader3", "Intro46", false, GetMission().GetEnemyLevel(), 2));
        m_waveUnits[3].Add(CreateSpawner("SwordsmenWithLeader3", "Intro30", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[3].Add(CreateSpawner("SwordsmenWithLeader3", "Intro31", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[3].Add(CreateSpawner("LuciusIntro", "Intro32b", false, GetMission().GetEnemyLevel(), 2));
        m_waveUnits[3].Add(CreateSpawner("SwordsmenWithLeader3", "Intro32a", false, GetMission().GetEnemyLevel(), 1));

        m_waveUnits[4].Add(CreateSpawner("SwordsmenWithLeader3", "Intro22b", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[4].Add(CreateSpawner("RefugeeMaleWeak", "Intro19", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[4].Add(CreateSpawner("DarkKnightGroup", "Intro47a", false, GetMission().GetEnemyLevel(), 3));

        //last wave
        m_waveUnits[5].Add(CreateSpawner("HeavySwordsmenWithLeader3", "Intro21", false, GetMission().GetEnemyLevel(), 1));
        m_waveUnits[5].Add(CreateSpawner("HeavySwordsmenWithLeader3", "Intro23", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[5].Add(CreateSpawner("RefugeeFemaleWeak", "Intro20", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[5].Add(CreateSpawner("RefugeeMaleWeak", "Intro49", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[5].Add(CreateSpawner("RefugeeMaleWeak", "Intro50", false, GetMission().GetEnemyLevel(), 1));
        m_waveRefugees[5].Add(CreateSpawner("RefugeeFemaleWeak", "Intro52", false, GetMission().GetEnemyLevel(), 1));

        // Every spawner of every wave starts Idle, so its units stand still until EnableCutScene
        // pops that state once the camera comes within range.
        for (int w = 0; w < m_waveUnits.Length; w++)
        {
            for (int i = 0; i < m_waveUnits[w].Count; i++)
            {
                SetSpawnIntialState(m_waveUnits[w][i], CombatState.Idle);
            }

        }

        for (int w = 0; w < m_waveRefugees.Length; w++)
        {
            for (int i = 0; i < m_waveRefugees[w].Count; i++)
            {
                SetSpawnIntialState(m_waveRefugees[w][i], CombatState.Idle);
            }

        }

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_SHERIFF1"), "SheriffBlackthorne"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_SHERIFF2"), "SheriffBlackthorne"));

        // The flag is set right after the pan starts so Update keeps waking units along the pan;
        // the direct call covers units already in range this frame.
        CombatController.GetInstance().PanCameraToStartPage(30f);
        m_enableCutScene = true;
        EnableCutScene();

        // Releases the Idle state pushed on both heroes at the start of this coroutine.
        robin.Pop();
        brunel.Pop();

        m_combatController.SetNextStage(BattleStage.STAGEINTRO);
    }

    //a version of disable wave that waits
    IEnumerator DisableWave(int idx)
    {
        // Removes one wave's units, then its refugees, yielding to end of frame after each entity
        // so deletions spread over frames; each spawner's GameObject is destroyed only after all
        // of its entities are registered for delete.
        for (int i = 0; i < m_waveUnits[idx].Count; i++)
        {
            SpawnObject spObj = GetSpawner(m_waveUnits[idx][i]);

            var enemies = spObj.GetAllEntities();
            for (int e = 0; e < enemies.Count; ++e)
            {
                var entity = enemies[e];
                CombatController.GetInstance().DisableForCombat(entity);
                CombatController.GetInstance().RegisterForDelete(entity);
                yield return new WaitForEndOfFrame();
            }
            DestroyObject(spObj.gameObject);
        }

        for (int i = 0; i < m_waveRefugees[idx].Count; i++)
        {
            SpawnObject spObj = GetSpawner(m_waveRefugees[idx][i]);

            // Destroy existing refugees
            var refugess = spObj.GetAllEntities();
            for (int r = 0; r < refugess.Count; ++r)
            {
                var entity = refugess[r];
                CombatController.GetInstance().DisableForCombat(entity);
                CombatController.GetInstance().RegisterForDelete(entity);
                yield return new WaitForEndOfFrame();
            }
            DestroyObject(spObj.gameObject);
        }
        yield return null;
    }

    void EnableCutScene()
    {
        // A unit wakes when its local z is at least cameraPosition - 896: with the camera at z
        // 1000, a unit at z 200 wakes and one at z 50 waits. The HasEnabledForCutscene and
        // HasStateChangedForCutscene flags make each unit act once, since this runs every frame
        // from Update.
        float cameraPosition = m_combatController.CombatCamera.transform.localPosition.z;
        for (int w = 0; w < 6; w++)
        {
            for (int i = 0; i < m_waveUnits[w].Count; i++)
            {
                var enemies = this.GetSpawner(m_waveUnits[w][i]).GetAllEntities();
                for (int e = 0; e < enemies.Count; ++e)
                {
                    if (((cameraPosition - 896f) <= enemies[e].transform.localPosition.z) && !enemies[e].HasEnabledForCutscene)
                    {
                        enemies[e].HasEnabledForCutscene = true;
                        enemies[e].ActivateSight(true);
                        enemies[e].Pop();
                    }
                }
            }

            for (int i = 0; i < m_waveRefugees[w].Count; i++)
            {
                var refugees = this.GetSpawner(m_waveRefugees[w][i]).GetAllEntities();
                for (int r = 0; r < refugees.Count; ++r)
                {
                    if (((cameraPosition - 896f) <= refugees[r].transform.localPosition.z) && !refugees[r].HasStateChangedForCutscene)
                    {
                        refugees[r].HasStateChangedForCutscene = true;
                        refugees[r].PushOnDefaultOrSwapState(CombatState.Fleeing);
                    }
                }
            }
        }
    }

    void DisableCutScene()
    {
        // Same removal as DisableWave, but for all six waves within one frame, with no yields
        // between entities.
        for (var w = 0; w < 6; ++w)
        {
            for (int i = 0; i < m_waveUnits[w].Count; i++)
            {
                SpawnObject spObj = GetSpawner(m_waveUnits[w][i]);

                var enemies = spObj.GetAllEntities();
                for (int e = 0; e < enemies.Count; ++e)
                {
                    var entity = enemies[e];
                    CombatController.GetInstance().DisableForCombat(entity);
                    CombatController.GetInstance().RegisterForDelete(entity);
                }
                DestroyObject(spObj.gameObject);
            }

            for (int i = 0; i < m_waveRefugees[w].Count; i++)
            {
                SpawnObject spObj = GetSpawner(m_waveRefugees[w][i]);

                // Destroy existing refugees
                var refugess = spObj.GetAllEntities();
                for (int r = 0; r < refugess.Count; ++r)
                {
                    var entity = refugess[r];
                    CombatController.GetInstance().DisableForCombat(entity);
                    CombatController.GetInstance().RegisterForDelete(entity);
                }
                DestroyObject(spObj.gameObject);
            }
        }
    }

    void EnableWave(int idx)
    {

        // Every enemy pops its Idle state, but only even-indexed refugees (0, 2, 4) are switched
        // to Fleeing; with three refugees in a spawner, the second is left as it was.
        for (int i = 0; i < m_waveUnits[idx].Count; i++)
        {
            var enemies = this.GetSpawner(m_waveUnits[idx][i]).GetAllEntities();
            for (int e = 0; e < enemies.Count; ++e)
            {
                if ((e & 0x1) == 0)
                {
                    // Show details header for 1st, 3rd, 5th, etc soldiers
                    enemies[e].ActivateSight(true);
                    enemies[e].Pop();
                }
                else
                {
                    enemies[e].Pop();
                }
            }
        }

        for (int i = 0; i < m_waveRefugees[idx].Count; i++)
        {
            var refugees = this.GetSpawner(m_waveRefugees[idx][i]).GetAllEntities();
            for (int r = 0; r < refugees.Count; ++r)
            {
                if ((r & 0x1) == 0)
                {
                    refugees[r].PushOnDefaultOrSwapState(CombatState.Fleeing);
                }
            }
        }
    }

    protected override void OnMissionIntro()
    {
        // Clearing the flag first stops Update from re-waking units while DisableCutScene removes
        // them.
        m_enableCutScene = false;
        DisableCutScene();
        m_combatController.MakeEnemiesDissapear();
        // Brunel joins player group 0 so he can be controlled as a hero during the guided fight;
        // as behind every squad member, a character stands behind him for the XP the squad shares.
        brunel.TreeCharacter = CreateCharacter("BrunelCombat", brunel.CurrentData.Level);
        m_combatController.GetPlayerGroup(0).Add(brunel);
        // The first tutorial pair is weakened later in IntroPart2, and m_LastTwo1 also carries the
        // tap-to-attack marker.
        m_LastTwo1 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanSuperEasy",
            PathName = "Intro54"
        });
        m_LastTwo1.IsRunning = true;

        m_LastTwo2 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanSuperEasy",
            PathName = "Intro53"
        });
        m_LastTwo2.IsRunning = false;

        // Arms the countdown in Update that deploys the second pair.
        m_timerStarted = true;

        /*delaying Intro Part2 due to CombatState.OnEnter being called in the same frame
         * cancelling out the ResetBonus and AddSlowDown methods
         */
        Invoke("IntroStartPart2", 0.5f);
    }

    protected void Update()
    {
        if (m_enableCutScene)
            EnableCutScene();

        // Requiring Ticks != 0 ends the countdown for good once it is clamped to zero, so the
        // second pair is deployed only once. With 3.6 s left and dt of 0.02 s, the countdown
        // reaches zero after 180 frames.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            float dt = MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(dt));

            if (m_timeLeft.TotalSeconds <= 0)
            {
                m_timeLeft = TimeSpan.Zero;

                m_LastTwo3 = DeployEnemy(new EnemyConfig
                {
                    CharID = "EnemySwordsmanSuperEasy",
                    PathName = "Intro55"
                });
                m_LastTwo3.IsRunning = true;
                m_LastTwo4 = DeployEnemy(new EnemyConfig
                {
                    CharID = "EnemySwordsmanSuperEasy",
                    PathName = "Intro56"
                });
                m_LastTwo4.IsRunning = false;

                // The second pair gets the same Health -10 and Movement -0.25 that the first pair
                // receives in IntroPart2.
                m_LastTwo3.CurrentData.AddStatBonus(StatType.Health, -10);
                m_LastTwo4.CurrentData.AddStatBonus(StatType.Health, -10);
                m_LastTwo3.CurrentData.AddStatBonus(StatType.Movement, -0.25f);
                m_LastTwo4.CurrentData.AddStatBonus(StatType.Movement, -0.25f);

                SetAllPlayerGroupsVisible(true);
            }
        }
    }

    protected void IntroStartPart2()
    {
        StartCoroutine(IntroPart2());
    }

    protected IEnumerator IntroPart2()
    {
        LittleRaidersAnalytics.Instance.LR_FTUserFunnel(FTUserFunnelStepID.CombatIntroCameraPanFinished);
        // The game stays paused while both dialogue lines play; input, hero selection and the
        // attacking stage are then enabled in that order.
        Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive = true;

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_BRUNEL1"), "Brunel"));

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_ROBIN1"), "Robin"));

        Pause(false);

        m_combatController.CombatCamera.AllowManualcontrol(false);
        SetAllPlayerGroupsVisible(true);

        // Kept in m_Marker so that OnGroupDestroyed can destroy it when m_LastTwo1 dies.
        m_Marker = AddMarker(m_LastTwo1, StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_ATTACK"), Vector3.zero, ObjectiveType.None, false);

        m_LastTwo1.CurrentData.AddStatBonus(StatType.Health, -10);
        m_LastTwo2.CurrentData.AddStatBonus(StatType.Health, -10);
        m_LastTwo1.CurrentData.AddStatBonus(StatType.Movement, -0.25f);
        m_LastTwo2.CurrentData.AddStatBonus(StatType.Movement, -0.25f);
        m_combatController.InputEnabled = true;

        m_combatController.SelectFirstHero();
        m_combatController.SetNextStage(BattleStage.ATTACKING);

        // Handlers are attached only at this point. OnEnemyGroupDeployed and
        // OnCharacterTargetsEnemy each detach themselves after their first call, and IntroPart3
        // and IntroEnd detach the rest.
        CombatController.OnEnemyGroupDeployed += OnEnemyGroupDeployed;
        CombatController.GetInstance().OnCharacterTargetsEnemy += OnCharacterTargetsEnemy;
        CombatController.OnEntityDestroyed += OnEntityDestroyed;
    }

    void OnEnemyGroupDeployed(int groupIndex, CombatGroup combatGroup)
    {
        // Takes the first member of the first group deployed after IntroPart2 and schedules its
        // kill marker 5 seconds later, unless the player targets an enemy first.
        if (m_wantHighlight)
        {
            foreach (CombatEntity e in combatGroup.GetMembers())
            {
                m_highlightEntity = e;
                break;
            }
            Invoke("HighlightEnemy", 5);
        }
        CombatController.OnEnemyGroupDeployed -= OnEnemyGroupDeployed;
    }

    void OnCharacterTargetsEnemy(CombatEntity enemy)
    {
        // Targeting any enemy cancels a pending highlight and removes a marker already shown; the
        // handler then detaches, so this happens only once.
        CancelInvoke("HighlightEnemy");
        if (m_enemyMarker != null)
        {
            Destroy(m_enemyMarker);
            m_enemyMarker = null;
        }
        CombatController.GetInstance().OnCharacterTargetsEnemy -= OnCharacterTargetsEnemy;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // When the highlighted entity is destroyed, its marker is removed and the reference
        // cleared, so a pending HighlightEnemy shows nothing.
        if (m_highlightEntity == entity)
        {
            if (m_enemyMarker != null)
            {
                Destroy(m_enemyMarker);
                m_enemyMarker = null;
            }
        }
        if (m_highlightEntity == entity)
        {
            m_highlightEntity = null;
        }
    }

    void HighlightEnemy()
    {
        // Both checks are needed because this runs 5 seconds after being scheduled: IntroPart3 may
        // have turned highlighting off, or the entity may have been destroyed.
        if (m_wantHighlight && m_highlightEntity != null)
        {
            m_enemyMarker = ShowKillMarker(m_highlightEntity.gameObject);
        }
    }

    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
        
        // Each swordsman counts only when it is the last dead entity reported for its group.
        if (lastDeadEntity == m_LastTwo1)
        {
            m_LastTwo1Dead = true;

            Destroy(m_Marker);
            m_Marker = null;
        }
        if (lastDeadEntity == m_LastTwo2)
        {
            m_LastTwo2Dead = true;
        }
        if (lastDeadEntity == m_LastTwo3)
        {
            m_LastTwo3Dead = true;
        }
        if (lastDeadEntity == m_LastTwo4)
        {
            m_LastTwo4Dead = true;
        }

        // Part three waits for all four, including the second pair deployed by the timer.
        if (m_triggered3 == false && m_LastTwo1Dead && m_LastTwo2Dead && m_LastTwo3Dead && m_LastTwo4Dead)
        {
            SetAllPlayerGroupsVisible(false);
            m_triggered3 = true;

            Invoke("StartIntroPart3", 1f);
        }
    }

    protected void StartIntroPart3()
    {
        StartCoroutine(IntroPart3());
    }

    private bool m_wantHighlight = true;

    private CombatEntity m_highlightEntity;
    private GameObject m_enemyMarker;

    protected IEnumerator IntroPart3()
    {
        Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        // Input stays off while the dialogue plays under pause; the closing groups then advance
        // without player control.
        m_combatController.InputEnabled = false;

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_BRUNEL2"), "Brunel"));

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_INTRO_DIALOGUE_ROBIN2"), "Robin"));

        Pause(false);

        // The closing groups use the same four paths as the tutorial swordsmen, Intro53 to
        // Intro56.
        CreateSpawner("SwordsmenWithLeader3", "Intro53", false, GetMission().GetEnemyLevel(), 2, 0f, 2, 2f);
        CreateSpawner("SwordsmenWithLeader3", "Intro54", false, GetMission().GetEnemyLevel(), 2, 0f, 2, 2f);
        CreateSpawner("HeavySwordsmenBasic4", "Intro55", false, GetMission().GetEnemyLevel(), 2, 1f, 2, 2f);
        CreateSpawner("DarkKnightGroup", "Intro56", false, GetMission().GetEnemyLevel(), 1, 1f, 1, 2f);

        m_combatController.ForceAllPlayerCharactersToRetreatToPath("Intro57");

        // Highlighting is switched off and its handlers detached, so no kill marker appears during
        // the retreat.
        m_highlightEntity = null;
        CancelInvoke("HighlightEnemy");
        m_wantHighlight = false;
        CombatController.GetInstance().OnCharacterTargetsEnemy -= OnCharacterTargetsEnemy;
        CombatController.OnEntityDestroyed -= OnEntityDestroyed;

        // FadeMusic runs alongside; IntroEnd follows 8 seconds later and stops the music outright.
        StartCoroutine("FadeMusic");
        Invoke("IntroEnd", 8.0f);
    }

    protected void IntroEnd()
    {
        IntroEnd(false);
    }

    protected override void IntroEnd(bool skipIntro)
    {
        // brunel is only assigned in IntroPart1, which is why it gets a null check here and the
        // army's hero does not.
        MonoSingleton<App>.Instance.ArmyManager.Army.GetHero(0).CharacterData.ResetBonus();
        if (brunel != null)
            brunel.CurrentData.ResetBonus();

        // Detaching a handler that is not attached leaves the event unchanged, so this works
        // whether or not IntroPart2 ran.
        CombatController.OnEnemyGroupDeployed -= OnEnemyGroupDeployed;
        CombatController.GetInstance().OnCharacterTargetsEnemy -= OnCharacterTargetsEnemy;
        CombatController.OnEntityDestroyed -= OnEntityDestroyed;
        m_enemyMarker = null;
        MonoSingleton<SFXPlayer>.Instance.StopMusic();
        m_combatController.EndIntro(skipIntro);
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // Starts IntroPart3 directly, without the pause-free delay and m_triggered3 guard used by
        // the other OnGroupDestroyed overload.
        if (spawnerID == m_mustKillMeGroup)
        {
            StartCoroutine(IntroPart3());
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Reaching the collider named Bottom ends the Movement bonuses of Brunel and the army's
        // hero 0.
        if (collider == "Bottom")
        {
            brunel.CurrentData.ResetStatBonus(StatType.Movement);
            MonoSingleton<App>.Instance.ArmyManager.Army.GetHero(0).CharacterData.ResetStatBonus(StatType.Movement);
        }
    }

	/// <summary>
	/// Dividing Time.deltaTime by Time.timeScale recovers real seconds, so each phase is timed
	/// regardless of the scale being changed. With duration 4 and multiplier 2, the scale rises
	/// from 1 to 2 over the first second, holds for one more because Mathf.Lerp clamps t at 1,
	/// falls back over the third second and holds at 1 for the fourth.
	/// </summary>
	IEnumerator AccelerateTime(float delay, float duration, float timeMultiplier)
	{
	    float playTime = 0.0f;

        //delay until the battle audio starts so we can sync the time multiplier with it
		do{
            playTime += Time.deltaTime/Time.timeScale;
			yield return null;	
		}while(playTime < delay);
		
		playTime = 0.0f;

        // Increase the time
		do{
			Time.timeScale = Mathf.Lerp( 1.0f, timeMultiplier, playTime / (duration * 0.25f));
			playTime += Time.deltaTime/Time.timeScale;
			yield return null;	
		}while(playTime < duration * 0.5f);

        playTime = 0.0f;

        // Decrease the time
		do{
			Time.timeScale = Mathf.Lerp( timeMultiplier, 1.0f, playTime / (duration * 0.25f));
			playTime += Time.deltaTime/Time.timeScale;
			yield return null;	
		}while(playTime < duration * 0.5f);

		Time.timeScale = 1.0f;	 
		yield return null;
	}
}
