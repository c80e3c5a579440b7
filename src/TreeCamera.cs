using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Camera controller driven by NGUI touch callbacks and a per-frame state machine. Vertical
/// scrolling runs along Y, or along Z when ZisVerticalAxis is set, and horizontal scrolling always
/// runs along X.
/// </summary>
public class TreeCamera : MonoBehaviour
{
	public enum CameraStates
	{
		/// <summary>
		/// Targetting moves the camera from initialPos to targetPos over moveDuration, then sets
		/// the position exactly to targetPos and switches to OnTarget.
		/// </summary>
		Targetting, 	// Moving to a pos or another gameObject - will stop and snap to target.
		OnTarget, 		// At Pos - if the target lock flag is activated then follow gameObject if 'onTarget'
		FollowingTarget,// Free - go back to this state each frame
		Free,			// Free - go back to this state each frame
		FollowPointer	// Follow the pointer position until movement stops
	}

	public enum LimitMode
	{
		Normal,
		NoSnapBack,
		None
	}

	public enum TargetMode
	{
		Goto,
		Track
	}
	
	private enum GestureState
	{
		Nothing,
		PinchingOut,
		Pinching
	}

	public enum ePreFixedZoomLevels
	{
		Default,
		Canopy,
		Trunk,
		Camp
	}

	/// <summary>
	/// The reference resolution that the UI scale, the drag deltas and the pixel-perfect camera
	/// sizes are worked out against.
	/// </summary>
	public const float kReferenceScreenWidth = 640f;
	public const float kReferenceScreenHeight = 960f;
	public const float kReferenceScreenWidthReal = 768f;
	public const float kReferenceScreenHeightReal = 1024f;
	public const float kDefaultZoomDuration = 0.3f;
	public const float kDefaultMoveDuration = 0.3f;
	
	private float m_scalingFactor = 1.0f;
	public float ScalingFactor {
		get { return m_scalingFactor; }
	}

	public bool ZisVerticalAxis;

	float m_originalOrthoSize;
	float m_zoomDuration;

	public float horizontalScrollAmountZoomedIn = 150f;
	public float horizontalScrollAmountZoomedOut;

	public float m_verticalDragOffset = 500f;
	public float m_verticalDragOffsetZoomOut = 300f;
	public float m_horizontalDragOffset = 500f;
	public float m_horizontalDragOffsetZoomOut = 330f;

	public Transform m_lowerLimit;
	public Transform m_upperLimit;
	public Transform m_lowerStop;

	public bool m_pinchZoomAllowed = false;
	
	private float m_adjustedVerticalMin;
	private float m_adjustedVerticalMax;

	public void EnableUICam(bool enable) {
		// Calls are counted, so each disable needs a matching enable before the UI camera turns
		// back on. The count never goes below zero, so extra enables do nothing.
		m_disableUICamCount = Mathf.Max(0, enable ? m_disableUICamCount-1 : m_disableUICamCount+1);
		m_uiCam.enabled = m_disableUICamCount == 0;
	}
	Vector3 targetPos = Vector3.zero;
	Vector3 initialPos = Vector3.zero;
	bool mLockToTargetPoint;
	CameraStates mState;
	float moveToTargetTime;
	float moveDuration;
	bool m_bManualControlAllowed = true;

	// If we are dragging, we store the drag positions
	public float storeDragPosEvery = 0.01f;		// store a frame position every X seconds - we'll read PosX - initialPosX later
	public float storeDragWindow = 0.2f; 		// how long to store them
	public float dontDragIfStaticFor = 0.1f; 	// don't apply drag if ur not moving
	bool isDragging;
	public static System.Action OnZoomFinished;
	Vector3 vel = Vector3.zero;
	bool isZooming;
	float zoomDuration;
	float zoomStartSize;
	float zoomEndSize;
	float zoomToTargetTime;

	public bool startZoomedOut = true;

	public float initialDragBoostFactor = 50f;
	public float recoilSnapFactor = 10f;
	public float minMovementForDrag = 10f;

	public float m_minOrthographicSize = 320f;
	public float m_maxOrthographicSize = 1280f;

	public float verticalLimitMin = -1500f;
	public float verticalLimitMax = 2800f;
	
	public float deceleration = 1000f;		// Amount we decelerate when moving in free mode
	
	Vector2[] dragPositions;
	int numberOfDrags;	// number of drag positions stored
	float timeSinceLastDrag;	// used to store drag positions every X seconds
	float timeWithNoDragDelta;	// used to check if we stopped moving after we have stopped dragging i.e. 10milliseconds are static, dont do final drag boost
	GestureState m_gestureState = GestureState.Nothing;
	public float m_pinchZoomBoost = 3.0f;
	UICamera m_uiCam;
	int m_disableUICamCount = 0;

	Stack<LimitMode> limitModeStack = new Stack<LimitMode>();

	/// <summary>
	/// The top of the stack wins, and an empty stack means Normal. Every Push must be matched by a
	/// Pop, or the mode stays stuck on the pushed value.
	/// </summary>
	public LimitMode limitMode
	{
		get
		{
			if(limitModeStack.Count == 0)
				return LimitMode.Normal;

			return limitModeStack.Peek();
		}
	}

	/// <summary>
	/// Free counts as reached as well, because OnTarget drops to Free on the next frame unless the
	/// camera is locked to the target.
	/// </summary>
	public bool TargetReached { get { return State == CameraStates.OnTarget || State == CameraStates.Free; } }

