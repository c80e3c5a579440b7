/// <summary>
/// Holds an entity in an alerted pause facing an enemy it noticed, showing the search animation and
/// alert mark until an event decides the next move. Aggression, damage and hurt comrades lead to
/// engaging, fleeing or searching depending on the entity's behaviour. A lost or disabled enemy is
/// turned into a search or a plain pop by ProcessLostEnemy, and every event the state recognises is
/// consumed.
/// </summary>
public class CombatStateAware : CombatStateBase {
	private CombatEntity	m_enemy;

	public CombatStateAware() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		
		// args[0] must be a CombatEvent whose Entity is the noticed enemy; it is kept for
		// ProcessLostEnemy.
		CombatEvent	evt	= args[0] as CombatEvent;
		m_enemy	= evt.Entity;
		m_logic.IsRunning	= false;
		m_logic.StopNavigation();
		
		m_controller.PlayAnimation("Search");
		m_controller.LookAt(evt.Entity.transform.position);

		CreateAwarenessEffect("CombatAlertedMark_0");
	}

	override public void OnExit(OBROFENState nextState) {
		base.OnExit(nextState);
	}

	override public void OnClear() {
		base.OnClear();
		
		m_enemy	= null;
	}

	override public bool ComputeEvent(CombatEvent ev) {
		switch (ev.Type) {
			// Entering aggressive range engages without locking the target.
			case CombatEventType.EnterAggressiveRange:		m_logic.PushOnDefaultOrSwapState(CombatState.Engaging, new CombatStateEngagingParams(ev.Entity, false, false));
															return true;
			case CombatEventType.EnemyAcquired:				{
																if (m_logic.Behaviour == CombatBehaviour.Passive)
																{
																	m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
																}
																else
																{
																	m_logic.EngageIfPossible(ev.Entity, false);
																}
															}
															return true;
			case CombatEventType.EnemyLost:					ProcessLostEnemy();
															return true;
			// Entities that flee from damage escape from the attacker's position with a pause;
			// otherwise passive ones flee and others try to engage.
			case CombatEventType.ReceivedDamage:			{
																if (m_logic.ShouldFleeDamage)
																{
																	FleeFromPoint(ev.Entity.transform.position, true);
																}
																else
																{
																	if (m_logic.Behaviour == CombatBehaviour.Passive)
																	{
																		m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
																	}
																	else
																	{
																		m_logic.EngageIfPossible(ev.Entity, false);
																	}
																}
															}
															return true;
			case CombatEventType.ComradeHurt:				{
																if (m_logic.Behaviour == CombatBehaviour.Passive)
																{
																	m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
																}
																else if (m_logic.CanReactToHurtComrade(ev.Entity2))
																{
																	m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(ev.Entity));
																}
															}
															return true;
			case CombatEventType.BombSpotted:				{
																CombatEventBombSpotted	eventBombSpotted	= ev as CombatEventBombSpotted;
																m_logic.Push(CombatState.EscapeArea, eventBombSpotted.Params);
															}
															return true;
		}
		return false;
	}
	
	/// <summary>
	/// Immobile or passive entities, or a disabled enemy, simply pop back; otherwise the entity
	/// searches around the lost enemy.
	/// </summary>
	private void	ProcessLostEnemy() {
		// Not mobile, can't search
		if (!m_logic.IsMobile || m_logic.Behaviour == CombatBehaviour.Passive || !m_enemy.IsEnable)
		{
			m_logic.Pop();
		}
		else
		{
			m_logic.PushOnDefaultOrSwapState(CombatState.Search, new CombatStateSearchParams(m_enemy));
		}
	}
	
	override public void	OnUpdate()
	{
		// Runs every frame, so an enemy that becomes disabled without an EnemyLost event still
		// ends the alert.
		if (!CombatEntity.IsEnableForCombat(m_enemy))
		{
			ProcessLostEnemy();
		}
	}
}
