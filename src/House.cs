using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using OBROFEN.Server;
using OBROFEN;

/// <summary>
/// Lodges one villager by ID and fills a rent coffer over time from mRentStartTime, capped at
/// Desc.RentCapacity. The rent state decides whether time counts.
/// </summary>
[Serializable]
public class House : Building
{
	#region statics
	public static Action<House>                 OnHouseRentReady = null;        // Callback for the rent becoming ready to collect
	public static Action<House, int>            OnHouseRentCollected = null;    // Callback for when the rent has been collected
	public static Action<uint>                  OnHouseOccupied = null;         // Callback for when a house gets occupied
	#endregion

	#region protected internal enums	
	/// <summary>
	/// Full stops accumulation until CollectRent. Collected restarts the timer on the next update.
	/// Paused freezes time so ResumeRent can shift the start forward.
	/// </summary>
	protected enum RentWaitingState // Simple state machine of the various states the rent on this house can be in
	{
		Collected = 0,
		Generating,
		Paused,
		Full,
	}
	#endregion

	#region protected internal vars	
	/// <summary>
	/// Zero means unoccupied; IsOccupied and both occupant getters rely on this.
	/// </summary>
	protected uint mOccupantId;
	private int mRentCoffer; // Rent gold currently waiting to be collected
	private DateTime mRentStartTime; // The point in time from which we measure rent accumulation
	
	private DateTime mRentPausedStartTime; // The state machine and its pointin time for criticial repairs causing rent stoppage
	private RentWaitingState mRentState;
	
	private ProgressBar mRecoveryProgressBar;
	private GameObject mRecoveryProgressBarMarker;
	#endregion
	
	#region contructor		
	public House(BuildingDescription desc, string strName) : base(desc, strName) 
	{
	}
	#endregion

	#region propertise	
	// Rather than use ints and hardcoding -1 as unoccupied this will hopefully improve readibility
	public bool IsOccupied
	{
		get
		{
			return mOccupantId != 0;
		}
	}
	
	/// <summary>
	/// True only when rent is waiting and collecting all of it would push silver past MaxSilver.
	/// </summary>
	public bool HasRentOverFlow
	{
		get
		{
			return (CalculateOverflow() > 0) && mRentCoffer > 0;
		}
	}
	#endregion

