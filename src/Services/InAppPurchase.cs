using UnityEngine;
using System;
using System.Collections.Generic;
using ServiceStandIns;

/// <summary>
/// A package as the store sells it: its id and the price in the player's currency.
/// </summary>
public class IAPServerPackage
{
	private string m_id;
	private string m_formattedPrice;
	private double m_price;
	private string m_currencyCode;

	public IAPServerPackage(string id, string formattedPrice, double price, string currencyCode)
	{
		m_id = id;
		m_formattedPrice = formattedPrice;
		m_price = price;
		m_currencyCode = currencyCode;
	}

	public string Id
	{
		get { return m_id; }
	}

	public string FormattedPrice
	{
		get { return m_formattedPrice; }
	}

	public double Price
	{
		get { return m_price; }
	}

	public string CurrencyCode
	{
		get { return m_currencyCode; }
	}
}

/// <summary>
/// The game's side of the platform store: asks for the packages' prices and runs purchases,
/// reporting each outcome through its events.
/// </summary>
public class InAppPurchase : MonoBehaviour
{
	public Action<IAPServerPackage[]> OnIAPPackageReceived;
	public Action<string, string> OnItemPurchaseSuccessful;
	public Action<string> OnItemPurchaseFail;
	public Action<string> OnItemPurchaseCancelled;
	public Action<string, string> OnItemPurchaseFinalised;

	private static InAppPurchase s_instance;

	public static InAppPurchase Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("InAppPurchase");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<InAppPurchase>();
			}
			return s_instance;
		}
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public bool BillingSupported
	{
		get { return BillingStore.Supported; }
	}

	public void RetrievePackageData(string[] packageIds)
	{
		List<BillingStore.Product> products = BillingStore.QueryProducts(packageIds);
		IAPServerPackage[] packages = new IAPServerPackage[products.Count];
		for (int i = 0; i < products.Count; ++i)
		{
			packages[i] = new IAPServerPackage(products[i].Id, products[i].FormattedPrice, products[i].Price, products[i].Currency);
		}
		if (OnIAPPackageReceived != null)
		{
			OnIAPPackageReceived(packages);
		}
	}

	/// <summary>
	/// Runs the purchase of a ServerIAPProcess: the store either takes the payment (success, then
	/// finalised) or refuses it (fail).
	/// </summary>
	public void ProcessPurchase(ServerProcess process)
	{
		ServerIAPProcess iapProcess = process as ServerIAPProcess;
		if (iapProcess == null)
		{
			return;
		}

		string error;
		string receipt = BillingStore.Purchase(iapProcess.ProductId, out error);
		if (receipt == null)
		{
			if (OnItemPurchaseFail != null)
			{
				OnItemPurchaseFail(error);
			}
			return;
		}

		if (OnItemPurchaseSuccessful != null)
		{
			OnItemPurchaseSuccessful(iapProcess.ProductId, receipt);
		}
		if (OnItemPurchaseFinalised != null)
		{
			OnItemPurchaseFinalised(iapProcess.ProductId, receipt);
		}
	}
}