	public CameraStates State {
		get {
			return mState;
		}
	}

	public bool IsZooming { get { return isZooming || !(m_gestureState == GestureState.Nothing); } }	// Being told to zoom or we are showing some zoom related gesture

	public bool IsZoomedIn
	{
		// These are exact float comparisons. They only hold when the ortho size sits exactly on
		// the min or max, which SetOrthographicSize's clamp and the end of a zoom both produce.
		get { return GetZoomOutNormalised() == 0f; }
	}

	public bool IsZoomedOut
	{
		get { return GetZoomOutNormalised() == 1f; }
	}

	void DebugPrintLimitStack(string prefix)
	{
		string stackStr = prefix + ":";
		foreach(LimitMode mode in limitModeStack)
		{
			stackStr += " " + mode;
		}
	}

	public void PushLimitMode(LimitMode mode)
	{
		limitModeStack.Push(mode);
		DebugPrintLimitStack("After Push");
	}

	public void PopLimitMode()
	{
		if(limitModeStack.Count > 0)
		{
			limitModeStack.Pop();
			DebugPrintLimitStack("After Pop");
		}
	}
	
	public void ClearLimitModes()
	{
		limitModeStack.Clear();
	}

	/// <summary>
	/// Only the Z axis is tested vertically, so this check assumes the vertical-Z layout. The
	/// horizontal test uses the world X range centred on zero, not on the camera's X position.
	/// </summary>
	public bool IsPointOnScreen(Vector3 pos, bool onlyCheckVertical)
	{
		float cameraZ = this.transform.position.z;
		float camTopZ = cameraZ + GetVerticalHalfSize();
		float camBottomZ = cameraZ - GetVerticalHalfSize();
		
		bool bIsPointOnScreen = pos.z < camTopZ && pos.z > camBottomZ;
		
		if (onlyCheckVertical == false)
		{
			float halfWidth = GetWidth() / 2f;
			bool bIsPointOnScreenHoriz = pos.x < halfWidth && pos.x > -halfWidth;

			bIsPointOnScreen = bIsPointOnScreen && bIsPointOnScreenHoriz;
		}

		return bIsPointOnScreen;
	}

	// Billboards (like XP text) use this camera and enabling this will turn on the 2D camera - and visa versa
	public bool Enable2dBillboards
	{
		set
		{
			if(value)
			{
				// The & 31 keeps the shift inside 0..31. If the layer is missing, NameToLayer
				// returns -1, and -1 & 31 gives 31, so that case acts on layer 31.
				camera.cullingMask |= 1 << (LayerMask.NameToLayer("2D GUI") & 31);
			}
			else
			{
				camera.cullingMask &= ~(1 << (LayerMask.NameToLayer("2D GUI") & 31));
			}
		}
	}

	/// <summary>
	/// Called by CameraDrag: false when released and true when pressed.
	/// </summary>
	public void OnPress(bool isDown)
	{	
		// if we cant move - dont
		if( IsManualControlAllowed==false ) 
		{
			// A drag that started before control was blocked still has to end cleanly.
			if(!isDown && isDragging)
			{
				PopLimitMode();
				isDragging = false;
			}
			return;
		}

		if(isDown)
		{
			// Tell UI to only send a click notification is delta < threshold, else we will send a click at the end of the drag
			// Clicks are delayed until we release - if we send a DRAG notification we will never get the click
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			
			// when starting a new drag - stop whatever we are doing - i.e. tweening/ moving / easing
			vel = Vector3.zero;
			// Pushing NoSnapBack stops DoFreeState from pulling the camera back while the finger
			// holds it past the limits. The Pop on release restores the mode that was active
			// before.
			isDragging = true;
			
			// set another limit mode to say that we don't need the stop the canvas like bouncing back
			PushLimitMode(LimitMode.NoSnapBack);

			// Restarts the drag history as a ring buffer with one entry at slot 0.
			dragPositions[0] = UICamera.currentTouch.pos;
			numberOfDrags = 1;
			timeSinceLastDrag = 0;
			timeWithNoDragDelta = 0;
		}
		else
		{
			// Mouse up - store final vel power
			if(numberOfDrags > 0)
			{
				// dont boost of we had not update for dontDragIfStaticFor seconds (i.e the mouse moved position but no OnDrag calls
				if(timeWithNoDragDelta < dontDragIfStaticFor &&  UICamera.currentTouch != null)
				{
					// index1 is the oldest stored sample and index2 is the newest. Before the
					// buffer has wrapped, the oldest sample is slot 0. After it wraps, the oldest
					// is the slot that the next write would overwrite.
					int index1 = numberOfDrags-1 < dragPositions.Length ? 0 : numberOfDrags % dragPositions.Length;
					int index2 = (numberOfDrags-1) % dragPositions.Length;
					
					// This is oldest minus newest, so the throw velocity points opposite to the
					// finger's motion, the same way OnDrag moves the camera.
					Vector2 dragVel = dragPositions[index1] - dragPositions[index2];
					
					// The zoom-out level is the ortho size divided by the minimum, rounded. Throws
					// scale with it, so a zoomed-out fling covers more world distance.
					float zoomFactor = GetZoomOutLevel();
					float dragBoostForY = dragVel.y * initialDragBoostFactor * zoomFactor;

					// any dragging and releasng will get the camera moving
					if( ZisVerticalAxis )
						vel.z = dragBoostForY;
					else
						vel.y = dragBoostForY;
					
					vel.x = dragVel.x * initialDragBoostFactor * zoomFactor;
					
					// 1 failsafe for anyone who adds vertical camera restrictions and for good measure we'll just stop if we are zoomed out
					if( IsZoomedOut && !ZisVerticalAxis )
						vel.x = 0;

					// Only the dominant axis is kept, so a fling always runs purely horizontally
					// or purely vertically.
					if( Mathf.Abs(vel.x) > Mathf.Abs(dragBoostForY) )
					{
						// use x boost if x boost is greater than y
						vel.z = vel.y = 0;
					}
					else
					{
						// use y boost if y boost is greater than x
						vel.x = 0;
					}
				}
			}
	
			// This runs even when the press was ignored, because manual control was blocked at
			// press time. The guarded PopLimitMode then pops whatever mode sits underneath.
			PopLimitMode();
			isDragging = false; // stop updating the drags
			
		}
	
	}
	
	
	public void OnClick()
	{
		if( IsManualControlAllowed==false )
			return;
	}
	
