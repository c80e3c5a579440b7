using UnityEngine;
using System.Collections.Generic;

public class TreeStructure : MonoBehaviour, ISavable
{
   	private struct Trackers
	{
		public ObjectTracker TrunkBase;
		public ObjectTracker TrunkTop;
		public ObjectTracker Canopy;
		public ObjectTracker ScrollLimitUpper;
		public ObjectTracker ScrollLimitLower;

		public List<ObjectTracker> Characters;
		public List<ObjectTracker> TrunkSections;
		public List<ObjectTracker> Grids;

		public ObjectTracker GetTopTrunkSection()
		{
			// Throws if no sections exist yet.
			return TrunkSections[TrunkSections.Count - 1];
		}

		// Create tracker objects
		public void CreateTrackers()
		{
			TrunkBase = new ObjectTracker();
			TrunkTop = new ObjectTracker();
			Canopy = new ObjectTracker();

			ScrollLimitUpper = new ObjectTracker();
			ScrollLimitLower = new ObjectTracker();

			Characters = new List<ObjectTracker>();
			TrunkSections = new List<ObjectTracker>();
			Grids = new List<ObjectTracker>();
		}

		// Remove all tracker references
		public void ClearTrackers()
		{
			TrunkBase.Clear();
			TrunkTop.Clear();
			Canopy.Clear();

			ScrollLimitUpper.Clear();
			ScrollLimitLower.Clear();

			int num = Characters.Count;
			for (int i = 0; i < num; i++)
			{
				Characters[i].Clear();
			}
			Characters.Clear();

			num = TrunkSections.Count;
			for (int i = 0; i < num; i++)
			{
				TrunkSections[i].Clear();
			}
			TrunkSections.Clear();

			num = Grids.Count;
			for (int i = 0; i < num; i++)
			{
				Grids[i].Clear();
			}
			Grids.Clear();
		}

		// Find a avatar object in the list and remove it
		public void RemoveCharacter(GameObject avatarobj)
		{
			int num = Characters.Count;
			for (int i = 0; i < num; i++)
			{
				ObjectTracker track = Characters[i];
				if (track.m_Obj == avatarobj)
				{
					// Removes only the first tracker holding this object.
					Characters.Remove(track);
					break;
				}
			}
		}

		// Set the scroll limit positions
		public void SetScrollLimitLower(GameObject limit)
		{
			FixObjectPosForBuildingsParallax(limit);
			ScrollLimitLower.Set(limit);
		}
		public void SetScrollLimitUpper(GameObject limit)
		{
			FixObjectPosForBuildingsParallax(limit);
			ScrollLimitUpper.Set(limit);
		}

		/// <summary>
		/// Divides the position by the Buildings layer's parallax speed so the limit lines up with
		/// that layer; a zero speed sets that axis to 0.
		/// </summary>
		private void FixObjectPosForBuildingsParallax(GameObject obj)
		{
			ParallaxCamera2 parallaxCamera = ParallaxCamera2.Get();
			if (null != parallaxCamera)
			{
				Transform objTransform = obj.transform;
				Vector2 layerSpeed = parallaxCamera.GetLayerSpeed("Buildings");
				float invX = layerSpeed.x != 0.0f ? 1.0f / layerSpeed.x: 0.0f;
				float invY = layerSpeed.y != 0.0f ? 1.0f / layerSpeed.y : 0.0f;
				objTransform.position = new Vector3(objTransform.position[0] * invX, objTransform.position[1] * invY, objTransform.position[2]);
			}
		}
	}

	private class ObjectTracker
	{
		public GameObject m_Obj;

		public ObjectTracker()
		{
		}
		
		public ObjectTracker(GameObject obj) : this()
		{
			m_Obj = obj;
		}

		public void Clear()
		{
			m_Obj = null;
		}

		public void Set(GameObject obj)
		{
			m_Obj = obj;
		}

		public Vector3 GetObjectPos()
		{
			return (null != m_Obj) ? m_Obj.transform.position : Vector3.zero;
		}

		public void MoveObject(Vector3 vOffset)
		{
			if(null != m_Obj)
			{
				m_Obj.transform.localPosition += vOffset;
			}
		}
		
		public void ActivateObject(bool bActive)
		{
			if(null != m_Obj)
			{
				m_Obj.SetActive(bActive);
			}
		}
	}
	
	// Each element of the tree is tracked BECAUSE it scrolls.  The trackers store handy access to objects for repositioning
	private Trackers m_Trackers;

	// Tree piece consts
	const int kNumTrunkSectionVariants = 2;
	const float kfTrunkBaseH = 380.0f;
	const float kfTrunkSectionH = 360.0f;
	const float kfTrunkTopH = 492.0f;
	const float kfCanopyH = 1458.0f;
	const float kfTrunkSectionPushBehind = 0.01f;

	const float kfTreeGrowShowTotalDuration = 15.1f;
	const float kfWakabaEatAndBurpDuration = 7;
	const float kfTrunkGrowthDuration = 8.1f;
	const float kfWakabaEatDuration = 2.7f;
	const float kfWakabaBurpDuration = 4.3f;
	const float kfMoveCamera = 1.5f;
	const float kfTreeGrowCurtainCallDuration = 5.0f;

	// position of the bottom trunk
	private Vector3 m_vInitialTrunkPos;

	private int m_NumTrunkSections;
	public GameObject m_TrunkSectionPrefab;
	//keeping serialized so we can reset it to the path in grid controller
  	[SerializeField]
	private GameObject m_GridPrefab;
	// reference to hero grid movc
  	[SerializeField]
	private GameObject m_HeroGridPrefab;
 	
