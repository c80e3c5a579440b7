/*
 * Shows a search-panel dialogue once enough raiders have moved in, then highlights the villager
 * button until the villager search popup opens, which completes the step. If four or more raiders
 * already exist at initialisation, the step waits for start instead of listening for move-ins.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialVillagerSearchStep : TutorialDynamicStep
	{
		public TutorialVillagerSearchStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			IsLowPriority = true;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[1]
			{
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_SEARCH_PANEL"))
			}));
		}

		protected override void OnActionComplete()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnExit();
			}
			// The index is not advanced. The step stays active, with the highlight on the object
			// named "VillagerButton", until OnMenuOpen sees the search popup.
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(GameObject.Find("VillagerButton"), new Vector3(0f, 0f, 0f), new Vector3(0f, 90f, -10f), new Vector3(0f, 0f, 180f));
		}

		public override void Cancel()
		{
			base.Cancel();
			// Removes the highlight that OnActionComplete may have left.
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
		}

		public override void Finalise()
		{
			Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;
		}

		public override void OnMenuOpen(EntityMenu menu)
		{
			if (menu.m_menuId == MenuManager.eMenus.ePopupVillagerSearchMenu)
			{
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}

		public override void Initialise()
		{
			base.Initialise();
			if (MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true).Count >= 4)
			{
				IsWaitingForStart = true;
			}
			else
			{
				Character.OnCharacterMovedInToHouse += OnCharacterMovedInToHouse;
			}
		}

		private void OnCharacterMovedInToHouse(Character c)
		{
			// Triggers on a move-in that leaves five or more raiders; with fewer the step keeps
			// waiting.
			if (MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true).Count >= 5)
			{
				TriggerStep();
			}
		}
	}
}
