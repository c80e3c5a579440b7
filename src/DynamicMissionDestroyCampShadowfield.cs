/*
 * Runs a camp mission in which four tents must be destroyed and then a knight must be killed.
 * OnEntityDestroyed counts tent deaths in stage 0. The last tent to fall decides where the
 * DarkKnightPants enemy is deployed, moving the mission to stage 1, and that enemy's death
 * completes it. Separately, OnEntityEntered sends one set of reinforcement waves the first time a
 * player unit reaches the "Middle" collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionDestroyCampShadowfield : EmptyMission
{
    List<CombatEntity> m_Tents = new List<CombatEntity>();
    int m_numDestroyed = 0;
    int m_missionStage = 0;
    /// <summary>
    /// 0 until the "Middle" trigger has fired, then 1, so the trigger fires once.
    /// </summary>
    int m_triggersHit = 0;

    CombatEntity m_DarkKnight = null;

    protected override string GetMissionObjectivesDescription()
    {
        if (m_missionStage == 0)
            return StringLocalisation.Localise("STRING_DESTROY_TENTS");
        else
            return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");

    }
    protected override string GetAreaProgress()
    {
        if (m_missionStage == 0)
            return StringLocalisation.Localise("STRING_DESTROY_TENTS") + " " + m_numDestroyed + "/" + m_Tents.Count;
        else
            return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge1" }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge2" }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge3" }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge4" }));

        if (GetMissionDifficulty() == 1)
        {
            DeployEnemy(new EnemyConfig() { CharID = "AlchemistTowerEasy", PathName = "DMDestroyCampTower" });
        }
        else
        {
            DeployEnemy(new EnemyConfig() { CharID = "AlchemistTowerMedium", PathName = "DMDestroyCampTower" });
        }

        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithLeader", PathName = "DMDestroyCampSentry1", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithLeader", PathName = "DMDestroyCampSentry2", EnemyNumber = 3 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "DMDestroyCampSentry3", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "DMDestroyCampSentry4", EnemyNumber = 2 });
    }

    /// <summary>
    /// Waits 0.01 seconds after deployment, then inflicts 1 point of damage on the knight, credited
    /// to a living hero.
    /// </summary>
    IEnumerator DamageDarkKnight()
    {
        yield return new WaitForSeconds(0.01f);
        m_DarkKnight.InflictDamage(1, GetAliveHero(), false);
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (m_missionStage == 0 && m_Tents.Contains(entity))
        {
            ++m_numDestroyed;
            if (m_numDestroyed >= m_Tents.Count)
            {
                m_missionStage = 1;
                // The index of the last destroyed tent maps back to its path, because tents were
                // added for ObjectLarge1 to ObjectLarge4 in order. If the tent at index 2 falls
                // last, the knight appears at ObjectLarge3.
                int dkNumber = m_Tents.FindIndex(x => x == entity);
                if (dkNumber > -1)
                {
                    m_DarkKnight = DeployEnemy(new EnemyConfig() { CharID = "DarkKnightPants", PathName = "ObjectLarge" + (dkNumber + 1) });
                    // Adds original health times (0.2 × difficulty − 1.0): −0.8 of it at
                    // difficulty 1, −0.6 at 2 and −0.4 at 3.
                    m_DarkKnight.CurrentData.AddStatBonus(StatType.Health, m_DarkKnight.GetOriginalHealth() * (0.2f * GetMissionDifficulty() - 1.0f));
                    StartCoroutine(DamageDarkKnight());
                }
            }
        }
        else if (m_missionStage == 1 && entity == m_DarkKnight)
        {
            m_missionStage = 2;
            TriggerMissionComplete();
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (m_triggersHit == 0 && collider == "Middle" && entity.IsPlayerControllable)
        {
            m_triggersHit = 1;
            // Reveals all player groups; the four waves have initial delays of 5, 10, 18 and 30
            // seconds.
            SetAllPlayerGroupsVisible(true);
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush3", IsRunning = true, EnemyNumber = 3, InitialDelay = 5 });
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush3", PathReversed = true, IsRunning = true, EnemyNumber = 3, InitialDelay = 10 });
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Road2", IsRunning = true, EnemyNumber = 2, InitialDelay = 18 });
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush4", PathReversed = true, IsRunning = true, EnemyNumber = 2, InitialDelay = 30 });
        }
    }
}
