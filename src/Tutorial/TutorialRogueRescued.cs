/*
 * Step that plays a three-line dialog once the reward with ID "Sara" is granted. If that character
 * already exists at initialisation, the step is set waiting for start instead. While the step
 * runs, commands are hooked to an ExecuteCommand that does nothing, and the hook is cleared on
 * exit.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialRogueRescued : TutorialDynamicStep
    {
        public TutorialRogueRescued(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_forceTrigger = true;
        }
        public override void Initialise()
        {
            MissionRewardsManager.OnRewardGranted += OnRefugeeRewardGranted;

            if (MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Sara") != null)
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
            // Keeps the camera on the speaker and forces camera focus, with no pause and no
            // full-screen close.
            AddAction(
                new TutorialActionDialog( new TutorialDialog[]
                {
                    new TutorialDialog( "Sara", StringLocalisation.Localise("STRING_QUEST26_OLDOAK_SARA")),
                    new TutorialDialog( "Robin", StringLocalisation.Localise("STRING_QUEST26_OLDOAK_ROBIN")),
                    new TutorialDialog( "Brunel", StringLocalisation.Localise("STRING_QUEST26_OLDOAK_BRUNEL"))
                }, null, false, true, false, false, true));
        }

        protected override void BeginStep()
        {
            MonoSingleton<App>.Instance.CommandManager.HookCommands( ExecuteCommand);
            base.BeginStep();
        }

        public override void OnExit(OBROFENState nextState)
        {
            MonoSingleton<App>.Instance.CommandManager.HookCommands( null);
            base.OnExit(nextState);
        }

        /// <summary>
        /// Empty, so commands delivered here by the hook have no effect.
        /// </summary>
        public override void ExecuteCommand(Command cmd)
        {
        }

        void OnRefugeeRewardGranted(MissionReward reward)
        {
            if (reward.rewardID == "Sara")
            {
                // The handler unsubscribes itself before triggering, so a second matching reward
                // cannot trigger the step again.
                MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
                TriggerStep();
            }
        }
    }
}
