/*
 * Drives the wishing-well panel, which lets the player spend either amber or tokens on a random
 * equipment item. OnMenuOpened picks the currency from the id of the hosting menu. It fills the
 * matching reward row, cost and balance labels, and caches the currency and cost in fields. OnWish
 * reuses those cached values to spend the currency, record the pending item and start the well's
 * animation. The static animation-end handler then restores the camera, commands, status bar and
 * map panel, and opens the reward popup. The reward-selection handlers only move a single
 * selection highlight and fill the info panel with fixed string keys.
 */
using UnityEngine;

public class MainPanelWishingWellContent : PanelContent
{
	[SerializeField]
	private UILabel m_LabelPanelTitle;
	
	[SerializeField]
	private UILabel m_LabelCurrentCurrencyAmount;
	[SerializeField]
	private UILabel m_LabelCurrencyCostAmount;

	[SerializeField]
	private UILabel m_LabelDescription;
	
	//token specific
	[SerializeField]
	private GameObject m_TokenRewardsGO;

	[SerializeField]
	private UISlicedSprite m_TokenReawardAGlow;
	[SerializeField]
	private UILabel m_TokenReawardALabel;
	[SerializeField]
	private UISlicedSprite m_TokenReawardBGlow;
	[SerializeField]
	private UILabel m_TokenReawardBLabel;
	[SerializeField]
	private UISlicedSprite m_TokenReawardCGlow;
	[SerializeField]
	private UILabel m_TokenReawardCLabel;

	[SerializeField]
	private GameObject m_tokenRewardASelectHighlight;
	[SerializeField]
	private GameObject m_tokenReardBSelectHighlight;
	[SerializeField]
	private GameObject m_tokenRewardCSelectHighlight;
	
	
	//amber specific
	[SerializeField]
	private GameObject m_AmberRewardsGO;

	[SerializeField]
	private UISlicedSprite m_AmberReawardAGlow;
	[SerializeField]
	private UILabel m_AmberReawardALabel;
	[SerializeField]
	private UISlicedSprite m_AmberReawardBGlow;
	[SerializeField]
	private UILabel m_AmberReawardBLabel;
	[SerializeField]
	private UISlicedSprite m_AmberReawardCGlow;
	[SerializeField]
	private UILabel m_AmberReawardCLabel;
	[SerializeField]
	private UISlicedSprite m_AmberReawardDGlow;
	[SerializeField]
	private UILabel m_AmberReawardDLabel;

	[SerializeField]
	private GameObject m_AmberRewardASelectHightlight;
	[SerializeField]
	private GameObject m_AmberRewardBSelectHighlight;
	[SerializeField]
	private GameObject m_AmberRewardCSelectHightlight;
	[SerializeField]
	private GameObject m_AmberRewardDSelectHighlight;

	//footer ikuff
	[SerializeField]
	private GameObject m_wishButton;
	[SerializeField]
	private GameObject m_wishButtonDisabled;


	/// <summary>
	/// Set by OnMenuOpened and read by OnWish, so a wish always uses the currency and cost that
	/// were shown when the menu last opened.
	/// </summary>
	Currencies.Type m_currency;
	int m_cost;
	WishingWell m_building;


	/// <summary>
	/// Raised at the end of every OnMenuOpened, after the labels and buttons are set up.
	/// </summary>
	public static System.Action OnMenuOpenedEvent;
	/// <summary>
	/// Raised on a paid wish before the animation starts; the argument is true for an amber wish
	/// and false for a token wish.
	/// </summary>
	public static System.Action<bool> OnWishEvent;


#region Showcase events
	
	/// <summary>
	/// Highlights the first reward in whichever row is visible and shows its info text; B and C
	/// work the same way, and D exists only in the amber row.
	/// </summary>
	public void OnRewardASelected ()
	{
		SetSelected(wishingWithAmber ?
			m_AmberRewardASelectHightlight : 
			m_tokenRewardASelectHighlight);

		string title = "STRING_CRAFTED_ITEM";
		string description = "STRING_CRAFTED_DESCRIPTION_WELL";

		InfoPanel.SetContent(title, description);
		InfoPanel.ShowContent();
	}
	
	
	private void OnRewardBSelected ()
	{
		SetSelected(wishingWithAmber ?
			m_AmberRewardBSelectHighlight :
			m_tokenReardBSelectHighlight);

		string title = "STRING_MASTER_ITEM";
		string description = "STRING_MASTER_DESCRIPTION_WELL";
		
		InfoPanel.SetContent(title, description);
		InfoPanel.ShowContent();
	}


	private void OnRewardCSelected ()
	{
		SetSelected(wishingWithAmber ?
			m_AmberRewardCSelectHightlight :
			m_tokenRewardCSelectHighlight);
		
		string title = "STRING_ENCHANTED_ITEM";
		string description = "STRING_ENCHANTED_DESCRIPTION_WELL";
		
		InfoPanel.SetContent(title, description);
		InfoPanel.ShowContent();
	}


