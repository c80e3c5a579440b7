/*
 * Defines round 8. Dogs arrive first on EntryV2, and archers and one alchemist group follow on
 * EntryH1, EntryH2 and EntryH3 between 5 and 8 seconds, before player groups are made visible.
 */
using UnityEngine;

public class ColosseumWave08 : ColosseumMission
{
    /// <summary>
    /// EnemyNumber adds up to 6+2+1+2 = 11.
    /// </summary>
    protected override int RequiredKills()
    {
        return 11;
    }
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 8;
    }
    
    protected override void OnPlayerDeployed()
    {
		this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Dogs", PathName = "EntryV2", EnemyNumber = 6, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH1", EnemyNumber = 2, InitialDelay = 5.0f, Alliance = CombatAlliance.Enemy });
        // Declared before the EntryH2 archers, yet its 8-second delay is later than their 5
        // seconds.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic2", PathName = "EntryH3", EnemyNumber = 1, InitialDelay = 8.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 5.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
