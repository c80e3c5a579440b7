/*
 * Runs a rescue mission driven by entity deaths rather than a kill count. Setup places a marked
 * cell, three archery towers, guard groups and capped animal spawners, and OnEntityDestroyed
 * reacts first to the cell and then to the bear. Destroying the cell deploys a dark bear on the
 * cell's path; killing the bear spawns a refugee at the mission's enemy level, hides the HUD and
 * schedules mission completion five seconds later. OnMissionSuccess then hands the stored refugee
 * character to the rewards manager.
 */
using UnityEngine;

public class DynamicMissionBearRescue : KillEnemiesMission
{
    private CombatEntity m_Cage;
    private CombatEntity m_Bear;
    private int m_hostageLevel;
    private Character m_refugeeCharacter;
    
    /// <summary>
    /// Returns 0; this mission completes through TriggerMissionComplete, which is invoked after the
    /// bear dies.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 0;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"),
            StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME"));
    }
    
    /// <summary>
    /// The progress text follows the cell: destroy the cell while it is alive, then kill the dark
    /// bears. It needs m_Cage to have been set by OnMissionSetup.
    /// </summary>
    protected override string GetAreaProgress()
    {
        string currentProgress = string.Empty;
        
        if (m_Cage.IsAlive)
        {
            currentProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
        }
        else
        {
            currentProgress = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_DARKBEARS"));
        }

        return currentProgress;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Stored at setup so the refugee later spawns at the mission's enemy level.
        m_hostageLevel = GetHostageLevel();
        
        
        m_Cage = this.DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleCell",
            PathName = "ObjectLarge1"
        });
        this.AddMarker(m_Cage, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Cell, true);
        
        this.DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerHard",
            PathName = "ObjectLarge3"
        });
        this.DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerHard",
            PathName = "ObjectLarge4"
        });
        this.DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerHard",
            PathName = "ObjectLarge5"
        });
        
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathName = "Patrol1",
            EnemyNumber = 3
        });
        
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry5",
            EnemyNumber = 4
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry9",
            EnemyNumber = 2
        });
        
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Sentry10",
            EnemyNumber = 2
        });
        
        
        
        // Each animal spawner here is capped at three groups.
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 3,
            EnemyLevel = 1
        });
        
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 3
        });
    }
    
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity == m_Cage)
        {
            // The bear is deployed on ObjectLarge1, where the cell stood.
            m_Bear = this.DeployEnemy(new EnemyConfig
            {
                CharID = "AnimalDarkBear",
                PathName = "ObjectLarge1"
            });
        }
        
        if( entity == m_Bear )
        {
            // Keeps the refugee's character so OnMissionSuccess can queue it as the reward.
            CombatEntity refugee = this.SpawnRefugee(m_hostageLevel);
            m_refugeeCharacter = refugee.TreeCharacter;
            PlayerHUD.Instance.DisableHUD();
            // Invoke calls TriggerMissionComplete by name after 5 seconds.
            Invoke("TriggerMissionComplete",5f);
        }

    }

    public override void OnMissionSuccess()
    {
        // The reward is set before the base success handling runs.
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward( m_refugeeCharacter );
        base.OnMissionSuccess();
    }
    
    private int GetHostageLevel()
    {
        return GetMission().GetEnemyLevel();
    }
}
