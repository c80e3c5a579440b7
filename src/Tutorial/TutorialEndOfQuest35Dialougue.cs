/*
 * Step that plays a six-line dialog and then zooms the camera out on the player house. Once the
 * step is marked complete, it spawns fireworks at the building at graph position 1. Entering a
 * scene while the current quest mission is 36 sets the step waiting for start before the base
 * scene handling runs.
 */
namespace Tutorial
{
    using UnityEngine;
    
    public class TutorialEndOfQuest35Dialougue : TutorialDynamicStep
    {
        public TutorialEndOfQuest35Dialougue(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {

        }

        public override void Initialise()
        {
            base.Initialise();
        }

        public override void Finalise()
        {
            base.Finalise();
        }

        protected override void CreateActionList()
        {
            base.CreateActionList();
            AddAction(new TutorialActionDialog(new TutorialDialog[] { new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_QUEST35_OLDOAK_01")),
                                                                      new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST35_OLDOAK_02")),
                                                                      new TutorialDialog("Turk"  , StringLocalisation.Localise("STRING_QUEST35_OLDOAK_03")),
                                                                      new TutorialDialog("Sara"  , StringLocalisation.Localise("STRING_QUEST35_OLDOAK_04")),
                                                                      new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_QUEST35_OLDOAK_05") ),
                                                                      new TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST35_OLDOAK_06"))}));

            // A 0.3 second move with zoomIn false, so the camera zooms out.
            AddAction(new TutorialActionBuildingCamera(Building.eBuildingType.ePlayerHouse, 0.3f, false));
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 36)
            {
                // Set before base.OnSceneEnter, so the base handling already sees the waiting
                // flag.
                IsWaitingForStart = true;
            }      
            
            base.OnSceneEnter(sceneName);
        }

        protected override void OnActionComplete()
        {
            base.OnActionComplete();

            // Checked after base.OnActionComplete has handled the completion, so the fireworks
            // spawn only once the step is marked complete.
            if (m_isComplete)
            {
                GameObject fireworks = (GameObject)GameObject.Instantiate(FxManager.Instance.m_fireworksFX);

                var particleAutoDestroyScript = fireworks.GetComponent<ParticleSystemAutoDestroy>();

                // The auto-destroy component receives 10 through Trigger, which leaves removing
                // the fireworks to that component.
                particleAutoDestroyScript.Trigger(10);

                Building townhouse = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingFromPos(1);
                fireworks.transform.position = townhouse.UnityObject.transform.position;

            }

        }
    }
}
