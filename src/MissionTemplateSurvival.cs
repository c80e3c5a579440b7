/*
 * Runs a one-minute survival mission at medium difficulty; the timer starts only once the player
 * has deployed. Enemies come in alternating road waves, and each destroyed wave spawns the next
 * one in the opposite direction.
 */
using UnityEngine;
using System;


public class MissionTemplateSurvival : SurvivalMission
{
    private int m_RoadSwordsmenID = -1;
    private int m_RoadSwordsmenReverseID = -1;
   

    #region Overrides of SurvivalMission

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return TimeSpan.FromMinutes(1);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_RoadSwordsmenID = CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 1, 1f, 1, 0f);
    }

    /// <summary>
    /// Only the survival timer is started here; the base implementation is not called.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        StartSurvivalTimer();
    }

    /// <summary>
    /// Wave sizes run 1 forward, 2 reversed, 3 forward, and then 2 and 3 in turn, because each
    /// destroyed spawner's stored id is replaced by the next one's.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_RoadSwordsmenID)
        {
            m_RoadSwordsmenReverseID = CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, true, GetMission().GetEnemyLevel(), 2, 0f, 1, 0f);
        }

        if (spawnerID == m_RoadSwordsmenReverseID)
        {
            m_RoadSwordsmenID = CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 3, 0f, 1, 0f);
        }
        
    }

    #endregion
}
