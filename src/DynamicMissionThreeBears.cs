/*
 * Runs a hunt for dark bears among a stream of ordinary bear spawns. Setup sets the dark-bear
 * target from difficulty, deploys one dark bear and creates five bear spawners. OnEntityDestroyed
 * counts only entities in DarkBears; if the first kill does not meet the target, it starts a
 * five-second timer and adds a road spawner. Update runs that timer down, deploys the next dark
 * bear on a refuge path, and on difficulty 3 re-arms it for two seconds to bring the third.
 * SetupDarkBear tunes each newly added dark bear from the target count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DynamicMissionThreeBears : KillEnemiesMission 
{
	/// <summary>
	/// Completion here comes from the dark-bear count in OnEntityDestroyed, not from this kill
	/// count.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 0;
	}
	
	private string GetDarkBearString()
    {
        // Plural text only when more than one dark bear is required.
        if (this.numberOfDarkBearsToKill > 1)
            return StringLocalisation.Localise("STRING_MISSION_TARGET_DARKBEARS");
        else
            return StringLocalisation.Localise("STRING_MISSION_TARGET_DARKBEAR");
    }

    protected override string GetAreaProgress ()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + GetDarkBearString() + ": " + string.Format ("{0}/{1}", this.darkBearsKilled, this.numberOfDarkBearsToKill);
	}
	
	protected override string GetMissionObjectivesDescription ()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + this.numberOfDarkBearsToKill + " " + GetDarkBearString();
	}

    protected override void OnMissionSetup()
	{
		base.OnMissionSetup ();

        // Difficulties 1 to 3 map to the same number of dark bears; any other value keeps the
        // field's initial 1.
        switch (this.GetMissionDifficulty())
        {
            case 1:
                this.numberOfDarkBearsToKill = 1;
                break;
            case 2:
                this.numberOfDarkBearsToKill = 2;
                break;
            case 3:
                this.numberOfDarkBearsToKill = 3;
                break;
        }

        DarkBears.Add(DeployEnemy(new EnemyConfig
        {
            CharID = "AnimalDarkBear",
            PathName = "Patrol3",
        }));
        
        // Must follow the Add, because SetupDarkBear adjusts the last entry of DarkBears.
        SetupDarkBear();

		//Deploy waves
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupName = "Bears",
			PathType = ECombatPathType.Bush,
 			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 0,
			SpawnDelay = 30,
			TotalGroupsToSpawn = 5,
		});

		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupName = "Bears",
			PathType = ECombatPathType.Bush,
 			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 15,
			SpawnDelay = 30,
			TotalGroupsToSpawn = 5,
		});
	
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupName = "Bears",
			PathType = ECombatPathType.Road,
			PathReversed = true,
 			EnemyNumber = 3,
			InitialDelay = 34,
			SpawnDelay = 32,
			TotalGroupsToSpawn = 5,
		});
		
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupName = "Bears",
 			PathName = "Patrol4r",
			EnemyNumber = 2,
		});
		
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupName = "Bears",
 			PathName = "Patrol3",
			EnemyNumber = 2,
		});
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Ordinary bears are not in DarkBears, so their deaths change nothing here.
        if (DarkBears.Contains(entity))
        {
            this.darkBearsKilled++;
            if (this.darkBearsKilled >= this.numberOfDarkBearsToKill)
            {
                this.TriggerMissionComplete();
            }
			else if (darkBearsKilled == 1)
			{
				m_timer = 5;
				CreateSpawner(new SpawnConfig
	 			{
	 				EnemyGroupName = "Bears",
					PathType = ECombatPathType.Road,
					EnemyNumber = 2,
					InitialDelay = 0,
					SpawnDelay = 32,
					TotalGroupsToSpawn = 5,
				});
			}
        }
    }

    protected virtual void Update()
    {
		if(m_timer>0)
        {
            // Subtracting the smaller of the timer and the delta lands exactly on 0, which the
            // equality test needs; e.g. 0.3 left with a 0.5 delta subtracts 0.3.
            m_timer -= Mathf.Min(m_timer, MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());
            if (m_timer == 0)
            {
                // -1 stops the countdown until something re-arms it.
                m_timer = -1;
                DarkBears.Add(DeployEnemy(new EnemyConfig
                {
                    CharID = "AnimalDarkBear",
                    PathType = ECombatPathType.Refuge,
                    IgnorePathActions = true,
                }));
                
				SetupDarkBear();
                
                // On difficulty 3 the second dark bear makes Count 2, so a two-second timer
                // deploys the third; the third makes Count 3 and the chain stops.
                if(this.GetMissionDifficulty()==3&&DarkBears.Count==2)
                {
                    m_timer = 2;
                }
            }
        }
    }
    
    private void SetupDarkBear()
    {
        CombatEntity DarkBear = DarkBears[DarkBears.Count - 1];
        // A target of 2 or 3 adds a health bonus of minus a quarter of max, e.g. 400 gives -100; a
        // target of 3 also adds a damage bonus of -0.3.
        if(numberOfDarkBearsToKill!=1)
        {
            DarkBear.CurrentData.AddStatBonus(StatType.Health, -(DarkBear.CurrentData.MaxHealth/4));
        }
        
        if (numberOfDarkBearsToKill == 3)
        {
            DarkBear.CurrentData.AddStatBonus(StatType.Damage, -0.3f);
		}
    }

	int darkBearsKilled;
    int numberOfDarkBearsToKill = 1;
    /// <summary>
    /// Holds every deployed dark bear, including dead ones, so Count also tracks how many have been
    /// deployed.
    /// </summary>
    List<CombatEntity> DarkBears = new List<CombatEntity>();
    /// <summary>
    /// -1 means idle; positive values are seconds left before the next dark bear.
    /// </summary>
    private float m_timer = -1;
}