	#region public methods	
	public override void Update()
	{
		base.Update();
		if ( IsOperational() && IsOccupied )
		{
			UpdateRent();
			if( m_overlayIcon != null )
			{
				// The collect icon shows as full only when silver is already at the cap and the
				// coffer would overflow.
				m_overlayIcon.GetComponent<BuildingCollect>().SetFull( MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver >= MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxSilver && CalculateOverflow() > 0 );
			}
		}
	}

	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.HouseIdle;
	}

	protected override bool IsIdlingSpecific()
	{
		return CanBeOccupied() && MonoSingleton<App>.Instance.CharacterManager.HasVillagersInCamp();
	}
	
	public override bool PrimaryFunctionEnable()
	{
		return !IsOccupied && MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire.GetNumWaiting() > 0
			&& base.PrimaryFunctionEnable();
	}
			
	protected override void LoadOverlyingPrefabs()
	{
		base.LoadOverlyingPrefabs();
	}
	
	protected override void ReferenceChildrenObjects( eState state )
	{
		base.ReferenceChildrenObjects( state );
		
		Transform tStoreProductSprite = UnityObject.transform.FindChild( "Building_RecoveryBar" );
		if( tStoreProductSprite != null )
		{
			mRecoveryProgressBarMarker = tStoreProductSprite.gameObject;
		}
	}
	
	protected override void OnBuildingWorkBeginPre( eState state )
	{
		if( state == eState.eStateUpgrading )
		{
			Character characterSleeping = GetOccupant();
			if( characterSleeping != null )
			{
				// The occupant is sent to emergency posting only if able to act and already at, or
				// heading to, this house.
				if( !characterSleeping.IsCriticallyInjured() && !characterSleeping.IsResting() && !characterSleeping.IsCaptured )
				{
					if( characterSleeping.IsAtPathable( this ) || characterSleeping.IsPathingToPathable( this ) )
					{
						characterSleeping.ActivateEmergencyPosting();
					}
				}
				// Stop the rent generation (if we are)				
				if( mRentState == RentWaitingState.Generating )
				{
					PauseRent();
				}
			}
		}
	}

	protected override void OnConstructionCollected()
	{
		// From Paused this shifts the start time; from any other state it only sets Generating.
		ResumeRent();
	}
	
	// Returns false if the occupant can't be placed in this house
	public bool CanBeOccupied()
	{
		return !IsOccupied && IsOperational();
	}
	
	public void OccupyHouse( uint characterID )
	{
		mOccupantId = characterID;
		// Rent starts counting at the moment of occupation.
		StartRent();
		if( null != OnHouseOccupied )
		{
			OnHouseOccupied( characterID );
		}
	}
	
	public void UnoccupyHouse()
	{
		// Only the ID is cleared; the coffer and rent state are kept.
		mOccupantId = 0;
	}
	
	public uint GetOccupantID()
	{
		return ( IsOccupied ? mOccupantId : 0 );
	}

	public Character GetOccupant()
	{
		return ( IsOccupied ? MonoSingleton<App>.Instance.CharacterManager.GetCharacter( mOccupantId ) : null );
	}
	
	protected override void NoteIDChanged(uint oldid)
	{
		Character occupant = GetOccupant();
		if (occupant != null)
			occupant.NoteHouseIDChanged(oldid, ID); // give the occupant a chance to reconnect
	}
	
	public void ConsumeRentOverflow()
	{
		// Restarting the timer and emptying the coffer discards any overflow that CollectRent left
		// behind.
		StartRent();
		mRentCoffer = 0;
	}
	
	private void StartRent()
	{
		mRentStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		mRentState = RentWaitingState.Generating;
	}
	
	public void PauseRent()
	{	
		// Pauses rent gen
		// Really really really best to call this no more than once, it probably will mostlikely work if called more than once but then handling resume becomes a wee bit more complex
		
		mRentPausedStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		// A second call overwrites the pause start, so ResumeRent only skips the time since the
		// last call.
		mRentState = RentWaitingState.Paused;
	}
	
	public void ResumeRent()
	{	
		if( mRentState == RentWaitingState.Paused )
		{
			// Moves the start forward by the paused span so paused time earns nothing. Example:
			// started 10:00, paused 10:20, resumed 10:50; the start becomes 10:30, so 20 minutes
			// count.
			mRentStartTime = mRentStartTime.Add(MonoSingleton<App>.Instance.GameTimer.GetTime() - mRentPausedStartTime );
			mRentPausedStartTime = new DateTime( 0 );
		}
		mRentState = RentWaitingState.Generating;
	}
	
	public void ForceRent()
	{
		mRentStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime() - TimeSpan.FromMinutes(Desc.TimeToRent);
		mRentState = RentWaitingState.Generating;
		UpdateRent();
	}
	
	private void ShowRentOverlayIcon()
	{
		if (mRentCoffer > 0)
		{
			if (null == m_overlayIcon)
			{
				m_overlayIcon = AttachOverlayingIcon(CollectFxType.Rent);
				// Notify
				if (OnHouseRentReady != null)
					OnHouseRentReady(this);
			}
			else
			{
				m_overlayIcon = FxManager.Instance.SetUpBuildingCollectFx( CollectFxType.Rent, m_overlayIcon, false );
			
				// waiting state (ready to collect)
				m_overlayIcon.SetActive(true);
			}
			
			BuildingCollect buildingCollect = m_overlayIcon.GetComponent<BuildingCollect>();
			if (buildingCollect != null)	// Note - may return null at Awake() time
			{
				// Update the rent icon depending on how full the coffers are
				float percentFull = mRentCoffer / (float)Desc.RentCapacity;
				if (percentFull >= 0.33f && percentFull < 0.66f)
				{
					buildingCollect.Icon.SetSprite(buildingCollect.Icon.atlas, buildingCollect.Icon.atlas.GetIndexByName("ui_building_icon_rent2"), false);
				}
				else if (percentFull >= 0.66f)
				{
					buildingCollect.Icon.SetSprite(buildingCollect.Icon.atlas, buildingCollect.Icon.atlas.GetIndexByName("ui_building_icon_rent3"), false);
				}
				else
				{
					buildingCollect.Icon.SetSprite(buildingCollect.Icon.atlas, buildingCollect.Icon.atlas.GetIndexByName("ui_building_icon_rent1"), false);
				}
			}
		}
	}
	#endregion
	
	#region private methods	
	private void UpdateRent()
	{
		switch( mRentState )
		{
		case RentWaitingState.Generating:
			
			// Force calculate renewed rent
			float minsElapsedAfterFirstWait = MonoSingleton<App>.Instance.GameTimer.GetMinsSince(mRentStartTime) - Desc.TimeToRent;
			// Nothing is credited until more than one full interval has passed. Example with
			// TimeToRent 60: 150 minutes gives (150-60)/60 = 1.5, rounded up to 2. Exactly 60
			// minutes gives 0.
			long numRentIntervalsElapsed = Mathf.Max(0, Mathf.CeilToInt( minsElapsedAfterFirstWait / Desc.TimeToRent ) );
			
			if (numRentIntervalsElapsed > 0)
			{
				// The coffer is clamped to RentCapacity, so extra intervals beyond the cap are
				// lost.
				mRentCoffer = (int)Mathf.Min(Desc.RentCapacity, mRentCoffer + (Desc.RentAmount * numRentIntervalsElapsed));
				
				ShowRentOverlayIcon();
				
				// Once Full, UpdateRent adds nothing until CollectRent moves the state to
				// Collected.
				if (mRentCoffer >= Desc.RentCapacity)
				{
					// Take care not to lose this state and change if we only get a part full state
					SetFullRentState();
				}
				else
				{
					// Rent overflow consumption will stall the waiting state until they confirm the overflow question
					
					mRentStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
					
					// Minutes past whole intervals. Example: 90 minutes after the first wait with
					// TimeToRent 60 gives 30.
					float rentRemainder = minsElapsedAfterFirstWait % Desc.TimeToRent;
					if( rentRemainder > 0.0f )
					{
						mRentStartTime = mRentStartTime.AddMinutes( -rentRemainder );
					}
				}
			}
			else if( mRentCoffer > 0 && m_overlayIcon == null )
			{
				ShowRentOverlayIcon();	// Display overlay icon until rent is collected else we can lose state after cloud server save if game is reset
			}
			
			break;
			
		case RentWaitingState.Paused:
			// Handled during PBO save - I didn't just want to put it in there since there are other ways potentially that we would expect rent gen to pause, such as critical injury repair
			break;
			
		case RentWaitingState.Full:

			// rent state stuck in "full" but we lost the overlay icon (ie coming in from game reload) , so lets reshow it
			if(mRentCoffer > 0 && m_overlayIcon == null)
			{
				ShowRentOverlayIcon();
			}
			
			break;
		// After a full coffer is collected, the timer restarts from now.
		case RentWaitingState.Collected:
			StartRent();
			break;
		}
	}
	
	private void SetFullRentState()
	{
		mRentState = RentWaitingState.Full;
	}

	private int CalculateOverflow()
	{
		int iCoinValue = 0;
		// Example: silver 900, coffer 150, MaxSilver 1000 gives an overflow of 50.
		int iTotalSilver = MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver + mRentCoffer;
		iCoinValue = Mathf.Max(0, iTotalSilver - MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxSilver); 
		return iCoinValue;
	}
	
	public void CollectRent()
	{
		// Only Full moves to Collected; in other states the timer keeps running.
		if (mRentState == RentWaitingState.Full)
		{
			mRentState = RentWaitingState.Collected;
		}
		
		int overflow = CalculateOverflow();
		// Only the part that fits under MaxSilver is paid. The rest stays in the coffer as
		// overflow.
		int coinValue = mRentCoffer - overflow;
		
		MonoSingleton<App>.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Silver, coinValue, Currencies.IncomeContext.Donation, Desc.SwrveID, -1, true); 
		
		// Show the rent fx off, and run the counting roll up
		// Shouldnt assume that the attached object is a UI label (the text roll up script) any more - will need to revise this way of looking things up now anyway
		m_overlayIcon.GetComponent<BuildingCollect>().ProcessCollect(UnityObject, coinValue, overflow > 0);
		
		// Free up the aggregated value
		mRentCoffer = overflow;
		
		if (OnHouseRentCollected != null)
			OnHouseRentCollected(this, coinValue);
	}
	
	// For the UI
	public float TimeToFullRent()
	{
		// This is the base time to fill all the units of rent
		float fullRent = Desc.TimeToRent * ((Desc.RentCapacity - mRentCoffer) / Desc.RentAmount);
		
		// Now work out how much time has passed and remove that from the answer	
		fullRent -= MonoSingleton<App>.Instance.GameTimer.GetMinsSince(mRentStartTime);
		
		if (fullRent < 0)
		{
			fullRent = 0;
		}
		
		return fullRent;
	}
	
	public int GetRentWaiting()
	{
		// Returns the amount per interval, not what is in the coffer.
		return Desc.RentAmount;
	}
	
	protected override void CollectSpecific()
	{
		// A tap collects only when rent is waiting and silver is below the cap. Otherwise the
		// building menu opens.
		if(mRentCoffer > 0 && MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver < MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxSilver)
		{
			// Touch to collect - leaves overflow untouched
			CollectRent();
		}
		else
		{
			MenuManager.Instance.ShowBuildingMenu(this);
		}
	}
		
	public float GetMinutesLeftForNextRent()
	{
	
		float timeToFinish = 0.0f;
		
		if (IsOccupied && IsOperational())
		{
			// Zero ticks means rent timing never started, and the result stays 0.
			if (mRentStartTime.Ticks != 0)
			{		
				timeToFinish = Desc.TimeToRent - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(mRentStartTime);
				
				if (timeToFinish < 0)
				{
					timeToFinish = 0;
				}	
			}
		}
		else
		{
			// -1 marks a house that is unoccupied or not operational.
			timeToFinish = -1;
		}
		
		return timeToFinish;
	}
	#endregion
	
	#region public methods for recovery bar	
	public void AttachRecoveryBarDisplay()
	{
		// Falls back to the building root when no Building_RecoveryBar child was found.
		Transform trans = mRecoveryProgressBarMarker != null ? mRecoveryProgressBarMarker.transform : UnityObject.transform;
		
		if( mRecoveryProgressBar == null )
		{
			// The bar is created once and reused until RemoveRecoveryBarDisplay.
			GameObject barObject = UnityEngine.Object.Instantiate( GUIMenuDatabase.Instance.HouseGUIRecoverBar ) as GameObject;
			mRecoveryProgressBar = barObject.GetComponent< ProgressBar >();
		}
		
		mRecoveryProgressBar.Attach( trans, new Vector3( 0.0f, 0.0f, -1.0f ) );
	}
	
	public void RemoveRecoveryBarDisplay()
	{
		if( mRecoveryProgressBar != null )
		{
			mRecoveryProgressBar.Remove();
			mRecoveryProgressBar = null;
		}
	}
	
	public void UpdateRecoveryBar( float fProgress, float fRemainingMins )
	{
		if( mRecoveryProgressBar != null )
		{
			mRecoveryProgressBar.Set( fProgress, fRemainingMins );
		}
	}
	#endregion
		
	#region overrides saving/loading/network	
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		
		OBROFENSaveData.Dico.SetValue( "OccupantID", mOccupantId );
		OBROFENSaveData.Dico.SetValue( "RentCoffer", mRentCoffer );
		OBROFENSaveData.Dico.SetValue( "RentState", (int) mRentState );
		OBROFENSaveHelper.WriteElapsedTimeData( "RentGenerationElapsed", mRentStartTime );
		OBROFENSaveHelper.WriteElapsedTimeData( "RentGenerationPauseElapsed", mRentPausedStartTime );
	}

	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();

		//Load the new entry or backup to the old value (previour builds before this new save method)
		mOccupantId =  OBROFENSaveData.Dico.GetValue<uint>("OccupantID", 0);
		// Saves without a state load as Collected, which restarts rent on the first update.
		mRentState = (RentWaitingState)OBROFENSaveData.Dico.GetValue<int>("RentState", (int)RentWaitingState.Collected);
		mRentCoffer = OBROFENSaveData.Dico.GetValue<int>("RentCoffer", 0);
		mRentStartTime = OBROFENSaveHelper.ReadElapsedTimeData("RentGenerationElapsed", "RentGenerationStartTime", false ); //pass false because the elapsed value is always valid and not treated relative to now
		
		// A negative coffer or a start time in the future resets rent to an empty coffer starting
		// now.
		if( mRentCoffer < 0 ||  mRentStartTime.CompareTo( MonoSingleton<App>.Instance.GameTimer.GetTime() ) > 0 )
		{
			mRentCoffer = 0;
			mRentStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		}
		
		mRentPausedStartTime = OBROFENSaveHelper.ReadElapsedTimeData( "RentGenerationPauseElapsed", "RentGenerationPauseStartTime", false ); //pass false because the elapsed value is always valid and not treated relative to now
	}
	#endregion

	#region protected internal methods	
	protected override bool IsBuildingPrimaryFunctionRadialVisible()
	{
		// The radial shows only when no occupant character can be resolved.
		return GetOccupant() == null;
	}
	#endregion
}
