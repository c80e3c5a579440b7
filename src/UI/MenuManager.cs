using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens, stacks and closes the menus of the scene it sits in. Each menu is made from the prefab
/// at Resources "Menus/" + its id; a menu opened over another one freezes it, and going back
/// resumes it. It also holds the dialog box, the screen fader and the map panel (the HUD shown
/// while no menu is open).
/// </summary>
public class MenuManager : MonoBehaviour
{
	public enum eMenus
	{
		eNone,
		eRadialMenu,
		eInfoMenu,
		eMapMenu,
		eBuildingPrimaryMenu,
		eBuildingSecondaryMenu,
		eUpgradeMenu,
		eBuildersYardUpgrade,
		eHurryBuildingMenu,
		eHurryComaRecoveryMenu,
		eTraderMenu,
		ePopupMenu,
		eSecondaryPopupMenu,
		ePopupVillagerSearchMenu,
		ePopupObjectives,
		ePopupLeaderboards,
		eCharacterSpecialPowersMenu,
		eIAPMenu,
		ePauseMenu,
	}

	public const string MenuResourcesFolder = "Menus/";
	public const string DialogBoxResourcesPath = "Menus/DialogBox";

	/// <summary>
	/// What the store was last opened for; the purchase analytics report it.
	/// </summary>
	public static Currencies.ExpenditureContext s_IAPExpenditureContext = Currencies.ExpenditureContext.Invalid;

	private static MenuManager s_instance;

	public static MenuManager Instance
	{
		get { return s_instance; }
	}

	public Camera GUICamera;
	public Transform theCenterAnchor;
	public Transform MenuPanelContainer;
	public Transform m_menuRoot;
	public GameObject m_mapPanel;
	public UISprite m_fader;

	/// <summary>
	/// Set when the store is opened, so that it takes purchases again.
	/// </summary>
	public bool m_enablePurchase;

	public Action<EntityMenu> OnMenuOpenCallback;
	public Action<EntityMenu> OnMenuExitCallback;

	private List<EntityMenu> m_menuStack = new List<EntityMenu>();
	private bool m_menusEnabled = true;
	private bool m_frozen;
	private bool m_mapPanelShown = true;
	private DialogBox m_dialogBox;

	public GameConsts.MenuStates MenuState { get; set; }

	public Character CharacterFocused { get; private set; }

	public bool IsFading { get; private set; }

	public Transform FunctionMenuAnchor
	{
		get { return MenuPanelContainer; }
	}

	public EntityMenu ActiveMenu
	{
		get { return (m_menuStack.Count > 0) ? m_menuStack[m_menuStack.Count - 1] : null; }
	}

	public bool HasMenuActive
	{
		get { return m_menuStack.Count > 0; }
	}

	public bool DialogBoxActive
	{
		get { return m_dialogBox != null; }
	}

	public bool MapPanelVisible
	{
		get { return m_mapPanel != null && m_mapPanel.activeSelf; }
	}

	public bool IsFameLevelPopupActive
	{
		get { return FindObjectOfType(typeof(FameLevelUpPopupContent)) != null; }
	}

	void Awake()
	{
		s_instance = this;
		MenuState = GameConsts.MenuStates.None;
	}

