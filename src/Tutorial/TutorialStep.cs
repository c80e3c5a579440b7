using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	/// <summary>
	/// One tutorial step: a state of the TutorialManager that runs its actions one after another
	/// once the player is in its start scene, with some HUD elements hidden meanwhile. The step is
	/// complete when its last action is.
	/// </summary>
	public class TutorialStep : OBROFENState
	{
		protected List<TutorialAction> m_actionList = new List<TutorialAction>();
		protected int m_currentActionIndex = 0;
		protected bool m_isComplete = false;
		protected string m_startScene;

		private string m_name;
		private string[] m_disableHUDs;
		private bool m_enableHUDsOnExit;
		private bool m_hasStarted = false;
		private List<GameObject> m_hiddenHUDs = new List<GameObject>();

		public System.Action OnStepStart;
		public System.Action OnStepExit;

		public TutorialStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
		{
			m_name = name;
			m_disableHUDs = disableHUDs ?? new string[0];
			m_startScene = startScene;
			m_enableHUDsOnExit = enableHUDsOnExit;
		}

		public string Name
		{
			get { return m_name; }
		}

		public string SceneName
		{
			get { return m_startScene; }
		}

		public bool HasStarted
		{
			get { return m_hasStarted; }
		}

		public bool IsComplete
		{
			get { return m_isComplete; }
		}

		/// <summary>
		/// Zooms the tree camera out when the step begins.
		/// </summary>
		public bool ZoomOutOnEnter { get; set; }

		public TutorialAction CurrentAction
		{
			get
			{
				if (m_currentActionIndex >= 0 && m_currentActionIndex < m_actionList.Count)
				{
					return m_actionList[m_currentActionIndex];
				}
				return null;
			}
		}

		protected List<TutorialAction> Actions
		{
			get { return m_actionList; }
		}

		protected static void Destroy(Object obj)
		{
			Object.Destroy(obj);
		}

		public void AddAction(TutorialAction action)
		{
			action.OnActionComplete = OnActionComplete;
			m_actionList.Add(action);
		}

		/// <summary>
		/// Lets go of the actions of a step that is done; the step is still left as a started one.
		/// </summary>
		public void ClearActions()
		{
			m_actionList.Clear();
			m_currentActionIndex = 0;
			m_isComplete = false;
		}

		/// <summary>
		/// Starts the step over from its first action.
		/// </summary>
		public void Reset()
		{
			m_currentActionIndex = 0;
			m_isComplete = false;
			m_hasStarted = false;
		}

		public override void OnEnter(OBROFENState previousState, params object[] args)
		{
			m_hasStarted = false;
			if (!PendingStart())
			{
				BeginStep();
			}
		}

		public override void OnUpdate()
		{
			if (!m_hasStarted)
			{
				if (!PendingStart())
				{
					BeginStep();
				}
				return;
			}

			// Once the player leaves the step's scene (or while another loads), the running action
			// waits: what it works on is gone until the scene is entered again.
			if (PendingStart())
			{
				return;
			}

			if (CurrentAction != null && CurrentAction.HasStarted)
			{
				CurrentAction.OnUpdate();
			}
		}

		public override void OnExit(OBROFENState nextState)
		{
			if (m_hasStarted && CurrentAction != null && CurrentAction.HasStarted)
			{
				CurrentAction.OnExit();
			}

			if (m_enableHUDsOnExit)
			{
				ShowHUDs(true);
			}

			if (m_hasStarted && OnStepExit != null)
			{
				OnStepExit();
			}
			m_hasStarted = false;
		}

		/// <summary>
		/// The step waits while the player is away from its start scene, until the tutorial has
		/// heard of the entry into it.
		/// </summary>
		protected virtual bool PendingStart()
		{
			if (string.IsNullOrEmpty(m_startScene) || MonoSingleton<App>.Instance == null)
			{
				return false;
			}
			return !MonoSingleton<App>.Instance.IsInState(m_startScene) || MonoSingleton<App>.Instance.TutorialManager.SceneEntered != m_startScene;
		}

		protected virtual void BeginStep()
		{
			m_hasStarted = true;

			if (ZoomOutOnEnter && Camera.main != null)
			{
				TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
				if (treeCamera != null)
				{
					treeCamera.ZoomOut();
				}
			}

			if (CurrentAction == null || CurrentAction.ProcessHUDDisable)
			{
				ShowHUDs(false);
			}

			if (OnStepStart != null)
			{
				OnStepStart();
			}

			if (CurrentAction != null)
			{
				CurrentAction.Start();
			}
		}

		/// <summary>
		/// Completes the step without running its actions, when what it asks is already done.
		/// </summary>
		protected void SkipStep()
		{
			m_hasStarted = true;
			m_currentActionIndex = m_actionList.Count;
			m_isComplete = true;
			MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
		}

		protected virtual void OnActionComplete()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnExit();
			}

			m_currentActionIndex++;
			if (m_currentActionIndex >= m_actionList.Count)
			{
				m_isComplete = true;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
			else
			{
				CurrentAction.Start();
			}
		}

		/// <summary>
		/// The player's commands go to the running action.
		/// </summary>
		public virtual void ExecuteCommand(Command command)
		{
			if (CurrentAction != null && CurrentAction.HasStarted)
			{
				CurrentAction.ProcessCommand(command);
			}
		}

		public virtual void OnMenuOpen(EntityMenu menu)
		{
			if (CurrentAction != null && CurrentAction.HasStarted)
			{
				CurrentAction.OnMenuOpen(menu);
			}
		}

		public virtual void OnSave()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnSave();
			}
		}

		private void ShowHUDs(bool show)
		{
			if (!show)
			{
				foreach (string hud in m_disableHUDs)
				{
					ShowHUD(hud, false);
				}
				return;
			}

			foreach (string hud in m_disableHUDs)
			{
				ShowHUD(hud, true);
			}
			m_hiddenHUDs.Clear();
		}

		private void ShowHUD(string hud, bool show)
		{
			switch (hud)
			{
				case "":
					break;
				case "MapButton":
					if (MenuManager.Instance != null)
					{
						MenuManager.Instance.ShowMapPanel(show);
					}
					break;
				case "GUIPlayerStatusBar":
					if (MonoSingleton<App>.Instance != null && MonoSingleton<App>.Instance.LRPlayer != null && MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar != null)
					{
						MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(show);
					}
					break;
				default:
					if (show)
					{
						foreach (GameObject go in m_hiddenHUDs)
						{
							if (go != null && go.name == hud)
							{
								go.SetActive(true);
							}
						}
					}
					else
					{
						GameObject go = GameObject.Find(hud);
						if (go != null)
						{
							go.SetActive(false);
							m_hiddenHUDs.Add(go);
						}
					}
					break;
			}
		}
	}
}
