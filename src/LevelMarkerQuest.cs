/*
 * Drives a quest map marker: it finds its map location from the GameObject name, picks the dot
 * sprite and reward or teaser panel for each level state, and keeps its dynamic-mission dot and
 * optional cloud marker in step. Update runs a per-frame transition machine. While IDLE it keeps
 * restarting the pulse for an active quest mission and raises OnMissionDisplayed. EXITING waits
 * for the exit animation, then applies the pending state, and ENTERING returns to IDLE.
 * ActuallySetState always ends by updating both child markers. A fame unlock spawns an effect that
 * is removed after three seconds, when the quest dialog opens.
 */
using System;
using IntegratedAuthoringTool;
using UnityEngine;

public class LevelMarkerQuest : LevelMarker
{
	[SerializeField] protected GameObject questMissionActiveGO;
	[SerializeField] protected UILabel questMissionActiveLabel;
	[SerializeField] protected UISprite questMissionActiveIcon;
	[SerializeField] protected GameObject questMissionUnactiveGO;
	[SerializeField] protected UILabel questMissionUnactiveLabel;
	[SerializeField] protected GameObject comingSoomGO;

	public LevelMarkerDynamic dynamicMissionDot;
	[SerializeField] protected LevelMarkerCloud cloudMarker;
	public PathMarkerLink pathMarker;

	/// <summary>
	/// Raised from Update each time the idle pulse is restarted for a marker with an active quest
	/// mission; it is skipped when nothing is subscribed.
	/// </summary>
	public static Action<LevelMarkerQuest> OnMissionDisplayed;
	/// <summary>
	/// Keeps the spawned fame-unlock effect between PlayLevelFameUnlockFX and the delayed
	/// DestroyLevelCompleteFXGO.
	/// </summary>
	private GameObject m_levelFameUnlockFXGO;

	public override LevelMarker.MarkerType Type { get { return LevelMarker.MarkerType.QUEST; } }

