/*
 * Low-priority step that shows a spending tip after a mission. It marks itself waiting for start
 * when a finished mission meets all of its conditions. When it begins, it fires the tip, marks
 * itself complete and reports completion straight away.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialSpendingTipLouncher : TutorialDynamicStep
	{
		private string m_spendingTipID = string.Empty;

		public TutorialSpendingTipLouncher( string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit, string spendingTipID )
			: base( name, disableHUDs, startScene, enableHUDsOnExit )
		{
			m_spendingTipID = spendingTipID;
			IsLowPriority = true;
		}

		public override void Initialise()
		{
			base.Initialise();
			CombatController.OnMissionFinished += OnMissionFinished;
		}

		public override void Finalise()
		{
			base.Finalise();
			CombatController.OnMissionFinished -= OnMissionFinished;
		}
		
		private void OnMissionFinished( MissionFinishStatus status )
		{
			// Every test must pass: the mission did not fail, the "HealVillager" tutorial is done,
			// the last mission is a quest whose map location has questMissionId 11 or more,
			// someone is knocked out, and no enchanted item has been bought.
			if( ( status != MissionFinishStatus.Failed ) &&
				( MonoSingleton<App>.Instance.TutorialManager.IsDynamicTutorialCompleted("HealVillager") ) &&
				( MonoSingleton<App>.Instance.MissionManager.LastStartedMission.IsQuestMission ) &&
			    ( MonoSingleton<App>.Instance.GameDB.GetMapLocation( MonoSingleton<App>.Instance.MissionManager.LastStartedMission.MapLocationID ).questMissionId >= 11 ) && 
	            ( MonoSingleton<App>.Instance.ArmyManager.IsAnyoneKnockedOut() && !MonoSingleton<App>.Instance.LRPlayer.HasPurchasedEnchantedItem ) )
			{
				IsWaitingForStart = true;
			}
		}

		protected override void BeginStep()
		{
			base.BeginStep();
			MonoSingleton<TreeManager>.Instance.SpendingTipsManager.TriggerTip( m_spendingTipID, null, null, true );
			m_isComplete = true;
			MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete( this );
			// Unsubscribed here as well as in Finalise, so no later mission can set the flag
			// again.
			CombatController.OnMissionFinished -= OnMissionFinished;
		}
	}
}
