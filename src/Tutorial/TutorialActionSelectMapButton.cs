/*
 * Forces the map panel open, highlights the map button, and completes when the player is ready to
 * leave the tree. Manual camera control is locked on start and restored in the ready handler. That
 * handler also unsubscribes itself, so it acts only once.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectMapButton : TutorialAction
	{
		public TutorialActionSelectMapButton()
		{
			m_processHUDDisable = false;
		}
		
		public override void OnStart()
		{
			base.OnStart();
			Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
			
			//We need to set this back the way it was before		
			if (MonoSingleton<App>.Instance.LRPlayer.MainCharacter.IsInState(CharacterStateMachine.eCharacterState.SaluteCamera))
			{
				// A main character still saluting the camera is released from its camera lock
				// before the map is shown.
				MonoSingleton<App>.Instance.LRPlayer.MainCharacter.SetLockedForCamera(false);
			}
			
			MenuManager.Instance.ForceShowMapPanel();
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(GameObject.Find("MapButtonRoot"), Vector3.zero, Vector3.up * 80);
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;
		}
		
		private void OnPlayerReadyToLeaveTree()
		{
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
			CompleteAction();
			Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
		}
	}
}
