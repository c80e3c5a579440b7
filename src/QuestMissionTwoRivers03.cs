/*
 * Scripts a destroy-the-chest quest. Setup creates the wooden chest objective, two immobile
 * alchemists that can see through obstacles, guard squads and a health crate. The guard alchemist
 * is freed to move either by Update, once its health drops below full, or by an ally entering the
 * third run zone after the hero has fled; alchemistReleased makes the release happen once. The
 * hero starts in state 1, and its first run zones send it on a retreat, spawn reinforcements and
 * move it to state 2.
 */
using UnityEngine;

public class QuestMissionTwoRivers03 : DestroyObjectsMission
{
	bool alchemistReleased;
	int alchemistState = 1;
	CombatEntity alchemistHero;
	CombatEntity alchemistGuard1;
	int enemyLevel = -1;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		enemyLevel = GetMission().GetEnemyLevel();
		CreateDestroyableUnit("WoodChest", "QuestReward", enemyLevel,
			StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"), ObjectiveType.Crate);

		alchemistHero = DeployEnemy("EnemyAlchemistHero", "QuestAlchemist1", false, enemyLevel);
		alchemistHero.AllowMovement(false);
		alchemistHero.AllowSeeThroughObstacles(true);
		alchemistGuard1 = DeployEnemy("EnemyAlchemistEasy", "QuestAlchemist2", false, enemyLevel);
		alchemistGuard1.AllowMovement(false);
		alchemistGuard1.AllowSeeThroughObstacles(true);

		SpawnUnit("ArchersBasic1", 2, "QuestRewardGuard1");

		SpawnUnit("ArchersBasic1", 2, "QuestBridgeGuard1");
		SpawnUnit("SwordsmenBasic3", 2, "QuestBridgeGuard2");
		SpawnUnit("SwordsmenBasic4", 1, "QuestBridgeSpotter1");

		DeployEnemy("HealthBox", "QuestHealthCrate1", false, enemyLevel);
	}

	void Update()
	{
		if (!alchemistReleased)
		{
			// Any damage at all frees the guard. For example, a normalised health of 0.99 passes
			// this check.
			if (alchemistGuard1.GetHealthNormalised() < 1)
			{
				alchemistGuard1.AllowMovement(true);
				alchemistReleased = true;
			}
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		if (entity.IsPlayerAlly)
		{
			if (alchemistState == 1)
			{
				if (collider == "QuestAlchemistRun1" || collider == "QuestAlchemistRun2")
				{
					alchemistState = 2;
					alchemistHero.AllowMovement(true);
					alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1"), false, true);
					SpawnUnit("SwordsmenWithHeavy2", 3, "QuestReinforcements1", 2.5f);
				}
			}
			else
			{
				// State 2 is never left, so this zone stays live until the guard is released.
				if (alchemistState == 2 && !alchemistReleased)
				{
					if (collider == "QuestAlchemistRun3")
					{
						alchemistGuard1.AllowMovement(true);
						alchemistReleased = true;
					}
				}
			}
		}
	}
}
