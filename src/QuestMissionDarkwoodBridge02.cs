/*
 * Runs a timed survival stage on the bridge. Setup deploys a retreating alchemist, fifteen bomb
 * barrels, patrols, sentries and health crates. The survival timer starts only when a player ally
 * enters QuestTimerTrigger. That trigger also fills m_areaProgress, which switches GetAreaProgress
 * from hiding the progress bar to showing the remaining time, and it spawns six patrol groups.
 */
using System;

public class QuestMissionDarkwoodBridge02 : SurvivalMission
{
	private bool timerStarted;

	private int enemyLevel = -1;

	/// <summary>
	/// Empty until the timer trigger fires; GetAreaProgress and the objective description both
	/// depend on it.
	/// </summary>
	private string m_areaProgress = string.Empty;

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		return TimeSpan.FromMinutes(1.5);
	}

	protected override string GetAreaProgress()
	{
		// While no timer is running, the progress bar is hidden and an empty string is returned.
		if (m_areaProgress == string.Empty)
		{
			PlayerHUD.Instance.ShowAreaProgressBar(show: false);
			return m_areaProgress;
		}
		// Shows the live remaining time from m_timeLeft, while the objective description keeps the
		// text built when the timer started.
		return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
	}

	protected override string GetMissionObjectivesDescription()
	{
		return m_areaProgress;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		enemyLevel = GetMission().GetEnemyLevel();
		// The alchemist is placed at the start of QuestAlchemistRetreat1 and sent along it at
		// once.
		CombatEntity combatEntity = DeployEnemy("EnemyAlchemistHero", "QuestAlchemistRetreat1", pathReversed: false, enemyLevel);
		combatEntity.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1"), reversed: false, forced: true);
		// Barrels go on paths QuestBarrel1 to QuestBarrel15.
		for (int i = 1; i <= 15; i++)
		{
			DeployEnemy("BombBarrel", "QuestBarrel" + i, pathReversed: false, enemyLevel);
		}
		SpawnUnit("SwordsmenBasic2", 1, "QuestPatrol1");
		SpawnUnit("ArchersBasic2", 1, "QuestPatrol2A", 5f);
		SpawnUnit("ArchersBasic2", 1, "QuestPatrol3A", 5f);
		SpawnUnit("ArchersBasic1", 2, "QuestSentry1");
		SpawnUnit("ArchersBasic1", 2, "QuestSentry2");
		SpawnUnit("SwordsmenBasic2", 2, "QuestSentry3");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyLevel = 1,
			PathType = ECombatPathType.Bush,
			InitialDelay = 10f
		});
		DeployEnemy("HealthBox", "QuestCrate1", pathReversed: false, enemyLevel);
		DeployEnemy("HealthBox", "QuestCrate2", pathReversed: false, enemyLevel);
		DeployEnemy("HealthBox", "QuestCrate3", pathReversed: false, enemyLevel);
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// timerStarted makes the trigger one-shot, and non-allies and other colliders are ignored.
		if (entity.IsPlayerAlly && !timerStarted && collider == "QuestTimerTrigger")
		{
			StartSurvivalTimer();
			PlayerHUD.Instance.ShowAreaProgressBar(show: true);
			string formatedTimeString = TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
			// The message is built after StartSurvivalTimer, so it shows the full starting time.
			m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + formatedTimeString;
			PlayerHUD.Instance.ShowMidScreenMessage(m_areaProgress, 3f);
			PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
			SpawnUnit("SwordsmenBasic1", 2, "QuestPatrol4A");
			SpawnUnit("SwordsmenBasic1", 2, "QuestPatrol5A");
			SpawnUnit("SwordsmenBasic1", 2, "QuestPatrol4A", 30f, 35f);
			SpawnUnit("SwordsmenBasic1", 2, "QuestPatrol5A", 30f, 35f);
			SpawnUnit("ArchersBasic1", 2, "QuestPatrol4B", 15f, 35f);
			SpawnUnit("ArchersBasic1", 2, "QuestPatrol5B", 15f, 35f);
			timerStarted = true;
		}
	}
}
