/*
 * Highlights the academy item for the constructor's character class, and completes on the
 * academy's train-class event. OnMenuOpen hooks content-loaded for the building primary menu. That
 * handler turns off dragging and arrows on the grid's tab panel and hooks content-displayed, which
 * selects and highlights the first item whose class matches. The train handler unsubscribes
 * itself, drops the panel references and completes.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectTrainingType : TutorialAction
	{
		private ECharacterClass m_classType;
		private GridPanelContent m_gridPanel;
		private PanelMenu m_panelMenu;
		

		public TutorialActionSelectTrainingType(ECharacterClass type)
		{
			m_classType = type;
		}
		
		public override void OnMenuOpen(EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			if (menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu)
			{
				m_panelMenu = (PanelMenu)menu;
				m_panelMenu.onPanelContentLoaded = OnPanelContentLoaded;
			}
		}
		
		private void OnPanelContentLoaded(PanelContent content)
		{
			m_panelMenu.onPanelContentLoaded = null;
			content.onPanelContentDisplayed = OnPanelContentDisplayed;
			m_gridPanel = content.GetComponent<GridPanelContent>();
			UITabPanel itemPanel = m_gridPanel.GetComponent<UITabPanel>();
			itemPanel.EnableDrag = false;
			itemPanel.ShowArrows(false);
		}

		private void OnPanelContentDisplayed(PanelContent panelContent)
		{
			m_gridPanel.onPanelContentDisplayed = null;
			GameObject highLightItem = null;
			AcademyItemController[] items = panelContent.GetComponentsInChildren<AcademyItemController>();
			// The first item whose class matches wins; later matches are skipped by the break.
			foreach(AcademyItemController item in items)
			{
				if (item.Data.characterClass == m_classType)
				{
					highLightItem = item.gameObject;
					break;
				}
			}
			
			// A matching item must exist, because highLightItem is still null otherwise and this
			// call throws.
			m_gridPanel.GetComponent<UITabPanel>().SelectItem(highLightItem.GetComponent<GridItem>());
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement (highLightItem, Vector3.zero, new Vector3 (-60, 120, 0), new Vector3(0, 0, 180));
		}
		
		public override void OnStart()
		{
			base.OnStart();
			AcademyItemController.OnTrainClassEvent += OnTrainClassEvent;
		}
		
		private void OnTrainClassEvent(AcademyItemController itemController)
		{
			// Any train-class event completes the step; the class of itemController isn't checked.
			AcademyItemController.OnTrainClassEvent -= OnTrainClassEvent;
			m_gridPanel = null;
			m_panelMenu = null;
			CompleteAction();
		}
	}
	
}
