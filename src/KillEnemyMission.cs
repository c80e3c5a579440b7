/*
 * Completes the mission either when one registered enemy entity is destroyed or when a registered
 * spawner's whole group is destroyed. Subclasses register the target through SetMainEnemyEntity or
 * SetMainEnemySpawnerID, with null and -1 meaning unset. When a spawner is the target, the
 * progress text counts that group's fallen members.
 */
using UnityEngine;

public abstract class KillEnemyMission : ScriptableMission
{
    protected CombatEntity m_enemyEntity;

    protected bool m_mainEnemyKilled;

    protected string m_enemyNameID = string.Empty;

    private string m_progStr;

    protected int m_enemySpawnerID = -1;

    protected KillEnemyMission()
    {
    }

    protected override MissionType GetMissionType()
    {
        return MissionType.KillEnemy;
    }

    protected virtual int GetEnemyNumber()
    {
        return 1;
    }

    protected virtual string GetProgressStringID()
    {
        if (m_progStr == null)
        {
            m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL");
        }
        return m_progStr;
    }

    protected void SetMainEnemySpawnerID(int id)
    {
        m_enemySpawnerID = id;
    }

    protected void SetMainEnemySpawnerID(int id, string markerMessage, bool leaderOnly)
    {
        SetMainEnemySpawnerID(id);
        // This overload also tags units spawned from that spawner with the marker message.
        AddMarkerToAllUnitsSpawnedFrom(id, markerMessage, leaderOnly);
    }

    protected void SetMainEnemyEntity(CombatEntity id)
    {
        m_enemyEntity = id;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (m_enemyEntity != null && entity == m_enemyEntity)
        {
            m_mainEnemyKilled = true;
            TriggerMissionComplete();
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (m_enemySpawnerID != -1 && spawnerID == m_enemySpawnerID)
        {
            m_mainEnemyKilled = true;
            TriggerMissionComplete();
        }
    }

    protected abstract string GetEnemyNameID();

    protected override string GetMissionObjectivesDescription()
    {
        if (GetEnemyNumber() > 1)
        {
            // The plural form takes the count and the localised enemy name, while the single form
            // leaves the count out.
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC2"), GetEnemyNumber(), StringLocalisation.Localise(GetEnemyNameID()));
        }
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise(GetEnemyNameID()));
    }

    protected override string GetAreaProgress()
    {
        int num = 1;
        int num2 = (m_mainEnemyKilled ? 1 : 0);
        string text = string.Empty;
        // Group counts are read only while no single entity is registered and the target is not
        // yet killed. For example, 4 spawned with 1 still active gives ": 3/4", and a lone spawn
        // adds no suffix.
        if (m_enemyEntity == null && !m_mainEnemyKilled)
        {
            SpawnObject spawner = GetSpawner(m_enemySpawnerID);
            num = spawner.GetNumberSpawned();
            num2 = num - spawner.GetNumberSpawnedActive();
            if (num > 1)
            {
                text = ": " + num2 + "/" + num;
            }
        }
        return GetProgressStringID() + text;
    }

    protected override void OnMissionSetup()
    {
        // Only the flag is reset, and the registered entity and spawner ID stay as they were.
        m_mainEnemyKilled = false;
    }

    protected override void OnMissionStart()
    {
    }
}
