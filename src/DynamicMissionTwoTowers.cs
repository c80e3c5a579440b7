/*
 * Runs a timed mission to destroy two towers while guards and ambient animals are spawned around
 * them. OnMissionSetup picks the countdown length from the difficulty, deploys the two towers into
 * Towers, raises their defense and marks them, then creates fixed, difficulty-dependent and
 * passive animal spawners. OnPlayerDeployed starts the clock, and Update then subtracts the game
 * timer's frame delta from m_timeLeft, completing the mission when it reaches zero.
 * OnEntityDestroyed removes dead towers from Towers and completes the mission when the last one
 * dies, so either path can end the mission.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class DynamicMissionTwoTowers : KillEnemiesMission
{
	/// <summary>
	/// Set only by OnPlayerDeployed; until then Update leaves m_timeLeft untouched.
	/// </summary>
	private bool m_timeStarted;
	/// <summary>
	/// Remaining time, filled in by OnMissionSetup and counted down by Update, which clamps it at
	/// zero.
	/// </summary>
	protected TimeSpan m_timeLeft;
	/// <summary>
	/// Towers still standing; an entry is removed once it dies, so the count shows how many are
	/// left.
	/// </summary>
	private List<CombatEntity> Towers = new List<CombatEntity>();

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// No kill quota is set here; in this class the mission ends through the tower checks or
		// the timer.
		return 0;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER"));
	}

	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER"));
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		// The remaining time is passed as fractional minutes, e.g. 70 seconds gives 1.1666… to the
		// formatter.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		float num;
		// Difficulty 1 gives 80 s, 2 gives 70 s and any other value 60 s, so higher difficulties
		// get less time.
		if (base.GetMissionDifficulty() == 1)
		{
			num = 80f;
		}
		else if (base.GetMissionDifficulty() == 2)
		{
			num = 70f;
		}
		else
		{
			num = 60f;
		}
		this.m_timeLeft = TimeSpan.FromSeconds((double)num);
		EnemyConfig spawnConfig = new EnemyConfig();
		spawnConfig.CharID = "ArcheryTowerMedium";
		spawnConfig.PathName = "DM_55_ObjectLarge1";
		Towers.Add(DeployEnemy(spawnConfig));
		EnemyConfig spawnConfig2 = new EnemyConfig();
		spawnConfig2.CharID = "AlchemistTowerMedium";
		spawnConfig2.PathName = "DM_55_ObjectLarge2";
		Towers.Add(DeployEnemy(spawnConfig2));
		foreach (CombatEntity baseObj in Towers)
		{
			// Each tower gets a 0.5 defense bonus and a marker with no offset.
			baseObj.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
			AddMarker(baseObj, StringLocalisation.Localise("STRING_DESTROY_THIS"), Vector3.zero, ObjectiveType.Tower, true);
		}
		SpawnConfig spawnConfig3;
		spawnConfig3 = new SpawnConfig();
		spawnConfig3.EnemyGroupBaseName = "AttackDogsWithHandler";
		spawnConfig3.PathName = "Patrol1";
		spawnConfig3.EnemyNumber = 3;
		CreateSpawner(spawnConfig3);
		spawnConfig3 = new SpawnConfig();
		spawnConfig3.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig3.PathName = "Sentry5";
		spawnConfig3.EnemyNumber = 4;
		CreateSpawner(spawnConfig3);
		spawnConfig3 = new SpawnConfig();
		spawnConfig3.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig3.PathName = "Sentry9";
		spawnConfig3.EnemyNumber = 2;
		CreateSpawner(spawnConfig3);
		// Difficulty 2 adds two archers on Sentry10; difficulty 3 adds three there plus heavy
		// swordsmen on Patrol3; difficulty 1 adds neither.
		if (base.GetMissionDifficulty() == 2)
		{
			spawnConfig3 = new SpawnConfig();
			spawnConfig3.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig3.PathName = "Sentry10";
			spawnConfig3.EnemyNumber = 2;
			CreateSpawner(spawnConfig3);
		}
		if (base.GetMissionDifficulty() == 3)
		{
			spawnConfig3 = new SpawnConfig();
			spawnConfig3.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig3.PathName = "Sentry10";
			spawnConfig3.EnemyNumber = 3;
			CreateSpawner(spawnConfig3);
			spawnConfig3 = new SpawnConfig();
			spawnConfig3.EnemyGroupBaseName = "HeavySwordsmenWithLeader";
			spawnConfig3.PathName = "Patrol3";
			spawnConfig3.EnemyNumber = 3;
			CreateSpawner(spawnConfig3);
		}
		spawnConfig3 = new SpawnConfig();
		// Passive animals walk a bush path in a random direction, first after 15–45 s, then every
		// 30–60 s, three groups in total.
		spawnConfig3.GroupType = EnemyGroupType.AnimalPassiveEasy;
		spawnConfig3.PathType = ECombatPathType.Bush;
		spawnConfig3.PathReversed = FGRandom.GetRandomBool();
		spawnConfig3.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		spawnConfig3.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		spawnConfig3.TotalGroupsToSpawn = 3;
		spawnConfig3.EnemyLevel = 1;
		CreateSpawner(spawnConfig3);
		spawnConfig3 = new SpawnConfig();
		spawnConfig3.GroupType = EnemyGroupType.AnimalPassiveHard;
		spawnConfig3.PathType = ECombatPathType.Bush;
		spawnConfig3.PathReversed = FGRandom.GetRandomBool();
		spawnConfig3.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		spawnConfig3.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		spawnConfig3.TotalGroupsToSpawn = 3;
		CreateSpawner(spawnConfig3);
	}

	protected override void OnPlayerDeployed()
	{
		this.m_timeStarted = true;
	}

	protected virtual void Update()
	{
		if (this.m_timeStarted)
		{
			// The delta is taken in seconds from the game timer.
			this.m_timeLeft = this.m_timeLeft.Subtract(TimeSpan.FromSeconds((double)MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			// m_timeStarted is never cleared, so once the time is up this branch runs again on
			// every later frame.
			if (this.m_timeLeft.TotalSeconds <= 0.0)
			{
				this.m_timeLeft = TimeSpan.Zero;
				this.TriggerMissionComplete();
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Only dead entities still in Towers count, so a second report for a removed tower is
		// ignored.
		if (entity.IsDead && Towers.Contains(entity))
		{
			// The count is checked before Remove, so 1 means this is the last tower: the first
			// death sees 2, the second sees 1.
			if (Towers.Count == 1)
			{
				TriggerMissionComplete();
			}
			Towers.Remove(entity);
		}
	}
}
