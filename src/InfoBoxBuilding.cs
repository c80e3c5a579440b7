/*
 * Base for building info boxes. It turns the menu that opened the box into one of three contexts
 * and calls the matching abstract view that each subclass implements. The construction and upgrade
 * views work from a BuildingDescription alone. The info view needs the live Building.
 */
using UnityEngine;

public abstract class InfoBoxBuilding : InfoBox
{
    /// <summary>
    /// Construction and Upgrade need only the description. Info needs a placed building.
    /// </summary>
    public enum EContext
    {
        Construction,
        Upgrade,
        Info
    }

    protected abstract void ShowConstructionInfo(BuildingDescription desc);
    protected abstract void ShowUpgradeInfo(BuildingDescription desc);
    protected abstract void ShowInfo(Building building);

    /// <summary>
    /// In spectator mode the info context falls back to the construction view of the building's
    /// description, so live instance data is never read.
    /// </summary>
    void SetBuildingInfoPanelContent(Building building, EContext context)
    {
        if (context == EContext.Info)
        {
            if (!SocialManager.Instance.IsSpectatorMode)
            {
                ShowInfo(building);
            }
            else
            {
                ShowConstructionInfo(building.Desc);
            }
        }
        else
        {
            SetBuildingInfoPanelContent(building.Desc, context);
        }
    }

    public void SetBuildingInfoPanelContent(BuildingDescription desc, EContext context)
    {
        // Info has no case here, so calling this public overload with Info does nothing.
        switch (context)
        {
            case EContext.Construction:
                ShowConstructionInfo(desc);
                break;

            case EContext.Upgrade:
                ShowUpgradeInfo(desc);
                break;
        }
    }

    /// <summary>
    /// obj is expected to be an EntityMenu whose DataObject is a Building. Any menu id not listed
    /// keeps the default Info context.
    /// </summary>
    public override void SetInfoPanelContent(object obj)
    {
        EContext context = EContext.Info;
        EntityMenu menu = obj as EntityMenu;
        Building building = menu.DataObject as Building;

        switch (menu.m_menuId)
        {
            case MenuManager.eMenus.eHurryBuildingMenu:
                // The hurry menu shows the construction view while the building is still being
                // built. Otherwise it shows the upgrade view.
                if (building.IsUnderConstruction())
                {
                    context = EContext.Construction;
                }
                else
                {
                    context = EContext.Upgrade;
                }
                break;

            case MenuManager.eMenus.eUpgradeMenu:
            case MenuManager.eMenus.eBuildersYardUpgrade:
                context = EContext.Upgrade;
                break;

            case MenuManager.eMenus.eInfoMenu:
                context = EContext.Info;
                break;
        }

        SetBuildingInfoPanelContent(building, context);
    }
}
