/*
 * Blocks the raid on a particular quest mission when the player lacks enough archers, and explains
 * why with a two-part dialog. The raid-button hook decides: with enough archers it marks the step
 * complete, and otherwise it triggers the step and hides the info panel. OnUpdate cancels the step
 * if the player leaves the start scene. When the dialog ends, the step is cancelled rather than
 * completed, so it can block again on a later attempt.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialNeedSecondArcher : TutorialDynamicStep
	{
		public TutorialNeedSecondArcher(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_forceTrigger = true;
		}

		public override void Initialise ()
		{
			MapController.OnInterceptRaidButtonClicked += OnRaidButtonClicked;
		}

		public override void Finalise ()
		{
			MapController.OnInterceptRaidButtonClicked -= OnRaidButtonClicked;
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			// if player exits mission select screen, cancel any active tutorial step
			if(!MonoSingleton<App>.Instance.IsInState(m_startScene))
			{
				// Cancelling on any frame spent outside the start scene stops the dialog from
				// lingering after the mission select screen closes.
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
			}
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS_BLOCKER1")),
																		new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS_BLOCKER2")) },
												null, false, false, true) );
		}
		/// <summary>
		/// This replaces the base progression. Once the last action is done, the step is cancelled
		/// and the map selection is cleared, so the step is not recorded as done.
		/// </summary>
		protected override void OnActionComplete ()
		{
			if(CurrentAction != null)
			{
				CurrentAction.OnExit();
			}
			m_currentActionIndex++;
			if(m_currentActionIndex < m_actionList.Count)
			{
				CurrentAction.Start();
			}
			else
			{
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
				MapController.GetInstance().UnselectCurrentLevel();
			}
		}

		bool OnRaidButtonClicked ( )
		{
			Mission active = MapController.GetInstance().SelectedLevel.GetActiveMission();
			if(active.IsQuestMission && active.MapLocationID == "4")
			{
				int heroSlot = 0;
				// Finds the first archer slot among slots 0 to 2. If no slot holds an archer,
				// heroSlot ends at 3 and that value is passed on.
				for(heroSlot = 0; heroSlot < 3; heroSlot++)
				{
					if(active.MissionData.GetHeroType(heroSlot) == ECharacterClass.Archer)
					{
						break;
					}
				}
				int numArcherCharacters = MonoSingleton<App>.Instance.CharacterManager.NumVillagersOfClass(ECharacterClass.Archer);

				// Example: if the slot needs 3 members and the player has 1 archer villager, 3 <=
				// 2 is false and the raid is blocked. If it needs 2, 2 <= 2 is true and the step
				// completes without showing.
				bool trigger = active.MissionData.GetNumMembers(heroSlot) <= (numArcherCharacters+1);
				if(trigger)
				{
					MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
				}
				else
				{
					TriggerStep();
					MapController.GetInstance().ShowInfoPanel(false);
				}
				// true if the raid is blocked because there are not enough archers
				return !trigger;
			}
			// Other missions are never blocked by this hook.
			return false;
		}
	}
}
