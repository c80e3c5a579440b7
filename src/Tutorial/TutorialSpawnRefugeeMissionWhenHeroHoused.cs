/*
 * Makes sure a refugee dynamic mission exists once a given hero has been housed. Initialise
 * completes the step at once if the hero is already housed; otherwise it waits for a
 * house-occupied event for that hero, which triggers the step. BeginStep then scans the reward
 * sections, may spawn one refugee mission, and always completes the step.
 */
using System.Collections.Generic;

namespace Tutorial
{
    public class TutorialSpawnRefugeeMissionWhenHeroHoused : TutorialDynamicStep
    {
        string m_heroCharID = string.Empty;

        public TutorialSpawnRefugeeMissionWhenHeroHoused(string name, string[] disableHUDs,string startScene, bool enableHUDsOnExit, string heroID) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_forceTrigger = true;
            // Compared against CharacterData.CharId of each newly housed character.
            m_heroCharID = heroID;
        }

        public override void Initialise()
        {
            Character hero = App.Instance.CharacterManager.GetCharacter(m_heroCharID);
            if (hero != null && hero.HasBeenHoused)
            {
                App.Instance.TutorialManager.OnTutorialStepComplete(this);
            }
            else
            {
                House.OnHouseOccupied += OnHouseOccupied;
            }
        }

        public override void Finalise()
        {
            House.OnHouseOccupied -= OnHouseOccupied;
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            List<MapSectionRewards> rewardSections = App.Instance.MissionRewardsManager.GetMapSectionsRewards();
            foreach (MapSectionRewards section in rewardSections)
            {
                // Only unfinished sections up to the current section are considered. Example: with
                // current section 2, sections 1 and 2 qualify if they are incomplete, and section
                // 3 is skipped.
                if (section.IsCompleted == false && section.SectionID <= App.Instance.MissionManager.CurrentSectionId)
                {
                    // Check for refugee rewards
                    DifficultyLevel difficulty;
                    if (section.ValidReward(RewardType.Refugee, out difficulty))
                    {
                        List<Mission> missions = App.Instance.MissionManager.GetDynamicMissionsOfDifficultyLevel(difficulty);
                        // Searches all missions of that difficulty, skipping null entries, for one
                        // that already gives a Refugee reward.
                        Mission refugeeRewardMission = missions.Find(m => m != null && m.Reward.type == RewardType.Refugee);

                        // Spawn a refugee mission if there isn't one
                        if (missions[0] != null && refugeeRewardMission == null)
                        {
                            App.Instance.MissionManager.SpawnDynamicMissionFromReward(RewardType.Refugee, difficulty, true, false);
                        }
                        // The loop stops at the first section with a valid refugee reward, whether
                        // or not a mission was spawned.
                        break;
                    }
                }
            }

            // The handler is removed before completing, because the step ends here on every path
            // through BeginStep.
            House.OnHouseOccupied -= OnHouseOccupied;
            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }

        private void OnHouseOccupied(uint charid)
        {
            if (App.Instance.CharacterManager.GetCharacter(charid).CharacterData.CharId == m_heroCharID)
            {
                TriggerStep();
            }
        }
    }
}
