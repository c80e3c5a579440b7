/*
 * Runs a rescue: bandits guard a caged hostage, destroying the cage starts a scripted cutscene,
 * and a kill-count stage follows. OnMissionSetup deploys twenty bandits into m_Outlaws and a cage
 * with extra defense. OnEntityDestroyed drops dead outlaws from the list and reacts to the cage's
 * death by spawning and buffing the hostage and starting Cutscene02. It counts non-ally deaths
 * only once m_CageOpen is set at the end of that coroutine, and fails the mission if the hostage
 * dies. The text methods switch between the cage objective and the kill count on m_CageOpen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DynamicMissionChurchRescue : EmptyMission
{
	private CombatEntity 	m_Cage;
	private CombatEntity 	m_hostage;
	private GameObject		my_marker;
	private bool 			m_CageOpen;
	/// <summary>
	/// Bandits still alive; entries are removed on death, so the cutscene orders only survivors to
	/// flee.
	/// </summary>
	private List<CombatEntity> m_Outlaws = new List<CombatEntity>();
	
	/// <summary>
	/// Non-ally deaths counted after the cage stage ends; reaching m_KillTarget (12) completes the
	/// mission.
	/// </summary>
	private int				m_killEnemy;
	private int				m_KillTarget = 12;
	
	private TreeCamera 		m_camera;
	private CombatEntity	m_FirstSoldier;
	
	private string 			m_areaProgress = string.Empty;
	private string 			m_areaDescription = string.Empty;
	
	/// <summary>
	/// Stays -1 until the hostage is spawned, when it takes the hostage's health stat.
	/// </summary>
	private float			m_hostageHP = -1;

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}
	
	
	
	protected override string GetMissionObjectivesDescription()
	{		
		// m_CageOpen turns true only at the end of Cutscene02, so the cage text stays up for the
		// whole cutscene.
		if(!m_CageOpen)
		{
			return StringLocalisation.Localise("STRING_DESTROY_CAGE");
		}
		
		// The arguments are kills so far and the target, e.g. 3 and 12.
		return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"),m_killEnemy,m_KillTarget);
	}
	protected override string GetAreaProgress()
	{		
		if(!m_CageOpen)
		{
			return StringLocalisation.Localise("STRING_DESTROY_CAGE");
		}
		
		return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"),m_killEnemy,m_KillTarget);
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	public override string GetSecondaryObjectiveString()
	{
		// No secondary objective text is shown until the cage stage is over.
		if(!m_CageOpen)
		{
			return string.Empty;
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_RESCUE");
	}

	protected override void OnMissionSetup()
	{		
		base.OnMissionSetup();
		
		m_camera = m_combatController.CombatCamera;
		
		//setup bandits
		
		
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanElite", 	PathName = "ObjectSmall1"}));
		
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry1"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditArcherMedium", 		PathName = "_DMChurchRescue_Sentry2"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry3"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry4"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditArcherMedium", 		PathName = "_DMChurchRescue_Sentry5"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry6"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry7"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditArcherMedium", 		PathName = "_DMChurchRescue_Sentry8"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry9"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry10"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditArcherMedium", 		PathName = "_DMChurchRescue_Sentry11"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry12"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry13"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry14"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry15"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry16"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry17"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanMedium", 	PathName = "_DMChurchRescue_Sentry18"}));
		m_Outlaws.Add(DeployEnemy(new EnemyConfig(){CharID = "BanditSwordsmanElite", 	PathName = "_DMChurchRescue_Sentry19"}));
		
		// Setup the cage.
		m_Cage = DeployEnemy("ObstacleCell", "ObjectLarge1", false, GetMission().GetEnemyLevel());
		// The cage gets a 0.75 defense bonus at the mission's enemy level.
		m_Cage.CurrentData.AddStatBonus(StatType.Defense,  0.75f);
	}
	

	public override void OnEntityDestroyed(CombatEntity entity) {
		base.OnEntityDestroyed(entity);
		
		// Dead outlaws are dropped before the cutscene runs, so Fleeing is never pushed onto a
		// dead entity from this list.
		if(m_Outlaws.Contains(entity))
		{
			m_Outlaws.Remove(entity);	
		}
		
		// The IsDead check means only a killed cage starts the rescue sequence.
		if (m_Cage == entity && entity.IsDead) {

			
			// The hostage appears on ObjectSmall1, the path where the elite bandit was placed in
			// setup.
			m_hostage = SpawnRefugee(GetMission().GetEnemyLevel(), null, m_currentPage.GetPathByName("ObjectSmall1"), Gender.None, true);
			//so that they use healthnormalised
			m_hostage.TreeCharacter.CharacterData.CurrentHealth = m_hostage.TreeCharacter.CharacterData.MaxHealth;
			// Health was just set to its maximum, so this reads the full health stat for the bonus
			// below.
			m_hostageHP = m_hostage.CurrentData.GetStat(StatType.Health);
			
			// Adds a bonus of four times that stat, e.g. a stat of 50 gets +200.
			m_hostage.CurrentData.AddStatBonus(StatType.Health,  m_hostageHP*4); //  to make the hostage seem like an npc
			
			my_marker = AddMarker(m_hostage, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
			
			StartCoroutine(Cutscene02());
			
		}
		
		// Kills during the cage stage and the cutscene are not counted, since m_CageOpen is still
		// false then.
		if(m_CageOpen)
		{
			// Any entity not in the Ally alliance counts, so leftover outlaws count as well as the
			// arriving soldiers.
			if(entity.Alliance != CombatAlliance.Ally)
			{
				m_killEnemy++;
				
				if(m_killEnemy >= m_KillTarget)
				{
					// The rescued hostage is registered as the pending reward before completion is
					// triggered.
					App.Instance.MissionRewardsManager.SetPendingReward(m_hostage.TreeCharacter);
					TriggerMissionComplete();
				}
			}
			
		}
		
		// Losing the hostage removes its marker, when one exists, and fails the mission.
		if(m_hostage == entity && entity.IsDead)
		{
			if(my_marker != null)
			{
				RemoveMarker(my_marker);
				my_marker = null;
			}
			TriggerMissionFailed();
		}
	}
	IEnumerator Cutscene02()
	{
		// The camera pans to _Quest_Sentry2 over 2 seconds, matching the 2-second wait that
		// follows.
		m_camera.PointTo(Page.GetPathByName("_Quest_Sentry2").transform.position, false, true, 2f);
		
		yield return new WaitForSeconds(2);
		
		// Players are stopped and input is turned off so nothing moves while the scene plays; both
		// are restored after the dialogue.
		m_combatController.StopAllPlayerCharacters();
		m_combatController.InputEnabled = false;
		PlayerHUD.Instance.OnGamePause(false);
		
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.ShowAreaProgressBar(false);

		// Every surviving bandit is switched to the Fleeing state.
		foreach (var outlaw in m_Outlaws)
		{
			outlaw.PushOnDefaultOrSwapState(CombatState.Fleeing);
		}
		
	
		// The first soldier arrives hidden with Basic behaviour and is revealed and made
		// Aggressive after the dialogue.
		m_FirstSoldier = DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanElite", 	PathName = "_DMChurchRescue_SoldierEnter", Behaviour = CombatBehaviour.Basic});
		m_FirstSoldier.IsInvisible = true;
		
		
		yield return new WaitForSeconds(5f);
		
		App.Instance.GameTimer.Pause(false);
		
		// Each dialogue coroutine is awaited, so the second line shows only after the first
		// closes.
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CHURCH_RESCUE_DIALOGUE")
			, StringLocalisation.Localise("STRING_NAME_ENEMY_SWORDSMAN"), "ui_portrait_sheriffsmenA"));
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CHURCH_RESCUE_DIALOGUE2")
			, StringLocalisation.Localise("STRING_NAME_ENEMY_SWORDSMAN"), "ui_portrait_sheriffsmenA" ));
		
		//send the hostage off
		
		m_hostage.GoAndFollowPath(Page.GetPathByName("_DMChurchRescue_Refuge"), false, true);

		m_FirstSoldier.IsInvisible = false;
		m_FirstSoldier.Behaviour = CombatBehaviour.Aggressive;
		
		m_combatController.InputEnabled = true;
		
		PlayerHUD.Instance.ShowAreaProgressBar(true);
		PlayerHUD.Instance.EnableHUD();
		
		SpawnSoldiers();
		
		// Kill counting starts only from here, after the HUD and input are restored.
		m_CageOpen = true;
		
		// m_killEnemy is still 0 at this point, so both strings show 0 of 12.
		m_areaProgress = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"),m_killEnemy,m_KillTarget);
		m_areaDescription = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"),m_killEnemy,m_KillTarget);
        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3.0f);
		PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
		
		yield break;
	}
	
	private void SpawnSoldiers()
	{
		// Reveals all player groups, then queues five soldier spawners staggered from 0 to 25
		// seconds.
		SetAllPlayerGroupsVisible(true);
		
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road1", 	PathReversed = true, EnemyNumber = 3});

		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "ArchersBasic", PathName = "Road2", 		PathReversed = true, EnemyNumber = 2, InitialDelay = 5f});
		
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "ArchersBasic", PathName = "Bush4", 		EnemyNumber = 2, InitialDelay = 10f});

		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Road3", 	PathReversed = true, EnemyNumber = 3, InitialDelay = 15f});

		// The last group is an alchemist on the reversed Bush4 path, 25 seconds after the soldiers
		// arrive.
		CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "AlchemistBasic", PathName = "Bush4", 		PathReversed = true, EnemyNumber = 1, InitialDelay = 25f});
	}
}
