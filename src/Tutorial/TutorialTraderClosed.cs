using UnityEngine;
using System;

namespace Tutorial
{
	/// <summary>
	/// Explains leaving the trader: closing the menu triggers the step, and the menu's own close
	/// callback is held back until the step exits.
	/// </summary>
	public class TutorialTraderClosed : TutorialDynamicStep
	{
		System.Action m_traderCloseCbFn;

		public TutorialTraderClosed(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}
		
		public override void Initialise ()
		{
			// only starts when the Trader has been rescued, to prevent the tutorial triggering even when the player doesn't have a Trader
			if(MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Trader") != null)
			{
				IsWaitingForStart = true;
			}
			
			TraderManager.OnTraderMenuClosed += OnTraderMenuClosed;
		}
		
		public override void Finalise ()
		{
			TraderManager.OnTraderMenuClosed -= OnTraderMenuClosed;
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
			TraderManager.OnTraderMenuClosed -= OnTraderMenuClosed;
			if(m_traderCloseCbFn != null)
			{
				// Runs the deferred close so the trader menu really closes after the dialog; it is
				// cleared so it never runs twice.
				m_traderCloseCbFn();
			}
			m_traderCloseCbFn = null;
		}

		protected override void BeginStep ()
		{
			base.BeginStep ();
		}
		
		protected override void CreateActionList()
		{
			// explain Trader exit
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Trader",StringLocalisation.Localise("STRING_TRADER_TUTORIAL_EXIT")) },
								null, false, true, false, false, true ) );
		}
		
		private void OnTraderMenuClosed(System.Action cbFn)
		{
			// trader menu has been closed by the player, store close fn call to invoke when the step ends
			m_traderCloseCbFn = cbFn;
			TriggerStep();
		}
	}
}
