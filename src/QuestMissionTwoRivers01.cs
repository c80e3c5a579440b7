/*
 * Scripts a kill-enemies quest. Setup deploys a stationary alchemist, several guard squads, a
 * rabbit spawner and a loot crate, and only aggressive enemies count toward the kill target, which
 * is 10 on medium. triggerContents tracks the player allies standing in the attack zone: the first
 * one in pushes a FireAtPoint state on the alchemist, and the last one out, by exit or death, pops
 * it. Entering the flee zone sets alchemistFlee, which ends all zone tracking, pops any active
 * fire state and sends the alchemist down a retreat path while dog handlers spawn. Once the player
 * deploys, an intro cutscene coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionTwoRivers01 : KillEnemiesMission
{
	bool alchemistFlee;
	CombatEntity alchemistHero;
	CombatPath firePoints;
	int enemyLevel = -1;

	TreeCamera m_camera;
	List<CombatEntity> triggerContents = new List<CombatEntity>();

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 10;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 3;
	}

	protected override bool AllowedToKillCheck(CombatEntity entity)
	{
		return entity.IsAggressive;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		enemyLevel = GetMission().GetEnemyLevel();

		m_camera = m_combatController.CombatCamera;

		alchemistHero = DeployEnemy("EnemyAlchemistHero", "QuestAlchemist1", false, enemyLevel);
		alchemistHero.AllowMovement(false);

		firePoints = m_currentPage.GetPathByName("QuestGrenadeTarget1");

		SpawnUnit("ArchersBasic1", 2, "QuestBridgeGuards1");
		SpawnUnit("HeavySwordsmenBasic3", 1, "QuestBridgeGuards2");
		SpawnUnit("SwordsmenBasic2", 3, "QuestPatrol1");
		SpawnUnit("ArchersBasic1", 1, "QuestSentry1");

		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Rabbits",
			EnemyLevel = 1,
			PathType = ECombatPathType.Bush,
			InitialDelay = 8f
		});

		DeployEnemy("LootBox", "QuestLootCrate1", false, enemyLevel);
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly && !alchemistFlee)
		{
			if (collider == "QuestAlchemistAttack")
			{
				triggerContents.Add(entity);

				// Only the first entry pushes, so the state sits on the stack once however many
				// allies crowd in. For example, two allies entering give counts 1 then 2 and a
				// single push.
				if (triggerContents.Count == 1)
				{
					alchemistHero.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints));
				}
			}
			else if (collider == "QuestAlchemistFlee")
			{
				// Once this is set, the enter, exit and destroy handlers all skip their work, so
				// no later exit can pop a second time.
				alchemistFlee = true;
				// Pops the fire state, which is only on the stack while an ally is in the attack zone.
				if (triggerContents.Count > 0)
				{
					alchemistHero.Pop();
				}
				alchemistHero.AllowMovement(true);
				alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1"), false, true);
				SpawnUnit("AttackDogsWithHandler2", 3, "QuestPatrol2");
			}
		}
	}

	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly && !alchemistFlee)
		{
			if (collider == "QuestAlchemistAttack")
			{
				triggerContents.Remove(entity);

				if (triggerContents.Count == 0)
				{
					// Pairs with the push made on first entry.
					alchemistHero.Pop();
				}
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// The Contains check means only allies that were counted in the zone can bring the count
		// to zero and pop the state.
		if (entity.IsPlayerAlly && !alchemistFlee && triggerContents.Contains(entity))
		{
			triggerContents.Remove(entity);

			if (triggerContents.Count == 0)
			{
				alchemistHero.Pop();
			}
		}
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		// The timer is given Pause(true) only around the two dialogue lines. The camera pans run
		// between the Pause(false) calls.
		App.Instance.GameTimer.Pause(false);

		yield return new WaitForSeconds(1.5f);
		m_camera.PointTo(alchemistHero.transform.position, false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);

		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST7_INTRO1_TURK"), "Turk"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST7_INTRO2_LUCIUS"), "Lucius"));

		App.Instance.GameTimer.Pause(false);
		// Centres the camera half a view height short of LimitZBegin, so one edge of the view
		// lands on the page's starting limit.
		m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);
		PlayerHUD.Instance.EnableHUD();
		// Pairs with the PushStage at the start, so the cutscene stage is held for the whole
		// coroutine.
		m_combatController.PopStage();
	}
}
