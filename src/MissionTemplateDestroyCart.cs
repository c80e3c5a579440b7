/*
 * Sets up a kill-enemy mission whose target is a cart pulled by a horse. Setup deploys the cart
 * and the horse on the reversed "Cart1" path, then a patrolling bandit and a tribe swordsman that
 * follows the bandit's path. It then attaches the cart to the horse and makes the cart the main
 * enemy. OnEntityDestroyed decides the outcome from whether the cart is still alive when it is
 * destroyed.
 */
using UnityEngine;
using PlayerData;

public class MissionTemplateDestroyCart : KillEnemyMission
{
    /// <summary>
    /// The cart is kept so OnEntityDestroyed can recognise it by reference; the horse is kept so it
    /// can be attached and animated.
    /// </summary>
    private CombatEntity m_horse;
    private CombatEntity m_cart;

    #region Overrides of KillEnemyMission

    protected override string GetEnemyNameID()
    {
        return "The Cart";
    }

    protected override string GetProgressStringID()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_cart = DeployEnemy(new EnemyConfig
                                            {
                                                CharID = "ObstacleCellCart",
                                                PathName = "Cart1",
                                                Alliance = CombatAlliance.Enemy,
                                                PathReversed = true
                                            }
        );

        m_horse = DeployEnemy(new EnemyConfig
                                            {
                                                CharID = "AnimalHorse",
                                                PathName = "Cart1",
                                                PathReversed = true,
                                                Behaviour = CombatBehaviour.Basic
                                            }
        );

        CombatEntity path = DeployEnemy(new EnemyConfig
                                            {
                                                CharID = "BanditSwordsmanEasy",
                                                PathType = ECombatPathType.Patrol
                                            }
        );

        // This must follow the bandit deploy, because it reuses that entity's path by name, so
        // both walk the same patrol route.
        DeployEnemy(new EnemyConfig
                                            {
                                                CharID = "TribeSwordsmanEasy",
                                                PathName = path.Path.name
                                            }
        );

        // Both entities must already exist before they are attached; they were deployed on the
        // same reversed path.
        AttachEntity(m_cart, m_horse, true);
        m_horse.Controller.PlayAnimation("Walk");

        SetMainEnemyEntity(m_cart);
    }

    #endregion

    #region Implementation of ScriptableMission

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity == m_cart)
        {
            // A cart removed while still alive fails the mission, and a cart destroyed after dying
            // completes it. The destruction of any other entity is ignored here.
            if (entity.IsAlive)
            {
                TriggerMissionFailed();
            }
            else
            {
                TriggerMissionComplete();
            }
        }
    }

    #endregion
}
