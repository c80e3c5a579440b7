/*
 * Highlights the first character item in a villager selection panel, and completes on a move-in,
 * train or equip command. The callbacks chain: OnMenuOpen hooks content-loaded for the building
 * primary or popup menu, and that handler hooks content-displayed. Each handler clears its own
 * callback, so it runs once per menu. The displayed handler creates the highlight, detaches it
 * from the panel and repositions its arrow. Train and equip complete at once, while a move-in
 * completes on the next save or on the villager-in-finished event.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectPanelVillager : TutorialAction
	{
		private bool m_completeOnSave = false;	
		private Vector3 m_arrowOffset;
		private GameObject m_highlightElement;
		private PanelMenu m_panelMenu;

		public TutorialActionSelectPanelVillager(Vector3 arrowOffset)
		{
			m_arrowOffset = arrowOffset;
		}
		
		public override void OnMenuOpen(EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			if (menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu || menu.m_menuId == MenuManager.eMenus.ePopupMenu)
			{
				m_panelMenu = (PanelMenu)menu;
				m_panelMenu.onPanelContentLoaded = OnPanelContentLoaded;
			}
		}
		
		private void OnPanelContentLoaded(PanelContent content)
		{
			m_panelMenu.onPanelContentLoaded = null;
			content.onPanelContentDisplayed = OnPanelContentDisplayed;
		}

		private void OnPanelContentDisplayed(PanelContent panelContent)
		{
			panelContent.onPanelContentDisplayed = null;
			// The content must be a VillagerSelectPanelContent with at least one character item,
			// since item 0 is read directly.
			m_highlightElement = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(((VillagerSelectPanelContent)panelContent).CharacterItems[0].gameObject, m_arrowOffset, Vector3.up * 100);
			// Clearing the parent keeps the highlight's world position, so it no longer moves with
			// the panel.
			m_highlightElement.transform.parent = null;
			m_highlightElement.transform.Find("TutorialArrowWorld").localPosition = Vector3.up*100 + Vector3.back;

		}
		
		public override void ProcessCommand(Command cmd)
		{
			base.ProcessCommand(cmd);
			
			if (cmd.GetCommandType() == CmdMoveInCharacter.COMMAND_TYPE)
			{
				Character.OnVillagerInFinished += OnVillagerInFinished;
				// This flag lets OnSave complete the step as well as the villager-in-finished
				// event.
				m_completeOnSave = true;
				if (m_highlightElement != null)
				{
					Object.Destroy(m_highlightElement);
				}
				MonoSingleton<TreeManager>.Instance.BuildingGraph.MoveCharacterToBuilding(cmd);
				// Monitor for character bits landing and complete when they land
			}
			else if (cmd.GetCommandType() == CmdTrainCharacter.COMMAND_TYPE)
			{
				MonoSingleton<TreeManager>.Instance.BuildingGraph.TrainCharacter(cmd);
				if (m_highlightElement != null)
				{
					Object.Destroy(m_highlightElement);
				}
				
				m_panelMenu = null;
				CompleteAction();
			}
			else if (cmd.GetCommandType() == CmdEquipCharacter.COMMAND_TYPE)
			{
				MonoSingleton<App>.Instance.CharacterManager.EquipCharacter(cmd);
				
				if (m_highlightElement != null)
				{
					Object.Destroy(m_highlightElement);
				}
				
				m_panelMenu = null;
				CompleteAction();
			}
		}
		
		public override void OnSave()
		{
			base.OnSave();
			if(m_completeOnSave)
			{	
				Character.OnVillagerInFinished -= OnVillagerInFinished;
				m_panelMenu = null;
				CompleteAction();
			}
		}
		
		private void OnVillagerInFinished(Character character)
		{
			Character.OnVillagerInFinished -= OnVillagerInFinished;
			// The GUI status bar is disabled before the step completes.
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
			m_panelMenu = null;
			CompleteAction();
		}
	}
	
}
