/*
 * Sends an entity to an object entity taken from the CombatEvent in args[0]. If it will use the
 * object, it claims it, plays Operating on both, and reports each frame's time to the mission
 * while operating. Player-controllable non-heroes only walk over, look away and play Search, and
 * only they answer combat events by engaging. OnUpdate moves through None, Going and Using, and
 * OnResume restarts at None so an interrupted use re-paths to the object.
 */
using System;
using UnityEngine;

public class CombatStateUseObject : CombatStateBase
{
	private CombatEntity m_useObject;

	private CombatStateUseObject.UseState m_useState;

	private Vector3 m_useDest;

	private bool m_willUse = true;

	/// <summary>
	/// Movement priority saved on entry; operating sets it to 0 and OnExit puts it back.
	/// </summary>
	private int m_originalPriority;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		CombatEvent combatEvent = args[0] as CombatEvent;
		this.m_useObject = combatEvent.Entity;
		this.m_logic.IsRunning = true;
		this.m_useState = CombatStateUseObject.UseState.None;
		if (this.m_logic.IsPlayerControllable && !this.m_logic.IsHero)
		{
			this.m_willUse = false;
		}
		this.m_originalPriority = this.m_logic.MovementController.Priority;
	}

	public override void OnExit(OBROFENState nextState)
	{
		if (this.m_willUse && this.m_useState == CombatStateUseObject.UseState.Using && this.m_useObject != null)
		{
			this.m_useObject.Controller.PlayAnimation("Idle");
		}
		// The claim is released only if this entity still holds it, so another user's claim is
		// left alone.
		if (this.m_useObject != null && this.m_useObject.User == this.m_logic)
		{
			this.m_useObject.User = null;
		}
		this.m_logic.MovementController.Priority = this.m_originalPriority;
		this.m_logic.StopNavigation();
	}

	public override void OnClear()
	{
		base.OnClear();
		if (this.m_useObject != null && this.m_useObject.User == this.m_logic)
		{
			this.m_useObject.User = null;
		}
		this.m_useObject = null;
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		switch (ev.Type)
		{
		case CombatEventType.AttackOrderReceived:
		{
			CombatEventAttackOrder combatEventAttackOrder = ev as CombatEventAttackOrder;
			this.m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(combatEventAttackOrder.Target, true, combatEventAttackOrder.LockTarget));
			return true;
		}
		case CombatEventType.UseOrderReceived:
			// An order for the object already being used is not consumed.
			if (ev.Entity != this.m_useObject)
			{
				this.m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
				return true;
			}
			break;
		case CombatEventType.EnemyAcquired:
			if (!this.m_willUse)
			{
				this.m_logic.PushEngageIfPossible(ev.Entity);
				return true;
			}
			break;
		case CombatEventType.ReceivedDamage:
			if (!this.m_willUse)
			{
				this.m_logic.PushEngageIfPossible(ev.Entity);
				return true;
			}
			break;
		case CombatEventType.ComradeHurt:
			if (!this.m_willUse)
			{
				this.m_logic.PushEngageIfPossible(ev.Entity);
				return true;
			}
			break;
		}
		return false;
	}

	public override void OnResume(OBROFENState previousState)
	{
		base.OnResume(previousState);
		this.m_useState = CombatStateUseObject.UseState.None;
	}

	public override void OnUpdate()
	{
		if (this.m_useState == CombatStateUseObject.UseState.None)
		{
			this.m_logic.SetDestination(this.m_useObject.transform.position);
			this.m_useState = CombatStateUseObject.UseState.Going;
		}
		else if (this.m_useState == CombatStateUseObject.UseState.Going)
		{
			// A user from another group makes this entity give up; users from its own group do
			// not.
			if (this.m_useObject.User != null && this.m_useObject.User.CombatGroup != this.m_logic.CombatGroup)
			{
				this.m_logic.Pop();
				return;
			}
			// Arrival is measured against the movement controller's final target rather than the
			// object's position.
			if (this.m_logic.ArrivedAtDestNoOffset(this.m_logic.MovementController.FinalTarget))
			{
				this.m_logic.StopNavigation();
				if (this.m_willUse)
				{
					this.m_useObject.User = this.m_logic;
					this.m_logic.Controller.LookAt(this.m_useObject.transform.position);
					this.m_logic.Controller.PlayAnimation("Operating");
					this.m_useObject.Controller.PlayAnimation("Operating");
					this.m_logic.MovementController.Priority = 0;
				}
				else
				{
					this.m_logic.Controller.LookAway(this.m_useObject.transform.position);
					this.m_logic.Controller.PlayAnimation("Search");
				}
				this.m_useState = CombatStateUseObject.UseState.Using;
			}
			else if (this.m_logic.HasPath)
			{
				this.m_logic.SteerTowardsDestination();
			}
		}
		else if (this.m_willUse)
		{
			// Called every frame while Using, passing the frame time, so the mission is fed the
			// operating time frame by frame.
			CombatController.GetInstance().CurrentMission.OnEntityUsed(this.m_useObject, App.Instance.GameTimer.GetDeltaTime());
		}
	}

	private enum UseState
	{
		None,
		Going,
		Using
	}
}
