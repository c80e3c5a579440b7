/*
 * Drives an entity that already has a target: each update checks that the target is still valid
 * and in reach, then either explodes, fires a special power, or starts a basic attack once the
 * previous attack animation has ended and the attack timer has run down. Damage can start a
 * delayed flee: the first hit records a position and a countdown, and OnUpdate launches the escape
 * when it expires. ComputeEvent retargets on orders, damage or hurt comrades and pushes other
 * states for hiding, using objects and bombs. OnEnter unburrows the entity and OnExit burrows it
 * again, while OnResume repeats the unburrow and the target check.
 */
using UnityEngine;

public class CombatStateAttacking : CombatStateBase {
	/// <summary>
	/// These names are compared with CurrentWeaponAnimationString; UsedMeleeAttack and the attack
	/// SFX choice test against cMeleeAttackStr.
	/// </summary>
	public static string cMeleeAttackStr	= "MeleeAttack";
	public static string cBowAttackStr		= "BowAttack";
	public static string cSwordAttackStr	= "SwordAttack";
	public static string cGrenadeAttackStr	= "GrenadeAttack";
	public static string cGuardianAttackStr	= "GuardianAttack";
	public static string cRogueAttackStr	= "RogueAttack";
	public static string cBasicAttackStr	= "Attack";
	
	/// <summary>
	/// Extra distance past the attack range before the target is given up; with an attack range of
	/// 50 the entity keeps attacking up to a distance of 70.
	/// </summary>
	private const float		cRangeHysterisis	= 20.0f;
	
	/// <summary>
	/// Set by the first damage taken while ShouldFleeDamage holds; further hits go to the retarget
	/// branch until OnUpdate launches the flee or OnResume clears it.
	/// </summary>
	private bool			m_receivedDamage;
	private float			m_fleeTimer;
	private Vector3			m_fleePos;
	
	public bool				UsedMeleeAttack		{ get { return m_logic.CurrentWeaponAnimationString == cMeleeAttackStr; } }

	public CombatStateAttacking() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		
		m_logic.EnableObstruction(true);
		m_logic.BurrowIfPossible(false);
		m_receivedDamage	= false;
		m_fleeTimer			= 0.0f;
		
		m_controller.StopAnimation();

