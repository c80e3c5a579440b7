using UnityEngine;

public class CombatStateFlee : CombatStateBase
{
	Vector3 m_dest;

	public CombatStateFlee ()
	{}

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

		CombatEvent eventContainingPoint = null;

		if(args != null && args[0] != null)
		{
			eventContainingPoint = args[0] as CombatEvent;

			// A zero position means no point was given, so the unit picks its own exit.
			if(eventContainingPoint.Pos != Vector3.zero)
			{
				m_dest = eventContainingPoint.Pos;
			}
			else
			{
				eventContainingPoint = null;
			}
		}

		if(eventContainingPoint == null)
		{
			if (m_logic.CanBurrowUnderground)
			{
				// go to random map edge point
				// go to random map edge
				float minX = FGRandom.GetRandomBool() ? NavigationHelper.PlayAreaBounds.min.x : NavigationHelper.PlayAreaBounds.max.x;
				float minZ = FGRandom.GetRandomBool() ? NavigationHelper.PlayAreaBounds.min.z : NavigationHelper.PlayAreaBounds.max.z;
				var targetPos = new Vector3(minX, m_logic.transform.position.y, minZ);

				// raycast to our destination so we don't try to walk into a wall.  Just go to the closest point in the correct direction.
				UnityEngine.NavMeshHit nmHit = new UnityEngine.NavMeshHit();
				if(UnityEngine.NavMesh.Raycast(m_logic.transform.position, targetPos, out nmHit, m_logic.WalkableMask))
				{
					m_dest = nmHit.position;
				}
				else
				{
					m_dest = targetPos;
				}
				
			}
			else
			{
				CombatController.GetInstance().FindClosestEscapePoint(m_logic.gameObject.transform.position, out m_dest);
			}
		}

		m_logic.IsRunning = true;
		if (m_logic.IsMobile)
		{
			m_logic.AllowEntityToWalkOnSpawningArea(true);
		}
		if (m_logic.IsPlayerControllable)
		{
			// Lowest priority lets this unit's movement push others aside.
			m_logic.MovementController.Priority = 0; // Just to be safe and push the enemy out of our way.
		}
		m_logic.DeploymentOffset = Vector3.zero;

		if(!m_logic.IsMobile)
		{
			// Immobile units leave the state at once.
			m_logic.Pop();
		}
		else
		{
			m_logic.SetDestination(m_dest);
			m_logic.BecomePassive();
			m_logic.PlaySFX(ESFXEvent.Flee);
		}
	}

	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);

		if (m_logic.TreeCharacter != null)
		{
			m_logic.TreeCharacter.FledFromCombat = true;
		}

		if(m_logic.IsMobile)
		{
			m_logic.AllowEntityToWalkOnSpawningArea(false);
		}
		m_logic.StopNavigation();

	}

	public override void OnUpdate()
	{		
		if(!m_logic.HasPath)
		{
			m_logic.SetDestination(m_dest);
		}

		// On arrival the unit is removed from combat and deleted; the state is not popped.
		if(m_logic.ArrivedAtDest(m_dest))
		{
			// State stays on stack.
			CombatController.GetInstance().DisableForCombat(m_logic);
			CombatController.GetInstance().RegisterForDelete(m_logic);
		}
		else if(m_logic.HasPath)
		{
			m_logic.SteerTowardsDestination();
		}
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		// Swallows every event so fleeing cannot be interrupted.
		return true;
	}
}
