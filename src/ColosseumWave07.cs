/*
 * Sets up round 7 with four spawners of the same SwordsmenBasicWithArchers4 group. A forward and
 * reversed pair comes on EntryH1 at 2 seconds and another pair on EntryV2 at 8 seconds, then
 * player groups are shown.
 */
using UnityEngine;

public class ColosseumWave07 : ColosseumMission
{
    /// <summary>
    /// Four spawners with EnemyNumber 3 give 4 × 3 = 12.
    /// </summary>
    protected override int RequiredKills()
    {
        return 12;
    }
	
	/// <summary>
	/// Medium difficulty reuses the 12.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 7;
    }
    
    protected override void OnPlayerDeployed()
    {
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers4", PathName = "EntryH1", EnemyNumber = 3, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        // Mirrors the spawner above with the same group, path and delay, but with PathReversed
        // set.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers4", PathName = "EntryH1", EnemyNumber = 3, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy, PathReversed = true });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers4", PathName = "EntryV2", EnemyNumber = 3, InitialDelay = 8.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers4", PathName = "EntryV2", EnemyNumber = 3, InitialDelay = 8.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
