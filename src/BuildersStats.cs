/*
 * Fills the builders' yard info box: the upgrade view shows an available-builder count taken from
 * the upgrade level, and the info view shows waiting builders over total builders. Feed is public
 * so other code can set the "waiting/total" text without going through the context dispatch.
 */
using UnityEngine;

public class BuildersStats : InfoBoxBuilding
{
    public UILabel availableBuildersLbl;
    public UpgradableLabel availableBuildersValueLbl;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
    }

    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        availableBuildersLbl.text = StringLocalisation.Localise("STRING_YARD_AVAILABLE_BUILDERS");
        // The count is the upgrade level plus one, and it is passed with an increase of 1. For
        // example, level 2 shows 3 available builders with +1 for the next upgrade.
        availableBuildersValueLbl.Setup(desc.UpgradeLevel + 1f, 1f);
    }

    protected override void ShowInfo(Building building)
    {
        BuildersYard br = (BuildersYard)building;
        // The cast requires the building to be a BuildersYard. The text reads waiting over total,
        // so 2 waiting out of 5 builders gives "2/5".
        Feed(br.NumWaiting + "/" + br.NumBuilders);
        // The increase is 0 because the info view has no upgrade to preview.
        availableBuildersValueLbl.Setup(building.Desc.UpgradeLevel + 1, 0);
    }

    public void Feed(string availableBuilders)
    {
        availableBuildersLbl.text = StringLocalisation.Localise("STRING_YARD_AVAILABLE_BUILDERS");
        availableBuildersValueLbl.baseStatLabel.text = availableBuilders;
    }
}
