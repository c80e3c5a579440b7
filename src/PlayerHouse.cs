using UnityEngine;
using System;
using FittedAnimations;
using ExtensionMethods;

/// <summary>
/// Hero's home. It parents Wakaba's controller under its "Wakaba" child and links the acorn to the
/// "AcornPosition" marker.
/// </summary>
public class PlayerHouse : House 
{
	private GameObject m_Wakaba;
	private GameObject m_AcornMarker;
	private GameObject m_HeroGiveAcornMarker;
	private GameObject m_Acorn;
	
	private Character m_wakabaCharacter;
	
	#region contructor		
	public PlayerHouse(BuildingDescription desc, string strName) : base(desc, strName){} 
	#endregion
	
	#region propertise
	public Vector3 GiveACornPosition { get { return m_HeroGiveAcornMarker.transform.position; }}
	#endregion
	
	#region public methods	
	public override void Initialise()
	{
		// SetAcornInMarker dereferences m_Acorn, so the acorn must exist before children are
		// referenced.
		m_Acorn = UnityEngine.Object.Instantiate(MonoSingleton<TreeManager>.Instance.m_acornPrefab) as GameObject;
	
		base.Initialise();

		//This place of interest is the best place I can think of to add in the main characters
		//the idea is because Wakaba is inside it at first we would lock on and pop her up to the
		//main menu through normal player house building work completion, so we need a second place 
		//where she is moved from.
		m_wakabaCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Wakaba");
		
		// Depends on m_Wakaba having been found under the building object.
		m_wakabaCharacter.GetController().transform.parent = m_Wakaba.transform;
		m_wakabaCharacter.GetController().transform.localPosition = Vector3.zero;
				
	}
	
	public override void Finalise()
	{
		base.Finalise();
		m_Acorn = null; //we dont destroy the acorn as we want it to hang out in the world
	}
		
	protected override void ReferenceChildrenObjects( eState state )
	{
		base.ReferenceChildrenObjects(state);
		
		//Child objects.
		m_Wakaba = ObjectUtility.FindChildObject(UnityObject, "Wakaba");
		m_AcornMarker = ObjectUtility.FindChildObject(UnityObject, "AcornPosition");
		
		Transform tCollectableMarker = UnityObject.transform.FindChild("CollectableMarker");
		// These FindChild results are used without checks, so the prefab must contain
		// CollectableMarker, Building_ProgressBar and RibbonMarker.
		m_IconMarker = tCollectableMarker.gameObject;
		
		Transform tProgressMarker = UnityObject.transform.FindChild("Building_ProgressBar");
		m_ProgressMarker = tProgressMarker.gameObject;
		
		Transform tRibbonMarker = UnityObject.transform.FindChild("RibbonMarker");
		m_RibbonMarker = tRibbonMarker.gameObject;

		m_HeroGiveAcornMarker = ObjectUtility.FindChildObject(UnityObject, "RobinGiveAcornAnchor");
		
		//Interior / Exterior
		if( state == eState.eStateUpgrading ) //cant use IsComplete() because Initalise is called but state is initialised to complete
		{
			Transform tInterior = UnityObject.transform.FindChild("Interior");
			Interior = tInterior.gameObject;
		}
		
		// UnreferenceChildrenObjects unlinks this again before the marker is dropped.
		SetAcornInMarker(true);
		
	}
	
	protected override void UnreferenceChildrenObjects()
	{
		// Unlink before the marker reference is cleared.
		SetAcornInMarker(false);
		
		m_Wakaba = null;
		m_AcornMarker = null;
	
		base.UnreferenceChildrenObjects();
	}

	public override bool CanMove()
	{
		return false; 
	}
	
