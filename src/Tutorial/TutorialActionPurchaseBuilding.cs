/*
 * Guides the player to buy a named building from the building primary menu. Opening that menu
 * hooks the panel's created callback, which turns off grid dragging and hooks the displayed
 * callback. That callback finds the building's grid item, may override its shown cost, hides Gloss
 * sprites, and highlights either the item or, when the item is on another tab, that tab. Each
 * update reselects the item if it has lost selection. A purchase command for this building starts
 * placement, restores dragging and completes.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Tutorial{
public class TutorialActionPurchaseBuilding : TutorialAction {
    private string m_buildingName;
    private UITabPanel m_gridPanel;
    private GridItem m_gridItem;
    private bool m_goToCategory;
    private PanelMenu m_panelMenu;
    private int m_forcedBuildingCost;

    public TutorialActionPurchaseBuilding(string buildingName, bool goToCategory, int forcedBuildingCost) {
        m_forcedBuildingCost = forcedBuildingCost;
        m_buildingName = buildingName;
        m_goToCategory = goToCategory;
    }

    public override void OnStart() {
      base.OnStart();
      BuildingDescription buildingDescription = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription(m_buildingName);
      var blueprintTxt = MonoSingleton<App>.Instance.GameDB.QueryBlueprintForBuilding(m_buildingName);
    }

    public override void OnUpdate() {
        base.OnUpdate();

        // Only runs once the grid item has been found, so the target stays selected for the rest
        // of the step.
        if (m_gridPanel != null && m_gridItem != null && !m_gridItem.IsSelected) {
            m_gridItem.SelectItem();
        }
    }

    public override void OnMenuOpen(EntityMenu menu) {
        base.OnMenuOpen(menu);

        if (menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu) {
            m_panelMenu = menu as PanelMenu;
            m_panelMenu.onPanelContentCreated = OnGridPanelContentCreated;
            if (m_goToCategory) {
                // Set through the builders yard content type, so it applies to whichever such
                // content reads it next.
                BuildersYardPanelContent.ElementToHighlight = m_buildingName;
            }
        }
    }

    private void OnGridPanelContentCreated(PanelContent panelContent) {
        m_panelMenu.onPanelContentCreated = null;
        panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;
        m_gridPanel = panelContent.GetComponent<UITabPanel>();
        m_gridPanel.EnableDrag = false;
    }

    private void OnPanelContentDisplayed(PanelContent panelContent) {
        m_gridItem = m_gridPanel.FindItemByName(m_buildingName);
        panelContent.onPanelContentDisplayed = null;

        BuildingItemController bic = m_gridItem.gameObject.GetComponent<BuildingItemController>();
        var desc = new BuildingDescription(bic.Data);
        // A negative forced cost, such as -1, keeps the building's own cost. A value of 0 or more
        // replaces BuildCost in the description built from the item's data, and Setup then shows
        // that value.
        if (m_forcedBuildingCost > -1) {
          desc.BuildCost = m_forcedBuildingCost;
        }

        bic.Setup(desc, false, false, bic.Blueprint);

        GameObject goldGload = ObjectUtility.FindChildObject(m_gridItem.gameObject, "Gloss");

        List<GameObject> allGlossElements = ObjectUtility.FindChildrenObjects(m_gridPanel.gameObject, "Gloss", goldGload);
        foreach (GameObject element in allGlossElements) {
            element.GetComponent<UISprite>().enabled = false;
        }

        // The tab is highlighted only when goToCategory is false and the panel shows a different
        // tab. For example, if the item is in category B while tab A is open, the tab button for B
        // is highlighted and OnTabPageChanged waits for B.
        if (!m_goToCategory && m_gridPanel.CurrentTabId != m_gridItem.Category) {
            UITabPanel.OnTabPageChanged += OnTabPageChanged;
            GameObject tapGameObject = m_gridPanel.GetTabButton(m_gridItem.Category).gameObject;
            MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(tapGameObject, new Vector3(45f, -45f, 0f), new Vector3(0f, 70f, 0f));
        } else {
                GameObject arrow = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.gameObject, Vector3.zero, new Vector3(-70f, 130f, 0f), new Vector3(0f, 0f, 180f));
            // don't want to disable the arrow if someone is sitting on the menu.
            arrow.transform.parent = null;
        }
    }

    /// <summary>
    /// Changes to any other tab are ignored. On reaching the item's category, the handler
    /// unsubscribes and moves the highlight from the tab to the item.
    /// </summary>
    private void OnTabPageChanged(string category) {
        if (category == m_gridItem.Category) {
            UITabPanel.OnTabPageChanged -= OnTabPageChanged;
            MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
            GameObject arrow = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.gameObject, Vector3.zero, new Vector3(-70f, 130f, 0f), new Vector3(0f, 0f, 180f));
            // don't want to disable the arrow if someone is sitting on the menu.
            arrow.transform.parent = null;
            if (m_goToCategory) {
                m_gridItem.SelectItem();
            }
        }
    }

    public override void ProcessCommand(Command command) {
      if (command.GetCommandType() == CmdPurchaseBuilding.COMMAND_TYPE) {
        CmdPurchaseBuilding msg = command as CmdPurchaseBuilding;
        // Purchases of other buildings are neither executed nor counted, so the step keeps
        // waiting.
        if (msg.BuildingDesc.name == m_buildingName) {
          MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
          MonoSingleton<TreeManager>.Instance.BuildingGraph.BeginPlaceBuildingAction(command);
          // Dragging is turned back on before the panel reference is dropped, undoing
          // OnGridPanelContentCreated.
          m_gridPanel.EnableDrag = true;
          m_gridPanel = null;
          m_panelMenu = null;
          m_gridItem = null;
          CompleteAction();
        }
      }
    }
}
}
