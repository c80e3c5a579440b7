using UnityEngine;

/// <summary>
/// Moves a combat entity over the battlefield: it heads in a straight line for the destination it
/// is given, at the entity's current speed, and stops there. While the agent is switched off (the
/// entity is placed by hand, hidden or captured) it does not move.
/// </summary>
public class CombatMovement : MonoBehaviour
{
	private CombatEntity	m_entity;
	private bool			m_agentEnabled	= true;
	private bool			m_hasPath;
	private Vector3			m_destination;
	private Vector3			m_velocity;
	private float			m_maxSpeed;
	private float			m_radius;
	private int				m_priority;
	private int				m_walkableMask	= ~0;
	private bool			m_isUnderground;
	private bool			m_obstructing;
	private Vector3			m_deploymentOffset;

	public Vector3	Velocity			{ get { return m_velocity; } }
	public float	MaxSpeed			{ get { return m_maxSpeed; } set { m_maxSpeed = value; } }
	public float	Radius				{ get { return m_radius; } }
	public int		Priority			{ get { return m_priority; } set { m_priority = value; } }
	public int		WalkableMask		{ get { return m_walkableMask; } set { m_walkableMask = value; } }
	public bool		IsUnderground		{ get { return m_isUnderground; } set { m_isUnderground = value; } }
	public bool		Obstructing			{ get { return m_obstructing; } set { m_obstructing = value; } }
	public Vector3	DeploymentOffset	{ get { return m_deploymentOffset; } set { m_deploymentOffset = value; } }
	public bool		NavMeshAgentEnabled	{ get { return enabled && m_agentEnabled; } }
	public bool		HasPath				{ get { return m_hasPath; } }
	// The way is worked out at once, so a path is never still being calculated.
	public bool		IsCalculating		{ get { return false; } }
	public Vector3	FinalTarget			{ get { return m_hasPath ? m_destination : transform.position; } }
	// Straight line: the next point steered for is the destination itself.
	public Vector3	SteeringTarget		{ get { return m_hasPath ? m_destination : transform.position; } }

	private void Awake()
	{
		m_entity	= GetComponent<CombatEntity>();
	}

	public void SetData(CharacterData data)
	{
		m_radius	= data.collisionRadius;
		m_priority	= data.avoidancePriority;
	}

	public void EnableNavMeshAgent(bool enable)
	{
		m_agentEnabled	= enable;
		if (!enable)
		{
			StopNavigation();
		}
	}

	public bool SetDestination(Vector3 dest)
	{
		if (!NavMeshAgentEnabled)
		{
			return false;
		}

		m_destination	= new Vector3(dest.x, transform.position.y, dest.z);
		m_hasPath		= true;
		return true;
	}

	public void UpdateDestination(Vector3 dest)
	{
		SetDestination(dest);
	}

	public void StopNavigation()
	{
		m_hasPath	= false;
		m_velocity	= Vector3.zero;
	}

	public void Warp(Vector3 pos)
	{
		transform.position	= pos;
		StopNavigation();
	}

	/// <summary>
	/// An entity walks on the ground and the arena; one underground is on neither.
	/// </summary>
	public bool ContainsSurfaceLayer(int surfaceLayerMask)
	{
		return !m_isUnderground && (surfaceLayerMask & ((int)SurfaceLayer.Ground | (int)SurfaceLayer.Arena)) != 0;
	}

	private void Update()
	{
		if (m_entity != null)
		{
			m_maxSpeed	= m_entity.GetCurrentSpeed();
		}

		if (!m_hasPath || !NavMeshAgentEnabled)
		{
			m_velocity	= Vector3.zero;
			return;
		}

		float	deltaTime	= (MonoSingleton<App>.Instance != null) ? MonoSingleton<App>.Instance.GameTimer.GetDeltaTime() : Time.deltaTime;
		Vector3	position	= transform.position;
		Vector3	toTarget	= new Vector3(m_destination.x - position.x, 0.0f, m_destination.z - position.z);
		float	distance	= toTarget.magnitude;
		float	step		= m_maxSpeed * deltaTime;

		if (distance <= step || distance < 0.001f)
		{
			transform.position	= new Vector3(m_destination.x, position.y, m_destination.z);
			StopNavigation();
			return;
		}

		if (deltaTime <= 0.0f)
		{
			return;
		}

		Vector3	move	= toTarget / distance * step;
		transform.position	= position + move;
		m_velocity		= move / deltaTime;
	}
}
