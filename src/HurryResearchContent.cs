/*
 * Hurry panel for the research currently being crafted. OnMenuOpened takes the research building
 * and fills the info panel from the first item in its craft queue: stat content, portrait and fame
 * badge. Update prices the remaining production time in amber each frame and colours the cost red
 * when it cannot be afforded. HurryResearch exits and hurries production, or opens the purchase
 * menu.
 */
using UnityEngine;

/// <summary>
/// Handles the hurry research task
/// </summary>
public class HurryResearchContent : PanelContent
{
	[SerializeField] private UILabel m_labelSkipCost;
	[SerializeField] private ActionButton m_hurryButton;
    ResearchCraftBuilding m_researchBuilding = null;
    bool m_canAfford;

    /// <summary>
    /// Depends on OnMenuOpened having already set m_researchBuilding.
    /// </summary>
    void Update()
    {
        float remainingProductionTime = m_researchBuilding.GetCurrentlyCraftingItemRemainingProductionTime();

        int skipCost = App.Instance.GameDB.ConvertMinutesToAmber(remainingProductionTime);

        m_canAfford = App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, skipCost);

        m_labelSkipCost.color = m_canAfford ? Color.white : Color.red;
        m_labelSkipCost.text = skipCost.ToString();
    }

    protected override void OnMenuOpened()
    {
        //Reseach Building
        m_researchBuilding = DataObject as ResearchCraftBuilding;

        System.Collections.Generic.List<CraftQueueItem> itemList = m_researchBuilding.CraftQueue;

        // Only the front of the queue drives the panel. With an empty queue the info panel is left
        // unfilled.
        if (itemList.Count > 0)
        {
        
            ResearchItem resItem = itemList[0].item as ResearchItem;
            float value = App.Instance.PlayerInventory.GetResearchStatValue(resItem.statModified, resItem.classId);
        
            GameObject panelContent = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.GetResearchInfoContent(resItem, value);
            InfoPanel.SetContent(panelContent);
            InfoPanel.SetPortraitId(resItem.hiResPicture, false, PortraitType.Other);

            InfoPanel.ShowContent();

            int fp = resItem.famePoints;
            if (fp > 0)
            {
                InfoPanel.FamePoints = fp;
                InfoPanel.EnableFameBadge = true;
            }
        }
    }

    void HurryResearch()
    {
        if (m_canAfford)
        {
            // Exits the menu before hurrying, unlike the building panel, which runs its command
            // first.
            MenuManager.Instance.Exit();
            m_researchBuilding.HurryCurrentProduction(false);
            
        }
        else
        {
            MenuManager.Instance.OpenIAPMenu(m_researchBuilding.UnityObject, Currencies.ExpenditureContext.TimeSkipResearch, true);
        }
    }
}
