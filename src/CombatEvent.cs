/*
 * Defines the messages combat entities receive: a general event made of a type plus whichever
 * payload one of its constructors fills, and subclasses for target loss, status effects, enemy
 * sightings, attack orders, repulsion and bomb sightings. Payload fields that a constructor does
 * not set keep their defaults of null, zero or Vector3.zero, so receivers should read only the
 * fields that match the event type. Before handling an event, a receiver calls ShouldProcessEvent,
 * which subclasses can override to drop events that no longer apply.
 */
using UnityEngine;

public class CombatEvent 						
{
	/// <summary>
	/// Primary and secondary entities; the base ShouldProcessEvent checks only the primary one.
	/// </summary>
	private CombatEntity m_entity = null;
	private CombatEntity m_entity2 = null;
	private CombatEventType m_type;
	
	/// <summary>
	/// Generic payload slots: a string, two ints, two floats, a position and a path, with each
	/// event type using its own subset.
	/// </summary>
	private string m_str = null;
	private int m_num = 0;
	private int m_num2 = 0;
	private float m_decimal;
	private float m_decimal2;
	private Vector3 m_pos = Vector3.zero;
	private CombatPath m_path = null;

	public CombatEvent (CombatEventType type)
	{
		this.m_type = type;
	}
	
	public CombatEvent (CombatEventType type, CombatEntity entity)
	{
		this.m_type = type;
		this.m_entity = entity;
	}

	public CombatEvent (CombatEventType type, CombatEntity entity, CombatEntity entity2)
	{
		this.m_type = type;
		this.m_entity = entity;
		this.m_entity2 = entity2;
	}
	
	public CombatEvent (CombatEventType type, CombatPath path)
	{
		this.m_type = type;
		this.m_path = path;
	}
	
	public CombatEvent (CombatEventType type, CombatEntity entity, int num)
	{
		this.m_type = type;
		this.m_entity = entity;
		this.m_num = num;
	}

	public CombatEvent (CombatEventType type, CombatEntity entity, float decimalNumber)
	{
		this.m_type = type;
		this.m_entity = entity;
		this.m_decimal = decimalNumber;
	}
	
	public CombatEvent (CombatEventType type, int num)
	{
		this.m_type = type;
		this.m_num = num;
	}
	
	public CombatEvent (CombatEventType type, Vector3 pos)
	{
		this.m_type = type;
		this.m_pos = pos;
	}
	
	public CombatEvent (CombatEventType type, Vector3 pos, float num)
	{
		this.m_type = type;
		this.m_pos = pos;
		this.m_decimal = num;
	}
	
	public CombatEvent (CombatEventType type, Vector3 pos, float num, float num2)
	{
		this.m_type = type;
		this.m_pos = pos;
		this.m_decimal = num;
		this.m_decimal2 = num2;
	}
	
	public CombatEvent (CombatEventType type, string str)
	{
		this.m_type = type;
		this.m_str = str;
	}
	
	public CombatEvent (CombatEventType type, string str, int num)
	{
		this.m_type = type;
		this.m_str = str;
		this.m_num = num;
	}

	public CombatEvent (CombatEventType type, string str, float decimalNumber)
	{
		this.m_type = type;
		this.m_str = str;
		this.m_decimal = decimalNumber;
	}
	
	public CombatEvent (CombatEventType type, string str, int num, int num2)
	{
		this.m_type = type;
		this.m_str = str;
		this.m_num = num;
		this.m_num2 = num2;
	}
	
	~CombatEvent()
	{
		this.m_path = null;
		this.m_entity = null;
		this.m_entity2 = null;
	}
	
	public CombatEventType Type
	{
		get
		{
			return m_type;
		}
	}
	
	public CombatEntity Entity
	{
		get
		{
			return m_entity;
		}
	}
	
	public CombatEntity Entity2
	{
		get
		{
			return m_entity2;
		}
	}
	
	public Vector3 Pos
	{
		get
		{
			return m_pos;
		}
	}
	
	public string Str
	{
		get
		{
			return m_str;
		}
	}
	
	public int Num
	{
		get
		{
			return m_num;
		}
	}
	
	public int Num2
	{
		get
		{
			return m_num2;
		}
	}

	public float Decimal
	{
		get
		{
			return m_decimal;
		}
	}

	public float Decimal2 
	{
		get
		{
			return m_decimal2;
		}
	}
	
	public CombatPath Path
	{
		get
		{
			return m_path;
		}
	}
	
	/// <summary>
	/// Receivers check this before handling an event; the base accepts every entity, unless the
	/// unit that the event names is gone from the field (destroyed while a delayed event waited).
	/// </summary>
	public virtual bool ShouldProcessEvent (CombatEntity entity)
	{
		// An entity that was never set passes the first test; one that was set passes only while
		// its type's != comparison with null still holds.
		return ReferenceEquals(m_entity, null) || m_entity != null;
	}
}
#region target lost
/// <summary>
/// Uses the base check with no entity set, so the event is always processed.
/// </summary>
public class CombatEventTargetLost : CombatEvent
{
	private bool m_searchForNewTarget;
	
