/*
 * Sets up a hostage rescue mission with a 1 minute 30 second medium survival time and three
 * swordsman groups (two refuge groups of 2 and one patrol group of 3) that respawn whenever
 * destroyed. Each field holds the spawner id of its group's current spawn, so OnGroupDestroyed can
 * match it and replace it.
 */
using UnityEngine;
using System;

public class MissionTemplateRescue : HostageRescueMission
{
    private int m_Swordsmen1ID = -1;
    private int m_Swordsmen2ID = -1;
    private int m_Swordsmen3ID = -1;


    #region Overrides of SurvivalMission

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 30);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_Swordsmen1ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Refuge, 10f);
        m_Swordsmen2ID = SpawnDefaultUnit("SwordsmenBasic", 3, ECombatPathType.Patrol, 15f);
        m_Swordsmen3ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Refuge, 20f);       
    }

    /// <summary>
    /// Each respawn keeps the group's size and path type but overwrites the stored id, so the new
    /// group is tracked in turn. The first group's respawn passes no fourth argument.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_Swordsmen1ID)
        {
            m_Swordsmen1ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Refuge);
        }
        if (spawnerID == m_Swordsmen2ID)
        {
            m_Swordsmen2ID = SpawnDefaultUnit("SwordsmenBasic", 3, ECombatPathType.Patrol, 20F);
        }
        if (spawnerID == m_Swordsmen3ID)
        {
            m_Swordsmen3ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Refuge, 30F);
        }
        
    }

    #endregion
}
