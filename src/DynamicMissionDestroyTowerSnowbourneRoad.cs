/// <summary>
/// Runs a destroy-the-tower mission with one alchemist tower as the objective. The tower gets extra
/// Defense and a health bonus of ten times its original health, and is set firing at points along a
/// named path. Two patrols spawn at setup, and running waves arrive at delays from 25 to 95 s.
/// Update watches the tower's health and, once it falls below half, raises its attack speed one
/// time, using m_towerStage to record that this step is done.
/// </summary>
public class DynamicMissionDestroyTowerSnowbourneRoad : DestroyObjectsMission
	{
		private CombatEntity m_target;
		private CombatPath firePoints;

		private int m_towerStage = 1;

		protected override string GetObjectName()
		{
			return StringLocalisation.Localise ("STRING_DESTRUCTIBLE_OBJECT_TOWER");
		}

		protected override void OnMissionSetup()
		{
			base.OnMissionSetup();
			
			// The path must be fetched before the FireAtPoint state is pushed, because that state
			// is given these points.
			firePoints = m_currentPage.GetPathByName("DMDestroyTowerTargets");

			m_target = CreateDestroyableUnit ("AlchemistTowerEasy", "DMDestroyTower", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			m_target.CurrentData.AddStatBonus (StatType.Defense, 0.5f);
			// The bonus is ten times the original health, e.g. a tower with 300 original health
			// gains 3000 more.
			m_target.CurrentData.AddStatBonus (StatType.Health, m_target.GetOriginalHealth() * 10f);
			m_target.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints));


			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "DMDestroyTowerPatrol1",
					EnemyNumber = 2,
				});
		
			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "DMDestroyTowerPatrol2",
					EnemyNumber = 2,
				});

		
			// Unlike the two patrols above, every wave from here on runs and arrives on a delay,
			// from 25 s up to 95 s.
			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "DMDestroyTowerBush1",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 25f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenWithLeader",
					PathName = "DMDestroyTowerBush2",
					IsRunning = true,
					EnemyNumber = 3,
					InitialDelay = 28f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "DMDestroyTowerRoad2",
					IsRunning = true,
					EnemyNumber = 3,
					InitialDelay = 33f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "DMDestroyTowerRoad1",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 35f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "DMDestroyTowerBush1",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 56f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavySwordsmenBasic",
					PathName = "DMDestroyTowerRoad1",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 60f,
				});
			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "DMDestroyTowerRoad3",
					IsRunning = true,
					EnemyNumber = 3,
					InitialDelay = 75f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "DMDestroyTowerBush2",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 85f,
				});

			CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "DMDestroyTowerBush2",
					IsRunning = true,
					EnemyNumber = 2,
					InitialDelay = 95f,
				});


		}

		protected virtual void Update()
		{
			// The stage moves from 1 to 2 once. At 0.49 normalised health the bonus is added, and
			// the changed stage keeps it from being added again on later frames.
			if (m_towerStage == 1 && m_target.GetHealthNormalised() < 0.5f)
			{
				m_towerStage = 2;
				m_target.CurrentData.AddStatBonus (StatType.AttackSpeed, 0.5f);
			}
		}
	}
