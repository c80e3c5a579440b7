/*
 * Runs a mission won by killing every elite leader rather than reaching a kill count.
 * OnMissionSetup places two or three leaders and one or two tents by difficulty, plus patrols and
 * sentries. Each leader gets a marker, a defense bonus and an archer escort sized by difficulty.
 * OnEntityDestroyed counts dead leaders and turns each destroyed tent into a new leader with its
 * own escort and marker. The mission completes when every leader in LeadersToKill is dead and no
 * tent is left.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Kill Enemy Leaders.
/// Elite leaders guarded by archer escorts must be killed.
/// Destroying a tent reveals another leader with its own escort.
/// The mission completes once every leader is dead and no tents remain.
/// </summary>
public class DynamicMissionKillEnemyLeaders : KillEnemiesMission
{    
    private List<CombatEntity>  Tents = new List<CombatEntity>();
    /// <summary>
    /// LeadersKilled gains each leader that dies; LeadersToKill grows when a tent yields a new
    /// leader.
    /// </summary>
    private List<CombatEntity>  LeadersKilled = new List<CombatEntity>();
    private List<CombatEntity>  LeadersToKill = new List<CombatEntity>();
    private int			        MissionDifficulty;             
    
    public DynamicMissionKillEnemyLeaders() { }
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {        
        // Zero kills are requested because completion comes from OnEntityDestroyed calling
        // TriggerMissionComplete.
        return 0;
    }
    
    protected override float DelayMissionCompleteTime()
    {
        return 2;
    }
    
    protected override string GetAreaProgress()
    {
        // The total adds the tents because each tent becomes one leader. At difficulty 2 it starts
        // at 0/4 (two leaders, two tents), and it stays 4 as tents convert, since a leader is
        // added before the tent is removed.
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ENEMY_LEADERS") + ": " + string.Format("{0}/{1}", LeadersKilled.Count, LeadersToKill.Count + Tents.Count);
    }
    
    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ENEMY_LEADERS");
    }
    
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Cached once so setup and later tent conversions use the same escort size.
        MissionDifficulty = GetMissionDifficulty();

		LeadersToKill.Add(DeployEnemy(new EnemyConfig() { CharID = "HeavySwordsmanElite", PathName = "ObjectLarge2" }));
		LeadersToKill.Add(DeployEnemy(new EnemyConfig() { CharID = "HeavySwordsmanElite", PathName = "ObjectLarge6" }));
        Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge4" }));
		// Difficulty 1 gives two leaders and one tent, 2 adds a second tent, and 3 or more adds a
		// third leader.
		if (MissionDifficulty > 1)
		{
			Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge1" }));
		}

		if (MissionDifficulty > 2)
		{
			LeadersToKill.Add(DeployEnemy(new EnemyConfig() { CharID = "HeavySwordsmanElite", PathName = "ObjectLarge3" }));
		}

        CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "AttackDogsWithHandler", PathType = ECombatPathType.Road, EnemyNumber = 3, TotalGroupsToSpawn = 10, SpawnDelay = 50, InitialDelay = 3 });
        CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry8", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2" });
        CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry3" });
        CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4" });

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        foreach (CombatEntity leader in LeadersToKill)
        {
            AddMarker(leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, true);
            IncreaseLeaderStats(leader);                        
            // The escort follows the leader's own path; difficulty 2 gives EnemyNumber 3.
            CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "ArchersWithEscort", PathName = leader.Path.name, EnemyNumber = MissionDifficulty + 1 });            
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
		// IsDead filters out destroyed entities that did not die, so they neither count as kills
		// nor convert tents.
		if (entity.IsDead && LeadersToKill.Contains(entity))
		{
            LeadersKilled.Add(entity);

            // Checked only when a leader dies. A tent destroyed after all current leaders are dead
            // still adds a new leader, so completion waits for that one.
            if (LeadersKilled.Count == LeadersToKill.Count && Tents.Count == 0)
            {
                TriggerMissionComplete();
            }
        }

        if (entity.IsDead && Tents.Contains(entity))
        {   
            // The new leader stands on the destroyed tent's path, and its escort uses the same
            // path.
            LeadersToKill.Add(DeployEnemy(new EnemyConfig() { CharID = "HeavySwordsmanElite", PathName = entity.Path.name }));
			CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersWithEscort", PathName = entity.Path.name, EnemyNumber = MissionDifficulty + 1});
            // Count - 1 is the leader just added above, so these lines must stay directly after
            // the Add.
            AddMarker(LeadersToKill[LeadersToKill.Count - 1], StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, true);
            IncreaseLeaderStats(LeadersToKill[LeadersToKill.Count - 1]);            

            // Removing the tent after adding its leader keeps LeadersToKill.Count + Tents.Count
            // unchanged for the progress string.
            Tents.Remove(entity);		
        }
    }

    private void IncreaseLeaderStats(CombatEntity entity)
    {
		// Adds a 0.6 Defense stat bonus to every leader, both from setup and from tents.
		entity.CurrentData.AddStatBonus(StatType.Defense, 0.6f);
    }
}
