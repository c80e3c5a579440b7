/*
 * Runs an escort-and-crank mission. An intro cutscene hides a villager in a hay cart, and a player
 * entering a trigger then sends the horse-drawn cart along its first path. Using a crank raises a
 * percentage from 0 to 100; this slides a gate along z, starts timed enemy waves and, on reaching
 * 100, sends the cart down a second path. When the cart reaches the end of that path after the
 * crank is finished, a flag is set that Update turns into a single mission-complete call.
 * Destruction of the cart fails the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionInfiltrate : EmptyMission
{
    public DynamicMissionInfiltrate() {}
    private CombatEntity m_cart;
    private CombatEntity m_crank;
    private CombatEntity m_villager;
    private bool startCart = false;
    private CombatPath m_path;
    private float percentageComplete = 0;
    /// <summary>
    /// Percent of crank progress added per second of use, derived in setup from the 40-second total
    /// use time.
    /// </summary>
    private float crankSpeed;

    private CombatEntity m_gate;
    private Vector3 gate_start;
    /// <summary>
    /// Distance along z that the gate moves for each percent of crank progress.
    /// </summary>
    private float gate_inc;
    private Material m_gateMaterial;
    private Transform m_gateGraphic;
    private int missionComplete = 0; // Mission Completed - 0 = No, 1 = Yes, 2 = Triggered

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetAreaProgress()
    {
        return string.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_DEFENDOBJECT_DESC" ), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_CART" ) );
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_DEFENDOBJECT_DESC" ), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_CART" ) );
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    /// <summary>
    /// Before the crank finishes, the text is the crank instruction when nobody is using it,
    /// otherwise the floored progress, so 37.8 is shown as "37%". At 100 the text switches to the
    /// cart's remaining distance.
    /// </summary>
    public override string GetSecondaryObjectiveString()
    {
        if ( percentageComplete < 100 )
        {
            if ( m_crank.User == null )
            {
                return StringLocalisation.Localise( "STRING_QUEST27_PAGE2_OBJECTIVE_01" );
            }
            return StringLocalisation.Localise( "STRING_MISSIONTYPE_PERCENTAGE_DESC" ) + " " + Math.Floor( percentageComplete ) + "%";
        }
        return StringLocalisation.Localise("STRING_MISSIONTYPE_DISTANCE_REMAINING") + " : " + this.GetDistanceLeft() + "m";
    }

    private float GetTotalUseTime()
    {
        return 40f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // GetDistanceLeft reads this stored path and measures to its second node.
        m_path = m_currentPage.GetPathByName("_DMInfiltrate_Cart02");

        m_villager = DeployEnemy( new EnemyConfig()
        {
            CharID = "VillagerFemaleWeak",
            PathName = "_DMInfiltrate_Villager",
        } );
        m_villager.CurrentData.AddStatBonus(StatType.Movement,1);

        CombatEntity m_animal = DeployEnemy( new EnemyConfig()
        {
            CharID = "AnimalHorse",
            PathName = "_DMInfiltrate_Cart",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Ally,
        } );

        m_cart = DeployEnemy( new EnemyConfig()
        {
            CharID = "HayCart",
            PathName = "_DMInfiltrate_Cart",
            Alliance = CombatAlliance.Ally,
        } );
        // The cart is attached to the horse deployed on the same path. Because losing the cart
        // fails the mission (see OnEntityDestroyed), it also receives extra health and defense.
        AttachEntity(m_cart, m_animal, true);
        m_cart.CurrentData.AddStatBonus(StatType.Health, 11);
        m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.5f);

        m_crank = DeployEnemy( new EnemyConfig()
        {
            CharID = "ObjectCrank",
            PathName = "ObjectSmall1",
        } );

        // 100 divided by 40 gives 2.5 percent per second, so about 40 seconds of continuous
        // cranking reaches 100.
        crankSpeed = 100 / this.GetTotalUseTime();

        // Gate
        m_gate = DeployEnemy(new EnemyConfig()
        {
          CharID = "MetalGate",
          EnemyLevel = 20,
          PathName = "_DMInfiltrate_Gate",
          Alliance = CombatAlliance.Ally,
          Behaviour = CombatBehaviour.Passive,
        });

        // Copy of the gate's starting position. Every later gate move is an offset from it along z
        // only.
        gate_start = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_gate.transform.position.z);
        Vector3 gate_end = new Vector3(m_gate.transform.position.x , m_gate.transform.position.y, 9617.786f);
        // The travel up to z 9617.786 is split into 100 steps. For a gate starting at z 9600 the
        // step is about 0.178, and at 100 percent the gate sits at 9617.786.
        gate_inc = (gate_end.z - m_gate.transform.position.z) / 100;

        // Only a child named "Graphics" is handled. It is lowered by 250 units, and its material
        // is cached so that Update can reassign it every frame.
        foreach (Transform child in m_gate.gameObject.transform)
        {
            if (child.name == "Graphics")
            {
                m_gateGraphic = child.transform;
                m_gateGraphic.position = new Vector3(child.transform.position.x, child.transform.position.y-250, child.transform.position.z);
                m_gateMaterial = m_gateGraphic.renderer.material;
            }
        }

        string TowerType;
        // Difficulty 1 picks the Easy tower and difficulty 2 the Medium tower; every other value
        // gets Hard.
        if (GetMissionDifficulty() == 1)
        {
          TowerType = "Easy";
        }
        else if (GetMissionDifficulty() == 2)
        {
          TowerType = "Medium";
        } else {
          TowerType = "Hard";
        }

        DeployEnemy(new EnemyConfig()
        {
          CharID = "ArcheryTower"+TowerType,
          PathName = "ObjectLarge1",
        });

        CreateSpawner(new SpawnConfig() {
          EnemyGroupBaseName = "SwordsmenBasic",
          PathName = "Sentry5",
          EnemyNumber = 2,
        });
        CreateSpawner(new SpawnConfig() {
          EnemyGroupBaseName = "SwordsmenBasic",
          PathName = "Sentry6",
          EnemyNumber = 2,
        });
        CreateSpawner(new SpawnConfig() {
          EnemyGroupBaseName = "AttackDogsWithHandler",
          PathName = "Patrol4",
          EnemyNumber = 3,
        });

        DeployEnemy(new EnemyConfig()
        {
          CharID = "Tent",
          PathName = "ObjectLarge2",
        });
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine( IntroCutscene() );
    }

    private IEnumerator IntroCutscene()
    {
        // The cutscene stage is pushed here and popped only at the very end, so the whole
        // sequence, including the wait for the villager to hide, runs inside it.
        m_combatController.PushStage( BattleStage.CUTSCENE );
        App.Instance.GameTimer.Pause( false );

        PlayerHUD.Instance.DisableHUD();
        yield return new WaitForSeconds( 1f );

        // The game timer is paused while the villager's text is displayed and resumed afterwards,
        // so the villager can then move to the cart.
        App.Instance.GameTimer.Pause( true );
        PlayerHUD.Instance.OnGamePause( false );

        yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_MISSION_DYNAMIC_INFILTRATE_CUTSCENE01_01" ), StringLocalisation.Localise( "STRING_REWARD_VILLAGER" ), "ui_portrait_Female" ) );

        App.Instance.GameTimer.Pause( false );
        m_villager.PushOnDefaultOrSwapState( CombatState.Hiding, new CombatStateHideParams( m_cart, true ) );

        // Mission objectives are shown only after the villager reports invisible.
        yield return StartCoroutine( WaitAllGroupsHidden() );
        yield return new WaitForSeconds( 1f );

        PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages );

        yield return new WaitForSeconds( 2f );
        m_combatController.PopStage();
    }

    private IEnumerator WaitAllGroupsHidden()
    {
        // Polls once per frame. If the villager never becomes invisible, the cutscene stays in
        // this loop and the stage is never popped.
        while( !m_villager.IsInvisible )
        {
            yield return null;
        }
    }

    public override void OnEntityDestroyed( CombatEntity entity )
    {
        base.OnEntityDestroyed( entity );
        // Only the cart's destruction fails the mission; any other destroyed entity gets just the
        // base handling.
        if( entity == m_cart )
        {
            TriggerMissionFailed();
        }
    }

    protected virtual void Update()
    {
      m_gateGraphic.renderer.material = m_gateMaterial;
      // Completion is raised here, on the frame after OnFinalWaypointReached sets the flag. Moving
      // the flag to 2 ensures TriggerMissionComplete runs once.
      if (missionComplete == 1) {
        TriggerMissionComplete();
        missionComplete = 2;
      }
    }

    public override void OnEntityUsed( CombatEntity entity, float seconds )
    {
      if (percentageComplete < 100) {
        // SpawnEnemies runs while progress is still exactly 0, which is on the first use. After
        // the first increment this check no longer matches.
        if (percentageComplete == 0) {
          SpawnEnemies();
        }
        // Progress grows by the game-timer delta times crankSpeed, not by the seconds argument. At
        // 2.5 percent per second, a 0.02-second frame adds 0.05 percent.
        percentageComplete += App.Instance.GameTimer.GetDeltaTime() * crankSpeed;
        if (percentageComplete >= 100)
        {
          // At completion the cart heads down the second path with a movement bonus, and the
          // gate's NavMeshObstacle stops carving. Progress is clamped to exactly 100, the value
          // that OnFinalWaypointReached and GetSecondaryObjectiveString test.
          m_cart.GoAndFollowPath( Page.GetPathByName("_DMInfiltrate_Cart02"), false, true);
          m_cart.CurrentData.AddStatBonus(StatType.Movement,0.5f);
          m_gate.gameObject.GetComponent<UnityEngine.NavMeshObstacle>().carving=false;
          percentageComplete = 100;
          // Every member of the crank user's group still in a UseObject state is cleared and
          // restarted as idle, which releases them from the finished crank.
          var users = entity.User.CombatGroup.GetMembers();
          foreach (var user in users)
          {
            if (user.HasStateOnStack(CombatState.UseObject)) {
              user.ClearStates();
              user.StartOrRestartDefault(CombatState.Idle);
            }
          }
        }
        // Gate z follows progress linearly and reaches the end z when progress is 100.
        m_gate.transform.position = new Vector3(gate_start.x, gate_start.y, gate_start.z+(percentageComplete*gate_inc));
      }
    }

    public override void OnEntityEntered( CombatEntity entity, string collider )
    {
        if( entity.IsPlayerControllable && collider == "_DMInfiltrate_Trigger" )
        {
          // The flag makes this a one-time start. Only the first player-controllable entity
          // entering the trigger sends the cart along its first path and creates the two bush
          // spawners, with delays of 5 and 10 seconds.
          if (!startCart) {
            startCart = true;
            m_cart.GoAndFollowPath( Page.GetPathByName("_DMInfiltrate_Cart01"), false, true);
            CreateSpawner(new SpawnConfig() {
              EnemyGroupBaseName = "SwordsmenBasic",
              PathName = "Bush2",
              EnemyNumber = 2,
              InitialDelay = 5,
            });
            CreateSpawner(new SpawnConfig() {
              EnemyGroupBaseName = "ArchersBasic",
              PathName = "Bush1",
              PathReversed = true,
              EnemyNumber = 1,
              InitialDelay = 10,
            });
          }
        }
    }

    public override void OnFinalWaypointReached( CombatEntity entity )
    {
      // An arrival at a path end while progress is below 100 is ignored. The state check also
      // stops a later arrival from resetting a flag that Update has already moved to 2.
      if (entity == m_cart && percentageComplete == 100 && missionComplete == 0) {
        missionComplete = 1;
      }
    }

    private int GetDistanceLeft()
    {
        // The target point is the second node of the stored Cart02 path.
        Vector3 vector = new Vector3(this.m_path.nodes[1].pos.x, this.m_path.nodes[1].pos.y, this.m_path.nodes[1].pos.z);
        float sqrDistanceBetween = CombatEntity.GetSqrDistanceBetween(m_cart.transform.position, vector);
        // If the distance call returns float.MaxValue, the remaining distance is reported as 0.
        if(sqrDistanceBetween == 3.40282347E+38f)
        {
            return 0;
        }
        // The square root gives the world distance, which is divided by 10 and truncated before 10
        // is subtracted. A squared distance of 40000 gives 200, then 20, then 10.
        return (int)(Mathf.Sqrt(sqrDistanceBetween) / 10f) - 10;
    }

    private void SpawnEnemies() {
      m_cart.AlwaysVisible = true;
      // Four spawners start 6 seconds apart (at 0, 6, 12 and 18 seconds), and each sends 10 groups
      // 24 seconds apart, so a new group arrives every 6 seconds.
      float nextSpawn = 0;
      float SpawnTimer = 24;
      int count = 10;
      CreateSpawner( new SpawnConfig()
      {
          EnemyGroupBaseName = "SwordsmenWithLeader",
          PathName = "Bush3",
          PathReversed = false,
          EnemyNumber = 3,
          TotalGroupsToSpawn = count,
          InitialDelay = nextSpawn,
          SpawnDelay = SpawnTimer,
          Behaviour = CombatBehaviour.FocusedAggressive
      } );
      nextSpawn += 6;
      CreateSpawner( new SpawnConfig()
      {
          EnemyGroupBaseName = "AttackDogsWithHandler",
          PathName = "Bush1",
          PathReversed = true,
          EnemyNumber = 4,
          TotalGroupsToSpawn = count,
          InitialDelay = nextSpawn,
          SpawnDelay = SpawnTimer,
          Behaviour = CombatBehaviour.FocusedAggressive
      } );
      nextSpawn += 6;
      CreateSpawner( new SpawnConfig()
      {
          EnemyGroupBaseName = "HeavySwordsmenBasic",
          PathName = "Bush2",
          PathReversed = true,
          EnemyNumber = 2,
          TotalGroupsToSpawn = count,
          InitialDelay = nextSpawn,
          SpawnDelay = SpawnTimer,
          Behaviour = CombatBehaviour.FocusedAggressive
      } );
      nextSpawn += 6;
      // Unlike the other three spawners, the archers get no Behaviour value.
      CreateSpawner( new SpawnConfig()
      {
          EnemyGroupBaseName = "ArchersBasic",
          PathName = "Bush1",
          PathReversed = false,
          EnemyNumber = 2,
          TotalGroupsToSpawn = count,
          InitialDelay = nextSpawn,
          SpawnDelay = SpawnTimer
      } );
    }
}
