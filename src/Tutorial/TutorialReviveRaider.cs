/*
 * Points the player to a critically injured raider just before they leave the tree. It shows a
 * dialog and then moves the camera to that character. The chosen character, m_character, links the
 * ready-to-leave handler, which picks it, to CreateActionList, which builds the actions around it.
 * Finishing the dialog cancels the step so it can fire again. Completing the quest mission at
 * location "4" ends it for good.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	public class TutorialReviveRaider : TutorialDynamicStep
	{
		/// <summary>
		/// Set by OnPlayerReadyToLeaveTree before TriggerStep; cleared when the step ends,
		/// completes or is finalised.
		/// </summary>
		private Character m_character;

		public TutorialReviveRaider (string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}
		
		public override void Initialise ()
		{
			MissionManager.OnMissionCompleted += OnMissionCompleted;
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;
		}

		public override void Finalise ()
		{
			MissionManager.OnMissionCompleted -= OnMissionCompleted;
			// Guards against the App singleton already being gone when Finalise runs.
			if(MonoSingleton<App>.Instance != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
			}
			m_character = null;
		}
		
		/// <summary>
		/// m_character is dereferenced with no check, so this must only run after a critically
		/// injured raider has been chosen.
		/// </summary>
		protected override void CreateActionList ()
		{
			// explain warrior revive
			string message = "STRING_TUTORIAL_WAKABA_ROBIN_INJURED_2";
			// if the critically injured character is not the Hero
			if(!m_character.IsHero())
			{
				message = "STRING_TUTORIAL_WAKABA_RAIDER_INJURED_2";
			}

			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba",StringLocalisation.Localise(message)) },
			                                    null, false, false, true ) );
			AddAction(new TutorialActionVillagerCamera(m_character.ID, Vector3.zero));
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
				m_character = null;
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
				// The actions hold this character's message and ID, so they are dropped for the
				// next trigger.
				ClearActions();
			}
		}

		void OnPlayerReadyToLeaveTree()
		{
			m_character = null;
			// get all the Raiders
			List<Character> raiders = MonoSingleton<App>.Instance.CharacterManager.ListRaiders(false);
			// Keeps the last injured raider found, unless a hero is injured. For injured raiders
			// [A, Hero, B] the Hero is picked; for [A, B] with no hero, B is picked.
			foreach(Character c in raiders)
			{
				if(c.IsCriticallyInjured())
				{
					m_character = c;
					// if the character is a hero, it has priority over companions
					if(c.IsHero())
						break;
				}
			}
			if(m_character != null)
			{
				TriggerStep();
				// Cancels the player's pending ready-to-leave state so the tutorial can run first.
				MonoSingleton<App>.Instance.LRPlayer.NoteReadyToLeaveTree(false);
			}
		}
		
		void OnMissionCompleted(Mission m, MissionSlot slot)
		{
			if(m.IsQuestMission && m.MapLocationID == "4")
			{
				m_character = null;
				// Marks the step complete so it no longer triggers.
				m_isComplete = true;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}
	}
}