	public void OnClick(int button)
	{
	}
	
	/// <summary>
	/// Called by CameraDrag: incrementally updated as the drag occurs.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		if( IsManualControlAllowed==false ) 
			return;

		// Converts the screen-pixel delta into reference-resolution units so drag speed feels the
		// same on every screen width.
		delta /= m_scalingFactor;

		// Follow mouse dragging
		float zoomOutLevel = GetZoomOutLevel();
		// When zoomed out in the Y-vertical layout, horizontal drag is locked.
		float newPosX = IsZoomedOut && !ZisVerticalAxis ? this.transform.position.x : this.transform.position.x - delta.x * zoomOutLevel;
		float newPosY = ZisVerticalAxis ? this.transform.position.z - delta.y * zoomOutLevel : this.transform.position.y - delta.y * zoomOutLevel;
		
		// Switch Y and Z when we are running as vertical mode
		Vector3 newPos = new Vector3(newPosX, ZisVerticalAxis ? this.transform.position.y : newPosY, ZisVerticalAxis ? newPosY : this.transform.position.z);
		
		// The Lerp by 0.75 covers only three quarters of the gap each call, which smooths jitter.
		// The absolute flag lets X pass the scroll limit by the snap-back margin, but only where
		// horizontal scrolling exists at that height.
		SetCameraPosition(Vector3.Lerp(this.transform.position, newPos, 0.75f) , GetHorizontalScrollLimit(newPos.y) > 0f);

		// store drag positions every x seconds
		int numToStore = Mathf.Max(1, (int)(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()/storeDragPosEvery));
		for(int i = 0; i < numToStore; ++i)
		{
			int index = (numberOfDrags+i) % dragPositions.Length; // modulo number to store will loop us back around
			dragPositions[index] = UICamera.currentTouch.pos;
		}
		numberOfDrags += numToStore;
		
