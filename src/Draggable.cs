/*
 * Runs the drag-and-drop placement of one building on the tree grid, as a single active instance
 * reachable through Instance. StartDragging switches the cameras to the Draggable layer, spawns
 * tinted preview copies of every existing building and attaches tick and cross buttons. OnPress
 * then drives SetState: while Dragging, Update follows the touch and recomputes the grid position
 * each frame, and Drop snaps to it and shows the buttons. Confirmed or Canceled restores the
 * camera and input layers through ResetTreeAfterMove and destroys the object. Subclasses hook in
 * through IsSpecial, GetSnappedPosition, MoveToPosition and the confirm and cancel callbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Draggable : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened Draggable,
    /// or null once that one is destroyed.
    /// </summary>
    protected static Draggable instance = null;

    public float m_ScreenWidth;
    public float m_ScreenHeight;

    protected Vector3 startPosition;
    protected Vector3 newPosition;
    protected Vector3 touchStartPos;
    protected Vector3 draggingOffset;
    protected Vector2 m_BuildingSize;

    public GameObject m_OptionsButtonsTick;
    protected GameObject m_OptionsButtonsCross;
    protected GameObject m_BuildingGFXNode;
    private UISprite m_tickSprite, m_tickGlossSprite, m_crossSprite;
    private Collider m_optionsCrossCollider, m_optionsTickCollider;

    private bool hasPreviewSprite;
	
    /// <summary>
    /// Encoded grid position kept current by Update and MoveToPosition; it is compared with
    /// mInitialPosID when the building is dropped.
    /// </summary>
    protected uint m_PosID;
    /// <summary>
    /// Multiplier for vertical drag speed, applied on top of the camera's resolution ratio in
    /// Update.
    /// </summary>
    private float boostForVerticalDragging = 4.0f;
    /// <summary>
    /// Once this reaches Confirmed or Canceled, SetState ignores every further change.
    /// </summary>
    protected ePlacementState state = ePlacementState.eNone;

    public TreeCamera treeCam;
    /// <summary>
    /// Preview copies of the tree's existing buildings, created in StartDragging and destroyed by
    /// ResetTreeAfterMove.
    /// </summary>
    List<GameObject> dummyBuildingList = new List<GameObject>();

    /// <summary>
    /// Set only through EnableButtons; when false, DisplayButtons keeps the cross hidden whatever
    /// it is asked.
    /// </summary>
    private bool m_cancelEnabled = true;

    public bool finished;
    public float minPosX;
    public float maxPosX;
    public float minPosY;
    public float maxPosY;

    public enum ePlacementState
    {
        eNone,
        Dragging,
        Drop,
        Confirmed,
        Canceled
    }

    /// <summary>
    /// Wraps m_active; OnPress does nothing while this is false.
    /// </summary>
    public bool BuildingPlacementEnabled
    {
        get 
        { 
            return m_active; 
        }
        set 
        { 
            m_active = value; 
        }
    }

    public uint PosID
    {
        get
        {
            return m_PosID;
        }
    }
	
    public static Draggable Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;		
    }

    /// <summary>
    /// Stores the cancel permission before displaying, so later DisplayButtons calls from Update or
    /// Drop cannot re-show a disabled cross.
    /// </summary>
    public void EnableButtons (bool confirm, bool cancel)
    {
        m_cancelEnabled = cancel;
        DisplayButtons(confirm, cancel);
    }

    /// <summary>
    /// Assumes StartDragging has already fetched the colliders and sprites. Each button's collider
    /// is toggled with its sprite so a hidden button cannot be pressed.
    /// </summary>
    public void DisplayButtons(bool confirm, bool cancel)
    {
        {
            m_optionsTickCollider.enabled = confirm;
            m_tickSprite.enabled = confirm;
            m_tickGlossSprite.enabled = confirm;
        }

        {
            m_optionsCrossCollider.enabled = cancel;
            m_crossSprite.enabled = cancel;

            // Overrides the cancel argument, so the cross appears only when both it and
            // m_cancelEnabled are true.
            if (!m_cancelEnabled)
            {
                m_optionsCrossCollider.enabled = false;
                m_crossSprite.enabled = false;
            }
        }
    }

    private uint mInitialPosID;

    public bool m_active = true;
	
    /// <summary>
    /// Sets up a drag session: it records the starting position, isolates input and rendering on
    /// the Draggable layer, builds the previews and the buttons, and picks which child node gets
    /// tinted. PosID is kept twice, as mInitialPosID for the moved check in Drop and as m_PosID for
    /// live tracking.
    /// </summary>
    public virtual void StartDragging (Vector2 buildingsize, uint PosID)
    {
        mInitialPosID = PosID;
        SetColor(m_BuildingGFXNode, normalColour);

        BuildingPlacementEnabled = true;
        m_BuildingSize = buildingsize;
        m_PosID = PosID;
        treeCam = Camera.main.GetComponent<TreeCamera>();        

        GameObject nightmask = GameObject.Find("NightMask");
        nightmask.layer = LayerMask.NameToLayer("Draggable");

        // Input is now received only from the Draggable layer, and Buildings, Character and 2D GUI
        // stop receiving events; ResetTreeAfterMove reverses these masks.
        gameObject.layer = LayerMask.NameToLayer("Draggable");
        UICamera cam = treeCam.GetComponent<UICamera>() as UICamera;
        cam.eventReceiverMask |= 1 << (LayerMask.NameToLayer("Draggable"));
        cam.eventReceiverMask &= ~(1 << (LayerMask.NameToLayer("Buildings")));
        cam.eventReceiverMask &= ~(1 << (LayerMask.NameToLayer("Character")));
        cam.eventReceiverMask &= ~(1 << (LayerMask.NameToLayer("2D GUI")));

        // The main camera now draws the Draggable layer and hides the real buildings, characters
        // and GUI, so only the previews and this building remain visible.
        Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer ("Draggable"));
        Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer ("Character"))); 
        Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer ("Buildings"))); 
        Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer ("2D GUI")));
        Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer ("CharacterPortrait")));

        treeCam.ZoomOut (gameObject.transform.position);

        // Each existing building is shown by a preview copy tinted with the allowed colour. When a
        // copy has a Preview child, only that child is drawn and its Exterior goes to the hidden
        // Buildings layer; otherwise the Exterior itself is drawn.
        List<Building> buildings = TreeManager.Instance.BuildingGraph.GetAllBuildings();
        foreach (var building in buildings)
        {
            GameObject prefab = TreeManager.Instance.BuildingFactory.InstantiatePreviewPrefab(building.Desc, building.Location, building.Desc.UpgradeLevel);
            prefab.gameObject.layer = LayerMask.NameToLayer("Draggable");

            Transform exteriorNode = prefab.transform.FindChild("Exterior");
            Transform previewTransform = prefab.transform.FindChild("Preview");

            if (previewTransform != null)
            {
                previewTransform.gameObject.layer = LayerMask.NameToLayer("Draggable");
                exteriorNode.gameObject.layer = LayerMask.NameToLayer("Buildings");
            }
            else
            {
                exteriorNode.gameObject.layer = LayerMask.NameToLayer("Draggable");
            }

            SetColor(prefab, GUICreator.Instance.allowed);
            dummyBuildingList.Add(prefab);
        }

        // The options prefab is parented to this building one unit in front, so the tick and cross
        // move with it while dragging.
        GameObject confirmation = (GameObject)Instantiate (Resources.Load ("Prefabs/GUIPrefabs/BuildingCreationsOptions"));
        confirmation.layer = LayerMask.NameToLayer("Draggable");
        confirmation.transform.parent = gameObject.transform;
        confirmation.transform.localPosition = new Vector3 (0, 0, -1);
        m_OptionsButtonsCross = confirmation.transform.FindChild ("Cross").gameObject;
        m_OptionsButtonsTick = confirmation.transform.FindChild ("Tick").gameObject;

        GameObject crossFGSprite = m_OptionsButtonsCross.transform.FindChild("CrossSprite").gameObject;
        GameObject tickFGSprite = m_OptionsButtonsTick.transform.FindChild("TickSprite").gameObject;
        GameObject tickBGSprite = m_OptionsButtonsTick.transform.FindChild("TickButtonGloss").gameObject;
        tickBGSprite = tickBGSprite.transform.FindChild("Gloss").gameObject;

        m_optionsTickCollider = tickFGSprite.GetComponent<Collider>();
        m_optionsCrossCollider = crossFGSprite.GetComponent<Collider>();

        {
            m_tickSprite = tickFGSprite.GetComponent<UISprite>();
            m_tickGlossSprite = tickBGSprite.GetComponent<UISprite>();
            m_crossSprite = crossFGSprite.GetComponent<UISprite>();

            // Presses on the two foreground sprites are forwarded to this object.
            UIForwardEvents events = crossFGSprite.AddComponent<UIForwardEvents>();
            events.onPress = true;
            events.target = this.gameObject;

            events = tickFGSprite.AddComponent<UIForwardEvents>();
            events.onPress = true;
            events.target = this.gameObject;
        }

        // The cross gets a command that resets to the initial position and the tick gets one that
        // does not; both commands point back at this Draggable.
        CmdMoveBuildingEnd cmd = new CmdMoveBuildingEnd();
        cmd.ResetToInitialPosition = true;
        cmd.Draggable = this;
        m_OptionsButtonsCross.GetComponentInChildren<CommandClick>().Command = cmd;

        cmd = new CmdMoveBuildingEnd();
        cmd.ResetToInitialPosition = false;
        cmd.Draggable = this;
        m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().Command = cmd;

        // The buttons sit just outside the building's half width, with a 40-unit minimum. For
        // example, 2 slots of width 30 give a half width of 30, so they go to -40 and 40; 3 slots
        // give -45 and 45.
        float width = Mathf.Min(-((m_BuildingSize.x * TreeManager.Instance.BuildingGraph.SlotSize.x) / 2.0f), -40.0f);
        float width2 = Mathf.Max(((m_BuildingSize.x * TreeManager.Instance.BuildingGraph.SlotSize.x) / 2.0f), 40.0f);
        m_OptionsButtonsTick.transform.localPosition = new Vector3(width2, 
                                                                   m_OptionsButtonsTick.transform.localPosition.y,
                                                                   m_OptionsButtonsTick.transform.localPosition.z);
        m_OptionsButtonsCross.transform.localPosition = new Vector3(width, 
            m_OptionsButtonsCross.transform.localPosition.y, 
            m_OptionsButtonsCross.transform.localPosition.z);

        Transform tf = gameObject.transform.FindChild ("Interior");
        if (tf != null) 
        {
            tf.gameObject.SetActive (false);
        }

        // A Preview child, when present, is the node that gets tinted; otherwise the Exterior is
        // used. The choice also decides whether ResetTreeAfterMove returns this object to the
        // Buildings layer.
        hasPreviewSprite = (gameObject.transform.FindChild("Preview") != null);
        if (!hasPreviewSprite)
        {
            m_BuildingGFXNode = gameObject.transform.FindChild ("Exterior").gameObject;
        }
        else
        {
            m_BuildingGFXNode = gameObject.transform.FindChild ("Preview").gameObject;
        }
        m_BuildingGFXNode.layer = LayerMask.NameToLayer("Draggable");
    }

    void Start ()
    {
        treeCam = Camera.main.GetComponent<TreeCamera>();
        // Moves the building 6 units nearer on z. startPosition keeps that depth, which
        // ScreenToWorldPoint and MoveToPosition use later.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 6f);
        startPosition = gameObject.transform.localPosition;
        MonoSingleton<App>.Instance.LRPlayer.SetStatusBarVibisle(false);
    }

    /// <summary>
    /// Returning true stops the camera from following this building during the drag and the drop.
    /// </summary>
    protected virtual bool IsSpecial ()
    {
        return false;
    }

    /// <summary>
    /// Works only while Dragging. Horizontal movement follows the touch and is clamped so the
    /// building stays inside the trunk grid. Vertical movement is driven by how far the touch has
    /// moved from where it started, so holding the finger above or below keeps the building moving.
    /// </summary>
    protected virtual void Update ()
    {
        switch (state)
        {
        case ePlacementState.Dragging:
            Vector3 mousePos = UICamera.lastTouchPosition;
            float mouseYDif = mousePos.y - touchStartPos.y;
            DisplayButtons (false, false);

            uint ySlot = 0, xSlot = 0;

            BuildingGraph.DecodePosition (m_PosID, out ySlot, out xSlot);

            Vector3 placementLimitsMin = new Vector3(0.0f, 0.0f);
			Vector3 placementLimitsMax = new Vector3(0.0f, 0.0f);
			TreeManager.Instance.BuildingGraph.GetTrunkBuildingPlacementGridLimits(ref placementLimitsMin, ref placementLimitsMax);

            // Subtracting the offset recorded when the press began keeps the building from jumping
            // to centre under the finger.
            Vector3 hitPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, startPosition.z));
            hitPos -= draggingOffset;

            float newX = Mathf.Clamp(hitPos.x, 
                                    placementLimitsMin.x + (m_BuildingSize.x / 2) * TreeManager.Instance.BuildingGraph.SlotSize.x,
                                    placementLimitsMax.x - (m_BuildingSize.x / 2) * TreeManager.Instance.BuildingGraph.SlotSize.x);

            transform.position = new Vector3(newX, transform.position.y, transform.position.z);

            // The check point is the building's lower-left corner, found by going back half its
            // footprint in slot units.
            Vector3 overlapCheckPos = transform.position;
            overlapCheckPos.x -= TreeManager.Instance.BuildingGraph.SlotSize.x * m_BuildingSize.x / 2;
            overlapCheckPos.y -= TreeManager.Instance.BuildingGraph.SlotSize.y * m_BuildingSize.y / 2;

            Vector3 firstFloorPos = TreeManager.Instance.BuildingGraph.GetPosition(BuildingGraph.EncodePosition((uint)1, (uint)0));
			firstFloorPos.y -= TreeManager.Instance.BuildingGraph.SlotSize.y / 2;

			// Upward dragging is blocked on the top floor, and downward dragging on floor 1 when
			// the slot is below 5 and the corner is at or below the first-floor line.
			bool checkingBuildingAtTopFloor = ySlot == TreeManager.Instance.BuildingGraph.GetNumFloors();
			bool checkingBasementBuildingOnFirstFloor = ySlot == 1 && xSlot < 5 && overlapCheckPos.y <= firstFloorPos.y;
			float lowerVerticalBound = firstFloorPos.y - transform.position.y;

			float draggingVerticalOffset = mouseYDif * Time.deltaTime * (boostForVerticalDragging * treeCam.GetResolutionIndependantRatio().y);

            // When the building is above the first-floor line and moving down, the step is limited
            // so it lands no lower than that line.
            if (draggingVerticalOffset < 0.0f && lowerVerticalBound < 0.0f && draggingVerticalOffset < lowerVerticalBound)
            {
                draggingVerticalOffset = lowerVerticalBound;
            }

			// A 10-pixel dead zone around the touch start stops small jitters from moving the
			// building vertically.
			if ((mouseYDif > 10 && !checkingBuildingAtTopFloor) || (mouseYDif < -10 && !checkingBasementBuildingOnFirstFloor))
			{
                transform.position = new Vector3(transform.position.x, transform.position.y +  draggingVerticalOffset, transform.position.z);
			}
			
			overlapCheckPos = transform.position;
			overlapCheckPos.x -= TreeManager.Instance.BuildingGraph.SlotSize.x * m_BuildingSize.x / 2;
			overlapCheckPos.y -= TreeManager.Instance.BuildingGraph.SlotSize.y * m_BuildingSize.y / 2;
			// Maps the corner's y onto floors, where 0 is placementLimitsMax.y and NumFloors is
			// placementLimitsMin.y. For example, newYSlot 1.7 gives floor 2, and its fraction 0.7
			// gives a third index of 2.
			float newYSlot = ((overlapCheckPos.y - placementLimitsMax.y) / (placementLimitsMin.y - placementLimitsMax.y)) * TreeManager.Instance.BuildingGraph.GetNumFloors();		
			int fullYSlot = Mathf.Clamp(1 + (int)newYSlot, 1, TreeManager.Instance.BuildingGraph.GetNumFloors());
			// The third index 0 to 2 adds 0, 5 or 10 to the x slot. GetSnappedPosition later
			// treats slots of 10 and above as belonging to the next floor.
			int minmaxClamp = Mathf.Clamp((int)((newYSlot - (int)newYSlot) * 3), 0, 2);

			int xSlotsSize = (int)m_BuildingSize.x;
			// Spreads the grid width over 5 slots and clamps so the building fits. A 2-wide
			// building can start at slots 0 to 3 only.
			float newX2 = (overlapCheckPos.x - placementLimitsMin.x) / (placementLimitsMax.x - placementLimitsMin.x) * 5;
			int newXSlot = Mathf.Clamp(Mathf.RoundToInt(newX2), 0, 5 - xSlotsSize);

			uint newID = BuildingGraph.EncodePosition((uint)fullYSlot, (uint)(newXSlot + (minmaxClamp * 5)));
			
            if (!IsSpecial())
            {
                treeCam.SetPointerPosition(transform.position);
            }

            // Colour and startPosition are refreshed only when the computed position changes, not
            // on every frame. Placement is checked at the snapped position.
            if (newID != m_PosID)
            {
                m_PosID = newID;
                uint snappedID = GetSnappedPosition(newID);
                if (TreeManager.Instance.BuildingGraph.CanPlaceBuilding(snappedID, (uint)m_BuildingSize.x, (uint)m_BuildingSize.y))
                {
                    SetColor(m_BuildingGFXNode, normalColour);
                }
                else
                {
                    SetColor(m_BuildingGFXNode, GUICreator.Instance.not_allowed);
                }

                startPosition = transform.position;
            }
            break;
        }
    }

    public ePlacementState GetState()
    {
        return state;
    }

    /// <summary>
    /// Undoes the layer and mask changes made in StartDragging and destroys the preview copies. The
    /// placed argument is not read here.
    /// </summary>
    protected void ResetTreeAfterMove(bool placed)
    {
        MonoSingleton<App>.Instance.LRPlayer.SetStatusBarVibisle(true);

        Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer ("Draggable")));
        Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer ("Character")); 
        Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer ("Buildings")); 
        Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer ("2D GUI"));
        Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer("CharacterPortrait"));

        // Buildings that used a Preview node are not moved back to the Buildings layer here.
        if (!hasPreviewSprite)
        {
            gameObject.layer = LayerMask.NameToLayer("Buildings");
        }

        UICamera cam = treeCam.GetComponent<UICamera>() as UICamera;
        cam.eventReceiverMask &= ~(1 << (LayerMask.NameToLayer ("Draggable")));
        cam.eventReceiverMask |= 1 << (LayerMask.NameToLayer ("Buildings"));
        cam.eventReceiverMask |= 1 << (LayerMask.NameToLayer ("Character"));
        cam.eventReceiverMask |= 1 << (LayerMask.NameToLayer ("2D GUI"));

        foreach (var go in dummyBuildingList)
        {
            Destroy(go);
        }
        dummyBuildingList.Clear();

        GameObject nightmask = GameObject.Find("NightMask");
        nightmask.layer = LayerMask.NameToLayer("Buildings");
    }

    /// <summary>
    /// Callbacks and side effects fire only for real transitions. OnBuildingDrag fires only when
    /// entering Dragging from another state, and nothing changes after Confirmed or Canceled.
    /// </summary>
    public void SetState(ePlacementState newstate)
    {
        if (state == ePlacementState.Canceled || state == ePlacementState.Confirmed) 
            return;

        if (newstate == ePlacementState.Dragging && state != ePlacementState.Dragging)
        {
            if (OnBuildingDrag != null)
            {
                OnBuildingDrag();
            }
        }

        state = newstate;

        switch (newstate)
        {
        case ePlacementState.eNone:
            break;
        case ePlacementState.Dragging:
            // Records the screen position where the press started, for the vertical drag in
            // Update, and the world offset between the touch and the building.
            Vector3 screenPos =  UICamera.currentTouch.pos; 

            Vector3 hitPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, startPosition.z));
            touchStartPos = screenPos;

            draggingOffset = hitPos - transform.position;

            if (!IsSpecial())
            {
                treeCam.SetFollowPointer(transform.position);
            }
            break;
        case ePlacementState.Drop:
            // Snaps to the floor and slot last computed during the drag, then re-checks placement
            // there.
            MoveToPosition(m_PosID, true);

            if (!IsSpecial())
            {
                treeCam.ResetFollowPointer(transform.position);
            }

            bool canPlace = false;
            if (TreeManager.Instance.BuildingGraph.CanPlaceBuilding(m_PosID, (uint)m_BuildingSize.x, (uint)m_BuildingSize.y))
            {
                SetColor(m_BuildingGFXNode, normalColour);
                canPlace = true;
            }
            else
            {
                SetColor(m_BuildingGFXNode, GUICreator.Instance.not_allowed);
            }

            // The drop sound plays only if the touch travelled more than 10 pixels, so a plain tap
            // on the building is silent.
            if ( Vector2.Distance(touchStartPos, UICamera.currentTouch.pos) > 10 )
            {
                MonoSingleton<SFXPlayer>.Instance.PlaySFX("BuildingDropped");
            }

            // Confirm is offered only when placement is allowed; cancel still depends on
            // m_cancelEnabled.
            DisplayButtons(canPlace, true);

            if (OnBuildingDropped != null)
            {
                // The second argument is true when the drop position differs from the one passed
                // to StartDragging.
                OnBuildingDropped(canPlace, mInitialPosID != PosID);
            }
            break;
        case ePlacementState.Confirmed:
            // The confirm path calls MenuManager.Exit and then destroys the object immediately;
            // the cancel path below calls UnFreeze and uses a deferred Destroy.
            OnDragConfirmed ();

            if (!IsSpecial())
            {
                treeCam.ResetFollowPointer(transform.position);
            }

            FxManager.Instance.PlayFxOnce(FxManager.Instance.m_placeBuildingFX, this.transform.position, 2.0f);

            BuildingPlacementEnabled = true;
            MenuManager.Instance.Exit();
            ResetTreeAfterMove (true);

            DestroyImmediate (gameObject);
            break;
        case ePlacementState.Canceled:
            OnDragCancelled ();

            if (!IsSpecial())
            {
                treeCam.ResetFollowPointer(transform.position);
            }

            BuildingPlacementEnabled = true;
            MenuManager.Instance.UnFreeze();
            ResetTreeAfterMove (false);
            Destroy (gameObject);
            break;
        }

    }

    public System.Action<bool, bool> OnBuildingDropped;
    public System.Action OnBuildingDrag;

    /// <summary>
    /// A press on this object starts dragging and its release drops it. Presses from the buttons'
    /// sprites reach here through UIForwardEvents.
    /// </summary>
    void OnPress (bool isDown)
    {
        if(BuildingPlacementEnabled == false)
        {
            return;
        }

        if (isDown)
        {
            SetState(ePlacementState.Dragging);
        }
        else
        {
            SetState(ePlacementState.Drop);
        }
    }

    protected virtual void OnDragConfirmed ()
    {
    }

    protected virtual void OnDragCancelled ()
    {
    }

    /// <summary>
    /// Folds the third index back into the grid. Slot 12 on floor 2, when there are more than 2
    /// floors, becomes floor 3 slot 2. Slot 7 stays on its floor as slot 2. On the top floor only
    /// the modulo applies.
    /// </summary>
    protected virtual uint GetSnappedPosition(uint newID)
    {
        uint ftloor = 0, slot = 0;
        BuildingGraph.DecodePosition (newID, out ftloor, out slot);
        if (slot >= 10 && ftloor < TreeManager.Instance.BuildingGraph.GetNumFloors ())
        {
            ftloor++;
        }
        slot = (slot % 5);
        newID = BuildingGraph.EncodePosition (ftloor, slot);

        return newID;
    }

    /// <summary>
    /// Also updates m_PosID, so a snapped ID replaces the raw one. z is kept at startPosition's
    /// depth.
    /// </summary>
    public virtual void MoveToPosition (uint newID, bool snapToFloor)
    {
        if(snapToFloor)
        {
            newID = GetSnappedPosition (newID);
        }
        m_PosID = newID;

        Vector3 newpos = TreeManager.Instance.BuildingGraph.GetPosition (newID, (int)m_BuildingSize.x, (int)m_BuildingSize.y);
        newpos.z = startPosition.z;
        gameObject.transform.position = newpos;
    }

    /// <summary>
    /// Moves the object named "Main Camera" by 60 units per unit of each direction argument.
    /// </summary>
    protected void MoveCamera (float fXDir, float fYDir)
    {
        Vector3 newCameraPos = new Vector3 (60 * fXDir, 60 * fYDir, 0);
        GameObject mainCamera = GameObject.Find ("Main Camera");
        mainCamera.transform.localPosition += newCameraPos;
    }

    /// <summary>
    /// Does nothing for a null object. Every exSprite under it is tinted, and Commit is called so
    /// the colour change is applied.
    /// </summary>
    public void SetColor(GameObject building, Color colour)
    {
        if (building != null)
        {
            exSprite[] sprites = building.GetComponentsInChildren<exSprite> ();
            foreach(exSprite spr in sprites)
            {
                spr.color = colour;
                spr.Commit();
            }
        }
    }

    /// <summary>
    /// Opaque white, used for valid placement and at the start of a drag.
    /// </summary>
    protected Color normalColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public uint GetInitialPos()
    {
        return mInitialPosID;
    }
}
