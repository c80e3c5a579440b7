using UnityEngine;

/// <summary>
/// Slides the entity back along the repulse displacement, easing out over the duration, then
/// takes the state the repulse asked for (a daze, say) or goes back to the state below.
/// </summary>
public class CombatStateRepulsed : CombatStateBase {
	private Vector3						m_start;
	private Vector3						m_end;
	private float						m_duration;
	private float						m_timer;
	private CombatStateRepulsedParams	m_params;
	private bool						m_fleeOrdered;

	public CombatStateRepulsed() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		m_params	= args[0] as CombatStateRepulsedParams;
		m_logic.StopNavigation();
		m_controller.StopAnimation();
		m_controller.PlayAnimation("Idle");

		m_start		= m_logic.transform.position;
		Vector3	displacement	= new Vector3(m_params.Displacement.x, 0.0f, m_params.Displacement.z);
		// The slide stops at the edge of the walkable play area.
		m_end		= NavigationHelper.RayCastInPlayArea(m_start, m_start + displacement, m_logic.WalkableMask);
		m_duration	= Mathf.Max(m_params.Duration, 0.01f);
		m_timer		= 0.0f;
		m_fleeOrdered	= false;
	}

	override public void OnUpdate() {
		m_timer	+= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		float	t	= Mathf.Clamp01(m_timer / m_duration);
		// Ease out: fast at first, slowing to a stop.
		float	eased	= 1.0f - (1.0f - t) * (1.0f - t);
		m_logic.MovementController.Warp(Vector3.Lerp(m_start, m_end, eased));

		if (t >= 1.0f)
		{
			if (m_fleeOrdered)
			{
				m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
			}
			else if (m_params.NextState != CombatState.Invalid && m_logic.IsAlive
				&& (m_params.NextState != CombatState.Dazed || m_logic.CanAcceptStatusEffect(CombatStatusEffectType.Daze)))
			{
				m_logic.Swap(m_params.NextState, m_params.NextStateParams);
			}
			else
			{
				m_logic.Pop();
			}
		}
	}

	override public bool ComputeEvent(CombatEvent ev) {
		switch (ev.Type)
		{
			// A flee order is kept for when the slide is over.
			case CombatEventType.FleeOrderReceived:	m_fleeOrdered	= true;
													return true;
		}
		// Nothing else interrupts the slide.
		return true;
	}
}
