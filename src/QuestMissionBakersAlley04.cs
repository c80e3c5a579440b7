/*
 * Runs an escort page in which the villager AlexWest, fetched from the combat controller, runs
 * from crate to crate and breaks each one that comes within range 45 of it, radii excluded. Setup
 * deploys five crates in visiting order, raises their Defense and disables tapping, adds towers,
 * sentries and a delayed spawner, and sends the villager to the first crate. Update breaks nearby
 * crates and, after a six-second countdown, sends the villager to the first live crate in order,
 * starting extra spawners at crates two and five. OnGroupDestroyed drops dead crates from Crates,
 * OnEntityDestroyed counts enemy deaths and fails the mission if the villager dies, and completion
 * needs an empty list plus 15 enemy deaths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestMissionBakersAlley04 : DestroyObjectsMission
{
	private CombatEntity m_villager;
	
	/// <summary>
	/// Live crates; OnGroupDestroyed removes entries, and an empty list is one half of the
	/// completion rule.
	/// </summary>
	private List<CombatEntity> Crates = new List<CombatEntity>();
	/// <summary>
	/// Fixed references in visiting order, kept after crates leave the list so that Update can
	/// check IsAlive.
	/// </summary>
	private CombatEntity m_Crate01;
	private CombatEntity m_Crate02;
	private CombatEntity m_Crate03;
	private CombatEntity m_Crate04;
	private CombatEntity m_Crate05;
	
	/// <summary>
	/// Countdown before the villager moves on. Zero means idle, and reaching a crate sets it to 0.1
	/// minutes, that is 6 seconds.
	/// </summary>
	protected TimeSpan m_timeLeft;
	
	/// <summary>
	/// Counts every destroyed entity of Enemy alliance; 15 are needed for completion.
	/// </summary>
	private int m_EnemiesKilled = 0;
	
	private GameObject my_MarkerID;
	
	/// <summary>
	/// Update counts down only while this is true. It starts true, but m_timeLeft stays zero until
	/// the villager reaches the first crate.
	/// </summary>
	protected bool m_timerStarted = true;
	
	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return false;
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_VILLAGER");
	}
	
	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_VILLAGER");
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	
	public override string GetSecondaryObjectiveString()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_VILLAGER_SECONDARY");
	}
	
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATE_NAME");
	}
	
	
	protected override void OnMissionSetup()
	{
		
		base.OnMissionSetup();
		
		// The order in which crates are added fixes the visiting order that Update follows.
		Crates.Add(DeployEnemy(new EnemyConfig{CharID = "FoodStack", PathName = "ObjectSmall6"}));
		Crates.Add(DeployEnemy(new EnemyConfig{CharID = "SilverStack", PathName = "ObjectSmall5"}));
		Crates.Add(DeployEnemy(new EnemyConfig{CharID = "FoodStack", PathName = "ObjectSmall4"}));
		Crates.Add(DeployEnemy(new EnemyConfig{CharID = "SilverStack", PathName = "ObjectSmall3"}));
		Crates.Add(DeployEnemy(new EnemyConfig{CharID = "FoodStack", PathName = "_questObjectSmall1"}));
		
		if(TurkInMission() == false)
		{
			DeployEnemy(new EnemyConfig{CharID = "HealthBox", PathName = "ObjectLarge5"});
		}
		
		
		
		m_Crate01 = Crates[0];
		m_Crate02 = Crates[1];
		m_Crate03 = Crates[2];
		m_Crate04 = Crates[3];
		m_Crate05 = Crates[4];
		
		foreach(CombatEntity crate in Crates)
		{
			// Update cancels this Defense bonus before breaking a crate.
			crate.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
			crate.TapDisabled = true;
		}
		
		
		
		// Zero keeps Update's countdown idle until a crate is reached.
		m_timeLeft = TimeSpan.FromMinutes(0);
		
		// The villager is looked up by name rather than deployed. Its health bonus equals 1.3
		// times its current health, with Movement -0.5 and Defense +0.3.
		m_villager = m_combatController.GetEntity("AlexWest", CombatEntityType.Human);
		m_villager.CurrentData.AddStatBonus(StatType.Health, m_villager.CurrentData.GetStat(StatType.Health) * 1.3f);
		m_villager.CurrentData.AddStatBonus(StatType.Movement, -0.5f);
		m_villager.CurrentData.AddStatBonus(StatType.Defense, 0.3f);
		m_villager.AllowMovement(true);
		m_villager.IsRunning = true;
		m_villager.GoAndFollowPath(Page.GetPathByName("ObjectSmall6"), false, false);
		
		my_MarkerID = AddMarker(m_villager, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
		
		DeployEnemy(new EnemyConfig{CharID = "ArcheryTowerMedium", PathName = "ObjectLarge1"});
		DeployEnemy(new EnemyConfig{CharID = "ArcheryTowerMedium", PathName = "ObjectLarge2"});
		
		DeployEnemy(new EnemyConfig{CharID = "EnemyArcherHard", PathName = "Sentry8"});
		DeployEnemy(new EnemyConfig{CharID = "HeavySwordsmanMedium", PathName = "Sentry9"});
		DeployEnemy(new EnemyConfig{CharID = "EnemySwordsmanHard", PathName = "Sentry10"});
		DeployEnemy(new EnemyConfig{CharID = "HeavySwordsmanMedium", PathName = "Sentry11"});
		
		CreateSpawner(new SpawnConfig{EnemyGroupName = "AlchemistsWithSwordsmen2", PathName = "Bush4", EnemyNumber = 3, InitialDelay = 10f, PathReversed = true});
	}
	
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		
		// Puts the villager's group back into action.
		m_villager.CombatGroup.RemovedFromAction = false;
		
		StartCoroutine(Intro());
	}

	private void Update()
	{
		// For example, reaching crate 1 sets 6 s. After 6 s of game time, the chain below finds
		// crate 1 dead and sends the villager to ObjectSmall5, also starting a spawner on
		// _questBush1. Only one branch runs per expiry, and m_timerStarted stays false until
		// another crate is reached.
		if(m_timeLeft.Ticks != 0 && m_timerStarted == true)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			
			if(m_timeLeft.TotalSeconds <= 0)
			{
				m_timeLeft = TimeSpan.Zero;
				
				if(m_Crate01.IsAlive)
				{
					m_villager.GoAndFollowPath(Page.GetPathByName("ObjectSmall6"), false, false);
					m_villager.Behaviour = CombatBehaviour.Basic;
					m_villager.IsRunning = true;	
				}
				else if(m_Crate02.IsAlive)
				{
					m_villager.GoAndFollowPath(Page.GetPathByName("ObjectSmall5"), false, false);
					m_villager.Behaviour = CombatBehaviour.Basic;
					m_villager.IsRunning = true;
					
					CreateSpawner(new SpawnConfig{EnemyGroupName = "SwordsmenBasicWithArchers2", PathName = "_questBush1", EnemyNumber = 3, InitialDelay = 5.0f});
				}
				else if(m_Crate03.IsAlive)
				{
					m_villager.GoAndFollowPath(Page.GetPathByName("ObjectSmall4"), false, false);
					m_villager.Behaviour = CombatBehaviour.Basic;
					m_villager.IsRunning = true;
				}
				else if(m_Crate04.IsAlive)
				{
					m_villager.GoAndFollowPath(Page.GetPathByName("ObjectSmall3"), false, false);
					m_villager.Behaviour = CombatBehaviour.Basic;
					m_villager.IsRunning = true;
				}
				else if(m_Crate05.IsAlive)
				{
					m_villager.GoAndFollowPath(Page.GetPathByName("_questObjectSmall1"), false, false);
					m_villager.Behaviour = CombatBehaviour.Basic;
					m_villager.IsRunning = true;
					
					CreateSpawner(new SpawnConfig{EnemyGroupName = "SwordsmenBasicWithArchers2", PathName = "Bush1", EnemyNumber = 3});
				}
				
				m_timerStarted = false;
			}	
		}
		
		
		
		// Loops over an array copy, so changes to Crates while crates are being damaged cannot
		// disturb the enumeration.
		CombatEntity[] CratesCopy = Crates.ToArray();
		foreach(CombatEntity crate in CratesCopy)
		{
			if(crate.IsWithinRangeExcludingRadiuses(m_villager, 45) == true && crate.IsAlive == true)
			{	
				// A bonus of minus the current Defense cancels it. Damage equal to the crate's
				// current health is then inflicted, with the crate as its own source.
				crate.CurrentData.AddStatBonus(StatType.Defense, -crate.CurrentData.GetStat(StatType.Defense));
				
				crate.InflictDamage(crate.CurrentData.CurrentHealth, crate, false);
				
				// Each crate reached restarts the 6 s countdown.
				m_timeLeft = TimeSpan.FromMinutes(0.1f);
				m_timerStarted = true;
			}
		}
		
		
		// Both rules must hold: every crate gone and at least 15 enemy deaths. The pending reward
		// is an AlexWest character.
		if(Crates.Count <= 0 && m_EnemiesKilled >= 15)
		{
			Character c = CreateCharacter("AlexWest", 1);
			MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(c);
			
			TriggerMissionComplete();			
		}
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);

		// Only a dead villager fails the mission, so IsDead is checked as well as identity.
		if(m_villager == entity && entity.IsDead)
		{
			 m_villager = null;
			
			SetAllPlayerGroupsVisible(false);
			
			TriggerMissionFailed();
		}
		
		// Any Enemy-alliance death counts, whether from sentries, towers or spawned groups.
		if(entity.Alliance == CombatAlliance.Enemy) 
		{
			m_EnemiesKilled++;
		}
	}
	
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		
		// Only crates leave the list. When the list empties with 15 enemies down, all player
		// groups become visible.
		if(Crates.Contains(lastDeadEntity) == true) 
		{
			Crates.Remove(lastDeadEntity);
			
			if(Crates.Count <= 0 && m_EnemiesKilled >= 15)
			{
				SetAllPlayerGroupsVisible(true);
			}
		}
	}
	
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		
		SetAllPlayerGroupsVisible(false);
		
		// Removes, then destroys, the protect marker added during setup.
		RemoveMarker(my_MarkerID);
		
		Destroy(my_MarkerID);
	}
	
	private System.Collections.IEnumerator Intro()
	{
		// Pauses the game timer for the intro line, then resumes it and re-enables the HUD.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		
		PlayerHUD.Instance.OnGamePause(false);
		
		PlayerHUD.Instance.DisableHUD();
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE4_INTRO_01"),"AlexWest"));
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);	
		
		PlayerHUD.Instance.EnableHUD();
	}
}
