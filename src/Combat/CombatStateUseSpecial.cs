using UnityEngine;

/// <summary>
/// Uses the entity's active special power: plays the power's charge animation for its charge time,
/// activates the power, then hands over to the state the power names (Dash, Pounce, a jump attack)
/// or plays the power's animation. Powers that run on their own (Blink, Charge, Throw) keep this
/// state on the stack until they report that they are finished.
/// </summary>
public class CombatStateUseSpecial : CombatStateBase {
	private SpecialPower	m_power;
	private float			m_chargeTimer;
	private bool			m_launched;
	private bool			m_waitingForPower;

	public CombatStateUseSpecial() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);

		m_power				= m_logic.ActivePower;
		m_launched			= false;
		m_waitingForPower	= false;
		m_chargeTimer		= 0.0f;

		m_logic.StopNavigation();
		if (m_power == null)
		{
			return;
		}

		if (m_logic.CurrentTarget != null)
		{
			m_controller.LookAt(m_logic.CurrentTarget.transform.position);
		}
		else if (m_power.Data.forceDirection != OscarDirection.INVALID)
		{
			m_controller.OverrideDirection(m_power.Data.forceDirection);
		}

		// Pounce charges by itself; other powers with a charge animation play it here first.
		if (m_power.Data.stateAfterCharge != CombatState.Pounce && m_power.Data.chargeTime > 0.0f && !string.IsNullOrEmpty(m_power.Data.chargeAnimation))
		{
			m_chargeTimer	= m_power.Data.chargeTime;
			m_controller.StopAnimation();
			m_controller.PlayAnimation(m_power.Data.chargeAnimation);
		}
	}

	override public void OnUpdate() {
		if (m_power == null)
		{
			m_logic.Pop();
			return;
		}

		if (m_launched)
		{
			return;
		}

		if (m_chargeTimer > 0.0f)
		{
			m_chargeTimer	-= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			return;
		}

		Launch();
	}

	private void Launch() {
		m_launched	= true;

		if (m_power.Data.sfxToPlay != ESFXEvent.Invalid)
		{
			m_logic.PlaySFX(m_power.Data.sfxToPlay);
		}

		if (!m_power.Activate(OnPowerFinished))
		{
			// The power runs from its own update and calls back when it is done.
			m_waitingForPower	= true;
			return;
		}

		PowerDescription	data	= m_power.Data;
		switch (data.stateAfterCharge)
		{
			case CombatState.Dash:
				{
					Vector3	dest	= (m_logic.CurrentTarget != null) ? m_logic.CurrentTarget.transform.position : m_logic.transform.position;
					m_logic.Swap(CombatState.Dash, new CombatEvent(CombatEventType.Params, dest));
				}
				break;

			case CombatState.Pounce:
				m_logic.Swap(CombatState.Pounce, new CombatStatePounceParams(data.rangeEffect, data.GetParam<float>("dazeTime"), data.chargeTime,
					data.damageMultiplier, data.chargeAnimation, data.aniToPlay));
				break;

			case CombatState.JumpAttack:
			case CombatState.SimpleJumpAttack:
				m_logic.Swap(data.stateAfterCharge, (CombatStateParams)null);
				break;

			default:
				if (!string.IsNullOrEmpty(data.aniToPlay))
				{
					m_logic.Swap(CombatState.Animation, new CombatEvent(CombatEventType.Params, data.aniToPlay));
				}
				else
				{
					m_logic.Pop();
				}
				break;
		}
	}

	private void OnPowerFinished() {
		// The power may report more than once; only the first report, while this state is still
		// the current one, leaves it.
		if (m_waitingForPower && m_logic != null && m_logic.CurrentState == CombatState.UseSpecial)
		{
			m_waitingForPower	= false;
			m_logic.Pop();
		}
	}

	override public bool ComputeEvent(CombatEvent ev) {
		// Nothing interrupts a power being used.
		return true;
	}
}
