/*
 * Makes an entity run straight away from a point for a set time, then stand facing it, then leave
 * the state. OnEnter takes ground zero, run time and wait time from CombatStateEscapeParams and
 * sets a destination. That destination is clipped by a NavMesh raycast and kept inside the play
 * area. OnUpdate counts down the run timer while steering, then the wait timer, then pops the
 * state machine.
 */
using UnityEngine;

public class CombatStateEscapeParams : CombatStateParams
{
	private Vector3 m_groundZero;
	private float m_timer;
	private float m_waitTimer;
	
	public CombatStateEscapeParams(Vector3 groundZero, float timer, float waitTimer)
	{
		m_groundZero = groundZero;
		m_timer = timer;
		m_waitTimer = waitTimer;
	}
	
	public Vector3 GroundZero { get { return m_groundZero; } }
	public float Timer { get { return m_timer; } }
	public float WaitTimer { get { return m_waitTimer; } }
}


public class CombatStateEscapeArea : CombatStateBase
{
	private Vector3 m_groundZero;
	private float m_timer;
	private float m_waitTimer;
	
	public CombatStateEscapeArea ()
	{}
	
	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

		CombatStateEscapeParams param = args[0] as CombatStateEscapeParams;
		m_groundZero = param.GroundZero;
		m_timer = param.Timer;
		m_waitTimer = param.WaitTimer;

		m_logic.AllowEntityToWalkOnSpawningArea(false);
		m_logic.BurrowIfPossible(true);
		m_logic.IsRunning = true;

		Vector3 moveDir = m_logic.transform.position - m_groundZero;
		moveDir.y = 0;
		moveDir = moveDir.normalized;

		// An entity standing exactly on ground zero normalises to zero, so it flees forward
		// instead.
		if(moveDir == Vector3.zero)
		{
			moveDir = Vector3.forward;
		}

		// Distance is run time times current speed; for example 2 s at speed 3 puts the
		// destination 6 units away.
		Vector3 dest = m_logic.transform.position + (moveDir * m_timer * m_logic.GetCurrentSpeed());
		UnityEngine.NavMeshHit nmHit = new UnityEngine.NavMeshHit();
		// A hit means walkable mesh ends before the destination, so the entity stops at the hit
		// point.
		if(UnityEngine.NavMesh.Raycast(m_logic.transform.position, dest, out nmHit, m_logic.WalkableMask))
		{
			dest = nmHit.position;
		}

		if (!NavigationHelper.IsRadiusInPlayArea(dest, m_logic.NavMeshRadius))
		{
			// The nearest bounds point is set to the entity's height and pulled back toward it by
			// two NavMesh radii; a radius of 0.5 moves it 1 unit inward.
			dest = NavigationHelper.PlayArea.ClosestPointOnBounds(dest);
			dest.y = m_logic.transform.position.y;
			Vector3 delta = m_logic.transform.position - dest;
			dest = dest + (delta.normalized * m_logic.NavMeshRadius * 2);
		}

		m_logic.SetDestination(dest);
	}
	
	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		
		m_logic.StopNavigation();
	}
	
	public override void OnUpdate()
	{
		if(m_timer >= 0.0f)
		{
			m_timer -= App.Instance.GameTimer.GetDeltaTime();
			if(m_logic.HasPath)
			{
				m_logic.SteerTowardsDestination();
			}
			// Movement ends only if a wait follows; with no wait, the entity keeps steering until
			// the state pops.
			if (m_timer <= 0.0f && m_waitTimer > 0.0f)
			{
				m_logic.Controller.LookAt(m_groundZero);
				m_logic.StopNavigation();
				m_logic.Controller.PlayAnimation("Idle");
			}
		}
		else if (m_waitTimer >= 0.0f)
		{
			m_waitTimer -= App.Instance.GameTimer.GetDeltaTime();
		}
		else
		{
			// Both timers are spent, so the state removes itself.
			stateMachine.Pop();
		}
	}
	
	public override bool ComputeEvent(CombatEvent ev)
	{
		switch(ev.Type)
		{
			
		case CombatEventType.EnemyLost:
			m_logic.ChangeTarget(null, true);
			return true;
		}
		return false;
	}
}
