/*
 * Shows one trader stock entry, with title, icon, cost, quantity, glow and sale marker, and keeps
 * its current price, quantity and stock state. SetItem fills every field from the item data and
 * then calls SetPrice. Refresh updates price and quantity, and redoes the full setup only when the
 * item type has changed. Cost colour and the discount label depend on the player's balance and on
 * whether the trader manager reports the item on sale. The buy button raises a static event
 * carrying this entry.
 */
using UnityEngine;

public class TraderGridItem : GridItem
{
    [SerializeField] private UILabel m_titleLabel = null;
	[SerializeField] private UISprite m_costIcon = null;
	[SerializeField] private UILabel m_costLabel = null;
	[SerializeField] private UISprite m_quantiyIcon = null;
	[SerializeField] private UILabel m_quantityLabel = null;
	[SerializeField] private UISlicedSprite m_itemIcon = null;
    [SerializeField] private GameObject m_greyout = null;
	[SerializeField] private Color m_canAffordColour;
	[SerializeField] private Color m_promotionCanAffordColour;
	[SerializeField] private Color m_cantAffordColour;
	[SerializeField] private UISlicedSprite m_ItemGlowSprite = null;
	[SerializeField] private UISlicedSprite m_ItemGlowFrame = null;
	[SerializeField] private GameObject m_itemGlowGO = null;
	[SerializeField] private GameObject m_promotionGlowFX = null;
	[SerializeField] private UILabel m_discountLabel = null;
	
	// Properites
	public TraderItemData	Data { get { return m_item; } }
	public int				Price { get { return m_price; } }
	public int				Quantity { get { return m_quantity; } }
	public bool				IsInStock { get { return m_inStock; } }

	public static System.Action<TraderGridItem> OnActionButtonEvent;
	
	// Private member data
	private TraderItemData m_item;
	private int m_price = 0;
	private int m_quantity = 0;
	/// <summary>
	/// Remembers the type the display was built for, so Refresh can detect a changed type.
	/// </summary>
	private TraderItemType m_itemType = 0;
	private bool m_inStock = true;

	public void SetItem( TraderItemData data)
	{
		m_item = data;
		m_itemType = data.itemType;

        m_titleLabel.text = StringLocalisation.Localise(data.name);
		
		m_itemIcon.spriteName = data.Icon;
		m_itemIcon.atlas = data.IconAtlas;

		// Amber items show the amber icon; any other currency shows the silver one.
		m_costIcon.spriteName = data.currency == Currencies.Type.Amber ? "ui_map_miss_amber" : "ui_map_miss_silver";
		m_quantiyIcon.spriteName = data.QuantityIcon;

		// Common items hide the quantity icon and label entirely.
		if( m_item.itemType == TraderItemType.Common )
		{
			m_quantiyIcon.enabled = false;
			m_quantityLabel.enabled = false;
		}

		SetItemColor();

		// The quantity starts at 0 until Refresh supplies one.
		SetPrice((int)data.price,0);
		m_promotionGlowFX.SetActive( MonoSingleton<TreeManager>.Instance.TraderManager.OnSale( data ) );
	}

	public void Refresh( int price, int quantity)
	{
		// Form ok..but we need to polymorph
		if ( m_itemType != m_item.itemType ) {
			SetItem(m_item);
		}

		SetPrice(price,quantity);
		m_promotionGlowFX.SetActive( MonoSingleton<TreeManager>.Instance.TraderManager.OnSale( m_item ) );
	}

	void SetItemColor()
	{
		// Get item
		EquipmentItem item = m_item.gameItem as EquipmentItem;
		// Items that are not equipment keep the glow as it is.
		if ( item == null ) {
			return;
		}

		// Standard and Default equipment gets no glow. Any other category turns the glow on and
		// tints it, and a category not listed in the switch stays white.
		bool showWhiteItem = ( item.equipmentItemCategory == EEquipmentItemCategory.Standard || 
		                       item.equipmentItemCategory == EEquipmentItemCategory.Default );

		// And show or hide.
		m_itemGlowGO.SetActive( !showWhiteItem );

		// Early out
		if ( showWhiteItem ) {
			return;
		}

		Color typeColour = Color.white;
		switch( item.equipmentItemCategory ) {
		    case EEquipmentItemCategory.Enchanted:
			    typeColour = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
			    break;
		    case EEquipmentItemCategory.Master:
			    typeColour = App.Instance.ArtDB.Colours.MasterItemHighlight;
			    break;
		    case EEquipmentItemCategory.Legendary:
			    typeColour = App.Instance.ArtDB.Colours.LegendaryItemHighlight;
			    break;
		}
		m_ItemGlowSprite.color = typeColour;
		m_ItemGlowFrame.color = typeColour;
	}
	
	public void SetPrice(int price, int quantity)
	{
		// A price of 0 shows the localised free text, -1 shows "-", and anything else goes through
		// PriceAsString.
		m_costLabel.text = price == 0 ? StringLocalisation.Localise("STRING_FREE") : price == -1 ? "-" : PriceAsString(price);

		// For Master and Enchanted items, the quantity label shows how many characters the item
		// would benefit, or "-" when out of stock.
		if ( Data.itemType == TraderItemType.Master || Data.itemType == TraderItemType.Enchanted ) {
			if( m_inStock )
			{
				EquipmentItem item = Data.gameItem as EquipmentItem;
				m_quantityLabel.text = item.getNumberOfCharactersInTreeThatWouldBenefitFromThisItem().ToString();
			}
			else
			{
				m_quantityLabel.text = "-";
			}
		}
		else
		{
			// For other types, a negative price marks the trader as full; otherwise the quantity
			// is formatted like a price.
			m_quantityLabel.text = price < 0 ? StringLocalisation.Localise("STRING_TRADER_FULL") : PriceAsString(quantity);
		}

		m_price = price;
		m_quantity = quantity;
		
		bool canAfford = App.Instance.LRPlayer.Currencies.CanAffordToSpend(m_item.currency, price);
		bool onSale = MonoSingleton<TreeManager>.Instance.TraderManager.OnSale(m_item);
		
		// Being unable to afford takes precedence over the sale colour.
		Color costColour = (!canAfford) ? m_cantAffordColour : onSale ? m_promotionCanAffordColour : m_canAffordColour;

		m_discountLabel.gameObject.SetActive(onSale);
		// The promo value is a price factor, so 0.75 becomes (0.75-1)*100, which is -25, and the
		// label reads "-25%".
		if(onSale) 
			m_discountLabel.text = (((App.Instance.GameDB.PromoPriceData.TraderPricePromoDiscount-1f)*100f)).ToString() + "%";

		m_costLabel.color = costColour;
	}

	public void InStock(bool v)
	{
		m_inStock = v;
		// The grey overlay is shown exactly when the item is out of stock.
		m_greyout.SetActive( !v );
	}
	
	public void OnBuy()
	{
		if (OnActionButtonEvent != null)
		{
			OnActionButtonEvent(this);
		}
	}
	
	
	// Overrides
	public override void SelectItem()
	{
		base.SelectItem();
		
		if ( !m_inStock ) {
			// Out-of-stock entries can still be selected, but their action buttons are switched
			// off.
			SwichActionButtons(false);
		}
	}
	
	private string PriceAsString(int n)
	{
		// Numbers below 10000 are shown in full. Larger ones are truncated to one decimal of
		// thousands, for example 12345 gives floor(123.45)=123, then 12.3, shown as "12.3k".
		if(n < 10000) { return n.ToString(); }
		
		return ((Mathf.Floor(n/100.0f)/10.0f)).ToString() + "k";
	}
	
}
