/*
 * Runs a destroy-the-cage mission page. Setup places the cage objective, an archery tower, a
 * barricade, a campfire and four sentries, and intro and outro coroutines pause play for dialogue
 * at each end. A player entering the _questSpawnPatrol1 trigger starts two patrol spawners, with
 * delays that depend on whether all four campfire sentries have already died. OnGroupDestroyed
 * counts destroyed patrol groups, and Update respawns them on a six-second countdown until the
 * barricade falls. Destroying the barricade starts a second patrol pair that refills whenever both
 * its groups are gone, and destroying the cage runs the outro, which completes the mission.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestMissionBakersAlley02 : DestroyObjectsMission
{
	/// <summary>
	/// Spawner IDs for the first patrol pair, -1 until CreateSpawner assigns them.
	/// </summary>
	private int m_patrol1 = -1;
	private int m_patrol2 = -1;
	/// <summary>
	/// Counts destroyed first-pair groups; Update reads 2 as both groups gone.
	/// </summary>
	private int patrolDeathCount1 = 0;
	/// <summary>
	/// Makes the spawn trigger act once: it is set on the first player entry and never cleared.
	/// </summary>
	private bool insideSpawnPatrol1 = false;
	
	/// <summary>
	/// Second patrol pair, created only after the barricade is destroyed and refilled from
	/// OnGroupDestroyed.
	/// </summary>
	private int m_patrol3 = -1;
	private int m_patrol4 = -1;
	private int patrolDeathCount2 = 0;
	
	
	private CombatEntity m_Barricade;
	private bool barricadeDestroyed = false;
	
	private CombatEntity m_Cage;
	
	private CombatEntity m_campFireSoldier1  = null;
	private CombatEntity m_campFireSoldier2  = null;
	private CombatEntity m_campFireSoldier3  = null;
	private CombatEntity m_campFireSoldier4  = null;
	/// <summary>
	/// Reaches 4 once every campfire sentry has died, which sets campfireDefeat.
	/// </summary>
	private int campFireDCount = 0;
	private bool campfireDefeat = false;
	
	/// <summary>
	/// Countdown before the first patrol pair respawns: 0.1 minutes, that is 6 seconds.
	/// </summary>
	protected TimeSpan m_SpawnTime;
	private TreeCamera m_camera;
	
	/// <summary>
	/// The hero who must survive for the HeroSurvive secondary objective.
	/// </summary>
	private List<string> m_sara = new List<string>{"Sara"};
	
	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}
	public override bool ShouldShowObjectivesAtStart ()
	{
		return false;
	}
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("Cage");
	}
	
	protected override float DelayMissionCompleteTime()
	{
		return 0;
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
		
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_sara;
	}
	
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		m_camera = m_combatController.CombatCamera;
		
		m_SpawnTime = TimeSpan.FromMinutes(0.1f);

		m_Cage = CreateDestroyableUnit("ObstacleCell", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("DESTROY CELL"), ObjectiveType.Tower);
		// Raises the cage's Defense by 0.5 through a stat bonus.
		m_Cage.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
		
		DeployEnemy(new EnemyConfig{
			CharID = "ArcheryTowerMedium", 
			PathName = "_questObjectLarge3"});
		
		m_Barricade = DeployEnemy(new EnemyConfig{
			CharID = "ObstacleBarricade", 
			PathName = "_questObjectLarge1"});
		
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab (ECombatAsset.Campfire), "Campfire", 1);
		
		m_campFireSoldier1 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyArcherMedium", 
			PathName = "Sentry1"});
		
		m_campFireSoldier2 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanMedium", 
			PathName = "Sentry2"});
		
		m_campFireSoldier3 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyAlchemistMedium", 
			PathName = "Sentry3"});
		
		m_campFireSoldier4 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanMedium", 
			PathName = "Sentry4"});
		
		// Points the camera at the cage during setup; the intro later moves it to PlayerEntry1.
		m_camera.PointTo(m_Cage.transform.position, false, true, 2);
	}
	
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Only a player-controllable entity's first entry into _questSpawnPatrol1 starts the
		// patrols.
		if(entity.IsPlayerControllable && collider == "_questSpawnPatrol1" && insideSpawnPatrol1 == false)
		{
			insideSpawnPatrol1 = true;
			// While sentries are still alive, the archers come after 7 s and the swordsmen after 5
			// s. Once all four are dead, the archers come after 2 s and the swordsmen's
			// InitialDelay is left unset.
			if(campfireDefeat == false)
			{
				m_patrol1 = CreateSpawner(new SpawnConfig{
				EnemyGroupName = "ArchersBasic2", 
				EnemyNumber = 2, 
				PathName = "_questPatrol1",
				InitialDelay = 7.0f});
			
				m_patrol2 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "SwordsmenBasic2", 
					EnemyNumber = 3, 
					PathName = "_questPatrol1",
					InitialDelay = 5.0f});
			}
			else
			{
				m_patrol1 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "ArchersBasic2", 
					EnemyNumber = 2, 
					PathName = "_questPatrol1",
					InitialDelay = 2.0f});
			
				m_patrol2 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "SwordsmenBasic2", 
					EnemyNumber = 3, 
					PathName = "_questPatrol1"});	
			}
		}
	}
		
	private void Update()
	{
		
		
		// Runs only once both first-pair groups are destroyed. For example, with 6 s on the clock
		// and a delta of 0.5 s per frame, twelve frames reach zero. If the barricade still stands,
		// both groups respawn, the count resets to 0 and the clock to 6 s. Otherwise the clock is
		// held at zero and Update spawns nothing more.
		if(patrolDeathCount1 >= 2)
		{
			m_SpawnTime = m_SpawnTime.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			
			if(m_SpawnTime.TotalSeconds <= 0)
			{
				if(barricadeDestroyed == false)
				{
					m_SpawnTime = TimeSpan.FromMinutes(0.1f);
					
					
					
					patrolDeathCount1 = 0;
					m_patrol1 = CreateSpawner(new SpawnConfig{
						EnemyGroupName = "ArchersBasic2", 
						EnemyNumber = 2, 
						PathName = "_questPatrol1",
						InitialDelay = 2.0f});
				
					m_patrol2 = CreateSpawner(new SpawnConfig{
						EnemyGroupName = "SwordsmenBasic2", 
						EnemyNumber = 3, 
						PathName = "_questPatrol1"});
				}
				else
				{
					m_SpawnTime = TimeSpan.Zero;
				}
			}
		}
	}
	
	
	public override void OnGroupDestroyed(int spawnerID, int fledMemebers)
	{
		// One increment per destroyed first-pair group; Update acts on the total.
		if(spawnerID == m_patrol1 || spawnerID == m_patrol2)
		{
			patrolDeathCount1++;
				
			
		}
		if(spawnerID == m_patrol3 || spawnerID == m_patrol4)
		{
			patrolDeathCount2++;
			
			// When both second-pair groups are gone, the pair is recreated on the Bush1 path with
			// new IDs, so this cycle repeats each time both are destroyed.
			if(patrolDeathCount2 >= 2)
			{
				patrolDeathCount2 = 0;
				
				m_patrol3 = CreateSpawner(new SpawnConfig{
								EnemyGroupName = "ArchersBasic2", 
								EnemyNumber = 2, 
								PathName = "Bush1",
								InitialDelay = 2.0f});
				
				m_patrol4 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "SwordsmenBasic2", 
					EnemyNumber = 3, 
					PathName = "Bush1"});
			}
		}
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if(entity == m_Barricade)
		{
			// Nulling the field stops later comparisons from matching the barricade again; the
			// flag stops Update from respawning the first pair.
			m_Barricade = null;
			
			barricadeDestroyed = true;
			
			m_patrol3 = CreateSpawner(new SpawnConfig{
							EnemyGroupName = "ArchersBasic2", 
							EnemyNumber = 2, 
							PathName = "_questPatrol2",
							InitialDelay = 2.0f});
			
			m_patrol4 = CreateSpawner(new SpawnConfig{
				EnemyGroupName = "SwordsmenBasic2", 
				EnemyNumber = 3, 
				PathName = "_questPatrol2"});
		}
		// Each sentry death adds one. At 4, the flag only changes the patrol delays in
		// OnEntityEntered, so it has an effect only if the player has not yet entered that
		// trigger.
		if(entity == m_campFireSoldier1 || entity == m_campFireSoldier2 || entity == m_campFireSoldier3 || entity == m_campFireSoldier4)
		{	
			campFireDCount++;
			
			if(campFireDCount >= 4)
			{
				campfireDefeat = true;
			}
		}
		
		if(entity == m_Cage)
		{
			m_Cage = null;
			
			// The mission completes at the end of OutroCutscene, after the dialogue.
			StartCoroutine(OutroCutscene());
		}
	}
	
	private System.Collections.IEnumerator IntroCutscene()
	{
		// The timer is paused for the dialogue and resumed before the objectives appear. The
		// objectives are shown here, and ShouldShowObjectivesAtStart returns false. The CUTSCENE
		// stage stays pushed for a further 4 s.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		
		PlayerHUD.Instance.DisableHUD();
		
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE2_INTRO_01"),"Sara"));
		
		m_camera.PointTo(Page.GetPathByName("PlayerEntry1").transform.position, false, true, 2);
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		
		yield return new WaitForSeconds(4f);
		
		m_combatController.PopStage();
	}
	
	private System.Collections.IEnumerator OutroCutscene()
	{
		// AlexWest appears on the ObjectLarge3 path, where the cage was placed.
		SpawnNonInteractibleNPC("AlexWest", m_currentPage.GetPathByName("ObjectLarge3"), GetMission().GetEnemyLevel());
		
		m_combatController.PushStage(BattleStage.CUTSCENE);
		
		// The timer runs during the 2 s wait, is paused for the three dialogue lines, and is
		// resumed before completion.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		PlayerHUD.Instance.DisableHUD();
		
		yield return new WaitForSeconds(2);
		
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		
		
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE2_OUTRO_01"),"AlexWest"));
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE2_OUTRO_02"),"Sara"));
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE2_OUTRO_03"),"AlexWest"));
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		m_combatController.PopStage();
		
		TriggerMissionComplete();
	}
	
	protected override void OnPlayerDeployed()
	{
		// Starts the intro once the player is deployed.
		StartCoroutine(IntroCutscene());
	}

}
