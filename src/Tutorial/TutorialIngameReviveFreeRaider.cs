/*
 * Combat step that triggers when a raider is knocked out, plays a pausing dialog and makes the
 * revive button free. While it runs, OnUpdate keeps a pointer arrow on the heal or revive button.
 * The step ends once the combat revive timer runs out, and the normal cost is restored then.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialIngameReviveFreeRaider : TutorialDynamicStep
	{
		private GameObject m_arrowGO;

		public TutorialIngameReviveFreeRaider( string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit )
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			base.Initialise();
			CombatController.OnRaiderKnockedOut += OnRaiderKnockedOut;
		}

		public override void Finalise()
		{
			base.Finalise();
			CombatController.OnRaiderKnockedOut -= OnRaiderKnockedOut;

			if( m_arrowGO != null )
			{
				Object.Destroy( m_arrowGO );
			}
		}

		protected override void CreateActionList()
		{
			AddAction( 
	            new Tutorial.TutorialActionDialog( 
	                new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_INCOMBAT_HEAL1") )},
	                null, false, false, true, false, false     ) );
		}

	    /// <summary>
	    /// Does not call the base handler and only exits the current action, so finishing the
	    /// dialog does not end the step; completion comes from the timer check in OnUpdate.
	    /// </summary>
	    protected override void OnActionComplete()
	    {
	        if (CurrentAction != null)
	        {
	            CurrentAction.OnExit();
	        }
	    }

		protected override void BeginStep()
		{
			base.BeginStep();
			// An arrow left over from an earlier run is destroyed, so only one exists.
			if( m_arrowGO != null )
			{
				Object.Destroy( m_arrowGO );
			}
			m_arrowGO = Object.Instantiate( MonoSingleton<App>.Instance.TutorialManager.m_arrowUIPrefab ) as GameObject;
			m_arrowGO.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_GUI_RADIAL_HURRY_HEAL");
	        PlayerHUD.Instance.ReviveButton.FreeCost = true;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
	        // The arrow sits 100 units above the heal button while that button is active, and
	        // otherwise 150 units above the revive button.
	        if (PlayerHUD.Instance.ReviveButton.HealButton.activeSelf)
	        {
	            m_arrowGO.transform.parent = PlayerHUD.Instance.ReviveButton.HealButton.transform;
	            m_arrowGO.transform.localPosition = Vector3.up * 100f;
	        }
	        else
	        {
	            m_arrowGO.transform.parent = PlayerHUD.Instance.ReviveButton.transform;
	            m_arrowGO.transform.localPosition = Vector3.up * 150f;
	        }
			// Hidden while any menu or dialog box is open.
			m_arrowGO.SetActive( !MenuManager.Instance.HasMenuActive && !MenuManager.Instance.DialogBoxActive );

			if( CombatController.GetInstance().ReviveRaidersTimer <= 0.0f )
			{
	            // The cost is restored before the manager is told the step is complete.
	            PlayerHUD.Instance.ReviveButton.FreeCost = false;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete( this );
			}
		}

		private void OnRaiderKnockedOut( CombatEntity entity )
		{
			TriggerStep();
		}
	}
}
