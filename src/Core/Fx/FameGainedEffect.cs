using UnityEngine;

/// <summary>
/// A fame point flying from where it was earned to the fame bar, then going.
/// </summary>
public class FameGainedEffect : MonoBehaviour
{
	[SerializeField] private float m_flightTime = 1f;

	private Vector3 m_start;
	private Vector3 m_end;
	private float m_elapsed = -1f;

	public void SetEndPosition(Vector3 end)
	{
		m_start = transform.position;
		m_end = end;
		m_elapsed = 0f;
	}

	private void Update()
	{
		if (m_elapsed < 0f)
		{
			return;
		}
		m_elapsed += Time.deltaTime;
		float t = m_flightTime > 0f ? Mathf.Clamp01(m_elapsed / m_flightTime) : 1f;
		transform.position = Vector3.Lerp(m_start, m_end, MathsUtility.SmoothInOut(t));
		if (t >= 1f)
		{
			Destroy(gameObject);
		}
	}
}
