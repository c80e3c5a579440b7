/*
 * Performs a pounce. The entity stops, faces its current target and shows a range marker at the
 * target's position as it was on entry. After ChargeTime it leaps in a straight line to that saved
 * point over 0.5 s and deals radius damage that also dazes. OnEnter reads the
 * CombatStatePounceParams from args[0], and the leap ends by restoring navigation and switching to
 * Engaging or Idle.
 */
using UnityEngine;

public class CombatStatePounce : CombatStateBase
{
	private const float cMoveTarget = 0.5f;

	private CombatStatePounce.JumpState m_jumpState;

	private float m_timer;

	private bool m_hadParticles;

	private Vector3 m_startPoint;

	private Vector3 m_pounceDestination;

	private CombatPath m_path;

	private CombatStatePounceParams m_stateParams;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);
		this.m_path = this.m_logic.Path;
		this.m_startPoint = this.m_logic.transform.position;
		// The destination is fixed here, so the leap does not follow a target that moves during
		// the charge.
		this.m_pounceDestination = this.m_logic.CurrentTarget.transform.position;
		this.m_jumpState = CombatStatePounce.JumpState.Charge;
		this.m_stateParams = (args[0] as CombatStatePounceParams);
		this.m_logic.StopNavigation();
		this.m_logic.Controller.LookAt(this.m_logic.CurrentTarget.transform.position);
		this.m_logic.Controller.PlayAnimation(this.m_stateParams.ChargeAnimation);
		this.m_logic.RangeFinder.Colour = App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
		this.m_logic.RangeFinder.Radius = this.m_stateParams.DamageRadius;
		this.m_logic.RangeFinder.Show = true;
		this.m_logic.RangeFinder.transform.position = this.m_pounceDestination;
	}

	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		this.m_logic.ActivateSight(true);
		this.m_logic.SpecialParticles = this.m_hadParticles;
		this.m_path = null;
	}

	public override void OnClear()
	{
		this.m_path = null;
		base.OnClear();
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		return false;
	}

	public override void OnResume(OBROFENState nextState)
	{
	}

	public override void OnUpdate()
	{
		float deltaTime = App.Instance.GameTimer.GetDeltaTime();
		this.m_timer += deltaTime;
		switch (this.m_jumpState)
		{
		case CombatStatePounce.JumpState.Charge:
			if (this.m_timer >= this.m_stateParams.ChargeTime)
			{
				this.m_logic.Controller.StopAnimation();
				this.m_logic.Controller.PlayAnimation(this.m_stateParams.PounceAnimation);
				this.m_logic.RangeFinder.Show = false;
				this.m_logic.RangeFinder.transform.localPosition = Vector3.zero;
				// The NavMeshAgent is switched off so it does not fight the per-frame Lerp of the
				// transform; it is switched back on after landing.
				this.m_logic.MovementController.EnableNavMeshAgent(false);
				this.m_timer = 0f;
				this.m_jumpState = CombatStatePounce.JumpState.Jump;
			}
			break;
		case CombatStatePounce.JumpState.Jump:
		{
			float t = Mathf.Min(1f, this.m_timer / cMoveTarget);
			this.m_logic.transform.position = Vector3.Lerp(this.m_startPoint, this.m_pounceDestination, t);
			if (this.m_timer >= cMoveTarget)
			{
				this.m_timer = 0f;
				this.m_logic.SetupNavigation(this.m_path, false);
				// Damage is the Damage stat times DamageModifier, truncated to int: a stat of 25
				// with a modifier of 1.5 gives 37. Entities hit are also handed a Dazed state
				// lasting DazeTime.
				CombatController.GetInstance().TriggerRadiusDamage((int)(this.m_logic.CurrentData.GetStat(StatType.Damage) * this.m_stateParams.DamageModifier), this.m_stateParams.DamageRadius, 360, this.m_pounceDestination, this.m_logic.Alliance, this.m_logic, string.Empty, false, 1, null, CombatState.Dazed, new CombatStateDazedParams(this.m_stateParams.DazeTime, string.Empty));
				this.m_logic.SetupNavigation(this.m_path, false);
				this.m_logic.Pop();
				this.m_logic.ClearStates();
				this.m_logic.MovementController.EnableNavMeshAgent(true);
				// Without a target the entity falls back to Idle instead of Engaging.
				if (this.m_logic.CurrentTarget != null)
				{
					this.m_logic.StartDefaultState(CombatState.Engaging, new CombatStateEngagingParams(this.m_logic.CurrentTarget, false, false));
				}
				else
				{
					this.m_logic.StartDefaultState(CombatState.Idle);
				}
			}
			break;
		}
		}
	}

	private enum JumpState
	{
		Charge,
		Jump
	}
}
