using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The round menu of a building or villager: one RadialButton per button of its description that
/// the entity shows, each sending its function's name to the method of that name here, which opens
/// the matching menu or runs the matching command.
/// </summary>
public class RadialMenu : EntityMenu
{
	public const string RadialButtonResourcesPath = "Menus/RadialButton";

	[SerializeField]
	private Transform m_buttonsAnchor;

	[SerializeField]
	private float m_radius = 150f;

	/// <summary>
	/// Called once the buttons are laid out and shown.
	/// </summary>
	public Action OnRadialMenuDisplayed;

	private List<GameObject> m_buttons = new List<GameObject>();
	private List<ButtonData> m_buttonData = new List<ButtonData>();
	private Action<string> m_buttonEventCallback;

	public int ButtonCount
	{
		get { return m_buttons.Count; }
	}

	/// <summary>
	/// The buttons are made with the data, so that whoever hears of the menu's opening can reach
	/// them.
	/// </summary>
	public override void SetData(MenuData data, GameObject infoPanelConentPrefab)
	{
		base.SetData(data, infoPanelConentPrefab);
		CreateButtons();
	}

	public override void LoadMenu()
	{
		m_menu.InfoPanel.CancelButton.SetActive(true);
		EnableBackgroundClick(true);

		CreateMainInfoPanelContent();
		Show();
	}

	private void CreateButtons()
	{
		GameObject prefab = Resources.Load(RadialButtonResourcesPath) as GameObject;
		List<ButtonData> buttons = new List<ButtonData>();

		foreach (ButtonData data in mData.MenuDesc.radialButtons)
		{
			if (IsButtonVisible(data.function))
			{
				buttons.Add(data);
			}
		}

		// Every button of the description keeps its place in the menu, as the tutorial picks them by
		// place; one that the entity does not show stays there hidden.
		foreach (ButtonData data in mData.MenuDesc.radialButtons)
		{
			int i = buttons.IndexOf(data);
			GameObject go = Instantiate(prefab) as GameObject;
			go.name = data.function.ToString();
			go.transform.parent = m_buttonsAnchor;
			go.transform.localScale = Vector3.one;
			go.SetActive(i >= 0);

			// The shown buttons are spread evenly around the circle, the first one on top.
			float angle = Mathf.PI * 0.5f - i * 2f * Mathf.PI / Mathf.Max(buttons.Count, 1);
			go.transform.localPosition = new Vector3(Mathf.Cos(angle) * m_radius, Mathf.Sin(angle) * m_radius, 0f);

			RadialButton button = go.GetComponent<RadialButton>();
			button.Setup(StringLocalisation.Localise(data.stringID), data.iconName, gameObject, data.function.ToString(), string.Empty, data.showHighlight);

			if (data.extraData != null)
			{
				button.ActivateExtraContent(data.extraData);
			}

			m_buttons.Add(go);
			m_buttonData.Add(data);
		}
	}

	private bool IsButtonVisible(eMenuItemFunction function)
	{
		if (mData.DataObject is Building)
		{
			return ((Building)mData.DataObject).IsRadialVisible(function);
		}

		if (mData.DataObject is Character)
		{
			return ((Character)mData.DataObject).IsRadialVisible(function);
		}

		return true;
	}

	protected override float ShowAnimation()
	{
		return PlayDefaultOnInfoBoxShownAnim();
	}

	protected override float HideAnimation()
	{
		return PlayDefaultOnInfoBoxHideAnim();
	}

	protected override void OnShowAnimationFinished()
	{
		if (OnRadialMenuDisplayed != null)
		{
			OnRadialMenuDisplayed();
		}
	}

	public override void OnResume()
	{
		base.OnResume();

		EnableBackgroundClick(true);
		CreateMainInfoPanelContent();
		m_menu.InfoPanel.CancelButton.SetActive(true);

		Show();
	}

	public override float OnStop()
	{
		EnableBackgroundClick(false);
		m_menu.InfoPanel.CancelButton.SetActive(false);
		m_menu.InfoPanel.Hide();

		return base.OnStop();
	}

	public override void OnExit()
	{
		m_buttonEventCallback = null;
		OnRadialMenuDisplayed = null;

		m_menu.InfoPanel.CancelButton.SetActive(false);
		m_menu.InfoPanel.Hide();

		base.OnExit();
	}

	#region Buttons

