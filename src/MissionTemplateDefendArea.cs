/*
 * Sets up a defend-area mission: the area tied to the collider named "Bottom" must be held for 180
 * seconds while two road spawners send swordsmen at the mission's enemy level; the two spawners
 * differ only in their sixth argument (5 and 10).
 */
using UnityEngine;
using PlayerData;

public class MissionTemplateDefendArea : DefendAreaMission
{
    #region Overrides of ScriptableMission

    protected override string NameOfCollider()
    {
        return "Bottom";
    }

    protected override float DefendForSeconds()
    {
        return 180f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 2, 5f, 0, 20f);
        CreateSpawner("SwordsmenBasic2", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 2, 10f, 0, 20f);
    }

    #endregion
}