	protected override void AddBuildingWorkBackground( eState state )
	{
		base.AddBuildingWorkBackground( state );

		//If player house was upgrading we need a new bg showing the player house being built
		//the regular Hut sprite has a size of tile dimensions 2x1 but the player house needs
		//to be 2x2
		
		if( state == eState.eStateUpgrading )
		{
			Vector3 vPosition = GetObjectPosition();
			string strPrefabName = "RobinHouseUpgrade";
			GameObject prefab = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetPrefabObject( strPrefabName );
		
			//Instantiate and Parent the sprite onto the tile that it occupies.
			m_ConstructionBG = UnityEngine.Object.Instantiate( prefab, vPosition + new Vector3( 0.0f, 0.0f, -0.1f ), prefab.transform.rotation ) as GameObject;
			AddSpriteToNightTint( m_ConstructionBG );
		}
		
	}

	protected override void OnBuildingWorkBeginPost( eState state )
	{
		//To become the player house we bin the interior by hiding and nulling it, then we switch "interior" to be
		//the exterior object we swapped out during upgrade, then we grab Wakaba from the unity object
		//hierachy and forcefully move her out of their until she is reattached Robins menu panel module

		Interior.SetActive(false);
		Interior = null;

		Transform tExterior = UnityObject.transform.FindChild("Exterior");
		Exterior = tExterior.gameObject;

		m_wakabaCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Wakaba");
		// Re-parents under the new m_Wakaba after OnBuildingWorkBeginPre detached her.
		m_wakabaCharacter.GetController().transform.parent = m_Wakaba.transform;
		m_wakabaCharacter.GetController().transform.localPosition = Vector3.zero;
	}

	protected override string GetBuildingPrefabName( eState state )
	{
		//When we call hut into upgrade we swap it out for the player house prefab
		return Desc.PrefabName;
	}
	
	protected override void OnBuildingWorkBeginPre( eState state )
	{
		//Needed to parent Wakaba out of the hut hierarchy to prevent her getting destroyed when
		//the exterior and interior objects are return to the factory
		
		if( state == eState.eStateUpgrading )
		{			
			m_wakabaCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Wakaba");
			m_wakabaCharacter.GetController().transform.parent = null;
		}
	}
	
	protected override void OnBuildingWorkCompletedPost()
	{
		//When the new player house has been built we:
		
		//Call the method on the TownSquare object that tells it that the player house is done
		TownSquare townSquare = (TownSquare)MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType( Building.eBuildingType.eTownSquare )[0];
		townSquare.OnPlayerHouseBuildingWorkComplete();
		
		//We put wakaba back into the unityObject hierarchy
		m_wakabaCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Wakaba");
		m_wakabaCharacter.GetController().transform.parent = m_Wakaba.transform;
		m_wakabaCharacter.GetController().transform.localPosition = Vector3.zero;
	}
	
	public override PathableImplementation GetPathForBuilder()
	{
		//Custom version of get path for builder required because the hut is 2x1 but
		//upgrades into a 2x2 we need to allocate this chunk of temporary path to give
		//that illusion during the upgrade
		
		if (m_State == eState.eStateUpgrading)
		{
			// During an upgrade, paths come from the 2x2 construction background instead of
			// m_Paths.
			PathableImplementation paths = new PathableImplementation();
			paths.FindPaths(m_ConstructionBG);
			return paths;
		}
	
		return m_Paths;
	}
	
	public Character GetWakaba()
	{
		return m_wakabaCharacter;
	}
	
	public GameObject GetAcorn()
	{
		return m_Acorn;
	}
	
	private void SetAcornInMarker(bool active)
	{
		//Acorns are stand alone world objects controlled by the tree manager, the acorn will sit on the marker
		//to be see through normal unity hierarchies
		
		AcornController acorn = m_Acorn.GetComponent<AcornController>();
		
		if(active)
		{
			acorn.LinkAcornToPlayerHouseAnchor(m_AcornMarker);
		}
		else
		{
			// Passing null detaches the acorn from the house.
			acorn.LinkAcornToPlayerHouseAnchor(null);
		}	
	}
	
	public override bool IsRadialVisible(eMenuItemFunction radialfunction)
	{
		switch (radialfunction)
		{
		// Moving is also refused by CanMove.
		case eMenuItemFunction.MoveBuilding:
			return false; //no move radial
		}
		return base.IsRadialVisible(radialfunction);
	}
	#endregion
}
