/*
 * Performs a leap onto the current target. After the take-off animation, the entity glides from
 * its start point to the target over 1 s, shows a range marker for 2 s and plays the landing
 * animation. It then returns to navigation on its saved path, with a Search around where it
 * landed. OnUpdate steps through the JumpState phases on one shared timer, and OnEnter saves the
 * particle flag that OnExit restores.
 */
using UnityEngine;

public class CombatStateSimpleJumpAttack : CombatStateBase
{
	private const float cMoveTarget = 1f;

	private const float cLandingTellTime = 2f;

	private CombatStateSimpleJumpAttack.JumpState m_jumpState;

	private float m_timer;

	private bool m_hadParticles;

	private Vector3 m_startPoint;

	private Vector3 m_targetPoint;

	private CombatPath m_path;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);
		this.m_path = this.m_logic.Path;
		this.m_logic.DisableNavigation();
		this.m_logic.EnterPlayArea(false);
		this.m_logic.Controller.HideHealthBar();
		this.m_logic.Controller.PlayAnimation("JumpAttack");
		this.m_hadParticles = this.m_logic.SpecialParticles;
		this.m_logic.SpecialParticles = false;
		this.m_jumpState = CombatStateSimpleJumpAttack.JumpState.Jump;
		this.m_startPoint = this.m_logic.transform.position;
		// Because the target point starts at the take-off spot, a leap that never sees a target
		// lands where it began.
		this.m_targetPoint = this.m_startPoint;
		CombatController.GetInstance().TriggerRadiusDamage(0, this.m_logic.ActivePower.Data.rangeEffect, 360, this.m_logic.transform.position, this.m_logic.Alliance, this.m_logic, string.Empty, true, 1);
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
		case CombatStateSimpleJumpAttack.JumpState.Jump:
			if (this.m_logic.Controller.HasAnimationFinished())
			{
				this.m_timer = 0f;
				this.m_jumpState = CombatStateSimpleJumpAttack.JumpState.MoveTarget;
				this.m_logic.Controller.FadeOut(0f, false);
			}
			break;
		case CombatStateSimpleJumpAttack.JumpState.MoveTarget:
		{
			// t is the elapsed fraction of cMoveTarget, capped at 1: after 0.25 s the entity is a
			// quarter of the way from m_startPoint to the target point.
			float t = Mathf.Min(1f, this.m_timer / cMoveTarget);
			// The target is read every frame, so the leap follows it; a target that becomes null
			// during the move leaves the leap heading for its last known position.
			if (this.m_logic.CurrentTarget != null)
			{
				this.m_targetPoint = this.m_logic.CurrentTarget.transform.position;
			}
			this.m_logic.transform.position = Vector3.Lerp(this.m_startPoint, this.m_targetPoint, t);
			if (this.m_timer >= cMoveTarget)
			{
				this.m_timer = 0f;
				this.m_jumpState = CombatStateSimpleJumpAttack.JumpState.LandingTell;
				this.m_logic.RangeFinder.Colour = App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
				this.m_logic.RangeFinder.Radius = this.m_logic.ActivePower.Data.rangeEffect;
				// The marker's radius is the active power's rangeEffect.
				this.m_logic.RangeFinder.Show = true;
			}
			break;
		}
		case CombatStateSimpleJumpAttack.JumpState.LandingTell:
			if (this.m_timer >= cLandingTellTime)
			{
				this.m_logic.Controller.FadeOut(1f, false);
				this.m_logic.Controller.PlayAnimation("Landing");
				this.m_logic.RangeFinder.Show = false;
				this.m_jumpState = CombatStateSimpleJumpAttack.JumpState.Landing;
			}
			break;
		case CombatStateSimpleJumpAttack.JumpState.Landing:
			// EnteredPlayArea makes the play-area entry and sight change run only once across the
			// Landing frames.
			if (this.m_timer > 0.5f && !this.m_logic.EnteredPlayArea)
			{
				this.m_logic.EnterPlayArea(true);
				this.m_logic.ActivateSight(false);
			}
			if (this.m_logic.Controller.HasAnimationFinished())
			{
				// The stack is rebuilt only when the landing animation ends: navigation resumes on
				// the saved path, this state is popped, the stack is cleared to Idle and Search is
				// pushed at the landing spot.
				this.m_logic.SetupNavigation(this.m_path, false);
				this.m_logic.Pop();
				this.m_logic.ClearStates();
				this.m_logic.StartDefaultState(CombatState.Idle);
				this.m_logic.Push(CombatState.Search, new CombatStateSearchParams(this.m_logic.transform.position));
			}
			break;
		}
	}

	private enum JumpState
	{
		Jump,
		MoveTarget,
		LandingTell,
		Landing,
		Finished
	}
}
