/*
 * Runs a cart-defence mission. Setup places an allied cart with extra defence and four bandit
 * spawners with staggered start delays, and Update counts down a wolf timer and any respawn timers
 * using the game timer's delta. OnGroupDestroyed starts a 15-second timer for the destroyed bandit
 * group; when it runs out, Update creates a larger replacement group, but only until the wolf
 * timer expires. At that point the wolfTime coroutine pauses the game for a dialogue, orders the
 * player's enemies to retreat and starts four wolf spawners.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DynamicMissionBanditCartDefence : DefendObjectMission
{
    /// <summary>
    /// The allied cart the player must keep alive; it is stored after creation so its stats and
    /// visibility can be set.
    /// </summary>
    CombatEntity targetCart;



    /// <summary>
    /// Time left before the wolf phase; zero means the phase has already started, because Update
    /// stops counting at zero.
    /// </summary>
    protected TimeSpan m_Wolftime;


    /// <summary>
    /// Each bandit slot pairs a respawn countdown with a flag that is set when its group is
    /// destroyed.
    /// </summary>
    protected TimeSpan m_banditTime01;
    bool m_banditDead01;
    
    protected TimeSpan m_banditTime02;
    bool m_banditDead02;

    protected TimeSpan m_banditTime03;
    bool m_banditDead03;

    protected TimeSpan m_banditTime04;
    bool m_banditDead04;

    /// <summary>
    /// Set when the wolf phase begins; from then on no bandit group is replaced.
    /// </summary>
    bool m_wolfSpawned = false;

    
    /// <summary>
    /// Spawner IDs per slot, overwritten by each replacement so that OnGroupDestroyed matches the
    /// newest group.
    /// </summary>
    int m_bandit01 = -1;
    int m_bandit02 = -1;
    int m_bandit03 = -1;
    int m_bandit04 = -1;



    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CART_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2f;
    }

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 40); // 100s
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Difficulty 1 brings the wolves after 60 seconds; any other value, including 2 and 3,
        // waits 80.
        if (GetMissionDifficulty() == 1)
            m_Wolftime = TimeSpan.FromSeconds(60);
        else
            m_Wolftime = TimeSpan.FromSeconds(80);

        // The cart is created as an ally at the mission's enemy level plus 2; a level-4 mission
        // gives a level-6 cart.
        targetCart = CreateDefendObject(new EnemyConfig
        {
            CharID = "StationaryCart",
            EnemyLevel = GetMission().GetEnemyLevel() + 2,
            PathName = "_DM_DefendBanditCart_ObjectLarge1",
            Alliance = CombatAlliance.Ally,
        });
        // Adds a 0.4 Defense stat bonus to the cart's current data and keeps it visible at all
        // times.
        targetCart.CurrentData.AddStatBonus(StatType.Defense, .4f);
        targetCart.AlwaysVisible = true;
        
        // Four opening groups start at 12, 20, 24 and 28 seconds. Only the first uses
        // FocusedAggressive, and slots 2 to 4 all use Bush3.
        m_bandit01 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "BanditSwordsmen",
            EnemyNumber = 2,
            PathName = "Bush1",
            InitialDelay = 12f,
            Behaviour = CombatBehaviour.FocusedAggressive
        });
        m_bandit02 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "BanditArchers",
            EnemyNumber = 2,
            PathName = "Bush3",
            PathReversed = true,
            InitialDelay = 20f
        });
        m_bandit03 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "BanditSwordsmenWithArchers",
            EnemyNumber = 3,
            PathName = "Bush3",
            InitialDelay = 24f
        });
        m_bandit04 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "BanditSwordsmen",
            EnemyNumber = 3,
            PathName = "Bush3",
            InitialDelay = 28f
        });
        
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }

    /// <summary>
    /// Calls the base handler first, then arms a 15-second respawn countdown for whichever bandit
    /// slot the ID matches; animal and wolf groups match none, since their IDs aren't stored.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

        if (spawnerID == m_bandit01)
        {
            m_banditDead01 = true;
            m_banditTime01 = TimeSpan.FromSeconds(15);
        }
        if (spawnerID == m_bandit02)
        {
            m_banditDead02 = true;
            m_banditTime02 = TimeSpan.FromSeconds(15);
        }
        if (spawnerID == m_bandit03)
        {
            m_banditDead03 = true;
            m_banditTime03 = TimeSpan.FromSeconds(15);
        }
        if (spawnerID == m_bandit04)
        {
            m_banditDead04 = true;
            m_banditTime04 = TimeSpan.FromSeconds(15);
        }

    }

    protected override void Update()
    {
        base.Update();

        
        // Ticks != 0 makes this a one-shot timer: once clamped to zero it is never decremented
        // again, so the coroutine starts only once.
        if (m_Wolftime.Ticks != 0)
        {
            // For example, with 80 seconds and a 0.02-second delta, the wolf phase begins after
            // about 4000 updates.
            m_Wolftime = m_Wolftime.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
            if (m_Wolftime.TotalSeconds <= 0)
            {
                m_Wolftime = TimeSpan.Zero;
                m_wolfSpawned = true;
                StartCoroutine(wolfTime());
            }
        }

        // Replacement countdowns run only before the wolf phase; a group destroyed later leaves
        // its flag set and is never replaced.
        if (!m_wolfSpawned)
        {
            if (m_banditDead01 && m_banditTime01.Ticks != 0)
            {
                m_banditTime01 = m_banditTime01.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (m_banditTime01.TotalSeconds <= 0)
                {
                    m_banditTime01 = TimeSpan.Zero;
                    m_banditDead01 = false;
                    // A destroyed slot-1 swordsman group is replaced by three reversed archers on
                    // Bush3 stored as slot 2, and a destroyed slot-2 group by three swordsmen on
                    // Bush1 stored as slot 1, so these two slots alternate between archers and
                    // swordsmen.
                    m_bandit02 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupBaseName = "BanditArchers",
                        EnemyNumber = 3,
                        PathName = "Bush3",
                        PathReversed = true
                    });
                }
            }
            if (m_banditDead02 && m_banditTime02.Ticks != 0)
            {
                m_banditTime02 = m_banditTime02.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (m_banditTime02.TotalSeconds <= 0)
                {
                    m_banditTime02 = TimeSpan.Zero;
                    m_banditDead02 = false;
                    m_bandit01 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupBaseName = "BanditSwordsmen",
                        EnemyNumber = 3,
                        PathName = "Bush1"
                    });
                }
            }
            if (m_banditDead03 && m_banditTime03.Ticks != 0)
            {
                m_banditTime03 = m_banditTime03.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (m_banditTime03.TotalSeconds <= 0)
                {
                    m_banditTime03 = TimeSpan.Zero;
                    m_banditDead03 = false;
                    // Slots 3 and 4 respawn the same kind of group on Bush3, with one more member
                    // than at setup.
                    m_bandit03 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupBaseName = "BanditSwordsmenWithArchers",
                        EnemyNumber = 4,
                        PathName = "Bush3"
                    });
                }
            }
            if (m_banditDead04 && m_banditTime04.Ticks != 0)
            {
                m_banditTime04 = m_banditTime04.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (m_banditTime04.TotalSeconds <= 0)
                {
                    m_banditTime04 = TimeSpan.Zero;
                    m_banditDead04 = false;
                    m_bandit04 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupBaseName = "BanditSwordsmen",
                        EnemyNumber = 4,
                        PathName = "Bush3"
                    });
                }
            }
        }
    }

    /// <summary>
    /// Waits half a second, then pauses the game timer and hides the HUD while the bandit dialogue
    /// plays; yielding on DisplayText holds back the unpause until the text has finished.
    /// </summary>
    IEnumerator wolfTime()
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_BANDIT_CART_DEFENCE_BANDIT"), StringLocalisation.Localise("STRING_BANDIT"), "ui_portrait_sheriffsmenA"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();

        // Once play resumes, the player's current enemies are sent into retreat before the wolves
        // arrive.
        m_combatController.ForceAllPlayerEnemiesToRetreat();

        // Four wolf spawners, two on each of Bush1 and Bush3 in both directions, each sending up
        // to five groups of three 17 seconds apart, for up to 60 wolves in all.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 5,
            SpawnDelay = 17.0f,
            PathName = "Bush3"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 5,
            SpawnDelay = 17.0f,
            PathName = "Bush3",
            PathReversed = true
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 5,
            SpawnDelay = 17.0f,
            PathName = "Bush1",
            PathReversed = true
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 5,
            SpawnDelay = 17.0f,
            PathName = "Bush1"
        });



    }
}
