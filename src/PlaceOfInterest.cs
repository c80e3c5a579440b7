using UnityEngine;


/*//==================================================================
 deals with a generic place of interest, be it a cave, temple, etc.
 //==================================================================*/

public class PlaceOfInterest : Building
{
	/// <summary>
	/// Binds to a scene object and position ID; a null object leaves it unbound.
	/// </summary>
	public PlaceOfInterest(GameObject obj, uint PosID)
	{
		SetPositionID(PosID); 
		if (obj != null)
		{
			SetUnityObject(obj);
		}
	}

	public PlaceOfInterest() {}

	protected override bool CanBeVisited()
	{
		return false;
	}
}
