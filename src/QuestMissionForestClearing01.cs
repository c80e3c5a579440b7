/*
 * Runs a scripted forest sequence as a kill mission whose medium-difficulty kill target is zero.
 * Setup turns off input and manual camera control and turns on the invincibility cheat, and on
 * deployment every player member is marked as unkillable. The first change of a character's
 * destination places a deer, and killing it drops small meat. Picking up loot before the bears
 * exist spawns a refugee and a bear group. A player-controlled camera pan to the refugee comes
 * first. Destroying that bear group drops medium meat, clears invincibility and plays an outro
 * that triggers mission completion. When the refugee enters "PromptObjective", the rescue
 * objective text appears. OnMissionSuccess then passes the refugee on as a pending reward.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class QuestMissionForestClearing01 : KillEnemiesMission
{
    CombatEntity m_refugee;
    CombatEntity m_deer;
    bool m_deerSpawned;

    /// <summary>
    /// Stays -1 until SpawnRefugee creates the bear spawner. OnLootsPicked acts only while it is
    /// negative, and OnGroupDestroyed compares spawner IDs against it.
    /// </summary>
    int m_bearGroupId = -1;
    bool m_missionPrompted;

    TreeCamera m_camera;
    /// <summary>
    /// Empty until the refugee reaches the prompt collider. While it is empty, GetAreaProgress
    /// hides the area progress bar and the objectives description is blank.
    /// </summary>
    string m_areaProgress = "";
    
	/// <summary>
	/// Zero, so on medium difficulty the kill count does not decide this mission.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 0;
	}

    protected override string GetAreaProgress()
    {
        if (m_areaProgress == "")
            PlayerHUD.Instance.ShowAreaProgressBar(false);

        return m_areaProgress;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return m_areaProgress;
    }
    
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;        
	    // Input and manual camera control stay off until OnFinalWaypointReached turns them back
	    // on.
	    CombatController.GetInstance().InputEnabled = false;
        Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
        // This global cheat flag stays set until the bear group is destroyed in OnGroupDestroyed.
        OptionsCheats.invincible = true;
	}

    protected override void OnPlayerDeployed()
    {
        var groups = m_combatController.GetPlayerGroups();
        for (int i = 0; i < groups.Count; i++)
        {
            var entities = groups[i].GetMembers();
            for (int j = 0; j < entities.Count; j++)
            {
                // Goes through every member of every player group, so no player character can be
                // killed during this sequence.
                entities[j].CanBeKilled = false;
            }
        }
    }

    public override void OnLootsPicked(List<LootObject> objects)
    {
        if (m_bearGroupId < 0)
        {
            StartCoroutine(SpawnRefugee());
        }
    }
    /// <summary>
    /// Points the camera at the quest camera path while input is off. It then spawns the refugee
    /// with a 5000 health bonus so the bears cannot easily kill them. After one second it creates
    /// the two-bear spawner and gives input back. The four-argument SpawnRefugee called inside is a
    /// different overload.
    /// </summary>
    IEnumerator SpawnRefugee()
    {
        m_combatController.InputEnabled = false;
        m_camera.PointTo(Page.GetPathByName("_questCamra").transform.position, false, true, 1.0f);
        m_refugee = SpawnRefugee(1, "VillagerMale", m_currentPage.GetPathByName("Refuge1"), Gender.Male, true);
        m_refugee.CurrentData.AddStatBonus(StatType.Health, 5000f);
        yield return new WaitForSeconds(1);
        // Storing the spawner ID ends the "bears not yet spawned" state that OnLootsPicked checks
        // for.
        m_bearGroupId = CreateSpawner(new SpawnConfig() { EnemyGroupName = "BearsTutorial", PathName = "Mission2", EnemyNumber = 2, SpawnDelay = 3 });
        m_combatController.InputEnabled = true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        // Drops a MeatSmall food reward at the deer. Clearing m_deer afterwards means a later
        // destroyed entity can never match it.
        if (entity == m_deer)
        {
            MissionReward reward = new MissionReward(0, RewardType.Food, GetMission().DifficultyLevel, true, 25);
            reward.rewardID = "MeatSmall";
            CombatController.GetInstance().LootManager.DropLoot(entity, reward, false);
            m_deer = null;
        }
    }
    public override void OnGroupDestroyed(CombatEntity entity,int spawnerID, int fledMembers)
    {
        // Only the bear spawner created in SpawnRefugee starts the ending. Other groups are
        // ignored.
        if (spawnerID == m_bearGroupId)
        {
            if (m_refugee != null)
            {
                // Removes the refugee's 5000 health bonus once the bears are gone.
                m_refugee.CurrentData.ResetStatBonus(StatType.Health);
            }
            MissionReward reward = new MissionReward(0, RewardType.Food, GetMission().DifficultyLevel, true, 50);
            reward.rewardID = "MeatMedium";
            CombatController.GetInstance().LootManager.DropLoot(entity, reward, false);
            // Turns off the invincibility cheat that OnMissionSetup turned on.
            OptionsCheats.invincible = false;
            StartCoroutine(OutroCutscene());
        }
    }
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Shows the rescue objective only the first time the refugee enters "PromptObjective".
        // Other entities and later entries are ignored.
        if (entity == m_refugee && collider == "PromptObjective" && !m_missionPrompted)
        {
            PlayerHUD.Instance.ShowAreaProgressBar(true);
            m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_RESCUE_DESC");
            PlayerHUD.Instance.ShowMidScreenMessage(m_areaProgress, 3f);
            PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
            m_missionPrompted = true;
        }
    }
    public override void OnFinalWaypointReached(CombatEntity entity)
    {
        base.OnFinalWaypointReached(entity);
        // Gives back the input and manual camera control that OnMissionSetup took away.
        CombatController.GetInstance().InputEnabled = true;
        Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
    }

    public override void OnCharacterDestinationChanged(CombatEntity entity)
    {
        base.OnCharacterDestinationChanged(entity);
        // The deer is deployed on the first destination change only. RemoveSight is applied to it
        // right after it is deployed.
        if ((!m_deerSpawned))
        {
            m_deer = DeployEnemy(new EnemyConfig() { CharID = "AnimalDeerTutorial", PathName = "Mission1" });
            m_deer.RemoveSight();
            m_deerSpawned = true;
        }
    }
    IEnumerator OutroCutscene()
    {
        // The result panel is held back during the cutscene and allowed again just before
        // TriggerMissionComplete.
        m_showResultPanel = false;
        yield return new WaitForSeconds(2f);

        // This pushed cutscene stage is popped after both dialogue lines finish.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QD_FOREST_CLEARING_VILLAGERMALE_01"), "VillagerMale"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QD_FOREST_CLEARING_ROBIN_01"), "Robin"));
        m_showResultPanel = true;
        m_combatController.PopStage();
        TriggerMissionComplete();
    }
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		// Reads m_refugee without a null check, so this relies on SpawnRefugee having run. It
		// removes the health bonus and queues the refugee's TreeCharacter as the pending mission
		// reward.
		m_refugee.CurrentData.ResetStatBonus( StatType.Health );
		MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward( m_refugee.TreeCharacter );
	}
}
