/*
 * Runs an escort mission in which only the Guardian-led player group fights while an allied rebel
 * pushes a bomb cart to a castle door. Setup deploys the cart, rebel, escorts and door. Once the
 * player is deployed, the intro coroutine walks the rebel to the cart, attaches the cart and
 * starts the enemy waves. m_currentCartState is shared by the coroutines, OnFinalWaypointReached
 * and OnEntityDestroyed, and advances in the order declared in CartState. When the cart arrives,
 * the explode cutscene turns on the Update countdown, destroys cart and door, brings the other
 * heroes in and completes the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBrightstoneCastle04 : EmptyMission
{
    /// <summary>
    /// Seconds left on the explosion countdown. Update lowers it only while m_EnableCountDown is
    /// set, and ExplodeCutscene reads it once when it starts waiting, so that wait is 5 seconds
    /// unless this start value changes.
    /// </summary>
    private float m_countdownTimer = 5.0f;

    private TreeCamera m_camera;

    private CombatEntity m_cart;
    private CombatEntity m_door;
    private CombatEntity m_rebel01;
    private CombatEntity m_escort01;
    private CombatEntity m_escort02;

    /// <summary>
    /// Set by ExplodeCutscene to start the HUD countdown; Update clears it once the timer reaches
    /// zero, so the countdown runs once.
    /// </summary>
    public bool m_EnableCountDown = false;

    /// <summary>
    /// Goes Start (setup), RebelToPosition (intro), RebelInPosition (rebel's path end), CartMoving
    /// (intro), then CartInPosition (cart's path end); the handlers that follow compare against it
    /// to ignore events out of order.
    /// </summary>
    private CartState m_currentCartState;

    /// <summary>
    /// Objectives are shown later by IntroCutscene, after the rebel has started moving.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    public override bool SetCameraPositionToTopAtStart()
    {
        return true;
    }

	/// <summary>
	/// Fills the defend-object text with the cart's name; GetMissionObjectivesDescription builds
	/// the same string.
	/// </summary>
	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
		return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return null;
	}

    protected override void OnMissionSetup()
    {
		base.OnMissionSetup();

        // Cached so ExplodeCutscene can point the camera at the cart.
        m_camera = m_combatController.CombatCamera;

        var playerGroups = CombatController.GetInstance().GetPlayerGroups();
        // Only the Guardian-led groups stay in action. The others are disabled on the HUD slot
        // with the same index i and removed from action until ExplodeCutscene brings the Archer
        // and Rogue groups back.
        if (playerGroups.Count > 0)
        {
            CombatGroup heroGroup = null;
            for (int i = 0; i < playerGroups.Count; i++)
            {
                var group = playerGroups[i];
                if (group.GetLeader().CurrentData.GetClass() != ECharacterClass.Guardian)
                {
                    PlayerHUD.Instance.DisableHero(i);
                    group.RemovedFromAction = true;
                }
                else
                {
                    heroGroup = group;
                    PlayerHUD.Instance.EnableHero(i);
                    group.RemovedFromAction = false;
                }
            }

            // heroGroup is overwritten on each Guardian match, so if several groups have a
            // Guardian leader, the last one in the list gets the exclusive selection.
            m_combatController.SelectCharacterExclusive(heroGroup.GetLeader());

            // move entry 1 close to hero
            var nodes = this.m_currentPage.GetPathByName("PlayerEntry2");
            var nodes2 = this.m_currentPage.GetPathByName("PlayerEntry1");
            // Copies only x and z of the first two nodes of PlayerEntry2 onto PlayerEntry1,
            // keeping each node's own height; each path needs at least two nodes.
            nodes2.nodes[0].pos.x = nodes.nodes[0].pos.x;
            nodes2.nodes[0].pos.z = nodes.nodes[0].pos.z;

            nodes2.nodes[1].pos.x = nodes.nodes[1].pos.x;
            nodes2.nodes[1].pos.z = nodes.nodes[1].pos.z;

            // move entry 3 close to hero
            var nodes3 = this.m_currentPage.GetPathByName("PlayerEntry3");
            nodes3.nodes[0].pos.x = nodes.nodes[0].pos.x;
            nodes3.nodes[0].pos.z = nodes.nodes[0].pos.z;

            nodes3.nodes[1].pos.x = nodes.nodes[1].pos.x;
            nodes3.nodes[1].pos.z = nodes.nodes[1].pos.z;
        }

        // Allied cart; destroying it before it is in position fails the mission in
        // OnEntityDestroyed.
        m_cart = this.DeployEnemy(new EnemyConfig
        {
            CharID = "BombCart",
            PathName = "_QCartStart",
            Alliance = CombatAlliance.Ally,
            Behaviour = CombatBehaviour.Basic
        });

        m_rebel01 = this.DeployEnemy(new EnemyConfig
        {
            CharID = "TribeSwordsmanElite",
            PathName = "_QRebelStart",
            Alliance = CombatAlliance.Ally,
            Behaviour = CombatBehaviour.Basic
        });

        m_escort01 = this.DeployEnemy(new EnemyConfig
        {
            CharID = "TribeArcherHard",
            PathName = "_QEscortStart1",
            Alliance = CombatAlliance.Ally,
        });

        m_escort02 = this.DeployEnemy(new EnemyConfig
        {
            CharID = "TribeArcherHard",
            PathName = "_QEscortStart2",
            Alliance = CombatAlliance.Ally,
        });

        // Each escort gets a health bonus equal to its MaxHealth as read at this point.
        m_escort01.CurrentData.AddStatBonus(StatType.Health, m_escort01.CurrentData.MaxHealth);
        m_escort02.CurrentData.AddStatBonus(StatType.Health, m_escort02.CurrentData.MaxHealth);

        // Stays Start until IntroCutscene sends the rebel toward the cart.
        m_currentCartState = CartState.Start;

        // Sentry enemies present from the start; the timed waves are only created by SpawnEnemies
        // at the end of the intro.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Sentry5",
            EnemyNumber = 2
        });

        this.DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "ObjectSmall5"
        });

        // Kept so ExplodeCutscene can destroy the door.
        m_door = this.DeployEnemy(new EnemyConfig
        {
            CharID = "CastleDoor",
            PathName = "_QDoor"
        });

        // can't tap enemy door
        m_door.TapDisabled = true;
    }

    /// <summary>
    /// The intro cutscene starts only after the player's groups are deployed.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
		base.OnPlayerDeployed();

        // do cutscene!
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// A path end counts only in the matching state. The cart's arrival while CartMoving becomes
    /// CartInPosition once, so a repeat call cannot restart the outro. The rebel's arrival while
    /// RebelToPosition releases WaitForRebel.
    /// </summary>
    public override void OnFinalWaypointReached(CombatEntity entity)
    {
        if (entity == m_cart && m_currentCartState == CartState.CartMoving)
        {
            m_currentCartState = CartState.CartInPosition;
            m_cart.DetachEntity();
            // The rebel flees before the explosion; the same flee path also serves as the distance
            // line for moving hero members in ExplodeCutscene.
            m_rebel01.GoAndFollowPath(Page.GetPathByName("_QRebelFlee"), false, true);
            StartCoroutine(ExplodeCutscene());
        }
        else if (entity == m_rebel01 && m_currentCartState == CartState.RebelToPosition)
            m_currentCartState = CartState.RebelInPosition;
    }

    /// <summary>
    /// Subtracting Mathf.Min of the timer and the frame delta stops the timer at exactly zero.
    /// Example: 0.01 left and a 0.016 delta subtracts 0.01, giving 0, so the timer is removed and
    /// the flag cleared in that same frame.
    /// </summary>
    protected virtual void Update()
    {
        if (m_EnableCountDown && m_countdownTimer > 0.0f)
        {
            m_countdownTimer -= Mathf.Min(m_countdownTimer, MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());
            PlayerHUD.Instance.DisplayTimer(m_countdownTimer);

            if (m_countdownTimer <= 0.0f)
            {
                PlayerHUD.Instance.RemoveTimer();
                m_EnableCountDown = false;
            }
        }    
    }

    /// <summary>
    /// Once the cart is in position, ExplodeCutscene destroys it on purpose, so only an earlier
    /// loss of the cart fails the mission.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
		// Cases where m_cart is in position. Don't fail mission here.
		if (m_currentCartState != CartState.CartInPosition)
		{
	        // when cart is destroyed
	        if (entity == m_cart)
	        {
	            this.TriggerMissionFailed();
	        }
		}
    }

    /// <summary>
    /// Polls once per frame with no time limit until OnFinalWaypointReached records the rebel's
    /// arrival.
    /// </summary>
    private IEnumerator WaitForRebel()
    {
        while (m_currentCartState != CartState.RebelInPosition)
        {
            yield return null;
        }
    }

    // intro cutscene
    // rebel comes forward and his character is in the middle of the screen
    // press ok to start the game, now player can control and start step 1
    private IEnumerator IntroCutscene()
    {
        // Pushes the cutscene stage; the PopStage near the end of this coroutine pairs with it.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

		// Tribe solider comes forward
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE4_INTRO_01"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));
        // Repeated after the dialogue coroutine has finished.
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // soldier pushes cart to enemy door
        m_rebel01.GoAndFollowPath(Page.GetPathByName("_QRebelCart"), false, true);
        // Set right after ordering the move, so the rebel's path end is recognised in
        // OnFinalWaypointReached.
        m_currentCartState = CartState.RebelToPosition;

        // make sure cart is released
        m_cart.gameObject.GetComponent<NavMeshAgent>().enabled = false;

        // escorts move into position while rebel is pushing
        m_escort01.GoAndFollowPath(Page.GetPathByName("_QEscort1"), false, false);
        m_escort02.GoAndFollowPath(Page.GetPathByName("_QEscort2"), false, false);

        PlayerHUD.Instance.ShowMissionObjectives(this.GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        // Holds here until the rebel reaches the cart.
        yield return StartCoroutine(WaitForRebel());

        // attach cart to soldier
        m_rebel01.ClearStates();
        // The rebel's states are cleared before the cart is attached, and the cart's NavMeshAgent,
        // disabled earlier, is turned back on only after attaching.
        this.AttachEntity(m_cart, m_rebel01, false);
        m_cart.gameObject.GetComponent<NavMeshAgent>().enabled = true;

        // cart target towards enemy door and MOVE!
        m_cart.GoAndFollowPath(Page.GetPathByName("_QCart"), false, true);
        // Slows the cart by a movement bonus of -0.4.
        m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.4F);

        // extra health for the cart
        m_cart.CurrentData.AddStatBonus(StatType.Health, m_cart.CurrentData.MaxHealth);
        m_cart.AlwaysVisible = true;
        // From here the cart reaching its path end triggers ExplodeCutscene, and its loss fails
        // the mission.
        m_currentCartState = CartState.CartMoving;

        // end of cutscene, back to the game
        m_combatController.PopStage();

        // spawn all enemies
        this.SpawnEnemies();
    }

    // outro cutscene
    // cart has reached the enemy castle door, count down and destroy it
    private IEnumerator ExplodeCutscene()
    {
        // Freezes the fight around the arrived cart. Spawners stop, everyone except the rebel and
        // cart is forced idle, and the player's enemies retreat.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

        this.StopAllSpawners();

        var exceptions = new List<CombatEntity>();
        exceptions.Add(m_rebel01);
        exceptions.Add(m_cart);
        m_combatController.ForceAllToIdle(exceptions);

        m_combatController.ForceAllPlayerEnemiesToRetreat();

        // move the hero's group members away from the cart
        {
            var p_groups = CombatController.GetInstance().GetPlayerGroups();

            for (int i = 0; i < p_groups.Count; i++)
            {
                var pgroup = p_groups[i];
                if (pgroup.GetLeader().CurrentData.GetClass() == ECharacterClass.Guardian)
                {
                    var entities = pgroup.GetMembers();
                    for (int j = 0; j < entities.Count; j++)
                    {
                        var entity = entities[j];
                        var entityPos = entity.transform.position;
                        // A Guardian group member is sent down the flee path only if its z is
                        // beyond that of the path's second node. Example: with that node at z 10,
                        // a member at z 12 moves and one at z 8 stays.
                        if (entityPos.z > Page.GetPathByName("_QRebelFlee").nodes[1].pos.z)
                        {
                            entity.GoAndFollowPath(Page.GetPathByName("_QRebelFlee"), false, false);
                        }
                    }
                }
            }
        }

        // Focuses the camera on the cart for the countdown.
        m_camera.PointTo(m_cart.transform.position, false, true, 1.0f);

        // Short pause before the countdown appears.
        yield return new WaitForSeconds(1.2F);

        // delay and explode
        m_EnableCountDown = true;
        // Waits for the length of the countdown while Update shows and lowers it on the HUD.
        yield return new WaitForSeconds(m_countdownTimer);

        // all player go towards the gate to meet robin and sara
        var p_groups2 = CombatController.GetInstance().GetPlayerGroups();
        for (int i = 0; i < p_groups2.Count; i++)
        {
            var pgroup = p_groups2[i];

            // Archer and Rogue groups return to action and are placed on their own paths. Every
            // other group, including the Guardian's, walks its members to _QEmelia.
            if (pgroup.GetLeader().CurrentData.GetClass() == ECharacterClass.Archer)
            {
                var path = Page.GetPathByName("_QRobin");
                pgroup.RemovedFromAction = false;
                m_combatController.PlacePlayerGroupOnPath(i, path);
            }
            else if (pgroup.GetLeader().CurrentData.GetClass() == ECharacterClass.Rogue)
            {
                var path = Page.GetPathByName("_QSara");
                pgroup.RemovedFromAction = false;
                m_combatController.PlacePlayerGroupOnPath(i, path);
            }
            else
            {
                var path = Page.GetPathByName("_QEmelia");
                var entities = pgroup.GetMembers();
                for (int j = 0; j < entities.Count; j++)
                {
                    var entity = entities[j];
                    entity.GoAndFollowPath(path, false, false);
                }
            }
        }

        // reward spawns
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchersWithEscort4",
            PathName = "_QEndTribe",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Ally,
            Behaviour = CombatBehaviour.Basic,
            InitialDelay = 2.0F,
        });
        // Both reward groups are allied and appear 2 seconds after their spawners are created.
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "RebelSwordsmen4",
            PathName = "_QEndRebels",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Ally,
            Behaviour = CombatBehaviour.Basic,
            InitialDelay = 2.0F,
        });

        // destroy door and cart
        m_cart.InflictDamage(m_cart.CurrentData.MaxHealth * 2, this.m_cart, false);
        // Damage of twice MaxHealth is meant to destroy both. The cart is already CartInPosition,
        // so its destruction does not fail the mission.
        m_door.InflictDamage(m_door.CurrentData.MaxHealth * 2, this.m_door, false);

        // Lets the destruction play out for 4 seconds before the closing line.
        yield return new WaitForSeconds(4.0F);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE4_OUTRO_01"), "Robin"));

        // end of cutscene, mission accomplished!
        m_combatController.PopStage();
        // Called after the cutscene stage is popped.
        TriggerMissionComplete();
    }

    /// <summary>
    /// Creates every wave at once; waveTimer only grows, so each InitialDelay is counted from this
    /// call. Tracing the additions gives waves at 10, 18, 24, 30, 35, 39, 45, 51, 57, 62, 64 and 68
    /// seconds.
    /// </summary>
    private void SpawnEnemies()
    {
        float waveTimer = 0.0F;

        // first wave
        waveTimer += 10.0F;
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Bush2",
            EnemyNumber = 2,
            InitialDelay = waveTimer
        });

        waveTimer += 8.0F;
        // Shares the 18 second delay with the next spawner, so both groups arrive together.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BanditSwordsmen1",
            PathName = "Bush3",
            PathReversed = true,
            EnemyNumber = 3,
            Alliance = CombatAlliance.Enemy,
            InitialDelay = waveTimer,
        });

        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Bush5",
            PathReversed = false,
            EnemyNumber = 2,
            InitialDelay = waveTimer
        });

        waveTimer += 6.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BanditSwordsmen1",
            PathName = "Bush3",
            EnemyNumber = 2,
            Alliance = CombatAlliance.Enemy,
            InitialDelay = waveTimer
        });

        waveTimer += 6.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Bush2",
            PathReversed = true,
            EnemyNumber = 2,
            InitialDelay = waveTimer
        });

        waveTimer += 5.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BanditSwordsmen1",
            PathName = "Bush4",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Enemy,
            InitialDelay = waveTimer
        });

        waveTimer += 4.0F;
        // Five attack dogs at 39 seconds use FocusedAggressive behaviour instead of the default
        // used by other waves.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "AttackDogs2",
            PathName = "Road4",
            PathReversed = true,
            EnemyNumber = 5,
            InitialDelay = waveTimer,
            Alliance = CombatAlliance.Enemy,
            Behaviour = CombatBehaviour.FocusedAggressive
        });

        waveTimer += 6.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Bush3",
            EnemyNumber = 2,
            InitialDelay = waveTimer
        });

        waveTimer += 6.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            PathName = "Bush3",
            PathReversed = true,
            EnemyNumber = 2,
            InitialDelay = waveTimer
        });

        waveTimer += 6.0F;
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BanditSwordsmen1",
            PathName = "Bush4",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Enemy,
            InitialDelay = waveTimer
        });

        waveTimer += 5.0F;
        // This wave and the next three spawners all use the 62 second delay.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Bush4",
            PathReversed = true,
            EnemyNumber = 3,
            InitialDelay = waveTimer
        });

        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BanditSwordsmen1",
            PathName = "Bush3",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Enemy,
            InitialDelay = waveTimer
        });

        // Allied reinforcements arrive at 62 seconds, together with the enemy waves created just
        // before.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "LuciusWithSwordsmen",
            PathName = "Road1",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Ally,
            InitialDelay = waveTimer
        });

        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "TurkWithAlchemists",
            PathName = "Road4",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Ally,
            InitialDelay = waveTimer
        });

        waveTimer += 2.0F;
        // Follows 2 seconds after the 62 second group, at 64.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "BannermanDefenceWithSwordsmen1",
            PathName = "Road3",
            PathReversed = true,
            EnemyNumber = 3,
            InitialDelay = waveTimer
        });

        waveTimer += 4.0F;
        // Last wave, at 68 seconds.
        this.CreateSpawner(new SpawnConfig 
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            PathName = "Road3",
            PathReversed = true,
            EnemyNumber = 3,
            InitialDelay = waveTimer
        });
    }

    /// <summary>
    /// Listed in the order the mission advances through them.
    /// </summary>
    enum CartState
    {
        Start,
        RebelToPosition,
        RebelInPosition,
        CartMoving,
        CartInPosition
    }
}
