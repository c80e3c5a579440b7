using UnityEngine;

namespace Tutorial
{
	/// <summary>
	/// Walks the player through collecting the last achieved achievement's reward, narrowing UI
	/// input to the tutorial layer while it runs.
	/// </summary>
	public class CollectAchievementReward: TutorialAction
	{	
		private PanelMenu m_panelMenu;
		private UITabPanel m_gridPanel;
		private GridItem m_gridItem;
		private int m_camMask;

		public CollectAchievementReward()
		{}

		public override void OnStart()
		{
			base.OnStart();

			// Set te event to chage camera to capture the tutorial event
			// where there wasnt pendingAchieves when we try to open objectives
			AchievementGridItem.OnCollectReward += OnRewardGranted;

			// Hide other UI and let get only camera capture tutorial layer
			UICamera uiCam = MenuManager.Instance.GUICamera.GetComponent<UICamera>();
			// Saved so OnExit can restore exactly the previous input mask.
			m_camMask = (int) uiCam.eventReceiverMask;
			// From here only objects on TutorialLayer receive NGUI events, so the player can press
			// nothing but the highlighted button.
			uiCam.eventReceiverMask = 1 << LayerMask.NameToLayer("TutorialLayer");
			// Adds TutorialLayer to the GUI camera's rendering; OnExit removes it again.
			MenuManager.Instance.GUICamera.cullingMask |= 1 << LayerMask.NameToLayer("TutorialLayer");

		}


		public override void OnExit()
		{
			base.OnExit ();
			AchievementGridItem.OnCollectReward -= OnRewardGranted;

			// Hide Tutorial UI
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
			
			// Restore Camera before destroy object
			UICamera uiCam = MenuManager.Instance.GUICamera.GetComponent<UICamera>();
			// Restores the input mask saved in OnStart.
			uiCam.eventReceiverMask = m_camMask;
			MenuManager.Instance.GUICamera.cullingMask &= ~(1 << LayerMask.NameToLayer("TutorialLayer"));
		}
		
		public override void OnMenuOpen (EntityMenu menu)
		{
			if(menu.m_menuId == MenuManager.eMenus.ePopupObjectives)
			{
				m_panelMenu = menu as PanelMenu;
				// The callback is assigned rather than added, so it replaces any handler already
				// set on the menu.
				m_panelMenu.onPanelContentLoaded = OnGridPanelContentLoaded;
			}
		}
		

		/// <summary>
		/// Trigger by App (PanelMenu ()) => load your panel
		/// </summary>
		/// <param name="panelContent">Panel content.</param>
		private void OnGridPanelContentLoaded(PanelContent panelContent) 
		{
			// Cleared so a later content load does not run this handler again.
			m_panelMenu.onPanelContentLoaded = null;
			m_gridPanel = panelContent.GetComponent<UITabPanel>();
			panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;
		} 
		
		/// <summary>
		/// Trigger by App (PanelMenu ()) => Maintain your panel with data, layout etc..
		/// </summary>
		/// <param name="panelContent">Panel content.</param>
		private void OnPanelContentDisplayed(PanelContent panelContent) 
		{
			var firstPendingAchievement = MonoSingleton<App>.Instance.LRAchievementManager.LastAchieved;
			panelContent.onPanelContentDisplayed = null; 

			// Load a specific tab
			string tabName = string.Empty;
			// Picks the tab holding the achievement; any category not listed falls back to
			// "ach_tree".
			switch(firstPendingAchievement.Data.category)
			{
				case AchievementCategory.Combat:
				{
					tabName = "ach_combat";
					break;
				}
				case AchievementCategory.Map:
				{
					tabName = "ach_map";
					break;
				}
				case AchievementCategory.Social:
				{
					tabName = "ach_social";
					break;
				}
				default:
				{
					
					tabName = "ach_tree";
					break;
				}
			}

			// goto tab
			m_gridPanel.GotoTab(tabName);

			// Highlight button
			m_gridItem = m_gridPanel.FindItemByName(firstPendingAchievement.Data.name);
			GameObject gloss = ObjectUtility.FindChildObject(panelContent.gameObject, "Gloss");
			// Hides the panel's gloss sprite while the highlight is shown.
			gloss.GetComponent<UISprite>().enabled = false;
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.ActionButton,
			                                                       Vector3.zero, Vector3.up*90,
			                                                       new Vector3(0, 0, 180));
			
			// HACK: Forcing the collection button's state (bad algo)
			AchievementGridItem gridItem = m_gridItem as AchievementGridItem;
			gridItem.ForceEnableCollect();


			
			// Change layer -> grid items get interaction, Other get camera events available 
			m_gridItem.ActionButton.layer = LayerMask.NameToLayer("TutorialLayer");
		}
		
		
		/// <summary>
		/// Raises the reward granted event.
		/// </summary>
		/// <param name="gridItem">Grid item.</param>
		private void OnRewardGranted(GridItem gridItem) 
		{
			//Destroy Menu
			m_panelMenu = null;

			m_gridPanel = null;
			// Returns the button to "GUI Layer" before completing, since OnExit restores the mask
			// that layer depends on.
			m_gridItem.ActionButton.layer = LayerMask.NameToLayer("GUI Layer");
			m_gridItem = null;
			CompleteAction();
		}
	}
}
