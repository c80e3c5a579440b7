/*
 * Keeps a combat entity standing idle while it obstructs others, and regularly looks for a new
 * target when the player can control it. It hands combat events to the engaging, aware, search,
 * hiding or use-object states. OnEnter and OnResume both stop navigation, enable obstruction and
 * set the search timer to zero, so a search runs on the next update.
 */
using UnityEngine;

public class CombatStateIdle : CombatStateBase
{
    /// <summary>
    /// Seconds between target searches.
    /// </summary>
    private const float delayBetweenCheckForTarget = 1.0f;

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        m_logic.StopNavigation();

        PlayIdleAnimation();

        m_timer = 0.0f;

        m_logic.EnableObstruction(true);
    }

    public override void OnResume(OBROFENState previousState)
    {
        m_logic.StopNavigation();

        m_timer = 0.0f;

        m_logic.EnableObstruction(true);
        PlayIdleAnimation();
    }

    public override void OnUpdate()
    {
        // The timer starts at 0, so the first update searches at once and later searches follow
        // about a second apart. Entities the player cannot control never search.
        if (m_timer >= 0.0f && m_logic.IsPlayerControllable)
        {
            m_timer -= App.Instance.GameTimer.GetDeltaTime();
            if (m_timer <= 0.0f)
            {
                m_timer = delayBetweenCheckForTarget;
                m_logic.TryFindNewPlayerTarget();
            }
        }

        // Is the hiders status is different from the last update, change the animation.
        if (m_previousNumHiding != m_logic.NumHiders)
        {
            // m_previousNumHiding starts at 0, so a nonzero hider count replays the idle animation
            // on the first update.
            m_previousNumHiding = m_logic.NumHiders;
            PlayIdleAnimation();
        }
    }

    // This function return true if the event was used and must be removed
    public override bool ComputeEvent(CombatEvent ev)
    {
        switch ((CombatEventType)ev.Type)
        {
            case CombatEventType.AttackOrderReceived:
                {
                    CombatEventAttackOrder attackOrderEvent = (CombatEventAttackOrder)ev;
                    m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(attackOrderEvent.Target, true, attackOrderEvent.LockTarget));
                }
                return true;
            case CombatEventType.EnterAggressiveRange:
                // Engages with both flags false, unlike an attack order, which passes true and the
                // order's lock setting.
                m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(ev.Entity, false, false));
                return true;
            case CombatEventType.EnemySpotted:
                {
                    CombatEventEnemySpotted spotted = (CombatEventEnemySpotted)ev;
                    m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, spotted.SpottedEnemy));
                }
                return true;
            case CombatEventType.EnemyAcquired: //Yes, this event is only triggered when a visible enemy is detected
                {
                    m_logic.EngageIfPossible(ev.Entity, false);
                }
                return true;
            case CombatEventType.ReceivedDamage:
                {
                    // Damage is consumed only when the entity has sight: controllable entities
                    // engage the attacker, and others become Aware of it.
                    if (m_logic.HasSight)
                    {
                        if (m_logic.IsPlayerControllable)
                            m_logic.EngageIfPossible(ev.Entity, false);
                        else
                            m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
                        return true;
                    }
                }
                break;
            case CombatEventType.ComradeHurt:
                {
                    // Controllable entities engage ev.Entity directly. Others search only when
                    // CanReactToHurtComrade allows it; otherwise the event stays unhandled.
                    if (m_logic.IsPlayerControllable)
                    {
                        m_logic.EngageIfPossible(ev.Entity, false);
                        return true;
                    }
                    else if (m_logic.CanReactToHurtComrade(ev.Entity2))
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Entity));
                        return true;
                    }
                }
                break;
            case CombatEventType.HideOrderReceived:
                {
                    m_logic.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(ev.Entity));
                }
                return true;
            case CombatEventType.UseOrderReceived:
                m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
                return true;
        }

        return false;
    }

    /// <summary>
    /// Countdown to the next target search.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Hider count seen on the last update.
    /// </summary>
    private int m_previousNumHiding;
}
