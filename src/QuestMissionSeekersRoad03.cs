/*
 * Runs a kill mission whose target, an alchemist that cannot be killed, hops between four stations
 * on a ring and surrenders once its health drops below 10%. OnMissionSetup deploys the alchemist,
 * a chicken-cage spawner, guards, reinforcements and health boxes. OnEntityEntered and
 * OnEntityExited keep per-trigger lists of player allies, and Update reads those lists to decide
 * when the alchemist moves and in which direction. While it travels, alchemistPosition is -1, and
 * OnFinalWaypointReached restores it from alchemistDestination. On completion the result panel is
 * held back until the surrender dialogue ends, and a pending reward is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionSeekersRoad03 : KillEnemyMission
{
	private int enemyLevel = -1;
	private CombatEntity alchemistHero;
	/// <summary>
	/// Current station, 1 to 4, or -1 while the alchemist walks a path. Update uses it to index
	/// triggerContents, so it must be 1 to 4 whenever the move timer can fire.
	/// </summary>
	private int alchemistPosition = 1;
	private int alchemistDestination = 1;
	private float minTimeBetweenMove = 7.5f;
	private float timeSinceLastMoved;
	/// <summary>
	/// Normalised health recorded on arrival. With healthLossBeforeMoving at 0.1, dropping from 1.0
	/// to below 0.9 lets the alchemist move even when its triggers are not occupied one-sidedly.
	/// </summary>
	private float healthAtLastMove = 1f;
	private float healthLossBeforeMoving = 0.1f;
	/// <summary>
	/// One list per name in colliders, at the same index. Station p uses index 2p-2 for its GoCW
	/// trigger and 2p-1 for its GoAC trigger; for example, station 3 reads indices 4 and 5.
	/// </summary>
	private List<CombatEntity>[] triggerContents = new List<CombatEntity>[8];
	private bool missionComplete;
	private string[] colliders = new string[]
	{
		"QuestPos1GoCW",
		"QuestPos1GoAC",
		"QuestPos2GoCW",
		"QuestPos2GoAC",
		"QuestPos3GoCW",
		"QuestPos3GoAC",
		"QuestPos4GoCW",
		"QuestPos4GoAC"
	};
	private string m_areaProgress = string.Empty;
	private string m_areaDescription = string.Empty;
	private TreeCamera m_camera;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetProgressStringID()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ALCHEMIST");
	}

	protected override string GetEnemyNameID()
	{
		return "STRING_CLASS_ALCHEMIST";
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		this.enemyLevel = base.GetMission().GetEnemyLevel();
		this.m_camera = this.m_combatController.CombatCamera;
		this.alchemistHero = base.DeployEnemy("EnemyAlchemistHero", "QuestAlchemist1", false, this.enemyLevel);
		base.SetMainEnemyEntity(this.alchemistHero);
		// The hero cannot die, so Update ends the mission when its health falls below 0.1 instead.
		this.alchemistHero.CanBeKilled = false;
		base.AddMarker(this.alchemistHero, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, true);
		// The hero is held in place until Update sends it along a path.
		this.alchemistHero.AllowMovement(false);
		this.alchemistHero.AllowSeeThroughObstacles(true);
		// The lists must exist before any trigger callback adds to them.
		for (int i = 0; i < 8; i++)
		{
			this.triggerContents[i] = new List<CombatEntity>();
		}
		base.CreateAutoObjectSpawner("BombChickenCage", "BombChickens", "QuestChickens1", 12.5f);
		base.SpawnUnit("ArchersBasic1", 1, "QuestChickenGuard1");
		base.SpawnUnit("ArchersBasic1", 1, "QuestChickenGuard2");
		base.SpawnUnit("SwordsmenBasic1", 2, "QuestReinforcements1", 10f, 60f, 10);
		base.SpawnUnit("SwordsmenBasic1", 2, "QuestReinforcements2", 40f, 60f, 10);
		base.DeployEnemy("HealthBox", "QuestCrate1", false, this.enemyLevel);
		base.DeployEnemy("HealthBox", "QuestCrate2", false, this.enemyLevel);
		base.StartCoroutine(this.IntroCamera());
	}

	private IEnumerator IntroCamera()
	{
		// Pans over 2.5 s to a point half a screen beyond the page's LimitZEnd, and the coroutine
		// ends after that wait.
		this.m_camera.PointTo(new Vector3(0f, 0f, this.m_currentPage.LimitZEnd + this.m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);
		yield break;
	}

	protected virtual void Update()
	{
		// After the surrender, the movement logic stops for good.
		if (this.missionComplete)
		{
			return;
		}
		if (this.alchemistHero.GetHealthNormalised() < 0.1f)
		{
			this.TriggerMissionComplete();
			return;
		}
		// The move timer only runs while the alchemist is stationed. A move resets it to 0, and it
		// stays frozen until arrival.
		if (this.alchemistPosition > 0)
		{
			this.timeSinceLastMoved += Time.deltaTime;
		}
		if (this.timeSinceLastMoved >= this.minTimeBetweenMove)
		{
			// num stays 0 when no move is chosen. Otherwise it holds the target station, wrapping
			// 4 to 1 going up and 1 to 4 going down.
			int num = 0;
			// Allies only in this station's GoCW trigger push the alchemist one station up (2 to
			// 3, or 4 to 1). Allies only in GoAC push it one station down.
			if (this.triggerContents[this.alchemistPosition * 2 - 2].Count > 0 && this.triggerContents[this.alchemistPosition * 2 - 1].Count == 0)
			{
				num = ((this.alchemistPosition < 4) ? (this.alchemistPosition + 1) : 1);
			}
			else if (this.triggerContents[this.alchemistPosition * 2 - 1].Count > 0 && this.triggerContents[this.alchemistPosition * 2 - 2].Count == 0)
			{
				num = ((this.alchemistPosition > 1) ? (this.alchemistPosition - 1) : 4);
			}
			else if (this.alchemistHero.GetHealthNormalised() < this.healthAtLastMove - this.healthLossBeforeMoving)
			{
				bool flag;
				if (this.triggerContents[this.alchemistPosition * 2 - 1].Count == 0)
				{
					flag = true;
				}
				else if (this.triggerContents[this.alchemistPosition * 2 - 2].Count == 0)
				{
					flag = false;
				}
				else
				{
					flag = FGRandom.GetRandomBool();
				}
				if (flag)
				{
					num = ((this.alchemistPosition < 4) ? (this.alchemistPosition + 1) : 1);
				}
				else
				{
					num = ((this.alchemistPosition > 1) ? (this.alchemistPosition - 1) : 4);
				}
			}
			if (num > 0)
			{
				// The path name joins both stations; for example, station 4 moving up looks up
				// "QuestAlchemist4to1".
				CombatPath pathByName = base.Page.GetPathByName("QuestAlchemist" + this.alchemistPosition + "to" + num);
				this.alchemistHero.AllowMovement(true);
				this.alchemistHero.GoAndFollowPath(pathByName, false, true);
				this.alchemistDestination = num;
				this.alchemistPosition = -1;
				this.timeSinceLastMoved = 0f;
				// Sight stays off and spotted enemies are cleared for the trip;
				// OnFinalWaypointReached switches sight back on.
				this.alchemistHero.ActivateSight(false);
				this.alchemistHero.RemoveSpottedEnemies();
			}
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		if (entity == this.alchemistHero)
		{
			this.alchemistPosition = this.alchemistDestination;
			this.alchemistHero.AllowMovement(false);
			// Sets a new baseline for the health-loss rule in Update.
			this.healthAtLastMove = this.alchemistHero.GetHealthNormalised();
			this.alchemistHero.ActivateSight(true);
			base.SetAllPlayerGroupsVisible(true);
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Only player allies count toward trigger occupancy, and the first collider name that
		// matches takes the entity.
		if (entity.IsPlayerAlly)
		{
			for (int i = 0; i < 8; i++)
			{
				if (collider == this.colliders[i])
				{
					this.triggerContents[i].Add(entity);
					break;
				}
			}
		}
	}

	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly)
		{
			for (int i = 0; i < 8; i++)
			{
				if (collider == this.colliders[i])
				{
					// List.Remove drops a single entry, pairing with one Add per enter event.
					this.triggerContents[i].Remove(entity);
					break;
				}
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (entity.IsPlayerAlly)
		{
			for (int i = 0; i < 8; i++)
			{
				// Drops the ally from the lowest-indexed trigger list that holds it, so a dead
				// unit no longer counts as occupying that trigger.
				if (this.triggerContents[i].Contains(entity))
				{
					this.triggerContents[i].Remove(entity);
					break;
				}
			}
		}
	}

	protected override void TriggerMissionComplete()
	{
		// Cleared before the base call so the result panel waits for StartDialogue, which sets it
		// back to true after both surrender lines.
		this.m_showResultPanel = false;
		base.TriggerMissionComplete();
		this.missionComplete = true;
		// The marker is removed and nulled together, so this block runs at most once per marker.
		if (this.alchemistHero.Marker != null)
		{
			CombatController.GetInstance().CurrentMission.RemoveMarker(this.alchemistHero.Marker);
			this.alchemistHero.Marker = null;
			this.alchemistHero.AllowForceFleeing = false;
			this.alchemistHero.PushOnDefaultOrSwapState(CombatState.Idle);
		}
		// The character created from "Turk" is handed to the rewards manager as a pending reward.
		Character character = base.CreateCharacter("Turk", 6);
		MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(character);
		base.StartCoroutine(this.StartDialogue());
	}

	private IEnumerator StartDialogue()
	{
		// The game timer stays paused and the HUD hidden until both lines have been shown.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_ALCHEMIST_SURRENDER_1"), "Turk"));
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_ALCHEMIST_SURRENDER_2"), "Turk"));
		PlayerHUD.Instance.EnableHUD();
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_showResultPanel = true;
		yield break;
	}

	protected override void OnPlayerDeployed()
	{
		base.StartCoroutine(this.IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// The cutscene stage pushed here is popped at the end, after the objectives are shown.
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		// Lets game time run for 0.5 s before pausing for Turk's line.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		yield return new WaitForSeconds(0.5f);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST9_INTRO2_TURK"), "Turk"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// Pans over 1.5 s to half a screen before the page's LimitZBegin, the opposite end from
		// IntroCamera.
		this.m_camera.PointTo(new Vector3(0f, 0f, this.m_currentPage.LimitZBegin - this.m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);
		PlayerHUD.Instance.EnableHUD();
		this.m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ALCHEMIST");
		this.m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ALCHEMIST");
		PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaDescription, 3f);
		// Objectives are shown here because ShouldShowObjectivesAtStart returns false.
		PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
		this.m_combatController.PopStage();
		yield break;
	}
}
