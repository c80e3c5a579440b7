/*
 * Runs a survival mission of one minute thirty on medium difficulty. Setup queues eleven SpawnUnit
 * calls on road and bush paths, with a fourth argument that is omitted or set between 0 and 76,
 * and places one food box. The survival timer starts at deployment, not during setup.
 */
using UnityEngine;

/// <summary>
/// Snowbourne_Road02_Quest
/// Player has to survive for 1min 30sec being attacked by Wallachians in the open field.
/// </summary>
public class QuestMissionSnowbourneRoad03 : SurvivalMission
{
    #region SurvivalMission implementation
    protected override System.TimeSpan SetMediumDifficultySurvivalTime()
    {
        // Hours 0, minutes 1, seconds 30, which is 90 seconds in total.
        return new System.TimeSpan(0, 1, 30);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        SpawnUnit("SwordsmenBasic3",3,"Road4", 1);
        SpawnUnit("ArchersBasic2", 2, "Bush2");
        SpawnUnit("ArchersBasic2", 2, "Bush3", 0, 0, 1, true);
        SpawnUnit("SwordsmenBasic2", 3, "Bush2", 25, 0, 1, true);
        SpawnUnit("ArchersBasic2", 2, "Bush3", 26, 0, 1, true);
        SpawnUnit("SwordsmenBasic2", 2, "Road1", 40, 0, 1, true);
        SpawnUnit("AttackDogsWithHandler2", 3, "Road3", 41, 0, 1, true);
        SpawnUnit("SwordsmenBasic1", 3, "Bush2", 60);
        SpawnUnit("AlchemistBasic1", 2, "Bush3", 61);
        SpawnUnit("SwordsmenBasic1", 4, "Road2", 75);
        SpawnUnit("ArchersBasic1", 2, "Road4", 76);

        DeployEnemy("FoodBox", "ObjectSmall3", false, GetMission().GetEnemyLevel());
    }

    protected override void OnPlayerDeployed()
    {        
        // Starting the timer here means setup and any time before deployment do not count toward
        // the survival time.
        StartSurvivalTimer();
    }


    #endregion
}
