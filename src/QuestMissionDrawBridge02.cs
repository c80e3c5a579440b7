/*
 * Runs a destroy-the-tower page. Setup deploys a marked alchemist tower, guard spawners and a
 * chicken cage auto-spawner, and after deployment the tower fires at the points on _QFirePoints.
 * Destroying the tower completes the mission. The first player unit to cross the Upper collider
 * switches the tower to attacking the living hero.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDrawBridge02 : EmptyMission
{
    private CombatEntity m_catapult;
    /// <summary>
    /// Stays false until a player unit first reaches the Upper collider, so the tower is retargeted
    /// only once.
    /// </summary>
    private bool towerAttackPlayer;

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWER"));
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWER");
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

        m_catapult = DeployEnemy(new EnemyConfig
        {
            CharID = "AlchemistTowerHard",
            PathName = "_QCatapult"
        });
        // Marks the tower as the objective with no position offset.
        AddMarker(m_catapult, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Tower);
        m_catapult.AllowSeeThroughObstacles(true);

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "DarkSoldierWithSwordsmen2",
            PathName = "Sentry11",
            EnemyNumber = 3
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AttackDogsWithHeavy2",
            PathName = "Patrol4",
            EnemyNumber = 6,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BanditArchers2",
            PathName = "Sentry9",
            EnemyNumber = 2,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            PathName = "Sentry12",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            PathName = "Sentry13",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BanditSwordsmen2",
            PathName = "Bush3",
            PathReversed = false,
            EnemyNumber = 3,
            InitialDelay = 0f,
            SpawnDelay = 40f,
            TotalGroupsToSpawn = 0,
            Alliance = CombatAlliance.Enemy
        });

        CreateAutoObjectSpawner("BombChickenCage", "BombChickens", "_QChickenCage", 12.5f);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();

        CombatPath path = m_currentPage.GetPathByName("_QFirePoints");
        // Firing starts after deployment rather than in setup and uses the nodes of _QFirePoints
        // as its points.
        m_catapult.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(path));
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (entity == m_catapult)
        {
            // The check is by reference, so only the tower's destruction ends the page and every
            // other destroyed entity passes through.
            TriggerMissionComplete();
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Make the tower attack the player once they have come near it.
        if (entity.IsPlayerControllable && collider == "Upper" && towerAttackPlayer == false && m_catapult != null)
        {
            towerAttackPlayer = true;
            // Targets whichever hero is alive at this moment, then pushes the Attacking state.
            m_catapult.ChangeTarget(GetAliveHero(), true);
            m_catapult.Push(CombatState.Attacking);

        }
    }
}
