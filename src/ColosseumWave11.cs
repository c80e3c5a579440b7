/*
 * Defines round 11. Five spawners, each with IsRunning set, bring Snakes, Crocs and DarkWolves
 * groups between 3 and 10 seconds, then player groups are made visible.
 */
using UnityEngine;

public class ColosseumWave11 : ColosseumMission
{
  
    protected override int Round()
    {
        return 11;
    }
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// Returns RequiredKills, which is declared below, so medium difficulty needs the same 16.
		return this.RequiredKills();	
	}
	
    protected override int RequiredKills()
    {
        // EnemyNumber sums to 6+3+3+1+3 = 16.
        return 16;   
    }
    
    protected override void OnMissionSetup()
    {
        // Only calls the base setup, so this wave deploys no fixed enemies during setup.
        base.OnMissionSetup ();
    }
    
    
    protected override void OnPlayerDeployed()
    {
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Snakes", PathName = "EntryV2", EnemyNumber = 6, InitialDelay = 3.0f, Alliance = CombatAlliance.Enemy, IsRunning = true });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Crocs", PathName = "EntryV1", EnemyNumber = 3, InitialDelay = 3.0f, Alliance = CombatAlliance.Enemy, IsRunning = true });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Crocs", PathName = "EntryV3", EnemyNumber = 3, InitialDelay = 4.0f, Alliance = CombatAlliance.Enemy, IsRunning = true });
        // Two DarkWolves spawners share EntryH2: one with EnemyNumber 1 at 8 seconds and one with
        // 3 at 10 seconds.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "DarkWolves", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 8.0f, Alliance = CombatAlliance.Enemy, IsRunning = true });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "DarkWolves", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 10.0f, Alliance = CombatAlliance.Enemy, IsRunning = true });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
