/*
 * Scripts a reach-the-exit quest that ends as soon as any player ally is in "QuestExit", while an
 * alchemist steps through alchemistState. In state 0 it waits. In state 1 it fires at the first
 * targets. In state 2 it retreats down one of two paths, picked by the side zone the player
 * enters, and dog handlers spawn on the other side. OnFinalWaypointReached moves it to state 3,
 * where it stops and fires at the second targets while allies stand in its zone. In state 4 it
 * makes a final retreat and the guard is released. triggerContents counts allies in the second
 * attack zone so the fire state is pushed once and popped when the zone empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionTwoRivers02 : ReachWaypointMission
{
	int enemyLevel = -1;
	int alchemistState;
	bool reinforcementsSpawned;
	CombatEntity alchemistHero;
	CombatEntity alchemistGuard;
	CombatPath firePoints1, firePoints2;

	List<CombatEntity> triggerContents = new List<CombatEntity>();

	protected override bool CompleteWhenOneEnters()
	{
		return true;
	}

	protected override string NameOfCollider()
	{
		return "QuestExit";
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		enemyLevel = GetMission().GetEnemyLevel();

		firePoints1 = m_currentPage.GetPathByName("QuestGrenadeTarget1");
		firePoints2 = m_currentPage.GetPathByName("QuestGrenadeTarget2");

		alchemistHero = DeployEnemy("EnemyAlchemistHero", "QuestAlchemist1", false, enemyLevel);
		alchemistHero.AllowMovement(false);

		SpawnUnit("SwordsmenBasic2", 1, "QuestAlchemist2Spotter1");
		SpawnUnit("SwordsmenBasic2", 1, "QuestAlchemist2Spotter2");

		alchemistGuard = DeployEnemy("EnemyAlchemistEasy", "QuestAlchemist2Guard", false, enemyLevel);
		alchemistGuard.AllowMovement(false);

		SpawnUnit("SwordsmenBasic1", 2, "QuestAlchemist1Guard1");
		SpawnUnit("SwordsmenBasic1", 2, "QuestAlchemist1Guard2");

		DeployEnemy("HealthBox", "QuestHealthCrate1", false, enemyLevel);
		DeployEnemy("HealthBox", "QuestHealthCrate2", false, enemyLevel);
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// For allies, the base handler runs the completion check, so entering QuestExit can end
		// the mission here.
		base.OnEntityEntered(entity, collider);

		if (entity.IsPlayerAlly)
		{
			// The first ally entering the first attack zone while in state 0 pushes the fire state
			// and moves to state 1, so it is pushed only once.
			if (alchemistState == 0 && collider == "QuestAlchemistAttack1")
			{
				alchemistState = 1;
				alchemistHero.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
			}
			else if (alchemistState <= 1)
			{
				if (collider == "Quest1GoLeft")
				{
					alchemistState = 2;
					alchemistHero.Pop();
					alchemistHero.AllowMovement(true);
					alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1A"), false, true);
					SpawnUnit("AttackDogsWithHandler1", 3, "QuestPatrol1Right");
				}
				else
				if (collider == "Quest1GoRight")
				{
					alchemistState = 2;
					alchemistHero.Pop();
					alchemistHero.AllowMovement(true);
					alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1B"), false, true);
					SpawnUnit("AttackDogsWithHandler1", 3, "QuestPatrol1Left");
				}
			}
			else
			{
				// In state 3 the fire state is on the stack only while triggerContents is
				// non-empty, so it is popped only in that case.
				if (collider == "Quest2RunAway" && (alchemistState == 2 || alchemistState == 3))
				{
					if (alchemistState == 3 && triggerContents.Count > 0)
					{
						alchemistHero.Pop();
					}
					// State 4 matches none of the checks in this method, so attack zones and
					// run-away zones are ignored from now on.
					alchemistState = 4;
					alchemistHero.AllowMovement(true);
					alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat2"), false, true);
					alchemistGuard.AllowMovement(true);
				}
				else
				if (collider == "QuestAlchemistAttack2" && alchemistState == 3)
				{
					// Allies are tracked only in state 3, and exits and deaths are handled only in
					// state 3 too, so the list and the stack stay paired.
					triggerContents.Add(entity);

					if (triggerContents.Count == 1)
					{
						alchemistHero.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints2));
					}
				}
			}

			// This check runs for every ally entry in any state. The flag limits the spawn to a
			// single time.
			if (collider == "Upper" && !reinforcementsSpawned)
			{
				reinforcementsSpawned = true;
				SpawnUnit("AttackDogsWithHandler1", 2, "QuestPatrol2"); 
			}
		}
	}

	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly)
		{
			if (collider == "QuestAlchemistAttack2" && alchemistState == 3)
			{
				triggerContents.Remove(entity);

				if (triggerContents.Count == 0)
				{
					alchemistHero.Pop();
				}
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity.IsPlayerAlly)
		{
			if (alchemistState == 3 && triggerContents.Contains(entity))
			{
				triggerContents.Remove(entity);

				if (triggerContents.Count == 0)
				{
					alchemistHero.Pop();
				}
			}
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// Only the retreat begun in state 2 stops the alchemist. The end of the final retreat path
		// in state 4 is ignored.
		if (entity == alchemistHero && alchemistState == 2)
		{
			alchemistState = 3;
			alchemistHero.AllowMovement(false);
		}
	}
}
