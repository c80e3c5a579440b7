/*
 * A reach-the-waypoint mission completed when one entity enters the "Top" collider. OnMissionSetup
 * creates three passive villager spawners, keeps their handles in VillagerSpawners, and adds
 * defenders, towers and an optional health box before setting m_makeVillagersFlee. On the next
 * Update, every villager those spawners have produced so far is sent running along
 * "_QuestVillagerTarget", and the flag is cleared. The first time a player-controllable entity
 * enters the "Middle" collider, OnEntityEntered adds two more enemy spawners.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMissionDawnGate04 : ReachWaypointMission
{
    // For villagers and enemies    
    bool m_makeVillagersFlee = false;
    /// <summary>
    /// This holds the handle of the road spawner, with -1 meaning it has not been created. It is
    /// the one-shot guard in OnEntityEntered.
    /// </summary>
    int m_enemyRoad = -1;

    /// <summary>
    /// These handles are kept so that Update can fetch each spawner's villagers through
    /// GetAllEntitiesFromSpawner.
    /// </summary>
    List<int> VillagerSpawners = new List<int>();
       
    public QuestMissionDawnGate04()
    {
        
    }

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }
    
    protected override float DelayMissionCompleteTime()
    {
        return 0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Villager Groups
        VillagerSpawners.Add(CreateSpawner(new SpawnConfig(){EnemyGroupName = "VillagerMale", PathName = "Road3", EnemyNumber = 1, SpawnDelay = 10.0f, Behaviour = CombatBehaviour.Passive, TotalGroupsToSpawn = 8}));
        VillagerSpawners.Add(CreateSpawner(new SpawnConfig(){EnemyGroupName = "VillagerFemale", PathName = "Bush1", EnemyNumber = 1, SpawnDelay = 8.0f, Behaviour = CombatBehaviour.Passive, TotalGroupsToSpawn = 6}));
        VillagerSpawners.Add(CreateSpawner(new SpawnConfig(){EnemyGroupName = "VillagerMale", PathName = "Bush2", PathReversed = true, EnemyNumber = 1, SpawnDelay = 12.0f, Behaviour = CombatBehaviour.Passive, TotalGroupsToSpawn = 8}));        

        // Defenders
        // corners
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry13", EnemyNumber = 2});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry1", EnemyNumber = 3});

        // Inside the build structure
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic2", PathName = "Sentry11", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry8", EnemyNumber = 4});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic3", PathName = "Sentry6", EnemyNumber = 2});

        // Objects
        EnemyConfig config = new EnemyConfig();
        config.CharID = "ArcheryTowerMedium";
        config.PathName = "ObjectLarge2";
        DeployEnemy(config);        

        config = new EnemyConfig();
        config.CharID = "ArcheryTowerMedium";
        config.PathName = "ObjectLarge4";
        DeployEnemy(config);

        // The health box is deployed only when TurkInMission returns false.
        if(!TurkInMission())
        {
                    // Health Box
                    config = new EnemyConfig();
                    config.CharID = "HealthBox";
                    config.PathName = "ObjectSmall1";
                    DeployEnemy(config);
        }

        // Setting the flag at the end of setup defers the flee logic to Update, after all spawners
        // exist.
        m_makeVillagersFlee = true;

    }

    protected virtual void Update()
    {
        if(m_makeVillagersFlee)
        {            
            // This runs once, on the first Update after setup. It affects only the entities
            // GetAllEntitiesFromSpawner returns on that frame.
            foreach(int spawnerRef in VillagerSpawners)
            {
                List<CombatEntity> villagers = GetAllEntitiesFromSpawner(spawnerRef);
                foreach(CombatEntity villager in villagers)
                {
                    // Each villager gets a 0.25 Movement bonus and the fleeing animation, follows
                    // "_QuestVillagerTarget", runs, and cannot be tapped.
                    villager.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
                    villager.ForceFleeingAni = true;
                    villager.GoAndFollowPath(Page.GetPathByName("_QuestVillagerTarget"), false, true);
                    villager.IsRunning = true;
                    villager.TapDisabled = true;
                }
            }            
            m_makeVillagersFlee = false;
        }        
    }    

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);   
        // The m_enemyRoad check makes this fire once. Only the Road1 handle is stored, so the
        // Bush3v spawner that is created alongside it is not tracked.
        if(entity.IsPlayerControllable && collider == "Middle" && m_enemyRoad == -1)
        {
            m_enemyRoad = CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenWithHeavy2", PathName = "Road1", EnemyNumber = 3, InitialDelay = 3.0f});
            CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Bush3v", EnemyNumber = 2});
            
        }
    }
}
