/*
 * Triggers when the troop panel opens for a quest mission whose map location ID is 4 or more and
 * the chosen army is invalid. Its dialog then lists what the mission needs. CreateActionList reads
 * the selected level's active mission and packs a member count and class name for each non-empty
 * squad. The number of packed squads picks a localised template.
 */
namespace Tutorial
{
	public class TutorialRestrictionTroopSelectionStep : TutorialDynamicStep
	{		
		public TutorialRestrictionTroopSelectionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base (name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
		}

		public override void Finalise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
		}

		protected override void CreateActionList()
		{
			MissionData missionData = MapController.GetInstance().SelectedLevel.GetActiveMission().MissionData;

			// Two entries per counted squad, packed from index 0 with empty squads skipped. For
			// example, squads of 2, 0 and 1 members give tokens "2", plural class, "1", singular
			// class, and numRequirements 2.
			string[] tokens = new string[missionData.NumSquads * 2];

			int numRequirements = 0;
			for(int i = 0; i < missionData.NumSquads; ++i)
			{
				int numMembers = missionData.GetNumMembers(i);
				if(numMembers > 0)
				{
					ECharacterClass heroClass = missionData.GetHeroType(i);
					
					tokens[numRequirements * 2] = numMembers.ToString();
					// The plural form is requested whenever the count is not 1.
					tokens[numRequirements * 2 + 1] = MonoSingleton<App>.Instance.CharacterManager.GetCharacterClassString(heroClass, numMembers != 1 );
					numRequirements++;
				}
			}
			
			string className = string.Empty;
			
			// Templates cover one to three requirements; any other count leaves the second dialog
			// line empty.
			if(numRequirements == 3 )
			{
				className = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS8"), new object[]{ tokens[0],tokens[1],tokens[2], tokens[3], tokens[4], tokens[5] } );
			}
			else if( numRequirements == 2 )
			{
				className = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS7"), new object[]{ tokens[0],tokens[1],tokens[2], tokens[3] } );
			}
			else if( numRequirements == 1 )
			{
				className = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS2"), tokens[0], tokens[1]);
			}
			else
			{
				className = "";
			}
			
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS1")),
				new TutorialDialog("Wakaba", className)}));		
		}

		public override void OnExit(OBROFENState nextState)
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;

			base.OnExit(nextState);
		}

		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			// The location ID string is parsed as an integer, and only values of 4 or more
			// qualify.
			if(MapController.GetInstance().SelectedLevel.MarkerMission.IsQuestMission && int.Parse (MapController.GetInstance().SelectedLevel.MarkerMission.MapLocationID) >= 4)
			{
				if(!panel.IsArmyValid)
				{
					TriggerStep();
				}
			}
		}
	}
}
