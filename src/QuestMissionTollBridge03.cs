/*
 * Runs a stage where the player must destroy a cart pulled by a horse and escorted by four fast
 * guards; the mission completes when the cart is destroyed. Setup deploys the cart, guards, a
 * bush-path spawner and bomb barrels, plus a health box when TurkInMission returns false.
 * OnPlayerDeployed then scales the cart's health to the party's damage output. Update watches for
 * the first damage to the cart or any guard. From then on it reveals the player's groups and
 * resets the guards' bonuses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionTollBridge03 : DefendAreaMission
{
    CombatEntity m_cellCart;
    CombatEntity m_cellHorse;
    List<CombatEntity> SheriffGuards = new List<CombatEntity>();

    protected TreeCamera m_camera;

    /// <summary>
    /// Latches true once the cart or any guard is below full health; nothing shown resets it.
    /// </summary>
    bool playerVisible;
    bool setGuardsToNormalSpeed;

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override float DefendForSeconds()
    {
        return 10000f;
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_MOVING_CART_DESCRIPTION");
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_MOVING_CART_DESCRIPTION");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_camera = m_combatController.CombatCamera;

        // The cart is put on the enemy alliance explicitly and then registered as the main enemy,
        // while the horse is attached to it on the same path.
        m_cellCart = DeployEnemy(new EnemyConfig() { CharID = "SilverCart", PathName = "_QCart01", Alliance = CombatAlliance.Enemy });
        m_cellHorse = DeployEnemy(new EnemyConfig() { CharID = "AnimalHorse", PathName = "_QCart01", Behaviour = CombatBehaviour.Basic });
        AttachEntity(m_cellCart, m_cellHorse, true);

        SetMainEnemyEntity(m_cellCart);

        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard01" }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard02" }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard03" }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard04" }));

        // Guards get a +0.4 movement bonus that Update clears with ResetBonus once the player is
        // noticed.
        foreach (CombatEntity sheriff in SheriffGuards)
        {
            sheriff.CurrentData.AddStatBonus(StatType.Movement, .4f);
        }

        // Path direction is picked at random each run, with at most three active units, the first
        // group at 20 and a spawn delay of 20 after that.
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenWithHeavy2", PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 3, InitialDelay = 20f, SpawnDelay = 20f, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 3 });

        DeployEnemy(new EnemyConfig() { CharID = "BombBarrel", PathName = "_QBombBarrel01" });
        DeployEnemy(new EnemyConfig() { CharID = "BombBarrel", PathName = "_QBombBarrel02" });
        DeployEnemy(new EnemyConfig() { CharID = "BombBarrel", PathName = "_QBombBarrel03" });

        if (this.TurkInMission() == false)
        {
            DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall6" });
        }
    }

    //when the mission starts, we pan the camera to the right
    IEnumerator IntroCamera()
    {
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();

        // scale the cart health to match players damage output
        float healthBonus = 0;
        // Example: two player-controllable heroes with DPS 10 and 15 give (10 + 15) * 19 = 475
        // extra cart health; allies that are not player-controllable add nothing.
        List<CombatEntity> heroes = m_combatController.GetActiveEntities(CombatAlliance.Ally);
        foreach (CombatEntity hero in heroes)
        {
            if (hero.IsPlayerControllable)
            {
                healthBonus += hero.CurrentData.DPS * 19f;    // 19 = seconds taken to cross mission area
            }
        }

        m_cellCart.CurrentData.AddStatBonus(StatType.Health, healthBonus);
    }

    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        //change view to rear
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2f);

        m_combatController.PopStage();
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (entity == m_cellCart)
        {
            TriggerMissionComplete();
        }
    }

    protected override void Update()
    {
        base.Update();

        // Any damage to the cart or a guard, e.g. normalised health of 0.99, sets playerVisible;
        // until then this check repeats every frame.
        if (!playerVisible)
        {
            if (m_cellCart.GetHealthNormalised() < 1f)
            {
                playerVisible = true;
            }
            foreach (CombatEntity sheriff in SheriffGuards)
            {
                if (sheriff.GetHealthNormalised() < 1f)
                {
                    playerVisible = true;
                }
            }
        }
        else if (!setGuardsToNormalSpeed)
        {
            // Once the player is noticed, each frame reveals the player groups and resets guard
            // bonuses, which removes the movement boost.
            SetAllPlayerGroupsVisible(true);
            foreach (CombatEntity sheriff in SheriffGuards)
            {
                sheriff.CurrentData.ResetBonus();
            }
        }
    }
}
