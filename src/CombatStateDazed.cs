/*
 * Keeps an entity stunned for a timed duration: OnEnter stops it, makes it passive, forgets
 * spotted enemies and adds a Daze status effect, and OnUpdate counts the timer down. The dazed
 * animation and effect start once any running animation ends. When time runs out, the entity
 * follows a forced flee order, pops back if player-controlled, re-engages a locked target, or
 * searches where its target was. Further dazes extend the timer, and every event is consumed.
 */
using UnityEngine;

public class CombatStateDazedParams : CombatStateParams
{
	private float	m_duration;
	private string	m_effectSourceId;
	
	public CombatStateDazedParams(float duration, string effectSourceId) {
		m_duration		= duration;
		m_effectSourceId= effectSourceId;
	}
	
	public float	Duration		{ get { return m_duration; } }
	
	/// <summary>
	/// Builds a Daze status effect lasting this state's duration, tagged with the source id.
	/// </summary>
	public CombatEntityStatusEffect	CreateEffect(CombatEntity target, CombatEntityEffectActivateMode mode) {
		return new CombatEntityStatusEffect(m_effectSourceId, mode, target, new CombatEntityStatusData(CombatStatusEffectType.Daze, 0.0f, m_duration));
	}
}

public class CombatStateDazed : CombatStateBase {
	private Vector3					m_initialTargetPosition	= Vector3.zero;
	private CombatEffect			m_dazedEffect;
	
	private float					m_dazedTimer;
	
	/// <summary>
	/// default(CombatState) stands for no forced next state; FleeOrderReceived sets it.
	/// </summary>
	private CombatState				m_forceFleeNextState;

	public CombatStateDazed() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		
		CombatStateDazedParams	prm	= args[0] as CombatStateDazedParams;
		m_dazedTimer	= prm.Duration;
		m_forceFleeNextState	= default(CombatState);

		m_logic.StopNavigation();
		if (m_logic.CurrentTarget != null)
		{
			// Remembered so that an entity without a locked target can search that spot when the
			// daze ends.
			m_initialTargetPosition	= m_logic.CurrentTarget.transform.position;
		}
		else
		{
			m_initialTargetPosition	= m_logic.transform.position;
		}
		
		if (m_logic.IsMobile)
		{
			m_logic.MovementController.IsUnderground	= false;	// reset if burrowing
		}
		m_logic.Controller.StopAnimation();
		// Passes the current target lock, which OnUpdate checks later to decide whether to
		// re-engage.
		m_logic.BecomePassive(true, m_logic.TargetLocked);
		m_logic.RemoveSpottedEnemies();
		
		m_logic.EffectController.AddCombatEffect(prm.CreateEffect(m_logic, CombatEntityEffectActivateMode.OnCreate));
	}
	
	override public void OnExit(OBROFENState nextState) {
		base.OnExit(nextState);
		
		m_logic.BecomeActive();
		if (m_dazedEffect != null)
		{
			CombatController.GetInstance().DestroyEffect(m_dazedEffect);
			m_dazedEffect	= null;
		}
		m_controller.StopAnimation();
		m_logic.BurrowIfPossible(true);
	}

	override public void OnUpdate() {
		m_dazedTimer	-= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		// m_dazedEffect also acts as a guard, so the animation and effect start only once.
		if (m_dazedEffect == null && m_controller.HasAnimationFinished())
		{
			m_controller.PlayAnimation("Dazed");
			m_dazedEffect	= CombatController.GetInstance().CreateEffect("dazed_0", m_logic.gameObject.transform.position, m_logic.gameObject, false, 1f);
		}
		
		if (m_dazedTimer <= 0.0f)
		{
			// The order of the checks sets priority: forced flee, then player control, then a
			// locked target, then a search.
			if (m_forceFleeNextState != default(CombatState))
			{
				m_logic.PushOnDefaultOrSwapState(m_forceFleeNextState);
			}
			else if (m_logic.IsPlayerControllable)
			{
				m_logic.Pop();
			}
			else if (m_logic.TargetLocked && m_logic.CurrentTarget != null)
			{
				m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(m_logic.CurrentTarget, false, true));
			}
			else
			{
				m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(m_initialTargetPosition));
			}
		}
	}

	override public bool ComputeEvent(CombatEvent ev) {
		switch (ev.Type) {
			case CombatEventType.StatusEffectReceived:		{
																CombatEventStatusEffect	evt	= ev as CombatEventStatusEffect;
																switch (evt.Type)
																{
																	case CombatStatusEffectType.Daze:		// extend timer by adding Daze effect
																											m_logic.EffectController.AddCombatEffect(new CombatEntityStatusEffect(evt.EffectSourceId, CombatEntityEffectActivateMode.OnCreate, m_logic, new CombatEntityStatusData(CombatStatusEffectType.Daze, 0.0f, evt.Duration)));
																											// Durations add up; 1.5 s left plus a new 2 s daze
																											// gives 3.5 s.
																											m_dazedTimer	+= evt.Duration;
																											break;
																}
															}
															break;
			case CombatEventType.FleeOrderReceived:			m_forceFleeNextState	= CombatState.Fleeing;
															break;
		}
		// All events are consumed, so orders other than flee have no effect until the daze ends.
		return true;
	}
}
