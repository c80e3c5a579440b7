/*
 * Runs a two-phase mission. First the player must kill m_killTarget fighters, counted in
 * OnEntityDestroyed; then comes a timed survival phase against waves of tribe groups. Reaching the
 * target starts the base survival timer and the Scene coroutine. Scene freezes play for a dialogue
 * line and then calls StartSurvival, which sets survivalStart and creates the wave spawners. Both
 * objective-text overrides read survivalStart to pick between kill-count text and time-left text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionTribeAttack : SurvivalMission
{
	/// <summary>
	/// Deaths that qualify under the filter in OnEntityDestroyed; shown as the numerator of the
	/// progress text.
	/// </summary>
	private int m_killCount;

	private int m_killTarget = 10;

	/// <summary>
	/// False during the kill phase; set only in StartSurvival, once the post-kill dialogue has
	/// ended.
	/// </summary>
	private bool survivalStart;

	/// <summary>
	/// This and m_areaProgress are filled only in StartSurvival and hold the same text, used for
	/// the HUD banner and the objective line.
	/// </summary>
	private string m_areaDescription = string.Empty;

	private string m_areaProgress = string.Empty;

	/// <summary>
	/// Returns one minute as the base class's medium-difficulty survival time.
	/// </summary>
	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		return TimeSpan.FromMinutes(1.0);
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (this.survivalStart)
		{
			// m_timeLeft comes from the base survival timer, so this text changes as the countdown
			// runs.
			string formatedTimeString = TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes);
			return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + formatedTimeString;
		}
		// Kill phase: the localised format string gets the target inserted as argument {0}.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), this.m_killTarget);
	}

	protected override string GetAreaProgress()
	{
		if (this.survivalStart)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes);
		}
		// Produces, for example, "…: 3/10" after three qualifying deaths with the default target.
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", this.m_killCount, this.m_killTarget);
	}

	/// <summary>
	/// Left empty, so no base deployment behaviour runs for this mission.
	/// </summary>
	protected override void OnPlayerDeployed()
	{
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Places a campfire prefab as a navmesh obstacle at the "Campfire" path.
		this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		// Seven fixed tribe posts follow: four single sentries and three patrols of 1–3 fighters,
		// all of Neutral alliance and one group each.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeArchers",
			PathName = "Sentry1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathName = "Sentry2",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathName = "Sentry3",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeArchers",
			PathName = "Sentry4",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathName = "Patrol1",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathName = "Patrol5",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathName = "Patrol4",
			EnemyNumber = 2,
			TotalGroupsToSpawn = 1,
			Alliance = CombatAlliance.Neutral
		});
		// Two animal spawners with a random direction, a first group after 15–35 s and a 30–40 s
		// gap between groups; the random values are drawn once, here.
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 35f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 40f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 35f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 40f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Passive animals never count. Any other death counts if a player-controllable entity
		// landed the kill or the entity was fleeing, so a death with no KilledBy counts only when
		// fleeing.
		if (entity.Alliance != CombatAlliance.PassiveAnimals && ((entity.KilledBy != null && entity.KilledBy.IsPlayerControllable) || entity.IsFleeing))
		{
			// The increment is allowed while the count is at most the target, so it can reach 11
			// with the default of 10 and then stops. Because the next test is an equality, the
			// survival phase starts exactly once, on the tenth qualifying death.
			if (this.m_killCount <= this.m_killTarget)
			{
				this.m_killCount++;
			}
			if (this.m_killCount == this.m_killTarget)
			{
				// The timer starts before the cutscene runs, so m_timeLeft is already counting
				// when StartSurvival formats it.
				this.StartSurvivalTimer();
				base.StartCoroutine(this.Scene());
			}
		}
	}

	/// <summary>
	/// Called by Scene after the dialogue; flips the text mode and creates the survival waves.
	/// </summary>
	public void StartSurvival()
	{
		this.survivalStart = true;
		// Both strings are built once from the time left at this moment; later HUD updates come
		// from GetAreaProgress instead.
		this.m_areaDescription = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes), new object[0]);
		this.m_areaProgress = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes), new object[0]);
		PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaDescription, 3f);
		PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
		// Seven wave spawners, all Neutral, with first groups staggered at 5, 10, 15, 15, 20, 30
		// and 30 seconds. Four are set to 0 total groups and three to 1 group.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeArchers",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			InitialDelay = 5f,
			SpawnDelay = 30f,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmenWithArchers",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			InitialDelay = 10f,
			SpawnDelay = 40f,
			Alliance = CombatAlliance.Neutral
		});
		// This one names a group with EnemyGroupName instead of EnemyGroupBaseName and follows a
		// Road path, not a Bush path.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeAlchemistsWithEscort1",
			PathType = ECombatPathType.Road,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			InitialDelay = 15f,
			SpawnDelay = 50f,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmenWithArchers",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			InitialDelay = 15f,
			SpawnDelay = 50f,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeAlchemistsWithEscort1",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 1,
			InitialDelay = 20f,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeSwordsmen",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			TotalGroupsToSpawn = 1,
			InitialDelay = 30f,
			Alliance = CombatAlliance.Neutral
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "TribeArchers",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 30f,
			Alliance = CombatAlliance.Neutral
		});
	}

	/// <summary>
	/// After a one-second wait, stops the player characters, pauses the game timer, blocks input
	/// and hides the HUD. It then shows the hero's dialogue line and restores everything in reverse
	/// order before starting survival.
	/// </summary>
	private IEnumerator Scene()
	{
		yield return new WaitForSeconds(1f);
		this.m_combatController.StopAllPlayerCharacters();
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		this.m_combatController.InputEnabled = false;
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.ShowAreaProgressBar(false);
		// Yielding on the nested coroutine keeps input and HUD disabled until the text display
		// finishes.
		yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_DYNAMICMISSION_TRIBEATTACK_HERO1"), this.GetAliveHeroName()));
		this.m_combatController.InputEnabled = true;
		PlayerHUD.Instance.ShowAreaProgressBar(true);
		PlayerHUD.Instance.EnableHUD();
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// The survival spawners are created only after input and the timer are restored.
		this.StartSurvival();
		yield break;
	}
}
