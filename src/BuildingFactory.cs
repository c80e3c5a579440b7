/*
 * Creates and validates buildings. Static checks combine unlock state, per-type limits, fame,
 * currencies, builder availability and free space into a flag set of failure reasons. Instance
 * methods turn a BuildingDescription into a Building subclass, a draggable preview object or a
 * bridge object. Prefabs are loaded from Resources on first request and cached by name, and every
 * preview instantiation goes through that cache. Preview creation first gets a position from the
 * building graph, or from the canopy for hero houses, and then instantiates the prefab there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingFactory : MonoBehaviour 
{
    [SerializeField]
    private GameObject					m_buildingLayer;        // This gameobject becomes the parent of each created building!!
    [SerializeField]
    private GameObject					m_BridgePrefab;

    public GameObject BridgePrefab { get { return m_BridgePrefab; } }
    /// <summary>
    /// Reading this requires m_buildingLayer to be assigned in the inspector.
    /// </summary>
    public Transform BuildingLayer { get { return m_buildingLayer.transform; } }

    [SerializeField]
    private GameObject					m_upgradeSignPrefab;

    /// <summary>
    /// Cache keyed by prefab name. A failed load is stored as null too, so later lookups of that
    /// name return null without calling Resources.Load again.
    /// </summary>
    private Dictionary<string, GameObject>	m_buildingPrefabs = new Dictionary<string, GameObject>();
    
    /// <summary>
    /// Raised by CreateBuildingObject after the type switch, once per constructed building object.
    /// </summary>
    public Action<Building> OnBuildingCreated;

	//	
	// Methods
    public GameObject GetPrefabObject(string prefabName)
    {
        GameObject prefab = null;
       
        // The first request for a name loads from "Prefabs/BuildingPrefabs/<name>"; later requests
        // reuse the cached object.
        if ( m_buildingPrefabs.ContainsKey(prefabName)) {
            prefab = m_buildingPrefabs[prefabName];
        }
        else {
			prefab = Resources.Load ("Prefabs/BuildingPrefabs/" + prefabName) as GameObject;
            m_buildingPrefabs.Add(prefabName, prefab);
        }
        
        return prefab;
    }

    /// <summary>
    /// Each call instantiates a new copy; this method neither positions nor parents it.
    /// </summary>
    public GameObject CreateBuildingUpgradeSign() { return GameObject.Instantiate(m_upgradeSignPrefab) as GameObject; }
        
    /// <summary>
    /// Only the four masked reasons count, so cost, builder and space failures are ignored.
    /// Example: a result of NotEnoughWood|NoBuilder masks to zero and returns true, while Locked
    /// returns false.
    /// </summary>
    public static bool IsUnbuiltAvailableBuilding(BuildingDescription desc)
    {
        Building.BuildingFailType fail = CheckConstructionPossible(desc);
        Building.BuildingFailType isAvailable = Building.BuildingFailType.NoProblem;

        isAvailable |= fail & Building.BuildingFailType.Locked; 
        isAvailable |= fail & Building.BuildingFailType.NoUpgrade;
        isAvailable |= fail & Building.BuildingFailType.NotEnoughFame;
        isAvailable |= fail & Building.BuildingFailType.MaxConstructionsReached;

        return isAvailable == 0;
    }
    
	//
	public static Building.BuildingFailType CheckConstructionPossible(BuildingDescription desc)
	{
        // Passes false, so hero-tied unlock rules apply.
        return CheckConstructionPossible(desc, false);
	}

	//
	public static Building.BuildingFailType CheckConstructionPossible(BuildingDescription desc, bool ignoreTiedHero)
    {
        // Gather all the types of possible fail
        Building.BuildingFailType failType = Building.BuildingFailType.NoProblem;
        
        // Is this building unlocked to be built
        if(!IsUnlockedToBuild(desc, ignoreTiedHero)){
            // Returned alone; none of the later checks run for a locked building.
            return Building.BuildingFailType.Locked;
        }
        //force to initialize the collection
        List<Building> currentBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(desc.Type);
        // This count feeds both the per-type limit test and the fame test in GameDB.
        int numExistingType = currentBuildings.Count;
        bool  isMaxOfTypeConstructed = false;

        // Hero houses are limited per hero, not by count. The limit is reached only when an
        // existing hero house has the same TiedHero.
        if(desc.Type == Building.eBuildingType.eHeroHouse){
            if(numExistingType > 0){//flag to true if we already create a building for this hero
                foreach(Building building in currentBuildings){
                    if(building.Desc.TiedHero == desc.TiedHero){
                        isMaxOfTypeConstructed = true;
                        break;
                    }    
                }
            }
        }
        else{
            // A maxConstructions of zero or less means no limit. With maxConstructions 3 and three
            // buildings of the type already built, this is true.
            isMaxOfTypeConstructed = (desc.maxConstructions > 0) && (numExistingType == desc.maxConstructions);
        }
        
        // Check if the maximum number of this type of building has already been built.
        if( isMaxOfTypeConstructed ) {
            // Returned early, so callers see MaxConstructionsReached without any other flag.
            return Building.BuildingFailType.MaxConstructionsReached;
        }
        
        int fameLevel = MonoSingleton<App>.Instance.LRPlayer.FameLevel;
        
        // GameDB decides from the building type, how many of it exist and the player's fame level.
        if ( !MonoSingleton<App>.Instance.GameDB.BuildingConstructionPossible(desc.Type, numExistingType, fameLevel) ) {
            failType |= Building.BuildingFailType.NotEnoughFame;
        }

        // From here on the checks accumulate with |=, so several reasons can be reported at once.
        // For example, short wood and stone gives NotEnoughWood|NotEnoughStone.
        if ( desc.WoodCost > MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood ) {
            failType |= Building.BuildingFailType.NotEnoughWood;
        }
        
        if ( desc.StoneCost > MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone ) {
            failType |= Building.BuildingFailType.NotEnoughStone;
        }
        
        BuildersYard byard = MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard;
        // A missing builders yard is reported the same way as one with no free builder.
        if( byard == null || !byard.HasFreeBuilder() )
        {
            failType |= Building.BuildingFailType.NoBuilder;
        }
        if (desc.Type != Building.eBuildingType.eHeroHouse)    
        {
            uint uPosition = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetFreeBuildingPosition(desc.DimensionX, desc.DimensionY); 
            
            // uint.MaxValue means the graph found no free slot; otherwise CanPlaceBuilding still
            // checks the footprint at that slot.
            if (uPosition == uint.MaxValue || !MonoSingleton<TreeManager>.Instance.BuildingGraph.CanPlaceBuilding( uPosition, (uint)desc.DimensionX, (uint)desc.DimensionY ))
            {
                failType |= Building.BuildingFailType.NoSpace;
            }
        }
        else
        {
            // Test if the hero house can fit on the canopy
            CanopyLocale canopyLocale = MonoSingleton<TreeManager>.Instance.TreeStructure.GetCanopyLocale();
            List<uint> validPositionsList = new List<uint>();
            // The invalid-position list is discarded; only whether any valid canopy position
            // exists matters here.
            canopyLocale.GetValidAndInvalidPositionsForConstruction(validPositionsList, new List<uint>());

            if (validPositionsList.Count == 0)
            {
                failType |= Building.BuildingFailType.NoSpace;
            }
        }

        // This check is separate from the wood and stone checks and uses the description's
        // CostType and BuildCost.
        if (!MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(desc.CostType, desc.BuildCost))
        {
            failType |= Building.BuildingFailType.CantAfford;
        }

        return failType;
    }
    
    public static bool IsUnlockedToBuild(BuildingDescription desc)
    {
        return IsUnlockedToBuild(desc, false);
    }
    
    public static bool IsUnlockedToBuild(BuildingDescription desc, bool ignoreTiedToHero)
    {        
        // The global unlock flag bypasses every hero-based rule.
        if (MonoSingleton<App>.Instance.UnlockAllBuildings) {
            return true;
        }

        // Only a description tied to one of these hero names can be refused; every other
        // description falls through to true.
        foreach (string heroName in MonoSingleton<App>.Instance.CharacterManager.heroesNames){
            Character hero = MonoSingleton<App>.Instance.CharacterManager.GetCharacter (heroName);
            // Names are compared case-insensitively through ToUpper. When ignoreTiedToHero is set
            // this is always false, so the method returns true.
            bool isTiedtoCurrentChar = desc.TiedHero.ToUpper().Equals(heroName.ToUpper()) && !ignoreTiedToHero;
            if (hero != null)
            {
                // Special case: heroes weapon crafters
                if (isTiedtoCurrentChar)
                {

                    // A weapon-production building tied to a present hero is unlocked only once
                    // that hero has a house.
                    bool isHeroWeaponCraftBld = (desc.Category == BuildingCategory.WeaponProduction && desc.TiedHero != null);
                    bool isHavingHouse = hero.GetHouse() != null;
                    if (isHeroWeaponCraftBld)
                    {
                        return isHavingHouse;
                    }
                    else
                    {
                        // Any other building tied to a present hero is unlocked; the break leads
                        // to the final return true.
                        break;
                    }

                }
            }
            else
            {
                // catch exception: null ref if non unlocked hero on this landen
                if (isTiedtoCurrentChar)
                {
                    // A building tied to a hero the character manager does not return stays
                    // locked.
                    return false;
                }
            }  
        }
        return true;
    }
    
    public Building CreateBuilding(BuildingDescription desc, string strName, uint PosID)
    {
        Building building = CreateBuildingObject(desc, strName);
        // The building object is created first; its position ID is assigned afterwards.
        building.SetPositionID( PosID );
        return building;
    }
        
    /// <summary>
    /// Several production and weapon types share one class. For eInvalid, or any type without a
    /// case, building stays null, and that null is still passed to OnBuildingCreated and returned.
    /// </summary>
    private Building CreateBuildingObject(BuildingDescription desc, string strName)
    {
        Building building = null;
        
        // Create the correct subclass of building here.
        switch(desc.Type)
        {
        case ( Building.eBuildingType.eStorehouse ): { building = new Storehouse(desc, strName); break; }
        case ( Building.eBuildingType.eStoneStore ): { building = new StoneStore(desc, strName); break; }
        case ( Building.eBuildingType.ePlayerHouse ): { building = new PlayerHouse(desc, strName); break; }
        case ( Building.eBuildingType.eHeroHouse ): { building = new HeroHouse(desc, strName); break; }
        case ( Building.eBuildingType.eDwelling ): { building = new House(desc, strName); break; }
        case ( Building.eBuildingType.eTraining ): { building = new TrainingBuilding(desc, strName); break; }			
        case ( Building.eBuildingType.eBakery ): 
        case ( Building.eBuildingType.eButchers ):   
        case ( Building.eBuildingType.eBrewery ):  
        case ( Building.eBuildingType.eSawmill ):  
        case ( Building.eBuildingType.eStonemason ): { building = new ResourceProductionBuilding(desc, strName); break; }		
        case ( Building.eBuildingType.eTavern ): { building = new SocialBuilding(desc, strName); break; }			
        case ( Building.eBuildingType.eTownSquare ): { building = new TownSquare(desc, strName); break; }		
        case ( Building.eBuildingType.eMonument ): { building = new Monument(desc, strName); break; }
        case ( Building.eBuildingType.eBuilderYard ): { building = new BuildersYard(desc, strName); break; }
        case ( Building.eBuildingType.eCampfire ): { building = new Campfire(desc, strName); break; }
        case ( Building.eBuildingType.eWishingWell ): { building = new WishingWell(desc, strName); break; }
        case ( Building.eBuildingType.eTradingPost ): { building = new TradingPost(desc, strName); break; }
        case ( Building.eBuildingType.eFletcher ):		
        case ( Building.eBuildingType.eSwordsmith ):
        case ( Building.eBuildingType.eAlchemyLab ):
        case ( Building.eBuildingType.eHeavyWeaponsmith):
        case ( Building.eBuildingType.eRogueWorkshop): { building = new WeaponCraftBuilding(desc, strName); break; }
        case ( Building.eBuildingType.eResearch ): { building = new ResearchCraftBuilding(desc, strName); break; }
        case ( Building.eBuildingType.eInvalid ): break;
        }
        
        // The check skips the call when no listener is subscribed.
        if (OnBuildingCreated != null)
            OnBuildingCreated(building);
        
        return building;
    }
    
	//
	public Draggable CreateBuildingPreview(BuildingDescription desc, out uint PosID)
	{
        // The graph picks a slot for the description's footprint. The same ID positions the
        // preview and is handed back to the caller through the out parameter.
        PosID = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetFreeBuildingPosition(desc.DimensionX, desc.DimensionY);
        return CreateBuildingPreviewAt(desc, PosID);
	}

	//
	public Draggable CreateBuildingPreviewAt(BuildingDescription desc, uint PosID)
	{
        // Level is passed as 0; InstantiatePreviewPrefab does not read it.
        GameObject obj = InstantiatePreviewPrefab(desc, PosID, 0);

        Draggable draggableBuilding = obj.AddComponent<Draggable>();

        return draggableBuilding;
	}

    public Draggable CreateHeroBuildingPreviewAt(BuildingDescription desc, uint PosID, bool isNewBuild)
    {
        GameObject obj = InstantiatePreviewPrefab(desc, PosID, 0);

        // A SpecialDraggable already on the prefab is reused; otherwise one is added.
        Draggable draggableBuilding = obj.GetComponent<SpecialDraggable>();
        if (draggableBuilding == null)
        {
            draggableBuilding = obj.AddComponent<SpecialDraggable>();
        }

        //No hero for building factory accessor
        (draggableBuilding as SpecialDraggable).SetDragContext(null, isNewBuild ? SpecialDraggable.DragReason.NEW : SpecialDraggable.DragReason.MOVE);

        return draggableBuilding;
    }

    public Draggable CreateHeroBuildingPreview(BuildingDescription desc, out uint PosID)
    {
        PosID = 0;

        // Test if the hero house can fit on the canopy
        
        CanopyLocale canopyLocale = MonoSingleton<TreeManager>.Instance.TreeStructure.GetCanopyLocale();
        List<uint> validPositionsList = new List<uint>();
        canopyLocale.GetValidAndInvalidPositionsForConstruction(validPositionsList, new List<uint>());

        // Requires at least one valid canopy position; CheckConstructionPossible reports NoSpace
        // when there is none. The first valid position is used.
        PosID = validPositionsList[0];
        return CreateHeroBuildingPreviewAt(desc, PosID, true);
    }

    public Bridge CreateBridge(uint PosID)
    {
        // The bridge is placed at the graph position for PosID with the prefab's own rotation. The
        // instance is then wrapped in a Bridge.
        Vector3 pos = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPosition(PosID);
        GameObject obj = GameObject.Instantiate( m_BridgePrefab, pos, m_BridgePrefab.transform.rotation) as GameObject;
        return new Bridge(obj, PosID);
    }

    public GameObject InstantiatePreviewPrefab(BuildingDescription desc, uint PosID, int level)
    {
        // This GetPosition overload takes the footprint size into account.
        Vector3 pos = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPosition( PosID, desc.DimensionX, desc.DimensionY);
		GameObject prefab = GetPrefabObject(desc.PrefabName);

        GameObject obj = GameObject.Instantiate( prefab, pos, prefab.transform.rotation) as GameObject;

        return obj;
    }

	//
	public BuildingDescription GetDescription(Building.eBuildingType btype, int level)
	{
		// A null name selects the lookup by upgrade level.
		return GetDescription (btype, level, null);
	}

	//
	public BuildingDescription GetDescription(Building.eBuildingType btype, int level, string name)
	{
		BuildingDescription desc = null;
		
		List<BuildingDescription> descs = MonoSingleton<App>.Instance.GameDB.GetBuildingsOfType( btype );
		int count = descs.Count;

		// Returns the building of the given type and a special name
		if( name != null )  
		{
			for(int i = 0; i < count; ++i)
			{
				// Names must match exactly; if none does, the method returns null.
				if( descs[i].name == name )
				{
					desc = descs[i]; break;
				}
			}
			return desc;
		}
		// Returns the first building of the given type at the correct level
		else    
		{
			List<BuildingDescription> lvlDescs = new List<BuildingDescription>();
			for(int i = 0; i < count; ++i){
				if(descs[i].UpgradeLevel == level) {
					lvlDescs.Add (descs[i]);
				}
			}

			// Returns the first description at that level. There must be at least one, or indexing
			// the empty list throws.
			return lvlDescs[0];
		}
	}
}
