using UnityEngine;

/// <summary>
/// A path drawn on the map between two level markers. It is hidden until revealed; a revealed
/// path with transition fades in over revealDuration seconds, during which it is transitioning.
/// </summary>
public class PathMarker : MonoBehaviour
{
	// The level marker the path leads on from.
	public MonoBehaviour Source;
	public float revealDuration = 1.0f;

	private float m_revealTimeLeft = 0.0f;

	public void Reveal(bool transition)
	{
		gameObject.SetActive(true);
		m_revealTimeLeft = transition ? revealDuration : 0.0f;
		SetAlpha(transition ? 0.0f : 1.0f);
	}

	public void Hide()
	{
		m_revealTimeLeft = 0.0f;
		gameObject.SetActive(false);
	}

	public bool IsTransitioning()
	{
		return m_revealTimeLeft > 0.0f;
	}

	void Update()
	{
		if (m_revealTimeLeft > 0.0f)
		{
			m_revealTimeLeft = Mathf.Max(0.0f, m_revealTimeLeft - Time.deltaTime);
			SetAlpha(revealDuration > 0.0f ? 1.0f - m_revealTimeLeft / revealDuration : 1.0f);
		}
	}

	private void SetAlpha(float alpha)
	{
		foreach (exSprite sprite in GetComponentsInChildren<exSprite>())
		{
			Color c = sprite.color;
			sprite.color = new Color(c.r, c.g, c.b, alpha);
		}
	}
}
