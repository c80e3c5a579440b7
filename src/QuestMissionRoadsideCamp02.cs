/*
 * Sets up a destroy-objects mission around a wooden chest, guarded by swordsmen and archer
 * sentries and patrols. It also places two health boxes, a campfire obstacle and three tents on
 * paths ObjectLarge5 to ObjectLarge7. Each tent is stored with its path index in two parallel
 * lists. When a tent's group is destroyed, OnGroupDestroyed can therefore, on a coin flip, spawn a
 * swordsman on that tent's path. The first entity to enter Middle also starts a deer spawner, just
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMissionRoadsideCamp02 : DestroyObjectsMission
{
    /// <summary>
    /// Holds -1 until the deer spawner is created, which makes the Middle trigger a one-time spawn.
    /// </summary>
    private int m_Group1ID = -1;

    /// <summary>
    /// Parallel to occipiedTentPathsIndices: position n in each list belongs to the same tent.
    /// </summary>
    private List<CombatEntity> occipiedTent = new List<CombatEntity>();

    private List<int> occipiedTentPathsIndices = new List<int>();

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
    }

    /// <summary>
    /// Completion is held two seconds after the last objective is met.
    /// </summary>
    protected override float DelayMissionCompleteTime()
    {
        //Make sure the camp doesn't finish immediately after the last patrol is
        //killed.
        return 2.0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateSpawner("SwordsmenBasic1", "Sentry1", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("SwordsmenBasic1", "Sentry3", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("SwordsmenBasic1", "Sentry4", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("ArchersBasic1", "Sentry5", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic1", "Patrol3", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("SwordsmenBasic1", "Patrol4", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("SwordsmenBasic1", "Patrol5", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);

        CreateChest("WoodChest", "ObjectSmall1");

        DeployEnemy("HealthBox", "ObjectSmall2", false, GetMission().GetEnemyLevel());
        DeployEnemy("HealthBox", "ObjectSmall6", false, GetMission().GetEnemyLevel());

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // i runs 5, 6 and 7, which gives the paths ObjectLarge5 to ObjectLarge7 and three tents.
        for (int i = 5; i < 8; i++)
        {
            CombatEntity entity = DeployEnemy("Tent", "ObjectLarge" + i, false, GetMission().GetEnemyLevel());
            occipiedTent.Add(entity);
            occipiedTentPathsIndices.Add(i);
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Any entity entering Middle counts here, not only player allies.
        if (collider == "Middle" && m_Group1ID == -1)
        {
            m_Group1ID = CreateSpawner("Deer", ECombatPathType.Bush, (UnityEngine.Random.value > 0.5f), 1, 2, 40.0f, 0, 40.0f);
        }
    }

    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        // Random.value > 0.5 gives about even odds, so roughly half the destroyed tents spawn a
        // defender.
        if (occipiedTent.Contains(lastDeadEntity) && UnityEngine.Random.value > 0.5f)
        {
            // Example: if the destroyed entity is the second tent, index is 1 and
            // occipiedTentPathsIndices[1] is 6, so the swordsman spawns on ObjectLarge6.
            int index = occipiedTent.FindIndex(x => x == lastDeadEntity);

            CreateSpawner("SwordsmenBasic1", "ObjectLarge" + occipiedTentPathsIndices[index], false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        }
    }
}
