/*
 * Runs the builders' yard, which tracks builder characters by ID in a waiting list and a working
 * list. It seats waiting builders at three seat points and lends them to other buildings.
 * Initialise creates the first builder when there are none; otherwise it returns every working
 * builder to waiting and seats them. It then subscribes to blueprint, construction-start and
 * tree-entered events, and Finalise unsubscribes from them. Each event recounts the buildable
 * blueprints, and that count drives the idle effect and the notification number. Save data stores
 * both ID lists in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildersYard : Building
{
	/// <summary>
	/// Sizes the seat array, so seat indices 0 to 2 map to PathPoints/Seat01 to Seat03.
	/// </summary>
	public const int kMaxBuilders = 3;

	/// <summary>
	/// Builder IDs split by state; TransferToWorking and TransferToWaiting move an ID between the
	/// two lists.
	/// </summary>
	List<uint>		m_WorkingBuilders = new List<uint>();
	List<uint>		m_WaitingBuilders = new List<uint>();
	GameObject []	m_Seats = new GameObject[kMaxBuilders];

	/// <summary>
	/// Number of buildable, non-trading-post consumed blueprints counted by the last
	/// CheckForBuildingsToBuild.
	/// </summary>
	int m_constructableBuildings;

	string m_newBuilding = string.Empty;

	public BuildersYard(BuildingDescription desc, string strName)
		: base(desc, strName)
	{

		EnableIdleIcon = true;
		m_WorkingBuilders.Clear();
		m_WaitingBuilders.Clear();
	}

	public bool EnableIdleIcon { get; set; }

	public string NewBuilding
	{
		get { return m_newBuilding; }
	}
			
	public override void Initialise()
	{
		base.Initialise();

		if(NumBuilders == 0)
		{
			GenerateNewBuilder("Brunel");// (Id_Star_IsenbardBrunel)
		}
		else
		{
			// move working to waiting
			while (m_WorkingBuilders.Count != 0)
			{
				// move builder to the courtyard
				Character builderCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_WorkingBuilders[0]);
				// TransferToWaiting removes index 0 from the working list, so each pass shrinks
				// that list and the loop ends once every worker has moved.
				builderCharacter.StopWorkingOnBuilding();
				TransferToWaiting(m_WorkingBuilders[0]);

			}
			AttachWaitingBuilders();
		}
			

		PlayerInventory.OnBlueprintConsumed += new System.Action<InventoryBlueprint>(OnBlueprintConsumed);

		Building.OnBuildingConstructionWorksStarted += new System.Action<Building>(OnBuildingConstructionStarted);

		TreeState.OnTreeEntered += new System.Action(OnTreeEntered);
	}

	public override void Finalise()
	{
		base.Finalise();

		// Removing with new delegates works because C# delegates with the same target and method
		// compare equal.
		PlayerInventory.OnBlueprintConsumed -= new System.Action<InventoryBlueprint>(OnBlueprintConsumed);

		Building.OnBuildingConstructionWorksStarted -= new System.Action<Building>(OnBuildingConstructionStarted);

		TreeState.OnTreeEntered -= new System.Action(OnTreeEntered);
	}

	void OnTreeEntered()
	{
		CheckForBuildingsToBuild();
	}

	void CheckForBuildingsToBuild()
	{
		m_newBuilding = string.Empty;
		m_constructableBuildings = 0;

		//check for waiting villagers and empty houses
		List<Character> waitingVillagers = MonoSingleton<App>.Instance.CharacterManager.ListVillagersInCamp();
		// A flat villager house is suggested when villagers wait in camp and no house is empty;
		// any buildable blueprint found below replaces it.
		if(waitingVillagers.Count > 0 && MonoSingleton<TreeManager>.Instance.BuildingGraph.HasEmptyHouses() == false)
		{
			string flatHouseID = "FlatVillagerHouse_00";
			m_newBuilding = flatHouseID;
		}

		bool foundNew = false;

		List<InventoryBlueprint> consumedBlueprints = MonoSingleton<App>.Instance.PlayerInventory.GetConsumedBlueprints();
		// Buildable entries are counted, and each one overwrites m_newBuilding until one marked
		// new stops the loop. For example, with A buildable, B a trading post, C buildable and
		// new, and D buildable, the count is 2 and the suggestion is C. If none are new, the
		// suggestion is the last buildable blueprint.
		for(int i=0; i<consumedBlueprints.Count; ++i)
		{
			BlueprintData bpData = MonoSingleton<App>.Instance.GameDB.QueryBlueprint(consumedBlueprints[i].ID);
			BuildingDescription buildingDescription = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription(bpData.buildingID);

			bool isTradingPost = (buildingDescription.Type == Building.eBuildingType.eTradingPost);
			bool isBuilable = BuildingFactory.IsUnbuiltAvailableBuilding(buildingDescription);
			if(!isTradingPost && isBuilable)
			{
				m_constructableBuildings++;
				if(!foundNew)
				{
					m_newBuilding = bpData.buildingID;
					if(consumedBlueprints[i].m_isNew)//find first new buildable
					{
						foundNew = true;
						break;
					}
				}
			}
		}
	}


	void OnBlueprintConsumed(InventoryBlueprint blueprint)
	{
		m_newBuilding = MonoSingleton<App>.Instance.GameDB.QueryBlueprint(blueprint.ID).buildingID;
		CheckForBuildingsToBuild();
	}

	void OnBuildingConstructionStarted(Building building)
	{
		if(building.IsUnderConstruction())
		{
			CheckForBuildingsToBuild();
		}
	}

	protected override bool CanBeVisited()
	{
		return false;
	}
	protected override void ReferenceChildrenObjects(Building.eState state)
	{
		base.ReferenceChildrenObjects(state);

		// Grab all the path points
		m_Seats[0] = UnityObject.transform.Find("PathPoints/Seat01").gameObject;
		m_Seats[1] = UnityObject.transform.FindChild("PathPoints/Seat02").gameObject;
		m_Seats[2] = UnityObject.transform.FindChild("PathPoints/Seat03").gameObject;
	}


	protected override bool OnTapSpecific()
	{
		//clear any icon from this building as you enter it
		if(MonoSingleton<TreeManager>.Instance != null && MonoSingleton<TreeManager>.Instance.BuildingGraph != null)
		{
			MonoSingleton<TreeManager>.Instance.BuildingGraph.RemoveNewFXFromAllBuildings(typeof(BuildersYard));
		}

		return false;
	}

	public override bool IsRadialVisible(eMenuItemFunction radialfunction)
	{
		// It stands at a special position, where the graph moves hero houses only.
		return radialfunction != eMenuItemFunction.MoveBuilding && base.IsRadialVisible(radialfunction);
	}

	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.BuildersYardIdle;
	}

	protected override bool IsIdlingSpecific()
	{
		if(!IsOperational())
		{
			return false;
		}

		// Reports idle only when the yard is operational, at least one building can be built and
		// the icon is enabled.
		return m_constructableBuildings > 0 && EnableIdleIcon;
	}


	protected override void UnreferenceChildrenObjects()
	{
		for (int i = 0; i < kMaxBuilders; i++)
		{
			m_Seats[i] = null;
		}

		base.UnreferenceChildrenObjects();
	}

	public override string GetNotificationContent()
	{
		// Shows the count, for example "2", or nothing when the count is zero.
		return m_constructableBuildings > 0?m_constructableBuildings.ToString():string.Empty;
	}

	protected override bool IsBuildingCollectionRequired()
	{
		return false;
	}

	// -------------- Queue Operation ----------------------

	// Detach the characters so the scaffolding animation can pan across the scene without them
	protected override void OnBuildingWorkCompletedPre()
	{
		// move waiting back to the courtyard
		// detach childred from me so they to move around
		DetachWaitingBuilders();
	}

	// Give the characters stuff to do now we're finished
	protected override void OnBuildingWorkCompletedPost()
	{
		AttachWaitingBuilders();
		// If our house has opened up a space for a new villager then spawn a new one
		GenerateNewBuilder("Builder");
	}

	// -------------- Getters/Setters ----------------------

	// Do we have a builder available
	public bool HasFreeBuilder()
	{
		return NumWaiting > 0;
	}

	// How many waiting/sleeping builders do we have (Max 3)
	public int NumWaiting
	{
		get { return m_WaitingBuilders.Count; }
	}

	// How many builders do we have in total, waiting and working (Max 3)
	public int NumBuilders
	{
		get { return m_WorkingBuilders.Count + m_WaitingBuilders.Count; }
	}

	// -------------- Node Management ----------------------

	// Assigns the next builder to the specified node
	public void AssignBuilderToWork(Building building)
	{
		// Requires a waiting builder: GetWaitingBuilder returns null when none wait, and its
		// result is used directly.
		Character builderCharacter = GetWaitingBuilder();
		TransferToWorking(builderCharacter.ID);
		builderCharacter.WorkOnBuilding(building);
		builderCharacter.StartBuilding();
	}

	public void ReturnBuilderToPool(Building building)
	{
		Character builderCharacter = building.GetWorker();
		// The count is read before the transfer, so the returning builder takes the next free
		// seat; with one builder already waiting, it sits in seat 1.
		int numWaiting = NumWaiting;
		TransferToWaiting(builderCharacter.ID);
		builderCharacter.StopWorkingOnBuilding();
		builderCharacter.StopStateMachine();
		builderCharacter.m_StateMachine.GotoWaitingState(Destination.eHome, ActionType.Idle);
		SeatWaitingBuilder(builderCharacter, numWaiting);
	}

	// -------------- Private API ----------------------

	private void AddBuilder(Character waiter, bool bWorking)
	{
		if (!bWorking)
		{
			// Seating comes before Add so the seat index equals the current waiting count; that
			// count must stay below kMaxBuilders for m_Seats.
			SeatWaitingBuilder(waiter, NumWaiting);
			m_WaitingBuilders.Add(waiter.ID);
		}
		else
		{
			m_WorkingBuilders.Add(waiter.ID);
		}
	}

	private void SeatWaitingBuilder(Character waiter, int seat)
	{
		// Position the guy to their seat
		Vector3 pos = Vector3.zero;
		pos = m_Seats[seat].transform.localPosition;
		waiter.AttachToObject(UnityObject, pos);
	}

	private void AttachWaitingBuilders()
	{
		// Plonk all the waiting guys in their seats
		int seat = 0;
		foreach (uint cID in m_WaitingBuilders)
		{
			Character waiter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(cID);
			SeatWaitingBuilder(waiter, seat++);
		}
	}

	private void DetachWaitingBuilders()
	{
		// Detach 
		foreach (uint cID in m_WaitingBuilders)
		{
			Character waiter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(cID);
			waiter.AttachToObject(null, Vector3.zero);
		}
	}
 

	private bool IsBuilderWorking(uint cID)
	{
		return m_WorkingBuilders.Contains(cID);
	}

	private bool IsBuilderWaiting(uint cID)
	{
		return m_WaitingBuilders.Contains(cID);
	}

	private bool HasBuilder(uint cID)
	{
		return m_WorkingBuilders.Contains(cID) || m_WaitingBuilders.Contains(cID);
	}

	private Character GetWaitingBuilder()
	{
		int numWaiting = NumWaiting;
		if (numWaiting > 0)
		{
			// Taking the last waiting builder lets the remaining ones keep seats that match their
			// list positions.
			return MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_WaitingBuilders[numWaiting - 1]);
		}

		return null;
	}

	// Generate a new waiter
    private void GenerateNewBuilder(string charID)
	{
		Character builderCharacter = MonoSingleton<App>.Instance.CharacterManager.GenerateCharacter(charID);
		MonoSingleton<App>.Instance.CharacterManager.AddCharacter(builderCharacter);
		builderCharacter.CreateAvatar(new HumanAvatar(builderCharacter));
        AddBuilder(builderCharacter, false);
	}
	private void TransferToWorking(uint cID)
	{
		m_WaitingBuilders.Remove(cID);
		m_WorkingBuilders.Add(cID);
	}
	/// <summary>
	/// List.Remove ignores an absent ID, so this still adds an ID that was not in the working list.
	/// </summary>
	private void TransferToWaiting(uint cID)
	{
		m_WorkingBuilders.Remove(cID);
		m_WaitingBuilders.Add(cID);
	}
#region TSerialize
	override protected void OnWriteSaveData()
	{
		base.OnWriteSaveData();

		// Both counts are written first, followed by each ID under an indexed "Waiting" or
		// "Working" entry; OnReadSaveData reads them back in the same order.
		OBROFENSaveData.Dico.SetValue("NumWaiting", NumWaiting);
		OBROFENSaveData.Dico.SetValue("NumWorkers", m_WorkingBuilders.Count);

		for (int i=0; i<NumWaiting; ++i)
		{
			OBROFENSaveData.Dico.Push("Waiting", i);
			OBROFENSaveData.Dico.SetValue("ID", m_WaitingBuilders[i]);
			OBROFENSaveData.Dico.Pop();
		}
		for (int i = 0; i < m_WorkingBuilders.Count; ++i)
		{
			OBROFENSaveData.Dico.Push("Working", i);
			OBROFENSaveData.Dico.SetValue("ID", m_WorkingBuilders[i]);
			OBROFENSaveData.Dico.Pop();
		}
	}

	override protected void OnReadSaveData()
	{
		base.OnReadSaveData();

		// Missing counts default to 0, giving no restored builders. The IDs are appended without
		// clearing the lists.
		int numWaitingBuilders	= OBROFENSaveData.Dico.GetValue<int>("NumWaiting", 0);
		int numWorkingBuilders = OBROFENSaveData.Dico.GetValue<int>("NumWorkers", 0);

		for (int i=0; i<numWaitingBuilders; ++i)
		{
			OBROFENSaveData.Dico.Push("Waiting", i);

			m_WaitingBuilders.Add(OBROFENSaveData.Dico.GetValue<uint>("ID", 0));

			OBROFENSaveData.Dico.Pop();
		}
		for (int i = 0; i < numWorkingBuilders; ++i)
		{
			OBROFENSaveData.Dico.Push("Working", i);

			m_WorkingBuilders.Add(OBROFENSaveData.Dico.GetValue<uint>("ID", 0));

			OBROFENSaveData.Dico.Pop();
		}
	}
#endregion TSerialize
}
