/// <summary>
/// A value going in a straight line from Start to End over a duration, advanced by Update.
/// </summary>
public class LinearTween
{
	private float m_start;
	private float m_end;
	private float m_duration;
	private float m_elapsed;
	private bool m_tweening;

	public float Start { get { return m_start; } }
	public float End { get { return m_end; } }
	public bool IsTweening { get { return m_tweening; } }

	public void Begin(float start, float end, float duration)
	{
		m_start = start;
		m_end = end;
		m_duration = duration;
		m_elapsed = 0f;
		m_tweening = true;
	}

	/// <summary>
	/// Advances by deltaTime and gives the current value; returns true on the update that reaches
	/// the end, after which the tween stops.
	/// </summary>
	public bool Update(float deltaTime, out float value)
	{
		if (!m_tweening)
		{
			value = m_end;
			return false;
		}
		m_elapsed += deltaTime;
		if (m_duration <= 0f || m_elapsed >= m_duration)
		{
			value = m_end;
			m_tweening = false;
			return true;
		}
		value = m_start + (m_end - m_start) * (m_elapsed / m_duration);
		return false;
	}
}
