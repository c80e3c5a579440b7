/*
 * Defines round 6. Setup places two ArcheryTowerHard enemies on ObjectLarge3 and ObjectLarge1, and
 * on deployment three spawners add swordsmen and alchemists before player groups are made visible.
 */
using UnityEngine;

public class ColosseumWave06 : ColosseumMission
{
    protected override int RequiredKills()
    {
        // The spawners' EnemyNumber sum is 3+3+2 = 8. Together with the two towers deployed in
        // setup, that makes 10, the value returned.
        return 10;
    }
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return this.RequiredKills();
	}
	
    protected override int Round()
    {
        return 6;
    }
    
   	protected override void OnMissionSetup()
	{
		// The base setup runs before the two towers are deployed.
		base.OnMissionSetup ();
		
		this.DeployEnemy (new EnemyConfig() { CharID = "ArcheryTowerHard", PathName = "ObjectLarge3", Alliance = CombatAlliance.Enemy });
        this.DeployEnemy (new EnemyConfig() { CharID = "ArcheryTowerHard", PathName = "ObjectLarge1", Alliance = CombatAlliance.Enemy });
	}
	
    protected override void OnPlayerDeployed()
    {
        // The two swordsman spawners share EntryH2 and a 2-second delay, and one of them sets
        // PathReversed.
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 2.0f, Alliance = CombatAlliance.Enemy });
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "SwordsmenBasic4", PathName = "EntryH2", EnemyNumber = 3, InitialDelay = 2.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
		this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "AlchemistBasic2", PathName = "EntryH1", EnemyNumber = 2, InitialDelay = 8.0f, PathReversed = true, Alliance = CombatAlliance.Enemy });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
