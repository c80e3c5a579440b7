/*
 * Round 12 asks for one kill. Deployment creates one running Dogs spawner with EnemyNumber 1 on
 * EntryV2, then shows player groups.
 */
using UnityEngine;

public class ColosseumWave12 : ColosseumMission
{
  
    protected override int Round()
    {
        return 12;
    }
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return this.RequiredKills();
    }
    
    /// <summary>
    /// One, the same as the lone spawner's EnemyNumber.
    /// </summary>
    protected override int RequiredKills()
    {
        return 1;
    }
        
    protected override void OnPlayerDeployed()
    {   
        this.CreateSpawner (new SpawnConfig() { EnemyGroupName = "Dogs", PathName = "EntryV2", EnemyNumber = 1, Alliance = CombatAlliance.Enemy, IsRunning = true });
        
        this.SetAllPlayerGroupsVisible (true);
    }
}
