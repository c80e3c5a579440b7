/*
 * Runs the campaign map scene. Awake collects the quest level markers (reordered by map location
 * id), the cloud markers, the fog and the region name objects, and registers this component as the
 * shared instance. Start then sets each marker's state from where the current quest mission sits
 * in the GameDB chain of map locations. Changes the player should watch, such as a first play or a
 * newly completed mission, are queued as MapAnimation steps that Update runs one at a time, and
 * input is ignored until that queue is empty. A tap selects a nearby marker and opens the matching
 * info panel. The raid button then either opens the map menu for troop selection or goes straight
 * to combat through CmdGoToCombat, which fades the screen and starts the mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapController : MonoBehaviour 
{

    /// <summary>
    /// Name of the child under /Levels that holds the first path marker. Awake finds it with
    /// FindChild, so this must match an existing child name exactly.
    /// </summary>
    public string firstPathName = "Path0-1";

    /// <summary>
    /// Pick radius in world units. ProcessClickOnMap compares squared distances against its square,
    /// so 50 accepts points whose squared distance is under 2500.
    /// </summary>
    public float clickDistance   = 50.0f;
    public float timeToAnimateOnInfoPanel = 0.5f;

    public string treeLevelLocation = "TreeGauge/Label_LevelsValue";

    /// <summary>
    /// Must carry a MapMissionInfoPanel. Awake points that panel's raid button at this object's
    /// RaidButtonClicked, by method name.
    /// </summary>
    [SerializeField] private GameObject m_InfoPanel;
    /// <summary>
    /// Must carry an InfoContent. ShowInfoPanel deactivates the mission and friend panels whenever
    /// a cloud marker is the selection.
    /// </summary>
    [SerializeField] private GameObject m_CloudMarkerInfoPanel;
    [SerializeField] private GameObject m_FriendInfoPanel;
    /// <summary>
    /// Must carry a MapFriendMarker. UpdateFriends spawns one copy for each distinct quest progress
    /// value among the friends.
    /// </summary>
    [SerializeField] private GameObject m_friendMarkerPrefab;
    /// <summary>
    /// Child i-1 of this root is the anchor for friends whose quest progress is i. For example,
    /// progress 4 uses child 3.
    /// </summary>
    [SerializeField] private Transform  m_friendMarkerAnchorsRoot;
    /// <summary>
    /// The friend marker whose panel is open. Whenever a level becomes selected, this is cleared,
    /// and the reverse also holds.
    /// </summary>
    private MapFriendMarker m_selectedFriendMarker;

    [SerializeField] MapTreeButton mapTreeButton;

    private PathMarker firstPathMarker;
    /// <summary>
    /// First-in, first-out animation steps. Update works only on the head, so the order of Enqueue
    /// calls is the play order. While the queue is non-empty, press, drag and click are ignored.
    /// </summary>
    private Queue<MapAnimation> mapAnimations = new Queue<MapAnimation>();
    /// <summary>
    /// Spawned friend marker objects. UpdateFriends destroys them all and empties the list before
    /// it rebuilds.
    /// </summary>
    private List<GameObject> m_friendMarkers = new List<GameObject>(50);

    /// <summary>
    /// Z offset subtracted from a marker's position when centring the camera while a menu is open.
    /// </summary>
    private float infoPanelHeight;

    /// <summary>
    /// After Awake, slot i holds the marker whose location id is i+1, so levelMarkers[0] is
    /// location "1".
    /// </summary>
    private LevelMarkerQuest[] levelMarkers;
    private LevelMarkerCloud[] cloudMarkers;
    private FogMarker[] fogMarkers;
    /// <summary>
    /// Both arrays are searched by object name in GetRegionNameGameObject. Anchors serve as camera
    /// targets; region names are the sprites that get shown.
    /// </summary>
    private GameObject[] regionNameAnchors;
    private GameObject[] regionNames;

    private string vignetteLocation = "Vignette";
    private GameObject vignetteObject;
    /// <summary>
    /// The selected quest marker, dynamic mission dot or cloud marker. It is null when nothing is
    /// selected, and dragging is ignored while it is set.
    /// </summary>
    private LevelMarker m_currentlySelected;
    public LevelMarker SelectedLevel
    {
        get { return m_currentlySelected; }
    }

    /// <summary>
    /// Checked first by RaidButtonClicked. A handler that returns true consumes the click before
    /// any panel or menu change.
    /// </summary>
    public static System.Func<bool> OnInterceptRaidButtonClicked;
    
    /// <summary>
    /// Dereferences MenuManager.Instance directly, so the menu manager has to exist before this
    /// component is enabled.
    /// </summary>
    void OnEnable()
    {
        MissionManager.OnMissionTimeExpired += OnMissionTimeExpired;
        MenuManager.Instance.OnMenuOpenCallback += OnMenuOpen;
        MenuManager.Instance.OnMenuExitCallback += OnMenuExit;
        MissionManager.OnMissionSpawned += OnMissionSpawned;
    }

    void OnDisable()
    {
        // Unsubscribes from the menu manager only while it still exists. The static MissionManager
        // events are removed in every case.
        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.OnMenuOpenCallback -= OnMenuOpen;
            MenuManager.Instance.OnMenuExitCallback -= OnMenuExit;
        }

        MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
        MissionManager.OnMissionSpawned -= OnMissionSpawned;
    }
    
    void Awake () 
    {
        // These reset before the duplicate check, so they also run on a duplicate that is about to
        // be destroyed.
        EnableInputs = true;
        LockSelectedLevel = false;

		if (s_Instance != null && s_Instance != this) 
        {
			// Destroys only this component, not its GameObject. Returning here also skips the
			// event subscription and all scene lookups for the duplicate.
			UnityEngine.Object.Destroy (this);
			return;
		}

        RaidersServer.OnGameModeConnectionChanged += OnGameModeConnectionChanged;

		SetInstance (this);

		// The scene must contain a root object named Levels. Its child markers come back in
		// hierarchy order, which the loop below replaces with id order.
		GameObject allLevels = GameObject.Find ("/Levels");
		LevelMarkerQuest[] allLevelComponents = allLevels.GetComponentsInChildren<LevelMarkerQuest>();
		levelMarkers = new LevelMarkerQuest[allLevelComponents.Length];

		// reorder to reflect the order w/n the GameDB. the selected GO
		// in the menu editor cannot be reordered via its name, 
        // so we do it via ids here!
		foreach (LevelMarkerQuest marker in allLevelComponents) 
        {
			// For a marker named "Level12" this gives "12", so it lands in slot 11. Each id must
			// lie between 1 and the number of markers, or the index falls outside the array.
			string toks = ConvertLevelMarkerGONameToMapLocationID(marker.name);
			int index = int.Parse (toks) - 1;
			levelMarkers[index] = marker;
		}

		// cloud markers. 
		GameObject cloudMarkerParent = GameObject.Find ("/CloudMarkers");
		cloudMarkers = cloudMarkerParent.GetComponentsInChildren<LevelMarkerCloud> ();

		MapMissionInfoPanel mmip = m_InfoPanel.GetComponent<MapMissionInfoPanel> ();
        // The panel calls back by this method name, so renaming RaidButtonClicked breaks the raid
        // button.
        mmip.SetRaidButonTarget(gameObject, "RaidButtonClicked");

		vignetteObject = GameObject.Find (vignetteLocation);
		exSprite vsprite = vignetteObject.GetComponent<exSprite> ();
		// Keeps the vignette's colour but sets alpha to zero. ProcessClickOnMap later only moves
		// it onto the selected marker.
		vsprite.color = new Color (vsprite.color.r, vsprite.color.g, vsprite.color.b , 0.0f);

		Transform startPathTransform = allLevels.transform.FindChild (firstPathName);
		firstPathMarker = startPathTransform.GetComponent<PathMarker>();

		// FindObjectsOfType returns only active FogMarker objects, so fog that is inactive at
		// Awake is never revealed by this class.
		fogMarkers = (FogMarker[])FindObjectsOfType( typeof(FogMarker) );

        regionNameAnchors = GameObject.FindGameObjectsWithTag("RegionNameAnchors");
        regionNames = GameObject.FindGameObjectsWithTag("RegionNames");

        // GoToCombat runs whenever a CmdGoToCombat command executes. OnDestroy removes the
        // listener again.
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdGoToCombat.COMMAND_TYPE, GoToCombat);
    }

    /// <summary>
    /// Deselects only when the expired mission is the one behind the selected marker. Other
    /// expiries leave the selection and its panel alone.
    /// </summary>
    public void OnMissionTimeExpired(Mission expiredMission, MissionSlot slot)
    {
        if(m_currentlySelected != null)
        {
            Mission selectedDynamicMission = m_currentlySelected.MarkerMission;
            if(selectedDynamicMission == expiredMission)
            {
                UnselectCurrentLevel();
            }
        }
    }

    /// <summary>
    /// When another menu opens over the map, the level panel is hidden but the selection is kept,
    /// so OnMenuExit can show it again. A friend selection, in contrast, is cleared completely.
    /// </summary>
    void OnMenuOpen(EntityMenu menu)
    {
        if (menu.m_menuId != MenuManager.eMenus.eMapMenu)
        {
            if (m_currentlySelected != null)
            {
                ShowInfoPanel(false);
            }

            if(m_selectedFriendMarker != null)
            {
                m_selectedFriendMarker.IsMarkerSelected = false;
                m_selectedFriendMarker = null;
                ShowFriendInfoPanel(false, null);
            }
        }
    }

    void OnMenuExit(EntityMenu menu)
    {
        // Runs only when a menu other than the map menu and the special powers menu closes.
        if( menu.m_menuId != MenuManager.eMenus.eMapMenu && menu.m_menuId != MenuManager.eMenus.eCharacterSpecialPowersMenu)
        {
            if(m_currentlySelected != null)
            {
                // If the selected location no longer has a mission, for example because it expired
                // while the menu was open, the selection is dropped instead of reopened.
                if (MonoSingleton<App>.Instance.MissionManager.GetMissionAtMapLocation(m_currentlySelected.GetMapLocation().id) != null)
                {
                    ShowInfoPanel(true);
                }
                else
                {
                    UnselectCurrentLevel();
                }
            }
            else if (m_selectedFriendMarker != null)
            {
                ShowFriendInfoPanel(true, m_selectedFriendMarker);
            }
        }
    }
	
	// Use this for initialization
	void Start ()
    {
        UpdateFriends();

		foreach(LevelMarkerCloud marker in cloudMarkers)
		{
			marker.UpdateStateBasedOnMapRegion();
		}
 
		foreach (LevelMarkerQuest marker in levelMarkers)
		{
			marker.SetSelected(false,true);
            marker.dynamicMissionDot.SetSelected(false,true);
			marker.UpdateCloudMarkerState();
		}

		// Location of the current quest mission, meaning the next one the player has to play.
		MapLocation currentMapLocation = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation();
		MapLocation previousMapLocation = null;
		int missionNumber = 0;

        bool firstTimePlaying = false;
		// If the last completion has not yet been animated, the map is first laid out one location
		// earlier. For example, with current quest "5", the layout treats "4" as current, and
		// CompleteQuestMission later animates 4 to completed and 5 to unlocked.
		if (!MonoSingleton<App>.Instance.MissionManager.HasLastCompletedMissionBeenShownOnTheMap)
		{
			currentMapLocation = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation( currentMapLocation.id );
			// No previous location means the current quest is at the first location, which is
			// treated as a first play. Every marker from there onward is hidden, and the intro
			// sequence replaces the normal layout.
			if( currentMapLocation == null )
			{
				previousMapLocation = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation();
				do
				{
					LevelMarker marker = GetMarkerForThisMapLocation( previousMapLocation );
					marker.ActuallySetState( LevelState.HIDDEN );
					MapLocation next = MonoSingleton<App>.Instance.GameDB.GetNextMapLocation(previousMapLocation.id);
					previousMapLocation = next;
				} while(previousMapLocation != null);

                firstTimePlaying = true;
				MonoSingleton<App>.Instance.MissionManager.OnLastCompletedMissionShownOnTheMap();

				foreach(LevelMarkerCloud marker in cloudMarkers)
				{
					marker.UpdateStateBasedOnMapRegion();
				}

				ScheduleInitialSequence();

                mapTreeButton.gameObject.SetActive(false);

				// missionNumber stays 0 on every other path, including when the id is not numeric.
				int.TryParse( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID, out missionNumber );
			}
		}
		MonoSingleton<App>.Instance.LRPlayer.InitialiseForMap( missionNumber, MonoSingleton<App>.Instance.GameDB.GetMapLocationCount() );
        // On a first play the status bar stays off until Update empties the animation queue and
        // turns it back on.
        MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive( !firstTimePlaying );

		if (!firstTimePlaying)
		{
			firstPathMarker.Reveal(false);

            // Tracks the section limit nearest to the current location, at or before it. The
            // backward walk below fills it in if the current location is not itself a limit.
            MapLocation nextSectionLimit = currentMapLocation.isSectionLimit ? currentMapLocation : null;
	
			previousMapLocation = currentMapLocation;
			while ((previousMapLocation = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation(previousMapLocation.id)) != null)
			{
				LevelMarkerQuest marker = GetMarkerForThisMapLocation(previousMapLocation);

				// All earlier locations are set to completed with their paths revealed instantly
				// (false means no animation).
				marker.ActuallySetState(LevelState.COMPLETED);
				marker.RevealPath(false);

                if (nextSectionLimit == null)
                {
                    nextSectionLimit = previousMapLocation.isSectionLimit ? previousMapLocation : null;
                }
			}

			LevelMarkerQuest currentMarker = GetMarkerForThisMapLocation(currentMapLocation);

			int index = int.Parse(currentMarker.GetMapLocation().id);
			// With a coming-soon id of 20, location 20 shows as coming soon, 21 is hidden and 19
			// is unlocked.
			if(index == MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID)
			{
				currentMarker.ActuallySetState(LevelState.COMINGSOON);
			}
			else if (index > MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID)
			{
				currentMarker.ActuallySetState(LevelState.HIDDEN);
			}
			else
			{
				currentMarker.ActuallySetState(LevelState.UNLOCKED);
			}

			previousMapLocation = currentMapLocation;
			// Every later location starts hidden. The block below then reveals a limited number of
			// them as locked.
			while ((previousMapLocation = MonoSingleton<App>.Instance.GameDB.GetNextMapLocation(previousMapLocation.id)) != null)
			{
				LevelMarkerQuest marker = GetMarkerForThisMapLocation(previousMapLocation);
				marker.ActuallySetState(LevelState.HIDDEN);
			}

            // Skipped at the first marker and when the current location is itself a section limit.
            // Otherwise the GameDB count for nextSectionLimit decides how many locations after
            // that limit are considered, and the count drops for each one considered, whether or
            // not it was still hidden.
            if (GetMarkerForThisMapLocation(currentMapLocation) != levelMarkers[0] && !currentMapLocation.isSectionLimit)
            {
                int numberOfMissionsToShow = MonoSingleton<App>.Instance.GameDB.GetNumQuestMissionsMapLocationToShow(nextSectionLimit);
                MapLocation mapLocationForLocked = nextSectionLimit;
                while ((mapLocationForLocked = MonoSingleton<App>.Instance.GameDB.GetNextMapLocation(mapLocationForLocked.id)) != null && numberOfMissionsToShow > 0)
                {
                    LevelMarkerQuest marker = GetMarkerForThisMapLocation(mapLocationForLocked);
                    int markerIndex = int.Parse(marker.GetMapLocation().id);
                    if (marker.GetState() == LevelState.HIDDEN)
                    {
                        if (markerIndex == MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID)
                        {
                            marker.ActuallySetState(LevelState.COMINGSOON);
                        }
                        else if(markerIndex > MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID)
                        {
                            marker.ActuallySetState(LevelState.HIDDEN);
                        }
                        else
                        {
                            marker.ActuallySetState(LevelState.LOCKED, false);
                        }
                    }
                    numberOfMissionsToShow--;
                }
            }

            foreach (FogMarker fog in fogMarkers)
            {
                // Fog is cleared instantly for every region ordered at or before the current one,
                // and those region names are shown without their animation.
                if (MonoSingleton<App>.Instance.GameDB.GetMapRegion(fog.mapRegion).order <= MonoSingleton<App>.Instance.GameDB.GetMapRegion(currentMapLocation.mapRegion).order)
                {
                    DisplayRegionName(GetRegionNameGameObject(fog.mapRegion, false), false);
                    fog.RemoveFog(false);
                }
            }
	
			if (!MonoSingleton<App>.Instance.MissionManager.HasLastCompletedMissionBeenShownOnTheMap)
			{
				CompleteQuestMission();
			}
			else
			{
				CentreCameraOnMarker(currentMarker.gameObject, false);
			}
		}

		UpdateLevelProgress();
		MonoSingleton<SFXPlayer>.Instance.PlayMusic("MapMusic", true, 2.0f);
    }

    void OnGameModeConnectionChanged(bool connected = true)
    {
        // Only clears the flag. Update sees it on the next frame and rebuilds the friend markers.
        SocialManager.Instance.HasFriendsBeenUpdatedOnTheMapSinceLastDownload = false;
    }

    void UpdateFriendsWhileInMap(bool connected = true)
    {
        // The open friend panel is closed first because its marker is about to be destroyed.
        if (m_FriendInfoPanel.activeSelf)
        {
            ShowFriendInfoPanel(false, null);
        }

        UpdateFriends();
    }

    void UpdateFriends()
    {
        // clear any existing friends.
        for (int i = 0; i < m_friendMarkers.Count; ++i)
        {
            GameObject.Destroy(m_friendMarkers[i]);
        }
        m_friendMarkers.Clear();

        
        var availableFriends = SocialManager.Instance.FacebookFriends;
        // Sorting by ascending quest progress puts friends with equal progress next to each other.
        // The loop relies on this to share one marker per progress value.
        availableFriends.Sort(Sort);

        // Friends with progress 3, 3 and 5 produce two markers, at anchor children 2 and 4. The
        // first marker holds two friends.
        int currentProgressLevel = -1;
        GameObject newFriendMarkerGameObject = null;

        // A negative tavern level skips every friend, though the flag is still set below.
        if (SocialManager.Instance.TavernLevel >= 0)
        {
            foreach (FacebookFriend availableFriend in availableFriends)
            {
                // Friends with zero or negative progress have no anchor and are left off the map.
                if (availableFriend.QuestProgress <= 0)
                {
                    continue;
                }

                MapFriendMarker currentFriendMarker = null;
                int progressLevel = availableFriend.QuestProgress;
                if (progressLevel != currentProgressLevel) // check to see if we need to move onto the next marker
                {
                    currentProgressLevel = progressLevel;

                    Transform friendMarkerAnchor = m_friendMarkerAnchorsRoot.GetChild(currentProgressLevel - 1);
                    if (friendMarkerAnchor == null)
                    {
                        // there aren't valid markers on the map waypoint for a friend on the level specified.
                        continue;
                    }

                    newFriendMarkerGameObject = Instantiate(m_friendMarkerPrefab, friendMarkerAnchor.position, m_friendMarkerPrefab.transform.rotation) as GameObject;
                    newFriendMarkerGameObject.transform.parent = friendMarkerAnchor;

                    m_friendMarkers.Add(newFriendMarkerGameObject);

                    currentFriendMarker = newFriendMarkerGameObject.GetComponent<MapFriendMarker>();
                    currentFriendMarker.OnFriendSelected += OnFriendSelected;
                }

                currentFriendMarker = newFriendMarkerGameObject.GetComponent<MapFriendMarker>();
                currentFriendMarker.AddFriend(availableFriend);
            }
        }

        SocialManager.Instance.HasFriendsBeenUpdatedOnTheMapSinceLastDownload = true;
    }

    // Update is called once per frame
    void Update ()
    {
        // Set every frame so that touches not handled by a UI widget reach this object's OnPress,
        // OnDrag and OnClick.
        UICamera.fallThrough = gameObject;

        // Each frame looks only at the head step. An unstarted step is started after manual camera
        // control is taken away; a finished step is cleared and dequeued.
        if (mapAnimations.Count > 0 && MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar != null)
        {
            m_statusBarTimerStarted = false;
            m_statusBarShowTimer = 2.0f;
            MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetVisible( false );
            MapAnimation currentMapAnimation = mapAnimations.Peek();
            if (currentMapAnimation.IsStarted())
            {
                if (currentMapAnimation.IsFinished())
                {             
                    currentMapAnimation.Clear();
                    mapAnimations.Dequeue();

                    // Once the last step finishes, camera control and the status bar return. The
                    // quest dialog then appears if CompleteQuestMission asked for it.
                    if (mapAnimations.Count == 0)
                    {
                        TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
                        treeCamera.AllowManualcontrol(true);

                        if (!MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.activeSelf)
                        {
                            MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive( true );
                        }
                        MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetVisible( true );

                        if (m_showDialogAfterAnimation)
                        {
                            GetComponent<MapDialogs>().ShowDialogForQuest(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID, MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.IsFameLocked);
                        }
                    }
                }
            }
            else
            {
                if (!m_statusBarTimerStarted)
                {
                    m_statusBarTimerStarted = true;
                }

                if (m_statusBarTimerStarted)
                {
                    m_statusBarShowTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
                    if (m_statusBarShowTimer <= 0.0f)
                    {
                        MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetVisible( true );
                    }
                }

				TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
				if (treeCamera.IsManualcontrol())
				{
					treeCamera.AllowManualcontrol(false);
				}

                currentMapAnimation.Start();
            }
        }

        // Triggered by OnGameModeConnectionChanged or by SocialManager resetting the flag after a
        // new download.
        if(!SocialManager.Instance.HasFriendsBeenUpdatedOnTheMapSinceLastDownload)
        {
            UpdateFriendsWhileInMap();
        }        
    }

    void OnDestroy()
    {
        RaidersServer.OnGameModeConnectionChanged -= OnGameModeConnectionChanged;
        // This static hook outlives the instance, so the shared instance clears it here to keep a
        // later map from calling a handler left over from this one.
        if (s_Instance == this)
        {
            OnInterceptRaidButtonClicked = null;
        }

        // Pending steps receive the same Clear call that finished steps get in Update, then the
        // queue is emptied.
        foreach (MapAnimation mapAnimation in mapAnimations)
        {
            mapAnimation.Clear();
        }
        mapAnimations.Clear();

		// The App singleton may already be gone during teardown, so the command listener is
		// removed only while it exists.
		if (MonoSingleton<App>.Instance != null)
		{
			MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdGoToCombat.COMMAND_TYPE, GoToCombat);
        }
        // Cleared only when this component is the shared instance, not a duplicate destroyed in Awake.
        if (s_Instance == this)
        {
            s_Instance = null;
        }

    }

	/// <summary>
	/// Queues the reveal for the quest just completed. The current quest mission must have a
	/// previous location, which is the completed one.
	/// </summary>
	private void CompleteQuestMission()
	{
        // Marked as shown first, so a later Start lays out the map normally instead of replaying
        // this sequence.
        MonoSingleton<App>.Instance.MissionManager.OnLastCompletedMissionShownOnTheMap();

		MapLocation completedQuestMission = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID );
		LevelMarkerQuest completedQuestMissionMarker = GetMarkerForThisMapLocation( completedQuestMission );
		
		mapAnimations.Enqueue(new MapAnimation(MapAnimationType.FOCUSCAMERA, completedQuestMissionMarker.gameObject));

		MapAnimation map1 = new MapAnimation(MapAnimationType.UPDATEMARKER, completedQuestMissionMarker, LevelState.COMPLETED);
        // The dynamic mission dot changes state at once, not as a queued step.
        completedQuestMissionMarker.dynamicMissionDot.ActuallySetState(LevelState.DYNAMIC_UNLOCKED);
		mapAnimations.Enqueue(map1);

		// When the completed location is the last one before a new region, the camera moves to
		// that region's anchor over 1 second. The region's fog is revealed and its name appears,
		// while cloud states update immediately.
		if( MonoSingleton<App>.Instance.GameDB.IsLastMapLocationBeforeNewRegion( completedQuestMission ) )
		{
			// do this if revealing into a new region.
			List<FogMarker> fogToRemove = new List<FogMarker> ();
			string selectedRegion = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation().mapRegion;
			foreach(FogMarker fog in fogMarkers)
			{
				if(fog.mapRegion == selectedRegion)
				{
					fogToRemove.Add(fog);
				}
			}

			mapAnimations.Enqueue(new MapAnimation (MapAnimationType.FOCUSCAMERA, GetRegionNameGameObject(selectedRegion, true), 1.0f ));
			mapAnimations.Enqueue(new MapAnimation (MapAnimationType.REVEALFOG, fogToRemove));
			mapAnimations.Enqueue(new MapAnimation (MapAnimationType.REGIONNAMEAPPEAR, GetRegionNameGameObject(selectedRegion, false) ));

			foreach ( LevelMarkerCloud cloud in cloudMarkers )
			{
				cloud.UpdateStateBasedOnMapRegion();
			}

			foreach (LevelMarkerQuest marker in levelMarkers)
			{
				marker.UpdateCloudMarkerState();
			}
		}

        // Only a section limit unlocks a look-ahead. Each of the next N locations gets a camera
        // focus and becomes locked, or hidden if it lies past the coming-soon id.
        if (completedQuestMission.isSectionLimit)
        {
            MapLocation mapLocationForLocked = completedQuestMission;
            int numberOfMissionsToShow = MonoSingleton<App>.Instance.GameDB.GetNumQuestMissionsMapLocationToShow( mapLocationForLocked );
            while ((mapLocationForLocked = MonoSingleton<App>.Instance.GameDB.GetNextMapLocation(mapLocationForLocked.id)) != null
                && numberOfMissionsToShow > 0)
            {
                LevelMarker marker = GetMarkerForThisMapLocation(mapLocationForLocked);
                mapAnimations.Enqueue(new MapAnimation(MapAnimationType.FOCUSCAMERA, marker.gameObject));

                LevelState newState = LevelState.LOCKED;
                int markerIndex = int.Parse(marker.GetMapLocation().id);
                if (markerIndex > MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID)
                {
                    newState = LevelState.HIDDEN;
                }

                MapAnimation map2 = new MapAnimation(MapAnimationType.UPDATEMARKER, marker, newState);
                mapAnimations.Enqueue(map2);

                numberOfMissionsToShow--;
            }
        }
		
		LevelMarker currentMarker = GetMarkerForThisMapLocation(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation());
		mapAnimations.Enqueue(new MapAnimation(MapAnimationType.FOCUSCAMERA, currentMarker.gameObject));

		PathMarker selectedPathMarker = completedQuestMissionMarker.GetPathMarker();

		// The path revealed belongs to the completed marker, meaning the path leading on from it.
		MapAnimation anim2 = new MapAnimation(MapAnimationType.REVEALPATH, selectedPathMarker);
		mapAnimations.Enqueue(anim2);

        m_showDialogAfterAnimation = true;
		int index = int.Parse(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation().id );
		// With a coming-soon id of 20, current location 19 becomes unlocked, while 20 or any later
		// location becomes coming soon.
		LevelState curState = (MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID > index ) ? LevelState.UNLOCKED : LevelState.COMINGSOON;

		MapAnimation anim3 = new MapAnimation(MapAnimationType.UPDATEMARKER, currentMarker, curState );
		mapAnimations.Enqueue(anim3);
	}

	/// <summary>
	/// Linear search that compares MapLocation by reference and skips empty slots. It returns null
	/// when no quest marker holds that location.
	/// </summary>
	public LevelMarkerQuest GetMarkerForThisMapLocation(MapLocation mapLocation)
	{
		
		foreach(LevelMarkerQuest marker in levelMarkers)
		{
			if(marker != null && marker.GetMapLocation() == mapLocation)
			{
				return marker;
			}
		}

		return null;
	}

    public void ShowFriendInfoPanel(bool show, MapFriendMarker friendMarker)
    {
        MapFriendInfoPanel mmip = m_FriendInfoPanel.GetComponent<MapFriendInfoPanel>();

        // Showing drops any level selection and hides the map panel. Hiding plays the hide
        // animation and brings the map panel back.
        if (show)
        {
            // disable our selection of level if we currently have one.
            UnselectCurrentLevel();

            MenuManager.Instance.ShowMapPanel(false);

            mmip.Setup(friendMarker);

            if (!m_FriendInfoPanel.activeSelf)
            {
                m_FriendInfoPanel.SetActive(true);
            }

            // The show animation plays only when no friend was already selected. Re-showing for
            // the same friend after a menu closes therefore skips it, while OnFriendSelected
            // clears the old friend first so the animation replays.
            if (m_selectedFriendMarker == null)
            {
                mmip.PlayShowAnimation();
            }
        }
        else
        {
            mmip.PlayHideAnimation();

            MenuManager.Instance.ShowMapPanel(true);
        }
    }

	public void ShowInfoPanel(bool show)
	{
        // A selected cloud marker uses its own panel. Every other case, including no selection,
        // uses the mission panel.
        if (m_currentlySelected != null && m_currentlySelected.Type == LevelMarker.MarkerType.CLOUD)
		{
			InfoContent ic = m_CloudMarkerInfoPanel.GetComponent<InfoContent> ();

            m_InfoPanel.SetActive(false);
            m_FriendInfoPanel.SetActive(false);

			if (show)
			{
				LevelMarkerCloud marker = m_currentlySelected as LevelMarkerCloud;

				m_CloudMarkerInfoPanel.SetActive (true);

                ic.SetInfo(marker.DisplayName, marker.InfoPanelDescription, marker.InfoPanelDescription2, marker.IconName);
				ic.PlayShowAnimation ();
			}
			else
			{
				ic.PlayHideAnimation ();
			}
		}
		else
		{
            MapMissionInfoPanel mmip = m_InfoPanel.GetComponent<MapMissionInfoPanel> ();
			if (show)
			{
                m_FriendInfoPanel.SetActive(false);
                m_InfoPanel.SetActive (true);
				m_CloudMarkerInfoPanel.SetActive (false);

                if (m_currentlySelected != null)
                {
					// The colosseum's location id is no number: it is no coming-soon quest.
					int index = 0;
					int.TryParse( (m_currentlySelected.GetMapLocation () as MapLocation).id, out index );

                    // Only the coming-soon location counts as a locked quest, and the raid button
                    // is hidden for it.
                    bool isLockedQuest = index == MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID;

                    Mission missionAtMapLoc = MonoSingleton<App>.Instance.MissionManager.GetMissionAtMapLocation(m_currentlySelected.GetMapLocation().id);

                    mmip.Setup(missionAtMapLoc, isLockedQuest);
                    mmip.ShowRaidButton(!isLockedQuest);
                }
                else
                {
                    // Used when the panel is shown with no selected marker.
                    mmip.Setup();
                }

				mmip.PlayShowAnimation ();
			}
			else
			{
				mmip.PlayHideAnimation ();
                // With a menu open, the panel is deactivated outright. Otherwise only its raid
                // button is hidden while the hide animation plays.
                if (MenuManager.Instance.HasMenuActive)
                {
                    mmip.gameObject.SetActive(false);
                }
                else
                {
                    mmip.ShowRaidButton(false);
                }
			}
		}
    }

	/// <summary>
	/// First-play intro. The pointer starts at the named anchor, and the camera moves for 3 seconds
	/// to the first region. The region's fog clears and its name appears, then the first path is
	/// revealed and the first marker is unlocked.
	/// </summary>
	private void ScheduleInitialSequence()
	{
		List<FogMarker> fogToReveal = new List<FogMarker> ();
		foreach(FogMarker fog in fogMarkers)
		{
			if(fog.mapRegion == "Darkwood")
			{
				fogToReveal.Add(fog);
			}
		}

		TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
		treeCamera.SetPointerPosition(GetRegionNameGameObject("Dungeon", true).transform.position);

		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.FOCUSCAMERA, GetRegionNameGameObject("Darkwood", true), 3.0f ));
		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.REVEALFOG, fogToReveal));
		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.REGIONNAMEAPPEAR, GetRegionNameGameObject("Darkwood", false) ));
		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.FOCUSCAMERA, firstPathMarker.gameObject));
		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.REVEALPATH, firstPathMarker));
		mapAnimations.Enqueue(new MapAnimation (MapAnimationType.UPDATEMARKER, levelMarkers[0], LevelState.UNLOCKED));
	}

	public bool HasMapAnimationRunning()
	{
        return mapAnimations.Count > 0;
	}

    public void AllowMarkersToPulse(bool bAllowed)
    {
        foreach( LevelMarkerQuest marker in levelMarkers )
        {
            // Applied to every quest marker in id order.
            marker.AllowMarkerPulsing(bAllowed);
        }
    }

    /// <summary>
    /// With anchor true, searches the anchors; otherwise it searches the name sprites. Returns null
    /// when no object has that name.
    /// </summary>
    GameObject GetRegionNameGameObject(string regionName, bool anchor)
    {
        GameObject[] search = anchor ? regionNameAnchors : regionNames;
        foreach (GameObject anchorGameObject in search)
        {
            if (anchorGameObject.name == regionName)
            {
                return anchorGameObject;
            }
        }

        return null;
    }

    public void DisplayRegionName(GameObject go, bool playAnim)
    {
        exSprite spriteToShow = go.GetComponent<exSprite>();
        // Enabling the sprite is what makes the name visible. The optional animation plays at 1.5
        // times speed.
        spriteToShow.enabled = true;

        if (playAnim)
        {
            Animation anim = go.GetComponent<Animation>();
            anim.Play("RegionAppear");
            AnimationState state = anim["RegionAppear"];
            state.speed = 1.5f;
        }
    }	

	/// <summary>
	/// Returns the name from its first digit to the end, so "Level12" gives "12". A name with no
	/// digit keeps position 0 and is returned whole, and the empty string results only from an
	/// empty name.
	/// </summary>
	public static string ConvertLevelMarkerGONameToMapLocationID( string levelMarkerGOName )
	{
		char[] input = levelMarkerGOName.ToCharArray();
		int charPosOfNumberStart = 0;
		for (int i=0; i<input.Length; i++)
		{
			int num;
			if( int.TryParse(input[i].ToString(), out num ) == true )
			{
				charPosOfNumberStart = i;
				break;
			}
		}

			
		if( charPosOfNumberStart < levelMarkerGOName.Length )
		{
			return levelMarkerGOName.Substring(charPosOfNumberStart, levelMarkerGOName.Length - charPosOfNumberStart );
		}

		return string.Empty;
	}

	public void UpdateLevelProgress()
	{
		int index = 0;
		// A non-numeric id leaves index at 0.
		int.TryParse( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID, out index );
		MonoSingleton<App>.Instance.LRPlayer.UpdateStatusBarLevelProgress( index, MonoSingleton<App>.Instance.GameDB.GetMapLocationCount() );
	}	

	public void CentreCameraOnMarkerIfNeeded(GameObject closest)
	{
		GameObject cam = GameObject.Find ("Main Camera");
		float infoPanelOffset = 0.0f;
		if( MenuManager.Instance.MenuState != GameConsts.MenuStates.None)
		{
			infoPanelOffset = infoPanelHeight;
		}

		// The camera recentres only when it is more than 200 units from the marker in z, offset
		// by infoPanelHeight while a menu is open.
		float zDistance = Mathf.Abs(cam.transform.position.z - (closest.transform.position.z - infoPanelOffset));

		if (zDistance > 200.0f)
		{
			CentreCameraOnMarker( closest, true );
		}
	}

	public void CentreCameraOnMarker(GameObject closest, bool transition)
	{
		GameObject cam = GameObject.Find ("Main Camera");
		TreeCamera treeCam = cam.GetComponent<TreeCamera> ();

		float infoPanelOffset = 0.0f;
		if (MenuManager.Instance.MenuState != GameConsts.MenuStates.None)
		{
			infoPanelOffset = infoPanelHeight;
		}

		// The camera is aimed at the marker position shifted back in z by the panel height while a
		// menu is open.
		treeCam.PointTo (new Vector3 (closest.transform.position.x, closest.transform.position.y, closest.transform.position.z - infoPanelOffset), false, true);
	}

	public void OnPress(bool isDown)
	{		
		// Presses are forwarded to TreeCamera only while input is enabled and no map animation is
		// queued.
		if (!EnableInputs || HasMapAnimationRunning ())
		{
			return;
		}

		GameObject cam = GameObject.Find ("Main Camera");
		TreeCamera treeCam = cam.GetComponent<TreeCamera> ();
		treeCam.OnPress (isDown);
	}

	public void OnDrag(Vector2 delta)
	{
		if (!EnableInputs || HasMapAnimationRunning())
		{
			return;
		}

		// While a marker is selected, dragging is ignored so the camera stays on it.
		if (m_currentlySelected != null)
		{
			return;
		}

		GameObject cam = GameObject.Find ("Main Camera");
		TreeCamera treeCam = cam.GetComponent<TreeCamera> ();
		treeCam.OnDrag (delta);
	}

	public void OnClick()
	{
		if (!EnableInputs || HasMapAnimationRunning())
		{
			return;
		}

		// The touch point is projected onto the ground layer named Map, and the resulting world
		// point is used for selection.
		Vector3 screenToTree = NavigationHelper.getGroundPointFromScreen (UICamera.lastTouchPosition, "Map");
		ProcessClickOnMap (screenToTree);
	}

	public void UnselectCurrentLevel()
	{
		// Sound, panel hiding and the map panel only happen if something was selected, but the
		// selection is cleared in every case.
		if (m_currentlySelected != null)
		{
            MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UICancelClick);
			m_currentlySelected.SetSelected (false);
			ShowInfoPanel (false);
            MenuManager.Instance.ShowMapPanel(true);
		}

		m_currentlySelected = null;
	}

	void ProcessClickOnMap(Vector3 worldPos)
	{
		// These checks repeat OnClick's, and add that nothing happens while any menu is open.
		if (!EnableInputs || HasMapAnimationRunning() || MenuManager.Instance.HasMenuActive)
		{
			return;
		}

        // A click farther than clickDistance drops the current selection unless LockSelectedLevel
        // is set. A click within range keeps it, and nothing else happens.
        if (m_currentlySelected != null && !LockSelectedLevel)
        {
            float distance = CombatEntity.GetSqrDistanceBetween(worldPos, m_currentlySelected.transform.position);
            if (distance > clickDistance * clickDistance)
            {
                UnselectCurrentLevel();
            }
        }

		if (m_currentlySelected == null)
		{
			LevelMarker closest = null;
			float closestD = clickDistance;

			// Takes the first marker in range in id order, not the nearest one. The cloud loop
			// below still runs afterwards, so a cloud in range replaces a quest marker found here.
			foreach (LevelMarkerQuest marker in levelMarkers)
			{
				int index = int.Parse( (marker.GetMapLocation() as MapLocation).id ); 

				// A quest marker is selectable when it is not hidden and either has an active
				// mission or is the coming-soon location.
				if (marker != null && (marker.GetState() != LevelState.HIDDEN )
                    && ((marker.HasActiveMission() || (index == MonoSingleton<App>.Instance.GameDB.MissionsGlobal.ComingSoonQuestLocationID))))
				{
                    float sqrDistance = CombatEntity.GetSqrDistanceBetween(worldPos, marker.transform.position);
					if (sqrDistance < closestD * closestD)
					{
						closest = marker;
						break;
					}
				}

                // The dynamic mission dot beside each quest marker is checked separately and can
                // be selected on its own.
                if (marker != null && marker.dynamicMissionDot.HasActiveMission())
                {
                    float sqrDistance = CombatEntity.GetSqrDistanceBetween(worldPos, marker.dynamicMissionDot.transform.position);
                    if (sqrDistance < closestD * closestD)
                    {
                        closest = marker.dynamicMissionDot;
                        break;
                    }
                }
			}

			foreach (LevelMarkerCloud marker in cloudMarkers)
			{
				if (marker.GetState() == LevelState.HIDDEN)
					continue;

                float sqrDistance = CombatEntity.GetSqrDistanceBetween(worldPos, marker.transform.position);
				if (sqrDistance < closestD * closestD)
				{
					closest = marker;
					break;
				}
			}

			// check if there's a selectable marker close by.
			if (closest != null)
			{
				// select it
				m_currentlySelected = closest;
				// The vignette follows the selection, so it sits on the newly selected marker.
				vignetteObject.transform.position = m_currentlySelected.transform.position;

				// centre on the marker.
				CentreCameraOnMarker (closest.gameObject, true);

				// enable its material & collider. anim.
				m_currentlySelected.SetSelected (true);
				ShowInfoPanel (true);
                
                MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIItemClicked);

                // if a friend is currently selected then unselect them.
                if (m_selectedFriendMarker != null)
                {
                    m_selectedFriendMarker.IsMarkerSelected = false;
                    m_selectedFriendMarker = null;
                    ShowFriendInfoPanel(false, null);
                }
 
                // The map panel stays hidden while a level info panel is open.
                // UnselectCurrentLevel brings it back.
                MenuManager.Instance.ShowMapPanel(false);
			}

            // if the info panel is visible and we don't have a current selection (quest or tavern), hide it' change back to the quest info panel.
            if (m_FriendInfoPanel.activeSelf && m_currentlySelected == null && m_selectedFriendMarker != null)
            {
                m_selectedFriendMarker.IsMarkerSelected = false;
                m_selectedFriendMarker = null;
                ShowFriendInfoPanel(false, null);
            }
		}
	}

    public void EnableMapTreeButton(bool enable)
    {
        mapTreeButton.gameObject.SetActive(enable);
    }

    void RaidButtonClicked()
    {
        // The hook runs first, and a true result cancels the click completely.
        if (OnInterceptRaidButtonClicked != null && OnInterceptRaidButtonClicked())
        {
            return;
        }

        ShowInfoPanel(false);

		int numberIndex = 0;

		// This is the current quest's location, not the selected marker's. With a threshold of 3
		// and the current quest at "3", a quest mission opens troop selection, while a dynamic
		// mission needs 4 and so goes straight to combat.
		int.TryParse( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID, out numberIndex);

        int minMissionLocIDToShowTroopSelect = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.minMissionLocIDToShowTroopSelect;
        if (!SelectedLevel.GetActiveMission().IsQuestMission)
        {
            minMissionLocIDToShowTroopSelect++;
        }

        if (numberIndex >= minMissionLocIDToShowTroopSelect)
        {
			MenuData md = new MenuData();
			md.DataObject = gameObject;
			md.TriggerGameObject = gameObject;

            MenuManager.Instance.ShowMenu(MenuManager.eMenus.eMapMenu, md);
        }
        else
        {
            // Below the threshold, the army is filled automatically and combat starts at once.
            MonoSingleton<App>.Instance.ArmyManager.AutoFillArmy( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData );
            CmdGoToCombat cmdGoToCombat = new CmdGoToCombat();
            cmdGoToCombat.SelectedLevel = MapController.GetInstance().SelectedLevel;
            cmdGoToCombat.Execute();

			// Every UICamera is disabled so no UI input is taken during the move to combat.
			UICamera[] cameraToDisable = FindObjectsOfType<UICamera>();
			foreach (UICamera camera in cameraToDisable)
			{
				camera.enabled = false;
			}
        }
    }

    /// <summary>
    /// Called through the command listener registered in Awake. Input stops, and the screen fades
    /// over 1 second before OnFadeFinished starts the mission.
    /// </summary>
    public void GoToCombat(Command cmd)
    {
        EnableInputs = false;
        MenuManager.Instance.FadeScreen(true, 1.0f, OnFadeFinished);
    }

    void OnFadeFinished()
    {
        // Uses the selected marker's location id, so a selection must still exist when the fade
        // ends.
        MonoSingleton<App>.Instance.MissionManager.StartMission(SelectedLevel.GetMapLocation().id);
    }

    public void Debug_CompleteQuestMission()
    {
        CompleteQuestMission();
    }

    private int Sort(FacebookFriend fbFriend1, FacebookFriend fbFriend2)
    {
        // Ascending by quest progress. UpdateFriends relies on this order to group friends.
        return fbFriend1.QuestProgress.CompareTo(fbFriend2.QuestProgress);
    }

    void OnFriendSelected(MapFriendMarker marker)
    {
        // The previous friend is deselected and its panel hidden first, so the show animation
        // plays again for the new one.
        if (m_selectedFriendMarker != null)
        {
            m_selectedFriendMarker.IsMarkerSelected = false;
            m_selectedFriendMarker = null;

            ShowFriendInfoPanel(false, null);
        }

        marker.IsMarkerSelected = true;
        ShowFriendInfoPanel(true, marker);

        m_selectedFriendMarker = marker;
    }

	/// <summary>
	/// While true, a click far from the selected marker no longer deselects it.
	/// </summary>
	public bool LockSelectedLevel
	{
		get;
		set;
	}

    /// <summary>
    /// Checked by OnPress, OnDrag, OnClick and ProcessClickOnMap. Awake sets it to true and
    /// GoToCombat sets it to false.
    /// </summary>
    public bool EnableInputs
    {
        get;
        set;
    }

	/// <summary>
	/// Finds the quest marker whose dynamic mission dot holds the spawned mission. It labels that
	/// dot with the localised reward name, refreshes the marker and stops at the first match.
	/// </summary>
	private void OnMissionSpawned(Mission m, MissionSlot slot)
    {
		for(int i = 0; i < levelMarkers.Length; i ++)
		{
			if(levelMarkers[i] != null && levelMarkers[i].dynamicMissionDot.HasActiveMission())
			{
				Mission mission = MonoSingleton<App>.Instance.MissionManager.GetMissionAtMapLocation(levelMarkers[i].dynamicMissionDot.GetMapLocation().id);
				
				if(mission == m)
				{
					levelMarkers[i].dynamicMissionDot.SetLabel(StringLocalisation.Localise(m.Reward.RewardName));
					levelMarkers[i].UpdateDynamicMarkerState();
					return;
				}
			}
		}
    }



    /// <summary>
    /// Shared instance, set in Awake and cleared in OnDestroy only by the owning component.
    /// GetInstance returns null before Awake or after destruction.
    /// </summary>
    static MapController s_Instance = null;
    static void SetInstance( MapController cc )
    {
        s_Instance = cc;
    }
    public static MapController GetInstance()
    {
        return s_Instance;
    }


    /// <summary>
    /// While a step is starting, Update resets the timer to 2 seconds and counts it down with
    /// GameTimer, then shows the status bar once it reaches zero.
    /// </summary>
    bool m_statusBarTimerStarted = false;
    float m_statusBarShowTimer = -1.0f;
    /// <summary>
    /// Set by CompleteQuestMission. Update reads it when the animation queue empties, to decide
    /// whether to show the current quest's dialog.
    /// </summary>
    bool m_showDialogAfterAnimation = false;
}
