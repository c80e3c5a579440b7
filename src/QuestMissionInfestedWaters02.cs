/*
 * Runs a destroy-the-chest quest page with a scripted opening in which a sheriff character and a
 * horse-drawn cell cart move off while the camera pans, after which objectives are shown. Setup
 * places the chest objective, two barricades, towers and patrols. Update watches the barricades
 * and the chest; once one is damaged, its reinforcement site sends pairs of archer and swordsman
 * groups until it is destroyed. OnGroupDestroyed clears a site's alive flags by spawner ID so the
 * next pair can spawn, and adjusts two delay fields that all sites share. The bomb tower fires at
 * grenade targets between two trigger volumes, and the finish trigger also releases burrowers.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionInfestedWaters02 : DestroyObjectsMission
{
	/// <summary>
	/// Each barricade and the chest has its own reinforcement site: barricade01 uses Bush5,
	/// barricade02 Bush2v and the chest Road1.
	/// </summary>
	private CombatEntity barricade01;
	private CombatEntity barricade02;
	
	private CombatEntity chestObj;
	
	private CombatEntity bombTower01;
	
	private CombatEntity BlackThorne;
	
	private CombatPath firePoints1;
	
	private CombatEntity m_CartHorse;
	private CombatEntity m_CellCart;

    private TreeCamera m_camera;
	
	/// <summary>
	/// Initial delays in seconds for a wave's archer and swordsman groups, shared by all three
	/// sites. They rise to 6 and 5 after a site's group dies and return to 2 and 1 when a barricade
	/// or the chest is destroyed.
	/// </summary>
	private int spawnTime01 = 2;
	private int spawnTime02 = 1;
	
	/// <summary>
	/// Once a site's target is destroyed, its dead flag stops any further waves from that site.
	/// </summary>
	private bool barricadeDead01;
	private bool barricadeDead02;
	private bool chestDead01;
	/// <summary>
	/// One pair of flags per site: a new wave spawns only after both groups of the previous one
	/// have been destroyed.
	/// </summary>
	private bool m_Archers01Alive;
	private bool m_Swordsman01Alive;
	private bool m_Archers02Alive;
	private bool m_Swordsman02Alive;
	private bool m_Archers03Alive;
	private bool m_Swordsman03Alive;
	/// <summary>
	/// Spawner IDs returned by CreateSpawner and matched in OnGroupDestroyed; -1 until the site's
	/// first wave.
	/// </summary>
	private int m_Archers01ID = -1;
	private int m_Swordsman01ID = -1;
	private int m_Archers02ID = -1;
	private int m_Swordsman02ID = -1;
	private int m_Archers03ID = -1;
	private int m_Swordsman03ID = -1;
	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}
	
	/// <summary>
	/// Objectives are held back; Intro sets the SHOWOBJECTIVES stage when the cutscene ends.
	/// </summary>
	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		StartCoroutine(Intro());
		
		// Player groups stay hidden while the intro cutscene plays.
		SetAllPlayerGroupsVisible(false);
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		
		SpawnParticle("sfx_part_FireBig", "_questFire1", 0);
		SpawnParticle("sfx_part_FireBig", "_questFire2", 0);
		SpawnParticle("sfx_part_FireBig", "_questFire3", 0);

		firePoints1 = m_currentPage.GetPathByName("_questGrenadeTargets");

        // The chest's level is the mission's enemy level plus 7; it is kept because damage to it
        // starts Road1 reinforcements and its death ends them.
        chestObj = CreateDestroyableUnit("WoodChest2", "_questChest01", GetMission().GetEnemyLevel() + 7, StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
		
		EnemyConfig barricadeEnemy_1 = new EnemyConfig();
		barricadeEnemy_1.CharID = "SwampBarricade";
		barricadeEnemy_1.PathName = "_questBlock01";
		barricade01 = DeployEnemy(barricadeEnemy_1);
		
		EnemyConfig barricadeEnemy_2 = new EnemyConfig();
		barricadeEnemy_2.CharID = "SwampBarricade";
		barricadeEnemy_2.PathName = "_questBlock02";
		barricade02 = DeployEnemy(barricadeEnemy_2);
		
		

		// Only the bomb tower is kept here; trigger volumes and damage push and pop its firing
		// state.
		EnemyConfig bomb_tower_config = new EnemyConfig();
		bomb_tower_config.CharID = "AlchemistTowerMedium";
		bomb_tower_config.PathName = "ObjectLarge4";
		bombTower01 = DeployEnemy(bomb_tower_config);

        EnemyConfig towerConfig = new EnemyConfig();
        towerConfig.CharID = "ArcheryTowerMedium";
        towerConfig.PathName = "ObjectLarge3";
        DeployEnemy(towerConfig);
		
        EnemyConfig healConfig = new EnemyConfig();
        healConfig.CharID = "HealthBox";
        healConfig.PathName = "ObjectSmall6";
        DeployEnemy(healConfig);

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
			

        SpawnConfig archers_sentry_1_config = new SpawnConfig();
        archers_sentry_1_config.EnemyGroupName = "ArchersBasic3";
        archers_sentry_1_config.PathName = "Sentry1";
        archers_sentry_1_config.EnemyNumber = 1;
        archers_sentry_1_config.PathReversed = false;
        CreateSpawner(archers_sentry_1_config);

        SpawnConfig swordsmen_sentry_2_config = new SpawnConfig();
        swordsmen_sentry_2_config.EnemyGroupName = "SwordsmenBasic3";
        swordsmen_sentry_2_config.PathName = "Sentry2";
        swordsmen_sentry_2_config.EnemyNumber = 1;
        swordsmen_sentry_2_config.PathReversed = false;
        CreateSpawner(swordsmen_sentry_2_config);

        SpawnConfig archer_sentry_3_config = new SpawnConfig();
        archer_sentry_3_config.EnemyGroupName = "ArchersBasic3";
        archer_sentry_3_config.PathName = "Sentry3";
        archer_sentry_3_config.EnemyNumber = 1;
        archer_sentry_3_config.PathReversed = false;
        CreateSpawner(archer_sentry_3_config);

        SpawnConfig sword_sentry_4_config = new SpawnConfig();
        sword_sentry_4_config.EnemyGroupName = "SwordsmenBasic3";
        sword_sentry_4_config.PathName = "Sentry4";
        sword_sentry_4_config.EnemyNumber = 1;
        sword_sentry_4_config.PathReversed = false;
        CreateSpawner(sword_sentry_4_config);

        SpawnConfig swordsman_archer_left_config = new SpawnConfig();
        swordsman_archer_left_config.EnemyGroupName = "SwordsmenBasicWithArchers3";
        swordsman_archer_left_config.PathName = "_questPatroll";
        swordsman_archer_left_config.EnemyNumber = 3;
        swordsman_archer_left_config.PathReversed = false;
        CreateSpawner(swordsman_archer_left_config);
		
		

		EnemyConfig blackThornConfig = new EnemyConfig();
		blackThornConfig.CharID = "SheriffBlackthorne";
		blackThornConfig.PathName = "_questBlackthorn01";
		BlackThorne = DeployEnemy(blackThornConfig);
		
		// Horse and cart are deployed on the enemy side, face north and are joined with
		// AttachEntity; Intro moves the cart along the sheriff's path and turns the horse north
		// again.
		EnemyConfig CartHorseConfig = new EnemyConfig();
		CartHorseConfig.CharID = "AnimalHorse";
		CartHorseConfig.PathName = "_questCartHorse";
		CartHorseConfig.Alliance = CombatAlliance.Enemy;
		m_CartHorse = DeployEnemy(CartHorseConfig);
		m_CartHorse.Controller.OverrideDirection(OscarDirection.N);
		m_CartHorse.Controller.PlayAnimation("Idle");
		
		EnemyConfig CellCartConfig = new EnemyConfig();
		CellCartConfig.CharID = "ObstacleCellCart";
		CellCartConfig.PathName = "_questCellCart";
		CellCartConfig.Alliance = CombatAlliance.Enemy;
		m_CellCart = DeployEnemy(CellCartConfig);
		m_CellCart.Controller.OverrideDirection(OscarDirection.N);
		
		AttachEntity(m_CellCart, m_CartHorse, true);
		
		// The camera starts on the sheriff so the intro opens on him.
		m_camera.PointTo(BlackThorne.transform.position, false, true, 2f);
	}

	/// Update method called every frame
	protected virtual void Update()
	{	
		// Health is checked every frame; the spawn methods' flags make each damaged site start
		// only one wave at a time.
		if (barricade01.GetHealthNormalised() < 1)
		{
			StartSpawningReinforcements01();
		}
		
		if (barricade02.GetHealthNormalised() < 1)
		{
			StartSpawningReinforcements02();
		}

		if (chestObj.GetHealthNormalised() < 1)
		{
			StartSpawningReinforcements03();
		}
		
		// Damage while firing stops the tower; the finish trigger then finds it no longer firing
		// and releases no burrowers.
		if (bombTower01.GetHealthNormalised() < 1 && bombTower01.CurrentState == CombatState.FireAtPoint)
		{
			bombTower01.Pop();
		}
	}
	
	/// <summary>
	/// Starts a barricade01 wave on Bush5 with the current shared delays; both alive flags are set
	/// before spawning, so the next frame's call does nothing.
	/// </summary>
	private void StartSpawningReinforcements01()
	{
		if (barricadeDead01 == false && m_Archers01Alive == false && m_Swordsman01Alive == false)
		{
			m_Archers01Alive = true;
			m_Swordsman01Alive = true;
			SpawnConfig archers_1_config = new SpawnConfig();
			archers_1_config.EnemyGroupName = "ArchersBasic3";
			archers_1_config.PathName = "Bush5";
            archers_1_config.EnemyNumber = 2;
            archers_1_config.InitialDelay = spawnTime01;
            archers_1_config.PathReversed = false;
			m_Archers01ID = CreateSpawner(archers_1_config);
			
			SpawnConfig swordsmen_1_config = new SpawnConfig();
			swordsmen_1_config.EnemyGroupName = "SwordsmenBasic3";
			swordsmen_1_config.PathName = "Bush5";
            swordsmen_1_config.EnemyNumber = 2;
            swordsmen_1_config.InitialDelay = spawnTime02;
            swordsmen_1_config.PathReversed = false;
			m_Swordsman01ID = CreateSpawner(swordsmen_1_config);
				
		}

	}
	
	private void StartSpawningReinforcements02()
	{
		if (barricadeDead02 == false && m_Archers02Alive == false && m_Swordsman02Alive == false)
		{
			
			m_Archers02Alive = true;
			m_Swordsman02Alive = true;
			SpawnConfig archers_config = new SpawnConfig();
			archers_config.EnemyGroupName = "ArchersBasic3";
			archers_config.PathName = "Bush2v";
            archers_config.EnemyNumber = 2;
            archers_config.InitialDelay = spawnTime01;
            archers_config.PathReversed = false;
			m_Archers02ID = CreateSpawner(archers_config);
			
			SpawnConfig swordsmen_config = new SpawnConfig();
			swordsmen_config.EnemyGroupName = "SwordsmenBasic3";
			swordsmen_config.PathName = "Bush2v";
            swordsmen_config.EnemyNumber = 2;
            swordsmen_config.InitialDelay = spawnTime02;
            swordsmen_config.PathReversed = false;
			m_Swordsman02ID = CreateSpawner(swordsmen_config);
				
		}

	}
	
	/// <summary>
	/// Works like the barricade waves, plus an alchemist group whose spawner ID is not kept, so it
	/// does not hold back the next wave.
	/// </summary>
	private void StartSpawningReinforcements03()
	{
		if (chestDead01 == false && m_Archers03Alive == false && m_Swordsman03Alive == false)
		{
			
			m_Archers03Alive = true;
			m_Swordsman03Alive = true;
			SpawnConfig archers_config = new SpawnConfig();
			archers_config.EnemyGroupName = "ArchersBasic3";
			archers_config.PathName = "Road1";
            archers_config.EnemyNumber = 2;
            archers_config.InitialDelay = spawnTime01;
            archers_config.PathReversed = false;
			m_Archers03ID = CreateSpawner(archers_config);
			
			SpawnConfig swordsmen_config = new SpawnConfig();
			swordsmen_config.EnemyGroupName = "SwordsmenBasic3";
			swordsmen_config.PathName = "Road1";
            swordsmen_config.EnemyNumber = 2;
            swordsmen_config.InitialDelay = spawnTime02;
            swordsmen_config.PathReversed = false;
			m_Swordsman03ID = CreateSpawner(swordsmen_config);
			
			SpawnConfig alchemist_1_config = new SpawnConfig();
			alchemist_1_config.EnemyGroupName = "AlchemistBasic2";
			alchemist_1_config.PathName = "Road1";
            alchemist_1_config.EnemyNumber = 1;
            alchemist_1_config.InitialDelay = spawnTime02;
            alchemist_1_config.PathReversed = false;
			CreateSpawner(alchemist_1_config);
		}
	}
	
	/// <summary>
	/// Called for each destroyed group. The delays are shared across sites: if barricade01's
	/// archers die, spawnTime01 becomes 6, and barricade02's first archer group then waits 6
	/// seconds instead of 2.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (spawnerID == m_Archers01ID && barricadeDead01 == false)
		{	
			spawnTime01 = 6;	
			m_Archers01Alive = false;
		}
		
		if (spawnerID == m_Swordsman01ID && barricadeDead01 == false)
		{
			spawnTime02 = 5;
			m_Swordsman01Alive = false;
		}
		
		// Destroying a target restores the short delays for the next site's waves and marks this
		// site finished.
		if (lastDeadEntity == barricade01)
		{
			spawnTime01 = 2;
			spawnTime02 = 1;
			barricadeDead01 = true;
		}
		
		if (spawnerID == m_Archers02ID && barricadeDead02 == false)
		{
			spawnTime01 = 6;
			m_Archers02Alive = false;
		}
		
		if (spawnerID == m_Swordsman02ID && barricadeDead02 == false)
		{
			spawnTime02 = 5;
			m_Swordsman02Alive = false;
		}
		
		if (lastDeadEntity == barricade02)
		{
			spawnTime01 = 2;
			spawnTime02 = 1;
			barricadeDead02 = true;
		}
		
		if (spawnerID == m_Archers03ID && chestDead01 == false)
		{
			spawnTime01 = 6;
			m_Archers03Alive = false;
		}
		
		if (spawnerID == m_Swordsman03ID && chestDead01 == false)
		{
			spawnTime02 = 5;
			m_Swordsman03Alive = false;
		}
		
		if (lastDeadEntity == chestObj)
		{
			spawnTime01 = 2;
			spawnTime02 = 1;
			chestDead01 = true;
		}
		
	}
	
	/// <summary>
	/// Cutscene: waits, shows the sheriff's line, sends the sheriff and cart along the move path,
	/// pans the camera to the screen-bottom marker, then hands over to the objectives stage.
	/// </summary>
	IEnumerator Intro()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		yield return new WaitForSeconds(2);
		
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST_INFESTEDWATERS_TWO_BLACKTHORNE"), "SheriffBlackthorne"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		BlackThorne.GoAndFollowPath(Page.GetPathByName("_questblackthornMove"), false, true);
		m_CellCart.GoAndFollowPath(Page.GetPathByName("_questblackthornMove"), false, true);
		m_CartHorse.Controller.OverrideDirection(OscarDirection.N);
		
		yield return new WaitForSeconds(2);

		m_camera.PointTo(Page.GetPathByName("_QuestScreenBottom").transform.position, false, true, 2f);

		yield return new WaitForSeconds(3);
		
		// SHOWOBJECTIVES is set as the next stage before the cutscene stage pushed at the start is
		// popped.
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		m_combatController.PopStage();
	}
	
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerAlly)
		{
			// The start trigger arms the tower only while it reads Idle, so entering again while
			// it fires does nothing.
			if (bombTower01.CurrentState == CombatState.Idle && collider == "_questBombTriggerS")
			{
				bombTower01.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
			}
			
			// Only if the tower is still firing when this trigger is entered is it stopped and are
			// four burrowers sent after 4 seconds.
			if (bombTower01.CurrentState == CombatState.FireAtPoint && collider == "_questBombTriggerF")
			{
				bombTower01.Pop();

                SpawnConfig burrowers_spawn_01 = new SpawnConfig();
                burrowers_spawn_01.EnemyGroupName = "Burrowers2";
                burrowers_spawn_01.PathName = "_questBurrowersSpawn01";
                burrowers_spawn_01.EnemyNumber = 4;
                burrowers_spawn_01.InitialDelay = 4;
                CreateSpawner(burrowers_spawn_01);
			}
		}
	}
}
