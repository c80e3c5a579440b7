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
}
