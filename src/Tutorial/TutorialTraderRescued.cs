using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	/// <summary>
	/// Trader shop tutorial, triggered by the TraderCombat reward or on entering the start scene
	/// once the Trader exists.
	/// </summary>
	public class TutorialTraderRescued : TutorialDynamicStep
	{
		private TutorialActionDialog m_backToTraderPanelDialogue;

		private TraderPanelContent m_traderPanel;

		public TutorialTraderRescued(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{

		}

		public override void Initialise ()
		{
			MissionRewardsManager.OnRewardGranted += OnRefugeeRewardGranted;
			
			// only starts when the Trader has been rescued, to prevent the tutorial triggering even when the player doesn't have a Trader
			if(MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Trader") != null)
			{
				//Check if the player has Bull's Horns already, if so skip this step
				bool hasItem =  MonoSingleton<App>.Instance.PlayerInventory.GetAllItems(EEquipmentItemCategory.Enchanted).Find(x =>x.m_itemData.id == "BullsHorns") != null;
				
				List<Character> archers = MonoSingleton<App>.Instance.CharacterManager.GetCharactersOfClass(ECharacterClass.Archer,true);
				foreach (Character archer in archers)
				{
					if(archer.CharacterData.GetPrimaryEquipment().id == "BullsHorns")
					{
						if(hasItem == false)
							hasItem = true;
						break;
					}
				}
				
				if(!hasItem)
					IsWaitingForStart = true;
				else
					ForceCompleteStep();
			}
		}
		
		public override void Finalise ()
		{
			MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
		}

		protected override void BeginStep ()
		{
			base.BeginStep ();
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
			MonoSingleton<TreeManager>.Instance.TraderManager.enabled = true;
			MonoSingleton<TreeManager>.Instance.TraderManager.ForceRestock();
			// Restocks first and then forces BullsHorns into the next restock, so the item exists
			// for the select-trader-item action.
			MonoSingleton<TreeManager>.Instance.TraderManager.ForceItemsOnNextRestock(new string[]{"BullsHorns"}, true);
			
			// Command hooking is cleared with null in OnExit; leaving it set would keep routing
			// commands to this step.
			MonoSingleton<App>.Instance.CommandManager.HookCommands(ExecuteCommand);
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
			MonoSingleton<App>.Instance.CommandManager.HookCommands(null);
			// reset popup in case it has been disabled
			if(m_traderPanel != null)
			{
				// Re-enables the bought item popup that OnActionComplete switched off, so the
				// panel doesn't stay without it.
				m_traderPanel.BoughtItemDescriptionPopupEnabled = true;
				m_traderPanel = null;
			}
		}

		/// <summary>
		/// The action order must match the flow: intro dialog, select the Trader, pick item 1,
		/// compare on Robin, closing dialog.
		/// </summary>
		protected override void CreateActionList ()
		{
			// dialog action is the last action in the panel, action ends when player closes the trader panel
			m_backToTraderPanelDialogue = new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Trader", StringLocalisation.Localise("STRING_TRADER_TUTORIAL_3")),
																							new TutorialDialog("Trader", StringLocalisation.Localise("STRING_TRADER_TUTORIAL_4"))},
																	null, false, true, false, false, true);

			// step 1.
			// explain traders and item popup
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Trader", StringLocalisation.Localise("STRING_TRADER_TUTORIAL_1")),
																			new TutorialDialog("Trader", StringLocalisation.Localise("STRING_TRADER_TUTORIAL_2"))},
												null, false, true, false, false, true ) );
			// step 2.
			AddAction(new TutorialActionSelectVillager("Trader", UnityEngine.Vector3.zero, false));
			// step 3.
			AddAction(new TutorialActionSelectTraderItem(1));
			// step 4.
			AddAction(new TutorialActionSelectEquipCompareItem("Robin"));
			// step 5.
			AddAction(m_backToTraderPanelDialogue);
		}

		protected override void OnActionComplete ()
		{
			base.OnActionComplete ();
			// get trader panel
			if(m_traderPanel == null)
			{
				// The panel is only looked up once it exists; it stays null until the trader menu
				// has been opened by an earlier action.
				m_traderPanel = MenuManager.Instance.FunctionMenuAnchor.GetComponentInChildren<TraderPanelContent>();
				if(m_traderPanel != null)
				{
					// disable the item description popup while the action is occurring
					// so the tutorial can interact with the panel without popup obstructions
					m_traderPanel.BoughtItemDescriptionPopupEnabled = false;
				}


			}

			if(CurrentAction == m_backToTraderPanelDialogue)
			{
				// close current open trade item popup and exit trader panel
				m_traderPanel.UnselectCurrentItem();
				MenuManager.Instance.Exit();
			}
		}

		private void OnRefugeeRewardGranted(MissionReward reward)
		{
			if(reward.rewardID == "TraderCombat")
			{
				// Unsubscribes so a second TraderCombat reward can't trigger the step again.
				MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
				TriggerStep();
			}
		}

		private void ForceCompleteStep()
		{
			// updates the current action index, so it's always at the end
			// and the step will always complete when the player enters the start scene
			m_isComplete = true;
			// Moving the index past the last action makes the step count as finished without
			// playing any action.
			m_currentActionIndex = m_actionList.Count;
			MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
		}

	}
}