	/// <summary>
	/// The open menus are left with the UI, so that their panels let go of the static events they
	/// listen to.
	/// </summary>
	void OnDestroy()
	{
		while (m_menuStack.Count > 0)
		{
			EntityMenu menu = m_menuStack[m_menuStack.Count - 1];
			m_menuStack.Remove(menu);

			if (!IsStopped(menu))
			{
				menu.OnStop();
			}
			menu.OnExit();
		}

		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public bool IsCurrentActiveMenu(eMenus menuId)
	{
		EntityMenu menu = ActiveMenu;
		return menu != null && menu.m_menuId == menuId;
	}

	#region Opening and closing

	/// <summary>
	/// keepPrevious freezes the open menu under the new one, so going back returns to it;
	/// otherwise every open menu is left first. Nothing opens while the menus are disabled.
	/// </summary>
	public void ShowMenu(eMenus menuId, MenuData data, bool keepPrevious = true)
	{
		if (!m_menusEnabled)
		{
			return;
		}

		EntityMenu current = ActiveMenu;

		if (current != null)
		{
			if (keepPrevious)
			{
				if (!IsStopped(current))
				{
					current.Freeze();
				}
			}
			else
			{
				Exit(true);
			}
		}

		GameObject prefab = Resources.Load(MenuResourcesFolder + menuId.ToString()) as GameObject;
		GameObject go = Instantiate(prefab) as GameObject;
		go.name = menuId.ToString();
		go.transform.parent = m_menuRoot;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		EntityMenu menu = go.GetComponent<EntityMenu>();
		menu.m_menuId = menuId;
		menu.SetData(data, null);

		m_menuStack.Add(menu);
		MenuState = GameConsts.MenuStates.Active;

		if (data.DataObject is Character)
		{
			CharacterFocused = data.DataObject as Character;
		}

		UpdateMapPanel();

		if (OnMenuOpenCallback != null)
		{
			OnMenuOpenCallback(menu);
		}
	}

	/// <summary>
	/// Leaves the active menu and resumes the one under it; a menu that exits on back leaves them
	/// all.
	/// </summary>
	public void GoBack()
	{
		EntityMenu menu = ActiveMenu;

		if (menu == null)
		{
			return;
		}

		if (menu.ExitOnBack)
		{
			Exit();
			return;
		}

		CloseMenu(menu);

		EntityMenu previous = ActiveMenu;

		if (previous != null)
		{
			if (IsStopped(previous))
			{
				previous.UnFreeze();
				previous.OnResume();
			}
		}
		else
		{
			OnAllMenusClosed(false);
		}
	}

	public void Exit()
	{
		Exit(false);
	}

	/// <summary>
	/// Leaves every open menu, the top one first. openingAnother keeps the map panel hidden for a
	/// menu that opens right after.
	/// </summary>
	public void Exit(bool openingAnother)
	{
		while (m_menuStack.Count > 0)
		{
			CloseMenu(m_menuStack[m_menuStack.Count - 1]);
		}

		OnAllMenusClosed(openingAnother);
	}

	/// <summary>
	/// A frozen menu is stopped and hidden; it stays IsFrozen after UnFreeze until its camera has
	/// re-centred, but it is shown and running again from UnFreeze on.
	/// </summary>
	private static bool IsStopped(EntityMenu menu)
	{
		return !menu.gameObject.activeSelf;
	}

	private void CloseMenu(EntityMenu menu)
	{
		// Removed first: a menu may leave the others from its own close, and must not be closed
		// twice.
		m_menuStack.Remove(menu);

		if (!IsStopped(menu))
		{
			menu.OnStop();
		}

		menu.OnExit();

		if (OnMenuExitCallback != null)
		{
			OnMenuExitCallback(menu);
		}

		Destroy(menu.gameObject);
	}

	private void OnAllMenusClosed(bool openingAnother)
	{
		MenuState = GameConsts.MenuStates.None;
		CharacterFocused = null;
		m_frozen = false;

		if (!openingAnother)
		{
			UpdateMapPanel();
		}
	}

	/// <summary>
	/// Hides the active menu while a popup is shown over it.
	/// </summary>
	public void Freeze()
	{
		EntityMenu menu = ActiveMenu;

		m_frozen = true;

		if (menu != null && !IsStopped(menu))
		{
			menu.Freeze();
		}
	}

	public void UnFreeze()
	{
		EntityMenu menu = ActiveMenu;

		m_frozen = false;

		if (menu != null && IsStopped(menu))
		{
			menu.UnFreeze();
			menu.OnResume();
		}
	}

	/// <summary>
	/// True while menus can't open: disabled, or frozen under a popup.
	/// </summary>
	public bool Locked()
	{
		return !m_menusEnabled || m_frozen;
	}

	public void EnableMenus(bool enable)
	{
		m_menusEnabled = enable;
	}

	/// <summary>
	/// Keeps a panel content made elsewhere, under its prefab's name, for the menus that show it.
	/// </summary>
	public void PreAttachPanel(GameObject panel)
	{
		panel.name = panel.name.Replace("(Clone)", string.Empty);
		panel.transform.parent = MenuPanelContainer;
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		panel.SetActive(false);
	}

	#endregion

	#region Menus for entities

	public void OpenIAPMenu(GameObject triggerObject, Currencies.ExpenditureContext context)
	{
		OpenIAPMenu(triggerObject, true, context, false);
	}

	/// <summary>
	/// isPopup opens the store over the open menu, which it comes back to.
	/// </summary>
	public void OpenIAPMenu(GameObject triggerObject, Currencies.ExpenditureContext context, bool isPopup)
	{
		OpenIAPMenu(triggerObject, true, context, isPopup);
	}

	public void OpenIAPMenu(GameObject triggerObject, bool enablePurchase, Currencies.ExpenditureContext context, bool isPopup)
	{
		s_IAPExpenditureContext = context;
		m_enablePurchase = enablePurchase;

		MenuData data = new MenuData();
		data.MenuDesc = GUIMenuDatabase.Instance.GUIIAPMenu;
		data.TriggerGameObject = triggerObject;
		data.DataObject = triggerObject;

		ShowMenu(eMenus.eIAPMenu, data, isPopup);
	}

	public MenuData GetBuildingMenuData(Building building)
	{
		MenuData data = new MenuData();
		data.DataObject = building;
		data.TriggerGameObject = building.UnityObject;
		data.MenuDesc = GetBuildingMenuDescription(building);
		data.Title = InfoPanel.GetBuildingNameString(building);
		data.Subtitle = InfoPanel.GetLevelString(building.Desc.UpgradeLevel);
		data.Portrait = InfoBoxContentFactory.GetPortraitSpriteName(building.Desc.Type);
		return data;
	}

	private GUIMenuDescription GetBuildingMenuDescription(Building building)
	{
		GUIMenuDatabase db = GUIMenuDatabase.Instance;

		switch (building.Desc.Type)
		{
		case Building.eBuildingType.eBuilderYard:	return db.GUIBuilderYardMenu;
		case Building.eBuildingType.eStorehouse:	return db.GUIStoreHouseMenu;
		case Building.eBuildingType.eStoneStore:	return db.GUIStoneStoreMenu;
		case Building.eBuildingType.eTraining:		return db.GUITrainingHouseMenu;
		case Building.eBuildingType.eTrader:		return db.GUITraderMenu;
		case Building.eBuildingType.eWishingWell:	return db.GUIWishingWellUnlockedMenu;
		case Building.eBuildingType.eResearch:		return db.GUIResearchMenu;
		case Building.eBuildingType.eTradingPost:	return db.GUITradingPostMenu;
		}

		if (building is SocialBuilding)
		{
			return db.GUISocialBuildingMenu;
		}

		switch (building.Desc.Category)
		{
		case BuildingCategory.FoodProduction:	return db.GUICraftingHouseMenu;
		case BuildingCategory.WoodProduction:	return db.GUIWoodCraftingHouseMenu;
		case BuildingCategory.StoneProduction:	return db.GUIStoneCraftingHouseMenu;
		case BuildingCategory.WeaponProduction:	return db.GUIWeaponCraftingHouseMenu;
		}

		return db.GUIBuildingMenu;
	}

	public void ShowBuildingMenu(Building building)
	{
		ShowMenu(eMenus.eRadialMenu, GetBuildingMenuData(building), false);
	}

	public void ShowBuildingUpgradeMenu(Building building)
	{
		ShowMenu(eMenus.eUpgradeMenu, GetBuildingMenuData(building));
	}

	private MenuData GetCharacterMenuData(Character character, GameObject triggerObject)
	{
		MenuData data = new MenuData();
		data.DataObject = character;
		data.TriggerGameObject = triggerObject;
		// The trader and Wakaba are villagers with menus of their own.
		if (character.CharacterData.CharId == "Trader")
		{
			data.MenuDesc = GUIMenuDatabase.Instance.GUITraderMenu;
		}
		else if (character.CharacterData.CharId == "Wakaba")
		{
			data.MenuDesc = GUIMenuDatabase.Instance.GUIWakabaMenu;
		}
		else
		{
			data.MenuDesc = GUIMenuDatabase.Instance.GUICharacterMenu;
		}
		data.Title = character.DisplayName;
		data.Subtitle = character.CharacterData.ClassData.DisplayName + " " + InfoPanel.GetLevelString(character.CharacterData.Level - 1);
		data.Portrait = character.CharacterData.Data.frontEndPortrait;
		data.Desc = character.CharacterData.Data.description;
		return data;
	}

	public void ShowVillagerRadialMenu(Character character, GameObject triggerObject)
	{
		ShowMenu(eMenus.eRadialMenu, GetCharacterMenuData(character, triggerObject), false);
	}

	/// <summary>
	/// The level-up shows the villager's info with its new stats.
	/// </summary>
	public void ShowVillagerLevelUpMenu(Character character, GameObject triggerObject)
	{
		MenuData data = GetCharacterMenuData(character, triggerObject);
		data.DataObject = new CharacterLevelupStatsData { character = character, levelUps = character.LevelUps };
		ShowMenu(eMenus.eInfoMenu, data, false);
	}

	#endregion

	#region Map panel

	/// <summary>
	/// The map panel shows only while it is wanted and no menu is open.
	/// </summary>
	public void ShowMapPanel(bool show)
	{
		m_mapPanelShown = show;
		UpdateMapPanel();
	}

	public void ForceShowMapPanel()
	{
		m_mapPanelShown = true;

		if (m_mapPanel != null)
		{
			m_mapPanel.SetActive(true);
		}
	}

	private void UpdateMapPanel()
	{
		if (m_mapPanel != null)
		{
			m_mapPanel.SetActive(m_mapPanelShown && !HasMenuActive);
		}
	}

	#endregion

	#region Dialog box

	public void ShowDialogBox(string text, string charId)
	{
		ShowDialogBox(text, charId, null, false, true, true, false, false);
	}

	public void ShowDialogBox(string text, string charId, Action onClosed, bool camOnCharacter, bool shouldPause, bool enableFullScreenClose)
	{
		ShowDialogBox(text, charId, onClosed, camOnCharacter, shouldPause, enableFullScreenClose, false, false);
	}

	public void ShowDialogBox(string text, string charId, Action onClosed, bool camOnCharacter, bool shouldPause, bool enableFullScreenClose, bool forceCamFocus)
	{
		ShowDialogBox(text, charId, onClosed, camOnCharacter, shouldPause, enableFullScreenClose, forceCamFocus, false);
	}

	/// <summary>
	/// Shows what a villager says; hideMapPanel keeps the map panel hidden until it is closed.
	/// </summary>
	public void ShowDialogBox(string text, string charId, Action onClosed, bool camOnCharacter, bool shouldPause, bool enableFullScreenClose, bool forceCamFocus, bool hideMapPanel)
	{
		Character character = (MonoSingleton<App>.Instance.CharacterManager != null) ? MonoSingleton<App>.Instance.CharacterManager.GetCharacter(charId) : null;
		string name = (character != null) ? character.DisplayName : charId;
		string portrait = (character != null) ? character.CharacterData.Data.frontEndPortrait : string.Empty;

		DialogBox box = CreateDialogBox();
		box.Setup(text, name, portrait, onClosed, shouldPause, enableFullScreenClose, hideMapPanel);

		if ((camOnCharacter || forceCamFocus) && character != null && character.Avatar != null && character.GetController() != null && Camera.main != null)
		{
			TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();

			if (treeCamera != null)
			{
				treeCamera.PointTo(character.GetController().transform.position);
			}
		}
	}

	public void ShowDialogBox(string text, string charName, string spriteName)
	{
		ShowDialogBox(text, charName, spriteName, null, true, true, false, false);
	}

	/// <summary>
	/// Shows a speaker without character data by its name and portrait sprite.
	/// </summary>
	public void ShowDialogBox(string text, string charName, string spriteName, Action onClosed, bool shouldPause, bool enableFullScreenClose, bool forceCamFocus, bool hideMapPanel)
	{
		DialogBox box = CreateDialogBox();
		box.Setup(text, charName, spriteName, onClosed, shouldPause, enableFullScreenClose, hideMapPanel);
	}

	private DialogBox CreateDialogBox()
	{
		if (m_dialogBox != null)
		{
			m_dialogBox.Close(true);
		}

		GameObject go = Instantiate(Resources.Load(DialogBoxResourcesPath)) as GameObject;
		go.transform.parent = theCenterAnchor;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		m_dialogBox = go.GetComponent<DialogBox>();
		return m_dialogBox;
	}

	public void CloseDialogBox()
	{
		CloseDialogBox(false);
	}

	/// <summary>
	/// silent closes without calling the dialog's closed callback.
	/// </summary>
	public void CloseDialogBox(bool silent)
	{
		if (m_dialogBox != null)
		{
			m_dialogBox.Close(silent);
		}
	}

	/// <summary>
	/// Called by the dialog box as it goes.
	/// </summary>
	public void OnDialogBoxClosed(DialogBox box)
	{
		if (m_dialogBox == box)
		{
			m_dialogBox = null;
		}
	}

	#endregion

	#region Screen fade

	/// <summary>
	/// Fades the screen to black (fadeIn) or back over time seconds, then calls onFinished.
	/// </summary>
	public void FadeScreen(bool fadeIn, float time, Action onFinished)
	{
		StartCoroutine(Fade(fadeIn, time, onFinished));
	}

	private IEnumerator Fade(bool fadeIn, float time, Action onFinished)
	{
		IsFading = true;
		m_fader.gameObject.SetActive(true);

		float t = 0.0f;
		while (t < time)
		{
			m_fader.alpha = fadeIn ? t / time : 1.0f - t / time;
			yield return null;
			t += Time.deltaTime;
		}

		m_fader.alpha = fadeIn ? 1.0f : 0.0f;
		m_fader.gameObject.SetActive(fadeIn);
		IsFading = false;

		if (onFinished != null)
		{
			onFinished();
		}
	}

	#endregion

	/// <summary>
	/// The point of the GUI camera's world that shows over worldPosition.
	/// </summary>
	public Vector3 WorldToUIPoint(Vector3 worldPosition)
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
		screenPoint.z = 0.0f;
		return GUICamera.ScreenToWorldPoint(screenPoint);
	}
}
