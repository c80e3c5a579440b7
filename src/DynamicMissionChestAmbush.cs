/*
 * Runs a two-stage mission: the player first destroys a wooden chest, and that switches the
 * mission to a timed survival stage. OnMissionSetup picks the countdown length from the map
 * section, places the chest and sets up four single-enemy sentry spawners. When the chest is
 * destroyed, OnEntityDestroyed moves missionStage from 1 to 2, starts the timer and queues a wave
 * of delayed reinforcement spawners. Update then drains m_timeLeft by the game timer's delta and
 * completes the mission once it reaches zero, while both text methods pick their wording from
 * missionStage.
 */
using UnityEngine;
using System;

public class DynamicMissionChestAmbush : EmptyMission
{
	/// <summary>
	/// Remaining survival time, set in OnMissionSetup and reduced only in Update while
	/// m_timerStarted is true; it is clamped to zero at the end.
	/// </summary>
	protected TimeSpan m_timeLeft;
	protected bool m_timerStarted = false;	
	private CombatEntity m_chest;
	/// <summary>
	/// 1 means the chest stage and 2 the survival stage; it only ever moves from 1 to 2, in
	/// OnEntityDestroyed.
	/// </summary>
	private int missionStage = 1;
	
	protected override string GetAreaProgress()
	{
		if(missionStage == 1)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME"))	;		}
		
		// Shows the countdown in minutes, so a fresh 45-second timer is passed to TimeString as
		// 0.75.
		return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
	}

	protected override string GetMissionObjectivesDescription()
	{
		if(missionStage == 1)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME"));
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
	}

	protected override void OnMissionSetup()
	{		
		base.OnMissionSetup();
		// Map section 7 or higher gives 60 seconds to survive; any lower section gives 45 seconds.
		if(App.Instance.MissionManager.CurrentQuestMission.GetMapSection() >= 7)
		{
			m_timeLeft = TimeSpan.FromMinutes(1.0);
		}
		else
		{
			m_timeLeft = TimeSpan.FromMinutes(0.75);
		}
		
		// The chest is kept so that OnEntityDestroyed can tell its destruction apart from other
		// deaths.
		m_chest = DeployEnemy(new EnemyConfig(){CharID = "WoodChest3", PathName = "Campfire"});
		
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "BanditSwordsmen", PathName = "Sentry1", EnemyNumber = 1});
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "BanditArchers", PathName = "Sentry2", EnemyNumber = 1});
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "BanditSwordsmen", PathName = "Sentry3", EnemyNumber = 1});
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "BanditSwordsmen", PathName = "Sentry4", EnemyNumber = 1});
	}
	
	public override void OnEntityDestroyed (CombatEntity entity)
	{
		// The stage check means the survival wave is queued only on the first matching call.
		if(missionStage == 1 && entity == m_chest)
		{
			missionStage = 2;
			
			m_timerStarted = true;

			SetAllPlayerGroupsVisible(true);
			
			// Spawn the enemy reinforcements.
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditSwordsmen", PathType = ECombatPathType.Bush, EnemyNumber = 2});
			
			// Integer division: difficulty 1 gives (1+1)/2 = 1 archer, 2 gives 1, and 3 gives 2.
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditArchers", PathType = ECombatPathType.Road, EnemyNumber = (GetMissionDifficulty() + 1)/2, InitialDelay = 1.0f});
			
			// These wolf groups spawn on reversed bush paths with Neutral alliance, 15 seconds
			// after the chest falls.
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "WolvesWithBanditHandler", PathType = ECombatPathType.Bush, PathReversed = true,  EnemyNumber = 3, InitialDelay = 15.0f, Alliance = CombatAlliance.Neutral});

			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditSwordsmen", PathType = ECombatPathType.Road, PathReversed = true, EnemyNumber = 2, InitialDelay = 25.0f});
			
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditArchers", PathType = ECombatPathType.Road, EnemyNumber = GetMissionDifficulty(), InitialDelay = 26.0f});
			
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditSwordsmen", PathType = ECombatPathType.Bush, EnemyNumber = 2, InitialDelay = 32.0f});
			
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "WolvesWithBanditHandler", PathType = ECombatPathType.Bush, PathReversed = true, EnemyNumber = 2, InitialDelay = 46.0f, Alliance = CombatAlliance.Neutral});

			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "BanditSwordsmen", PathType = ECombatPathType.Road, EnemyNumber = 3, InitialDelay = 47.0f});
			
			// missionStage is already 2 here, so the HUD receives the survival text.
			PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
		}
	}

	protected virtual void Update()
	{
		// Once the timer has been clamped to TimeSpan.Zero, Ticks is 0 and this block is skipped,
		// so TriggerMissionComplete fires only once.
		if(m_timeLeft.Ticks != 0 && m_timerStarted)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
			
			// The subtraction can overshoot below zero on a long frame, so the value is clamped
			// before completing.
			if (m_timeLeft.TotalSeconds <= 0)
			{
				
				m_timeLeft = TimeSpan.Zero;
				
				TriggerMissionComplete();
			}
		}
	}
}
