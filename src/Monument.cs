using UnityEngine;

//----------------------------------------------------
// Monuments do nothing for the first stage of implementation
//----------------------------------------------------
public class Monument : Building 
{
	#region contructor		
	public Monument(BuildingDescription desc, string strName) : base(desc, strName){} 
	#endregion

	#region public methods	
	/// <summary>
	/// Never a visit target for characters.
	/// </summary>
	protected override bool CanBeVisited()
	{
		return false;
	}
	#endregion
}