		m_controller.PlayAnimation("Idle");
	}

	override public void OnExit(OBROFENState nextState) {
		base.OnExit(nextState);
		
		m_logic.BurrowIfPossible(true);
		
		m_controller.StopAnimation();
		
		m_logic.StopNavigation();
	}

	override public bool ComputeEvent(CombatEvent ev) {
		switch (ev.Type) {
			case CombatEventType.AttackOrderReceived:		{
																CombatEventAttackOrder	eventAttack	= ev as CombatEventAttackOrder;
																// The alert mark is shown only for entities the
																// player does not control.
																if (eventAttack.ShowAwarenessVFX && !m_logic.IsPlayerControllable)
																{
																	CreateAwarenessEffect("CombatAlertedMark_2");
																}
																
																// Ordering the current target again can only turn
																// the lock on, never off.
																if (eventAttack.Target != m_logic.CurrentTarget)
																{
																	m_logic.ChangeTarget(eventAttack.Target, true, eventAttack.LockTarget);
																}
																else
																{
																	if (eventAttack.LockTarget)
																	{
																		m_logic.TargetLocked	= true;
																	}
																}
															}
															return true;
			case CombatEventType.TargetLost:				m_logic.OnTargetLost((ev as CombatEventTargetLost).SearchForNewTarget);
														return true;
			// Returning true here consumes the event, so the first hit triggers no retarget.
			case CombatEventType.ReceivedDamage:			if (m_logic.ShouldFleeDamage && !m_receivedDamage)
															{
																m_receivedDamage	= true;
																// OnUpdate subtracts game delta time from this
																// countdown and flees from m_fleePos when it reaches
																// zero.
																m_fleeTimer			= MonoSingleton<App>.Instance.GameDB.Combat.Rules.TimeToBurrow;
																m_fleePos			= ev.Entity.transform.position;
																return true;
															}
															else
															{
																// Damage that neither starts a flee nor wins aggro
																// falls to break and returns false.
																if (ev.Entity.CanBeEngaged && m_logic.DoesNewDamagerGetsAgro(ev.Entity))
																{
																	m_logic.ChangeTarget(ev.Entity, true);
																	return true;
																}
															}
															break;
			case CombatEventType.ComradeHurt:				{
																if (!m_logic.CurrentTarget.IsAggressive)
																{
																	m_logic.ChangeTarget(ev.Entity, true);
																	return true;
																}
															}
															break;
			case CombatEventType.HideOrderReceived:			m_logic.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(ev.Entity));
															return true;
			case CombatEventType.UseOrderReceived:			m_logic.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, ev.Entity));
															return true;
			// Only towers handle a lost enemy: they clear the target and pop out of attacking if
			// ChangeTarget leaves none.
			case CombatEventType.EnemyLost:					if (m_logic.EntityType == CombatEntityType.Tower)
															{
																m_logic.ChangeTarget(null, false);
																if (m_logic.CurrentTarget == null)
																{
																	m_logic.Pop();
																}
															}
															else
															{
																return false;
															}
															return true;
			// A bomb is ignored only while the current swing is the melee animation and the
			// primary weapon is not a melee weapon.
			case CombatEventType.BombSpotted:				if (!UsedMeleeAttack || m_logic.PrimaryWeapon.IsMeleeWeapon)
															{
																CombatEventBombSpotted	eventBombSpotted	= ev as CombatEventBombSpotted;
																m_logic.Push(CombatState.EscapeArea, eventBombSpotted.Params);
																return true;
															}
															break;
		}
		return false;
	}

	override public void OnResume(OBROFENState nextState) {
		m_receivedDamage	= false;
		m_logic.BurrowIfPossible(false);
		
		// Target lost while paused
		if (m_logic.CurrentTarget == null || !m_logic.CurrentTarget.CanBeEngaged)
		{
			m_logic.OnTargetLost(true);
		}
	}

	override public void OnUpdate(){
		// Checked first because every later step reads CurrentTarget's position or distance.
		if (!CombatEntity.IsEnableForCombat(m_logic.CurrentTarget))
		{
			m_logic.OnTargetLost(true);
			return;
		}
		
		if (m_receivedDamage)
		{
			m_fleeTimer	-= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			if (m_fleeTimer <= 0.0f)
			{
				m_receivedDamage	= false;
				// The flee replaces attacking for this frame; passing true adds a random pause
				// drawn by FleeFromPoint.
				FleeFromPoint(m_fleePos, true);
				return;
			}
		}
	
		float	distance	= m_logic.GetDistanceExcludingRadiuses(m_logic.CurrentTarget);
		float	attackRange	= m_logic.GetAttackRange(m_logic.CurrentTarget);
		
		// Immobile entities raise EnemyLost on themselves, while mobile ones go back to Engaging
		// to close the distance.
		if (distance > attackRange + cRangeHysterisis || !m_logic.CanAttackTarget(m_logic.CurrentTarget))
		{
			if (!m_logic.IsMobile)
			{
				m_logic.ProcessEvent(new CombatEvent(CombatEventType.EnemyLost, m_logic.CurrentTarget));
			}
			else
			{
				m_logic.PushOnDefaultOrSwapState(CombatState.Engaging);
			}
			return;
		}
		
		// explodable
		if (m_logic.IsExplosive)
		{
			// Explosive entities attack by going to Dying once in range.
			m_logic.PushOnDefaultOrSwapState(CombatState.Dying);
		}
		else
		{
			if (!m_logic.IsPlayerAlly)
			{
				// Only non-allies pick special powers here; allies go straight to basic attacks.
				m_logic.ChooseAndActivateRandomReadyPower(false);
				m_controller.LookAt(m_logic.CurrentTarget.transform.position);
			
				// aoe cast but outside of range
				if (m_logic.ActivePower != null && m_logic.ActivePower.Data.rangeActivation > 0 && !m_logic.ActivePower.IsActive && m_logic.ActivePower.IsReady) {
					CombatEntity	target	= CombatController.GetInstance().FindRandomEnemy(m_logic, m_logic.ActivePower.Data.minRangeActivation, m_logic.ActivePower.Data.rangeActivation);
					if (target != null) {
						m_logic.ChangeTarget(target, true);
						m_logic.Push(CombatState.UseSpecial, (CombatStateParams)null);
						return;
					}
				} else if (m_logic.ActivePower != null && m_logic.ActivePower.IsActivable) {
					m_logic.Push(CombatState.UseSpecial, (CombatStateParams)null);
					return;
				} else {
					// Passive/doesnt have attack
					if (!m_logic.HasBasicAttack) {
						m_controller.PlayAnimationWithCheck("Idle");
						return;
					}
				}
			}
		
			// A new attack starts only after the previous weapon animation has stopped and
			// AttackTimer is zero or below.
			if (m_controller.IsPlaying(m_logic.CurrentWeaponAnimationString) == false) {
				if (m_logic.AttackTimer <= 0.0f) {
					// Less jerky rotation
					m_controller.LookAt(m_logic.CurrentTarget.transform.position);
					
					// The animation is picked from the current edge distance and whether the
					// entity is immobile, then stored so UsedMeleeAttack and the IsPlaying check
					// see it.
					m_logic.CurrentWeaponAnimationString	= m_logic.CurrentData.GetAttackAnimation(distance, !m_logic.IsMobile);
					float attackDuration;
					// GetAttackTime returns the cooldown stored in AttackTimer and outputs the
					// clip duration used to play the animation.
					m_logic.AttackTimer	= m_logic.GetAttackTime(out attackDuration);
					m_controller.StopAnimation();
					m_controller.PlayAnimation(m_logic.CurrentWeaponAnimationString, attackDuration);
					
					// Attacking breaks invisibility: the group is revealed and the leader's active
					// power is deactivated.
					if (m_logic.IsInvisible)
					{
						m_logic.UnHideGroup();
						CombatEntity	leader	= m_logic.CombatGroup.GetLeader();
						if (leader != null && leader.ActivePower != null)
						{
							leader.ActivePower.Deactivate();
						}
					}

					// Attack SFX
					if (m_logic.CurrentWeaponAnimationString == CombatStateAttacking.cMeleeAttackStr)
					{
						m_logic.PlaySFX(ESFXEvent.AttackMelee);
					}
					else
					{
						m_logic.PlaySFX(ESFXEvent.Attack);
					}
				}
			}
		}
	}
}
