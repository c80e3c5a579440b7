/*
 * Runs a barricade-destruction mission whose reinforcements scale with damage. Update watches the
 * barricade's normalised health and sends in two waves, the first when it is first damaged and the
 * second below half health. OnGroupDestroyed replaces each tracked group with another on
 * _QuestRoad1. A one-second-delayed intro line from Robin plays inside a pushed cutscene stage.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionSnowbourne01 : DestroyObjectsMission
{
    CombatEntity    barricade       = null;

    int m_Swordsman1ID = -1;
    int m_Alchemist1ID = -1;
    int m_Archer1ID = -1;

    /// <summary>
    /// -1 means no wave has been sent, 0 means the first has, and 1 means both have.
    /// </summary>
    int bReinforcements = -1;

    protected override string GetReleaseCharacter()
	{
		return string.Empty;
	}

    protected override string GetObjectName()
	{
		return StringLocalisation.Localise(@"STRING_DESTRUCTIBLE_OBJECT_BARRICADE_NAME");
	}

    protected override void OnMissionSetup()
	{
        base.OnMissionSetup();
        SpawnUnit( @"ArchersWithEscort1", 2, @"Patrol5");
		SpawnUnit( @"SwordsmenBasic1", 1, @"Sentry8");
		SpawnUnit( @"AlchemistBasic1", 1, @"Sentry9");

		barricade = CreateDestroyableUnit( @"ObstacleBarricade", @"Barricade", GetMission().GetEnemyLevel(), StringLocalisation.Localise(@"STRING_DESTROY_BARRICADE"), ObjectiveType.DestroyObject);

		DeployEnemy( @"ArcheryTower", @"_QuestTower1", false, GetMission().GetEnemyLevel());

	}

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_Swordsman1ID)
        {
            SpawnUnit(@"AlchemistBasic2", 2, @"_QuestRoad1");
        }
        if (spawnerID == m_Alchemist1ID)
        {
            SpawnUnit(@"SwordsmenBasic2", 3, @"_QuestRoad1");
        }
        if (spawnerID == m_Archer1ID)
        {
            SpawnUnit(@"SwordsmenBasic2", 3, @"_QuestRoad1");
        }
    }


    protected void Update()
    {
        // Both checks run in the same frame, in order. If a single hit drops full health to 0.4,
        // the first wave spawns, the field becomes 0, and the second wave spawns straight after.
        if (bReinforcements == -1 && barricade != null && barricade.GetHealthNormalised() < 1.0f)
        {
            m_Swordsman1ID = SpawnUnit(@"SwordsmenBasic2", 3, @"_QuestRoad1");
            m_Alchemist1ID = SpawnUnit(@"AlchemistBasic2", 2, @"_QuestRoad2");
            bReinforcements = 0;
        }
        if (bReinforcements == 0 && barricade != null && barricade.GetHealthNormalised() < 0.5f)
        {
            m_Archer1ID = SpawnUnit(@"ArchersWithEscort1", 2, @"_QuestRoad1");
            bReinforcements = 1;
        }
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1.0f);
        // PushStage here is paired with PopStage at the end, so the combat stage returns to its
        // prior value after the dialogue.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise(@"STRING_QUEST12_INTRO1_ROBIN"), @"Robin"));
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }
}
