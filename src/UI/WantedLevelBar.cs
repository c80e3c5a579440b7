using System;
using UnityEngine;

/// <summary>
/// The wanted level gauge of the map button: the bar fills towards the current wanted points
/// (out of 6) and tells OnBarFillAnimationFinished once it gets there.
/// </summary>
public class WantedLevelBar : MonoBehaviour
{
	private const float kMaxWantedPoints = 6f;

	public static Action OnBarFillAnimationFinished;

	[SerializeField]
	private UISprite m_fill;

	[SerializeField]
	private UILabel m_levelLabel;

	/// <summary>
	/// Share of the bar filled per second.
	/// </summary>
	[SerializeField]
	private float m_fillSpeed = 0.5f;

	private float m_targetFill;
	private bool m_filling;

	void OnEnable()
	{
		WantedLevelSystem.OnWantedPointsUpdated += OnWantedPointsUpdated;

		WantedLevelSystem system = MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem;
		m_targetFill = system.WantedPoints / kMaxWantedPoints;
		m_fill.fillAmount = m_targetFill;
		m_levelLabel.text = system.WantedLevel.ToString();
	}

	void OnDisable()
	{
		WantedLevelSystem.OnWantedPointsUpdated -= OnWantedPointsUpdated;
	}

	private void OnWantedPointsUpdated(int points)
	{
		m_targetFill = points / kMaxWantedPoints;
		m_filling = true;
	}

	void Update()
	{
		if (!m_filling)
		{
			return;
		}

		m_fill.fillAmount = Mathf.MoveTowards(m_fill.fillAmount, m_targetFill, m_fillSpeed * Time.deltaTime);

		if (Mathf.Approximately(m_fill.fillAmount, m_targetFill))
		{
			m_filling = false;
			m_levelLabel.text = MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem.WantedLevel.ToString();

			if (OnBarFillAnimationFinished != null)
			{
				OnBarFillAnimationFinished();
			}
		}
	}
}
