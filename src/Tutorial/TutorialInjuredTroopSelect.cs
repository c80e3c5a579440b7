/*
 * Shows a dialog about injured raiders the first time the troop selection panel opens while any
 * character in an active squad is critically injured. The subscription is made in Initialise and
 * removed in both Finalise and OnExit.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialInjuredTroopSelect : TutorialDynamicStep
	{
		public TutorialInjuredTroopSelect(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			
		}
		
		public override void Initialise ()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
		}
		
		public override void Finalise ()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
		}
		
		public override void OnExit (OBROFENState nextState)
		{
			// Also unsubscribing here stops the step from re-triggering on later panel openings
			// once it has run.
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_DYNAMIC_INJURED_RAIDER")) },
			                                    null, false, false, true ) );
		}
		
		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			CharacterArmy army = MonoSingleton<App>.Instance.ArmyManager.Army;
			// Only active squads are scanned. The first critically injured member triggers the
			// step, and the return keeps TriggerStep to one call per panel opening.
			for(int i = 0; i < army.GetNumActiveSquads(); i++)
			{
				System.Collections.Generic.List<Character> squad = army.GetSquad(i);
				for(int j = 0; j < squad.Count; j++)
				{
					if(squad[j].IsCriticallyInjured())
					{
						TriggerStep();
						return;
					}
				}
			}
		}
	}
}
