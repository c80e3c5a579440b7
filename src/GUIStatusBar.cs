/*
 * Runs the top status bar. It finds its gold, silver and villager labels by name, shows resource
 * gauges and reward badges, slides the bar in and out with one animation, and opens or closes the
 * menus behind its buttons. Callers first run InitialiseForMap or InitialiseForTree, and both end
 * in InitialiseCommon. Only the tree path subscribes to achievement and objective events, which
 * OnDestroy removes. Visibility is kept as a wanted state set by SetVisible and a current state
 * that Update changes only once the hide animation has stopped. Each button handler does nothing
 * while the bar is disabled through Enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ETopBarScalerEffectType
{
	Gold,
	Population,
	Silver,
	Wood,
	Acorn
};

[SerializeField]
public class GUIStatusBar : MonoBehaviour
{
	private GameObject m_StatusBar;
	
	private UILabel m_GoldAmountLabel;
	private UILabel m_SilverAmountLabel;
	private UILabel m_GUIVillagerBarLabel;
	private UISprite m_villagerHeadSprite;

	private bool m_Visible = true;
	const string hideAni = "TopbarHide";
	private bool m_DesiredVisibleState = true;
	private bool m_Enable = true;

	private ResourceGauge m_inUseWoodGauge;

	private GameObject m_stoneBarUnlockFX;
	private Action m_stoneBarUnlockFXCB;

	public bool Pause
	{
		get
		{
			// Reports and sets the active state of the pause button object.
			return m_PauseButtonObject.activeSelf;
		}
		set
		{
			NGUITools.SetActive(m_PauseButtonObject, value);
		}
	}
	
	public bool IsEnabled
	{
		get {return m_Enable;}
	}

	public bool PendingTopBarMenu
	{
		get { return m_pendingTopBarMenu; }
		set { m_pendingTopBarMenu = value; }
	}
	
	private void Awake()
	{
		// Labels and the head sprite are looked up under this object. Setup therefore has to run
		// before the initialisers or any setter that writes to them.
		m_StatusBar = gameObject;
		Setup();
		Update();

		if(SocialManager.Instance.IsSpectatorMode)
		{
			gameObject.SetActive(false);
		}
	}
	
	private void OnDestroy()
	{
		LRAchievementManager.OnAchievementComplete -= OnAchievementComplete;
		ObjectiveManager.OnObjectiveCompleted -= OnObjectiveCompleted;
	}

	public void InitialiseForMap(int completedMissions, int totalNumberOfMissions, int gold, int silver)
	{
		UpdateLevelProgress(completedMissions, totalNumberOfMissions);
		InitialiseCommon(gold, silver);
	}

	public void UpdateLevelProgress(int completedMissions, int totalNumberOfMissions)
	{
		// One is taken off the completed count, so 3 completed of 10 shows "2/10".
		m_GUIVillagerBarLabel.text = string.Format("{0}/{1}", completedMissions - 1, totalNumberOfMissions);
	}

	public void InitialiseForTree(int villagersCount, int gold, int silver)
	{
		// These subscriptions are removed in OnDestroy; the map path never adds them.
		LRAchievementManager.OnAchievementComplete += OnAchievementComplete;
		ObjectiveManager.OnObjectiveCompleted += OnObjectiveCompleted;

		m_GUIVillagerBarLabel.text = villagersCount.ToString();
		InitialiseCommon(gold, silver);
	}

	void InitialiseCommon(int gold, int silver)
	{
		m_GoldAmountLabel.text = gold.ToString();
		// The gold label's counter is reset to this amount with the Amber sounds, so later changes
		// count from here rather than from an older value.
		m_GoldAmountLabel.GetComponent<GUISimpleNumericLabelCounter>().Initialise(gold, RewardType.Amber);

		m_SilverAmountLabel.text = silver.ToString();

		// The stone-wood pair is shown only when the player's stone cap is above zero. This also
		// picks the wood gauge that ShowResourceBarEffect uses.
		ShowStoneBar(MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone > 0);

		if(m_objectiveLabel != null)
		{
			m_objectiveLabel.Initialise();
		}

		// When objectives are inactive, the badge is hidden through a count of 0 without asking
		// either manager.
		if (MonoSingleton<App>.Instance.ObjectiveManager.ObjectivesActive)
		{
			UpdateRewardIndicator();
		}
		else
		{
			UpdateRewardIndicator(0);
		}

		m_fameProgress.Initialise();
	}
	
	public void Setup()
	{
		UILabel[] labels = m_StatusBar.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel label in labels)
		{
			// Labels match by exact GameObject name. If several share a name, the last one found
			// wins, and a missing name leaves its field null.
			if(label.gameObject.name.Equals("Label_GoldValue"))
			{
				m_GoldAmountLabel = label;
			}
			else if(label.gameObject.name.Equals("Label_SilverValue"))
			{
				m_SilverAmountLabel = label;
			}
			else if(label.gameObject.name.Equals("Label_Counter"))
			{
				m_GUIVillagerBarLabel = label;
			}
			else
			{
				
			}
		}

		UISprite[]  sprites = m_StatusBar.GetComponentsInChildren<UISprite>();
		foreach (UISprite curSprite in sprites) 
		{
			// Unlike the labels, the first sprite named Head is kept.
			if(curSprite.gameObject.name == "Head")
			{
				m_villagerHeadSprite = curSprite;
				break;
			}
		}
	}

	public void PlayLoopingObjectivesPulsingAnimation()
	{
		m_objectiveLabel.PlayLoopingPulsingAnimation();
	}

	public void StopLoopingObjectivesPulsingAnimation()
	{
		m_objectiveLabel.StopLoopingPulsingAnimation();
	}

	public void RefreshFameDisplay()
	{
		m_fameProgress.RefreshFameLabel();
	}

	[SerializeField]
	private GameObject m_villagerSearchButton;
	[SerializeField]
	private GameObject m_iapButton;

	[SerializeField]
	private ResourceGauge m_foodGauge;
	[SerializeField]
	private ResourceGauge m_woodGauge;
	[SerializeField]
	private ResourceGauge m_stoneGauge;
	[SerializeField]
	private ResourceGauge m_silverGauge;
	[SerializeField]
	private ResourceGauge m_stoneWoodGauge;
	[SerializeField]
	private GameObject m_stoneWoodContainer;

	[SerializeField]
	private TweenScale m_foodScale;
	[SerializeField]
	private TweenScale m_goldScaler;
	[SerializeField]
	private TweenScale m_populationScaler;
	[SerializeField]
	private TweenScale m_silverScaler;
	[SerializeField]
	private TweenScale m_woodScaler;
	[SerializeField]
	private TweenScale m_acornScaler;

	[SerializeField]
	private GameObject m_objectiveRewardIndicator;
	[SerializeField]
	private GameObject m_glowRewardIndicator;

	[SerializeField]
	private TweenScale m_goalButtonTweenScale;

	[SerializeField]
	private GameObject m_PauseButtonObject;

	[SerializeField]
	private GUIObjectivesLabel m_objectiveLabel;

	[SerializeField]
	private GUIFameProgress m_fameProgress;

	[SerializeField]
	private UILabel m_objectiveLabelIndicator;

	private bool m_pendingTopBarMenu = false;

	public void ShowStoneBar(bool show)
	{
		//currently not showing/hiding the gauge itself, it will just stay static on the reched goal position
		m_stoneWoodContainer.SetActive(show);
		// The plain wood gauge and the stone-wood container are never shown together.
		m_woodGauge.gameObject.SetActive(!show);
		m_inUseWoodGauge = show ? m_stoneWoodGauge : m_woodGauge;
	}

	public void PlayStoneBarUnlockFX(Action OnAnimationEnd)
	{
		// Only one effect runs at a time; a call made while one is pending is ignored and its
		// callback is dropped.
		if (m_stoneBarUnlockFX == null) 
		{
			m_stoneBarUnlockFX = (GameObject)GameObject.Instantiate(FxManager.Instance.m_stoneBarUnlockFX);
			m_stoneBarUnlockFX.transform.parent =m_stoneWoodContainer.transform;
			m_stoneBarUnlockFX.transform.localPosition = Vector3.zero;
			m_stoneBarUnlockFX.transform.localScale = Vector3.one;
			m_stoneBarUnlockFXCB = OnAnimationEnd;
			// After 1.5 seconds the effect is destroyed and the stored callback runs once.
			Invoke("DestroyStoneBarUnlockFX", 1.5f);
		}
	}
	
	void DestroyStoneBarUnlockFX()
	{
		if (m_stoneBarUnlockFX != null) 
		{
			DestroyImmediate(m_stoneBarUnlockFX);
			m_stoneBarUnlockFX = null;
			if(m_stoneBarUnlockFXCB != null)
			{
				m_stoneBarUnlockFXCB();
				m_stoneBarUnlockFXCB = null;
			}
		}
	}
	
	private void Update()
	{
		// The wanted state is set by SetVisible. m_Visible follows only once the hide clip stops,
		// so IsVisible keeps its old answer while the bar slides.
		if(m_Visible != m_DesiredVisibleState)
		{
			Animation animation = m_StatusBar.GetComponent<Animation>();
			if(animation.IsPlaying(hideAni) == false)
			{
				m_Visible = m_DesiredVisibleState;
			}
		}
	}

	public void ShowScalerEffect(ETopBarScalerEffectType type, bool show)
	{
		TweenScale scaler = null;
		switch(type)
		{
			case ETopBarScalerEffectType.Gold: scaler = m_goldScaler; break;
			case ETopBarScalerEffectType.Population: scaler = m_populationScaler; break;
			case ETopBarScalerEffectType.Silver: scaler = m_silverScaler; break;
			case ETopBarScalerEffectType.Wood: scaler = m_woodScaler; break;
			case ETopBarScalerEffectType.Acorn: scaler = m_woodScaler; break;

		}
		if(scaler != null)
		{
			// Showing restarts the tween and loops it; hiding switches it to Once so it stops
			// repeating.
			if(show) 
			{ 
				scaler.Reset();
				scaler.enabled = show;
				scaler.style = UITweener.Style.Loop;
			}
			else 
			{ 
				scaler.style = UITweener.Style.Once;
			}
		}
	}

	public void ShowResourceBarEffect(bool show)
	{
		m_foodGauge.ShowResourceBarEffect(show);
		// Uses whichever wood gauge ShowStoneBar picked, so InitialiseCommon must have run before
		// this.
		m_inUseWoodGauge.ShowResourceBarEffect(show);
		m_silverGauge.ShowResourceBarEffect(show);
	}

	public void Enable(bool bEnable)
	{
		m_Enable = bEnable;
		
		collider.enabled = !m_Enable;

		// Gloss sprites are shown only while the bar is enabled.
		List<GameObject> gloss = ObjectUtility.FindChildrenObjects(this.gameObject,"Gloss");
		foreach(GameObject glossSprite in gloss)
		{
			UISprite sprite = glossSprite.GetComponent<UISprite>();
			sprite.enabled = m_Enable;
		}
	}
	
	public bool IsVisible()
	{
		return m_Visible;
	}
	
	public void SetVisible (bool visible)
	{
		// Calls that repeat the wanted state do nothing, so a running slide is not restarted.
		if(visible != m_DesiredVisibleState)
		{
			m_DesiredVisibleState = visible;
			
			GameObject gUIIsoClusterViewUI = gameObject;
			
			Animation animation = gUIIsoClusterViewUI.GetComponent<Animation>();
			AnimationState animState = animation[hideAni];
			
			if(m_DesiredVisibleState == true)
			{
				// Showing plays the same hide clip backwards from its end; hiding plays it forward
				// from the start.
				animState.time = animState.length;
				animState.speed = -1.0f;
			}
			else
			{
				animState.time = 0.0f;
				animState.speed = 1.0f;
			}
			
			animation.Play(hideAni);
		}
	}

	/// <summary>
	/// World position of the sprite named Head found in Setup; it is null-dependent on Setup having
	/// found one.
	/// </summary>
	public Vector3 VillagerHeadPosition { get { return m_villagerHeadSprite.transform.position; } }

	public void SetVillagerCount(int villagers)
	{
		m_GUIVillagerBarLabel.text = villagers.ToString();
	}

	public void SetCurrencies(int gold, int silver)
	{
		m_GoldAmountLabel.text = gold.ToString();
		m_SilverAmountLabel.text = silver.ToString();
	}

	public void EnablePauseButton(bool v)
	{
		// Unlike Pause, this leaves the button visible and only stops its click message and press
		// scaling.
		m_PauseButtonObject.GetComponent<UIButtonMessage>().enabled = v;
		m_PauseButtonObject.GetComponent<UIButtonScale>().enabled = v;
	}

	void OnSearchVillagerClick()
	{
		if (!m_Enable)
		{
			return ;
		}

		// Pressing again while the villager search is the open menu closes it. Otherwise the
		// current menu is exited and the search is opened with this bar as its data object.
		if (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupVillagerSearchMenu))
		{
			MenuManager.Instance.Exit(false);
		}
		else
		{
			// The pending flag is held only across the exit and the opening, as in the objectives
			// handler below.
			m_pendingTopBarMenu = true;
			MenuManager.Instance.Exit(true);

			MenuData villagerMenuData = new MenuData();
			villagerMenuData.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
			villagerMenuData.TriggerGameObject = gameObject;
			villagerMenuData.DataObject = this;
			MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupVillagerSearchMenu, villagerMenuData, false);

			m_pendingTopBarMenu = false;
		}
	}

	public void OnShowObjectivesClick()
	{
		if (!m_Enable)
		{
			return ;
		}

		if (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupObjectives))
		{
			MenuManager.Instance.Exit(false);
		}
		else
		{
			// have to set this so that other menus know not to show themselves when topbar menu open.
			m_pendingTopBarMenu = true;

			// attach more data onto this
			MenuManager.Instance.Exit(true);
			
			MenuData objectivesMenuData = new MenuData();
			objectivesMenuData.MenuDesc = GUIMenuDatabase.Instance.GUIObjectivesMenu;
			objectivesMenuData.TriggerGameObject = gameObject;
			objectivesMenuData.DataObject = this;

			MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupObjectives, objectivesMenuData, false);
			m_pendingTopBarMenu = false;
		}
	}

	void ShowFameLevelMenu()
	{
		ShowTopBarInfoMenu(GUIMenuDatabase.Instance.GUIFameLevel);
	}

	/// <summary>
	/// The wanted level's info, with its button to the friends' leaderboard; opened and closed as
	/// the fame level's.
	/// </summary>
	void ShowWantedLevelMenu()
	{
		ShowTopBarInfoMenu(GUIMenuDatabase.Instance.GUIWantedLevel);
	}

	void ShowTopBarInfoMenu(GUIMenuDescription menuDesc)
	{
		if (!m_Enable)
		{
			return ;
		}

		// Fame and wanted level share the info menu and are told apart by their content prefab.
		if (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eInfoMenu))
		{
			// Only closes if the open info menu holds this content; another info menu stays
			// open and nothing new opens.
			if (MenuManager.Instance.ActiveMenu.MenuData.MenuDesc.infoPanelContentPrefab == menuDesc.infoPanelContentPrefab)
			{
				MenuManager.Instance.Exit(false);
			}
		}
		else
		{
			// have to set this so that other menus know not to show themselves when topbar menu open.
			m_pendingTopBarMenu = true;
			
			// attach more data onto this
			MenuManager.Instance.Exit(true);
			
			MenuData menuData = new MenuData();
			menuData.MenuDesc = menuDesc;
			menuData.TriggerGameObject = gameObject;
			menuData.DataObject = this;
			
			MenuManager.Instance.ShowMenu(MenuManager.eMenus.eInfoMenu, menuData, false);
			m_pendingTopBarMenu = false;
		}
	}

	void OpenIAPMenu()
	{
		if (!m_Enable)
		{
			return ;
		}

		if (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eIAPMenu))
		{
			MenuManager.Instance.Exit(false);
		}
		else
		{
			m_pendingTopBarMenu = true;
			MenuManager.Instance.Exit(true);
			// The IAP menu opens through the menu manager's own helper rather than through a
			// MenuData.
			MenuManager.Instance.OpenIAPMenu(gameObject, false, Currencies.ExpenditureContext.Invalid, true);
			m_pendingTopBarMenu = false;
		}
	}

	public void DisplayObjectives(bool visible)
	{
		if (m_objectiveLabel != null)
		{
			m_objectiveLabel.DisplayObjectives(visible);
		}
	}

	public void SetInObjectiveTutorial(bool v)
	{
		// During the objective tutorial, the search, IAP and pause buttons lose both their click
		// messages and their press scaling, and the fame progress loses its click message.
		m_villagerSearchButton.GetComponent<UIButtonMessage>().enabled = !v;
		m_iapButton.GetComponent<UIButtonMessage>().enabled = !v;
		m_PauseButtonObject.GetComponent<UIButtonMessage>().enabled = !v;

		m_villagerSearchButton.GetComponent<UIButtonScale>().enabled = !v;
		m_iapButton.GetComponent<UIButtonScale>().enabled = !v;
		m_PauseButtonObject.GetComponent<UIButtonScale>().enabled = !v;

		m_fameProgress.GetComponent<UIButtonMessage>().enabled = !v;
	}

	public void UpdateRewardIndicator()
	{
		// The badge counts both sources, so 2 achievements and 1 objective to collect show "3".
		int unclaimedAchievements = MonoSingleton<App>.Instance.LRAchievementManager.GetNumberOfAchievementsToCollect();
		int unclaimedObjectives = MonoSingleton<App>.Instance.ObjectiveManager.GetNumberOfRewardsToCollect();

		UpdateRewardIndicator(unclaimedAchievements + unclaimedObjectives);

		// Objective labels show only while no objective reward is waiting to be collected.
		m_objectiveLabel.ShowObjectiveLabels(unclaimedObjectives == 0);
	}

	private void OnAchievementComplete(LRAchievement achievement, int numUncollectedRewards)
	{ 
		// Each event supplies its own manager's count. The other manager's count is added so the
		// badge shows the same total as UpdateRewardIndicator().
		numUncollectedRewards += MonoSingleton<App>.Instance.ObjectiveManager.GetNumberOfRewardsToCollect();
		UpdateRewardIndicator(numUncollectedRewards);
	}

	private void OnObjectiveCompleted(Objective objective, int numUncollectedRewards)
	{ 
		numUncollectedRewards += MonoSingleton<App>.Instance.LRAchievementManager.GetNumberOfAchievementsToCollect();
		UpdateRewardIndicator(numUncollectedRewards);
	}

	private void UpdateRewardIndicator(int numRewards)
	{
		m_objectiveRewardIndicator.SetActive(numRewards > 0);
		m_glowRewardIndicator.SetActive(numRewards > 0);

		// The number is written only for a positive count; at zero the badge objects are hidden
		// and the old text stays.
		if (numRewards > 0)
		{
			m_objectiveLabelIndicator.text = numRewards.ToString();
		}
	}
}
