using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special offer shown on entering the town: the bundle's name, price and items. Buying goes
/// through the store like any package; once the store reports the purchase, the offer is
/// delivered with CmdSpecialOfferPurchase.
/// </summary>
public class SpecialOfferPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel;

	[SerializeField]
	private UILabel m_priceLabel;

	[SerializeField]
	private UILabel m_savingLabel;

	[SerializeField]
	private UILabel[] m_itemLabels;

	private IAPSpecialPackageData m_data;
	private List<EquipmentItem> m_items;
	private ConfirmPopup m_popup;
	private ServerIAPProcess m_serverProcess;

	public IAPSpecialPackageData Data
	{
		get { return m_data; }
	}

	public void SetSpecialOffer(string specialOfferID, List<EquipmentItem> items)
	{
		foreach (IAPSpecialPackageData offer in MonoSingleton<App>.Instance.GameDB.GetSpecialOffers())
		{
			if (offer.id == specialOfferID)
			{
				m_data = offer;
			}
		}

		m_items = items;
		MonoSingleton<App>.Instance.LRPlayer.SpecialOfferManager.SetPackageOffered(m_data.id, false);

		m_titleLabel.text = StringLocalisation.Localise(m_data.packageName);
		m_priceLabel.text = m_data.priceUSD.ToString("0.00");
		m_savingLabel.text = Mathf.RoundToInt(m_data.SavingPercent).ToString() + "%";

		for (int i = 0; i < m_itemLabels.Length; i++)
		{
			bool hasItem = (items != null && i < items.Count && items[i] != null);
			m_itemLabels[i].gameObject.SetActive(hasItem);

			if (hasItem)
			{
				m_itemLabels[i].text = StringLocalisation.Localise(items[i].name);
			}
		}

		m_popup = GetComponent<ConfirmPopup>();
		m_popup.OnConfirm = OnBuy;
		m_popup.OnCancel = OnDecline;
	}

	private void OnBuy(ConfirmPopup popup)
	{
		InAppPurchase.Instance.OnItemPurchaseSuccessful += OnItemPurchaseSuccessful;
		InAppPurchase.Instance.OnItemPurchaseFail += OnItemPurchaseEnded;
		InAppPurchase.Instance.OnItemPurchaseCancelled += OnItemPurchaseEnded;

		m_serverProcess = new ServerIAPProcess(InAppPurchase.Instance.ProcessPurchase, m_data.id, 1, OnPurchaseWaitCancelled);
		MonoSingleton<App>.Instance.TriggerProcess(m_serverProcess);
	}

	private void OnDecline(ConfirmPopup popup)
	{
		popup.Close();
	}

	private void OnItemPurchaseSuccessful(string packageId, string transactionReceipt)
	{
		if (packageId != m_data.id)
		{
			return;
		}

		EndPurchase();

		CmdSpecialOfferPurchase cmd = new CmdSpecialOfferPurchase();
		cmd.data = m_data;
		cmd.Items = m_items;
		cmd.Success = true;
		cmd.Execute();
		MonoSingleton<App>.Instance.LRPlayer.SpecialOfferManager.SetPackageOffered(m_data.id, true);

		m_popup.Close();
	}

	private void OnItemPurchaseEnded(string error)
	{
		EndPurchase();
	}

	private void OnPurchaseWaitCancelled(ConfirmPopup popup)
	{
		EndPurchase();
	}

	private void EndPurchase()
	{
		InAppPurchase.Instance.OnItemPurchaseSuccessful -= OnItemPurchaseSuccessful;
		InAppPurchase.Instance.OnItemPurchaseFail -= OnItemPurchaseEnded;
		InAppPurchase.Instance.OnItemPurchaseCancelled -= OnItemPurchaseEnded;

		if (m_serverProcess != null)
		{
			m_serverProcess.ClosePopup();
			m_serverProcess.Finalise();
			m_serverProcess = null;
		}
	}
}
