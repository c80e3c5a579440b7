/*
 * Shows the level that an archery training building trains heroes up to. The construction and
 * upgrade views compute it from the craftable archer training items, while the info view asks the
 * live building.
 */
using UnityEngine;

public class TrainingBuildingInfo : InfoBoxBuilding
{
    public UpgradableLabel upgradeToLevel;
    public UILabel descriptionLbl;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        var d = App.Instance.GameDB.ListCraftableItems(desc);
        // When the description has no archer training items, this defaults to level 1.
        int val = 1;
        if (d.ContainsKey(EItemType.TrainingArcher))
        {
            val = TrainingBuilding.GetTrainsToLevelInfo(d[EItemType.TrainingArcher], desc);
        }
        descriptionLbl.text = StringLocalisation.Localise("STRING_BUILDING_DESC_ARCHERYTRAINING");
        upgradeToLevel.Setup(val);
    }

    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        // Unlike the construction view, this indexes the archer entry directly, so the entry must
        // exist and desc.UpgradesTo must be set.
        var d = App.Instance.GameDB.ListCraftableItems(desc);
        int val = TrainingBuilding.GetTrainsToLevelInfo(d[EItemType.TrainingArcher], desc);
        int upgradedval = TrainingBuilding.GetTrainsToLevelInfo(d[EItemType.TrainingArcher], desc.UpgradesTo);
        descriptionLbl.text = StringLocalisation.Localise("STRING_BUILDING_DESC_ARCHERYTRAINING");
        // The increase is the next level's train-to level minus the current one.
        upgradeToLevel.Setup(val, upgradedval - val);
    }

    protected override void ShowInfo(Building building)
    {
        // The cast requires a TrainingBuilding, whose instance method gives the current value.
        TrainingBuilding tb = (TrainingBuilding)building;
        descriptionLbl.text = StringLocalisation.Localise("STRING_BUILDING_DESC_ARCHERYTRAINING");
        upgradeToLevel.Setup(tb.GetTrainsToLevelInfo());
    }
}
