/*
 * Moves a combat entity to a fixed point or to another entity's position, optionally to join a
 * group leader, and pops itself on arrival. CombatStateGotoPosParams carries the target into
 * OnEnter, which starts a running path and, when a path exists, adopts the path's final point as
 * the target. OnUpdate tests arrival and re-paths when the path is lost. After a spell of slow
 * movement it inspects the nearest blocking entity, and may declare the current position the
 * destination. ComputeEvent retargets on new movement orders and hands combat events to other
 * states.
 */
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Holds either a target entity or a fixed position. Each constructor leaves the other field at its
/// default, and OnEnter checks the entity first.
/// </summary>
public class CombatStateGotoPosParams : CombatStateParams
{
    public CombatStateGotoPosParams(bool joinLeader, CombatEntity destEntity)
    {
        m_entity = destEntity;
        m_joinLeader = joinLeader;
    }

    public CombatStateGotoPosParams(bool joinLeader, Vector3 destPos)
    {
        m_destPos = destPos;
        m_joinLeader = joinLeader;
    }

    public bool JoinLeader
    {
        get { return m_joinLeader; }
    }

    public CombatEntity DestEntity
    {
        get { return m_entity; }
    }

    public Vector3 DestPos
    {
        get { return m_destPos; }
    }

    private bool m_joinLeader = false;
    private CombatEntity m_entity = null;
    private Vector3 m_destPos = new Vector3();
}

// CombatStateGotoPos
// Try to get to a position.  Mostly used for movement orders, but also by
// joiners to reach the leader as well.
public class CombatStateGotoPos : CombatStateBase
{
    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        // args[0] must be a CombatStateGotoPosParams.
        CombatStateGotoPosParams par = args[0] as CombatStateGotoPosParams;

        m_logic.StopNavigation();

        m_joiningLeader = par.JoinLeader;

        //dest
        if (par.DestEntity != null)
        {
            // The target entity's position is read only once, so m_dest does not follow the entity
            // as it moves. m_destEntity is kept so that the arrival test can use its collision
            // radius.
            m_dest = par.DestEntity.transform.position;
            m_destEntity = par.DestEntity;
        }
        else
        {
            m_dest = par.DestPos;
            m_destEntity = null;
        }

        m_logic.IsRunning = true;

        m_logic.SetDestination(m_dest);

