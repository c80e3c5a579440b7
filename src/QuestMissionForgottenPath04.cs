/*
 * Runs a meat-gathering mission that ends with a bear fight. Picked-up Food loot raises
 * meatCollected, and setup wolf spawners guard the area. At 17 meat, Update adds bush and road
 * wolf reinforcements once, and OnGroupDestroyed keeps the two bush spawners replacing themselves
 * until the target is met. Reaching the target stops spawners, makes enemies retreat and marks the
 * stone. A player ally entering the drop collider then deploys the bear, extra bears and the meat
 * prop, and the bear's death plays the outro that completes the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionForgottenPath04 : KillEnemiesMission
{
	/// <summary>
	/// Null until the drop collider is reached; while it is null, loot counting and bush respawning
	/// stay possible.
	/// </summary>
	private CombatEntity m_bear;

	/// <summary>
	/// IDs of the two self-replacing bush wolf spawners, -1 until Update creates them.
	/// </summary>
	private int m_wolfBush01 = -1;

	private int m_wolfBush02 = -1;

	private int meatCollected;

	/// <summary>
	/// The meat target; only Food loot raises progress toward it.
	/// </summary>
	private int meatToCollect = 24;

	private GameObject meatMarker;

	private GameObject meat;

	/// <summary>
	/// Path whose first node positions both the meat marker and the meat prop.
	/// </summary>
	private string stonePosition = "_QuestMeat";

	/// <summary>
	/// Set when the target is reached; from then on, picked loot is no longer counted.
	/// </summary>
	private bool m_wolvesRetreat;

	/// <summary>
	/// Zero until the 17-meat reinforcements are made, which limits that block to one run.
	/// </summary>
	private int m_wolfReinforcements;

	/// <summary>
	/// Stops the drop trigger from deploying another bear after the first one dies.
	/// </summary>
	private bool m_bearKilled;

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 0;
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_QUEST22_PAGE4_DESCRIPTION");
	}

	/// <summary>
	/// Three phases: an "x/24" count while gathering, objective 2 once the meat is in but no bear
	/// is deployed, and objective 3 after the bear appears.
	/// </summary>
	protected override string GetAreaProgress()
	{
		if (this.meatCollected < this.meatToCollect)
		{
			string text = ": " + this.meatCollected + "/" + this.meatToCollect;
			return StringLocalisation.Localise("STRING_QUEST22_PAGE4_OBJECTIVE_01") + text;
		}
		if (this.m_bear == null)
		{
			return StringLocalisation.Localise("STRING_QUEST22_PAGE4_OBJECTIVE_02");
		}
		return StringLocalisation.Localise("STRING_QUEST22_PAGE4_OBJECTIVE_03");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		this.SetAllPlayerGroupsVisible(false);
		base.DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "ObjectSmall1"
		});
		base.DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "ObjectSmall6"
		});
		base.SpawnParticle("sfx_part_DeadVillager", "Campfire", 0);
		base.SpawnParticle("sfx_part_DeadVillager", "ObjectSmall3", 0);
		base.SpawnParticle("sfx_part_DeadVillager", "Sentry12", 0);
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "DarkWolves",
			PathName = "ObjectLarge1",
			EnemyNumber = 3
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "DarkWolves",
			PathName = "ObjectSmall2",
			EnemyNumber = 4
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "DarkWolves",
			PathName = "Sentry9",
			EnemyNumber = 5
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "DarkWolves",
			PathName = "Sentry11",
			EnemyNumber = 3
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "DarkWolves",
			PathName = "Sentry13",
			EnemyNumber = 4
		});
	}

	protected override void OnPlayerDeployed()
	{
		base.StartCoroutine(this.IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		yield return new WaitForSeconds(2f);
		// The timer runs through the 2-second wait, is paused for the dialogue, then resumed.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE4_ROBIN_INTRO"), this.GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		this.m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		this.m_combatController.PopStage();
		yield break;
	}

	protected virtual void Update()
	{
		// At 17 of 24 meat, two bush spawners of three wolves start at 0 and 5 seconds. Road3
		// sends ten pairs, the first after 10 seconds and then every 20.
		if (this.m_wolfReinforcements == 0 && this.meatCollected >= 17)
		{
			this.m_wolfReinforcements++;
			this.m_wolfBush01 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "DarkWolves",
				PathType = ECombatPathType.Bush,
				EnemyNumber = 3
			});
			this.m_wolfBush02 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "DarkWolves",
				PathType = ECombatPathType.Bush,
				EnemyNumber = 3,
				InitialDelay = 5f
			});
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "DarkWolves",
				PathName = "Road3",
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 10,
				InitialDelay = 10f,
				EnemyNumber = 2
			});
		}
	}

	public override void OnGroupDestroyed(CombatEntity entity, int spawnerID, int fledMembers)
	{
		// Each destroyed bush group is replaced 10 seconds later in a random direction. The stored
		// ID is updated so the replacement's destruction is matched too. Replacement stops once
		// the target is met or the bear exists.
		if (this.meatCollected < this.meatToCollect && this.m_bear == null)
		{
			if (spawnerID == this.m_wolfBush01)
			{
				this.m_wolfBush01 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "DarkWolves",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 3,
					InitialDelay = 10f
				});
			}
			if (spawnerID == this.m_wolfBush02)
			{
				this.m_wolfBush02 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "DarkWolves",
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 3,
					InitialDelay = 10f
				});
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == this.m_bear)
		{
			this.m_bearKilled = true;
			base.StartCoroutine(this.OutroCutscene());
			return;
		}
	}

	public override void OnLootsPicked(List<LootObject> objects)
	{
		if (this.m_bear == null && !this.m_wolvesRetreat)
		{
			using (List<LootObject>.Enumerator enumerator = objects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					LootObject lootObject = enumerator.Current;
					if (lootObject.rewardType == RewardType.Food)
					{
						this.meatCollected++;
						// On the pick that reaches 24, spawners stop, enemies retreat and the
						// marker is added. The loop then breaks, so Food later in the same list is
						// not counted, and m_wolvesRetreat blocks later calls.
						if (this.meatCollected >= this.meatToCollect && this.meatMarker == null)
						{
							this.m_wolvesRetreat = true;
							this.StopAllSpawners();
							this.m_combatController.ForceAllPlayerEnemiesToRetreat();
							this.meatMarker = base.AddMarker(null, StringLocalisation.Localise("STRING_QUEST22_PAGE4_MEAT_MARKER"), this.m_currentPage.GetPathByName(this.stonePosition).GetNode(0).pos, ObjectiveType.None, true);
							break;
						}
					}
				}
			}
		}
	}

	private IEnumerator OutroCutscene()
	{
		yield return new WaitForSeconds(2f);
		base.TriggerMissionComplete();
		// meat was set when the bear was deployed, which comes before the bear can die.
		CombatController.GetInstance().CreateEffect("Vanishing_02", this.meat.transform.position, null, false, 1f);
		UnityEngine.Object.Destroy(this.meat);
		yield break;
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// Fires only for a player ally, after the full target is collected, and before any bear
		// exists or has died.
		if (entity.IsPlayerAlly && collider == "_QuestDropMeat" && this.meatCollected >= this.meatToCollect && this.m_bear == null && !this.m_bearKilled)
		{
			base.RemoveMarker(this.meatMarker);
			this.m_bear = base.DeployEnemy(new EnemyConfig
			{
				CharID = "AnimalDarkBear",
				PathName = "_QuestBonefang"
			});
			// Two bear spawners from Bush2, in opposite directions, each send three single bears,
			// starting at 10 and 20 seconds and then every 20.
			base.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Bears",
				PathName = "Bush2",
				EnemyNumber = 1,
				InitialDelay = 10f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 3
			});
			base.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Bears",
				PathName = "Bush2",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 20f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 3
			});
			// The meat prop is parented to the current page and placed at the stone node, with the
			// vanishing effect played where it appears.
			this.meat = (UnityEngine.Object.Instantiate(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Meat)) as GameObject);
			this.meat.transform.parent = this.m_currentPage.transform;
			this.meat.transform.position = this.m_currentPage.GetPathByName(this.stonePosition).GetNode(0).pos;
			CombatController.GetInstance().CreateEffect("Vanishing_02", this.meat.transform.position, null, false, 1f);
		}
	}
}
