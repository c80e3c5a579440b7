/*
 * Runs a gate-destruction mission. Setup places the destroyable gate, raises its Defense by
 * difficulty and adds a garrison and an archery tower. The first time the gate loses any health,
 * Update launches the first set of three reinforcement spawners. OnGroupDestroyed counts groups
 * destroyed from the active set. After three, it resets the count and launches the other set, so
 * the two sets keep alternating.
 */
using UnityEngine;

public class DynamicMissionTribeTownBreakIn : DestroyObjectsMission
{
	/// <summary>
	/// Spawner ids for the six reinforcement spawners; each is -1 until its set is first launched
	/// and is overwritten on every relaunch.
	/// </summary>
	private int m_Reinforcement1 = -1;

	private int m_Reinforcement2 = -1;

	private int m_Reinforcement3 = -1;

	private int m_Reinforcement4 = -1;

	private int m_Reinforcement5 = -1;

	private int m_Reinforcement6 = -1;

	private CombatEntity m_Gate;

	/// <summary>
	/// Latch so the gate damage starts reinforcements only once.
	/// </summary>
	private bool GateReinforcementsSpawn;

	/// <summary>
	/// Destroyed reinforcement groups since the last set was launched; reset to 0 at three.
	/// </summary>
	private int killCount;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		this.m_Gate = this.CreateDestroyableUnit("VillageGate", "DM_Gate", base.GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent);
		// Difficulty 3 adds 0.5 Defense and difficulty 2 adds 0.25; other values add nothing.
		if (this.GetMissionDifficulty() == 3)
		{
			this.m_Gate.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
		}
		else if (this.GetMissionDifficulty() == 2)
		{
			this.m_Gate.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
		}
		this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry1"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry2"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry3"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			EnemyNumber = 3,
			PathName = "Patrol4"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			EnemyNumber = 2,
			PathName = "Patrol5"
		});
		// The archery tower is deployed directly, not through a spawner.
		this.DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTowerEasy",
			PathName = "ObjectLarge4"
		});
	}

	protected virtual void Update()
	{
		// Polled every frame; any damage below full health starts set 1.
		if (this.m_Gate.GetHealthNormalised() < 1f && !this.GateReinforcementsSpawn)
		{
			this.GateReinforcementsSpawn = true;
			this.StartSpawningGateReinforcements1();
		}
	}

	/// <summary>
	/// Set 1: dogs with a handler, then an alchemist and archers at longer spawn delays, all on
	/// Bush1.
	/// </summary>
	private void StartSpawningGateReinforcements1()
	{
		this.m_Reinforcement1 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			EnemyNumber = 2,
			PathName = "Bush1",
			PathReversed = true
		});
		this.m_Reinforcement2 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			EnemyNumber = 1,
			SpawnDelay = 15f,
			PathName = "Bush1"
		});
		this.m_Reinforcement3 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			EnemyNumber = 2,
			SpawnDelay = 20f,
			PathReversed = true,
			PathName = "Bush1"
		});
	}

	/// <summary>
	/// Set 2: swordsmen, archers and a heavy swordsman on Bush1; launched only from
	/// OnGroupDestroyed.
	/// </summary>
	private void StartSpawningGateReinforcements2()
	{
		this.m_Reinforcement4 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 2,
			PathName = "Bush1",
			PathReversed = true,
			SpawnDelay = 6f
		});
		this.m_Reinforcement5 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			EnemyNumber = 2,
			SpawnDelay = 15f,
			PathName = "Bush1"
		});
		this.m_Reinforcement6 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			EnemyNumber = 1,
			InitialDelay = 5f,
			SpawnDelay = 20f,
			PathReversed = true,
			PathName = "Bush1"
		});
	}

	/// <summary>
	/// Example: when all three set-1 groups are destroyed, killCount reaches 3, resets to 0 and set
	/// 2 starts; three set-2 groups later, set 1 starts again.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (spawnerID == this.m_Reinforcement1 || spawnerID == this.m_Reinforcement2 || spawnerID == this.m_Reinforcement3)
		{
			this.killCount++;
			if (this.killCount >= 3)
			{
				this.killCount = 0;
				this.StartSpawningGateReinforcements2();
			}
		}
		if (spawnerID == this.m_Reinforcement4 || spawnerID == this.m_Reinforcement5 || spawnerID == this.m_Reinforcement6)
		{
			this.killCount++;
			if (this.killCount >= 3)
			{
				this.killCount = 0;
				this.StartSpawningGateReinforcements1();
			}
		}
	}

	/// <summary>
	/// Left empty, so collider entries trigger nothing in this mission.
	/// </summary>
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
	}
}
