/*
 * Walks a combat entity along the nodes of its CombatPath, running each node's action on arrival
 * and then choosing the next node. OnEnter picks the starting node from the backwards flag and
 * runs that node's action at once. OnUpdate then either counts down an action timer or, once the
 * entity has arrived at the sampled destination, runs the node action and advances. Most actions
 * set m_goToNextPointOnResume so that OnResume advances once a pushed state pops.
 * AdvanceToNextNode handles reverse and loop ranges, and GoToNode turns a node into the target
 * shared through m_actualDest and m_hasDestination.
 */
using UnityEngine;

public class CombatStateFollowPath : CombatStateBase
{
    /// <summary>
    /// True when the current destination is the final node in the travel direction fixed at entry:
    /// index 0 when reversed, otherwise nodeCount - 1. On a forward three-node path it is true only
    /// for m_destNode 2.
    /// </summary>
    private bool OnLastNode
    {
        get
        {
            return (m_reversed && m_destNode == 0) || (!m_reversed && m_destNode == m_path.nodeCount - 1);
        }
    }

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        m_logic.StopNavigation();

        m_path = m_logic.Path;
        // Both start from the entity's backwards flag. m_reversed then stays fixed for the whole
        // visit, while m_returning flips in AdvanceToNextNode whenever a reverse range boundary is
        // reached.
        m_reversed = m_returning = m_logic.FollowPathBackwards;
        m_goToNextPointOnResume = false;
        m_timer = 0.0f;

        // Only a CombatStateFollowPathParams is accepted as the first argument. With no argument,
        // m_forceReachEnd is not reassigned here.
        if (args != null && args.Length > 0 && args[0] != null)
            m_forceReachEnd = (args[0] as CombatStateFollowPathParams).ForceReachEnd;

        // Starts at the first node, or at the last when walking backwards; a five-node path walked
        // in reverse starts at index 4.
        m_destNode = m_reversed ? m_path.nodeCount - 1 : 0;

        // OnResume grants this permission again, and OnExit withdraws it.
        m_logic.AllowEntityToWalkOnSpawningArea(true);

