/*
 * Step that introduces special powers. It triggers when a Quest-level reward is granted during
 * quest mission 14, or when the player is ready to leave the tree after mission 13 and "Lucius" is
 * not captured. It applies a pending level-up, plays a two-line dialog, then selects "Lucius" with
 * a camera offset, then radial entry 0. Commands are hooked after base.BeginStep and unhooked
 * before base.OnExit.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialSpecialPowerSelectMenu : TutorialDynamicStep
    {
        public TutorialSpecialPowerSelectMenu(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            MissionRewardsManager.OnRewardGranted += OnRewardGranted;
            MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnMapButtonPressed;
        }

        public override void Finalise()
        {
            // This is a static event, so it is removed without the App check that guards the
            // instance event below.
            MissionRewardsManager.OnRewardGranted -= OnRewardGranted;

            if (MonoSingleton<App>.Instance != null) // The app can be destroyed if the player closes the app on the "press any key" screen
            {
                MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnMapButtonPressed;
            }
        }

        protected override void CreateActionList()
        {
            Character lucius = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Lucius");
            // Only one pending level-up is applied, even when LevelUps is above 1, and its collect
            // popup is removed.
            if (lucius.LevelUps > 0)
            {
                lucius.DoLevelUp();
                lucius.RemoveCollectPopup(CollectFxType.CharacterLevelUp);
            }

            AddAction( new TutorialActionDialog( new TutorialDialog[]
            {
                new TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_SPECIALMOVES_WAKABA1")),
                new TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_SPECIALMOVES_WAKABA2"))
            }, null, false, true, false, false, true));

            AddAction( new TutorialActionSelectVillager( "Lucius", new Vector3( 0, 0, -15000), false));
            AddAction( new TutorialActionSelectRadial( 0));
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            MonoSingleton<App>.Instance.CommandManager.HookCommands( ExecuteCommand);
        }

        public override void OnExit(OBROFENState nextState)
        {
            MonoSingleton<App>.Instance.CommandManager.HookCommands( null);

            base.OnExit(nextState);
        }

        void OnRewardGranted( MissionReward reward)
        {
            // Both conditions must hold; for example, a Quest reward granted during mission 15
            // does not trigger.
            if (reward.level == DifficultyLevel.Quest && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 14)
            {
                TriggerStep();
            }
        }

        void OnMapButtonPressed()
        {
            Character lucius = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Lucius");
            if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 13 && !lucius.IsCaptured)
            {
                // Clears the ready-to-leave note before triggering the step.
                MonoSingleton<App>.Instance.LRPlayer.NoteReadyToLeaveTree( false);
                TriggerStep();
            } 
        }
    }
}
