/*
 * Tells the player that a rescue mission in dynamic slot One is available. It then moves the
 * camera to the character tied to that mission. The step triggers when the player is ready to
 * leave the tree while the mission is available but not yet active. Accepting the mission at any
 * point completes the step. Finishing the actions completes it only if the mission became active;
 * otherwise the step is cancelled so it can run again.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialSecondSwordsmanQuest : TutorialDynamicStep
	{
		public TutorialSecondSwordsmanQuest(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			
		}

		public override void Initialise ()
		{
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;
			MissionManager.OnMissionActivated += OnMissionActivated;
		}

		public override void Finalise ()
		{
			// The App singleton may already be gone during teardown, so the LRPlayer event is only
			// unhooked while it exists.
			if(MonoSingleton<App>.Instance != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
			}
			MissionManager.OnMissionActivated -= OnMissionActivated;
		}

		protected override void CreateActionList ()
		{
			// Assumes slot One holds a mission whose associated character exists. Either lookup
			// returning null would throw below.
			Mission dynamicMission = MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
			Character associated = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(dynamicMission.AssociatedCharacterID);

			// The localised text is used as a format string, with the character's display name
			// filled into its first placeholder.
			string messageText = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_RESCUE_AVAILABLE"), associated.DisplayName);
			AddAction(new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba", messageText),},
			                                    null, false, false, true));
			AddAction(new TutorialActionVillagerCamera(dynamicMission.AssociatedCharacterID, Vector3.zero));
		}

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
				Mission mission = MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
				// An inactive mission means the player has not accepted it yet, so the step is
				// cancelled and may trigger again rather than being marked complete.
				if(!mission.IsActive)
				{
					MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
				}
				else
				{
					m_isComplete = true;
					MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
				}
			}
		}


		/// <summary>
		/// Fires for missions in any slot; whether it counts depends only on
		/// IsSecondSwordmanMission.
		/// </summary>
		void OnMissionActivated(Mission m, MissionSlot slot)
		{
			// in this case the Swordsman rescue mission has been accepted
			if(IsSecondSwordmanMission(m))
			{
				m_isComplete = true;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}

		void OnPlayerReadyToLeaveTree()
		{
			bool trigger = false;
			// only trigger if the Swordsman rescue mission is available
			Mission second = MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
			// The null check covers an empty slot One.
			if(second != null && IsSecondSwordmanMission(second))
			{
				// if not active we can trigger the tutorial step
				trigger = !second.IsActive;
				
			}
			// cancel the ready-to-leave tutorial step if the tutorial can trigger
			if(trigger)
			{
				// Clears the player's ready-to-leave state before the step starts.
				MonoSingleton<App>.Instance.LRPlayer.NoteReadyToLeaveTree(false);
				TriggerStep();
			}
		}

		// check that the passed in mission is the second Swordsman rescue mission
		private bool IsSecondSwordmanMission(Mission m)
		{
			// Only the reward type of the passed mission is checked. The location check reads the
			// current quest mission, not m.
			return m.Reward.type == RewardType.Refugee && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID == "5";
		}
	}
}