	private PlaceOfInterest m_TreeEntranceSteps;	// object referring to the locale at the base of the tree
	private int m_initialTrunkSections = 3;			// Initial height for the tree

	// list of variants on the trunk sections
	private List<int> m_TrunkVariants = new List<int>();

	// Below are set of classes used to make up the path locales on the tree
	private PathLocale m_TreeBottomLocale = new PathLocale();
	private List<PathLocale> m_FloorLocales = new List<PathLocale>(); 
	private CanopyLocale m_CanopyLocale = new CanopyLocale();

	private TrunkGrowthState m_GrowthState;
	private float m_fTrunkGrowthTimer;
	private float m_fTrunkGrowthProgress;

	private GameObject m_TreeGrowEffectCanopy;
	private GameObject m_TreeGrowEffectTrunk;
	private GameObject m_TreeGrowEffectWakaba;
	[SerializeField]
	private GameObject m_TreeGrowEffectCanopyPrefab;
	[SerializeField]
	private GameObject m_TreeGrowEffectTrunkPrefab;
	[SerializeField]
	private GameObject m_TreeGrowEffectWakabaPrefab;

	// Buildings and character location manager
	private BuildingGraph m_BuildingGraph = null;

	private List<TreeCollectable> m_collectables = new List<TreeCollectable>(); // all called collectables
	private List<TreeCollectable> m_emptySlots = new List<TreeCollectable>(20); // sufficient capacity to find an empty slot (max of 20)
	private List<TreeCollectable> m_spawnedCollectables = new List<TreeCollectable>(20); // list to return what was spawned
	public List<TreeCollectable> Collectables { get { return m_collectables; } } // accessor to manage stiuff from lua

#region Spawning
	protected System.DateTime m_lastCollectableSpawned;
	private bool m_enableCollectableSpawning = false;
	private int m_numCollectableToSpawn = 0;


	public bool EnableCollectableSpawning
	{
		get { return m_enableCollectableSpawning; }
		set
		{
			// The spawn timer restarts only when spawning goes from off to on, so time spent
			// disabled does not count toward spawns.
			if(!m_enableCollectableSpawning && value)
				m_lastCollectableSpawned = MonoSingleton<App>.Instance.GameTimer.GetTime();

			m_enableCollectableSpawning = value;
		}
	}
#endregion Spawning


#region Dynamic path locales

	private enum TrunkGrowthState
	{
		Grown,

		PreEat,
		WakabaEat,
		WakabaBurp,
		PreGrow,
		Growing,
		CurtainCall
	}

#endregion Dynamic path locales

#region Tree growth

	public bool IsGrowing
	{
		get 
		{ 
			return m_GrowthState != TrunkGrowthState.Grown; 
		}
	}

	public static System.Action<int> OnTreeGrowth;
	public static System.Action OnTreeGrowCompled;

	/// <summary>
	/// Returns the current level of the tree.
	/// </summary>
	/// <returns>The current level of the tree.</returns>
	public int TreeLevel
	{
		get
		{
			// Level counts sections beyond the initial height, so a fresh tree is level 0.
			return m_NumTrunkSections - m_initialTrunkSections;
		}
	}

	/// <summary>
	/// Returns the current number of floors on the tree.
	/// </summary>
	/// <returns>The current number of floors on the tree.</returns>
	public int TreeNumFloors
	{
		get
		{
			return m_NumTrunkSections;
		}
	}

#endregion Tree growth

#region UnityInterface

	void Awake()
	{
		m_Trackers.CreateTrackers();

		m_BuildingGraph = MonoSingleton<TreeManager>.Instance.BuildingGraph;

		// Populate our list of collectables since they are predesigned and at the moment "not" generated at runtime
		m_collectables = new List<TreeCollectable>((TreeCollectable[])Object.FindObjectsOfType(typeof(TreeCollectable)));

		// Deactivate them all because they will get activated by the t spawner  
		foreach (TreeCollectable TC in m_collectables)
		{
			TC.gameObject.SetActive(false);
		}

		m_lastCollectableSpawned = MonoSingleton<App>.Instance.GameTimer.GetTime();

		MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdPickupTreeCollectable.COMMAND_TYPE, PickupCollectable);

		EnableCollectableSpawning = true;

