/*
 * Defines round 1 of the colosseum missions. When the player is deployed, it registers five enemy
 * spawners on entry paths with staggered delays and then calls SetAllPlayerGroupsVisible(true).
 */
using UnityEngine;

public class ColosseumWave01 : ColosseumMission
{
    /// <summary>
    /// The EnemyNumber values below sum to 3+3+1+3+3 = 13, the same as this count.
    /// </summary>
    protected override int RequiredKills()
    {
        return 13;
    }
	
	/// <summary>
	/// Returns RequiredKills, so medium difficulty asks for the same 13 kills.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 1;
    }
 
    protected override void OnPlayerDeployed()
    {
        // Delays run 2, 4, 6, 10 and 15 seconds. EntryH2 is used three times, twice with
        // PathReversed set.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditSwordsmen4", PathName = "EntryH1", EnemyNumber = 3, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "WolvesWithBanditHandler4", PathName = "EntryH3", EnemyNumber = 3, InitialDelay = 4.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic4", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 6.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "BanditSwordsmen4", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 10.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "WolvesWithBanditHandler4", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 15.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
