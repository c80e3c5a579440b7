/*
 * Guides the player through the first house that reports rent ready: a highlight dialogue,
 * selecting that house, then a closing dialogue. The event handler captures the house before
 * triggering, and the house and command hook are cleared on exit.
 */
namespace Tutorial
{
	public class TutorialHouseRentStep : TutorialDynamicStep
	{
		/// <summary>
		/// Set only by OnHouseRentReady. CreateActionList dereferences it, so it must be set before
		/// the step triggers.
		/// </summary>
		private House m_house;

		public TutorialHouseRentStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			base.Initialise();
			House.OnHouseRentReady += OnHouseRentReady;
		}

		public override void Finalise()
		{
			base.Finalise();
			House.OnHouseRentReady -= OnHouseRentReady;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[1]
			{
				new TutorialDialogTopBarHighlight("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_DONATION_WAKABA1"), new ETopBarScalerEffectType[1] { ETopBarScalerEffectType.Silver })
			}));
			// The selection marker offset is the overlay icon's position relative to the house
			// object, nudged by (20, 40, 0).
			AddAction(new TutorialActionSelectBuilding(m_house, m_house.OverlayIcon.transform.position - m_house.UnityObject.transform.position + new UnityEngine.Vector3(20f, 40f, 0f)));
			AddAction(new TutorialActionDialog(new TutorialDialog[1]
			{
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_DONATION_WAKABA2"))
			}, true));
		}

		protected override void BeginStep()
		{
			// The command hook is installed before base.BeginStep runs, and OnExit removes it by
			// passing null.
			MonoSingleton<App>.Instance.CommandManager.HookCommands(ExecuteCommand);
			base.BeginStep();
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);
			m_house = null;
			MonoSingleton<App>.Instance.CommandManager.HookCommands(null);
		}

		private void OnHouseRentReady(House house)
		{
			m_house = house;
			House.OnHouseRentReady -= OnHouseRentReady;
			TriggerStep();
		}
	}
}
