/// <summary>
/// Requires five kills at medium difficulty, scaled by the base class, and adds a patrolling
/// spawner after base setup.
/// </summary>
public class MissionMark : KillEnemiesMission {

    public MissionMark() : base() { }

    protected override int SetMediumDifficultyNumEnemiesToKill() {
        return 5;
    }

    protected override void OnMissionSetup() {
        base.OnMissionSetup();

        CreateSpawner("DarkKnightGroup", ECombatPathType.Patrol, false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
    }
}
