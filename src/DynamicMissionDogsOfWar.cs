/// <summary>
/// Builds a 90-second defend-area mission. Enemies come from Road spawners that all ignore path
/// actions, alongside two passive animal spawners. The first six Road spawners each send one group
/// of three, mixing dogs, dog handlers and swordsmen, at 2, 7, 12, 18, 23 and 28 s. Heavy swordsmen
/// and a handler group follow at 33 and 38 s, with SpawnDelay and TotalGroupsToSpawn left unset.
/// From 50 and 63 s, two spawners send swordsmen and dogs with SpawnDelay 21 and 17.
/// </summary>
public class DynamicMissionDogsOfWar : DefendAreaMission
{
    protected override float DefendForSeconds()
    {
        return 90f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // TotalGroupsToSpawn 1 with SpawnDelay 0 makes this a single group. This config sets no
        // Behaviour, unlike the FocusedAggressive dog and swordsman waves.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 2f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true

        });

        // Only the plain AttackDogs waves set IsRunning; the handler and swordsman groups do not.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogs",
            PathType = ECombatPathType.Road,
            IsRunning = true,
            EnemyNumber = 3,
            InitialDelay = 7f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 12f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogs",
            PathType = ECombatPathType.Road,
            IsRunning = true,
            EnemyNumber = 3,
            InitialDelay = 18f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 23f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true

        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogs",
            PathType = ECombatPathType.Road,
            IsRunning = true,
            EnemyNumber = 3,
            InitialDelay = 28f,
            SpawnDelay = 0,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive,
        });

        // These two spawners leave SpawnDelay and TotalGroupsToSpawn at their SpawnConfig
        // defaults, so how they repeat depends on those defaults rather than on the explicit
        // one-group settings above.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 33f,
            IgnorePathActions = true

        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 38f,
            IgnorePathActions = true

        });

        // TotalGroupsToSpawn 0 together with a SpawnDelay sets these two apart from the one-group
        // waves. The swordsmen start at 50 s and the dogs at 63 s, both inside the 90 s defend
        // window.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 50f,
            SpawnDelay = 21,
            TotalGroupsToSpawn = 0,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogs",
            PathType = ECombatPathType.Road,
            IsRunning = true,
            EnemyNumber = 3,
            InitialDelay = 63f,
            SpawnDelay = 17,
            TotalGroupsToSpawn = 0,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive,
        });

        // The random values are drawn once, when each config is built: an initial delay of 15–45
        // s, then one fixed SpawnDelay of 30–60 s.
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
    }
}