	private void OnRewardDSelected ()
	{
		SetSelected(m_AmberRewardDSelectHighlight);
		
		string title = "STRING_LEGENDARY_ITEM";
		string description = "STRING_LEGENDARY_DESCRIPTION_WELL";
		
		InfoPanel.SetContent(title, description);
		InfoPanel.ShowContent();
	}

	/// <summary>
	/// Holds the one highlight that is active now, so selecting another reward turns the old one
	/// off first; null means nothing is selected yet.
	/// </summary>
	private GameObject currentlySelected = null;
	/// <summary>
	/// A null argument only clears the current highlight, because both activation steps are
	/// guarded.
	/// </summary>
	private void SetSelected(GameObject rewardHiglight)
	{
		if (currentlySelected != null) currentlySelected.SetActive(false);
		currentlySelected = rewardHiglight;
		if (currentlySelected != null) currentlySelected.SetActive(true);
	}

#endregion

#region Overrides

	bool wishingWithAmber;
	/// <summary>
	/// OnWish depends on this running first, because it sets m_building, m_currency and m_cost.
	/// </summary>
	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();
		
		// The panel's data object must be a WishingWell; any other type leaves m_building null,
		// and GetCachedWishCost below then fails.
		m_building = DataObject as WishingWell;

		// The primary building menu means amber and any other menu id means tokens, so the same
		// content serves both menus.
		wishingWithAmber = Menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu;//amber!
		if(wishingWithAmber)
		{
			m_AmberRewardsGO.SetActive(true);
			m_TokenRewardsGO.SetActive(false);
			
			m_LabelCurrentCurrencyAmount.text = "[amber] " + MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber;	
			m_LabelPanelTitle.text = StringLocalisation.Localise("STRING_WISH_WITH_TOKENS");;	
			
			m_AmberReawardAGlow.color = MonoSingleton<App>.Instance.ArtDB.Colours.CraftedItemHighlight;
			m_AmberReawardALabel.text = StringLocalisation.Localise("STRING_CRAFTED");	
			
			m_AmberReawardBGlow.color = MonoSingleton<App>.Instance.ArtDB.Colours.MasterItemHighlight;
			m_AmberReawardBLabel.text = StringLocalisation.Localise("STRING_MASTER");	
			
			m_AmberReawardCGlow.color = MonoSingleton<App>.Instance.ArtDB.Colours.EnchantedItemHighlight;;
			m_AmberReawardCLabel.text = StringLocalisation.Localise("STRING_ENCHANTED");	

			m_AmberReawardDGlow.color = MonoSingleton<App>.Instance.ArtDB.Colours.LegendaryItemHighlight;
			m_AmberReawardDLabel.text = StringLocalisation.Localise("STRING_LEGENDARY");

			m_currency 			= Currencies.Type.Amber;
			// The cost is stored before the affordability checks below, which compare it against
			// the player's balance.
			m_cost 				= m_building.GetCachedWishCost(m_currency);	
			m_LabelCurrencyCostAmount.text = "[amber] " + m_cost;	

			m_LabelDescription.text = StringLocalisation.Localise("STRING_WISHINGWELLDESCRIPTION_AMBER");

			if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(m_currency, m_cost))
			{
				m_wishButton.SetActive(true);
				m_wishButtonDisabled.SetActive(false);

				m_LabelCurrencyCostAmount.color = Color.white;
			}
			else
			{
				m_wishButton.SetActive(false);
				m_wishButtonDisabled.SetActive(true);

				m_LabelCurrencyCostAmount.color = Color.red;
			}

