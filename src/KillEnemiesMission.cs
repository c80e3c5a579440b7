/*
 * Counts enemy deaths that pass a per-mission filter and completes the mission once the count
 * reaches a target. OnMissionSetup takes the subclass's medium-difficulty target, the
 * NumberOfEnemiesToKill setter scales it for the mission's difficulty, and the kill counter is
 * reset. OnEntityDestroyed then increments the counter and triggers completion. Subclasses narrow
 * what counts through the type mask, AllowedToKillCheck and CountFleeingEnemies. Both success and
 * failure stop all spawners.
 */
using UnityEngine;

public abstract class KillEnemiesMission : ScriptableMission
{
    private int m_numberOfEnemiesToKill;

    private int m_enemiesKilled;

    private string m_objStr;

    private string m_returnStr;

    protected abstract int SetMediumDifficultyNumEnemiesToKill();

    private int m_lastKilled = -1;

    protected int NumberOfEnemiesToKill
    {
        get
        {
            return m_numberOfEnemiesToKill;
        }
        private set
        {
            // The incoming value is the medium target. Easy and Hard multiply it by the spec's
            // factors and round, so 5 with an Easy factor of 0.6 becomes 3, while Medium keeps 5.
            m_numberOfEnemiesToKill = value;
            MissionsSpec missionSpecFor = MonoSingleton<App>.Instance.GameDB.GetMissionSpecFor(MissionType.KillEnemies);
            switch (GetMission().DifficultyLevel)
            {
            case DifficultyLevel.Easy:
                m_numberOfEnemiesToKill = Mathf.RoundToInt((float)m_numberOfEnemiesToKill * missionSpecFor.EasyDifficultyFactor);
                break;
            case DifficultyLevel.Hard:
                m_numberOfEnemiesToKill = Mathf.RoundToInt((float)m_numberOfEnemiesToKill * missionSpecFor.HardDifficultyFactor);
                break;
            }
        }
    }

    protected int NumberOfEnemiesKilled
    {
        get
        {
            return m_enemiesKilled;
        }
        set
        {
            m_enemiesKilled = value;
        }
    }

    protected KillEnemiesMission()
    {
    }

    protected override MissionType GetMissionType()
    {
        return MissionType.KillEnemies;
    }

    public bool KilledTargetNumberOfEnemies()
    {
        // True only when the count equals the target exactly.
        return m_numberOfEnemiesToKill == m_enemiesKilled;
    }

    protected virtual bool CountFleeingEnemies()
    {
        return true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        int num = GetEnemiesTypeAllowedToKillMask();
        // An entity counts only if it is not an ally, its type bit is set in the mask, it was
        // spawned on the current mission page, and it either died or fled while fleeing counts.
        // With the default mask of 1, only the entity type with value 0 passes.
        if (AllowedToKillCheck(entity) && entity.Alliance != CombatAlliance.Ally && (num & (1 << (int)entity.EntityType)) != 0 && entity.SpawnedCombatPageIndex == m_combatController.CurrentMissionPageIndex && (!entity.IsAlive || (entity.IsFleeing && CountFleeingEnemies())))
        {
            m_enemiesKilled++;
            if (m_enemiesKilled >= NumberOfEnemiesToKill)
            {
                TriggerMissionComplete();
            }
        }
    }

    protected virtual int GetEnemiesTypeAllowedToKillMask()
    {
        return 1;
    }

    protected virtual bool AllowedToKillCheck(CombatEntity entity)
    {
        return true;
    }

    private void DoSetNumEnemiesToKill()
    {
        NumberOfEnemiesToKill = SetMediumDifficultyNumEnemiesToKill();
    }

    protected override string GetMissionObjectivesDescription()
    {
        if (m_objStr == null)
        {
            // Built once from the target at the first call, so it reflects whatever OnMissionSetup
            // had set by then.
            m_objStr = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), NumberOfEnemiesToKill);
        }
        return m_objStr;
    }

    protected override string GetAreaProgress()
    {
        // Rebuilt only when the kill count has changed since the last build.
        if (m_returnStr == null || m_enemiesKilled != m_lastKilled)
        {
            m_returnStr = StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, NumberOfEnemiesToKill);
            m_lastKilled = m_enemiesKilled;
        }
        return m_returnStr;
    }

    protected override void OnMissionSetup()
    {
        DoSetNumEnemiesToKill();
        m_enemiesKilled = 0;
    }

    public override void OnMissionFailed()
    {
        StopAllSpawners();
    }

    public override void OnMissionSuccess()
    {
        StopAllSpawners();
    }
}
