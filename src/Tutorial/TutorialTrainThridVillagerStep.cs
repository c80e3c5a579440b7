/*
 * Runs a swordsman-training tutorial once trained villagers plus untrained characters number at
 * least three, or completes it without running. CheckTriggerStep runs on entering m_startScene and
 * on every move-in. It skips the step past quest location 5 or when the first two trained
 * villagers are both swordsmen. Running hooks all commands, tops up silver and disables academy
 * idling; OnExit undoes the hook and the idling change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialTrainThridVillagerStep : TutorialDynamicStep
    {
        /// <summary>
        /// Set in BeginStep to the first academy building, and cleared on exit after its idling is
        /// restored.
        /// </summary>
        private TrainingBuilding m_academy;

        public TutorialTrainThridVillagerStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            IsWaitingForStart = false;
            Character.OnCharacterMovedInToHouse += OnCharacterMovedInToHouse;

            base.Initialise();
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (sceneName == m_startScene)
            {
                CheckTriggerStep();
            }
        }

        void OnCharacterMovedInToHouse(Character c)
        {
            CheckTriggerStep();
        }

        /// <summary>
        /// Marks the step done without running any action by moving the index past the end, then
        /// reports completion.
        /// </summary>
        void ForceCompleteStep()
        {
            m_isComplete = true;
            m_currentActionIndex = m_actionList.Count;

            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }

        void CheckTriggerStep()
        {
            List<Character> units = App.Instance.CharacterManager.ListTrainedVillagers();
            List<Character> units2 = App.Instance.CharacterManager.ListUntrainedCharacters();
            // int.Parse throws if MapLocationID is not an integer string.
            int questId = int.Parse(App.Instance.MissionManager.CurrentQuestMission.MapLocationID);

            // For example, location "6" completes the step straight away, while "5" goes on to the
            // count check.
            if (questId > 5)
            {
                ForceCompleteStep();
                return;
            }

            // Below three characters nothing happens and the handler stays subscribed, so the next
            // move-in checks again. For example, 2 trained plus 1 untrained gives 3 and passes.
            if (units.Count + units2.Count >= 3)
            {
                Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;

                // Only the first two trained entries are inspected. Two swordsmen skip the step;
                // one swordsman and one other class gives 1, which triggers it.
                int swordsmen = 0;
                if (units.Count > 0 && units[0].CharacterData.GetClass() == ECharacterClass.Swordsman)
                {
                    swordsmen++;
                    
                }
                if (units.Count > 1 && units[1].CharacterData.GetClass() == ECharacterClass.Swordsman)
                {
                    swordsmen++;
                }
                
                if (swordsmen < 2)
                {
                    TriggerStep();
                }
                else
                {
                    ForceCompleteStep();
                }
            }
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            // Any command will be consumed by step (including any back button presses)
            App.Instance.CommandManager.HookCommands(ExecuteCommand);

            m_academy = TreeManager.Instance.BuildingGraph.GetBuildingsFromCategory(BuildingCategory.Academy)[0] as TrainingBuilding;

            // Silver is granted only when 50 cannot be afforded, so afterwards the player holds at
            // least 50.
            if (!App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Silver, 50))
            {
                App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Silver, 50, Currencies.IncomeContext.Tutorial, "trainVillagerTutorial", 0, true);
            }

            m_academy.IdlingEnabled = false;
        }

        public override void ExecuteCommand(Command command)
        {
            if (CurrentAction != null)
            {
                CurrentAction.ProcessCommand(command);
            }
        }

        protected override void CreateActionList()
        {
            TutorialDialog[] dialogs = { new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_TUTORIAL_LUCIUS_TRAIN_SWORDSMAN1")) };
            AddAction(new TutorialActionDialog(dialogs, false, true));

            AddAction(new TutorialActionSelectBuilding(Building.eBuildingType.eTraining, Vector3.zero));
            AddAction(new TutorialActionSelectRadial(3));
            AddAction(new TutorialActionSelectTrainingType(ECharacterClass.Swordsman));
            AddAction(new TutorialActionSelectPanelVillager(new Vector3(-225,0,0)));
        }

        public override void OnExit(OBROFENState nextState)
        {
            if (m_academy != null)
            {
                m_academy.IdlingEnabled = true;
                m_academy = null;
            }

            App.Instance.CommandManager.HookCommands(null);
            // Removed here as well, because the handler stays subscribed whenever the count check
            // never passed.
            Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;

            base.OnExit(nextState);
        }

        public override void Finalise()
        {
            // Unlike OnExit, this checks App.Instance for null before unhooking commands.
            if (App.Instance != null)
            {
                App.Instance.CommandManager.HookCommands(null);
            }
            Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;

            base.Finalise();
        }
    }
}
