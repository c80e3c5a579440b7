/*
 * Sets up a kill-enemy mission against a Dark Knight: setup creates one patrol spawner at the
 * mission's enemy level and registers its id as the main enemy spawner, with the label "Kill the
 * Dark Knight".
 */
using UnityEngine;
using PlayerData;


public class MissionTemplateKillEnemy : KillEnemyMission
{
    #region Overrides of KillEnemyMission

    protected override string GetEnemyNameID()
    {
        return "Dark Knight";
    }

    protected override string GetProgressStringID()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        int spawnerID = CreateSpawner("DarkKnightGroup", ECombatPathType.Patrol, false, GetMission().GetEnemyLevel(), 2, 10f, 1, 0 );
        SetMainEnemySpawnerID(spawnerID, "Kill the Dark Knight", true );
    }

    #endregion
}
