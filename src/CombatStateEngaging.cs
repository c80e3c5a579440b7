using UnityEngine;

public class CombatStateEngagingParams : CombatStateParams
{
	private CombatEntity m_target;
	private bool m_forceNewTarget;
	private bool m_lockTarget;

	public CombatStateEngagingParams(CombatEntity target, bool forceNewTarget, bool lockTarget)
	{
		m_target = target;
		m_forceNewTarget = forceNewTarget;
		m_lockTarget = lockTarget;
	}

	public CombatEntity Target { get { return m_target; } }
	public bool ForceNewTarget { get { return m_forceNewTarget; } }
	public bool LockTarget{get{ return m_lockTarget;} }
}

public class CombatStateEngaging : CombatStateBase
{
	const float cWalkTime = 1.0f;
	/// <summary>
	/// Speed below 40% of MaxSpeed counts as no progress, e.g. 1.2 against a max of 4.0 is 0.3 and
	/// counts as stuck.
	/// </summary>
	private const float cMovementRatioToConsiderStuck = 0.4f; // How fast should you be moving (in percentage) to consider you are moving
	private const float cMovementTimeToConsiderStuck = 0.5f; // How long before you are considered stuck not moving enough.
	private const float cMovementDistToCheck = 10.0f; // The distance around you that you will check for entities to interact with.
	private const float cMovementDistNewEnemy = 100.0f; // The distance around you where you will check for new enemies to attack since you are stuck.

	float m_repathDelay;
	float m_timeWithoutProgress;

	public CombatStateEngaging ()
	{}

	/// <summary>
	/// Shared static hit buffer, reused by every instance for the straight-line NavMesh test in
	/// TryGetInRangeOf.
	/// </summary>
	static UnityEngine.NavMeshHit nmh = new UnityEngine.NavMeshHit();

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

		m_logic.IsRunning = true;
		m_timeWithoutProgress = 0.0f;

		// Start attacking the given target.
		if(args != null && args.Length > 0)
		{
			CombatStateEngagingParams param = args[0] as CombatStateEngagingParams;

			if(!m_logic.IsPlayerControllable)
			{
				CreateAwarenessEffect("CombatAlertedMark_2");
			}

			m_logic.ChangeTarget(param.Target, param.ForceNewTarget, param.LockTarget);
		}

