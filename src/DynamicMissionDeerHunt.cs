/*
 * Runs a kill mission that counts only animals matching mask 2, starting with three deer spawners.
 * Each destroyed deer group is replaced until three enemies have been killed. From then on it
 * spawns difficulty + 1 bear spawners, stops replacing deer and replaces each bear group whenever
 * it is destroyed.
 */
using System.Collections.Generic;

public class DynamicMissionDeerHunt : KillEnemiesMission
{
    private int m_Deer1ID;

    private int m_Deer2ID;

    private int m_Deer3ID;

    /// <summary>
    /// Latched once the bears have been spawned; from then on only bear groups are replaced.
    /// </summary>
    private bool spawnedExtra;

    private int numBears;

    private List<int> m_BearID = new List<int>();

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 6;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS_DESC"), NumberOfEnemiesToKill);
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS") + ": " + string.Format("{0}/{1}", NumberOfEnemiesKilled, NumberOfEnemiesToKill);
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 2;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Example: difficulty 2 gives 3 bears.
        numBears = GetMissionDifficulty() + 1;
        m_Deer1ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0f, 1, 0f);
        m_Deer2ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0.03f, 1, 0f);
        m_Deer3ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0.06f, 1, 0f);
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnedExtra)
        {
            foreach (int item in m_BearID)
            {
                if (item == spawnerID)
                {
                    // The loop breaks right after changing the list, because continuing to
                    // enumerate a modified List throws.
                    m_BearID.Remove(spawnerID);
                    m_BearID.Add(CreateSpawner("Bears", ECombatPathType.Bush, false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f));
                    break;
                }
            }
            return;
        }
        if (NumberOfEnemiesKilled >= 3)
        {
            spawnedExtra = true;
            // The sixth argument is 2 × (i − 1), which is -2, 0 and 2 for three bears.
            for (int i = 0; i < numBears; i++)
            {
                m_BearID.Add(CreateSpawner("Bears", ECombatPathType.Bush, false, GetMission().GetEnemyLevel(), 1, 2f * (float)(i - 1), 1, 0f));
            }
        }
        // On the call that triggers the bears, the destroyed deer group is still replaced.
        if (spawnerID == m_Deer1ID)
        {
            m_Deer1ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0f, 1, 0f);
        }
        if (spawnerID == m_Deer2ID)
        {
            m_Deer2ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0f, 1, 0f);
        }
        if (spawnerID == m_Deer3ID)
        {
            m_Deer3ID = CreateSpawner("Deer", ECombatPathType.Bush, false, 1, 1, 0f, 1, 0f);
        }
    }
}
