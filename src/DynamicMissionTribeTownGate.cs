/*
 * Runs a gate-opening mission: the player holds a crank, and completion rises toward a 40-second
 * total use time. Update slides the two gate leaves apart in proportion to GetCompletionPercentage
 * and plays their open animation while the crank is in use. On deployment the Intro coroutine runs
 * a cutscene and hands over to the objectives stage. The first player-controllable entity to enter
 * the "Upper" collider starts two defence spawners, once. Setup scales the guard posts by
 * difficulty.
 */
using System;
using System.Collections;
using UnityEngine;

public class DynamicMissionTribeTownGate : UseObjectMission
{
	private CombatEntity gate1;

	private CombatEntity gate2;

	/// <summary>
	/// X position of gate1 at setup; both leaves are offset from this same value.
	/// </summary>
	private float m_xstartGate;

	private TreeCamera m_camera;

	private bool DefenceStart;

	/// <summary>
	/// -1 until OnMissionSetup stores the difficulty; StartDefence uses it in its delays.
	/// </summary>
	private int Missiondifficulty = -1;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise(string.Empty);
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_USEOBJECT_GATE_DESC"), new object[0]);
	}

	protected override float GetTotalUseTime()
	{
		return 40f;
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	/// <summary>
	/// Returns 24 hours as the medium-difficulty survival time; with SucceedOnTimeOut false,
	/// running out of time does not win.
	/// </summary>
	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		return new TimeSpan(24, 0, 0);
	}

	protected override string GetAreaProgress()
	{
		// Appends the completion value followed by "%".
		return StringLocalisation.Localise("STRING_MISSIONTYPE_USEOBJECT_GATE_DESC") + ": " + this.GetCompletionPercentage() + "%";
	}

	protected override bool SucceedOnTimeOut()
	{
		return false;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		this.Missiondifficulty = this.GetMissionDifficulty();
		this.m_camera = this.m_combatController.CombatCamera;
		this.CreateUseObject(new EnemyConfig
		{
			CharID = "ObjectCrank",
			PathName = "ObjectLarge1"
		});
		// Both leaves are deployed as level-20 passive allies on the same QuestGate1 path.
		this.gate1 = this.DeployEnemy(new EnemyConfig
		{
			CharID = "SwampGateLeft",
			EnemyLevel = 20,
			PathName = "QuestGate1",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Passive
		});
		this.gate2 = this.DeployEnemy(new EnemyConfig
		{
			CharID = "SwampGateRight",
			EnemyLevel = 20,
			PathName = "QuestGate1",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Passive
		});
		// Read after deployment, so it is the leaf's placed position before any sliding.
		this.m_xstartGate = this.gate1.transform.position.x;
		this.m_camera.PointTo(this.gate1.transform.position, false, true, 1f);
		this.DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower",
			PathName = "ObjectLarge3"
		});
		// Difficulty 3 puts an alchemist group at Sentry12 and two archers at Sentry13; otherwise
		// each post holds one enemy.
		if (this.Missiondifficulty == 3)
		{
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Sentry12",
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
		}
		else
		{
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Sentry12",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1
			});
		}
		if (this.Missiondifficulty == 3)
		{
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Sentry13",
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
		}
		else
		{
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Sentry13",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1
			});
		}
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry8",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "Patrol1",
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1
		});
		this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry2",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry4",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1
		});
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		// The intro starts before player groups are hidden; both happen in the same frame.
		base.StartCoroutine(this.Intro());
		base.SetAllPlayerGroupsVisible(false);
	}

	/// <summary>
	/// Pushes the cutscene stage and pauses the timer for the hero's line. It then resumes, pans
	/// the camera to _DMCameraStart over two seconds, waits those two seconds, queues
	/// SHOWOBJECTIVES and pops the cutscene stage.
	/// </summary>
	private IEnumerator Intro()
	{
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_DYNAMIC_TRIBE_GATE_HERO1"), this.GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_camera.PointTo(this.Page.GetPathByName("_DMCameraStart").transform.position, false, true, 2f);
		yield return new WaitForSeconds(2f);
		this.m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		this.m_combatController.PopStage();
		yield break;
	}

	protected override void Update()
	{
		base.Update();
		// Travel is sprite width × −1.5 / 100, e.g. width 200 gives −3 for gate1 and +3 for gate2.
		// Scaling both by completion moves the leaves in opposite directions from the shared start
		// x.
		float gate1Travel = this.gate1.GetComponentInChildren<exSprite>().width * -1.5f / 100f;
		float gate1Offset = gate1Travel * this.GetCompletionPercentage();
		this.gate1.transform.position = new Vector3(this.m_xstartGate + gate1Offset, this.gate1.transform.position.y, this.gate1.transform.position.z);
		float gate2Travel = this.gate2.GetComponentInChildren<exSprite>().width * 1.5f / 100f;
		float gate2Offset = gate2Travel * this.GetCompletionPercentage();
		this.gate2.transform.position = new Vector3(this.m_xstartGate + gate2Offset, this.gate2.transform.position.y, this.gate2.transform.position.z);
		// The open animation plays only while the crank is being used and stops as soon as use
		// stops.
		if (this.IsInUse)
		{
			this.gate1.Controller.PlayAnimationWithCheck("Open");
			this.gate2.Controller.PlayAnimationWithCheck("Open");
		}
		else
		{
			this.gate1.Controller.StopAnimation();
			this.gate2.Controller.StopAnimation();
		}
	}

	/// <summary>
	/// Delays shrink as difficulty rises: difficulty 3 gives an 8 s spawn delay for the first
	/// spawner and a 12 s first group for the second; difficulty 1 gives 10 s and 14 s.
	/// </summary>
	private void StartDefence()
	{
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "Bush1v",
			EnemyNumber = 4,
			PathReversed = false,
			TotalGroupsToSpawn = 3,
			SpawnDelay = (float)(11 - this.Missiondifficulty)
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Bush1v",
			EnemyNumber = 3,
			PathReversed = true,
			TotalGroupsToSpawn = 3,
			InitialDelay = (float)(15 - this.Missiondifficulty),
			SpawnDelay = 10f
		});
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Only player-controllable entities in the "Upper" collider count, and DefenceStart keeps
		// the waves from being created twice.
		if (entity.IsPlayerControllable && collider == "Upper" && !this.DefenceStart)
		{
			this.DefenceStart = true;
			this.StartDefence();
		}
	}
}