		// Fall back to Idle state when lack of enemee to attack.
		if(m_logic.CurrentTarget == null)
		{
			m_logic.PushOnDefaultOrSwapState(CombatState.Idle);
		}
		else
		{
			m_logic.PlaySFX(ESFXEvent.Charge);
			m_logic.StopNavigation();
			m_repathDelay = 0.0f;
		}
	}

	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);

		m_logic.StopNavigation();
	}

	public override void OnResume(OBROFENState nextState)
	{
		m_timeWithoutProgress = 0.0f;
		if(m_logic.CurrentTarget == null)
		{
			// Our target became null while we were paused, should handle it.
			m_logic.OnTargetLost(true);
		}
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		switch (ev.Type)
		{
		case CombatEventType.AttackOrderReceived:
		{
			CombatEventAttackOrder attackEvent = ev as CombatEventAttackOrder;

			if (attackEvent.ShowAwarenessVFX && !m_logic.IsPlayerControllable)
			{
				CreateAwarenessEffect("CombatAlertedMark_2");
			}

			if (attackEvent.Target != m_logic.CurrentTarget)
			{
				m_repathDelay = 0.0f;
				m_logic.ChangeTarget(attackEvent.Target, true, attackEvent.LockTarget);
			}
			else if(attackEvent.LockTarget)
			{
				m_logic.TargetLocked = true;
			}
			return true;
		}
		case CombatEventType.ComradeHurt:
			// Random chance only; switches to a hurt comrade's attacker when the current target is
			// not aggressive and this unit is below half health. Reads CurrentTarget without a
			// null check.
			if (FGRandom.GetRandomBool() && !m_logic.CurrentTarget.IsAggressive && m_logic.CurrentTarget != ev.Entity && m_logic.GetHealthNormalised() < 0.5f)
			{
				m_logic.ChangeTarget(ev.Entity, true);
				return true;
			}
			break;
		case CombatEventType.ReceivedDamage:
		{
			if(m_logic.ShouldFleeDamage)
			{
				FleeFromPoint(ev.Entity.transform.position, true);
				return true;
			}
			else if(ev.Entity.CanBeEngaged && m_logic.DoesNewDamagerGetsAgro(ev.Entity)) 
			{
				m_logic.ChangeTarget(ev.Entity, true);
				m_repathDelay = 0.0f;
				return true;
			}
		}
			break;

		case CombatEventType.HideOrderReceived:
		{
			m_logic.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(ev.Entity));
			return true;
		}
		
		case CombatEventType.UseOrderReceived:
		{
			m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
			return true;
		}
		case CombatEventType.EnemyLost:
			if(m_logic.EntityType == CombatEntityType.Tower)
			{
				m_logic.Pop();
				return true;
			}
			break;
		case CombatEventType.TargetLost:
			// After losing the target, falls back to Idle if no replacement was found.
			m_logic.OnTargetLost(((ev as CombatEventTargetLost)).SearchForNewTarget);
			if(m_logic.CurrentTarget == null)
			{
				m_logic.PushOnDefaultOrSwapState(CombatState.Idle);
			}
			m_repathDelay = 0.0f;
			return true;
		
		case CombatEventType.BombSpotted:
		{
			CombatEventBombSpotted combatEventBombSpotted = ev as CombatEventBombSpotted;
			m_logic.Push(CombatState.EscapeArea, combatEventBombSpotted.Params);
			return true;
		}
		
		case CombatEventType.EnemySpotted:
		{
			CombatEventEnemySpotted combatEventEnemySpotted = ev as CombatEventEnemySpotted;
			// Only a spotted enemy nearer than the current target makes this unit drop its target
			// and go to Aware.
			if(m_logic.GetDistanceExcludingRadiuses(combatEventEnemySpotted.SpottedEnemy) < m_logic.GetDistanceExcludingRadiuses(m_logic.CurrentTarget))
			{
				m_logic.ChangeTarget(null, true);
				m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, combatEventEnemySpotted.SpottedEnemy));
				return true;
			}
		}
			break;
		case CombatEventType.EnemyAcquired:
		case CombatEventType.EnterAggressiveRange:
			{
				float engagedDist = m_logic.GetDistanceExcludingRadiuses(m_logic.CurrentTarget);
				float newDist = m_logic.GetDistanceExcludingRadiuses(ev.Entity);
				if(newDist < engagedDist && m_logic.CurrentTarget != ev.Entity)
				{
					m_logic.ChangeTarget(ev.Entity, true);
					return true;
				}
			}
			break;
		}
		return false;
	}
	private bool IsInRange(float reqDist)
	{
		// Ranged units beyond melee range count as in range only when every combat-ready group
		// member, at its deployment slot relative to this unit, would be within range; one member
		// out of range fails the whole group.
		if(m_logic.PrimaryWeapon.IsRanged && reqDist > App.Instance.GameDB.Combat.Rules.MeleeAttackRangeForRangedUnits)
		{
			Vector3 parentOffset = m_logic.transform.position - m_logic.DeploymentOffset;
			System.Collections.Generic.List<CombatEntity> members = m_logic.CombatGroup.GetMembers();
			for(int i = 0; i < members.Count; ++i)
			{
				CombatEntity member = members[i];
				if(CombatEntity.IsEnableForCombat(member))
				{
					Vector3 pos = parentOffset + member.DeploymentOffset;
					float dist = CombatEntity.GetSqrDistanceBetween(pos, m_logic.CurrentTarget.transform.position);
					// Compared squared to avoid a square root; the required distance is widened by
					// both NavMesh radii.
					float reqDistAndRadius = reqDist + m_logic.NavMeshRadius + m_logic.CurrentTarget.NavMeshRadius;
					if(dist > reqDistAndRadius * reqDistAndRadius)
					{
						return false;
					}
				}
			}
			return true;
		}
		else
		{
			return m_logic.IsWithinRangeExcludingRadiuses(m_logic.CurrentTarget, reqDist);
		}
	}

	public override void OnUpdate()
	{		
		if(!CombatEntity.IsEnableForCombat(m_logic.CurrentTarget))
		{
			m_logic.OnTargetLost(true);
			return;
		}

		float attackRange = m_logic.GetAttackRange(m_logic.CurrentTarget);
		// Twice the attack range; a melee unit this close and head-on with its target walks
		// straight into it.
		float targetAttackRange = attackRange * 2;

		float myAttackRangeMod = 1.0f;
		CombatEntity target = m_logic.CurrentTarget;
		if(target != null && target.MovementController != null && m_logic.MovementController != null)
		{
			// Only when the target moves; if both move the same way (dot >= 0), required range
			// shrinks to 60% so the unit closes further before switching to attack.
			if(target.MovementController.Velocity.sqrMagnitude > float.Epsilon) // Prevent NaN error on normalizing vector3 zero
			{
				Vector3 targetVelocityNormal = target.MovementController.Velocity.normalized;
				Vector3 myVelocityNormal = m_logic.MovementController.Velocity.normalized;
				float dotResult = Vector3.Dot(myVelocityNormal, targetVelocityNormal);
				if(dotResult >= 0)
				{
					myAttackRangeMod = 0.6f;
				}
			}
		}

		if(m_logic.CanAttackTarget(m_logic.CurrentTarget) && IsInRange(attackRange * myAttackRangeMod))
		{
			m_logic.PushOnDefaultOrSwapState(CombatState.Attacking);
		}
		else if(m_logic.IsMobile && !m_logic.MovementController.IsCalculating)
		{
			// Try to keep our velocity up
			// Every cWalkTime seconds check if we need to see if we cannot reach the target because of an obstacle or if our target has gone stale.

			m_repathDelay -= m_logic.CurrentTarget.HasPath ? App.Instance.GameTimer.GetDeltaTime() : 0.0f;
			if(!m_logic.HasPath || m_repathDelay <= 0.0f)
			{
				bool isHeadOnWithTarget = IsHeadOnWith(m_logic.CurrentTarget);

				m_logic.StopNavigation();
				if(!m_logic.PrimaryWeapon.IsRanged && m_logic.IsWithinRangeExcludingRadiuses(m_logic.CurrentTarget, targetAttackRange) && isHeadOnWithTarget)
				{
					// Move and come into contact with target
					m_logic.SetDestinationNoOffset(m_logic.CurrentTarget.transform.position);
				}
				else
				{
					// attempt to use a power if close enough
					m_logic.ChooseAndActivateRandomReadyPower(true);
					if(m_logic.ActivePower != null && m_logic.ActivePower.IsActivable)
					{
						m_logic.Push(CombatState.UseSpecial);
						return;
					}

					// with a ranged weapon and a clear LOS, move straight towards the target
					// just far enough to get it in range.
					if(m_logic.PrimaryWeapon.IsRanged)
					{
						TryGetInRange(m_logic.CurrentTarget);
					}

					// Order matters: a straight in-range move, then an intercept course, then the
					// target's position itself; each step runs only if the previous one set no
					// path.
					if(!m_logic.HasPath)
					{
						// The TryGetInRange would have hijacked the destination if we were going to get into range.
						// Otherwise our weapon is melee or we can already see the target and have no other choice but to get closer
						SetInterceptCourseTo(m_logic.CurrentTarget);
					}

					if(!m_logic.HasPath)
					{
						// just head there
						m_logic.SetDestination(m_logic.CurrentTarget.transform.position - m_logic.DeploymentOffset / 2.0f);
					}
				}
				m_repathDelay = cWalkTime;
			}
			else
			{
				if(m_logic.ActivePower == null)
				{
					m_logic.ChooseAndActivateRandomReadyPower(true);
				}

				// Check to see if we can activate our special power when the enemy hasn't gotten in range yet.
				// If so switch targets and go for it.  Should be done once we start moving again
				if(m_logic.ActivePower != null && m_logic.ActivePower.Data.rangeActivation > 0.0f && !m_logic.ActivePower.IsActive && m_logic.ActivePower.IsReady)
				{
					CombatEntity enemyToPushOn = CombatController.GetInstance().FindRandomEnemy(m_logic, m_logic.ActivePower.Data.minRangeActivation, m_logic.ActivePower.Data.rangeActivation);
					if(enemyToPushOn != null)
					{
						m_logic.ChangeTarget(enemyToPushOn, true);
						m_logic.Push(CombatState.UseSpecial);
						return;
					}
				}
			}


			// See if we are making progress towards our destination.
			// Determine if we have speed by comparing our speed to our "max speed" from movement.
			float movementPercent = m_logic.MovementController.Velocity.magnitude / m_logic.MovementController.MaxSpeed;
			if(movementPercent < cMovementRatioToConsiderStuck)
			{
				m_timeWithoutProgress += App.Instance.GameTimer.GetDeltaTime();
				// After 0.5s without enough speed the counter resets, then the unit tries a nearby
				// enemy, a blocking friendly ranger, or a farther enemy, and if none, flees when
				// it should flee damage.
				if(m_timeWithoutProgress > cMovementTimeToConsiderStuck)
				{
					m_timeWithoutProgress = 0.0f;

					// Attempt to engage an enemy or a defender if one is around us.
					// Attempt to open a breach by attacking a structure.
					CombatEntity stealEntity = GetClosestStaticEntity(cMovementDistToCheck, false);
					if(stealEntity != null)
					{
						if(stealEntity.Alliance != m_logic.Alliance)
						{
							m_logic.ChangeTarget(stealEntity, true);
							m_repathDelay = 0.0f;
						}
						else
						{
							bool askedFriendToMove = false;

							// Ask for friendly rangers to push on its attack position because they are blocking with their position
							if(stealEntity.IsRangeAttacking && stealEntity.IsHuman)
							{
								askedFriendToMove = AskFriendToPushUp(stealEntity);
							}

							if(!askedFriendToMove)
							{
								CombatEntity newMovementEntity = GetClosestStaticEntity(cMovementDistNewEnemy, true);
								if(newMovementEntity != null)
								{
									m_logic.ChangeTarget(newMovementEntity, true);
									m_repathDelay = 0.0f;
								}
							}
						}
				    }
					else if(m_logic.ShouldFleeDamage)
					{
						FleeFromPoint(m_logic.CurrentTarget.transform.position, true);
						m_logic.ProcessEvent(new CombatEvent(CombatEventType.EnemyLost, m_logic.CurrentTarget));
					}
				}
			}
			else
			{
				m_timeWithoutProgress = 0.0f;
			}

			if(m_logic.HasPath)
			{
				m_logic.SteerTowardsDestination();
			}
		}
	}

	private bool TryGetInRangeOf(Vector3 pos)
	{
		float attackRange = m_logic.GetAttackRange(null);

		float distToTarget = m_logic.GetDistanceExcludingMyRadius(pos);
		float distToGetInRange = distToTarget - attackRange;
		if (distToGetInRange <= 0)
		{
			// already in range
			return false;
		}
		// Moves at least one NavMesh radius, so a tiny remaining gap still yields a real
		// destination.
		distToGetInRange = Mathf.Max(m_logic.NavMeshRadius, distToGetInRange);
		
		Vector3 offset = pos - m_logic.transform.position;
		offset.y = 0;
		Vector3 dest = m_logic.transform.position + offset.normalized * distToGetInRange;
		// Only a walk with no NavMesh obstruction is taken; otherwise returns false and the caller
		// picks another route.
		if (!UnityEngine.NavMesh.Raycast(m_logic.transform.position, dest, out nmh, m_logic.WalkableMask))
		{
			m_logic.SetDestinationNoOffset(dest);
			return true;
		}
		return false;
	}

	private void TryGetInRange(CombatEntity target)
	{
		if (!m_logic.HasClearLOS(target))
		{
			// this will get us close to the target
			return;
		}

		Vector3 deploymentPosition = target.transform.position + m_logic.DeploymentOffset;

		// Tries the unit's own deployment slot around the target first, then the target's centre.
		if (!TryGetInRangeOf(deploymentPosition))
		{
			TryGetInRangeOf(target.transform.position);
		}
	}

	private void SetInterceptCourseTo(CombatEntity target)
	{
		if(!target.IsAlive)
			return;

		float distToTarget = m_logic.GetDistanceExcludingRadiuses(target);
		// Aims at where the target will be after half the estimated travel time; e.g. 10 units
		// away at speed 5 gives 1s ahead of target velocity.
		float timeToGetThere = distToTarget / m_logic.GetCurrentSpeed() / 2.0f;
		Vector3 interceptPos = target.transform.position + (target.Velocity * timeToGetThere);
		if (NavigationHelper.IsPointInPlayArea(interceptPos))
		{
			// Intercept points off the play area or not sampled onto the NavMesh within 50 units
			// are dropped, leaving no path.
			if(NavigationHelper.SamplePoint(interceptPos, out interceptPos, 50.0f, m_logic.WalkableMask) &&
				NavigationHelper.IsRadiusInPlayArea(interceptPos, m_logic.NavMeshRadius))
			{
				m_logic.SetDestination(interceptPos - m_logic.DeploymentOffset / 2.0f);
			}
		}
	}

	private bool IsHeadOnWith(CombatEntity target)
	{
		OscarDirection myDir = m_controller.GetDirection();
		BaseCharacterController theirController = target.GetComponent<BaseCharacterController>();
		OscarDirection theirDir = theirController.GetDirection();

		// Head-on when their facing is the opposite of ours or one step either side, using eight
		// directions; e.g. ours 2 matches theirs 5, 6 or 7.
		OscarDirection theirDirIfOpposite = (OscarDirection)(((int)myDir + 4) % 8);
		if (theirDirIfOpposite == theirDir)
			return true;

		theirDirIfOpposite = (OscarDirection)(((int)myDir + 1 + 4) % 8);
		if (theirDirIfOpposite == theirDir)
			return true;
		
		theirDirIfOpposite = (OscarDirection)(((int)myDir - 1 + 4) % 8);
		if (theirDirIfOpposite == theirDir)
			return true;

		return false;
	}
}
