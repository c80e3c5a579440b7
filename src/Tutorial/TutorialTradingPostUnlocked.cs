/*
 * Step that unlocks the trading post once two conditions meet. A non-looted reward must arrive
 * while the current quest mission is past TradingPostData.UnlockAfterQuest, and the player must be
 * in the start scene. Three flags carry this state across OnSceneEnter and OnRewardGranted so
 * either event can come first, and triggered stops the step firing twice. The actions wait for
 * tree growth, then add the intro dialog, camera and vendor dialog depending on the mission.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialTradingPostUnlocked : TutorialDynamicStep
    {
        /// <summary>
        /// Set when one condition has been met and the other is still awaited; entering any other
        /// scene clears it.
        /// </summary>
        bool canTrigger = false;
        bool triggered = false;
        bool isInStartScene = false;

        public TutorialTradingPostUnlocked(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            MissionRewardsManager.OnRewardGranted += OnRewardGranted;
        }

        public override void Finalise()
        {
            MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
        }

        protected override void CreateActionList()
        {
            AddAction(new Tutorial.TutorialActionWaitForGrowTreeComplete());

            // Example: with UnlockAfterQuest at 11, mission 12 gets the full intro, mission 13 or
            // later skips the first dialog, and mission 11 or earlier only waits for tree growth.
            if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == MonoSingleton<App>.Instance.GameDB.TradingPostData.UnlockAfterQuest + 1)
            {
                AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[]{ new Tutorial.TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST12_OLDOAK_ROBIN")),
                    new Tutorial.TutorialDialog("Lucius", StringLocalisation.Localise("STRING_QUEST12_OLDOAK_LUCIUS")),
                    new Tutorial.TutorialDialog("Turk", StringLocalisation.Localise("STRING_TUTORIAL_TRADING_POST_0"))}, null , false, true, false, false, false ));
                AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eTradingPost));
                AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[]
            {
                new Tutorial.TutorialDialog("ui_portrait_vulcan", StringLocalisation.Localise("STRING_NAME_VULCAN"), StringLocalisation.Localise("STRING_TUTORIAL_TRADING_POST_1")),
                new Tutorial.TutorialDialog("ui_portrait_vulcan", StringLocalisation.Localise("STRING_NAME_VULCAN"), StringLocalisation.Localise("STRING_TUTORIAL_TRADING_POST_2"))
            }, null, false, false, false, false, false ));
            }
            else if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > MonoSingleton<App>.Instance.GameDB.TradingPostData.UnlockAfterQuest + 1)
            {
                AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eTradingPost));
                AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[]
            {
                new Tutorial.TutorialDialog("ui_portrait_vulcan", StringLocalisation.Localise("STRING_NAME_VULCAN"), StringLocalisation.Localise("STRING_TUTORIAL_TRADING_POST_1")),
                new Tutorial.TutorialDialog("ui_portrait_vulcan", StringLocalisation.Localise("STRING_NAME_VULCAN"), StringLocalisation.Localise("STRING_TUTORIAL_TRADING_POST_2"))
            }, null, false, false, false, false, false));
            }
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            // The unlock runs after the base step start, whichever branch built the actions.
            MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.Unlock();
        }

        public override void OnSceneEnter(string sceneName)
        {
            base.OnSceneEnter(sceneName);
            // Example: a qualifying reward in another scene sets canTrigger, and the next entry
            // into the start scene triggers; if the start scene is entered first, it sets
            // canTrigger and the next qualifying reward there triggers.
            if (sceneName == m_startScene)
            {
                isInStartScene = true;
                if (canTrigger && !triggered)
                {
                    TriggerStep();
                    triggered = true;
                }
                else
                {
                    canTrigger = true;
                }
            }
            else
            {
                // Any other scene clears both flags, so the two conditions must meet without
                // another scene being entered in between.
                canTrigger = false;
                isInStartScene = false;
            }
        }

        void OnRewardGranted(MissionReward reward)
        {
            if (reward.looted)
            {
                // Looted rewards neither trigger the step nor change canTrigger.
                return; // We don't care about looted.
            }

            bool shouldTrigger = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > MonoSingleton<App>.Instance.GameDB.TradingPostData.UnlockAfterQuest;
            
            if (canTrigger && shouldTrigger && !triggered && isInStartScene)
            {
                TriggerStep();
                triggered = true;
            }
            else
            {
                // A reward that arrives before the unlock quest is passed clears canTrigger, even
                // if a scene entry had set it.
                canTrigger = shouldTrigger;
            }
        }
    }
}
