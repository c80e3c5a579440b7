/*
 * Runs a kill-22-enemies page built around a metal gate and a caged bear. Setup deploys the gate
 * with its Graphics child lowered, guard spawners, a health box, the cage and five strengthened
 * bomb barrels. OnEntityDestroyed counts qualifying kills and drives a chain: breaking the cage
 * releases a dark bear and two reinforcement groups, and killing the bear starts the gate opening
 * and a Road2 wolf group that respawns each time it is wiped out. Update raises the gate graphic
 * each frame once opening starts and turns off its navmesh obstacle at the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDrawBridge03 : EmptyMission
{
    /// <summary>
    /// The kill goal feeds both the objective text and the progress line, e.g. 7/22.
    /// </summary>
    private int EnemiesToKill = 22;
    private int EnemiesKilled;
    private CombatEntity m_gate;
    private Material m_gateMaterial;
    private Transform m_gateGraphic;
    private bool openGate;

    private CombatEntity m_cage;
    private CombatEntity m_darkBear;

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), EnemiesToKill);
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", EnemiesKilled, EnemiesToKill);
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

    protected override List<string> GetSecondaryObjectiveCharList()
    {
        return null;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_gate = DeployEnemy(new EnemyConfig
        {
            CharID = "MetalGate",
            PathName = "_QGate"
        });
        // The gate is deployed as an entity but cannot be tapped; only the bear's death opens it.
        m_gate.TapDisabled = true;
        foreach (Transform tr in m_gate.gameObject.transform)
        {
            if (tr.name == "Graphics")
            {
                m_gateGraphic = tr.transform;
                // Sets the Graphics child 230 units below the gate's local y so Update can raise
                // it; Update expects a child named Graphics to be found here.
                m_gateGraphic.position = new Vector3(m_gate.transform.localPosition.x, m_gate.transform.localPosition.y-230f, m_gate.transform.localPosition.z);
                // The material is cached so that Update can reassign it every frame.
                m_gateMaterial = m_gateGraphic.renderer.material;
            }
        }
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BannermanDefenceWithSwordsmen2",
            PathName = "Sentry6",
            EnemyNumber = 1
        });

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BanditSwordsmen2",
            PathName = "Sentry1",
            EnemyNumber = 1,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            PathName = "Sentry2",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Sentry3",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "Sentry4",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "DarkSoldiers3",
            PathName = "Patrol4r",
            EnemyNumber = 1,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithHeavy2",
            PathName = "Sentry12",
            EnemyNumber = 2
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithHeavy2",
            PathName = "Sentry13",
            EnemyNumber = 3
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "ObjectSmall3",
        });

        m_cage = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleCell",
            PathName = "_QCage"
        });

        for (int i = 0; i < 5; i++)
        {
            // Uses paths _QBarrel00 through _QBarrel04, and each barrel gets a 2 damage stat
            // bonus.
            CombatEntity tEntity = DeployEnemy(new EnemyConfig
            {
                CharID = "BombBarrel",
                PathName = "_QBarrel0" + i,
            });
            tEntity.CurrentData.AddStatBonus(StatType.Damage, 2f);
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (entity.Alliance == CombatAlliance.Enemy || entity.Alliance == CombatAlliance.AggressiveAnimals)
        {
            // A kill counts only for enemies or aggressive animals spawned on the current page
            // that were killed by someone or fled; any other removal is ignored.
            if (entity.SpawnedCombatPageIndex == m_combatController.CurrentMissionPageIndex)
            {
                if (entity.KilledBy != null || entity.IsFleeing)
                {
                    EnemiesKilled++;
                }
            }
        }
        // Checked after every destroyed entity, so the page completes on the event that brings the
        // count to 22.
        if (EnemiesKilled >= EnemiesToKill)
        {
            TriggerMissionComplete();
        }

        // Needs both the reference match and the implicit bool on m_cage; m_cage is cleared
        // straight away so this branch cannot run again.
        if (entity == m_cage && m_cage)
        {
            m_cage = null;
            // The bear appears on the cage's own path and is set to always be visible.
            m_darkBear = DeployEnemy(new EnemyConfig
            {
                CharID = "AnimalDarkBear",
                PathName = entity.Path.name
            });
            m_darkBear.AlwaysVisible = true;

            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BanditSwordsmenWithLeader2",
                PathName = "Bush3",
                PathReversed = false,
                EnemyNumber = 2,
                InitialDelay = 0f,
                TotalGroupsToSpawn = 1,
                Alliance = CombatAlliance.Enemy
            });

            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BannermanDefenceWithSwordsmen2",
                PathName = "Road4",
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 5f,
                TotalGroupsToSpawn = 1
            });
        }

        // The bear's death starts the gate rising in Update and creates the first Road2 wolf
        // group, whose ID is stored for OnGroupDestroyed.
        if (entity == m_darkBear && m_darkBear)
        {
            openGate = true;
            m_roadEnemies = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "WolvesWithBanditHandler2",
                PathName = "Road2",
                EnemyNumber = 5,
                InitialDelay = 0f,
                TotalGroupsToSpawn = 1,
                Alliance = CombatAlliance.Enemy
            });
        }

        // When the active enemy count falls to 1 and the cage still exists, the cage takes twice
        // its current health as damage, e.g. 300 health takes 600.
        if (ActiveAllianceEnemy == 1 && m_cage)
        {
            m_cage.InflictDamage(m_cage.CurrentData.CurrentHealth * 2, m_cage, false);
        }

    }

    /// <summary>
    /// Stays -1 until the bear dies; after that it holds the ID of the latest Road2 wolf spawner.
    /// </summary>
    private int m_roadEnemies = -1;
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);

        // Each time the current wolf group is wiped out, another one is created with a 2 second
        // delay and its ID replaces the stored one, so the wolves keep coming back.
        if (spawnerID == m_roadEnemies)
        {
            m_roadEnemies = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "WolvesWithBanditHandler2",
                PathName = "Road2",
                EnemyNumber = 5,
                InitialDelay = 2f,
                TotalGroupsToSpawn = 1,
                Alliance = CombatAlliance.Enemy
            });
        }
    }

    protected virtual void Update()
    {
        // Reapplies the cached material every frame, whether or not the gate is opening.
        m_gateGraphic.renderer.material = m_gateMaterial;
        if (openGate)
        {
            float gateTopRest = 180f;
            float gateUpSpeed=60f;
            // The rise per frame is 60 units per second times the game timer's delta, e.g. a 0.05
            // second delta gives 3 units.
            float tDelta = gateUpSpeed * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
            if (m_gateGraphic.localPosition.y < gateTopRest){
                m_gateGraphic.transform.localPosition = new Vector3(m_gateGraphic.transform.localPosition.x,  m_gateGraphic.transform.localPosition.y + tDelta, m_gateGraphic.transform.localPosition.z);
                // Once y reaches 180 it is clamped there, and the gate's NavMeshObstacle stops
                // carving and is disabled so units can path through the opening.
                if (m_gateGraphic.localPosition.y >= gateTopRest)
                {
                    m_gateGraphic.transform.localPosition = new Vector3(m_gateGraphic.transform.localPosition.x, gateTopRest, m_gateGraphic.transform.localPosition.z);
                    m_gate.gameObject.GetComponent<NavMeshObstacle>().carving = false;
                    m_gate.gameObject.GetComponent<NavMeshObstacle>().enabled = false;
                }
            }
        }

    }
}
