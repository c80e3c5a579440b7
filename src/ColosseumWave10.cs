/*
 * Sets up round 10. A single DarkKnightGroup spawner runs on EntryV2 with no InitialDelay given,
 * then six archer spawners of one each come in pairs at 20, 30 and 40 seconds, and player groups
 * are made visible.
 */
using UnityEngine;

public class ColosseumWave10 : ColosseumMission
{
    /// <summary>
    /// One dark knight spawner plus six archer spawners, all with EnemyNumber 1, give 1 + 6 = 7.
    /// </summary>
    protected override int RequiredKills()
    {
        return 7;
    }
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 10;
    }
    
    protected override void OnPlayerDeployed()
    {
        // No InitialDelay is assigned, so this spawner takes whatever default SpawnConfig gives
        // that field. In this wave, IsRunning is set only here.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "DarkKnightGroup", PathName = "EntryV2", EnemyNumber = 1, Alliance = CombatAlliance.Enemy, IsRunning = true });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH1", EnemyNumber = 1, InitialDelay = 20f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH1", EnemyNumber = 1, InitialDelay = 20f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        // The 30-second pair uses EntryH2, while the pairs at 20 and 40 seconds both use EntryH1.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 30f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH2", EnemyNumber = 1, InitialDelay = 30f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH1", EnemyNumber = 1, InitialDelay = 40f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "ArchersBasic4", PathName = "EntryH1", EnemyNumber = 1, InitialDelay = 40f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
