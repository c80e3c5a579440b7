/*
 * Sets up round 2. Four spawners alternate heavy swordsmen and wolf-handler groups on entry paths,
 * starting at 2 seconds, before SetAllPlayerGroupsVisible(true) is called.
 */
using UnityEngine;

public class ColosseumWave02 : ColosseumMission
{	
    /// <summary>
    /// Matches the EnemyNumber sum 2+3+2+3 = 10 across the spawners below.
    /// </summary>
    protected override int RequiredKills()
    {
        return 10;
    }
	
	/// <summary>
	/// Medium difficulty reuses RequiredKills, giving 10.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 2;
    }
    
    protected override void OnPlayerDeployed()
    {
        // Delays step 2, 4, 8 and 10 seconds. Every spawner after this first one sets
        // PathReversed.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "HeavySwordsmenBasic4", PathName = "EntryH1", EnemyNumber = 2, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "WolvesWithBanditHandler4", PathName = "EntryH3", EnemyNumber = 3, InitialDelay = 4.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "HeavySwordsmenBasic4", PathName = "EntryH2", EnemyNumber = 2, InitialDelay = 8.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "WolvesWithBanditHandler4", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 10.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