		timeWithNoDragDelta = 0;
		timeSinceLastDrag = 0;
		
	}

	public Vector3 GetResolutionIndependantRatio() {
		bool isCombatController = CombatController.GetInstance() != null;
		// In combat the vertical ratio moves from Y to Z, which matches a layout where Z is
		// vertical.
		return new Vector3(kReferenceScreenWidth / OBROFENScreen.width, isCombatController ? 1 : kReferenceScreenHeight / OBROFENScreen.height, isCombatController ? kReferenceScreenHeight / OBROFENScreen.height : 1);
	}

	float GetHorizontalScrollLimit(float y)
	{
		// In the Z-vertical layout there are only two fixed widths: the zoomed-in width applies
		// only at exact minimum zoom, and any other zoom gives the zoomed-out width.
		if( ZisVerticalAxis ) {
			// Switch the functionality in the vertical version
			return IsZoomedIn?horizontalScrollAmountZoomedIn:horizontalScrollAmountZoomedOut; // no need to lerp - we only use one value in fixed horizontal mode
		}
		else
			return Mathf.Lerp(MonoSingleton<TreeManager>.Instance.TreeStructure.GetHorizontalScrollLimit(y), 0, GetZoomOutNormalised());
	}

	void SetCameraPosition(Vector3 pos, bool absolute)
	{
		float newPosY = 0f;
		if( ZisVerticalAxis )
			newPosY = pos.z = Mathf.Clamp(pos.z, GetLowerLimit(GetZoomOutNormalised(), true), GetUpperLimit(GetZoomOutNormalised(), true)); // switch y/z for vert scrolling a
		else
			newPosY = pos.y = Mathf.Clamp(pos.y, GetLowerLimit(GetZoomOutNormalised(), true), GetUpperLimit(GetZoomOutNormalised(), true));
		
		// The horizontal margin is added only when absolute is set. Otherwise X is held exactly
		// inside the scroll limit.
		float amountOfSnapBack = absolute ? GetAmountOfSnapBack(false) : 0;
		float newPosLimit = GetHorizontalScrollLimit(newPosY) + amountOfSnapBack;
		
		pos.x = Mathf.Clamp(pos.x, -newPosLimit, newPosLimit);
		this.transform.position = pos;
	}

	public void ResetMoveZoomDuration()
	{
		m_zoomDuration = kDefaultZoomDuration;
	}

	public void SetFollowPointer(Vector3 pos)
	{
		mState = CameraStates.FollowPointer;
		SetPointerPosition(pos);
	}
	
	/// <summary>
	/// set camera position so that it follows pointer as well as possible
	/// </summary>
	public void SetPointerPosition(Vector3 worldPos)
	{
		transform.position = CalculateTargetPos(worldPos, true);
	}
	
	public void SetVertPosition(float vert)
	{
		if( ZisVerticalAxis )
			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, vert);
		else
			this.transform.position = new Vector3(this.transform.position.x, vert, this.transform.position.z);
	}
	
	public void ResetFollowPointer(Vector3 worldPos)
	{
		// Setting the state to Free first has no lasting effect, because PointTo immediately
		// switches to Targetting.
		mState = CameraStates.Free;
		PointTo(worldPos, false, true);
	}
	
	
	public void PointTo(Vector3 pos, bool lockToTarget, bool limit, float time)
	{
		PointTo(pos, lockToTarget, limit);

		moveDuration = time;
	}

	public void PointTo(Vector3 pos)
	{
		PointTo (pos, false, true);

	}
	
	/// <summary>
	/// Starts moving the camera from its current position to the target position.
	/// </summary>
	/// <param name="pos">Position to move to.</param>
	/// <param name="lockToTarget">Whether or not camera should follow target</param>
	public void PointTo(Vector3 pos, bool lockToTarget, bool limit)
	{
		initialPos = this.transform.position;
		targetPos = CalculateTargetPos(pos, limit);

		mState = CameraStates.Targetting;
		mLockToTargetPoint = lockToTarget;

		vel = Vector3.zero;
		moveToTargetTime = 0.0f;

		// calculate a time from the distance travelled to the zoom duration if very close - allows us to point to a very close position and zoom in while still seeing it moving
		moveDuration = m_zoomDuration;
		float distTravelled = (initialPos - targetPos).magnitude;
		if(distTravelled < 300f)
		{
			float quickMoveSpeed = 300f / moveDuration; // given movetime at longest distance calc a speed
			moveDuration = distTravelled/quickMoveSpeed; // now get move time based on speed at distance
		}
	}
	
	
	/// <summary>
	/// puts the camera in free mode after it has hit target, but will continue to follow the target if not moving
	/// up to calling code to stop this manually
	/// </summary>
	public void StopFollowingTarget()
	{
		mLockToTargetPoint = false;
		mState = CameraStates.Free;
	}
	

	/// <summary>
	/// Calculates target position and transforms it to be correct world position.
	/// </summary>
	/// <returns>
	/// Target position in world space.
	/// </returns>
	Vector3 CalculateTargetPos(Vector3 pos, bool limitPosition)
	{
		float newPosX = pos.x;
		float newPosY = ZisVerticalAxis ? pos.z : pos.y;
		
		// If we are zoomed in, don't limit in X axis, but do in Y axis. When zoomed in
		// horizontal scrolling is deactivated.
		if (IsZoomedIn && limitPosition)
		{
			newPosX = 0.0f;
			newPosY = Mathf.Clamp(newPosY, GetLowerLimit(1f, false), GetUpperLimit(1f, false));
		}
		else if(limitPosition)
		{
			newPosY = Mathf.Clamp(newPosY, GetLowerLimit(0f, false), GetUpperLimit(0f, false));
			float newPosLimit = GetHorizontalScrollLimit(newPosY);
			newPosX = Mathf.Clamp(newPosX, -newPosLimit, newPosLimit);
		}
		
		// Switch Y and Z when we are running as vertical mode
		Vector3 newPos = new Vector3(newPosX, ZisVerticalAxis ? this.transform.position.y : newPosY, ZisVerticalAxis ? newPosY : this.transform.position.z);
		
		return newPos;
	}
	
	/// <summary>
	/// Sets up a SmoothStep zoom from the current size that DoZoom advances. When the sizes are
	/// already equal, the duration is 0, so the zoom completes and fires OnZoomFinished on the next
	/// tick.
	/// </summary>
	void ZoomTo(float orthSize)
	{
		// start at 0 secs into animation
		zoomToTargetTime = 0f;
		
		// set flag so we start zooming
		isZooming = true;
		
		// store size for every frame
		zoomStartSize = Camera.main.orthographicSize;
		zoomEndSize = orthSize;
		
		// used to stop dragging in progress
		vel = Vector3.zero;
		
		// duration this animation takes
		if(Mathf.Approximately(zoomStartSize, zoomEndSize))
			zoomDuration = 0;
		else
			zoomDuration = m_zoomDuration;
	}
	
	//stops dragging: zooms in all the way
	public void ZoomIn()
	{
		ZoomTo(m_minOrthographicSize);
	}

	//stops dragging: zooms in all the way and moves to the position
	public void ZoomIn(Vector3 pos, float duration)
	{
		ZoomTo(m_minOrthographicSize);

		// The duration is overwritten after the calls, because ZoomTo and PointTo each set their
		// own default durations.
		zoomDuration = duration;
		// limit is false here, so the target is not clamped to the scroll bounds.
		PointTo (pos, false, false);
		moveDuration = duration;
	}

	public void ZoomIn(Vector3 pos)
	{
		ZoomIn (pos, m_zoomDuration);
	}

	//stops dragging: zooms out all the way
	public void ZoomOut()
	{
		ZoomOut(m_zoomDuration);
	}
	
	public void ZoomOut(float fDuration)
	{
		ZoomTo(m_maxOrthographicSize);

		zoomDuration = fDuration;
		// Moving to the current position still re-clamps it to the scroll limits, so the camera
		// settles back in bounds while it zooms out.
		PointTo(this.transform.position, false, true);
		moveDuration = zoomDuration;
	}

	//stops dragging: zooms out all the way and moves to the target
	public void ZoomOut(Vector3 target, float duration)
	{
		ZoomTo(m_maxOrthographicSize);
		zoomDuration = duration;
		PointTo(target, false, true);
		moveDuration = duration;
	}

	public void ZoomOut(Vector3 target)
	{
		ZoomOut (target, m_zoomDuration);
	}

	void SetScaleRoot()
	{
		// Scale up the root scale object to avoid precision error
		// reduce artifacts/jiggly snapping with pixel perfect
		m_scalingFactor = OBROFENScreen.width * (1f / kReferenceScreenWidth);
		
		GameObject scaleRoot = GameObject.Find("ScaleRoot");
		if(scaleRoot != null)
		{
			scaleRoot.transform.localScale = new Vector3 (m_scalingFactor, m_scalingFactor, m_scalingFactor);
		}
	}

	void Start()
	{
		SetScaleRoot();		

		UICamera cam = gameObject.GetComponent<UICamera>();

		// The click threshold is scaled by the screen width, and the drag threshold is then set to
		// the same scaled value.
		cam.touchClickThreshold = cam.touchDragThreshold = cam.touchClickThreshold * ((float) OBROFENScreen.width / kReferenceScreenWidth);
	}

	// Use this for initialization
	void Awake()
	{
		m_uiCam = GetComponent<UICamera>();

		// Stored before the aspect scaling below, so CalculateAdjustedLimit measures the zoom
		// relative to the unscaled reference size.
		m_originalOrthoSize = m_minOrthographicSize;
		
		// Divides by the aspect and by 1.5, where 1.5 is the 960/640 reference aspect. For
		// example, at a 0.75 aspect, 320 becomes 320 / 0.75 / 1.5 ≈ 284.4.
		m_minOrthographicSize = m_minOrthographicSize * (1f/Camera.main.aspect/(1.5f)); // used to lock to screen width but now we go back on 4 screens
		m_maxOrthographicSize = m_maxOrthographicSize * (1f/Camera.main.aspect/(1.5f));
		
		SetVerticalLimits(verticalLimitMin, verticalLimitMax, false);

		if(startZoomedOut)
			SetOrthographicSize(m_maxOrthographicSize);
		else
			SetOrthographicSize(m_minOrthographicSize);

		mState = CameraStates.Free;

		mLockToTargetPoint = false;
		m_bManualControlAllowed = true;

		m_zoomDuration = kDefaultZoomDuration;

		// NGUI can't grab touches so make the camera fallthrough - get everyone else to steal touches
		UICamera.fallThrough = gameObject;

		// Ring buffer size, for example 0.2 / 0.01 = 20 slots. If storeDragWindow is smaller than
		// storeDragPosEvery, the size is 0 and the modulo operations divide by zero.
		int numToStore = (int)(storeDragWindow/storeDragPosEvery );
		dragPositions = new Vector2[numToStore]; // allocate for storing drag positions
	}
	// Adjusts the limits based on absolute aspect ratio as opposed to just
	// using aspect ratio. If true sets horizontal distance of camera to lower limit.
	// Uses left corner of screen to measure limit.
	public void SetVerticalLimits(float min, float max, bool adjust)
	{
		// If adjusting, for adaptive screen position, use height of the screen
		m_adjustedVerticalMin = min + (adjust ? GetVerticalHalfSize() : 0.0f);
		// Adjusting shrinks the range by half the view height at each end, so the view edge rather
		// than its centre stops at the limit.
		m_adjustedVerticalMax = max - (adjust ? GetVerticalHalfSize() : 0.0f);
		// In case we have a screen with really low vertical resolution
		// max shouldn't get smaller than min
		m_adjustedVerticalMax = Mathf.Max(m_adjustedVerticalMax, m_adjustedVerticalMin);
	}
	
	public float GetWidth()
	{
		return Camera.main.orthographicSize * 2f * Camera.main.aspect;
	}
	
	public float GetVerticalHalfSize()
	{
		return Camera.main.orthographicSize;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (MonoSingleton<App>.Instance == null) {
			return;
		}
		if (MonoSingleton<App>.Instance.GameTimer.IsPaused) {
			return;
		}

		/// Run the state logic here (the update part of the state pattern <3 )
		switch (mState)
		{
		case CameraStates.Free:
			DoFreeState();
			break;
		case CameraStates.Targetting:
			DoTargettingState();
			break;
		case CameraStates.OnTarget:
			DoOnTargetState();
			break;
		case CameraStates.FollowingTarget:
			break;
		case CameraStates.FollowPointer:
			{	
				// FollowPointer only moves by vel and stops when within 10 units of targetPos
				// vertically. It never changes state by itself.
				float distToTarget = Mathf.Abs(ZisVerticalAxis ? targetPos.z - this.transform.position.z : targetPos.y - this.transform.position.y);
				if(Mathf.Abs(distToTarget) < 10f)
				{
					vel = Vector3.zero;
					this.transform.position = new Vector3(this.transform.position.x, ZisVerticalAxis ? this.transform.position.y : targetPos.y, ZisVerticalAxis ? targetPos.z : this.transform.position.z);
				}
				else
				{
					this.transform.position += vel * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
				}
				
				break;
			}
		}
		
		// The newest sample is repeated at a fixed interval while the finger holds still. A
		// stationary hold then shrinks the throw, and once timeWithNoDragDelta reaches
		// dontDragIfStaticFor the release adds no boost at all.
		if(IsManualControlAllowed && isDragging)
		{
			// Calculate the drag positions independantly to the framerate to get the most fluid throws
			if(timeSinceLastDrag >= storeDragPosEvery)
			{
				int index1 = numberOfDrags % dragPositions.Length;
				// Adding the length keeps the index non-negative if numberOfDrags is 0.
				int index2 = ((numberOfDrags-1) + dragPositions.Length) % dragPositions.Length;
				
				dragPositions[index1] = dragPositions[index2];
				numberOfDrags++;
				
				timeWithNoDragDelta += timeSinceLastDrag; // store the time inbetween drags
				timeSinceLastDrag = 0;
			}
			
			timeSinceLastDrag += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		}
	}
	
	void DoFreeState()
	{

		Vector3 newPos = this.transform.position;
		
		// Only snap back if we are dragging
		if(limitMode == LimitMode.Normal)
		{
			SnapBackIfNeeded();
		}
		
		newPos += vel * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

		// Restrict the movement of the camera.
		if(limitMode!= LimitMode.None)
			LimitCamera(newPos);
		else
			this.transform.position = newPos;
		
		// decelerate camera newVel
		Vector3 frameDecel = vel.normalized;
		frameDecel *= deceleration * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime(); // get decel for this frame
		
		// Stops at zero rather than overshooting, so the deceleration never reverses direction.
		if(frameDecel.magnitude >= vel.magnitude)
			vel = Vector3.zero;
		else
			vel -= frameDecel;
		
		// stop very slow movinng camera so we can tell when vel. has stopped
		if(vel.magnitude < 10)
		{
			vel = Vector3.zero;
		}
		
		// prioritise zooming
		if (isZooming)
		{
			DoZoom();
		}
		else if(m_pinchZoomAllowed && 
		        !MonoSingleton<App>.Instance.TutorialManager.IsItemHighlighted && 
		        IsManualControlAllowed && 
		        Input.touchCount == 2)	// If two fingers pressed - check for pinching in state free
		{					
			// Pinch detected
			Vector2 curDist = Input.GetTouch(0).position - Input.GetTouch(1).position; //current distance between two fingers
			Vector2 prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition); //difference in previous locations using delta positions

			m_uiCam.enabled = false; // stop the user pressing HUD icons while pinching

			ProcessPinch(prevDist, curDist);
		}
		else
		{
			// The pinch ended on the previous frame, so the zoom settles to fully in or fully out.
			// The 0.1 and 0.9 thresholds make the settle favour the direction of the pinch.
			m_uiCam.enabled = m_disableUICamCount == 0; // stop any dragging or pressing gui when we are zooming via pinch
			
			if(m_gestureState != GestureState.Nothing)
			{				
				// Calculate zoom out state out of 1
				float zoomOutState = GetZoomOutNormalised();
				
				// If in pinching gesture
				if(m_gestureState == GestureState.Pinching)
				{
					// Zoom in or out based on how far we have zoomed out
					if(zoomOutState > 0.1f)
					{
						// The zoom-out keeps the Y and Z position but forces X to 0.
						ZoomOut(new Vector3(0f, this.transform.position.y, this.transform.position.z));
					}
					else
					{
						ZoomIn();
					}
				}
				// PinchingOut gesture
				else
				{
					// Zoom in or out based on how far we have zoomed out
					if(zoomOutState < 0.9f)
					{
						ZoomIn();
					}
					else
					{
						ZoomOut(new Vector3(0f, this.transform.position.y, this.transform.position.z));
					}
				}
				m_gestureState = GestureState.Nothing;
			}
			
		}
		
	}
	
	// When touch down, and is pinching
	void ProcessPinch(Vector2 prevDist, Vector2 curDist)
	{
		//amount of zoom we want to apply: distance between touch points before * pinch zoom boost
		float amount = curDist.magnitude - prevDist.magnitude;
		
		// The orthographicSize
		float nextZoom = Camera.main.orthographicSize;
		
		if (amount < 0f)
		{
			m_gestureState = GestureState.Pinching;
		}
		else if (amount > 0f)
		{
			m_gestureState = GestureState.PinchingOut;			
		}

		// The pinch distance is truncated to whole pixels before boosting, so a change of under 1
		// pixel does not zoom. A growing finger gap shrinks the ortho size, which zooms in.
		nextZoom -= (int)amount * m_pinchZoomBoost;
		nextZoom = Mathf.Clamp(nextZoom, m_minOrthographicSize, m_maxOrthographicSize);
		
		SetOrthographicSize(nextZoom);
		LimitCamera(this.transform.position);
	}
	
	void DoTargettingState()
	{
		MoveTowardsTarget();
		
		if (isZooming)
		{
			DoZoom();
		}
	}
	
	void DoOnTargetState()
	{
		// if not locked then stop following target
		if (mLockToTargetPoint == false)
		{
			StopFollowingTarget();
		}
		// if zooming snap and follow too
		else if (isZooming)
		{
			// Zooming - stop following the target - there was an issue when we zoom out from the shrub. Camera lurched!
			StopFollowingTarget();
		}
	}
	
	/// <summary>
	/// Moves camera towards target.
	/// </summary>
	void MoveTowardsTarget()
	{
		// move to target point until our cool lerp time is finished (i.e. we are spot on the target)
		moveToTargetTime += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		
		if (moveToTargetTime >= moveDuration)
		{
			this.transform.position = targetPos;
			
			mState = CameraStates.OnTarget;
		}
		else
		{
			// this next line gets interesting. it moves our camera based on the time elapsed so that if the camera
			// still hasn't moved for some reason in the targetting state we don't get any speed changes but we get snapping
			float percentCompletedMove = Mathf.SmoothStep(0f, 1f, moveToTargetTime / moveDuration);
			this.transform.position = Vector3.Lerp(initialPos, targetPos, percentCompletedMove);
		}
	}

	float CalculateAdjustedLimit(float zoomLevel)
	{
		float curHeight = Mathf.Lerp( m_minOrthographicSize, m_maxOrthographicSize ,zoomLevel);
		// Shifts the rest limits inward by half the extra view size. This is relative to the
		// unscaled reference size and divided by the aspect. At a small zoom the result can be
		// negative, which widens the limits.
		float ratio = (curHeight - m_originalOrthoSize) / Camera.main.aspect;
		return ratio * 0.5f;
	}
	
	/// <returns>
	/// The lower limit.
	/// </returns>
	/// <param name='absolute'>
	/// Absolute is the dragging limits
	/// </param>
	float GetLowerLimit(float zoomLevel, bool absolute)
	{
		float limit = 0f;

		if( ZisVerticalAxis )
			limit = m_adjustedVerticalMin;
		else
			limit = m_lowerLimit.position.y + CalculateAdjustedLimit(zoomLevel);
		
		// With absolute set, the limit is moved outward by the vertical drag margin. That margin
		// runs from m_verticalDragOffset when fully in to m_verticalDragOffsetZoomOut when fully
		// out.
		float amountOfSnapBack = GetAmountOfSnapBack(true);
		return absolute ? limit - amountOfSnapBack : limit;
	}

	float GetUpperLimit(float zoomLevel, bool absolute)
	{
		float limit = 0f;

		if( ZisVerticalAxis )
			limit = m_adjustedVerticalMax;
		else
			limit = m_upperLimit.position.y - CalculateAdjustedLimit(zoomLevel);

		float amountOfSnapBack = GetAmountOfSnapBack(true);
		return absolute ? limit + amountOfSnapBack : limit;
	}

	// Sets limitations to the amount of possible movement of the camera.
	void LimitCamera(Vector3 newPos)
	{		
		float limitMinY = GetLowerLimit(GetZoomOutNormalised(), true);
		float limitMaxY = GetUpperLimit(GetZoomOutNormalised(), true);

		float newPosY = ZisVerticalAxis ? newPos.z : newPos.y;// switch y/z for vert scrolling
		
		newPosY = Mathf.Clamp(newPosY, limitMinY, limitMaxY);
		
		float horizontalScrollLimit = GetHorizontalScrollLimit(newPosY);

		float minX = -horizontalScrollLimit;
		float amountOfSnapBack = GetAmountOfSnapBack(false);

		float leftSnapBack = minX-amountOfSnapBack;
		float rightSnapBack = horizontalScrollLimit+amountOfSnapBack;
		
		newPos.x = Mathf.Clamp(newPos.x, leftSnapBack, rightSnapBack);
		
		//check if were bouncing. if we are nullify the bounce and clamp on the zero index of the
		//clamped array, ie, clamp under zero or clamp over clamped array
		if(vel.x > 0f && horizontalScrollLimit == 0f) {
			newPos.x = Mathf.Clamp(newPos.x, leftSnapBack, horizontalScrollLimit);
		}
		else if(vel.x < 0f && minX == 0f) {
			newPos.x = Mathf.Clamp(newPos.x, minX, rightSnapBack);
		}
				
		this.transform.position = new Vector3(newPos.x, ZisVerticalAxis ? newPos.y : newPosY, ZisVerticalAxis ? newPosY : newPos.z); // switch y/z for vert
	}
	
	void SnapBackIfNeeded()
	{		
		Vector3 newPos = this.transform.position;
		
		// switch for vert mode
		float newPosY = ZisVerticalAxis ? newPos.z : newPos.y;
		float newVelY = ZisVerticalAxis ? vel.z : vel.y;
				
		float newVelX = this.vel.x;
		
		float limitMinY = GetLowerLimit(GetZoomOutNormalised(), false);
		float limitMaxY = GetUpperLimit(GetZoomOutNormalised(), false);
		
		// if we dragged past bottom or top snap back
		if( newPosY < limitMinY )
		{
			// The velocity is proportional to the overshoot. For example, 50 units past the limit
			// with recoilSnapFactor 10 gives a velocity of 500 back toward the limit.
			newVelY = (limitMinY-newPosY)*recoilSnapFactor;
		}
		
		if( newPosY > limitMaxY )
		{
			newVelY = (limitMaxY-newPosY)*recoilSnapFactor;
		}
		
		// should a bounce be added in the x if we are inside of the y - i.e. tree pointed - only if not 0 (0 when one of the lower bounds (zero orthographic size)
		float horizontalScrollLimit = GetHorizontalScrollLimit(newPosY);

		float leftCheck = -horizontalScrollLimit;
		float rightCheck = horizontalScrollLimit;
		
		if(newPos.x > rightCheck)
		{
			// When within 1 unit of the edge, X is set exactly to the edge, so the exponential
			// recoil does not creep toward it forever.
			if(Mathf.Abs(rightCheck - newPos.x) < 1)
				newPos.x = rightCheck;
			else
				newVelX = (rightCheck-newPos.x)*recoilSnapFactor;
		}
		
		if(newPos.x < leftCheck)
		{
			if(Mathf.Abs(leftCheck - newPos.x) < 1)
				newPos.x = leftCheck;
			else
				newVelX = (leftCheck-newPos.x)*recoilSnapFactor;
			
		}
		
		vel = new Vector3( newVelX, ZisVerticalAxis ? vel.y : newVelY, ZisVerticalAxis ? newVelY : vel.z ); // switch y/z for vert

		// Only update newPos here - since this is the recoiled position if we are over the max
		this.transform.position = newPos;
	}

	float GetAmountOfSnapBack(bool vertical)
	{
		float zoomOutNormalized = GetZoomOutNormalised();
		return Mathf.Lerp(vertical ? m_verticalDragOffset : m_horizontalDragOffset, vertical ? m_verticalDragOffsetZoomOut : m_horizontalDragOffsetZoomOut, zoomOutNormalized);
	}

	float GetZoomOutNormalised()
	{
		// Prevents a division by zero when the min and max sizes are equal.
		if(m_maxOrthographicSize == m_minOrthographicSize)
		{
			// Edge case
			return 0;
		}
		return (Camera.main.orthographicSize-m_minOrthographicSize)/(m_maxOrthographicSize-m_minOrthographicSize);
	}
	
	/// <summary>
	/// Whole steps only. For example, a max four times the min gives levels 1 to 4.
	/// </summary>
	float GetZoomOutLevel()
	{
		return Mathf.Round(Camera.main.orthographicSize/m_minOrthographicSize);
	}
		

	void DoZoom()
	{
		zoomToTargetTime += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		
		if (zoomToTargetTime <= zoomDuration)
		{
			// normalized value of where we are in the animation
			float percentCompletedZoom = zoomToTargetTime / zoomDuration;
			
			// gives us swift ease in, smooth ease out
			float orthoSize = Mathf.SmoothStep(zoomStartSize, zoomEndSize, percentCompletedZoom);
			
			// set the zoom
			SetOrthographicSize(orthoSize);
		}
		else
		{
			// end zoom
			SetOrthographicSize(zoomEndSize);
			
			// stop the zooming flag
			isZooming = false;

			// Fires only here, when the zoom finishes. It does not fire when a new ZoomTo replaces
			// a zoom that is still running.
			if(OnZoomFinished != null)
				OnZoomFinished();
		}
	}
	
	void SetOrthographicSize(float size)
	{
		Camera.main.orthographicSize = size;
		
		// get some limits on the ortho size - could be lost during sine curve interpolation when zooming
		if(Camera.main.orthographicSize < m_minOrthographicSize)
			Camera.main.orthographicSize = m_minOrthographicSize;
		
		if(Camera.main.orthographicSize > m_maxOrthographicSize)
			Camera.main.orthographicSize = m_maxOrthographicSize;
		
		// when refactoring this script i came in with fresh eyes and added this to fix the 3D billboards - done in set size to
		// keep things simple. still works when zooming in.
		Camera[] cameras = Camera.main.GetComponentsInChildren<Camera>();
		// Child cameras mirror the main size so overlays stay aligned with the world.
		foreach(Camera camera in cameras)
		{
			camera.orthographicSize = Camera.main.orthographicSize;
		}

		// Sort out the pixel perfect camera
		exPixelPerfectCamera[] pixelCameras = Camera.main.GetComponentsInChildren<exPixelPerfectCamera>();
		foreach(exPixelPerfectCamera camera in pixelCameras)
		{
			// Derived from the ortho size relative to 480, with the result truncated to whole
			// pixels.
			camera.width = (int)((Camera.main.orthographicSize * kReferenceScreenWidth) / 480);
			camera.height = (int)((Camera.main.orthographicSize * kReferenceScreenHeight) / 480);
		}
	}

	public void Zoom(ePreFixedZoomLevels zoomLevel)
	{
		GameObject target = null;
		switch(zoomLevel)
		{
		case ePreFixedZoomLevels.Canopy:
			target = GameObject.Find("Canopy_04");
			break;
		case ePreFixedZoomLevels.Trunk:
			target = GameObject.FindGameObjectWithTag("TrunkSectionPrefab");
			break;
		case ePreFixedZoomLevels.Camp:
			target = GameObject.FindGameObjectWithTag("Camp");
			break;
		}

		if(target == null)
		{
			return;
		}

		ZoomOut(target.transform.position);
	}

	public void AllowManualcontrol( bool bAllow ) {
		m_bManualControlAllowed = bAllow;
	}

	public bool IsManualcontrol() {
		return m_bManualControlAllowed;
	}

	/// <summary>
	/// Manual input is refused while a scripted move is in progress.
	/// </summary>
	public bool IsManualControlAllowed
	{
		get { return m_bManualControlAllowed && 
					 mState != CameraStates.Targetting; }
	}

	public void AddJiggle(Vector3 vJiggle) {
		this.transform.position = this.transform.position + vJiggle;
	}
}