			//force button states on open
			m_wishButton.SetActive(true);
			// Because of these two lines the amber wish button ends up enabled whether or not the
			// player can afford it, so pressing it without enough amber reaches the IAP branch of
			// OnWish.
			m_wishButtonDisabled.SetActive(false);
		}
		else //token
		{
			m_AmberRewardsGO.SetActive(false);
			m_TokenRewardsGO.SetActive(true);
			
			m_LabelPanelTitle.text 				= StringLocalisation.Localise("STRING_WISH_WITH_TOKENS");;	
			m_LabelCurrentCurrencyAmount.text 	= "[token] " + MonoSingleton<App>.Instance.LRPlayer.Currencies.Tokens;	
			
			m_TokenReawardAGlow.color 	= MonoSingleton<App>.Instance.ArtDB.Colours.CraftedItemHighlight;
			m_TokenReawardALabel.text 	= StringLocalisation.Localise("STRING_CRAFTED");	
			m_TokenReawardBGlow.color 	= MonoSingleton<App>.Instance.ArtDB.Colours.MasterItemHighlight;
			m_TokenReawardBLabel.text 	= StringLocalisation.Localise("STRING_MASTER");	
			m_TokenReawardCGlow.color 	= MonoSingleton<App>.Instance.ArtDB.Colours.EnchantedItemHighlight;
			m_TokenReawardCLabel.text 	= StringLocalisation.Localise("STRING_ENCHANTED");	
			
			m_currency 					= Currencies.Type.Tokens;
			m_cost 						= m_building.GetCachedWishCost(m_currency);	
			
			m_LabelCurrencyCostAmount.text = "[token] " + m_cost;	
			
			m_LabelDescription.text = StringLocalisation.Localise("STRING_WISHINGWELLDESCRIPTION_TOKENS");

			// In token mode only, an unaffordable cost swaps in the disabled button, so no wish
			// can be attempted.
			if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(m_currency, m_cost) == false)
			{
				m_wishButton.SetActive(false);
				m_wishButtonDisabled.SetActive(true);
			}
		}

		//format based on early success or not
		if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(m_currency, m_cost))
		{
			// This shared check re-enables the button whenever the cost is affordable. When it is
			// not, only the cost label turns red, and the button state chosen in the branch above
			// is kept.
			m_wishButton.SetActive(true);
			m_wishButtonDisabled.SetActive(false);

			m_LabelCurrencyCostAmount.color = Color.white;
		}
		else
		{
			m_LabelCurrencyCostAmount.color = Color.red;
		}

		if (OnMenuOpenedEvent != null) OnMenuOpenedEvent.Invoke ();
	}
	
	
	/// <summary>
	/// Checks affordability again at press time, because the balance may have changed since the
	/// menu opened.
	/// </summary>
	private void OnWish()
	{	
		if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(m_currency, m_cost))
		{
			// Subscribed before PlayWishAnimation so the end-of-animation callback cannot be
			// missed; the handler removes itself when it runs.
			m_building.OnWishAnimationEndEvent += OnWishAnimationEndEvent;

			//is this the first premium gem wish and we havent played the tutorial? If so, force an enchanted
			if(m_currency == Currencies.Type.Amber && 
				MonoSingleton<App>.Instance.Gamestats.GetStat(Gamestats.StatTotal.WishAmberCompleted) == 0)
				m_building.ForceNextWishItemCategory(EEquipmentItemCategory.Enchanted);

			// Any forced category has to be set before MakeAWish. On the first amber wish (the
			// completed-wish stat is 0) the item will therefore be Enchanted.
			EquipmentItem randomEquipmentItem = m_building.MakeAWish(m_currency);		
			// Amber spending is recorded as the premium well context and token spending as the
			// social well context, e.g. a token wish costing 5 is logged as WellSocial with the
			// item's SwrveID.
			Currencies.ExpenditureContext context = m_currency == Currencies.Type.Amber ? Currencies.ExpenditureContext.WellPremium : Currencies.ExpenditureContext.WellSocial;
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(m_currency, m_cost, context, randomEquipmentItem.SwrveID, 1);


			// Stored on the building because the menu exits below; the reward popup opened after
			// the animation reads it from the building.
			m_building.SetPendingWishItem(randomEquipmentItem);

			if (OnWishEvent != null) OnWishEvent.Invoke(m_currency == Currencies.Type.Amber);

			m_building.PlayWishAnimation(m_currency);

			// After the menu exits, camera control, commands, the status bar and the map panel are
			// switched off until OnWishAnimationEndEvent switches them back on.
			MenuManager.Instance.Exit (false);
			
			Camera.main.GetComponent<TreeCamera> ().AllowManualcontrol (false);

			MonoSingleton<App>.Instance.CommandManager.EnableCommands = false;
			
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive (false);
			
			MenuManager.Instance.ShowMapPanel (false);
		}
		//not enough cash
		else
		{	
			// Without enough amber the IAP menu opens; without enough tokens the button is simply
			// disabled.
			if (m_currency == Currencies.Type.Amber)
			{
				MenuManager.Instance.OpenIAPMenu (gameObject, Currencies.ExpenditureContext.WellPremium, true);
			}
			else 
			{
				m_wishButton.SetActive(false);
				m_wishButtonDisabled.SetActive(true);
				
			}
		}
	}

	/// <summary>
	/// Static, so it keeps no reference to the panel after the menu exits; all it needs comes from
	/// the building argument.
	/// </summary>
	private static void OnWishAnimationEndEvent (WishingWell building)
	{
		Camera.main.GetComponent<TreeCamera> ().AllowManualcontrol(true);
		MonoSingleton<App>.Instance.CommandManager.EnableCommands = true;
		MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive (true);
		
		MenuManager.Instance.ShowMapPanel (true);

		// Unsubscribing here keeps one animation end from opening the reward popup more than once
		// on later wishes.
		building.OnWishAnimationEndEvent -= OnWishAnimationEndEvent;
		
		// The reward popup gets the same building as its data object, so it can find the pending
		// wish item set in OnWish.
		MenuData menuData = new MenuData();
		menuData.DataObject = building;
		menuData.MenuDesc = GUIMenuDatabase.Instance.GUIWishingWellRewardMenu;
		MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, menuData, false);
	}
#endregion

}
