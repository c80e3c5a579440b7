/*
 * Runs a city rescue: the player breaks a cage, a prisoner appears in its place and walks a set
 * path, and five enemy patrols must be destroyed while the prisoner survives. OnMissionSetup
 * builds the scene with the cage, a tower, sentries, hidden ally villagers, market stalls and
 * hideouts. OnEntityDestroyed drives the main step: when the cage dies, it spawns the prisoner,
 * sets the release flag and records five patrol spawner IDs. OnGroupDestroyed later overwrites
 * each ID with -10 as that group is wiped out. Update completes the mission once all five are
 * marked, while OnEntityDestroyed fails it if the prisoner dies after release.
 */
using System;
using System.Collections;
using UnityEngine;

public class DynamicMissionRescueCityPrisonner : KillEnemiesMission
{
    /// <summary>
    /// Health stat read from the prisoner right after it spawns, used to size its health bonus; it
    /// stays -1 until then.
    /// </summary>
    private float m_hostageHP = -1f;
    private CombatEntity m_cage;
    private CombatEntity m_hostage;
    /// <summary>
    /// Deployed ally villagers, kept so they can be made untappable and invisible right after
    /// deployment.
    /// </summary>
    private CombatEntity VillagerSpawners01;
    private CombatEntity VillagerSpawners02;
    /// <summary>
    /// Marker attached to the prisoner; it is destroyed and cleared when the mission completes.
    /// </summary>
    private GameObject my_marker;
    /// <summary>
    /// Spawner IDs of the five post-release patrols. Each is -1 before the cage breaks, holds the
    /// ID returned by CreateSpawner after that, and becomes -10 once OnGroupDestroyed sees its
    /// group destroyed.
    /// </summary>
    private int m_Patrol1 = -1;
    private int m_Patrol2 = -1;
    private int m_Patrol3 = -1;
    private int m_Patrol4 = -1;
    private int m_Patrol5 = -1;
    /// <summary>
    /// my_check latches the one-time Middle wave, my_check3 the one-time objective refresh,
    /// my_check4 the prisoner's release, and my_check5 mission completion.
    /// </summary>
    private bool my_check;
    private bool my_check3;
    private bool my_check4;
    private bool my_check5;
    /// <summary>
    /// Hero references cached when the party deploys and set to null in OnEntityDestroyed when that
    /// hero is destroyed, so later null checks treat that hero as absent.
    /// </summary>
    private CombatEntity playerRobin;
    private CombatEntity playerLucius;
    private CombatEntity playerTurk;
    private CombatEntity playerEmelia;
    private CombatEntity playerSara;

    protected override string GetMissionObjectivesDescription()
    {
        // The objective text switches to the second line once the prisoner is released;
        // GetAreaProgress uses the same switch.
        if (!my_check4)
            return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_01");
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_02");
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }

