/*
 * Runs a destroy-objects page whose objective is a barricade, with Emelia's survival as the
 * secondary objective and a 2-second delay before completion. Setup caches three fire-point paths
 * and deploys three bomb towers, each beside a heavy swordsman, plus a health box, a patrol, a
 * campfire obstacle and three sentries. Trigger colliders entered by player allies push towers
 * into FireAtPoint or pop them back out, and both success and failure pop all three towers. Update
 * waits for the barricade's first damage, then spawns a random archer or swordsmen group on
 * "Bush1" every 10 seconds of game time for six waves.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMissionLostForest02 : DestroyObjectsMission
{	
    private const string CampfireObject1 = "_questCampfire";
	private const string _PATROL = "_questPatrol1";
	private const string _SENTRY_1 = "_questSentry1";
	private const string _SENTRY_2 = "_questSentry2";
	private const string _SENTRY_3 = "_questSentry3";
	
    CombatEntity BombTower1;
    CombatPath firePoints1;
	
    CombatEntity BombTower2;
    CombatPath firePoints2;	
	
	CombatEntity BombTower3;
    CombatPath firePoints3;

    CombatEntity barricade;

    /// <summary>
    /// Set once the barricade first takes damage and never cleared; it marks that reinforcement
    /// waves have started, not that any have spawned.
    /// </summary>
    private bool reinforcementsSpawned = false;
    private float m_timer = 0.0f;
    private int reinforcementCount = 0;
    private int EnemyType = -1;

	List<string> m_emelia = new List<string>{ "Emelia" };

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BARRICADE_NAME");
    }

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_emelia;
	}

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

		// Get our firePoints
        firePoints1 = m_currentPage.GetPathByName("_questBombTowerFire1");
        firePoints2 = m_currentPage.GetPathByName("_questBombTowerFire2");
        firePoints3 = m_currentPage.GetPathByName("_questBombTowerFire3");

        DeployEnemy("HealthBox", "ObjectSmall4", false, GetMission().GetEnemyLevel());
		
        // The barricade's level is the mission's enemy level plus 5, and its health is what starts
        // the reinforcements in Update.
        barricade = CreateDestroyableUnit("SwampBarricade", "_questBarricade", GetMission().GetEnemyLevel() + 5, StringLocalisation.Localise("STRING_DESTROY_BARRICADE"), ObjectiveType.DestroyObject);

        BombTower1 = DeployEnemy( new EnemyConfig { CharID = "AlchemistTowerMedium", PathName = "ObjectLarge1", Alliance = CombatAlliance.Enemy });
        DeployEnemy( new EnemyConfig { CharID = "HeavySwordsmanMedium", PathName = "ObjectSmall1", Alliance = CombatAlliance.Enemy });
		
        BombTower2 = DeployEnemy( new EnemyConfig { CharID = "AlchemistTowerMedium", PathName = "ObjectLarge2", Alliance = CombatAlliance.Enemy });
        DeployEnemy( new EnemyConfig { CharID = "HeavySwordsmanMedium", PathName = "ObjectSmall2", Alliance = CombatAlliance.Enemy });

        BombTower3 = DeployEnemy( new EnemyConfig { CharID = "AlchemistTowerMedium", PathName = "ObjectLarge6", Alliance = CombatAlliance.Enemy });
        DeployEnemy( new EnemyConfig { CharID = "HeavySwordsmanMedium", PathName = "ObjectSmall6", Alliance = CombatAlliance.Enemy });

        CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", PathName=_PATROL, EnemyNumber=3} );	
		
		// Make sure we don't spawn directly near barricade, deploy random campfire on path near by
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), CampfireObject1, 1);

        CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", PathName=_SENTRY_1} );
        CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3", PathName=_SENTRY_2} );
        CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic2", PathName=_SENTRY_3} );
    }

    public override void OnEntityEntered( CombatEntity entity, string collider )
    {
		base.OnEntityEntered(entity, collider);
        if (entity.IsPlayerAlly)
        {	
			// The state and IsAlive checks keep a dead tower, or one already firing, from getting
			// a second FireAtPoint pushed on top.
			if( collider == "_questTower3Activate" && BombTower3.CurrentState!=CombatState.FireAtPoint && BombTower3.IsAlive )
			{
				BombTower3.Push( CombatState.FireAtPoint, new CombatStateFireAtPointParams( firePoints3 ) );
			}
			
			// Pops only when the tower is currently in FireAtPoint, so a tower in any other state
			// is left alone.
			if( collider == "_questTower3Passive" && BombTower3.CurrentState==CombatState.FireAtPoint )
			{
				BombTower3.Pop();
			}
			
			// This one collider starts towers 2 and 1 together, each with its own fire-point path;
			// tower 3 has its own activate trigger.
			if( collider == "_questTower1Activate" )
			{
                if (BombTower2.CurrentState != CombatState.FireAtPoint && BombTower2.IsAlive)
                {
                    BombTower2.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints2));
                }

                if (BombTower1.CurrentState != CombatState.FireAtPoint && BombTower1.IsAlive)
                {
                    BombTower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
                }
			}
			
			if( collider == "_questTower2Passive" && BombTower2.CurrentState==CombatState.FireAtPoint )
			{
				BombTower2.Pop();
			}
			
			if( collider == "_questTower1Passive" && BombTower1.CurrentState==CombatState.FireAtPoint )
			{
				BombTower1.Pop();
			}
        }
    }

    public override void OnMissionSuccess()
    {
		base.OnMissionSuccess();

        // Each tower that is still assigned gets one Pop here, without the FireAtPoint check that
        // the triggers use.
        if (BombTower1 != null)
        {
            BombTower1.Pop();
        }

        if (BombTower2 != null)
        {
            BombTower2.Pop();
        }

        if (BombTower3 != null)
        {
            BombTower3.Pop();
        }
    }

    public override void OnMissionFailed()
    {
		base.OnMissionFailed();

        if (BombTower1 != null)
        {
            BombTower1.Pop();
        }

        if (BombTower2 != null)
        {
            BombTower2.Pop();
        }

        if (BombTower3 != null)
        {
            BombTower3.Pop();
        }
    }

    protected void Update()
    {
        if (!reinforcementsSpawned)
        {
            // Have reinforcements spawned by the reward point
            if (barricade.GetHealthNormalised() < 1.0f)
            {
                // The barricade was attacked, so reinforcements can spawn
                reinforcementsSpawned = true;
            }
        }

        // Spawn Reinforcements
        if (reinforcementsSpawned)
        {            
            // Spawn new reinforcements every 10 seconds
            m_timer += App.Instance.GameTimer.GetDeltaTime();
         
            // The count is tested before it is incremented, so values 0 through 5 pass: that gives
            // six waves, with the sixth raising the count to 6 and ending spawning. The timer
            // keeps accumulating after that.
            if (reinforcementCount <= 5)
            {
                if (m_timer >= 10.0f) // 10 seconds
                {
                    // Resetting to zero drops any overshoot; for example, if the timer reads 10.03
                    // seconds, the next wave still needs a full 10 more.
                    m_timer = 0.0f; // Reset timer
                    reinforcementCount++; // Incremenet our wave count

                    // Pick a random enemy group
                    EnemyType = FGRandom.GetRandomInt(1, 2);

                    // Spawn enemies
                    switch (EnemyType)
                    {
                        case 1: // Archer
                            // Archer waves bring 3 units and swordsman waves 4, each on "Bush1"
                            // with PathReversed picked at random.
                            CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", EnemyNumber = 3, PathReversed = FGRandom.GetRandomBool(), PathName = "Bush1"} );		
                            break;

                        case 2: // Swordsmen
                            CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3", EnemyNumber = 4, PathReversed = FGRandom.GetRandomBool(), PathName = "Bush1"} );
                            break;
                    }
                }
            }
        }
    }
}
