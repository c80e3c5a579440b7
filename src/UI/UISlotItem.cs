using UnityEngine;

/// <summary>
/// One slot of a crafting queue: the item's icon and time left, or empty, or locked with its
/// unlock price. Only one locked slot at a time can be bought; the others are disabled.
/// </summary>
public class UISlotItem : MonoBehaviour
{
	[SerializeField]
	protected UISprite m_icon;

	[SerializeField]
	protected UILabel m_timeLabel;

	[SerializeField]
	protected GameObject m_lockedState;

	[SerializeField]
	protected UILabel m_unlockCostLabel;

	[SerializeField]
	protected GameObject m_unlockButton;

	public UISlotControl Control { get; set; }

	public GameItem Item { get; private set; }

	public bool IsLocked { get; private set; }

	public virtual void SetUp(GameItem item)
	{
		Item = item;

		m_icon.gameObject.SetActive(item != null);

		if (item != null)
		{
			m_icon.spriteName = item.pixelisedIcon;
		}
		else
		{
			m_timeLabel.text = string.Empty;
		}
	}

	public void SetRemainingProductionTime(float minutes)
	{
		m_timeLabel.text = TimeString.GetFormatedTimeString(minutes, string.Empty);
	}

	public void SetLocked(bool locked, int unlockCost)
	{
		IsLocked = locked;

		m_lockedState.SetActive(locked);
		m_unlockButton.SetActive(locked);
		m_unlockCostLabel.text = unlockCost.ToString();
	}

	/// <summary>
	/// A locked slot that can't be bought yet.
	/// </summary>
	public void Disable()
	{
		m_unlockButton.SetActive(false);
	}

	/// <summary>
	/// Sent by the unlock button.
	/// </summary>
	void OnUnlockClicked()
	{
		if (IsLocked)
		{
			Control.UnlockSlot();
		}
	}
}
