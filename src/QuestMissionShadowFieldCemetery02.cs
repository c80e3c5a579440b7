/*
 * Runs a survival mission that stays in a kill phase until a marked crocodile dies, then starts a
 * 1.5-minute countdown on medium difficulty while crocodiles keep spawning. OnEntityDestroyed sets
 * the flags that switch the progress text, start the timer and enable croc spawning in Update.
 * Update counts the timer down by game-timer delta and, with 34 s left, starts tribeAppear, which
 * brings in tribe groups, plays dialogue and completes the mission 30 s later. Lucius dying fails
 * the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionShadowFieldCemetery02 : SurvivalMission
{
	/// <summary>
	/// Set when the marked croc dies; it switches GetAreaProgress from the kill text to the base
	/// survival text.
	/// </summary>
	private bool timerStarted;

	private bool tribeSpawn;

	/// <summary>
	/// One-shot flag that creates the first two croc spawners together.
	/// </summary>
	private bool firstSpawn;

	private CombatEntity crocid01;

	private CombatEntity playerLucius;

	/// <summary>
	/// Seconds of game time since the last croc spawner was created.
	/// </summary>
	private float m_timer;

	private bool crocSpawn;

	private string m_areaProgress = string.Empty;

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		return TimeSpan.FromMinutes(1.5);
	}

	protected override string GetAreaProgress()
	{
		string text = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + StringLocalisation.Localise("STRING_ENEMY_NAME_CROCODILE");
		if (this.timerStarted)
		{
			text = base.GetAreaProgress();
		}
		return text;
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return null;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return this.m_areaProgress;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The same kill text GetAreaProgress shows before the timer starts.
		// GetMissionObjectivesDescription returns this field.
		this.m_areaProgress = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + StringLocalisation.Localise("STRING_ENEMY_NAME_CROCODILE"), new object[0]);
		base.DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "ObjectLarge3"
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmenWithArchers4",
			PathName = "_questRoad1",
			EnemyNumber = 4,
			EnemyLevel = 2
		});
		// This croc's death is what starts the survival phase.
		this.crocid01 = base.DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalCroc",
			PathName = "_questBush3"
		});
		this.AddMarker(this.crocid01, StringLocalisation.Localise("STRING_MISSIONTYPE_KILL"), Vector3.zero, ObjectiveType.Beast, true);
	}

	protected override void Update()
	{
		// Counts down only while time remains and the base survival timer has been started.
		if (this.m_timeLeft.Ticks != 0L && base.m_timerStarted)
		{
			this.m_timeLeft = this.m_timeLeft.Subtract(TimeSpan.FromSeconds((double)MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			// Fires once. With 90 s on medium, it fires after about 56 s of countdown.
			if (this.m_timeLeft.TotalSeconds <= 34.0 && !this.tribeSpawn)
			{
				this.tribeSpawn = true;
				base.StartCoroutine(this.tribeAppear());
			}
			// Clamps to zero so the Ticks check above stops any further countdown.
			if (this.m_timeLeft.TotalSeconds <= 0.0)
			{
				this.m_timeLeft = TimeSpan.Zero;
			}
		}
		if (this.crocSpawn)
		{
			this.m_timer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			// On the first frame of the croc phase, two spawners are created at once, each on a
			// bush path with a random direction.
			if (this.firstSpawn)
			{
				this.firstSpawn = false;
				base.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "Crocs",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 1
				});
				base.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "Crocs",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 1
				});
			}
			// After that, one more croc spawner every 5 s. The timer resets to 0, dropping any
			// overshoot past 5.
			if (this.m_timer >= 5f)
			{
				this.m_timer = 0f;
				base.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "Crocs",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 1
				});
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (entity == this.playerLucius)
		{
			this.TriggerMissionFailed();
		}
		// Killing the marked croc switches to the survival phase: it shows the progress bar,
		// formats the remaining time into the description at this moment, and starts the
		// countdown.
		if (entity == this.crocid01)
		{
			this.timerStarted = true;
			this.crocSpawn = true;
			this.firstSpawn = true;
			PlayerHUD.Instance.ShowAreaProgressBar(true);
			string formatedTimeString = TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes);
			this.m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + formatedTimeString;
			PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaProgress, 1.5f);
			PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
			base.StartSurvivalTimer();
		}
	}

	private IEnumerator tribeAppear()
	{
		// Three of the four tribe groups enter after a 3 s delay; the group on _questTribeEnter2
		// enters with none.
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmenWithArchers4",
			PathName = "_questTribeEnter1",
			EnemyNumber = 3,
			InitialDelay = 3f
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmenWithArchers4",
			PathName = "_questTribeEnter2",
			EnemyNumber = 3
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmenWithArchers4",
			PathName = "_questTribeEnter3",
			EnemyNumber = 3,
			InitialDelay = 3f
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmenWithArchers4",
			PathName = "_questTribeEnter4",
			EnemyNumber = 3,
			InitialDelay = 3f
		});
		// This 4 s wait and the later 30 s wait add up to the 34 s threshold that started the
		// coroutine.
		yield return new UnityEngine.WaitForSeconds(4f);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST19_PAGE2_CROCS_01"), "Emelia"));
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST19_PAGE2_CROCS_02"), StringLocalisation.Localise("STRING_NAME_TRIBESMAN"), "ui_portrait_tribesA"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		yield return new WaitForSeconds(30f);
		this.TriggerMissionComplete();
		yield break;
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		this.playerLucius = this.m_combatController.GetEntity("Lucius", CombatEntityType.Human);
	}
}
