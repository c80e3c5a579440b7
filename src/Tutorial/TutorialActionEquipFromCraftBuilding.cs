/*
 * Guides the player to equip a named item from a building's primary menu. Opening that menu hooks
 * the panel's loaded callback, which stores the grid panel and hooks the displayed callback. The
 * displayed callback hides the panel's Gloss sprite and highlights the named grid item. The action
 * completes on the first storehouse equip event.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionEquipFromCraftBuilding : TutorialAction {
    private string m_itemName;
    private UITabPanel m_gridPanel;
    private PanelMenu m_panelMenu;

    public TutorialActionEquipFromCraftBuilding(string itemName) {
        m_itemName = itemName;
    }

    public override void OnStart() {
        base.OnStart();
        StorehouseItemController.OnEquipStorehouseItemEvent += OnEquipItemEventHandler;
    }
    public override void OnExit() {
        base.OnExit();
        StorehouseItemController.OnEquipStorehouseItemEvent -= OnEquipItemEventHandler;
    }
    /// <summary>
    /// The equipped item is not compared with m_itemName, so equipping any storehouse item ends the
    /// step.
    /// </summary>
    private void OnEquipItemEventHandler(StorehouseItemController item) {
      m_gridPanel = null;
      m_panelMenu = null;
      CompleteAction();
    }

    public override void OnMenuOpen(EntityMenu menu) {
        base.OnMenuOpen(menu);

        if (menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu) {
            m_panelMenu = menu as PanelMenu;
            m_panelMenu.onPanelContentLoaded = OnGridPanelContentLoaded;
        }
    }

    private void OnGridPanelContentLoaded(PanelContent panelContent) {
        m_panelMenu.onPanelContentLoaded = null;
        // The grid panel is kept from the loaded callback because the displayed callback searches
        // it for the item.
        m_gridPanel = panelContent.GetComponent<UITabPanel>();
        panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;
    }

    private void OnPanelContentDisplayed(PanelContent panelContent) {
        panelContent.onPanelContentDisplayed = null;
        GridItem griditem = m_gridPanel.FindItemByName(m_itemName);

        GameObject gloss = ObjectUtility.FindChildObject(panelContent.gameObject, "Gloss");
        gloss.GetComponent<UISprite>().enabled = false;
        MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(griditem.gameObject, Vector3.down * 60f, Vector3.up * 120f, new Vector3(0f, 0f, 180f));
    }
}
}
