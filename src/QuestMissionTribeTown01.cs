/*
 * Runs a reach-the-exit stage in a burning village. Setup places fire and ember effects, six enemy
 * spawners, and three villager spawners on the enemy alliance with Behaviour None.
 * CompleteWhenOneEnters returns true for the QuestExit collider. After deployment, an intro
 * cutscene sweeps the camera up the screen and back, then queues the objectives stage. The first
 * player ally to cross the reinforcement trigger adds two alchemist groups.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionTribeTown01 : ReachWaypointMission
{
    TreeCamera m_camera;

    /// <summary>
    /// Returning false leaves camera control to the intro cutscene.
    /// </summary>
    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    /// <summary>
    /// Objectives are instead queued at the end of the intro cutscene.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "QuestExit";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        SpawnParticle("sfx_part_FireSmall", "QuestFire1");
        SpawnParticle("sfx_part_FireSmall", "QuestFire2");
        SpawnParticle("sfx_part_FireSmall", "QuestFire3");
        SpawnParticle("sfx_part_FireBig", "QuestFire4");
        SpawnParticle("sfx_part_FireBig", "QuestFire5");
        SpawnParticle("sfx_part_FireBig", "QuestFire6");
        SpawnParticle("sfx_part_FireSmall", "QuestFire7");
        SpawnParticle("sfx_part_ember", "QuestEmbers1");
        SpawnParticle("sfx_part_ember", "QuestEmbers2");
        SpawnParticle("sfx_part_ember", "QuestEmbers3");

        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic3", EnemyNumber = 2, InitialDelay = 2.0f, PathName = "QuestEnemy1" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic3", EnemyNumber = 2, PathName = "QuestEnemy2" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", EnemyNumber = 2, InitialDelay = 3.0f, PathName = "QuestEnemy3" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenWithLeader2", EnemyNumber = 3, InitialDelay = 5.0f, PathName = "QuestEnemy4" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", EnemyNumber = 2, InitialDelay = 3.0f, PathName = "QuestEnemy5" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic4", EnemyNumber = 2, PathName = "QuestEnemy6" });

        // Villager groups join the enemy alliance but have no combat behaviour; the third spawner
        // leaves EnemyNumber at its default.
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeVillagerMixed", EnemyNumber = 2, IsRunning = true, Alliance = CombatAlliance.Enemy, Behaviour = CombatBehaviour.None, PathName = "QuestVillagers1" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeVillagerFemale", EnemyNumber = 2, InitialDelay = 2.0f, IsRunning = true, Alliance = CombatAlliance.Enemy, Behaviour = CombatBehaviour.None, PathName = "QuestVillagers2" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "TribeVillagerMale", IsRunning = true, Alliance = CombatAlliance.Enemy, Behaviour = CombatBehaviour.None, PathName = "QuestVillagers3" });
    }

    //when the mission has started to add a cutscene
    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();

        StartCoroutine(IntroCutscene());
    }

    private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // The camera is fetched here rather than at setup, since this cutscene is its only user.
        m_camera = m_combatController.CombatCamera;
        // Snaps instantly with a duration of 0 to the reset point, then after half a second pans
        // to the top over 2, holds, and pans back.
        m_camera.PointTo(Page.GetPathByName("QuestCameraResetPoint").transform.position, false, true, 0);

        yield return new WaitForSeconds(0.5f);
        m_camera.PointTo(Page.GetPathByName("QuestCameraScreenTop").transform.position, false, true, 2f);

        yield return new WaitForSeconds(6f);
        m_camera.PointTo(Page.GetPathByName("QuestCameraResetPoint").transform.position, false, true, 2f);

        yield return new WaitForSeconds(2f);
        // SHOWOBJECTIVES is set as the next stage before the cutscene stage is popped, since
        // objectives are not shown at start.
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        m_combatController.PopStage();
    }

    /// <summary>
    /// One-shot latch, so the reinforcement spawners are created only for the first player ally to
    /// reach the trigger.
    /// </summary>
    bool reinforced = false;
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Enemy units crossing the trigger are ignored by the IsPlayerAlly check, and other
        // colliders by the name test.
        if(!reinforced && entity.IsPlayerAlly && collider == "QuestReinforceTrigger")
        {
            CreateSpawner(new SpawnConfig { EnemyGroupName = "AlchemistBasic2", PathName = "QuestReinforce2", InitialDelay = 2.0f });
            CreateSpawner(new SpawnConfig { EnemyGroupName = "AlchemistBasic2", PathName = "QuestReinforce3", InitialDelay = 3.0f });

            reinforced = true;
        }
    }
}
