/*
 * Plays a four-line arrival dialog when a mission reward with id "Lucius" is granted. Initialise
 * subscribes to reward grants and, if that character already exists, sets IsWaitingForStart. The
 * reward handler unsubscribes itself and triggers the step. While the step runs, commands are
 * hooked to the empty ExecuteCommand; the hook is set before base.BeginStep and cleared with null
 * before base.OnExit.
 */
namespace Tutorial
{
    public class TutorialLuciusRescued : TutorialDynamicStep
    {
        public TutorialLuciusRescued(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            // Set in the constructor, before Initialise or any trigger runs.
            m_forceTrigger = true;
        }

        public override void Initialise()
        {
            MissionRewardsManager.OnRewardGranted += OnRefugeeRewardGranted;

            if (App.Instance.CharacterManager.GetCharacter("Lucius") != null)
            {
                IsWaitingForStart = true;
            }

        }

        public override void Finalise()
        {
            MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
        }



        protected override void CreateActionList()
        {
            AddAction(new TutorialActionDialog(new TutorialDialog[]
                                                { new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_TUTORIAL_LUCIUSARRIVES_LUCIUS1")),
                                                  new TutorialDialog("Robin", StringLocalisation.Localise("STRING_TUTORIAL_LUCIUSARRIVES_ROBIN1")),
                                                  new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_TUTORIAL_LUCIUSARRIVES_LUCIUS2")),
                                                  new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_TUTORIAL_LUCIUSARRIVES_LUCIUS3"))}, null, false, true, false, false, true));
        }

        protected override void BeginStep()
        {
            App.Instance.CommandManager.HookCommands(ExecuteCommand);
            base.BeginStep();
        }

        public override void OnExit(OBROFENState nextState)
        {
            App.Instance.CommandManager.HookCommands(null);
            base.OnExit(nextState);
        }

        public override void ExecuteCommand(Command cmd)
        {
        }

        void OnRefugeeRewardGranted(MissionReward reward)
        {
            if (reward.rewardID == "Lucius")
            {
                MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
                // Unsubscribing first means that later "Lucius" rewards cannot trigger the step
                // again.
                TriggerStep();
            }
        }
    }
}
