/*
 * Guides the player through healing a villager in a coma. The coma event records the character to
 * heal and sets IsWaitingForStart, so the step triggers on entering the start scene. The actions
 * are built around that character: a camera, dialogs, selecting the villager, choosing radial
 * button 3 shown as free, the hurry-heal and a closing dialog. A hooked command sets m_isHealing
 * when a hurry-coma command runs. OnExit restores the price label, the command hook, the level-up
 * bubble and the status bar, and turns dynamic missions on.
 */
namespace Tutorial
{
	public class TutorialHealVillagerStep : TutorialDynamicStep
	{		
		private Character m_characterToHeal = null;
		private bool m_isHealing = false;
		private RadialButton m_radialButton = null;

		public TutorialHealVillagerStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			CharacterStateComa.OnCharacterEnterComaState += OnCharacterEnterComaState;
		}

		public override void Finalise()
		{
			CharacterStateComa.OnCharacterEnterComaState -= OnCharacterEnterComaState;
			m_characterToHeal = null;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// Recovery that happens without the tutorial's hurry command cancels the step and
			// forgets the character; recovery after the command leaves the step running.
			if(m_characterToHeal != null && !m_isHealing && !m_characterToHeal.IsCriticallyInjured())
			{
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
				m_characterToHeal = null;
				IsWaitingForStart = false;
			}
		}

		public override void ExecuteCommand(Command command)
		{
			base.ExecuteCommand(command);

			if(command.GetCommandType() == CmdHurryComa.COMMAND_TYPE)
			{
				m_isHealing = true;
			}
		}

		public override void OnEnter(OBROFENState previousState, params object[] args)
		{
			IsLowPriority = false;
			m_isHealing = false;

			base.OnEnter(previousState, args);

			// If no character was recorded, or it has already recovered, the step cancels straight
			// after entry.
			if(m_characterToHeal == null || !m_characterToHeal.IsCriticallyInjured())
			{
				m_characterToHeal = null;
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
			}
		}

		protected override void BeginStep()
		{
			// ExecuteCommand must be hooked before the actions start so the hurry-coma command is
			// seen; OnExit unhooks it with null.
			MonoSingleton<App>.Instance.CommandManager.HookCommands(this.ExecuteCommand);
			base.BeginStep();

			if (MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
			}

			if(m_characterToHeal != null)
			{
				// The level-up popup is hidden during the tutorial; OnExit shows it again if the
				// character still has level-ups.
				if(m_characterToHeal.GetActiveCollectPopupType() == CollectFxType.CharacterLevelUp)
				{
					m_characterToHeal.RemoveCollectPopup(CollectFxType.CharacterLevelUp);
				}
			}
			else
			{
				MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
			}
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);

			if (m_radialButton != null)
			{
				// Clears the free label that ModifyRadialButton set, so the button shows its
				// normal price again.
				m_radialButton.extraContent.overridePriceLbl = string.Empty;
			}
			m_radialButton = null;

			MonoSingleton<App>.Instance.CommandManager.HookCommands(null);
			
			if(m_characterToHeal != null)
			{
				if(m_characterToHeal.LevelUps != 0)
				{
					m_characterToHeal.ShowCharacterCollectBubble(CollectFxType.CharacterLevelUp);
				}

				CharacterStateComa.OnCharacterEnterComaState -= OnCharacterEnterComaState;
			}
			
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
			MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = true;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionVillagerCamera(m_characterToHeal.ID, UnityEngine.Vector3.zero));
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_HEAL_VILLAGER")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_HEAL_VILLAGER1")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_HEAL_VILLAGER_B"))}, false, false));
			AddAction(new TutorialActionSelectVillager(m_characterToHeal.CharacterData.ID, UnityEngine.Vector3.zero, false) );
			// The selected button is passed to ModifyRadialButton, which relabels its price and
			// keeps it for OnExit.
			AddAction(new TutorialActionSelectRadial(3, ModifyRadialButton) );
			AddAction(new TutorialActionHurryHeal() );
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_HEAL_VILLAGER_CONGRATS1"))}, true ) );
		}
		
		void OnCharacterEnterComaState(Character c)
		{
			// A hero always replaces the recorded character; a non-hero is recorded only when none
			// is held. For example, villager A then hero B in coma records B, and B then villager
			// C keeps B.
			if(m_characterToHeal == null || c.IsHero())
			{
				m_characterToHeal = c;
				IsWaitingForStart = true;
			}
		}
		
		void ModifyRadialButton(RadialButton btn)
		{
			btn.extraContent.overridePriceLbl = StringLocalisation.Localise("STRING_FREE");
			m_radialButton = btn;
		}
	}
}
