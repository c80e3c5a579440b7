/*
 * Drives the combat heads-up display as a scene singleton. It builds one button per hero slot plus
 * an optional revive button, tracks which heroes are selected, and keeps the special power button
 * in step with the single selected hero every frame. Selection arrives through hero button input
 * (taps and multi-hero swipes) and the public select calls, and results go out through static
 * Action hooks. Callers only flag HUD enable, disable and power-button hide requests, and
 * LateUpdate applies them. The end of combat runs the banner, then its fly-out, then the results
 * panel on Invoke timers, and a confirmed retreat joins the same path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class PlayerHUD : MonoBehaviour {
	/// <summary>
	/// Result passed from the battle
	/// </summary>
	public enum ECombatResult
	{
		WIN = 0, //Won battle
		DEFEAT, //Lost battle
		/// <summary>
		/// Chosen by OnRetreatConfirm; ShowEndOfCombatBanners shows the Retreat banner and fires
		/// OnRetreat for it.
		/// </summary>
		RETREAT,
		NONE
	}
	/// <summary>
	/// Cached by Instance and nulled in OnDestroy so a later HUD is looked up again.
	/// </summary>
	private static PlayerHUD s_instance;
	
	[SerializeField] private CombatPlayerStatusBar	m_statusBar;
	[SerializeField] private GameObject				m_retreatButton;
	[SerializeField] private GameObject				m_heroButtonPrefab;
	[SerializeField] private GameObject				m_reviveButtonPrefab;
	[SerializeField] private UIGrid					m_heroButtonContainer;
	/// <summary>
	/// Only read back through MaxHeroSlots within this class.
	/// </summary>
	[SerializeField] public int						m_maxHeroSlots = 3;
	[SerializeField] private GameObject				m_specialPowerBtn;
	[SerializeField] private GameObject				m_specialPowerBtnScaler;
	[SerializeField] private UISprite				m_specialPowerFill;
	[SerializeField] private UISprite				m_specialPowerGloss;	
	[SerializeField] private UISprite				m_specialPowerCooldownFill;	
	[SerializeField] private GameObject				m_banner;
	[SerializeField] private GameObject				m_resultsScreen;
	
	[SerializeField] private GameObject				m_missionObjectives;
	[SerializeField] private UILabel 				m_missionObjectivesDescriptionLable;
	[SerializeField] private UILabel				m_missionObjectivesTitleLable;
	[SerializeField] private UILabel 				m_areaCompleteLable;
	
	[SerializeField] private GameObject				m_pauseMenuPrefab;
	[SerializeField] private GameObject				m_skipButtonPrefab;
	[SerializeField] private UILabel m_timerLabel;
	
	/// <summary>
	/// Static hooks assigned by outside code; OnDestroy does not reset them, so they outlive any
	/// HUD instance.
	/// </summary>
	public static Action<CombatEntity>							OnHeroClicked		= null;
	public static Action<List<CombatEntity>>					OnMultipleHeroesClicked		= null;
	public static Action										OnRetreatClicked		= null;
	public static Action										OnRetreatCancelled	= null;
	public static Action										OnRetreat			= null;
	
	/// <summary>
	/// Kept in creation order. GetHeroButtonLogic, GetHeroButton, IsHeroButtonSelected(int) and
	/// HeroClicked index this list by position, which matches hero index only when buttons are
	/// created in index order.
	/// </summary>
	private List< HeroButtonLogic >	m_heroButtons			= new List<HeroButtonLogic>();
	/// <summary>
	/// One entry means single selection, which drives the power button in Update and
	/// IsHeroSelected; SelectAllHeroes can put several here.
	/// </summary>
	private List<CombatEntity>		m_selectedEntities		= new List<CombatEntity>();
	private ReviveButtonLogic		m_reviveButtonLogic 	= null;
	/// <summary>
	/// Pending requests applied and cleared in LateUpdate; Update also reads m_enableHUD while it
	/// is still set in the same frame.
	/// </summary>
	private bool					m_disableHUD			= false;
	private bool					m_enableHUD				= false;
	/// <summary>
	/// Set by UnselectHero; LateUpdate hides the power button once and clears it, and SelectHero
	/// clears it to cancel a queued hide.
	/// </summary>
	private bool					m_disableSpecialBtn		= false;
	/// <summary>
	/// Set in ShowEndOfCombatBanners and passed to the results panel; true only for WIN.
	/// </summary>
	private bool					m_didWeWin				= false;
	
	private enum HeroSelectionGestureState
	{
		eWaiting = 0,
		eSwiping,
	}
		
	/// <summary>
	/// Swipe state: finger press starts eSwiping, finger over collects distinct hero indexes,
	/// finger release ends it, and a click resets to eWaiting.
	/// </summary>
	private HeroSelectionGestureState				m_SwipeGestureState			= HeroSelectionGestureState.eWaiting;
	private List<int>								m_swipeGestureSelectedHeroes= new List<int>();

	public int HeroButtonsCount { get{ return m_heroButtons.Count; } }
	public bool SpecialPowerButtonVisible { get{ return m_specialPowerBtn.activeSelf; } }
	public ReviveButtonLogic ReviveButton { get{ return m_reviveButtonLogic; } }
	
	/// <summary>
	/// True only under single selection: after SelectAllHeroes picks three heroes, every call
	/// returns false, even for a selected entity.
	/// </summary>
	public bool IsHeroSelected(CombatEntity entity)
	{
		return (m_selectedEntities.Count < 2 && m_selectedEntities.Contains(entity));
	}
	/// <summary>
	/// Builds the list from the buttons, not from m_selectedEntities, skipping empty slots and
	/// heroes whose group is removed from action; nothing is built when no one subscribes.
	/// </summary>
	private void FireOnMultipleHeroesClicked()
	{
		if (OnMultipleHeroesClicked != null)
		{
			List<CombatEntity> heroes = new List<CombatEntity>();
			
			foreach (HeroButtonLogic buttonLogic in m_heroButtons)
			{
				if (buttonLogic.Hero != null && !buttonLogic.Hero.CombatGroup.RemovedFromAction)
				{
					heroes.Add(buttonLogic.Hero);
				}
			}
			
			OnMultipleHeroesClicked(heroes);
		}
		
	}
	public static PlayerHUD Instance {
		get { 
			if(s_instance == null)
				s_instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
			return s_instance;
		}
	}
	
	/// <summary>
	/// World-space y of the grid, truncated to int.
	/// </summary>
	public int	HeroButtonY{ get { return (int)m_heroButtonContainer.transform.position.y; } }
	public int	MaxHeroSlots { get { return m_maxHeroSlots; } }
	
	// Use this for initialization
	void Awake()
	{
		// Hidden until DisplayTimer is called.
		m_timerLabel.enabled = false;
		// Routes NGUI's generic events to this object, which is how OnClick below receives clicks;
		// OnDestroy clears it.
		UICamera.genericEventHandler = gameObject;
	}
	
	void OnDisable()
	{
	}
	void Start () 
	{
		// Removed in OnDestroy so the static timer event stops calling this HUD.
		GameTimer.OnPause += OnGamePause;
		m_specialPowerBtn.SetActive(false);
		
		// The HUD starts hidden; EnableHUD reveals it on a later LateUpdate.
		SetHudStatus(false);
		ShowAreaProgressBar(false);
		
		GameObject pauseMenu = (GameObject)Instantiate(m_pauseMenuPrefab);
		// Keeps the instance named as its prefab rather than with Unity's clone suffix.
		pauseMenu.name = pauseMenu.name.Replace( "(Clone)", string.Empty );
		// Parented under the menu container with zero position and unit scale, then left inactive.
		pauseMenu.transform.parent = MenuManager.Instance.MenuPanelContainer;
		pauseMenu.transform.localPosition = Vector3.zero;
		pauseMenu.transform.localScale = Vector3.one;
		pauseMenu.SetActive(false);
	}
	
	void OnDestroy()
	{
		GameTimer.OnPause -= OnGamePause;
		UICamera.genericEventHandler = null;
		s_instance = null;
		m_heroButtons.Clear();
		m_selectedEntities.Clear();
	}
	
	public void		OnClick()
	{
		// Any click reaching the generic handler lets the revive button close its heal option when
		// it asks for that.
		if( m_reviveButtonLogic != null )
		{
			if( m_reviveButtonLogic.ShouldDisableHealButton == true )
			{
				m_reviveButtonLogic.DeactivateHealButton( );
			}
		}
	}
	
	public void OnGamePause( bool pause )
	{
		// Does nothing while a confirm popup, dialog box or the pause menu is up. Otherwise
		// pausing disables GUI camera input and freezes the power button's scale animation at
		// speed 0, and unpausing restores both.
		if( ConfirmPopup.ActivePopup == null && !MenuManager.Instance.DialogBoxActive && !MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePauseMenu) )
		{
			MenuManager.Instance.GUICamera.GetComponent<UICamera>().enabled = !pause;
			
			m_specialPowerBtnScaler.animation[m_specialPowerBtnScaler.animation.clip.name].normalizedSpeed = pause ? 0 : 1;
		}
	}
	
	public void CreateHeroButton(string characterPortrait, int heroIndex, CombatEntity hero)
	{
		// Reuses the button already holding this hero index, so a second call reinitialises it
		// instead of adding another.
		HeroButtonLogic heroButton = _CreateHeroButton( heroIndex );
		heroButton.Init( this.gameObject, heroIndex, characterPortrait, hero );
	}
	
	public void CreateBlankHeroButton( int heroIndex )
	{
		// Same reuse-by-index lookup as CreateHeroButton, then the slot is marked missing.
		HeroButtonLogic heroButton = _CreateHeroButton( heroIndex );
		heroButton.SetAsMissing( heroIndex );
	}
	
	public void CreateReviveHeroButton()
	{
		// Returns without creating when there is no current quest mission, its mission ID is below
		// 9, it is mission 9 with NumAttempts 0, or a revive button already exists; mission 9 on
		// its second attempt gets one.
		if ( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission == null ||
			 MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID < 9 ||
			 (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 9 && (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.NumAttempts == 0)) ||
			 m_reviveButtonLogic != null )
		{
			return;
		}
		
		GameObject heroButton = (GameObject) Instantiate(m_reviveButtonPrefab);
		m_reviveButtonLogic = heroButton.GetComponent<ReviveButtonLogic>();
		
		heroButton.transform.parent = m_heroButtonContainer.transform;
		heroButton.transform.localPosition = Vector3.zero;
		heroButton.transform.localScale = Vector3.one;
		// Asks the grid to lay out its children again now that one was added.
		m_heroButtonContainer.QueueRepositioning = true;
	}

	public void DisableHero( int heroIndex )
	{
		// Looks up by list position, not by HeroIndex; an index at or past the count is ignored.
		HeroButtonLogic heroButtonLogic = GetHeroButtonLogic( heroIndex );
		if ( heroButtonLogic != null )
		{
			heroButtonLogic.DisableHero( false );
		}
	}
	
	public void EnableHero( int heroIndex )
	{
		HeroButtonLogic heroButtonLogic = GetHeroButtonLogic( heroIndex );
		if ( heroButtonLogic != null )
		{
			heroButtonLogic.EnableHero();
		}
	}

	private HeroButtonLogic _CreateHeroButton( int heroIndex )
	{
		// Returns the button whose HeroIndex matches; otherwise instantiates one under the grid,
		// queues a re-layout and appends it.
		foreach( HeroButtonLogic button in m_heroButtons )
		{
			if( button.HeroIndex == heroIndex )
			{
				return button;
			}
		}
		
		GameObject heroButton = (GameObject) Instantiate(m_heroButtonPrefab);
		heroButton.transform.parent = m_heroButtonContainer.transform;
		heroButton.transform.localPosition = Vector3.zero;
		heroButton.transform.localScale = Vector3.one;
		m_heroButtonContainer.QueueRepositioning = true;
		HeroButtonLogic heroButtonLogic = heroButton.GetComponent<HeroButtonLogic>();
		m_heroButtons.Add( heroButtonLogic );
		
		return heroButtonLogic;
	}
		
	public HeroButtonLogic GetHeroButtonLogic( int index )
	{
		// Null when index is at or past the button count.
		if( m_heroButtons.Count > index )
		{			
			return m_heroButtons[index];
		}
		return null;
	}
	
	public GameObject GetHeroButton( int index )
	{
		if( m_heroButtons.Count > index )
		{
			return m_heroButtons[index].gameObject;
		}
		return null;
	}
	
	public HeroButtonLogic GetCurrentlySelectedHeroButton()
	{
		// First selected button in list order, or null; with several selected only the first is
		// returned.
		for( int i = 0; i < m_heroButtons.Count; i++ )
		{
			if( IsHeroButtonSelected( i ) == true )
			{
				return m_heroButtons[ i ];
			}
		}
		
		return null;
	}
	
	public bool IsHeroButtonSelected( string charID )
	{
		// Case-insensitive character ID match; the first matching button decides, and no match
		// gives false.
		foreach( HeroButtonLogic heroButton in m_heroButtons )
		{
			if (heroButton.Hero.CurrentData.CharId.ToLower() == charID.ToLower())
			{
				return heroButton.IsSelected;
			}
		}
		return false;
	}
	
	public bool IsHeroButtonSelected( int index )
	{
		return ( m_heroButtons.Count > index && m_heroButtons[index].IsSelected );
	}
	
	public void		ShowMidScreenMessage( string message, float time )
	{
		// Only the area-complete label is shown; the objectives panel hides itself after time
		// seconds.
		m_missionObjectives.SetActive(true);
		m_areaCompleteLable.enabled = true;
		m_areaCompleteLable.text = StringLocalisation.Localise(message);
		
		m_missionObjectivesDescriptionLable.enabled = false;
		m_missionObjectivesTitleLable.enabled = false;
		
		Animation objAnim = m_missionObjectives.GetComponent<Animation>();
		objAnim.Play("MissionObjectiveFlyInOut");
		MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIDialogOpen);
		
		Invoke("HideMissionObjectives", time);
	}
	
	public void		ShowMidScreenMessage( string title, string message, float time )
	{
		// Title-and-description layout; the area label text is also set while that label stays
		// disabled.
		m_missionObjectives.SetActive(true);
		m_areaCompleteLable.enabled = false;

		m_missionObjectivesDescriptionLable.enabled = true;
		m_missionObjectivesTitleLable.enabled = true;
		
		m_missionObjectivesTitleLable.text = StringLocalisation.Localise( title );		
		m_missionObjectivesDescriptionLable.text = StringLocalisation.Localise( message );
		m_areaCompleteLable.text = StringLocalisation.Localise(message);
		
		Animation objAnim = m_missionObjectives.GetComponent<Animation>();
		objAnim.Play("MissionObjectiveFlyInOut");
		MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIDialogOpen);
		
		Invoke("HideMissionObjectives", time);
	}
	
	public void		ShowAreaCompleteMessage( )
	{		
		// Shown for a fixed 1.5 seconds.
		ShowMidScreenMessage( StringLocalisation.Localise("STRING_AREA_COMPLETE"),1.5f );
	}
		
	public void		ShowMissionObjectives(string objectivesText, int currentPage = 1, int totalPages = 1)
	{
		// An empty string shows nothing; the text is displayed as given, without localisation.
		if( objectivesText == string.Empty )
		{
			return;
		}
		
		m_missionObjectives.SetActive(true);
		m_areaCompleteLable.enabled = false;
		
		m_missionObjectivesDescriptionLable.enabled = true;
		m_missionObjectivesTitleLable.enabled = true;
		
		// Page progress replaces the plain title when totalPages is not 1, e.g. 2 and 3 formatted
		// into STRING_AREA_NUMBER.
		if( totalPages != 1 )
		{
			m_missionObjectivesTitleLable.text = string.Format(StringLocalisation.Localise("STRING_AREA_NUMBER"), currentPage, totalPages);
		}
		else
		{
			m_missionObjectivesTitleLable.text = StringLocalisation.Localise("STRING_MISSIONOBJECTIVE_TITLE");
		}
			
		m_missionObjectivesDescriptionLable.text = objectivesText;
		Animation objAnim = m_missionObjectives.GetComponent<Animation>();
		objAnim.Play("MissionObjectiveFlyInOut");
		MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIDialogOpen);
		
		// The panel hides once the fly-in/out clip's full length has passed.
		Invoke("HideMissionObjectives", objAnim["MissionObjectiveFlyInOut"].clip.length);
	}
	
	private void	HideMissionObjectives()
	{
		m_missionObjectives.SetActive(false);
	}
	
	public bool IsShowingObjectives()
	{
		return m_missionObjectives.activeSelf;
	}
		
	#region Interface functions
	
	public void		ShowAreaProgressBar( bool show )
	{
		m_statusBar.ShowAreaProgressBar( show );
	}
	
	public void ProcessHeroButtonInput( object args )
	{
		// args must be a HeroButtonInputArgs; the cast throws for anything else.
		HeroButtonInputArgs arguments = (HeroButtonInputArgs)args;
		
		if ( arguments.trigger == HeroButtonTrigger.OnClick )
		{
			HeroClicked( arguments.heroIndex );
			m_SwipeGestureState = HeroSelectionGestureState.eWaiting;
		}
		else if ( arguments.trigger == HeroButtonTrigger.OnFingerPress )
		{
			if ( m_SwipeGestureState == HeroSelectionGestureState.eWaiting )
			{
				m_SwipeGestureState = HeroSelectionGestureState.eSwiping;
				m_swipeGestureSelectedHeroes.Clear();
			}
		}
		else if ( arguments.trigger == HeroButtonTrigger.OnFingerOver )
		{
			if ( m_SwipeGestureState == HeroSelectionGestureState.eSwiping && !m_swipeGestureSelectedHeroes.Contains( arguments.heroIndex ) )
			{
				m_swipeGestureSelectedHeroes.Add( arguments.heroIndex );
			}
		}
		else if ( arguments.trigger == HeroButtonTrigger.OnFingerRelease )
		{
			// Plays on every release, whether or not a swipe was in progress.
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("HeroClicked");
			// A swipe over two or more distinct heroes selects every active hero, not only those
			// swiped; a swipe over one hero changes nothing.
			if ( m_SwipeGestureState == HeroSelectionGestureState.eSwiping )
			{
				m_SwipeGestureState = HeroSelectionGestureState.eWaiting;
			
				//if more than one hero is selected
				if ( m_swipeGestureSelectedHeroes.Count > 1 )
				{				
					//select all heroes
					SelectAllHeroes();
					
					// fire onMultipleHeroesClicked
					FireOnMultipleHeroesClicked();
				}
				
				m_swipeGestureSelectedHeroes.Clear();
			}
		}
	}
	
	public void		HeroClicked( int index )
	{
		// index is a list position into m_heroButtons.
		OnHeroClicked(m_heroButtons[index].Hero);
	}
	
	public void		SetRewardIcon( string iconName )
	{
		m_statusBar.RewardIcon = iconName;
	}
	
	public void		SetMissionPagesProgress(int currentPage, int totalPages)
	{
		m_statusBar.SetMissionPagesProgress( currentPage, totalPages );
	}
	
	public void		UpdateMissionAreaProgress(string text)
	{
		m_statusBar.UpdateMissionAreaProgress( text );
	}
	
	public void		DisableHUD()
	{
		// Do it on late update after all code has executed
		m_disableHUD = true;
	}
	
	public void		EnableHUD()
	{
		// Do it on late update after all code has executed
		m_enableHUD = true;
	}	
	public void		AddSkipButton(GameObject target, string fnName)
	{
		// The button calls fnName on target when pressed and sits beside the status bar under the
		// same parent.
		GameObject button = Instantiate(m_skipButtonPrefab) as GameObject;
		UIButtonMessage msg = button.GetComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = fnName;
		button.transform.parent = m_statusBar.transform.parent;
		button.transform.localPosition = new Vector3(290.0f, -22.0f, 0.0f);
	}
	
	public void		SelectAllHeroes()
	{
		// Rebuilds the selection from the buttons: a button is selected only if its hero is
		// present and still in action.
		m_selectedEntities.Clear();
		
		foreach(HeroButtonLogic button in m_heroButtons)
		{
			bool selected = ((button.Hero != null) && (!button.Hero.CombatGroup.RemovedFromAction));
			
			if (selected)
			{
				m_selectedEntities.Add(button.Hero);
			}
			
			button.Select(selected);
		}
		
		// The power button serves one hero, so it is hidden once several are selected.
		if (m_selectedEntities.Count > 1)
		{
			m_specialPowerBtn.SetActive(false);
		}
	}
	
	public void		SelectHero(CombatEntity entity)
	{		
		// Does nothing when the entity is already selected, so tapping a selected hero keeps the
		// current power state.
		if (!m_selectedEntities.Contains(entity))
		{
			foreach(HeroButtonLogic button in m_heroButtons)
			{
				button.Select(button.Hero==entity);
			}
			
			// A null entity hides the power button and leaves m_selectedEntities unchanged.
			if (entity != null)
			{
				m_selectedEntities.Clear();
				m_selectedEntities.Add(entity);
				
				// Check that the entity's power is usable
				bool enableSpecialPower = 
					(!CombatController.GetInstance().PowersDisabled) &&
					(!(entity.CurrentState == CombatState.Hiding && entity.IsInvisible));
				
				if (enableSpecialPower)
				{
					m_specialPowerBtn.SetActive(true);
					// Cancels a hide queued by UnselectHero, as SelectHeroExclusive does just
					// before calling here; otherwise LateUpdate would hide the button again.
					m_disableSpecialBtn = false;
		
				
					SpecialPower pow = entity.GetPower(0);
					m_specialPowerFill.spriteName = pow.Data.iconName;
					
					// While the power runs, the overlay shows the remaining part: normalised 0.25
					// gives fill 0.75; otherwise the normalised value is used directly.
					if (pow.IsActive)
					{
						m_specialPowerCooldownFill.fillAmount = 1.0f - pow.GetNormalised();
						m_specialPowerFill.color = Color.white;
					}
					else
					{
						m_specialPowerCooldownFill.fillAmount = pow.GetNormalised();
						
						if (pow.IsReady)
						{
							// Ready but not activable shows gray.
							m_specialPowerFill.color = pow.IsActivable ? Color.white : Color.gray;
						}
						else
						{
							m_specialPowerFill.color = Color.white;
						}
					}
				}
				else
				{
					m_specialPowerBtn.SetActive(false);
				}
				
				// Reset the animation of the power's scale
				m_specialPowerBtnScaler.animation["SpecialReady"].time = 0;
				m_specialPowerBtnScaler.animation.Sample();
				m_specialPowerBtnScaler.animation.Stop("SpecialReady");
			}
			else
			{
				m_specialPowerBtn.SetActive(false);
			}
		}
	}
	
	public void		SelectHeroExclusive(CombatEntity entity)
	{
		// Copied first because UnselectHero removes from m_selectedEntities while it is being
		// walked.
		List<CombatEntity> selectedEntities = new List<CombatEntity>(m_selectedEntities);
		foreach (CombatEntity eachEntity in selectedEntities)
		{
			UnselectHero(eachEntity);
		}
		m_selectedEntities.Clear();
		SelectHero(entity);
	}
	
	public void		UnselectHero(CombatEntity entity)
	{
		// Queues the power button hide only when a button holds this entity.
		foreach(HeroButtonLogic button in m_heroButtons)
		{
			if (button.Hero==entity)
			{
				button.Select(false);
				m_selectedEntities.Remove(entity);
				m_disableSpecialBtn = true;
			}
		}
	}
	
	public void		ClearHeroButton( CombatEntity hero )
	{
		// Clears every button holding this hero; the selection list is left as it is.
		foreach(HeroButtonLogic button in m_heroButtons)
		{
			if (button.Hero==hero)
			{
				button.ClearHero();
			}
		}
	}

	public void     UseSpecialPower()
	{
		// Uses the first selected entity's power slot 0; no selection means nothing happens.
		if(m_selectedEntities.Count > 0)
		{	
			m_selectedEntities[0].TryActivatePower(0);
		}
	}	
	
	public void		EnablePauseButton(bool v)
	{
		m_statusBar.EnablePauseButton(v);
	}
	
	public void		SetAmber(int amberAmount)
	{
		m_statusBar.SetAmber(amberAmount);
	}
	#endregion
	
	private void Update()
	{
		// Only single selection drives the button. A dead hero, or one hiding and invisible, hides
		// it and skips the rest for this frame.
		if (m_selectedEntities.Count==1)
		{
			CombatEntity entity = m_selectedEntities[0];

			if (entity.IsDead ||
			    ((entity.CurrentState == CombatState.Hiding) && (entity.IsInvisible)))
			{
				m_specialPowerBtn.SetActive(false);
				return;
			}

			
			// Reshown only in a frame with a pending enable request, before LateUpdate clears it.
			if (!CombatController.GetInstance().PowersDisabled && m_enableHUD)
			{				
				m_specialPowerBtn.SetActive(true);
			}
			
			SpecialPower pow = entity.GetPower(0);
			
			float ratio = pow.GetNormalised();
			
			// Check if the power is usable
			bool enableButton = pow.IsActivable;
			// The gloss and the ready pulse follow IsActivable every frame; the pulse is stopped
			// and rewound when the power becomes unusable.
			m_specialPowerGloss.GetComponent<NGUIDelayAnimation>().enabled = enableButton;
			m_specialPowerGloss.GetComponent<UISprite>().enabled = enableButton;
			m_specialPowerGloss.GetComponent<UISpriteAnimation>().enabled = enableButton;		
			if (pow.IsActive)
			{
				m_specialPowerCooldownFill.fillAmount = 1.0f - ratio;
				m_specialPowerFill.color = Color.white;
			}
			else
			{
				m_specialPowerCooldownFill.fillAmount = ratio;
				m_specialPowerFill.fillAmount = 1;
				m_specialPowerFill.color = (pow.IsActivable ? Color.white : Color.gray);
			}
			
			if( enableButton )
			{
				if( m_specialPowerBtnScaler.animation.isPlaying == false )
				{
					m_specialPowerBtnScaler.animation.Play();
				}
			}
			else
			{
				if( m_specialPowerBtnScaler.animation.isPlaying )
				{
					m_specialPowerBtnScaler.animation.Stop();
					
					m_specialPowerBtnScaler.animation.Rewind();
				}
			}
		}
	}
	
	private void		SetHudStatus(bool on)
	{		
		m_statusBar.gameObject.SetActive(on);
		m_heroButtonContainer.gameObject.SetActive(on);

		// The power button is touched only when powers are allowed and at most one hero is
		// selected, so hiding the HUD with several selected leaves it alone.
		if (!CombatController.GetInstance().PowersDisabled && m_selectedEntities.Count < 2)
		{
			m_specialPowerBtn.SetActive(on);
		}
		
		m_retreatButton.SetActive(on);
		
		ShowAreaProgressBar( on );
	}
	
	public bool			EnableRetreatButton	{ get { return m_retreatButton.activeSelf; } set { m_retreatButton.SetActive(value); } }

	void LateUpdate()
	{
		// turn the hud on or off after all the other activation has happened
		if (m_enableHUD)
		{
			// An enable request after game over is dropped but still cleared.
			if ((CombatController.GetInstance() != null) && (!CombatController.GetInstance().IsGameOver()))
			{
			   SetHudStatus(true);
			}
			m_enableHUD = false;
		}
		
		// Disable runs after enable, so a frame that asks for both ends hidden.
		if (m_disableHUD)
		{
			SetHudStatus(false);
			m_disableHUD = false;
		}
		
		if (m_disableSpecialBtn)
		{
			m_specialPowerBtn.SetActive(false);
			m_disableSpecialBtn = false;
		}
		
		// Retries every frame until ShowResultsPanel's conditions pass and it clears the flag.
		if ( m_waitForDialog )
		{
			ShowResultsPanel();
		}
	}
	
	private void TreeClicked()
	{
		// Ignored while a popup or the pause menu is up; otherwise opens the retreat popup and
		// pauses the game timer, which OnRetreatConfirm or OnRetreatCancel unpause.
		if( ConfirmPopup.ActivePopup == null && !MenuManager.Instance.IsCurrentActiveMenu( MenuManager.eMenus.ePauseMenu ) )
		{
			MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIConfirmClick);				
			ConfirmPopup.ShowDefaultPopup( StringLocalisation.Localise("STRING_BUTTON_RETREAT"), StringLocalisation.Localise("STRING_BUTTON_RETREAT"), StringLocalisation.Localise("STRING_RETREAT_POPUP_WARNING"), OnRetreatConfirm, OnRetreatCancel, true, true, false );
		
			MonoSingleton<App>.Instance.GameTimer.Pause( true );
			
			if (OnRetreatClicked != null)
			{
				OnRetreatClicked();
			}
		}
	}
	
	public void		RetreatBtnClicked()
	{		
		// Acts only while the retreat button is visible.
		if( m_retreatButton.activeSelf )
		{
			TreeClicked();
		}		
	}
	
	private void	OnRetreatConfirm( ConfirmPopup popup )
	{
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		popup.Close();
		ShowEndOfCombatBanners( PlayerHUD.ECombatResult.RETREAT );
	}
	
	public void ShowEndOfCombatBanners(PlayerHUD.ECombatResult result)
	{
		// Returns while the banner is active in the hierarchy, so a second result cannot replace
		// the first until the banner has gone.
		if (m_banner.activeInHierarchy == true)
		{	
			// Process was already done 
			return;
		}
		
		m_didWeWin = PlayerHUD.ECombatResult.WIN == result;
		
		m_banner.SetActive(true);
		
		if (result == PlayerHUD.ECombatResult.RETREAT)
		{
			m_banner.transform.Find("Retreat").gameObject.SetActive(true);
			
			if (OnRetreat != null)
			{
				OnRetreat();
			}
		}
		else
		{
			m_banner.transform.Find((m_didWeWin ? "Victory":"Defeat")).gameObject.SetActive(true);
		}
		
		
		// The banner scales out at 3 s and the results panel is tried at 4 s; m_waitForDialog
		// keeps LateUpdate retrying after that.
		Invoke("AnimateOutBanner",3.0f);
		
		Invoke("ShowResultsPanel",4.0f);
		
		m_waitForDialog = true;
	}
	
	bool m_waitForDialog = false;
	
	private void AnimateOutBanner()
	{
		// Adds the completion handler each time; AnimateOutBannerComplete removes it so handlers
		// do not pile up on the tween.
		TweenScale scale = m_banner.GetComponent<TweenScale>();
		scale.Play(false);
		scale.onFinished += new UITweener.OnFinished(AnimateOutBannerComplete);
	}
	
	private void AnimateOutBannerComplete(UITweener tweener)
	{
		tweener.onFinished -= AnimateOutBannerComplete;
		m_banner.SetActive(false);		
	}
	
	public void HideCombatBanner()
	{
		// Hides the banner at once, skipping the tween.
		AnimateOutBannerComplete(m_banner.GetComponent<TweenScale>());
	}
	
	private void ShowResultsPanel()
	{
		// Waits until the 4 s Invoke has fired, a result is pending and the mission allows the
		// panel; it then sets up the panel once and moves combat to the result stage.
		if( !IsInvoking("ShowResultsPanel") && m_waitForDialog && CombatController.GetInstance().CurrentMission.AllowResultPanelDisplay )
		{
			m_resultsScreen.GetComponent<CombatResultPanel>().Setup( m_didWeWin, MonoSingleton<App>.Instance.MissionManager.LastStartedMission.Reward );									
			
			CombatController.GetInstance().SetNextStage( BattleStage.RESULTPANEL );
			
			m_waitForDialog = false;
			
			m_resultsScreen.SetActive(true);
		}
	}
	/// <summary>
	/// Public entry with no popup to close: it only unpauses and fires OnRetreatCancelled.
	/// </summary>
	public void		OnRetreatCancel()
	{
		OnRetreatCancel(null);
	}
	
	private void	OnRetreatCancel( ConfirmPopup popup )
	{
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		
		if ( popup != null )
		{
			popup.Close();
		}
		
		if (OnRetreatCancelled != null)
		{
			OnRetreatCancelled();
		}
	}
	
	
	public void DisplayTimer(float time)
	{
		m_timerLabel.enabled = true;
		// One decimal place, e.g. 7.26 shows as 7.3.
		m_timerLabel.text = time.ToString("0.0");
		
	}
	
	public void RemoveTimer()
	{
		m_timerLabel.enabled = false;	
	}
	
}
