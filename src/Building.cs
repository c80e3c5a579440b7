/*
 * Base for every placed building: it tracks a four-state life cycle, spawns the matching prefab
 * into the building layer, and drives construction and upgrade work, overlay icons, the interior
 * view, visitors, path queries and save data. Build or Upgrade calls BeginBuildingWork, which
 * stamps a start time, swaps in a construction prefab and claims a builder. While work is under
 * way, each Update measures elapsed game minutes against m_ConstructionTotalDuration until
 * CompleteBuildingWork swaps in the finished prefab. If collection is required the building then
 * waits with a ribbon until OnTap calls CollectConstruction, which makes it operational and awards
 * fame. Initialise must run once before Update, and Finalise undoes it; ReadSaveData restores
 * state and start time so Initialise can resume or finish pending work.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;


[Serializable]
public abstract class Building : ISavable
{
	/// <summary>
	/// Bit flags, so several upgrade problems can be reported in one value; NoProblem is 0, meaning
	/// no bit is set. For example CantAfford | NoBuilder is 2 | 4 = 6.
	/// </summary>
	[Flags]
	public enum BuildingFailType
	{
		NoProblem 				= 0,
		Locked					= 1 << 0,
		CantAfford				= 1 << 1,
		NoBuilder				= 1 << 2,
		NoUpgrade				= 1 << 3,
		NoSpace					= 1 << 4,
		NotEnoughWood           = 1 << 5,
		NotEnoughStone          = 1 << 6,
	    NotEnoughFame           = 1 << 7,
	    MaxConstructionsReached = 1 << 8,
	}

	/// <summary>
	/// WriteSaveData stores Desc.Type as its integer value, so members keep their positions:
	/// eInvalid is -1, eDwelling starts at 0, and NumBuildingTypes follows the last real type.
	/// </summary>
	public enum eBuildingType
	{
		eInvalid = -1,
		eDwelling = 0,
		eBakery,
		eButchers,
		eBrewery,
		eMonument,
		eTraining,
		eStoneStore,
		eTownSquare,
		ePlayerHouse,
		eHeroHouse,
		eStorehouse,
		eBuilderYard,
		eTrader,
		eCampfire,
		eFletcher,
		eSwordsmith,
		eAlchemyLab,
		eSawmill,
		eTavern,
		eHeavyWeaponsmith,
		eNotApplicable,
        eWishingWell,
        eResearch,
        eRogueWorkshop,        
        eTradingPost,
        eStonemason,
		NumBuildingTypes
	}

	/// <summary>
	/// Saved as an int under "State" and cast back on load. Under construction and upgrading count
	/// as having work done; waiting means the work is finished but the ribbon has not yet been
	/// collected.
	/// </summary>
	protected enum eState
	{
		eStateUnderConstruction,
		eStateUpgrading,
		eStateWaiting,
		eStateOperational
	}

	public const uint kInvalidID = 0;
	private string m_strName;
	/// <summary>
	/// Slot id in the building graph. SetPositionID sets it, Initialise registers the building
	/// there, and Location exposes it, which is cast to BuildingGraph.SpecialLocation for the
	/// in-tree checks.
	/// </summary>
	private uint m_Pos;
	
	private GameObject 	m_UnityObject	= null;
	protected GameObject m_ConstructionBG	= null;
	protected GameObject m_overlayIcon		= null;

	/// <summary>
	/// Defaults to under construction; the description constructor switches it to operational.
	/// </summary>
	protected eState	m_State = eState.eStateUnderConstruction;
	/// <summary>
	/// Sprites recoloured by SetDaylightColor. The UnityObject setter clears this list on every
	/// assignment, so it only ever refers to sprites of the current object.
	/// </summary>
	protected List<exSprite>	m_nightTintObjects = new List<exSprite>();
	
	/// <summary>
	/// A tick count of 0 means no work start is recorded. BeginBuildingWork uses this to tell a
	/// fresh start from work resumed after loading, and CompleteBuildingWork resets it to 0.
	/// </summary>
	protected DateTime  m_ConstructionStartTime = new DateTime(0);
	/// <summary>
	/// Length of the current work in minutes, used as the denominator of the progress fraction in
	/// UpdateBuildingWork.
	/// </summary>
	private float		m_ConstructionTotalDuration = 0.0f;
	
	/// <summary>
	/// Goes to 1 in Initialise and back down in Finalise; Initialise throws unless it is 0, which
	/// prevents a second Initialise without an intervening Finalise.
	/// </summary>
	private int					m_initCounter				= 0;
	/// <summary>
	/// 0 means no builder is assigned; see SetWorker.
	/// </summary>
	private uint				m_BuilderID					= 0;
	
	/// <summary>
	/// Looping work sound started in BeginBuildingWork and stopped and destroyed in
	/// CompleteBuildingWork.
	/// </summary>
	private AudioSource	m_buildingLoop					= null;	

	/// <summary>
	/// One bit per ShowInteriorReason. The interior stays active while any bit is set, so
	/// independent reasons such as Selected and Occupied can overlap.
	/// </summary>
	private int 		m_ShowInteriorMask 			= 0;
	private GameObject	m_Exterior 					= null;
	private GameObject	m_Interior 					= null;
	private GameObject	m_Preview					= null;
	
	private exSprite	m_ExteriorSprite			= null;
	private exSprite	m_InteriorSprite			= null;
	
	/// <summary>
	/// Two stages of the construction prefab: A shows at first and B replaces it once progress
	/// passes one half.
	/// </summary>
	private GameObject	m_ConstructionA				= null;
	private GameObject  m_ConstructionB				= null;
		
	protected GameObject	m_UpgradeSignMarker	= null;
	protected exSpriteAnimation m_UpgradeAnimator= null;

	protected GameObject	m_IconMarker			= null;
	protected GameObject	m_NewFxGO				= null;
	/// <summary>
	/// Restored from the save key "OverlayIconNewPresent"; Initialise recreates the "new" effect
	/// when it is set, and AttachNewFx clears it.
	/// </summary>
	protected bool			m_shouldAttachNewIconGO	= false;
	
	protected GameObject	m_ProgressMarker		= null;
	protected ProgressBar	m_ProgressBar			= null;
	protected Color			m_ProgressBarColor		= Color.white;
	protected GameObject	m_RibbonMarker			= null;
	protected GameObject	m_Ribbon				= null;
	private UILabel			m_Countdown				= null;
    private GameObject      m_CollectBuildingIcon   = null;

	/// <summary>
	/// Filled by FindPaths whenever a new Unity object is set and cleared in
	/// UnreferenceChildrenObjects. Every path query below goes through GetPathImplementation, which
	/// returns this by default.
	/// </summary>
	protected PathableImplementation m_Paths		= new PathableImplementation();
	/// <summary>
	/// Ids of characters currently inside. AdjustVisitors checks Contains before adding, so an id
	/// appears at most once.
	/// </summary>
	private List<uint>		m_Visitors				= new List<uint>();
	
	/// <summary>
	/// Only the z component, -1, is used: icons are placed at that local z.
	/// </summary>
	private readonly Vector3 kvIconOffset = Vector3.forward * -1.0f;

	private bool m_idlingEnabled						= true;
	
	/// <summary>
	/// Description name of the level this building was upgraded from; empty until Initialise
	/// derives it or an upgrade completes.
	/// </summary>
	private string m_PreviousBuildingDescription			= string.Empty;
	
	/// <summary>
	/// Static events shared by all buildings. They fire when work starts fresh (not when it resumes
	/// after loading), when any work completes, and when a finished building is collected.
	/// </summary>
	public static System.Action<Building> OnBuildingConstructionWorksStarted;
    public static System.Action<Building> OnBuildingConstructionWorksFinished;
    public static System.Action<Building> ConstructionCollected;
	
	/// <summary>
	/// Leaves m_State at under construction and Name, and therefore ID, unset.
	/// </summary>
	public Building()
	{
	}
	
	/// <summary>
	/// Assigning Name also computes ID from it. The building starts operational with no recorded
	/// work start time.
	/// </summary>
	public Building (BuildingDescription desc, string strName)
	: this()
	{
		Desc = desc;
		Name = strName;
		m_State = eState.eStateOperational;
		m_ConstructionStartTime = new DateTime(0);
	}
	
	/// <summary>
	/// Plain membership tests: player house, hero house and monument count as unique; the food and
	/// hero tests below work the same way.
	/// </summary>
	static public bool IsUniqueType(eBuildingType btype)
	{
		return btype == eBuildingType.ePlayerHouse
			|| btype == eBuildingType.eHeroHouse 
			|| btype == eBuildingType.eMonument;
	}
	
	static public bool IsFoodProductionType(eBuildingType btype)
	{
		return btype == eBuildingType.eBakery
			|| btype == eBuildingType.eBrewery
			|| btype == eBuildingType.eButchers;
	}
	
	static public bool IsHeroType(eBuildingType btype)
	{
		return btype == eBuildingType.ePlayerHouse
			|| btype == eBuildingType.eHeroHouse;
	}

	public uint ID { get; protected set; }

	public uint Location
	{
		get { return m_Pos; }
	}

	/// <summary>
	/// Disabling destroys the overlay icon at once, but only when it is visible and idle, so a
	/// pending non-idle collect icon stays in place.
	/// </summary>
	public bool	IdlingEnabled
	{
		get { return m_idlingEnabled; }
		set 
		{ 
			m_idlingEnabled = value; 
			if (m_idlingEnabled == false)
			{
				if (m_overlayIcon != null && m_overlayIcon.activeSelf == true)
				{
					BuildingCollect bc=m_overlayIcon.GetComponent<BuildingCollect>();
					if (bc.Idle == true)
					{
						GameObject.DestroyImmediate(m_overlayIcon);
					}
				}
			}
		}
	}

	public GameObject OverlayIcon
	{
		get { return m_overlayIcon; }
	}
	
	/// <summary>
	/// Each assignment clears the night-tint list, because those sprites belonged to the previous
	/// object. A non-null object gets a click command that selects this building, and its press,
	/// drag, double-click and drop events are forwarded to the main camera.
	/// </summary>
	public GameObject UnityObject 
	{ 
		get { return m_UnityObject; }
		protected set { 
			m_UnityObject = value;
			m_nightTintObjects.Clear();
			
			if (m_UnityObject != null)
			{
				// custom stuff for clicking, tooltips etc
				CommandClick cc = m_UnityObject.AddComponent <CommandClick>();
				CmdSelectBuilding csc = new CmdSelectBuilding();
				csc.Building = this;
				cc.Command = csc;
				UIForwardEvents forward = m_UnityObject.AddComponent<UIForwardEvents>();
				forward.onPress = true;
				forward.onDrag = true;
				forward.onDoubleClick = true;
				forward.onDrop = true;
				forward.target = Camera.main.gameObject;
			}
		}
	}

	/// <summary>
	/// Returns the world position of the "MenuOffsetAnchor" child. Vector3.zero is returned both
	/// when there is no object and when there is no anchor.
	/// </summary>
	public Vector3 MenuOffsetAnchorPoint
	{
		get
		{
			if (UnityObject != null)
			{
				Transform anchorPoint = UnityObject.transform.Find("MenuOffsetAnchor");
				
				if (anchorPoint != null)
				{
					return anchorPoint.position;
				}
			}
			
			return Vector3.zero;
		}
	}

	protected GameObject Interior 
	{ 
		get { return m_Interior; }
		set { m_Interior = value; }
	}
	
	protected GameObject Exterior 
	{ 
		get { return m_Exterior; }
		set { m_Exterior = value; }
	}
	
	protected GameObject Preview
	{
		get { return m_Preview; }
		set { m_Preview = value; }
	}
	
	protected exSprite InteriorSprite 
	{
		get { return m_InteriorSprite ; }
		private set { m_InteriorSprite = value; }
	}
	
	protected exSprite ExteriorSprite 
	{
		get { return m_ExteriorSprite ; }
		private set { m_ExteriorSprite = value; }
	}

	/// <summary>
	/// Setting the name recomputes ID as the CRC32 of the new name, so any rename also changes the
	/// ID.
	/// </summary>
	public string Name 
	{ 
		get { return m_strName; } 
		private set {
			m_strName = value;
			DetermineID();
		} 
	}
	
	protected eState State
	{ 
		get { return m_State; }
		set { m_State = value; }
	}
	
	public BuildingDescription Desc { get; set; }
	
	/// <summary>
	/// Looks the stored name up in the game database on every read; the name is derived in
	/// Initialise or recorded when an upgrade completes.
	/// </summary>
	public BuildingDescription PreviousBuildingDescription 
	{
		get
		{
			return App.Instance.GameDB.GetBuildingDescription(m_PreviousBuildingDescription);
		}
	}
	
	public void SetDaylightColor(Color color)
	{
		for (int i = 0; i < m_nightTintObjects.Count; i++)
		{
			m_nightTintObjects[i].color = color;
		}
	}
	

	/// <summary>
	/// Enabling plays default sprite animations, Animation components and particle emission.
	/// Disabling resets each sprite animation to frame 0 of its default clip and stops everything.
	/// Objects tagged "Collectable" are skipped both ways, so collect effects keep running. Nothing
	/// happens when there is no Unity object.
	/// </summary>
	protected void EnableBuildingAnim(bool enable)
	{
		
		if(UnityObject==null)
		{
			return;
		}
		exSpriteAnimation[]	anims 					= UnityObject.GetComponentsInChildren<exSpriteAnimation>();
		ParticleSystem[]	particleSystems			= UnityObject.GetComponentsInChildren<ParticleSystem>();
		Animation[]			animationSystems		= UnityObject.GetComponentsInChildren<Animation>();
			
		if (enable)
		{
			foreach(exSpriteAnimation anim in anims)
			{
				if(anim.gameObject.tag!="Collectable")
				{
					anim.playAutomatically = false;
					anim.PlayDefault();
				}	
			}
			foreach(Animation anim in animationSystems)
			{
				if(anim.gameObject.tag!="Collectable")
				{
					anim.Play();
				}	
			}
			foreach(ParticleSystem particleSystem in particleSystems)
			{
				if(particleSystem.gameObject.tag!="Collectable")
				{
					particleSystem.enableEmission = true;
				}	
			}
		}
		else
		{
			foreach(exSpriteAnimation anim in anims)
			{
				if(anim.gameObject.tag!="Collectable")
				{
					anim.SetFrame(anim.defaultAnimation.name, 0);
					anim.Stop();
				}	
			}
			foreach(Animation anim in animationSystems)
			{
				if(anim.gameObject.tag!="Collectable")
				{
					anim.Stop();
				}	
			}
			foreach(ParticleSystem particleSystem in particleSystems)
			{
				if(particleSystem.gameObject.tag!="Collectable")
				{
					particleSystem.enableEmission = false;
				}	
			}
		}
	}
	
	/// <summary>
	/// Registers only sprites whose object is tagged "Building_NightTint". GetComponentsInChildren
	/// without its includeInactive argument skips inactive objects.
	/// </summary>
	public void AddSpriteToNightTint (GameObject go)
	{
		exSprite[] nightTintObjects = go.GetComponentsInChildren<exSprite>();
		
		foreach (exSprite tintObject in nightTintObjects)
		{
			if (tintObject.gameObject.tag == "Building_NightTint")
			{
				m_nightTintObjects.Add(tintObject);
			}
		}
	}
	
	protected void RemoveSpriteToNightTint(GameObject go)
	{
		exSprite[] nightTintObjects = go.GetComponentsInChildren<exSprite>();
		
		foreach (exSprite tintObject in nightTintObjects)
		{
			if (tintObject.gameObject.tag == "Building_NightTint")
			{
				m_nightTintObjects.Remove(tintObject);
			}
		}
	}
	
	/// <summary>
	/// Replaces everything after the last '@' with the new slot id: "Bakery@12" moved to slot 40
	/// becomes "Bakery@40". The Name setter recomputes ID, then NoteIDChanged receives the old one.
	/// A name without '@' is left as is and keeps its ID.
	/// </summary>
	private void RenameForNewPosition(uint PosID)
	{
		int indexOfPattern = Name.LastIndexOf('@');
		if (indexOfPattern >= 0)
		{
			uint oldid = ID;
			string newName = Name.Substring(0, indexOfPattern+1) + PosID;
			Name = newName;
			NoteIDChanged(oldid);
		}
	}

	/// <summary>
	/// Subclass hook called after a rename has already produced the new ID.
	/// </summary>
	protected virtual void NoteIDChanged(uint oldid)
	{
	}
	
	protected virtual void CollectSpecific()
	{
	}
	
	protected virtual bool OnTapSpecific()
	{
		return false;
	}
	
	/// <summary>
	/// Tap priority: a ribbon means the finished construction is collected; otherwise a visible
	/// non-idle overlay icon triggers CollectSpecific; otherwise OnTapSpecific may consume the tap;
	/// only then is the building menu shown.
	/// </summary>
	public void OnTap()
	{	
		BuildingCollect bc=null;
		if(m_overlayIcon!=null && m_overlayIcon.activeSelf==true)
		{
			bc=m_overlayIcon.GetComponent<BuildingCollect>();
		}
		
		if(m_Ribbon!=null)
		{
			CollectConstruction();
		}
		else if(bc!=null && bc.Idle==false)
		{
			CollectSpecific();
		}
		else
		{
		
			if (OnTapSpecific() == true)
				return;
			
			MenuManager.Instance.ShowBuildingMenu(this);
		}
	}
	
	public void Select()
	{
		ShowInterior(ShowInteriorReason.Selected);
	}	
	public void UnSelect()
	{
		StopShowInterior(ShowInteriorReason.Selected);
	}
	
	/// <summary>
	/// Forced clears every reason, while any other reason clears only its own bit. The interior is
	/// hidden only when no bits remain: with Selected and Occupied both set, UnSelect leaves the
	/// interior showing.
	/// </summary>
	public void StopShowInterior(ShowInteriorReason reason)
	{
		if (reason == ShowInteriorReason.Forced)
		{
			m_ShowInteriorMask = 0;
		}
		else
		{
			m_ShowInteriorMask &= ~(1 << (int)reason);
		}		
		
		if (Interior != null && m_ShowInteriorMask == 0)
		{
			Interior.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the reason's bit and activates the interior. Glow is reapplied afterwards because
	/// SetGlow only touches active objects, so the interior may have missed earlier glow changes
	/// while it was hidden.
	/// </summary>
	public virtual void ShowInterior(ShowInteriorReason reason)
	{
		m_ShowInteriorMask |= 1 << (int)reason;
		
		if (Interior != null && m_ShowInteriorMask != 0)
		{
			Interior.SetActive(true);
			SetGlow(TreeManager.Instance.TreeLightController.LightGlow);
		}
	}
	
	/// <summary>
	/// Reports the interior object's active flag, not the reason mask.
	/// </summary>
	public bool IsShowingInterior()
	{
		if (null != Interior) 
		{
			return Interior.activeSelf;
		}
		
		return false;
	}
	

	/// <summary>
	/// The sign is hidden when NoUpgrade or NotEnoughFame is set. Otherwise it plays "UpgradeSign"
	/// when wood, stone and the build cost are all affordable, and "UpgradeSignRed" when they are
	/// not. A clip is started only when a different one is playing, so calling this every Update
	/// does not restart it.
	/// </summary>
	private void ShowUpgradeSign(BuildingFailType fail)
	{
		bool isShowing = ( fail & (BuildingFailType.NoUpgrade | BuildingFailType.NotEnoughFame) ) == 0 ;
		m_UpgradeSignMarker.SetActive(isShowing);
		
		if( isShowing )
		{
			BuildingDescription desc = Desc.UpgradesTo;
			bool isAffordable = App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Wood, desc.WoodCost ) &&
								App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Stone, desc.StoneCost )&& 
								App.Instance.LRPlayer.Currencies.CanAffordToSpend(desc.CostType, desc.BuildCost );
			
			if( isAffordable )
			{
				if( m_UpgradeAnimator.GetCurrentAnimation() == null
				 || m_UpgradeAnimator.GetCurrentAnimation().name != "UpgradeSign" )
				{
					m_UpgradeAnimator.Play( "UpgradeSign" );
				}
			}
			else
			{
				if( m_UpgradeAnimator.GetCurrentAnimation() == null
				 || m_UpgradeAnimator.GetCurrentAnimation().name != "UpgradeSignRed" )
				{
					m_UpgradeAnimator.Play( "UpgradeSignRed" );
				}
			}
		}
	}
	
	protected GameObject AttachOverlayingIcon(CollectFxType fxType)
	{
		return AttachOverlayingIcon (fxType, false, false);
	}
	
	/// <summary>
	/// Creates a collect icon through FxManager with the given idle flag, makes taps on it select
	/// this building, and places it on the icon marker or the grid. m_overlayIcon is set to the new
	/// icon.
	/// </summary>
	protected GameObject AttachOverlayingIcon(CollectFxType fxType, bool displayImmediately, bool idle)
	{
		m_overlayIcon = FxManager.Instance.CreateBuildingCollectFx(fxType, idle);
		CommandClick cc =m_overlayIcon.AddComponent <CommandClick>();
		CmdSelectBuilding csc = new CmdSelectBuilding();
		csc.Building = this;
		cc.Command = csc;
		AttachExistingOverlayingIcon(m_overlayIcon);
		return m_overlayIcon;
	}
	
	/// <summary>
	/// With no icon yet, one is created only when showing. A visible non-idle icon is left alone.
	/// Otherwise the existing icon is reconfigured as an idle icon of fxType, reattached and set
	/// active or inactive.
	/// </summary>
	protected void ShowOverlayIdleIcon(CollectFxType fxType, bool show)
	{
		if (m_overlayIcon == null)
		{			
			if (show == true)
			{
				AttachOverlayingIcon(fxType, true, true);
			}
		}
		else
		{		
			BuildingCollect bc=m_overlayIcon.GetComponent<BuildingCollect>();
			if (bc.Idle == false && m_overlayIcon.activeSelf == true)		// don't stomp the non-idle icon
				return;
			
			FxManager.Instance.SetUpBuildingCollectFx(fxType, m_overlayIcon, true);
			AttachExistingOverlayingIcon(m_overlayIcon);
			
			m_overlayIcon.SetActive(show);
		}
    }
    
    protected virtual CollectFxType GetIdlingFxType()
    {
        return CollectFxType.None;
    }
    
    public virtual Color GetOverlayIconColor()
    {
        return Color.white;
    }
    
	
	protected virtual bool IsIdlingSpecific()
	{
		return false;
	}
	
	// handle idling
	private bool IsIdling()
	{
		// While the camera is zooming and no icon is visible, this reports not idling, so no idle
		// icon is created mid-zoom. A visible icon still depends on the subclass test and
		// IdlingEnabled.
		if ((m_overlayIcon == null || m_overlayIcon.activeSelf == false) && Camera.main.GetComponent<TreeCamera>().IsZooming == true)
			return false;
		return IsIdlingSpecific() && IdlingEnabled == true;
	}
	
	public virtual string GetNotificationContent()
	{
		return string.Empty;
	}

	public virtual string GetSecondaryNotificationContent()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// Creates the "new" effect only once, but clears the pending flag in either case.
	/// </summary>
	public void AttachNewFx()
	{
		if (m_NewFxGO == null)
		{
			m_NewFxGO = GameObject.Instantiate(FxManager.Instance.m_newFxBigPrefab) as GameObject;
			AttachExistingOverlayingIcon(m_NewFxGO);
		}
		m_shouldAttachNewIconGO = false;
	}

	public void RemoveNewFX()
	{
		if (m_NewFxGO != null)
		{
			GameObject.Destroy(m_NewFxGO);
			m_NewFxGO = null;
		}
	}
	
	/// <summary>
	/// Uses the prefab's "Building_NewMarker" child when ReferenceChildrenObjects found one;
	/// otherwise the icon is offset from the footprint on the grid.
	/// </summary>
	private void AttachExistingOverlayingIcon(GameObject iconobj)
	{
		if (null != m_IconMarker)
		{
			AttachIconToMarker(iconobj);
		}
		else
		{
			AttachIconToGrid(iconobj);
		}
	}

	public virtual PathableImplementation GetPathImplementation()
	{
		return m_Paths;
	}

	// Paths and locale, answered by the building's paths. A building without paths has no
	// locations, so the random picks give None.
	public PathDefinition GetPath(PathLocation loc)
	{
		return GetPathImplementation().GetNumPaths() > 0 ? GetPathImplementation().GetPath(loc) : null;
	}

	public List<PathStep> TraceRoute(PathLocation locfrom, PathLocation locto)
	{
		return GetPathImplementation().TraceRoute(locfrom, locto);
	}

	/// <summary>
	/// Tries the path end first and then, for CentreHub only, the paths origin when any hub exists.
	/// pos is left untouched when false is returned.
	/// </summary>
	public bool GetLocationPosition(PathLocation loc, ref Vector3 pos)
	{
		PathDefinition path = GetPath(loc);
		if (path != null)
		{
			pos = path.GetEndPosition();
			return true;
		}
		if (loc == PathLocation.CentreHub && GetPathImplementation().GetNumHubs() > 0)
		{
			pos = GetPathsOrigin();
			return true;
		}
		return false;
	}

	public Vector3 GetPathsOrigin()
	{
		return GetPathImplementation().GetPathsOrigin();
	}

	public void SetLocale(PathLocale locale)
	{
		GetPathImplementation().SetLocale(locale);
	}

	public PathLocale GetLocale()
	{
		return GetPathImplementation().GetLocale();
	}

	/// <summary>
	/// Accepts the same two cases GetLocationPosition resolves, so the random pickers below return
	/// None for any location this building cannot place.
	/// </summary>
	public bool ContainsLocation(PathLocation loc)
	{
		return GetPath(loc) != null || (loc == PathLocation.CentreHub && GetPathImplementation().GetNumHubs() > 0);
	}

	public bool ConnectsToTrunk()
	{
		return GetPath(PathLocation.Trunk) != null;
	}

	public PathLocation GetRandomDirectlyConnectedHub(PathLocation loc)
	{
		return ContainsLocation(loc) ? GetPathImplementation().GetRandomDirectlyConnectedHub(loc) : PathLocation.None;
	}

	public PathLocation GetRandomOtherLocationOnSameHub(PathLocation loc)
	{
		// Each picker passes loc as the reference point with PathFlags.ExcludeReferencePoint,
		// adding PathFlags.Trunk for the NonTrunk variants; the filtering those flags produce is
		// done by PathableImplementation.
		return ContainsLocation(loc) ? GetPathImplementation().GetRandomLocationOnSameHub(loc, PathFlags.ExcludeReferencePoint) : PathLocation.None;
	}

	public PathLocation GetRandomOtherNonTrunkLocation(PathLocation loc)
	{
		return ContainsLocation(loc) ? GetPathImplementation().GetRandomLocation(loc, PathFlags.ExcludeReferencePoint | PathFlags.Trunk) : PathLocation.None;
	}

	public PathLocation GetRandomOtherNonTrunkLocationOnSameHub(PathLocation loc)
	{
		return ContainsLocation(loc) ? GetPathImplementation().GetRandomLocationOnSameHub(loc, PathFlags.ExcludeReferencePoint | PathFlags.Trunk) : PathLocation.None;
	}

	/// <summary>
	/// The icon sits a quarter of the footprint along each axis: a building 4 slots wide with
	/// 100-unit slots gives x = 4 × 0.25 × 100 = 100. The parent is set before localPosition so the
	/// offset is measured from the building.
	/// </summary>
	private void AttachIconToGrid(GameObject iconobj)
	{
		float dimensionPerSlotX = TreeManager.Instance.BuildingGraph.SlotSize.x;
		float dimensionPerSlotY = TreeManager.Instance.BuildingGraph.SlotSize.y;
		float x = (float) Desc.DimensionX * 0.25f;
		x *= dimensionPerSlotX;
		float z = Desc.DimensionY * 0.25f;
		z *= dimensionPerSlotY;
		iconobj.transform.parent = UnityObject.transform;
		iconobj.transform.localPosition = new Vector3(x  , z, kvIconOffset.z);
		iconobj.transform.localScale = Vector3.one;				// have to set this because attached building has a exsprite
	}

	protected virtual bool DoesSupportOverlayIcon()
	{
		return false;
	}
	
	/// <summary>
	/// Whatever the first assignment does, the icon ends up parented to the marker at its local
	/// origin.
	/// </summary>
	private void AttachIconToMarker(GameObject iconobj)
	{	
		Vector3 worldPos = m_IconMarker.transform.localPosition;
		worldPos.z = kvIconOffset.z;
		iconobj.transform.localPosition = worldPos;
		iconobj.transform.parent = m_IconMarker.transform;
		iconobj.transform.localPosition = Vector3.zero;
	}

	protected virtual void LoadOverlyingPrefabs()
	{
	}
	
	// Progress display
	protected void AttachProgressDisplay()
	{
		AttachProgressBar();
		if (m_ProgressBar != null && m_ProgressBar.fillSprite != null)
		{
			m_ProgressBar.fillSprite.color = m_ProgressBarColor;
			m_ProgressBar.fillSprite.alpha = 1.0f;
		}
	}
	
	protected void SetProgressDisplayColor(Color color)
	{
		m_ProgressBarColor = color;
	}
	
	protected void DetachProgressDisplay()
	{
		if (m_ProgressBar != null)
		{
			m_ProgressBar.Detach();
		}
	}
	
	protected void RemoveProgressDisplay()
	{
		if (m_ProgressBar != null)
		{
			m_ProgressBar.Remove();
		}		
	}
	
	/// <summary>
	/// The bar is created once and reused. Its offset is half the collider size minus half the
	/// bar's scale: a collider 200 high and a bar of y scale 20 gives 100 − 10 = 90, so the bar
	/// attaches at y −90 and z −100. The cast expects the object's collider to be a BoxCollider.
	/// </summary>
	private void AttachProgressBar()
	{
		//we want the center of the progress bar to align with the bottom of the building
		BoxCollider buildingCollider = (BoxCollider)UnityObject.collider;
		
		//get anchor point to position the bar at
		Transform attachTransform = (m_ProgressMarker != null) ? m_ProgressMarker.transform : UnityObject.transform;
		
		//create progress bar if needed
		if (m_ProgressBar == null)
		{
			GameObject newProgObj = GameObject.Instantiate(GUIMenuDatabase.Instance.BuildingGUIProgressBar) as GameObject;
			m_ProgressBar = newProgObj.GetComponent<ProgressBar>();
		}
		
		//Calculate offset to set progress bar transform at the bottom of the building - the bars center
		Vector3 progressBarOffset = (buildingCollider.size*0.5f) - (m_ProgressBar.transform.localScale*0.5f);
		
		m_ProgressBar.Attach(attachTransform, new Vector3(0, -progressBarOffset.y, -100));
	}
	
	// 		
	// Ribbon..
	//
	private void AttachRibbon()
	{
		m_Ribbon = GameObject.Instantiate(FxManager.Instance.m_buildingRibbonFX) as GameObject;
		m_Ribbon.GetComponent<BuildingRibbon>().SetSize(Desc.DimensionX);

		// custom stuff for clicking, tooltips etc
		CmdSelectBuilding csc = new CmdSelectBuilding();
		csc.Building = this;
		m_Ribbon.GetComponent<CommandClick>().Command = csc;
		
		if (null != m_RibbonMarker)
		{
			m_Ribbon.transform.parent = m_RibbonMarker.transform;
			m_Ribbon.transform.localPosition = Vector3.zero;
		}
		else
		{
			m_Ribbon.transform.parent = UnityObject.transform;
			m_Ribbon.transform.localPosition = new Vector3(0, -90, -1f);
		}
	}
	
	/// <summary>
	/// Unparents the collect icon and the ribbon so they are no longer children of the building
	/// object, and forgets the ribbon reference.
	/// </summary>
	private void DetachRibbon()
	{
        if( null != m_CollectBuildingIcon )
        {
            m_CollectBuildingIcon.gameObject.transform.parent = null;
        }
        
		if (null != m_Ribbon)
		{
			m_Ribbon.gameObject.transform.parent = null;
			m_Ribbon = null;
		}
	}
	
	/// <summary>
	/// Lowers the init counter so Initialise may run again. Clips are copied to an array before
	/// removal because the live collection cannot be modified while it is enumerated. Paths,
	/// ribbon, progress bar and visitors are released, and UnityObject is set to null here without
	/// being destroyed.
	/// </summary>
	public virtual void Finalise()
	{
        m_initCounter--;
		exSpriteAnimation[] anims = UnityObject.GetComponentsInChildren<exSpriteAnimation>();
		
		foreach (exSpriteAnimation anim in anims)
		{
			anim.Stop();
			exSpriteAnimClip[] currentAnimClips = new exSpriteAnimClip[anim.animations.Count];
			anim.animations.CopyTo(currentAnimClips);
			
			foreach(exSpriteAnimClip animClip in currentAnimClips)
			{
				anim.RemoveAnimation(animClip);
			}
		}
		m_nightTintObjects.Clear();
		UnreferenceChildrenObjects();
		ClearVisitorCount();
		UnityObject = null;
	}

	/// <summary>
	/// Throws on a second call without Finalise. In spectator mode only the prefab is shown. Work
	/// in progress is completed at once if overdue, or else resumed with its saved start time.
	/// Otherwise the current state's prefab is shown, with a ribbon when waiting. Finally the "new"
	/// effect, the sound bank and the previous description name are set up.
	/// </summary>
	public virtual void Initialise()
	{
        if (0 != m_initCounter)
        {
            throw new Exception("Err initialise a building twice!");
        }
        m_initCounter++;
        
		TreeManager.Instance.BuildingGraph.AddBuilding(this, m_Pos);
		LoadOverlyingPrefabs();
		
		if (SocialManager.Instance.IsSpectatorMode)
		{
			SetBuildingPrefab(m_State);
			return;
		}
		
		if (IsHavingWorkDone())
		{
			if (GetBuildingWorkRemainingTime() <= 0)
			{
				CompleteBuildingWork(true);
			}
			else
			{
				BeginBuildingWork(m_State);
			}
		}
		else
		{
			// This section is a grim hack - cos' building work routines are able to activate SetBuildingPrefab at the same time as creating the FX.
			SetBuildingPrefab(m_State);
			if (IsWaiting())
			{
				AttachRibbon();
			}
		}
		
		if(m_shouldAttachNewIconGO==true)
		{
			AttachNewFx();
		}
       
		if(Desc.soundBank != null && Desc.soundBank != string.Empty)
		{
			SFXPlayer.Instance.LoadSoundBank(Desc.soundBank);
		}
		
		// setup the previous building description
		// assumes the next building follows the rule ####_01, ####_02, ..., ####_NN so there isn't one we can simply use GameDB.GetBuildingDescription to lookup
		// "ChevalBakery_02" would give "ChevalBakery_"
		if (Desc.UpgradeLevel > 0 && string.IsNullOrEmpty(m_PreviousBuildingDescription))
		{
			int lastIndex = Desc.name.LastIndexOf("_");
			m_PreviousBuildingDescription = Desc.name.Substring(0, lastIndex+1);
			// Levels below 10 get a leading zero: UpgradeLevel 3 gives "_02", UpgradeLevel 11
			// gives "_10". A name with no '_' yields a Substring of length 0, leaving just the
			// number.
			int previousLevel = Desc.UpgradeLevel - 1;
			if (previousLevel < 10)
			{
				m_PreviousBuildingDescription += "0";
			}
	
			m_PreviousBuildingDescription += previousLevel.ToString();
		}
	}

	/// <summary>
	/// Instantiates the factory prefab for the state at vPos, keeping the prefab's own rotation.
	/// </summary>
	private GameObject GetBuildingPrefab(Vector3 vPos, eState state)
	{
		string prefabName = GetBuildingPrefabName(state);
		GameObject asset = TreeManager.Instance.BuildingFactory.GetPrefabObject(prefabName); 

		return GameObject.Instantiate(asset, vPos, asset.transform.rotation) as GameObject; 
	}

	/// <summary>
	/// Order matters: SetUnityObject replaces the object and clears the tint list, so tint sprites
	/// must be registered after it. Colour and glow are then applied, and the Occupied bit is
	/// cleared, which hides the interior unless another reason still shows it.
	/// </summary>
	private void SetBuildingPrefab(eState state)
	{
		GameObject obj = GetBuildingPrefab(GetObjectPosition(), state);

		SetUnityObject(obj);
		ReferenceChildrenObjects(state);
		AddSpriteToNightTint(m_UnityObject);
		SetDaylightColor(TreeManager.Instance.BuildingGraph.LightColor);
		SetGlow(TreeManager.Instance.TreeLightController.LightGlow);
		StopShowInterior(ShowInteriorReason.Occupied);
	}

	/// <summary>
	/// Characters are notified before and after the swap. Old child references, the progress bar,
	/// the ribbon and the paths are released before the new prefab comes in.
	/// </summary>
	protected virtual void ReplaceBuildingPrefab(eState state)
	{
		App.Instance.CharacterManager.OnBuildingReplaceBegin(this);
		UnreferenceChildrenObjects();
		SetBuildingPrefab(state);
		App.Instance.CharacterManager.OnBuildingReplaceEnd(this);
		// Play build fx
        FxManager.Instance.PlayFxOnce(FxManager.Instance.m_placeBuildingFX, UnityObject.transform.position, 2);
	}
	
	/// <summary>
	/// Only new construction gets a background; upgrades get none. It is moved to the building's
	/// local position plus 0.01 on z.
	/// </summary>
	protected virtual void AddBuildingWorkBackground(eState state)
	{
		if (state == eState.eStateUnderConstruction)
		{
			Vector3 vPos = TreeManager.Instance.BuildingGraph.GetPosition(m_Pos);
			GameObject asset = TreeManager.Instance.BuildingFactory.GetPrefabObject(GetConstructionBackgroundPrefabName());

			m_ConstructionBG = GameObject.Instantiate(asset, vPos, asset.transform.rotation) as GameObject;
			m_ConstructionBG.transform.localPosition = UnityObject.transform.localPosition + new Vector3(0,  0, 0.01f);
			
			AddSpriteToNightTint(m_ConstructionBG);
		}
	}

	private void RemoveBuildingWorkBackground()
	{
		if (m_ConstructionBG != null)
		{
			RemoveSpriteToNightTint(m_ConstructionBG);
			GameObject.Destroy(m_ConstructionBG);
			m_ConstructionBG = null;
		}
	}

	/// <summary>
	/// For a 2×3 footprint: under construction gives "Construction_2x3_00", upgrading gives
	/// "Construction_2x3_01", and any other state uses the description's own prefab. The "d1"
	/// format writes at least one digit.
	/// </summary>
	protected virtual string GetBuildingPrefabName(eState state)
	{
        if (state == eState.eStateUnderConstruction)
        {
            return String.Format("Construction_{0}x{1}_00", Desc.DimensionX.ToString("d1"), Desc.DimensionY.ToString("d1"));
        }
        else if (state == eState.eStateUpgrading)
        {
            return String.Format("Construction_{0}x{1}_01", Desc.DimensionX.ToString("d1"), Desc.DimensionY.ToString("d1"));
        }
        
		return Desc.PrefabName;
	}

	public virtual void DestroyUnityObject()
	{	
		GameObject.Destroy(m_UnityObject);
		UnityObject = null;
	}
	
	/// <summary>
	/// Past half progress, for example 0.6, stage A is hidden and stage B shown. Below that nothing
	/// is toggled, since ReferenceChildrenObjects already hid B.
	/// </summary>
	private void UpdateBuildingWorkProgress(float fProgress, float fRemainingMins)
	{
		if (fProgress > 0.5f)
		{
			if (null != m_ConstructionA) { m_ConstructionA.SetActive(false); }
			if (null != m_ConstructionB) { m_ConstructionB.SetActive(true);  }

		}		
		UpdateProgressBar(fProgress, fRemainingMins);
	}
	
    /// <summary>
    /// Creates the bar lazily with the default colour when none exists, so progress can be shown
    /// even if BeginBuildingWork did not attach one.
    /// </summary>
    protected void UpdateProgressBar(float fProgress, float fRemainingMins)
    {
    	if( null == m_ProgressBar )
    	{
			SetProgressDisplayColor(App.Instance.ArtDB.Colours.DefaultProgressBarColor);
			AttachProgressDisplay();
    	}
		m_ProgressBar.Set(fProgress, fRemainingMins);
    }

	/// <summary>
	/// On false, timeString stays empty.
	/// </summary>
	public bool GetBuildingTaskTimeString(out string timeString)
	{
		timeString = string.Empty;
		float minutesLeft = 0.0f;
		if (GetBuildingTaskTimeLeft(out minutesLeft))
		{ 
			timeString = TaskTimeString(minutesLeft);
			return true;
		}

		return false;
	}

	protected virtual string TaskTimeString(float mins)
	{
		return TimeString.GetFormatedTimeString(mins, "STRING_READY");
	}
	
	/// <summary>
	/// minutesLeft stays −1 when no work is under way; during work it can be negative once the work
	/// is overdue.
	/// </summary>
	protected virtual bool GetBuildingTaskTimeLeft(out float minutesLeft)
	{
		minutesLeft = -1;
	
		if ( IsUnderConstruction() || IsUpgrading() )
		{
			minutesLeft = GetBuildingWorkRemainingTime();
			return true;
		}
				
		return false;
	}

	/// <summary>
	/// Destroys the previous object, parents the new one to the building layer, and rescans its
	/// paths.
	/// </summary>
	public virtual void SetUnityObject(GameObject obj)
	{
		if (null != UnityObject)
		{
			GameObject.Destroy(UnityObject);
		}
		UnityObject = obj;
		
		obj.transform.parent = TreeManager.Instance.BuildingFactory.BuildingLayer; 
		
		m_Paths.FindPaths(UnityObject);
	}

	/// <summary>
	/// Without an object, the position is computed from the slot and the footprint dimensions.
	/// </summary>
	public Vector3 GetObjectPosition()
	{
		if (null != UnityObject)
		{
			return  UnityObject.transform.position;
		}
		
		return TreeManager.Instance.BuildingGraph.GetPosition(m_Pos, Desc.DimensionX, Desc.DimensionY);
	}
	
	/// <summary>
	/// Needs a Unity object; falls back to the object's own transform when there is no
	/// "CenterMenuAnchorPoint" child.
	/// </summary>
	public Transform GetMenuCenterAnchor()
	{
		Transform anchorTransform = UnityObject.transform.FindChild("CenterMenuAnchorPoint");
		
		if (anchorTransform != null)
		{
			return anchorTransform;
		}
		
		return UnityObject.transform;
	}

	/// <summary>
	/// The construction background moves by the same delta so it stays aligned. Nothing moves when
	/// there is no object.
	/// </summary>
	public void SetObjectPosition(Vector3 vPos)
	{
		if (null != UnityObject)
		{
			Vector3 vDelta = vPos - UnityObject.transform.position;
			UnityObject.transform.position = vPos;
			
			if (null != m_ConstructionBG)
			{
				m_ConstructionBG.transform.position += vDelta;
			}
		}
	}
	
	/// <summary>
	/// Only stores the slot; renaming and moving happen in OnMoveOrPlaceEnd.
	/// </summary>
	public void SetPositionID(uint PosID)
	{
		m_Pos = PosID;
	}
	
	/// <summary>
	/// Nearby characters are recalled before the building changes, and locales are rebuilt for
	/// in-tree slots. Instant upgrades go straight to CompleteBuildingWork, which switches to the
	/// UpgradesTo description.
	/// </summary>
	public void Upgrade(bool instant)
	{
		m_State = eState.eStateUpgrading;
		HandleBystandersToDrasticEvent (false);
		
		// This is slow but is justified given this is a relatively rare operation (i.e. it happens when build activities are performed)
		if (BuildingGraph.IsInTree((BuildingGraph.SpecialLocation) Location))
		{
			TreeManager.Instance.TreeStructure.RebuildLocales(this);
		}
		
		if (instant)
		{
			CompleteBuildingWork(true);
		}
		else
		{
			BeginBuildingWork (eState.eStateUpgrading);
		}
	}

	/// <summary>
	/// Completes as non-instant, so the progress bar and background are removed and the builder is
	/// returned to the pool.
	/// </summary>
	public void HurryBuildingWork()
	{
		CompleteBuildingWork(false);
	}
	
	public void Build()
	{
		m_State = eState.eStateUnderConstruction;
		BeginBuildingWork (eState.eStateUnderConstruction);
	}

	/// <summary>
	/// Further checks run only when neither Locked nor NoUpgrade is set, and each failing check
	/// adds its bit. Fame enough but short of wood with no free builder gives NotEnoughWood |
	/// NoBuilder = 32 | 4 = 36. A zero build time does not need a builder.
	/// </summary>
	public BuildingFailType CheckUpgradePossible()
	{
		BuildingFailType fail = CheckUpgradeAvailable();
		
		if ((fail & (BuildingFailType.Locked | BuildingFailType.NoUpgrade)) == 0)
		{
			BuildingDescription desc = Desc.UpgradesTo;
			
			BuildersYard bysrd = TreeManager.Instance.BuildingGraph.BuildersYard;
			if (App.Instance.LRPlayer.FameLevel < desc.minFameLevel)
			{
				fail |= BuildingFailType.NotEnoughFame;
			}
			
			if( !App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Stone, desc.StoneCost ) )
			{
                fail |= BuildingFailType.NotEnoughStone;
            }
			
			if( !App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Wood, desc.WoodCost ) )
			{
                fail |= BuildingFailType.NotEnoughWood;
            }
			
			if( !bysrd.HasFreeBuilder() && desc.BuildTime != 0.0f)
			{
				fail |= BuildingFailType.NoBuilder;
			}
			
			if( !App.Instance.LRPlayer.Currencies.CanAffordToSpend(desc.CostType, desc.BuildCost))
			{
				fail |= BuildingFailType.CantAfford;
			}
		}	
		return fail;
	}
	
	/// <summary>
	/// In this method the only failure is NoUpgrade, set when there is no next level or it is
	/// blocked.
	/// </summary>
	protected BuildingFailType CheckUpgradeAvailable()
	{
		BuildingFailType fail = BuildingFailType.NoProblem;
		BuildingDescription desc = Desc.UpgradesTo;
		if (desc == null || desc.blocked == true) { fail = BuildingFailType.NoUpgrade; }
		return fail;
	}

	/// <summary>
	/// A house occupant who is at or heading to this building is sent elsewhere through emergency
	/// posting, and the upgrade sign is hidden during the move.
	/// </summary>
	public void OnMoveBegin()
	{
		ClearVisitorCount();
		HandleBystandersToDrasticEvent(true);
		
		House occupiableBuilding = this as House;
		if (occupiableBuilding != null)
		{
			Character occupant = occupiableBuilding.GetOccupant();
			if (occupant != null)
			{
				if (occupant.IsAtPathable(occupiableBuilding) || occupant.IsPathingToPathable(occupiableBuilding))
				{
					occupant.ActivateEmergencyPosting();
				}
			}
		}
		
		if (m_UpgradeSignMarker != null)
		{
			m_UpgradeSignMarker.SetActive(false);
		}
	}

	/// <summary>
	/// Renames for the new slot, which changes ID, then moves the object and any construction
	/// background. m_Pos itself is not changed here.
	/// </summary>
	public void OnMoveOrPlaceEnd(uint PosID)
	{
		RenameForNewPosition (PosID);
		Vector3 vNewPos = TreeManager.Instance.BuildingGraph.GetPosition(PosID, Desc.DimensionX, Desc.DimensionY);
		SetObjectPosition(vNewPos);	
	}

	public virtual bool CanMove()
	{
		return ! IsHavingWorkDone();
	}
	
	public virtual string GetCantMoveMessage()
	{
		return string.Empty;
	}

	/// <summary>
	/// Characters whose own home is having work done are sent elsewhere through emergency posting;
	/// all others are recalled.
	/// </summary>
	protected void HandleBystandersToDrasticEvent(bool bEventIncludesBridge)
	{
		IEnumerable<Character> charactersInProximity = App.Instance.CharacterManager.ListCharactersInteractingWithBuilding(this);
		foreach(Character c in charactersInProximity)
		{
			House home = c.GetHouse();
			if (home != null && home.IsHavingWorkDone())
			{
				c.ActivateEmergencyPosting();
			}
			else
			{
				c.ActivateEmergencyRecall();
			}
		}
	}
	
	/// <summary>
	/// Nothing updates in spectator mode. Monuments force their interior on every frame. The idle
	/// icon is shown or hidden and tinted each frame, and the upgrade sign is refreshed when the
	/// prefab has a sign anchor.
	/// </summary>
	public virtual void Update()
	{
		if (SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		
		if (IsHavingWorkDone())
		{
			UpdateBuildingWork();
		}
		
		if(Desc.Type==eBuildingType.eMonument)
		{
			ShowInterior(ShowInteriorReason.Forced);				
		}
		if (IsIdling()==true)
		{
			if((m_overlayIcon==null || m_overlayIcon.activeSelf==false))
			{
				ShowOverlayIdleIcon(GetIdlingFxType(), true);
			}
			if (m_overlayIcon != null)
			{
				BuildingCollect bc=m_overlayIcon.GetComponent<BuildingCollect>();
				bc.SetBackgroundIconColor(GetOverlayIconColor());
			}
		}
		else if (m_overlayIcon != null && m_overlayIcon.activeSelf == true)
		{
			ShowOverlayIdleIcon(GetIdlingFxType(), false);
		}
		
		if(m_UpgradeSignMarker != null)
		{
			ShowUpgradeSign(CheckUpgradePossible());
		}
	}
	
	/// <summary>
	/// Accepts when no builder is held or when clearing with 0. With builder 7 held, SetWorker(9)
	/// returns false and SetWorker(0) clears it.
	/// </summary>
	public bool SetWorker(uint BuilderID)
	{
		if (m_BuilderID == 0 || BuilderID == 0)
		{
			m_BuilderID = BuilderID;
			return true;
		}
			
		return false;
	}
	
	public Character GetWorker()
	{
		return (m_BuilderID != 0) ? App.Instance.CharacterManager.GetCharacter(m_BuilderID) : null;
	}
	
	public bool IsUnderConstruction()
	{		
		return m_State == eState.eStateUnderConstruction;
	}
	
	public bool IsUpgrading()
	{
		return m_State == eState.eStateUpgrading;
	}
	
	/// <summary>
	/// Uses the target description's build time rather than m_ConstructionTotalDuration: a
	/// 60-minute upgrade started 45 minutes ago gives 15. An overdue job gives a negative value,
	/// and no work gives 0.
	/// </summary>
	public float GetBuildingWorkRemainingTime()
	{
		return IsHavingWorkDone() ? ( ( m_State == eState.eStateUpgrading ) ? Desc.UpgradesTo.BuildTime : Desc.BuildTime) 
						- App.Instance.GameTimer.GetMinsSince(m_ConstructionStartTime) : 0;
	}

	public bool IsHavingWorkDone()
	{
		return m_State == eState.eStateUnderConstruction || m_State == eState.eStateUpgrading;
	}
	
	public virtual bool IsOperational()
	{
		return m_State == eState.eStateOperational;
	}
	
	/// <summary>
	/// Locales are rebuilt because an operational building can change the tree's paths.
	/// </summary>
	protected void SetOperational()
	{
		m_State = eState.eStateOperational;
		TreeManager.Instance.TreeStructure.RebuildLocales(this);
	}
	
	public bool IsWaiting()
	{
		return m_State == eState.eStateWaiting;
	}
	
	public virtual PathableImplementation GetPathForBuilder()
	{
		return m_Paths;
	}
	
	/// <summary>
	/// Locations where builders can work; only those the builder's paths actually reach are used.
	/// </summary>
	static private PathLocation[] aContructionPathLocations = new PathLocation[]{
			PathLocation.Saw,
			PathLocation.Saw1,
			PathLocation.Hammer,
			PathLocation.Hammer1,
			PathLocation.Hammer2,
			PathLocation.Hammer3,
	};
	
	/// <summary>
	/// Collects builder paths ending at any construction location and picks one with FGRandom. A
	/// path named "ToSaw" maps to the Saw action and every other path to Hammer. The ref arguments
	/// are untouched when false is returned.
	/// </summary>
	public bool GetRandomConstructionPathAndAction(ref PathDefinition chosenpath, ref PathLocation chosenloc, ref ActionType action)
	{
		List<PathDefinition> validPaths = new List<PathDefinition>();
		int numPotentialLocs = aContructionPathLocations.Length;
		for (int i = 0; i < numPotentialLocs; i ++)
		{
			PathDefinition path = GetPathForBuilder().GetPath(aContructionPathLocations[i]);
			if (path != null)
			{
				validPaths.Add (path);
			}
		}
		
		if (validPaths.Count > 0)
		{
			int Found = FGRandom.GetRandomIntExcludingMax(0, validPaths.Count - 1);
			PathDefinition pdag=validPaths[Found];
			chosenpath = pdag;
			chosenloc = pdag.EndLocation	;
			if(pdag.Name == "ToSaw")
			{
				action=ActionType.Saw;
			}
			else
			{
				action = ActionType.Hammer;
			}
			return true;
		}
		
		return false;
	}
	
	public bool HasVisitors()
	{
		return m_Visitors.Count > 0;
	}
	protected virtual bool CanBeVisited()
	{
		return true;
	}
	public void ClearVisitorCount()
	{
		m_Visitors.Clear();	
		StopShowInterior(ShowInteriorReason.Occupied);
	}
	
	/// <summary>
	/// When visits are not allowed, this character and every current visitor are sent home and the
	/// list is emptied. Otherwise each entry or exit changes the list at most once and plays the
	/// door sound, and the Occupied bit follows whether anyone is left inside.
	/// </summary>
	public void AdjustVisitors(Character character, bool bGoingIn)
	{
		if (!CanBeVisited())
		{
			character.SetDestination(Destination.eHome);

			foreach (uint visitorID in m_Visitors)
			{
				Character visitingCharacter = App.Instance.CharacterManager.GetCharacter(visitorID);
				if (visitingCharacter != null)
				{ 
					visitingCharacter.SetDestination(Destination.eHome);
				}
			}
			
			m_Visitors.Clear();
			return;
		}
		
		if (bGoingIn)
		{
			if (!m_Visitors.Contains(character.ID))
			{  
				SFXPlayer.Instance.PlaySFX("BuildingDoorOpen", character.Avatar.Controller.transform.position );
				m_Visitors.Add(character.ID);
			}
		}
		else
		{
			if (m_Visitors.Contains(character.ID))
			{				
				SFXPlayer.Instance.PlaySFX("BuildingDoorOpen", character.Avatar.Controller.transform.position );
				m_Visitors.Remove(character.ID);
			}
		}
		
		if (m_Visitors.Count > 0)
		{
			ShowInterior(ShowInteriorReason.Occupied);
		}
		else
		{
			StopShowInterior(ShowInteriorReason.Occupied);
		}
	}

	/// <summary>
	/// Resets the child references, then looks children up by name. Operational or waiting
	/// buildings in the tree need "Interior" and "Exterior" children, get an upgrade sign outside
	/// spectator mode, and have any "Preview" hidden. Under construction needs "ConstructionA" and
	/// "ConstructionB", with B hidden. Upgrading looks up neither set. The icon marker is checked
	/// in every state.
	/// </summary>
	protected virtual void ReferenceChildrenObjects(eState state)
	{
		Interior				= null;
		Exterior				= null;
		Preview					= null;
		m_ConstructionA			= null;
		m_ConstructionB			= null;
		m_IconMarker			= null;
		m_ProgressMarker 		= null;
		m_RibbonMarker			= null;
		m_IconMarker			= null;
		
		Transform CandidateTransform;
		if (state == eState.eStateOperational || state == eState.eStateWaiting)
		{
			if( BuildingGraph.IsInTree((BuildingGraph.SpecialLocation) Location) )
			{
				CandidateTransform = m_UnityObject.transform.FindChild("Interior");
				Interior = CandidateTransform.gameObject;
				CandidateTransform = m_UnityObject.transform.FindChild("Exterior");
				Exterior = CandidateTransform.gameObject;
				
				CandidateTransform = m_UnityObject.transform.FindChild("UpgradeSignAnchor");
				if(CandidateTransform != null && SocialManager.Instance.IsSpectatorMode==false)
				{
					m_UpgradeSignMarker = CandidateTransform.gameObject;
					GameObject newSign = TreeManager.Instance.BuildingFactory.CreateBuildingUpgradeSign();
					newSign.transform.parent = m_UpgradeSignMarker.transform;
					newSign.transform.localPosition = Vector3.zero;
					m_nightTintObjects.Add(newSign.GetComponent<exSprite>());
					m_UpgradeAnimator = newSign.GetComponent<exSpriteAnimation>();
				}
				
				CandidateTransform = m_UnityObject.transform.FindChild("Preview");
				
				Preview = CandidateTransform != null ? CandidateTransform.gameObject : null;
				
				if (Preview != null)
				{
					Preview.SetActive(false);
				}
			}
		}
		else if (state == eState.eStateUnderConstruction)
		{
			CandidateTransform = m_UnityObject.transform.FindChild("ConstructionA");
			m_ConstructionA = CandidateTransform.gameObject;
			CandidateTransform = m_UnityObject.transform.FindChild("ConstructionB");
			m_ConstructionB = CandidateTransform.gameObject;
			m_ConstructionB.SetActive(false);
		}
		
		CandidateTransform = UnityObject.transform.FindChild("Building_NewMarker");

		if( CandidateTransform != null)
		{
			m_IconMarker = CandidateTransform.gameObject;
		}
	}
	
	/// <summary>
	/// Releases what belongs to the current object before it is replaced or finalised: the progress
	/// bar, the ribbon and the paths.
	/// </summary>
	protected virtual void UnreferenceChildrenObjects()
	{	
		DetachProgressDisplay();
		DetachRibbon();
		
		m_Paths.ClearPaths();
	}
	
	/// <summary>
	/// Returns the first object, including the root, whose name matches exactly.
	/// GetComponentsInChildren without includeInactive only searches active objects.
	/// </summary>
	protected GameObject FindSubObject(string strObjName)
	{
		GameObject objFound = null;
		
		Transform[] childTransforms = UnityObject.GetComponentsInChildren<Transform>();
		foreach( Transform trnsChild in childTransforms )
		{
			if( trnsChild.gameObject.name.Equals(strObjName) )
			{
				objFound = trnsChild.gameObject;
				break;
			}
		}

		return objFound;
	}
	
	protected virtual void OnBuildingWorkBeginPre(eState state) {}
	protected virtual void OnBuildingWorkBeginPost(eState state) {}
	
	
	/// <summary>
	/// A zero build time completes at once. The old tick count tells a resume from a fresh start: a
	/// resume keeps its start time, sets the upgrade prefab without the replace effect, and skips
	/// the duration, start event and radial. A fresh start stamps the current time and uses
	/// ReplaceBuildingPrefab for upgrades.
	/// </summary>
	private void BeginBuildingWork(eState state)
	{

		if ( (state == eState.eStateUpgrading && Desc.UpgradesTo.BuildTime == 0.0f) ||
			 (state == eState.eStateUnderConstruction && Desc.BuildTime == 0.0f) )
		{
			CompleteBuildingWork(true);
			return;
		}		
	 
	 	long beginWorkTickCache = m_ConstructionStartTime.Ticks;
		if (m_ConstructionStartTime.Ticks == 0)
		{
			m_ConstructionStartTime = App.Instance.GameTimer.GetTime();
		}
		
		OnBuildingWorkBeginPre(state);	
		
		// Set the appearance of the building...
		if (state == eState.eStateUpgrading)
		{
			// NB - when reading back the state, the upgrade stage is not exercised, so the building will jump
			// straight to being in progress mode
			if (beginWorkTickCache != 0)
			{
				SetBuildingPrefab(state);
			}
			else
			{
				ReplaceBuildingPrefab(state);
			}
		}
		else
		{
			SetBuildingPrefab(state);
		}
		
		AddBuildingWorkBackground(state);
		
		// Allocate builder...
		TreeManager.Instance.BuildingGraph.BuildersYard.AssignBuilderToWork(this);
		
		OnBuildingWorkBeginPost(state);	
            
        SetProgressDisplayColor(App.Instance.ArtDB.Colours.DefaultProgressBarColor);
		AttachProgressDisplay();
		
		m_buildingLoop = SFXPlayer.Instance.PlaySFX("BuildingStarted", UnityObject.transform.position, true);	
		
		if(beginWorkTickCache <= 0)
		{
			// Reads m_State rather than state; Build and Upgrade set m_State to the same value
			// before calling.
			SetConstructionTime(m_State == eState.eStateUnderConstruction ? Desc.BuildTime : Desc.UpgradesTo.BuildTime);
			if(OnBuildingConstructionWorksStarted!=null)
			{
				OnBuildingConstructionWorksStarted(this);
			}
			showRadialOnBuildingWorkStart = true;
		}
	}
	
	/// <summary>
	/// Set when work starts fresh and consumed on the next UpdateBuildingWork, which then reopens
	/// the building's menu.
	/// </summary>
	protected bool showRadialOnBuildingWorkStart = false;
	
	private void UpdateBuildingWork()
	{
		if(showRadialOnBuildingWorkStart)
		{
			MenuManager.Instance.Exit();			// need to turn off ALL the radials, because when this object gets static added, it remakes all the transforms, thus nulling references used to reposition the radial buttons (unless the radial button is the attached one to the building)
			CmdSelectBuilding csc = new CmdSelectBuilding();
			csc.Building = this;
			csc.Execute();
			showRadialOnBuildingWorkStart = false;
		}
		
		// Progress is elapsed minutes over the total, clamped to 1: 30 of 120 minutes gives 0.25
		// with 90 minutes left, and reaching 1 completes the work.
		float fProgress = (App.Instance.GameTimer.GetMinsSince(m_ConstructionStartTime)) / m_ConstructionTotalDuration;
		if (fProgress > 1)
			fProgress = 1;

		if (fProgress==1)
		{
			CompleteBuildingWork(false);
		}
		else
		{
			float timeLeftmin=m_ConstructionTotalDuration - (App.Instance.GameTimer.GetMinsSince(m_ConstructionStartTime));
			UpdateBuildingWorkProgress(fProgress,timeLeftmin);
		}
	}
	
	public void SetConstructionTime(float duration)
	{
		m_ConstructionTotalDuration = duration;
	}

	protected virtual bool IsBuildingCollectionRequired()
	{
		return true;
	}
	
	protected virtual void OnBuildingWorkCompletedPre() {}
	protected virtual void OnBuildingWorkCompletedPost() {}
	
	/// <summary>
	/// The start time is reset first so any later work counts as a fresh start. For upgrades the
	/// current name is recorded and the description switched before the prefab swap, so the new
	/// prefab comes from the upgraded description. With bInstant true, the progress bar, background
	/// and builder are left as they are.
	/// </summary>
	private void CompleteBuildingWork( bool bInstant )
	{
		m_ConstructionStartTime = new DateTime(0);
		
		OnBuildingWorkCompletedPre();		
		
		// What about upgrade complete?
		if( m_State == eState.eStateUpgrading )
		{
			m_PreviousBuildingDescription = Desc.name;
			UpdateProperties(Desc.UpgradesTo);
		}
			
		ReplaceBuildingPrefab(eState.eStateOperational);
		
		OnBuildingWorkCompletedPost();		
		
		// Release the builder
		if (false == bInstant)
		{	
			RemoveProgressDisplay();
			RemoveBuildingWorkBackground();
		}
		
		// Buildings needing collection wait with a ribbon; the rest become operational at once.
		if (IsBuildingCollectionRequired())
		{
			m_State = eState.eStateWaiting;
			if (false == bInstant)
			{
				TreeManager.Instance.BuildingGraph.BuildersYard.ReturnBuilderToPool(this);
			}

			AttachRibbon();
		}
		else
		{
			if (false == bInstant)
			{
				TreeManager.Instance.BuildingGraph.BuildersYard.ReturnBuilderToPool(this);
			}
			SetOperational();
		}
		
		if(OnBuildingConstructionWorksFinished!=null)
		{
			OnBuildingConstructionWorksFinished(this);
		}
		if(m_buildingLoop!=null)
		{
			m_buildingLoop.Stop();
			GameObject.Destroy(m_buildingLoop);
			m_buildingLoop = null;
		}
		
		SFXPlayer.Instance.PlaySFX("BuildingCompleteSting");
		
		// This should work, cos if it's working then you can't select the building anyway!
		UnSelect();
	}
	
	protected virtual void OnConstructionCollected(){}
		
	/// <summary>
	/// Makes the building operational, destroys the collect icon, and plays the ribbon's opening
	/// animation after unparenting it and before destroying it. Fame is then awarded at the
	/// building's transform and the subclass hook and static event run.
	/// </summary>
	public virtual void CollectConstruction()
	{
		SetOperational();
        GameObject.Destroy(m_CollectBuildingIcon);
        m_CollectBuildingIcon = null;
		if(m_Ribbon!=null)
		{
			m_Ribbon.transform.parent=null;
			m_Ribbon.GetComponent<BuildingRibbon>().PlayOpeningAnim();
			GameObject.Destroy(m_Ribbon);
			m_Ribbon = null;
			SFXPlayer.Instance.PlaySFX("Ribbon");
		}
		
		App.Instance.LRPlayer.IncreaseFamePoints( m_UnityObject.transform );
		OnConstructionCollected();
        if (ConstructionCollected != null)
        {
            ConstructionCollected(this);
        }
	}

	/// <summary>
	/// A 2×3 footprint gives "ConstructionBackground_2x3_00".
	/// </summary>
	public string GetConstructionBackgroundPrefabName()
	{
		return String.Format("ConstructionBackground_{0}x{1}_00", Desc.DimensionX.ToString("d1"), Desc.DimensionY.ToString("d1"));
	}
	
	
	/// <summary>
	/// Holds at most one reservation per building. A path reserves the plan, plays through
	/// PlayPlannedPathAnim, and the plan lapses once that animation stops. m_PathAnimPlan is a
	/// non-readonly struct field, so calls on it change the stored copy; copying it to a local
	/// would lose updates.
	/// </summary>
	struct PathAnimPlan
	{
		public bool Active;
		public exSpriteAnimation CurrentAnim;
		public NavigationPath PlanningPath;
		
		public void Clear()
		{
			if( null != CurrentAnim ) { CurrentAnim.Stop(); }
			CurrentAnim = null;
			Active = false;
		}
		
		/// <summary>
		/// Fails while another reservation is active.
		/// </summary>
		public bool ReservePlan( NavigationPath path )
		{
			bool bSucceeded = false;
			if( ! Active )
			{
				Active = true;
				PlanningPath = path;
				bSucceeded = true;
			}
			
			return bSucceeded;
		}
		
		/// <summary>
		/// Only the path that holds the reservation can cancel it.
		/// </summary>
		public bool CancelReservedPlan( NavigationPath path )
		{
			bool bCancelled = false;
			if( Active && PlanningPath == path )
			{
				Active = false;
				PlanningPath = path;
				bCancelled = true;
			}
			
			return bCancelled;
		}
	}
	
	private PathAnimPlan m_PathAnimPlan = new PathAnimPlan();
	
	
	/// <summary>
	/// Returns true while a reservation is held, after first clearing one whose animation has
	/// stopped. A reservation whose animation has not started yet stays active.
	/// </summary>
	public bool IsPathAnimPlanAvailable()
	{
		UpdatePathAnimPlan();
		return m_PathAnimPlan.Active;
	}
	
	private void UpdatePathAnimPlan()
	{
		if( m_PathAnimPlan.Active && null != m_PathAnimPlan.CurrentAnim && ! m_PathAnimPlan.CurrentAnim.IsPlaying( string.Empty ) )
		{
			m_PathAnimPlan.Clear();
		}
	}
	
	public bool ReservePathAnimPlan( NavigationPath path )
	{
		return m_PathAnimPlan.ReservePlan( path );
	}
	
	public bool CancelReservedPathAnimPlan( NavigationPath path )
	{
		return m_PathAnimPlan.CancelReservedPlan( path );
	}
	
	/// <summary>
	/// Plays only for the path recorded as planning, whether or not the plan is still active. The
	/// animation is stored by ref so UpdatePathAnimPlan can watch it.
	/// </summary>
	public bool PlayPlannedPathAnim(NavigationPath path, string strObjectName, exSpriteAnimClip clip)
	{
		bool bPlanned = m_PathAnimPlan.PlanningPath == path;
		bool bPlayed = false;
		if( bPlanned )
		{	
			bPlayed = PlayAnim( strObjectName, clip, ref m_PathAnimPlan.CurrentAnim);
		}
			
		return bPlanned && bPlayed;
	}
	
	public bool PlayIncidentalPathAnim(string strObjectName, exSpriteAnimClip clip)
	{
		exSpriteAnimation notUsed = null;
		return PlayAnim( strObjectName, clip, ref notUsed );
	}
	
	/// <summary>
	/// A given clip must already belong to the object's sprite animation. A null clip plays the
	/// default, if any. rAnim is set only when something plays.
	/// </summary>
	private bool PlayAnim( string strObjectName, exSpriteAnimClip clip, ref exSpriteAnimation rAnim )
	{
		bool bPlayed = false;
		GameObject obj =  FindSubObject(strObjectName) ;
		
		if( null != obj )
		{
			exSpriteAnimation anim = obj.GetComponent<exSpriteAnimation>();
			if( null != anim )
			{
				if( clip != null )
				{
					if( anim.animations.Contains( clip ) )
					{
						anim.Play(clip.name);
						rAnim = anim;
						bPlayed = true;
					}
				}	
				else if( anim.defaultAnimation != null )
				{
					anim.PlayDefault();
					rAnim = anim;
					bPlayed = true;
				}
			}
		}
		
		return bPlayed;
	}
	
	/// <summary>
	/// ID is the CRC32 of Name, so buildings with the same name get the same ID.
	/// </summary>
	private void DetermineID()
	{
		CRC32 crc = new CRC32(Name);
		ID = (uint)crc;		
	}
	
	/// <summary>
	/// Looks only at direct children whose name contains "Glow". Alpha is set to the glow value and
	/// the sprite is disabled at 0 or below; sprites already at that alpha are skipped.
	/// </summary>
	private void SetChildrensGlow(Transform childTrans, string childName, float glow)
	{
		int count = childTrans.childCount;
		int i;
		Transform child;
		exSprite obj;

        for (i=0; i < count; i++)
		{
			child=childTrans.GetChild(i);
			if (child.gameObject.name.Contains("Glow") )
			{
			 	obj = child.GetComponent<exSprite>();
				if(obj!=null)
				{
					if(obj.color.a!=glow)
					{
						obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, glow);
						obj.enabled = glow > 0.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Inactive halves are skipped, which is why ShowInterior reapplies glow after activating the
	/// interior.
	/// </summary>
	public void SetGlow(float glow)
	{
		if(null!=m_Interior)
		{
			if(m_Interior.activeSelf==true)
			{
				SetChildrensGlow(m_Interior.transform, "GenericGlow", glow);
			}
		}
		if(null!=m_Exterior )
		{
			if(m_Exterior.activeSelf==true)
			{
				SetChildrensGlow(m_Exterior.transform, "ExteriorGlow", glow);
			}
		}
	}
	
	#region ISavable implementation

        public string Key
        {
        get { return "Building"; }
        }

		protected virtual void OnWriteSaveData() {}
		/// <summary>
		/// All values go inside a Push/Pop scope keyed by key and index, and the subclass hook
		/// writes into the same scope. The start time is stored as elapsed time.
		/// </summary>
		public void WriteSaveData(string key, int index)
		{
			OBROFENSaveData.Dico.Push(key, index);
			{
				OBROFENSaveData.Dico.SetValue("Name", Name);
				OBROFENSaveData.Dico.SetValue("DescriptionName", Desc.name);
				OBROFENSaveData.Dico.SetValue("Type", (int) Desc.Type);
				OBROFENSaveData.Dico.SetValue("State", (int) m_State);	
				OBROFENSaveData.Dico.SetValue("PosID", m_Pos);
				OBROFENSaveData.Dico.SetValue("OverlayIconNewPresent", m_NewFxGO != null);
				OBROFENSaveData.Dico.SetValue("ConstructionDuration", m_ConstructionTotalDuration);
				OBROFENSaveData.Dico.SetValue("PreviousBuildingDescription", m_PreviousBuildingDescription);
				OBROFENSaveHelper.WriteElapsedTimeData("ConstructionElapsedTime", m_ConstructionStartTime);
				OnWriteSaveData();
			}
			OBROFENSaveData.Dico.Pop();
		}

		protected virtual void OnReadSaveData() {}
		/// <summary>
		/// Restores state, duration, the "new" flag, the previous description and the start time;
		/// Name, Desc and m_Pos are not restored by this method. A missing state defaults to under
		/// construction. This must run before Initialise, which acts on the restored state.
		/// </summary>
		public void ReadSaveData(string key, int index)
		{
			OBROFENSaveData.Dico.Push(key, index);
			{
				m_State = (eState) OBROFENSaveData.Dico.GetValue<int>("State", (int) eState.eStateUnderConstruction);	
				m_ConstructionTotalDuration = OBROFENSaveData.Dico.GetValue<float>("ConstructionDuration", 0.0f);
				m_shouldAttachNewIconGO = OBROFENSaveData.Dico.GetValue<bool>("OverlayIconNewPresent", false);
				m_PreviousBuildingDescription = OBROFENSaveData.Dico.GetValue<string>("PreviousBuildingDescription", string.Empty);
				m_ConstructionStartTime = OBROFENSaveHelper.ReadElapsedTimeData("ConstructionElapsedTime", "ConstructionStartTime", false);
				OnReadSaveData();
			}
			OBROFENSaveData.Dico.Pop();
		}
	#endregion
	
	/// <summary>
	/// Virtual so subclasses can pick up other values from the new description.
	/// </summary>
	protected virtual void UpdateProperties(BuildingDescription desc)
	{
		Desc = desc;
	}
	
	// NB these actions are confusingly named and are mostly a consequence of 
	// trying to be too accurate and the player being too stupid to understand!	
	// Hence the 5 variations which are simply wrappers calling out the appropriate function
	public virtual bool SpeedUpPrimaryFunctionEnable()
	{
		return false;
	}

	public virtual bool PrimaryFunctionEnable()
	{
		// This described pretty well the case of an under construction building requiring the player to pay to 
		// instantly to make it operational.....
		return ! IsHavingWorkDone();
	}
	
	public virtual bool OnPrimaryFunction()
	{
		return false;
	}

	public virtual bool SecondaryFunctionEnable()
	{
		return ! IsHavingWorkDone();
	}
	
	public virtual bool OnSecondaryFunction()
	{
		return false;
	}
	
	/// <summary>
	/// CheckUpgradePossible adds no other bits once NoUpgrade is set, so only that exact value
	/// blocks here; shortages such as CantAfford still allow the upgrade menu while no work is
	/// under way.
	/// </summary>
	public virtual bool CanUpgrade()
	{
		BuildingFailType fail = CheckUpgradePossible();
		
		return fail != BuildingFailType.NoUpgrade && ! IsHavingWorkDone();
	}
	
	public bool CanHurryConstruction()
	{
		return IsHavingWorkDone();
	}
	
	public virtual eGUIMenuItemGroup GetMenuType()
	{
		return eGUIMenuItemGroup.eVillagerHouse;
	}

	protected virtual bool IsBuildingPrimaryFunctionRadialVisible()
	{
		return Desc.Category != BuildingCategory.Monument;
	}
	
	/// <summary>
	/// Functions not listed here are always visible.
	/// </summary>
	public virtual bool IsRadialVisible(eMenuItemFunction radialfunction)
	{
		bool isVisible = true;
		switch(radialfunction)
		{
		case eMenuItemFunction.Upgrade:
		case eMenuItemFunction.UpgradeBuilder:
			BuildingFailType fail = CheckUpgradePossible();
			if (fail == BuildingFailType.NoUpgrade)
			{
				isVisible = false;
			}
			break;
		case eMenuItemFunction.BuildingPrimaryFunction:
			isVisible = IsBuildingPrimaryFunctionRadialVisible();
			break;
		case eMenuItemFunction.Hurry:
			isVisible = CanHurryConstruction();
			break;
		}
		
		return isVisible;
	}
	
	public void PerformUpgrade(bool instant)
	{
		App.Instance.LRPlayer.PurchaseBuildingUpgrade(this, instant);		
	}
	
	/// <summary>
	/// Needs Desc.UpgradesTo to be non-null. famePoints is the difference between levels: 50 at the
	/// next level against 30 now gives 20. Locked takes precedence over the fame message.
	/// </summary>
	public virtual void RetrieveUpgradeData(out int cost, out int woodCost, out int stoneCost, out Currencies.Type currency, out bool locked, out BuildingFailType failType, out float minutesToUpgrade, out string lockedMessage, out int famePoints)
	{
		locked = false;
		BuildingDescription nextLevelDesc = Desc.UpgradesTo;

		currency = nextLevelDesc.CostType;
		cost = nextLevelDesc.BuildCost;
		woodCost = nextLevelDesc.WoodCost;
		stoneCost = nextLevelDesc.StoneCost;
		famePoints = nextLevelDesc.famePoints - Desc.famePoints;
		
		minutesToUpgrade = Desc.UpgradesTo.BuildTime;
		lockedMessage = string.Empty;
		
		failType = CheckUpgradePossible();
		
		if( (failType & BuildingFailType.Locked) != 0 )
		{
			lockedMessage = StringLocalisation.Localise("STRING_CANT_BUILD_BLUEPRINT_REQUIRED");
			locked = true;
		}
		else if( ( failType & BuildingFailType.NotEnoughFame ) != 0 )
		{
			lockedMessage = string.Format( StringLocalisation.Localise("STRING_BUILD_FAME_NEEDED"), nextLevelDesc.minFameLevel );
			locked = true;
		}
	}
	
	// Internal use only...
	public int GetNextUpgradeLevel()
	{
		return Desc.UpgradeLevel + 2;
	}
}
