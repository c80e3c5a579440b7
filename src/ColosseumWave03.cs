/*
 * Builds round 3 from animal groups. Four Boars spawners alternate EntryH1 and EntryV3 from 2 to 8
 * seconds, and four Wolves spawners alternate EntryH3 and EntryV2 from 15 to 22 seconds. Player
 * groups are then set visible.
 */
using UnityEngine;

public class ColosseumWave03 : ColosseumMission
{	
    /// <summary>
    /// Eight spawners with EnemyNumber 5 each give 8 × 5 = 40, the value returned here.
    /// </summary>
    protected override int RequiredKills()
    {
        return 40;
    }
	
	/// <summary>
	/// Medium difficulty returns the same 40.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 3;
    }
    
    protected override void OnPlayerDeployed()
    {
        // Boar delays are 2, 4, 6 and 8 seconds, so each boar path gets a second group four
        // seconds after its first: EntryH1 at 2 and 6, EntryV3 at 4 and 8.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Boars", PathName = "EntryH1", EnemyNumber = 5, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Boars", PathName = "EntryV3", EnemyNumber = 5, InitialDelay = 4.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Boars", PathName = "EntryH1", EnemyNumber = 5, InitialDelay = 6.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Boars", PathName = "EntryV3", EnemyNumber = 5, InitialDelay = 8.0f, Alliance = CombatAlliance.Enemy });
        // Among the wolf spawners, only those on EntryH3 set PathReversed; the EntryV2 ones leave
        // it unset.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Wolves", PathName = "EntryH3", EnemyNumber = 5, InitialDelay = 15.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Wolves", PathName = "EntryV2", EnemyNumber = 5, InitialDelay = 19.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Wolves", PathName = "EntryH3", EnemyNumber = 5, InitialDelay = 21.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Wolves", PathName = "EntryV2", EnemyNumber = 5, InitialDelay = 22.0f, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
