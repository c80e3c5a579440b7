/*
 * Runs a defend-the-villagers mission built around two allied tents. Setup deploys the tents and
 * villagers and derives a pre-wave delay from map distance. When the player deploys, an intro
 * cutscene sends each villager to its tent and then starts that delay counting. When the delay
 * runs out, Update creates the enemy spawners and starts a two-minute countdown whose end
 * completes the mission. Losing any tent fails the mission. The secondary objective text shows
 * whichever of the two timers is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionDefendTents : EmptyMission
{
	private TreeCamera m_camera;

	protected bool m_timerStarted;

	private bool m_startTimerStarted;

	protected System.TimeSpan m_timeLeft = System.TimeSpan.FromMinutes(2.0);

	/// <summary>
	/// Holds two entries after setup; destroying either one fails the mission.
	/// </summary>
	private List<CombatEntity> Tents = new List<CombatEntity>();

	private float m_startTimer = 20f;

	private List<CombatEntity> Villagers = new List<CombatEntity>();

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_VILLAGERS");
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_VILLAGERS");
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		// Floor drops the fraction, so 4.7 seconds remaining shows as 4.
		if (m_startTimer > 0f)
		{
			return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE2"), Mathf.Floor(m_startTimer));
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		CombatPath pathByName = Page.GetPathByName("PlayerEntry1");
		CombatPath pathByName2 = Page.GetPathByName("ObjectLarge3");
		float sqrDistanceBetween = CombatEntity.GetSqrDistanceBetween(pathByName.nodes[1].pos, pathByName2.transform.position);
		// The delay grows with squared distance. An entry node 600 units from the tent gives
		// 360000 / 120000 = 3 seconds.
		m_startTimer = sqrDistanceBetween / 120000f;
		Tents.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "Tent",
			PathName = "ObjectLarge3",
			EnemyLevel = GetMission().GetEnemyLevel(),
			Alliance = CombatAlliance.Ally
		}));
		Tents.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "Tent",
			PathName = "ObjectLarge4",
			EnemyLevel = GetMission().GetEnemyLevel(),
			Alliance = CombatAlliance.Ally
		}));
		foreach (CombatEntity tent in Tents)
		{
			tent.AlwaysVisible = true;
			// Adds a bonus of seven times current health, so a tent at 100 health gains 700.
			tent.CurrentData.AddStatBonus(StatType.Health, tent.CurrentData.CurrentHealth * 7f);
			tent.Controller.ShowHealthBar(true, false);
			// A villager is deployed in the same iteration as each tent. This keeps Villagers[i]
			// paired with Tents[i], which the cutscene and OnEntityDestroyed rely on.
			Villagers.Add(DeployEnemy(new EnemyConfig
			{
				CharID = "VillagerMale",
				PathType = ECombatPathType.Sentry
			}));
		}
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// The cutscene stage is pushed first and popped only at the end, with the HUD disabled in
		// between.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		m_camera.PointTo(Villagers[0].transform.position, false, true);
		yield return new WaitForSeconds(3f);
		foreach (CombatEntity villager in Villagers)
		{
			villager.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		}
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DEFEND_TENTS_INTRO_01"), "VillagerMale"));
		// Each villager runs along its own tent's path with a defence bonus and IsInvisible set.
		// Both are undone if that tent is destroyed.
		for (int j = 0; j < Tents.Count; j++)
		{
			Villagers[j].GoAndFollowPath(Tents[j].Path, false, true);
			Villagers[j].IsRunning = true;
			Villagers[j].IsInvisible = true;
			Villagers[j].CurrentData.AddStatBonus(StatType.Defense, 1f);
		}
		yield return new WaitForSeconds(1f);
		// Moves the camera back to the near edge of the page, offset by half the view height.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true);
		yield return new WaitForSeconds(2f);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		m_combatController.PopStage();
		// Set last, so the pre-wave delay does not tick during the cutscene.
		m_startTimerStarted = true;
	}

	protected virtual void Update()
	{
		// The Ticks check stops this block once the time has been clamped to zero, so
		// TriggerMissionComplete is reached only once.
		if (m_timeLeft.Ticks != 0 && m_timerStarted)
		{
			m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			if (m_timeLeft.TotalSeconds <= 0.0)
			{
				m_timeLeft = System.TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
		// Runs only between the end of the cutscene and the first spawn. A start delay that is
		// already zero never enters this block, so no spawners are made and m_timerStarted stays
		// false.
		if (m_startTimer > 0f && m_startTimerStarted && !m_timerStarted)
		{
			m_startTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			if (m_startTimer <= 0f)
			{
				// Creates four spawners with start delays of 0, 8, 16 and 24 seconds, all with a
				// 33 second SpawnDelay.
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathType = ECombatPathType.Road,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 1,
					InitialDelay = 0f,
					SpawnDelay = 33f,
					TotalGroupsToSpawn = 0
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 2,
					InitialDelay = 8f,
					SpawnDelay = 33f,
					TotalGroupsToSpawn = 0,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 3,
					InitialDelay = 16f,
					SpawnDelay = 33f,
					TotalGroupsToSpawn = 0,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AttackDogsWithHandler",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 4,
					InitialDelay = 24f,
					SpawnDelay = 33f,
					TotalGroupsToSpawn = 0
				});
				// Ends the pre-wave phase and hands over to the two-minute countdown at the top of
				// Update.
				m_timerStarted = true;
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Only tents count here. The villager at the same index is made visible, stripped of its
		// bonuses and set fleeing before the failure is raised.
		if (Tents.Contains(entity))
		{
			int index = Tents.IndexOf(entity);
			Villagers[index].Controller.FadeOut(1f);
			Villagers[index].IsInvisible = false;
			Villagers[index].CurrentData.ResetBonus();
			Villagers[index].PushOnDefaultOrSwapState(CombatState.Fleeing);
			TriggerMissionFailed();
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		base.OnFinalWaypointReached(entity);
		// Acts only on villagers still flagged as running once the cutscene has finished. Clearing
		// IsRunning keeps the vanish effect from repeating.
		if (Villagers.Contains(entity) && m_startTimerStarted && entity.IsRunning)
		{
			CombatController.GetInstance().CreateEffect("Vanishing_02", entity.gameObject.transform.position, null, false);
			entity.Controller.FadeOut(0f);
			entity.Controller.ShowHealthBar(false, false);
			entity.IsRunning = false;
		}
	}
}
