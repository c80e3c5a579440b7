/*
 * Runs a mission to prime three bomb barrels while enemy groups patrol and reinforcements arrive
 * from bushes, then plays a scripted outro in which the barrels explode. Each barrel's progress is
 * the seconds it has been used, accumulated in m_timeUsed and shown as a percentage against a
 * 30-second total. The spawner ID fields share a protocol: OnGroupDestroyed sets a field to -10
 * when its group dies, and Update watches for -10 to spawn a replacement group once few enemies
 * remain. When all three barrels reach 100%, Update starts OutroCutscene once; the outro moves
 * everyone off and blows up the barrels in order before completing the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionDeepBurn : KillEnemiesMission
{
    private CombatEntity my_Barrel01;

    private CombatEntity my_Barrel02;

    private CombatEntity my_Barrel03;

    /// <summary>
    /// my_Check latches once the outro has started. my_Check2, my_Check3 and my_Check4 latch when
    /// barrels 1, 2 and 3 each reach 100%.
    /// </summary>
    private bool my_Check;

    private bool my_Check2;

    private bool my_Check3;

    private bool my_Check4;

    /// <summary>
    /// Map markers for the three barrels, removed as each barrel completes.
    /// </summary>
    private GameObject BarrelMarker01;

    private GameObject BarrelMarker02;

    private GameObject BarrelMarker03;

    /// <summary>
    /// Seconds each barrel has been used. It has exactly the three barrel keys added in setup, and
    /// OnEntityUsed and GetCompletionSinglePercentage index it directly.
    /// </summary>
    private Dictionary<CombatEntity, float> m_timeUsed = new Dictionary<CombatEntity, float>();

    /// <summary>
    /// IDs of spawners whose groups are still alive. OnGroupDestroyed removes entries from it, and
    /// the outro sends every listed group's members off the map.
    /// </summary>
    private List<int> m_soldiers = new List<int>();

    /// <summary>
    /// Added to the InitialDelay of each reinforcement spawner. It starts at 8 s, drops to 2 s
    /// after barrel 1 completes and is 3 s after barrel 2 completes, so the last barrel finished
    /// among those two decides it.
    /// </summary>
    private float my_Time = 8f;

    /// <summary>
    /// Seconds of use needed for a barrel to reach 100%.
    /// </summary>
    private float my_Totaltime = 30f;

    /// <summary>
    /// Spawner IDs. -1 means no spawner has been assigned, and -10 means the group was destroyed
    /// and Update should try to replace it.
    /// </summary>
    private int my_Soldier01 = -1;

    private int my_Soldier02 = -1;

    private int my_Soldier03 = -1;

    private int my_Soldier04 = -1;

    private int my_Soldier05 = -1;

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE");
    }

    /// <summary>
    /// The kill target is set very high; completion here comes from the outro coroutine calling
    /// TriggerMissionComplete.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE");
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // Lists each barrel's percentage on its own line until the outro starts, then shows
        // nothing.
        if (!my_Check)
        {
            return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE01") + " 1 - " + GetCompletionSinglePercentage(my_Barrel01) + "%\n" + StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE01") + " 2 - " + GetCompletionSinglePercentage(my_Barrel02) + "%\n" + StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE01") + " 3 - " + GetCompletionSinglePercentage(my_Barrel03) + "%";
        }
        return string.Empty;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        my_Barrel01 = DeployEnemy(new EnemyConfig
        {
            CharID = "UseBombBarrel",
            PathName = "_DM_DeepBurn_ObjectSmall1"
        });
        // The zero entry must exist before any use is reported, because OnEntityUsed adds to it
        // with +=.
        m_timeUsed.Add(my_Barrel01, 0f);
        // The marker is placed at the first node of the barrel's path, the same point the outro
        // later uses for the barrel's effects.
        BarrelMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE02") + " 1", m_currentPage.GetPathByName("_DM_DeepBurn_ObjectSmall1").GetNode(0).pos, ObjectiveType.UseObject, true);
        my_Barrel02 = DeployEnemy(new EnemyConfig
        {
            CharID = "UseBombBarrel",
            PathName = "_DM_DeepBurn_ObjectSmall2"
        });
        m_timeUsed.Add(my_Barrel02, 0f);
        BarrelMarker02 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE02") + " 2", m_currentPage.GetPathByName("_DM_DeepBurn_ObjectSmall2").GetNode(0).pos, ObjectiveType.UseObject, true);
        my_Barrel03 = DeployEnemy(new EnemyConfig
        {
            CharID = "UseBombBarrel",
            PathName = "_DM_DeepBurn_ObjectSmall3"
        });
        m_timeUsed.Add(my_Barrel03, 0f);
        BarrelMarker03 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEEP_BURN_OBJECTIVE02") + " 3", m_currentPage.GetPathByName("_DM_DeepBurn_ObjectSmall3").GetNode(0).pos, ObjectiveType.UseObject, true);
        // The three difficulty blocks use the same patrol paths and differ in how many enemies
        // each group has; only difficulty 3 adds a second archery tower and a fourth group on
        // Sentry2. Each spawner ID is recorded in m_soldiers so it can be tracked for respawning
        // and for the outro.
        if (GetMissionDifficulty() == 1)
        {
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
            my_Soldier01 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "HeavyWithArchers",
                IsRunning = true,
                PathName = "Patrol2",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier01);
            my_Soldier02 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                IsRunning = true,
                PathName = "Patrol1",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier02);
            my_Soldier03 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                IsRunning = true,
                PathName = "Sentry1",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier03);
        }
        if (GetMissionDifficulty() == 2)
        {
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
            my_Soldier01 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "HeavyWithArchers",
                IsRunning = true,
                PathName = "Patrol2",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier01);
            my_Soldier02 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                IsRunning = true,
                PathName = "Patrol1",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier02);
            my_Soldier03 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                IsRunning = true,
                PathName = "Sentry1",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier03);
        }
        if (GetMissionDifficulty() == 3)
        {
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());
            my_Soldier01 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "HeavyWithArchers",
                IsRunning = true,
                PathName = "Patrol2",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier01);
            my_Soldier02 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                IsRunning = true,
                PathName = "Patrol1",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier02);
            my_Soldier03 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                IsRunning = true,
                PathName = "Sentry1",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier03);
            my_Soldier04 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                IsRunning = true,
                PathName = "Sentry2",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier04);
        }
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
    }

    protected virtual void Update()
    {
        // Read once per frame and compared with the reinforcement thresholds below: fewer than 9
        // active enemies at difficulty 1, fewer than 8 at difficulties 2 and 3.
        int activeAllianceEnemy = ActiveAllianceEnemy;
        // Starts the outro only on the first frame that all three barrels are complete, because
        // my_Check is latched straight away.
        if (!my_Check && my_Check2 && my_Check3 && my_Check4)
        {
            my_Check = true;
            StartCoroutine(OutroCutscene());
        }
        // A -10 field means its group was destroyed. If the enemy count is too high, the field
        // stays -10 and the check repeats next frame until there is room. A new spawner ID
        // replaces the sentinel, so each destroyed group triggers at most one replacement.
        if (my_Soldier01 == -10)
        {
            // Called every frame while slot 1 is waiting at -10, whether or not the replacement
            // spawns.
            SetAllPlayerGroupsVisible(true);
            if (GetMissionDifficulty() == 1 && activeAllianceEnemy < 9)
            {
                my_Soldier01 = 1;
                // Example: at difficulty 1 with no barrel finished, InitialDelay is 8 + 11 = 19 s.
                // After barrel 1 completes it is 2 + 11 = 13 s.
                my_Soldier01 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 11f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier01);
            }
            if (GetMissionDifficulty() == 2 && activeAllianceEnemy < 8)
            {
                my_Soldier01 = 1;
                my_Soldier01 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 12f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier01);
            }
            if (GetMissionDifficulty() == 3 && activeAllianceEnemy < 8)
            {
                my_Soldier01 = 1;
                my_Soldier01 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 15f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier01);
            }
        }
        if (my_Soldier02 == -10)
        {
            if (GetMissionDifficulty() == 1 && activeAllianceEnemy < 9)
            {
                my_Soldier02 = 1;
                my_Soldier02 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush2",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 11f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier02);
            }
            if (GetMissionDifficulty() == 2 && activeAllianceEnemy < 8)
            {
                my_Soldier02 = 1;
                my_Soldier02 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush2",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 12f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier02);
            }
            if (GetMissionDifficulty() == 3 && activeAllianceEnemy < 8)
            {
                my_Soldier02 = 1;
                my_Soldier02 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush2",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 16f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier02);
            }
        }
        if (my_Soldier03 == -10)
        {
            if (GetMissionDifficulty() == 1 && activeAllianceEnemy < 9)
            {
                my_Soldier03 = 1;
                my_Soldier03 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 3,
                    InitialDelay = my_Time + 11f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier03);
            }
            if (GetMissionDifficulty() == 2 && activeAllianceEnemy < 8)
            {
                my_Soldier03 = 1;
                my_Soldier03 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 3,
                    InitialDelay = my_Time + 12f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier03);
            }
            if (GetMissionDifficulty() == 3 && activeAllianceEnemy < 8)
            {
                // Unlike the other difficulty-3 replacements, this one assigns the new spawner ID
                // straight away and spawns two swordsmen.
                my_Soldier03 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    IsRunning = true,
                    PathName = "_DM_DeepBurn_Bush1",
                    EnemyNumber = 2,
                    InitialDelay = my_Time + 15f,
                    TotalGroupsToSpawn = 1
                });
                m_soldiers.Add(my_Soldier03);
            }
        }
        // Slot 4 is handled last, so an early return is used here instead of a nested block.
        if (my_Soldier04 != -10)
        {
            return;
        }
        if (GetMissionDifficulty() == 1 && activeAllianceEnemy < 9)
        {
            my_Soldier04 = 1;
            my_Soldier04 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                IsRunning = true,
                PathName = "_DM_DeepBurn_Bush2",
                EnemyNumber = 2,
                InitialDelay = my_Time + 11f,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier04);
        }
        if (GetMissionDifficulty() == 2 && activeAllianceEnemy < 8)
        {
            my_Soldier04 = 1;
            my_Soldier04 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                IsRunning = true,
                PathName = "_DM_DeepBurn_Bush2",
                EnemyNumber = 2,
                InitialDelay = my_Time + 12f,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier04);
        }
        if (GetMissionDifficulty() == 3 && activeAllianceEnemy < 8)
        {
            my_Soldier04 = 1;
            my_Soldier04 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                IsRunning = true,
                PathName = "_DM_DeepBurn_Bush2",
                EnemyNumber = 1,
                InitialDelay = my_Time + 17f,
                TotalGroupsToSpawn = 1
            });
            m_soldiers.Add(my_Soldier04);
        }
    }

    /// <summary>
    /// Matches the destroyed spawner against each slot. The slot's ID is removed from m_soldiers
    /// and the slot is set to -10 so that Update can spawn a replacement.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
        if (spawnerID == my_Soldier01)
        {
            m_soldiers.Remove(my_Soldier01);
            my_Soldier01 = -10;
        }
        if (spawnerID == my_Soldier02)
        {
            m_soldiers.Remove(my_Soldier02);
            my_Soldier02 = -10;
        }
        if (spawnerID == my_Soldier03)
        {
            m_soldiers.Remove(my_Soldier03);
            my_Soldier03 = -10;
        }
        if (spawnerID == my_Soldier04)
        {
            m_soldiers.Remove(my_Soldier04);
            my_Soldier04 = -10;
        }
        if (spawnerID == my_Soldier05)
        {
            m_soldiers.Remove(my_Soldier05);
            my_Soldier05 = -10;
        }
    }

    /// <summary>
    /// The entity must be one of the three barrels keyed in m_timeUsed; indexing an absent key
    /// throws. Each barrel latches its completion flag once, the first time it reads 100%. At that
    /// point its marker is removed, and barrels 1 and 2 also change the reinforcement delay
    /// my_Time.
    /// </summary>
    public override void OnEntityUsed(CombatEntity entity, float seconds)
    {
        m_timeUsed[entity] += seconds;
        if (GetCompletionSinglePercentage(my_Barrel01) == 100 && !my_Check2)
        {
            my_Time = 2f;
            my_Check2 = true;
            if (BarrelMarker01 != null)
            {
                RemoveMarker(BarrelMarker01);
            }
        }
        if (GetCompletionSinglePercentage(my_Barrel02) == 100 && !my_Check3)
        {
            my_Time = 3f;
            my_Check3 = true;
            if (BarrelMarker02 != null)
            {
                RemoveMarker(BarrelMarker02);
            }
        }
        if (GetCompletionSinglePercentage(my_Barrel03) == 100 && !my_Check4)
        {
            my_Check4 = true;
            if (BarrelMarker03 != null)
            {
                RemoveMarker(BarrelMarker03);
            }
        }
    }

    /// <summary>
    /// The first part runs straight away when the coroutine starts. Living enemies from tracked
    /// spawners become passive and invisible, get a movement bonus and run along Road2. Allies
    /// become passive and run along Road1. The HUD is then disabled.
    /// </summary>
    private IEnumerator OutroCutscene()
    {
        foreach (int item in m_soldiers)
        {
            List<CombatEntity> allEntitiesFromSpawner = GetAllEntitiesFromSpawner(item);
            foreach (CombatEntity item2 in allEntitiesFromSpawner)
            {
                if (item2.IsAlive)
                {
                    item2.BecomePassive();
                    item2.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
                    item2.IsRunning = true;
                    item2.IsInvisible = true;
                    item2.GoAndFollowPath(Page.GetPathByName("_DM_DeepBurn_Road2"), false, true);
                }
            }
        }
        foreach (CombatEntity item3 in m_combatController.GetActiveEntities(CombatAlliance.Ally))
        {
            item3.BecomePassive();
            item3.IsRunning = true;
            item3.GoAndFollowPath(Page.GetPathByName("_DM_DeepBurn_Road1"), false, true);
        }
        PlayerHUD.Instance.DisableHUD();
        // Timeline: a 4.5 s wait, then 1.6 s of effects for barrel 1, 1 s, 1.6 s for barrel 2, 1
        // s, and 1.4 s for barrel 3. The final 2 s wait makes the mission complete about 13.1 s
        // after the outro starts.
        yield return new WaitForSeconds(4.5f);
        m_combatController.CreateEffect("sfx_part_FireSmall", my_Barrel01.Path.GetNode(0).pos, my_Barrel01.gameObject);
        yield return new WaitForSeconds(0.5f);
        m_combatController.CreateEffect("sfx_part_explode", my_Barrel01.Path.GetNode(0).pos, my_Barrel01.gameObject);
        yield return new WaitForSeconds(0.5f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_ObjectSmall1");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire1");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire2");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire3");
        // Each barrel is disabled and queued for deletion after its fires are spawned. Its
        // attached effects are also destroyed so they do not linger on the removed object.
        m_combatController.DisableForCombat(my_Barrel01);
        m_combatController.RegisterForDelete(my_Barrel01);
        m_combatController.DestroyEffectsAttachedTo(my_Barrel01.gameObject);
        yield return new WaitForSeconds(1f);
        m_combatController.CreateEffect("sfx_part_FireSmall", my_Barrel02.Path.GetNode(0).pos, my_Barrel02.gameObject);
        yield return new WaitForSeconds(0.5f);
        m_combatController.CreateEffect("sfx_part_explode", my_Barrel02.Path.GetNode(0).pos, my_Barrel02.gameObject);
        yield return new WaitForSeconds(0.5f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_ObjectSmall2");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire4");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire5");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire6");
        m_combatController.DisableForCombat(my_Barrel02);
        m_combatController.RegisterForDelete(my_Barrel02);
        m_combatController.DestroyEffectsAttachedTo(my_Barrel02.gameObject);
        yield return new WaitForSeconds(1f);
        m_combatController.CreateEffect("sfx_part_FireSmall", my_Barrel03.Path.GetNode(0).pos, my_Barrel03.gameObject);
        yield return new WaitForSeconds(0.5f);
        m_combatController.CreateEffect("sfx_part_explode", my_Barrel03.Path.GetNode(0).pos, my_Barrel03.gameObject);
        yield return new WaitForSeconds(0.5f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_ObjectSmall3");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire7");
        yield return new WaitForSeconds(0.2f);
        SpawnParticle("sfx_part_FireSmall", "_DM_DeepBurn_Fire8");
        m_combatController.DisableForCombat(my_Barrel03);
        m_combatController.RegisterForDelete(my_Barrel03);
        m_combatController.DestroyEffectsAttachedTo(my_Barrel03.gameObject);
        // Allies are returned to the play area and set back to walking before the mission
        // completes.
        foreach (CombatEntity item4 in m_combatController.GetActiveEntities(CombatAlliance.Ally))
        {
            item4.EnterPlayArea(true);
            item4.IsRunning = false;
        }
        yield return new WaitForSeconds(2f);
        TriggerMissionComplete();
    }

    /// <summary>
    /// Truncates seconds used over my_Totaltime to a percentage clamped to 0..100. Example: 12 s
    /// gives 12 / 30 = 0.4, which is 40, and 31 s gives 103, which is clamped to 100. The
    /// completion checks compare against exactly 100.
    /// </summary>
    protected int GetCompletionSinglePercentage(CombatEntity entity)
    {
        float fraction = 0f;
        float usedSeconds = 0f;
        usedSeconds += m_timeUsed[entity];
        fraction = usedSeconds / my_Totaltime;
        return Mathf.Clamp((int)(fraction * 100f), 0, 100);
    }

    /// <summary>
    /// Sums the time across all barrels against a single 30 s total. Example: three barrels at 10 s
    /// each give 30 / 30, which is 100%.
    /// </summary>
    protected int GetCompletionPercentage()
    {
        float fraction = 0f;
        float usedSeconds = 0f;
        foreach (KeyValuePair<CombatEntity, float> item in m_timeUsed)
        {
            usedSeconds += item.Value;
        }
        fraction = usedSeconds / my_Totaltime;
        return Mathf.Clamp((int)(fraction * 100f), 0, 100);
    }
}