        // The start node's action runs before any movement. Only when that action finishes at once
        // does the entity head off now; otherwise OnUpdate or OnResume advances later.
        if (ExecuteNodeAction())
            AdvanceToNextNode();
    }

    /// <summary>
    /// Stops movement while another state runs; OnResume decides how to restart it.
    /// </summary>
    public override void OnPause(OBROFENState nextState)
    {
        base.OnPause(nextState);

        m_logic.StopNavigation();
    }

    /// <summary>
    /// Restarts after a pushed state pops. It advances if the last node action asked for that,
    /// keeps walking to a pending destination, or else stands idle.
    /// </summary>
    public override void OnResume(OBROFENState previousState)
    {
        base.OnResume(previousState);

        if (!m_logic.IsControllable)//character could've been discarded in AdvanceToNextNode
            return;

        m_logic.IsRunning = false;//reset walking state

        m_logic.AllowEntityToWalkOnSpawningArea(true);

        if (m_goToNextPointOnResume)//wait x secondes -> advance to next node
        {
            m_goToNextPointOnResume = false;
            AdvanceToNextNode();
        }
        else if (m_hasDestination)//on resume on continue vers le point
            m_logic.SetDestinationNoOffset(m_actualDest);
        else//idle
        {
            PlayIdleAnimation();
            m_logic.StopNavigation();
        }
    }

    /// <summary>
    /// Drops the path and withdraws the spawning-area permission granted in OnEnter and OnResume.
    /// </summary>
    public override void OnExit(OBROFENState nextState)
    {
        base.OnExit(nextState);

        m_path = null;

        m_logic.AllowEntityToWalkOnSpawningArea(false);

        //stop follow
        m_logic.StopNavigation();
        PlayIdleAnimation();
    }

    public override void OnClear()
    {
        base.OnClear();

        m_path = null;
    }

    /// <summary>
    /// Chooses the next node index and sends the entity there. prevNode is read before the index
    /// changes, so a step that lands on the same node can be detected below.
    /// </summary>
    void AdvanceToNextNode()
    {
        m_timer = 0.0f;

        CombatPathNode prevNode = m_path.GetNode(m_destNode);

        // reverseEnd and reverseBegin are one-based: reaching index reverseEnd - 1 turns the walk
        // backwards, and reaching reverseBegin - 1 turns it forwards again. For example,
        // reverseBegin 1 and reverseEnd 4 bounce the entity between indices 0 and 3.
        if (m_path.reverse)
        {
            if (!m_returning && m_path.reverseEnd - 1 == m_destNode)
                m_returning = true;
            if (m_returning && m_path.reverseBegin - 1 == m_destNode)
                m_returning = false;
        }

        // A loop takes priority over the direction. Leaving index loopEnd - 1 jumps back to
        // loopBegin - 1, so loopBegin 2 and loopEnd 5 cycle through indices 1 to 4.
        if (m_path.loop && m_path.loopEnd - 1 == m_destNode)
        {
            m_destNode = m_path.loopBegin - 1;
        }
        else if (m_returning)
        {
            // The index is clamped at 0 here and at nodeCount - 1 below. At either end it
            // therefore stays put, which the equality check further down detects.
            m_destNode = Mathf.Max(0, m_destNode - 1);
        }
        else
        {
            m_destNode = Mathf.Min(m_destNode + 1, m_path.nodeCount - 1);
        }

        CombatPathNode destNode = m_path.GetNode(m_destNode);

        if (destNode != prevNode)//dont change if its the start node again
        {
            m_goToNextPointOnResume = false;
            GoToNode(destNode);
        }
        else// we are at the destination again (unique node path)
        {
            // On the same node again, the entity only moves if it has drifted off the node;
            // otherwise it stands idle with navigation stopped.
            if (!m_logic.ArrivedAtDest(destNode.pos))
            {
                m_goToNextPointOnResume = false;
                GoToNode(destNode);
            }
            else
            {
                PlayIdleAnimation();
                m_logic.StopNavigation();
            }
        }

    }

    /// <summary>
    /// Adds the entity's deployment offset to the node position and snaps the result onto the
    /// walkable surface, falling back to the raw offset point if sampling fails. OnUpdate and
    /// OnResume use the stored m_actualDest to test arrival and to re-path.
    /// </summary>
    private void GoToNode(CombatPathNode dest)
    {
        Vector3 offsetDest = dest.pos + m_logic.DeploymentOffset;

        if (!NavigationHelper.SamplePoint(offsetDest, out m_actualDest, 100, m_logic.WalkableMask))
            m_actualDest = offsetDest;

        m_hasDestination = true;

        m_logic.SetDestinationNoOffset(m_actualDest);
    }

    /// <summary>
    /// Runs the action of the node just reached and reports whether the caller may advance at once.
    /// It returns true only when the action neither culled nor discarded the entity and left no
    /// timer running.
    /// </summary>
    bool ExecuteNodeAction()
    {
        CombatPathNode node = m_path.GetNode(m_destNode);
        // When walking backwards, the two end indices swap their actions: index 0 runs the last
        // node's action and the last index runs the first node's. Intermediate nodes run their own
        // actions.
        if (m_destNode == 0 && m_reversed)
            node = m_path.nodes[m_path.nodes.Count - 1];
        if (m_destNode == m_path.nodes.Count - 1 && m_reversed)
            node = m_path.nodes[0];

        // Unless path actions are ignored, any action other than None arms m_timer with
        // actionTime. A positive value is counted down in OnUpdate; -1 is never counted down
        // there.
        if (node.action != PathAction.None && !m_logic.IgnorePathActions)
            m_timer = node.actionTime;

        bool res = true;

        switch (node.action)
        {
            case PathAction.None:
                m_goToNextPointOnResume = true;
                PlayIdleAnimation();
                break;
            // Pushes Search for actionTime, and the resume flag makes OnResume advance when Search
            // pops.
            case PathAction.LookAround:
                if (!m_logic.IgnorePathActions)
                {
                    m_logic.Push(CombatState.Search, new CombatStateSearchParams(node.data, node.actionTime));
                    m_goToNextPointOnResume = true;
                }
                break;
            case PathAction.LookAt:
                {
                    // node.data picks a heading: 0 is N, 1 is E, 2 is S and 3 is W. Any other
                    // value leaves the heading INVALID.
                    OscarDirection dir = OscarDirection.INVALID;
                    switch (node.data)
                    {
                        case 0: dir = OscarDirection.N; break;
                        case 1: dir = OscarDirection.E; break;
                        case 2: dir = OscarDirection.S; break;
                        case 3: dir = OscarDirection.W; break;
                    }
                    if (!m_logic.IgnorePathActions)
                    {
                        // Nothing is pushed here, so with a positive actionTime it is the OnUpdate
                        // countdown that advances the walk.
                        m_logic.LookTowardsDirection(dir);
                        m_goToNextPointOnResume = true;
                    }
                }
                break;
            case PathAction.Wait:
                if (!m_logic.IgnorePathActions)
                {
                    m_logic.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, "Idle", node.actionTime));
                    m_goToNextPointOnResume = true;
                }
                break;
            case PathAction.Breath:
                if (!m_logic.IgnorePathActions)
                {
                    m_goToNextPointOnResume = true;
                    m_logic.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, "Breath", node.actionTime));
                }
                break;

            // Hands the entity to the controller for disabling and deletion, then pops this state
            // from the machine. The false result stops callers from advancing.
            case PathAction.Cull:
                {
                    CombatController.GetInstance().DisableForCombat(m_logic);
                    CombatController.GetInstance().RegisterForDelete(m_logic);

                    res = false;
                    stateMachine.Pop(); //Discard the current state
                }
                break;
            // Pops the entity's state. If the entity is left in Discarded, its states are cleared
            // and Idle is started as the default.
            case PathAction.Discard:
                res = false;
                m_logic.Pop();//will discard him
                if (m_logic.CurrentState == CombatState.Discarded)
                {
                    m_logic.ClearStates();
                    m_logic.StartDefaultState(CombatState.Idle);
                }
                break;

        }

        // A Wait node with actionTime 3 sets m_timer to 3 and returns false. A None node leaves
        // m_timer at 0 and returns true.
        return res && m_timer == 0;
    }

    /// <summary>
    /// Returns true when it consumes an event. While m_forceReachEnd is set, every event is
    /// consumed without reacting, until OnUpdate clears the flag at the last node.
    /// </summary>
    public override bool ComputeEvent(CombatEvent ev)
    {
        if (m_forceReachEnd)
            return true;

        switch ((CombatEventType)ev.Type)
        {
            case CombatEventType.AttackOrderReceived:
                {
                    CombatEventAttackOrder attackOrderEvent = (CombatEventAttackOrder)ev;
                    m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(attackOrderEvent.Target, true, attackOrderEvent.LockTarget));
                }
                return true;
            case CombatEventType.EnemySpotted:
                {
                    CombatEventEnemySpotted spottedEvent = (CombatEventEnemySpotted)ev;
                    m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, spottedEvent.SpottedEnemy));
                }
                return true;
            case CombatEventType.EnemyAcquired: //Yes, this event is only triggered when a visible enemy is detected
                {
                    // A passive entity flees; any other entity tries to engage the entity that
                    // raised the event.
                    if (m_logic.Behaviour == CombatBehaviour.Passive)
                        m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
                    else
                        m_logic.EngageIfPossible(ev.Entity, false);
                }
                return true;
            case CombatEventType.ReceivedDamage:
                {
                    // The checks run in priority order: flee away from the attacker's position if
                    // the entity flees damage, else enter the flee state when passive, else become
                    // Aware of the attacker.
                    if (m_logic.ShouldFleeDamage)
                        FleeFromPoint(ev.Entity.transform.position, true);
                    else if (m_logic.Behaviour == CombatBehaviour.Passive)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
                    }
                    else
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
                    }
                }
                return true;
            case CombatEventType.ComradeHurt:
                {
                    if (m_logic.Behaviour == CombatBehaviour.Passive)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
                        return true;
                    }
                    else
                    {
                        // A non-passive entity that cannot react breaks out of the switch and
                        // reports the event as unhandled.
                        if (m_logic.CanReactToHurtComrade(ev.Entity2))
                        {
                            m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Entity));
                            return true;
                        }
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
            case CombatEventType.BombSpotted:
                {
                    CombatEventBombSpotted bombEvent = (CombatEventBombSpotted)ev;
                    // The event's Params must be a CombatStateParams for this cast to work.
                    m_logic.Push(CombatState.EscapeArea, (CombatStateParams)bombEvent.Params);
                }
                return true;
            case CombatEventType.MissileClose:
                {
                    // Only passive and aggressive behaviours react here; any other behaviour
                    // leaves the event unhandled.
                    if (m_logic.Behaviour == CombatBehaviour.Passive)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
                        return true;
                    }
                    else if (m_logic.Behaviour == CombatBehaviour.Aggressive)
                    {
                        m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Pos));
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Each frame either counts down an action timer or, with no timer running, tracks play-area
    /// entry and arrival. It advances at most once per frame, and steers only on frames that do not
    /// advance.
    /// </summary>
    public override void OnUpdate()
    {
        bool advance = false;

        if (m_timer != 0)//si le timer (d'action) est != 0
        {
            if (m_timer != -1)//-1 pour ne pas avancer : on avancera sur evenement (OnResume par ex)
            {
                // With m_timer at 0.5 and a delta of 0.2, the timer goes to 0.3, then 0.1, then is
                // clamped to 0 and advances on the third frame.
                m_timer -= App.Instance.GameTimer.GetDeltaTime();

                if (m_timer <= 0)
                {
                    m_timer = 0;
                    advance = true;
                }
            }
        }
        else
        {
            // The entity enters the play area once its position is walkable and playable, and
            // leaves once it is outside the play area.
            if (!m_logic.EnteredPlayArea)
            {
                if (NavigationHelper.IsWalkableAndPlayablePoint(m_logic.transform.position, m_logic.NavMeshRadius, m_logic.WalkableMask))
                    m_logic.EnterPlayArea(true);
            }
            else if (m_logic.IsEnable && m_logic.EnteredPlayArea)
            {
                if (!NavigationHelper.IsPointInPlayArea(m_logic.transform.position))
                    m_logic.EnterPlayArea(false);
            }

            CombatPathNode destNode = m_path.GetNode(m_destNode);

            if (!m_logic.HasPath && m_hasDestination)//le chemin s'est perdu : recalcul
                GoToNode(destNode);

            // Arrival clears m_hasDestination before the node action runs, so a later OnResume
            // does not send the entity back to the node it just reached.
            if (m_hasDestination && m_logic.ArrivedAtDestNoOffset(m_actualDest))
            {
                m_hasDestination = false;

                m_logic.StopNavigation();

                //Here hard work : on ne considere qu'on est arrive a la destination qu'une fois la case atteinte

                if (OnLastNode)
                {
                    //last node -> enable obstruction
                    m_logic.EnableObstruction(true);

                    CombatController.GetInstance().ReachedFinalWaypoint(m_logic);

                    // Clearing the flag lets ComputeEvent react to events again from the last node
                    // onwards.
                    m_forceReachEnd = false;
                }

                // If the action leaves a timer running, advance stays false and the countdown
                // branch takes over on later frames.
                if (ExecuteNodeAction())
                    advance = true;
            }
        }

        if (advance)//destination atteinte : node suivant
        {
            AdvanceToNextNode();
        }
        else if (m_logic.HasPath)
            m_logic.SteerTowardsDestination();
    }

    /// <summary>
    /// Taken from the entity in OnEnter and dropped in OnExit and OnClear.
    /// </summary>
    CombatPath m_path;

    /// <summary>
    /// 0 means no pending action, a positive value is counted down, and -1 waits for OnResume.
    /// </summary>
    float m_timer;//used for actions

    int m_destNode = 0;//index of m_path.nodes

    /// <summary>
    /// While true, AdvanceToNextNode decrements the index instead of incrementing it.
    /// </summary>
    bool m_returning = false;
    /// <summary>
    /// Set by node actions and consumed by OnResume to advance; both branches of AdvanceToNextNode
    /// that call GoToNode clear it.
    /// </summary>
    bool m_goToNextPointOnResume = false;

    bool m_reversed = false;

    bool m_forceReachEnd = false;

    Vector3 m_actualDest;
    /// <summary>
    /// Whether m_actualDest is still being walked to; it is set by GoToNode and cleared on arrival.
    /// </summary>
    bool m_hasDestination = false;
}
