/*
 * Sets up a tutorial kill mission that needs a single kill. A road swordsman spawner is recreated
 * each time its group is destroyed, so a target stays available, and bush spawners for bears, deer
 * and rabbits are added alongside it.
 */
using UnityEngine;
using PlayerData;

public class MissionTutorial01 : KillEnemiesMission
{
    private int m_SwordsmenID = 0;
    #region Overrides of KillEnemyMission

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_SwordsmenID = CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 1, 2f, 1, 0);
        
        // Each random value is drawn once, when its spawner is created here.
        CreateSpawner("Bears", ECombatPathType.Bush, false, GetMission().GetEnemyLevel(), 1, FGRandom.GetRandomFloat(5f, 15f), 1, 0);
        CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 4, FGRandom.GetRandomFloat(3f, 20f), 3, 30f);
        CreateSpawner("Rabbits", ECombatPathType.Bush, false, 1, 3, FGRandom.GetRandomFloat(2f, 10f), 5, 10f);
        // Invoke finds the method by its name string, so renaming DisableControl without updating
        // this string stops the call.
        Invoke("DisableControl", 15f);
    }

 

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_SwordsmenID)
        {
            // Only spawn one and keep spawning one every time they are destroyed
            m_SwordsmenID = CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 1, 2f, 1, 0f);
        }
    }

    private void DisableControl()
    {
    }
    #endregion
}
