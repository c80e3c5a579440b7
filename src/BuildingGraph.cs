/*
 * Keeps the village's building layout: a stack of trunk floors, each a 5-by-3 grid of building
 * IDs, plus a fixed set of named special locations whose enum values double as position IDs. Trunk
 * positions pack a 1-based floor and a slot index into one uint, and the nested Floor helpers turn
 * slots into grid cells to occupy, free and test. Handlers registered with the App command manager
 * drive selection, upgrades, hurrying, crafting, training and the drag-to-place flow. That flow
 * runs as a Begin action followed by EndMoveOrPlaceBuildingAction, which share the
 * pending-purchase and dragged-building fields. On a loaded game ReadSaveData must run before
 * Initialise, which resolves scene anchors and consumes the loaded buildings; Finalise tears
 * everything down again.
 */
using UnityEngine;
using System.Collections.Generic;
using RestDataStructures;

/// <summary>
/// Implements ISavable through Key, WriteSaveData and ReadSaveData. The builders yard, campfire,
/// wishing well and trading post are held in their own fields, not in m_Buildings, and several
/// lookups below treat them separately for that reason.
/// </summary>
public class BuildingGraph : MonoBehaviour, ISavable
{
    /// <summary>
    /// Values 0 to 20 are position IDs for fixed places. Any PosID below NumSpecialLocations (21)
    /// is treated as special, and encoded trunk positions start at 32 (floor 1, slot 0), so the two
    /// ranges never overlap.
    /// </summary>
    public enum SpecialLocation
    {
        Invalid = -1,

        BoyHouse            = 0,
        TownSquare          = 1,

        /// <summary>
        /// Hero house IDs 2 to 14 are contiguous. ReferenceChildrenObjects finds each hero anchor
        /// by this enum name, so renaming a value also means renaming its scene object.
        /// </summary>
        HeroHouse_A0        = 2,

        HeroHouse_B0        = 3,
        HeroHouse_C0        = 4,
        HeroHouse_D0        = 5,
        HeroHouse_E0        = 6,
        HeroHouse_F0        = 7,
        HeroHouse_G0        = 8,

        HeroHouse_B1        = 9,
        HeroHouse_C1        = 10,
        HeroHouse_D1        = 11,

        HeroHouse_D2        = 12,

        HeroHouse_E1        = 13,
        HeroHouse_F1        = 14,

        /// <summary>
        /// BuildersYard through TradingPost (15 to 20) form the tree-bottom range tested by
        /// IsInTreeBottom.
        /// </summary>
        BuildersYard        = 15,
        CampFire            = 16,
        TreeEntrance        = 17,
        TraderSign          = 18,
        WishingWell         = 19,
        TradingPost         = 20,

        /// <summary>
        /// Count of special locations (21); it sizes m_aSpecialLocations and is the bound used by
        /// IsPositionSpecial.
        /// </summary>
        NumSpecialLocations,
    }

    /// <summary>
    /// All-ones marker: RemoveBuilding stores it as a building's Location, and
    /// EndMoveOrPlaceBuilding resets the saved move position to it.
    /// </summary>
    public const uint kPositionIDInvalid = 0xFFFFFFFF;
    public const uint kSlotInvalid = 0xFFFFFFFF;

    private const uint kFirstHeroHouseLocation      = (uint)SpecialLocation.HeroHouse_A0;
    private const uint kLastHeroHouseLocation       = (uint)SpecialLocation.HeroHouse_F1;
    /// <summary>
    /// Evaluates to 14 - 2 + 1 = 13 hero house locations.
    /// </summary>
    public const uint kNumHeroHouseLocations        = kLastHeroHouseLocation - kFirstHeroHouseLocation + (uint)1;

    private const uint kFirstLocationInTheCanopy    = (uint)SpecialLocation.BoyHouse        ;
    private const uint kLastLocationInTheCanopy     = (uint)SpecialLocation.HeroHouse_F1    ;

    private const uint kFirstLocationInTheTreeBottom = (uint)SpecialLocation.BuildersYard    ;
    private const uint kLastLocationInTheTreeBottom  = (uint)SpecialLocation.TradingPost     ;

    /// <summary>
    /// The low 5 bits hold the slot (mask 31) and the remaining bits hold the floor. Slots only
    /// reach 14, so 5 bits are enough. Example: floor 2, slot 7 encodes to (2 &lt;&lt; 5) | 7 = 71.
    /// </summary>
    private const int kFloorShift = 5;
    private const uint kSlotMask = ((uint)1 << kFloorShift) - 1;
    private const uint kFloorMask = ~kSlotMask;

    /// <summary>
    /// A floor is 5 slots wide and 3 high. The slot index is y * 5 + x, so slots run 0 to 14, and
    /// row 0 is the lowest row in GetPosition.
    /// </summary>
    public const int kNumSlotsPerFloorHorizontal = 5;
    public const int kNumSlotsPerFloorVertical = 3;
    public const int kNumSlotsPerFloor = kNumSlotsPerFloorVertical * kNumSlotsPerFloorHorizontal;

    /// <summary>
    /// Raised at the end of every EndMoveOrPlaceBuilding, with true when the placement or move was
    /// cancelled.
    /// </summary>
    public static System.Action<bool> OnBuildingPlaced;

    /// <summary>
    /// Regular buildings: trunk buildings plus special-location buildings other than the four
    /// singletons below, such as the player and hero houses.
    /// </summary>
    private List<Building> m_Buildings = new List<Building>();

    private WishingWell m_WishingWell           = null;
    private Campfire m_Camp                     = null;
    private BuildersYard m_BuildersYard         = null;
    private TradingPost m_TradingPost           = null;
    /// <summary>
    /// Scene anchors indexed by SpecialLocation and filled by ReferenceChildrenObjects. An entry
    /// stays null when GameObject.Find finds no object with that name.
    /// </summary>
    private GameObject[] m_aSpecialLocations    = new GameObject[(int)SpecialLocation.NumSpecialLocations];

    /// <summary>
    /// Buildings built by ReadSaveData; they are held here until Initialise calls their Initialise
    /// and clears the list.
    /// </summary>
    private List<Building> m_LoadedBuildings    = new List<Building>();

    /// <summary>
    /// Grid geometry set by ReferenceChildrenObjects and read by GetPosition. All four values are
    /// zero until that runs.
    /// </summary>
    private Vector3 m_FloorBasePosition;
    private Vector3 m_FloorOffset;
    private Vector3 m_SlotSize;
    private Vector3 m_FirstSlotOffset;

    /// <summary>
    /// Preferred bottom-row slots for each building width, indexed by width - 1. Width 1 tries x =
    /// 0, 4, 1, 3, 2, and width 5 tries only x = 0. Every entry lies in row 0, and the width must
    /// be 1 to 5 to index the table.
    /// </summary>
    private static uint[][] s_aaSlotsToTry = new uint[][]
    {
        new uint[]{ 0, 4, 1, 3, 2 }, 
        new uint[]{ 0, 3, 1, 2 }, 
        new uint[]{ 0, 2, 1 }, 
        new uint[]{ 0, 1 }, 
        new uint[]{ 0 } 
    };

    /// <summary>
    /// Occupancy of one trunk floor: a [y, x] grid of building IDs where 0 marks an empty cell,
    /// plus the bridges built on that floor.
    /// </summary>
    private class Floor
    {
        public uint[,] m_aOccupyingBuilding = new uint[kNumSlotsPerFloorVertical, kNumSlotsPerFloorHorizontal];
        public List<Bridge> m_Bridges = new List<Bridge>();

        /// <summary>
        /// Forwarded from BuildingGraph.Initialise and Finalise, so each bridge on the floor is set
        /// up or torn down together with the graph.
        /// </summary>
        public void Initialise()
        {
            for (int i = 0; i < m_Bridges.Count; i++)
            {
                m_Bridges[i].Initialise();
            }
        }

        public void Finalise()
        {
            for (int i = 0; i < m_Bridges.Count; i++)
            {
                m_Bridges[i].Finalise();
            }
        }

        /// <summary>
        /// Writes BuildingID into every cell of the footprint that starts at slot. GetSlotLimits
        /// clamps the footprint to the grid, so an oversized building fills only the cells that
        /// exist.
        /// </summary>
        public void Occupy(uint BuildingID, uint slot, uint dimX, uint dimY)
        {
            uint originX;
            uint originY;
            uint maxX;
            uint maxY;

            GetSlotLimits(slot, dimX, dimY, out originX, out originY, out maxX, out maxY);

            for (uint y = originY; y <= maxY; y++)
            {
                for (uint x = originX; x <= maxX; x++)
                {
                    m_aOccupyingBuilding[y, x] = BuildingID;
                }
            }
        }

        /// <summary>
        /// Clears the footprint to 0 without comparing against BuildingID, so whatever IDs lie in
        /// those cells are erased.
        /// </summary>
        public void Deoccupy(uint BuildingID, uint slot, uint dimX, uint dimY)
        {
            uint originX;
            uint originY;
            uint maxX;
            uint maxY;

            GetSlotLimits(slot, dimX, dimY, out originX, out originY, out maxX, out maxY);

            for (uint y = originY; y <= maxY; y++)
            {
                for (uint x = originX; x <= maxX; x++)
                {
                    m_aOccupyingBuilding[y, x] = 0;
                }
            }
        }

