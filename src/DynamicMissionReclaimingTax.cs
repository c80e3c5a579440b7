/*
 * Runs a two-phase mission around an allied cart. In phase one the cart is hidden and the player
 * must kill six enemies, and any damage to the cart reveals the player's groups. The sixth kill
 * starts Cutscene1, after which the cart becomes visible, a two-minute countdown runs in Update
 * and difficulty-based enemy waves begin. The mission completes when the countdown reaches zero
 * and fails whenever the cart is destroyed.
 */
using UnityEngine;
using System.Collections;
using System;

public class DynamicMissionReclaimingTax : EmptyMission
{
  /// <summary>
  /// Countdown for the defend phase; set to two minutes in setup and run down only once
  /// m_timerStarted is true.
  /// </summary>
  protected TimeSpan m_timeLeft;
  bool m_timerStarted = false;
  CombatEntity m_cart;
  /// <summary>
  /// Counts enemy-alliance deaths; reaching six ends the first phase.
  /// </summary>
  int m_enemiesKilled = 0;

  /// <summary>
  /// Ensures the cart-damage reveal in Update runs once.
  /// </summary>
  bool playerVisible;

  protected override string GetMissionObjectivesDescription()
  {
    return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_CAPTUREOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
  }

  /// <summary>
  /// Before the timer, shows kills out of six. After it, shows the defend text plus the remaining
  /// time, passed to the formatter as total minutes.
  /// </summary>
  protected override string GetAreaProgress()
  {
    if (!m_timerStarted)
    {
      return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + m_enemiesKilled + "/6";
    }
    else
    {
      return
        String.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"),
	                  StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + "\n" +
                      String.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"),
                        TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }
  }

  protected override void OnMissionSetup()
  {
    base.OnMissionSetup();

    SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

    CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry1", EnemyNumber = 1 });
    CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry2", EnemyNumber = 1 });
    CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry3", EnemyNumber = 1 });
    CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry4", EnemyNumber = 1 });
    CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Patrol1", EnemyNumber = 2 });

    // The cart is an allied entity hidden during phase one. Its health gets a bonus of three times
    // its current health, e.g. 200 current health adds 600.
    m_cart = DeployEnemy( new EnemyConfig () { CharID = "SilverCart", PathName = "ObjectLarge3", Alliance = CombatAlliance.Ally } );
    m_cart.IsInvisible = true;
    m_timeLeft = TimeSpan.FromMinutes(2);
    m_cart.CurrentData.AddStatBonus(StatType.Health, m_cart.CurrentData.CurrentHealth * 3);

  }

  /// <summary>
  /// The enemy death is counted before the check, so the sixth kill starts Cutscene1 at once. The
  /// equality test fires when the count first reaches six; later kills push it past six. Losing the
  /// cart fails the mission in either phase.
  /// </summary>
  public override void OnEntityDestroyed(CombatEntity entity)
  {
    if (entity.Alliance == CombatAlliance.Enemy)
    {
      m_enemiesKilled++;
    }

    if (!m_timerStarted && m_enemiesKilled == 6)
    {
      StartCoroutine(Cutscene1());
    }

    if (entity == m_cart)
    {
      TriggerMissionFailed();
    }
  }

  /// <summary>
  /// Runs the countdown with the game timer's delta. The Ticks check stops it once it is clamped to
  /// zero, so completion fires once: with 0.25 s left and a 0.3 s delta it reaches -0.05 s, is
  /// clamped and completes, and later calls skip it.
  /// </summary>
  protected virtual void Update()
  {
    if (m_timeLeft.Ticks != 0 && m_timerStarted)
    {
      m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
      if (m_timeLeft.TotalSeconds <= 0f)
      {
        m_timeLeft = TimeSpan.Zero;
        TriggerMissionComplete();
      }
    }

    // If the hidden cart takes damage during phase one, all player groups are revealed once.
    if (m_cart.GetHealthNormalised() < 1f && !playerVisible && !m_timerStarted)
    {
      SetAllPlayerGroupsVisible(true);
      playerVisible = true;
    }
  }

  /// <summary>
  /// After a one-second wait and one hero line, the defend phase starts: the timer runs, the cart
  /// becomes visible and stays so, player groups are hidden again and the waves begin.
  /// playerVisible stays true, so the reveal in Update does not repeat.
  /// </summary>
  IEnumerator Cutscene1()
  {
    m_combatController.PushStage(BattleStage.CUTSCENE);

    App.Instance.GameTimer.Pause(false);
    PlayerHUD.Instance.DisableHUD();
	
	yield return new WaitForSeconds(1f);
    yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_RECLAIMING_TAX_CUTSCENE1_01"), GetAliveHeroName()));
	
    m_combatController.PopStage();
    m_timerStarted = true;
    m_cart.IsInvisible = false;
    m_cart.AlwaysVisible = true;
    SetAllPlayerGroupsVisible(false);
    StartEnemyWaves();
  }

  /// <summary>
  /// Difficulties 1 to 3 each build the same four groups, with first delays of 0, 8, 16 and 24
  /// seconds and a random direction. Difficulty changes the group sizes and spawn delays, and
  /// difficulty 3 keeps all spawn delays between 32 and 38 seconds. Any other difficulty creates no
  /// waves.
  /// </summary>
  private void StartEnemyWaves()
  {
    if (GetMissionDifficulty() == 1)
    {
      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmen",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 29f,
        InitialDelay = 0f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithLeader",
        PathType = ECombatPathType.Road,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 37f,
        InitialDelay = 8f
      });

      // The wolves are neutral, so their deaths are not counted by m_enemiesKilled.
      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "WolvesWithBanditHandler",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Alliance = CombatAlliance.Neutral,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 45f,
        InitialDelay = 16f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithArchers",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        TotalGroupsToSpawn = 0,
        EnemyNumber = 2,
        SpawnDelay = 53f,
        InitialDelay = 24f
      });
    }

    if (GetMissionDifficulty() == 2)
    {
      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmen",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 31f,
        InitialDelay = 0f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithLeader",
        PathType = ECombatPathType.Road,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 39f,
        InitialDelay = 8f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "WolvesWithBanditHandler",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Alliance = CombatAlliance.Neutral,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 5,
        SpawnDelay = 47f,
        InitialDelay = 16f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithArchers",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        TotalGroupsToSpawn = 0,
        EnemyNumber = 3,
        SpawnDelay = 55f,
        InitialDelay = 24f
      });

    }

    if (GetMissionDifficulty() == 3)
    {
      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmen",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 32f,
        InitialDelay = 0f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithLeader",
        PathType = ECombatPathType.Road,
        PathReversed = FGRandom.GetRandomBool(),
        Behaviour = CombatBehaviour.FocusedAggressive,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 4,
        SpawnDelay = 34f,
        InitialDelay = 8f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "WolvesWithBanditHandler",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        Alliance = CombatAlliance.Neutral,
        TotalGroupsToSpawn = 0,
        EnemyNumber = 5,
        SpawnDelay = 36f,
        InitialDelay = 16f
      });

      CreateSpawner( new SpawnConfig ()
      {
        EnemyGroupBaseName = "BanditSwordsmenWithArchers",
        PathType = ECombatPathType.Bush,
        PathReversed = FGRandom.GetRandomBool(),
        TotalGroupsToSpawn = 0,
        EnemyNumber = 3,
        SpawnDelay = 38f,
        InitialDelay = 24f
      });

    }
  }
}
