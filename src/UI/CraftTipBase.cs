using UnityEngine;

/// <summary>
/// Base of the tips suggesting to unlock a crafting slot. Confirming one points at the next slot
/// to unlock in the open craft panel; the tip is completed once a slot is unlocked there, and the
/// pointer goes when the panel closes.
/// </summary>
public abstract class CraftTipBase : SpendingTip
{
	private CraftPanelContent m_craftPanel;

	protected CraftTipBase(string key) : base(key)
	{
	}

	protected override void OnTipConfirmed()
	{
		m_craftPanel = MenuManager.Instance.FunctionMenuAnchor.GetComponentInChildren<CraftPanelContent>();

		if (m_craftPanel == null)
		{
			return;
		}

		GameObject slot = m_craftPanel.NextUnlockableSlot();

		if (slot != null)
		{
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(slot);
		}

		m_craftPanel.OnSlotUnlocked += OnSlotUnlocked;
		m_craftPanel.OnMenuClosing += OnCraftPanelClosing;
	}

	private void OnSlotUnlocked()
	{
		StopPointing();
		MarkAsCompleted();
	}

	private void OnCraftPanelClosing()
	{
		StopPointing();
	}

	private void StopPointing()
	{
		m_craftPanel.OnSlotUnlocked -= OnSlotUnlocked;
		m_craftPanel.OnMenuClosing -= OnCraftPanelClosing;
		m_craftPanel = null;

		MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
	}
}
