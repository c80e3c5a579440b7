/*
 * Runs a destroy-objects mission whose target is a wooden chest, with a completion delay value of
 * 2.0. Setup caches the enemy level, places the chest, two towers, heavy swordsmen, rabbit and
 * deer spawners and a health box. Entering the "Middle" or "_QuestRoadRight01" colliders spawns
 * each ambush once, and each ambush is guarded by its own stored id.
 */
using UnityEngine;

/// <summary>
/// Player has to destroy the wooden chest.
/// </summary>
public class QuestMissionSnowbourneRoad05 : DestroyObjectsMission
{
    #region DestroyObjectsMission implementation

    /// <summary>
    /// Both ids start at -1, marking that their trigger has not yet fired.
    /// </summary>
    private int m_Archers01ID = -1;
    private int m_EnemiesRoadRight01ID = -1;
    int iLevel;
    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2.0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Read once and reused for every deploy in this method.
        iLevel = GetMission().GetEnemyLevel();
        CreateChest("WoodChest", "ObjectSmall2");
        DeployEnemy("ArcheryTower", "_QuestTower1", false, iLevel);
        DeployEnemy("AlchemistTowerMedium", "_QuestTower2", false, iLevel);
        SpawnUnit("HeavySwordsmenBasic4", 2, "Road1");
        // The animals use a fixed level 1 instead of iLevel, and a random boolean third argument.
        CreateSpawner("Rabbits", "Bush1", FGRandom.GetRandomBool(), 1, 1, 0f, 0, 30f);
        CreateSpawner("Deer", "Bush2", FGRandom.GetRandomBool(), 1, 1, 0f, 0, 30f);
        DeployEnemy("HealthBox", "ObjectSmall5", false, iLevel);

    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if(entity.IsPlayerAlly)
        {
            // The archers spawn on the first ally entry into "Middle"; after that the stored id is
            // no longer -1, so no further archers come.
            if(collider == "Middle")
                if(m_Archers01ID == -1)
                    m_Archers01ID = SpawnUnit("ArchersBasic2", 3, "_QuestRoadReverse01");
            // Three groups spawn, but only the first id is kept; it alone guards the whole ambush
            // against repeating.
            if (collider == "_QuestRoadRight01")
                if (m_EnemiesRoadRight01ID == -1)
                {
                    m_EnemiesRoadRight01ID = SpawnUnit("SwordsmenBasic3", 3, "_QuestRoadRight01");
                    SpawnUnit("HeavySwordsmenBasic2", 3, "_QuestRoadRight02");
                    SpawnUnit("ArchersBasic2",2, "_QuestRoadReverse01");
                }
                    
        }
    }
    #endregion
}
