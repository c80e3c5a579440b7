/// <summary>
/// Sets up a destroy-objects mission with two targets, an archery tower and a tent. Each sits on a
/// large object path at the mission's enemy level and has its own localised progress text and
/// objective type. Completion is delayed by 2 seconds.
/// </summary>
public class MissionTemplateDestroyObjects : DestroyObjectsMission
{
    #region Implementation of DestroyObjectsMission

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWER");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateDestroyableUnit("ArcheryTower", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER"), ObjectiveType.Tower);
        CreateDestroyableUnit("Tent", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent);
    }

    #endregion
}
