/*
 * Runs an escort mission in which an allied escort walks to four wood stacks in turn, and each
 * stack is destroyed when the escort comes within 45 units of it. OnMissionSetup places the
 * stacks, sentries, the escort with changed stats and a protect marker, and a passive animal
 * spawner. Update drives the escort with a countdown: a destroyed stack starts 6 seconds and an
 * idle escort starts 1 second. When the countdown expires, the escort is sent to the first stack
 * still present, with ambushes added for the third and fourth. OnEntityDestroyed fails the mission
 * if the escort dies and shrinks the stack list.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicMissionSearchParty : DestroyObjectsMission
{
	private CombatEntity m_escort;
	private CombatEntity m_Crate01;
	private CombatEntity m_Crate02;
	private CombatEntity m_Crate03;
	private CombatEntity m_Crate04;
	/// <summary>
	/// Seconds left before the escort moves on. Update only ticks it while it is above zero and
	/// m_timerStarted is set, using the game timer's delta.
	/// </summary>
	private float m_timeLeft;
	/// <summary>
	/// Set while an idle-escort nudge is pending, so an idle escort starts the 1 second countdown
	/// only once per countdown.
	/// </summary>
	private bool kickBrunel;
	private bool m_timerStarted = true;
	private int m_EnemiesKilled;
	private GameObject my_MarkerID;
	
	/// <summary>
	/// Stacks still standing. OnEntityDestroyed removes them, and an empty list is half of the win
	/// condition.
	/// </summary>
	private List<CombatEntity> Crates = new List<CombatEntity>();
	
	protected override bool ShouldMakeAllPlayerGroupsVisible( )
	{
		return false;
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_BRUNEL");
	}
	
	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_BRUNEL");
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	
	public override string GetSecondaryObjectiveString()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_BRUNEL_SECONDARY");
	}
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATE_NAME" );
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		
		Crates.Add(DeployEnemy( new EnemyConfig(){ CharID = "WoodStack", PathName="ObjectSmall5" } ));
		Crates.Add(DeployEnemy( new EnemyConfig(){ CharID = "WoodStack", PathName="ObjectSmall4" } ));
		Crates.Add(DeployEnemy( new EnemyConfig(){ CharID = "WoodStack", PathName="ObjectSmall1" } ));
		Crates.Add(DeployEnemy( new EnemyConfig(){ CharID = "WoodStack", PathName="ObjectSmall6" } ));
		m_Crate01=Crates[0];
		m_Crate02=Crates[1];
		m_Crate03=Crates[2];
		m_Crate04=Crates[3];
		foreach(CombatEntity Crate in Crates)
		{
			// Raises each stack's defense. Update takes this bonus back just before the escort
			// destroys the stack.
			Crate.CurrentData.AddStatBonus(StatType.Defense,1f);
			Crate.TapDisabled = true;
		}
		
		DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Sentry13"});//door sentry
		DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Sentry2"});
		DeployEnemy(new EnemyConfig(){CharID = "EnemyArcherEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Sentry11"});
		DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Sentry5"});
		DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Patrol4r"});
		DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Patrol5"});
		
		m_escort = DeployEnemy(new EnemyConfig(){CharID = "BrunelCombat",EnemyLevel = GetMission().GetEnemyLevel(), PathType = ECombatPathType.Player2, Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.FocusedAggressive, IgnorePathActions = true});
		// Adds a health bonus of 1.5 times the current health stat, for example 300 on a stat of
		// 200, then slows the escort slightly and adds defense.
		m_escort.CurrentData.AddStatBonus(StatType.Health,m_escort.CurrentData.GetStat(StatType.Health)*1.5f);
		m_escort.CurrentData.AddStatBonus(StatType.Movement,-0.05f);
		m_escort.CurrentData.AddStatBonus(StatType.Defense,0.5f);
		m_escort.AllowMovement(true);
		// Starts the escort toward the first stack, the same path the countdown uses while
		// m_Crate01 still tests true.
		m_escort.GoAndFollowPath(Page.GetPathByName("ObjectSmall5"), false, false);
		
		my_MarkerID = AddMarker(m_escort,StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"),Vector3.zero,ObjectiveType.None,true);
		
		//spawn forest animal
		CreateSpawner( new SpawnConfig() { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1} );
	}
	
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		StartCoroutine(Intro());
	}
	
	private void Update()
	{
		if (m_timeLeft > 0 && m_timerStarted==true)
		{
			m_timeLeft -= 1f*MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			
			if (m_timeLeft <= 0)
			{
				m_timeLeft = 0f;
				
				// Each stack reference is tested in order and the escort heads to the first one
				// that still tests true, so destroyed stacks are skipped. The third and fourth
				// legs also deploy road and bush ambushes.
				if (m_Crate01)
				{
					m_escort.GoAndFollowPath(Page.GetPathByName("ObjectSmall5"), false, false);
					m_escort.Behaviour = CombatBehaviour.FocusedAggressive;
				}
				else if (m_Crate02)
				{
					m_escort.GoAndFollowPath(Page.GetPathByName("ObjectSmall4"), false, false);
					m_escort.Behaviour = CombatBehaviour.FocusedAggressive;
				}
				else if (m_Crate03)
				{
					m_escort.GoAndFollowPath(Page.GetPathByName("ObjectSmall1"), false, false);
					m_escort.Behaviour = CombatBehaviour.FocusedAggressive;
					
					DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Road1"});
					DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Road2"});
					DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Road4v",PathReversed=true});
				}
				else if (m_Crate04)
				{
					m_escort.GoAndFollowPath(Page.GetPathByName("ObjectSmall6"), false, false);
					m_escort.Behaviour = CombatBehaviour.FocusedAggressive;
					
					DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Bush5"});
					DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy",EnemyLevel = GetMission().GetEnemyLevel(),PathName="Road2v",PathReversed=true});
				}
				
				// Clearing kickBrunel here lets an idle escort request a fresh 1 second countdown
				// on a later frame.
				m_timerStarted = false;
				kickBrunel = false;
			}
		}
		
		// An idle escort with no pending nudge gets a 1 second countdown, after which it is sent
		// toward the next stack.
		if (m_escort.CurrentState == CombatState.Idle && kickBrunel == false)
		{
			kickBrunel = true;
			m_timeLeft = 1f;
			m_timerStarted = true;
		}
		
		// Loops over a copy so that removals from Crates cannot break the enumeration. Removing
		// the defense bonus before dealing damage equal to current health lets the hit destroy the
		// stack. Each destroyed stack restarts the 6 second countdown.
		CombatEntity[] toRemove = Crates.ToArray();
		foreach (CombatEntity Crate in toRemove)
		{
			if (Crate.IsWithinRangeExcludingRadiuses(m_escort,45) && Crate.IsAlive)
			{
				Crate.CurrentData.RemoveStatBonus(StatType.Defense,1f);
				Crate.InflictDamage(Crate.CurrentData.CurrentHealth,Crate,false);
				m_timeLeft = 6f;
				m_timerStarted = true;
			}
		}
		
		// Both conditions must hold: every stack gone and at least 11 Enemy-alliance destructions
		// counted by OnEntityDestroyed.
		if (Crates.Count <= 0 && m_EnemiesKilled >= 11)
		{
			TriggerMissionComplete();
		}
	}
	
	public override void OnEntityDestroyed( CombatEntity entity )
	{
		// Only a dead escort fails the mission. The enemy count rises for every destroyed entity
		// with Enemy alliance, whatever destroyed it.
		if (m_escort == entity && entity.IsDead)
		{
			SetAllPlayerGroupsVisible(false);
			TriggerMissionFailed();
		}
		if (entity.Alliance == CombatAlliance.Enemy)
		{
			m_EnemiesKilled++;
		}
		if (Crates.Contains(entity))
		{
			Crates.Remove(entity);
			if (Crates.Count <= 0)
			{
				// Player groups become visible once the last stack is gone, since
				// ShouldMakeAllPlayerGroupsVisible returns false.
				SetAllPlayerGroupsVisible(true);
			}
		}
	}
	
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		SetAllPlayerGroupsVisible(false);
		// Unregisters the marker before destroying its GameObject.
		RemoveMarker(my_MarkerID);
		Destroy(my_MarkerID);
	}
	
	private IEnumerator Intro()
	{
		// Pauses the game timer and hides the HUD for the escort's dialogue. Both are restored
		// only after DisplayText finishes.
		MonoSingleton<App>.Instance.GameTimer.Pause( true );
		PlayerHUD.Instance.OnGamePause( false );
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_MISSION_ESCORT_BRUNEL_DIALOGUE" ), "Brunel" ) );
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.EnableHUD();
	}
}
