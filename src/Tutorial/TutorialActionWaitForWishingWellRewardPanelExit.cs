/*
 * Completes when the wishing well reward panel raises its exit event. The event is subscribed in
 * OnStart and removed by the handler, by OnExit and by Cancel. While the step waits,
 * equip-character commands go on to the character manager, so equipping still takes effect during
 * this step.
 */
using UnityEngine;
namespace Tutorial
{
		public class TutorialActionWaitForWishingWellRewardPanelExit : TutorialAction
		{
				public TutorialActionWaitForWishingWellRewardPanelExit()
				{
						
				}
				
				public override void OnStart ()
				{
						MainPanelWishingWellReward.OnMenuExitEvent += OnMenuExitEvent;
						
						base.OnStart ();
				}
				
				private void OnMenuExitEvent ()
				{
						MainPanelWishingWellReward.OnMenuExitEvent -= OnMenuExitEvent;
						CompleteAction();
				}
				
				public override void OnExit ()
				{
						MainPanelWishingWellReward.OnMenuExitEvent -= OnMenuExitEvent;
						base.OnExit ();
				}
				
				public override void ProcessCommand (Command cmd)
				{
						base.ProcessCommand (cmd);
						// Any other command reaches only base.ProcessCommand.
						if (cmd.GetCommandType () == CmdEquipCharacter.COMMAND_TYPE) {
								MonoSingleton<App>.Instance.CharacterManager.EquipCharacter (cmd);
						}
				}
				
				public override void Cancel ()
				{
						MainPanelWishingWellReward.OnMenuExitEvent -= OnMenuExitEvent;
						base.Cancel ();
				}
		}
}
