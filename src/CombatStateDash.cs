public class CombatStateDash : CombatStateBase {
	float					m_timeWithoutProgress;

	public CombatStateDash() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		CombatEvent	evt	= args[0] as CombatEvent;
		m_logic.IsRunning	= true;
		m_logic.SetDestination(evt.Pos);
		m_timeWithoutProgress	= 0.0f;
	}

	override public void OnExit(OBROFENState nextState) {
		base.OnExit(nextState);
	}
	
	override public bool ComputeEvent(CombatEvent ev) {
		return false;
	}

	override public void OnResume(OBROFENState nextState) {
	}
	
	/// <summary>
	/// The dash ends when the path is gone, or after more than 1 second below half of max speed.
	/// </summary>
	override public void OnUpdate(){
		if (m_logic.HasPath) {
			m_logic.SteerTowardsDestination();
			
			// logic is straight forward, for now
			float	progress	= m_logic.MovementController.Velocity.magnitude / m_logic.MovementController.MaxSpeed;
			// make sure he advances
			if (progress < 0.5f) {
				m_timeWithoutProgress	+= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
				if (m_timeWithoutProgress > 1.0f) {
					FinaliseDash();
				}
			}
		} else {
			FinaliseDash();
		}
	}
	
	private	void	FinaliseDash() {
		// The final animation is swapped in with Num 1, which makes it non-interruptable; with no
		// final animation the dash state is left. DashEnd plays either way.
		if (m_logic.ActivePower.Data.finalAni != string.Empty) {
			m_logic.Swap(CombatState.Animation, new CombatEvent(CombatEventType.Params, m_logic.ActivePower.Data.finalAni, 1));
		} else {
			m_logic.Pop();
		}
		m_logic.PlaySFX(ESFXEvent.DashEnd);
	}
}
