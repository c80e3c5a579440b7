/*
 * Runs a quest mission to break open a cage. Setup places five bandit groups on named paths, the
 * cage with a defense bonus and a campfire obstacle, and it switches on the global invincibility
 * cheat and disables powers. On deployment the player's units are made unkillable and an intro
 * cutscene plays. The first time the cage takes damage, player groups are shown and a one-time
 * special power tutorial runs, which re-enables powers, readies Robin's first power and points an
 * arrow at the power button until a power is used. Success or failure turns invincibility off and
 * hides the player groups again.
 */
using UnityEngine;
using GameServerEntities;
using MissionConfigs;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestMissionAroundTheRock01 : DestroyObjectsMission
{
    private GameObject m_arrowGO = null;
    private CombatEntity Cage;

    /// <summary>
    /// This flag ensures the tutorial coroutine starts only once, because Update sees the cage
    /// below full health on every frame after the first hit.
    /// </summary>
    private bool SpecialPowerTutorial = false;
    /// <summary>
    /// Invoked each time a player ally enters the "Middle" collider, not just the first time; with
    /// no subscriber, nothing happens.
    /// </summary>
    public Action OnPlayerEnterMiddleArea;
    /// <summary>
    /// The value -1 means the rabbit spawner has not been created yet, so entering "Lower" again
    /// does not add more spawners.
    /// </summary>
    private int m_AnimalsGenericID = -1;

    protected override string GetObjectName() 
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        
        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupName = "BanditArchers1",
                              PathName = "Sentry1",
                          }
        );

        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupName = "BanditSwordsmen1",
                              PathName = "Sentry5",
                          }
        );

        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupName = "BanditSwordsmen1",
                              PathName = "Sentry3",
                          }
        );
        
        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupName = "BanditSwordsmen1",
                              PathName = "QuestPath1",
                          }
        );

        CreateSpawner(new SpawnConfig
                          {
                              EnemyGroupName = "BanditSwordsmen1",
                              PathName = "QuestPath2",
                          }
        );

        // This is a global static switch, so it stays on after this mission unless OnMissionFailed
        // or OnMissionSuccess turns it off.
        OptionsCheats.invincible = true;

        Cage = CreateDestroyableUnit("ObstacleCell", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_RELEASE_CAPTIVE"), ObjectiveType.Cell);
        Cage.CurrentData.AddStatBonus(StatType.Defense, 0.6f);
        // Setup navmesh obstacle to ensure player doesn't run into the camp fire
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // Powers stay disabled until SpecialPowerSpeech turns them back on after the cage is first
        // damaged.
        CombatController.GetInstance().PowersDisabled = true;
    }

    #region implementation of DestroyObjectsMission
    protected virtual void Update()
    {
        // Normalised health drops below 1 on the cage's first damage, and from then on this block
        // runs every frame, so the visibility call repeats each frame.
        if (Cage.GetHealthNormalised() < 1)
        {
          
            SetAllPlayerGroupsVisible( true );

            if (!SpecialPowerTutorial)
            {
                StartCoroutine(SpecialPowerSpeech());
                SpecialPowerTutorial = true;
            }
        }
    }

    /// <summary>
    /// Removing the arrow here also unsubscribes from the static SpecialPower event, which would
    /// otherwise keep a reference to this destroyed mission.
    /// </summary>
    protected override void OnDestroy()
    {
        RemoveSpecialPowerArrow();
        base.OnDestroy();
    }

    public override void OnMissionFailed()
    {
        base.OnMissionFailed();
        SetAllPlayerGroupsVisible(false);

        OptionsCheats.invincible = false;
    }

    public override void OnEntityEntered(CombatEntity entity, String collider)
    {
        base.OnEntityEntered(entity, collider);

        // Both checks require a player ally; the "Middle" action fires on every entry, while the
        // "Lower" spawner is created only once.
        if (entity.IsPlayerAlly && collider == "Middle" && OnPlayerEnterMiddleArea != null)
        {
            OnPlayerEnterMiddleArea();
        }

        if (entity.IsPlayerAlly && collider == "Lower")
        {
            if (m_AnimalsGenericID == -1)
            {

                // The path direction is picked at random once, when the spawner is created.
                m_AnimalsGenericID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "Rabbits",
                    EnemyLevel = 1,
                    PathType = ECombatPathType.Bush,
                    PathReversed = FGRandom.GetRandomBool(),
                    SpawnDelay = 30f
                });
            }
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        
        SetAllPlayerGroupsVisible(false);
        OptionsCheats.invincible = false;

        // Destroying the arrow and clearing the field lets RemoveSpecialPowerArrow and OnDestroy
        // skip it later.
        if( m_arrowGO != null )
	    {
            UnityEngine.Object.Destroy(m_arrowGO);
		    m_arrowGO = null;
	    }
    }

    /// <summary>
    /// This cutscene pauses the game timer and hides the HUD while Robin's line is shown, and it
    /// waits for DisplayText to finish before restoring both. PushStage at the start and PopStage
    /// at the end must stay paired.
    /// </summary>
    IEnumerator SpecialPowerSpeech()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);       
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause( false );
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST02_PAGE1_ROBIN"), "Robin"));

        PlayerHUD.Instance.EnableHUD();
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        CombatController.GetInstance().PowersDisabled = false;
		CombatController.GetInstance().GetHero("Robin").GetPower(0).ForceReady();
        // The handler stays subscribed until RemoveSpecialPowerArrow runs, either on the first
        // power activation or when the mission is destroyed.
        SpecialPower.OnSpecialPowerActivated += OnSpecialPowerActivated;

		if( m_arrowGO == null )
		{
        	m_arrowGO = Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
			GameObject specPowerBtn = GameObject.Find("ButtonSpecial_Anchor");
        	// The arrow is placed over the object named "ButtonSpecial_Anchor", 0.24 units up and
        	// 0.001 units back along z; GameObject.Find needs that object to exist and be active
        	// at this point.
        	m_arrowGO.transform.position = specPowerBtn.transform.position + Vector3.up*0.24f - Vector3.forward*0.001f;
		}
        
        m_combatController.PopStage();
    }

    void OnSpecialPowerActivated(CombatEntity entity, SpecialPower power)
    {
        RemoveSpecialPowerArrow();
    }

    void RemoveSpecialPowerArrow()
    {
        // In C#, removing a handler that is not subscribed has no effect, so this is harmless when
        // called from OnDestroy before any subscription.
        SpecialPower.OnSpecialPowerActivated -= OnSpecialPowerActivated;

        if (m_arrowGO != null)
        {
            Destroy(m_arrowGO);
        }
    }

    #endregion

    /// <summary>
    /// The intro cutscene starts first, then every member of every player group present at this
    /// point gets CanBeKilled set to false; units added later are not changed here.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        StartCoroutine( IntroCutscene() );

        // Player units can't be killed
        List<CombatGroup> groups = m_combatController.GetPlayerGroups();

        for( int i = 0; i < groups.Count; ++i )
        {
            List<CombatEntity> members = groups[i].GetMembers();

            for( int j = 0; j < members.Count; ++j )
            {
                members[j].CanBeKilled = false;
            }
        }
    }

    /// <summary>
    /// Waits 1 second before entering the cutscene stage. After the intro line, spoken by whichever
    /// hero GetAliveHeroName returns, the timer is resumed, the HUD is restored and the stage is
    /// popped.
    /// </summary>
    IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1f);
        m_combatController.PushStage(BattleStage.CUTSCENE);   
        PlayerHUD.Instance.OnGamePause( false );
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST2_INTRO1_ROBIN"), GetAliveHeroName()));

        MonoSingleton<App>.Instance.GameTimer.Pause( false );
        PlayerHUD.Instance.EnableHUD();

        m_combatController.PopStage();
    }
}
