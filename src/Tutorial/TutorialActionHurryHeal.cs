/*
 * Makes the hurry out of coma free and completes once the player uses it. When the hurry coma
 * recovery menu loads its content, the content is marked free and its action button is
 * highlighted. ProcessCommand also forces FreeCost on the command before the character manager
 * applies it. Cancel clears the highlight and exits the menu.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionHurryHeal : TutorialAction
	{
		public TutorialActionHurryHeal()
		{
		}
		
		public override void OnMenuOpen(EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			
			if (menu.m_menuId == MenuManager.eMenus.eHurryComaRecoveryMenu)
			{
				PanelMenu popup = (PanelMenu)menu;
				popup.onPanelContentLoaded = OnPanelContentLoaded;
			}
		}
		
		private void OnPanelContentLoaded(PanelContent content)
		{
			// The content must carry a HurryComaContent component, or GetComponent returns null
			// here.
			content.GetComponent<HurryComaContent>().FreeCost = true;
			
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement("ActionButton", content.gameObject, new Vector3 (0, 100, 0), new Vector3 (0, 190, 0), new Vector3 (0, 0, 180));
		}

		public override void Cancel()
		{
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
			MenuManager.Instance.Exit();
		}
		
		public override void ProcessCommand(Command command)
		{	
			if (command.GetCommandType() == CmdHurryComa.COMMAND_TYPE)
			{
				// Set command to free
				((CmdHurryComa)command).FreeCost = true;
				MonoSingleton<App>.Instance.CharacterManager.CharacterHurryOutOfComa(command);
				CompleteAction();
			}
		}
	}
	
}