        // When a path is found, arrival is tested against the path's final target rather than
        // against the requested point.
        if (m_logic.HasPath)
        {
            m_dest = m_logic.MovementController.FinalTarget;
        }

    }

    public override void OnExit(OBROFENState nextState)
    {
        base.OnExit(nextState);

        m_logic.StopNavigation();

        m_destEntity = null;
    }

    public override void OnClear()
    {
        base.OnClear();

        m_destEntity = null;
    }

    public override bool ComputeEvent(CombatEvent ev)
    {
        switch ((CombatEventType)ev.Type)
        {
            case CombatEventType.MovementOrderReceived:
                // A new order retargets without leaving the state. The raw position is kept if the
                // nav agent is off or no path results.
                m_dest = ev.Pos;

                if (m_logic.MovementController.NavMeshAgentEnabled)
                {
                    m_logic.UpdateDestination(ev.Pos);
                    if (m_logic.HasPath)
                        m_dest = m_logic.MovementController.FinalTarget;
                }
                return true;
            case CombatEventType.AttackOrderReceived:
                {
                    CombatEventAttackOrder attackOrderEvent = (CombatEventAttackOrder)ev;
                    m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(attackOrderEvent.Target, true, attackOrderEvent.LockTarget));
                }
                return true;
            case CombatEventType.EnemySpotted:
                {
                    CombatEventEnemySpotted spotted = (CombatEventEnemySpotted)ev;
                    // Player-controllable entities ignore spotted enemies here and keep moving.
                    if (!m_logic.IsPlayerControllable)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, spotted.SpottedEnemy));
                        return true;
                    }
                }
                break;
            case CombatEventType.EnemyAcquired:
                {
                    // EnemyAcquired, ReceivedDamage and ComradeHurt are only handled while the
                    // entity has no current target; otherwise they are reported as unhandled.
                    if (m_logic.CurrentTarget == null)
                    {
                        m_logic.EngageIfPossible(ev.Entity, false);
                        return true;
                    }
                }
                break;
            case CombatEventType.ReceivedDamage:
                {
                    if (m_logic.CurrentTarget == null)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
                        return true;
                    }
                }
                break;
            case CombatEventType.ComradeHurt:
                {
                    if (m_logic.CurrentTarget == null && m_logic.CanReactToHurtComrade(ev.Entity2))
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Entity));
                        return true;
                    }

                    break;
                }

            case CombatEventType.HideOrderReceived:
                {
                    m_logic.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(ev.Entity));
                    return true;
                }
            case CombatEventType.UseOrderReceived:
                m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
                return true;
        }

        // not handled
        return false;
    }

    public override void OnUpdate()
    {
        // With a target entity, the arrival tolerance uses that entity's collision radius; without
        // one, the default tolerance applies.
        if ((m_destEntity != null && m_logic.ArrivedAtDestNoOffset(m_dest, m_destEntity.CurrentData.Data.collisionRadius)) ||
            (m_destEntity == null && m_logic.ArrivedAtDestNoOffset(m_dest)))
        {
            if (m_joiningLeader && m_logic.CombatGroup.GetLeader().CurrentTarget != null)// We join the leader because he's under attack
            {
                // If engaging succeeds, the method returns early; if it fails, execution falls
                // through to finishing the move.
                if (m_logic.EngageIfPossible(m_logic.CombatGroup.GetLeader().CurrentTarget, false))
                    return;
            }

            CombatController.GetInstance().ReachedFinalWaypoint(m_logic);
            stateMachine.Pop();
        }
        else if (m_logic.MovementController.NavMeshAgentEnabled)
        {
            // Re-paths to m_dest when the agent has lost its path, again adopting the path's final
            // target.
            if (!m_logic.HasPath)
            {
                m_logic.SetDestinationNoOffset(m_dest);
                if (m_logic.HasPath)
                    m_dest = m_logic.MovementController.FinalTarget;
            }
            else
            {
                m_logic.SteerTowardsDestination();
            }
        }

        // We consider that if we've not moved for a while, something is wrong.
        float movementRail = m_logic.MovementController.Velocity.magnitude / m_logic.MovementController.MaxSpeed;
        // Below 40% of max speed the entity counts as slow. A speed of 1.5 against a max of 5
        // gives 0.3, so delta time accumulates; after more than 0.5 seconds, the nearest static
        // entity within 10 units is inspected. Any faster frame resets the counter.
        if (movementRail < cMovementRatioToConsiderStuck)
        {
            m_timeWithoutProgress += App.Instance.GameTimer.GetDeltaTime();
            if (m_timeWithoutProgress > cMovementTimeToConsiderStuck)
            {
                // Reset before the checks so that the next stuck test needs another full period.
                m_timeWithoutProgress = 0.0f;
                CombatEntity obstacle = GetClosestStaticEntity(cMovementDistToCheck, false);
                if (obstacle != null)
                {
                    if (obstacle.Alliance == m_logic.Alliance)
                    {
                        if (obstacle.CombatGroup == m_logic.CombatGroup)
                        {
                            // We've stopped for another bro so we stopped because we arrived.  Mission accomplished...
                            m_dest = m_logic.transform.position;
                        }
                        else if (obstacle.IsHuman)
                        {
                            // A friendly human from another group is asked to move aside, and
                            // m_dest is left unchanged so the walk continues.
                            AskFriendToPushUp(obstacle);
                        }
                    }
                    else
                    {
                        // Nothing we can do about it.
                        m_dest = m_logic.transform.position;
                    }
                }
                else
                {
                    // With no obstacle found, the current spot becomes the destination, so the
                    // arrival check can end the state.
                    m_dest = m_logic.transform.position;
                }
            }
        }
        else
            m_timeWithoutProgress = 0.0f;
    }

    /// <summary>
    /// Thresholds for the stuck test in OnUpdate: the speed ratio, the seconds of slow movement and
    /// the search distance for a blocker.
    /// </summary>
    private const float cMovementRatioToConsiderStuck = 0.4f;
    private const float cMovementTimeToConsiderStuck = 0.5f;
    private const float cMovementDistToCheck = 10.0f;
    private const float cMovementDistNewEnemy = 100.0f;

    private Vector3 m_dest;
    private CombatEntity m_destEntity;
    private bool m_joiningLeader = false;
    /// <summary>
    /// Seconds of slow movement, reset at normal speed and after each stuck check.
    /// </summary>
    private float m_timeWithoutProgress = 0.0f;
}
