/*
 * Runs a mission in which five cage obstacles must be destroyed, after which a DarkKnight enemy is
 * deployed and its death completes the mission. OnMissionSetup places the cages, barricades, a
 * tower, a campfire obstacle, sentry and patrol spawners chosen by difficulty, and two animal
 * spawners. OnGroupDestroyed handles all later events: it counts cages through cageCount and
 * fakeCages, frees a random tribe unit at each broken cage, spawns one backup group when a tracked
 * sentry or patrol group falls and a second when that backup falls, and ends the mission on the
 * DarkKnight's death. dkSpawned switches both objective texts from the cage counter to the kill
 * objective, and startDarkKnight freezes timer, input and HUD around an intro text before
 * restoring them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionFreeTribe : EmptyMission
{
	/// <summary>
	/// Before the fifth cage falls this gives the localised label with a counter, e.g. two cages
	/// gives "…: 2/5"; the literal 5 must stay equal to the threshold in OnGroupDestroyed and the
	/// five cages deployed in setup.
	/// </summary>
	protected override string GetAreaProgress()
	{
		if (!this.dkSpawned)
		{
			return StringLocalisation.Localise("Free the Tribe") + ": " + string.Format("{0}/{1}", this.cageCount, "5");
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
	}

	/// <summary>
	/// Switches on dkSpawned like GetAreaProgress, but without the counter.
	/// </summary>
	protected override string GetMissionObjectivesDescription()
	{
		if (!this.dkSpawned)
		{
			return StringLocalisation.Localise("Free the Tribe");
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
	}

	protected override void OnMissionSetup()
	{
		// Base setup runs first so the deploy and spawner calls below act on an initialised
		// mission.
		base.OnMissionSetup();
		// Each cage entity is kept in fakeCages so OnGroupDestroyed can tell a cage death from
		// others by reference.
		this.fakeCages.Add(this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = "_DMFreeTribe_Prison1"
		}));
		this.fakeCages.Add(this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = "_DMFreeTribe_Prison2"
		}));
		this.fakeCages.Add(this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = "_DMFreeTribe_Prison3"
		}));
		this.fakeCages.Add(this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = "_DMFreeTribe_Prison4"
		}));
		this.fakeCages.Add(this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = "_DMFreeTribe_Prison5"
		}));
		// Barricades and the tower are not stored, so destroying them does not advance the cage
		// count.
		this.DeployEnemy(new EnemyConfig
		{
			CharID = "SwampBarricade",
			PathName = "_DMFreeTribe_Blockade1"
		});
		this.DeployEnemy(new EnemyConfig
		{
			CharID = "SwampBarricade",
			PathName = "_DMFreeTribe_Blockade2"
		});
		this.DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower",
			PathName = "_DMFreeTribe_Tower"
		});
		base.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		// Difficulty 1 creates spawners for m_Enemy1, 3, 5 and 6; difficulty 2 adds m_Enemy4;
		// difficulty 3 adds m_Enemy2 too. Fields whose spawner is not created keep -1.
		if (base.GetMissionDifficulty() == 1)
		{
			this.m_Enemy1 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 1,
				PathName = "Sentry1"
			});
			this.m_Enemy3 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				EnemyNumber = 1,
				PathName = "Sentry3"
			});
			this.m_Enemy5 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				EnemyNumber = 3,
				PathName = "_DMFreeTribe_Patrol2"
			});
			this.m_Enemy6 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 2,
				PathName = "_DMFreeTribe_Patrol1"
			});
		}
		if (base.GetMissionDifficulty() == 2)
		{
			this.m_Enemy1 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 1,
				PathName = "Sentry1"
			});
			this.m_Enemy3 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				EnemyNumber = 1,
				PathName = "Sentry3"
			});
			this.m_Enemy4 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 1,
				PathName = "Sentry4"
			});
			this.m_Enemy5 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				EnemyNumber = 3,
				PathName = "_DMFreeTribe_Patrol2"
			});
			this.m_Enemy6 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 2,
				PathName = "_DMFreeTribe_Patrol1"
			});
		}
		if (base.GetMissionDifficulty() == 3)
		{
			this.m_Enemy1 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 1,
				PathName = "Sentry1"
			});
			this.m_Enemy2 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				EnemyNumber = 1,
				PathName = "Sentry2"
			});
			this.m_Enemy3 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				EnemyNumber = 1,
				PathName = "Sentry3"
			});
			this.m_Enemy4 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 1,
				PathName = "Sentry4"
			});
			this.m_Enemy5 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				EnemyNumber = 3,
				PathName = "_DMFreeTribe_Patrol2"
			});
			this.m_Enemy6 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 2,
				PathName = "_DMFreeTribe_Patrol1"
			});
		}
		// These animal spawner IDs are not stored, so their groups are not among the tracked
		// spawners that trigger backups.
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	/// <summary>
	/// The four checks below are independent ifs, so one event can pass more than one of them.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (this.fakeCages.Contains(lastDeadEntity))
		{
			// The branches below map 1 to an archer, 2 to an alchemist and any other value to a
			// swordsman; whether 3 occurs depends on FGRandom's bounds.
			int randomInt = FGRandom.GetRandomInt(1, 3);
			CombatEntity combatEntity = null;
			this.cageCount++;
			// The fifth cage deploys the DarkKnight; setting dkSpawned here changes the progress
			// text at once.
			if (this.cageCount >= 5)
			{
				this.dkSpawned = true;
				this.darkKnight = this.DeployEnemy(new EnemyConfig
				{
					CharID = "DarkKnight",
					PathName = "_DMFreeTribe_dkEntery"
				});
				base.AddMarker(this.darkKnight, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.DarkKnight, true);
				// The negative bonus cuts health by a tenth on difficulty 1 and a twentieth on
				// difficulty 2, e.g. 1000 health gets -100 or -50; difficulty 3 keeps full health.
				if (base.GetMissionDifficulty() == 1)
				{
					float stat = this.darkKnight.CurrentData.GetStat(StatType.Health);
					this.darkKnight.CurrentData.AddStatBonus(StatType.Health, -(stat / 10f));
				}
				if (base.GetMissionDifficulty() == 2)
				{
					float stat2 = this.darkKnight.CurrentData.GetStat(StatType.Health);
					this.darkKnight.CurrentData.AddStatBonus(StatType.Health, -(stat2 / 20f));
				}
				// The coroutine runs up to its first yield immediately, so timer and input are
				// frozen before the freed tribe unit below is deployed.
				base.StartCoroutine(this.startDarkKnight());
			}
			if (randomInt == 1)
			{
				// The tribe unit is placed on the broken cage's own path, so it appears where that
				// cage stood.
				combatEntity = this.DeployEnemy(new EnemyConfig
				{
					CharID = "TribeArcherHard",
					PathName = lastDeadEntity.Path.name
				});
				combatEntity.Controller.PlayAnimation("Victory");
			}
			else if (randomInt == 2)
			{
				combatEntity = this.DeployEnemy(new EnemyConfig
				{
					CharID = "TribeAlchemistHard",
					PathName = lastDeadEntity.Path.name
				});
				combatEntity.Controller.PlayAnimation("Victory");
			}
			else
			{
				combatEntity = this.DeployEnemy(new EnemyConfig
				{
					CharID = "TribeSwordsmanHard",
					PathName = lastDeadEntity.Path.name
				});
				combatEntity.Controller.PlayAnimation("Victory");
			}
			// Marks every currently active enemy as always visible on each cage break.
			this.SetAllEnemysVisible(true);
			// Removing the cage keeps a later call with the same entity from counting it twice.
			this.fakeCages.Remove(lastDeadEntity);
		}
		// Any tracked sentry or patrol group's destruction may create the first backup; the -1
		// check lets only the first such event create it.
		if (spawnerID == this.m_Enemy1 || spawnerID == this.m_Enemy2 || spawnerID == this.m_Enemy3 || spawnerID == this.m_Enemy4 || spawnerID == this.m_Enemy5 || spawnerID == this.m_Enemy6)
		{
			if (this.m_Backup1 == -1)
			{
				if (base.GetMissionDifficulty() == 1)
				{
					this.m_Backup1 = this.CreateSpawner(new SpawnConfig
					{
						EnemyGroupBaseName = "SwordsmenBasic",
						EnemyNumber = 2,
						PathName = "Road2",
						PathReversed = false,
						InitialDelay = 7f
					});
				}
				if (base.GetMissionDifficulty() == 2)
				{
					this.m_Backup1 = this.CreateSpawner(new SpawnConfig
					{
						EnemyGroupBaseName = "SwordsmenBasic",
						EnemyNumber = 3,
						PathName = "Road2",
						PathReversed = false,
						InitialDelay = 6f
					});
				}
				if (base.GetMissionDifficulty() == 3)
				{
					this.m_Backup1 = this.CreateSpawner(new SpawnConfig
					{
						EnemyGroupBaseName = "ArchersBasic",
						EnemyNumber = 3,
						PathName = "Road2",
						PathReversed = false,
						InitialDelay = 5f
					});
				}
			}
		}
		// The second backup is created once, only when the first backup's group is destroyed.
		if (spawnerID == this.m_Backup1 && this.m_Backup2 == -1)
		{
			if (base.GetMissionDifficulty() == 1)
			{
				this.m_Backup2 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					EnemyNumber = 1,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 3f
				});
			}
			if (base.GetMissionDifficulty() == 2)
			{
				this.m_Backup2 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					EnemyNumber = 3,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 3f
				});
			}
			if (base.GetMissionDifficulty() == 3)
			{
				this.m_Backup2 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					EnemyNumber = 3,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 3f
				});
			}
		}
		// Completes the mission only when the dead entity is the deployed DarkKnight.
		if (lastDeadEntity == this.darkKnight)
		{
			base.TriggerMissionComplete();
		}
	}

	/// <summary>
	/// Stops player characters, pauses the game timer, disables input and hides the HUD, shows the
	/// intro text, then restores everything in roughly reverse order.
	/// </summary>
	private IEnumerator startDarkKnight()
	{
		this.m_combatController.StopAllPlayerCharacters();
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		this.m_combatController.InputEnabled = false;
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.ShowAreaProgressBar(false);
		// Waits for the DisplayText coroutine, fed the alive hero's name, to finish before
		// anything is restored.
		yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_FREETRIBE_HERO"), this.GetAliveHeroName()));
		// These fields are set before being handed to the mid-screen message and objectives panel
		// below.
		this.m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
		this.m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
		PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaDescription, 3f);
		PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
		// The timer resumes only after the new objective is shown; player characters are stopped
		// again before input returns, as at the start.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_combatController.StopAllPlayerCharacters();
		this.m_combatController.InputEnabled = true;
		PlayerHUD.Instance.ShowAreaProgressBar(true);
		PlayerHUD.Instance.EnableHUD();
		this.SetAllEnemysVisible(true);
		yield break;
	}

	/// <summary>
	/// Affects only enemies active at the time of the call; enemies spawned later keep their own
	/// visibility.
	/// </summary>
	private void SetAllEnemysVisible(bool visible)
	{
		foreach (CombatEntity combatEntity in this.m_combatController.GetActiveEntities(CombatAlliance.Enemy))
		{
			combatEntity.AlwaysVisible = visible;
		}
	}

	/// <summary>
	/// Null until the fifth cage is destroyed.
	/// </summary>
	private CombatEntity darkKnight;

	/// <summary>
	/// Incremented once per destroyed cage; compared with 5.
	/// </summary>
	private int cageCount;

	/// <summary>
	/// Becomes true once, when the DarkKnight is deployed, and selects which objective text is
	/// shown.
	/// </summary>
	private bool dkSpawned;

	/// <summary>
	/// Holds the cages still standing and shrinks as each is destroyed.
	/// </summary>
	private List<CombatEntity> fakeCages = new List<CombatEntity>();

	/// <summary>
	/// Spawner IDs for sentries and patrols; -1 marks a spawner not created at the current
	/// difficulty.
	/// </summary>
	private int m_Enemy1 = -1;

	private int m_Enemy2 = -1;

	private int m_Enemy3 = -1;

	private int m_Enemy4 = -1;

	private int m_Enemy5 = -1;

	private int m_Enemy6 = -1;

	/// <summary>
	/// -1 until the backup is created, which keeps each backup to a single creation.
	/// </summary>
	private int m_Backup1 = -1;

	private int m_Backup2 = -1;

	/// <summary>
	/// Set only in startDarkKnight, when the kill objective is shown.
	/// </summary>
	private string m_areaProgress = string.Empty;

	private string m_areaDescription = string.Empty;
}
