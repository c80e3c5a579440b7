/*
 * Runs a silver-collection mission. Setup places dead-villager effects, wooden boxes, three frozen
 * villagers, three guards, patrols and sentries, plus a health box when TurkInMission is false,
 * and builds one silver reward used for every drop. The intro cutscene drops silver at each
 * villager and makes them flee. Afterwards, killed enemies and destroyed objects drop silver, and
 * each pickup call that includes silver adds 50 until 1000 completes the mission. Reinforcement
 * spawners are created once each: when all guards are dead, when the Patrol3 group dies and when
 * the Sentry6 group dies. Their group names take enemyDificulty as a suffix.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionTollBridge01 : EmptyMission
{

    private TreeCamera m_camera;
    /// <summary>
    /// Grows by m_silverAmount per qualifying pickup call, so reaching m_silverToCollect takes 1000
    /// / 50 = 20 such calls.
    /// </summary>
    private int m_silverCollected = 0;
	private List<CombatEntity> Guards = new List<CombatEntity>();
	private List<CombatEntity> Villagers = new List<CombatEntity>();
	/// <summary>
	/// Reinforcement spawner IDs; -1 means not yet created, and each check uses that to create its
	/// spawner only once.
	/// </summary>
	private int m_bush05= -1;
	private int m_bush03= -1;
	private int m_road= -1;
	private int m_patrol3 = -1;
	private int m_sentry6 = -1;
	/// <summary>
	/// A single reward object shared by all silver drops, built in setup with m_silverAmount.
	/// </summary>
	private MissionReward mReward;
	private CombatEntity m_healthBox;
	private int m_silverAmount = 50;
	private int m_silverToCollect = 1000;
	/// <summary>
	/// Suffix for reinforcement group names, e.g. "ArchersWithEscort" + 2 gives
	/// "ArchersWithEscort2". It becomes 3 when no "Sara" entity is found at deployment.
	/// </summary>
	private int enemyDificulty = 2;
	
	public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

	protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_COLLECT_SILVER") + ": " + m_silverCollected + "/" + m_silverToCollect;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_STOLEN_SILVER_OBJECTIVE");
    }
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		 m_camera = m_combatController.CombatCamera;
		
		SpawnParticle( "sfx_part_DeadVillager" , "ObjectLarge2" , 0);
		SpawnParticle( "sfx_part_DeadVillager" , "ObjectSmall3" , 0);
		SpawnParticle( "sfx_part_DeadVillager" , "ObjectSmall4" , 0);
		
		//spawn objects 
		DeployEnemy(new EnemyConfig() { CharID = "WoodBox", PathName = "ObjectSmall2" });
		DeployEnemy(new EnemyConfig() { CharID = "WoodBox", PathName = "ObjectSmall5" });
		
		//villagers
		Villagers.Add(DeployEnemy( new EnemyConfig() { CharID = "VillagerFemale", PathName = "_QVillager01" } ));
		Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemale", PathName = "_QVillager02" }));
		Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemale", PathName = "_QVillager03" }));
		
		//guards
		Guards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QEnemy01"} ));
		Guards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QEnemy02"} ));
		Guards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QEnemy03"} ));

       // Villagers are made invisible, get no behaviour and only breathe, so they stay passive
       // until the cutscene makes them flee.
       foreach(CombatEntity v in Villagers)
	   {
	     v.IsInvisible = true;
		 v.Behaviour = CombatBehaviour.None;
		 v.Controller.PlayAnimation("Breath");
	   }

		//Create Independent Spawners
		
        //Create patrol.
        m_patrol3 = CreateSpawner( new SpawnConfig() { EnemyGroupName = "AlchemistsWithEscort3", PathName = "Patrol3" , EnemyNumber = 3});
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers3", PathName = "Patrol4r"  , EnemyNumber = 3});
		//sentrinels
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry10"  , EnemyNumber = 1});
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "HeavySwordsmenBasic3", PathName = "Sentry9"  , EnemyNumber = 1});
		m_sentry6 = CreateSpawner( new SpawnConfig() { EnemyGroupName = "HeavySwordsmenBasic3", PathName = "Sentry6"  , EnemyNumber = 1});
		
		
		if (!TurkInMission())
		{
			// Stored so that its destruction is excluded from silver drops. When Turk is present
			// it stays null.
			m_healthBox = DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall1" });
		}
		
		mReward = new MissionReward(0 , RewardType.Silver , GetMission().DifficultyLevel ,true , m_silverAmount);
		mReward.rewardID = "Silver1_00";
		
	}
	
	protected override void OnPlayerDeployed()
    {
		StartCoroutine(IntroCutscene());
		
		//check turk
		CombatEntity turk = m_combatController.GetEntity("Sara", CombatEntityType.Human);
		if (turk == null) 
	    {
		enemyDificulty = 3;
	    }
		
    }
	
	private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.DisableHUD();

        m_camera.PointTo( new Vector3(0, 0, 1162) , false, true, 2f);
        yield return new WaitForSeconds(2f);

        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE1_INTRO_01"),StringLocalisation.Localise("STRING_NAME_TAX_COLLECTOR") , "ui_portrait_sheriffsmenA"));
        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE1_INTRO_02"), "VillagerFemale" ) );
        foreach( CombatEntity v in Villagers )
	   {
	     // Every villager drops the shared silver reward and then switches to fleeing.
	     CombatController.GetInstance().LootManager.DropLoot(v, mReward, false);
		 v.PushOnDefaultOrSwapState(CombatState.Fleeing);
	   }


        // The camera target's z is the page's LimitZBegin minus half the camera's vertical size.
        m_camera.PointTo(  new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize())  , false, true, 1f);

        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE1_INTRO_03"), GetAliveHeroName()));

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription() , m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2f);


        m_combatController.PopStage();
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
		
		 if (entity.Alliance == CombatAlliance.Enemy)
		 {
			//chance to spawn silver
			if (entity.KilledBy != null)
			{
			// Values 0 to 4, and anything but 0 drops silver, so a killed enemy drops silver 4
			// times in 5. Enemies with no KilledBy never drop.
			int silverThreshold = (int)UnityEngine.Random.Range(0, 5);
			if (silverThreshold != 0)
			   {
			       //drop loot
				 CombatController.GetInstance().LootManager.DropLoot(entity, mReward, false);
			   }
			}
		 }
		
		//drop loot for silver  and health boxes
		if (entity.EntityType == CombatEntityType.DestroyableObject && entity != m_healthBox  )
		{
		 CombatController.GetInstance().LootManager.DropLoot(entity, mReward, false);
		}
		
		//remove from guard listhr
		if (Guards.Contains( entity ))
	     {
	        Guards.Remove(entity);
         }
		 
		 //spawn volunteers 
		if (Guards.Count == 0 && m_bush05 == -1 )
		{
			// Up to 4 groups of 3 with 30 between them.
			m_bush05 = CreateSpawner( new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers" + enemyDificulty ,
			PathName = "Bush5v" , EnemyNumber = 3, SpawnDelay = 30,
			TotalGroupsToSpawn = 4});
		}
	}
	
	//count silver
	 public override void OnLootsPicked(List<LootObject> objects)
    {
        base.OnLootsPicked(objects);

        foreach (LootObject o in objects)
        {
            if (o.rewardType == RewardType.Silver)
            {
				m_silverCollected += m_silverAmount;
                // The loop stops at the first silver object, so one call adds 50 however many
                // silver loots it contains.
                break;
            }
        }

        // Uses >= so a total above the target still completes the mission.
        if (m_silverCollected >= m_silverToCollect )
        {
            TriggerMissionComplete();
        }
    }
	
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		base.OnGroupDestroyed (spawnerID, fledMembers);
		
		// The Bush3v and road spawners each start only once, on the first destruction of the
		// Patrol3 or Sentry6 group.
		if (spawnerID == m_patrol3 && m_bush03 == -1)
		{
			m_bush03 = CreateSpawner( new SpawnConfig() { EnemyGroupName = "ArchersWithEscort" + enemyDificulty , PathName = "Bush3v" , PathReversed = true ,
			EnemyNumber = 3, InitialDelay = 3, SpawnDelay = 30, TotalGroupsToSpawn = 0});
		}
		
		if (spawnerID == m_sentry6 && m_road == -1 )
		{
		 m_road = CreateSpawner( new SpawnConfig() { EnemyGroupName = "ArchersWithEscort" + enemyDificulty  , PathType = ECombatPathType.Road ,
		 EnemyNumber = 2, InitialDelay = 2, SpawnDelay = 30, TotalGroupsToSpawn = 0} );
		}
	}

}
