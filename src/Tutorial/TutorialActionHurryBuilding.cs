/*
 * Highlights the action button in the hurry-building or building primary menu, and completes after
 * a hurry-building, hurry-training or upgrade command. OnMenuOpen hooks the panel's content-loaded
 * callback, which places the highlight. ProcessCommand carries out the matching building-graph
 * operation itself before completing, and it ignores any other command.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionHurryBuilding : TutorialAction
	{
		public TutorialActionHurryBuilding()
		{
		}
		
		public override void OnMenuOpen(EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			if (menu.m_menuId == MenuManager.eMenus.eHurryBuildingMenu || menu.m_menuId == MenuManager.eMenus.eBuildingPrimaryMenu)
			{
				PanelMenu popup = (PanelMenu)menu;
				// Plain assignment replaces any callback already on the panel rather than adding
				// to it.
				popup.onPanelContentLoaded = OnPanelContentLoaded;
			}
		}
		
		private void OnPanelContentLoaded(PanelContent content)
		{
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement ("ActionButton", content.gameObject, new Vector3 (0, 0, 0), new Vector3 (-10, 120, 0), new Vector3 (0, 0, 45));
		}
		
		public override void ProcessCommand(Command command)
		{	
			// Each branch forwards the command to the building graph, because the step consumes
			// the command here.
			if (command.GetCommandType() == CmdHurryBuilding.COMMAND_TYPE)
			{
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				MonoSingleton<TreeManager>.Instance.BuildingGraph.HurryBuilding(command);
				CompleteAction();
			}
			else if (command.GetCommandType() == CmdHurryTraining.COMMAND_TYPE)
			{
				MonoSingleton<TreeManager>.Instance.BuildingGraph.HurryTraining(command);
				CompleteAction();
			}
			else if (command.GetCommandType() == CmdUpgradeBuilding.COMMAND_TYPE)
			{
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				MonoSingleton<TreeManager>.Instance.BuildingGraph.UpgradeBuilding(command);
				CompleteAction();
			}
		}
		
	}
}
