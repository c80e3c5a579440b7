/*
 * Runs a survival mission around a stationary cart. Setup places sentries chosen by difficulty, a
 * repeating Road1 spawner, the cart, a food box, a loot box and passive animals. An ambush opens
 * once, either when a group from the Road1 spawner tracked in m_sentryID02 is destroyed or when a
 * player-controllable entity enters the Middle collider. m_check records that the ambush has
 * opened, so the other trigger then does nothing. After that, OnGroupDestroyed runs two separate
 * chains, swordsmen and archers, in which each destroyed group spawns the next one a single time,
 * with sizes and delays set by difficulty.
 */
using UnityEngine;
using System;

public class DynamicMissionSurviveStationaryCartAmbush : SurvivalMission
{
	public DynamicMissionSurviveStationaryCartAmbush()
	{
	}

	/// <summary>
	/// ID of the Road1 spawner whose destroyed group opens the ambush. It stays -1 if the
	/// difficulty is below 1, because then no setup block runs.
	/// </summary>
	private int	m_sentryID02 = -1;
	/// <summary>
	/// m_Swordsmen01ID tracks the swordsmen opener and m_Archery01ID tracks the
	/// archers-with-leader opener of the ambush.
	/// </summary>
	private int	m_Archery01ID = -1;
	private int	m_Swordsmen01ID = -1;

	/// <summary>
	/// Follow-up spawner IDs, each set once. The odd numbers continue the swordsmen chain
	/// (Swordsmen01, then 01, 03, 05, 07, 09) and the even numbers the archer chain (Archery01,
	/// then 02, 04, 06, 08, 10). A -1 test on the target ID stops a link from being created twice.
	/// Nothing follows 09 or 10, so each chain adds at most five groups.
	/// </summary>
	private int	m_BackupID01 = -1;
	private int	m_BackupID02 = -1;
	private int	m_BackupID03 = -1;
	private int	m_BackupID04 = -1;
	private int	m_BackupID05 = -1;
	private int	m_BackupID06 = -1;
	private int	m_BackupID07 = -1;
	private int	m_BackupID08 = -1;
	private int	m_BackupID09 = -1;
	private int	m_BackupID10 = -1;

