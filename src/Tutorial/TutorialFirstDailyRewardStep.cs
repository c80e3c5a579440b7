/*
 * Runs the wishing-well tutorial that follows the first daily reward, as a queue of wait, camera,
 * dialog and UI-highlight actions. Two paths start it: the daily reward event while the step waits
 * in its own scene, or OnSceneEnter once the reward has already been given, which either runs the
 * step or skips it. While the step runs, every command is routed to the current action and well
 * wishing and idling are switched off; OnExit unhooks the commands and turns idling back on.
 */
using System;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialFirstDailyRewardStep : TutorialDynamicStep
    {
        /// <summary>
        /// Becomes true only when OnSceneEnter sees SceneName and false for any other scene.
        /// OnFirstDailyReward will not trigger while it is false.
        /// </summary>
        private bool canStart = false;

        public TutorialFirstDailyRewardStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            DailyRewardsManager.OnDailyReward += OnFirstDailyReward;
            // OnFirstDailyReward requires this waiting flag before it triggers.
            IsWaitingForStart = true;
            m_forceTrigger = false;

            base.Initialise();
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (sceneName == SceneName)
            {
                canStart = true;
                if (TreeManager.Instance.DailyRewardManager.FirstDailyRewardGiven)
                {
                    // When tokens are below the database's daily reward amount, the step is
                    // recorded as complete with its action index past the last action, so no
                    // action runs. Otherwise it starts at once.
                    if (App.Instance.LRPlayer.Currencies.Tokens < App.Instance.GameDB.DailyRewardTokens())
                    {
                        m_isComplete = true;
                        m_currentActionIndex = m_actionList.Count;

                        App.Instance.TutorialManager.OnTutorialStepComplete(this);
                    }
                    else
                    {
                        IsWaitingForStart = false;
                        TriggerStep();
                    }
                }
            }
            else
            {
                canStart = false;
            }
        }

        protected override void BeginStep()
        {
            // Any command will be consumed by step (including any back button presses)
            App.Instance.CommandManager.HookCommands(ExecuteCommand);

            // OnActionComplete turns idling back on only when no action remains, and OnExit also
            // restores it. WishingEnabled is not restored anywhere in this class.
            TreeManager.Instance.BuildingGraph.WishingWell.WishingEnabled = false;
            TreeManager.Instance.BuildingGraph.WishingWell.IdlingEnabled = false;
            TreeManager.Instance.BuildingGraph.WishingWell.ForceNextWishItemCategory(EEquipmentItemCategory.Master);

            base.BeginStep();
        }

        protected override void CreateActionList()
        {
            // The actions are queued in this order. The player waits out tree growth and the
            // reward toast, the camera moves to the well, its open animation plays, then dialog,
            // well selection, a radial choice, the wish panel and the wish button follow. A
            // closing dialog comes after the reward panel exits.
            AddAction(new TutorialActionWaitForGrowTreeComplete());
            AddAction(new TutorialActionWaitForRewardToastPanelClose());
            AddAction(new TutorialActionBuildingCamera(Building.eBuildingType.eWishingWell));
            AddAction(new TutorialActionPlayWishingWellOpenAnimation());

            TutorialDialog[] dialogs = { new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_WELL_1")), 
                                         new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WELL_2")),
                                         new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WELL_3"))
                                       };
            AddAction(new TutorialActionDialog(dialogs));
			AddAction(new TutorialActionSelectBuilding(Building.eBuildingType.eWishingWell, StringLocalisation.Localise("STRING_TAP_TO_WISH"), Vector3.zero, false));
            AddAction(new TutorialActionSelectRadial(3));
            AddAction(new TutorialActionWaitForWishingWellMainPanelToLoad());
            AddAction(new TutorialActionHighlightUIElement("Button_wish", MenuManager.eMenus.ePopupMenu, Vector3.zero));
            AddAction(new TutorialActionWaitForWishingWellRewardPanelExit());

            TutorialDialog[] dialogs2 = { new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_WELL_4")), 
                                          new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WELL_5")),
                                          new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WELL_6"))
                                        };
            AddAction(new TutorialActionDialog(dialogs2));
        }

        public override void ExecuteCommand(Command command)
        {
            // Because the hook routes every command here, commands that arrive while no action is
            // current are dropped.
            if ( CurrentAction != null )
            {
                CurrentAction.ProcessCommand(command);
            }
        }

        protected override void OnActionComplete()
        {
            base.OnActionComplete();

            // After the base call, a null CurrentAction means the list is finished. Only then is
            // the map panel shown and forced visible and well idling re-enabled; before that,
            // ShowMapPanel gets false and idling stays off.
            MenuManager.Instance.ShowMapPanel(CurrentAction == null);

            if (CurrentAction == null)
            {
                MenuManager.Instance.ForceShowMapPanel();
            }

            TreeManager.Instance.BuildingGraph.WishingWell.IdlingEnabled = (CurrentAction == null);
        }

        void OnFirstDailyReward()
        {
            // The handler is removed on the first daily reward whether or not it triggers. A
            // reward received outside this scene therefore leaves only the OnSceneEnter path to
            // start the step.
            DailyRewardsManager.OnDailyReward -= OnFirstDailyReward;
            if (IsWaitingForStart && !m_isComplete && canStart)
            {
                IsWaitingForStart = false;
                TriggerStep();
            }
        }
        public override void OnExit(OBROFENState nextState)
        {
            // Hooking null replaces the ExecuteCommand hook set in BeginStep.
            App.Instance.CommandManager.HookCommands(null);
            TreeManager.Instance.BuildingGraph.WishingWell.IdlingEnabled = true;

            base.OnExit(nextState);
        }

        public override void Finalise()
        {
            base.Finalise();
            DailyRewardsManager.OnDailyReward -= OnFirstDailyReward;
        }
    }
}
