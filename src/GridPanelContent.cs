/*
 * Base for menus built from a tab panel of selectable items. On load it builds the tab content
 * once; on later loads it resets the tabs and refreshes each item through UpdateItem. While open
 * it passes each selection to ShowSelectedItemInfo and decides whether the info panel shows the
 * description or the content. m_initInfoContent links loading and selection, so the first
 * selection after a load can open the description first.
 */
using UnityEngine;

public class GridPanelContent : PanelContent {
    [SerializeField]
    protected GameObject m_tabButtonPrefab;
    [SerializeField]
    protected GameObject m_tabPanelItemPrefab;

    [SerializeField]
    private bool m_showItemDescriptionFirst;

    protected UITabPanel m_tabPanel;

    [SerializeField]
    protected bool m_autoSelectFirstPageItem = true;

    [SerializeField]
    private bool m_disableActivePageDuringOpenAnimation = true;

    private bool m_initInfoContent = true;
    protected bool m_createTabPanelContent = true;

    private void Awake() {
        // Needs a UITabPanel on the same GameObject; every other method uses it.
        m_tabPanel = this.GetComponent<UITabPanel>();
    }

    protected override bool OnMenuLoaded() {
        m_initInfoContent = true;

        // Content is built only while this flag is set; subclasses set it again to force a rebuild
        // on the next load.
        if (m_createTabPanelContent) {
            m_createTabPanelContent = false;

            m_tabPanel.AutoSelectFirstPageItem = m_autoSelectFirstPageItem;
            CreateTabPanelContent(m_tabPanelItemPrefab, m_tabButtonPrefab);
        } else {
            m_tabPanel.ResetToDefault();
            
            if (m_disableActivePageDuringOpenAnimation) {
                // Reactivated in OnPanelAnimationShowFinish.
                m_tabPanel.ActivateTabPage(false);
            }

            // update the items that might changed while the menu was closed
            System.Collections.Generic.List<GameObject> tabItems = m_tabPanel.ListAllItems();
            foreach (GameObject item in tabItems) {
                UpdateItem(item);
            }
        }

        // True only when auto selection of the first item is off.
        return !m_autoSelectFirstPageItem;
    }

    protected override void OnMenuOpened() {
        // The event is static, so the removal in OnMenuClosed is what stops a closed panel from
        // still receiving selections.
        UITabPanel.OnItemSelected += OnItemSelected;

        // After a load, or with nothing selected, the first item is chosen if auto select is on;
        // otherwise the kept selection is shown again.
        if (m_tabPanel.SelectedItem == null || m_initInfoContent) {
            if (m_autoSelectFirstPageItem) {
                m_tabPanel.SelectFirstItem();
            }
        } else if (!m_initInfoContent && m_tabPanel.SelectedItem != null) {
            OnItemSelected(m_tabPanel.SelectedItem);
        }
    }

    protected override void OnMenuExit() {
        base.OnMenuExit();
        if (m_tabPanel.SelectedItem != null) {
            m_tabPanel.UnselectCurrentItem();
        }
    }

    protected override bool OnMenuClosed() {
        UITabPanel.OnItemSelected -= OnItemSelected;

        if (this.Menu.IsFrozen) {
            this.InfoPanel.Hide();
        }

        return base.OnMenuClosed();
    }

    public override void OnPanelAnimationShowFinish() {
        if (m_disableActivePageDuringOpenAnimation) {
            m_tabPanel.ActivateTabPage(true);
        }

        base.OnPanelAnimationShowFinish();
    }

    private void OnItemSelected(GameObject item) {
        ShowSelectedItemInfo(item);

        // The description opens when toggled on, or on the first selection after a load when the
        // panel was last hidden and m_showItemDescriptionFirst is set.
        if (this.InfoPanel.DescriptionToggled || (m_initInfoContent && this.InfoPanel.GetLastState() == InfoPanel.State.Hidden && m_showItemDescriptionFirst)) {
            this.InfoPanel.ShowInfo();
        } else {
            this.InfoPanel.ShowContent();
        }

        m_initInfoContent = false;
    }

    public void UnselectCurrentItem() {
        m_tabPanel.UnselectCurrentItem();
    }

    protected virtual void ShowSelectedItemInfo(GameObject item) {
    }

    protected virtual void UpdateItem(GameObject item) {
    }

    protected virtual void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab) {
    }
}
