using System;
using UnityEngine;

/// <summary>
/// The slot of the item being made, with its hurry button; when the queue is empty and the last
/// item waits to be collected, the same button collects it.
/// </summary>
public class UISlotCurrentItem : UISlotItem
{
	/// <summary>
	/// Told of the hurry button each time it appears.
	/// </summary>
	public static Action<GameObject> OnHurryButtonActivated;

	[SerializeField]
	private GameObject m_hurryButton;

	[SerializeField]
	private UILabel m_hurryLabel;

	public override void SetUp(GameItem item)
	{
		base.SetUp(item);

		m_hurryLabel.text = StringLocalisation.Localise("STRING_GUI_RADIAL_HURRY");
		ShowHurryButton(item != null);
	}

	public void SetupCollectButton(GameItem item)
	{
		base.SetUp(item);

		m_timeLabel.text = string.Empty;
		m_hurryLabel.text = StringLocalisation.Localise("STRING_COLLECT");
		ShowHurryButton(true);
	}

	private void ShowHurryButton(bool show)
	{
		bool wasShown = m_hurryButton.activeSelf;
		m_hurryButton.SetActive(show);

		if (show && !wasShown && OnHurryButtonActivated != null)
		{
			OnHurryButtonActivated(m_hurryButton);
		}
	}

	/// <summary>
	/// Sent by the hurry button.
	/// </summary>
	void OnHurryClicked()
	{
		Control.HurryItem();
	}
}