	public override bool IsComingSoonMarker
	{
		get
		{
			// True only for the one marker whose location id equals the configured coming-soon
			// quest location.
			MapLocation comingSoonLocation = ( MonoSingleton<App>.Instance as App ).GameDB.GetMapLocation( ( MonoSingleton<App>.Instance as App ).GameDB.MissionsGlobal.comingSoonQuestLocationID );
			return comingSoonLocation.id == m_mapLocation.id;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The location id comes from the GameObject's name, so renaming the marker object rebinds
		// it to another location. Both child markers get the same location so they read the same
		// map data.
		m_mapLocation = ( MonoSingleton<App>.Instance as App ).GameDB.GetMapLocation( MapController.ConvertLevelMarkerGONameToMapLocationID( name ) );

		dynamicMissionDot.m_mapLocation = m_mapLocation;
		if( cloudMarker != null )
		{
			cloudMarker.m_mapLocation = m_mapLocation;
		}
	}

	protected override void Update()
	{
		if( transitionState == LevelMarker.TransitionState.IDLE )
		{
			bool shouldPulse = ShouldPulse();
			// The pulse is rewound and replayed only once it has stopped, so it loops by restart
			// and fires OnMissionDisplayed on every loop.
			if( shouldAnimate && HasActiveMission() && shouldPulse && !dotAnimationLookup.IsPlaying( LevelMarker.transitionAnis[( int )transitionState] ) )
			{
				dotAnimationLookup.Rewind( LevelMarker.transitionAnis[( int )transitionState] );
				dotAnimationLookup.Play( LevelMarker.transitionAnis[( int )transitionState] );

				if( OnMissionDisplayed != null )
				{
					OnMissionDisplayed( this );
				}
			}
			else if( ( !shouldAnimate || !HasActiveMission() || !shouldPulse ) && dotAnimationLookup.IsPlaying( LevelMarker.transitionAnis[( int )transitionState] ) )
			{
				// Any failed pulse condition stops a playing pulse; when the mission is gone the
				// sprite also falls back to the UNLOCKED animation.
				if( !HasActiveMission() )
				{
					dotSpriteAnim.Play( LevelMarker.stateSpriteAnis[( int )LevelState.UNLOCKED] );
				}

				// Zeroing the time before Stop leaves the dot on the animation's first frame
				// instead of mid-pulse.
				dotAnimationLookup[LevelMarker.transitionAnis[( int )transitionState]].time = 0.0f;
				dotAnimationLookup.Stop();
			}
			else
			{
				Mission m = MarkerMission;
				// A marker with no active quest mission is deselected and, if it is the
				// MapController selection, cleared from it; the coming-soon marker is exempt.
				if( m == null || !HasActiveMission() )
				{
					if( !IsComingSoonMarker )
					{
						SetSelected( false );

						if( MapController.GetInstance().SelectedLevel == this )
						{
							MapController.GetInstance().UnselectCurrentLevel();
						}
					}
				}
			}
		}
		else if( transitionState == LevelMarker.TransitionState.EXITING )
		{
			// The pending state is applied only after the exit animation ends; transitionAnis is
			// then indexed by ENTERING, so the entering animation plays.
			if( !dotAnimationLookup.IsPlaying( LevelMarker.transitionAnis[( int )transitionState] ) )
			{
				transitionState = LevelMarker.TransitionState.ENTERING;
				ActuallySetState( transitionToState );

				dotAnimationLookup.Play( LevelMarker.transitionAnis[( int )transitionState] );
			}
		}
		else if( transitionState == LevelMarker.TransitionState.ENTERING && !dotAnimationLookup.IsPlaying( LevelMarker.transitionAnis[( int )transitionState] ) )
		{
			transitionState = LevelMarker.TransitionState.IDLE;
			// Finishing a transition into COMPLETED updates level progress instead of re-enabling
			// the pulse.
			if( transitionToState == LevelState.COMPLETED )
			{
				MapController.GetInstance().UpdateLevelProgress();
			}
			else
			{
				shouldAnimate = true;
			}
		}
	}

	// this is clever and hacky, has knowledge about level's mission manager state
	public override bool HasActiveMission()
	{
		// Locked, hidden and coming-soon markers never count as active, even if a mission exists
		// at their location.
		if( state == LevelState.LOCKED || state == LevelState.HIDDEN || state == LevelState.COMINGSOON ) 
		{
			return false;
		}
		// Otherwise the marker is active only when MissionManager has a mission here and it is a
		// quest mission.
		Mission m = ( MonoSingleton<App>.Instance as App ).MissionManager.GetMissionAtMapLocation( m_mapLocation.id );
		if ( m == null )
		{
			return false;
		}
		return m.IsQuestMission;
	}

	public override void SetState(LevelState newState)
	{
		// Hides both reward panels before the base state change, so neither panel from the
		// previous state stays shown.
		questMissionActiveGO.SetActive(false);
		questMissionUnactiveGO.SetActive(false);

		base.SetState(newState);
	}

	public float PlayLevelFameUnlockFX()
	{
		// The effect is parented to the marker at zero offset and unit scale, so it sits on and
		// moves with the dot.
		m_levelFameUnlockFXGO = (GameObject)GameObject.Instantiate( FxManager.Instance.m_mapDotUnlockAnimFX );

		m_levelFameUnlockFXGO.transform.parent = gameObject.transform;
		m_levelFameUnlockFXGO.transform.localPosition = Vector3.zero;
		m_levelFameUnlockFXGO.transform.localScale = Vector3.one;

		MonoSingleton<SFXPlayer>.Instance.PlaySFX( "MissionUnlocked" );

		float delay = 3.0f;
		// Cleanup and the quest dialog run 3 seconds later; the same delay is returned to the
		// caller.
		Invoke( "DestroyLevelCompleteFXGO", delay );

		return delay;
	}

	private void DestroyLevelCompleteFXGO()
	{
		if( m_levelFameUnlockFXGO != null )
		{
			GameObject.DestroyImmediate( m_levelFameUnlockFXGO );
			m_levelFameUnlockFXGO = null;
		}
		
		// Opens the dialog for MissionManager's current quest mission, not for this marker's own
		// mission.
		MapController.GetInstance().GetComponent<MapDialogs>().ShowDialogForQuest( ( MonoSingleton<App>.Instance as App ).MissionManager.CurrentQuestMission.MissionData.MissionID, ( MonoSingleton<App>.Instance as App ).MissionManager.CurrentQuestMission.IsFameLocked );

	}

	public void UpdateCloudMarkerState()
	{
		if( cloudMarker != null )
		{

			// The cloud shows only while this marker is HIDDEN, as UNLOCKED or LOCKED by its
			// region; the other listed states hide it, and unlisted states leave it unchanged.
			switch( state )
			{
				case LevelState.LOCKED:
				case LevelState.UNLOCKED:
				case LevelState.COMPLETED:
				case LevelState.COMINGSOON:
					cloudMarker.ActuallySetState( LevelState.HIDDEN );
					break;

				case LevelState.HIDDEN:

					if( cloudMarker.MapRegionUnlocked )
					{
						cloudMarker.ActuallySetState( LevelState.UNLOCKED );
					}
					else
					{
						cloudMarker.ActuallySetState( LevelState.LOCKED );
					}

					break;

			}

		}
	}

	public void UpdateDynamicMarkerState()
	{
		if( dynamicMissionDot != null )
		{
			// The dynamic dot appears only once the quest is COMPLETED; the other listed states
			// hide it, and unlisted states leave it unchanged.
			switch( state )
			{
				case LevelState.COMINGSOON:
					dynamicMissionDot.ActuallySetState( LevelState.HIDDEN );
					break;

				case LevelState.COMPLETED:
					dynamicMissionDot.ActuallySetState( LevelState.DYNAMIC_UNLOCKED );
					break;

				case LevelState.HIDDEN:
				case LevelState.LOCKED:
				case LevelState.UNLOCKED:
					dynamicMissionDot.ActuallySetState( LevelState.HIDDEN );
					break;

			}

		}
	}
	
	public override void ActuallySetState(LevelState newState)
	{
		// The default path delays the locked teaser panel by one second.
		ActuallySetState( newState, true );
	}

	public void ActuallySetState(LevelState newState, bool missionSpecialDisplayShowDelay)
	{
		// State is stored first because the sprite lookups below index stateSpriteAnis by it.
		state = newState;

		// The quest mission data comes from the location's questMissionId and feeds the UNLOCKED
		// and LOCKED panels.
		MissionData missionData = ( MonoSingleton<App>.Instance as App ).GameDB.GetQuestMission( ( MonoSingleton<App>.Instance as App ).GameDB.GetMapLocation( m_mapLocation.id ).questMissionId );

		bool condition = true;

		// An empty sprite name marks a state with no dot visual, so the marker is turned off.
		if( stateSpriteAnis[( int )state] == string.Empty )
		{
			TurnOnMarker( false );
		}
		else
		{
			TurnOnMarker( true );

			if( newState == LevelState.UNLOCKED )
			{
				if( MarkerMission != null )
				{
					// The fame lock is read before and after UpdateFameLock: locked then unlocked
					// plays the unlock effect, still locked shows the HIDDEN_UNTIL_UNLOCKED
					// sprite.
					bool wasFameLocked = MarkerMission.IsFameLocked;
					MarkerMission.UpdateFameLock();
					if( wasFameLocked && !MarkerMission.IsFameLocked )
					{
						dotSpriteAnim.Play( stateSpriteAnis[( int )state] );
						PlayLevelFameUnlockFX();
					}
					else if( MarkerMission.IsFameLocked )
					{
						dotSpriteAnim.Play( stateSpriteAnis[( int )LevelState.HIDDEN_UNTIL_UNLOCKED] );
					}
					else
					{
						dotSpriteAnim.Play( stateSpriteAnis[( int )state] );
					}
				}
				else
				{
					dotSpriteAnim.Play( stateSpriteAnis[( int )state] );
				}
			}
			else
			{
				dotSpriteAnim.Play( stateSpriteAnis[( int )state] );
			}

		}

		// Every panel is reset before the per-state branch turns on the one it needs.
		if( questMissionActiveGO != null )
		{
			questMissionActiveGO.SetActive( false );
			questMissionUnactiveGO.SetActive( false );

			comingSoomGO.SetActive( false );
		}

		if( newState == LevelState.UNLOCKED )
		{
			shouldAnimate = true;

			if( condition )
			{
				questMissionActiveGO.SetActive( true );

				questMissionActiveLabel.text = StringLocalisation.Localise( missionData.rewardDescription );

				if( MarkerMission != null )
				{
					// For refugee rewards, "TraderCombat" forces the "CWB" icon; otherwise a
					// case-insensitive match against hero names sets the icon to the lower-cased
					// reward id.
					if( MarkerMission.IsQuestMission && missionData.Reward == RewardType.Refugee )
					{
						bool toreplace = false;
						if( missionData.RewardID == "TraderCombat" )
						{
							MarkerMission.Reward.setRewardIconName( "CWB" );
						}
						else
						{
							foreach( string rewardID in ( MonoSingleton<App>.Instance as App ).CharacterManager.heroesNames )
							{
								if( rewardID.ToLower() == missionData.RewardID.ToLower() )
								{
									toreplace = true;
									break;
								}
							}

							if( toreplace )
							{
								MarkerMission.Reward.setRewardIconName( missionData.RewardID.ToLower() );
							}
						}
					}


					// Reads the icon after any override above, so the override wins.
					questMissionActiveIcon.spriteName = MarkerMission.Reward.GetRewardIconName();
				}
				else
				{
					questMissionActiveIcon.enabled = false;
				}



			}

		}
		else if( newState == LevelState.HIDDEN )
		{
			// Hiding the marker also hides its outgoing path when one exists.
			if( pathMarker.path != null )
			{
				pathMarker.path.Hide();
			}
		}
		else if( state == LevelState.LOCKED )
		{
			if( condition )
			{
				bool specialDisplayShown = false;
				// A locked refugee quest outside the "darkwood" region whose reward matches a hero
				// name shows the active panel with the hero icon at once. Otherwise the teaser
				// runs after one second, or immediately when the delay flag is false.
				if( missionData.Reward == RewardType.Refugee && m_mapLocation.id != string.Empty )
				{
					MapRegionData mapRegion = MonoSingleton<App>.Instance.GameDB.GetMapRegion( MonoSingleton<App>.Instance.GameDB.GetMapLocation( m_mapLocation.id ).mapRegion );
					if( mapRegion.id.ToLower() != "darkwood" )
					{
						foreach( string heroName in ( MonoSingleton<App>.Instance as App ).CharacterManager.heroesNames )
						{
							string heroTag = heroName.ToLower();
							if( heroTag == missionData.RewardID.ToLower() )
							{
								specialDisplayShown = true;
								questMissionActiveGO.SetActive( true );
								questMissionActiveLabel.text = StringLocalisation.Localise( missionData.rewardDescription );
								questMissionActiveIcon.spriteName = MissionReward.MissionRewardIconNameFor( heroTag );
								break;
							}
						}
					}
				}

				if( !specialDisplayShown )
				{
					Invoke( "ShowQuestMissionSpecialDisplay", missionSpecialDisplayShowDelay ? 1.0f : 0.0f );
				}
			}

		}
		else if( newState == LevelState.COMINGSOON )
		{
			comingSoomGO.SetActive(true);
			shouldAnimate = true;
		}

		UpdateDynamicMarkerState();
		UpdateCloudMarkerState();
	}

	private void ShowQuestMissionSpecialDisplay()
	{
		// The location id must parse as an integer, or int.Parse throws. Ids below the coming-soon
		// id show the inactive reward panel, and the rest show coming soon.
		int levelId = int.Parse( GetMapLocation().id );
		if( levelId < MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID ) {
			questMissionUnactiveGO.SetActive( true );
			MissionData missionData = ( MonoSingleton<App>.Instance as App ).GameDB.GetQuestMission( ( MonoSingleton<App>.Instance as App ).GameDB.GetMapLocation( m_mapLocation.id ).questMissionId );
			questMissionUnactiveLabel.text = StringLocalisation.Localise( missionData.rewardDescription );
		} else {
			comingSoomGO.SetActive( true );
		}
	}

	public PathMarker GetPathMarker()
	{
		return pathMarker.path;
	}

	public void RevealPath(bool transition)
	{
		pathMarker.path.Reveal( transition );
	}

}
