/*
 * Runs a market page where five hostile swordsmen each stand beside a weakened rebel rogue, and
 * each rebel must survive until its own swordsman falls. Setup places the stalls, the five pairs,
 * a hidden running Sara and sometimes a health box, and then OnPlayerDeployed plays the intro. The
 * intro ends by setting my_check and marking the first rebel. OnEntityDestroyed moves the chain
 * along: each swordsman kill adds one to the 5-step progress and passes the protect marker and
 * buffs to the next rebel, and Update reads the same per-pair flags to open reinforcement
 * spawners. A rebel lost before its swordsman dies fails the mission; a rebel lost afterwards is
 * replaced.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionExmouthMarket03 : KillEnemiesMission
{
    /// <summary>
    /// Counts swordsmen of the five pairs killed so far. Each pair adds at most one, because the
    /// matching my_RebelCheck flag is set in the same step. GetAreaProgress shows it against
    /// m_guildHelpMax.
    /// </summary>
    private int m_guildHelp;
    private int m_guildHelpMax = 5;

    private TreeCamera m_camera;
    /// <summary>
    /// Deployed last in setup, invisible and running; she only moves when the intro sends her along
    /// the retreat path.
    /// </summary>
    private CombatEntity m_sara;
    /// <summary>
    /// The numbered enemy/guild fields form pairs. Killing m_enemyNN sets my_RebelCheckNN, which
    /// ends the fail condition for m_guildNN and passes the protect marker to the next guild.
    /// </summary>
    private CombatEntity m_enemy01;
    private CombatEntity m_guild01;
    /// <summary>
    /// m_enemyActive01..03 let each spawner block in Update fire only once. Without them, a new
    /// spawner would be created on every frame after its condition became true.
    /// </summary>
    private bool m_enemyActive01;
    private CombatEntity m_enemy02;
    private CombatEntity m_guild02;
    private bool m_enemyActive02;
    private CombatEntity m_enemy03;
    private CombatEntity m_guild03;
    private bool m_enemyActive03;
    private CombatEntity m_enemy04;
    private CombatEntity m_guild04;
    private CombatEntity m_enemy05;
    private CombatEntity m_guild05;

    private CombatEntity StallMarkerSpawners01;
    private CombatEntity StallMarkerSpawners02;
    private CombatEntity StallMarkerSpawners03;
    /// <summary>
    /// Stays false until the intro cutscene finishes, so Update opens no reinforcement spawners
    /// during the cutscene, even if swordsmen die.
    /// </summary>
    private bool my_check = false;
    /// <summary>
    /// Countdown in game-timer time to the next visibility pass in Update. Starting at 0.01 makes
    /// the first pass run almost at once; after each pass it is reset to 2.
    /// </summary>
    private float timer = 0.01f;
    /// <summary>
    /// Set once the matching swordsman is destroyed. From then on, that pair's rebel is replaced
    /// when it dies instead of failing the mission, and Update uses the flags to gate the spawners.
    /// </summary>
    private bool my_RebelCheck01 = false;
    private bool my_RebelCheck02 = false;
    private bool my_RebelCheck03 = false;
    private bool my_RebelCheck04 = false;
    private bool my_RebelCheck05 = false;
    /// <summary>
    /// Protect markers. Each is removed when its pair's swordsman dies, and the same kill adds the
    /// next rebel's marker.
    /// </summary>
    private GameObject RebelMarker01;
    private GameObject RebelMarker02;
    private GameObject RebelMarker03;
    private GameObject RebelMarker04;
    private GameObject RebelMarker05;

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    /// <summary>
    /// Kill target behind the secondary objective string on medium difficulty.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 30;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_QUEST26_PAGE3_OBJECTIVE_02");
    }

    protected override string GetAreaProgress()
    {
        // Reads, for example, as the objective text followed by ": 2/5" after two swordsmen of the
        // chain have died.
        return StringLocalisation.Localise("STRING_QUEST26_PAGE3_OBJECTIVE_02") + ": " + m_guildHelp + "/" + m_guildHelpMax;
    }

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // The kill counts come from the base mission; on medium, with the target of 30 returned
        // above, this reads e.g. ": 12/30".
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + NumberOfEnemiesKilled + "/" + NumberOfEnemiesToKill;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Cached for the camera pans, which run later in coroutines.
        m_camera = m_combatController.CombatCamera;

		StallMarkerSpawners01 = DeployEnemy(new EnemyConfig{ CharID = "MarketStallPots", EnemyLevel = 20, PathName = "_Quest_ObjectLarge1", Alliance = CombatAlliance.Ally });
		// The stalls are deployed as allies at level 20, with their health bars hidden.
		StallMarkerSpawners01.Controller.ShowHealthBar(false,false);
		StallMarkerSpawners02 = DeployEnemy(new EnemyConfig{ CharID = "MarketStallPots", EnemyLevel = 20, PathName = "_Quest_ObjectLarge2", Alliance = CombatAlliance.Ally });
		StallMarkerSpawners02.Controller.ShowHealthBar(false,false);
		StallMarkerSpawners03 = DeployEnemy(new EnemyConfig{ CharID = "MarketStallFlowers", EnemyLevel = 20, PathName = "_Quest_ObjectLarge3", Alliance = CombatAlliance.Ally });
		StallMarkerSpawners03.Controller.ShowHealthBar(false,false);
		m_enemy01 = DeployEnemy(new EnemyConfig{ CharID = "EnemySwordsmanMedium", PathName = "Sentry1"});
		m_guild01 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Sentry3"});
		// Until its turn in the chain, each rebel carries Defense +1 and Damage -1. These are
		// cleared with ResetBonus when its protect marker is added.
		m_guild01.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_guild01.CurrentData.AddStatBonus(StatType.Damage, -1f);
		m_enemy02 = DeployEnemy(new EnemyConfig{ CharID = "EnemySwordsmanMedium", PathName = "ObjectLarge6"});
		m_guild02 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "ObjectSmall6"});
		m_guild02.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_guild02.CurrentData.AddStatBonus(StatType.Damage, -1f);
		m_enemy03 = DeployEnemy(new EnemyConfig{ CharID = "EnemySwordsmanMedium", PathName = "ObjectLarge5"});
		m_guild03 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "ObjectSmall5"});
		m_guild03.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_guild03.CurrentData.AddStatBonus(StatType.Damage, -1f);
		m_enemy04 = DeployEnemy(new EnemyConfig{ CharID = "EnemySwordsmanMedium", PathName = "ObjectLarge3"});
		m_guild04 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "ObjectSmall4"});
		m_guild04.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_guild04.CurrentData.AddStatBonus(StatType.Damage, -1f);
		m_guild04.Controller.OverrideDirection(OscarDirection.N);
		m_enemy05 = DeployEnemy(new EnemyConfig{ CharID = "EnemySwordsmanMedium", PathName = "Sentry6"});
		m_guild05 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Sentry7"});
		m_guild05.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_guild05.CurrentData.AddStatBonus(StatType.Damage, -1f);
		m_guild05.Controller.OverrideDirection(OscarDirection.N);

		// Create Sara last so that she's always on top
		m_sara = DeployEnemy(new EnemyConfig{ CharID = "Sara", PathName = "_QSara", Behaviour = CombatBehaviour.Basic});
        // Sara runs with +0.5 movement and starts invisible; the intro sends her down the retreat
        // path after her line.
        m_sara.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
        m_sara.IsRunning = true;
        m_sara.IsInvisible = true;

        // The health box is placed only when TurkInMission() returns false, on the same path as
        // the fourth rebel.
        if (!TurkInMission())
        {
		    DeployEnemy(new EnemyConfig{ CharID = "HealthBox", PathName = "ObjectSmall4"});
        }

        // Started from setup, before the player is deployed, to show the far end of the page with
        // the enemies highlighted.
        StartCoroutine(IntroCamera());
    }


    private IEnumerator IntroCamera()
    {

        SetAllEnemysVisible(CombatAlliance.Enemy, true);
        // Targets the LimitZEnd edge, pushed out by half the camera's vertical size. IntroCutscene
        // later pans to the opposite LimitZBegin edge.
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(2f);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // Started here so the intro plays once the player's units exist.
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        // Each swordsman block runs only on the first destruction of that entity, guarded by its
        // flag, so no pair is ever counted twice.
        if (entity == m_enemy01 && !my_RebelCheck01)
        {
            m_guildHelp++;
            my_RebelCheck01 = true;
            if (RebelMarker01 != null)
            {
                RemoveMarker(RebelMarker01);
            }
            // The next rebel's setup bonuses are cleared and replaced with Defense 0.35 plus a
            // Health bonus of 1.5 times the health stat read after the reset; for example, 200
            // gives +300. The third rebel gets Defense 0.45 instead.
            m_guild02.CurrentData.ResetBonus();
            m_guild02.CurrentData.AddStatBonus(StatType.Defense, 0.35f);
            m_guild02.CurrentData.AddStatBonus(StatType.Health, m_guild02.CurrentData.GetStat(StatType.Health) * 1.5f);
            // The protect marker moves to this rebel, so the marker follows the chain from one
            // rebel to the next.
            RebelMarker02 = AddMarker(m_guild02, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        }
        if (entity == m_enemy02 && !my_RebelCheck02)
        {
            m_guildHelp++;
            my_RebelCheck02 = true;
            if (RebelMarker02 != null)
            {
                RemoveMarker(RebelMarker02);
            }
            m_guild03.CurrentData.ResetBonus();
            m_guild03.CurrentData.AddStatBonus(StatType.Defense, 0.45f);
            m_guild03.CurrentData.AddStatBonus(StatType.Health, m_guild03.CurrentData.GetStat(StatType.Health) * 1.5f);
            RebelMarker03 = AddMarker(m_guild03, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        }
        if (entity == m_enemy03 && !my_RebelCheck03)
        {
            m_guildHelp++;
            my_RebelCheck03 = true;
            if (RebelMarker03 != null)
            {
                RemoveMarker(RebelMarker03);
            }
            m_guild04.CurrentData.ResetBonus();
            m_guild04.CurrentData.AddStatBonus(StatType.Defense, 0.35f);
            m_guild04.CurrentData.AddStatBonus(StatType.Health, m_guild04.CurrentData.GetStat(StatType.Health) * 1.5f);
            RebelMarker04 = AddMarker(m_guild04, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        }
        if (entity == m_enemy04 && !my_RebelCheck04)
        {
            m_guildHelp++;
            my_RebelCheck04 = true;
            if (RebelMarker04 != null)
            {
                RemoveMarker(RebelMarker04);
            }
            m_guild05.CurrentData.ResetBonus();
            m_guild05.CurrentData.AddStatBonus(StatType.Defense, 0.35f);
            m_guild05.CurrentData.AddStatBonus(StatType.Health, m_guild05.CurrentData.GetStat(StatType.Health) * 1.5f);
            RebelMarker05 = AddMarker(m_guild05, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        }
        // The last swordsman has no next rebel. Instead, its death opens a road spawner that sends
        // one heavy swordsman at a time with a 20-second delay.
        if (entity == m_enemy05 && !my_RebelCheck05)
        {
            m_guildHelp++;
            my_RebelCheck05 = true;
            if (RebelMarker05 != null)
            {
                RemoveMarker(RebelMarker05);
            }
            CreateSpawner(new SpawnConfig {
				EnemyGroupName = "HeavySwordsmenBasic2", 
				EnemyNumber = 1,
				PathType = ECombatPathType.Road, 
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0,
				MaxNumberOfActiveUnits = 1});
        }
        // A rebel lost while its own swordsman is alive fails the mission, whether or not its
        // marker is shown yet. For example, m_guild03 dying while m_enemy03 lives fails even when
        // only m_guild02 carries a marker.
        if (entity == m_guild01 && !my_RebelCheck01)
        {
            TriggerMissionFailed();
        }
        if (entity == m_guild02 && !my_RebelCheck02)
        {
            TriggerMissionFailed();
        }
        if (entity == m_guild03 && !my_RebelCheck03)
        {
            TriggerMissionFailed();
        }
        if (entity == m_guild04 && !my_RebelCheck04)
        {
            TriggerMissionFailed();
        }
        if (entity == m_guild05 && !my_RebelCheck05)
        {
            TriggerMissionFailed();
        }
        // Once its pair is done, a dead rebel is replaced by a fresh one that walks from a bush
        // path to a fixed spot. Because m_guildNN is reassigned, later deaths of the replacement
        // are matched here and replaced again.
        if (entity == m_guild01 && my_RebelCheck01)
        {
            m_guild01 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Bush2", PathReversed = true});
            m_guild01.GoAndFollowPath(Page.GetPathByName("Sentry9"), false, false);
        }
        if (entity == m_guild02 && my_RebelCheck02)
        {
            m_guild02 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Bush2"});
            m_guild02.GoAndFollowPath(Page.GetPathByName("Sentry10"), false, false);
        }
        if (entity == m_guild03 && my_RebelCheck03)
        {
            m_guild03 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Bush2", PathReversed = true});
            m_guild03.GoAndFollowPath(Page.GetPathByName("ObjectSmall3"), false, false);
        }
        if (entity == m_guild04 && my_RebelCheck04)
        {
            m_guild04 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Bush1", PathReversed = true});
            m_guild04.GoAndFollowPath(Page.GetPathByName("Sentry5"), false, false);
        }
        if (entity == m_guild05 && my_RebelCheck05)
        {
            m_guild05 = DeployEnemy(new EnemyConfig{ CharID = "RebelRogueMedium", PathName = "Bush1"});
            m_guild05.GoAndFollowPath(Page.GetPathByName("ObjectSmall4"), false, false);
        }
        // Refreshes AlwaysVisible so anything deployed or spawned in this step is marked without
        // waiting for the timer pass in Update.
        SetAllEnemysVisible(CombatAlliance.Enemy, true);
    }


    /// <summary>
    /// Runs each frame. It first opens reinforcement spawners once the needed swordsmen are dead,
    /// then re-marks enemies AlwaysVisible on a 2-second game-timer cycle.
    /// </summary>
    protected virtual void Update()
    {
        if (my_check)
        {
            // Flags set by kills before the intro ends are kept. So if swordsmen 1 and 2 die
            // during the cutscene, this spawner opens on the first frame after my_check becomes
            // true.
            if (my_RebelCheck01 && my_RebelCheck02 && !m_enemyActive01)
            {
                m_enemyActive01 = true;
                CreateSpawner(new SpawnConfig {
					EnemyGroupName = "SwordsmenBasicWithArchers2", 
					EnemyNumber = 3,
					PathName = "Bush3", 
					SpawnDelay = 20f,
					TotalGroupsToSpawn = 0,
					MaxNumberOfActiveUnits = 3});
            }
            if (my_RebelCheck03 && my_RebelCheck04 && !m_enemyActive02)
            {
                m_enemyActive02 = true;
                CreateSpawner(new SpawnConfig {
					EnemyGroupName = "SwordsmenBasic2", 
					EnemyNumber = 3,
					PathName = "Bush1v",
					PathReversed = true, 
					SpawnDelay = 20f,
					TotalGroupsToSpawn = 0,
					MaxNumberOfActiveUnits = 3});
            }
            // Two spawners open when the last swordsman dies: groups of three from Bush2 and
            // single enemies from Bush1, each capped at 3 active units.
            if (my_RebelCheck05 && !m_enemyActive03)
            {
                m_enemyActive03 = true;
                CreateSpawner(new SpawnConfig {
					EnemyGroupName = "SwordsmenBasicWithArchers2", 
					EnemyNumber = 3,
					PathName = "Bush2", 
					SpawnDelay = 20f,
					TotalGroupsToSpawn = 0,
					MaxNumberOfActiveUnits = 3});
                CreateSpawner(new SpawnConfig {
					EnemyGroupName = "SwordsmenBasicWithArchers2", 
					EnemyNumber = 1,
					PathName = "Bush1", 
					SpawnDelay = 20f,
					TotalGroupsToSpawn = 0,
					MaxNumberOfActiveUnits = 3});
            }
        }
        // After a pass, for example, the timer counts down from 2 by the game timer's delta. When
        // it reaches 0 or below, the pass runs and the timer goes back to 2.
        if (timer > 0f)
        {
            timer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
            if (timer <= 0f)
            {
                timer = 2f;
                SetAllEnemysVisible(CombatAlliance.Enemy, true);
            }
        }
    }

    private IEnumerator IntroCutscene()
    {
        // The cutscene stage pushed here is matched by the PopStage near the end of this
        // coroutine.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE3_INTRO_01"), "Sara"));
        // Sara leaves by the retreat path after her line; the camera then pans to the LimitZBegin
        // edge.
        m_sara.GoAndFollowPath(Page.GetPathByName("_QSaraRetreat"), false, false);
        yield return new WaitForSeconds(1.5f);
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(3);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2);
        m_combatController.PopStage();
        // my_check is set only after the stage is popped, so the reinforcement checks in Update
        // begin once play resumes.
        my_check = true;
        // The first rebel gets its marker and bonus swap here, matching what a swordsman kill does
        // for each later rebel.
        RebelMarker01 = AddMarker(m_guild01, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
        m_guild01.CurrentData.ResetBonus();
        m_guild01.CurrentData.AddStatBonus(StatType.Defense, 0.35f);
    }
    #region nonessential
    /// <summary>
    /// Sets AlwaysVisible on every entity of the given alliance that is active right now. Entities
    /// created later are not affected until the next call.
    /// </summary>
    private void SetAllEnemysVisible(CombatAlliance alliance, bool visible)
    {
        foreach (CombatEntity entity in m_combatController.GetActiveEntities(alliance))
        {
            entity.AlwaysVisible = visible;
        }
    }
    #endregion
}
