/*
 * Runs an escort mission in which an allied trader walks four path legs while the player clears
 * waves of attackers. Two counters drive Update. my_Attack counts cleared waves; it advances when
 * OnGroupDestroyed has marked both spawner IDs of a wave with -10. my_Destination tracks the
 * trader: OnFinalWaypointReached moves it to an odd value on arrival, and Update moves it to the
 * next even value once enough waves are cleared. A four-second cooldown held in my_start and
 * my_timer separates each leg start from the next step, and the last step completes the mission.
 * The trader's death fails it, and an intro dialogue plays once when the player deploys.
 */
using System.Collections;
using UnityEngine;

public class DynamicMissionEscortTrader : KillEnemiesMission
{
    private CombatEntity m_escort;

    /// <summary>
    /// Value of m_missionTimer when the current cooldown began.
    /// </summary>
    private float my_timer;

    /// <summary>
    /// Cooldown latch. It stays true for at least 4 timer seconds after each leg starts, and blocks
    /// further legs and completion meanwhile.
    /// </summary>
    private bool my_start;

    /// <summary>
    /// Set when the intro starts. Until then the objectives description is empty.
    /// </summary>
    private bool my_intro;


    private int m_check = -1;

    /// <summary>
    /// Trader step. Even values mean travelling or waiting to leave, and odd values mean the trader
    /// has arrived at a stop. It is -1 before setup and 8 at the final step.
    /// </summary>
    private int my_Destination = -1;

    /// <summary>
    /// Number of enemy waves cleared, 0 to 4. Leg n waits until this is at least n.
    /// </summary>
    private int my_Attack = -1;

    /// <summary>
    /// Trader stat values, overwritten by difficulty in OnMissionSetup.
    /// </summary>
    private float my_speed = 1f;

    private float my_health = 0.95f;

    private float my_defence = 0.35f;


    /// <summary>
    /// Spawner IDs returned by CreateSpawner, in A/B pairs per wave. Each holds -1 before its
    /// spawner exists and -10 once its group is destroyed.
    /// </summary>
    private int my_SoldierID01 = -1;

    private int my_SoldierID01B = -1;

    private int my_SoldierID02 = -1;

    private int my_SoldierID02B = -1;

    private int my_SoldierID03 = -1;

    private int my_SoldierID03B = -1;

    private int my_SoldierID04 = -1;

    private int my_SoldierID04B = -1;

    private int my_SoldierID05 = -1;

    private int my_SoldierID05B = -1;


    /// <summary>
    /// Crate deployed at the final stop.
    /// </summary>
    private CombatEntity my_Box;


    /// <summary>
    /// Path names for the four legs, in travel order.
    /// </summary>
    private string my_PathID01 = "ObjectSmall5";

    private string my_PathID02 = "ObjectSmall4";

    private string my_PathID03 = "ObjectSmall3";

    private string my_PathID04 = "ObjectSmall2";

    public DynamicMissionEscortTrader()
    {

    }

    /// <summary>
    /// Returns a fixed 1000. This mission calls TriggerMissionComplete itself from Update once the
    /// escort steps finish.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }


