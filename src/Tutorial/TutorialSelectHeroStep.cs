/*
 * Teaches switching to the second hero during combat by placing a labelled arrow over the hero
 * button at index 1. The step starts on entering the start scene with more than one active squad.
 * OnUpdate completes it once that hero is selected or dead. Either mission-finish event cancels
 * it. Event subscriptions and the arrow exist only between BeginStep and OnExit.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialSelectHeroStep : TutorialDynamicStep
	{
		GameObject m_arrow;
		UILabel m_arrowlabel;

		public TutorialSelectHeroStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			// The constructor sets these base flags; starting is then decided by OnSceneEnter.
			IsLowPriority = true;
			IsWaitingForStart = true;
		}
		
		public override void OnSceneEnter (string sceneName)
		{
			if(sceneName == m_startScene)
			{
				// if the player has a second selectable hero, the tutorial can trigger
				if(MonoSingleton<App>.Instance.ArmyManager.Army.GetNumActiveSquads() > 1)
				{
					TriggerStep();
				}
			}
		}

		protected override void BeginStep ()
		{
			base.BeginStep ();
			// The combat events are hooked only after the step begins, and OnExit unhooks them.
			CombatController.OnMissionFinished += OnMissionFinished;
			CombatController.GetInstance().OnStageMissionFinished += OnStageMissionFinished;
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
			CombatController.OnMissionFinished -= OnMissionFinished;
			// The controller instance may already be gone at exit, so the instance event is only
			// unhooked while it exists.
			if(CombatController.GetInstance() != null)
			{
				CombatController.GetInstance().OnStageMissionFinished -= OnStageMissionFinished;
			}
			if(m_arrow != null)
			{
				// The arrow is parented under the hero button, so it is destroyed here explicitly.
				Destroy(m_arrow);
				m_arrow = null;
			}
			m_arrowlabel = null;
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			// Index 1 is the second hero button; it may be null until the HUD has created it.
			GameObject heroButton = PlayerHUD.Instance.GetHeroButton(1);
			if(heroButton != null)
			{
				if(heroButton.GetComponent<HeroButtonLogic>().Hero.IsDead)
				{
					CompleteStep();
				}
			}
			if(PlayerHUD.Instance.IsHeroButtonSelected(1))
			{
				CompleteStep();
			}
			else
			{
				if(m_arrow == null)
				{
					// Without a button there is nothing to attach the arrow to, so the next frame
					// tries again.
					if(heroButton == null)
						return;
					m_arrow = GameObject.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
					m_arrow.transform.parent = heroButton.transform;
					// Places the arrow 200.24 units above the button in its local space, with a
					// small negative z offset.
					m_arrow.transform.localPosition = Vector3.up*200.24f - Vector3.forward*0.001f;
				}
				else
				{
					m_arrow.SetActive(true);
				}
				// The label is looked up and its text set only once; if no UILabel is found, the
				// lookup repeats each frame.
				if(m_arrowlabel == null)
				{
					m_arrowlabel = m_arrow.GetComponentInChildren<UILabel>();
					if(m_arrowlabel != null)
					{
						m_arrowlabel.text = StringLocalisation.Localise("STRING_TUTORIAL_CHANGEHERO");
					}
				}
			}
		}

		void CompleteStep()
		{
			MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
		}

		void OnStageMissionFinished()
		{
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}

		void OnMissionFinished(MissionFinishStatus status)
		{
			// A finished mission cancels the step instead of completing it.
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}
	}
}
