/*
 * Sets up a waypoint mission that completes as soon as one unit enters the collider named
 * QuestObj, with unit groups placed on sentry and road paths. After deployment, a cutscene waits
 * one second and shows two dialogue lines.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionBushRoad01 : ReachWaypointMission
{
	protected override bool CompleteWhenOneEnters()
	{
		return true;
	}

	protected override string NameOfCollider()
	{
		return "QuestObj";
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		SpawnUnit("SwordsmenBasic3", 2, "_QuestSentry1");
		SpawnUnit("ArchersBasic2", 2, "_QuestSentry2");
		SpawnUnit("SwordsmenBasic3", 2, "_QuestSentry3");
		SpawnUnit("SwordsmenBasic1", 6, "_QuestRoad1", 6f);
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		yield return new WaitForSeconds(1f);
		m_combatController.PushStage(BattleStage.CUTSCENE);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST10_INTRO1_LUCIUS"), "Lucius"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST10_INTRO2_TURK"), "Turk"));
		// Restores the timer and HUD before popping the cutscene stage pushed at the start.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
	}
}
