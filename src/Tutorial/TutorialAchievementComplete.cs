/*
 * Runs a tutorial step once the player has an uncollected achievement: a dialog, a highlight on
 * the goals popup, then an action that waits for the reward to be collected. Initialise subscribes
 * to the achievement event and, if achievements are already waiting, calls the handler at once. On
 * its first call before the step starts, the handler unsubscribes. It then either triggers the
 * step or flags it to wait for the start scene. OnExit removes the subscription again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	public class TutorialAchievementComplete : TutorialDynamicStep
	{
		public TutorialAchievementComplete(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			
		}
		
		public override void Initialise ()
		{
			LRAchievementManager.OnAchievementComplete += OnAchievementComplete;
			// With an empty list nothing happens here, and the step waits for the next
			// OnAchievementComplete event instead.
			List<LRAchievement> complete = MonoSingleton<App>.Instance.LRAchievementManager.GetUncollectedAchievements();
			if(complete.Count > 0)
			{
				// bypass initial wait and trigger the first achievement reward tutorial
				OnAchievementComplete(complete[0], MonoSingleton<App>.Instance.LRAchievementManager.GetNumberOfAchievementsToCollect());
			}
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
			LRAchievementManager.OnAchievementComplete -= OnAchievementComplete;
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_ACHIEVEMENT_COLLECT")) },
			                                    null, false, true, false, false, true ) );
			AddAction( new TutorialActionHighlightUIElement("Goals", MenuManager.eMenus.ePopupObjectives, new Vector3(0f, 0f, 180f)) );
			AddAction( new CollectAchievementReward() );
		}

		public override void OnMenuOpen (EntityMenu menu)
		{
			// pass the opened menu on to the current and remaining actions
			List<TutorialAction> actions = Actions;
			// Starting at m_currentActionIndex keeps finished actions from seeing menu events;
			// only the running action and those after it do.
			for(int i = m_currentActionIndex; i < actions.Count; i++)
			{
				actions[i].OnMenuOpen(menu);
			}
		}

		void OnAchievementComplete(LRAchievement ach, int numRewards)
		{
			if(!HasStarted)
			{
				// Unsubscribing on the first call means later achievements cannot trigger this
				// step a second time.
				LRAchievementManager.OnAchievementComplete -= OnAchievementComplete;
				if(MonoSingleton<App>.Instance.IsInState(m_startScene))
				{
					TriggerStep();
				}
				else
				{
					// Outside the start scene, the base class is left to start the step later.
					IsWaitingForStart = true;
				}
			}
		}
	}
}
