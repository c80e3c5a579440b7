/*
 * Sets up round 5 with bears. One DarkBears group comes on EntryV2 at 8 seconds, and Bears groups
 * come on EntryH2 in forward and reversed pairs at 2 and 35 seconds, before player groups are
 * shown.
 */
using UnityEngine;

public class ColosseumWave05 : ColosseumMission
{
    /// <summary>
    /// EnemyNumber sums to 1+2+2+2+2 = 9, matching this count.
    /// </summary>
    protected override int RequiredKills()
    {
        return 9;
    }
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 5;
    }
    
    protected override void OnPlayerDeployed()
    {
		// Listed first, though its 8-second delay falls between the 2-second and 35-second pairs
		// below.
		this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "DarkBears", PathName = "EntryV2", EnemyNumber = 1, InitialDelay = 8.0f, Alliance = CombatAlliance.Enemy });
        // Each pair shares group, path and delay and differs only in PathReversed.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Bears", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Bears", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 2.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Bears", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 35.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Bears", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 35.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
