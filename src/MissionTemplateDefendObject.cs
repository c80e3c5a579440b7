/*
 * Sets up a defend-object mission in which an allied "Tent" on a sentry path is the object to
 * protect, shown under a localised target name, with a medium-difficulty survival time of 1 minute
 * 30 seconds and a 2 second delay before completion.
 */
using UnityEngine;
using System;

public class MissionTemplateDefendObject : DefendObjectMission
{
    #region Implementation of DefendObjectMission

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2f;
    }

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 30);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateDefendObject(new EnemyConfig
            {
                CharID = "Tent",
                Alliance = CombatAlliance.Ally,
                PathType = ECombatPathType.Sentry,
            }
        );

        // A single road spawner of one SwordsmenBasic enemy; the other SpawnConfig fields keep
        // their defaults.
        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupBaseName = "SwordsmenBasic",
                              EnemyNumber = 1,
                              PathType = ECombatPathType.Road
                          }
        );
    }

    #endregion
}