		EnableTreeGrow = true;
	}

	void OnDestroy()
	{
		if(MonoSingleton<App>.Instance != null)
		{
			MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdPickupTreeCollectable.COMMAND_TYPE, PickupCollectable);
		}
	}

	public void Initialise(bool bFirstGame)
	{
		// Find all of the tree scene elements retaining references to them all
		FindTreeSceneElements();

		// The initial trunk gets destroyed!
		GameObject initialTrunk = GameObject.Find("TrunkSection");
		if(null != initialTrunk)
		{
			m_vInitialTrunkPos = initialTrunk.transform.position;
			Destroy(initialTrunk);
		}

		// On initial creaqtion the variable is the value for how tall the tree should appear... subsequent calls
		// to initialise use the tree height as it left off
		if(bFirstGame)
		{
			m_NumTrunkSections = m_initialTrunkSections;
		}
		// The current count is kept and then reset to zero because CreateTrunkSection places each
		// section by m_NumTrunkSections and increments it.
		int numsections = m_NumTrunkSections;

		// Recreate the trunk
		m_NumTrunkSections = 0;
		for(int i = 0; i < numsections; ++i)
		{
			CreateTrunkSection(false);
		}

		// Need to move up the canopy and top of the tree, for when we respawn scenes
		MoveTopOfTree(new Vector3(0.0f, kfTrunkSectionH * (numsections-1), 0.0f), false);

		m_BuildingGraph.Initialise(bFirstGame);

		ShowTrunkBuildingPlacementGrid(false);

		// Set up the locales (atm do after buildings are loaded so can connect it all up)
		SetupLocales();

		if (!SocialManager.Instance.IsSpectatorMode)
		{
			// spawns collectables and loaded locally
			SpawnCollectable(ECollectableType.None, m_numCollectableToSpawn);
			m_numCollectableToSpawn = 0;
			UpdateCollectables();
		}
	}

	public void Finalise()
	{
		// Clear trackers to all level objects
		m_Trackers.ClearTrackers();

		m_BuildingGraph.Finalise();

		ClearLocales();

		m_TreeEntranceSteps = null;
	}

	public void Reset()
	{
		Finalise();
	}

	public void OnUpdate()
	{
		// Handle tree growth level
		UpdateTrunkGrowth();
		// Proper switch for spectator
		if (!SocialManager.Instance.IsSpectatorMode)
		{
			// Update collectable spawning
			UpdateCollectables();
		}

		m_BuildingGraph.OnUpdate();
	}

	private void UpdateCollectables()
	{
		if (EnableCollectableSpawning)
		{
			// returns time in mins
			float secondsSince = MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_lastCollectableSpawned);

			int sectionId = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID);
			MapSectionData SectionData = MonoSingleton<App>.Instance.GameDB.GetMapSection(sectionId);

			//number of collectables to spawn
			int numToSpawn = (int)(secondsSince / SectionData.TreeCollectableSpawningTime);

			// The timer resets only when something actually spawned, so with every slot full the
			// elapsed time keeps building up.
			if (numToSpawn > 0 && SpawnCollectable(ECollectableType.None, numToSpawn).Count > 0)
			{
				m_lastCollectableSpawned = MonoSingleton<App>.Instance.GameTimer.GetTime();
			}
		}

	}

	public int GetActiveCollectablesAmount()
	{
		int amount = 0;
		for (int i = 0; i < m_collectables.Count; ++i)
		{	
			if (m_collectables[i].gameObject.activeSelf)
			{
				amount += m_collectables[i].Amount;
			}
		}
		
		return amount;
	}

	public int GetNumActiveCollectables()
	{
		int numActiveCollectables = 0;
		for (int i = 0; i < m_collectables.Count; ++i)
		{ 
			if (m_collectables[i].gameObject.activeSelf)
			{ 
				numActiveCollectables++; 
			}
		}

		return numActiveCollectables;
	}

	public List<TreeCollectable> SpawnCollectable(ECollectableType type)
	{
		return SpawnCollectable(type, 1);
	}

	// Create upto a number of collectables maxing out at the max
	public List<TreeCollectable> SpawnCollectable(ECollectableType type, int numToSpawn)
	{
		m_emptySlots.Clear();
		m_spawnedCollectables.Clear();

		for (int i = 0; i < m_collectables.Count; ++i)
		{
			if (!m_collectables[i].gameObject.activeSelf)
			{
				if (type == ECollectableType.None || m_collectables[i].Type == type)
				{
					// ok, we have an empty slot
					m_emptySlots.Add(m_collectables[i]);
				}
			}
		}

		// The loop runs at most maxSimultaneousSpawns times, and each turn recounts active ones,
		// so a large request still stops at the cap.
		for (int i = 0; i < numToSpawn && i < MonoSingleton<App>.Instance.GameDB.TreeCollectableData.maxSimultaneousSpawns; ++i)
		{
			//Need to figure it if is needed now to stop spawning collectables... now do a safety check
			int numCollectablesOnTree = GetNumActiveCollectables();

			if (numCollectablesOnTree < MonoSingleton<App>.Instance.GameDB.TreeCollectableData.maxSimultaneousSpawns && m_emptySlots.Count > 0)
			{
				// test so we can return results
				TreeCollectable treeCollectable = m_emptySlots[Random.Range(0, m_emptySlots.Count)];

				// Removing the chosen slot stops the same collectable being picked twice in one
				// call.
				m_emptySlots.Remove(treeCollectable);

				treeCollectable.gameObject.SetActive(true);

				// If tree collectable isn't prefab based and has no forwarding we need to add it dynamically
				if (treeCollectable.GetComponent<UIForwardEvents>() == null)
				{
					UIForwardEvents forwardEvents = treeCollectable.gameObject.AddComponent<UIForwardEvents>();
					forwardEvents.onPress = true;
					forwardEvents.onDrag = true;
					// Note: there doesn't seem to be a onDragStart, so I'm using doubleclick, it gets corrected later with a screen area threshold
					forwardEvents.onDoubleClick = true;
					forwardEvents.onDrop = true;

					forwardEvents.target = Camera.main.gameObject;
				}

				m_spawnedCollectables.Add(treeCollectable);
			}
		}

		return m_spawnedCollectables;
	}

	/// <summary>
	/// event handling player pickup command
	/// Gives food to the player and tells food mgr how much was given
	/// </summary>
	/// <param name="command"></param>
	public void PickupCollectable(Command command)
	{
		if (Draggable.Instance == null)
		{
			CmdPickupTreeCollectable cmd = (command as CmdPickupTreeCollectable);
			GameObject fx = FxManager.Instance.CreateCollectPopFx(CollectFxType.FoodCraft, cmd.Collectable.Amount);
			// The effect is pulled 150 units toward the camera along z so it draws in front of the
			// collectable.
			fx.transform.position = cmd.Collectable.transform.position - Vector3.forward * 150f;

			MonoSingleton<App>.Instance.LRPlayer.Currencies.GainCurrency(
				Currencies.Type.Food,
				cmd.Collectable.Amount,
				Currencies.IncomeContext.TreeCollectable,
				"Food_TreeCollectable",
				-1,
				true);
			cmd.Collectable.gameObject.SetActive(false);
			
			if (OnTreeFoodCollected != null)
				OnTreeFoodCollected(cmd.Collectable.Amount);
			
		}
	}

	public static System.Action<int> OnTreeFoodCollected;

