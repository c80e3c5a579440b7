/*
 * Sets up a use-object mission: a crank on a large object path must be used for a total of 60
 * seconds, with a medium survival time of 1 minute 30 seconds, no delay before completion, and
 * SucceedOnTimeOut returning false. A road spawner sends one swordsman per group, with a
 * SpawnDelay of 10 seconds and at most five groups in total.
 */
using UnityEngine;
using System;

public class MissionTemplateUseObject : UseObjectMission
{
    #region Implementation of UseObjectMission

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET");
    }

    protected override float GetTotalUseTime()
    {
        return 60f;
    }

    protected override float DelayMissionCompleteTime()
    {
        return 0f;
    }

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 30);
    }

    protected override bool SucceedOnTimeOut()
    {
        return false;
    }


    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateUseObject(new EnemyConfig
            {
                CharID = "ObjectCrank",
                PathType = ECombatPathType.ObjectLarge,
            }
        );

        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupBaseName = "SwordsmenBasic",
                              EnemyNumber = 1,
                              PathType = ECombatPathType.Road,
                              SpawnDelay = 10f,
                              TotalGroupsToSpawn = 5
                          }
        );
    }

    #endregion
}
