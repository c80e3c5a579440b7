/*
 * Sends a combat entity to a hiding-spot entity, plays a jump-in animation and keeps it hidden
 * there until the state exits. OnUpdate steps through GoTo, JumpingIn and Hidden. The spot's
 * NumHiders is raised on reaching Hidden, and OnExit lowers it only when the state is Hidden.
 * ForceHide disables tapping and sends a target-lost event to enemies targeting the entity. OnExit
 * restores tapping, the HUD, the nav agent and the scene object component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatStateHide : CombatStateBase
{
    private CombatEntity m_hidingSpot;

    private enum HidingState
    {
        GoTo,
        JumpingIn,
        Hidden
    }
    private HidingState m_hidingState;

    private CombatSceneObject m_cso;

    private CombatStateHideParams m_stateParams;

    private bool m_tapWasDisabled;

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        // args[0] must be a CombatStateHideParams, and its Obstacle becomes the hiding spot.
        m_stateParams = args[0] as CombatStateHideParams;
        m_hidingSpot = m_stateParams.Obstacle;
        m_logic.IsRunning = true;
        m_logic.SetDestination(m_hidingSpot.transform.position);

        // It is considered we are hiding because we want to forget about our target
        m_logic.ChangeTarget(null, true);

        m_hidingState = HidingState.GoTo;

        m_cso = m_logic.gameObject.GetComponentInChildren<CombatSceneObject>();

        // The previous setting is stored so that OnExit re-enables tapping only if this state
        // disabled it.
        m_tapWasDisabled = m_logic.TapDisabled;
        if (m_stateParams.ForceHide)
        {
            m_logic.TapDisabled = true;
            List<CombatEntity> enemies = CombatController.GetInstance().GetActiveEnemies(m_logic.Alliance);
            foreach (CombatEntity enemy in enemies)
            {
                if (enemy.CurrentTarget == m_logic)
                    enemy.ProcessEvent(new CombatEventTargetLost(true));
            }
        }
    }

    public override void OnExit(OBROFENState nextState)
    {
        // Read first, because the CloakMode power decides both whether a disguise is applied and
        // whether the entity stays invisible after leaving.
        bool isDisguised = m_logic.ActivePower != null && m_logic.ActivePower.Data.powerName == "CloakMode";

        m_logic.StopNavigation();

        // Only a fully hidden entity decrements NumHiders, plays the exit effect and fades.
        // Leaving from GoTo or JumpingIn skips this, matching where NumHiders was incremented.
        if (m_hidingState == HidingState.Hidden)
        {
            m_hidingSpot.NumHiders--;
            m_hidingSpot.CreateParticleOnCharacter("HideHay_0");
            m_logic.Controller.FadeOut(1.0f, true);
            PlayHaySFX();
            if (isDisguised)
            {
                // Activate the disguise
                OscarCharacterController ctrl = m_logic.Controller as OscarCharacterController;
                // The disguise is chosen at random between the two hiding types.
                ctrl.ActivateDisguise(FGRandom.GetRandomBool() ? DisguiseType.HIDING_MALE : DisguiseType.HIDING_FEMALE);
            }
        }

        PlayerHUD.Instance.EnableHUD();

        m_logic.MovementController.EnableNavMeshAgent(true);

        // Without the CloakMode power, the entity becomes visible again.
        m_logic.IsInvisible = isDisguised;

        m_hidingSpot = null;

        m_cso.enabled = true;

        if (m_stateParams.ForceHide && !m_tapWasDisabled)
            m_logic.TapDisabled = false;
    }

    public override void OnClear()
    {
        base.OnClear();

        m_hidingSpot = null;
    }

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
            case CombatEventType.UseOrderReceived:
                m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
                return true;
            case CombatEventType.HideOrderReceived:
                // A hide order for the spot already in use is reported as unhandled; a different
                // spot restarts hiding there.
                if (ev.Entity != m_hidingSpot)
                {
                    m_logic.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(ev.Entity));
                    return true;
                }
                break;
        }
        return false;
    }
    /// <summary>
    /// Resuming always restarts from GoTo, whatever stage was reached before the pause.
    /// </summary>
    public override void OnResume(OBROFENState previousState)
    {
        base.OnResume(previousState);
        m_hidingState = HidingState.GoTo;
    }

    void PlayHaySFX()
    {
        m_logic.PlaySFX(ESFXEvent.HideInHay);
    }

    public override void OnUpdate()
    {
        switch (m_hidingState)
        {
            case HidingState.GoTo:
                // The tolerance is the two navigation radii plus 40, so radii of 20 and 30 give
                // 90.
                if (m_logic.ArrivedAtDest(m_hidingSpot.transform.position, m_logic.NavMeshRadius + m_hidingSpot.NavMeshRadius + 40.0f))
                {
                    // Stop controlling if we are near an attacking enemy
                    if (!m_stateParams.ForceHide && m_logic.IsAnyEnemyAwareOfMe())
                    {
                        // m_hidingState stays GoTo, so OnExit skips the hidden clean-up.
                        m_logic.Pop();
                    }
                    else
                    {
                        m_cso.enabled = false; // Remove sonar
                        OscarCharacterController ctrl = m_logic.Controller as OscarCharacterController;
                        ctrl.DeactivateDisguise();

                        m_logic.Controller.LookAt(m_hidingSpot.transform.position);
                        m_hidingSpot.CreateParticleOnCharacter("HideHay_0");
                        m_logic.Controller.PlayAnimation("Hide");
                        m_logic.Controller.HideHealthBar();
                        // With the nav agent off, the tween below moves the entity onto the spot
                        // over the Hide animation's duration.
                        m_logic.MovementController.EnableNavMeshAgent(false);
                        m_hidingState = HidingState.JumpingIn;
                        m_logic.IsInvisible = true;
                        // Clear the people who may know about me
                        m_logic.ClearKnownAndPeopleWhoKnowMe(true);

                        float jumpInDuration = m_logic.Controller.GetAnimationDuration("Hide");
                        TweenPosition.Begin(m_logic.gameObject, jumpInDuration, m_hidingSpot.transform.position);
                    }

                }
                else
                {
                    // While walking, a lost path is requested again towards the spot's current
                    // position.
                    if (m_logic.HasPath)
                        m_logic.SteerTowardsDestination();
                    else
                        m_logic.SetDestination(m_hidingSpot.transform.position);
                }
                break;
            case HidingState.JumpingIn:
                // The entity is counted as a hider only after the Hide animation finishes.
                if (m_logic.Controller.HasAnimationFinished())
                {
                    PlayHaySFX();

                    m_cso.enabled = true; // Put the sonar back
                    m_hidingState = HidingState.Hidden;
                    m_logic.Controller.StopAnimation();
                    m_logic.Controller.FadeOut(0.0f, true); // Hide the character completly
                    m_hidingSpot.NumHiders++;
                }
                break;
            case HidingState.Hidden:
                break;
        }
    }
}
