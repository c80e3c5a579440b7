/*
 * When the player is ready to leave the tree at location "3" or "4", checks the raiders' combined
 * health and, below 95%, queues a reminder dialogue, an optional food hint and a camera move to
 * the most injured raider, then triggers. OnActionComplete cancels rather than completes, clearing
 * the list, index and Consumed so the check repeats on the next departure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
	public class TutorialCheckVillagersHealthStep : TutorialDynamicStep
	{
		/// <summary>
		/// Built on first need and reused by later runs, since the action list is cleared after
		/// each run.
		/// </summary>
		private TutorialActionDialog m_pickupMushroomDialog;

		public TutorialCheckVillagersHealthStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_forceTrigger = true;
		}

		public override void Initialise()
		{
			base.Initialise();
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;
		}

		public override void Finalise()
		{
			base.Finalise();
			if (MonoSingleton<App>.Instance != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
			}
		}

		private void OnPlayerReadyToLeaveTree()
		{
			string mapLocationID = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID;
			// Any other location marks the step consumed and detaches the handler, so the check
			// never runs again for this instance.
			if (mapLocationID != "3" && mapLocationID != "4")
			{
				Consumed = true;
				MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
				return;
			}
			List<Character> characters = MonoSingleton<App>.Instance.CharacterManager.ListRaiders(false);
			float totalMaxHealth = 0f;
			float totalCurrentHealth = 0f;
			int lowestHealth = int.MaxValue;
			Character mostInjured = null;
			Character criticallyInjured = null;
			foreach (Character raider in characters)
			{
				totalMaxHealth += raider.CharacterData.GetStat(StatType.Health);
				totalCurrentHealth += (float)raider.CharacterData.CurrentHealth;
				// Only raiders below full health compete for lowest health. criticallyInjured is
				// set only when a critical raider is the running lowest at the moment it is
				// visited, and a later non-critical lowest does not clear it.
				if (!raider.IsAtFullHealth() && raider.CharacterData.CurrentHealth < lowestHealth)
				{
					lowestHealth = raider.CharacterData.CurrentHealth;
					mostInjured = raider;
					if (raider.IsCriticallyInjured())
					{
						criticallyInjured = raider;
					}
				}
			}
			// Example: maxima of 100 and 100 with current health of 100 and 80 give 180/200 = 0.9,
			// so the dialogue runs. With no raiders, 0/0 is NaN, the comparison is false and the
			// method returns.
			if (!(totalCurrentHealth / totalMaxHealth < 0.95f))
			{
				return;
			}
			AddAction(new TutorialActionDialog(new TutorialDialog[1]
			{
				new TutorialDialog("Wakaba", (criticallyInjured != null) ? StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER3") : StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER1"))
			}, false, false));
			// With those numbers 20 health is missing, so food of 10 adds the hint and food of 30
			// does not.
			if (criticallyInjured == null && totalMaxHealth - totalCurrentHealth > (float)MonoSingleton<App>.Instance.LRPlayer.Currencies.Food)
			{
				if (m_pickupMushroomDialog == null)
				{
					m_pickupMushroomDialog = new TutorialActionDialog(new TutorialDialog[1]
					{
						new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER2"))
					}, false, false);
				}
				AddAction(m_pickupMushroomDialog);
			}
			if (mostInjured != null)
			{
				AddAction(new TutorialActionVillagerCamera(mostInjured.ID, Vector3.zero));
			}
			int maxSimultaneousSpawns = MonoSingleton<App>.Instance.GameDB.TreeCollectableData.maxSimultaneousSpawns;
			MonoSingleton<TreeManager>.Instance.TreeStructure.SpawnCollectable(ECollectableType.None, maxSimultaneousSpawns);
			MonoSingleton<App>.Instance.LRPlayer.NoteReadyToLeaveTree(false);
			TriggerStep();
		}

		protected override void OnActionComplete()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnExit();
			}
			m_currentActionIndex++;
			m_isComplete = (m_currentActionIndex >= m_actionList.Count);
			if (m_isComplete)
			{
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
				Consumed = false;
				m_isComplete = false;
				m_currentActionIndex = 0;
				m_actionList.Clear();
			}
			else
			{
				CurrentAction.Start();
			}
		}
	}
}
