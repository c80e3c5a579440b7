/*
 * Runs a destroy-the-crate mission guarded by neutral tribe units. Setup deploys an immobile
 * guardian hero, the crate target at enemy level plus 8, and four one-off tribe groups. The first
 * player-ally entry into "Upper" lets the guardian retreat along a path and starts two tracked
 * reinforcement spawners on Road1. OnGroupDestroyed keeps replacing those groups until its
 * reinforcement count passes 10.
 */
using UnityEngine;

public class QuestMissionMorassGlen03 : DestroyObjectsMission
{
    /// <summary>
    /// Stays 1 until a player ally first reaches "Upper", then becomes 2, so the trigger in
    /// OnEntityEntered fires only once.
    /// </summary>
    private int GuardianState = 1;

    /// <summary>
    /// Counts the replacement spawners created in OnGroupDestroyed; refilling stops once it exceeds
    /// 10.
    /// </summary>
    private int reinforceNumber;

    private int enemyLevel = -1;

    private int m_TribeArchers03ID = -1;
    private int m_TribeSwordsmen03ID = -1;

    /// <summary>
    /// Guard so the two Road1 spawners are created only once.
    /// </summary>
    private bool spawnersActive;

    private CombatEntity GuardianHero;
    

    protected override string GetReleaseCharacter()
    {
        return string.Empty;
    }

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATE_NAME");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        enemyLevel = GetMission().GetEnemyLevel();

        GuardianHero = DeployEnemy(new EnemyConfig { CharID = "TribeGuardianHero", PathName = "_QuestGuardianSentery", EnemyLevel = enemyLevel, Alliance = CombatAlliance.Neutral });
        // The guardian is held in place until OnEntityEntered releases it.
        GuardianHero.AllowMovement(false);

        CreateDestroyableUnit("WoodChest1", "ObjectLarge1", GetMission().GetEnemyLevel() + 8, StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"), ObjectiveType.Crate);
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "Patrol3", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "Patrol4", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "Sentry12", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "Sentry13", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
    }

    void StartSpawningReinforcements()
    {
        if (!spawnersActive)
        {
            spawnersActive = true;

            // Each group is refilled from its own branch below.
            m_TribeArchers03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "Road1", EnemyNumber = 3, Alliance = CombatAlliance.Neutral, InitialDelay = 3.5f });
            m_TribeSwordsmen03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "Road1", EnemyNumber = 3, Alliance = CombatAlliance.Neutral, InitialDelay = 3f });
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {

        if (entity.IsPlayerAlly && GuardianState == 1 && collider == "Upper")
        {
            GuardianState = 2;
            GuardianHero.AllowMovement(true);
            GuardianHero.GoAndFollowPath(Page.GetPathByName("_QuestGuardianRetreat1"), false, true);
            StartSpawningReinforcements();
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // The check runs before the increment, so values 0 through 10 all pass: 11 replacements
        // are made in total across both groups. At reinforceNumber 10, for example, one more group
        // is created and the count becomes 11. Groups from the setup spawners match neither
        // tracked ID and are never replaced.
        if (reinforceNumber <= 10)
        {
            if (spawnerID == m_TribeArchers03ID)
            {
                reinforceNumber++;
                m_TribeArchers03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "Road1", EnemyNumber = 3, Alliance = CombatAlliance.Neutral, InitialDelay = 10 });
            }

            if (spawnerID == m_TribeSwordsmen03ID)
            {
                reinforceNumber++;
                m_TribeSwordsmen03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "Road1", EnemyNumber = 3, Alliance = CombatAlliance.Neutral, InitialDelay = 10 });
            }
        }
    }
}
