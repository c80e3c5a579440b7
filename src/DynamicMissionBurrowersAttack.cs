/*
 * Runs a timed defence mission in which two strengthened towers must outlast a countdown based on
 * difficulty, while burrowers, crocodiles and bomb frogs are spawned against them. OnMissionSetup
 * deploys the towers, sets the countdown and creates every spawner, storing the burrower and croc
 * spawner IDs in fields. OnGroupDestroyed matches a destroyed group's spawner ID against those
 * fields and creates a replacement spawner, storing its new ID so the cycle repeats. Update counts
 * down only after OnPlayerDeployed sets m_timeStarted. Reaching zero completes the mission, and
 * losing either tower fails it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionBurrowersAttack : EmptyMission
{
	/// <summary>
	/// The two protected towers. OnEntityDestroyed compares each destroyed entity against these
	/// references to decide whether the mission fails.
	/// </summary>
	private CombatEntity m_Tower1;

	private CombatEntity m_Tower2;

	/// <summary>
	/// Set by OnPlayerDeployed. Until then Update leaves m_timeLeft untouched, so time before
	/// deployment does not count against the countdown.
	/// </summary>
	private bool m_timeStarted;

	/// <summary>
	/// Spawner IDs of the three burrower groups. -1 means no spawner has been recorded.
	/// OnGroupDestroyed overwrites each one with the ID of its replacement spawner.
	/// </summary>
	private int m_burrower1 = -1;

	private int m_burrower2 = -1;

	private int m_burrower3 = -1;

	/// <summary>
	/// Spawner IDs of the nine crocodile groups, kept so OnGroupDestroyed can respawn and boost
	/// each one again. The numbering does not follow spawn order: at difficulty 1, crocs1, 4 and 5
	/// come in the 25 s wave.
	/// </summary>
	private int m_crocs1 = -1;

	private int m_crocs2 = -1;

	private int m_crocs3 = -1;

	private int m_crocs4 = -1;

	private int m_crocs5 = -1;

	private int m_crocs6 = -1;

	private int m_crocs7 = -1;

	private int m_crocs8 = -1;

	private int m_crocs9 = -1;

	/// <summary>
	/// Remaining mission time. OnMissionSetup sets it from difficulty, Update decrements it, and
	/// GetSecondaryObjectiveString shows it in minutes.
	/// </summary>
	protected TimeSpan m_timeLeft;

	/// <summary>
	/// Croc spawner IDs created during setup, used once to apply Boost_Damage to all of them.
	/// Replacement spawners are not added here and are boosted directly instead.
	/// </summary>
	private List<int> mlist_croc = new List<int>();

	/// <summary>
	/// Cached difficulty. Only the countdown choice reads it; the spawner branches and Boost_Damage
	/// call GetMissionDifficulty again.
	/// </summary>
	private int Missiondifficulty = -1;

	protected override void OnPlayerDeployed()
	{
		m_timeStarted = true;
	}

	/// <summary>
	/// Fills the defend-object template with the localised towers name. GetAreaProgress returns the
	/// identical string.
	/// </summary>
	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWERS"));
	}

	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWERS"));
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		// TotalMinutes is fractional: 85 s gives about 1.42 minutes, which TimeString formats for
		// display.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		Missiondifficulty = GetMissionDifficulty();
		SetAllPlayerGroupsVisible(visible: true);
		// Difficulties 1, 2 and 3 give 85, 105 and 125 seconds. Any other value leaves m_timeLeft
		// at its default of zero, so the first Update after deployment completes the mission.
		if (Missiondifficulty == 1)
		{
			m_timeLeft = TimeSpan.FromSeconds(85.0);
		}
		else if (Missiondifficulty == 2)
		{
			m_timeLeft = TimeSpan.FromSeconds(105.0);
		}
		else if (Missiondifficulty == 3)
		{
			m_timeLeft = TimeSpan.FromSeconds(125.0);
		}
		// Each tower is deployed on its own named path and kept in a field for the failure check
		// in OnEntityDestroyed.
		m_Tower1 = DeployEnemy(new EnemyConfig
		{
			CharID = "TribeArcheryTowerHard",
			PathName = "_DMBurrowersAttackTower1"
		});
		AddMarker(m_Tower1, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.Tower, scaleDown: true);
		// The health bonus is 2.5 times the tower's Health stat as read before the bonus is added.
		// A tower with 400 Health receives a bonus of 1000.
		m_Tower1.CurrentData.AddStatBonus(StatType.Health, m_Tower1.CurrentData.GetStat(StatType.Health) * 2.5f);
		m_Tower1.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
		m_Tower2 = DeployEnemy(new EnemyConfig
		{
			CharID = "TribeArcheryTowerHard",
			PathName = "_DMBurrowersAttackTower2"
		});
		AddMarker(m_Tower2, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.Tower, scaleDown: true);
		m_Tower2.CurrentData.AddStatBonus(StatType.Health, m_Tower2.CurrentData.GetStat(StatType.Health) * 2.5f);
		m_Tower2.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
		// Difficulty 1 schedule: burrowers at 15, 45 and 70 s; crocs in waves of three at 25, 60
		// and 85 s; bomb frogs in two groups each at 30, 60 and 90 s.
		if (GetMissionDifficulty() == 1)
		{
			// Burrower spawners set EnemyGroupBaseName, while croc and frog spawners set
			// EnemyGroupName.
			m_burrower1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 45f
			});
			m_burrower2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "_DMBurrowersAttackPatrol2",
				EnemyNumber = 1,
				InitialDelay = 15f
			});
			m_burrower3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 70f
			});
			// Each croc spawner's ID goes into its field and into mlist_croc right after creation.
			// The field lets OnGroupDestroyed recognise the group, and the list feeds the
			// Boost_Damage loop that runs after the branches.
			m_crocs1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs1);
			m_crocs4 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs4);
			m_crocs5 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs5);
			m_crocs2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs2);
			m_crocs6 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs6);
			m_crocs7 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs7);
			m_crocs3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs3);
			m_crocs8 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs8);
			m_crocs9 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs9);
			// No field holds the IDs of the bomb frog spawners, so OnGroupDestroyed has no branch
			// that replaces a destroyed frog group. These groups spawn under the AggressiveAnimals
			// alliance.
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 3,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
		}
		// Difficulty 2 differs from difficulty 1 only in timing and counts: crocs6 joins the 25 s
		// wave, crocs8 moves to 60 s, crocs3 spawns 2 crocs, and the second 30 s frog group has 3
		// frogs.
		if (GetMissionDifficulty() == 2)
		{
			m_burrower1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 45f
			});
			m_burrower2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "_DMBurrowersAttackPatrol2",
				EnemyNumber = 1,
				InitialDelay = 15f
			});
			m_burrower3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 70f
			});
			m_crocs1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs1);
			m_crocs4 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs4);
			m_crocs5 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs5);
			m_crocs6 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs6);
			m_crocs2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs2);
			m_crocs7 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs7);
			m_crocs8 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs8);
			m_crocs3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 2,
				PathReversed = true,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs3);
			m_crocs9 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs9);
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 3,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 3,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
		}
		// Difficulty 3 follows difficulty 2, except that crocs8 spawns at 65 s, crocs3 spawns 3
		// crocs, and both 30 s frog groups have 2 frogs.
		if (GetMissionDifficulty() == 3)
		{
			m_burrower1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 45f
			});
			m_burrower2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "_DMBurrowersAttackPatrol2",
				EnemyNumber = 1,
				InitialDelay = 15f
			});
			m_burrower3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				InitialDelay = 70f
			});
			m_crocs1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs1);
			m_crocs4 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs4);
			m_crocs5 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs5);
			m_crocs6 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			mlist_croc.Add(m_crocs6);
			m_crocs2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs2);
			m_crocs7 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			mlist_croc.Add(m_crocs7);
			m_crocs8 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 65f
			});
			mlist_croc.Add(m_crocs8);
			m_crocs3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 3,
				PathReversed = true,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs3);
			m_crocs9 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 85f
			});
			mlist_croc.Add(m_crocs9);
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 2,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 30f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 60f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog",
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BombFrogs",
				PathName = "_DMBurrowersAttackFrog2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 90f,
				Alliance = CombatAlliance.AggressiveAnimals
			});
		}
		// Runs after whichever branch ran. For a difficulty outside 1 to 3 the list is empty and
		// nothing is boosted. Each call reaches only the entities its spawner reports at this
		// moment.
		foreach (int item in mlist_croc)
		{
			Boost_Damage(item);
		}
		// Two ambient animal spawners are created at every difficulty. Each gets a random
		// direction, a first delay of 15 to 45 s and a repeat delay of 30 to 60 s, all drawn once
		// here.
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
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
	/// Losing either tower fails the mission. Other entity deaths are ignored here.
	/// </summary>
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == m_Tower1 || entity == m_Tower2)
		{
			TriggerMissionFailed();
		}
	}

	/// <summary>
	/// Each check is a separate if that compares spawnerID against the field's current value. A
	/// matched field takes the replacement spawner's ID, so every tracked group keeps respawning
	/// each time it is destroyed.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Burrower1 returns on its original path after only 5 s, with a random direction.
		if (spawnerID == m_burrower1)
		{
			m_burrower1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "Bush3v",
				EnemyNumber = 4,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 5f
			});
		}
		// The replacement burrower2 group has 4 burrowers, where the setup group had 1.
		if (spawnerID == m_burrower2)
		{
			m_burrower2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "_DMBurrowersAttackPatrol2",
				EnemyNumber = 4,
				InitialDelay = 15f
			});
		}
		// Burrower3 is replaced on the _DMBurrowersAttackPatrol2 path instead of Bush3v, with the
		// same settings as burrower2's replacement.
		if (spawnerID == m_burrower3)
		{
			m_burrower3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "Burrowers",
				PathName = "_DMBurrowersAttackPatrol2",
				EnemyNumber = 4,
				InitialDelay = 15f
			});
		}
		// Each croc replacement is boosted right after CreateSpawner, with the same bonus for its
		// difficulty that the setup loop applies.
		if (spawnerID == m_crocs1)
		{
			m_crocs1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 15f
			});
			Boost_Damage(m_crocs1);
		}
		if (spawnerID == m_crocs2)
		{
			m_crocs2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs2);
		}
		if (spawnerID == m_crocs3)
		{
			m_crocs3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs3);
		}
		if (spawnerID == m_crocs4)
		{
			m_crocs4 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 15f
			});
			Boost_Damage(m_crocs4);
		}
		// crocs5, 6, 8 and 9 start on Bush3 at setup but respawn on Bush4 with a random direction
		// and a 25 s delay. crocs1, 4 and 7 return to Bush3 reversed after 15 s.
		if (spawnerID == m_crocs5)
		{
			m_crocs5 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs5);
		}
		if (spawnerID == m_crocs6)
		{
			m_crocs6 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs6);
		}
		if (spawnerID == m_crocs7)
		{
			m_crocs7 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush3",
				EnemyNumber = 1,
				PathReversed = true,
				InitialDelay = 15f
			});
			Boost_Damage(m_crocs7);
		}
		if (spawnerID == m_crocs8)
		{
			m_crocs8 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs8);
		}
		if (spawnerID == m_crocs9)
		{
			m_crocs9 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Crocs",
				PathName = "Bush4",
				EnemyNumber = 1,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 25f
			});
			Boost_Damage(m_crocs9);
		}
	}

	/// <summary>
	/// Once m_timeStarted is set, counts down every frame and completes the mission when no time
	/// remains.
	/// </summary>
	protected virtual void Update()
	{
		if (m_timeStarted)
		{
			// Subtracts the game timer's frame delta in seconds. With 85 s left and a 0.5 s delta,
			// 84.5 s remain.
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			// Overshoot is clamped to zero before completing, so the displayed time reads zero
			// rather than a negative value.
			if (m_timeLeft.TotalSeconds <= 0.0)
			{
				m_timeLeft = TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
	}

	/// <summary>
	/// Applies the difficulty's damage bonus to each living entity from the given spawner. If a
	/// hero is alive, it also pushes each entity into an Attacking state aimed at that hero. The
	/// bonus falls as difficulty rises: 0.24 at 1, 0.18 at 2 and 0.12 at 3. Any other difficulty
	/// changes nothing.
	/// </summary>
	public void Boost_Damage(int my_int)
	{
		// The hero is fetched once and shared by all entities. When it is null the bonus is still
		// applied, but no attack is forced.
		CombatEntity aliveHero = GetAliveHero();
		List<CombatEntity> allEntitiesFromSpawner = GetAllEntitiesFromSpawner(my_int);
		foreach (CombatEntity item in allEntitiesFromSpawner)
		{
			// Dead entities are skipped, so they receive neither the bonus nor an attack order.
			if (!item.IsAlive)
			{
				continue;
			}
			if (GetMissionDifficulty() == 1)
			{
				item.CurrentData.AddStatBonus(StatType.Damage, 0.24f);
				if (aliveHero != null)
				{
					item.PushOnDefaultOrSwapState(CombatState.Attacking, new CombatEvent(CombatEventType.Params, aliveHero));
				}
			}
			if (GetMissionDifficulty() == 2)
			{
				item.CurrentData.AddStatBonus(StatType.Damage, 0.18f);
				if (aliveHero != null)
				{
					item.PushOnDefaultOrSwapState(CombatState.Attacking, new CombatEvent(CombatEventType.Params, aliveHero));
				}
			}
			if (GetMissionDifficulty() == 3)
			{
				item.CurrentData.AddStatBonus(StatType.Damage, 0.12f);
				if (aliveHero != null)
				{
					item.PushOnDefaultOrSwapState(CombatState.Attacking, new CombatEvent(CombatEventType.Params, aliveHero));
				}
			}
		}
	}
}
