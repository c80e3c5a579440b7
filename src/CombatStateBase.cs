/*
 * Shared base for combat states: OnCreate binds the state to its GameObject's controller and
 * CombatEntity, which every subclass uses for movement, animation and events. Entering a state may
 * start a looping sound attached to the entity, which OnExit stops and destroys, and OnClear drops
 * the references and any alert effect. Helpers cover the alert mark, fleeing from a point, asking
 * a friend to step aside, finding a nearly stopped entity in the way, and choosing the idle
 * animation. Subclasses implement ComputeEvent, whose return value tells whether the event was
 * handled.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CombatStateBase : OBROFENState {
	protected BaseCharacterController	m_controller;
	protected CombatEntity				m_logic;
	protected GameObject				m_object;
	protected CombatState				m_state;

	/// <summary>
	/// Non-null means a loop is playing, which stops a second one from starting.
	/// </summary>
	protected AudioSource				m_stateLoop;	// Generic state loop SFX

	public CombatState	State { get { return m_state; } }
	
	protected			CombatStateBase() {}

	public override void OnCreate(params object[] args) {
		base.OnCreate(args);
		// args[0] must be the owning GameObject and args[1] the CombatState value; the controller
		// and CombatEntity are fetched from that GameObject.
		m_object	= args[0] as GameObject;
		m_state		= (CombatState)args[1];
		
		m_controller	= m_object.GetComponent<BaseCharacterController>();
		m_logic			= m_object.GetComponent<CombatEntity>();
	}
	
	public override void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);
		PlayStateLoopSFX();
	}
	
	/// <summary>
	/// Only FollowPath, Engaging and Dash have a loop; other states, or entities without a matching
	/// SFX entry, play nothing.
	/// </summary>
	private	void	PlayStateLoopSFX()
	{
		if (m_stateLoop != null)
		{
			return;
		}
		
		ESFXEvent	evt	= ESFXEvent.Invalid;
		switch (m_state)
		{
			case CombatState.FollowPath:	evt	= ESFXEvent.FollowPathLoop;		break;
			case CombatState.Engaging:		evt	= ESFXEvent.EngagingLoop;		break;
			case CombatState.Dash:			evt	= ESFXEvent.DashLoop;			break;
		}
		
		if (evt != ESFXEvent.Invalid)
		{
			SFXBankEntry	sfxEntry	= m_logic.GetSFX(evt);
			if (sfxEntry != null)
			{
				// Spawn new SFXs
				AudioSource	source	= ((GameObject)UnityEngine.Object.Instantiate(MonoSingleton<SFXPlayer>.Instance.SoundPrefab)).GetComponent<AudioSource>();
				// Set the SFX's gameobject to be a child of the entity so it can move with the character
				source.gameObject.transform.parent	= m_logic.transform;
				// A zero local position keeps the sound centred on the entity as it moves.
				source.transform.localPosition		= new Vector3(0.0f, 0.0f, 0.0f);
				source.clip							= sfxEntry.Clip;
				source.volume						= sfxEntry.Volume;
				source.loop							= true;
				source.Play();
				
				m_stateLoop	= source;
			}
		}
	}
	
	// Called when entity is fully loaded
	public void	OnLoaded()
	{
		// Tries the loop again once loading completes; the null check makes this a no-op when a
		// loop is already playing.
		PlayStateLoopSFX();
	}

	public override void	OnClear() {
		if (m_logic != null && m_logic.AwareEffect != null)
		{
			CombatController.GetInstance().DestroyEffect(m_logic.AwareEffect);
			m_logic.AwareEffect	= null;
		}

		m_controller	= null;
		m_object		= null;
		m_logic			= null;
	}

	public override void	OnExit(OBROFENState nextState) {
		// Stop state loop
		if (m_stateLoop != null) {
			m_stateLoop.Stop();
			
			UnityEngine.Object.Destroy(m_stateLoop.gameObject);
			m_stateLoop	= null;
		}
	}
	
	abstract public bool	ComputeEvent(CombatEvent ev);
	
	/// <summary>
	/// The alerted sound always plays. The mark is restarted if the same prefab is active;
	/// otherwise an active old one is destroyed, and a new one is created only when effects are
	/// enabled in the session options.
	/// </summary>
	protected void	CreateAwarenessEffect(string prefabName) {
		
		m_logic.PlaySFX(ESFXEvent.Alerted);

		if (m_logic.AwareEffect != null)
		{
			if (m_logic.AwareEffect.Name == prefabName && m_logic.AwareEffect.IsActive) {
				m_logic.AwareEffect.Restart();
				return;
			}
			else if (m_logic.AwareEffect.IsActive)
			{
				CombatController.GetInstance().DestroyEffect(m_logic.AwareEffect);
			}
			m_logic.AwareEffect	= null;
		}
		
		if (m_logic.AwareEffect == null && MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive) {
			m_logic.AwareEffect	= m_logic.CreateParticleOnCharacterAttach(prefabName, BodyPart.Face);
		}
	}
	
	/// <summary>
	/// Flee time is drawn between FleeDamageTimeMin and FleeDamageTimeMax; the pause is drawn
	/// between FleeDamagePauseMin and FleeDamagePauseMax only when wait is true, and is 0
	/// otherwise.
	/// </summary>
	protected void	FleeFromPoint(Vector3 pos, bool wait) {
		float	fleeTime	= FGRandom.GetRandomFloat(MonoSingleton<App>.Instance.GameDB.Combat.Rules.FleeDamageTimeMin, MonoSingleton<App>.Instance.GameDB.Combat.Rules.FleeDamageTimeMax);
		float	waitTime	= wait ? FGRandom.GetRandomFloat(MonoSingleton<App>.Instance.GameDB.Combat.Rules.FleeDamagePauseMin, MonoSingleton<App>.Instance.GameDB.Combat.Rules.FleeDamagePauseMax) : 0.0f;
		m_logic.Push(CombatState.EscapeArea, new CombatStateEscapeParams(pos, fleeTime, waitTime));
	}
	
	protected bool	AskFriendToPushUp(CombatEntity friend) {
	
		Vector3 friendToMoveVector = friend.transform.position - m_logic.transform.position;
		
		// The target point lies three nav radii past the friend along the line from this entity; a
		// radius of 2 puts it 6 units further out.
		Vector3 friendDestination = friend.transform.position + (friendToMoveVector.normalized * friend.NavMeshRadius * 3.0f);
		
		Vector3 pointFound = NavigationHelper.RayCastInPlayArea(friend.transform.position, friendDestination, friend.WalkableMask);
		
		// The friend is ordered to move only if the raycast point is farther than 3 units from its
		// centre; the return value tells whether an order was given.
		if (!friend.IsWithinRangeFromMyCenter(pointFound, 3.0f))
		{
			friend.Push(CombatState.GotoPos, new CombatStateGotoPosParams(false, pointFound));
		
			return true;
		}
		
		return false;
	}
	
	
	protected CombatEntity	GetClosestStaticEntity(float maxRange, bool enemyOnly) {
		float closestDistance = maxRange;
		CombatEntity closestEntity = null;
		
		List<CombatEntity> activeEntities = CombatController.GetInstance().GetActiveEnemies(enemyOnly ? m_logic.Alliance : CombatAlliance.None);
		
		for (int i = 0; i < activeEntities.Count; ++i)
		{
			CombatEntity other = activeEntities[i];
			
			// Candidates must be enabled, pushable and mobile, and must be neither this entity nor
			// its target.
			if (CombatEntity.IsEnableForCombat(other) && other.CanPushUp && m_logic != other && other != m_logic.CurrentTarget && other.IsMobile)
			{
				// A squared speed of at most 1, which is a speed of at most 1, counts as standing
				// still.
				if (other.Velocity.sqrMagnitude <= 1)
				{
					Vector3	otherToMeVector	= other.transform.position - m_logic.transform.position;
					Vector3 meToMyDestination = m_logic.MovementController.SteeringTarget - m_logic.transform.position;
					
					// A dot product above 0.5 means the other entity lies within 60 degrees of the
					// direction to this entity's steering target.
					if (Vector3.Dot(otherToMeVector.normalized, meToMyDestination.normalized) > 0.5f) {
				
						float distance = m_logic.GetDistanceExcludingRadiuses(other);
			
						// The strict comparison keeps results under maxRange, and the nearest
						// entity by edge distance wins.
						if (distance < closestDistance)
						{
							closestDistance = distance;
							closestEntity	= other;
						}
					}
				}
			}
		}
		
		return closestEntity;
	}

	protected void		PlayIdleAnimation() {
		// Entities with hiders play "Full" instead of "Idle".
		if (m_logic.NumHiders == 0)
		{
			m_logic.Controller.PlayAnimation("Idle");
		}
		else
		{
			m_logic.Controller.PlayAnimation("Full");
		}
	}
}
