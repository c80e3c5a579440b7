/*
 * Builds round 9 from three timed pairs: swordsmen on EntryV2 at 2 seconds, alchemists on EntryH2
 * at 6 seconds, and swordsmen on EntryH1 and EntryH3 at 13 seconds. Each pair has one PathReversed
 * spawner.
 */
using UnityEngine;

public class ColosseumWave09 : ColosseumMission
{
    /// <summary>
    /// EnemyNumber totals 2+2+1+1+2+2 = 10, equal to this value.
    /// </summary>
    protected override int RequiredKills()
    {
        return 10;
    }
	
	/// <summary>
	/// Medium difficulty returns the same 10.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 9;
    }
    
    protected override void OnPlayerDeployed()
    {
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryV2", EnemyNumber = 2, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryV2", EnemyNumber = 2, InitialDelay = 2.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic4", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 6.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic4", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 6.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        // The last pair splits across two paths, EntryH1 forward and EntryH3 reversed, while the
        // earlier pairs each share one path.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryH1", EnemyNumber = 2, InitialDelay = 13.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryH3", EnemyNumber = 2, InitialDelay = 13.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