#endregion UnityInterface

	// Locate all special tagged object in scene
	private void FindTreeSceneElements()
	{
		GameObject goTreeEntranceSteps = GameObject.FindWithTag("TreeScene_TreeEntranceSteps");
		if(null != goTreeEntranceSteps)
		{
			m_TreeEntranceSteps = new PlaceOfInterest(goTreeEntranceSteps, 17u);
		}

		m_Trackers.TrunkBase.Set(GameObject.FindWithTag("TreeScene_RootGround"));
		m_Trackers.TrunkTop.Set(GameObject.FindWithTag("TreeScene_TrunkTop"));
		m_Trackers.Canopy.Set(GameObject.FindWithTag("TreeScene_Canopy"));
		m_Trackers.SetScrollLimitUpper(GameObject.FindWithTag("TreeScene_ScrollLimitUpper"));
		m_Trackers.SetScrollLimitLower(GameObject.FindWithTag("TreeScene_ScrollLimitLower"));

		m_Trackers.TrunkSections.Clear();

		m_CanopyLocale.SetUnityObject(m_Trackers.Canopy.m_Obj);
	}

	//Accessors
	public int NumTrunkSections { get{ return m_NumTrunkSections; } }
	public static float GetTrunkSectionHeight() { return kfTrunkSectionH; }

	
	public Vector3 GetTrunkBasePosition()
	{
		return GetTrunkSectionPosition(0);
	}

	private Vector3 GetTrunkTopPosition()
	{
		return m_Trackers.TrunkTop.GetObjectPos();
	}
	public Vector3 GetTrunkSectionPosition(int section)
	{
		Vector3 sectionPos = m_vInitialTrunkPos;
		sectionPos.y += kfTrunkSectionH * section;
		return sectionPos;
	}

	private void CreateTrunkSection(bool bForGrowing)
	{
		// From the storage of the initial trunk position and a section size calculate where we should put the base of the trunk section
		// The storage needs to be retained to calculate LOOOOOOOOOOOOOONG term changes in position due to new trunk section sizes being added to the base of the
		// tress and the whole lot having to get sprung up the screen.
		Vector3 sectionpos = GetTrunkSectionPosition(bForGrowing ? (m_NumTrunkSections - 1) : m_NumTrunkSections);

		//Note: push the new trunk section behind the current one as we scale it from its base in growth, so when we pop in the next trunk the scaled in trunk shouldn't obscure it
		if(bForGrowing)
		{
			sectionpos.z += kfTrunkSectionPushBehind;
		}

		// Create a tree
		GameObject trunkpiece = Instantiate(m_TrunkSectionPrefab, sectionpos, m_TrunkSectionPrefab.transform.rotation) as GameObject;
		int variant;
		// Saved variants are reused by section index so a reloaded tree looks the same; only
		// sections beyond the saved list pick a new random variant and append it.
		if(m_TrunkVariants.Count > m_NumTrunkSections)
		{
			variant = m_TrunkVariants[m_NumTrunkSections];
		}
		else
		{	
			variant = FGRandom.GetRandomIntExcludingMax(0, kNumTrunkSectionVariants);
			m_TrunkVariants.Add(variant);
		}
		
		string spriteId = string.Format("Trunktile_{0}", variant.ToString("d2"));
		exSprite sprite = trunkpiece.GetComponent<exSprite>();
		int iSpriteIndex = sprite.atlas.GetIndexByName(spriteId);
		
		sprite.SetSprite (sprite.atlas, iSpriteIndex, true);
		sprite.Commit ();

		ObjectTracker track = new ObjectTracker(trunkpiece);
		m_Trackers.TrunkSections.Add(track);
		
		// Create a building Grid
		// Note: the grid (for building placement) will appear on the *next* trunk growth and the add/build panel still shows
		Vector3 trunkgridpos = GetTrunkSectionPosition(m_NumTrunkSections);
		//Note: push the new grid behind the current one as we scale it from its base in growth, so when we pop in the next one the scaled in grid
		// shouldn't obscure it
		trunkgridpos.z -= 0.02f;

		GameObject trunkGrid = Instantiate(m_GridPrefab, trunkgridpos, m_GridPrefab.transform.rotation) as GameObject;
		
		track = new ObjectTracker(trunkGrid);
		track.ActivateObject(false);
		m_Trackers.Grids.Add(track);

		// The count is raised only after the section and its grid are placed, since both positions
		// above use the old count.
		m_NumTrunkSections++;
		
		if(bForGrowing )
		{
			if (OnTreeGrowth != null)
				OnTreeGrowth(m_NumTrunkSections - m_initialTrunkSections);
		}
	}
	/// <summary>
	/// Trunk top and canopy keep their z and move only in x and y; the upper scroll limit takes the
	/// full offset. The newest section and everything on the canopy move only while growing.
	/// </summary>
	private void MoveTopOfTree(Vector3 vOffset, bool bForGrowing)
	{
		m_Trackers.TrunkTop.MoveObject(new Vector3(vOffset.x, vOffset.y, 0));
		m_Trackers.Canopy.MoveObject(new Vector3(vOffset.x, vOffset.y, 0));
		m_Trackers.ScrollLimitUpper.MoveObject(vOffset);

		if(bForGrowing)
		{
			m_Trackers.GetTopTrunkSection().MoveObject(vOffset);

			m_CanopyLocale.MoveCanopyAndEverythingOnIt(vOffset);
		}
	}

	public bool EnableTreeGrow
	{
		get ;
		set ;
	}

	public void GrowTree()
	{
		if (EnableTreeGrow)
		{
			// Disable the dynamic missions while a growth is happening
			bool oldDynamicMissionState = MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions;
			if ( oldDynamicMissionState )
			{
				MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = false;
			}

			// Remove active mission
			MonoSingleton<App>.Instance.MissionManager.RemoveUnactiveDynamicMission(RewardType.Acorn);
			StartGrowingTrunk();

			// Enable the dynamic missions again once the growth is started
			if ( oldDynamicMissionState )
			{
				MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = true;
			}
		}
	}
	
	private void StartGrowingTrunk()
	{
		// Disable the 2d gui layer to keep it from being zoomed.  (Tween tools will take care of zoom anyway)
		Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer("2D GUI") & System.Int32.MaxValue));
		
		// prevent inputs from commands allowing the user to push the other buttons
		MonoSingleton<App>.Instance.CommandManager.EnableCommands = false;

		//disable the bottom hud
		MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive(false);
		MenuManager.Instance.ShowMapPanel(false);

		MonoSingleton<SFXPlayer>.Instance.PlaySting("TreeGrowSting","TreeMusic", true);

		MonoSingleton<SFXPlayer>.Instance.SoloChannels(new List<ESFXCategory>() { ESFXCategory.TreeGrowthCutScene });

		Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
		Camera.main.GetComponent<TreeCamera>().ZoomIn(MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().GetWakaba().GetController().transform.position);
		// StartWakabaEat always returns true, so growth always begins in PreEat.
		if(StartWakabaEat())
		{
			m_GrowthState = TrunkGrowthState.PreEat;
		}
		else
		{
			m_GrowthState = TrunkGrowthState.PreGrow;
		}
		
		// grow another level
		CreateTrunkSection(true);

		m_fTrunkGrowthTimer = 0;
		StartTreeGrowthParticles();

		m_BuildingGraph.AddFloor();
		RebuildLocaleForFloor((uint)m_NumTrunkSections);
	}

	private bool StartWakabaEat()
	{
		AcornController acorn = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().GetAcorn().GetComponent<AcornController>();
		acorn.Grow();

		MonoSingleton<SFXPlayer>.Instance.PlaySFX("WakabaEat");
		MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().GetWakaba().Avatar.PlayAnimation("Eat");
		return true;
	}

	private void StartTreeGrowthParticles()
	{
		m_TreeGrowEffectCanopy = Instantiate(m_TreeGrowEffectCanopyPrefab) as GameObject;
		m_TreeGrowEffectCanopy.transform.parent = m_Trackers.Canopy.m_Obj.transform;
		m_TreeGrowEffectCanopy.transform.localPosition = Vector3.zero;

		// for the trunk..the trunk prefab is made up of two orientations while they are both connected to the single trunk gameobject
		// we must select which one to use (the left or right) in the system - the hotspot position is different to both and are what make up the 
		// trunk gameobject
		int currentGeneratedTrunkSectionIndex = m_NumTrunkSections - 2;

		GameObject trunkObj = null;
		Vector3 v3Offset;

		// is there another section? get that..otherwise, it is assumed there is only the base trunk
		if(currentGeneratedTrunkSectionIndex >= 0)
		{
			trunkObj = m_Trackers.TrunkSections[currentGeneratedTrunkSectionIndex].m_Obj;
			v3Offset = new Vector3(0, (kfTrunkSectionH/2), 0);
		}
		else
		{
			trunkObj = m_Trackers.TrunkBase.m_Obj;
			v3Offset = new Vector3(0, kfTrunkSectionH/2 + 10, 0);
		}

		if(null != trunkObj)
		{
			m_TreeGrowEffectTrunk = Instantiate(m_TreeGrowEffectTrunkPrefab) as GameObject;
			m_TreeGrowEffectTrunk.transform.parent = trunkObj.transform;
			m_TreeGrowEffectTrunk.transform.localPosition = v3Offset;
		}


		// Wakabawakababalu
		m_TreeGrowEffectWakaba = Instantiate(m_TreeGrowEffectWakabaPrefab) as GameObject;
		m_TreeGrowEffectWakaba.transform.parent = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().GetWakaba().GetController().transform;
		m_TreeGrowEffectWakaba.transform.localPosition = Vector3.zero;


	}

	private void CompleteTrunkGrowth()
	{
		m_GrowthState = TrunkGrowthState.Grown;
		m_fTrunkGrowthTimer = 0;
		m_fTrunkGrowthProgress = 0;

		// By here we are all done, the dirty deed has been done
		MenuManager.Instance.EnableMenus(true);
		MenuManager.Instance.ShowMapPanel(true);
		
		// turn commands back on
		MonoSingleton<App>.Instance.CommandManager.EnableCommands = true;

		// Turn back on manual scrolling and zooming.
		Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
		
		// add the 2d gui layer back to turn it back on.  Still need to rethink and having 2d gui zoom - as of now we DONT zoom them!
		Camera.main.cullingMask |= (1 << (LayerMask.NameToLayer("2D GUI") & System.Int32.MaxValue));
		
		MonoSingleton<SFXPlayer>.Instance.MuteAll(false);

		// curtain call
		if (OnTreeGrowCompled != null)
			OnTreeGrowCompled();


	}
	/// <summary>
	/// Drives the growth scene one step per update: PreEat -&gt; WakabaEat (2.7 s) -&gt; WakabaBurp
	/// (4.3 s) -&gt; PreGrow -&gt; Growing (8.1 s) -&gt; Grown. Grown and CurtainCall do nothing
	/// here.
	/// </summary>
	private void UpdateTrunkGrowth()
	{
		switch (m_GrowthState)
		{
			case TrunkGrowthState.PreEat:
			{
				MenuManager.Instance.EnableMenus(false);
				m_GrowthState = TrunkGrowthState.WakabaEat;
				break;
			}
			case TrunkGrowthState.WakabaEat:
			{
				m_fTrunkGrowthTimer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

				if (m_fTrunkGrowthTimer >= kfWakabaEatDuration)
				{
					m_GrowthState = TrunkGrowthState.WakabaBurp;
					
					m_fTrunkGrowthTimer = 0;
				}

				break;
			}
			case TrunkGrowthState.WakabaBurp:
			{
				m_fTrunkGrowthTimer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

				if (m_fTrunkGrowthTimer >= kfWakabaBurpDuration)
				{
					m_GrowthState = TrunkGrowthState.PreGrow;
					
					m_fTrunkGrowthTimer = 0;


					AcornController acorn = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().GetAcorn().GetComponent<AcornController>();
					acorn.OnTreeStopGrowth();

				}

				break;
			}
			case TrunkGrowthState.PreGrow:
			{
				MonoSingleton<SFXPlayer>.Instance.PlaySFX("TreeGrowing");
				MenuManager.Instance.EnableMenus(false);
				m_GrowthState = TrunkGrowthState.Growing;
				MonoSingleton<App>.Instance.CharacterManager.PanicEveryone(13.1f);
				break;
			}
			
			case TrunkGrowthState.Growing:
			{
				bool animFinished = false;
				float fTrunkGrowthProgress;
				TreeCamera treecam = Camera.main.GetComponent<TreeCamera>();

				// The timer is zero only on the first Growing frame, since every earlier state
				// resets it on exit, so the zoom-out starts once.
				if(m_fTrunkGrowthTimer == 0)
				{
					treecam.ZoomOut(kfTrunkGrowthDuration);
				}

				m_fTrunkGrowthTimer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

				// calculate our time based method of gradually increasing the height of the tree
				// when it is where it should be, we have finished growing!
				if(m_fTrunkGrowthTimer >= kfTrunkGrowthDuration)
				{
					fTrunkGrowthProgress = 1f;
					animFinished = true;
				} 
				else 
				{
					fTrunkGrowthProgress = m_fTrunkGrowthTimer / kfTrunkGrowthDuration;
				}

				// calculate the change required in the position of the characters on the tree		
				float fPositionChange = fTrunkGrowthProgress - m_fTrunkGrowthProgress;

				// this is the offset we wish to apply to all parts of the tree
				// including the world itself.
				Vector3 vecOffset = new Vector3(0f, kfTrunkSectionH * fPositionChange, animFinished ? -0.01f : 0f);

				// This is pretty much a shake :P
				// We don't start shaking until 1.5 seconds in - till then just the part of the tree is grown.
				if(m_fTrunkGrowthTimer >= kfMoveCamera && null != treecam)
				{
					// lets have fun with sine
					// Crack this by adding a 2d jiggle
					float f2X = 7.5f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*6f*10f);
					float f4X = 1.25f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*17f*10f);
					float f8X = 0.35f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*37f*10f);

					float f2Y = 3.5f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*5f*7f);
					float f4Y = 1.5f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*9f*7f);
					float f8Y = 0.65f * Mathf.Sin(fTrunkGrowthProgress*(Mathf.PI*2f)*23f*7f);

					Vector3 jigC = new Vector3((f2X + f4X + f8X), (f2Y + f4Y + f8Y), 0f);
					treecam.AddJiggle(jigC);

					// Crossing tests compare last frame's progress with this frame's, so each
					// camera cue fires exactly once per growth.
					if(m_fTrunkGrowthProgress < 0.1f && fTrunkGrowthProgress >= 0.1f)
					{	// yea this is the magic point to move the camera back over
						treecam.ZoomOut(kfTreeGrowCurtainCallDuration-1);
					}

					// When we start to see the new things, travel to the top of the tree
					if(m_fTrunkGrowthProgress < 0.2f && fTrunkGrowthProgress >= 0.2f)
					{	// yea this is the magic point to move the camera up yes
						// Wide angle - don't allow over zoom and ignore all zoom effects on the poi
						treecam.PointTo( GetTrunkTopPosition(), false, true );
					}
				}

				MoveTopOfTree(vecOffset, true);
				
				// are we done?
				if(animFinished)
				{
					m_GrowthState = TrunkGrowthState.CurtainCall;
					m_fTrunkGrowthTimer = 0;

					// the status bar is enabled again
					MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive(true);
					
					// increment the number of tree growths
					MonoSingleton<App>.Instance.LRPlayer.AddTreeFloor();
					
					CompleteTrunkGrowth();
				} 
				else 
				{
					// Continue growing
					m_fTrunkGrowthProgress = fTrunkGrowthProgress;
				}
				
				break;
				
			}
		}
	}

	// We are expected to share things like the arrow indicator object between all of the canopy locales so we don't have to mount and unmount all the time...
	// accessing it now to set it up and we might not spawn multiple canopies from multiple scrolls...so just get what we have and move on with things
	public CanopyLocale GetCanopyLocale()
	{
		return m_CanopyLocale;
	}

	private void ClearLocales()
	{
		// The tree bottom locale isn't dynamically allocated so no need to del it
		m_TreeBottomLocale.Clear();
	
		foreach(PathLocale locale in m_FloorLocales)
		{
			locale.Clear();
		}
		m_FloorLocales.Clear();

		// no de-alloc but a clear just in case
		m_CanopyLocale.Clear();
	}
	private void SetupLocales()
	{
		// Set up the initial locale, which has the player door and the entrance steps
		if(null != m_TreeEntranceSteps)
		{
			RebuildTreeBottomLocale();
		}

		// Now create a locale for each pod of the tree, where each building has (<framewidth>+1) direction ids which define which one the building wants 
		//to move to from a given framewidth place on the locale.
		for (int i=0; i<m_NumTrunkSections; ++i)
		{
			// Floors created later than the ground floor are 1 biased higher
			uint floorNum = (uint)(i+1);
			RebuildLocaleForFloor(floorNum);
		}

		// Register the data with the canopy locale which will handle the managment of the dynamic experience buildings
		RebuildCanopyLocale();
	}

	private void RebuildTreeBottomLocale()
	{
		// First build the full linked list
		m_TreeBottomLocale.AddNode(MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire);
		m_TreeBottomLocale.AddNode(m_TreeEntranceSteps);
		m_TreeBottomLocale.AddNode(MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard);

		// THEN go through each place of interest and connect it to their neighbours
		// Campfire connects entrance right
		LocaleNodeConnection campfireToSteps = new LocaleNodeConnection(
			MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire, PathLocation.Right,
			m_TreeEntranceSteps, PathLocation.Left);
		m_TreeBottomLocale.ConnectNodes(campfireToSteps);

		LocaleNodeConnection buildersYardToCampfire = new LocaleNodeConnection(
			MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard, PathLocation.Left,
			MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire, PathLocation.Right);
		m_TreeBottomLocale.ConnectNodes(buildersYardToCampfire);

		// Finally check the locale doesn't have any odd errors in which we can connect it /together
		m_TreeBottomLocale.CheckConnected();
	}

	public void RebuildLocaleForFloor(uint floornum)
	{
		// Missing locales are added up to the floor number, so rebuilding a floor never indexes
		// past the list.
		while(m_FloorLocales.Count < floornum)
		{
			m_FloorLocales.Add(new PathLocale());
		}
		int floorIndex = (int)floornum-1;

		// Ok, now we call any buildings spawned since we made the level to add themselves to the locale
		PathLocale locale = m_FloorLocales[floorIndex];
		locale.Clear();
		List<Building> spawnedBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetNavigableObjectsLeftToRight(floornum);

		// first build the full linked list
		int numBuildings = spawnedBuildings.Count;
		for(int buildingIndex=0; buildingIndex<numBuildings; ++buildingIndex)
		{
			locale.AddNode(spawnedBuildings[buildingIndex]);
		}

		// THEN go through each place of interest and connect it to their neighbours
		for(int buildingIndex=0; buildingIndex<(numBuildings-1); ++buildingIndex)
		{
			Building currentBuilding = spawnedBuildings[buildingIndex];
			Building nextBuilding = spawnedBuildings[buildingIndex+1];

			LocaleNodeConnection currentToNext = new LocaleNodeConnection(
				currentBuilding,
				PathLocation.Right,
				nextBuilding,
				PathLocation.Left);
			
			locale.ConnectNodes(currentToNext);
		}
	}

	public void RebuildCanopyLocale()
	{
		List<Building> b = m_BuildingGraph.GetBuildingsFromType(Building.eBuildingType.ePlayerHouse);
		List<Building> face = m_BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eTownSquare);
		
		// Assumes at least one player house and one town square exist; an empty list would throw
		// here.
		m_CanopyLocale.Rebuild(b [0] as PlayerHouse, face [0] as TownSquare);
	}

	public void RebuildLocales(Building building)
	{
		// If this building changes, find what level it is on and rebuild that level's locale.  If this building
		// is above the tree, simply rebuild that one...
		uint floornum;
		// Buildings with no floor number are taken to be on the canopy.
		if(m_BuildingGraph.GetFloorNumber(building.Location, out floornum))
		{
			RebuildLocaleForFloor(floornum);
		}
		else
		{
			RebuildCanopyLocale();
		}
	}

	public PathLocale GetRandomOtherLocaleConnectingToTrunk(PathLocale current)
	{
		PathLocale newLocale = null;
		List<PathLocale> otherLocales = GetOtherLocalesConnectingToTrunk(current);
		int numOtherLocales = otherLocales.Count;
		if(numOtherLocales > 0)
		{
			int index = FGRandom.GetRandomIntExcludingMax(numOtherLocales);
			newLocale = otherLocales[index];
		}
		return newLocale;
	}

	private List<PathLocale> GetOtherLocalesConnectingToTrunk(PathLocale current)
	{
		List<PathLocale> otherLocales = new List<PathLocale>();

		// Find any locale that isn't the given and that connects to the trunk
		if(current != m_TreeBottomLocale && m_TreeBottomLocale.ConnectsToTrunk())
		{
			otherLocales.Add(m_TreeBottomLocale);
		}

		// Assumes a floor locale exists for every section, as SetupLocales and growth create them.
		for(int i=0; i<m_NumTrunkSections; ++i)
		{
			PathLocale locale = m_FloorLocales[i];
			if(current != locale && locale.ConnectsToTrunk())
			{
				otherLocales.Add(locale);
			}
		}

		if(current != m_CanopyLocale && m_CanopyLocale.ConnectsToTrunk())
		{
			otherLocales.Add(m_CanopyLocale);
		}

		return otherLocales;
	}

	// Show or hide all the trunk building placement grids
	public void ShowTrunkBuildingPlacementGrid(bool bShow)
	{
		int numGrids = m_Trackers.Grids.Count;
		for(int i=0; i<numGrids; ++i)
		{
			m_Trackers.Grids[i].ActivateObject(bShow);
		}
	}

	// Return the prefab for the hero grid for the constraints grid, whatever it is in the inspector
	public GameObject HeroGridPrefab
	{
		get
		{
			return m_HeroGridPrefab;
		}
	}	
	public float GetHorizontalScrollLimit(float fYPos)
	{
		// Basic yLimiter
		float fscrolllimit;
		Vector3 vLimit;

		// lower limit is a tiiiiiny bit off white you can see the building grid which is possibly as trhe tress goes
		vLimit = m_Trackers.ScrollLimitLower.GetObjectPos();
		// The lower limit is the negated x of the lower scroll-limit object, not its raw position.
		float fLimitLower = -vLimit[0];		// that should be zero but for some reason the static tree position is bigger than the scroll limit yes i know
		
		vLimit = m_Trackers.TrunkTop.GetObjectPos();
		float fLimitUpper = vLimit[1];

		// ok the upper is top of the trunk piecd
		if(fYPos <= fLimitUpper)
		{
			fscrolllimit = fLimitLower;
		}
		else
		{
		
			vLimit = m_Trackers.ScrollLimitUpper.GetObjectPos();
			float fMaxscrollout = vLimit[0];
			// Above the trunk top the horizontal limit blends over 1100 units of height; at or
			// beyond that it holds the upper scroll limit's x.
			float fYMaxScrollOut = fLimitUpper + 1100;	// 768/0.69999999, since the scrolling is 0.7 PPQ (ppu? quotient?) at 1024 down to 768)
				
			if(fYPos >= fYMaxScrollOut)
			{
				fscrolllimit = fMaxscrollout;
			}
			else
			{
			
				// Fraction of the 1100-unit blend band climbed above the trunk top; e.g. fYPos 550
				// above the top gives 0.5, halfway between the lower and upper horizontal limits.
				float fVerticalDiff = (fYPos-fLimitUpper) * (1f/1100);
				fscrolllimit = Mathf.Lerp(fLimitLower, fMaxscrollout, fVerticalDiff);
			}
		}

		return fscrolllimit;
	}

	public string Key { get { return "TreeStructure"; } }
	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		OBROFENSaveData.Dico.SetValue("NumSections", m_NumTrunkSections);
		// Each section's variant is written in order so ReadSaveData and CreateTrunkSection
		// rebuild the same look.
		for (int i = 0; i < m_NumTrunkSections; i++)
		{
			OBROFENSaveData.Dico.Push("Section", i);
			OBROFENSaveData.Dico.SetValue("ID", m_TrunkVariants[i]);
			OBROFENSaveData.Dico.Pop();
		}

		int numActiveCollectables = GetNumActiveCollectables();
		// Active collectables are saved only while spawning is on; otherwise zero are restored.
		OBROFENSaveData.Dico.SetValue("NumActiveCollectables", EnableCollectableSpawning ? numActiveCollectables : 0);
		OBROFENSaveData.Dico.SetValue("EnableSpawnCollectable", m_enableCollectableSpawning);
		OBROFENSaveHelper.WriteElapsedTimeData("LastCollectableSpawnElapsed", m_lastCollectableSpawned);

		// Building data is nested inside this object's save entry, between the Push and Pop.
		MonoSingleton<TreeManager>.Instance.BuildingGraph.WriteSaveData(MonoSingleton<TreeManager>.Instance.BuildingGraph.Key, index);

		OBROFENSaveData.Dico.Pop();
	}
	
	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		// we store the tree state...  initialise can handle the rebuild from what it left off
		this.m_NumTrunkSections = OBROFENSaveData.Dico.GetValue<int>("NumSections", 0);
		m_TrunkVariants = new List<int>();
		for (int i = 0; i < m_NumTrunkSections; i++)
		{
			OBROFENSaveData.Dico.Push("Section", i);
			m_TrunkVariants.Add(OBROFENSaveData.Dico.GetValue<int>("ID", 0));
			OBROFENSaveData.Dico.Pop();
		}

		// populate collectables
		m_numCollectableToSpawn = OBROFENSaveData.Dico.GetValue<int>("NumActiveCollectables", 0);
		m_enableCollectableSpawning = OBROFENSaveData.Dico.GetValue<bool>("EnableSpawnCollectable", false);
		m_lastCollectableSpawned = OBROFENSaveHelper.ReadElapsedTimeData("LastCollectableSpawnElapsed", "LastCollectableSpawnedTick", false);
		// A zero tick value is treated as no saved time and the timer starts now, so no backlog is
		// spawned.
		if (m_lastCollectableSpawned.Ticks == 0)
			m_lastCollectableSpawned = MonoSingleton<App>.Instance.GameTimer.GetTime();

		MonoSingleton<TreeManager>.Instance.BuildingGraph.ReadSaveData(MonoSingleton<TreeManager>.Instance.BuildingGraph.Key, index);
		OBROFENSaveData.Dico.Pop();
	}


}
