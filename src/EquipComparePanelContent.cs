/*
 * Builds and runs the screen that compares one trader equipment item across the characters who
 * could equip it, and handles buying it for a chosen character. On opening, it clears the previous
 * page, lists the candidate characters, sorts them and adds one compare widget per character to a
 * grid. A buy request from a widget is accepted only while no purchase effect is playing. If the
 * player can afford the item, it plays an effect and raises OnBuy. Otherwise it offers a gold
 * exchange or the store. When the effect ends or the menu goes back, the effect is removed and
 * OnBuyFxCompleted is raised.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipComparePanelContent : PanelContent {
	[SerializeField]
	GameObject m_pagePrefab;	// Grid page prefab.

	[SerializeField]
	GameObject m_traderCompareItemPrefab;

	[SerializeField] GameObject m_dragPanel;

	/// <summary>
	/// Played on purchase for any category other than Master; the Master category uses the prefab
	/// below.
	/// </summary>
	[SerializeField] GameObject m_equipEnchantedFxPrefab = null;
	[SerializeField] GameObject m_equipMasterFxPrefab = null;

	GameObject m_gridPage;
	Transform m_gridPageContent;

	// Events fired
	public static System.Action<TraderGridItem,Character>	OnBuy;
	/// <summary>
	/// Raised from Back whether the purchase effect finished or the menu was left some other way.
	/// </summary>
	public static System.Action<TraderGridItem> OnBuyFxCompleted = null;

	private void FireOnBuy(Character c)
	{
		if (OnBuy != null) {
			OnBuy(m_traderItem,c);
		}
	}
	/// <summary>
	/// Widgets created for the current page, kept so the next opening can destroy them before
	/// rebuilding.
	/// </summary>
	List<GameObject> m_pageItems 		= new List<GameObject>();

	EquipmentItem m_item;
	TraderGridItem m_traderItem;

	/// <summary>
	/// Non-null while a purchase effect is playing; OnBuyItem ignores further buy requests until
	/// Back clears it.
	/// </summary>
	GameObject m_buyItemFx = null;

	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();

		m_traderItem = DataObject as TraderGridItem;
		m_item = m_traderItem.Data.gameItem as EquipmentItem;


		// Before we do anything we should make sure any previous page of Equipment Items didn't get left behind
		// by checking for a page.
		UIDraggablePanel draggablePanel = m_dragPanel.GetComponent<UIDraggablePanel>();

		UIGrid equipmentGrid = m_dragPanel.GetComponent<UIGrid>();

		// DestroyImmediate removes the old widgets and page at once, so the grid repositioned
		// below only sees the new children.
		foreach ( GameObject item in m_pageItems ) {
			DestroyImmediate(item);
		}
		m_pageItems.Clear();

		if ( m_gridPage != null ) {
			DestroyImmediate(m_gridPage);
			m_gridPage = null;
		}


		// Create a page and reset everything to go to the start.
		m_gridPage = Instantiate(m_pagePrefab) as GameObject;

		m_gridPage.transform.parent = m_dragPanel.transform;
		
		m_gridPage.transform.localScale = Vector3.one;
		m_gridPage.transform.localPosition = Vector3.zero;

		m_gridPageContent = m_gridPage.transform.FindChild("Content");


		List<Character> characters = new List<Character>();
		characters = MonoSingleton<App>.Instance.CharacterManager.ListCharactersToEquip(m_item);
		// The comparer puts the character the item helps most first, for example a character it
		// benefits before one it does not; DefaultSort breaks ties.
		ObjectUtility.BubbleSort(characters, SortByWhoWouldBenefitTheMost);

		foreach (Character character in characters) {
			GameObject itemGO = CreateItem(character);
			itemGO.transform.parent = m_gridPageContent;
			itemGO.transform.localScale = Vector3.one;
			itemGO.transform.localPosition = Vector3.zero;

			m_pageItems.Add(itemGO);
		}

		// Lays out the new children, then scrolls the panel back to its start.
		equipmentGrid.Reposition();

		draggablePanel.ResetPosition();

	}

	protected override bool OnMenuLoaded()
	{
		// The subscription is paired with the removal in OnMenuExit, so buy events reach this
		// panel only while the menu is loaded.
		EquipCompareMenuItem.OnBuy += OnBuyItem;
		return base.OnMenuLoaded();
	}
	protected override void OnMenuExit()
	{
		EquipCompareMenuItem.OnBuy -= OnBuyItem;
		base.OnMenuExit();
	}

	GameObject CreateItem(Character character)
	{
		// Create prefab then assign to list
		GameObject itemGO = Instantiate(m_traderCompareItemPrefab) as GameObject;

		// Set up the component.
		GridItem itemComponent = itemGO.GetComponent<GridItem>();
		// The widget stores only the item id; UpdateItem resolves the equipment again from GameDB
		// using this id.
		itemComponent.m_itemName = m_item.id;


		// Setup the item.
		int price = 0;
		if ( m_traderItem != null ) {
			price = m_traderItem.Price;
		}
		UpdateItem(itemGO, character, price, m_traderItem.Data.currency);

		return itemGO;
	}

	protected void UpdateItem(GameObject itemGO, Character character, int price, Currencies.Type currency)
	{
		EquipCompareMenuItem widget = itemGO.GetComponent<EquipCompareMenuItem>();

		EquipmentItem equipment = App.Instance.GameDB.QueryItem<EquipmentItem>(itemGO.GetComponent<GridItem>().m_itemName);

		widget.Setup(equipment, price, currency, character);

	}

	void OnBuyItem(EquipCompareMenuItem item)
	{
		if (m_buyItemFx != null)
			return;

		EquipmentItem equipmentItem = item.Equipment;

		// The price is checked in the item's own currency first; only a shortfall leads to the
		// exchange or store paths below.
		if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(m_traderItem.Data.currency, m_traderItem.Price))
		{
			BuyItem(item);
		}
		else
		{

			// Tells the store which purchase caused the shortfall; item types other than Enchanted
			// and Master leave it Invalid.
			Currencies.ExpenditureContext context = Currencies.ExpenditureContext.Invalid;
			switch(m_traderItem.Data.itemType)
			{
				case TraderItemType.Enchanted: context = Currencies.ExpenditureContext.TraderEnchantedEquipment; break;
				case TraderItemType.Master: context = Currencies.ExpenditureContext.TraderMasteredEquipment; break;
			}

			if(m_traderItem.Data.currency == Currencies.Type.Silver)
			{
				int equivAmber;
                int requiredGold = App.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(m_traderItem.Price, out equivAmber);
                ConfirmPopup popup = null;
                popup = ConfirmPopup.ShowGoldExchangePopup(
                    equivAmber,
                    0,
                    0,
                    requiredGold,
                    (Confirm) => {
                        // On confirm, the required gold is checked against the Amber balance.
                        // Mixed payment is allowed only for the duration of the BuyItem call,
                        // which includes any OnBuy handlers.
                        if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, requiredGold))
                        {
                            App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;
                            popup.Close();
                            BuyItem(item);
                            App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
                        }
                        else
                        {
                            // Short of Amber as well, the player is sent to the store with the
                            // expenditure context.
                            MenuManager.Instance.OpenIAPMenu(gameObject, context);
                        }
                    },
                    null
                );
			}
			else
			{
				MenuManager.Instance.OpenIAPMenu(gameObject, context);
			}
		}
	}

	void BuyItem(EquipCompareMenuItem item)
	{
		GameObject fxPrefab = m_equipEnchantedFxPrefab;
		// The equipment's category, not the trader item type, picks the effect.
		if( item.Equipment.equipmentItemCategory == EEquipmentItemCategory.Master )
		{
			fxPrefab = m_equipMasterFxPrefab;
		}

		m_buyItemFx = Instantiate(fxPrefab) as GameObject;
		m_buyItemFx.transform.position = item.EquipFXAnchor.position;

		// Back is scheduled for when the particle system's duration has elapsed, and OnBuy is
		// raised at once, while the effect plays.
		Invoke("OnBuyItemFXFinished", m_buyItemFx.particleSystem.duration);
		FireOnBuy(item.Character);
	}

	void OnBuyItemFXFinished()
	{
		Back();
	}

	protected override void Back()
	{
		// Clearing the effect reopens the panel to buy requests. Cancelling the pending Invoke
		// stops a manual Back from being followed by a second one when the timer ends.
		Destroy(m_buyItemFx);
		m_buyItemFx = null;

		CancelInvoke("OnBuyItemFXFinished");

		base.Back();

		if(OnBuyFxCompleted != null)
		{
			OnBuyFxCompleted(m_traderItem);
		}
	}



	// Sorting for better character confirmation
	int SortByWhoWouldBenefitTheMost( Character p1, Character p2 ) {

		Character betterOne = m_item.MostBeneficialTo( p1, p2 );

		if (betterOne == null) {
			return DefaultSort( p1, p2 );
		}

		// A negative result puts p1 before p2, so the character MostBeneficialTo picks comes
		// first.
		if ( betterOne == p1 ) {
			return -1;
		}

		return 1;

	}

	/// <summary>
	/// A null character sorts last. Otherwise the higher CharacterData.Level comes first, for
	/// example level 12 before level 9. At equal level, a hero goes before a non-hero, and two
	/// heroes or two non-heroes count as equal.
	/// </summary>
	int DefaultSort (Character p1, Character p2)
	{
		// level
		if (p1 == null)
			return 1;
		else if (p2 == null)
			return -1;

		if (p1.CharacterData.Level > p2.CharacterData.Level)
			return -1;
		else if (p1.CharacterData.Level < p2.CharacterData.Level)
			return 1;
		
		// Character visible... heroes before followers?
		if (p1.IsHero() && p2.IsHero()) 
		{
			return 0;
		} else if ( p1.IsHero() )
		{
			return -1;
		}
		else if ( p2.IsHero() )
		{
			return 1;
		} else 
		{
			// Both visible followers, so order doesn't matter (or at least, not worth the effort to differentiate)
			return 0;
		}
	}

}
