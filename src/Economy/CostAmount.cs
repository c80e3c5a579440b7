/*
 * Keeps a currency and an amount and mirrors them onto an optional icon sprite and label. Setup
 * picks the sprite and then calls SetAmount, so both fields are stored even when neither widget is
 * assigned.
 */
using UnityEngine;

/// <summary>
/// Shows a price: the currency's icon and the amount.
/// </summary>
public class CostAmount : MonoBehaviour
{
	public const string GOLD_ICON_TEX_NAME = "ui_map_miss_amber";
	private const string kIconPrefix = "ui_map_miss_";

	[SerializeField] private UILabel m_amountLabel = null;
	[SerializeField] private UISprite m_currencyIcon = null;

	private Currencies.Type m_currency = Currencies.Type.Silver;
	private int m_amount;

	public Currencies.Type Currency
	{
		get { return m_currency; }
	}

	public int Amount
	{
		get { return m_amount; }
	}

	public void Setup(Currencies.Type currency, int amount)
	{
		m_currency = currency;
		if (m_currencyIcon != null)
		{
			// Amber uses its fixed sprite name. Every other currency builds the name from the
			// prefix plus its lowercased enum name, so Silver gives "ui_map_miss_silver".
			m_currencyIcon.spriteName = currency == Currencies.Type.Amber ? GOLD_ICON_TEX_NAME : kIconPrefix + currency.ToString().ToLower();
		}
		SetAmount(amount);
	}

	public void SetAmount(int amount)
	{
		m_amount = amount;
		if (m_amountLabel != null)
		{
			m_amountLabel.text = amount.ToString();
		}
	}
}
