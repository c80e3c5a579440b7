/*
 * Runs a kill-count mission with a hard archery tower, sentries, patrols and a campfire navmesh
 * obstacle. Update sends one aggressive swordsman group along _QuestPatrol1 the first time the
 * tower drops below full health. A rabbit spawner starts the first time a player ally enters
 * "Lower", using the positional CreateSpawner overload.
 */
using UnityEngine;

public class QuestMissionSnowbourne03 : KillEnemiesMission
{
	CombatEntity    m_Tower							= null;
	int m_AnimalsGenericID = -1;

	int m_Sworsdmen = -1;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// On medium difficulty, 17 kills are needed.
		return 17;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 17;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_Tower = DeployEnemy( @"ArcheryTowerHard", @"_QuestTower1", false, GetMission().GetEnemyLevel());
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"AlchemistBasic1", PathName = @"_QuestSentry1", EnemyNumber = 3 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"HeavySwordsmenBasic3", PathName = @"_QuestSentry2", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic2", PathName = @"_QuestPatrol2", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"ArchersBasic1", PathName = @"_QuestPatrol3", EnemyNumber = 2 });

        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic2", PathName = @"Sentry1" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"ArchersBasic2", PathName = @"Sentry2" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic2", PathName = @"Sentry3" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"AlchemistBasic2", PathName = @"Sentry4" });
        SpawnNavmeshObstacle(CombatLoader.Instance.GetPrefab(ECombatAsset.Campfire), @"Campfire", 1);
	}

	protected void Update()
    {
        // m_Sworsdmen stays -1 until the tower is first damaged. After that, the stored ID stops
        // the spawner being created again on later frames.
        if (m_Sworsdmen == -1 && m_Tower != null  && m_Tower.GetHealthNormalised() < 1.0f)
        {
            m_Sworsdmen = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic2", PathName = @"_QuestPatrol1", Behaviour = CombatBehaviour.FocusedAggressive, EnemyNumber = 3, InitialDelay = 1f });
        }
	}

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // The m_AnimalsGenericID check allows only one rabbit spawner.
        if (entity.IsPlayerAlly && collider == @"Lower" && m_AnimalsGenericID == -1)
        {
            m_AnimalsGenericID = CreateSpawner(@"Rabbits", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 2, 15f, 0, 30f);
        }
    }
}
