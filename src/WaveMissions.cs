/*
 * Defines colosseum rounds 36 through 50 as fifteen ColosseumMission subclasses that differ only
 * in the number Round returns. Each requires one kill and reports that same count for medium
 * difficulty by calling RequiredKills. When the player is deployed, each creates a single spawner
 * that sends one Enemy-alliance member of the "Dogs" group along the "EntryV2" path, then makes
 * all player groups visible. Changing RequiredKills in a class also changes its medium-difficulty
 * count.
 */
using UnityEngine;

/// <summary>
/// Round 36. Its kill count, spawner settings and visibility step match every other round here.
/// </summary>
public class ColosseumWave36 : ColosseumMission
{
    protected override int Round()
    {
        return 36;
    }

    /// <summary>
    /// Delegates to RequiredKills, so medium difficulty asks for the same single kill.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // EnemyNumber 1 gives exactly one opponent, which matches the one kill RequiredKills asks
        // for.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        // Runs after the spawner is created, so the spawner already exists when the groups are
        // shown.
        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 37, with the same single-dog setup as round 36.
/// </summary>
public class ColosseumWave37 : ColosseumMission
{
    protected override int Round()
    {
        return 37;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    /// <summary>
    /// One kill finishes this round; raising it above EnemyNumber would ask for more kills than
    /// this spawner's count.
    /// </summary>
    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // Spawns from the "Dogs" group along "EntryV2" with Enemy alliance and IsRunning set true.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 38; only Round's value sets it apart from its neighbours.
/// </summary>
public class ColosseumWave38 : ColosseumMission
{
    protected override int Round()
    {
        return 38;
    }

    /// <summary>
    /// Returns whatever RequiredKills gives, currently 1.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 39, again one dog on "EntryV2".
/// </summary>
public class ColosseumWave39 : ColosseumMission
{
    protected override int Round()
    {
        return 39;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // The spawner is configured through an object initialiser, so unset SpawnConfig members
        // keep their defaults.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 40 keeps the one-kill rule of the rounds before it.
/// </summary>
public class ColosseumWave40 : ColosseumMission
{
    protected override int Round()
    {
        return 40;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // The group and path names are looked up by string, so they must match the names the
        // mission data uses.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 41.
/// </summary>
public class ColosseumWave41 : ColosseumMission
{
    protected override int Round()
    {
        return 41;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    /// <summary>
    /// A single kill ends the round.
    /// </summary>
    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 42; the spawn setup is unchanged from round 36.
/// </summary>
public class ColosseumWave42 : ColosseumMission
{
    protected override int Round()
    {
        return 42;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        // All player groups are made visible once the opponent is queued.
        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 43.
/// </summary>
public class ColosseumWave43 : ColosseumMission
{
    protected override int Round()
    {
        return 43;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // Same single "Dogs" spawner as the other rounds.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 44.
/// </summary>
public class ColosseumWave44 : ColosseumMission
{
    protected override int Round()
    {
        return 44;
    }

    /// <summary>
    /// Medium difficulty stays tied to RequiredKills.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 45, the midpoint of this run of identical rounds.
/// </summary>
public class ColosseumWave45 : ColosseumMission
{
    protected override int Round()
    {
        return 45;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // One Enemy-alliance dog on "EntryV2".
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 46.
/// </summary>
public class ColosseumWave46 : ColosseumMission
{
    protected override int Round()
    {
        return 46;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 47.
/// </summary>
public class ColosseumWave47 : ColosseumMission
{
    protected override int Round()
    {
        return 47;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        // Visibility is switched on after the spawner, as in every round here.
        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 48.
/// </summary>
public class ColosseumWave48 : ColosseumMission
{
    protected override int Round()
    {
        return 48;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // Same single-dog spawner as the other rounds.
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 49.
/// </summary>
public class ColosseumWave49 : ColosseumMission
{
    protected override int Round()
    {
        return 49;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        // Mirrors RequiredKills, so both counts stay at 1.
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        SetAllPlayerGroupsVisible(true);
    }
}

/// <summary>
/// Round 50, the last class here; its setup matches round 36 apart from this number.
/// </summary>
public class ColosseumWave50 : ColosseumMission
{
    protected override int Round()
    {
        return 50;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return RequiredKills();
    }

    protected override int RequiredKills()
    {
        return 1;
    }

    protected override void OnPlayerDeployed()
    {
        // The last round still spawns only one dog along "EntryV2".
        CreateSpawner(
            new SpawnConfig()
                {
                    EnemyGroupName = "Dogs",
                    PathName = "EntryV2",
                    EnemyNumber = 1,
                    Alliance = CombatAlliance.Enemy,
                    IsRunning = true
                });

        // Shows all player groups after the spawner is set up, the same order as every earlier
        // round.
        SetAllPlayerGroupsVisible(true);
    }
}
