using UnityEngine;

/// <summary>
/// A knock-back: the displacement to slide the entity through, how long the slide lasts, and the
/// state (with its arguments) to take once it is over; Invalid means go back to what it was doing.
/// </summary>
public class CombatStateRepulsedParams : CombatStateParams
{
	private Vector3				m_displacement;
	private float				m_duration;
	private CombatState			m_nextState;
	private CombatStateParams	m_nextStateParams;

	public CombatStateRepulsedParams(Vector3 displacement, float duration, CombatState nextState, CombatStateParams nextStateParams)
	{
		m_displacement		= displacement;
		m_duration			= duration;
		m_nextState			= nextState;
		m_nextStateParams	= nextStateParams;
	}

	public Vector3				Displacement	{ get { return m_displacement; } }
	public float				Duration		{ get { return m_duration; } }
	public CombatState			NextState		{ get { return m_nextState; } }
	public CombatStateParams	NextStateParams	{ get { return m_nextStateParams; } }
}