	public GameObject GetRadialButton(int index)
	{
		return m_buttons[index];
	}

	/// <summary>
	/// Leaves only the button at index usable.
	/// </summary>
	public void DisableRadialsExcept(int index)
	{
		for (int i = 0; i < m_buttons.Count; i++)
		{
			bool enable = (i == index);

			foreach (UIButtonMessage message in m_buttons[i].GetComponentsInChildren<UIButtonMessage>(true))
			{
				message.enabled = enable;
			}

			if (m_buttons[i].collider != null)
			{
				m_buttons[i].collider.enabled = enable;
			}
		}
	}

	/// <summary>
	/// callback hears the function name of every button pressed, before it runs.
	/// </summary>
	public void SetButtonEventCallback(Action<string> callback)
	{
		m_buttonEventCallback = callback;
	}

	private void OnButtonPressed(string functionName)
	{
		if (m_buttonEventCallback != null)
		{
			m_buttonEventCallback(functionName);
		}
	}

	private Building Building
	{
		get { return mData.DataObject as Building; }
	}

	private Character Character
	{
		get { return mData.DataObject as Character; }
	}

	/// <summary>
	/// Opens menuId over the entity with this menu's data and description, in place of this menu.
	/// </summary>
	private void OpenMenu(MenuManager.eMenus menuId)
	{
		MenuData data = mData;
		MenuManager.Instance.ShowMenu(menuId, data, false);
	}

	/// <summary>
	/// A building that does its own function on the tap (the tavern's invite or sign-in) opens no
	/// panel: the radial closes.
	/// </summary>
	void BuildingPrimaryFunction()
	{
		OnButtonPressed("BuildingPrimaryFunction");
		if (Building != null && Building.OnPrimaryFunction())
		{
			MenuManager.Instance.Exit();
			return;
		}
		OpenMenu((Character != null && Character.CharacterData.CharId == "Trader") ? MenuManager.eMenus.eTraderMenu : MenuManager.eMenus.eBuildingPrimaryMenu);
	}

	void BuildingSecondaryFunction()
	{
		OnButtonPressed("BuildingSecondaryFunction");
		OpenMenu(MenuManager.eMenus.eBuildingSecondaryMenu);
	}

	void Upgrade()
	{
		OnButtonPressed("Upgrade");
		OpenMenu(MenuManager.eMenus.eUpgradeMenu);
	}

	void UpgradeBuilder()
	{
		OnButtonPressed("UpgradeBuilder");
		OpenMenu(MenuManager.eMenus.eBuildersYardUpgrade);
	}

	void Hurry()
	{
		OnButtonPressed("Hurry");
		OpenMenu(MenuManager.eMenus.eHurryBuildingMenu);
	}

	void MoveBuilding()
	{
		OnButtonPressed("MoveBuilding");
		Building building = Building;
		MenuManager.Instance.Exit();

		CmdMoveBuilding cmd = new CmdMoveBuilding();
		cmd.Building = building;
		cmd.Execute();
	}

	void FeedCharacter()
	{
		OnButtonPressed("FeedCharacter");
		Character character = Character;

		// A villager in a coma is healed out of it in the coma's hurry menu, as from the troops'
		// panel.
		if (character.IsCriticallyInjured())
		{
			OpenMenu(MenuManager.eMenus.eHurryComaRecoveryMenu);
			return;
		}

		MenuManager.Instance.Exit();

		CmdFeedVillager cmd = new CmdFeedVillager();
		cmd.Character = character;
		cmd.Execute();
	}

	/// <summary>
	/// Sends the villager back to his house, where the camera turns.
	/// </summary>
	void MoveCharacterIntoHouse()
	{
		OnButtonPressed("MoveCharacterIntoHouse");
		Character character = Character;
		MenuManager.Instance.Exit();

		CmdMoveInCharacter cmd = new CmdMoveInCharacter();
		cmd.Character = character;
		cmd.House = character.GetHouse();
		cmd.Execute();
	}

	void EquipCharacter()
	{
		OnButtonPressed("EquipCharacter");
		OpenMenu(MenuManager.eMenus.ePopupMenu);
	}

	void CharacterSpecialPowerSelect()
	{
		OnButtonPressed("CharacterSpecialPowerSelect");
		OpenMenu(MenuManager.eMenus.eCharacterSpecialPowersMenu);
	}

	#endregion
}
