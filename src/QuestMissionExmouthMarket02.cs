/*
 * Runs a scripted market-defence stage on top of KillEnemiesMission. Setup deploys hidden ally
 * villagers, two ally market stalls and supply boxes, and an intro dialogue plays once the party
 * is deployed. When a player-controlled unit enters the "_Quest_Middle" volume, ten delayed enemy
 * spawners start, and four seconds later Update makes the villagers flee and marks the stalls for
 * protection. Update, OnGroupDestroyed and OnEntityDestroyed share one-shot bool latches and
 * spawner IDs: ten kills bring in allied reinforcements, destroying all ten spawner groups plays a
 * closing dialogue and completes the mission, and losing either stall fails it.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionExmouthMarket02 : KillEnemiesMission
{
	/// <summary>
	/// One-shot request that Update handles in a single frame and then clears; set only once the
	/// flee delay has elapsed.
	/// </summary>
	private bool m_makeVillagersFlee;

	/// <summary>
	/// One-shot request to deploy the four allied reinforcements; Update clears it right after
	/// deploying them.
	/// </summary>
	private bool m_makeRogueEnter;

	/// <summary>
	/// Set when the party first reaches "_Quest_Middle" and the spawners are created; it also
	/// starts the flee countdown.
	/// </summary>
	private bool my_check;

	/// <summary>
	/// Set once every patrol spawner group is destroyed, so SaraCutscene is started only once.
	/// </summary>
	private bool my_check2;

	/// <summary>
	/// Guard inside SaraCutscene so its body runs at most once, even if the coroutine were started
	/// again.
	/// </summary>
	private bool my_check3;

	/// <summary>
	/// Set when the reinforcements are deployed; objective text then moves to the page-three
	/// objective.
	/// </summary>
	private bool my_check4;

	/// <summary>
	/// Set when the villagers flee; objective and progress text stop showing the waypoint distance.
	/// </summary>
	private bool my_check5;

	/// <summary>
	/// Latch for the ten-kill threshold, so the reinforcements are requested only once.
	/// </summary>
	private bool my_check6;

	/// <summary>
	/// Set when my_Timer has captured the mission time at which the party entered the middle.
	/// </summary>
	private bool my_check7;

	/// <summary>
	/// Latch so the four-second flee trigger fires only once.
	/// </summary>
	private bool my_check8;

	/// <summary>
	/// Reinforcements deployed by Update; SaraCutscene later sends any that are non-null along
	/// "_Quest_Flee5".
	/// </summary>
	private CombatEntity RogueSpawners01;

	private CombatEntity RogueSpawners02;

	private CombatEntity RogueSpawners03;

	private CombatEntity RogueSpawners04;

	/// <summary>
	/// Invisible ally villagers on patrol and sentry paths until Update sends them along flee
	/// paths.
	/// </summary>
	private CombatEntity VillagerSpawners01;

	private CombatEntity VillagerSpawners02;

	private CombatEntity VillagerSpawners03;

	private CombatEntity VillagerSpawners04;

	private CombatEntity VillagerSpawners05;

	private CombatEntity VillagerSpawners06;

	/// <summary>
	/// Ally market stalls; if either is destroyed, OnEntityDestroyed starts LostCutscene and the
	/// mission fails.
	/// </summary>
	private CombatEntity StallMarkerSpawners01;

	private CombatEntity StallMarkerSpawners03;

	/// <summary>
	/// Mission time captured when my_check is first seen; the flee trigger compares against it.
	/// </summary>
	private float my_Timer = -1f;

	/// <summary>
	/// Spawner IDs: -1 means not created yet, and OnGroupDestroyed overwrites a matching ID with
	/// -10 to mark that group destroyed. Update waits for all ten to read -10.
	/// </summary>
	private int m_Patrol1 = -1;

	private int m_Patrol2 = -1;

	private int m_Patrol3 = -1;

	private int m_Patrol4 = -1;

	private int m_Patrol5 = -1;

	private int m_Patrol6 = -1;

	private int m_Patrol7 = -1;

	private int m_Patrol8 = -1;

	private int m_Patrol9 = -1;

	private int m_Patrol10 = -1;

	/// <summary>
	/// Chooses in GetDistanceLeft between the nearest unit outside the volume (true) and the
	/// farthest unit (false).
	/// </summary>
	protected bool CompleteWhenOneEnters = true;

	/// <summary>
	/// Protect markers placed over the stalls when the villagers flee, removed by either closing
	/// cutscene.
	/// </summary>
	private GameObject StallMarker01;

	private GameObject StallMarker02;

	/// <summary>
	/// Hero entities cached in OnPlayerDeployed and reset to null in OnEntityDestroyed when they
	/// die.
	/// </summary>
	private CombatEntity playerRobin;

	private CombatEntity playerLucius;

	private CombatEntity playerTurk;

	private CombatEntity playerEmelia;

	/// <summary>
	/// The "Top" trigger volume that is the waypoint target; its GameObject is deactivated once the
	/// villagers flee.
	/// </summary>
	private Collider m_collider;

	protected override string GetMissionObjectivesDescription()
	{
		// Objective text follows the stage order: reach the waypoint, then the second objective
		// until reinforcements arrive, then page three.
		if (!my_check5)
		{
			return StringLocalisation.Localise("STRING_QUEST26_PAGE2_OBJECTIVE_01");
		}
		if (!my_check4)
		{
			return StringLocalisation.Localise("STRING_QUEST26_PAGE2_OBJECTIVE_02");
		}
		return StringLocalisation.Localise("STRING_QUEST26_PAGE3_OBJECTIVE_01");
	}

	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return true;
	}

	protected override string GetAreaProgress()
	{
		if (!my_check5)
		{
			// Shows the waypoint distance from GetDistanceLeft until the villagers have fled.
			return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " " + GetDistanceLeft() + "m";
		}
		if (!my_check4)
		{
			return StringLocalisation.Localise("STRING_QUEST26_PAGE2_OBJECTIVE_02");
		}
		return StringLocalisation.Localise("STRING_QUEST26_PAGE3_OBJECTIVE_01");
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// The kill target is set to 1000; this class ends the mission itself through
		// TriggerMissionComplete and TriggerMissionFailed.
		return 1000;
	}

	private int GetDistanceLeft()
	{
		float num = 0f;
		System.Collections.Generic.List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();
		// Only controllable members count. In this branch, units already inside the bounds are
		// skipped and the smallest squared distance wins.
		if (CompleteWhenOneEnters)
		{
			// Starts at MaxValue, so it stays there when every controllable unit is inside the
			// volume (or none exist), and the result is then 0.
			num = float.MaxValue;
			foreach (CombatGroup item in playerGroups)
			{
				foreach (CombatEntity member in item.GetMembers())
				{
					if (member.IsControllable && !m_collider.bounds.Contains(member.transform.position))
					{
						Vector3 position = m_collider.ClosestPointOnBounds(member.transform.position);
						float sqrDistanceBetween = CombatEntity.GetSqrDistanceBetween(member.transform.position, position);
						if (sqrDistanceBetween < num)
						{
							num = sqrDistanceBetween;
						}
					}
				}
			}
		}
		else
		{
			// Farthest-unit branch: it keeps the largest squared distance, so 0 here means
			// everyone is at or inside the bounds.
			num = 0f;
			foreach (CombatGroup item2 in playerGroups)
			{
				foreach (CombatEntity member2 in item2.GetMembers())
				{
					if (member2.IsControllable)
					{
						Vector3 vector = m_collider.ClosestPointOnBounds(member2.transform.position);
						float sqrDistanceBetween2 = CombatEntity.GetSqrDistanceBetween(member2.transform.position, vector);
						if (sqrDistanceBetween2 > num)
						{
							num = sqrDistanceBetween2;
						}
					}
				}
			}
		}
		if (num == float.MaxValue)
		{
			return 0;
		}
		// Distances are squared, so the square root is taken before scaling. For example, a
		// squared distance of 2500 gives 50, and 50 / 10 truncates to 5.
		return (int)(Mathf.Sqrt(num) / 10f);
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The trigger volume must be fetched before the distance helper or the flee step use
		// m_collider.
		m_collider = Page.GetTriggerVolume("Top");
		AddCollider(m_collider);
		// Villagers are allies with basic behaviour and start invisible; Update only sends them to
		// flee later.
		VillagerSpawners01 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_Quest_Patrol1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners01.IsInvisible = true;
		VillagerSpawners02 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerFemale",
			PathName = "_Quest_Patrol2",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners02.IsInvisible = true;
		VillagerSpawners03 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_Quest_Patrol3",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners03.IsInvisible = true;
		VillagerSpawners04 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_Quest_Patrol4",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners04.IsInvisible = true;
		VillagerSpawners05 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_Quest_Patrol5",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners05.IsInvisible = true;
		VillagerSpawners06 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_Quest_Sentry6",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		VillagerSpawners06.IsInvisible = true;
		// The stalls are deployed as level-20 ally entities so they can be attacked and destroyed,
		// which drives the fail path.
		StallMarkerSpawners01 = DeployEnemy(new EnemyConfig
		{
			CharID = "MarketStallPots",
			EnemyLevel = 20,
			PathName = "_Quest_ObjectLarge1",
			Alliance = CombatAlliance.Ally
		});
		StallMarkerSpawners03 = DeployEnemy(new EnemyConfig
		{
			CharID = "MarketStallFlowers",
			EnemyLevel = 20,
			PathName = "_Quest_ObjectLarge2",
			Alliance = CombatAlliance.Ally
		});
		// The health box is only placed when Turk is not in the party.
		if (!TurkInMission())
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectSmall4"
			});
		}
		DeployEnemy(new EnemyConfig
		{
			CharID = "LootBox",
			PathName = "_Quest_ObjectSmall4"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "FoodBox",
			PathName = "_Quest_ObjectSmall3"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "LootBox",
			PathName = "_Quest_ObjectSmall1"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "LootBox",
			PathName = "_Quest_ObjectSmall2"
		});
	}

	protected override void OnPlayerDeployed()
	{
		playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
		// Runs after caching the heroes, so the intro starts once the party exists on the field.
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// Pushes the cutscene stage and pauses the game timer for the dialogue. The timer and HUD
		// are restored before PopStage, in the order shown.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: true);
		PlayerHUD.Instance.OnGamePause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		// Waits for the intro line to finish, spoken by whichever hero GetAliveHeroName returns.
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_INTRO_01"), GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// The base handling runs first. Any patrol ID equal to spawnerID is then set to -10. For
		// example, if m_Patrol3 holds 7 and group 7 is destroyed, m_Patrol3 becomes -10.
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		if (spawnerID == m_Patrol1)
		{
			m_Patrol1 = -10;
		}
		if (spawnerID == m_Patrol2)
		{
			m_Patrol2 = -10;
		}
		if (spawnerID == m_Patrol3)
		{
			m_Patrol3 = -10;
		}
		if (spawnerID == m_Patrol4)
		{
			m_Patrol4 = -10;
		}
		if (spawnerID == m_Patrol5)
		{
			m_Patrol5 = -10;
		}
		if (spawnerID == m_Patrol6)
		{
			m_Patrol6 = -10;
		}
		if (spawnerID == m_Patrol7)
		{
			m_Patrol7 = -10;
		}
		if (spawnerID == m_Patrol8)
		{
			m_Patrol8 = -10;
		}
		if (spawnerID == m_Patrol9)
		{
			m_Patrol9 = -10;
		}
		if (spawnerID == m_Patrol10)
		{
			m_Patrol10 = -10;
		}
	}

	protected virtual void Update()
	{
		// Ten kills from any source request the reinforcements once; the spawn itself happens
		// further down this same Update.
		if (NumberOfEnemiesKilled >= 10 && !my_check6)
		{
			my_check6 = true;
			m_makeRogueEnter = true;
		}
		// Captures the entry time on the first frame after my_check is set.
		if (my_check && !my_check7)
		{
			my_Timer = m_missionTimer;
			my_check7 = true;
		}
		// Fires on the first frame at least four seconds after entry. For example, entry at 12.0
		// triggers flee once m_missionTimer reaches 16.0.
		if (my_check7 && m_missionTimer - my_Timer >= 4f && !my_check8)
		{
			my_check8 = true;
			m_makeVillagersFlee = true;
		}
		if (m_makeVillagersFlee)
		{
			// Each villager gets a movement bonus, the forced fleeing animation and a forced flee
			// path. Null checks skip any villager reference that is absent.
			if (VillagerSpawners01 != null)
			{
				VillagerSpawners01.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners01.ForceFleeingAni = true;
				VillagerSpawners01.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
				VillagerSpawners01.IsRunning = true;
			}
			if (VillagerSpawners02 != null)
			{
				VillagerSpawners02.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners02.ForceFleeingAni = true;
				VillagerSpawners02.GoAndFollowPath(Page.GetPathByName("_Quest_Flee2"), reversed: false, forced: true);
				VillagerSpawners02.IsRunning = true;
			}
			if (VillagerSpawners03 != null)
			{
				VillagerSpawners03.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners03.ForceFleeingAni = true;
				VillagerSpawners03.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
				VillagerSpawners03.IsRunning = true;
			}
			if (VillagerSpawners04 != null)
			{
				VillagerSpawners04.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners04.ForceFleeingAni = true;
				VillagerSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Flee2"), reversed: false, forced: true);
				VillagerSpawners04.IsRunning = true;
			}
			if (VillagerSpawners05 != null)
			{
				VillagerSpawners05.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners05.ForceFleeingAni = true;
				VillagerSpawners05.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
				VillagerSpawners05.IsRunning = true;
			}
			if (VillagerSpawners06 != null)
			{
				VillagerSpawners06.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
				VillagerSpawners06.ForceFleeingAni = true;
				VillagerSpawners06.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
				VillagerSpawners06.IsRunning = true;
			}
			// Protect markers are placed at the first node of each stall's path, the same paths
			// used to deploy the stalls.
			StallMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), m_currentPage.GetPathByName("_Quest_ObjectLarge1").GetNode(0).pos, ObjectiveType.None, true);
			StallMarker02 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), m_currentPage.GetPathByName("_Quest_ObjectLarge2").GetNode(0).pos, ObjectiveType.None, true);
			// Turning off the "Top" volume ends the waypoint stage along with the my_check5 flag
			// set below.
			m_collider.gameObject.SetActive(value: false);
			StallMarkerSpawners01.AlwaysVisible = true;
			StallMarkerSpawners03.AlwaysVisible = true;
			// Cleared in the same frame, so this block runs only once per request.
			m_makeVillagersFlee = false;
			my_check5 = true;
			// Called after my_check5 is set, so the message shows the post-flee objective.
			PlayerHUD.Instance.ShowMidScreenMessage(GetMissionObjectivesDescription(), 8f);
		}
		// Requires every patrol ID to be -10. A spawner never created still holds -1, so the
		// cutscene cannot start before the party has entered the middle.
		if (m_Patrol1 == -10 && m_Patrol2 == -10 && m_Patrol3 == -10 && m_Patrol4 == -10 && m_Patrol5 == -10 && m_Patrol6 == -10 && m_Patrol7 == -10 && m_Patrol8 == -10 && m_Patrol9 == -10 && m_Patrol10 == -10 && !my_check2)
		{
			my_check2 = true;
			StartCoroutine(SaraCutscene());
		}
		// Deploys three elite rogues and Sara as aggressive allies. Each gets a health bonus of
		// 1.5 times its current health (200 health gives a 300 bonus), plus defense and movement
		// bonuses.
		if (m_makeRogueEnter)
		{
			RogueSpawners01 = DeployEnemy(new EnemyConfig
			{
				CharID = "RebelRogueElite",
				PathName = "_Quest_Bush1",
				Behaviour = CombatBehaviour.Aggressive,
				Alliance = CombatAlliance.Ally
			});
			RogueSpawners01.CurrentData.AddStatBonus(StatType.Health, RogueSpawners01.CurrentData.GetStat(StatType.Health) * 1.5f);
			RogueSpawners01.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
			RogueSpawners01.CurrentData.AddStatBonus(StatType.Movement, 1f);
			RogueSpawners01.IsRunning = true;
			RogueSpawners02 = DeployEnemy(new EnemyConfig
			{
				CharID = "RebelRogueElite",
				PathName = "_Quest_Bush2",
				Behaviour = CombatBehaviour.Aggressive,
				Alliance = CombatAlliance.Ally
			});
			RogueSpawners02.CurrentData.AddStatBonus(StatType.Health, RogueSpawners02.CurrentData.GetStat(StatType.Health) * 1.5f);
			RogueSpawners02.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
			RogueSpawners02.CurrentData.AddStatBonus(StatType.Movement, 0.3f);
			RogueSpawners02.IsRunning = true;
			RogueSpawners03 = DeployEnemy(new EnemyConfig
			{
				CharID = "RebelRogueElite",
				PathName = "_Quest_Bush1",
				Behaviour = CombatBehaviour.Aggressive,
				Alliance = CombatAlliance.Ally
			});
			RogueSpawners03.CurrentData.AddStatBonus(StatType.Health, RogueSpawners03.CurrentData.GetStat(StatType.Health) * 1.5f);
			RogueSpawners03.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
			RogueSpawners03.CurrentData.AddStatBonus(StatType.Movement, 0.3f);
			RogueSpawners03.IsRunning = true;
			RogueSpawners04 = DeployEnemy(new EnemyConfig
			{
				CharID = "Sara",
				PathName = "_Quest_Bush2",
				Behaviour = CombatBehaviour.Aggressive,
				Alliance = CombatAlliance.Ally
			});
			RogueSpawners04.CurrentData.AddStatBonus(StatType.Health, RogueSpawners04.CurrentData.GetStat(StatType.Health) * 1.5f);
			RogueSpawners04.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
			RogueSpawners04.CurrentData.AddStatBonus(StatType.Movement, 0.3f);
			RogueSpawners04.IsRunning = true;
			// Setting my_check4 before showing the objectives makes
			// GetMissionObjectivesDescription return the page-three text.
			my_check4 = true;
			m_makeRogueEnter = false;
			PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 2, 4);
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// Only a player-controllable unit entering "_Quest_Middle" counts, and my_check limits the
		// enemy wave to the first entry.
		if (entity.IsPlayerControllable && collider == "_Quest_Middle" && !my_check)
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "HeavySwordsmanElite",
				PathName = "_Quest_Bush3"
			});
			// Ten spawners with staggered initial delays from 2 to 40 seconds. Their returned IDs
			// are stored so OnGroupDestroyed can recognise each group.
			m_Patrol1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenWithHeavy2",
				PathName = "_Quest_Bush1",
				EnemyNumber = 3,
				InitialDelay = 2f,
				IsRunning = true
			});
			m_Patrol2 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenBasic2",
				PathName = "_Quest_Bush2",
				EnemyNumber = 2,
				InitialDelay = 2f,
				IsRunning = true
			});
			m_Patrol3 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic3",
				PathName = "_Quest_Bush3",
				EnemyNumber = 3,
				InitialDelay = 5f,
				IsRunning = true
			});
			m_Patrol4 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenBasic2",
				PathName = "_Quest_Bush4",
				EnemyNumber = 3,
				InitialDelay = 10f,
				IsRunning = true
			});
			m_Patrol5 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenWithHeavy2",
				PathName = "_Quest_Bush5",
				EnemyNumber = 3,
				InitialDelay = 15f,
				IsRunning = true
			});
			m_Patrol6 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenWithHeavy2",
				PathName = "_Quest_Bush1",
				EnemyNumber = 2,
				InitialDelay = 20f,
				IsRunning = true
			});
			m_Patrol7 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic3",
				PathName = "_Quest_Bush3",
				EnemyNumber = 3,
				InitialDelay = 25f,
				IsRunning = true
			});
			m_Patrol8 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenBasic2",
				PathName = "_Quest_Bush2",
				EnemyNumber = 3,
				InitialDelay = 35f,
				IsRunning = true
			});
			m_Patrol9 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic3",
				PathName = "_Quest_Bush3",
				EnemyNumber = 2,
				InitialDelay = 40f,
				IsRunning = true
			});
			m_Patrol10 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "_Quest_Bush1",
				EnemyNumber = 3,
				InitialDelay = 35f,
				IsRunning = true
			});
			// Set after all spawners exist, so Update never sees my_check with an unassigned ID
			// and starts the flee countdown from here.
			my_check = true;
		}
	}

	private IEnumerator SaraCutscene()
	{
		// Removes the protect markers, waits a second, then pauses the timer for Sara's two
		// dialogue lines.
		if (my_check2 && !my_check3)
		{
			my_check3 = true;
			if (StallMarker01 != null)
			{
				RemoveMarker(StallMarker01);
			}
			if (StallMarker02 != null)
			{
				RemoveMarker(StallMarker02);
			}
			yield return new WaitForSeconds(1f);
			MonoSingleton<App>.Instance.GameTimer.Pause(pause: true);
			PlayerHUD.Instance.OnGamePause(pause: false);
			PlayerHUD.Instance.DisableHUD();
			yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_OUTRO_01"), "Sara"));
			yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_OUTRO_02"), "Sara"));
			PlayerHUD.Instance.EnableHUD();
			MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
			// After the dialogue, each reinforcement that is still referenced is released to move,
			// sped up and sent along "_Quest_Flee5".
			if (RogueSpawners01 != null)
			{
				RogueSpawners01.AllowMovement(allowMovement: true);
				RogueSpawners01.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
				RogueSpawners01.IsRunning = true;
				RogueSpawners01.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"), reversed: false, forced: true);
			}
			if (RogueSpawners02 != null)
			{
				RogueSpawners02.AllowMovement(allowMovement: true);
				RogueSpawners02.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
				RogueSpawners02.IsRunning = true;
				RogueSpawners02.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"), reversed: false, forced: true);
			}
			if (RogueSpawners03 != null)
			{
				RogueSpawners03.AllowMovement(allowMovement: true);
				RogueSpawners03.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
				RogueSpawners03.IsRunning = true;
				RogueSpawners03.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"), reversed: false, forced: true);
			}
			if (RogueSpawners04 != null)
			{
				RogueSpawners04.AllowMovement(allowMovement: true);
				RogueSpawners04.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
				RogueSpawners04.IsRunning = true;
				RogueSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"), reversed: false, forced: true);
			}
			// Six seconds after the rogues start leaving, the mission completes.
			yield return new WaitForSeconds(6f);
			TriggerMissionComplete();
		}
	}

	private IEnumerator LostCutscene()
	{
		// Removes both protect markers, then fails the mission one second later.
		if (StallMarker01 != null)
		{
			RemoveMarker(StallMarker01);
		}
		if (StallMarker02 != null)
		{
			RemoveMarker(StallMarker02);
		}
		yield return new WaitForSeconds(1f);
		TriggerMissionFailed();
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Losing either stall starts the fail sequence; the base handling has already run above.
		if (entity == StallMarkerSpawners01 || entity == StallMarkerSpawners03)
		{
			StartCoroutine(LostCutscene());
		}
		// Clears the cached reference of any hero that is destroyed.
		if (playerRobin == entity)
		{
			playerRobin = null;
		}
		if (playerLucius == entity)
		{
			playerLucius = null;
		}
		if (playerTurk == entity)
		{
			playerTurk = null;
		}
		if (playerEmelia == entity)
		{
			playerEmelia = null;
		}
	}
}