	/// <summary>
	/// -1 until the ambush opener has been spawned and 0 afterwards. OnGroupDestroyed and
	/// OnEntityEntered both test and set it, so the opener is created once.
	/// </summary>
	private int m_check = -1;

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// 2 minutes gives 120 seconds of survival time at medium difficulty.
		return TimeSpan.FromMinutes(2.0f);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// The setup blocks test difficulty equal to 1, equal to 2, and 3 or more. They differ in
		// sentry sizes, the Road1 timing and, from 3 on, archers on Sentry8.
		if (GetMissionDifficulty() == 1)
		{			
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Sentry5",
				PathReversed=true,
				EnemyNumber=1,
				TotalGroupsToSpawn=1,
			});

			// Road1 spawner at difficulty 1: two swordsmen, with InitialDelay 12, SpawnDelay 30
			// and TotalGroupsToSpawn 0. Only this spawner's ID is kept, because destroying its
			// group is one of the ambush triggers.
			m_sentryID02 = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Road1",
				PathReversed=true,
				EnemyNumber=2,
				TotalGroupsToSpawn=0,
				InitialDelay=12.0f,
				SpawnDelay=30.0f
			});

			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Sentry8",
				PathReversed=true,
				EnemyNumber=1,
				TotalGroupsToSpawn=1,
			});
		}

		if (GetMissionDifficulty() == 2)
		{			
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Sentry5",
				PathReversed=true,
				EnemyNumber=2,
				TotalGroupsToSpawn=1,
			});
			
			// At difficulty 2 the Road1 groups have one swordsman instead of two, with
			// InitialDelay 14 and SpawnDelay 34. The Sentry5 and Sentry8 groups get two swordsmen
			// each.
			m_sentryID02 = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Road1",
				PathReversed=true,
				EnemyNumber=1,
				TotalGroupsToSpawn=0,
				InitialDelay=14.0f,
				SpawnDelay=34.0f
			});
			
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Sentry8",
				PathReversed=true,
				EnemyNumber=2,
				TotalGroupsToSpawn=1,
			});
		}

		if (GetMissionDifficulty() >= 3)
		{			
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Sentry5",
				PathReversed=true,
				EnemyNumber=1,
				TotalGroupsToSpawn=1,
			});
			
			m_sentryID02 = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Road1",
				PathReversed=true,
				EnemyNumber=2,
				TotalGroupsToSpawn=0,
				InitialDelay=14.0f,
				SpawnDelay=34.0f
			});
			
			// From difficulty 3 the Sentry8 group is three archers instead of swordsmen.
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="ArchersBasic",
				PathName="Sentry8",
				PathReversed=true,
				EnemyNumber=3,
				TotalGroupsToSpawn=1,
			});
		}

		// The cart is deployed at the enemy level. The food and loot boxes use EnemyConfig with
		// only CharID and PathName set.
		DeployEnemy("StationaryCart", "ObjectLarge4", false, GetMission().GetEnemyLevel());//Large4
		DeployEnemy(new EnemyConfig() {
			CharID="FoodBox",
			PathName="ObjectLarge2"
		});
		DeployEnemy(new EnemyConfig() {
			CharID="LootBox",
			PathName="ObjectSmall3"
		});	
		// Passive animal spawners at fixed level 1, with their delays drawn once here from
		// FGRandom.
		CreateSpawner(new SpawnConfig() {
			GroupType=EnemyGroupType.AnimalPassiveEasy,
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			InitialDelay=FGRandom.GetRandomFloat(15, 45),
			SpawnDelay=FGRandom.GetRandomFloat(30, 60),
			TotalGroupsToSpawn=0,
			EnemyLevel=1
		});
		
		CreateSpawner(new SpawnConfig() {
			GroupType=EnemyGroupType.AnimalPassiveHard,
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			InitialDelay=FGRandom.GetRandomFloat(15, 45),
			SpawnDelay=FGRandom.GetRandomFloat(30, 60),
			TotalGroupsToSpawn=0,
			EnemyLevel=1
		});

	}

	protected override void OnPlayerDeployed()
	{
		StartSurvivalTimer();
	}

	/// <summary>
	/// The three difficulty blocks share one structure: an opener when a Road1 group is destroyed
	/// before the ambush has opened, then the chain links. A link fires only if spawnerID equals
	/// the previous link's ID and the next link's ID is still -1.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (GetMissionDifficulty() == 1)
		{
			// The single & evaluates both comparisons, and with bool operands the result equals
			// that of &&. Because m_check is set first, later Road1 destructions and the Middle
			// collider no longer open the ambush.
			if (m_sentryID02 == spawnerID & m_check == -1){
				m_check = 0;
				// Difficulty 1 opener: two swordsmen on Road2 with no delay, and three archers
				// with a leader on Road1 after 10.
				m_Swordsmen01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=0,
					EnemyNumber=2,
					TotalGroupsToSpawn = 1
				});

				m_Archery01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road1",
					PathReversed=false,
					InitialDelay=10,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			
			// Worked example at difficulty 1: destroying the opener swordsmen spawns five
			// swordsmen after 3. Destroying those spawns four (Backup03), then five (05), four
			// (07) and four (09), after which the swordsmen chain stops.
			if (m_Swordsmen01ID == spawnerID && m_BackupID01 == -1)
			{
				m_BackupID01 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=3,
					EnemyNumber=5,
					TotalGroupsToSpawn = 1
				});
			}
			// At difficulty 1 the archer chain goes 4 on Road2, then 3, 3, 3 and 3, each after 3.
			if (m_Archery01ID == spawnerID && m_BackupID02 == -1)
			{
				m_BackupID02 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=3,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID01 == spawnerID && m_BackupID03 == -1)
			{
				m_BackupID03 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=3,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID02 == spawnerID && m_BackupID04 == -1)
			{
				// From the second archer link on, groups take a Bush path by type with a random
				// direction instead of a named path.
				m_BackupID04 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID03 == spawnerID && m_BackupID05 == -1)
			{
				m_BackupID05 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=3,
					EnemyNumber=5,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID04 == spawnerID && m_BackupID06 == -1)
			{
				m_BackupID06 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID05 == spawnerID && m_BackupID07 == -1)
			{
				m_BackupID07 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=3,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID06 == spawnerID && m_BackupID08 == -1)
			{
				m_BackupID08 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID07 == spawnerID && m_BackupID09 == -1)
			{
				m_BackupID09 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=3,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID08 == spawnerID && m_BackupID10 == -1)
			{
				m_BackupID10 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=3,
					TotalGroupsToSpawn = 1
				});
			}
		}
		/*
		*mission diff medium
		*/
		if (GetMissionDifficulty() == 2)
		{
			// The difficulty 2 opener delays the swordsmen by 4 and the archers by 14.
			if (m_sentryID02 == spawnerID & m_check == -1){
				m_check = 0;
				m_Swordsmen01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=4,
					EnemyNumber=2,
					TotalGroupsToSpawn = 1
				});
				
				m_Archery01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road1",
					PathReversed=false,
					InitialDelay=14,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
					
			// Difficulty 2 links wait 7 instead of 3. Swordsmen go 4, 3, 4, 4, 3 and archers 3, 3,
			// 4, 3, 2.
			if (m_Swordsmen01ID == spawnerID && m_BackupID01 == -1)
			{
				m_BackupID01 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_Archery01ID == spawnerID && m_BackupID02 == -1)
			{
				m_BackupID02 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID01 == spawnerID && m_BackupID03 == -1)
			{
				m_BackupID03 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID02 == spawnerID && m_BackupID04 == -1)
			{
				m_BackupID04 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID03 == spawnerID && m_BackupID05 == -1)
			{
				m_BackupID05 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID04 == spawnerID && m_BackupID06 == -1)
			{
				m_BackupID06 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=4,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID05 == spawnerID && m_BackupID07 == -1)
			{
				m_BackupID07 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID06 == spawnerID && m_BackupID08 == -1)
			{
				m_BackupID08 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID07 == spawnerID && m_BackupID09 == -1)
			{
				m_BackupID09 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID08 == spawnerID && m_BackupID10 == -1)
			{
				m_BackupID10 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=2,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
		}

		/*
		*mission diff hard
		*/
		if (GetMissionDifficulty() >= 3)
		{
			// The opener for difficulty 3 or more sends the swordsmen with no delay and the
			// archers after 17.
			if (m_sentryID02 == spawnerID & m_check == -1){
				m_check = 0;
				m_Swordsmen01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=0,
					EnemyNumber=2,
					TotalGroupsToSpawn = 1
				});
				
				m_Archery01ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road1",
					PathReversed=false,
					InitialDelay=17,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			
			// At this difficulty links also wait 7. Swordsmen go 4, 4, 4, 3, 3 and archers 2, 3,
			// 2, 2, 2.
			if (m_Swordsmen01ID == spawnerID && m_BackupID01 == -1)
			{
				m_BackupID01 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_Archery01ID == spawnerID && m_BackupID02 == -1)
			{
				m_BackupID02 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=2,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID01 == spawnerID && m_BackupID03 == -1)
			{
				m_BackupID03 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID02 == spawnerID && m_BackupID04 == -1)
			{
				m_BackupID04 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=3,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID03 == spawnerID && m_BackupID05 == -1)
			{
				m_BackupID05 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=4,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID04 == spawnerID && m_BackupID06 == -1)
			{
				m_BackupID06 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=2,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID05 == spawnerID && m_BackupID07 == -1)
			{
				m_BackupID07 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=true,
					InitialDelay=7,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID06 == spawnerID && m_BackupID08 == -1)
			{
				m_BackupID08 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=2,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
			if (m_BackupID07 == spawnerID && m_BackupID09 == -1)
			{
				m_BackupID09 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="SwordsmenBasic",
					PathName="Road2",
					PathReversed=false,
					InitialDelay=7,
					EnemyNumber=3,
					TotalGroupsToSpawn = 1
				});
			}
			// Backup10 is the last archer link, and destroying it starts nothing further.
			if (m_BackupID08 == spawnerID && m_BackupID10 == -1)
			{
				m_BackupID10 = CreateSpawner(new SpawnConfig() {
					EnemyGroupBaseName="ArchersWithLeader",
					PathType=ECombatPathType.Bush,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=2,
					InitialDelay=7,
					TotalGroupsToSpawn = 1
				});
			}
		}
	}

	/// <summary>
	/// Second ambush trigger, checked after the base handler runs. It uses one fixed opener for
	/// every difficulty: two swordsmen with no delay and two archers after 10. The chains then
	/// continue in OnGroupDestroyed according to difficulty.
	/// </summary>
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		// m_check is the flag shared with OnGroupDestroyed, so whichever trigger comes first opens
		// the ambush and the other is ignored.
		if (entity.IsPlayerControllable && collider == "Middle" && m_check == -1){
			m_check = 0;
			m_Swordsmen01ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathName="Road2",
				PathReversed=true,
				InitialDelay=0,
				EnemyNumber=2,
				TotalGroupsToSpawn = 1
			});
			
			m_Archery01ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="ArchersWithLeader",
				PathName="Road1",
				PathReversed=false,
				InitialDelay=10,
				EnemyNumber=2,
				TotalGroupsToSpawn = 1
			});
		}
	}
}
