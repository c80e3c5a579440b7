/*
 * Builds a destroy-the-towers mission on top of the kill-enemies base. Setup places a campfire
 * navmesh obstacle, sentry swordsmen, archery towers, loot boxes and a patrol, adding towers, a
 * sentry and a health box as the difficulty rises, then creates two passive-animal spawners with
 * random timing. The progress and objective texts report the base's killed and to-kill counts,
 * with kills limited by the mask from GetEnemiesTypeAllowedToKillMask.
 */
using UnityEngine;

public class DynamicMissionTowerAttack : KillEnemiesMission 
{
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// Medium difficulty asks for 3 kills of the allowed type.
		return 3;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 16;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_DYNAMIC_MISSION_OBJECTIVE_DESTROY_TOWER"), this.NumberOfEnemiesToKill);
    }

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER") + ": " + string.Format("{0}/{1}", this.NumberOfEnemiesKilled, this.NumberOfEnemiesToKill);
	}

	protected override void OnMissionSetup()
    {
        // Difficulty is cached before base setup runs and drives all the conditional placements
        // below.
        Missiondifficulty = this.GetMissionDifficulty();
        base.OnMissionSetup();
        
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry2");
        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry4");
        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry5");
        
        DeployEnemy("ArcheryTower", "ObjectLarge1", false, this.GetMission().GetEnemyLevel());
        DeployEnemy("ArcheryTower", "ObjectLarge3", false, this.GetMission().GetEnemyLevel());

        // Difficulty 1 gets two towers, 2 adds a third, and 3 or more adds a fourth plus a
        // swordsman at Sentry7.
        if(Missiondifficulty >= 2)
        {
            DeployEnemy("ArcheryTowerMedium", "ObjectLarge2", false, this.GetMission().GetEnemyLevel());
        }
        if(Missiondifficulty >= 3)
        {
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge4", false, this.GetMission().GetEnemyLevel());
            SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry7");
        }

        // The health box is placed only from difficulty 2.
        if (Missiondifficulty >= 2)
        {
            DeployEnemy("HealthBox", "ObjectSmall1", false, this.GetMission().GetEnemyLevel());
        }

        DeployEnemy("LootBox", "ObjectSmall2", false, this.GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall3", false, this.GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall4", false, this.GetMission().GetEnemyLevel());

        // Two swordsmen walk Patrol4, in addition to the single sentries.
        SpawnDefaultUnit("SwordsmenBasic", 2, "Patrol4");

        // Timing is drawn once at setup: spawn delay between 30 and 60, initial delay between 15
        // and 45, both at enemy level 1.
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathReversed = FGRandom.GetRandomBool(),
            PathType = ECombatPathType.Bush,
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
 			TotalGroupsToSpawn = 0,
			EnemyLevel = 1,
        });

		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathReversed = FGRandom.GetRandomBool(),
			PathType = ECombatPathType.Bush,
			SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
			InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1,
		});
    }

    /// <summary>
    /// -1 until OnMissionSetup stores the difficulty.
    /// </summary>
    private int Missiondifficulty = -1;
}
