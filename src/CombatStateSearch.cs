/*
 * Makes an alerted entity look around. Depending on its CombatStateSearchParams, it walks toward a
 * point near a given enemy, walks to a given position, or stays put. Once it has no path, it turns
 * through a queue of facing directions, pausing on each, and then pops itself. OnEnter picks the
 * spot and fills the queue, OnUpdate steers and then consumes the queue from its end, and
 * ComputeEvent hands over to Aware, Engaging, EscapeArea or fleeing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatStateSearch : CombatStateBase
{
	protected float m_totalSearchTime;

	/// <summary>
	/// Seconds spent facing each direction. Only on-site searches overwrite it and OnEnter never
	/// resets it, so that value carries into later entries.
	/// </summary>
	public float m_searchInEachDirectionTime = 1f;

	protected List<OscarDirection> m_searchDirectionsLeftToLook = new List<OscarDirection>();

	protected Vector3 m_initialSearchAlertPos = new Vector3(0f, 0f, 0f);

	private CombatEntity m_enemy;

	private bool m_goToPos = true;

	private int m_numRoundsBeforeStoppingSearch = 1;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);
		this.m_enemy = null;
		this.m_logic.IsRunning = false;
		this.m_goToPos = true;
		this.m_numRoundsBeforeStoppingSearch = 1;
		this.m_totalSearchTime = 1f;
		this.m_initialSearchAlertPos = Vector3.zero;
		CombatStateSearchParams combatStateSearchParams = args[0] as CombatStateSearchParams;
		if (combatStateSearchParams != null)
		{
			this.m_enemy = combatStateSearchParams.Target;
		}
		// This is Unity's object test, which is false for null or destroyed entities.
		if (this.m_enemy)
		{
			Vector3 a = this.m_enemy.transform.position - this.m_logic.transform.position;
			a.Normalize();
			// The point lies along the horizontal direction to the enemy, StopDistance plus
			// MoveDistance from this entity. Example: with the enemy 10 units away along x and
			// values 2 and 3, the point is 5 units toward it. y is dropped after normalising, so a
			// height gap shortens the offset.
			a = new Vector3(a.x * (App.Instance.GameDB.Combat.Rules.StopDistanceFromTargetPosition + App.Instance.GameDB.Combat.Rules.MoveDistanceTowardsTargetWhenSearching), 0f, a.z * (App.Instance.GameDB.Combat.Rules.StopDistanceFromTargetPosition + App.Instance.GameDB.Combat.Rules.MoveDistanceTowardsTargetWhenSearching));
			this.m_initialSearchAlertPos = this.m_logic.transform.position + a;
			Vector3 searchPosition;
			if (this.m_logic.IsMobile && CombatController.GetInstance().FindValidPositionForEntity(this.m_initialSearchAlertPos, this.m_logic, out searchPosition))
			{
				this.m_initialSearchAlertPos = searchPosition;
			}
			else
			{
				// If the entity can't move or no valid spot is found, it searches where it stands.
				this.m_goToPos = false;
				this.m_initialSearchAlertPos = this.m_logic.transform.position;
			}
			this.m_totalSearchTime = this.m_searchInEachDirectionTime;
		}
		else if (combatStateSearchParams.SearchOnSite)
		{
			this.m_goToPos = false;
			this.m_numRoundsBeforeStoppingSearch = combatStateSearchParams.NumSearchRounds;
			this.m_searchInEachDirectionTime = combatStateSearchParams.SearchTime;
			this.m_totalSearchTime = this.m_searchInEachDirectionTime;
		}
		else
		{
			this.m_initialSearchAlertPos = combatStateSearchParams.SearchPosition;
		}
		this.m_logic.StopNavigation();
		if (this.m_goToPos && this.m_logic.IsMobile)
		{
			this.m_logic.SetDestination(this.m_initialSearchAlertPos);
			this.ResetSearchDirectionLeftToLook();
			if (((CombatStateBase)previousState).State != CombatState.Aware)
			{
				this.CreateAwarenessEffect("CombatAlertedMark_0");
			}
		}
		else
		{
			this.m_controller.LookAt(this.m_initialSearchAlertPos);
			OscarDirection direction = this.m_controller.GetDirection();
			this.m_controller.PlayAnimation("Search");
			this.m_searchDirectionsLeftToLook.Clear();
			// Queues the directions 2, 4 and 6 steps round the eight-value cycle from the current
			// facing, each put at a random end. Facing 1 yields 3, 5 and 7 in a shuffled order.
			for (int i = 1; i < 4; i++)
			{
				int num = ((int)direction + i * 2) % 8;
				if (FGRandom.GetRandomBool())
				{
					this.m_searchDirectionsLeftToLook.Insert(0, (OscarDirection)num);
				}
				else
				{
					this.m_searchDirectionsLeftToLook.Add((OscarDirection)num);
				}
			}
		}
	}

	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		this.m_logic.StopNavigation();
		this.m_enemy = null;
	}

	public override void OnClear()
	{
		base.OnClear();
		this.m_enemy = null;
	}

	private void ResetSearchDirectionLeftToLook()
	{
		this.m_searchDirectionsLeftToLook.Clear();
		// Refills the queue with direction values 0 to 3, each inserted at the front or back at
		// random so the sweep order varies.
		for (int i = 0; i < 4; i++)
		{
			int num = i;
			if (FGRandom.GetRandomBool())
			{
				this.m_searchDirectionsLeftToLook.Insert(0, (OscarDirection)num);
			}
			else
			{
				this.m_searchDirectionsLeftToLook.Add((OscarDirection)num);
			}
		}
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		switch (ev.Type)
		{
		case CombatEventType.EnemySpotted:
		{
			CombatEventEnemySpotted combatEventEnemySpotted = ev as CombatEventEnemySpotted;
			if (this.m_enemy == null)
			{
				// Only a search without a known enemy reacts to sightings; when m_enemy is set,
				// the event is not consumed.
				this.m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, combatEventEnemySpotted.SpottedEnemy));
				return true;
			}
			break;
		}
		case CombatEventType.EnemyAcquired:
			this.m_logic.EngageIfPossible(ev.Entity, false);
			return true;
		case CombatEventType.ReceivedDamage:
			if (this.m_logic.ShouldFleeDamage)
			{
				this.FleeFromPoint(ev.Entity.transform.position, true);
			}
			else
			{
				this.m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
			}
			return true;
		case CombatEventType.BombSpotted:
		{
			CombatEventBombSpotted combatEventBombSpotted = ev as CombatEventBombSpotted;
			this.m_logic.Push(CombatState.EscapeArea, combatEventBombSpotted.Params);
			return true;
		}
		case CombatEventType.AttackOrderReceived:
		{
			CombatEventAttackOrder combatEventAttackOrder = ev as CombatEventAttackOrder;
			// The search is popped before Engaging comes in, so it does not resume underneath.
			this.m_logic.Pop();
			this.m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(combatEventAttackOrder.Target, true, combatEventAttackOrder.LockTarget));
			return true;
		}
		}
		return false;
	}

	public override void OnUpdate()
	{
		if (this.m_logic.HasPath)
		{
			// While a path exists the look timer is frozen. Arrival stops navigation, so the
			// following frames start the sweep.
			this.m_logic.SteerTowardsDestination();
			if (this.m_logic.ArrivedAtDest(this.m_initialSearchAlertPos))
			{
				this.m_logic.StopNavigation();
			}
		}
		else
		{
			this.m_totalSearchTime -= App.Instance.GameTimer.GetDeltaTime();
			if (this.m_totalSearchTime <= 0f)
			{
				// Example: with 3 rounds, the count goes 3 to 2 and 2 to 1 with refills, then 1 to
				// 0 pops, giving three sweeps in all. A count of 1, 0 or -1 pops after the first
				// sweep.
				if (this.m_searchDirectionsLeftToLook.Count == 0)
				{
					if (this.m_numRoundsBeforeStoppingSearch != -1)
					{
						this.m_numRoundsBeforeStoppingSearch--;
					}
					if (this.m_numRoundsBeforeStoppingSearch <= 0)
					{
						this.stateMachine.Pop();
					}
					else
					{
						this.ResetSearchDirectionLeftToLook();
					}
				}
				else
				{
					OscarDirection direction = this.m_searchDirectionsLeftToLook[this.m_searchDirectionsLeftToLook.Count - 1];
					this.m_controller.OverrideDirection(direction);
					this.m_controller.PlayAnimation("Search");
					this.m_searchDirectionsLeftToLook.RemoveAt(this.m_searchDirectionsLeftToLook.Count - 1);
					this.m_totalSearchTime = this.m_searchInEachDirectionTime;
				}
			}
		}
	}
}
