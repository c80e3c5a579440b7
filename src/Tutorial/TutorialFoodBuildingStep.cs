/*
 * Plays two dialogue lines the first time a blueprint reward unlocks a food-production building.
 * The reward handler resolves the blueprint to its building description and checks the category
 * before triggering.
 */
namespace Tutorial
{
	public class TutorialFoodBuildingStep : TutorialDynamicStep
	{
		public TutorialFoodBuildingStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			MissionRewardsManager.OnRewardGranted += OnRewardGranted;
		}

		public override void Finalise()
		{
			MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[2]
			{
				new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_BAKERY1")),
				new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_BAKERY2"))
			}));
		}

		private void OnRewardGranted(MissionReward reward)
		{
			if (reward.type == RewardType.Blueprint)
			{
				// The lookup goes from reward ID to blueprint, then from the blueprint's building
				// ID to the building description.
				BlueprintData blueprintData = MonoSingleton<App>.Instance.GameDB.QueryBlueprint(reward.rewardID);
				BuildingDescription buildingDescription = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription(blueprintData.buildingID);
				if (buildingDescription.Category == BuildingCategory.FoodProduction)
				{
					// Blueprints for other categories leave the handler attached, so a later food
					// blueprint can still trigger the step.
					MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
					TriggerStep();
				}
			}
		}
	}
}
