using System;
using UnityEngine;

/// <summary>
/// A stat value and, beside it, what an upgrade adds ("+5"); the upgrade part hides when it is 0.
/// SetupQueued holds the values until Play shows them and calls its finished callback, so several
/// labels can be shown one after another.
/// </summary>
public class UpgradableLabel : MonoBehaviour
{
	public UILabel baseStatLabel;

	[SerializeField]
	private UILabel m_upgradeInfoLabel;

	private string m_suffix = string.Empty;
	private float m_queuedValue;
	private float m_queuedUpgrade;
	private Action m_onPlayFinished;

	public UILabel UpgradeInfoLabel
	{
		get { return m_upgradeInfoLabel; }
	}

	/// <summary>
	/// Text put after both values, e.g. "%".
	/// </summary>
	public void ValueSuffix(string suffix)
	{
		m_suffix = suffix;
	}

	public void Setup(float value)
	{
		Setup(value, 0f);
	}

	public void Setup(float value, float upgrade)
	{
		baseStatLabel.text = Mathf.RoundToInt(value).ToString() + m_suffix;

		int upgradeValue = Mathf.RoundToInt(upgrade);
		m_upgradeInfoLabel.gameObject.SetActive(upgradeValue != 0);
		m_upgradeInfoLabel.text = (upgradeValue > 0 ? "+" : string.Empty) + upgradeValue.ToString() + m_suffix;
	}

	public void SetupQueued(float value, float upgrade, Action onPlayFinished)
	{
		m_queuedValue = value;
		m_queuedUpgrade = upgrade;
		m_onPlayFinished = onPlayFinished;

		Setup(value);
	}

	public void Play()
	{
		Setup(m_queuedValue + m_queuedUpgrade, m_queuedUpgrade);

		Action onFinished = m_onPlayFinished;
		m_onPlayFinished = null;

		if (onFinished != null)
		{
			onFinished();
		}
	}
}
