/*
 * Step that triggers the first time a StoneStore's construction is collected. It plays a one-line
 * dialog and the HUD stone bar unlock animation, then grants a forced Hard stone reward after the
 * last action.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialStoneStoreBuiltStep : TutorialDynamicStep
    {
        public TutorialStoneStoreBuiltStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_forceTrigger = true;
        }

        public override void Initialise()
        {
            Building.ConstructionCollected += OnConstructionCollected;
        }

        public override void Finalise()
        {
            Building.ConstructionCollected -= OnConstructionCollected;
        }

        void OnConstructionCollected(Building b)
        {
            if (b is StoneStore)
            {
                // Unsubscribes before triggering, so stone stores collected later are ignored.
                Building.ConstructionCollected -= OnConstructionCollected;
                TriggerStep();
            }
        }

        protected override void CreateActionList()
        {
            AddAction(
                new TutorialActionDialog( new TutorialDialog[]
                {
                    new TutorialDialog( "Brunel", StringLocalisation.Localise("STRING_TUTORIAL_STONE_BRUNEL1"))
                }));

            AddAction(new TutorialActionPlayHUDStoneBarUnlockAnimation());
        }

        protected override void OnActionComplete()
        {
            base.OnActionComplete();

            // Counts as a win
            if (CurrentAction == null)
            {
                // Runs only when the base handler leaves no current action.
                MonoSingleton<App>.Instance.MissionManager.ForceDynamicMissionReward(DifficultyLevel.Hard, RewardType.Stone);
            }
        }
    }
}