        /// <summary>
        /// Converts a packed slot to x and y first; for example, slot 7 gives x 2, y 1.
        /// </summary>
        public uint GetOccupyingBuildingID(uint slot)
        {
            uint x;
            uint y;
            GetSlotCoords(slot, out x, out y);

            return GetOccupyingBuildingID(x, y);
        }

        public uint GetOccupyingBuildingID(uint x, uint y)
        {
            // Callers pass x then y, but the array is row first, so it is read as [y, x].
            return m_aOccupyingBuilding[y, x];
        }

        /// <summary>
        /// Only row 0 is checked, so a floor whose bottom row is empty counts as empty whatever
        /// rows 1 and 2 hold.
        /// </summary>
        public bool IsFloorEmpty()
        {
            for (uint x = 0; x < kNumSlotsPerFloorHorizontal; x++)
            {
                if (GetOccupyingBuildingID(x, 0) != 0)  //0 is invalid, would signify that this slot has not been filled with a building.
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the columns left to right and, within each column, bottom to top, so the result is
        /// ordered by the leftmost column each building occupies.
        /// </summary>
        public List<uint> GetBuildingIDs()
        {
            List<uint> buildingIDs = new List<uint>();

            uint lastBuildingID = 0;

            for ( uint x = 0; x < kNumSlotsPerFloorHorizontal; x++ )
            {
                for ( uint y = 0; y < kNumSlotsPerFloorVertical; y++ )
                {
                    uint buildingID = GetOccupyingBuildingID( x, y );
                    // Only a repeat of the last added ID is skipped, and empty cells do not reset
                    // it. A building spanning two columns is therefore listed once, provided no
                    // other building is met between its cells.
                    if ( buildingID != lastBuildingID 
                      && buildingID != 0 )
                    {
                        buildingIDs.Add( buildingID );
                        lastBuildingID = buildingID;
                    }
                }
            }

			return buildingIDs;
        }

        public bool AreAllSlotsFree(uint slot, uint dimX, uint dimY)
        {
            uint originX;
            uint originY;
            uint maxX;
            uint maxY;

            GetSlotLimits(slot, dimX, dimY, out originX, out originY, out maxX, out maxY);

            // Rejects a footprint that runs past the right edge. Example: slot 3 with dimX 3
            // clamps maxX from 5 to 4, giving width 2, which is less than 3. Rows past the top are
            // clamped the same way but not rejected here, so only the rows that exist are tested.
            if ((1 + maxX - originX) < dimX)
                return false;

            for (uint y = originY; y <= maxY; y++)
            {
                for (uint x = originX; x <= maxX; x++)
                {
                    if (m_aOccupyingBuilding[y, x] != 0)  //0 is invalid, would signify that this slot has not been filled with a building.
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public uint GetSlotWhereBridgeNeeded()
        {
            // Returns slot 2 when the bottom row has buildings at x 1 and x 3 with x 2 empty,
            // which is the gap a bridge spans. Otherwise it returns uint.MaxValue, which
            // AddBuilding treats as no bridge needed.
            return m_aOccupyingBuilding[0, 1] != 0 && m_aOccupyingBuilding[0, 2] == 0 && m_aOccupyingBuilding[0, 3] != 0 ? (uint)2 : uint.MaxValue;
        }

        public void AddBridge(Bridge bridge)
        {
            m_Bridges.Add(bridge);
        }

        /// <summary>
        /// Matches on the low four bits of the positions only, so the floor bits play no part. The
        /// break stops the foreach from going on over a list that RemoveBridge has just changed.
        /// </summary>
        public void RemoveBridgeByPosition(uint posID)
        {
            foreach (Bridge bridge in m_Bridges)
            {
                if ((bridge.Location & 0xF) == (posID & 0xF))
                {
                    RemoveBridge(bridge);
                    break;
                }
            }
        }

        /// <summary>
        /// Destroys the bridge's Unity object first, then drops it from the floor's list.
        /// </summary>
        public void RemoveBridge(Bridge bridge)
        {
            bridge.DestroyUnityObject();
            m_Bridges.Remove(bridge);
        }

        /// <summary>
        /// Turns a slot and a size into an inclusive cell range clamped to the 5-by-3 grid. For
        /// example, slot 6 with a 2-by-2 size gives x 1 to 2 and y 1 to 2.
        /// </summary>
        public static void GetSlotLimits(uint slot, uint dimX, uint dimY, out uint originX, out uint originY, out uint maxX, out uint maxY)
        {
            GetSlotLimitsHorizontal(slot, dimX, out originX, out maxX);
            GetSlotLimitsVertical(slot, dimY, out originY, out maxY);
        }

        public static void GetSlotLimitsHorizontal(uint slot, uint dimX, out uint originX, out uint maxX)
        {
            originX = slot % kNumSlotsPerFloorHorizontal;
            // A size that overflows the row is clamped to the last column, x 4.
            maxX = originX + dimX - 1;

            if (maxX >= kNumSlotsPerFloorHorizontal)
            {
                maxX = kNumSlotsPerFloorHorizontal - 1;
            }
        }

        public static void GetSlotLimitsVertical(uint slot, uint dimY, out uint originY, out uint maxY)
        {
            // The row is slot / 5, which is 0 to 2 for slots 0 to 14; a size that overflows is
            // clamped to row 2.
            originY = slot / kNumSlotsPerFloorHorizontal;
            maxY = originY + dimY - 1;

            if (maxY >= kNumSlotsPerFloorVertical)
            {
                maxY = kNumSlotsPerFloorVertical - 1;
            }
        }

        public static void GetSlotCoords(uint slot, out uint x, out uint y )
        {
            x = slot % kNumSlotsPerFloorHorizontal;
            y = slot / kNumSlotsPerFloorHorizontal;
        }
    }

    /// <summary>
    /// Index 0 holds floor 1, because position floors are 1-based (see GetFloor).
    /// </summary>
    List<Floor> m_Floors = new List<Floor>();

    /// <summary>
    /// The tint that LightColor and SetDaylightColor blend toward from white, using the light
    /// alpha.
    /// </summary>
    private static Color s_daylightColor = new Color(0.5137255f, 0.64705884f, 0.6627451f);

	/// <summary>
	/// Registers a handler for each building command with the App command manager. OnDestroy
	/// removes the same eleven pairs, so any handler added here must also be removed there.
	/// </summary>
	void Awake()
    {
        m_WishingWell   = null;
        m_Camp          = null;
        m_BuildersYard  = null;
        m_TradingPost   = null;

        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdUpgradeBuilding.COMMAND_TYPE, UpgradeBuilding);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdHurryBuilding.COMMAND_TYPE, HurryBuilding);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdHurryTraining.COMMAND_TYPE, HurryTraining);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdMoveInCharacter.COMMAND_TYPE, MoveCharacterToBuilding);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdSelectBuilding.COMMAND_TYPE, SelectBuilding);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdTrainCharacter.COMMAND_TYPE, TrainCharacter);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdPurchaseBuilding.COMMAND_TYPE, BeginPlaceBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdMoveBuilding.COMMAND_TYPE, BeginMoveBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdMoveBuildingEnd.COMMAND_TYPE, EndMoveOrPlaceBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdCraftEquipment.COMMAND_TYPE, CraftEquipment);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdHurryCrafting.COMMAND_TYPE, HurryCrafting);
    }

	void OnDestroy()
    {
        // Skips unregistering when the App singleton is no longer available.
        if (MonoSingleton<App>.Instance == null)
        {
            return;
        }

        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdUpgradeBuilding.COMMAND_TYPE, UpgradeBuilding);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdHurryBuilding.COMMAND_TYPE, HurryBuilding);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdHurryTraining.COMMAND_TYPE, HurryTraining);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdMoveInCharacter.COMMAND_TYPE, MoveCharacterToBuilding);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdSelectBuilding.COMMAND_TYPE, SelectBuilding);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdTrainCharacter.COMMAND_TYPE, TrainCharacter);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdPurchaseBuilding.COMMAND_TYPE, BeginPlaceBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdMoveBuilding.COMMAND_TYPE, BeginMoveBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdMoveBuildingEnd.COMMAND_TYPE, EndMoveOrPlaceBuildingAction);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdCraftEquipment.COMMAND_TYPE, CraftEquipment);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdHurryCrafting.COMMAND_TYPE, HurryCrafting);
    }


    /// <summary>
    /// On a loaded game this must follow ReadSaveData, since the floors and m_LoadedBuildings it
    /// uses are filled there. On a first game, SetupInitialGame adds the floors and starting
    /// buildings instead.
    /// </summary>
    public void Initialise(bool bFirstGame)
    {
        // Runs before any building is initialised, so the anchors and grid geometry are already
        // set when the buildings are.
        ReferenceChildrenObjects();

        if (bFirstGame)
        {
            SetupInitialGame();
        }
        else
        {
            foreach (Building building in m_LoadedBuildings)
            {
                building.Initialise();
            }
        }
        // Cleared on both paths, so the loaded buildings are not initialised a second time by a
        // later call.
        m_LoadedBuildings.Clear();

        // Floors, and through them their bridges, are initialised last, after the buildings.
        foreach (Floor floor in m_Floors)
        {
            floor.Initialise();
        }
    }

    /// <summary>
    /// Finalises the regular buildings, the four singletons and the floors' bridges, then clears
    /// the lists and fields. The graph stays empty until floors and buildings are added again.
    /// </summary>
    public void Finalise()
    {
        foreach (Building building in m_Buildings)
        {
            building.Finalise();
        }
        m_Buildings.Clear();

        if (m_Camp != null)
        {
            m_Camp.Finalise();
            m_Camp = null;
        }

        if (m_WishingWell != null)
        {
            m_WishingWell.Finalise();
            m_WishingWell = null;
        }

        if (m_BuildersYard != null)
        {
            m_BuildersYard.Finalise();
            m_BuildersYard = null;
        }
        
        if (m_TradingPost != null)
        {
            m_TradingPost.Finalise();
            m_TradingPost = null;
        }

        foreach (Floor floor in m_Floors)
        {
            floor.Finalise();
        }
        m_Floors.Clear();
    }

    /// <summary>
    /// A move still in progress on quit is cancelled: reset is true and the stored original
    /// position is passed, so the building is added back where it was before the menu manager
    /// exits. A purchase preview alone does not trigger this, because only the dragged-building
    /// field is checked.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (m_currentDraggedBuilding != null)
        {
            //cancel the editing
            EndMoveOrPlaceBuilding(true, m_lastBuildingMovePosID);

            MenuManager.Instance.Exit();
        }
    }

    /// <summary>
    /// Does nothing in spectator mode. Expects the builders yard, wishing well and trading post to
    /// be set; the campfire gets no Update call here.
    /// </summary>
    public void OnUpdate()
    {
        if (SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }

        for (int i = 0; i < m_Buildings.Count; i++)
        {
            m_Buildings[i].Update();
        }

        m_BuildersYard.Update();
        m_WishingWell.Update();
        m_TradingPost.Update();
    }

    /// <summary>
    /// Adds one floor per trunk section. It then creates the level 0 builders yard, campfire,
    /// wishing well, trading post, town square and player house at their special locations,
    /// initialising each one.
    /// </summary>
    void SetupInitialGame()
    {
        for (int i = 0; i < MonoSingleton<TreeManager>.Instance.TreeStructure.NumTrunkSections; i++)
        {
            AddFloor();
        }

        BuildingDescription desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eBuilderYard, 0 );
        Building building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "BuildersYard", (uint)SpecialLocation.BuildersYard );
        building.Initialise();

        desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eCampfire, 0 );
        building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "CampFire", (uint)SpecialLocation.CampFire );
        building.Initialise();

        desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eWishingWell, 0 );
        building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "WishingWell", (uint)SpecialLocation.WishingWell );
        building.Initialise();

        desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eTradingPost, 0 );
        building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "TradingPost", (uint)SpecialLocation.TradingPost );
        building.Initialise();

        desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eTownSquare, 0 );
        building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "TownSquare", (uint)SpecialLocation.TownSquare );
        building.Initialise();

        desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.ePlayerHouse, 0 );
        building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "BoyHouse", (uint)SpecialLocation.BoyHouse );
        building.Initialise();
    }

    /// <summary>
    /// Looks up fixed anchors by scene object name. The player house anchor is named
    /// BoyHouseLocation and the campfire anchor Campfire, which differ from their enum names.
    /// </summary>
    void ReferenceChildrenObjects()
    {
        GameObject buildersYardLoc           = GameObject.Find( "BuildersYard"  );
        m_aSpecialLocations[(int)SpecialLocation.BuildersYard] = buildersYardLoc;

        GameObject campFireLoc           = GameObject.Find( "Campfire"  );
        m_aSpecialLocations[(int)SpecialLocation.CampFire] = campFireLoc;

        GameObject wellLoc = GameObject.Find("WishingWell");
        m_aSpecialLocations[(int)SpecialLocation.WishingWell] = wellLoc;

        GameObject tradingPostLoc = GameObject.Find("TradingPost");
        m_aSpecialLocations[(int)SpecialLocation.TradingPost] = tradingPostLoc;

        GameObject strangeLoc               = GameObject.Find( "BoyHouseLocation" );
        m_aSpecialLocations[(int)SpecialLocation.BoyHouse]                 = strangeLoc;

        GameObject TownSquareLoc               = GameObject.Find( "TownSquare" );
        m_aSpecialLocations[(int)SpecialLocation.TownSquare]                 = TownSquareLoc;

        // Hero house anchors are found by enum name; for example, location 9 looks for
        // HeroHouse_B1.
        for (uint locId = kFirstHeroHouseLocation; locId <= kLastHeroHouseLocation; locId++)
        {
            SpecialLocation loc = (SpecialLocation)locId;

            GameObject HeroHouseLoc = GameObject.Find( loc.ToString() );
            m_aSpecialLocations[locId] = HeroHouseLoc;
        }

        // A floor is one trunk section high and three slots tall, so slotSize is a third of the
        // section height. For example, a height of 3 gives slots of 1 unit.
        float trunkSectionHeight = TreeStructure.GetTrunkSectionHeight();
        float slotSize = trunkSectionHeight / kNumSlotsPerFloorVertical;
        
        // Each floor sits one section above the previous one, with a tiny negative z step per
        // floor.
        m_FloorOffset = new Vector3( 0, trunkSectionHeight, -0.000001f );
        
        m_FloorBasePosition = MonoSingleton<TreeManager>.Instance.TreeStructure.GetTrunkBasePosition();
        // Shifted down one section so that floor 1, the first valid floor, sits at the trunk base.
        m_FloorBasePosition.y -= trunkSectionHeight;
            
        m_SlotSize = new Vector3( slotSize, slotSize, 0 );
        // Moves the origin from the floor centre to slot 0, two slots left and one slot down. Slot
        // 7 (x 2, y 1) therefore lands at the floor centre.
        m_FirstSlotOffset = new Vector3( -2 * slotSize, -1 * slotSize, 0 );
    }

    public static bool IsHeroHouseLocation( SpecialLocation loc )
    {
        // True for IDs 2 to 14.
        return loc >= (SpecialLocation)kFirstHeroHouseLocation && loc <= (SpecialLocation)kLastHeroHouseLocation;
    }

    public static bool IsInCanopy( SpecialLocation loc )
    {
        // True for IDs 0 to 14, which covers the player house, the town square and every hero
        // house.
        return loc >= (SpecialLocation)kFirstLocationInTheCanopy && loc <= (SpecialLocation)kLastLocationInTheCanopy;
    }

    public static bool IsInTrunk( SpecialLocation loc )
    {
        // Trunk positions are identified by not being special. Invalid and any value of 21 or
        // above give true; for example, floor 1 slot 0 cast from 32 gives true.
        return !(loc > SpecialLocation.Invalid && loc < SpecialLocation.NumSpecialLocations);
    }

    public static bool IsInTreeBottom( SpecialLocation loc )
    {
        // True for IDs 15 to 20.
        return loc >= (SpecialLocation)kFirstLocationInTheTreeBottom && loc <= (SpecialLocation)kLastLocationInTheTreeBottom;
    }

    public static bool IsInTree( SpecialLocation loc )
    {
        // Canopy or trunk; the tree-bottom locations 15 to 20 give false.
        return IsInCanopy( loc ) || IsInTrunk( loc );
    }

    public  bool HasBuilding(string buildingName)
    {
        // Resolves the description by name through the game database; an unknown name yields
        // false.
        BuildingDescription building = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription(buildingName);
        return building != null && HasBuilding(building);
    }

    /// <summary>
    /// Only m_Buildings is searched, so the four singletons never match. Hero houses must also
    /// match on TiedHero, so owning one hero's house does not count for another hero.
    /// </summary>
    public bool HasBuilding( BuildingDescription desc )
    {
        List<Building> existingBuildings = m_Buildings.FindAll((Building x) => { return x.Desc.Type == desc.Type; } );
        if (desc.Type == Building.eBuildingType.eHeroHouse)
        { 
            return existingBuildings.Find(  (Building x) => {return x.Desc.TiedHero == desc.TiedHero;}) != null; 
        }
        else
        {
            return existingBuildings.Count > 0;
        }
    }

    public Vector3 GetPosition(uint PosID)
    {
        return GetPosition(PosID, 1, 1);
    }

    /// <summary>
    /// Special IDs return their anchor's position, or Vector3.zero when the anchor was not found;
    /// the dimensions are ignored for them.
    /// </summary>
    public Vector3 GetPosition(uint PosID, int dimensionX, int dimensionY)
    {
        if (IsPositionSpecial(PosID))
        {
            return m_aSpecialLocations[(int)PosID] != null ? m_aSpecialLocations[(int)PosID].transform.position : Vector3.zero;
        }

		Vector3 position = new Vector3( 0, 0, 0 );

		uint floor;
		uint slot;
		DecodePosition( PosID, out floor, out slot );
        // Floor origin, shifted one unit along -z.
        position = m_FloorBasePosition + m_FloorOffset * floor - Vector3.forward;

        uint x;
        uint y;
        Floor.GetSlotCoords( slot, out x, out y );

        // Example: slot 7 gives x 2, y 1, which cancels m_FirstSlotOffset and puts a 1-by-1
        // building at the floor origin. A 2-wide building then moves right by half a slot.
        position = position + m_FirstSlotOffset + new Vector3( x * m_SlotSize[ 0 ], y * m_SlotSize[ 1 ], 0 );

        //if our slot dimensions are larger than 1, that means we should center our position in the dimensions of this slot.
        position = position + new Vector3( 0.5f * (dimensionX-1) * m_SlotSize[ 0 ], 0.5f * (dimensionY-1) * m_SlotSize[ 1 ], 0 );

        return position;
    }

    /// <summary>
    /// Treats every eDwelling as a House; returns true as soon as one is unoccupied.
    /// </summary>
    public bool HasEmptyHouses()
    {
        for (int i = 0; i < m_Buildings.Count; ++i)
        {
            if (m_Buildings[i].Desc.Type == Building.eBuildingType.eDwelling && (m_Buildings[i] as House).IsOccupied == false)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Example: floor 3, slot 10 gives 96 | 10 = 106. Slots must stay below 32 or they spill into
    /// the floor bits.
    /// </summary>
    public static uint EncodePosition( uint floor, uint slot )
    {
        return (floor << kFloorShift) | slot;
    }

    public static void DecodePosition( uint PosID, out uint floor, out uint slot )
    {
        // Inverse of EncodePosition: 106 decodes to floor 3, slot 10. A special ID such as 5
        // decodes to floor 0, which IsFloorValid rejects.
        floor = ( PosID & kFloorMask ) >> kFloorShift;
        slot = PosID & kSlotMask;
    }

    private static bool IsPositionSpecial( uint PosID )
    {
        // IDs 0 to 20 are special; encoded trunk IDs start at 32.
        return PosID < (uint)SpecialLocation.NumSpecialLocations;
    }

    private bool IsPositionValid(uint floor, uint slot)
    {
        // Slots 15 and up lie beyond the 15 cells of a floor; the tree-bottom constant also equals
        // 15.
        if ( slot >= kFirstLocationInTheTreeBottom )
        {
            return false;
        }

        return IsFloorValid( floor );
    }

    public int GetNumFloors()
    {
        return m_Floors.Count;
    }

    public void AddFloor()
    {
        m_Floors.Add(new Floor());
    }

    /// <summary>
    /// Decodes the floor even when it is invalid, so floor is always set. The return value says
    /// whether it names an existing floor.
    /// </summary>
    public bool GetFloorNumber( uint PosID, out uint floor )
    {
        uint slot;

        DecodePosition( PosID, out floor, out slot );

        return IsFloorValid( floor );
    }

    public Vector3 SlotSize
    {
        get
        {
            return m_SlotSize;
        }
    }

    private bool IsFloorValid( uint floor )
    {
        // Floors are 1-based, so valid values run from 1 to the floor count.
        return floor > 0 && floor <= (uint)m_Floors.Count;
    }
        
    private Floor GetFloor( uint floor )
    {
        // Maps a 1-based floor number to a list index. 0 gives null, and callers must not pass a
        // value above GetNumFloors.
        return floor > 0 ? m_Floors[(int)floor - 1] : null;
    }

    /// <summary>
    /// Counts the floors whose bottom row is empty, using Floor.IsFloorEmpty.
    /// </summary>
    public int GetEmptyFloorCount()
    {
        int uiEmptyFloors = 0;
        for (uint level = 1; level <= m_Floors.Count; level++)
        {
            if (this.GetFloor(level).IsFloorEmpty())
            {
                uiEmptyFloors++;
            }
        }

        return uiEmptyFloors;
    }

    public int NumBuildings
    {
        get
        {
            return m_Buildings.Count;
        }
    }

    /// <summary>
    /// The trading post is checked first because it is kept outside m_Buildings. The builders yard,
    /// campfire and wishing well are not searched. Returns null when no building has the ID.
    /// </summary>
    public Building GetBuildingFromID( uint BuildingID )
    {
        if( TradingPost != null && TradingPost.ID == BuildingID )
        {
            return TradingPost;
        }

        foreach( var building in m_Buildings )
        {
            if( building.ID == BuildingID )
            {
                return building;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds the builders yard, wishing well or trading post for their types, because they live
    /// outside m_Buildings. That entry may be null if its field is unset, and the campfire type
    /// gets no such addition.
    /// </summary>
    public List<Building> GetBuildingsFromType( Building.eBuildingType btype )
    {
        List<Building> buildings = new List<Building>();
        
        foreach (Building building in m_Buildings)
        {
            if (building.Desc.Type == btype)
            {
                buildings.Add(building);
            }
        }
        //The builder's yard is not in this list, so add it.
        if (btype == Building.eBuildingType.eBuilderYard)
        {
            buildings.Add(BuildersYard);
        }
        if (btype == Building.eBuildingType.eWishingWell)
        {
            buildings.Add(WishingWell);
        }
        if( btype == Building.eBuildingType.eTradingPost )
        {
            buildings.Add( TradingPost );
        }
        return buildings;
    }

    /// <summary>
    /// Only m_Buildings is searched, so the four singletons are never returned by category.
    /// </summary>
    public List<Building> GetBuildingsFromCategory(BuildingCategory cat)
    {
        List<Building> buildings = new List<Building>();

        foreach (Building building in m_Buildings)
        {
            if (building.Desc.Category == cat)
            {
                buildings.Add(building);
            }
        }

        return buildings;
    }

    /// <summary>
    /// Counts m_Buildings only; unlike GetBuildingsFromType, the singletons are not added.
    /// </summary>
    public int GetNumBuildingsOfType(Building.eBuildingType btype)
    {
        int uiCount = 0;
        for (int ix = 0; ix < m_Buildings.Count; ix++)
        {
            if (m_Buildings[ix].Desc.Type == btype)
            {
                uiCount++;
            }
        }
        return uiCount;
    }

    /// <summary>
    /// Matches the description's NameStringLookup exactly.
    /// </summary>
    public List<Building> GetBuildingsFromName(string name)
    {
        List<Building> buildings = new List<Building>();

        foreach (Building building in m_Buildings)
        {
            if (building.Desc.NameStringLookup == name)
            {
                buildings.Add(building);
            }
        }

        return buildings;
    }

    /// <summary>
    /// Special positions are matched by a linear scan of stored Location values, so singletons kept
    /// in their own fields are not found this way. Trunk positions are resolved through the floor
    /// grid, where an empty cell yields ID 0 before the ID lookup.
    /// </summary>
    public Building GetBuildingFromPos( uint PosID )
    {
        if (IsPositionSpecial(PosID))
        {
            //got to  go through all the buildings, to match the position

            for (int i = 0; i < m_Buildings.Count; i++ )
            {
                if (m_Buildings[i].Location == PosID)
                {
                    return m_Buildings[i];
                }
            }
            return null;
        }
        uint floor;
        uint slot;
        DecodePosition(PosID, out floor, out slot);

        // Any cell of a multi-slot footprint maps to the same building, because Occupy wrote its
        // ID into each cell.
        return GetBuildingFromID(GetFloor(floor).GetOccupyingBuildingID(slot));
    }

    public List<Building> GetAllBuildings()
    {
        // Returns a copy, so callers may change the list without touching the graph.
        List<Building> lBuildings = new List<Building>( m_Buildings );
        return lBuildings;
    }

	/// <summary>
	/// Filters m_Buildings by runtime type, which includes subclasses of T.
	/// </summary>
	public List<T> GetAllBuildings<T>() where T : Building
	{
		List<T> typedBuildings = new List<T>(  );

		for( int i = 0; i < m_Buildings.Count; ++i )
		{
			if( m_Buildings[ i ] is T )
			{
				typedBuildings.Add( m_Buildings[ i ] as T );
			}
		}

		return typedBuildings;
	}

    /// <summary>
    /// Includes buildings under construction and buildings that have work in progress.
    /// </summary>
    public List<Building> GetAllBuildingsUpgradingOrUnderConstruction()
    {
        List<Building> UnderconstructionBuildings = new List<Building>();
        foreach (Building b in m_Buildings)
        {
            if (b.IsUnderConstruction() || b.IsHavingWorkDone())
            {
                UnderconstructionBuildings.Add(b);
            }
        }

        return UnderconstructionBuildings;
    }

    /// <summary>
    /// Picks the building with the smallest GetBuildingWorkRemainingTime. On a tie the one earlier
    /// in m_Buildings wins, since only a strictly smaller time replaces it. Returns null when there
    /// are none.
    /// </summary>
    public Building GetUnderConstructionBuildingNearestToCompletion()
    {
        List<Building> underConstructionBuildings = GetAllBuildingsUpgradingOrUnderConstruction();
        if ( underConstructionBuildings.Count == 0 )
        {
            return null;
        }

        Building b = underConstructionBuildings[0];
        for( int i = 1; i < underConstructionBuildings.Count; i++ )
        {
            if( underConstructionBuildings[i].GetBuildingWorkRemainingTime() < b.GetBuildingWorkRemainingTime() )
            {
                b = underConstructionBuildings[i];
            }
        }

        return b;
    }

    /// <summary>
    /// The four singleton locations set their field and return early, so those buildings never
    /// enter m_Buildings or the grid. Other buildings are stored with their position, and trunk
    /// buildings are also written into their floor's grid.
    /// </summary>
    public void AddBuilding(Building building, uint PosID)
    {
        if (PosID == (uint)SpecialLocation.BuildersYard)
        {
            m_BuildersYard = building as BuildersYard;
            m_BuildersYard.SetPositionID(PosID);
            return;
        }

        if (PosID == (uint)SpecialLocation.CampFire)
        {
            m_Camp = building as Campfire;
            m_Camp.SetPositionID(PosID);
            return;
        }

        if (PosID == (uint)SpecialLocation.WishingWell)
        {
            m_WishingWell = building as WishingWell;
            m_WishingWell.SetPositionID(PosID);
            return;
        }
        
        if( PosID == (uint)SpecialLocation.TradingPost )
        {
            m_TradingPost = building as TradingPost;
            m_TradingPost.SetPositionID( PosID );
            return;
        }

        // A monument first removes the bridge on its floor whose position matches its own.
        if (building.Desc.Type == Building.eBuildingType.eMonument)
        {
            //find the floor
            uint floor;
            uint slot;
            DecodePosition(PosID, out floor, out slot);

            //remove and destroy bridge on floor
            Floor f = GetFloor(floor);
            f.RemoveBridgeByPosition(PosID);
        }

        building.SetPositionID(PosID);

        m_Buildings.Add(building);

        // For trunk positions: fill the footprint, then add a bridge at slot 2 if the bottom row
        // now has buildings at x 1 and x 3 with x 2 empty and the floor has no bridge yet.
        if (!IsPositionSpecial(PosID))
        {
            uint floor;
            uint slot;
            DecodePosition(PosID, out floor, out slot);

            uint dimX = (uint)building.Desc.DimensionX;
            uint dimY = (uint)building.Desc.DimensionY;

            Floor f = GetFloor(floor);
            
            f.Occupy(building.ID, slot, dimX, dimY);

            uint slotWhereBridgeNeeded = f.GetSlotWhereBridgeNeeded();
            if (slotWhereBridgeNeeded != uint.MaxValue && f.m_Bridges.Count == 0)
            {
                Bridge bridgeToAdd = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBridge(EncodePosition(floor, slotWhereBridgeNeeded));
                f.AddBridge(bridgeToAdd);
            }
        }
        else
        {
            // Special-location hero houses are registered with the canopy locale; RemoveBuilding
            // unregisters them.
            if (building.Desc.Type == Building.eBuildingType.eHeroHouse)
            {
                MonoSingleton<TreeManager>.Instance.TreeStructure.GetCanopyLocale().AddHeroHouse(building as HeroHouse);
            }
        }
    }
		
    /// <summary>
    /// Frees the building's cells, or takes it out of the canopy locale, then removes it from
    /// m_Buildings and marks its Location invalid. BeginMoveBuildingAction relies on this to lift a
    /// building off the grid while it is dragged.
    /// </summary>
    public void RemoveBuilding(Building building)
    {
        uint PosID = building.Location;
        if (IsPositionSpecial(PosID))
        {
            MonoSingleton<TreeManager>.Instance.TreeStructure.GetCanopyLocale().RemoveHeroHouse(building as HeroHouse);
        }
        else
        {
            uint floor;
            uint slot;
            DecodePosition(PosID, out floor, out slot);

            uint dimX = (uint)building.Desc.DimensionX;
            uint dimY = (uint)building.Desc.DimensionY;
            Floor f = GetFloor( floor );
            f.Deoccupy( building.ID, slot, dimX, dimY );

            // Any bridge on the floor is removed, since freed cells can break the gap pattern the
            // bridge spans. AddBuilding creates a bridge again when the pattern returns.
            Bridge bridge = GetBridge( floor );
            if (bridge != null)
            {
                f.RemoveBridge( bridge );
            }
        }

        m_Buildings.Remove( building );
        building.SetPositionID( kPositionIDInvalid );
    }

    /// <summary>
    /// A special position is free when no building in m_Buildings already stores that Location.
    /// Trunk positions defer to the floor's cell test.
    /// </summary>
    public bool CanPlaceBuilding(uint PosID, uint dimX, uint dimY)
    {
        if (IsPositionSpecial(PosID))
        {
            for (int i = 0; i < m_Buildings.Count; i++)
            {
                if (m_Buildings[i].Location == PosID)
                {
                    return false;
                }
            }

            return true;
        }

        uint floor;
        uint slot;
        DecodePosition(PosID, out floor, out slot);

        Floor f = GetFloor(floor);

        return f.AreAllSlotsFree(slot, dimX, dimY);
    }

    /// <summary>
    /// Scans floors from 1 upward and, on each floor, the preferred bottom-row slots for the width.
    /// It returns the first encoded position that fits, or uint.MaxValue if none does. Example: a
    /// 2-wide building tries floor 1 slots 0, 3, 1 and 2 before moving to floor 2.
    /// </summary>
    public uint GetFreeBuildingPosition(int sizex, int sizey)
    {
        uint slotX = (uint)sizex;
        uint slotY = (uint)sizey;

        //for now, instead of  going through all possible positions in order. We just go through the slots that we stil want to be able to access.
        //This will lead to wider floors being fully utilised before we start trying to put new items in the higher floors if there is gaps on the bottom floors.
        uint slotMax = (uint)s_aaSlotsToTry[slotX-1].Length;

        for (uint floorNum = 1; floorNum <= m_Floors.Count; floorNum++)
        {
            for (int slotIndex = 0; slotIndex < slotMax; slotIndex++)
            {
                uint posID = EncodePosition(floorNum, s_aaSlotsToTry[slotX - 1][slotIndex]);

                if (CanPlaceBuilding(posID, slotX, slotY))
                {
                    return posID;
                }
            }
        }

        return uint.MaxValue;
    }

    /// <summary>
    /// Reused buffer: each GetAllBridges call clears and refills it, so a caller must finish with
    /// the list before the next call.
    /// </summary>
    private List<Bridge> m_allBridges = new List<Bridge>( 100 );
    private List<Bridge> GetAllBridges()
    {
        m_allBridges.Clear();

        for (int i = 0; i < m_Floors.Count; i++)
        {
            m_allBridges.AddRange( m_Floors[i].m_Bridges );
        }

        return m_allBridges;
    }

    /// <summary>
    /// Returns the floor's first bridge, or null when it has none.
    /// </summary>
    private Bridge GetBridge( uint floor )
    {
        Floor f = GetFloor( floor );

        return f.m_Bridges.Count > 0 ? f.m_Bridges[0] : null;
    }

    /// <summary>
    /// The singleton accessors return null before they are created or loaded and after Finalise.
    /// </summary>
    public Campfire Campfire
    {
        get
        {
            return m_Camp;
        }
    }

    public WishingWell WishingWell
    {
        get
        {
            return m_WishingWell;
        }
    }

    public BuildersYard BuildersYard
    {
        get
        {
            return m_BuildersYard;
        }
    }
    
    public TradingPost TradingPost
    {
        get
        {
            return m_TradingPost;
        }
    }

    /// <summary>
    /// The player house sits at the BoyHouse special location and is found by scanning m_Buildings.
    /// </summary>
    public PlayerHouse GetPlayerHouse()
    {
        return GetBuildingFromPos((uint)SpecialLocation.BoyHouse) as PlayerHouse;
    }

    /// <summary>
    /// The occupancy tests cast to House, so every building that matches the type or category is
    /// expected to be a House.
    /// </summary>
    public int GetOccupiedVillagerHousesCount()
    {
        return CountHouses( b => b.Desc.Type == Building.eBuildingType.eDwelling && ( b as House ).IsOccupied == true);
    }

    public int GetUnoccupiedVillagerHousesCount()
    {
        return CountHouses(b => b.Desc.Type == Building.eBuildingType.eDwelling && (b as House).IsOccupied == false);
    }

    public int GetOccupiedHousesCount()
    {
        return CountHouses( b => b.Desc.Category == BuildingCategory.Home && ( b as House ).IsOccupied == true );
    }

    public int GetUnoccupiedHousesCount()
    {
        return CountHouses( b => b.Desc.Category == BuildingCategory.Home && ( b as House ).IsOccupied == false );
    }

    /// <summary>
    /// Counts the m_Buildings entries for which condition holds.
    /// </summary>
    private int CountHouses( System.Predicate<Building> condition )
    {
        int count = 0;

        for ( int i = 0; i < m_Buildings.Count; i++ )
        {
            if ( condition( m_Buildings[i] ) )
            {
                count++;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Sums food capacity over finished storehouses. A storehouse that IsWaiting counts the
    /// capacity of the description one level lower, so a level 2 storehouse counts level 1's; at
    /// level 0 it adds nothing. Every other finished storehouse counts its own level.
    /// </summary>
    public int GetStorehousesFoodTotalCapacity()
    {
        int foodStorage = 0;
        foreach (Building building in m_Buildings)
        {
            Storehouse storehouse = building as Storehouse;

            if (storehouse != null)
            {
                if (!storehouse.IsUnderConstruction())
                {
                    if (storehouse.IsWaiting())
                    {
                        if (storehouse.Desc.UpgradeLevel > 0)
                        {
                            foodStorage += MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription(Building.eBuildingType.eStorehouse, storehouse.Desc.UpgradeLevel - 1).FoodUnitCapacity;
                        }
                    }
                    else
                    {
                        foodStorage += storehouse.Desc.FoodUnitCapacity;
                    }
                }
            }
        }
        return foodStorage;
    }

    /// <summary>
    /// Same rule as the food total, applied to silver.
    /// </summary>
    public int GetStorehouseSilverTotalCapacity()
    {
        int silverStorage = 0;
        foreach (Building building in m_Buildings)
        {
            Storehouse storehouse = building as Storehouse;
            if (storehouse != null)
            {
                if (!storehouse.IsUnderConstruction())
                {
                    if (storehouse.IsWaiting())
                    {
                        if (storehouse.Desc.UpgradeLevel > 0)
                        {
                            silverStorage += MonoSingleton<TreeManager>.Instance.BuildingFactory.
                                GetDescription(Building.eBuildingType.eStorehouse, storehouse.Desc.UpgradeLevel - 1).SilverUnitCapacity;
                        }
                    }
                    else
                    {
                        silverStorage += storehouse.Desc.SilverUnitCapacity;
                    }
                }
            }
        }
        return silverStorage;
    }

    /// <summary>
    /// Same rule as the food total, applied to wood.
    /// </summary>
    public int GetStorehousesWoodTotalCapacity()
    {
        int woodStorage = 0;
        foreach (Building building in m_Buildings)
        {
            Storehouse storehouse = building as Storehouse;
            if (storehouse != null)
            {
                if (!storehouse.IsUnderConstruction())
                {
                    if (storehouse.IsWaiting())
                    {
                        if (storehouse.Desc.UpgradeLevel > 0)
                        {
                            woodStorage += MonoSingleton<TreeManager>.Instance.BuildingFactory.
                                GetDescription(Building.eBuildingType.eStorehouse, storehouse.Desc.UpgradeLevel - 1).WoodUnitCapacity;
                        }
                    }
                    else
                    {
                        woodStorage += storehouse.Desc.WoodUnitCapacity;
                    }
                }
            }
        }
        return woodStorage;
    }

    /// <summary>
    /// Same rule, applied to StoneStore buildings with eStoneStore descriptions.
    /// </summary>
    public int GetStorehousesStoneTotalCapacity()
    {
        int stoneStorage = 0;
        foreach (Building building in m_Buildings)
        {
            StoneStore storehouse = building as StoneStore;
            if (storehouse != null)
            {
                if (!storehouse.IsUnderConstruction())
                {
                    if (storehouse.IsWaiting())
                    {
                        if (storehouse.Desc.UpgradeLevel > 0)
                        {
                            stoneStorage += MonoSingleton<TreeManager>.Instance.BuildingFactory.
                                GetDescription(Building.eBuildingType.eStoneStore, storehouse.Desc.UpgradeLevel - 1).StoneUnitCapacity;
                        }
                    }
                    else
                    {
                        stoneStorage += storehouse.Desc.StoneUnitCapacity;
                    }
                }
            }
        }
        return stoneStorage;
    }
    
    /// <summary>
    /// Matches exact runtime types only, so subclasses of type are skipped. The builders yard is
    /// handled first because it is not in m_Buildings; the other singletons are not reached.
    /// </summary>
    public void AttachNewFxIconToBuilding(System.Type type)
    {
        //type can be typeof(BuildersYard) or typeof(HeroHouse) etc.
        if (typeof(BuildersYard).Equals(type))
        {
            MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.AttachNewFx();
        }
        foreach (Building building in m_Buildings)
        {
            if (building.GetType().Equals(type))
            {
                building.AttachNewFx();
            }
        }
    }
    
    /// <summary>
    /// In the builders yard branch, each link of the TreeManager chain is checked for null before
    /// the call.
    /// </summary>
    public void RemoveNewFXFromAllBuildings(System.Type type)
    {
        //type can be typeof(BuildersYard) or typeof(HeroHouse) etc.
        if (typeof(BuildersYard).Equals(type) && MonoSingleton<TreeManager>.Instance != null && MonoSingleton<TreeManager>.Instance.BuildingGraph != null && MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard != null)
        {
            MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.RemoveNewFX();
        }
        foreach (Building building in m_Buildings)
        {
            if (building.GetType().Equals(type))
            {
                building.RemoveNewFX();
            }
        }
    }

    /// <summary>
    /// Clears the new-item effect from the builders yard and every building in m_Buildings. Unlike
    /// the typed overload, it makes no null checks.
    /// </summary>
    public void RemoveNewFXFromAllBuildings()
    {
        MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.RemoveNewFX();
        foreach (Building building in m_Buildings)
        {
            building.RemoveNewFX();
        }
    }

    /// <summary>
    /// Matches the player house or a hero house by TiedHero, returning the first match or null.
    /// </summary>
    public Building GetHeroHouse( string heroName )
    {
        foreach( Building building in m_Buildings )
        {
            if( building.Desc.Type == Building.eBuildingType.ePlayerHouse || building.Desc.Type == Building.eBuildingType.eHeroHouse )
            {
                if (building.Desc.TiedHero == heroName)
                {
                    return building;
                }
            }
        }

        return null;
    }
    
    void SelectBuilding(Command command)
    {
        CmdSelectBuilding cmdSelect = command as CmdSelectBuilding;
        SelectBuilding(cmdSelect.Building);
    }

    /// <summary>
    /// Taps are ignored while a Draggable preview exists, so selection does not happen during
    /// placement.
    /// </summary>
    public void SelectBuilding( Building building )
    {
        if (Draggable.Instance == null)
        {
            building.OnTap();
        }
    }

    public void UpgradeBuilding(Command command)
    {
        CmdUpgradeBuilding cmdUpgrade = command as CmdUpgradeBuilding;
        // The Instant flag is passed straight through to the upgrade.
        cmdUpgrade.Building.PerformUpgrade(cmdUpgrade.Instant);
    }

    public void HurryBuilding(Command command)
    {
        // Hurries the work through the player; with AutoCollect set, it then taps the building as
        // if it had been selected.
        Building building = (command as CmdHurryBuilding).Building;

        MonoSingleton<App>.Instance.LRPlayer.HurryBuildingWork(building);
        if((command as CmdHurryBuilding).AutoCollect)
        {
            SelectBuilding(building);
        } 
    }

    public void HurryTraining(Command command)
    {
        TrainingBuilding trainingBuilding = (command as CmdHurryTraining).Building as TrainingBuilding;

        // Passes false to HurryCurrentProduction, whereas HurryCrafting passes the command's
        // CollectImmediate flag.
        trainingBuilding.HurryCurrentProduction(false);
    }

    //player has selected a character for assignment to a building
    public void MoveCharacterToBuilding(Command command)
    {
        // A character that already has a house reappears there only if its avatar is in some other
        // building, which then drops it as a visitor. A character with no house moves into the
        // command's House.
        CmdMoveInCharacter cmdMoveInCharacter = command as CmdMoveInCharacter;

        if (cmdMoveInCharacter.Character.GetHouse() != null)
        {
            //character is already  assigned a house, hence we are changing houses
            Building oldBuilding = cmdMoveInCharacter.Character.Avatar.GetCurrentBuilding();
            if ( oldBuilding != cmdMoveInCharacter.Character.GetHouse() )
            {
                cmdMoveInCharacter.Character.AppearInAssignedBuilding();

                if (oldBuilding != null)
                {
                    oldBuilding.AdjustVisitors(cmdMoveInCharacter.Character, false);
                }
            }
        }
        else
        {
            //character is not assigned to any house yet.
            cmdMoveInCharacter.Character.MoveIntoHouse(cmdMoveInCharacter.House);
            MonoSingleton<SFXPlayer>.Instance.PlaySFX("VillagerHoused");
        }

        //zoom in after
        Vector3 focusPosition = new Vector3(0, 0, 0);
        // Heroes zoom to their house object. Other characters zoom to the trunk section for the
        // house's floor, which is floor - 1 because floors are 1-based.
        if (cmdMoveInCharacter.Character.IsHero())
        {
            focusPosition = cmdMoveInCharacter.Character.GetHouse().UnityObject.transform.position;
        }
        else
        {
            uint floor;
            GetFloorNumber(cmdMoveInCharacter.House.Location, out floor);
            focusPosition = MonoSingleton<TreeManager>.Instance.TreeStructure.GetTrunkSectionPosition((int)floor - 1);
        }
        Camera.main.GetComponent<TreeCamera>().ZoomIn(focusPosition);

    }

    /// <summary>
    /// Starts training, then runs a select command so that the building is selected through the
    /// normal command path.
    /// </summary>
    public void TrainCharacter( Command command )
    {
        CmdTrainCharacter cmdTrainCharacter = command as CmdTrainCharacter;
        TrainingBuilding training = cmdTrainCharacter.TrainingBuilding as TrainingBuilding;
        training.StartTraining(cmdTrainCharacter.Character);
        //zoom in automatically to the training building
        CmdSelectBuilding cmdSelectBuilding = new CmdSelectBuilding() { Building = cmdTrainCharacter.TrainingBuilding as TrainingBuilding };
        cmdSelectBuilding.Execute();
    }

    /// <summary>
    /// Set while a purchase is being placed; when it is non-null, EndMoveOrPlaceBuilding takes the
    /// purchase path.
    /// </summary>
    BuildingDescription m_pendingBuildingToPurchase = null;

    /// <summary>
    /// Null unless a move is in progress; purchases do not set it.
    /// </summary>
    public Building DraggingBuilding
    {
        get { return m_currentDraggedBuilding; }
    }

    /// <summary>
    /// Set while an existing building is being moved. Together with m_lastBuildingMovePosID, it
    /// lets the move be finished or cancelled.
    /// </summary>
    private Building m_currentDraggedBuilding = null;

    /// <summary>
    /// Starts placing a purchase. It stores the description and builds a preview: hero types get
    /// the hero preview and the trunk grid stays hidden. It then starts dragging with the
    /// building's size from the position the factory chose, and freezes the menus.
    /// </summary>
    public void BeginPlaceBuildingAction( Command command )
    {
        CmdPurchaseBuilding cmdPurchase = command as CmdPurchaseBuilding;
        m_pendingBuildingToPurchase = cmdPurchase.BuildingDesc;

        Draggable buildingToPlace = null;
        uint posToPlaceIn = 0;
        if( Building.IsHeroType(m_pendingBuildingToPurchase.Type) )
        {
            buildingToPlace = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateHeroBuildingPreview( m_pendingBuildingToPurchase, out posToPlaceIn );
        }
        else
        {
            buildingToPlace = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuildingPreview(m_pendingBuildingToPurchase, out posToPlaceIn );
            MonoSingleton<TreeManager>.Instance.TreeStructure.ShowTrunkBuildingPlacementGrid( true );
        }
        
        buildingToPlace.StartDragging(  new Vector2( m_pendingBuildingToPurchase.DimensionX, m_pendingBuildingToPurchase.DimensionY), posToPlaceIn );

        MenuManager.Instance.Freeze();
    }
    
    public void CraftEquipment( Command command )
    {
		CmdCraftEquipment cmdCraftEquipment = command as CmdCraftEquipment;

        // The item's silver cost is spent before the item is enqueued at the craft building.
        MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency( Currencies.Type.Silver, cmdCraftEquipment.Item.craftingCost, Currencies.ExpenditureContext.CraftingEquipment, 
            cmdCraftEquipment.Item.SwrveID, cmdCraftEquipment.Item.levelRequirement );

		( cmdCraftEquipment.Building as CraftBuilding ).EnqueueItemForCrafting( cmdCraftEquipment.Item, cmdCraftEquipment.AutoCollect );
    }

    public void HurryCrafting( Command command )
    {
		CmdHurryCrafting cmdHurryCrafting = command as CmdHurryCrafting;

		cmdHurryCrafting.Building.HurryCurrentProduction( cmdHurryCrafting.CollectImmediate );
    }

    /// <summary>
    /// Location of the moved building before RemoveBuilding cleared it. It is used to put the
    /// building back on cancel and to find the floor to rebuild.
    /// </summary>
    uint m_lastBuildingMovePosID;

    private void BeginMoveBuildingAction( Command command )
    {
        CmdMoveBuilding cmdMove = command as CmdMoveBuilding;

        m_currentDraggedBuilding = cmdMove.Building;

        // Store the location so we can put it back there when we're done.
        m_lastBuildingMovePosID = m_currentDraggedBuilding.Location;
        
        Draggable buildingToMove = null;

        if (m_currentDraggedBuilding.Desc.Type == Building.eBuildingType.eHeroHouse)
        {
            // Hero houses get the hero preview at their current position; other buildings get a
            // preview plus the trunk placement grid.
            buildingToMove = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateHeroBuildingPreviewAt(m_currentDraggedBuilding.Desc, m_lastBuildingMovePosID, false);
        }
        else
        {
            buildingToMove = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuildingPreviewAt(m_currentDraggedBuilding.Desc, m_lastBuildingMovePosID);
            MonoSingleton<TreeManager>.Instance.TreeStructure.ShowTrunkBuildingPlacementGrid( true );
        }

        m_currentDraggedBuilding.OnMoveBegin();

        // Taken off the grid after the preview is made, so its own cells are free while dragging.
        // This also sets Location to invalid, which is why the position was saved above.
        RemoveBuilding(m_currentDraggedBuilding);

        buildingToMove.StartDragging( new Vector2( m_currentDraggedBuilding.Desc.DimensionX, m_currentDraggedBuilding.Desc.DimensionY ), 
                                                   m_lastBuildingMovePosID );

        MenuManager.Instance.Freeze();
    }

    /// <summary>
    /// Ends either the place flow or the move flow. For a move, a reset sends the building back to
    /// its saved position instead of the preview's.
    /// </summary>
    public void EndMoveOrPlaceBuildingAction(Command command)
    {
        CmdMoveBuildingEnd cmdEnd = command as CmdMoveBuildingEnd;

        uint posID = cmdEnd.Draggable.PosID;

        // When we move a building, we send a 'CmdMoveBuildingEnd' when the building is dragged to the edge of the screen or 

        // the user presses Esc (or cancel) so we can return the  building to it's previous location
        if (m_currentDraggedBuilding != null)
        {
            // Building being moved: if ResetToInitialPosition, then set PosID to m_lastBuildingMovePosID
            posID = cmdEnd.ResetToInitialPosition ? m_lastBuildingMovePosID : posID;
        }
        Vector3 newPosition = cmdEnd.Draggable.transform.position;

        // Captured before EndMoveOrPlaceBuilding clears the pending field, so a placed hero house
        // can still trigger the zoom.
        BuildingDescription buildingPreviouslyPurchased = m_pendingBuildingToPurchase;
        EndMoveOrPlaceBuilding(cmdEnd.ResetToInitialPosition, posID);

        if (buildingPreviouslyPurchased != null && buildingPreviouslyPurchased.Type == Building.eBuildingType.eHeroHouse)
        {
            Camera.main.GetComponent<TreeCamera>().ZoomIn(newPosition);
        }

    }

    /// <summary>
    /// Hides the grid first. It then either buys the pending building at PosID (skipped on reset)
    /// or adds the moved building back at PosID and rebuilds the affected locales. Finally it sets
    /// the Draggable's state and raises OnBuildingPlaced.
    /// </summary>
    private void EndMoveOrPlaceBuilding(bool reset, uint PosID)
    {
        MonoSingleton<TreeManager>.Instance.TreeStructure.ShowTrunkBuildingPlacementGrid( false );

        if( m_pendingBuildingToPurchase != null )
        {
            //Building being placed for the first time
            if (!reset)
            {
                MonoSingleton<App>.Instance.LRPlayer.PurchaseBuilding(m_pendingBuildingToPurchase, PosID);
            }
            m_pendingBuildingToPurchase = null;
        }
        else if( m_currentDraggedBuilding != null )
        {
            // On the move path the building is added back even on reset; in that case the caller
            // passes the saved position.
            m_currentDraggedBuilding.OnMoveOrPlaceEnd( PosID );

            AddBuilding(m_currentDraggedBuilding, PosID);
            
            //rebuild
            if( IsInCanopy((SpecialLocation)PosID) )
            {
                // Encoded trunk IDs are 32 or more, so they never fall in the canopy range 0 to 14
                // and reach the branch below.
                MonoSingleton<TreeManager>.Instance.TreeStructure.RebuildCanopyLocale();
            }
            else
            {
                uint floorFrom;
                // GetFloorNumber always sets floorFrom, so it is defined for the comparison below
                // even when the old position was special.
                if ( GetFloorNumber( m_lastBuildingMovePosID , out floorFrom ) )
                {
                    MonoSingleton<TreeManager>.Instance.TreeStructure.RebuildLocaleForFloor(floorFrom);
                }

                uint floorTo;
                if ( GetFloorNumber( PosID, out floorTo ) )
                {
                    // When the building stays on the same floor, that floor is rebuilt only once.
                    if( floorTo != floorFrom )
                    {
                        MonoSingleton<TreeManager>.Instance.TreeStructure.RebuildLocaleForFloor(floorTo);
                    }
                }

            }
            // Clears the move state, so a later end is not read as a move.
            m_currentDraggedBuilding = null;
            m_lastBuildingMovePosID = BuildingGraph.kPositionIDInvalid;
        }

        Draggable.Instance.SetState( reset ? Draggable.ePlacementState.Canceled : Draggable.ePlacementState.Confirmed );

        if (BuildingGraph.OnBuildingPlaced != null)
        {
            BuildingGraph.OnBuildingPlaced(reset);
        }
    }

    /// <summary>
    /// Returns the world corners of the usable trunk grid: slot 10 (x 0, y 2) on the top floor and
    /// slot 4 (x 4, y 0) on floor 1, each pushed out by half a slot. With 3 floors, for example,
    /// the corners come from positions 106 and 36. Returns false and leaves the refs untouched when
    /// there are no floors.
    /// </summary>
    public bool GetTrunkBuildingPlacementGridLimits( ref Vector3 vTopLeft, ref Vector3 vBottomRight )
    {
        int numFloors = m_Floors.Count;

        if ( numFloors > 0 )
        {
            const uint numSlotHorizontalGridRight = 4;  //the right most grid that can be assigned to a building
            const uint numSlotVerticalGridBottom = 1;   //the bottom most grid that can be assigned to a building

            const uint numSlotHorizontalGridLeft = 0;   //the left most grid that can be assigned to a building
            const uint numSlotVerticalGridTop = 2;      //the top most grid that can be assigned to a building

            uint gridPosTopLeft = EncodePosition((uint)numFloors, numSlotHorizontalGridLeft + kNumSlotsPerFloorHorizontal * numSlotVerticalGridTop);
            // The bottom-right corner uses numSlotVerticalGridBottom, which is 1, as the floor
            // number and numSlotHorizontalGridRight, 4, as the slot.
            uint gridPosBottomRight = EncodePosition(numSlotVerticalGridBottom, numSlotHorizontalGridRight);
            
            // The y half is negated, so subtracting moves the corner up and left and adding moves
            // it down and right.
            Vector3 vHalfSlotSize = new Vector3(m_SlotSize.x * 0.5f, -m_SlotSize.y * 0.5f, 0f);
            vTopLeft = GetPosition(gridPosTopLeft) - vHalfSlotSize;
            vBottomRight = GetPosition(gridPosBottomRight) + vHalfSlotSize;

            return true;
        }

        return false;
    }

    public Color LightColor
    {
        // Alpha 0 gives white, and alpha 1 gives the full daylight tint.
        get { return Color.Lerp(Color.white, s_daylightColor, MonoSingleton<TreeManager>.Instance.LightController.LightColor.a); }
    }

    /// <summary>
    /// Applies one tint to every building, every trunk bridge and canopy bridge, the player house,
    /// and each singleton that is set.
    /// </summary>
    public void SetDaylightColor( Color color )
    {
        Color mult = Color.Lerp( Color.white, s_daylightColor, color.a );

        for ( int i = 0; i < m_Buildings.Count; i++ )
        {
            m_Buildings[i].SetDaylightColor( mult );
        }

        List<Bridge> bridges = GetAllBridges();
        for ( int i = 0; i < bridges.Count; i++ )
        {
            bridges[i].SetDaylightColor( mult );
        }

        // Clears the shared bridge buffer before the variable is pointed at the canopy list.
        bridges.Clear();

        if ( MonoSingleton<TreeManager>.Instance != null )
        {
            bridges = MonoSingleton<TreeManager>.Instance.TreeStructure.GetCanopyLocale().GetAllBridges();
            for ( int i = 0; i < bridges.Count; i++ )
            {
                bridges[i].SetDaylightColor( mult );
            }
        }

        PlayerHouse playerHouse = GetPlayerHouse();
        if ( playerHouse != null)
        {
            playerHouse.SetDaylightColor( mult );
        }

        if ( BuildersYard != null )     { BuildersYard.SetDaylightColor( mult ); }
        if ( Campfire != null )         { Campfire.SetDaylightColor( mult ); }
        if ( WishingWell != null )      { WishingWell.SetDaylightColor( mult ); }
        if ( TradingPost != null )      { TradingPost.SetDaylightColor( mult ); }
    }

	/// <summary>
	/// Lists the floor's operational buildings left to right for navigation. A single building is
	/// returned alone; two are sorted by x, with the floor's bridge between them when there is one.
	/// Three or more operational buildings, or none, give an empty list.
	/// </summary>
	public List<Building> GetNavigableObjectsLeftToRight( uint floor )
	{
		Floor f = GetFloor( floor );
		List<uint> BuildingIDs = f.GetBuildingIDs();

        List<Building> tempList = new List<Building>();
		for (int i = 0; i < BuildingIDs.Count; i++)
        {
            Building b = GetBuildingFromID(BuildingIDs[i]);
            // Non-operational buildings are dropped before the count is taken.
            if (b.IsOperational())
            {
                tempList.Add(b);
            }
		}
		List<Building> buildingPosList = new List<Building>();
        Building[] tempListToArray = new Building[tempList.Count];
        tempList.CopyTo(tempListToArray);

        if(tempListToArray.Length > 0 )
        {
            if (tempListToArray.Length == 1)
            {
                buildingPosList.Add(tempListToArray[0]);            
            } 
            else if ( tempListToArray.Length == 2 )
            {
                Building buildingLeft, buildingRight;
                Bridge bridge = GetBridge(floor);

                if ( tempListToArray[0].GetObjectPosition().x < tempListToArray[1].GetObjectPosition().x )
                {
                    buildingLeft = tempListToArray[0];
                    buildingRight = tempListToArray[1];
                }
                else
                {
                    buildingLeft = tempListToArray[1];
                    buildingRight = tempListToArray[0];
                }

                buildingPosList.Add(buildingLeft);   
                if (bridge != null)
                {
                    buildingPosList.Add(bridge);
                }
                buildingPosList.Add(buildingRight);
            }
        }

		return buildingPosList;
	}

    public string Key
    {
        get
        {
            // Save key for this object.
            return "BuildingGraph";
        }
    }

    /// <summary>
    /// Writes the floor count, then a total building count that includes the four singletons. The
    /// singletons take indices 0 upward first and m_Buildings follows. Example: all four singletons
    /// plus 3 buildings give 7, with m_Buildings[0] to [2] written at indices 4 to 6.
    /// </summary>
    public void WriteSaveData( string key, int index )
    {
        OBROFENSaveData.Dico.Push( key, index );

        OBROFENSaveData.Dico.SetValue( "NumFloors", m_Floors.Count );

        int numBuildings = m_Buildings.Count + (m_BuildersYard  != null ? 1 : 0) 
                                             + (m_Camp          != null ? 1 : 0) 
                                             + (m_WishingWell   != null ? 1 : 0) 
                                             + (m_TradingPost   != null ? 1 : 0);

        OBROFENSaveData.Dico.SetValue( "NumBuildings", numBuildings );

        int j = 0;
        if (m_BuildersYard != null) m_BuildersYard.WriteSaveData( m_BuildersYard.Key, j++ );
        if (m_Camp != null)         m_Camp.WriteSaveData( m_Camp.Key, j++ );
        if (m_WishingWell != null)  m_WishingWell.WriteSaveData( m_WishingWell.Key, j++ );
        if (m_TradingPost != null)  m_TradingPost.WriteSaveData( m_TradingPost.Key, j++ );

        for ( int i = j; i < numBuildings; i++ )
        {
            // i - j maps the save index back to an m_Buildings index.
            m_Buildings[i - j].WriteSaveData( m_Buildings[i - j].Key, i );
        }

        OBROFENSaveData.Dico.Pop();
    }

    /// <summary>
    /// Adds the saved number of floors. For each saved index it reads the type, description name,
    /// name and position under the Building key, creates the building, and lets it read its own
    /// data. The buildings then wait in m_LoadedBuildings for Initialise.
    /// </summary>
    public void ReadSaveData( string key, int index )
    {
        OBROFENSaveData.Dico.Push( key, index );

        // Missing values default to 0, so data without these keys gives no floors and no
        // buildings.
        int numFloors = OBROFENSaveData.Dico.GetValue<int>( "NumFloors", 0 );
        for (int i = 0; i < numFloors; i++)
        {
            AddFloor();
        }

        int numBuildings = OBROFENSaveData.Dico.GetValue<int>( "NumBuildings", 0 ); ;
        for( int i = 0; i < numBuildings; i++ )
        {
            Building building = null;

            OBROFENSaveData.Dico.Push( "Building", i );

            Building.eBuildingType type = (Building.eBuildingType)OBROFENSaveData.Dico.GetValue<int>( "Type", 0 );
            string descriptionName = OBROFENSaveData.Dico.GetValue<string>( "DescriptionName", string.Empty );
            string name = OBROFENSaveData.Dico.GetValue<string>( "Name", string.Empty );
            uint posID = OBROFENSaveData.Dico.GetValue<uint>( "PosID", 0 );

            BuildingDescription desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( type, 0, descriptionName );

            building = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, name, posID );

            // The Building scope is popped before the building reads its own data with its Key and
            // the same index.
            OBROFENSaveData.Dico.Pop();

            building.ReadSaveData( building.Key, i );

            m_LoadedBuildings.Add( building );
        }

        // A save without a wishing well or a trading post gets a level 0 one at its special
        // location. The trading post is inserted at the front of the list rather than appended.
        if( m_LoadedBuildings.Find( b => b.Desc.Type == Building.eBuildingType.eWishingWell ) == null )
        {
            BuildingDescription desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eWishingWell, 0 );
            Building wishingWell = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding(desc, "WishingWell", (uint)SpecialLocation.WishingWell);
            m_LoadedBuildings.Add(wishingWell);
        }

        if ( m_LoadedBuildings.Find( b => b.Desc.Type == Building.eBuildingType.eTradingPost ) == null )
        {
            BuildingDescription desc = MonoSingleton<TreeManager>.Instance.BuildingFactory.GetDescription( Building.eBuildingType.eTradingPost, 0 );
            Building tradingPost = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuilding( desc, "TradingPost", (uint)SpecialLocation.TradingPost );
            m_LoadedBuildings.Insert(0,tradingPost);
        }

        OBROFENSaveData.Dico.Pop();
    }
}
