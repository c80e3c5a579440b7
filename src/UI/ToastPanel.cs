using System;
using UnityEngine;

/// <summary>
/// A congratulation popup: a title, a message and optionally a reward icon with its amount. It
/// stays until tapped, then calls OnPanelDismiss and goes.
/// </summary>
public class ToastPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel;

	[SerializeField]
	private UILabel m_messageLabel;

	[SerializeField]
	private UISprite m_rewardIcon;

	[SerializeField]
	private UILabel m_rewardAmountLabel;

	public Action<ToastPanel> OnPanelDismiss;

	public RewardType RewardType { get; private set; }

	public int RewardAmount { get; private set; }

	void Awake()
	{
		transform.parent = MenuManager.Instance.theCenterAnchor;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	public void Setup(string title, string message)
	{
		m_titleLabel.text = title;
		m_messageLabel.text = message;
	}

	public void Setup(string iconName, RewardType rewardType, int amount, string message)
	{
		RewardType = rewardType;
		RewardAmount = amount;

		m_rewardIcon.gameObject.SetActive(true);
		m_rewardIcon.spriteName = iconName;
		m_rewardAmountLabel.text = amount.ToString();
		m_messageLabel.text = message;
	}

	/// <summary>
	/// A mission reward; a rescued villager, when given, is named in the message.
	/// </summary>
	public void Setup(MissionReward reward, Character refugee)
	{
		string message = (refugee != null) ? refugee.DisplayName : reward.RewardName;

		Setup(reward.GetRewardIconName(), reward.type, reward.amount, message);
		m_titleLabel.text = StringLocalisation.Localise("STRING_TRAINING_CONGRATS_HEADER");
	}

	/// <summary>
	/// Sent by the panel's button.
	/// </summary>
	public void Dismiss()
	{
		if (OnPanelDismiss != null)
		{
			OnPanelDismiss(this);
		}

		Destroy(gameObject);
	}
}
