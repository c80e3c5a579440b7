/*
 * Runs a two-phase fight around Emelia, who is deployed through DeployEnemy. Setup makes Emelia
 * and a lion attack each other, and IntroScene, started when the player deploys, swaps their
 * defense bonuses once its text ends. Killing the lion sends Emelia along Patrol1r and starts
 * Scene2, whose cutscene sets m_part2 and creates the spawners. From then on OnEntityDestroyed
 * counts Enemy and AggressiveAnimals deaths, adds two lions at 14 kills and completes the mission
 * at 16. Emelia's destruction fails the mission in either phase.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionCastleChampionsPass04 : EmptyMission
{
	private CombatEntity m_lion1;
	private CombatEntity m_Emelia;
	/// <summary>
	/// Set once by the first lion death; it switches both objective strings to the kill count and
	/// turns on Update's visibility pass.
	/// </summary>
	private bool m_lionDead = false;
	/// <summary>
	/// Counts only while m_part2 is true, so the first lion and anything destroyed during Scene2's
	/// wait and cutscene are not included.
	/// </summary>
	private int killCount = 0;
	private int killTarget = 16;
	
	/// <summary>
	/// Latch so the two bonus lions are deployed only once.
	/// </summary>
	private bool m_lionSpawn = false;
	private bool m_part2 = false;
	
	public QuestMissionCastleChampionsPass04()
	{
	}
	
	/// <summary>
	/// IntroScene shows the objectives itself after its text.
	/// </summary>
	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}
	
	protected override string GetMissionObjectivesDescription ()
	{
		if (!m_lionDead)
			return StringLocalisation.Localise ("STRING_QUEST33_P4_OBJECTIVE1");
		
		return string.Format (StringLocalisation.Localise ("STRING_QUEST25_P2_OBJECTIVE3"), killTarget);
	}
	
	protected override string GetAreaProgress ()
	{
		if (!m_lionDead)
			return StringLocalisation.Localise ("STRING_QUEST33_P4_OBJECTIVE1");
		
		// Fills the count and the target into the localised format, e.g. 5 and 16.
		return string.Format (StringLocalisation.Localise ("STRING_QUEST25_P2_OBJECTIVE4"), killCount, killTarget);
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		return StringLocalisation.Localise("STRING_QUEST33_P4_OBJECTIVE2");
	}
	
	protected override void TriggerMissionComplete ()
	{
		// Frees the Emelia character record and queues it as a pending reward before the base
		// completion runs; if no such character exists, only the base completion runs.
		Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter ("Emelia");
		if (character != null)
		{
			character.IsCaptured = false;
			MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward (character);
		}
		
		base.TriggerMissionComplete ();
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup ();
		
		// Variables
		m_Emelia = DeployEnemy( new EnemyConfig {
			CharID      = "Emelia",
			PathName    = "Sentry2",
			Behaviour   = CombatBehaviour.FocusedAggressive,
		} );		
		m_lion1 = DeployEnemy( new EnemyConfig {
			CharID      = "Lion",
			PathName    = "Sentry4"
		});
		
		// Each side is made the other's target and pushed into Attacking with the other as the
		// event parameter, so the two fight each other; both also get a 1.0 defense bonus until
		// IntroScene resets it.
		m_Emelia.ChangeTarget(m_lion1);
		m_Emelia.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, m_lion1));
		m_Emelia.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
		
		m_lion1.ChangeTarget(m_Emelia);
		m_lion1.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, m_Emelia));
		m_lion1.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
		
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == m_Emelia)
		{
			TriggerMissionFailed();
		}
		
		
		// The !m_lionDead guard keeps the follow-up from running twice for the same lion.
		if (entity == m_lion1 && !m_lionDead)
		{
			m_lionDead = true;
			m_Emelia.GoAndFollowPath (Page.GetPathByName ("Patrol1r"), false, false);
			StartCoroutine( Scene2() );
		}
		
		if (m_part2)
		{
			if (entity.Alliance == CombatAlliance.Enemy || entity.Alliance == CombatAlliance.AggressiveAnimals)
			{
				killCount++;
				
				// With killTarget 16 this fires on the 14th counted kill, deploying one lion on
				// Bush1 forward and one on Bush1 reversed.
				if (!m_lionSpawn && killCount >= killTarget - 2)
				{
					m_lionSpawn = true;
					
					DeployEnemy( new EnemyConfig {
						CharID = "Lion",
						PathName = "Bush1"
					});
					DeployEnemy( new EnemyConfig {
						CharID = "Lion",
						PathName = "Bush1",
						PathReversed = true
					});
				}
				
				// Uses >= because the bonus lions can push killCount past the target. m_part2
				// stays true, but completion stops this script's destroy events, so no later kill
				// meets this test again.
				if (killCount >= killTarget)
				{
					// Hides the player groups that survivalSpawner made visible and clears
					// Emelia's remaining 0.7 defense bonus before completion.
					SetAllPlayerGroupsVisible( false );
					m_Emelia.CurrentData.ResetBonus();
					TriggerMissionComplete();
				}
				
			}
			
		}
	}
	
	protected override void OnPlayerDeployed ()
	{
		StartCoroutine( IntroScene() );
	}
	
	private IEnumerator IntroScene()
	{
		// Enters the cutscene stage, hides the HUD and pauses the game timer; the timer resumes
		// after the text, and the stage pops two seconds later.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		PlayerHUD.Instance.DisableHUD();
		MonoSingleton<App>.Instance.GameTimer.Pause(true);	
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise("STRING_QUEST33_PAGE4_INTRO_01"), "Emelia") );
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), 3 , 3 );
		yield return new WaitForSeconds(2f);
		
		m_combatController.PopStage();
		
		// Replaces the setup bonuses: both are reset, and Emelia alone gets 0.7 defense for the
		// rest of the fight.
		m_lion1.CurrentData.ResetBonus();
		m_Emelia.CurrentData.ResetBonus();
		m_Emelia.CurrentData.AddStatBonus(StatType.Defense, 0.7f);
	}
	
	private IEnumerator Scene2()
	{
		// Waits two seconds after the lion's death before starting the cutscene.
		yield return new WaitForSeconds(2f);
		
		m_combatController.PushStage(BattleStage.CUTSCENE);
		PlayerHUD.Instance.DisableHUD();
		MonoSingleton<App>.Instance.GameTimer.Pause(true);	
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise("STRING_QUEST33_PAGE4_CUTSCENE_01"), "Emelia") );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise("STRING_QUEST33_PAGE4_CUTSCENE_02"), "SheriffBlackthorne") );
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.ShowMidScreenMessage( "STRING_MISSIONOBJECTIVE_TITLE", GetMissionObjectivesDescription(), 3f );
		yield return new WaitForSeconds(2f);
		
		m_combatController.PopStage();
		
		// Set only after the cutscene, so kill counting begins with the spawned waves.
		m_part2 = true;
		
		survivalSpawner();
	}
	
	/// <summary>
	/// Six spawners: two groups on Road1 at 0 and 2 seconds, then alchemists and swordsmen from
	/// both ends of Bush1 at 15, 15, 20 and 22 seconds.
	/// </summary>
	private void survivalSpawner()
	{
		SetAllPlayerGroupsVisible( true );
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "BannermanDefenceWithSwordsmen2",
			EnemyNumber       = 3,
			PathName          = "Road1"
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "ArchersBasic2",
			EnemyNumber       = 3,
			PathName          = "Road1",
			InitialDelay      = 2f
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "AlchemistBasic2",
			EnemyNumber       = 1,
			InitialDelay      = 15f,
			PathName          = "Bush1",
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "AlchemistBasic2",
			EnemyNumber       = 1,
			InitialDelay      = 15f,
			PathName          = "Bush1",
			PathReversed      = true
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "SwordsmenBasic2",
			EnemyNumber       = 3,
			InitialDelay      = 20f,
			PathName          = "Bush1",
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "SwordsmenBasic2",
			EnemyNumber       = 3,
			InitialDelay      = 22f,
			PathName          = "Bush1",
			PathReversed      = true
		});
		
		// Only enemies active at this moment are affected; later spawns are picked up by Update.
		SetAllEnemysVisible (true);
		
	}
	
	private void SetAllEnemysVisible(bool visible)
	{
		var entities = m_combatController.GetActiveEntities( CombatAlliance.Enemy );
		foreach (var entity in entities)
		{
			entity.AlwaysVisible = visible;
		}
	}
	
	virtual protected void Update()
	{
		// time is a local that restarts at 0.01 on each frame, so after the lion dies, every frame
		// whose game-timer delta is at least 0.01 marks all active enemies always visible.
		float time = 0.01f;
		
		if (m_lionDead)
		{
			if (time > 0)
			{
				time -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
				if (time <= 0)
				{
					time = 2;
					SetAllEnemysVisible(true);
				}
			}
		}
	}
}
