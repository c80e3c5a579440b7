/*
 * Runs a timed food-gathering mission on top of the kill-enemies base. Setup picks a food target
 * from the difficulty, sets a two-minute clock and creates four patrol spawners. Deployment arms
 * the clock, then Update counts it down and fails the mission at zero, while OnLootsPicked counts
 * picked-up food and completes the mission once the target is reached. When one of the four
 * tracked groups is destroyed, OnGroupDestroyed builds a replacement spawner and stores its ID in
 * the same field, so the area keeps being repopulated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DynamicMissionTheHunt : KillEnemiesMission
{
	protected override string GetMissionObjectivesDescription()
	{
        // The objective text shows m_foodToCollect, which holds -1 until OnMissionSetup assigns
        // it.
        return string.Format(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_THE_HUNT_OBJECTIVE"), this.m_foodToCollect);
	}

    protected override string GetAreaProgress()
	{
        return StringLocalisation.Localise("STRING_QUEST22_PAGE4_OBJECTIVE_01") + ": " + this.m_foodCollected + "/" + this.m_foodToCollect;
    }
    
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

    public override string GetSecondaryObjectiveString()
    {
        // TotalMinutes keeps the fraction, so 90 seconds left is passed to the formatter as 1.5.
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(this.m_timeLeft.TotalMinutes));
    }

	/// <summary>
	/// This file completes the mission only from OnLootsPicked; 1000 is just the medium kill count
	/// handed to the base.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }

    protected override void OnMissionSetup()
	{
        base.OnMissionSetup();
        // Difficulty 1 needs 16 food, 2 needs 20, and any other value falls through to 24.
        if (this.GetMissionDifficulty() == 1)
        {
            this.m_foodToCollect = 16;
        }
        else if (this.GetMissionDifficulty() == 2)
        {
            this.m_foodToCollect = 20;
        }
        else
        {
            this.m_foodToCollect = 24;
        }
        // The clock is set here but Update does not run it down until OnPlayerDeployed sets
        // m_timeStarted.
        this.m_timeLeft = System.TimeSpan.FromMinutes(2.0);
        // Each spawner ID is kept so OnGroupDestroyed can tell which group died; these first
        // groups use fixed named paths, while replacements get random path types.
        this.m_swordsmen01 = this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AlchemistsWithSwordsmen",
            PathName = "Patrol1",
            EnemyNumber = 5,
        });
        this.m_archers01 = this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Patrol5",
            EnemyNumber = 3,
        });
		this.m_wolfPack01 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Wolves",
			PathName = "Sentry9",
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 3,
		});
		this.m_wolfPack02 = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Wolves",
			PathName = "Sentry11",
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
		});
	}
    
    protected override void OnPlayerDeployed()
 {
     base.OnPlayerDeployed();
     // Arms the countdown; before deployment the timer stays at two minutes.
     this.m_timeStarted = true;
 }

    private ECombatPathType RandomPathType()
    {
        // Even chance of a bush or road path for a respawned group.
        if (FGRandom.GetRandomBool())
        {
            return ECombatPathType.Bush;
        }
        return ECombatPathType.Road;
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		base.OnGroupDestroyed(spawnerID, fledMembers);

        // The new spawner's ID overwrites the field, so the next destruction of the replacement
        // group matches again; swordsmen and archers return after 4 seconds.
        if (spawnerID == this.m_swordsmen01)
        {
            this.m_swordsmen01 = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithSwordsmen",
                PathType = RandomPathType(),
                PathReversed = FGRandom.GetRandomBool(),
                EnemyNumber = 5,
                InitialDelay = 4f,
            });
        }
        if (spawnerID == this.m_archers01)
        {
            this.m_archers01 = this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathType = RandomPathType(),
                PathReversed = FGRandom.GetRandomBool(),
                EnemyNumber = 3,
                InitialDelay = 4f,
            });
        }

        // Wolf packs are rebuilt the same way, with longer delays of 8 and 6 seconds.
        if (spawnerID == this.m_wolfPack01)
		{
			this.m_wolfPack01 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = RandomPathType(),
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 3,
				InitialDelay = 8f,
			});
		}
		if (spawnerID == this.m_wolfPack02)
		{
			this.m_wolfPack02 = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = RandomPathType(),
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				InitialDelay = 6f,
			});
		}
    }
    
    public override void OnLootsPicked(List<LootObject> objects)
    {
        // Once the target is reached, later pickups are skipped here, so TriggerMissionComplete is
        // not called again from this method.
        if (this.m_foodCollected < this.m_foodToCollect)
        {
            foreach (LootObject loot in objects)
            {
                if (loot.rewardType == RewardType.Food)
                {
                    this.m_foodCollected++;

                    // Example: target 16 with 15 collected, a pickup list with two food items
                    // raises the count to 16, completes the mission, and the break leaves the
                    // second item uncounted.
                    if (this.m_foodCollected >= this.m_foodToCollect)
                    {
                        TriggerMissionComplete();
                        break;
                    }
                }
            }
        }
    }

    protected virtual void Update()
    {
        // A zero tick count means the clock has run out, which stops further subtraction and
        // repeated failure calls.
        if ((this.m_timeLeft.Ticks != 0L) && this.m_timeStarted)
        {
            // Subtracts the game timer's frame delta, taken as seconds.
            this.m_timeLeft = this.m_timeLeft.Subtract(System.TimeSpan.FromSeconds((double)MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
            if (this.m_timeLeft.TotalSeconds <= 0.0)
            {
                // Clamping to zero keeps the shown time from going negative and makes the tick
                // check above stop the countdown after this failure.
                this.m_timeLeft = System.TimeSpan.Zero;
                this.TriggerMissionFailed();
            }
        }
    }

    /// <summary>
    /// Counts food items only; other reward types in picked loot are ignored.
    /// </summary>
    private int m_foodCollected;
    protected TimeSpan m_timeLeft;
    private int m_foodToCollect = -1;
    /// <summary>
    /// Spawner IDs start at -1 and are replaced by CreateSpawner results in setup and on every
    /// respawn.
    /// </summary>
    private int m_wolfPack01 = -1;
	private int m_wolfPack02 = -1;
    private int m_swordsmen01 = -1;
    private int m_archers01 = -1;
    private bool m_timeStarted;
}
