/// <summary>
/// Plays one animation requested through a CombatEvent and leaves the state when a timer runs out
/// or, with no timer, when the animation finishes. OnEnter reads the event's fields into the timer
/// and two flags, stops navigation and starts the clip; OnUpdate counts down or polls the
/// controller and pops. Move and attack orders always cut the animation short, while threats break
/// it only when it is interruptable, and those threat events are consumed even when ignored.
/// </summary>
public class CombatStateAnimation : CombatStateBase {
	private bool			m_specialPowerAnim;
	/// <summary>
	/// -1 means no timer, so OnUpdate waits for the animation to finish instead of counting down.
	/// </summary>
	private float			m_timer				= -1.0f;
	private bool			m_interruptableAnim	= true;
	
	public bool				IsPlayingSpecialPower	{ get { return m_specialPowerAnim; } }

	public CombatStateAnimation() {
	}

	override public void	OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);
		
		// args[0] must be a CombatEvent: Decimal is the duration in seconds, and Num or Num2 equal
		// to 1 clear the interruptable and special power flags respectively.
		CombatEvent	evt		= args[0] as CombatEvent;
		// A zero or negative Decimal disables the timer; with Decimal 2.5 the state pops after 2.5
		// seconds of game time even if the clip is still playing.
		if (evt.Decimal > 0.0f)
		{
			m_timer	= evt.Decimal;
		}
		else
		{
			m_timer	= -1.0f;
		}
		m_interruptableAnim	= (evt.Num != 1);
		m_specialPowerAnim	= (evt.Num2 != 1);
			
		string	anim	= evt.Str;
		m_logic.StopNavigation();
		m_controller.PlayAnimation(anim);
	}

	override public void	OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		m_interruptableAnim	= false;
		m_controller.StopAnimation();
	}

	override public bool	ComputeEvent(CombatEvent ev)
	{
		switch (ev.Type)
		{
			// Orders pop this animation first, so the new state replaces it rather than resuming
			// it afterwards.
			case CombatEventType.MovementOrderReceived:		m_logic.Pop();
															m_logic.PushOnDefaultOrSwapState(CombatState.GotoPos, new CombatStateGotoPosParams(false, ev.Pos));
															return true;
			case CombatEventType.AttackOrderReceived:		{
																CombatEventAttackOrder	eventAttack	= ev as CombatEventAttackOrder;
																
																m_logic.Pop();
																m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(eventAttack.Target, true, eventAttack.LockTarget));
															}
															return true;
			case CombatEventType.EnemySpotted:				{
																CombatEventEnemySpotted	eventEnemy	= ev as CombatEventEnemySpotted;
																
																// A non-interruptable animation still returns true,
																// so the sighting is consumed and nothing else
																// reacts to it.
																if (m_interruptableAnim)
																{
																	m_logic.Pop();
																	m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, eventEnemy.SpottedEnemy));
																}
															}
															return true;
			case CombatEventType.EnemyAcquired:				{
																if (m_interruptableAnim)
																{
																	m_logic.EngageIfPossible(ev.Entity, true);
																}
															}
															return true;
			case CombatEventType.ReceivedDamage:			{
																if (m_interruptableAnim)
																{
																	m_logic.Pop();
																	m_logic.PushOnDefaultOrSwapState(CombatState.Aware, new CombatEvent(CombatEventType.Params, ev.Entity));
																}
															}
															return true;
			case CombatEventType.ComradeHurt:				{
																if (m_interruptableAnim && m_logic.CanReactToHurtComrade(ev.Entity2))
																{
																	m_logic.Pop();
																	m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Entity));
																}
															}
															return true;
			case CombatEventType.BombSpotted:				{
																if (m_interruptableAnim)
																{
																	CombatEventBombSpotted	eventBombSpotted	= ev as CombatEventBombSpotted;
																	m_logic.Swap(CombatState.EscapeArea, eventBombSpotted.Params);
																}
															}
															return true;
			case CombatEventType.StatusEffectReceived:		{
																CombatEventStatusEffect	evt	= ev as CombatEventStatusEffect;
																switch (evt.Type)
																{
																	case CombatStatusEffectType.Daze:	if (m_interruptableAnim)
																										{
																											// Unlike the other cases, no Pop happens before the
																											// Dazed state is requested.
																											m_logic.PushOnDefaultOrSwapState(CombatState.Dazed, ev);
																										}
																										return true;
																}
															}
															// Status effects other than Daze fall through to
															// false and stay unhandled here.
															break;
		}
		return false;
	}

	override public void	OnUpdate()
	{
		// Once counting, the state pops as soon as the timer reaches zero or below.
		if (m_timer > -1.0f)
		{
			m_timer	-= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			if (m_timer <= 0.0f)
			{
				stateMachine.Pop();
			}
		}
		else
		{
			if (m_controller.HasAnimationFinished())
			{
				stateMachine.Pop();
			}
		}
	}
}
