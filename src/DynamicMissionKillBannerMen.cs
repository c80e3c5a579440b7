/// <summary>
/// Counts kills of Untrained-class enemy units and completes the mission at killsRequired.
/// Reinforcement waves arrive at the second and third such kills, and the third wave also makes all
/// player groups visible. GetAreaProgress reports killCount against killsRequired.
/// </summary>
public class DynamicMissionKillBannerMen : KillEnemiesMission
{
	#region VARIABLES



	private int killCount;

	private int killsRequired;
	#endregion



	public DynamicMissionKillBannerMen()
	{
		killsRequired = 4;
	}



	#region PROTECTED FUNCTIONS
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 100;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_BANNERMEN_DESC"),
			killsRequired);
	}



	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_BANNERMEN") + ": " + string.Format("{0}/{1}",
				killCount,
				killsRequired);
	}
	#endregion



	#region PUBLIC FUNCTIONS
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// Three starting groups: bannermen with swordsmen on Sentry6 and Patrol5, and alchemists
		// with escort on Sentry11.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BannermanDefenceWithSwordsmen",
			PathName = "Sentry6",
			EnemyNumber = 4 });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BannermanDefenceWithSwordsmen",
			PathName = "Patrol5",
			EnemyNumber = 3 });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Sentry11",
			EnemyNumber = 2 });
	}



	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// A kill is ignored unless it is a player-enemy unit of class Untrained.
		if (entity.IsPlayerEnemyUnit == false || entity.CurrentData.Data.classId != ECharacterClass.Untrained)
			return;

		killCount++;

		// The completion check runs first, so the fourth counted kill ends the mission without
		// sending another wave.
		if (killCount >= killsRequired)
		{
			TriggerMissionComplete();
		}
		else if (killCount == 2)
		{
			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush2",
				IsRunning = true,
				EnemyNumber = 4 });

			// The dog group grows with difficulty: difficulty 2 gives 4.
			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				PathName = "Bush2",
				PathReversed = true,
				IsRunning = true,
				EnemyNumber = 2 + GetMissionDifficulty(),
				InitialDelay = 5f });

			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "BannermanDefenceWithHeavySwordsmen",
				PathName = "Road1",
				EnemyNumber = 3,
				InitialDelay = 10f });
		}
		else if (killCount == 3)
		{
			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Bush2",
				PathReversed = true,
				IsRunning = true,
				EnemyNumber = 2,
				InitialDelay = 5f });

			// At difficulty 2 this wave adds 3 swordsmen and 4 archers with bannermen. The three
			// groups arrive 5, 12 and 15 after the kill.
			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Bush4",
				IsRunning = true,
				EnemyNumber = 1 + GetMissionDifficulty(),
				InitialDelay = 12f });

			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "BannermanDefenceWithArchers",
				PathName = "Road1",
				PathReversed = true,
				EnemyNumber = 2 + GetMissionDifficulty(),
				InitialDelay = 15f });

			SetAllPlayerGroupsVisible(true);
		}
	}
	#endregion
}
