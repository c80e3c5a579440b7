/*
 * Runs a timed kill mission in which one to three chanting soldiers, each with a particle effect,
 * must be interrupted while a 90-second countdown runs. Setup picks the kill target and deploys
 * the chanters, effects, spawners and towers by difficulty. Update then polls each frame: it
 * watches the chanters' "Operating" animation to remove their effects and counts the timer down
 * once the player has deployed. Enemy deaths raise the kill count until it reaches the target,
 * which completes the mission, while an expired timer fails it.
 */
using System;
using UnityEngine;

public class DynamicMissionDarkRitual : EmptyMission
{
    /// <summary>
    /// Chanting soldiers. Only m_darkSoldier1 is deployed on every difficulty; the other two exist
    /// only at difficulty 2 and above, which is why Update guards them with that check.
    /// </summary>
    private CombatEntity m_darkSoldier1;

    private CombatEntity m_darkSoldier2;

    private CombatEntity m_darkSoldier3;

    /// <summary>
    /// effect1 belongs to chanter 1; effect2 is shared by chanters 2 and 3 and is removed only when
    /// both have stopped.
    /// </summary>
    private CombatEffect effect1;

    private CombatEffect effect2;

    /// <summary>
    /// Latched true the first frame a chanter is seen not playing "Operating", and never reset
    /// afterwards.
    /// </summary>
    private bool m_chantStopped1;

    private bool m_chantStopped2;

    private bool m_chantStopped3;

    /// <summary>
    /// Remaining time, counted down in Update; it is also formatted as minutes into the objective
    /// strings.
    /// </summary>
    protected TimeSpan m_timer;

    private int m_killCount;

    private int m_killTarget;

    private bool m_timerStarted;

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED_DESC"), m_killTarget, TimeString.GetFormatedTimeString(m_timer.TotalMinutes));
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_killCount, m_killTarget);
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED"), TimeString.GetFormatedTimeString(m_timer.TotalMinutes));
    }

    /// <summary>
    /// Maps difficulty 1 to "Easy" and 2 to "Medium"; any other value, including 3, falls through
    /// to "Hard". The result is appended to character IDs.
    /// </summary>
    private string m_enemyDifficulty()
    {
        if (GetMissionDifficulty() == 1)
        {
            return "Easy";
        }
        if (GetMissionDifficulty() == 2)
        {
            return "Medium";
        }
        return "Hard";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Difficulty 3 needs 10 kills, difficulty 2 needs 9 and anything else needs 7. At
        // difficulty 2, sentry 4 always gets the Easy soldier, so the enemy mix differs from
        // difficulty 3 beyond the difficulty suffix.
        if (GetMissionDifficulty() == 3)
        {
            m_killTarget = 10;
            m_darkSoldier3 = DeployEnemy(new EnemyConfig
            {
                CharID = "EnemyDarkSoldier" + m_enemyDifficulty(),
                PathName = "_DM_DR_Sentry4"
            });
            m_darkSoldier2 = DeployEnemy(new EnemyConfig
            {
                CharID = "EnemyDarkSoldier" + m_enemyDifficulty(),
                PathName = "_DM_DR_Sentry3"
            });
            m_darkSoldier2.Controller.PlayAnimation("Operating");
            m_darkSoldier3.Controller.PlayAnimation("Operating");
            effect2 = SpawnParticle("SpecialBannermenAtk", "_DM87_ObjectLarge6");
            DeployEnemy(new EnemyConfig
            {
                CharID = "ArcheryTower" + m_enemyDifficulty(),
                PathName = "_DM_DR_Tower2"
            });
        }
        else if (GetMissionDifficulty() == 2)
        {
            m_killTarget = 9;
            m_darkSoldier3 = DeployEnemy(new EnemyConfig
            {
                CharID = "EnemyDarkSoldierEasy",
                PathName = "_DM_DR_Sentry4"
            });
            m_darkSoldier2 = DeployEnemy(new EnemyConfig
            {
                CharID = "EnemyDarkSoldier" + m_enemyDifficulty(),
                PathName = "_DM_DR_Sentry3"
            });
            m_darkSoldier2.Controller.PlayAnimation("Operating");
            m_darkSoldier3.Controller.PlayAnimation("Operating");
            effect2 = SpawnParticle("SpecialBannermenAtk", "_DM87_ObjectLarge6");
        }
        else
        {
            m_killTarget = 7;
        }
        // Set here, but it does not run until OnPlayerDeployed sets m_timerStarted.
        m_timer = TimeSpan.FromSeconds(90.0);
        effect1 = SpawnParticle("SpecialBannermenAtk", "_SwordInTheStone");
        m_darkSoldier1 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemyDarkSoldier" + m_enemyDifficulty(),
            PathName = "_DM_DR_Sentry1"
        });
        m_darkSoldier1.Controller.PlayAnimation("Operating");
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry11"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry12"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathName = "_DM_DR_Patrol1",
            EnemyNumber = 3
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTower" + m_enemyDifficulty(),
            PathName = "_DM_DR_Tower1"
        });
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        m_timerStarted = true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        // Every enemy-alliance death counts, whether it is a chanter, a spawned swordsman, a dog
        // or an archery tower.
        if (entity.Alliance == CombatAlliance.Enemy)
        {
            m_killCount++;
            if (m_killCount >= m_killTarget)
            {
                TriggerMissionComplete();
            }
        }
    }

    private void Update()
    {
        if (!m_chantStopped1 && !m_darkSoldier1.Controller.IsPlaying("Operating"))
        {
            m_chantStopped1 = true;
        }
        if (m_chantStopped1)
        {
            effect1.Destroy();
        }
        if (GetMissionDifficulty() >= 2)
        {
            if (!m_chantStopped2 && !m_darkSoldier2.Controller.IsPlaying("Operating"))
            {
                m_chantStopped2 = true;
            }
            if (!m_chantStopped3 && !m_darkSoldier3.Controller.IsPlaying("Operating"))
            {
                m_chantStopped3 = true;
            }
            if (m_chantStopped2 && m_chantStopped3)
            {
                effect2.Destroy();
            }
        }
        // A zero Ticks value stops the countdown, so once the timer is clamped to zero below,
        // TriggerMissionFailed is not called again on later frames.
        if (m_timerStarted && m_timer.Ticks != 0L)
        {
            // Subtracts the game timer's frame delta, for example 0.016 s per frame, so 90 s lasts
            // about 5625 such frames.
            m_timer = m_timer.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
            if (m_timer.TotalSeconds <= 0.0)
            {
                m_timer = TimeSpan.Zero;
                TriggerMissionFailed();
            }
        }
    }
}
