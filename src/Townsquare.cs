using UnityEngine;


// Player house
public class TownSquare : Building
{
	public TownSquare(BuildingDescription desc, string strName) : base(desc, strName)
	{}

	protected override bool CanBeVisited()
	{
		return true;
	}

	/// <summary>
	/// Moves to the upgraded description first, then rebuilds the prefab for the current state.
	/// </summary>
	public void OnPlayerHouseBuildingWorkComplete()
	{
		UpdateProperties(Desc.UpgradesTo);	
		HandleBystandersToDrasticEvent(false);
		ReplaceBuildingPrefab(State);
	}

	protected override void LoadOverlyingPrefabs()
	{
	}

	public override bool IsRadialVisible(eMenuItemFunction radialfunction)
	{
		// It stands at a special position, where the graph moves hero houses only.
		return radialfunction != eMenuItemFunction.MoveBuilding && base.IsRadialVisible(radialfunction);
	}
}
