/*
 * Runs a kill-enemies page in which a trader must be protected once the player pushes forward.
 * Setup places a campfire and a cart as navmesh obstacles, along with sentries, cart attackers and
 * two health boxes, and deployment plays a short intro cutscene. The first time a player ally
 * reaches the "Upper" trigger, EnterTrader plays dialogue and sets the custom secondary objective
 * text. It then spawns the trader with a protect marker and queues five chasing groups. From then
 * on the trader dying fails the mission, and the marker is destroyed on either outcome.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionLittleBridge03 : KillEnemiesMission
{
	private CombatEntity m_trader;
	const string CampfireObject = "Campfire";
	const string TraderCart = "QuestCart1";
	/// <summary>
	/// Stays -1 until the first player ally enters "Lower"; storing the spawner ID there keeps
	/// later entries from creating more rabbit spawners.
	/// </summary>
	private int m_AnimalsGenericID = -1;
	private GameObject m_marker;
	/// <summary>
	/// Set before EnterTrader starts, so repeated "Upper" entries cannot start the cutscene and the
	/// trader waves twice.
	/// </summary>
	private bool attackTrader = false;
	/// <summary>
	/// Empty until EnterTrader finishes its dialogue, so GetSecondaryObjectiveString returns an
	/// empty string before that.
	/// </summary>
	private string m_areaProgress = string.Empty;		// Dynamic string

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 18;
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		return m_areaProgress;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 3;
	}

	protected override bool AllowedToKillCheck(CombatEntity entity)
	{
		return entity.IsAggressive;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), CampfireObject, 1 );
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.TraderCart), TraderCart, 1 );

		SpawnUnit("HeavySwordsmenBasic4", 1, "QuestSentry1");
		SpawnUnit("SwordsmenBasic1", 1, "Sentry1");
		SpawnUnit("SwordsmenBasic2", 1, "Sentry2");
		SpawnUnit("SwordsmenBasic2", 1, "Sentry3");
		SpawnUnit("SwordsmenBasic1", 1, "Sentry4");

		SpawnUnit("SwordsmenBasic2", 2, "QuestCartAttackers1");

		DeployEnemy("HealthBox", "ObjectSmall3", false, GetMission().GetEnemyLevel());
	
		DeployEnemy("HealthBox", "ObjectLarge6", false, GetMission().GetEnemyLevel());
	}

	public override void OnEntityDestroyed( CombatEntity entity ) {
		base.OnEntityDestroyed( entity );
		// m_trader stays null until EnterTrader spawns it, so nothing destroyed before then can
		// fail the mission; the trader must also be dead, not merely destroyed.
		if ( entity != null && m_trader != null && entity == m_trader ) {
			if ( entity.IsDead ) {
				TriggerMissionFailed();
			}
		}
	}

	public override void OnEntityEntered( CombatEntity entity, string collider )
	{
		if ( entity.IsPlayerAlly )
		{
			if (collider == "Lower")
			{
				if (m_AnimalsGenericID == -1)
				{
					m_AnimalsGenericID = CreateSpawner( "Rabbits", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 2, 5.0f );
				}
			}
			if (collider == "Upper")
			{
				if (attackTrader == false)
				{
					attackTrader = true;
					StartCoroutine(EnterTrader());
				}
			}
		}
	}

	// CLean up on mission failure
	public override void OnMissionFailed()
	{
		base.OnMissionFailed();
		
		if (m_marker != null)
		{
			// DestroyImmediate removes the marker at once, and clearing the field turns a second
			// cleanup call into a no-op.
			UnityEngine.Object.DestroyImmediate(m_marker);
			m_marker = null;
		}
	}

	// Clean up on success
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		
		if (m_marker != null)
		{
			UnityEngine.Object.DestroyImmediate(m_marker);
			m_marker = null;
		}
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{			
		yield return new WaitForSeconds(1.0f);	// as we are breaking directly for the cutscene, we want a brief delay; otherwise the cutscene will be 
		// shown *before* the camera has cut to the position.  Then the camera will cut again.
		
		m_combatController.PushStage(BattleStage.CUTSCENE);	
		PlayerHUD.Instance.DisableHUD();
		
		// The DisplayText coroutine is awaited, so the HUD stays disabled and the cutscene stage
		// stays pushed until it ends.
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST6_INTRO3_LUCIUS"), "Lucius"));
		
		App.Instance.GameTimer.Pause(false);				
		PlayerHUD.Instance.EnableHUD();
		
		m_combatController.PopStage();	
	}

	private IEnumerator EnterTrader()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);	
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST6_INTRO4_TRADER"), "Trader"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST6_INTRO5_LUCIUS"), "Lucius"));
		
		App.Instance.GameTimer.Pause(false);				
		PlayerHUD.Instance.EnableHUD();
		
		// The stage is popped before the trader spawns, so the chase only begins after the
		// dialogue is over.
		m_combatController.PopStage();			

		m_areaProgress = StringLocalisation.Localise("STRING_MISSION_QUEST_LITTLEBRIDGE_PAGE3_SECONDARY");			
		
		// Assigning m_trader here is what arms the failure check in OnEntityDestroyed.
		m_trader = SpawnRefugee("TraderCombat", "QuestTraderRunIn");		
		m_marker = AddMarker(m_trader, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
		
		SpawnUnit("SwordsmenBasic2", 2, "QuestTraderChase1", 2);
		SpawnUnit("AttackDogs2", 3, "QuestTraderChase2", 10);
		SpawnUnit("SwordsmenBasic2", 2, ECombatPathType.Road, 15);
		SpawnUnit("ArchersBasic1", 2, "QuestTraderChase1", 20 );
		SpawnUnit("SwordsmenBasic2", 2, ECombatPathType.Road, 25);		
	}	
}