    protected override string GetAreaProgress()
    {
        if (!my_check4)
            return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_01");
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_02");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // The cage is kept so OnEntityDestroyed can recognise its destruction; the prisoner later
        // spawns on the same ObjectSmall1 path.
        m_cage = DeployEnemy("ObstacleCell", "ObjectSmall1", false, GetMission().GetEnemyLevel());
        DeployEnemy("AlchemistTowerHard", "ObjectLarge3", false, GetMission().GetEnemyLevel());
        // The campfire is added as a navmesh obstacle, so units path around it.
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "_DM85_Sentry2",
            EnemyNumber = 1,
            IsRunning = true
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "_DM85_Sentry2B",
            EnemyNumber = 1,
            IsRunning = true
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "_DM85_Sentry3",
            EnemyNumber = 1,
            IsRunning = true
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Sentry5",
            EnemyNumber = 2,
            IsRunning = true
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Sentry6",
            EnemyNumber = 2,
            IsRunning = true
        });
        // These villagers are Ally units following patrol paths; they are made untappable and
        // invisible right after deployment.
        VillagerSpawners01 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerMale",
            PathName = "_DM85_Patrol2",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Ally
        });
        VillagerSpawners01.TapDisabled = true;
        VillagerSpawners01.IsInvisible = true;
        VillagerSpawners02 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerFemale",
            PathName = "_DM85_Patrol1",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Ally
        });
        VillagerSpawners02.TapDisabled = true;
        VillagerSpawners02.IsInvisible = true;
        // Market stalls are Enemy alliance with fixed levels 20, 5 and 20 rather than the
        // mission's enemy level.
        DeployEnemy(new EnemyConfig()
        {
            CharID = "MarketStallPots",
            EnemyLevel = 20,
            PathName = "_DM85_ObjectLarge1",
            Alliance = CombatAlliance.Enemy
        });
        DeployEnemy(new EnemyConfig()
        {
            CharID = "MarketStallPots",
            EnemyLevel = 5,
            PathName = "_DM85_ObjectLarge3",
            Alliance = CombatAlliance.Enemy
        });
        DeployEnemy(new EnemyConfig()
        {
            CharID = "MarketStallFlowers",
            EnemyLevel = 20,
            PathName = "_DM85_ObjectLarge2",
            Alliance = CombatAlliance.Enemy
        });
        DeployEnemy("Hideout", "HidingSpot5", false, GetMission().GetEnemyLevel());
        DeployEnemy("Hideout", "_DM85_HidingSpot4", false, GetMission().GetEnemyLevel());
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "AlchemistsWithEscort",
            PathName = "_DM85_Patrol5",
            EnemyNumber = 2,
            InitialDelay = 0.0f,
            IsRunning = false
        });
        // A health box is placed only when Turk is not in the party.
        if (!TurkInMission())
            DeployEnemy(new EnemyConfig()
            {
                CharID = "HealthBox",
                PathName = "ObjectSmall4"
            });
    }

    protected override void OnPlayerDeployed()
    {
        // Looks up each hero by name once the party is deployed and keeps the results for
        // IntroCutscene and the destruction checks.
        this.playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
        this.playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
        this.playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
        this.playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
        this.playerSara = m_combatController.GetEntity("Sara", CombatEntityType.Human);
    }

    /// <summary>
    /// Pushes the cutscene stage, pauses the game timer and hides the HUD. It then shows the intro
    /// line spoken by the first living hero in the order Robin, Lucius, Emelia, Turk, and undoes
    /// the three steps afterwards. If none of them is alive, no text is shown but the state is
    /// still restored; Sara is not checked.
    /// </summary>
    private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        if (this.playerRobin != null && this.playerRobin.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_INTRO_01"), "Robin"));
        }
        else if (this.playerLucius != null && this.playerLucius.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_INTRO_01"), "Lucius"));
        }
        else if (this.playerEmelia != null && this.playerEmelia.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_INTRO_01"), "Emelia"));
        }
        else if (this.playerTurk != null && this.playerTurk.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE2_INTRO_01"), "Turk"));
        }
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }

    /// <summary>
    /// Runs the base handling first, then marks whichever patrol spawner this group came from as
    /// destroyed by setting its ID to -10; IDs of other spawners match none of the fields and
    /// change nothing.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
        if (spawnerID == m_Patrol1)
            m_Patrol1 = -10;
        if (spawnerID == m_Patrol2)
            m_Patrol2 = -10;
        if (spawnerID == m_Patrol3)
            m_Patrol3 = -10;
        if (spawnerID == m_Patrol4)
            m_Patrol4 = -10;
        if (spawnerID == m_Patrol5)
            m_Patrol5 = -10;
    }

    protected virtual void Update()
    {
        // The five patrols exist only after the cage breaks, so when this holds, m_hostage has
        // been set; my_check5 keeps this block from running twice.
        if (m_Patrol1 == -10 && m_Patrol2 == -10 && (m_Patrol3 == -10 && m_Patrol4 == -10) && (m_Patrol5 == -10 && !my_check5))
        {
            my_check5 = true;
            if (my_marker != null)
            {
                UnityEngine.Object.Destroy(my_marker);
                my_marker = null;
            }
            // The reward is the freed prisoner's character, registered before the mission is
            // completed.
            MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(m_hostage.TreeCharacter);
            TriggerMissionComplete();
        }
        // After release, the objective HUD is refreshed once with the second objective text;
        // my_check3 stops it repeating every frame.
        if (!my_check4 || my_check3)
            return;
        my_check3 = true;
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        // Only a player-controllable unit entering the Middle collider counts, and only the first
        // time.
        if (!entity.IsPlayerControllable || !(collider == "Middle") || my_check)
            return;
        // Five archers with escort come down Road2 after 20 seconds.
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersWithEscort",
            PathName = "Road2",
            EnemyNumber = 5,
            InitialDelay = 20f,
            IsRunning = false
        });
        my_check = true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Clearing a cached hero keeps the liveness checks in IntroCutscene from reading a
        // destroyed entity.
        if (this.playerRobin == entity)
            this.playerRobin = null;
        if (this.playerLucius == entity)
            this.playerLucius = null;
        if (this.playerTurk == entity)
            this.playerTurk = null;
        if (this.playerEmelia == entity)
            this.playerEmelia = null;
        if (this.playerSara == entity)
            this.playerSara = null;
        // Checked before the cage branch: losing the prisoner after release fails the mission.
        if (my_check4 && m_hostage == entity)
            TriggerMissionFailed();
        // Continues only for the cage's own death and only before release, so a second cage event
        // cannot spawn another prisoner.
        if (!(m_cage == entity) || !entity.IsDead || my_check4)
            return;
        // The prisoner spawns on the cage's ObjectSmall1 path at the mission's enemy level.
        m_hostage = SpawnRefugee(GetMission().GetEnemyLevel(), (string)null, m_currentPage.GetPathByName("ObjectSmall1"), Gender.None, true);
        // Health is filled to max first, then the health stat is read and twice that value is
        // added as a bonus; for example, a reading of 100 adds a 200 bonus.
        m_hostage.TreeCharacter.CharacterData.CurrentHealth = m_hostage.TreeCharacter.CharacterData.MaxHealth;
        m_hostageHP = m_hostage.CurrentData.GetStat(StatType.Health);
        m_hostage.CurrentData.AddStatBonus(StatType.Health, m_hostageHP * 2f);
        my_marker = AddMarker(m_hostage, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        // Once free, the prisoner walks the _DM85_Patrol6 path.
        m_hostage.GoAndFollowPath(Page.GetPathByName("_DM85_Patrol6"), false, true);
        // The release flag is set before the patrols are created; it switches the objective text
        // and arms the failure check above.
        my_check4 = true;
        // The five returned spawner IDs are what OnGroupDestroyed matches, so the mission
        // completes only once all five groups are destroyed.
        m_Patrol1 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathName = "_DM85_Patrol3",
            EnemyNumber = 3,
            InitialDelay = 5f,
            IsRunning = false
        });
        m_Patrol2 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "AlchemistsWithEscort",
            PathName = "_DM85_Patrol4",
            EnemyNumber = 2,
            InitialDelay = 0.0f,
            IsRunning = false
        });
        m_Patrol3 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersWithEscort",
            PathName = "_DM85_Patrol3",
            EnemyNumber = 3,
            InitialDelay = 15f,
            IsRunning = false
        });
        // The last two patrols are capped at one group each, and both start after 20 seconds.
        m_Patrol4 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenWithLeader",
            PathName = "_DM85_Patrol4",
            PathReversed = false,
            InitialDelay = 20f,
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1
        });
        m_Patrol5 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersWithEscort",
            PathName = "Road2",
            PathReversed = false,
            InitialDelay = 20f,
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1
        });
    }
}
