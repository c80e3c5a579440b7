/*
 * Runs a reach-the-waypoint stage that finishes when one entity enters the "QuestObj" collider.
 * Setup places a campfire obstacle, two archery towers one level below the mission's enemy level,
 * five sentry units, a health box and a loot box.
 */
using UnityEngine;

public class QuestMissionLittleBridge02 : ReachWaypointMission
{
    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "QuestObj";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        //Campfire
        this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        //Towers
        DeployEnemy("ArcheryTowerEasy", "QuestTower1", false, GetMission().GetEnemyLevel() - 1);
        DeployEnemy("ArcheryTowerEasy", "QuestTower2", false, GetMission().GetEnemyLevel() - 1);

        //Sentries
        SpawnUnit("ArchersBasic1", 1, "QuestSentry1");
        SpawnUnit("SwordsmenBasic2", 1, "QuestSentry2");
        SpawnUnit("AttackDogs2", 1, "Sentry1");
        SpawnUnit("ArchersBasic1", 1, "Sentry3");
        SpawnUnit("SwordsmenBasic2", 1, "Sentry4");

        DeployEnemy("HealthBox", "QuestCrate1", false, GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "QuestCrate2", false, GetMission().GetEnemyLevel());
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Only forwards to the base class, which handles the waypoint check.
        base.OnEntityEntered(entity, collider);
    }
}
