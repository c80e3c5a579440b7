/*
 * Hurry panel for a building's build or upgrade task. OnMenuLoaded takes the Building from the
 * data object, and OnMenuOpened shows the info panel with a fame badge. Update recomputes the
 * amber skip cost every frame from the remaining work time, colours it red when the player cannot
 * afford it, and exits once no work remains. PerformHurryUpgradeBuilding either runs the hurry
 * command and exits, or opens the purchase menu.
 */
using UnityEngine;

/// <summary>
/// Handles the hurry of build / upgrade tasks
/// </summary>
public class HurryBuildingContent : PanelContent
{
    public UILabel labelTitle;
    public UILabel labelSkipCost;
	public ActionButton hurryButton;

    Building mBuilding = null;
    bool mCanAffordHurry;
   

    protected override bool OnMenuLoaded()
    {
        mBuilding = DataObject as Building;
        return true;
    }

    protected override void OnMenuOpened()
    {
        int fp = mBuilding.Desc.famePoints;
        if (mBuilding.IsUpgrading())
        {
            // While upgrading, only the fame gained by the upgrade is shown. For example, 30
            // rising to 50 gives 20. The badge appears only for a positive value.
            fp = mBuilding.Desc.UpgradesTo.famePoints - mBuilding.Desc.famePoints;
        }
        
        InfoPanel.ShowContent();

        if (fp > 0)
        {
            InfoPanel.FamePoints = fp;
            InfoPanel.EnableFameBadge = true;
        }
    }

    protected override bool OnMenuClosed()
    {
        InfoPanel.EnableFameBadge = false;

        return true;
    }
    void Update()
    {
        float workRemaining = mBuilding.GetBuildingWorkRemainingTime();

        int buildSkipCost = App.Instance.GameDB.ConvertMinutesToAmber(workRemaining);

        mCanAffordHurry = App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, buildSkipCost);

        labelSkipCost.color = mCanAffordHurry ? Color.white : Color.red;
        labelSkipCost.text = buildSkipCost.ToString();

        // Closes the menu on its own once the remaining work drops below float.Epsilon, for
        // example when the task ends while the panel is open.
        if (workRemaining < float.Epsilon)
        {
            MenuManager.Instance.Exit();
        }
    }

    void PerformHurryUpgradeBuilding()
    {
        // Uses the affordability computed in the latest Update, so it matches the cost currently
        // displayed.
        if (mCanAffordHurry)
        {
            Menu.DataObject = null;
            new CmdHurryBuilding
            {
                Building = mBuilding
            }.Execute();
            MenuManager.Instance.Exit();
        }
        else
        {
            MenuManager.Instance.OpenIAPMenu(mBuilding.UnityObject, Currencies.ExpenditureContext.TimeSkipUpgrade, true);
        }
    }
}