	public CombatEventTargetLost (bool searchForNewTarget) : base (CombatEventType.TargetLost)
	{
		m_searchForNewTarget = searchForNewTarget;
	}
	
	public bool SearchForNewTarget
	{
		get
		{
			return m_searchForNewTarget;
		}
	}
}
#endregion
#region status effect
public class CombatEventStatusEffect : CombatEvent
{	
	private CombatStatusEffectType m_type;
	private float m_duration;
	private string m_effectSourceId;

	/// <summary>
	/// Built with the StatusEffectReceived type and no entity; effectSourceId identifies what
	/// caused it.
	/// </summary>
	public CombatEventStatusEffect (string effectSourceId, CombatStatusEffectType type, float duration) : base (CombatEventType.StatusEffectReceived)
	{
		m_effectSourceId = effectSourceId;
		m_type = type;
		m_duration = duration;
	}

	public string EffectSourceId 
	{ 
		get
		{
			return m_effectSourceId;
		}
	}

	public CombatStatusEffectType Type
	{
		get
		{
			return m_type;
		}
	}

	public float Duration
	{
		get
		{
			return m_duration;
		}
	}

	/// <summary>
	/// Skips the base entity check and leaves the decision to the receiver's CanAcceptStatusEffect
	/// for this status type.
	/// </summary>
	public override bool ShouldProcessEvent (CombatEntity entity)
	{
		return entity.CanAcceptStatusEffect(m_type);
	}
}
#endregion
#region enemy spotted
public class CombatEventEnemySpotted : CombatEvent
{	
	private CombatEntity m_spottedEnemy;
	/// <summary>
	/// A flag kept for the receiver; this class does nothing with it itself.
	/// </summary>
	private bool m_propagateEvent;
	
	public CombatEventEnemySpotted (CombatEntity spottedEnemy, bool propagateEvent) : base (CombatEventType.EnemySpotted)
	{
		m_spottedEnemy = spottedEnemy;
		m_propagateEvent = propagateEvent;
	}
	
	public CombatEntity SpottedEnemy
	{
		get
		{
			return m_spottedEnemy;
		}
	}

	public bool PropagateEvent
	{
		get
		{
			return m_propagateEvent;
		}
	}

	/// <summary>
	/// A sighting passed on after a delay is dropped once the spotted unit is gone.
	/// </summary>
	public override bool ShouldProcessEvent (CombatEntity entity)
	{
		// The receiving entity is not consulted; only whether the spotted unit still exists
		// decides.
		return m_spottedEnemy != null;
	}
}
#endregion
#region Attack Order Data
/// <summary>
/// No entity is passed to the base, so the inherited check always lets this order through.
/// </summary>
public class CombatEventAttackOrder : CombatEvent
{	
	private CombatEntity m_target;
	private bool m_showAwarenessVFX;
	private bool m_lockTarget;

	public CombatEventAttackOrder (CombatEntity target, bool showAwarenessVFX, bool lockTarget) : base (CombatEventType.AttackOrderReceived)
	{
		m_target = target;
		m_showAwarenessVFX = showAwarenessVFX;
		m_lockTarget = lockTarget;
	}	
	
	public CombatEntity Target
	{
		get
		{
			return m_target;
		}
	}	

	public bool ShowAwarenessVFX
	{
		get
		{
			return m_showAwarenessVFX;
		}
	}

	public bool LockTarget
	{
		get
		{
			return m_lockTarget;
		}
	}
}
#endregion
#region repulse
/// <summary>
/// Carries only the repulsed-state parameters and is always processed under the base check.
/// </summary>
public class CombatEventRepulse : CombatEvent
{	
	private CombatStateRepulsedParams m_params;

	public CombatEventRepulse (
		CombatStateRepulsedParams stateParams) : base (CombatEventType.Repulse)
	{
		m_params = stateParams;
	}	
	
	public CombatStateRepulsedParams Params
	{
		get
		{
			return m_params;
		}
	}	
}
#endregion
#region bomb spotted
/// <summary>
/// Carries only the escape-state parameters; like the other subclasses without an entity, it always
/// passes the base check.
/// </summary>
public class CombatEventBombSpotted : CombatEvent
{	
	private CombatStateEscapeParams m_params;
	
	public CombatEventBombSpotted (
		CombatStateEscapeParams stateParams) : base (CombatEventType.BombSpotted)
	{
		m_params = stateParams;
	}	
	
	public CombatStateEscapeParams Params
	{
		get
		{
			return m_params;
		}
	}	
}
#endregion
