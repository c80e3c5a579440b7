/*
 * Drives the in-combat revive button. Each frame, Update counts player squad members waiting for
 * revival; when that count changes, it rewrites the raider and amber cost labels and plays the
 * alarm or hides the button. It also fills the timer gauge from the combat controller's revive
 * timer. ReviveRaiders spends amber to revive everyone or, when the player cannot afford it, opens
 * the purchase menu and pauses the game timer; Update retries once no menu is active and then
 * unpauses. The click and toggle flags are cleared at the end of every Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReviveButtonLogic : MonoBehaviour
{
	[SerializeField]
	private GameObject m_healButton;

	[SerializeField]
	private UILabel m_raidersLabel;

	[SerializeField]
	private UILabel m_reviveCostLabel;

	[SerializeField]
	private UISprite m_timerGauge;

	[SerializeField]
	private ParticleSystem m_reviveAlarm;

	/// <summary>
	/// Fetched lazily in Update, and fetched again while the list is still empty.
	/// </summary>
	private List<CombatGroup> m_squads = new List<CombatGroup>();

	/// <summary>
	/// Holds the count from the last Update. The FreeCost setter writes -1, which no real count
	/// matches, to force a label refresh.
	/// </summary>
	private int m_numRaidersToRevive;

	private bool m_isWaitingForIAP;

	private bool m_hasClickedReviveButton;

	private bool m_hasToggledReviveButton;

	private bool m_freeCostRevive;

	private bool m_toggleButton;

	public GameObject HealButton
	{
		get
		{
			return m_healButton;
		}
	}

	public bool ShouldDisableHealButton
	{
		get
		{
			return !m_hasClickedReviveButton && !m_hasToggledReviveButton;
		}
	}

	public bool FreeCost
	{
		get
		{
			return m_freeCostRevive;
		}
		// Turning the free revive on updates the cost label at once; turning it off makes the next
		// Update rewrite the label with the real cost.
		set
		{
			m_freeCostRevive = value;
			if (m_freeCostRevive)
			{
				m_reviveCostLabel.text = "[amber] " + StringLocalisation.Localise("STRING_FREE");
			}
			else
			{
				m_numRaidersToRevive = -1;
			}
		}
	}

	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}

	private void PlayAlarm()
	{
		m_reviveAlarm.gameObject.SetActive(true);
		m_reviveAlarm.Clear();
		m_reviveAlarm.Play();
	}

	private void Update()
	{
		if (m_squads.Count == 0)
		{
			m_squads = CombatController.GetInstance().GetPlayerGroups();
		}
		// Labels and alarm change only on a count change: 0 to 2 plays the alarm, and 2 to 0 hides
		// the button.
		int numRaidersToRevive = m_numRaidersToRevive;
		m_numRaidersToRevive = 0;
		for (int i = 0; i < m_squads.Count; i++)
		{
			List<CombatEntity> members = m_squads[i].GetMembers();
			for (int j = 0; j < members.Count; j++)
			{
				if (members[j].WaitingForRevival)
				{
					m_numRaidersToRevive++;
				}
			}
		}
		if (m_numRaidersToRevive != numRaidersToRevive)
		{
			m_raidersLabel.text = "[refugee]" + m_numRaidersToRevive;
			if (FreeCost)
			{
				m_reviveCostLabel.text = "[amber] " + StringLocalisation.Localise("STRING_FREE");
			}
			else if (m_numRaidersToRevive > 0)
			{
				m_reviveCostLabel.text = "[amber]" + CombatController.GetInstance().GetCostToReviveRaiders(m_numRaidersToRevive);
			}
			else
			{
				m_reviveCostLabel.text = "[amber]0";
			}
			if (m_numRaidersToRevive == 0)
			{
				DeactivateHealButton();
			}
			else
			{
				PlayAlarm();
			}
		}
		if (m_numRaidersToRevive > 0)
		{
			// For example, a timer of 5 against a ReviveTimer rule of 10 fills half the gauge.
			m_timerGauge.fillAmount = CombatController.GetInstance().ReviveRaidersTimer / MonoSingleton<App>.Instance.GameDB.Combat.Rules.ReviveTimer;
		}
		else
		{
			m_timerGauge.fillAmount = 0f;
		}
		// After the purchase menu closes, the cost is recomputed for the current count. If it is
		// still unaffordable, nothing is spent, but the timer is unpaused anyway.
		if (m_isWaitingForIAP && !MenuManager.Instance.HasMenuActive)
		{
			m_isWaitingForIAP = false;
			int num = (FreeCost ? 0 : CombatController.GetInstance().GetCostToReviveRaiders(m_numRaidersToRevive));
			if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, num))
			{
				CombatController.GetInstance().ReviveKnockedOutRaiders();
				MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, num, Currencies.ExpenditureContext.IngameRaiderRevive, string.Empty, 0);
				m_toggleButton = false;
				m_healButton.SetActive(false);
			}
			MonoSingleton<App>.Instance.GameTimer.Pause(false);
		}
		// Cleared each frame, so ShouldDisableHealButton only reflects clicks or toggles made
		// since the last Update.
		m_hasClickedReviveButton = false;
		m_hasToggledReviveButton = false;
	}

	private void ToggleHealButton()
	{
		m_hasToggledReviveButton = true;
		// The toggle opens the button only while someone is waiting for revival; otherwise it
		// forces the button closed.
		m_toggleButton = m_numRaidersToRevive > 0 && !m_toggleButton;
		m_healButton.SetActive(m_toggleButton);
	}

	public void DeactivateHealButton()
	{
		m_toggleButton = false;
		m_healButton.SetActive(false);
	}

	private void ReviveRaiders()
	{
		// m_hasClickedReviveButton is reset each Update, so this allows at most one revive attempt
		// per frame.
		if (!m_hasClickedReviveButton)
		{
			m_hasClickedReviveButton = true;
			int num = (FreeCost ? 0 : CombatController.GetInstance().GetCostToReviveRaiders(m_numRaidersToRevive));
			if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, num))
			{
				CombatController.GetInstance().ReviveKnockedOutRaiders();
				MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, num, Currencies.ExpenditureContext.IngameRaiderRevive, string.Empty, 0);
				m_toggleButton = false;
				m_healButton.SetActive(false);
			}
			else
			{
				MenuManager.Instance.OpenIAPMenu((GameObject)null, Currencies.ExpenditureContext.IngameRaiderRevive, false);
				MonoSingleton<App>.Instance.GameTimer.Pause(true);
				m_isWaitingForIAP = true;
			}
		}
	}
}
