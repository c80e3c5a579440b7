/*
 * Sets up a reach-waypoint mission that completes as soon as one entity enters the "TriggerTop"
 * collider, while a single road spawner, with its third argument set to true, sends swordsmen at
 * the mission's enemy level.
 */
using UnityEngine;
using PlayerData;

public class MissionTemplateReachWaypoint : ReachWaypointMission
{
    #region Overrides of ScriptableMission
    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "TriggerTop";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, true, GetMission().GetEnemyLevel(), 3, 5f, 0, 20f);
    }
    #endregion
}
