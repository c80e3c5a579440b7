/*
 * Teaches swapping a hero out of hero squad slot 2 when more than three heroes are in the tree and
 * at least four are at full health. Opening the troop panel records the slot, the panel and the
 * current hero, hooks the slot's swap event and triggers the step. The step shows a dialog whose
 * closing selects the slot, then highlights the slot's X button. Once the slot is emptied, an
 * arrow marks its add button and the villager picker highlights a different character. The step
 * completes when a hero fills the slot, and cancelling the panel cancels it.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialTroopSelectTeamSwapStep : TutorialDynamicStep
	{		
		private SquadSlot m_heroSlot = null;
		private TroopsSelectionPanel m_panel = null;
		private Character m_swappedHero = null;

		private GameObject m_arrow = null;

		public TutorialTroopSelectTeamSwapStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base (name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
			TroopsSelectionPanel.OnTroopSelectionPanelCancelled += OnTroopSelectionPanelCancelled;
		}

		public override void Finalise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
			TroopsSelectionPanel.OnTroopSelectionPanelCancelled -= OnTroopSelectionPanelCancelled;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_FOUR_HERO_SWAP_TUTORIAL01"))}, OnDialogBoxClosed));
			// Relies on m_heroSlot, set by OnTroopSelectionPanelOpened before the step is
			// triggered.
			AddAction(new TutorialActionHighlightUIElement(m_heroSlot.XButton, MenuManager.eMenus.eInfoMenu, new Vector3(0f, 0f, 20f), Vector3.zero));
		}

		protected override void BeginStep()
		{
			base.BeginStep();
			// The villager-picker handler is attached only once the step begins, and removed in
			// OnExit.
			VillagerSelectPanelContent.OnVillagerSelectionPanelOpened += OnVillagerSelectPanelOpened;
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);

			VillagerSelectPanelContent.OnVillagerSelectionPanelOpened -= OnVillagerSelectPanelOpened;

			// Destroys the arrow from OnHeroSwapped and clears the recorded slot, so a later panel
			// opening can qualify again.
			if (m_arrow != null)
			{
				Object.Destroy(m_arrow);
				m_arrow = null;
			}

			if (m_heroSlot != null)
			{
				m_heroSlot.OnHeroSwapped -= OnHeroSwapped;
				m_heroSlot = null;
			}

			m_swappedHero = null;
			m_panel = null;
		}

		public void OnDialogBoxClosed()
		{
			// Uses the panel and slot recorded by OnTroopSelectionPanelOpened.
			m_panel.SelectItem(m_heroSlot.gameObject.GetComponent<UnselectableGridItem>());
		}

		private void OnHeroSwapped(Character hero)
		{
			// A null hero means the slot was emptied; the m_arrow check stops repeated empty
			// events from creating a second arrow.
			if(hero == null && m_arrow == null)
			{
				m_arrow = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_heroSlot.AddButton, new Vector3(0f, 0f, 20f), Vector3.zero, new Vector3(0f, 70f, 0f), Vector3.zero);
			}
			else if(hero != null)
			{
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}

		private void OnVillagerSelectPanelOpened(VillagerSelectPanelContent panel)
		{
			GameObject arrowTarget = null;
			
			foreach(VillagerSelectItem item in panel.CharacterItems)
			{
				// The first non-null entry whose ID differs from the removed hero is chosen, so
				// the same hero is not suggested back.
				if(item != null && item.Character.CharacterData.ID != m_swappedHero.CharacterData.ID)
				{
					arrowTarget = item.gameObject;
					break;
				}
			}
			
			if(arrowTarget != null)
			{
				MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(arrowTarget, new Vector3(0f, 0f, 20f), new Vector3(-224f, 0f, 0f), new Vector3(0f, 70f, -0.5f), Vector3.zero);
			}
		}

		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			var heroClassList = MonoSingleton<App>.Instance.CharacterManager.ListHeroesInTree(false);
			if(heroClassList.Count > 3)
			{
				int fullHPCount = 0;
				foreach(var rarity in heroClassList)
				{
					if(rarity.IsAtFullHealth())
					{
						++fullHPCount;
					}
				}

				SquadSlot slot = panel.GetHeroSquadSlot(2);

				// !m_heroSlot uses Unity's object bool test, so a step that already holds a slot
				// does not record another until OnExit clears it.
				if (slot != null && fullHPCount >= 4 && panel.IsRowActive(2) && !slot.SlotRequired && !m_heroSlot)
				{
					m_heroSlot = slot;
					m_panel = panel;
					m_swappedHero = slot.Character;
					slot.OnHeroSwapped += OnHeroSwapped;

					TriggerStep();
				}
			}
		}

		private void OnTroopSelectionPanelCancelled(TroopsSelectionPanel panel)
		{
			// Closing the panel without confirming abandons the step.
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}
	}
}