    protected override string GetMissionObjectivesDescription()
    {
        // Before the intro this returns empty, so no objective text shows. IntroCutscene sets
        // my_intro before it displays this text.
        if (my_intro == false)
            return string.Empty;

        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_ESCORT_TRADER_OBJECTIVE");
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_ESCORT_TRADER_PROGRESS");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();


        this.my_Destination = 0;
        this.my_Attack = 0;

        // Difficulty 1 gives speed 1.1, health 1.1 and defence 0.35; difficulty 2 gives 1.2, 1.0
        // and 0.33; any other value gives 1.3, 0.9 and 0.31. Higher difficulty makes the trader
        // faster but frailer.
        if (this.GetMissionDifficulty() == 1)
        {
            this.my_speed = 1.1f;
            this.my_health = 1.1f;
            my_defence = 0.35f;
        }
        else if (this.GetMissionDifficulty() == 2)
        {
            this.my_speed = 1.2f;
            this.my_health = 1.0f;
            my_defence = 0.33f;
        }
        else
        {
            this.my_speed = 1.3f;
            this.my_health = 0.9f;
            my_defence = 0.31f;
        }




        //Sentry 1A
        my_SoldierID01 = this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry6",
            EnemyNumber = 4,
            Behaviour = CombatBehaviour.FocusedAggressive
        });

        //Sentry 1B
        my_SoldierID01B = this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathName = "Sentry5",
            EnemyNumber = 2,
            Behaviour = CombatBehaviour.FocusedAggressive
        });


        //Escort
        this.m_escort = this.DeployEnemy(new EnemyConfig
        {
            CharID = "TraderCombat",
            EnemyLevel = base.GetMission().GetEnemyLevel(),
            PathType = ECombatPathType.Player3,
            Alliance = CombatAlliance.Ally,
            Behaviour = CombatBehaviour.Basic,
            IgnorePathActions = true
        });
        // The movement bonus is my_speed minus 1, so 1.2 becomes +0.2. Health and defence values
        // are passed as they stand.
        this.m_escort.CurrentData.AddStatBonus(StatType.Movement, my_speed -1);
        this.m_escort.CurrentData.AddStatBonus(StatType.Health, my_health);
        this.m_escort.CurrentData.AddStatBonus(StatType.Defense, my_defence);
        this.m_escort.AllowMovement(true);
        this.m_escort.AlwaysVisible = true;
        // The first leg starts right at setup, with my_Destination at 0, and does not wait for a
        // wave, unlike the later legs.
        this.m_escort.GoAndFollowPath(this.Page.GetPathByName(this.my_PathID01), false, false);


        //Marker
        this.AddMarker(this.m_escort, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero);


        //Random
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType =ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });


        // Like the spawner above, this passive animal spawner takes random delays chosen once at
        // setup: the first group comes after 15 to 45 seconds, then one every 30 to 60.
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });


        base.SetAllPlayerGroupsVisible(true);
    }

    /// <summary>
    /// The blocks run in order each frame. When the final step sets my_start, the completion check
    /// further down fails in that same frame and waits for the cooldown.
    /// </summary>
    protected virtual void Update()
    {
        //Go To Location 1
        if (this.my_Destination == 1 && my_Attack >= 1 && this.my_start == false)
        {
            // Leg 2: once the trader stands at stop 1 and wave 1 is cleared, this sends it along
            // the second path and starts the cooldown.
            this.my_Destination = 2;

            //Escort
            this.m_escort.GoAndFollowPath(this.Page.GetPathByName(this.my_PathID02), false, true);

            this.my_start = true;
            this.my_timer = this.m_missionTimer;
        }


        //Go To Location 2
        if (this.my_Destination == 3 && my_Attack >= 2 && this.my_start == false)
        {
            this.my_Destination = 4;

            //Escort
            this.m_escort.GoAndFollowPath(this.Page.GetPathByName(this.my_PathID03), false, true);

            this.my_start = true;
            this.my_timer = this.m_missionTimer;
        }

        //Go To Location 3
        if (this.my_Destination == 5 && my_Attack >= 3 && this.my_start == false)
        {
            this.my_Destination = 6;

            //Escort
            this.m_escort.GoAndFollowPath(this.Page.GetPathByName(this.my_PathID04), false, true);

            this.my_start = true;
            this.my_timer = this.m_missionTimer;
        }

        //Go To Location 4
        if (this.my_Destination == 7 && my_Attack >= 4 && this.my_start == false)
        {
            // The last step follows no path and only starts the cooldown. Completion therefore
            // comes about 4 seconds after the trader reaches the final stop with wave 4 cleared.
            this.my_Destination = 8;

            this.my_start = true;
            this.my_timer = this.m_missionTimer;
        }

        //Location 5 (Mission Success)
        if (this.my_Destination == 8 && this.my_start == false)
        {
            // Reached only after the final cooldown has ended.
            this.SetAllPlayerGroupsVisible(false);
            this.TriggerMissionComplete();
        }


        //Attack 1
        if (this.my_SoldierID01 == -10 && my_SoldierID01B == -10 && my_Attack == 0)
        {
            // Wave 2 spawns once both setup sentry groups are destroyed; -10 is the marker set in
            // OnGroupDestroyed. Each wave block also checks the previous my_Attack value, so it
            // fires only once.
            this.my_Attack = 1;

            this.my_SoldierID02 = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush1",
                PathReversed = false,
                EnemyNumber = 4,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

            this.my_SoldierID02B = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithEscort",
                PathName = "Road2",
                PathReversed = false,
                EnemyNumber = 2,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

        }

        //Attack 2
        if (this.my_SoldierID02 == -10 && my_SoldierID02B == -10 && my_Attack == 1)
        {
            this.my_Attack = 2;

            this.my_SoldierID03 = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                PathName = "Bush1",
                PathReversed = false,
                EnemyNumber = 3,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

            this.my_SoldierID03B = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "HeavySwordsmenBasic",
                PathName = "Road2",
                PathReversed = false,
                EnemyNumber = 3,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

        }

        //Attack 3
        if (this.my_SoldierID03 == -10 && my_SoldierID03B == -10 && my_Attack == 2)
        {
            my_Attack = 3;

            this.my_SoldierID04 = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush1",
                PathReversed = false,
                EnemyNumber = 3,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

            this.my_SoldierID04B = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                PathName = "Road2",
                PathReversed = false,
                EnemyNumber = 3,
                Behaviour = CombatBehaviour.FocusedAggressive
            });

        }

        //Attack 4
        if (this.my_SoldierID04 == -10 && my_SoldierID04B == -10 && my_Attack == 3)
        {
            // No wave follows the fourth. Reaching 4 only unlocks the final step.
            my_Attack = 4;
        }




        //Cooldown
        if (this.my_start == true && this.m_missionTimer - this.my_timer >= 4)
        {
            // Example: a leg started at timer 30 releases the latch on the first frame whose timer
            // reads 34 or more.
            this.my_timer = this.m_missionTimer;
            this.my_start = false;
        }


        if (this.m_missionTimer >= 20 && this.m_check == -1)
        {
            this.m_check = 0;
        }
    }

   
    public override void OnFinalWaypointReached(CombatEntity entity)
    {
        base.OnFinalWaypointReached(entity);

        //Position 1
        if (this.m_escort == entity && my_Destination == 0)
        {
            // Arrival turns each even travelling step into the next odd one. The checks run in
            // sequence, but an odd result never matches a later even test, so one arrival advances
            // exactly one step.
            this.my_Destination = 1;
        }

        //Position 2
        if (this.m_escort == entity && my_Destination == 2)
        {
            this.my_Destination = 3;
        }

        //Position 3
        if (this.m_escort == entity && my_Destination == 4)
        {
            this.my_Destination = 5;
        }


        if (this.m_escort == entity && my_Destination == 6)
        {
            // At the fourth stop a crate is placed on the same path. It cannot be tapped, shows no
            // health bar and gets +1 defense.
            this.my_Destination = 7;

            this.my_Box = this.DeployEnemy(new EnemyConfig
            {
                CharID = "FoodBox",
                PathName = my_PathID04
            });
            this.my_Box.TapDisabled = true;
            this.my_Box.Controller.ShowHealthBar(false, false);
            this.my_Box.CurrentData.AddStatBonus(StatType.Defense, 1);
        }

    }


    protected override void OnPlayerDeployed()
    {
        // Runs the intro as a coroutine so the dialogue can wait without blocking the frame.
        base.StartCoroutine(this.IntroCutscene());
    }

    private IEnumerator IntroCutscene()
    {
        if (this.m_escort != null && this.my_intro == false)
        {
            // Set before the alive check, so the intro never plays twice and is skipped for good
            // if the trader is already dead. It also unlocks the objective text shown at the end.
            this.my_intro = true;

            if (this.m_escort.IsAlive)
            {
                // Pauses the game timer and hides the HUD for the dialogue. Both are restored only
                // after the DisplayText coroutine finishes.
                App.Instance.GameTimer.Pause(true);
                PlayerHUD.Instance.OnGamePause(false);
                PlayerHUD.Instance.DisableHUD();

                yield return base.StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_ESCORT_TRADER_DIALOGUE"), "Trader"));

                PlayerHUD.Instance.EnableHUD();
                App.Instance.GameTimer.Pause(false);
                PlayerHUD.Instance.ShowMissionObjectives(this.GetMissionObjectivesDescription());
            }




        }
    }



    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);


        // A matching slot is set to -10 once and then stays -10. Update waits until both slots of
        // a wave read -10 before moving on.
        if (spawnerID == this.my_SoldierID01 && this.my_SoldierID01 != -10)
        {
            this.my_SoldierID01 = -10;
        }
        if (spawnerID == this.my_SoldierID01B && this.my_SoldierID01B != -10)
        {
            my_SoldierID01B = -10;
        }


        if (spawnerID == this.my_SoldierID02 && this.my_SoldierID02 != -10)
        {
            this.my_SoldierID02 = -10;
        }
        if (spawnerID == this.my_SoldierID02B && this.my_SoldierID02B != -10)
        {
            my_SoldierID02B = -10;
        }


        if (spawnerID == this.my_SoldierID03 && this.my_SoldierID03 != -10)
        {
            this.my_SoldierID03 = -10;
        }
        if (spawnerID == this.my_SoldierID03B && this.my_SoldierID03B != -10)
        {
            my_SoldierID03B = -10;
        }


        if (spawnerID == this.my_SoldierID04 && this.my_SoldierID04 != -10)
        {
            this.my_SoldierID04 = -10;
        }
        if (spawnerID == this.my_SoldierID04B && this.my_SoldierID04B != -10)
        {
            my_SoldierID04B = -10;
        }


        if (spawnerID == this.my_SoldierID05 && this.my_SoldierID05 != -10)
        {
            
            this.my_SoldierID05 = -10;
        }
        if (spawnerID == this.my_SoldierID05B && this.my_SoldierID05B != -10)
        {
            my_SoldierID05B = -10;
        }

    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Acts only when the trader is actually dead. Nulling m_escort makes IntroCutscene's null
        // check skip the dialogue, and the mission then hides player groups and fails.
        if (this.m_escort == entity && entity.IsDead)
        {
            this.m_escort = null;
            this.SetAllPlayerGroupsVisible(false);
            this.TriggerMissionFailed();
        }
    }

    public override void OnMissionSuccess()
    {
        // Hides player groups before the base success handling runs.
        SetAllPlayerGroupsVisible(false);
        base.OnMissionSuccess();
    }

    public override void OnMissionFailed()
    {
        base.OnMissionFailed();
    }
}
