/*
 * Completes the first time the wishing well main panel raises its opened event. The subscription
 * happens in the constructor rather than OnStart, so the event counts from the moment the step
 * object is built. The handler, OnExit and Cancel all unsubscribe, and removing an absent handler
 * does nothing.
 */
using UnityEngine;
namespace Tutorial
{
		public class TutorialActionWaitForWishingWellMainPanelToLoad : TutorialAction
		{
				public TutorialActionWaitForWishingWellMainPanelToLoad()
				{
						MainPanelWishingWellContent.OnMenuOpenedEvent += OnMenuOpenedEvent;
				}
				
				private void OnMenuOpenedEvent ()
				{
						MainPanelWishingWellContent.OnMenuOpenedEvent -= OnMenuOpenedEvent;
						CompleteAction();
				}
				
				public override void OnExit ()
				{
						MainPanelWishingWellContent.OnMenuOpenedEvent -= OnMenuOpenedEvent;
						base.OnExit ();
				}
				
				public override void Cancel ()
				{
						MainPanelWishingWellContent.OnMenuOpenedEvent -= OnMenuOpenedEvent;
						base.Cancel ();
				}
		}
}
