using UnityEngine;

/// <summary>
/// Plays the object's animation again and again with a pause between plays, while enabled.
/// </summary>
public class NGUIDelayAnimation : MonoBehaviour
{
	[SerializeField]
	private float m_delay = 2f;

	private float m_timer;

	void OnEnable()
	{
		m_timer = m_delay;
	}

	void Update()
	{
		m_timer -= Time.deltaTime;

		if (m_timer <= 0f)
		{
			m_timer = m_delay;

			if (animation != null)
			{
				animation.Play();
			}
		}
	}
}
