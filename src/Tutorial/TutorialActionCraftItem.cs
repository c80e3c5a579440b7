/*
 * Guides the player through crafting one named item in a building's primary menu and then hurrying
 * it. Opening the menu chains panel callbacks until the grid is shown, then points an arrow at the
 * item and locks the tab buttons. A craft command moves the arrow to the slot's current item. Once
 * a craft building reports a completed item, the action waits for the slot control's hurry event,
 * then unlocks the tabs, drops its UI references and completes.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionCraftItem : TutorialAction {
    private string m_itemName;
    private UITabPanel m_gridPanel;
    private GridItem m_gridItem;
    private PanelMenu m_panelMenu;
    private UISlotControl m_slotControl;
    public TutorialActionCraftItem(string itemName, Building.eBuildingType buildingType) {
        m_itemName = itemName;
    }

    public override void OnStart() {
        base.OnStart();
        // The event is reached through the type, so the handler stays attached until OnExit
        // removes it.
        CraftBuilding.NotifyCompletedItem += NotifyCompletedItem;
    }

    public override void OnExit() {
      base.OnExit();
        CraftBuilding.NotifyCompletedItem -= NotifyCompletedItem;
    }

    public override void OnMenuOpen(EntityMenu menu) {
        base.OnMenuOpen(menu);

        if (menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu) {
            m_panelMenu = menu as PanelMenu;
            // Each callback in this chain clears itself once it fires, so the
            // loaded-then-displayed sequence runs once per menu opening.
            m_panelMenu.onPanelContentLoaded = OnGridPanelContentLoaded;
        }
    }

    private void OnGridPanelContentLoaded(PanelContent panelContent) {
        m_panelMenu.onPanelContentLoaded = null;
        panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;
    }

    private void OnPanelContentDisplayed(PanelContent panelContent) {
        panelContent.onPanelContentDisplayed = null;
        m_gridPanel = panelContent.GetComponent<UITabPanel>();

        m_gridItem = m_gridPanel.FindItemByName(m_itemName);
        GameObject arrow = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.gameObject, new Vector3(220f, -90f, 0f), new Vector3(3f, 110f, 0f), new Vector3(0f, 0f, 180f));
        arrow.transform.parent = null;
        // Tab buttons are turned off so the player cannot switch away from the item's page;
        // Complete turns them back on.
        UITabButton[] buttons = panelContent.GetComponentsInChildren<UITabButton>();
        for (int i = 0; i < buttons.Length; ++i) {
            buttons[i].enabled = false;
        }
    }

    private void NotifyCompletedItem(CraftBuilding b, GameItem item) {
        // This relies on m_slotControl, which is only set once a craft command has been processed,
        // so the craft must come before the completed-item event.
        m_slotControl.OnHurryItem += OnHurryItem;
    }

    private void OnHurryItem() {
        m_slotControl.OnHurryItem -= OnHurryItem;
        Complete();
    }

    public override void ProcessCommand(Command command) {
        if (command.GetCommandType() == CmdCraftEquipment.COMMAND_TYPE) {
            MonoSingleton<TreeManager>.Instance.BuildingGraph.CraftEquipment(command);
            m_gridItem.transform.localPosition += Vector3.forward;
            MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();

            // The slot control is looked up here, after the craft command, and the next arrow
            // points at its current item object.
            m_slotControl = m_gridPanel.GetComponentInChildren<UISlotControl>();
            GameObject arrow = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_slotControl.m_currentItemOBJ, new Vector3(50f, 90f, 0f), new Vector3(-35f, 50f, 0f));
            // don't want to disable the arrow if someone is sitting on the menu.
            arrow.transform.parent = null;
        } else if (command.GetCommandType() == CmdHurryCrafting.COMMAND_TYPE) {
            // Hurrying is passed straight to the building; the step completes through OnHurryItem,
            // not from this command.
            CmdHurryCrafting msg = command as CmdHurryCrafting;
            msg.Building.HurryCurrentProduction(msg.CollectImmediate);
        } 
    }

    /// <summary>
    /// Undoes the tab lock from OnPanelContentDisplayed and clears every held UI reference before
    /// CompleteAction.
    /// </summary>
    private void Complete() {
        UITabButton[] buttons = m_gridPanel.GetComponentsInChildren<UITabButton>();
        for (int i = 0; i < buttons.Length; ++i) {
            buttons[i].enabled = true;
        }
        m_slotControl = null;
        m_gridItem = null;
        m_gridPanel = null;
        m_panelMenu = null;
        CompleteAction();
    }
}
}
