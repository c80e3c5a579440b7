/*
 * Fills the house info box with comfort, rent, rent capacity and rent interval. One Feed overload
 * shows plain values for the construction and info views. The other shows values plus their
 * increases for the upgrade view.
 */
using UnityEngine;

public class HouseStats : InfoBoxBuilding
{
	public UpgradableLabel comfort;
	public UpgradableLabel donation;
	public UpgradableLabel capacity;
	public UILabel perNumberOfHoursLbl;
	public UILabel perNumberOfHoursComfortLbl;

	public GameObject capacityRow;
    public GameObject unlockedBuildings;
    public UISprite unlocked1;
    public UISprite unlocked2;
	
	private House m_house;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        Feed(
        desc.ComfortAmount,
        desc.RentAmount,
        desc.TimeToRent,
        desc.RentCapacity);
    }

    /// <summary>
    /// This requires desc.UpgradesTo to be set. The rent interval shown is the one from the next
    /// level.
    /// </summary>
    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        Feed
        (
        (desc.ComfortAmount),
        (desc.UpgradesTo.ComfortAmount),
        (desc.RentAmount),
        (desc.UpgradesTo.RentAmount),
        desc.UpgradesTo.TimeToRent,
        desc.RentCapacity,
        desc.UpgradesTo.RentCapacity);
    }

    protected override void ShowInfo(Building building)
    {
        Feed(
            building.Desc.ComfortAmount,
            building.Desc.RentAmount,
            building.Desc.TimeToRent,
            building.Desc.RentCapacity);
    }

    /// <summary>
    /// Comfort is scaled by 60 before rounding, so a hpRecovery of 0.5 shows 30.
    /// </summary>
    public void Feed(float hpRecovery, float rent, float timeToRent, int rentCapacity)
    {
        comfort.Setup(Mathf.RoundToInt(hpRecovery * 60));
        donation.Setup(Mathf.RoundToInt(rent));
        capacity.Setup(rentCapacity);
        perNumberOfHoursLbl.text = "(" + StringLocalisation.Localise("STRING_EVERY") + " " + TimeString.GetFormatedTimeString(timeToRent) + ")";
        // Both overloads hide the unlocked-buildings block.
        unlockedBuildings.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each increase is the next level's value minus the current one, after the same scaling. For
    /// example, comfort 0.5 becoming 0.75 shows 30 with +15.
    /// </summary>
    public void Feed(float hpRecovery, float hpUpgraded, float rent, float rentUpgraded, float timeToRent, int rentCapacity, int rentCapacityUpgraded)
    {
        comfort.Setup(Mathf.RoundToInt(hpRecovery * 60), (Mathf.RoundToInt(hpUpgraded * 60 - hpRecovery * 60)));
        donation.Setup(Mathf.RoundToInt(rent), (Mathf.RoundToInt(rentUpgraded - rent)));
        capacity.Setup(rentCapacity, (rentCapacityUpgraded - rentCapacity));
        perNumberOfHoursLbl.text = "(" + StringLocalisation.Localise("STRING_EVERY") + " " + TimeString.GetFormatedTimeString(timeToRent) + ")";
        unlockedBuildings.gameObject.SetActive(false);
    }
}
