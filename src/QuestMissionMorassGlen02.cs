/*
 * Populates a reach-the-waypoint mission with enemy soldier groups and neutral-alliance tribe
 * groups. Setup deploys two towers and twelve spawners, keeping the IDs of the three soldier and
 * three tribe entry spawners. OnGroupDestroyed counts destroyed groups per side by matching those
 * IDs, and Update turns each count of three into a fresh wave for the side that lost. Deployment
 * looks up three heroes by name and starts an intro that pauses the timer and HUD around two
 * dialogue lines. A player ally entering "Lower" starts a passive animal spawner once.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionMorassGlen02 : ReachWaypointMission
{
    /// <summary>
    /// Number of tracked tribe entry groups destroyed since the last tribe wave; Update resets it
    /// to 0 once it reaches 3.
    /// </summary>
    private int TribeDeathCount;
    private int SoldiersDeathCount;
    /// <summary>
    /// Raised once for each soldier wave that Update respawns; soldiersWinCount does the same for
    /// tribe waves.
    /// </summary>
    private int tribeWinCount;
    private int soldiersWinCount;

    /// <summary>
    /// -1 means no spawner yet. Each ID field takes the return value of CreateSpawner, and the
    /// tracked ones are overwritten with new IDs on every respawn.
    /// </summary>
    private int m_AnimalsGenericID = -1;
    private int m_Tribe01ID = -1;
    private int m_Tribe02ID = -1;
    private int m_Tribe03ID = -1;
    private int m_Soldiers01ID = -1;
    private int m_Soldiers02ID = -1;
    private int m_Soldiers03ID = -1;

    private CombatEntity playerLucius;//lucius
    private CombatEntity playerRobin;
    private CombatEntity playerTurk;
    private TreeCamera m_treeCamera;

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // Fightstart checks each of these for null as well as IsAlive, so a hero absent from the
        // party simply drops out of the speaker choice.
        playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
        playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
        playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
        StartCoroutine(Fightstart());
    }

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        m_treeCamera = CombatController.GetInstance().CombatCamera;

        DeployEnemy("AlchemistTower", "ObjectLarge4", false, GetMission().GetEnemyLevel());
        DeployEnemy("ArcheryTower", "ObjectLarge2", false, GetMission().GetEnemyLevel());

        // These three soldier entry spawners keep their IDs, so destroying their groups counts
        // toward SoldiersDeathCount. The patrol spawners below are not tracked, so losing them
        // never triggers a new wave.
        m_Soldiers01ID = CreateSpawner("SwordsmenBasicWithArchers3", "_SoldierEntry01", false, GetMission().GetEnemyLevel(), 2, 1f, 1, 0f);
        m_Soldiers02ID = CreateSpawner("AlchemistBasic3", "_SoldierEntry02", false, GetMission().GetEnemyLevel(), 2, 1f, 1, 0f);
        m_Soldiers03ID = CreateSpawner("SwordsmenBasic3", "_SoldierEntry03", false, GetMission().GetEnemyLevel(), 2, 1f, 1, 0f);

        CreateSpawner("SwordsmenBasicWithArchers3", "_SoldierPatrol01", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("AlchemistBasic3", "_SoldierPatrol02", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("SwordsmenBasic3", "_SoldierPatrol03", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);

        // Tribe entry groups of three use Neutral alliance and are tracked the same way for
        // TribeDeathCount. Their later waves come from the _TribeEntryTop paths in Update.
        m_Tribe01ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "_TribeEntry01", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        m_Tribe02ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribeEntry02", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        m_Tribe03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribeEntry03", EnemyNumber = 3, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });

        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "_TribePatrol01", EnemyNumber = 1, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribePatrol02", EnemyNumber = 1, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribePatrol03", EnemyNumber = 1, TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Neutral });
    }

    /// <summary>
    /// The spawner ID is compared with all six tracked fields. IDs from patrol or animal spawners
    /// match none and change nothing.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_Soldiers01ID)
        {
            SoldiersDeathCount++;
        }

        if (spawnerID == m_Soldiers02ID)
        {
            SoldiersDeathCount++;
        }

        if (spawnerID == m_Soldiers03ID)
        {
            SoldiersDeathCount++;
        }

        if (spawnerID == m_Tribe01ID)
        {
            TribeDeathCount++;
        }

        if (spawnerID == m_Tribe02ID)
        {
            TribeDeathCount++;
        }

        if (spawnerID == m_Tribe03ID)
        {
            TribeDeathCount++;
        }
    }

    /// <summary>
    /// Runs every frame. Trace: the groups from soldier spawners 01, 02 and 03 are each destroyed,
    /// so SoldiersDeathCount reaches 3. It is reset to 0, tribeWinCount becomes 1, and three new
    /// soldier spawners start after a 3 second delay. Their IDs replace the old ones so the new
    /// groups feed the counter again, and this repeats with no limit.
    /// </summary>
    void Update()
    {
        if (SoldiersDeathCount >= 3)
        {
            SoldiersDeathCount = 0;
            tribeWinCount++;

            m_Soldiers01ID = CreateSpawner("SwordsmenBasicWithArchers3", "_SoldierEntry01", false, GetMission().GetEnemyLevel(), 1, 3f, 1, 0f);
            m_Soldiers02ID = CreateSpawner("AlchemistBasic3", "_SoldierEntry02", false, GetMission().GetEnemyLevel(), 1, 3f, 1, 0f);
            m_Soldiers03ID = CreateSpawner("SwordsmenBasic3", "_SoldierEntry03", false, GetMission().GetEnemyLevel(), 1, 3f, 1, 0f);
        }

        if (TribeDeathCount >= 3)
        {
            TribeDeathCount = 0;
            soldiersWinCount++;

            // Tribe waves return on the _TribeEntryTop paths with two members per group instead of
            // three, after a 3 second initial delay.
            m_Tribe01ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeArchers3", PathName = "_TribeEntryTop01", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 3f, Alliance = CombatAlliance.Neutral });
            m_Tribe02ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribeEntryTop02", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 3f, Alliance = CombatAlliance.Neutral });
            m_Tribe03ID = CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeSwordsmen3", PathName = "_TribeEntryTop03", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 3f, Alliance = CombatAlliance.Neutral });
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        // Once m_AnimalsGenericID holds the returned spawner ID, this check keeps later
        // player-ally entries into "Lower" from creating more spawners.
        if (entity.IsPlayerAlly && collider == "Lower" && m_AnimalsGenericID == -1)
        {
            // Uses a 15 second initial delay, a SpawnDelay of 30 and TotalGroupsToSpawn of 0, and
            // a random bool picks the direction along the bush path.
            m_AnimalsGenericID = CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveEasy, EnemyLevel = 1, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1, InitialDelay = 15f, TotalGroupsToSpawn = 0, SpawnDelay = 30f });
        }
    }

    IEnumerator Fightstart()
    {
        // The camera is sent to a fixed point and given 1 second, matching the 1f passed to
        // PointTo, before the timer is paused and the HUD hidden.
        m_treeCamera.PointTo(new Vector3(0f, 0f, 4812f), false, true, 1f);
        yield return new WaitForSeconds(1f);

        App.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        // Speakers are chosen in priority order: Robin and Lucius, then Robin and Turk, then
        // Lucius and Turk, then Robin, Lucius or Turk alone. Every branch shows the same two
        // string keys and only the speaker changes; with Lucius dead, for example, Robin says the
        // first line and Turk the second. If no hero is alive, no text is shown.
        if (playerRobin != null && playerRobin.IsAlive && playerLucius != null && playerLucius.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Robin"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Lucius"));
        }
        else if (playerRobin != null && playerRobin.IsAlive && playerTurk != null && playerTurk.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Robin"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Turk"));
        }
        else if (playerLucius != null && playerLucius.IsAlive && playerTurk != null && playerTurk.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Lucius"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Turk"));
        }
        else if (playerRobin != null && playerRobin.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Robin"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Robin"));
        }
        else if (playerLucius != null && playerLucius.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Lucius"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Lucius"));
        }
        else if (playerTurk != null && playerTurk.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_ROBIN_QUESTMISSIONMORASSGLEN02_01"), "Turk"));
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_LUCIUS_QUESTMISSIONMORASSGLEN02_01"), "Turk"));
        }

        // Each DisplayText coroutine is awaited with yield return, so the HUD and timer come back
        // only after the last line has finished.
        PlayerHUD.Instance.EnableHUD();
        App.Instance.GameTimer.Pause(false);
    }
}
