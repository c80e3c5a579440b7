/*
 * Waits for the combat mission to end, pointing a UI arrow at the special-power button while hero
 * 0's power 0 is ready and hasn't been used. OnStart subscribes to the mission-finished event and
 * OnExit removes it, while OnUpdate shows or hides the arrow each frame. A Success status
 * completes the step; any other status rolls the tutorial back to the "Tree" step scene.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionCompleteMission : TutorialAction
	{
		private GameObject m_arrow = null;
		private bool m_hasUsedPower;
		public TutorialActionCompleteMission()
		{
		}
		
		public override void OnStart()
		{
			CombatController.OnMissionFinished += OnMissionFinished;
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			CombatEntity entity = CombatController.GetInstance().GetHero(0);
			SpecialPower power = entity.GetPower(0);
			
			if(power.IsReady)
			{
				// Once the power is seen active while ready, m_hasUsedPower latches true and stays
				// set, so the arrow is hidden from then on.
				if(!m_hasUsedPower && !power.IsActive)
				{
					if(m_arrow == null)
					{
						m_arrow = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
						GameObject powerButton = GameObject.Find("ButtonSpecial_Anchor");
						// Puts the arrow 0.24 units above the button and slightly toward the
						// camera along -z, so it draws in front of the button.
						m_arrow.transform.position = powerButton.transform.position + Vector3.up * 0.24f - Vector3.forward * 0.001f;
					}
					else
					{
						m_arrow.SetActive(true);
					}
				}
				else
				{
					m_hasUsedPower = true;
					if(m_arrow != null)
						m_arrow.SetActive(false);
				}
			}
			else
			{
				if(m_arrow != null)
					m_arrow.SetActive(false);
			}
		}

		public override void OnExit()
		{
			m_arrow = null;
			base.OnExit();
			CombatController.OnMissionFinished -= OnMissionFinished;
		}
		
		private void OnMissionFinished(MissionFinishStatus status)
		{
			if(m_arrow != null)
			{
				m_arrow.SetActive(false);
				Object.Destroy(m_arrow);
				m_arrow = null;
			}
			if(status == MissionFinishStatus.Success)
			{
				CompleteAction();
			}
			else
			{
				MonoSingleton<App>.Instance.TutorialManager.RollbackToStepScene("Tree");
			}
		}
	}
}
