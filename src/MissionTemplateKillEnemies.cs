/*
 * Sets up a kill-enemies mission that needs 8 kills at medium difficulty. Two patrol groups (3
 * swordsmen and 2 archers) spawn at setup, and whichever is destroyed first triggers one road
 * reinforcement sized to the kills still needed.
 */
using UnityEngine;


public class MissionTemplateKillEnemies : KillEnemiesMission
{
    private bool m_reinforcementUnitCreated = false;

    private int m_swordsmenID = -1;
    private int m_archersID = -1;

    #region Overrides of KillEnemyMission

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 8;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_swordsmenID = SpawnDefaultUnit("SwordsmenBasic", 3, ECombatPathType.Patrol);
        m_archersID = SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Patrol);
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_swordsmenID || spawnerID == m_archersID)
        {
            if (!m_reinforcementUnitCreated)
            {
                // For example, with 8 to kill and 5 killed, 3 swordsmen spawn. The flag limits
                // this to one reinforcement, even when the second patrol group falls later.
                int missingUnits = NumberOfEnemiesToKill - NumberOfEnemiesKilled;
                SpawnDefaultUnit("SwordsmenBasic", missingUnits, ECombatPathType.Road);
                m_reinforcementUnitCreated = true;
            }
        }
    }
    #endregion


}
