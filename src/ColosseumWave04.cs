/*
 * Defines round 4. Five spawners bring in bandit swordsmen, one bandit archer group and alchemists
 * over EntryV2 and EntryH3 between 2 and 16 seconds, after which player groups are made visible.
 */
using UnityEngine;

public class ColosseumWave04 : ColosseumMission
{
    /// <summary>
    /// EnemyNumber totals 2+1+2+2+2 = 9, equal to this value.
    /// </summary>
    protected override int RequiredKills()
    {
        return 9;
    }
	
	/// <summary>
	/// Returns RequiredKills, so medium difficulty also needs 9.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 4;
    }
    
    protected override void OnPlayerDeployed()
    {
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditSwordsmen4", PathName = "EntryV2", EnemyNumber = 2, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditArchers4", PathName = "EntryH3", EnemyNumber = 1, InitialDelay = 6.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditSwordsmen4", PathName = "EntryH3", EnemyNumber = 2, InitialDelay = 10.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic4", PathName = "EntryV2", EnemyNumber = 2, InitialDelay = 14.0f, Alliance = CombatAlliance.Enemy });
        // This last spawner is the only one here with PathReversed, unlike the EntryH3 spawners at
        // 6 and 10 seconds.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditSwordsmen4", PathName = "EntryH3", EnemyNumber = 2, InitialDelay = 16.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
