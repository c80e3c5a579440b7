/*
 * Runs a defeat-one-target page whose target is a heavy swordsman on the boss path, registered as
 * the main enemy with a marker. Setup also adds wildlife, two archer roadblocks, health boxes, a
 * campfire obstacle and a tent. Player allies entering "Upper" start a three-group ambush once,
 * and entering the tent trigger starts two support groups. OnGroupDestroyed marks ambush groups as
 * destroyed and sends a second wave once all three are gone. It also replaces each support group
 * whenever it falls. Every spawner ID field uses -1 to mean not yet created.
 */
using UnityEngine;

public class QuestMissionLogHollow02 : KillEnemyMission
{
	private const string SPAWNER_BOSS = "_MissionBoss";
    const string Wave1_Spawner_1 = "_MissionBush1";
    const string Wave1_Spawner_2 = "Road1";
	const string Wave1_Spawner_3 = "_MissionBush2";
    const string Wave2_Spawner_1 = "Bush2";
	const string Wave2_Spawner_2 = "Bush2";
    const string CampfireObject = "Campfire";
	
	private const string TUTORIAL_BOX_1 = "ObjectSmall2";
	private const string TUTORIAL_BOX_2 = "_MissionObjectSmall1";
	private const string _ARCHER_1 = "_MissionArcherBush1";
	private const string _ARCHER_2 = "_MissionArcherBush2";
	private const string _ENEMY_SUPPORT_1 = "_MissionTent";

    /// <summary>
    /// Each ambush ID pairs with a destroyed flag; the flags are only ever set to true and never
    /// cleared.
    /// </summary>
    int m_ambushWave1_1ID = -1;
	bool m_ambushWave1_1IDestroyed = false;
    int m_ambushWave1_2ID = -1;
	bool m_ambushWave1_2IDestroyed = false;
    int m_ambushWave1_3ID = -1;
    bool m_ambushWave1_3IDestroyed = false;
	int m_ambushWave2_1ID = -1;
	int m_ambushWave2_2ID = -1;
	int m_heavySwordsmanID = -1;
	int m_bossSupport1ID = -1;
	int m_bossSupport2ID = -1;
	
	protected override string GetEnemyNameID()
	{
		return "STRING_MISSION_TARGET_HEAVY_SWORDSMAN";
	}
	
	protected override string GetProgressStringID()
	{
		return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DEFEAT_HEAVY");
	}
	
	protected override void OnMissionSetup()
	{	
		base.OnMissionSetup();
		
		// Spawn the boss
		m_heavySwordsmanID = CreateSpawner( "HeavySwordsmenBasic2", SPAWNER_BOSS, false, GetMission().GetEnemyLevel(), 1 );
		SetMainEnemySpawnerID( m_heavySwordsmanID, StringLocalisation.Localise( "STRING_MISSION_TARGET_MARKER" ), true );

		// Spawn our rabbits/deer
		CreateSpawner( "Rabbits", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 1 );
		CreateSpawner( "Deer", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 1 );
		
		// Spawn our roadblock
		CreateSpawner("ArchersBasic1", _ARCHER_1, false, GetMission().GetEnemyLevel(), 2, 5.0f);
		CreateSpawner("ArchersBasic1", _ARCHER_2, false, GetMission().GetEnemyLevel(), 2, 22.0f);

		// Place in our health box
		DeployEnemy("HealthBox", TUTORIAL_BOX_1, false, GetMission().GetEnemyLevel());
		DeployEnemy("HealthBox", TUTORIAL_BOX_2, false, GetMission().GetEnemyLevel());

		// Spawn our campfire
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), CampfireObject, 1 );
		
		// Spawn our tent
		DeployEnemy("Tent", _ENEMY_SUPPORT_1, false, GetMission().GetEnemyLevel());
	}

    public override void OnEntityEntered( CombatEntity entity, string collider )
    {
        if ( entity.IsPlayerAlly )
        {         
			if (collider == "Upper")
			{
				// We want to trigger our first ambush
				if (m_ambushWave1_1ID == -1 && m_ambushWave1_2ID == -1)
				{		
					m_ambushWave1_1ID = CreateSpawner("SwordsmenBasic1", Wave1_Spawner_1, false, GetMission().GetEnemyLevel(), 1);
					m_ambushWave1_2ID = CreateSpawner("SwordsmenBasic1", Wave1_Spawner_2, false, GetMission().GetEnemyLevel(), 1);
					m_ambushWave1_3ID = CreateSpawner("SwordsmenBasic1", Wave1_Spawner_3, false, GetMission().GetEnemyLevel(), 1);
				}
			}
			
			// Triggered when players near tent, so we spawn a second wave during the base fight
			if (collider == "_QuestMissionTent")
			{
				// Only the first support ID is tested; it never returns to -1 because each respawn
				// stores a new ID, so the tent trigger starts support once.
				if (m_bossSupport1ID == -1)
				{				
					m_bossSupport1ID = CreateSpawner("SwordsmenBasic1", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 1, 5);
					m_bossSupport2ID = CreateSpawner("SwordsmenBasic1", Wave1_Spawner_1, false, GetMission().GetEnemyLevel(), 1, 10);
				}
			}
		}
	}
	
	public override void OnGroupDestroyed( int spawnerID, int fledMembers )
	{
		base.OnGroupDestroyed( spawnerID, fledMembers );

        if (spawnerID == m_ambushWave1_1ID)
        {
        	m_ambushWave1_1IDestroyed = true;
        }
		
		if (spawnerID == m_ambushWave1_2ID)
		{
			m_ambushWave1_2IDestroyed = true;
		}

        if (spawnerID == m_ambushWave1_3ID)
        {
            m_ambushWave1_3IDestroyed = true;
        }
		
		// If all three groups killed, spawn two more to stop camping
		if (m_ambushWave1_1IDestroyed && m_ambushWave1_2IDestroyed && m_ambushWave1_3IDestroyed)
		{
			// This check runs again on every later group loss once all three flags are set, and
			// the -1 guard keeps the second wave to a single spawn.
			if (m_ambushWave2_1ID == -1 && m_ambushWave2_2ID == -1)
			{
				m_ambushWave2_1ID = CreateSpawner("ArchersBasic1", Wave2_Spawner_1, false, GetMission().GetEnemyLevel(), 1, 6.0f);
				// Uses the same "Bush2" path as the archers, since Wave2_Spawner_1 and
				// Wave2_Spawner_2 hold the same name.
				m_ambushWave2_2ID = CreateSpawner("SwordsmenBasic1", Wave2_Spawner_2, true, GetMission().GetEnemyLevel(), 1, 12.0f);
			}
		}
		
		// We respawn support for ambush near bosses tent while they are in camp
		if (spawnerID == m_bossSupport1ID)
		{			
			// Storing the new ID means the replacement's own destruction matches here again, so
			// support keeps returning for as long as these groups are killed; the respawn passes
			// 10.0f where the first spawn passed 5.
			m_bossSupport1ID = CreateSpawner("SwordsmenBasic1", ECombatPathType.Road, false, GetMission().GetEnemyLevel(), 1, 10.0f);
		}
		
		// We respawn support for ambush near bosses tent while they are in camp
		if (spawnerID == m_bossSupport2ID)
		{
			m_bossSupport2ID = CreateSpawner("SwordsmenBasic1", Wave1_Spawner_1, false, GetMission().GetEnemyLevel(), 1, 16.0f);
		}
    }
}
