/*
 * Acts as a scene-wide registry of menu descriptions, popup prefabs and the GUI items atlas, all
 * assigned in the inspector. The static Instance searches the scene for the component on first
 * access and caches what it finds. OnDestroy clears the cache, so the next access searches again.
 * Instance returns null when no such component exists in the scene.
 */
using UnityEngine;

public class GUIMenuDatabase : MonoBehaviour
{	
	
	static GUIMenuDatabase s_instance;
    /// <summary>
    /// FindObjectOfType searches the whole scene, so it runs only while the cache is empty.
    /// </summary>
    public static GUIMenuDatabase Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(GUIMenuDatabase)) as GUIMenuDatabase;
            }

            return s_instance;
        }
    }
	
	
	/// <summary>
	/// Each description sets up one kind of menu: its default radial buttons, its panel content
	/// prefabs and its description display options.
	/// </summary>
	public GUIMenuDescription GUIBuildingMenu;
	public GUIMenuDescription GUICharacterMenu;
	public GUIMenuDescription GUIBuilderYardMenu;
	public GUIMenuDescription GUIStoreHouseMenu;
	public GUIMenuDescription GUIStoneStoreMenu;
	public GUIMenuDescription GUISocialBuildingMenu;
	public GUIMenuDescription GUITrainingHouseMenu;
	public GUIMenuDescription GUICraftingHouseMenu;
	public GUIMenuDescription GUIWoodCraftingHouseMenu;
	public GUIMenuDescription GUIStoneCraftingHouseMenu;
	public GUIMenuDescription GUIWeaponCraftingHouseMenu;
	public GUIMenuDescription GUIWeaponCraftingCollectMenu;
	public GUIMenuDescription GUIVillagerSelectMenu;
	public GUIMenuDescription GUITrainingHurrySelectMenu;
	public GUIMenuDescription GUIIAPMenu;
	public GUIMenuDescription GUIPauseOptionsMenu;
	public GUIMenuDescription GUIPauseOptionsMenuIngame;
	public GUIMenuDescription GUIObjectivesMenu;
	public GUIMenuDescription GUITraderMenu;
	public GUIMenuDescription GUIWakabaMenu;
	public GUIMenuDescription GUIEquipCompareMenu;
	public GUIMenuDescription GUIWishingWellUnlockedMenu;
	public GUIMenuDescription GUIWishingWellLockedMenu;
	public GUIMenuDescription GUIWishingWellRewardMenu;
	public GUIMenuDescription GUIResearchMenu;
	public GUIMenuDescription GUIResearchHurryMenu;
	public GUIMenuDescription GUIFameLevel;
	public GUIMenuDescription GUIWantedLevel;
	public GUIMenuDescription GUITradingPostMenu;
	public GUIMenuDescription GUILeaderboardMenu;
	/// <summary>
	/// GameObject references for popups and world-space bars; this class only holds them for other
	/// code to read.
	/// </summary>
	public GameObject PanelConfirmOneButtonPopupPrefab;
	public GameObject ConnectionPopupPrefab;
	public GameObject PanelConfirmTwoButtonPopupPrefab;
	public GameObject PopupPanelTrainingCongratsPrefab;
	public GameObject PopupPanelRewardCongratsPrefab;
	public GameObject PopupPanelRateMe;
	public GameObject PopupPanelLikeMe;
	public GameObject PopupSpecialOfferPrefab;
	public GameObject PopupPanelSupportTicketPrefab;
	public GameObject PanelSupportTicketConfirmPrefab;
	public GameObject SpendingTipsPrefab;
	public GameObject BuildingGUIProgressBar;
	public GameObject HouseGUIRecoverBar;
	
	public UIAtlas guiItemsAtlas;
	
	
	void OnDestroy()
	{
		// Drops the cached reference so that a destroyed component is never returned.
		s_instance = null;
	}
}
