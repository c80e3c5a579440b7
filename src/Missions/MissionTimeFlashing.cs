using UnityEngine;

/// <summary>
/// On a dynamic mission tab of the town's leave button: flashes the time label while the mission
/// is about to expire, and slides the tab away by playing its animation backwards.
/// </summary>
public class MissionTimeFlashing : MonoBehaviour
{
	[SerializeField] private UILabel m_timeLabel;
	// Seconds left below which the time flashes.
	[SerializeField] private float m_flashBelowSeconds = 90f;
	[SerializeField] private float m_flashPeriod = 0.5f;

	private float m_secondsLeft = 0f;
	private float m_flashTimer = 0f;

	public void Reset(float secondsLeft)
	{
		m_secondsLeft = secondsLeft;
		m_flashTimer = 0f;
		SetLabelVisible(true);
	}

	public void UpdateFlashTime(float secondsLeft)
	{
		m_secondsLeft = secondsLeft;
	}

	public void Hide()
	{
		Animation anim = GetComponent<Animation>();
		AnimationState animState = anim[anim.clip.name];
		animState.speed = -Mathf.Abs(animState.speed);
		if (!anim.isPlaying)
		{
			animState.time = animState.length;
		}
		anim.Play();
		SetLabelVisible(true);
	}

	public void CancelHide()
	{
		GetComponent<Animation>().Stop();
	}

	private void Update()
	{
		if (m_secondsLeft > 0f && m_secondsLeft < m_flashBelowSeconds)
		{
			m_flashTimer += Time.deltaTime;
			if (m_flashTimer >= m_flashPeriod)
			{
				m_flashTimer = 0f;
				SetLabelVisible(!m_timeLabel.enabled);
			}
		}
		else if (m_timeLabel != null && !m_timeLabel.enabled)
		{
			SetLabelVisible(true);
		}
	}

	private void SetLabelVisible(bool visible)
	{
		if (m_timeLabel != null)
		{
			m_timeLabel.enabled = visible;
		}
	}
}
