/*
 * Builds and maintains the walkable graph of a canopy: a player house, a village square and hero
 * houses placed on up to seven branches, each with a root house in slot 0, up to two leaf houses
 * and optional bridges. Static tables are filled once in the static constructor and indexed by a
 * special location's integer value. They give each location's branch, its element and the path
 * points used on each side of a connection. Rebuild clears everything, registers the houses and
 * square as nodes, places each hero house in its branch slot and spawns its bridge, then links the
 * square to roots and roots to leaves through ConnectNodes. SetUnityObject must supply the canopy
 * before hero houses are added, because bridge markers are looked up under it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CanopyLocale : PathLocale
{
	/// <summary>
	/// Size of every per-location lookup table; a location whose integer value is 21 or more falls
	/// outside them, and the getters return their Invalid or None fallback.
	/// </summary>
	private const int kNumSpecialLocations = 21;
	private const int kNumBranches = 7;
	private const int kMaxLeafNodes = 2;
	/// <summary>
	/// Slot 0 of a branch is its root house and slots 1 and 2 are leaves, so every branch array
	/// holds 3 entries.
	/// </summary>
	private const int kMaxElementsPerBranch = kMaxLeafNodes + 1;
	private const int kMaxBranchDepth = 2;
	
	/// <summary>
	/// Values 0 to 6 index m_aBranches, s_aLocations and s_aNumLeafNodes; Invalid is -1 and is not
	/// a usable index.
	/// </summary>
	enum BranchCode
	{
		Invalid = -1,
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		NumBranchCodes
	}
	
	/// <summary>
	/// Leaf counts in BranchCode order, so branch D (index 3) has 2 and branches A and G have none.
	/// </summary>
	private static int[] s_aNumLeafNodes = {0,1,1,2,1,1,0};
	
	/// <summary>
	/// Hero houses at these spots get no bridge, so ConnectSqaureAndHouses links them straight
	/// to the square.
	/// </summary>
	private static BuildingGraph.SpecialLocation[] s_noBridges = { BuildingGraph.SpecialLocation.HeroHouse_C0, BuildingGraph.SpecialLocation.HeroHouse_E0 };

	/// <summary>
	/// Row i lists branch i's locations by element, and only element 0 is filled. These element 0
	/// entries must agree with the element 0 entries the static constructor writes into
	/// s_aBranchElements.
	/// </summary>
	private static BuildingGraph.SpecialLocation[,] s_aLocations = new BuildingGraph.SpecialLocation[,] {
		{BuildingGraph.SpecialLocation.HeroHouse_B0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_C0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_D0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_E0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_F0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_A0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid},
		{BuildingGraph.SpecialLocation.HeroHouse_G0, BuildingGraph.SpecialLocation.Invalid	, BuildingGraph.SpecialLocation.Invalid}
	};

	// Utility funcion
	private static int GetNumLeafNodes(BranchCode bcode)
	{
		// Has no bounds check, so BranchCode.Invalid gives index -1 and throws.
		return s_aNumLeafNodes[(int)bcode];
	}
	
	// Utility funcion
	private static BuildingGraph.SpecialLocation GetLocation(BranchCode bcode, int element)
	{
		int branchindex = (int)bcode;
		return GetLocation(branchindex, element);

	}

	private static BuildingGraph.SpecialLocation GetLocation(int branchindex, int element)
	{
		BuildingGraph.SpecialLocation retval = BuildingGraph.SpecialLocation.Invalid;
		// An out-of-range branch or element returns Invalid instead of throwing; for example (1,
		// 0) gives HeroHouse_C0 and (1, 3) gives Invalid.
		if((branchindex >= 0) && (branchindex < kNumBranches) && (element >= 0) && (element < kMaxElementsPerBranch))
		{
			retval = s_aLocations[branchindex,element];
		}
		
		return retval;
	}
	
	private struct BranchAndElement
	{
		public BranchCode BCode;
		public int Element;
		
		public BranchAndElement(BranchCode bcode, int element)
		{
			BCode = bcode;
			Element = element;
		}
	}
	
	/// <summary>
	/// Reverse lookup from a location's integer value to its branch and element; every entry reads
	/// Invalid and -1 until the static constructor fills in the known locations.
	/// </summary>
	private static BranchAndElement[] s_aBranchElements = new BranchAndElement[kNumSpecialLocations];

	private static BranchAndElement GetBranchAndElement(BuildingGraph.SpecialLocation loc)
	{
		// A negative location value wraps to a large uint in this cast, so it fails the bound
		// check and yields Invalid and -1.
		return GetBranchAndElement((uint)loc);
	}

	private static BranchAndElement GetBranchAndElement(uint PosID)
	{
		if(PosID < kNumSpecialLocations)
		{
			return s_aBranchElements[PosID];
		}
		else
		{
			return new BranchAndElement(BranchCode.Invalid, -1);
		}
	}

	/// <summary>
	/// From holds the path point used on the square and To the point used on the house, as
	/// ConnectSqaureAndHouses passes them. For example, HeroHouse_C0 leaves the square at Right and
	/// enters the house at Left.
	/// </summary>
	private static PathLocation[] s_aConnectionsFromVillageSquare = new PathLocation[kNumSpecialLocations];
	private static PathLocation[] s_aConnectionsToVillageSquare = new PathLocation[kNumSpecialLocations];
	private static PathLocation GetConnectionFromSquare(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionFromSquare((uint)loc);
	}

	private static PathLocation GetConnectionFromSquare(uint PosID)
	{
		if(PosID < kNumSpecialLocations)
		{
			return s_aConnectionsFromVillageSquare[PosID];
		}
		else
		{
			return PathLocation.None;
		}
	}

	private static PathLocation GetConnectionToSquare(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionToSquare((uint)loc);
	}

	private static PathLocation GetConnectionToSquare(uint PosID)
	{
		if(PosID < kNumSpecialLocations)
		{
			return s_aConnectionsToVillageSquare[PosID];
		}
		else
		{
			return PathLocation.None;
		}
	}

	/// <summary>
	/// Path points for root-to-leaf links: From is used on the root house and To on the leaf.
	/// </summary>
	private static PathLocation[] s_aConnectionsFromBranchOrigin = new PathLocation[kNumSpecialLocations];
	private static PathLocation[] s_aConnectionsToBranchOrigin = new PathLocation[kNumSpecialLocations];
	private static PathLocation GetConnectionFromBranch(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionFromBranch((uint)loc);
	}

	private static PathLocation GetConnectionFromBranch(uint PosID)
	{
		if(PosID < kNumSpecialLocations)
		{	
			return s_aConnectionsFromBranchOrigin[PosID];
		}
		else
		{
			return PathLocation.None;
		}
	}

	private static PathLocation GetConnectionToBranch(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionToBranch((uint)loc);
	}

	private static PathLocation GetConnectionToBranch(uint PosID)
	{
		if(PosID < kNumSpecialLocations)
		{
			return s_aConnectionsToBranchOrigin[PosID];
		}
		else
		{
			return PathLocation.None;
		}
	}

	/// <summary>
	/// Inwards is the bridge's point on the square or root side, and Outwards its point on the side
	/// of the house it serves. For example, the bridge for HeroHouse_B0 is entered at Left and left
	/// at Right.
	/// </summary>
	private static PathLocation[] s_aConnectionsBridgeInwards = new PathLocation[kNumSpecialLocations];
	private static PathLocation[] s_aConnectionsBridgeOutwards = new PathLocation[kNumSpecialLocations];

	private static PathLocation GetConnectionBridgeInwards(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionBridgeInwards((uint)loc);
	}

	private static PathLocation GetConnectionBridgeInwards(uint PosID)
	{
		// Unlike the other getters, position id 0 also returns None.
		if((PosID > 0) && (PosID < kNumSpecialLocations))
		{
			return s_aConnectionsBridgeInwards[PosID];
		}

		return PathLocation.None;
	}
	
	private static PathLocation GetConnectionBridgeOutwards(BuildingGraph.SpecialLocation loc)
	{
		return GetConnectionBridgeOutwards((uint)loc);
	}

	private static PathLocation GetConnectionBridgeOutwards(uint PosID)
	{
		if((PosID > 0) && (PosID < kNumSpecialLocations))
		{
			return s_aConnectionsBridgeOutwards[PosID];
		}

		return PathLocation.None;
	}

	/// <summary>
	/// Runs once before the class is first used, so every table is filled before any instance calls
	/// Rebuild.
	/// </summary>
	static CanopyLocale()
	{
		// Resets the branch map and the four square and branch connection tables, so any location
		// not listed below reads as Invalid or None.
		for(int i = 0; i < kNumSpecialLocations; ++i)
		{
			s_aBranchElements[i] = new BranchAndElement(BranchCode.Invalid, -1);
			s_aConnectionsFromVillageSquare[i] = PathLocation.None;
			s_aConnectionsToVillageSquare[i] = PathLocation.None;
			s_aConnectionsFromBranchOrigin[i] = PathLocation.None;
			s_aConnectionsToBranchOrigin[i] = PathLocation.None;
		}
	
		//A
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_B0] = new BranchAndElement(BranchCode.A, 	0);
		//B
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_C0] = new BranchAndElement(BranchCode.B, 	0);
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_C1] = new BranchAndElement(BranchCode.B, 	1);
		//C
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_D0] = new BranchAndElement(BranchCode.C, 	0);
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_D1] = new BranchAndElement(BranchCode.C, 	1);
		//D
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_E0] = new BranchAndElement(BranchCode.D, 	0);
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_E1] = new BranchAndElement(BranchCode.D, 	1);
		// Branch D is the only branch with a third element, slot 2.
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_D2] = new BranchAndElement(BranchCode.D, 	2);
		//E
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_F0] = new BranchAndElement(BranchCode.E, 	0);
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_F1] = new BranchAndElement(BranchCode.E, 	1);
		//F
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_A0] = new BranchAndElement(BranchCode.F, 	0);
		// Index 14 is written as a literal here and in the connection tables below, and is mapped
		// to branch F, element 1.
		s_aBranchElements[14] = new BranchAndElement(BranchCode.F, 	1);
		//G
		s_aBranchElements[(int)BuildingGraph.SpecialLocation.HeroHouse_G0] = new BranchAndElement(BranchCode.G, 	0);


		// BoyHouse belongs to no branch; its two entries are used only for the link between the
		// player house and the square.
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.BoyHouse] 	= PathLocation.RoofTopCentre;
		//A
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_B0] 	= PathLocation.RoofTopRight;
		//B
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_C0] 	= PathLocation.Right;
		//C
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_D0] 	= PathLocation.RoofBottomRight;
		//D
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_E0] 	= PathLocation.RoofBottomCentre;
		//E
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_F0] 	= PathLocation.RoofBottomLeft;
		//F
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_A0] 	= PathLocation.Left;
		//G
		s_aConnectionsFromVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_G0] 	= PathLocation.RoofTopLeft;


		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.BoyHouse] 	= PathLocation.BalconyBottomRight;
		//A
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_B0] 	= PathLocation.Left;
		//B
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_C0] 	= PathLocation.Left;
		//C
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_D0] 	= PathLocation.Left;
		//D
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_E0] 	= PathLocation.CentreHub;
		//E
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_F0] 	= PathLocation.Right;
		//F
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_A0] 	= PathLocation.Right;
		//G
		s_aConnectionsToVillageSquare[(int)BuildingGraph.SpecialLocation.HeroHouse_G0] 	= PathLocation.Right;
		
		
		//B
		s_aConnectionsFromBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_C1] = PathLocation.CentreHub;
		//C
		s_aConnectionsFromBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_D1] = PathLocation.CentreHub;
		//D
		s_aConnectionsFromBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_E1] = PathLocation.CentreHub;
		s_aConnectionsFromBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_D2] = PathLocation.CentreHub;
		//E
		s_aConnectionsFromBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_F1] = PathLocation.CentreHub;
		//F
		s_aConnectionsFromBranchOrigin[14] = PathLocation.CentreHub;

		//B
		s_aConnectionsToBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_C1] = PathLocation.CentreHub;
		//C
		s_aConnectionsToBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_D1] = PathLocation.CentreHub;
		//D
		s_aConnectionsToBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_E1] = PathLocation.CentreHub;
		s_aConnectionsToBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_D2] = PathLocation.CentreHub;
		//E
		s_aConnectionsToBranchOrigin[(int)BuildingGraph.SpecialLocation.HeroHouse_F1] = PathLocation.CentreHub;
		//F
		s_aConnectionsToBranchOrigin[14] = PathLocation.CentreHub;

		//A
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_B0] = PathLocation.Left;
		//B
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_C0] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_C1] = PathLocation.CentreHub;
		//C
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D0] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D1] = PathLocation.CentreHub;
		//D
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_E0] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_E1] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D2] = PathLocation.CentreHub;
		//E
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_F0] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_F1] = PathLocation.CentreHub;
		//F
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_A0] = PathLocation.CentreHub;
		s_aConnectionsBridgeInwards[14] = PathLocation.CentreHub;
		//G
		s_aConnectionsBridgeInwards[(int)BuildingGraph.SpecialLocation.HeroHouse_G0] = PathLocation.CentreHub;

		//A
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_B0] = PathLocation.Right;
		//B
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_C0] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_C1] = PathLocation.CentreHub;
		//C
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D0] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D1] = PathLocation.CentreHub;
		//D
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_E0] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_E1] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_D2] = PathLocation.CentreHub;
		//E
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_F0] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_F1] = PathLocation.CentreHub;
		//F
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_A0] = PathLocation.CentreHub;
		s_aConnectionsBridgeOutwards[14] = PathLocation.CentreHub;
		//G
		s_aConnectionsBridgeOutwards[(int)BuildingGraph.SpecialLocation.HeroHouse_G0] = PathLocation.CentreHub;
	}
	
	/// <summary>
	/// Canopy root; GetBridgeMarker searches its children, so it must be set before AddHeroHouse
	/// runs.
	/// </summary>
	private GameObject m_Canopy = null;
	private PlayerHouse m_PlayerHouse = null;
	/// <summary>
	/// Buffer reused by GetAllBridges on every call.
	/// </summary>
	private List<Bridge> m_allBridges = new List<Bridge>(100);
	private TownSquare m_VillageSquare = null;
	private List<HeroHouse> m_HeroHouses = new List<HeroHouse>();

	/// <summary>
	/// Holds one branch's buildings by slot and owns its bridges. ElementBridges maps a slot to its
	/// bridge, while Bridges keeps every bridge for moving and destroying.
	/// </summary>
	private class Branch 
	{
		public BranchCode Code;
		public Building[] Buildings;
		public List<Bridge> Bridges = new List<Bridge>();
		public Bridge[] ElementBridges = new Bridge[kMaxElementsPerBranch];
		
		public Branch(BranchCode bcode)
		{
			Code = bcode;
			Buildings = new Building[kMaxElementsPerBranch];
		}
		
		/// <summary>
		/// Destroys each bridge's Unity object, so no bridge may be used after a Clear; buildings
		/// are only unlinked, not destroyed.
		/// </summary>
		public void Clear()
		{
			for(int i = 0; i < Buildings.Length; ++i)
			{
				Buildings[i] = null;
				ElementBridges[i] = null;
			}
			for(int i = 0; i < Bridges.Count; ++i)
			{
				Bridges[i].DestroyUnityObject();
				Bridges[i] = null;
			}
			Bridges.Clear();
		}
		
		public void AddBuilding(Building b, int element)
		{
			Buildings[element] = b;
		}
		
		/// <summary>
		/// Ignores b and simply empties the slot; any bridge for that slot stays in the branch.
		/// </summary>
		public void RemoveBuilding(Building b, int element)
		{
			Buildings[element] = null;
		}
		
		/// <summary>
		/// A second bridge for the same slot replaces the first in ElementBridges, while Bridges
		/// keeps both.
		/// </summary>
		public void AddBridge(Bridge br, int element)
		{
			Bridges.Add(br);
			ElementBridges[element] = br;
		}
		
		/// <summary>
		/// Compares by reference, so passing null returns true whenever any slot is empty.
		/// </summary>
		public bool HasBuilding(Building b)
		{
			for(int i = 0; i < Buildings.Length; ++i)
			{
				if(b == Buildings[i])
				{
					return true;
				}
			}
			return false;
		}
		
		public bool HasBridge(Bridge br)
		{
			return Bridges.Contains(br);
		}
		
		/// <summary>
		/// Checks leaf elements 1 and 2 in order. Once one is Invalid the flag stays set, and later
		/// elements are skipped even if they are defined. With s_aLocations as filled, element 1 is
		/// already Invalid for every branch, so the list comes back empty.
		/// </summary>
		public List<uint> GetDefinedLeafPositionIds()
		{
			List<uint> retval = new List<uint>();
			bool invalid = false;
			for(int i = 0; i < kMaxLeafNodes; ++i)
			{	
				// The element is i + 1, so the root in slot 0 is never treated as a leaf.
				int element = i + 1;
				BuildingGraph.SpecialLocation loc = GetLocation(Code, element);
				if(loc == BuildingGraph.SpecialLocation.Invalid)
				{
					invalid = true;
				}

				if(!invalid)
				{
					retval.Add((uint)loc);
				}
			}
			return retval;
		}
		
		/// <summary>
		/// Makes the same walk as GetDefinedLeafPositionIds, after clearing both lists, and sorts
		/// each defined leaf by whether its slot holds a building.
		/// </summary>
		public void GetDefinedLeafPositionIdsOccupiedAndVacant(List<uint> occupied, List<uint> vacant)
		{
			occupied.Clear();
			vacant.Clear();
			bool invalid = false;
			for(int i = 0; i < kMaxLeafNodes; ++i)
			{	
				int element = i + 1;
				BuildingGraph.SpecialLocation loc = GetLocation(Code, element);
				if(loc == BuildingGraph.SpecialLocation.Invalid)
				{
					invalid = true;
				}

				if(!invalid)
				{
					if(Buildings[element] != null)
					{
						occupied.Add((uint)loc);
					}
					else
					{
						vacant.Add((uint)loc);
					}
				}
			}
		}
		
		/// <summary>
		/// Shifts every non-null building and bridge by the same offset, so the branch keeps its
		/// layout.
		/// </summary>
		public void MoveBranch(Vector3 vOffset)
		{
			for(int i = 0; i < Buildings.Length; ++i)
			{
				if(Buildings[i] != null)
				{
					Buildings[i].SetObjectPosition(Buildings[i].GetObjectPosition() + vOffset);
				}
			}
			
			for(int i = 0; i < Bridges.Count; ++i)
			{
				if(Bridges[i] != null)
				{
					Bridges[i].SetObjectPosition(Bridges[i].GetObjectPosition() + vOffset);
				}
			}
		}
	}

	/// <summary>
	/// One Branch per BranchCode, created in the constructor, so no entry is ever null.
	/// </summary>
	private Branch[] m_aBranches = new Branch[kNumBranches];
	
	public CanopyLocale() : base()
	{
		for(int i = 0; i < kNumBranches; ++i)
		{
			// Entry i gets BranchCode i, so a branch's index and its code match.
			m_aBranches[i] = new Branch((BranchCode)i);
		}
	}

	public void SetUnityObject(GameObject canopy)
	{
		m_Canopy = canopy;
	}
	
	/// <summary>
	/// The order matters. Clear comes first so old bridges are destroyed, and every hero house must
	/// be placed before linking, because both connect passes read branch slots and bridges.
	/// </summary>
	public void Rebuild(PlayerHouse house, TownSquare townSquare)
	{
		Clear();
		
		BuildingGraph buildingGraph = TreeManager.Instance.BuildingGraph;
		
		m_PlayerHouse = house;
		m_VillageSquare = townSquare;
		// Registered as nodes before any connection refers to them.
		AddNode(m_PlayerHouse);
		AddNode(m_VillageSquare);
		
		// Only buildings that cast to HeroHouse are placed; any other building of this type is
		// skipped.
		List<Building> heroHouses = buildingGraph.GetBuildingsFromType(Building.eBuildingType.eHeroHouse);
		foreach(Building b in heroHouses)
		{
			HeroHouse h = b as HeroHouse;
			if(h != null)
			{
				AddHeroHouse(h);
			}
		}
		
		ConnectSqaureAndHouses();
		ConnectBranchesAndLeaves();
	}
	
	public override void Clear()
	{
		base.Clear();

		m_PlayerHouse = null;
		m_VillageSquare = null;
		
		m_HeroHouses.Clear();
		
		for(int i = 0; i < kNumBranches; ++i)
		{
			m_aBranches[i].Clear();
		}
	}
	
	/// <summary>
	/// Characters other than the main one never get the player house, while the main character can
	/// get any node.
	/// </summary>
	public override Building GetRandomNode(Character c)
	{
		Building retval = null;

		if(App.Instance.LRPlayer.MainCharacter != c)
		{
			retval = GetRandomOtherNode(m_PlayerHouse);
		}
		else
		{
			retval = GetRandomNode();
		}
		return retval;
	}

	public override Building GetRandomNodeExcludingBridges(Character c)
	{
		Building retval = null;

		if(App.Instance.LRPlayer.MainCharacter != c)
		{
			retval = GetRandomOtherNodeExcludingBridges(m_PlayerHouse);
		}
		else
		{
			retval = GetRandomNodeExcludingBridges();
		}
		return retval;
	}
	
	public override Building GetRandomOtherNode(Building notthisone ,Character c)
	{
		Building retval = null;

		// For other characters, both the given building and the player house are excluded through
		// a list.
		if(App.Instance.LRPlayer.MainCharacter != c)
		{
			List<Building> l = new List<Building>();
			l.Add(notthisone);
			l.Add(m_PlayerHouse);
			retval = GetRandomOtherNode(l);
		}
		else
		{
			retval = GetRandomOtherNode(notthisone);
		}
		return retval;
	}

	public override Building GetRandomOtherNodeExcludingBridges(Building notthisone ,Character c)
	{
		Building retval = null;

		if(App.Instance.LRPlayer.MainCharacter != c)
		{
			List<Building> l = new List<Building>();
			l.Add(notthisone);
			l.Add(m_PlayerHouse);
			retval = GetRandomOtherNodeExcludingBridges(l);
		}
		else
		{
			retval = GetRandomOtherNodeExcludingBridges(notthisone);
		}
		return retval;
	}
	
	/// <summary>
	/// Clears both lists, then puts open building positions in goodlist and taken or blocked ones
	/// in badlist. For example, if branch B's root is empty, HeroHouse_C0 goes into goodlist and
	/// its defined leaves into badlist, so a leaf is offered only once its root exists.
	/// </summary>
	public void GetValidAndInvalidPositionsForConstruction(List<uint> goodlist, List<uint> badlist)
	{
		goodlist.Clear();
		badlist.Clear();
		for(int i = 0; i < kNumBranches; ++i)
		{
			Branch branch = m_aBranches[i];
			// When the root is built, its location is bad, occupied leaves are bad and vacant
			// leaves are good.
			if(branch.Buildings[0] != null)
			{
				badlist.Add(branch.Buildings[0].Location);
				List<uint> hasHouse = new List<uint>();
				List<uint> emptySpot = new List<uint>();
				branch.GetDefinedLeafPositionIdsOccupiedAndVacant(hasHouse, emptySpot);
				badlist.AddRange(hasHouse);
				goodlist.AddRange(emptySpot);
			}
			else
			{
				// A branch whose element 0 is Invalid adds nothing to either list.
				BuildingGraph.SpecialLocation leaf = GetLocation(i,0);
				if(leaf != BuildingGraph.SpecialLocation.Invalid)
				{
					goodlist.Add((uint)leaf);
					badlist.AddRange(branch.GetDefinedLeafPositionIds());
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the same list instance on every call, rebuilt from all branches, so a caller holding
	/// an earlier result sees it change.
	/// </summary>
	public List<Bridge> GetAllBridges()
	{
		m_allBridges.Clear();
		for(int i = 0; i < m_aBranches.Length; ++i)
		{
			m_allBridges.AddRange(m_aBranches[i].Bridges);
		}
		return m_allBridges;
	}
	
	/// <summary>
	/// The house's location must map to a branch; an unmapped location gives branch index -1 and
	/// the array access throws.
	/// </summary>
	public void AddHeroHouse(HeroHouse hh)
	{
		m_HeroHouses.Add(hh);
		uint hhpos = hh.Location;
		BranchAndElement be = GetBranchAndElement(hhpos);
		int branchindex = (int)be.BCode;
		int element = be.Element;
		m_aBranches[branchindex].AddBuilding(hh, element);
		AddNode(hh);
		
		// The bridge is registered as its own node right after the house. It is null for locations
		// in s_noBridges or when no prefab is found.
		Bridge br = CreateBridge(branchindex, element, hhpos);
		if(br != null)
		{
			m_aBranches[branchindex].AddBridge(br, element);
			br.AddSpriteToNightTint(br.UnityObject);
			
			AddNode(br);
		}
	}

	/// <summary>
	/// Only the building slot and the house's graph node are cleared; the slot's bridge stays in
	/// the branch.
	/// </summary>
	public void RemoveHeroHouse(HeroHouse hh)
	{
		uint hhpos = hh.Location;
		BranchAndElement be = GetBranchAndElement(hhpos);
		int branchindex = (int)be.BCode;
		int element = be.Element;
		m_aBranches[branchindex].RemoveBuilding(hh, element);
		RemoveNode(hh);
	}
	
	private Bridge CreateBridge(int branchindex, int element, uint houseposid)
	{
		BuildingGraph.SpecialLocation houseloc = (BuildingGraph.SpecialLocation)houseposid;
		
		// Houses listed in s_noBridges return null before any prefab lookup.
		for(int i = 0; i < s_noBridges.Length; ++i)
		{
			if(s_noBridges[i] == houseloc)
			{
				return null;
			}
		}
		
		Bridge retval = null;
		// Builds the name from the enum name and the element; for example branch index 3, element
		// 1 gives "BridgeD1".
		string bPreFabName = string.Format("Bridge{0}{1}" 
											,(CanopyLocale.BranchCode)branchindex
											,element);
		UnityEngine.GameObject bPreFab = TreeManager.Instance.BuildingFactory.GetPrefabObject(bPreFabName);
		if(null != bPreFab)
		{
			UnityEngine.Object newBridge = UnityEngine.Object.Instantiate(bPreFab);
			UnityEngine.GameObject newBridgeGO = newBridge as UnityEngine.GameObject;
			UnityEngine.GameObject bridgeMarker = GetBridgeMarker(houseloc);
			// Places the bridge at the marker found under the canopy for the house's location.
			newBridgeGO.transform.position = bridgeMarker.transform.position;
			retval = new Bridge(newBridgeGO, uint.MaxValue);
		}
		return retval;
	}

	private GameObject GetBridgeMarker(BuildingGraph.SpecialLocation herohouseloc)
	{
		// Turns HeroHouse_C0 into "HeroBridge_C0"; every "House" in the name is replaced.
		string markerName = herohouseloc.ToString().Replace("House", "Bridge");
		GameObject markerObject = ObjectUtility.FindChildObject(m_Canopy, markerName);
		return markerObject;
	}
	
	private void ConnectSqaureAndHouses()
	{
		// The player house uses the BoyHouse entries: BalconyBottomRight on the house and
		// RoofTopCentre on the square.
		LocaleNodeConnection boyHouseToSquare = new LocaleNodeConnection(m_PlayerHouse,GetConnectionToSquare(BuildingGraph.SpecialLocation.BoyHouse),m_VillageSquare,GetConnectionFromSquare(BuildingGraph.SpecialLocation.BoyHouse));
		ConnectNodes(boyHouseToSquare);
		
		for(int i = 0; i < kNumBranches; ++i)
		{
			Branch branch = m_aBranches[i];
			// Slot 0 is the branch's root house; only roots are linked to the square.
			Building leafhouse = branch.Buildings[0];
			// Each branch house connects to the square, via its bridge when it has one, then out
			// to each leaf via its own bridge.
			if(leafhouse != null)
			{
				uint leafhousepos = leafhouse.Location;
				PathLocation squareToLeaf = GetConnectionToSquare(leafhousepos);
				PathLocation squareToLeafFrom = GetConnectionFromSquare(leafhousepos);
				Bridge br0 = branch.ElementBridges[0];
				// Without a bridge the square links straight to the root; with one the link is
				// split into square to bridge and bridge to house. For HeroHouse_B0 that gives
				// square RoofTopRight to bridge Left, then bridge Right to house Left.
				if(br0 == null)
				{
					LocaleNodeConnection squareToHouse = new LocaleNodeConnection(m_VillageSquare,squareToLeafFrom,leafhouse,squareToLeaf);
					ConnectNodes(squareToHouse);
				}
				else
				{
					PathLocation connectionbridgein = GetConnectionBridgeInwards(leafhousepos);
					PathLocation connectionbridgeout = GetConnectionBridgeOutwards(leafhousepos);
					LocaleNodeConnection squareToBridge = new LocaleNodeConnection(m_VillageSquare,squareToLeafFrom,br0,connectionbridgein);
					ConnectNodes(squareToBridge);
					LocaleNodeConnection bridgeToHouse = new LocaleNodeConnection(br0,connectionbridgeout,leafhouse,squareToLeaf);
					ConnectNodes(bridgeToHouse);
				}
				
				// Leaves link from the root house through their slot's bridge, using the branch
				// points on the houses and the bridge's inward and outward points.
				for(int j = 1; j < kMaxElementsPerBranch; ++j)
				{
					Building houseLimb = branch.Buildings[j];
					if(houseLimb != null)
					{
						uint houseLimbPos = houseLimb.Location;
						PathLocation toHL = GetConnectionToBranch(houseLimbPos);
						PathLocation fromHL = GetConnectionFromBranch(houseLimbPos);
						// Leaves without a bridge of their own are linked only by ConnectBranchesAndLeaves.
						Bridge bridgeLimb = branch.ElementBridges[j];
						PathLocation connectionBridgeLimbIn = GetConnectionBridgeInwards(houseLimbPos);
						PathLocation connectionBridgeLimbOut = GetConnectionBridgeOutwards(houseLimbPos);
						LocaleNodeConnection houseToBridgeLimb = new LocaleNodeConnection(leafhouse,fromHL,bridgeLimb,connectionBridgeLimbIn);
						ConnectNodes(houseToBridgeLimb);
						LocaleNodeConnection bridgeLimbToLimb = new LocaleNodeConnection(bridgeLimb,connectionBridgeLimbOut,houseLimb,toHL);
						ConnectNodes(bridgeLimbToLimb);
					}
				}
			}
			else
			{
				// A branch with no root house gets no connections here, even if it holds leaves.
				int numForeignHouses = 0;
				for(int j = 1; j < kMaxElementsPerBranch; ++j)
				{
					Building houseLimb = branch.Buildings[j];
					if(houseLimb != null)
					{
						numForeignHouses++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Links each root house directly to each occupied leaf, using the same branch points as the
	/// bridged route in ConnectSqaureAndHouses. A leaf whose root is empty gets no link here
	/// either.
	/// </summary>
	private void ConnectBranchesAndLeaves()
	{
		for(int i = 0; i < kNumBranches; ++i)
		{
			Branch branch = m_aBranches[i];
			Building branchBuilding = branch.Buildings[0];
			if(branchBuilding != null)
			{
				for(int j = 0; j<kMaxLeafNodes;++j)
				{
					int limb = j+1;
					Building leafBuilding = branch.Buildings[limb];
					if(leafBuilding != null)
					{
						uint leafPos = leafBuilding.Location;
						PathLocation toL = GetConnectionToBranch(leafPos);
						PathLocation fromL = GetConnectionFromBranch(leafPos);
						LocaleNodeConnection squareToLeaf = new LocaleNodeConnection(branchBuilding,fromL,leafBuilding,toL);
						ConnectNodes(squareToLeaf);
					}
				}				
			}
		}
	}
	
	/// <summary>
	/// Moves the characters, the player house, the square and every branch's buildings and bridges
	/// by one offset. A prior Rebuild is required, because the player house and square are
	/// dereferenced.
	/// </summary>
	public void MoveCanopyAndEverythingOnIt(Vector3 vOffset)
	{
		App.Instance.CharacterManager.MoveCharactersInCanopy(vOffset);
		
		m_PlayerHouse.SetObjectPosition(m_PlayerHouse.GetObjectPosition() + vOffset);
		m_VillageSquare.SetObjectPosition(m_VillageSquare.GetObjectPosition() + vOffset);
		
		for(int i = 0; i < kNumBranches; ++i)
		{
			m_aBranches[i].MoveBranch(vOffset);
		}
	}
}
