/*
 * Base behaviour for the entity menus. Awake caches the sibling Menu component and its title icon.
 * SetData has to store the MenuData before Start runs, because Start reads it to reset the
 * background, route the info panel's cancel to Back, apply the title and call the subclass's
 * LoadMenu. Show turns on the display, plays the show animation and then calls OnShowContent,
 * while Freeze, UnFreeze, OnStop and OnExit handle suspending and tearing down the menu. During a
 * show or hide animation both the tree camera's UI camera and the GUI UICamera are switched off,
 * and they come back on when the invoked finish callback runs or, if the menu exits mid-animation,
 * in OnExit.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// EntityMenu is the base for the upgrade, hurry, train & upkeep menus.
/// It gets inited with the entity's MenuData, containing all the necessary info like instance data, menu type etc.
/// </summary>
public abstract class EntityMenu : MonoBehaviour 
{
	public MenuManager.eMenus m_menuId;
    public GameObject panel;
    public UISprite titleIcon;
	/// <summary>
	/// Assigned only by SetData. Update checks it for null, but Start reads it unguarded, so
	/// SetData must be called before the first frame.
	/// </summary>
	protected MenuData mData;
	
	/// <summary>
	/// Sibling Menu found in Awake. Every accessor and helper below dereferences it, so none of
	/// them work before Awake.
	/// </summary>
	protected Menu m_menu;
	
	public abstract void LoadMenu();

	/// <summary>
	/// The data object passed into the menu (Character or Building)
	/// </summary>
	public object DataObject
	{
		// Reads and writes go straight through to mData, so both fail if SetData has not been
		// called.
		get { return mData.DataObject; }
		set { mData.DataObject = value; }
	}

    /// <summary>
    /// The MenuData object that contains all the relevant info required for all types of menu couldn't
    /// </summary>
    public MenuData MenuData
    {
        get { return mData; }
    }

    public InfoPanel InfoPanel
    {
        get
        {
            return m_menu.InfoPanel;
        }
    }

    public GameObject MenuBG
    {
        get
        {
            return m_menu.MenuBG;
        }
    }

    public string Title
    {
        get { return m_menu.TitleLabel.text; }
    }

    public virtual bool ExitOnBack
    {
        get { return false; }
    }

	
	protected virtual void Awake()
	{
		// After caching Menu, Awake also replaces any inspector-assigned titleIcon with the "Icon"
		// child of the menu's title object.
		m_menu = GetComponent<Menu>();
        //Hardcoding this bit, for now.
        titleIcon = m_menu.Title.transform.Find("Icon").GetComponent<UISprite>(); ;
	}

	protected virtual void OnDestroy() 
	{
		;
	}
    private void OnEnable()
    {
        // Hides the title icon every time the object is enabled, including after UnFreeze, so
        // subclasses that want it must call ShowTitleIcon after this point.
        titleIcon.gameObject.SetActive(false);
    }
    private void Start()
	{
		name = base.name;

		Transform bgTrans = m_menu.GOMenuBG.transform;
		
		// Starts from the default background position so an offset left by an earlier
		// CenterOnTarget does not carry over.
		bgTrans.localPosition 	= m_menu.MenuBGDefaultPosition;
		
		// Cancel on the info panel is routed by name to this object's Back method.
		m_menu.InfoPanel.SetCancelHandler(gameObject, "Back");
		
		SetTitle(mData.Title, mData.TitleColor, mData.EnableTitleTween, mData.Subtitle, mData.SubtitleColor, mData.EnableSubtitleTween );
        // The timer starts hidden. Each frame, CheckShowTimmer shows it again whenever a Building
        // reports a running task.
        m_menu.HideTitleTimer();

		// LoadMenu runs last, so subclasses already have the title, background and cancel handler
		// in place.
		LoadMenu();
	}

    protected virtual void Update()
    {
        if (mData != null)
        {
            CheckShowTimmer();
        }
    }

    private void CheckShowTimmer()
    {
        //Check if we need to show the timer
        string timeString = string.Empty;

        // Only a Building data object can show a timer. For any other data object this check does
        // nothing.
        if (mData.DataObject is Building)
        {
            Building building = ((Building)mData.DataObject);
            if (building.GetBuildingTaskTimeString(out timeString)) //Will return true if you need to show the timer
            {
                m_menu.ShowTitleTimmer(timeString);
            }
        }
    }

    protected void ShowTitleIcon(bool show)
    {
        titleIcon.gameObject.SetActive(show);
    }

	protected IEnumerator ShowTask()
	{
		// With no main anchor, the camera is not moved and the menu is shown at once without the
		// DelayOnShow wait.
		if(mData.MainAnchorPoint != null)
		{
			float delay 		= 0f;
			Vector3 centerPos 	= Vector3.zero;
			
			if(mData != null)
			{
				delay 					= mData.DelayOnShow;
	        	Transform anchor 		= mData.MenuCenterAnchor;
	                
	        	if(anchor != null)
				{
	        		centerPos = anchor.position;
				}
			}
	                
			// Waits first for the camera zoom to finish, then for the MenuData's DelayOnShow
			// seconds, and only then calls Show.
			yield return StartCoroutine( CenterOnTarget(centerPos, mData.MainAnchorPoint.position) );
	        yield return new WaitForSeconds(delay);
		}

		Show();
	}

	/// <summary>
	/// Zooms the camera toward pos and moves the background by the x/y offset from pos to objPos,
	/// measured from its default position so offsets never accumulate. Example: pos (0,0,0) and
	/// objPos (2,1,5) place the background at default + (2,1,0). The routine then keeps yielding
	/// until the camera stops zooming.
	/// </summary>
	protected IEnumerator CenterOnTarget(Vector3 pos, Vector3 objPos) 
	{
		TreeCamera camera 	= Camera.main.GetComponent<TreeCamera>();
		
		camera.ZoomIn(pos);

		Transform bg = m_menu.GOMenuBG.transform;

		bg.localPosition = m_menu.MenuBGDefaultPosition;

		Vector3 delta 	= objPos - pos;
		bg.localPosition += new Vector3(delta.x, delta.y, 0);

		while(camera.IsZooming)
		{
			yield return new WaitForSeconds(0f);
		}
		
		yield return null;
	}

	protected IEnumerator UnfreezeTask()
	{
		Vector3 centerPos 	= Vector3.zero;
		
		if(mData != null)
		{
			Transform anchor 		= mData.MenuCenterAnchor;
			
			if(anchor != null)
			{
				centerPos = anchor.position;
			}
		}
		
		// Passing the same point twice gives a zero offset, so the background returns to its
		// default position while the camera zooms back onto the anchor.
		yield return StartCoroutine( CenterOnTarget(centerPos, centerPos) );

		// IsFrozen is cleared only after the zoom completes, not when UnFreeze is called.
		IsFrozen = false;

		yield return null;
	}

	/************************************************************************/
	/* ACTIONS BEFORE THE MENU IS SHOWN                                     */
	/************************************************************************/
	public void Show()
	{
        m_menu.Display.SetActive(true);
		PlayShowAnimation();
		OnShowContent();
	}
	
	public bool IsFrozen 
	{ 
		get; 
		private set;
	}

	public void Freeze()
	{
		// The object is deactivated first, then OnStop plays the hide animation and returns its
		// duration, which is discarded here.
		gameObject.SetActive(false);
		IsFrozen = true;
		OnStop();
	}

	public void UnFreeze()
	{
		// The object must be active again before StartCoroutine, because Unity cannot start a
		// coroutine on an inactive GameObject.
		gameObject.SetActive(true);

		StartCoroutine(UnfreezeTask());
	}

	public void ActivateTitle(bool active)
	{
		m_menu.Title.SetActive(active);
	}

	protected void EnableBackgroundClick(bool activate)
	{
		if (m_menu.MenuBG != null)
		{
			// Only the collider is toggled, so background clicks are turned on or off without
			// changing what is drawn.
			m_menu.MenuBG.collider.enabled = activate;
		}
	}

	public void SetTitle(string titleStringId)
	{
		// The shorter overloads pass null colours and false tweens. That resets both labels to
		// white with their current alpha and disables any TweenScale on them.
		SetTitle(titleStringId, string.Empty);
	}

	public void SetTitle(string titleStringId, string subtitleStringId)
	{
		SetTitle(titleStringId ,null, false, subtitleStringId, null, false);
	}

	public void SetTitle(string titleStringId, Color? titleColor, bool enableTitleTweem,  string subtitleStringId, Color? subtitleColor, bool enableSubtitleTween)
	{
		m_menu.TitleLabel.text = StringLocalisation.Localise(titleStringId);
		m_menu.SubTitleLabel.text = StringLocalisation.Localise(subtitleStringId);
		
		if (titleColor != null)
		{
			m_menu.TitleLabel.color = titleColor.Value;
		}
		else
		{
			// Keeps the label's existing alpha so that only the RGB part resets to white.
			Color color = new Color(1f, 1f, 1f, m_menu.TitleLabel.color.a);
			m_menu.TitleLabel.color = color;
		}

		TweenScale tw = m_menu.TitleLabel.gameObject.GetComponent<TweenScale>();

		if (tw != null ) 
		{
			tw.enabled = enableTitleTweem;	
		}

		if (subtitleColor != null)
		{
			m_menu.SubTitleLabel.color = subtitleColor.Value;
		}
		else
		{
			Color color = new Color(1f, 1f, 1f, m_menu.SubTitleLabel.color.a);
			m_menu.SubTitleLabel.color = color;
		}

		tw = m_menu.SubTitleLabel.gameObject.GetComponent<TweenScale>();
		
		if (tw != null ) 
		{
			tw.enabled = enableSubtitleTween;	
		}
	}

	/// <summary>
	/// Extra menu setup after menu is shown
	/// </summary>
	public void UpdateInfoPanelContent()
	{
		// If the content already exists it is reactivated and refilled. Otherwise
		// CreateMainInfoPanelContent builds it, which does nothing when the MenuDesc has no
		// prefab.
		if (m_menu.InfoPanelContent != null)
		{
			m_menu.InfoPanelContent.SetActive(true);
			SetInfoPanelContent();
		}
		else
		{
			CreateMainInfoPanelContent();
		}
    }

	public void CreateMainInfoPanelContent()
	{
		if (mData.MenuDesc.infoPanelContentPrefab != null)
		{
			if (m_menu.InfoPanelContent == null)
			{
				// Instantiated only once and stored on the Menu, so later calls reuse the same
				// object.
				GameObject go = Instantiate(mData.MenuDesc.infoPanelContentPrefab) as GameObject;
				m_menu.InfoPanelContent = go;
			}
			
			SetInfoPanelContent();
			m_menu.InfoPanel.ShowContent();
		}
    }
	
	private void SetInfoPanelContent()
	{
		// Lets an InfoBox on the content fill itself from this menu before the panel takes the
		// content.
		if (m_menu.InfoPanelContent.GetComponent<InfoBox>() != null)
		{
			m_menu.InfoPanelContent.GetComponent<InfoBox>().SetInfoPanelContent(this);
		}

		m_menu.InfoPanel.SetContent(m_menu.InfoPanelContent, mData.Desc, mData.MenuDesc.allowInfoPanelInfoButton);

		// A null or empty portrait id falls back to the fame-level portrait.
		if (mData.Portrait == null || mData.Portrait == string.Empty)
		{
			m_menu.InfoPanel.EnableFameLevelPortrait = true;
		}
		else
		{
			m_menu.InfoPanel.SetPortraitId(mData.Portrait);
		}
    }

	protected virtual void OnShowContent()
	{
		;
	}

	/************************************************************************/
	/* ACTIONS AFTER THE MENUS HAVE BEEN SHOWN                              */
	/************************************************************************/
	public void Back()
	{
		// Back does nothing while the behaviour is disabled. InfoMenu.OnStop disables it, so a
		// stopped menu does not trigger GoBack.
		if (enabled)
		{
			MenuManager.Instance.GoBack();
		}
    }


	/************************************************************************/
	/* INTERNAL STATE-MANAGEMENT METHODS                                    */
	/************************************************************************/
	public virtual void SetData(MenuData data, GameObject infoPanelConentPrefab)
	{
		// The prefab argument is ignored here; only the MenuData is kept.
		mData = data;
	}

	// Called when coming back from another menu
	public virtual void OnResume()
	{
	}

	public virtual float OnStop()
	{
		// Returns the hide duration so callers can wait for the animation to finish.
		float animDelay = PlayHideAnimation();
		return animDelay;
	}

	public virtual void OnExit()
	{
		StopAllCoroutines();
		
		// A pending finish callback means Play*Animation left the cameras disabled. CancelInvoke
		// would drop that callback, so the cameras are re-enabled here first.
		if (IsInvoking("PlayAnimationFinished") || IsInvoking("HideAnimationFinished"))
		{
			Camera.main.GetComponent<TreeCamera>().EnableUICam(true);
			MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = true;
		}

		CancelInvoke();
		m_menu.GOMenuBG.transform.localPosition = m_menu.MenuBGDefaultPosition;
	}
	
	/// <summary>
	/// Optionally override to give back the show animation duration
	/// </summary>
	protected virtual float ShowAnimation()
	{
		return 0f;
	}
	
	private float PlayShowAnimation()
	{
		Camera.main.GetComponent<TreeCamera>().EnableUICam(false);
		MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = false;

		float animDelay = ShowAnimation();
		
		// A zero duration, the default, finishes synchronously and re-enables the cameras at once.
		// A positive one, such as 0.4, re-enables them through Invoke 0.4 s later. The invoked
		// name must match the method name exactly.
		if (animDelay < float.Epsilon)
		{
			PlayAnimationFinished();
		}
		else
		{
			Invoke("PlayAnimationFinished", animDelay);
		}

		return animDelay;
	}
	
	/// <summary>
	/// Optionally implement to be notified when the animation is finished
	/// </summary>
	protected virtual void OnShowAnimationFinished()
	{
		;
	}

	private void PlayAnimationFinished()
	{
		Camera.main.GetComponent<TreeCamera>().EnableUICam(true);
		MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = true;
		OnShowAnimationFinished();
	}

	/// <summary>
	/// Optionally override to give back the hide animation duration
	/// </summary>
	protected virtual float HideAnimation()
	{
		return 0f;
	}
	
	private float PlayHideAnimation()
	{
		Camera.main.GetComponent<TreeCamera>().EnableUICam(false);
		MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = false;

		float animDelay = HideAnimation();
		
		if (animDelay < float.Epsilon)
		{
			HideAnimationFinished();
		}
		else
		{
			Invoke("HideAnimationFinished", animDelay);
		}
		
		return animDelay;
	}
	
	/// <summary>
	/// Optionally implement to be notified when the animation is finished
	/// </summary>
	protected virtual void OnHideAnimationFinished()
	{
		;
	}
	
	private void HideAnimationFinished()
	{
		Camera.main.GetComponent<TreeCamera>().EnableUICam(true);
		MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = true;
		OnHideAnimationFinished();
	}

	protected float PlayDefaultOnInfoBoxShownAnim()
	{
		return PlayOnInfoBoxShownAnim("TitleStaticPos");
	}
	
	protected float PlayDefaultOnInfoBoxHideAnim()
	{
		return PlayOnInfoBoxHideAnim("TitleStaticPos");
	}
	
	protected float PlayOnInfoBoxShownAnim(string animName)
	{
		Animation anim = m_menu.Title.animation;
		
		// With no Animation or no clips this returns 0, which makes the show or hide finish
		// immediately.
		if (anim == null || anim.GetClipCount() == 0)
		{
			return 0f;
		}

		// Plays the clip from the start at 1.5x speed, and the returned duration is length/speed.
		// For example, a 0.6 s clip takes 0.4 s.
		anim[animName].speed = 1.5f;
		anim[animName].time  = 0;
		//And finally play
		anim.Play(animName);
		
		return anim[animName].length/anim[animName].speed;
	}
	
	protected float PlayOnInfoBoxHideAnim(string animName)
	{
		Animation anim = m_menu.Title.animation;
		
		if (anim == null || anim.GetClipCount() == 0)
		{
			return 0f;
		}
		
		// A negative speed starting at the clip's end plays it in reverse. Mathf.Abs keeps the
		// duration positive: 0.6 / 1.5 = 0.4 s.
		anim[animName].speed = -1.5f;
		anim[animName].time  = anim[animName].length;
		//And finally play
		anim.Play(animName);
		
		return anim[animName].length/Mathf.Abs(anim[animName].speed);
	}
}
