/*
 * Runs a kill-the-leaders mission. Two leaders are placed at setup, and as kills mount, more
 * leaders are deployed and sent along patrol paths with a swordsman escort. OnEntityDestroyed
 * counts dead leaders and triggers completion at m_leadersToKill. SetupLeader records the escort
 * spawner's ID, and OnGroupDeployed sends that spawner's group along pathToFollow, so pathToFollow
 * must be set before SetupLeader is called.
 */
using System.Collections.Generic;

public class DynamicMissionOverthrowingTheirLeaders : KillEnemiesMission
{
	/// <summary>
	/// Every leader deployed, in deploy order; the Leaders[2], [3] and [4] lookups depend on that
	/// order.
	/// </summary>
	private List<CombatEntity> Leaders = new List<CombatEntity>();

	private int MissionDifficulty;

	private int m_leadersKilled;

	private int m_leadersToKill = 4;

	private int m_leaderSpawn;

	/// <summary>
	/// ID of the most recent SetupLeader escort spawner; -1 matches nothing until then.
	/// </summary>
	private int spawner = -1;

	private string pathToFollow;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 1000;
	}

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ENEMY_LEADERS") + ": " + string.Format("{0}/{1}", m_leadersKilled, m_leadersToKill);
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ENEMY_LEADERS");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		MissionDifficulty = GetMissionDifficulty();
		if (MissionDifficulty == 3)
		{
			// Difficulty 3 deploys 2 + 1 + 2 = 5 leaders, other difficulties 2 + 1 + 1 = 4,
			// matching the target.
			m_leadersToKill = 5;
		}
		DeployEnemy(new EnemyConfig
		{
			CharID = "TentLarge",
			PathName = "ObjectLarge1"
		});
		Leaders.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsmanMedium",
			PathName = "ObjectLarge2"
		}));
		Leaders.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsmanMedium",
			PathName = "Patrol4"
		}));
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			TotalGroupsToSpawn = 10,
			SpawnDelay = 50f,
			InitialDelay = 3f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry1",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry8",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "Sentry11",
			EnemyNumber = 4
		});
		foreach (CombatEntity leader in Leaders)
		{
			AddMarker(leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), UnityEngine.Vector3.zero, ObjectiveType.None, true);
			// Escort size is difficulty + 1, e.g. 3 swordsmen at difficulty 2, placed on the
			// leader's own path.
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = leader.Path.name,
				EnemyNumber = MissionDifficulty + 1
			});
		}
	}

	public override void OnGroupDeployed(int spawnerID, CombatGroup group)
	{
		// Only the spawner recorded by the latest SetupLeader call is redirected.
		if (spawnerID != spawner)
		{
			return;
		}
		foreach (CombatEntity member in group.GetMembers())
		{
			member.GoAndFollowPath(Page.GetPathByName(pathToFollow), false, false);
			member.IgnorePathActions = true;
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Only dead leaders count; other destroyed entities return early.
		if (!entity.IsDead || !Leaders.Contains(entity))
		{
			return;
		}
		m_leadersKilled++;
		if (m_leadersKilled >= m_leadersToKill)
		{
			TriggerMissionComplete();
		}
		// The else-if lets one kill trigger at most one reinforcement step. The second kill
		// deploys Leaders[2], and a later third kill deploys Leaders[3], plus Leaders[4] on
		// difficulty 3.
		if (m_leadersKilled >= 2 && m_leaderSpawn == 0)
		{
			m_leaderSpawn++;
			Leaders.Add(DeployEnemy(new EnemyConfig
			{
				CharID = "HeavySwordsmanMedium",
				PathType = ECombatPathType.Bush
			}));
			pathToFollow = "Patrol1";
			SetupLeader(Leaders[2], false);
		}
		else if (m_leadersKilled >= 3 && m_leaderSpawn == 1)
		{
			m_leaderSpawn++;
			Leaders.Add(DeployEnemy(new EnemyConfig
			{
				CharID = "HeavySwordsmanMedium",
				PathType = ECombatPathType.Road
			}));
			pathToFollow = "Patrol4";
			SetupLeader(Leaders[3], false);
			if (MissionDifficulty == 3)
			{
				Leaders.Add(DeployEnemy(new EnemyConfig
				{
					CharID = "HeavySwordsmanMedium",
					PathType = ECombatPathType.Road,
					PathReversed = true
				}));
				pathToFollow = "Patrol5";
				SetupLeader(Leaders[4], true);
			}
		}
	}

	/// <summary>
	/// Marks the leader, creates its escort on the leader's deploy path and records that spawner.
	/// It then sends the leader along pathToFollow with its path actions ignored.
	/// </summary>
	private void SetupLeader(CombatEntity leader, bool pathReversed)
	{
		AddMarker(leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), UnityEngine.Vector3.zero, ObjectiveType.None, true);
		spawner = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = leader.Path.name,
			PathReversed = pathReversed,
			EnemyNumber = MissionDifficulty + 1
		});
		leader.GoAndFollowPath(Page.GetPathByName(pathToFollow), false, false);
		leader.IgnorePathActions = true;
	}
}
