/*
 * Configures a hostage-rescue mission with six enemy spawners plus two animal spawners. Whenever
 * one of the six tracked groups is destroyed, OnGroupDestroyed creates a fresh spawner of the same
 * kind and stores its new ID, so each stream keeps refilling for the whole mission.
 */
using System;
using UnityEngine;

public class DynamicMissionHeavyChase : HostageRescueMission
{

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// One minute fifteen seconds, that is 75 seconds.
		return new TimeSpan(0, 1, 15);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		this.m_Swordsmen01ID = this.SpawnDefaultUnit("SwordsmenBasic", 3, ECombatPathType.Road, 18f);
		this.m_Archers01ID = this.SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Bush, 35f);
		this.m_AandS01ID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 12f);
		// The three extra arguments are repeated unchanged when this group is replaced in
		// OnGroupDestroyed.
		this.m_Heavey01ID = this.SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Road, 50f, 0f, 1, true);
		this.m_Heavey02ID = this.SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Refuge, 70f);
		this.m_Alchemists01ID = this.SpawnDefaultUnit("AlchemistBasic", 1, ECombatPathType.Bush, 60f);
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
	/// Replacing each stored ID with the new spawner's ID lets the replacement's own destruction
	/// match here again.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (spawnerID == this.m_Swordsmen01ID)
		{
			// Replacement delays differ from setup: swordsmen 18 to 19, archers 35 to 29, mixed 12
			// to 11, and the heavies and alchemist drop to 21.
			this.m_Swordsmen01ID = this.SpawnDefaultUnit("SwordsmenBasic", 3, ECombatPathType.Road, 19f);
		}
		if (spawnerID == this.m_Archers01ID)
		{
			this.m_Archers01ID = this.SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Bush, 29f);
		}
		if (spawnerID == this.m_AandS01ID)
		{
			this.m_AandS01ID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 11f);
		}
		if (spawnerID == this.m_Heavey01ID)
		{
			this.m_Heavey01ID = this.SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Road, 21f, 0f, 1, true);
		}
		if (spawnerID == this.m_Heavey02ID)
		{
			this.m_Heavey02ID = this.SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Refuge, 21f);
		}
		if (spawnerID == this.m_Alchemists01ID)
		{
			this.m_Alchemists01ID = this.SpawnDefaultUnit("AlchemistBasic", 1, ECombatPathType.Bush, 21f);
		}
	}

	/// <summary>
	/// Current spawner ID for each tracked stream, replaced on every respawn.
	/// </summary>
	private int m_Swordsmen01ID = -1;

	private int m_Archers01ID = -1;

	private int m_AandS01ID = -1;

	private int m_Heavey01ID = -1;

	private int m_Heavey02ID = -1;

	private int m_Alchemists01ID = -1;
}
