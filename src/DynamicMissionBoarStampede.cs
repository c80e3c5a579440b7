/// <summary>
/// Runs a boar-stampede variant of a hostage-rescue mission. Its medium survival time is 1 min 30
/// s, and Update counts m_timeLeft down by game delta time, completing the mission when it reaches
/// zero. Setup starts four boar spawners on bush paths, and the first two replace themselves
/// whenever their group is destroyed.
/// </summary>
public class DynamicMissionBoarStampede : HostageRescueMission
{
	private int m_Swordsmen01ID = -1;

	private int m_Swordsmen02ID = -1;

	public DynamicMissionBoarStampede()
	{
	}

	protected override System.TimeSpan SetMediumDifficultySurvivalTime()
	{
		System.TimeSpan result = default(System.TimeSpan);
		result = new System.TimeSpan(0, 1, 30);
		return result;
	}

	protected override void Update()
	{
		// Zero ticks means the countdown has ended. After the clamp below, TriggerMissionComplete
		// is not called again on later frames.
		if (m_timeLeft.Ticks != 0 && m_timerStarted)
		{
			m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			if (m_timeLeft.TotalSeconds <= 0)
			{
				m_timeLeft = System.TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_Swordsmen01ID = SpawnUnit("Boars", 1, ECombatPathType.Bush, 8f, 0f, 1, FGRandom.GetRandomBool());
		m_Swordsmen02ID = SpawnUnit("Boars", 1, ECombatPathType.Bush, 10f, 0f, 1, FGRandom.GetRandomBool());
		SpawnUnit("Boars", 2, ECombatPathType.Bush, 20f, 0f, 1, FGRandom.GetRandomBool());
		SpawnUnit("Boars", 2, ECombatPathType.Bush, 50f, 0f, 1, FGRandom.GetRandomBool());
	}

	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// The tracked IDs are overwritten with the new spawners' IDs, so these two spawners keep
		// being replaced for the whole countdown.
		if (spawnerID == m_Swordsmen01ID)
		{
			m_Swordsmen01ID = SpawnUnit("Boars", 1, ECombatPathType.Bush, 5f, 0f, 1, FGRandom.GetRandomBool());
		}
		if (spawnerID == m_Swordsmen02ID)
		{
			m_Swordsmen02ID = SpawnUnit("Boars", 2, ECombatPathType.Bush, 10f, 0f, 1, FGRandom.GetRandomBool());
		}
	}
}
