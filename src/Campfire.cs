using UnityEngine;

public class Campfire : Building
{

	/// <summary>
	/// The last seat is reserved for the hero; villagers only ever take seats 0 to 4.
	/// </summary>
	public const int kHeroSeatIndex = 5;
	public const int kMaxWaiting = 6;
	private GameObject[] m_Seats = new GameObject[kMaxWaiting];
	
	/// <summary>
	/// Seat index i holds the ID of the character sitting there; 0 marks an empty seat, so 0 can
	/// never be a real character ID here.
	/// </summary>
	public uint[] m_WaitingCharacterIDs = new uint[kMaxWaiting];

	public Campfire(BuildingDescription desc, string strName) : base(desc, strName) 
	{
		for (int i = 0; i < kMaxWaiting; i++)
		{
			m_WaitingCharacterIDs[i] = 0;
		}
	}

	public override void Initialise()
	{
		base.Initialise();
		// Runs after base initialisation, so the seat objects are referenced before restored
		// waiting characters are placed on them.
		ReattachWaitingCharactersToSeats();
	}

	protected override bool CanBeVisited()
	{
		return false;
	}

	public override bool IsRadialVisible(eMenuItemFunction radialfunction)
	{
		// It stands at a special position, where the graph moves hero houses only.
		return radialfunction != eMenuItemFunction.MoveBuilding && base.IsRadialVisible(radialfunction);
	}
	protected override void ReferenceChildrenObjects( eState state )
	{
		base.ReferenceChildrenObjects( state ); 
		
		// Seat objects must be named "Seat1" to "Seat6" in the building prefab; FindChild returns
		// null for a missing name and .gameObject then throws.
		m_Seats[0] = UnityObject.transform.FindChild("Seat1").gameObject;
		m_Seats[1] = UnityObject.transform.FindChild("Seat2").gameObject;
		m_Seats[2] = UnityObject.transform.FindChild("Seat3").gameObject;
		m_Seats[3] = UnityObject.transform.FindChild("Seat4").gameObject;
		m_Seats[4] = UnityObject.transform.FindChild("Seat5").gameObject;
		m_Seats[5] = UnityObject.transform.FindChild("Seat6").gameObject;
	}

	protected override void UnreferenceChildrenObjects()
	{
		for (int i = 0; i < kMaxWaiting; i++)
		{
			m_Seats[i] = null;
		}		
		base.UnreferenceChildrenObjects();
	}

	//---------------------------------------------------------
	// Waiting characters.
	// Characters waiting for assignment in beds.
	// Add/remove
	public int FindCharacterWaiting(uint CharacterID)
	{
		// Passing 0 matches the first empty seat, not a character.
		for (int i = 0; i < kMaxWaiting; i++)
		{
			if (m_WaitingCharacterIDs[i] == CharacterID)
			{
				return i;
			}
		}
		return -1;
	}
	
	public void AddWaitingCharacter(Character waiter, bool isNew)
	{
		uint characterID = waiter.ID;

		int placeInCampfire = 0;

		Character currCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(characterID);
		
		// special spot for hero
		if (currCharacter.IsHero())
		{
			// A hero always takes seat 5 and overwrites whoever is recorded there.
			placeInCampfire = kHeroSeatIndex;
		}
		else
		{
			// There should be an available seat! We happen to know it's the first one available
			placeInCampfire = GetAvailableVillagerSeatId();
		}

		// If every villager seat is taken, the seat id is -1 and the character is not seated.
		if (placeInCampfire == -1)
		{
			return;
		}
		m_WaitingCharacterIDs[placeInCampfire] = characterID;
		
		SeatWaitingCharacter( waiter, placeInCampfire );

		if (isNew)
		{
			waiter.ShowAsNew();
		}
		// The player's free-slot count is refreshed after every add, remove or reattach so it
		// tracks the seat array.
		MonoSingleton<App>.Instance.LRPlayer.SetFreeCampfireSlots(GetNumAvailableSeats());
	}
	public void RemoveWaitingCharacter(uint CharacterID)
	{
		int place = FindCharacterWaiting(CharacterID);
		if (place == -1)
		{
			// this character must be a dropping in etc.
			return;
		}

		// Slot becomes free again!
		m_WaitingCharacterIDs[place] = 0;
		MonoSingleton<App>.Instance.LRPlayer.SetFreeCampfireSlots(GetNumAvailableSeats());
	}
	
	// Getters
	public uint GetCharacterIdAt(int seatIndex)
	{ 
		// There might be holes in the waiting characters; empty seats already hold 0, so check the index range!
		if (seatIndex >= 0 && seatIndex < kMaxWaiting)
		{
			return ( m_WaitingCharacterIDs[seatIndex] );
		}
		else
		{
			return ( 0 );
		}
		 
	}
	
	public int GetNumWaiting()
	{
		int count = 0;
		for (int i = 0; i < kMaxWaiting; i++)
		{
			if (m_WaitingCharacterIDs[i] != 0)
			{
				count++;
			}
		}
		return count;
	}

	private int GetNumAvailableSeats()
	{
		// Uses the seat array length, which always equals kMaxWaiting.
		return m_Seats.Length - GetNumWaiting();
	}

	// this doesn't get the hero slot - just various villager slots
	private int GetAvailableVillagerSeatId()
	{
		for (int i = 0; i < kHeroSeatIndex; i++)
		{
			if (m_WaitingCharacterIDs[i] == 0)
			{
				return i;
			}
		}
		return -1;
	}
	
	private void SeatWaitingCharacter( Character waiter, int seat )
	{
		Vector3 SeatOffset = Vector3.zero;

		SeatOffset = m_Seats[seat].transform.localPosition;

		// Facing is forced down while attaching, then returned to automatic so the avatar can turn
		// again afterwards.
		waiter.Avatar.ForceFacing(Avatar.Facing.Down);
		waiter.AttachToObject( UnityObject, SeatOffset);
		waiter.Avatar.ForceFacing(Avatar.Facing.Auto);
	}

	private void ReattachWaitingCharactersToSeats()
	{
		for (int i = 0; i < kMaxWaiting; i++)
		{
			if (m_WaitingCharacterIDs[i] != 0)
			{
				Character waiter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_WaitingCharacterIDs[i]);
				SeatWaitingCharacter( waiter, i );
			}
		}
		MonoSingleton<App>.Instance.LRPlayer.SetFreeCampfireSlots(GetNumAvailableSeats());
	}
	
}
